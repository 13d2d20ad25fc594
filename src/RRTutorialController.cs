/*
 * Runs a paged tutorial screen. Initialize finds the SLIDE_TAB container and the arrow buttons,
 * wires their click and gamepad callbacks, and shows page 1. OnBack and OnContinue step m_index
 * through the child pages named "1" to "8", sliding the old and new pages with iTween and locking
 * input until HidePrevSlide runs simulationTime seconds later. m_index also picks the title text
 * and decides whether the back arrow is hidden. Continuing past the last page sets up the global
 * race settings and loads the parking track; going back from page 1 loads the scene stored in
 * PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;

public class RRTutorialController : UIBase {

	/// <summary>
	/// Parent of the pages. NextPage and PreviousPage look pages up by name with
	/// m_index.ToString(), so the children must be named "1" to "8".
	/// </summary>
	private GameObject m_sliderGO = null;
	private GameObject m_backGO = null;
	private GameObject m_continueGO = null;
	private SpriteText m_titleText = null;
	private bool m_isSliding = false;
	/// <summary>
	/// 1-based current page. OnBack stops at 1 and OnContinue stops at 8, which keeps it between 1
	/// and 8.
	/// </summary>
	private int m_index = 1;
	/// <summary>
	/// Horizontal slide distance in local units. ConfigButtons multiplies it by CONST.WIDTH_RATIO,
	/// so with a ratio of 1.5 it becomes 90.
	/// </summary>
	private float m_bgWidth = 60.0f;
	/// <summary>
	/// Start x of the continue arrow in InitialSimulation, which then tweens it to 0.
	/// </summary>
	private float xOffSet = 20.0f;
	/// <summary>
	/// Length in seconds of every tween, and also the delay before HidePrevSlide, so unlocking
	/// happens when the tween ends.
	/// </summary>
	private float simulationTime = 1.0f;

	/// <summary>
	/// Set by NextPage and PreviousPage and cleared by HidePrevSlide. It blocks OnBack,
	/// OnItemSelect, OnChangeNavigation and further page changes while a slide runs.
	/// </summary>
	private bool lockInput = false;
	/// <summary>
	/// The outgoing page of the current slide; HidePrevSlide hides it once the slide is done.
	/// </summary>
	private GameObject previousGO = null;
	private GameObject nextGO = null;

	

	public override void Awake(){
		prefabName = "TUTORIAL";
		base.Awake();
	}
	
	public override void Start () { 
		base.Start();
	}
	
	public override void Initialize(){

		Debug.Log("override -> Initialize");

		base.Initialize();

		// Runs after base.Initialize. ConfigButtons must run before InitialSimulation, because
		// InitialSimulation uses m_backGO, m_continueGO and m_titleText.
		m_sliderGO = prefabGO.transform.FindChild("SLIDE_TAB").gameObject;
		
		ConfigButtons();
		InitialSimulation();

	}

	void ConfigButtons(){
			
		GameObject buttonGO = null;
		UIButton uiButton = null;

		// back button
		buttonGO = prefabGO.transform.FindChild("UICommonLayer/UIBotBar/UILeftArrowBtn").gameObject;
		uiButton = buttonGO.GetComponent<UIButton>();
		uiButton.scriptWithMethodToInvoke = this;
		uiButton.methodToInvoke = "OnBack";
		m_backGO = buttonGO;
		
		// continue button
		buttonGO = prefabGO.transform.FindChild("UICommonLayer/UIBotBar/UIRightArrowBtn").gameObject;
		uiButton = buttonGO.GetComponent<UIButton>();
		uiButton.scriptWithMethodToInvoke = this;
		uiButton.methodToInvoke = "OnContinue";
		m_continueGO = buttonGO;
		
		// control title text
		buttonGO = prefabGO.transform.FindChild("UICommonLayer/UITitleText").gameObject;
		m_titleText = buttonGO.GetComponent<SpriteText>();
		
		// bg btn
		buttonGO = prefabGO.transform.FindChild("UICommonLayer/UIBackground").gameObject;
		uiButton = buttonGO.GetComponent<UIButton>();
		
		// bg with
		m_bgWidth *= CONST.WIDTH_RATIO;

		// Each arrow names the other as its neighbour. The string is the method OnItemSelect later
		// calls through SendMessage.
		AddNavButton(m_continueGO, new GameObject[]{ m_backGO }, null , null, null , "OnContinue", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
		AddNavButton(m_backGO, null , new GameObject[]{ m_continueGO }, null, null , "OnBack", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
	}
	


	void OnBack(){
		
		if (!lockInput) {
			PlaySoundById(UISound.BACK_SOUND);
			// The back arrow stays hidden on page 1 and is shown on every other page.
			if (m_index == 1) {
				m_backGO.SendMessage ("Hide", true, SendMessageOptions.DontRequireReceiver);
			} else {
				m_backGO.SendMessage ("Hide", false, SendMessageOptions.DontRequireReceiver);
			}
			
			if (m_index > 1) {
				if (!m_isSliding)
					PreviousPage ();
			} else {
				// If no previous scene is stored, the current scene's name is used, so the current
				// level reloads.
				string sceneName = PlayerPrefs.GetString (CONST.KEY_PREV_SCENE, Application.loadedLevelName);
				StartCoroutine (LoadLevelByName (sceneName));
			}
		}
	}

	void OnContinue(){

		PlaySoundById(UISound.SELECTION_SOUND);
		if (!m_isSliding) {

			// Pages 1 to 7 slide forward. On page 8, continue starts the tutorial race instead.
			if (m_index < 8) {
				NextPage ();
			} else {
				
				Dictionary<string, string> dictionary = new Dictionary<string, string> ();
				dictionary.Add ("TutorialCompleted", "Complete_Count");
				
				RRPlugin.RRPlugins.GetInstance ().Analytics.LogEventWithParameters ((eLocalyticsEventTag.Mode_Tutorial).ToString (), dictionary);
				CONST.TUTORIAL_LOADED_BY = PlayerPrefs.GetString (CONST.KEY_PREV_SCENE, Application.loadedLevelName);
				GameManager.Instance.PlayMode = ePlayMode.playmode_tutorial;
				CONST.TRACK_TYPE = eTrack.parking;
				CONST.CAR_TYPE = GameManager.Instance.Player.GetCurrentCar ();
				// The stage is the current car's costume bodyKit value, cast to eCarStage.
				CONST.CAR_STAGE = (eCarStage)CAR_CUSTOMIZATION.GetCarCostume (CONST.CAR_TYPE).bodyKit;
				
				// The session is reset and then marked valid before the track scene loads.
				SESSION.Reset ();
				SESSION.VALID = true;

				StartCoroutine (LoadLevelByName (TRACKS.GetSceneNameFromTrack (CONST.TRACK_TYPE)));

			}
		}
	}


	// ---------------------
	// simulate on start
	// ---------------------
	void InitialSimulation(){ 
		
		GameObject tmpGO = null;
		m_backGO.SendMessage ("Hide", true, SendMessageOptions.DontRequireReceiver);
		tmpGO = m_continueGO;
		// The continue arrow starts xOffSet to the right and glides linearly to x = 0.
		tmpGO.transform.localPosition = new Vector3(xOffSet,tmpGO.transform.localPosition.y,tmpGO.transform.localPosition.z);
		iTween.MoveTo(tmpGO, iTween.Hash ("x", 0,"islocal",true, "time", simulationTime,"easeType","linear"));
		
		// preview
		tmpGO = m_sliderGO.transform.Find("1").gameObject;
		
		// All pages are hidden first, then page 1 is unhidden. Reversing the order would hide page
		// 1 as well, since it is a child of the slider.
		m_sliderGO.BroadcastMessage("Hide",true,SendMessageOptions.DontRequireReceiver);
		tmpGO.BroadcastMessage("Hide",false,SendMessageOptions.DontRequireReceiver);
		
		SyncWithPage();

		if(RRInput.AnyActiveController())
		{
			OnGamePadOpen();
		}
		
	}
	
	// ---------------------
	// next page
	// ---------------------
	void NextPage(){

		if (!lockInput) {

			// Both the global and the local lock are set here and both are released in
			// HidePrevSlide.
			UIManager.instance.LockInput ();
			lockInput = true;

			m_backGO.SendMessage ("Hide", false, SendMessageOptions.DontRequireReceiver);

			previousGO = m_sliderGO.transform.Find (m_index.ToString ()).gameObject;
			nextGO = m_sliderGO.transform.Find ((m_index + 1).ToString ()).gameObject;
			// With m_bgWidth 60, the outgoing page goes from 0 to -60 while the incoming page goes
			// from 60 to 0, so both move left together.
			previousGO.transform.localPosition = new Vector3 (0, previousGO.transform.localPosition.y, previousGO.transform.localPosition.z);
			iTween.MoveTo (previousGO, iTween.Hash ("x", -m_bgWidth, "islocal", true, "time", simulationTime, "easeType", "linear"));

			nextGO.transform.localPosition = new Vector3 (m_bgWidth, nextGO.transform.localPosition.y, nextGO.transform.localPosition.z);
			iTween.MoveTo (nextGO, iTween.Hash ("x", 0, "islocal", true, "time", simulationTime, "easeType", "linear"));

			// Both pages stay visible during the slide; only the outgoing one is hidden
			// afterwards.
			previousGO.BroadcastMessage ("Hide", false, SendMessageOptions.DontRequireReceiver);
			nextGO.BroadcastMessage ("Hide", false, SendMessageOptions.DontRequireReceiver);
			
			// m_index is incremented before SyncWithPage, so the title shows the new page.
			m_index++;

			SyncWithPage ();
			
			m_isSliding = true;
			Invoke ("HidePrevSlide", simulationTime);
		}
	}
	
	void PreviousPage(){

		if (!lockInput) {

			UIManager.instance.LockInput ();
			lockInput = true;

			// Leaving page 2 for page 1 hides the back arrow.
			if (m_index - 1 == 1) {
				m_backGO.SendMessage ("Hide", true, SendMessageOptions.DontRequireReceiver);
			}

			previousGO = m_sliderGO.transform.Find (m_index.ToString ()).gameObject;
			nextGO = m_sliderGO.transform.Find ((m_index - 1).ToString ()).gameObject;

			previousGO.transform.localPosition = new Vector3 (0, previousGO.transform.localPosition.y, previousGO.transform.localPosition.z);
			// This mirrors NextPage: the outgoing page moves to +m_bgWidth and the incoming page
			// comes in from -m_bgWidth.
			iTween.MoveTo (previousGO, iTween.Hash ("x", m_bgWidth, "islocal", true, "time", simulationTime, "easeType", "linear"));

			nextGO.transform.localPosition = new Vector3 (-m_bgWidth, nextGO.transform.localPosition.y, nextGO.transform.localPosition.z);
			iTween.MoveTo (nextGO, iTween.Hash ("x", 0, "islocal", true, "time", simulationTime, "easeType", "linear"));

			previousGO.BroadcastMessage ("Hide", false, SendMessageOptions.DontRequireReceiver);
			nextGO.BroadcastMessage ("Hide", false, SendMessageOptions.DontRequireReceiver);
			
			m_index--;
			
			SyncWithPage ();
			
			m_isSliding = true;
			Invoke ("HidePrevSlide", simulationTime);
		}
	}

	void HidePrevSlide(){
		m_isSliding = false;
		previousGO.BroadcastMessage("Hide",true,SendMessageOptions.DontRequireReceiver);
		UIManager.instance.UnlockInput (false);
		lockInput = false;
	}
	
	void SyncWithPage(){

		// Builds the key from the page number, so page 3 reads "tutorial_title3", and shows it in
		// upper case.
		m_titleText.Text = Language.Get("tutorial_title"+m_index).ToUpper();
	}

	protected override void OnEnableImpl()
	{
		// Bound on enable and unbound one-for-one in OnDisableImpl. Cancel and the device back key
		// both go to OnBack.
		RRInput.Instance.BindNavigateEvent(OnChangeNavigation);
		RRInput.Instance.BindOkEvent(OnItemSelect);
		RRInput.Instance.BindCancelEvent(OnBack);
		RRInput.Instance.BindDeviceBackEvent(OnBack);
	}

	protected override void OnDisableImpl()
	{
		
		RRInput.Instance.UnbindNavigateEvent(OnChangeNavigation);
		RRInput.Instance.UnbindOkEvent(OnItemSelect);
		RRInput.Instance.UnbindCancelEvent(OnBack);
		RRInput.Instance.UnbindDeviceBackEvent(OnBack);
	}

	void OnItemSelect()
	{
		if(CanUseCaurrentNav && CanBeActiveNav() && !lockInput)
		{
			// Calls the callback name given to AddNavButton, such as "OnContinue".
			SendMessage(currentNav.callBack);
		}
	}

	void OnChangeNavigation (RRInput.eInputNavigation direction)
	{
		// Needs at least one registered navigation button.
		if (CanUseCaurrentNav && CanBeActiveNav () && navButtonList.Count > 0 && !lockInput) {

			UIButtonNavigation nextNav = GetNavigationObject (currentNav.owner, direction);
			if (nextNav != null) {
				// A toggle button keeps its state when focus leaves it; other controls lose their
				// highlight.
				UIStateToggleBtn curStateToggle = currentNav.owner.GetComponent<UIStateToggleBtn>();
				if(curStateToggle)
				{

				}
				else
				{
					SetUIControlState(currentNav.owner, false);
				}
				currentNav = nextNav;
				UIStateToggleBtn nexStateToggle = currentNav.owner.GetComponent<UIStateToggleBtn>();
				if(nexStateToggle)
				{
					// Moving from one toggle to another selects the new toggle at once.
					if(curStateToggle)
					{
						OnItemSelect();
					}
				}
				else
				{
					SetUIControlState(currentNav.owner, true);
				}
			}
			else {
				// There is no neighbour in that direction, so focus stays where it is.
				MonoBehaviour.print("OnChangeNavigation -> " + direction.ToString() + " no Nav!");
			}
		}
	}
}
