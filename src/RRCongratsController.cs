/*
 * Runs the congratulations screen after a win. Initialize sets up the screen, pays the reward for
 * the current mode and difficulty, and opens an info popup. The continue button, the controller's
 * OK and cancel events and the navigation callbacks all lead to OnContinue, which closes an open
 * popup first and otherwise returns to the main menu. Controller events are bound while the screen
 * is enabled and unbound when it is disabled; the banner ad is hidden for the same span.
 */
using UnityEngine;

public class RRCongratsController : UIBase
{
	private SpriteText m_addonText;
	private int m_cashGainAmount;
	
	public override void Awake()
	{
        // The prefab name is assigned before base.Awake, so it is already in place when the base
        // method runs.
        prefabName = "CONGRATULATIONS";
        base.Awake();
    }
	
	public override void Start()
	{
        base.Start();
    }
    
    public override void Initialize()
    {
        Debug.Log ( "override -> Initialize" );
        
        base.Initialize();
        
        GameObject      refObj          = null;
        UIButton        refButton       = null;
        
        refObj                          = prefabGO.transform.FindChild("UICommonLayer/UIBotBar/UIRightArrowBtn").gameObject;
        refButton                       = refObj.GetComponent<UIButton>();
        
        // The click handler and the navigation entry both name "OnContinue" as a string, so
        // renaming that method breaks them.
        refButton.scriptWithMethodToInvoke = this;
        refButton.methodToInvoke        = "OnContinue";
        
        // The continue button is the only navigation entry and has no neighbours, so navigation
        // can only highlight it.
        AddNavButton( 	refObj, 											// OWNER
                        null,												// LEFT
                        null,												// RIGHT
                        null,												// UP
                        null,												// DOWN
                        "OnContinue", 										// CALLBACK 
                        NavigationAction.HighLightItem, 	// ACTION UP, DOWN, LEFT, RIGHT
                        NavigationAction.HighLightItem );
        
        refObj                          = prefabGO.transform.FindChild("UICommonLayer/UITextLayer/PROFILE_INFO/UIResultInfo").gameObject;
        
        SpriteText refSprite            = refObj.GetComponent<SpriteText>();
        m_addonText                     = prefabGO.transform.FindChild("UICommonLayer/UITextLayer/UITextAddup").gameObject.GetComponent<SpriteText>();
		
		m_addonText.Hide(true);

        int nCash = 0;
        // The career table and title apply in career mode; every other mode uses the tournament
        // ones. Each branch also hides the background belonging to its mode, if one is found.
        if (GameManager.Instance.PlayMode == ePlayMode.playmode_career)
        {
            nCash = GAME_SETTINGS.CAREER_REWARD_DIFF[(int)GAME_SETTINGS.GameDifficulty];

            refSprite.Text = Language.Get("text_congrats_career").ToUpper();
            
            GameObject refBck = GameObject.Find("UIBackground");

            if (refBck != null)
            {
                refBck.SetActive ( false );
            }
        }
        else
        {
            nCash = GAME_SETTINGS.TOURNAMENT_REWARD_DIFF[(int)GAME_SETTINGS.GameDifficulty];

            refSprite.Text = Language.Get("text_congrats_champ").ToUpper();

            GameObject refBck = GameObject.Find("UIBackgroundBattle");

            if (refBck != null)
            {
                refBck.SetActive ( false );
            }
        }
		
        PlaySoundById( UISound.POPUP_APPEAR );

        // give cash to player
        GameManager.Instance.Player.Money += PlayerProfile.ApplyCashBonus(nCash);

        PlaySoundById( UISound.CASH_GAIN );

        // The popup shows the base amount nCash, formatted with thousands separators; when it
        // closes, OnPopupDone is called.
        PopUpController.INSTANCE.ShowInfoPopup( Language.Get("text_cash_prize"), 
			string.Format(Language.Get("text_cash_added"), nCash.ToString("N0") ), 
            this, "OnPopupDone" );
    }
	
    /// <summary>
    /// Shows the bonus-adjusted amount as "+N" and, three seconds later, HideCashGain hides it and
    /// pays that same adjusted amount. Invoke looks the method up by name.
    /// </summary>
    void UpdateCashGain(int amount)
    {
		PlaySoundById( UISound.CASH_GAIN );
        
        m_cashGainAmount           = amount;
        
        m_addonText.Hide (false);
		m_addonText.Text = "+" + PlayerProfile.ApplyCashBonus(m_cashGainAmount).ToString("N0");
        
        Invoke("HideCashGain", 3.0f);
    }

    void HideCashGain()
    {
        m_addonText.Hide (true);

        GameManager.Instance.Player.Money += PlayerProfile.ApplyCashBonus(m_cashGainAmount);
    }
	
    void OnPopupDone()
    {
        // The continue button is highlighted only when a controller is active, so touch play shows
        // no highlight.
        if ( RRInput.AnyActiveController () )
        {
            FindNextNav();
        }
    }
    
	void PlayReward()
    {
        PlaySoundById( UISound.CASH_GAIN );
    }

    void OnContinue()
    {
        // While a popup is open, continue closes it: OnCancel when a popup type is set, OnDone
        // otherwise. Only when no popup is open does it go back to the main menu.
        if ( PopUpController.INSTANCE.IsPopupActive (false))
        {            
            if (PopUpController.INSTANCE.currentPopUp != PopupType.NoPopUp)
            {
                PopUpController.INSTANCE.OnCancel();
            }
            else
            {
                PopUpController.INSTANCE.OnDone();
            }
        }
        else
        {
            PlaySoundById( UISound.SELECTION_SOUND );
            StartCoroutine(LoadLevelByName(eGameState.gamestate_main_menu));
        }
    }

    protected override void OnEnableImpl()
    {
        // .NET delegates built over the same method and target compare equal, so the new instances
        // passed to Unbind in OnDisableImpl match these.
        RRInput.Instance.BindNavigateEvent( new RRControllerBase.RRControllerNavEvent(OnChangeNavigation) );
        RRInput.Instance.BindOkEvent( new RRControllerBase.RRControllerEvent(OnItemSelect) );
        RRInput.Instance.BindCancelEvent( new RRControllerBase.RRControllerEvent(OnContinue) );

        if (RRPlugin.RRPlugins.GetInstance().MediationController.IsImplemented())
        {
            RRPlugin.RRPlugins.GetInstance().MediationController.CloseBannerAd();
        }
    }

    protected override void OnDisableImpl()
    {
        RRInput.Instance.UnbindNavigateEvent( new RRControllerBase.RRControllerNavEvent(OnChangeNavigation) );
        RRInput.Instance.UnbindOkEvent( new RRControllerBase.RRControllerEvent(OnItemSelect) );
        RRInput.Instance.UnbindCancelEvent( new RRControllerBase.RRControllerEvent(OnContinue) );

        if (RRPlugin.RRPlugins.GetInstance().MediationController.IsImplemented())
        {
            RRPlugin.RRPlugins.GetInstance().MediationController.ShowBannerAd();
        }
    }

    void OnItemSelect()
    {
        if ( CanUseCaurrentNav && CanBeActiveNav() )
        {
            // SendMessage calls the current entry's callback by name on this object, here
            // OnContinue.
            SendMessage( currentNav.callBack );
        }
    }

    /// <summary>
    /// Moves the highlight in the given direction. A normal button loses its highlight when left;
    /// moving between two toggle buttons selects the new one; moving onto a normal button
    /// highlights it.
    /// </summary>
    void OnChangeNavigation(RRInput.eInputNavigation direction)
    {
        if ( CanUseCaurrentNav && CanBeActiveNav() && navButtonList.Count > 0 )
        {
            UIButtonNavigation nextNav = GetNavigationObject( currentNav.owner, direction );

            if (nextNav != null)
            {
                UIStateToggleBtn prevToggle = currentNav.owner.GetComponent<UIStateToggleBtn>();

                if (!prevToggle)
                {
                    SetUIControlState( currentNav.owner, false );
                }

                currentNav = nextNav;

                UIStateToggleBtn nextToggle = currentNav.owner.GetComponent<UIStateToggleBtn>();

                if (nextToggle)
                {
                    if (prevToggle)
                    {
                        OnItemSelect();
                    }
                }
                else
                {
                    SetUIControlState( currentNav.owner, true );
                }
            }
            else
            {
                print( "OnChangeNavigation -> " + direction.ToString() + " no Nav!" );
            }
        }
    }
}
