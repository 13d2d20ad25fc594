/*
 * Drives a text-entry popup with a title, a description, an input field and confirm and cancel
 * buttons, loaded from a resolution- and language-specific prefab. Awake builds the prefab, and
 * Initialize wires the buttons to OnConfirm, OnCancel and OnOpenKeyboard by method name, registers
 * controller navigation among them and then hides the popup. ShowInputHandler limits the keyboard
 * controller to arrow navigation, resets the fields and requests the on-screen keyboard, which
 * FixedUpdate polls into m_givenValue. OnConfirm or OnCancel gives normal keyboard navigation
 * back, sends the configured message to scriptToInvoke, hides the popup and raises onInputDone.
 */
using UnityEngine;
using static RRInput;
using Time = UnityEngine.Time;
using Math = System.Math;

public class UIInputController : UIBase {
    public delegate void InputEventHandler();

    public event InputEventHandler onInputDone;
    public event InputEventHandler onInputOpen;

    /// <summary>
    /// Receiver of confirmMethod and cancelMethod through SendMessage; when it is null or the
    /// method name is empty, nothing is sent.
    /// </summary>
    public MonoBehaviour scriptToInvoke;
    public string confirmMethod = string.Empty;
    public string cancelMethod = string.Empty;
    public string titleText = string.Empty;
    public string descText = string.Empty;
    public string defaultText = "NAME";
    public SpriteText.Anchor_Pos anchor = SpriteText.Anchor_Pos.Middle_Left;
    /// <summary>
    /// Maximum length kept from the keyboard text after spaces are removed; longer text is cut to
    /// its first characterLimit characters.
    /// </summary>
    public int characterLimit = 100;

    private SpriteText m_titleText;
    private SpriteText m_descText;
    private SpriteText m_inputText;
    private UIButton m_cancelBtn;
    private UIButton m_confirmBtn;
    private UIButtonExtention m_cancelBtnExt;
    private UIButtonExtention m_confirmBtnExt;
    /// <summary>
    /// Current field value, reset to defaultText on each reopening and passed as the argument of
    /// confirmMethod.
    /// </summary>
    private string m_givenValue = string.Empty;
    /// <summary>
    /// Set by the first LateUpdate after setup, so the input text is forced to defaultText only
    /// once for this instance.
    /// </summary>
    private bool m_titleInitialized;
    private bool isTakingUsername = false;
    private KeyboardController m_tempKeyboard = null;

    /// <summary>
    /// One-shot request consumed by UpdateKeyboard, set by ReInitialize and cleared when the
    /// touch-screen keyboard is opened.
    /// </summary>
    private bool openKeyBoard = false;  
    /// <summary>
    /// Static, so a request set from anywhere is consumed by the first initialised instance whose
    /// Update runs, which clears it before calling OnConfirm.
    /// </summary>
    public static bool doConfirm = false;

    public enum eMovePopupState {
        None,
        MoveUp,
        MoveDown
    }
    
    
    /// <summary>
    /// Last state applied by MoveButtons; because it starts at None, the first MoveUp or MoveDown
    /// call always moves the popup.
    /// </summary>
    private eMovePopupState movePopupState = eMovePopupState.None;


	TouchScreenKeyboard keyboard;

    public override void Start() {
      
    }
    public override void Awake() {
        InitPrefab();
        minWidthRatio = .5f;
    }

    /// <summary>
    /// Only the resources-directory loader is handled; for any other loader type, or when prefabGO
    /// already exists, nothing is created here.
    /// </summary>
    private void InitPrefab() {
        if(prefabGO == null) {
            switch(CONST.UI_LOADER_TYPE) {
                case eUIResourceLoader.ResourcesDirectory:
                    CreateFromResources();
                    break;
                default:
                    break;
            }
        }

    }

    protected override void CreateFromResources() {
        // The path joins the base path, "PROFILE_INPUT_", a resolution text and the language
        // suffix, so each resolution and language pairing loads its own prefab.
        var path = CONST.UI_PREFAB_BASE_RESOURCES_PATH + "PROFILE_INPUT_" + CONST.GetResolutionText(UIType.UIInvalid) + GAME_SETTINGS.PrefabLanguageSuffix;
        prefabGO = Instantiate(Resources.Load(path)) as GameObject;
        prefabGO.transform.localScale = new Vector3(CONST.WIDTH_RATIO,CONST.HEIGHT_RATIO,1f);

        Initialize();

    }

    public override void Initialize() {
        // Returns early once set up, so the buttons and navigation are not wired a second time.
        if(isInit)
            return;

        GameObject buttonObj = null;

        // Children are found by fixed paths inside the prefab; a missing path makes FindChild
        // return null and the .gameObject access throw.
        buttonObj = prefabGO.transform.FindChild("UIButtonLayer/UICancelBtn").gameObject;
        m_cancelBtn = buttonObj.GetComponent<UIButton>();
        m_cancelBtnExt = buttonObj.GetComponent<UIButtonExtention>();
        // Buttons call back by method name on this component, so OnCancel, OnConfirm and
        // OnOpenKeyboard must keep these names.
        m_cancelBtn.scriptWithMethodToInvoke = this;
        m_cancelBtn.methodToInvoke = "OnCancel";
        GameObject cancelButtonObj = buttonObj;

        buttonObj = prefabGO.transform.FindChild("UIButtonLayer/UIConfirmBtn").gameObject;
        m_confirmBtn = buttonObj.GetComponent<UIButton>();
        m_confirmBtnExt = buttonObj.GetComponent<UIButtonExtention>();
        m_confirmBtn.scriptWithMethodToInvoke = this;
        m_confirmBtn.methodToInvoke = "OnConfirm";
        GameObject confirmButtonObj = buttonObj;

		buttonObj = prefabGO.transform.FindChild("UICommonLayer/UIInputBar").gameObject;
		GameObject inputBarObj = buttonObj;
		UIButton inputButton = buttonObj.GetComponent<UIButton>();
		inputButton.scriptWithMethodToInvoke = this;
		inputButton.methodToInvoke = "OnOpenKeyboard";

		buttonObj = prefabGO.transform.FindChild("UITextLayer/UITextInput").gameObject;
        m_inputText = buttonObj.GetComponent<SpriteText>();
        m_inputText.Text = string.Empty;

        buttonObj = prefabGO.transform.FindChild("UITextLayer/UITextTitle").gameObject;
        m_titleText = buttonObj.GetComponent<SpriteText>();
        m_titleText.Text = titleText.ToUpper();

        buttonObj = prefabGO.transform.FindChild("UITextLayer/UITextDesc").gameObject;
        m_descText = buttonObj.GetComponent<SpriteText>();
        m_descText.Text = descText.ToUpper();

        m_givenValue = defaultText;
        isInit = true;



        // Registers the three controls for controller navigation, linking them to one another, and
        // gives each one the name of the same handler its button calls.
        AddNavButton(confirmButtonObj, new GameObject[] { cancelButtonObj }, null,
                                       new GameObject[] { inputBarObj } , null, "OnConfirm",
                                       NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        AddNavButton(cancelButtonObj, null, new GameObject[] { confirmButtonObj },
                                      new GameObject[] { inputBarObj }, null, "OnCancel",
                                      NavigationAction.HighLightItem, NavigationAction.HighLightItem);


        AddNavButton(inputBarObj, null, null,
                                  null, new GameObject[] { confirmButtonObj }, "OnOpenKeyboard",
                                  NavigationAction.HighLightItem,
                                  NavigationAction.HighLightItem);


        

        if (RRInput.AnyActiveController())
            FindNextNav();

        

        // Place under UI base
        prefabGO.transform.parent = transform;
        // Starts hidden; ShowInputHandler or OnOpenKeyboard makes it visible again through
        // ReInitialize.
        HideInputHandler();
    }

    public bool IsActive() {
        return prefabGO.activeSelf;
    }

    /// <summary>
    /// Re-initializes this instance for another use.
    /// </summary>
    private void ReInitialize() {
        // Sets isInit again, because confirm, cancel and hide clear it, and asks UpdateKeyboard to
        // open the touch-screen keyboard on its next run.
        isInit = true;
        prefabGO.SetActive(true);
        m_titleText.Text = titleText.ToUpper();
        m_descText.Text = descText.ToUpper();
        m_inputText.Text = defaultText.ToUpper();
        m_givenValue = defaultText;
        openKeyBoard = true; 
    }

   private void OnTextChange(string text) {
        m_givenValue = text;
    }

   /// <summary>
   /// Navigation, OK and update events reach this popup only while it is enabled; OnDisableImpl
   /// unbinds the same three handlers.
   /// </summary>
   protected override void OnEnableImpl()  {
       RRInput.Instance.BindNavigateEvent(new RRControllerBase.RRControllerNavEvent(OnChangeNavigation));
       RRInput.Instance.BindOkEvent(new RRControllerBase.RRControllerEvent(OnItemSelect));
       RRInput.Instance.BindUpdateEvent(new RRControllerBase.RRControllerEvent(OnXperiaUpdate));
   }

   protected override void OnDisableImpl()  {
       RRInput.Instance.UnbindNavigateEvent(new RRControllerBase.RRControllerNavEvent(OnChangeNavigation));
       RRInput.Instance.UnbindOkEvent(new RRControllerBase.RRControllerEvent(OnItemSelect));
       RRInput.Instance.UnbindUpdateEvent(new RRControllerBase.RRControllerEvent(OnXperiaUpdate));
   }

   private void OnItemSelect()
   {
       // Acts only when the base class reports a usable current navigation item, and sends that
       // item's callback name to this component.
       if (CanUseCaurrentNav && CanBeActiveNav())
           SendMessage(currentNav.callBack);
   }

   private void OnChangeNavigation(RRInput.eInputNavigation direction)
   {
       if (navButtonList.Count > 0 && CanUseCaurrentNav && CanBeActiveNav())
       {
           // Looks up the neighbour of the current item in the pressed direction; a move shifts
           // the highlight from the old owner to the new one, and a missing neighbour only logs.
           UIButtonNavigation newNav = GetNavigationObject(currentNav.owner, direction);

           if (newNav != null)
           {
               SetUIControlState(currentNav.owner, false);
               currentNav = newNav;
               SetUIControlState(currentNav.owner, true);
           }
           else
               print("OnChangeNavigation -> " + direction.ToString() + " no Nav!");
       }
   }

   /// <summary>
   /// Polled from FixedUpdate. An open request first shows the current value in the field and then
   /// opens the keyboard pre-filled with it. Once the keyboard reports done, its text loses all
   /// spaces and is cut to characterLimit, so "AB CD" with a limit of 3 becomes "ABC". The done
   /// check repeats on every later call, so the field keeps mirroring the final keyboard text.
   /// </summary>
   private void UpdateKeyboard() {
		if (openKeyBoard)
        {     
			openKeyBoard = false;
            if (m_inputText != null)
                m_inputText.Text = m_givenValue.ToUpper();

		    keyboard = TouchScreenKeyboard.Open(m_givenValue,TouchScreenKeyboardType.ASCIICapable);
                
		}
		
		if (keyboard != null && keyboard.done)  {
            m_givenValue = keyboard.text.Replace(" ", string.Empty);
            if (m_givenValue.Length > characterLimit)
                m_givenValue = m_givenValue.Substring(0, characterLimit);

            if (m_inputText != null)
                m_inputText.Text = m_givenValue.ToUpper();
		}

   }


    public void FixedUpdate()
    {
        UpdateKeyboard();
    }

  

    /// <summary>
    /// Sets the popup root's world height to 0 for MoveDown and to 2.5 otherwise, keeping x and z;
    /// asking for the current state again does nothing.
    /// </summary>
    private void MoveButtons(eMovePopupState aMovePopupState) {
        if (prefabGO != null && movePopupState != aMovePopupState) {
            movePopupState = aMovePopupState;
            if (movePopupState == eMovePopupState.MoveDown) {
                prefabGO.transform.position = new Vector3(prefabGO.transform.position.x, 0f, prefabGO.transform.position.z);
            } else {
                prefabGO.transform.position = new Vector3(prefabGO.transform.position.x, 2.5f, prefabGO.transform.position.z);
            }
        }
    }

    public override void Update() {
        if(!isInit)
            return;

        if (doConfirm)
        {
            doConfirm = false;
            OnConfirm();
        }
    }

    private void LateUpdate() {
        if(!isInit)
            return;

        if(!m_titleInitialized) {
            m_titleInitialized = true;
            m_inputText.Text = defaultText.ToUpper();
        }
    }

    /// <summary>
    /// Turns letter navigation back on after ShowInputHandler turned it off. DontRequireReceiver
    /// stops Unity from logging an error when scriptToInvoke lacks cancelMethod.
    /// </summary>
    public void OnCancel() {
        RRControllerKeyboard controllerReference = RRInput.Instance.GetController(eControllerType.Keyboard) as RRControllerKeyboard;
        if(controllerReference != null)
        {
            controllerReference.OnlyNavWithArrows = false;
        }
        
        RRPlugin.RRPattern.RRSingleton<UISoundController>.Instance.PlaySoundById(UISound.BACK_SOUND);
        if(scriptToInvoke != null && cancelMethod != string.Empty) {
            scriptToInvoke.SendMessage(cancelMethod, SendMessageOptions.DontRequireReceiver);
        }
        
        // With isInit cleared, Update and LateUpdate do nothing until ReInitialize runs.
        isInit = false;
        prefabGO.SetActive(false);


        if (onInputDone != null)
            onInputDone();
    }

    private void OnConfirm() {
        RRControllerKeyboard controllerReference = RRInput.Instance.GetController(eControllerType.Keyboard) as RRControllerKeyboard;
        if(controllerReference != null)
        {
            controllerReference.OnlyNavWithArrows = false;
        }
        // Cleared here as well, so a static request that arrives alongside a button press cannot
        // trigger a second confirm in a later Update.
        doConfirm = false;
        RRPlugin.RRPattern.RRSingleton<UISoundController>.Instance.PlaySoundById(UISound.SELECTION_SOUND);
        if(scriptToInvoke != null && confirmMethod != string.Empty) {
            // Passes the entered value as the single argument, or defaultText if the keyboard
            // never reported done.
            scriptToInvoke.SendMessage(confirmMethod, m_givenValue, SendMessageOptions.DontRequireReceiver);
        }
        isInit = false;
        prefabGO.SetActive(false);


        if (onInputDone != null)
            onInputDone();
    }

    /// <summary>
    /// Reopening from the input bar resets the field to defaultText, and the keyboard then opens
    /// pre-filled with that value rather than the earlier text.
    /// </summary>
    private void OnOpenKeyboard() {
        RRPlugin.RRPattern.RRSingleton<UISoundController>.Instance.PlaySoundById(UISound.TOGGLE_SOUND);
        ReInitialize();
    }

    /// <summary>
    /// Stores a finished value and makes both buttons usable again.
    /// </summary>
    private void OnKeyboardDone(string inputValue) {
        m_givenValue = inputValue;
        m_cancelBtn.controlIsEnabled = true;
        m_confirmBtn.controlIsEnabled = true;
    }

    public void ShowInputHandler(string cancelText, string confirmText) {
        // Letters are typed while the prompt is open, so only the arrows navigate (OnCancel and
        // OnConfirm give WASD back).
        RRControllerKeyboard controllerReference = RRInput.Instance.GetController(eControllerType.Keyboard) as RRControllerKeyboard;
        if(controllerReference != null)
        {
            controllerReference.OnlyNavWithArrows = true;
        }

        // Labels are forced to upper case, like the title, the description and the field text.
        m_cancelBtnExt.SetTextByForce(cancelText.ToUpper());
        m_confirmBtnExt.SetTextByForce(confirmText.ToUpper());

        if (onInputOpen != null)
            onInputOpen();

        // onInputOpen listeners run before the fields are reset and the keyboard is requested.
        ReInitialize();

        if (RRInput.AnyActiveController())
        {
            // With a controller active, the old highlight is cleared before a first item is
            // selected again.
            ItemDeselect();
            FindNextNav();
        }
    }

    /// <summary>
    /// Hides the popup without sending any message or raising onInputDone.
    /// </summary>
    public void HideInputHandler() {
        isInit = false;
        prefabGO.SetActive(false);
    }
}
