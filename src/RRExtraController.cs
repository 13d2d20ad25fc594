/*
 * Runs the extras screen, which switches among three tab panels (credits, partners, soundtrack)
 * found by child path inside the loaded prefab. Initialize finds the panels, wires button
 * callbacks by method-name strings and registers a navigation graph through AddNavButton, so a
 * controller can move focus between buttons. OnEnableImpl and OnDisableImpl bind and unbind input
 * and popup events in matching pairs. SyncOptions is the one place that sets m_currentState, the
 * tab toggles, the visible panel and the title. Partner logos and band buttons store a URL in
 * m_selectedURL, log an analytics event and open a popup whose callback opens that URL.
 */
using UnityEngine;
using System.Collections.Generic;
using RRPlugin;

/// <summary>
/// Builds on UIBase; prefabGO, prefabName, currentNav, navButtonList and isTV are inherited members
/// read or set here.
/// </summary>
public class RRExtraController : UIBase
{
	/// <summary>
	/// Roots of the three tab panels; each SwitchTo* method leaves one of them active and the other
	/// two inactive.
	/// </summary>
	GameObject m_creditGO;
	GameObject m_partnerGO;
	GameObject m_soundFXGO;
	
	/// <summary>
	/// Back button from the bottom bar, kept so later AddNavButton calls can list it as a neighbor.
	/// </summary>
	GameObject m_backGO;
	
	/// <summary>
	/// Title label, rewritten by SyncOptions with the localized name of the active tab.
	/// </summary>
	SpriteText m_titleText;
	
	/// <summary>
	/// Tab toggles driven with the "ON"/"OFF" state names; SyncOptions sets one ON and two OFF.
	/// </summary>
	UIStateToggleBtn m_creditBtn;
	UIStateToggleBtn m_partnerBtn;
	UIStateToggleBtn m_soundBtn;
	
	/// <summary>
	/// Active tab; Initialize sets it through SyncOptions, and Update branches on it every frame.
	/// </summary>
	eExtraStat m_currentState;

	/// <summary>
	/// Cached in ConfigButtons; both appear in the back button's neighbor list.
	/// </summary>
	GameObject m_logo1;
	GameObject m_bandGo3;
	UIButton m_termsBtn;
	
	/// <summary>
	/// prefabName is set before base.Awake so the value is already in place while the base Awake
	/// runs.
	/// </summary>
	public override void Awake(){
		prefabName = "EXTRA";
		base.Awake();
	}
	
	public override void Start(){
		base.Start();
		// Requests the banner ad after the base start-up has run.
		ShowBannerAd ();
	}
	
	/// <summary>
	/// Navigation entry that had focus when a popup opened, so OnPopupDone can return focus to it.
	/// </summary>
	UIButtonNavigation m_lastSelectedNav;

	public override void Initialize () {
		Debug.Log("override -> Initialize");
		base.Initialize();
		
		// The tab lookups must come first: ConfigButtons, ConfigPartners and ConfigSound search
		// inside these panels. A missing child makes FindChild return null, and reading
		// .gameObject on it throws.
		m_creditGO = prefabGO.transform.FindChild("CREDITS_TAB").gameObject;
		m_partnerGO = prefabGO.transform.FindChild("PARTNERS_TAB").gameObject;
		m_soundFXGO = prefabGO.transform.FindChild("SOUND_TAB").gameObject;
		
		// Order matters: ConfigProfile caches m_titleText and ConfigButtons sets m_backGO and the
		// tab toggles. ConfigSound and SyncOptions both read those fields.
		ConfigProfile();
		
		ConfigButtons();
		ConfigPartners();
		ConfigSound();

		// The screen opens on the partners tab.
		SyncOptions(eExtraStat.partner);

		// An initial focus target is chosen only when a controller is active, so touch-only play
		// starts with nothing highlighted.
		if(RRInput.AnyActiveController()){
			FindNextNav();
		}

		// When mediation is implemented on a non-TV device, the title label is hidden.
		if(RRPlugins.GetInstance().MediationController.IsImplemented () && !isTV){
			prefabGO.transform.FindChild("UICommonLayer/UITextLayer/UITitleText").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Each subscription here is removed in OnDisableImpl. Without that, every re-enable would add
	/// another copy of the handler, and the event would call it more than once.
	/// </summary>
	protected override void OnEnableImpl() {
		PopUpController.onPopupDone += OnPopupDone;
		PopUpController.onPopupOpen += OnPopupOpen;
		
		RRInput.Instance.BindNavigateEvent(OnChangeNavigation);
		RRInput.Instance.BindOkEvent(OnItemSelect);
		RRInput.Instance.BindUpdateEvent(OnXperiaUpdate);
		RRInput.Instance.BindCancelEvent(OnBack);
		RRInput.Instance.BindDeviceBackEvent(OnBack);
	}

	protected override void OnDisableImpl() {
		PopUpController.onPopupDone -= OnPopupDone;
		PopUpController.onPopupOpen -= OnPopupOpen;
		
		RRInput.Instance.UnbindNavigateEvent(OnChangeNavigation);
		RRInput.Instance.UnbindOkEvent(OnItemSelect);
		RRInput.Instance.UnbindUpdateEvent(OnXperiaUpdate);
		RRInput.Instance.UnbindCancelEvent(OnBack);
		RRInput.Instance.UnbindDeviceBackEvent(OnBack);
	}

	/// <summary>
	/// When a controller is active, focus returns to the owner saved by OnPopupOpen; if nothing was
	/// saved, FindNextNav picks a target.
	/// </summary>
	private void OnPopupDone(){
		if(RRInput.AnyActiveController()){
			if(m_lastSelectedNav != null){
				SetNavBy(m_lastSelectedNav.owner);
			}
			else{
				FindNextNav();
			}
		}
	}

	/// <summary>
	/// The entry is saved before ItemDeselect clears the highlight.
	/// </summary>
	private void OnPopupOpen(){
		m_lastSelectedNav = currentNav;
		ItemDeselect();
	}

	/// <summary>
	/// Activates the focused item. Sliders do nothing here. Gesture buttons get NextItem and
	/// SetHover messages. Anything else gets SendMessage with its nav callback name, for example
	/// "OnBack" or "OnLogo1", sent to this component's GameObject.
	/// </summary>
	private void OnItemSelect(){
		// While the XAML override is on, controller input is ignored.
		if(UIManager.instance.m_isXamlOverride) return;
		
		if(CanUseCaurrentNav && CanBeActiveNav()){
			UISlider UIComponent = currentNav.owner.GetComponent<UISlider>();
			UIButtonGesture gestureButonComponent = currentNav.owner.GetComponent<UIButtonGesture>();
			
			if(UIComponent == null){
				if(gestureButonComponent){
					currentNav.owner.SendMessage("NextItem", SendMessageOptions.DontRequireReceiver);
					currentNav.owner.SendMessage("SetHover", SendMessageOptions.DontRequireReceiver);
				}
				else{
					// Default SendMessage options need a receiver, so Unity reports an error for a
					// callback name that has no matching method.
					SendMessage(currentNav.callBack);
				}
			}
		}
	}

	/// <summary>
	/// Moves focus one step in the navigation graph and updates the highlight on the item being
	/// left and the item being entered. On a slider, Left and Right change its value by 0.1 instead
	/// of moving focus; Up and Down still move.
	/// </summary>
	private void OnChangeNavigation(RRInput.eInputNavigation direction){
		if(UIManager.instance.m_isXamlOverride) return;
		
		if(CanUseCaurrentNav && CanBeActiveNav() && navButtonList.Count > 0){
			// The neighbor is looked up before the slider check, but it is only used after the
			// slider check has passed.
			UIButtonNavigation nextNav = GetNavigationObject(currentNav.owner, direction);
			UISlider UIComponent = currentNav.owner.GetComponent<UISlider>();
			
			if(UIComponent){
				if (direction == RRInput.eInputNavigation.Left || direction == RRInput.eInputNavigation.Right){
					if (direction == RRInput.eInputNavigation.Left){ 
						UIComponent.gameObject.SendMessage("ChangeSliderValueBy", -0.1f, SendMessageOptions.DontRequireReceiver);
					}else{
						UIComponent.gameObject.SendMessage("ChangeSliderValueBy", 0.1f, SendMessageOptions.DontRequireReceiver);
					}
		
					// Returning here keeps focus on the slider, so Left and Right never leave it.
					return;
				}
			}
			
			if(nextNav != null){
				UIStateToggleBtn currToggle = currentNav.owner.GetComponent<UIStateToggleBtn>();
				
				UISlider slider = currentNav.owner.GetComponent<UISlider>();
				
				if(currToggle){
					Debug.Log(currentNav.callBack);
					// A toggle whose callback contains "switchto" is switched OFF on leave, unless
					// its name matches the current language; that one stays lit.
					if(currentNav.callBack.ToLower().Contains("switchto")){
						if(currToggle.name != Language.CurrentLanguage().ToString())
							currToggle.SetToggleState("OFF");
					}
				}
				else if(slider){
					// The knob is a child named after the owner plus " - Knob"; if it is missing,
					// this line throws.
					GameObject knob = currentNav.owner.transform.Find(currentNav.owner.name + " - Knob").gameObject;
					knob.GetComponent<UIScrollKnob>().SetControlState(UIButton.CONTROL_STATE.NORMAL);
				}else{
					SetUIControlState(currentNav.owner, false);
				}
				
				// currentNav must change before the components below are read, because they belong
				// to the newly focused item.
				currentNav = nextNav;
				// this refers to next one
				UIStateToggleBtn nextToggle = currentNav.owner.GetComponent<UIStateToggleBtn>();
				slider = currentNav.owner.GetComponent<UISlider>();
				
				if(nextToggle){
					Debug.Log(currentNav.callBack);
					if(currentNav.callBack.ToLower().Contains("switchto")){
						nextToggle.SetToggleState("ON");

						// Re-lights the toggle just left when it names the current language, so
						// that choice stays marked while focus moves on.
						if(currToggle != null && currToggle.name == Language.CurrentLanguage().ToString()){
							currToggle.SetToggleState("ON");
						}
					}
					else if(currToggle){
						// Moving between two plain toggles selects the new one at once. For
						// example, going from the partners tab button to the sound tab button
						// sends "OnSoundOption", and SyncOptions switches to the soundtrack tab.
						OnItemSelect();

					}
				}
				else if(slider){
					GameObject knob = currentNav.owner.transform.Find(currentNav.owner.name + " - Knob").gameObject;
					knob.GetComponent<UIScrollKnob>().SetControlState(UIButton.CONTROL_STATE.OVER);
				}else{
					SetUIControlState(currentNav.owner, true);
				}
			}
			else{
				// With no neighbor in that direction, focus stays where it is and the move is only
				// logged.
				print ("OnChangeNavigation -> " + direction + " no Nav!"+currentNav.owner.name);
			}
		}
	}
	
	/// <summary>
	/// Fills the profile strip and caches the title label. Money uses the "N0" format, so 1234567
	/// shows as "1,234,567" under an English culture; the separators follow the current culture.
	/// </summary>
	protected override void ConfigProfile()
	{
		GameObject profileGO = null;
		SpriteText profileSpi = null;

		profileGO = prefabGO.transform.FindChild ("UICommonLayer/UITextLayer/PROFILE_INFO/UITextCashValue").gameObject;
		profileSpi = profileGO.GetComponent<SpriteText>();
		profileSpi.Text = GameManager.Instance.Player.Money.ToString("N0");
		
		profileGO = prefabGO.transform.FindChild ("UICommonLayer/UITextLayer/PROFILE_INFO/UITextNameValue").gameObject;
		profileSpi = profileGO.GetComponent<SpriteText>();
		profileSpi.Text = GameManager.Instance.Player.Name;
		
		m_titleText = prefabGO.transform.FindChild ("UICommonLayer/UITextLayer/UITitleText").gameObject.GetComponent<SpriteText>();
	}

	/// <summary>
	/// Wires the bottom bar and the tab toggles, then builds the navigation graph. Callbacks are
	/// method names given as strings, so renaming a handler breaks the wiring without a compile
	/// error.
	/// </summary>
	void ConfigButtons(){		

		GameObject buttonObject = null;
		UIButton button = null;
		buttonObject = prefabGO.transform.FindChild ("UICommonLayer/UIBotBar/UILeftArrowBtn").gameObject;
		button = buttonObject.GetComponent<UIButton>();
		button.scriptWithMethodToInvoke = this;
		button.methodToInvoke = "OnBack";
		
		m_backGO = buttonObject;
		
		buttonObject = prefabGO.transform.FindChild ("UICommonLayer/UIBotBar/UIRightArrowBtn").gameObject;
		button = buttonObject.GetComponent<UIButton>();
		// The right arrow is hidden on this screen.
		button.Hide(true);
		
		buttonObject = prefabGO.transform.FindChild("UIButtonLayer/UICreditsBtn").gameObject;
		m_creditBtn = buttonObject.GetComponent<UIStateToggleBtn>();
		m_creditBtn.scriptWithMethodToInvoke = this;
		m_creditBtn.methodToInvoke = "OnCreditOption";
		
		buttonObject = prefabGO.transform.FindChild("UIButtonLayer/UIPartnerBtn").gameObject;
		m_partnerBtn = buttonObject.GetComponent<UIStateToggleBtn>();
		m_partnerBtn.scriptWithMethodToInvoke = this;
		m_partnerBtn.methodToInvoke = "OnPartnerOption";
		
		buttonObject = prefabGO.transform.FindChild("UIButtonLayer/UISoundBtn").gameObject;
		m_soundBtn = buttonObject.GetComponent<UIStateToggleBtn>();
		m_soundBtn.scriptWithMethodToInvoke = this;
		m_soundBtn.methodToInvoke = "OnSoundOption";
		
		// The logo and band objects are found here only so they can serve as navigation neighbors;
		// their click wiring is in ConfigPartners and ConfigSound.
		GameObject LOGO1 = m_partnerGO.transform.FindChild("LOGOS/LOGO1").gameObject;
		m_logo1 = LOGO1;
		GameObject LOGO2 = m_partnerGO.transform.FindChild("LOGOS/LOGO2").gameObject;
		GameObject LOGO4 = m_partnerGO.transform.FindChild("LOGOS/LOGO4").gameObject;
		GameObject LOGO6 = m_partnerGO.transform.FindChild("LOGOS/LOGO6").gameObject;
		
		m_bandGo3 = m_soundFXGO.transform.FindChild("BANDS/BAND3").gameObject;
		GameObject bandGo4 = m_soundFXGO.transform.FindChild("BANDS/BAND4").gameObject;


		// navigation //
		AddNavButton(m_backGO, null, null, new GameObject[3]{LOGO1, m_bandGo3, m_creditBtn.gameObject}, null, "OnBack", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
		// Each call takes a node, four neighbor arrays (null where none) and the callback name
		// that OnItemSelect sends. Links are one-way, so each side lists the other. For example,
		// the partner toggle lists the sound toggle, and the sound toggle lists the partner
		// toggle.
		AddNavButton(m_partnerBtn.gameObject, null, new GameObject[1]{m_soundBtn.gameObject}, null, new GameObject[2]{LOGO2, m_backGO}, "OnPartnerOption", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
		AddNavButton(m_soundBtn.gameObject, new GameObject[1]{m_partnerBtn.gameObject}, new GameObject[1]{m_creditBtn.gameObject}, null, new GameObject[2]{bandGo4, m_backGO}, "OnSoundOption", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
		AddNavButton(m_creditBtn.gameObject, new GameObject[1]{m_soundBtn.gameObject}, null, null, new GameObject[1]{m_backGO}, "OnCreditOption", NavigationAction.HighLightItem, NavigationAction.HighLightItem);

		// Logo nodes are registered only off TV, matching the logo handlers, which return early on
		// TV devices.
		if(!isTV)
		{
			AddNavButton(LOGO1, null, new GameObject[1]{LOGO6}, new GameObject[1]{LOGO4}, new GameObject[1]{m_backGO}, "OnLogo1", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
			AddNavButton(LOGO2, new GameObject[1]{LOGO4}, null, new GameObject[1]{m_partnerBtn.gameObject}, new GameObject[1]{LOGO6}, "OnLogo2", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
			AddNavButton(LOGO4, null, new GameObject[1]{LOGO2}, new GameObject[1]{m_partnerBtn.gameObject}, new GameObject[1]{LOGO1}, "OnLogo4", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
			AddNavButton(LOGO6, new GameObject[1]{LOGO1}, null, new GameObject[1]{LOGO2}, new GameObject[1]{m_backGO}, "OnLogo6", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
		}

	}
	
	/// <summary>
	/// Wires direct clicks on the logos to the same handlers the navigation graph uses as
	/// callbacks.
	/// </summary>
	void ConfigPartners()
	{
		GameObject buttonObject;
		UIButton button;
		
		buttonObject = m_partnerGO.transform.FindChild("LOGOS/LOGO1").gameObject;
		button = buttonObject.GetComponent<UIButton>();
		button.scriptWithMethodToInvoke = this;
		button.methodToInvoke = "OnLogo1";

		buttonObject = m_partnerGO.transform.FindChild("LOGOS/LOGO2").gameObject;
		button = buttonObject.GetComponent<UIButton>();
		button.scriptWithMethodToInvoke = this;
		button.methodToInvoke = "OnLogo2";
		
		buttonObject = m_partnerGO.transform.FindChild("LOGOS/LOGO4").gameObject;
		button = buttonObject.GetComponent<UIButton>();
		button.scriptWithMethodToInvoke = this;
		button.methodToInvoke = "OnLogo4";
		
		buttonObject = m_partnerGO.transform.FindChild("LOGOS/LOGO6").gameObject;
		button = buttonObject.GetComponent<UIButton>();
		button.scriptWithMethodToInvoke = this;
		button.methodToInvoke = "OnLogo6";
	}
	
	/// <summary>
	/// Wires the four band buttons to OnBand1Click through OnBand4Click and, off TV, adds them to
	/// the navigation graph. This needs m_backGO and m_soundBtn, so it must run after
	/// ConfigButtons.
	/// </summary>
	void ConfigSound()
	{
		GameObject buttonObject;
		UIButton button;
		
		buttonObject = m_soundFXGO.transform.FindChild("BANDS/BAND1").gameObject;
		button = buttonObject.GetComponent<UIButton>();
		button.scriptWithMethodToInvoke = this;
		button.methodToInvoke = "OnBand1Click";
		
		GameObject band1 = buttonObject;
		
		buttonObject = m_soundFXGO.transform.FindChild("BANDS/BAND2").gameObject;
		button = buttonObject.GetComponent<UIButton>();
		button.scriptWithMethodToInvoke = this;
		button.methodToInvoke = "OnBand2Click";
		
		GameObject band2 = buttonObject;
		
		buttonObject = m_soundFXGO.transform.FindChild("BANDS/BAND3").gameObject;
		button = buttonObject.GetComponent<UIButton>();
		button.scriptWithMethodToInvoke = this;
		button.methodToInvoke = "OnBand3Click";
		
		GameObject band3 = buttonObject;
		
		buttonObject = m_soundFXGO.transform.FindChild("BANDS/BAND4").gameObject;
		button = buttonObject.GetComponent<UIButton>();
		button.scriptWithMethodToInvoke = this;
		button.methodToInvoke = "OnBand4Click";
		GameObject band4 = buttonObject;
		
		if(!isTV)
		{
			AddNavButton(band1, new GameObject[1]{band3}, null, new GameObject[1]{band4}, new GameObject[1]{m_backGO}, "OnBand1Click", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
			AddNavButton(band2, null, new GameObject[1]{band4}, new GameObject[1]{m_soundBtn.gameObject}, new GameObject[1]{band3}, "OnBand2Click", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
			AddNavButton(band3, null, new GameObject[1]{band1}, new GameObject[1]{band2}, new GameObject[1]{m_backGO}, "OnBand3Click", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
			AddNavButton(band4, new GameObject[1]{band2}, null, new GameObject[1]{m_soundBtn.gameObject}, new GameObject[1]{band1}, "OnBand4Click", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
		}
	}


	/// <summary>
	/// Guards InitCredits so the credit rows are built once per instance; UpdateCredits does
	/// nothing until it is set.
	/// </summary>
	bool isCreditsInit = false;
	GameObject m_rootCredits;
	
	/// <summary>
	/// Row spacing between the first two templates; vertical span from the first to the last
	/// template, which is the visible window; and the largest allowed scroll offset.
	/// </summary>
	float m_creditDistance = 0.0f;
	float m_creditMaxDistance = 0.0f;
	float m_creditMaxMoveDistance = 0.0f;
	
	/// <summary>
	/// Vector3.zero marks "no drag in progress"; any other value is the pointer position from the
	/// previous dragging frame.
	/// </summary>
	Vector3 m_lastCreditsCursorPos = Vector3.zero;
	/// <summary>
	/// Upward shift of the credits root. Dragging clamps it to the range 0 to
	/// m_creditMaxMoveDistance.
	/// </summary>
	float m_curCreditsOffset = 0.0f;
	Rect m_creditsMoveRect = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
	
	Vector3 m_rootCreditsInitPos = Vector3.zero;
	Vector3 m_topLeftCredits = Vector3.zero;
	
	/// <summary>
	/// Seconds since the last drag. Auto-scroll starts after idleTimeBeforeMove and eases toward
	/// moveSpeed units per second. creditPingPong true means the offset is growing.
	/// </summary>
	private float idleTime = 0.0f;
	private const float idleTimeBeforeMove = 3.0f;
	private const float moveSpeed = 0.5f;
	private bool creditPingPong = false;
	
	/// <summary>
	/// Current auto-scroll speed, reset to zero at each turn so every pass starts slowly.
	/// </summary>
	private float curMoveSpeed = 0.0f;
	
	/// <summary>
	/// Builds scrolling credit rows from the template objects 1_CREDIT, 2_CREDIT and so on.
	/// GameObject.Find only returns active objects, so this depends on the credits panel having
	/// just been activated by SwitchToCreditOptions.
	/// </summary>
	void InitCredits()
	{
		if(isCreditsInit)
			return;
		isCreditsInit = true;
		
		GameObject credit1 = GameObject.Find("1_CREDIT");
		m_topLeftCredits = credit1.transform.position;

		m_creditDistance = Mathf.Abs((GameObject.Find("2_CREDIT").transform.position - credit1.transform.position).y);

		GameObject attribObject = credit1.transform.Find("ATTRIB").gameObject;
		TextMesh attribTextMesh = attribObject.GetComponent<TextMesh>();
		SpriteText attribSpiriteText = attribObject.GetComponent<SpriteText>();
		RRTextController attribRRTextController = attribObject.GetComponent<RRTextController>();
		GameObject valueObject = credit1.transform.Find("VALUE").gameObject;
		TextMesh valueTextMesh = valueObject.GetComponent<TextMesh>();
		SpriteText valueSpiriteText = valueObject.GetComponent<SpriteText>();
		RRTextController valueRRTextController = valueObject.GetComponent<RRTextController>();
		// The horizontal gap between the ATTRIB and VALUE templates becomes the wrap width for
		// both columns.
		float textMaxWidth = Mathf.Abs((valueObject.transform.position - attribObject.transform.position).x);
		
		m_rootCredits = new GameObject("CREDITS_ROOT");
		m_rootCredits.transform.parent = m_creditGO.transform.FindChild("UIDevelopedPanel/UITextLayer");
		// The start position is recorded after parenting. UpdateCredits adds the scroll offset to
		// it each frame.
		m_rootCreditsInitPos = m_rootCredits.transform.position;

		// The localized text alternates attribute and value separated by '|'. Rows number (parts +
		// 1) / 2: for example, 5 parts make 3 rows, and the last row's VALUE is empty.
		string credits = Language.Get("credits_total");
		string[] splittedCredits = credits.Split('|');
		for(int i=0; i<(splittedCredits.Length + 1) / 2; i++)
		{
			GameObject creditObject = new GameObject("CREDIT_" + i);
			creditObject.transform.parent = m_rootCredits.transform;
			// Row i sits i spacings below the first template, so rows stay evenly spaced however
			// many there are.
			creditObject.transform.position = credit1.transform.position - new Vector3(0.0f, m_creditDistance * i, 0.0f);
			creditObject.layer = credit1.layer;
			
			GameObject credit_attribObject = new GameObject("ATTRIB", typeof(TextMesh));
			credit_attribObject.transform.parent = creditObject.transform;
			credit_attribObject.transform.localPosition = attribObject.transform.localPosition;
			credit_attribObject.layer = attribObject.layer;
			GameObject credit_valueObject = new GameObject("VALUE", typeof(TextMesh));
			credit_valueObject.transform.parent = creditObject.transform;
			credit_valueObject.transform.localPosition = valueObject.transform.localPosition;
			credit_valueObject.layer = valueObject.layer;
			
			TextMesh credit_attribTextMesh = credit_attribObject.GetComponent<TextMesh>();
			// Copies the template's font, material, size, anchor, alignment and character size, so
			// generated text looks like the template.
			credit_attribTextMesh.font = attribTextMesh.font;
			credit_attribTextMesh.GetComponent<Renderer>().material = attribTextMesh.GetComponent<Renderer>().material;
			credit_attribTextMesh.fontSize = attribTextMesh.fontSize;
			credit_attribTextMesh.anchor = attribTextMesh.anchor;
			credit_attribTextMesh.alignment = attribTextMesh.alignment;
			credit_attribTextMesh.characterSize = attribTextMesh.characterSize;
			
			SpriteText credit_attribSpiriteText = credit_attribObject.AddComponent<SpriteText>();
			RRTextController credit_attribRRTextController = credit_attribObject.AddComponent<RRTextController>();

			credit_attribSpiriteText.maxWidth = textMaxWidth;
			credit_attribSpiriteText.Text = splittedCredits[i*2];
			// UpdateText is called after Text is set so the controller picks up the new string.
			credit_attribRRTextController.UpdateText();
			
			TextMesh credit_valueTextMesh = credit_valueObject.GetComponent<TextMesh>();
			credit_valueTextMesh.font = valueTextMesh.font;
			credit_valueTextMesh.GetComponent<Renderer>().material = valueTextMesh.GetComponent<Renderer>().material;
			credit_valueTextMesh.fontSize = valueTextMesh.fontSize;
			credit_valueTextMesh.anchor = valueTextMesh.anchor;
			credit_valueTextMesh.alignment = valueTextMesh.alignment;
			credit_valueTextMesh.characterSize = valueTextMesh.characterSize;
			
			credit_attribSpiriteText = credit_valueObject.AddComponent<SpriteText>();
			credit_attribRRTextController = credit_valueObject.AddComponent<RRTextController>();
			
			credit_attribSpiriteText.maxWidth = textMaxWidth;
			if(i*2+1 < splittedCredits.Length)
			{
				credit_attribSpiriteText.Text = splittedCredits[i*2+1];
			}
			else
			{
				credit_attribSpiriteText.Text = string.Empty;
			}
			credit_attribRRTextController.UpdateText();

			// Setting a parent keeps world scale by changing local scale, so scales are set back
			// to one to follow the parent's scale.
			m_rootCredits.transform.localScale = Vector3.one;
			creditObject.transform.localScale = Vector3.one;
			credit_attribObject.transform.localScale = Vector3.one;
			credit_valueObject.transform.localScale = Vector3.one;
		}
		
		// Hides every numbered template until Find returns null. m_creditMaxDistance ends as the
		// distance from template 1 to the last one found; with templates 1 to 4, that is 1 to 4.
		int orderNum = 1;
		GameObject nextCredit = credit1;
		while(nextCredit != null)
		{
			nextCredit.SetActive(false);
			
			orderNum += 1;
			nextCredit = GameObject.Find(orderNum + "_CREDIT");
			if(nextCredit != null)
			{
				m_creditMaxDistance = Mathf.Abs((credit1.transform.position - nextCredit.transform.position).y);
			}
		}
		
		// Scroll range is the row stack height compared with the window. For example, 10 rows at
		// spacing 1.5 in a window of 6 give |6 - 15| = 9.
		m_creditMaxMoveDistance = Mathf.Abs(m_creditMaxDistance - (m_rootCredits.transform.childCount * m_creditDistance));

		// The drag area is computed, then one update applies the starting position and fades
		// before the first frame.
		CalcRect();
		UpdateCredits();
	}
	
	/// <summary>
	/// Builds the drag rectangle around the credits panel, centred half a width to the right of its
	/// centre point, for the pointer tests in UpdateCredits.
	/// </summary>
	void CalcRect()
	{
		GameObject creditsPanelObject = prefabGO.transform.FindChild("CREDITS_TAB/UIDevelopedPanel").gameObject;		
		UIButton creditsPanelButton = creditsPanelObject.GetComponent<UIButton>();
		m_creditsMoveRect = GameUtil.CreateRectAroundUIShape(creditsPanelButton.GetCenterPoint() + (Vector3.right * creditsPanelButton.width / 2), creditsPanelButton.width, creditsPanelButton.height, 1.0f, 1.0f, null);
	}
	
	/// <summary>
	/// Runs each frame from Update while the credits tab is active. It reads one pointer, applies
	/// dragging or auto-scroll, then moves the root and fades rows near the window edges.
	/// </summary>
	void UpdateCredits()
	{
		if(false == isCreditsInit)
			return;
		
		Vector3 clickPos = Vector3.zero;
		bool isClicked = false;
		// The mouse is checked first; only without a mouse press inside the area are touches
		// scanned, and the first touch inside wins.
		if(Input.GetMouseButton(0) && m_creditsMoveRect.Contains(Input.mousePosition))
		{
			clickPos = Input.mousePosition;
			isClicked = true;
		}
		else if(Input.touchCount > 0)
		{
			for(int i=0; i<Input.touchCount; i++)
			{
				if(m_creditsMoveRect.Contains(Input.GetTouch(i).position))
				{
					clickPos = Input.GetTouch(i).position;
					isClicked = true;
					break;
				}
			}
		}
		
		if(isClicked)
		{
			idleTime = 0f;
			// check player move
			if(m_lastCreditsCursorPos != Vector3.zero)
			{
				// The pointer's movement is scaled down by 20 and follows its direction. A finger
				// moving up 40 pixels gives offsetY = -40, so the offset grows by 2 and the text
				// moves up.
				float offsetY = m_lastCreditsCursorPos.y - clickPos.y;
				m_curCreditsOffset -= (offsetY / 20.0f);
				m_curCreditsOffset = Mathf.Clamp(m_curCreditsOffset, 0.0f, m_creditMaxMoveDistance);
			}
			m_lastCreditsCursorPos = clickPos;
		}
		else
		{
			// Clearing the sentinel on release makes the next press start fresh rather than jump
			// by the distance moved while released.
			m_lastCreditsCursorPos = Vector3.zero;
		}
		
		// Dragging resets the timer every frame, so auto-scroll begins only after
		// idleTimeBeforeMove seconds without a drag; the comparison is scaled by Time.timeScale.
		idleTime += Time.deltaTime;
		// Auto Move
		if(idleTime * Time.timeScale >= idleTimeBeforeMove)
		{
			float outSpeed = 0.0f;
			// outSpeed is a fresh zero every frame, so SmoothDamp eases curMoveSpeed toward
			// moveSpeed with smoothTime moveSpeed.
			curMoveSpeed = Mathf.SmoothDamp(curMoveSpeed, moveSpeed, ref outSpeed, moveSpeed);
			if(creditPingPong)
			{
				m_curCreditsOffset += curMoveSpeed * Time.deltaTime;
				if(m_curCreditsOffset > m_creditMaxMoveDistance)
				{
					// Reaching either end reverses direction, zeroes the speed and restarts the
					// idle timer, so the scroll pauses three seconds at each end.
					creditPingPong = !creditPingPong;
					idleTime = 0f;
					curMoveSpeed = 0.0f;
				}
			}
			else
			{
				m_curCreditsOffset -= curMoveSpeed * Time.deltaTime;
				if(m_curCreditsOffset < 0.0f)
				{
					creditPingPong = !creditPingPong;
					idleTime = 0f;
					curMoveSpeed = 0.0f;
				}
			}
		}

		{
			// Rows above the window top fade over a third of the row spacing. Rows whose bottom (y
			// minus TextHeight) is inside the window are fully opaque. Rows below the bottom edge
			// fade the same way. With spacing 1.5, a row 0.25 above the top gets alpha 0.5.
			m_rootCredits.transform.position = m_rootCreditsInitPos + Vector3.up * m_curCreditsOffset;
			
			float fullAlphaPosYOffset = m_creditDistance / 3;
			for(int i=0; i<m_rootCredits.transform.childCount; i++)
			{
				GameObject creditObject = m_rootCredits.transform.GetChild(i).gameObject;
				RRTextController creditAttribRRTextController = creditObject.transform.FindChild("ATTRIB").GetComponent<RRTextController>();
				RRTextController creditValueRRTextController = creditObject.transform.FindChild("VALUE").GetComponent<RRTextController>();
				
				float alpha = 0.0f;
				if(creditObject.transform.position.y >= m_topLeftCredits.y)
				{
					alpha = Mathf.Clamp01(1.0f - (Mathf.Abs(creditObject.transform.position.y - m_topLeftCredits.y) / fullAlphaPosYOffset));
				}
				else if((creditObject.transform.position.y < m_topLeftCredits.y)
					&& (creditObject.transform.position.y - creditAttribRRTextController.TextHeight > m_topLeftCredits.y - m_creditMaxDistance))
				{
					alpha = 1.0f;
				}
				else if((creditObject.transform.position.y - creditAttribRRTextController.TextHeight <= m_topLeftCredits.y - m_creditMaxDistance))
				{
					alpha = Mathf.Clamp01(1.0f - (Mathf.Abs((creditObject.transform.position.y - creditAttribRRTextController.TextHeight) - (m_topLeftCredits.y - m_creditMaxDistance)) / fullAlphaPosYOffset));
				}
				
				// Text is kept white; only alpha changes.
				creditAttribRRTextController.SetColor(new Color(1.0f, 1.0f, 1.0f, alpha));
				creditValueRRTextController.SetColor(new Color(1.0f, 1.0f, 1.0f, alpha));
			}
		}
	}
	
	/// <summary>
	/// Partner logo handler. On TV devices it returns early; otherwise it plays a sound, stores the
	/// sponsor label and URL, asks for confirmation with OnCreditURL as the callback, and logs a
	/// partners event.
	/// </summary>
	void OnLogo1(){
		if(RREtcetera.IsAmazonFireTV () || RREtcetera.IsGoogleTV()) return;
		
		PlaySoundById(UISound.EXTRA_SOUND);

		sponsor = "MAGNAFLOW";
		m_selectedURL = "http://partners.example/partner1/";
		PopUpController.INSTANCE.ShowConfirmPopup(Language.Get("pause_confirm"), Language.Get("text_leave_game"), this, "OnCreditURL");
		
		Dictionary <string, string> screenAttributes = new Dictionary<string, string>();
		screenAttributes.Add(eLocalyticsKey.Sponsors.ToString(),sponsor);
		RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Partners.ToString(),screenAttributes);
	}

	/// <summary>
	/// Last chosen sponsor label, sent as the analytics parameter.
	/// </summary>
	string sponsor = string.Empty;

	/// <summary>
	/// Same flow as OnLogo1 without the sound, for the second partner.
	/// </summary>
	void OnLogo2(){
		if(RREtcetera.IsAmazonFireTV () || RREtcetera.IsGoogleTV()) return;
		sponsor = "ROYAL PURPLE";
		m_selectedURL = "http://partners.example/partner2/";
		PopUpController.INSTANCE.ShowConfirmPopup(Language.Get("pause_confirm"), Language.Get("text_leave_game"), this, "OnCreditURL");
		Dictionary <string, string> screenAttributes = new Dictionary<string, string>();
		screenAttributes.Add(eLocalyticsKey.Sponsors.ToString(),sponsor);
		RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Partners.ToString(),screenAttributes);
	}
	
	/// <summary>
	/// Same flow as OnLogo2 with its own sponsor label and URL.
	/// </summary>
	void OnLogo3(){
		if(RREtcetera.IsAmazonFireTV () || RREtcetera.IsGoogleTV()) return;
		sponsor = "WHITELINE";
		m_selectedURL = "http://partners.example/partner3/";
		PopUpController.INSTANCE.ShowConfirmPopup(Language.Get("pause_confirm"), Language.Get("text_leave_game"), this, "OnCreditURL");
		Dictionary <string, string> screenAttributes = new Dictionary<string, string>();
		screenAttributes.Add(eLocalyticsKey.Sponsors.ToString(),sponsor);
		RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Partners.ToString(),screenAttributes);
	}
	
	/// <summary>
	/// Same flow as OnLogo2 with its own sponsor label and URL.
	/// </summary>
	void OnLogo4(){
		if(RREtcetera.IsAmazonFireTV () || RREtcetera.IsGoogleTV()) return;
		sponsor = "CENTERFORCE";
		m_selectedURL = "http://partners.example/partner4/";
		PopUpController.INSTANCE.ShowConfirmPopup(Language.Get("pause_confirm"), Language.Get("text_leave_game"), this, "OnCreditURL");
		Dictionary <string, string> screenAttributes = new Dictionary<string, string>();
		screenAttributes.Add(eLocalyticsKey.Sponsors.ToString(),sponsor);
		RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Partners.ToString(),screenAttributes);
	}
	
	/// <summary>
	/// Same flow as OnLogo2 with its own sponsor label and URL.
	/// </summary>
	void OnLogo5(){
		if(RREtcetera.IsAmazonFireTV () || RREtcetera.IsGoogleTV()) return;
		sponsor = "MISHIMOTO";
		m_selectedURL = "http://partners.example/partner5/";
		PopUpController.INSTANCE.ShowConfirmPopup(Language.Get("pause_confirm"), Language.Get("text_leave_game"), this, "OnCreditURL");
		Dictionary <string, string> screenAttributes = new Dictionary<string, string>();
		screenAttributes.Add(eLocalyticsKey.Sponsors.ToString(),sponsor);
		RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Partners.ToString(),screenAttributes);
	}
	
	/// <summary>
	/// Same flow as OnLogo2 with its own sponsor label and URL.
	/// </summary>
	void OnLogo6(){
		if(RREtcetera.IsAmazonFireTV () || RREtcetera.IsGoogleTV()) return;
		if(RREtcetera.IsAmazonFireTV () || RREtcetera.IsGoogleTV()) return;
		sponsor = "K&N";
		m_selectedURL = "http://partners.example/partner6/";
		PopUpController.INSTANCE.ShowConfirmPopup(Language.Get("pause_confirm"), Language.Get("text_leave_game"), this, "OnCreditURL");
		Dictionary <string, string> screenAttributes = new Dictionary<string, string>();
		screenAttributes.Add(eLocalyticsKey.Sponsors.ToString(),sponsor);
		RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Partners.ToString(),screenAttributes);
	}

	/// <summary>
	/// Back first closes an open popup and stays on this screen: a query popup is confirmed through
	/// OnDone, and any other popup is cancelled. With no popup, it plays the back sound and loads
	/// the main menu.
	/// </summary>
	void OnBack()
	{
		if(PopUpController.INSTANCE.IsPopupActive(false)) {
			PopupType popupType = PopUpController.INSTANCE.currentPopUp;
			switch(popupType) {
				case PopupType.QueryPopUp:
					PopUpController.INSTANCE.OnDone();
					break;
				default:
					PopUpController.INSTANCE.OnCancel();
					break;
			}
			return;
		}
		
		if(!PopUpController.INSTANCE.IsPopupActive(false))
		{
			PlaySoundById(UISound.BACK_SOUND);	
			StartCoroutine(LoadLevelByName(eGameState.gamestate_main_menu));
		}
	}
	
	/// <summary>
	/// Pressing the already active tab re-lights its toggle instead of running SyncOptions again.
	/// </summary>
	private void OnCreditOption()
	{
		PlaySoundById(UISound.NAVIGATION_SOUND);
		
		if (m_currentState != eExtraStat.credit)
		{
			SyncOptions(eExtraStat.credit);
		}
		else
		{
			m_creditBtn.SetToggleState("ON");
		}
	}
	
	private void OnPartnerOption()
	{
		PlaySoundById(UISound.NAVIGATION_SOUND);
		
		if (m_currentState != eExtraStat.partner)
		{
			SyncOptions(eExtraStat.partner);
		}
		else
		{
			m_partnerBtn.SetToggleState("ON");
		}
	}
	
	private void OnSoundOption()
	{
		PlaySoundById(UISound.NAVIGATION_SOUND);
		
		if (m_currentState != eExtraStat.sound)
		{
			SyncOptions(eExtraStat.sound);
		}
		else
		{
			m_soundBtn.SetToggleState("ON");
		}
	}
	
	/// <summary>
	/// Confirm callback for the partner logos; it opens whatever m_selectedURL holds when the popup
	/// is accepted.
	/// </summary>
	private void OnCreditURL()
	{
		Application.OpenURL(m_selectedURL);
	}
	
	/// <summary>
	/// Band handler. On TV devices it returns early; otherwise it logs a soundtrack event, plays a
	/// sound, takes the URL from KEYS.GetBandURL with index 0 (bands 1 to 4 use 0 to 3) and opens a
	/// yes/no popup whose callback is OpenAtBrowser.
	/// </summary>
	private void OnBand1Click()
	{
		if(RREtcetera.IsAmazonFireTV () || RREtcetera.IsGoogleTV()) return;
		Dictionary <string, string> screenAttributes = new Dictionary<string, string>();
		screenAttributes.Add(eLocalyticsKey.BandName.ToString(),"Curbside");
		RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.SoundTrack.ToString(),screenAttributes);
		PlaySoundById(UISound.EXTRA_SOUND);
		
		m_selectedURL = KEYS.GetBandURL(0);
		PopUpController.INSTANCE.ShowYesNoPopup(Language.Get("pause_confirm"), Language.Get("text_leave_game"), this, "OpenAtBrowser",null,0,false,true);
	}
	
	/// <summary>
	/// Same flow as OnBand1Click for band index 1.
	/// </summary>
	private void OnBand2Click()
	{
		if(RREtcetera.IsAmazonFireTV () || RREtcetera.IsGoogleTV()) return;
		Dictionary <string, string> screenAttributes = new Dictionary<string, string>();
		screenAttributes.Add(eLocalyticsKey.BandName.ToString(),"Baliztic");
		RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.SoundTrack.ToString(),screenAttributes);
		PlaySoundById(UISound.EXTRA_SOUND);

		m_selectedURL = KEYS.GetBandURL(1);
		PopUpController.INSTANCE.ShowYesNoPopup(Language.Get("pause_confirm"), Language.Get("text_leave_game"), this, "OpenAtBrowser",null,0,false,true);
	}
	
	/// <summary>
	/// Same flow as OnBand1Click for band index 2.
	/// </summary>
	private void OnBand3Click()
	{
		if(RREtcetera.IsAmazonFireTV () || RREtcetera.IsGoogleTV()) return;
		Dictionary <string, string> screenAttributes = new Dictionary<string, string>();
		screenAttributes.Add(eLocalyticsKey.BandName.ToString(),"Morgan Hale");
		RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.SoundTrack.ToString(),screenAttributes);

		PlaySoundById(UISound.EXTRA_SOUND);
		
		m_selectedURL = KEYS.GetBandURL(2);
		PopUpController.INSTANCE.ShowYesNoPopup(Language.Get("pause_confirm"), Language.Get("text_leave_game"), this, "OpenAtBrowser",null,0,false,true);
	}
	
	/// <summary>
	/// Same flow as OnBand1Click for band index 3.
	/// </summary>
	private void OnBand4Click()
	{
		if(RREtcetera.IsAmazonFireTV () || RREtcetera.IsGoogleTV()) return;
		Dictionary <string, string> screenAttributes = new Dictionary<string, string>();
		screenAttributes.Add(eLocalyticsKey.BandName.ToString(),"Templetonpek");
		RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.SoundTrack.ToString(),screenAttributes);
		
		PlaySoundById(UISound.EXTRA_SOUND);
		
		m_selectedURL = KEYS.GetBandURL(3);
		PopUpController.INSTANCE.ShowYesNoPopup(Language.Get("pause_confirm"), Language.Get("text_leave_game"), this, "OpenAtBrowser",null,0,false,true);
	}
	
	/// <summary>
	/// Shared by the logo and band handlers. Popup callbacks read it when the popup is accepted, so
	/// it holds the URL from the most recent handler.
	/// </summary>
	private string m_selectedURL = string.Empty;
	
	/// <summary>
	/// Yes callback for the band popups.
	/// </summary>
	private void OpenAtBrowser()
	{
		Application.OpenURL(m_selectedURL);
	}
	
	
	/// <summary>
	/// Sets the current tab, sets one toggle ON and two OFF, shows the matching panel and sets the
	/// localized title.
	/// </summary>
	private void SyncOptions(eExtraStat state)
	{
		m_currentState = state;
		switch (state)
		{
		case eExtraStat.credit:
		{
			m_creditBtn.SetToggleState("ON");
			m_partnerBtn.SetToggleState("OFF");
			m_soundBtn.SetToggleState("OFF");
			
			SwitchToCreditOptions();
			m_titleText.Text = Language.Get("text_credit");
			break;
		}
			
		case eExtraStat.partner:
		{
			m_creditBtn.SetToggleState("OFF");
			m_partnerBtn.SetToggleState("ON");
			m_soundBtn.SetToggleState("OFF");
			
			SwitchToPartnerOptions();
			m_titleText.Text = Language.Get("text_partners");
			break;
		}
			
		case eExtraStat.sound:
		{
			m_creditBtn.SetToggleState("OFF");
			m_partnerBtn.SetToggleState("OFF");
			m_soundBtn.SetToggleState("ON");
			
			SwitchToSoundOptions();
			m_titleText.Text = Language.Get("soundtrack_title");
			break;
		}
		}
	}
	
	/// <summary>
	/// The panel is activated before InitCredits because GameObject.Find inside it skips inactive
	/// templates.
	/// </summary>
	private void SwitchToCreditOptions()
	{
		m_creditGO.SetActive(true);
		m_partnerGO.SetActive(false);
		m_soundFXGO.SetActive(false);
		InitCredits();
	}
	
	private void SwitchToPartnerOptions()
	{
		m_creditGO.SetActive(false);
		m_partnerGO.SetActive(true);
		m_soundFXGO.SetActive(false);
	}
	
	private void SwitchToSoundOptions()
	{
		m_creditGO.SetActive(false);
		m_partnerGO.SetActive(false);
		m_soundFXGO.SetActive(true);
	}
	
	/// <summary>
	/// Only the credits tab needs per-frame work: scrolling and fading. The other tabs do nothing
	/// here.
	/// </summary>
	protected void Update()
	{
        switch (m_currentState)
        {
            case eExtraStat.credit:
                UpdateCredits();
                break;
        }
	}
}
