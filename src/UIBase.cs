/*
 * Base for UI screens. It loads the screen's prefab from Resources, scales it to the screen ratios
 * and wires up the UI camera. It also drives gamepad navigation over a list of registered buttons,
 * handles level loading and leaderboard calls, and runs the reward-video and offer-wall flows
 * through the mediation plugin. OnEnable and OnDisable bind and unbind input and banner callbacks
 * and then hand off to the abstract Impl hooks. Navigation state lives in currentNav, m_pushedNav
 * and navButtonList. The static isLoading flag is shared by every screen, so a second level load
 * is ignored until some screen runs Initialize.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RRPlugin;
using RRPlugin.RRPattern;

public abstract class UIBase : MonoBehaviour
{
	#region Methods

	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
		// Only the Resources loader builds the prefab here; with the asset-bundle directory
		// setting, nothing is created or initialized by this method.
		switch (CONST.UI_LOADER_TYPE)
		{
			case eUIResourceLoader.LocalAssetBundleDirectory:
				break;
			case eUIResourceLoader.ResourcesDirectory:
				CreateFromResources();
				break;
		}

		UIManager.instance.isMultitouchEnabled = false;
	}

	public void OnDestroy()
	{
	}

	public virtual void OnScreenResize()
	{
		CONST.RefreshScreenRatio();

		if (prefabGO != null && prefabGO.transform != null)
		{
			// Width is clamped to at least minWidthRatio, e.g. a WIDTH_RATIO of 0.005 becomes
			// 0.01, while height takes the ratio unchanged.
			prefabGO.transform.localScale = new Vector3(Mathf.Max(minWidthRatio, CONST.WIDTH_RATIO),
				CONST.HEIGHT_RATIO,
				1.0f
			);
		}
	}

	protected virtual void CreateFromResources()
	{
		string prefabRetina = string.Empty;

		// A forced name wins and skips the resolution text; otherwise HUD prefabs use the in-game
		// language suffix and all others the normal one.
		if (forcedPrefabName != string.Empty)
		{
			prefabRetina = CONST.UI_PREFAB_BASE_RESOURCES_PATH + forcedPrefabName + GAME_SETTINGS.PrefabLanguageSuffix;
		}
		else if (prefabName.Contains("INGAMEHUD"))
		{
			prefabRetina = CONST.UI_PREFAB_BASE_RESOURCES_PATH + prefabName + "_" + CONST.GetResolutionText(UIType.UIInvalid) + GAME_SETTINGS.IngamePrefabLanguageSuffix;
		}
		else
		{
			prefabRetina = CONST.UI_PREFAB_BASE_RESOURCES_PATH + prefabName + "_" + CONST.GetResolutionText(UIType.UIInvalid) + GAME_SETTINGS.PrefabLanguageSuffix;
		}
		try
		{
			// If loading or instantiating throws, the catch retries with the Retina prefab name; a
			// second failure is not caught.
			prefabGO = Instantiate(Resources.Load(prefabRetina)) as GameObject;
		}
		catch (Exception ex)
		{
			Debug.LogWarning("Exception when creating resource:[" + prefabRetina + "]\nException:" + ex.Message + "\nTrying to load 960 asset...");

			// backup just incase
			prefabRetina = CONST.GetPrefabNameComplete(UIType.UIRetina, prefabName);
			Debug.Log(prefabRetina);
			prefabGO = Instantiate(Resources.Load(prefabRetina)) as GameObject;
		}

		// Scale is set before Initialize so the camera wiring and subclass setup see the final
		// size.
		prefabGO.transform.localScale = new Vector3(
			CONST.WIDTH_RATIO,
			CONST.HEIGHT_RATIO,
			1.0f
		);

		Initialize();
	}

	protected void HideLoadingScreen()
	{
		// Unloads the textures used by the background and loading-icon renderers of every loading
		// screen, then destroys each screen. It is called by name through Invoke, so renaming it
		// breaks Initialize.
		RRLoadingScreenController[] loadingscreens = (
			RRLoadingScreenController[]
		)FindObjectsOfType(typeof(RRLoadingScreenController));

		foreach (RRLoadingScreenController loadingscreen in loadingscreens)
		{
			Renderer[] renderers = loadingscreen.GetComponentsInChildren<Renderer>();

			foreach (Renderer renderer in renderers)
			{
				if (renderer.gameObject.name.Contains("UIBackground")
					|| renderer.gameObject.name.Contains("UILoadingIcon"))
				{
					foreach (Material mat in renderer.materials)
					{
						Debug.Log("Unloading: " + mat.name);
						Resources.UnloadAsset(mat.mainTexture);
					}
				}
			}

			Destroy(loadingscreen.gameObject);
		}
	}

	protected virtual void OnEnable()
	{
		// Each bind here is matched by an unbind in OnDisable; both are guarded, so a missing
		// input or mediation singleton skips that pair.
		if (RRInput.Instance)
		{
			RRInput.Instance.BindListenToActivity(OnActivity);
			RRInput.Instance.BindListenToTouch(OnTouch);
		}

		if (RRMediation.RRMediationController.INSTANCE != null)
		{
			RRMediation.RRMediationController.INSTANCE.getBannerTypeForScene += GetBannerTypeForScene;
		}

		OnEnableImpl();
	}

	protected virtual void OnDisable()
	{
		if (RRInput.Instance)
		{
			RRInput.Instance.UnbindListenToActivity(OnActivity);
			RRInput.Instance.UnbindListenToTouch(OnTouch);
		}

		if (RRMediation.RRMediationController.INSTANCE != null)
		{
			RRMediation.RRMediationController.INSTANCE.getBannerTypeForScene -= GetBannerTypeForScene;
		}

		OnDisableImpl();
	}

	protected virtual void OnActivity(bool everHadActivity)
	{
		// Navigation opens only on activity reported with everHadActivity false; a touch always
		// closes it.
		if (everHadActivity)
		{
			return;
		}

		OnGamePadOpen();
	}

	protected virtual void OnTouch()
	{
		OnGamePadClose();
	}

	protected virtual void OnGamePadOpen()
	{
		// Picks a first item only when buttons are registered, no popup blocks navigation and the
		// current item is not usable.
		if (navButtonList.Count > 0 && CanBeActiveNav() && !CanUseCaurrentNav)
		{
			FindNextNav();
		}
	}

	public virtual void Initialize()
	{
		// The very large drag threshold makes drags effectively never register, so touches stay
		// taps.
		UIManager.instance.dragThreshold = 999999.0f;

		if (autoDestoryLoading)
		{
			// With the default delay of 0, the loading screen is removed on the next Invoke check,
			// not inside this call.
			Invoke("HideLoadingScreen", loadingDelay);
		}

		isInit = true;
		// isLoading is static, so this re-enables level loading for every screen.
		isLoading = false;

		// Only the first camera named UICamera is used; all PackedSprites under the prefab,
		// including inactive ones, are pointed at it, so prefabGO must already exist.
		Camera[] allCams = Camera.allCameras;
		foreach (var cam in allCams)
		{
			if (cam.name == "UICamera")
			{
				this.uiCamera = cam;

				// Hack to correct the render camera for packed images
				PackedSprite[] renderers = this.prefabGO.GetComponentsInChildren<PackedSprite>(true);
				foreach (PackedSprite ps in renderers)
				{
					ps.RenderCamera = this.uiCamera;
				}
				break;
			}
		}
	}

	public virtual void Update()
	{
	}

	public void PlaySoundById(UISound id)
	{
		if (UISoundController.Instance)
		{
			UISoundController.Instance.PlaySoundById(id);
		}
	}

	public IEnumerator LoadLevelByName(eGameState mode)
	{
		// The static guard makes a call during another load finish without doing anything. This
		// overload locks input through LockInput, while the string overload sets blockInput.
		if (isLoading == false)
		{
			isLoading = true;
			UIManager.instance.LockInput();
			// save profile
			PlayerProfile playerInfo = GameManager.Instance.Player;
			// Progress is saved before the scene change so it survives the load.
			PlayerPrefsExt.SetInt(CONST.KEY_GAME_PROGRESS, playerInfo.Progress);
			PlayerPrefsExt.Save();

			string levelName = GameManager.GetLevelName(mode);

			// set current game state
			GameManager.Instance.GameState = mode;

			// loading level
			yield return StartCoroutine(LevelLoading.INSTANCE.LoadLevelByName(levelName));
		}
	}

	public IEnumerator LoadLevelByName(string levelName)
	{
		if (isLoading == false)
		{
			isLoading = true;
			UIManager.instance.blockInput = true;
			// save profile
			PlayerProfile playerInfo = GameManager.Instance.Player;
			PlayerPrefsExt.SetInt(CONST.KEY_GAME_PROGRESS, playerInfo.Progress);
			PlayerPrefsExt.Save();

			// set current game state
			if (GameManager.GetLevelState(levelName) != eGameState.gamestate_none)
			{
				GameManager.Instance.GameState = GameManager.GetLevelState(levelName);
			}
			else
			{
				Debug.LogWarning("Cannot find game state for level name [" + levelName + "]");
			}

			// loading level
			yield return StartCoroutine(LevelLoading.INSTANCE.LoadLevelByName(levelName));
		}
	}

	public void RemoveNavButton(GameObject ownerB)
	{
		UIButtonNavigation navItem = GetNavigationObject(ownerB);

		if (navItem != null)
		{
			// Removes only the first entry whose owner matches; a null lookup leaves the list
			// unchanged.
			navButtonList.Remove(navItem);
		}
	}

	public void AddNavButton(UIButton ownerB, GameObject[] leftB, GameObject[] rightB, GameObject[] upB, GameObject[] downB)
	{
		// add to nav items
		if (ownerB != null)
		{
			// A null button is ignored; the button's own methodToInvoke becomes the navigation
			// callback.
			AddNavButton(ownerB.gameObject, leftB, rightB, upB, downB, ownerB.methodToInvoke);
		}
	}

	public void AddNavButton(GameObject ownerB, GameObject[] leftB, GameObject[] rightB, GameObject[] upB, GameObject[] downB, string func, NavigationAction selectAction = NavigationAction.HighLightItem, NavigationAction deselectAction = NavigationAction.HighLightItem)
	{
		// add to nav items
		UIButtonNavigation btnNavigation = new UIButtonNavigation(ownerB, leftB, rightB, upB, downB, func, selectAction, deselectAction);
		// No duplicate check: a second entry for the same owner is appended, and lookups only ever
		// return the first.
		navButtonList.Add(btnNavigation);
	}
	public void ChangeNavCallBack(GameObject navGo, string newMethod)
	{
		UIButtonNavigation navItem = GetNavigationObject(navGo);
		if (navItem != null)
		{
			// The new name is what SelectItem and deselect actions later send with SendMessage.
			navItem.callBack = newMethod;
		}
	}

	public UIButtonNavigation GetNavigationObject(GameObject obj)
	{
		foreach (UIButtonNavigation navItem in this.navButtonList)
		{
			if (navItem.owner == obj)
			{
				return navItem;
			}
		}

		return null;
	}

	public UIButtonNavigation GetNavigationObject(GameObject obj, RRInput.eInputNavigation direction)
	{
		// For the matching owner, the neighbours for the requested direction are tried in array
		// order, and the first usable one is returned. A missing neighbour array, or no usable
		// neighbour, gives null.
		foreach (UIButtonNavigation navItem in this.navButtonList)
		{
			if (navItem.owner == obj)
			{
				if (direction == RRInput.eInputNavigation.Up && navItem.upNav != null)
				{
					foreach (GameObject target in navItem.upNav)
					{
						var navigationItem = TryUseForNavigation(target);
						if (navigationItem != null)
						{
							return navigationItem;
						}
					}
				}
				else if (direction == RRInput.eInputNavigation.Down && navItem.downNav != null)
				{
					foreach (GameObject target in navItem.downNav)
					{
						var navigationItem = TryUseForNavigation(target);
						if (navigationItem != null)
						{
							return navigationItem;
						}
					}
				}
				else if (direction == RRInput.eInputNavigation.Left && navItem.leftNav != null)
				{
					foreach (GameObject target in navItem.leftNav)
					{
						var navigationItem = TryUseForNavigation(target);
						if (navigationItem != null)
						{
							return navigationItem;
						}
					}
				}
				else if (direction == RRInput.eInputNavigation.Right && navItem.rigthNav != null)
				{
					foreach (GameObject target in navItem.rigthNav)
					{
						var navigationItem = TryUseForNavigation(target);
						if (navigationItem != null)
						{
							return navigationItem;
						}
					}
				}
			}
		}

		return null;
	}

	private UIButtonNavigation TryUseForNavigation(GameObject target)
	{
		// A target is usable only if it is active, has a SpriteRoot that is not hidden and is
		// itself registered in navButtonList.
		if (target != null
			&& target.active)
		{
			SpriteRoot spriteRoot = target.GetComponent<SpriteRoot>();
			if (spriteRoot != null && !spriteRoot.IsHidden())
			{
				foreach (UIButtonNavigation navIter in this.navButtonList)
				{
					if (target == navIter.owner)
					{
						return navIter;
					}
				}
			}
		}
		return null;
	}

	#region Controller Navigation Methods

	/// <summary>
	/// Checks only that the owner exists and is active, not whether its sprite is hidden.
	/// </summary>
	protected bool CanUseCaurrentNav
	{
		get
		{
			if (currentNav != null
			    && currentNav.owner != null
			    && currentNav.owner.active)
			{
				return true;
			}

			return false;
		}
	}

	protected bool CanUseNav(UIButtonNavigation navItem)
	{
		if (navItem != null
		    && navItem.owner != null
		    && navItem.owner.active)
		{
			return true;
		}

		return false;
	}

	protected void SetUIControlState(GameObject target, bool active)
	{
		// HACK - 'sigh' This just doesn't work like it should
		//        At least get the state change correct so we can at least click
		UIButton myBtn = target.GetComponent<UIButton>();
		UISlider mySlider = target.GetComponent<UISlider>();
		UIStateToggleBtn myToggleBtn = target.GetComponent<UIStateToggleBtn>();

		// A UIButton is checked first, so an object that also has a slider or toggle is treated as
		// a button.
		if (active)
		{
			if (myBtn)
			{
				myBtn.SetControlState(UIButton.CONTROL_STATE.OVER);
				// BroadcastMessage also reaches child components, with no receiver required.
				target.BroadcastMessage("SetHover", SendMessageOptions.DontRequireReceiver);
			}
			else if (mySlider)
			{
				// Sliders must have a child named "<slider name> - Knob"; the knob, not the
				// slider, shows the state.
				GameObject knob = target.transform.Find(target.name + " - Knob").gameObject;
				UIScrollKnob scrollKnob = knob.GetComponent<UIScrollKnob>();

				scrollKnob.SetControlState(UIButton.CONTROL_STATE.OVER);
			}
			else if (myToggleBtn)
			{
				myToggleBtn.SetToggleState("ON");
			}
			else
			{
				Debug.LogWarning("UIButton, UISlider and UIStateToggleBtn are handled only!");
			}
		}
		else
		{
			if (myBtn)
			{
				myBtn.SetControlState(UIButton.CONTROL_STATE.NORMAL);
				target.BroadcastMessage("SetNormal", SendMessageOptions.DontRequireReceiver);
			}
			else if (mySlider)
			{
				GameObject knob = target.transform.Find(target.name + " - Knob").gameObject;
				UIScrollKnob scrollKnob = knob.GetComponent<UIScrollKnob>();

				scrollKnob.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			}
			else if (myToggleBtn)
			{
				myToggleBtn.SetToggleState("OFF");
			}
			else
			{
				Debug.LogWarning("UIButton, UISlider and UIStateToggleBtn are handled only!");
			}
		}
	}

	private void SelectNavItem(UIButtonNavigation navItem)
	{
		if (CanUseNav(navItem))
		{
			if (navItem.selectionAction == NavigationAction.HighLightItem)
			{
				SetUIControlState(navItem.owner, true);
			}
			else if (navItem.selectionAction == NavigationAction.SelectItem)
			{
				SetUIControlState(navItem.owner, true);
				// The callback is sent to this screen's GameObject, not to the navigation owner.
				SendMessage(navItem.callBack);
			}
		}
	}

	private void DeSelectNavItem(UIButtonNavigation navItem)
	{
		if (CanUseNav(navItem))
		{
			if (navItem.deSelectionAction == NavigationAction.HighLightItem)
			{
				SetUIControlState(navItem.owner, false);
			}
			else if (navItem.deSelectionAction == NavigationAction.SelectItem)
			{
				SetUIControlState(navItem.owner, false);
				SendMessage(navItem.callBack);
			}
		}
	}

	protected void OnXperiaUpdate()
	{
		// Re-applies the highlight to the current item whenever input is available.
		if (RRInput.Instance.IsInputAvailable() && CanUseCaurrentNav)
		{
			SetUIControlState(currentNav.owner, true);
		}
	}

	protected virtual void OnGamePadClose()
	{
		ItemDeselect();
	}

	protected void ItemDeselect()
	{
		if (CanUseCaurrentNav)
		{
			SetUIControlState(currentNav.owner, false);
			// The item is returned to its normal state before the reference is dropped.
			currentNav = null;
		}
	}

	protected void PushNavBy(GameObject newOwner)
	{
		if (CanUseCaurrentNav)
		{
			// Only one item is saved: a second push overwrites the first, and a push with no
			// usable current item keeps whatever was saved before.
			m_pushedNav = currentNav;
			SetUIControlState(m_pushedNav.owner, false);
		}

		if (newOwner != null)
		{
			SetNavBy(newOwner);
		}
	}

	protected void PopNav()
	{
		// Restores the saved item if its owner is still active; otherwise the first usable item in
		// the list is selected.
		if (m_pushedNav != null && m_pushedNav.owner.active)
		{
			currentNav = m_pushedNav;
			SetUIControlState(m_pushedNav.owner, true);
			m_pushedNav = null;
		}
		else
		{
			FindNextNav();
		}
	}

	protected void SetNavBy(GameObject obj)
	{
		foreach (UIButtonNavigation navIter in this.navButtonList)
		{
			// Selects only an active, visible entry for obj; otherwise currentNav stays as it was.
			// The previous item is not reset to normal here.
			if (navIter.owner != null && navIter.owner.active && navIter.owner == obj)
			{
				SpriteRoot spriteRoot = navIter.owner.GetComponent<SpriteRoot>();
				if (spriteRoot != null && !spriteRoot.IsHidden())
				{
					currentNav = navIter;
					SetUIControlState(currentNav.owner, true);
					break;
				}
			}
		}
	}

	protected virtual void FindNextNav()
	{
		// Takes the first active, visible entry in registration order, not the one after
		// currentNav.
		foreach (UIButtonNavigation navIter in this.navButtonList)
		{
			if (navIter.owner != null && navIter.owner.active)
			{
				SpriteRoot spriteRoot = navIter.owner.GetComponent<SpriteRoot>();
				if (spriteRoot != null && !spriteRoot.IsHidden())
				{
					currentNav = navIter;
					SetUIControlState(currentNav.owner, true);
					break;
				}
			}
		}
	}

	protected virtual bool CanBeActiveNav()
	{
		if (PopUpController.INSTANCE != null)
		{
			// Navigation is blocked while a popup is active, and always when no popup controller
			// exists.
			return !PopUpController.INSTANCE.IsPopupActive(false);
		}
		else
		{
			return false;
		}
	}

	#endregion - Controller Navigation Methods

	protected void OnLeaderboard(int index)
	{
		PlaySoundById(UISound.NAVIGATION_SOUND);

		// With a native game network the leaderboard opens directly; otherwise the index is stored
		// and the leaderboard scene is loaded.
		if (RRPlugins.GetInstance().GameNetwork.IsImplemented())
		{
			ShowLeaderboardWithID(RRLeaderboardsController.GetLBID(index));
		}
		else
		{
			GAME_SETTINGS.LBDefaultIndex = index;
			StartCoroutine(LoadLevelByName(eGameState.gamestate_leaderboards));
		}
	}

	protected bool ShowLeaderboardWithID(string leaderboardID)
	{
		//Check if in sign in
		if (!RRPlugins.GetInstance().GameNetwork.IsAuthenticated())
		{
			OnGameGameNetworkLogin();
			return false;
		}

		RRPlugins.GetInstance().GameNetwork.ShowLeaderboard(leaderboardID);
		return true;
	}

	protected void OnGameGameNetworkLogin()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			RRPlugins.GetInstance().Alert.showAlertWithTitleMessageAndButton(Language.Get("text_enable_gc"), Language.Get("text_enable_gc_body"), Language.Get("text_ok"));
		}
		else
		{
			RRPlugins.GetInstance().GameNetwork.Login();
		}
	}


	protected void NextPopup()
	{
		// Runs one queued action per call. When the queue is empty, OnQueueComplete runs and the
		// done flag stops CheckPendingReward from advancing the queue again.
		if (m_popupQueue.Count > 0)
		{
			Action action = m_popupQueue.Dequeue();
			action();
		}
		else
		{
			OnQueueComplete();
			m_popupQueueDoneOnce = true;
		}
	}

	protected virtual void OnQueueComplete()
	{

	}

	// Moved this here as more than MENU scene is calling this.
	protected void CheckLocationPermission()
	{
		if (RRPlugins.GetInstance().AppPermission.IsPermitted(RRAppPermissionType.LocationAccess) == false)
		{
			RRPlugins.GetInstance().AppPermission.AskPermission(RRAppPermissionType.LocationAccess);
		}
	}

	protected GameObject ConfigButton(Transform aParent, string aPath, string aMethodToInvoke)
	{
		// aPath is relative to aParent; the button will call aMethodToInvoke on this screen by
		// name, and its GameObject is returned for navigation registration.
		var btn = aParent.FindChild(aPath).GetComponent<UIButton>();
		btn.scriptWithMethodToInvoke = this;
		btn.methodToInvoke = aMethodToInvoke;
		return btn.gameObject;
	}

	#region Rich Media Support

	protected void OnFreeEXP()
	{
		PlaySoundById(UISound.EXTRA_SOUND);

		CheckLocationPermission();

		// Without a mediation controller or any offer-wall support, the video is started directly;
		// otherwise an offer is requested and the player chooses between video and offer wall.
		if (RRMediation.RRMediationController.INSTANCE == null || RRMediation.RRMediationController.INSTANCE.HasAnyAddedMediatorOfferSupport() == false)
		{
			// no support for any mediators has offerwall 

			OnWatchVideo();

		}
		else
		{
			// We have offer support, request some!
			if (RRMediation.RRMediationController.INSTANCE != null)
			{
				RRMediation.RRMediationController.INSTANCE.RequestOffer();
			}

			PopUpController.INSTANCE.ShowRewardPopup(this, "OnWatchVideo", "OnShowOfferWall");
		}
	}

	protected void ClearVideoInputLock()
	{
		UIManager.instance.UnlockInput(false);
		UIManager.instance.ClearInputLock();
	}

	protected void OnWatchVideo()
	{
		// This flag lets HandleVideoAdReady show a video only after the player asked for one.
		m_wantsToWatchVideo = true;
		PlaySoundById(UISound.EXTRA_SOUND);

		if (RRMediation.RRMediationController.INSTANCE != null)
		{
			// request
			UIManager.instance.LockInput();
			// Input is locked with an activity indicator, and ClearVideoInputLock is invoked by
			// name after 5 seconds as a fallback if no ad result arrives.
			RRPlugins.GetInstance().ActivityView.SetActivityViewEnabled(true, 5f);

			// An ad that is already loaded is shown at once; otherwise one is requested.
			if (RRMediation.RRMediationController.INSTANCE.IsVideoAdLoaded())
			{
				HandleVideoAdReady();
			}
			else
			{
				RRMediation.RRMediationController.INSTANCE.RequestRichMedia(true);
			}

			Invoke("ClearVideoInputLock", 5.0f);
		}
	}

	protected void OnShowOfferWall()
	{
		PlaySoundById(UISound.EXTRA_SOUND);
		// stop playing ui music, this will be resumed when the user finish/escape the
		// video or offerwall
		UISoundController.Instance.StopMusic();

		if (RRMediation.RRMediationController.INSTANCE != null)
		{
			RRMediation.RRMediationController.INSTANCE.ShowOffer();
		}
	}

	protected void HandleVideoAdReady()
	{
		// Ready events without a player request are ignored; otherwise music stops, the indicator
		// closes and input unlocks before the ad plays.
		if (m_wantsToWatchVideo)
		{
			// stop playing ui music, this will be resumed when the user finish/escape the
			// video or offerwall
			UISoundController.Instance.StopMusic();
			RRPlugins.GetInstance().ActivityView.SetActivityViewEnabled(false, 0.0f);
			UIManager.instance.UnlockInput(false);

			if (RRMediation.RRMediationController.INSTANCE != null)
			{
				RRMediation.RRMediationController.INSTANCE.ShowVideoAd();
			}
		}
	}

	protected void HandleVideoAdFailed()
	{
		// The failure paths restore input, music and the banner before the info popup.
		ClearVideoInputLock();
		UISoundController.Instance.PlayUIMusic();
		ShowBannerAd();

		RRPlugins.GetInstance().ActivityView.SetActivityViewEnabled(false, 0.0f);

		PopUpController.INSTANCE.ShowInfoPopup(
			Language.Get("reward_popup_sessionresults_title"),
			Language.Get("reward_video_player_novideo"),
			null,
			null,
			false);
	}

	protected void HandleOfferWallFailed()
	{
		UISoundController.Instance.PlayUIMusic();
		ShowBannerAd();

		PopUpController.INSTANCE.ShowInfoPopup(
			Language.Get("text_tutorial_popup_failed"),
			Language.Get("popup_inapp_error_text"),
			null,
			null,
			false);
	}

	protected void HandleOfferWallFinished()
	{
		UISoundController.Instance.PlayUIMusic();
		ShowBannerAd();
		CheckPendingReward();
	}

	protected void CloseBannerAd()
	{
		if (RRPlugins.GetInstance().MediationController.IsImplemented())
		{
			RRPlugins.GetInstance().MediationController.CloseBannerAd();
		}
	}

	protected void ShowBannerAd()
	{
		if (RRPlugins.GetInstance().MediationController.IsImplemented())
		{
			RRPlugins.GetInstance().MediationController.ShowBannerAd();
		}
	}

	protected void HandleUserReward(int reward)
	{
		// The bonus is applied before crediting, so the amount added and the amount shown match;
		// N0 formatting shows 12500 as, for example, 12,500.
		reward = PlayerProfile.ApplyCashBonus(reward);
		ShowBannerAd();
		UISoundController.Instance.PlayUIMusic();

		Debug.Log("Received reward of " + reward);

		// update the profile and give the player credits
		GameManager.Instance.Player.Money += reward;
		// Subclass hook to refresh profile displays after money changes.
		ConfigProfile();
		PopUpController.INSTANCE.ShowInfoPopup(
			Language.Get("text_sucess"),
			System.String.Format(Language.Get("text_cash_added"), reward.ToString("N0")),
			null,
			null,
			false);
	}

	protected virtual void ConfigProfile()
	{
		// nothing to do
	}

	protected void MediationController_videoAdRequestCancelledEvent()
	{
		UISoundController.Instance.PlayUIMusic();
		ClearVideoInputLock();
		ShowBannerAd();

		// in xperia, the controller is always active
		// This will cause this to be executed once.
		// if current nav is null, then select the first nav object as current.
		if (RRInput.AnyActiveController() && currentNav == null)
		{
			FindNextNav();
		}
	}

	protected void OnGoToShopNo()
	{
		//This occurs when we just want to show the popup and go to shop
		if (RRApplication.internetReachability != NetworkReachability.NotReachable &&
			RRMediation.RRMediationController.INSTANCE != null &&
			isTV == false)
		{
			PopUpController.INSTANCE.ShowYesNoPopup(
				Language.Get("reward_popup_sessionresults_title"),
				String.Format(Language.Get("reward_popup_sessionresults_desc"), PlayerProfile.ApplyCashBonus(RRMediation.RRMediationController.INSTANCE.RewardAmount)),
				this,
				"OnWatchVideo",
				null,
				0,
				false,
				true);
		}
	}

	protected void CheckPendingReward()
	{
		int pendingRewardAmount = RRMediation.RRMediationController.INSTANCE.ConsumePendingReward();
		// A positive amount is credited, and the popup calls this method again by name when
		// closed. Each further amount is shown in turn until zero or less is returned; then the
		// popup queue advances, unless it has already finished once.
		if (pendingRewardAmount > 0)
		{
			pendingRewardAmount = PlayerProfile.ApplyCashBonus(pendingRewardAmount);
			GameManager.Instance.Player.Money += pendingRewardAmount;

			Debug.Log("Received pendingreward of " + pendingRewardAmount);
			ConfigProfile();

			PopUpController.INSTANCE.ShowInfoPopup(
				Language.Get("text_sucess"),
				String.Format(Language.Get("text_cash_added"), pendingRewardAmount.ToString("N0")),
				this,
				"CheckPendingReward",
				false);
		}
		else
		{
			if (m_popupQueueDoneOnce == false)
			{
				NextPopup();
			}
		}
	}

	/// <summary>
	/// Bound to the mediation controller in OnEnable; subclasses override it to choose the banner
	/// size for their scene.
	/// </summary>
	protected virtual RRMediation.eSceneAdSize GetBannerTypeForScene()
	{
		return RRMediation.eSceneAdSize.BANNER_TYPE_320x50;
	}

	#endregion Rich Media Support

	#endregion Methods

	#region Fields

	#region Private View Controllers/Components

	/// <summary>
	/// The selected navigation entry, or null when nothing is highlighted.
	/// </summary>
	protected UIButtonNavigation currentNav;
	protected int navIndex = 0;

	#endregion Private View Controllers/Components

	#region Private

	protected bool m_wantsToWatchVideo = false;
	bool didTVCheck = false;
	bool cachedIsTV;
	/// <summary>
	/// Static, so it is shared by all screens; set by the LoadLevelByName overloads and cleared in
	/// Initialize.
	/// </summary>
	private static bool isLoading = false;

	#endregion Private

	#region Publicly Editable / Internal

	/// <summary>
	/// Single saved slot used by PushNavBy and PopNav.
	/// </summary>
	private UIButtonNavigation m_pushedNav;
	protected GameObject prefabGO;

	/// <summary>
	/// Seconds before HideLoadingScreen runs after Initialize.
	/// </summary>
	protected float loadingDelay = 0.0f;

	public Camera UICamera
	{
		get
		{
			return uiCamera;
		}
	}
	/// <summary>
	/// Set only when a camera named UICamera exists at Initialize time.
	/// </summary>
	protected Camera uiCamera;

	protected bool hasInitialized = false;

	[HideInInspector]
	public bool isInit = false;

	#endregion

	#region Configurable Properities
	protected string prefabName = String.Empty;

	protected string forcedPrefabName = String.Empty;

	protected bool autoDestoryLoading = true;

	/// <summary>
	/// Holds UIButtonNavigation entries; registration order decides which item FindNextNav and
	/// SetNavBy pick first.
	/// </summary>
	protected ArrayList navButtonList = new ArrayList();
	private bool m_popupQueueDoneOnce = false;
	/// <summary>
	/// Actions run one at a time by NextPopup.
	/// </summary>
	protected Queue<Action> m_popupQueue = new Queue<Action>();
	protected float minWidthRatio = 0.01f;
	/// <summary>
	/// Evaluated once on first read and cached for the life of the screen.
	/// </summary>
	protected bool isTV
	{
		get
		{
			if (didTVCheck == false)
			{
				cachedIsTV = RREtcetera.IsAmazonFireTV() || RREtcetera.IsGoogleTV();
				didTVCheck = true;
			}

			return cachedIsTV;
		}
	}
	#endregion

	#endregion

	/// <summary>
	/// Called at the end of OnEnable and OnDisable, after the base bindings have been changed.
	/// </summary>
	protected abstract void OnEnableImpl();
	protected abstract void OnDisableImpl();
}
