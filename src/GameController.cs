/*
 * Runs one race level from scene load until the game leaves for the results or lobby scene. It
 * creates the player car and, depending on play mode, an AI replay car or a remote opponent car.
 * It then plays the intro and countdown, tracks race state, scores the run, plays the replays and
 * loads the next scene. Setup starts in Awake and finishes in StartAfterHUDController once the HUD
 * reports ready. From there, Invoke-timed steps advance gameCurrentState: StartSequence1 to 4 on
 * the way in, and PrepareForEnding, EndFade, EndReset, EndStartReplay and EndSequence3 and 4 on
 * the way out. In online multiplayer, the Send methods publish this side's state through SmartFox,
 * and every incoming opponent message is routed into SyncMMData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using DeltaDNA;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using System;
using RRPlugin;

///<summary>
///Creates player car and manages all aspects of a single game level.
///</summary>
///
public class GameController : MonoBehaviour {

    /// <summary>
    /// Glow object named End_Glow. It is hidden when the non-tutorial intro starts and shown again
    /// at the end of StartSequence2. EndStartReplay looks it up again by name and deactivates it
    /// for the replay.
    /// </summary>
    GameObject m_endGlow;

    private HUDController hudController;
    /// <summary>
    /// Most handlers read this before acting. Update, SyncMMData, SanityCheckforOnlineMM and
    /// OnDisconnect all skip or change behaviour depending on the phase stored here.
    /// </summary>
    private GameState gameCurrentState;//current game state

    /// <summary>
    /// CreatePlayer always sets the player car. The AI car exists only in tournament mode outside
    /// RecordingAI, and the remote car only in multiplayer. The code checks the AI and remote
    /// references before every use.
    /// </summary>
    private carController aPlayerRef;//reference to main controllable car of player
    private AICar aAICarRef;//reference to AI Car
    private carRemote aRemoteCarRef;//reference to remote player car of multiplayer
    /// <summary>
    /// Set by SyncMMData when the opponent's countdown message arrives. In multiplayer,
    /// StartSequence4 refuses to start the countdown until this is true.
    /// </summary>
    [HideInInspector] public bool opponentCountDown = false;//Opponent Is Ready For CountDown

    /// <summary>
    /// Searched by ResetToNearestSpawnPoint. The order of entries does not matter because the
    /// nearest one is chosen by distance.
    /// </summary>
    ArrayList spawnPoints = new ArrayList();//spawn points of local player
    List<CheckPoint> checkPoints = new List<CheckPoint>();//list of checkpoints for race
    ArrayList introPoints = new ArrayList();//list of intro cinemaic points

    [HideInInspector] public ReplayCameraController m_replayCameraController;

    GameObject startposition_1;
    GameObject startposition_2;

    ArrayList replayPoints = new ArrayList();//list of replay cinemaic points
    ArrayList lapPoints = new ArrayList();//lap points
    /// <summary>
    /// AttachDynamicObjectsToSection reparents these into occlusion sections. StartReplays resets
    /// them before playback, except in multiplayer or when quality settings report no dynamic
    /// objects.
    /// </summary>
    ArrayList dynamicObjects = new ArrayList();// list of dynamic game objects to reset on endgame.

    private SmartFox smartFox;

    /// <summary>
    /// Time.time of the last message from the opponent. It is refreshed by user-variable updates
    /// and "transform" extension responses. SanityCheckforOnlineMM compares it against
    /// m_maxWaitedTime, which is 120 seconds.
    /// </summary>
    private float m_lastRemoteResponse = 0.0f;
    private float m_maxWaitedTime = 120.0f;
    /// <summary>
    /// The watchdog first runs 40 seconds after the race setup, then every 20 seconds after that.
    /// </summary>
    private float m_onlineMMCheckDelay = 40.0f;
    private float m_onlineMMCheckInter = 20.0f;

    GameObject blackScreen;

    private EnvironmentOcclusionSystem m_environmentOcclusionSystem;
    private GameManager m_managerInstance;
    private TutorialController tutorialController;
    /// <summary>
    /// Becomes true only at the end of StartAfterHUDController. Update uses it to run that setup
    /// exactly once and to do nothing else until then.
    /// </summary>
    private bool isInit = false;

    private bool stopBGMusic = false;

    private GameIntro m_introInstnace;

    private GameObject fadeIn;
    private GameObject fadeOut;

    /// <summary>
    /// Filled from the opponent's end_game message. When scores are equal, PrepareForEnding
    /// compares opponentTimeLeft with this player's time left.
    /// </summary>
    private int opponentTimeLeft = 0;
    private bool opponentHasFinished = false;
    private DMEvent lastEvt;
    /// <summary>
    /// These flags, together with opponentHasFinished and opponentCountDown, make SyncMMData act on
    /// each one-shot opponent message only the first time it arrives.
    /// </summary>
    private bool oppoenetReplayDone = false;
    private bool oppoenentIntroSkiped = false;

    public EnvironmentOcclusionSystem OcclusionSystem
    {
        get { return m_environmentOcclusionSystem; }
    }

    /// <summary>
    /// Single active controller, set in Awake and returned by GetInstance. A second controller that
    /// wakes while one is registered destroys its own game object.
    /// </summary>
    private static GameController instance = null;

    public static GameController GetInstance ()
    {
        return instance;        
    }

    void Awake ()
    {
        if (instance == null) {
            instance = this;
        } else {
            Destroy (this.gameObject);
        }

        m_managerInstance = GameManager.Instance;

        //tutorial setup stuffs
        if (GameManager.Instance.PlayMode == ePlayMode.playmode_tutorial) {
            GameObject tutorialControllerObj = new GameObject ("TutorialController");
            tutorialController = tutorialControllerObj.AddComponent<TutorialController> ();
        }

        gameObject.name = this.GetType ().ToString ();
        GameObject cheatObj = GameObject.Find ("CHEATS");
        if (cheatObj) {
            cheatObj.GetComponent<CHEATS> ().ApplyCheats ();
        }

        //to handle scene test
        if (!CONST.isGlobalInit)
        {
            CONST.InitGlobal ();
            if (CONST.TRACK_TYPE != TRACKS.GetTrackFromSceneName (Application.loadedLevelName))
            {
                int trackIndex = (int)TRACKS.GetTrackFromSceneName (Application.loadedLevelName);
                Debug.Log ("Loaded scene name and saved track index are not in sync ... Overwritting PlayerPrefsExt index to " + trackIndex);
                CONST.TRACK_TYPE = (eTrack)trackIndex;
            }
        }

		// On low track quality, the environment under "rootenv" is adjusted for the device class.
		// The number read from the track name is passed minus one, so a track named with 3 is
		// given index 2. A missing root is only logged before the call is made.
		if (QUALITY_SPECS.GetTrackQuality () == eTrackQuality.low) {
			int trackNumber = TRACKS.GetCurrentNumberInTrackName();
			GameObject environmentRoot = GameObject.Find("rootenv");
			if (!environmentRoot)
			{
				Debug.LogError("Cannot find rootenv in this level!");
			}
			TRACKS_QUALITY.ApplyTrackQuality(CONST.DEVICE_CLASS, ref environmentRoot, trackNumber - 1);
		}

        // Track properties are set up only after the track type may have been corrected above, so
        // they match the loaded scene.
        TRACKS.InitTrackProperties (CONST.TRACK_TYPE, GAME_SETTINGS.GameDifficulty);

        GameObject camera = GameObject.Find ("Main Camera");
        camera.GetComponent<Camera>().cullingMask = 1024460801;

        // The camera mode comes from player preferences and falls back to Medium when nothing is
        // stored.
        CONST.InitCameraProperty ((eCameraMode)PlayerPrefsExt.GetInt (CONST.KEY_CAMERA_LEVEL, (int)eCameraMode.Medium));

        if (cheatObj) {
            cheatObj.GetComponent<CHEATS> ().ApplyCheats ();
        }

        // Multiplayer always gets a network time manager. Only online matchmaking also takes the
        // shared SmartFox connection and registers the three event listeners.
        if (m_managerInstance.PlayMode == ePlayMode.playmode_multiplayer)
        {
            //Create time manager
            GameObject ntTimerObj = new GameObject("NtTimer");
            TimeManager ntTimer = ntTimerObj.AddComponent(typeof(TimeManager)) as TimeManager;
            ntTimer.Init();

            if (CONST.MM_TYPE == eMMType.online)
            {
                smartFox = SmartFoxConnection.Connection;
                RegisterSmartFoxEvent();
            }
        }

        // A full-screen fade overlay covers the scene while setup runs. Its FadeIn component is
        // disabled so it does not animate. The overlay stays until CleanUpBlackScreen destroys it
        // one second after StartGameIntro.
        blackScreen = Instantiate(Resources.Load("Prefabs/UI/Effects/FADE_IN_960")) as GameObject;
        FadeIn blackScreenFade = blackScreen.GetComponent<FadeIn>();
        blackScreenFade.enabled = false;
        gameObject.AddComponent<AnimateCrowd>();

        //prevent dim screen
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    /// <summary>
    /// Second half of setup, which needs the HUD. It runs once, from Start if the HUD is already
    /// initialised, or otherwise from the first Update where it is. Level parsing comes before car
    /// creation, which reads the start positions. The occlusion system is built after the cars, and
    /// dynamic objects are attached after it. The intro starts last.
    /// </summary>
    void StartAfterHUDController()
    {
        //start AI controller
        gameObject.AddComponent(typeof(AIPathController));
        LevelParser parserRef = gameObject.AddComponent<LevelParser>();
        parserRef.setupLevel();
        parserRef.setupCheckpoints();
        
		// In the tutorial, UI music plays and the music bar is left alone. Other modes start game
		// music and show the song name.
		if (GameManager.Instance.PlayMode == ePlayMode.playmode_tutorial)
		{
			UISoundController.Instance.PlayUIMusic(false);
		}
		else
        {
            //Cleanup old callback
            UISoundController.Instance.OnGameMusicChange = null;

            string soundClip = UISoundController.Instance.PlayGameMusic(false, false);

            //Register callback
            UISoundController.Instance.OnGameMusicChange = OnGameMusicChanged;

            // An empty clip name means there is no song to name, so the music bar text is hidden
            // instead of showing a missing translation key.
            if(soundClip != string.Empty)
            {
                hudController.PreviewMusicBar.UpdateMusicText(Language.Get("music_" + soundClip + "_song"));
                hudController.PreviewMusicBar.ShowText();
            }
            else
            {
                hudController.PreviewMusicBar.HideText();
            }
        }

        // Unsubscribed again in CleanUpLevel, which runs before each scene change out of this
        // level.
        RRCore.Instance.onVolumeChanged += OnExternalVolumeChanged;

        CreatePlayer ();

        if (GameManager.Instance.PlayMode == ePlayMode.playmode_tournament)
        {
            CreateAICar ();                    
        }
        else if (GameManager.Instance.PlayMode == ePlayMode.playmode_multiplayer)
        {
            CreateRemoteCar ();

            // For online matchmaking, the remote-response clock starts now and the watchdog begins
            // repeating. OnDisconnect cancels it.
            if (CONST.MM_TYPE == eMMType.online)
            {
                m_lastRemoteResponse = Time.time;
                InvokeRepeating ("SanityCheckforOnlineMM", m_onlineMMCheckDelay, m_onlineMMCheckInter);
            }            
        }

        // The occlusion system is attached to the scene object named "environment". If that object
        // is missing, the error is logged and dynamic objects are not attached to sections.
        GameObject environmentGameObject = GameObject.Find ("environment");
        if (environmentGameObject != null) {
            m_environmentOcclusionSystem = environmentGameObject.AddComponent<EnvironmentOcclusionSystem> ();
            m_environmentOcclusionSystem.Initialize ();

            //This call must be after initializing environment occlusion system
            AttachDynamicObjectsToSection ();
        } else {
            Debug.LogError (string.Format ("Cannot find [{0}] game object in scene!", "environment"));
        }

        isInit = true;

        StartGameIntro ();
    }

    // Use this for initialization
    void Start () {
        // If the HUD is not initialised yet, nothing happens here, and Update retries
        // StartAfterHUDController every frame until the HUD is ready.
        hudController = HUDController.GetInstance ();
        if (hudController.isInit) 
        {
            StartAfterHUDController ();
        }
	}

    /// <summary>
    /// Subscribes to connection loss, user-variable updates and extension responses on the shared
    /// connection. OnDisable removes them.
    /// </summary>
    void RegisterSmartFoxEvent()
    {
        smartFox.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
        smartFox.AddEventListener(SFSEvent.USER_VARIABLES_UPDATE, OnUserVariableUpdate);
        smartFox.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
    }

    void OnEnable ()
    {
    }

    void OnDisable ()
    {
        // Only in online multiplayer. RemoveAllEventListeners clears every listener on this
        // connection object, not only the three added in RegisterSmartFoxEvent.
        if(GameManager.Instance.PlayMode == ePlayMode.playmode_multiplayer && CONST.MM_TYPE == eMMType.online)
        {
            if (smartFox != null)
            {
                smartFox.RemoveAllEventListeners();
            }            
        }
    }

    private void alertButtonClicked(string text)
    {
     
    }

    /// <summary>
    /// Builds the localisation key from the file name. For example, a track named "x" is looked up
    /// as "music_x_song". Nothing is shown if the HUD is gone.
    /// </summary>
    private void OnGameMusicChanged(string aFileName)
    {
        if(hudController != null)
        {
            hudController.ShowHUDMusicBar(Language.Get("music_" + aFileName + "_song"));
        }
    }
    
    private void OnExternalVolumeChanged()
    {
        UISoundController.Instance.AdjustUIMusicVolume(false);
    }

    /// <summary>
    /// Switches to the replay music track. EndStartReplay calls this when the replay begins.
    /// </summary>
    public void PlayReplayMusic ()
    {
        stopBGMusic = true;
        UISoundController.Instance.PlayMusic("replay", true);
    }   

    ///<summary>
    ///Cleanup post-setup using level prop data.
    ///<summary>
    public void CleanUpLevel ()
    {
        // Removes the volume listener added in StartAfterHUDController. Every exit path, including
        // end of race, tutorial close and disconnect, calls this before loading another scene.
        RRCore.Instance.onVolumeChanged -= OnExternalVolumeChanged;

        if(GameManager.Instance.PlayMode == ePlayMode.playmode_multiplayer && CONST.MM_TYPE == eMMType.none)
        {
        }
    }

    /// <summary>
    /// The tutorial skips the cinematic intro and goes straight to StartSequence1. Other modes hide
    /// the end glow, enter GameIntro and hand control to a GameIntro component that uses the
    /// occlusion system. In both cases the black screen is removed after one second.
    /// </summary>
    public void StartGameIntro ()
    {
        if (GameManager.Instance.PlayMode == ePlayMode.playmode_tutorial)
        {
            StartSequence1();
        } 
        else 
        {

            m_endGlow = GameObject.Find("End_Glow");
            if (m_endGlow != null)
            {
                m_endGlow.GetComponent<Renderer>().enabled = false;
            }

            gameCurrentState = GameState.GameIntro;

            m_introInstnace = gameObject.AddComponent<GameIntro>();
            m_introInstnace.OcclusionSystem = m_environmentOcclusionSystem;
        }

        //Remove Black Screen
        Invoke("CleanUpBlackScreen", 1);
    }

    private void CleanUpBlackScreen()
    {
        Destroy(blackScreen);
    }

    /// <summary>
    /// Enters the intro-fade phase, widens the cinematic bars and lays a fade-in overlay.
    /// StartSequence2 follows after 3 seconds, or at once when the skip-countdown cheat is set.
    /// </summary>
    public void StartSequence1 ()
    {
        gameCurrentState = GameState.GameIntroFade;
        hudController.CinematicGO.SendMessage ("DoWideOut");

        fadeIn = Instantiate(Resources.Load("Prefabs/UI/Effects/FADE_IN_960")) as GameObject;

        if (CHEATS.s_skipCountDown) {
            Invoke ("StartSequence2", 0);
        } else {
            Invoke ("StartSequence2", 3.0f);
        }
    }

    /// <summary>
    /// Start the gameplay and the countdown.
    /// </summary>
    public void StartSequence2 ()
    {

        // Normally only the first occlusion section is shown at the start line. A cheat spawn
        // point can place the car anywhere on the track, so in that case all sections are made
        // active.
        if (CHEATS.s_carSpawnNode == null)
        {
            m_environmentOcclusionSystem.SetSectionVisible(0, true);
        }
        else
        {
            m_environmentOcclusionSystem.SetAllSectionsActive();
        }

        gameCurrentState = GameState.GameCountDownFade;

		// The camera target is a child of the player car, 9 units up and 10 units behind, turned
		// to face the car. Because it is a child, it moves with the car, and CameraFollow is
		// pointed at the player.
		GameObject cameraNode =  new GameObject("cameraNode");
		cameraNode.tag = "cameraNode";
		cameraNode.transform.parent = aPlayerRef.transform;
		cameraNode.transform.localPosition = new Vector3(0, 9, -10);
		cameraNode.transform.LookAt(aPlayerRef.transform);
		GameObject mainCam = GameObject.Find("Main Camera");
		CameraFollow cameraFollowRef = mainCam.AddComponent<CameraFollow>();
		cameraFollowRef.setPlayerRef(aPlayerRef.GetComponent(typeof(carController)) as carController);
		cameraFollowRef.IsActive = true;
		hudController.ChangeCinematicView(false);

		// The tutorial keeps the HUD hidden; every other mode shows it.
		if (m_managerInstance.PlayMode != ePlayMode.playmode_tutorial)
            hudController.ShowHUD ();
        else
            hudController.HideHUD ();

		// The fade-out overlay replaces the fade-in from StartSequence1. StartSequence3 follows
		// after 2 seconds, or at once with the skip-countdown cheat.
		fadeOut = Instantiate (Resources.Load ("Prefabs/UI/Effects/FADE_OUT_960")) as GameObject;
		Destroy (fadeIn);
		
		if (CHEATS.s_skipCountDown) {
			Invoke ("StartSequence3", 0.0f);
		} else {
			Invoke ("StartSequence3", 2.0f);
		}

        // UpdateScore later uses this start time to derive practice race time from elapsed wall
        // time.
        SESSION.START_TIME = Time.time;

        // Input control rectangles are recomputed now that the HUD is visible. OnScreenResize
        // repeats this when the screen size changes.
        ThrottleController.INSTANCE.updateRect();
        HandbrakeController.INSTANCE.updateRect();
        PedalController.INSTANCE.updateRect();
        SteeringWheelController.INSTANCE.updateRect();
        
        if(GameManager.Instance.PlayMode == ePlayMode.playmode_tutorial)
        {
            TutorialController.INSTANCE.InitializeCameraSystem();

            // The tutorial intro popup appears only when the tutorial was opened from the main
            // menu.
            string prevScene = CONST.TUTORIAL_LOADED_BY;
            if (prevScene == CONST.MAIN_MENU)
            {
                PopUpController.INSTANCE.ShowInfoPopup(
                    Language.Get("text_tutorial_title"),
                    Language.Get("text_popup_tutorial_intro"), 
                    null, null, false);
            }
        }

        if (m_endGlow != null)
        {
            m_endGlow.GetComponent<Renderer>().enabled = true;
        }
    }

    /// <summary>
    /// Recomputes the on-screen control areas. Each controller is checked for null because any of
    /// them may not exist in the current scene.
    /// </summary>
    void OnScreenResize ()
    {
        if(ThrottleController.INSTANCE != null)
        {
            ThrottleController.INSTANCE.updateRect();
        }

        if(HandbrakeController.INSTANCE != null)
        {
            HandbrakeController.INSTANCE.updateRect();
        }

        if(SteeringWheelController.INSTANCE != null)
        {
            SteeringWheelController.INSTANCE.updateRect();
        }

        if(PedalController.INSTANCE != null)
        {
            PedalController.INSTANCE.updateRect();
        }
    }

    /// <summary>
    /// Start the countdown and the timer.
    /// </summary>
    public void StartSequence3 ()
    {		
        // New Remove Ad
        if (RRPlugin.RRPlugins.GetInstance().MediationController.IsImplemented())
        {
            RRPlugin.RRPlugins.GetInstance().MediationController.CloseBannerAd();
        }

        if(m_managerInstance.PlayMode == ePlayMode.playmode_multiplayer)
        {
            SendStartCountDownRequest();
        }
        
        StartSequence4();
    }

    public void StartSequence4()
    {
        // The state is set before the multiplayer wait. A later count_down message in SyncMMData
        // recognises GameCountDownStart and calls this method again.
        gameCurrentState = GameState.GameCountDownStart;

        // Multiplayer waits for the opponent here. For example, if this side reaches this point at
        // 10 s and the opponent's count_down arrives at 12 s, the countdown starts at 12 s. If the
        // opponent's message came first, the flag is already set and the countdown starts
        // immediately.
        if (m_managerInstance.PlayMode == ePlayMode.playmode_multiplayer && !opponentCountDown)
        {
            return;
        }
        
        Destroy(fadeOut);
        
        // The tutorial starts the race directly without a countdown. Other modes enter
        // GameCountDown and let the HUD run the countdown.
        if (GameManager.Instance.PlayMode == ePlayMode.playmode_tutorial)
        {
            DMEvent evt = new GameEvent(GameEvent.START_GAME);
            OnGameStart(evt);
        }
        else
        {
            gameCurrentState = GameState.GameCountDown;
            hudController.StartCountDown();
        }
    }

    /// <summary>
    /// Add a spawn point to the gameController
    /// </summary>
    public void AddSpawnPoint (GameObject p) {
        // Collects spawn points for off-track resets.
        spawnPoints.Add (p);
    }

    /// <summary>
    /// Add a checkpoint to the gameController
    /// </summary>
    public void AddCheckPoint (CheckPoint p) {
        checkPoints.Add (p);
    }

    public void AddIntroPoint (GameObject p) {
        introPoints.Add (p);
    }

    public void AddReplayPoint (GameObject p) {
        replayPoints.Add (p);
    }

    public void AddLapPoint (GameObject p) {
        lapPoints.Add (p);
    }

    public void AddDynamicObject (GameObject p) {
        dynamicObjects.Add (p);
    }

    /// <summary>
    /// Start positions for placing cars. The first is used for solo play, the multiplayer server,
    /// the RecordingAI player and the AI car. The second is used for the tournament player and the
    /// multiplayer client.
    /// </summary>
    public GameObject StartPosition1
    {
        get { return startposition_1; }
        set { startposition_1 = value; }
    }

    public GameObject StartPosition2
    {
        get { return startposition_2; }
        set { startposition_2 = value; }
    }

    public ArrayList IntroPointList {
        get { return introPoints; }
    }

    public List<CheckPoint> Checkpoints {
        get { return checkPoints; }
    }

    public ArrayList ReplayPointList {
        get { return replayPoints; }
    }

    public ArrayList LapPointList {
        get { return lapPoints; }
    }

    /// <summary>
    /// Resets the player to nearest spawn point to handle players going off track.
    /// </summary>
    public void ResetToNearestSpawnPoint () {
        // Starts from this controller's own object, so with no spawn points the car is moved to
        // the controller's position. Squared distances are compared to avoid square roots. For
        // example, spawn points 5 and 12 units away give 25 and 144, so the first point wins.
        GameObject nearestSpawnPointRef = this.gameObject;
        Vector3 playerPos = aPlayerRef.transform.position;
        float nearestSpawnDistance = Mathf.Infinity;
        for (int i = 0; i < spawnPoints.Count; i++) {
            GameObject spawnObj = (GameObject)spawnPoints[i];
            Vector3 trackPointsPos = spawnObj.transform.position - playerPos;
            float sqrDistance = trackPointsPos.sqrMagnitude;
            if (sqrDistance < nearestSpawnDistance) {
                nearestSpawnPointRef = spawnObj;
                nearestSpawnDistance = sqrDistance;
            }
        }
        aPlayerRef.transform.position = nearestSpawnPointRef.transform.position;
        aPlayerRef.transform.rotation = nearestSpawnPointRef.transform.rotation;
    }

    /// <summary>
    /// Parents each dynamic object under the occlusion section beneath it, so it is shown and
    /// hidden with that section. The occlusion system must already be initialised. A result of -1
    /// means no section was found; the object is then logged and left where it is.
    /// </summary>
    public void AttachDynamicObjectsToSection () {
        foreach (GameObject go in dynamicObjects) {
            int section = m_environmentOcclusionSystem.GetSectionUnder (go);
            if (section == -1) {
                Debug.LogWarning ("Can't find section for dynamic object [" + go.name + "].", go);
            } else {
                go.transform.parent = m_environmentOcclusionSystem.GetSection (section - 1).section.transform;
            }
        }
    }

    /// <summary>
    /// Each dynamic object is expected to carry a TransformResetter, which restores its transform
    /// before the replay.
    /// </summary>
    public void ResetDynamicObjects () {
        foreach (GameObject go in dynamicObjects) {
            go.GetComponent<TransformResetter>().ResetTransform ();
        }
    }

    /// <summary>
    /// Places the player on its start position and zeroes its rigidbody motion so no speed carries
    /// over. It is called at creation and again in EndReset before the replay. A cheat spawn node
    /// moves startposition_1 itself, so every later use of that position, including the AI car,
    /// starts there as well.
    /// </summary>
    void InitPlayerPosition()
    {
        if (CHEATS.s_carSpawnNode != null)
        {
            Debug.Log("New Spawn Position", CHEATS.s_carSpawnNode);
            startposition_1.transform.position = CHEATS.s_carSpawnNode.transform.position;
            startposition_1.transform.rotation = CHEATS.s_carSpawnNode.transform.rotation;
        }

        if (CHEATS.s_debugMode == eDebugMode.RecordingAI)
        {
            aPlayerRef.transform.position = this.startposition_1.transform.position;
            aPlayerRef.transform.rotation = this.startposition_1.transform.rotation;
        }
        else if (GameManager.Instance.PlayMode == ePlayMode.playmode_multiplayer)
        {
            if (CONST.SESSION_MODE == GameKitSessionMode.Server)
            {
                aPlayerRef.transform.position = this.startposition_1.transform.position;
                aPlayerRef.transform.rotation = this.startposition_1.transform.rotation;
            }
            else
            {
                aPlayerRef.transform.position = this.startposition_2.transform.position;
                aPlayerRef.transform.rotation = this.startposition_2.transform.rotation;
            }
        }
        else if (GameManager.Instance.PlayMode == ePlayMode.playmode_tournament)
        {
            aPlayerRef.transform.position = this.startposition_2.transform.position;
            aPlayerRef.transform.rotation = this.startposition_2.transform.rotation;
        }
        else
        {
            aPlayerRef.transform.position = this.startposition_1.transform.position;
            aPlayerRef.transform.rotation = this.startposition_1.transform.rotation;
        }

        aPlayerRef.GetComponent<Rigidbody>().velocity = Vector3.zero;
        aPlayerRef.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
    }

    /// <summary>
    /// Create the player car. Positions are hardcoded into scenes right now.
    /// </summary>
    void CreatePlayer () {

        // Order of steps: upgrades for the chosen car type are applied, the prefab is created, its
        // carController is stored, and only then is the car positioned.
        m_managerInstance.Player.ApplyCarUpgrades(CONST.CAR_TYPE);
        GameObject player = CAR_SPECS.CreatePlayerCarPrefab();

        SetPlayer ((carController)player.GetComponent (typeof(carController)));
        InitPlayerPosition();
    }

    /// <summary>
    /// The AI car always starts on the first position, opposite the tournament player on the
    /// second. Its motion is zeroed like the player's.
    /// </summary>
    void InitAIPosition()
    {
        aAICarRef.transform.position = this.startposition_1.transform.position;
        aAICarRef.transform.rotation = this.startposition_1.transform.rotation;
        aAICarRef.GetComponent<Rigidbody>().velocity = Vector3.zero;
        aAICarRef.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
    }
    
    /// <summary>
    /// The AI is a recorded run. The recording is read, idle frames at its start are skipped, and
    /// playback is paused until the race begins. OnGameStart later forwards the start event to the
    /// AI. In RecordingAI mode no AI car is created, so the player can record on the first
    /// position.
    /// </summary>
    void CreateAICar()
    {
        if (CHEATS.s_debugMode == eDebugMode.RecordingAI) return;
        
        GameObject AIcar = CAR_SPECS.CreateAICarPrefab();
        this.aAICarRef = (AICar)AIcar.GetComponent(typeof(AICar));
        aAICarRef.m_replayer.ReadReplay();
        aAICarRef.m_replayer.SkipIdleFrames();
        aAICarRef.m_replayer.pause();
        aAICarRef.m_replayer.UseFixedUpdateMultiplier = true;
        InitAIPosition();
    }

    /// <summary>
    /// When the cheat forces multiplayer, the opponent gets the car at unlock order 1 with a random
    /// costume. Otherwise the car index and costume come from the connection manager. Placement
    /// mirrors InitPlayerPosition: a server's opponent uses the second position and a client's
    /// opponent uses the first.
    /// </summary>
    void CreateRemoteCar()
    {
        GameObject remoteCarObj = null;
        if (CHEATS.s_forcePlayMode == ePlayMode.playmode_multiplayer)
        {
            eCarType remoteCarType = CAR_SPECS.GetCarUnlockOrder(1);
            remoteCarObj = CAR_SPECS.CreateRemoteCarPrefab(remoteCarType, CAR_CUSTOMIZATION.GetRandomCostume(remoteCarType));
        }
        else
        {
            eCarType carType = CAR_SPECS.GetCarUnlockOrder(ConnectionManager.INSTANCE.RemoteCarIndex);
            remoteCarObj = CAR_SPECS.CreateRemoteCarPrefab(carType, ConnectionManager.INSTANCE.RemoteCarCostume);
            ConnectionManager.INSTANCE.Log("Reomte Player Car : " + carType + ConnectionManager.INSTANCE.RemoteCarCostume.ToString());
        }

        if (CONST.SESSION_MODE == GameKitSessionMode.Server)
        {
            remoteCarObj.transform.position = this.startposition_2.transform.position;
            remoteCarObj.transform.rotation = this.startposition_2.transform.rotation;
        }
        else
        {
            remoteCarObj.transform.position = this.startposition_1.transform.position;
            remoteCarObj.transform.rotation = this.startposition_1.transform.rotation;
        }

        aRemoteCarRef = (carRemote)remoteCarObj.GetComponent(typeof(carRemote));
        Debug.Log("aRemoteCarRef instantiated!");
    }

    Texture LoadTexture(string fileName) {
        MonoBehaviour.print ("IN GAME: Loading Texture from -> " + fileName);
        return (Texture)Resources.Load (fileName, typeof(Texture));
    }    

    /// <summary>
    /// Phase of the level. Other components may set it as well as read it.
    /// </summary>
    public GameState GameCurrentState
    {
        set { gameCurrentState = value; }
        get { return gameCurrentState; }
    }

    public void SetPlayer (carController playerRef) {
        aPlayerRef = playerRef;
    }

    public carController GetPlayer () {
        return aPlayerRef;
    }

    public AICar GetAI () {
        return aAICarRef;
    }

    public carRemote GetRemoteCar()
    {
        return aRemoteCarRef;
    }


   

    /// <summary>
    /// Returned by reference, so callers add to and read this same list.
    /// </summary>
    List<TutorialEvent> tutorialEvents = new List<TutorialEvent>();
    public List<TutorialEvent> GetTutotialTaskList ()
    {
        return tutorialEvents;
    }

    /// <summary>
    /// Starts the race for every car. For drift type 1 outside the tutorial, the HUD timer is reset
    /// first. Velocities are zeroed so each car starts from rest; the AI's velocity is reset only
    /// when its rigidbody is not kinematic. The opponent score is taken up front from the AI
    /// replay's final total, so results compare against the whole recorded run.
    /// </summary>
    void OnGameStart (DMEvent evt) {
        gameCurrentState = GameState.GameRunning;

        string style = PlayerPrefsExt.GetString(CONST.KEY_DRIFT_TYPE, CONST.DEFAULT_DRIFT_TYPE);

        if (style == CONST.DRIFT_TYPE1 && GameManager.Instance.PlayMode != ePlayMode.playmode_tutorial)
        {
            hudController.Timer.resetTime();
        }

        aPlayerRef.GetComponent<Rigidbody>().velocity = Vector3.zero;
        aPlayerRef.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        aPlayerRef.SendMessage ("OnGameStart", evt);
        if (aAICarRef)
        {
            if(!aAICarRef.GetComponent<Rigidbody>().isKinematic)
            {
                aAICarRef.GetComponent<Rigidbody>().velocity = Vector3.zero;
                aAICarRef.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
            }

            aAICarRef.SendMessage("OnGameStart", evt);
            SESSION.STAT.OPPONENT_SCORE = aAICarRef.GetFinalReplayerTotalScore();
        }

        if (aRemoteCarRef)
        {
            aRemoteCarRef.SendMessage("OnGameStart", evt);
        }
    }
    
    /// <summary>
    /// Pauses music, stops the timer, enters GamePaused and forwards the pause to the player and AI
    /// cars. SyncMMData calls this for an opponent pause, and OnDisconnect calls it when the link
    /// drops.
    /// </summary>
    public void OnGamePause (DMEvent evt) {
        UISoundController.Instance.PauseMusic(false);
        hudController.Timer.stopTime();

        gameCurrentState = GameState.GamePaused;
        aPlayerRef.SendMessage ("OnGamePause", evt);
        if (aAICarRef) {
            aAICarRef.SendMessage ("OnGamePause", evt);
        }
    }
    
    /// <summary>
    /// Mirrors OnGamePause: music and timer restart, the state returns to GameRunning, and the
    /// player car, HUD and AI car are told to resume.
    /// </summary>
    void OnGameResume (DMEvent evt) {
        UISoundController.Instance.PlayGameMusic(false, true);

        hudController.Timer.startTime ();
        gameCurrentState = GameState.GameRunning;

        aPlayerRef.SendMessage ("OnGameResume", evt);
        hudController.SendMessage ("OnGameResume", evt);
        if (aAICarRef) {
            aAICarRef.SendMessage ("OnGameResume", evt);
        }
    }

    /// <summary>
    /// Writes the end-of-race statistics into SESSION and compiles the records. The time, score and
    /// money used depend on how the race ended. In multiplayer, the result is then sent to the
    /// opponent.
    /// </summary>
    public void UpdateScore(string evtType)
    {
        SESSION.END_TIME = Time.time;

        // Damage is clamped to 0 to 1 and turned into a percentage. For example, 0.37 becomes 37,
        // and 1.4 becomes 100.
        SESSION.STAT.VEHCLE_DMG = (int)(Mathf.Clamp01(aPlayerRef.Damage) * 100);
        SESSION.STAT.BEST_COMBO = hudController.ComboController.BestCombo;
        SESSION.STAT.TOP_SPEED = aPlayerRef.topSpeed;
        SESSION.STAT.LONGEST_DRIFT = Mathf.RoundToInt(hudController.ComboController.LongestDrift);
        SESSION.STAT.OFF_TRACK = aPlayerRef.offtrackCount;
        SESSION.STAT.TOTAL_DRIFT_LEN = hudController.ComboController.TotalDrift;

        sTrackSpec currentTrack = TRACKS.GetTrackSpec(eTrack.current);

        /////////////////////////////////////////////////////////////////////////////////
        if (evtType == GameEvent.GAME_TIME_UP)
        {
            // When time runs out, time left is 0, race time is the full configured race time, and
            // records are compiled with zero points and zero money.
            SESSION.STAT.TIME_LEFT = 0;
            SESSION.STAT.RACE_TIME = (int)CONST.RACE_TIME;
            SESSION.CompileRecordsFromStats(0, 0);
            SESSION.IS_TIME_UP = true;
        }
        /////////////////////////////////////////////////////////////////////////////////
        else if(evtType == GameEvent.PRACTICE_END)
        {
            SESSION.STAT.TIME_LEFT = 0;
            // Practice end counts half of the elapsed time since StartSequence2. For example, 60
            // seconds between start and end gives a race time of 30, and records use the HUD
            // points and the track's money gain.
            SESSION.STAT.RACE_TIME = Mathf.RoundToInt((SESSION.END_TIME - SESSION.START_TIME) * 0.5f);
            SESSION.CompileRecordsFromStats(hudController.ComboController.TotalPoints, currentTrack.m_moneyGain);
        }
        /////////////////////////////////////////////////////////////////////////////////
        else
        {
            SESSION.STAT.TIME_LEFT = hudController.Timer.getTime();

            if (GameManager.Instance.IsPracticeMode)
            {
                /*
                 * Starting a practice after the race was done pass 30 secs from the beginning.
                 */
                SESSION.STAT.RACE_TIME = Mathf.RoundToInt((SESSION.END_TIME - SESSION.START_TIME) * 0.5f);
            }
            else
            {
                SESSION.STAT.RACE_TIME = hudController.Timer.raceTime();
            }

            SESSION.CompileRecordsFromStats(hudController.ComboController.TotalPoints, currentTrack.m_moneyGain);

            // A normal finish always records a gain of at least 100, even when the compiled gain
            // is lower.
            SESSION.RECORD.GAIN = Mathf.Max(SESSION.RECORD.GAIN, 100);
        }

        // Play time is the configured race time minus time left. For example, a race time of 90
        // with 25 left gives 65. After a time-up, time left is 0, so play time is the full race
        // time.
        SESSION.STAT.PLAY_TIME = CONST.RACE_TIME - SESSION.STAT.TIME_LEFT;

        if (GameManager.Instance.PlayMode == ePlayMode.playmode_multiplayer)
        {
            SendEndGameRequest();
        }
    }

    ///<summary>
    ///Ends the game.
    ///<summary>
    void OnGameEnd (DMEvent evt)
    {
        aPlayerRef.SendMessage ("Cleanup");
        if (aAICarRef) {
            aAICarRef.SendMessage ("Cleanup");
        }
        lastEvt = evt;
        gameCurrentState = GameState.GameFinished;

        if (GameManager.Instance.PlayMode == ePlayMode.playmode_tutorial)
        {
            TutorialController.INSTANCE.OnTutorialEnd();
        }
        else
        {
            if (evt.Type == GameEvent.GAME_TIME_UP)
            {
                hudController.OnTimeUp();
                UpdateScore(evt.Type);

                if (GameManager.Instance.PlayMode == ePlayMode.playmode_multiplayer)
                {
                    if (opponentHasFinished)
                    {
                        PrepareForEnding(lastEvt);
                    }
                }
                else
                {
                    PrepareForEnding(lastEvt);
                }
            }
            else
            {
                hudController.OnGameFinished();
                UpdateScore(evt.Type);

                if (GameManager.Instance.PlayMode == ePlayMode.playmode_multiplayer)
                {
                    if(opponentHasFinished)
                    {
                        PrepareForEnding(lastEvt);
                    }
                }
                else
                {
                    PrepareForEnding(lastEvt);
                }
            }
        }
    }

    /// <summary>
    /// Decides the multiplayer winner: the higher total score wins, and on equal scores the side
    /// with more time left wins. For example, 1200 against 1200 with 15 against 10 seconds left is
    /// a win, while equal times count as a loss. It then stops the timer, fades car sounds out and
    /// schedules EndFade 4 seconds later.
    /// </summary>
    void PrepareForEnding (DMEvent evt)
    {
        if (GameManager.Instance.PlayMode == ePlayMode.playmode_multiplayer)
        {
            if (SESSION.RECORD.TOTAL_SCORE > SESSION.STAT.OPPONENT_SCORE)
            {
                SESSION.STAT.PLAYER_WON = true;
            }
            else if (SESSION.RECORD.TOTAL_SCORE == SESSION.STAT.OPPONENT_SCORE)
            {
                if(SESSION.STAT.TIME_LEFT > opponentTimeLeft)
                {
                    SESSION.STAT.PLAYER_WON = true;
                }
                else
                {
                    SESSION.STAT.PLAYER_WON = false;
                }
            }
            else
            {
                SESSION.STAT.PLAYER_WON = false;
            }
        }

        hudController.Timer.stopTime();
        hudController.Timer.cleanupTimer();
        Invoke ("EndFade", 4);
        aPlayerRef.carSounds.SetFadeState(eFadeState.Out);
        if (aAICarRef)
        {
            aAICarRef.carSounds.SetFadeState(eFadeState.Out);
        }

        if (aRemoteCarRef)
        {
            aRemoteCarRef.carSounds.SetFadeState(eFadeState.Out);
        }
    }

    /// <summary>
    /// Covers the screen with a fade-in, then calls EndReset 3 seconds later.
    /// </summary>
    void EndFade ()
    {
        fadeIn = Instantiate (Resources.Load ("Prefabs/UI/Effects/FADE_IN_960")) as GameObject;
        Invoke ("EndReset", 3);
    }

    /// <summary>
    /// Practice mode skips the replay and goes to results. The lite app goes through the upgrade
    /// scene with results queued in NEXT_LOADING. Otherwise every car receives the end event and is
    /// reset for replay: effects cleared, sound range set, particles locked and the headlight
    /// shader applied. EndStartReplay follows 3 seconds later.
    /// </summary>
    void EndReset ()
    {
        if (GameManager.Instance.IsPracticeMode)
        {
            GameCurrentState = GameState.GameEnding;
            CleanUpLevel();

            eGameState nextState = eGameState.gamestate_race_results;
            if (CONST.APP_TYPE == eAppType.lite)
            {
                // New Remove Ad
                if (RRPlugin.RRPlugins.GetInstance().MediationController.IsImplemented())
                {
                    RRPlugin.RRPlugins.GetInstance().MediationController.ShowBannerAd();
                }

                CONST.NEXT_LOADING = GameManager.GetLevelName(nextState);
                StartCoroutine(LevelLoading.INSTANCE.LoadLevelByName(GameManager.GetLevelName(eGameState.gamestate_upgrade)));
            }
            else
            {
                StartCoroutine(LevelLoading.INSTANCE.LoadLevelByName(GameManager.GetLevelName(nextState)));
            }

            return;
        }

        aPlayerRef.SendMessage ("OnGameEnd", lastEvt);
        hudController.SendMessage ("OnGameEnd", lastEvt);
        if (aAICarRef) {
            aAICarRef.SendMessage ("OnGameEnd", lastEvt);
        }

        if (aRemoteCarRef)
        {
            aRemoteCarRef.SendMessage("OnGameEnd", lastEvt);
        }

		Shader headlightShader = Shader.Find("Tellatix/Lights/NoOffset");
       
        // The player is put back on its start position, and only the player gets headlight lens
        // flares for the replay.
        InitPlayerPosition();
        aPlayerRef.ResetEffects();
        aPlayerRef.carSounds.SetMinDistance(8);
        aPlayerRef.carSounds.SetMaxDistance(150);
        aPlayerRef.isParticleLock = true;

        aPlayerRef.ActivateHeadLightLensFlares(true);
        aPlayerRef.SetLightSystemShader(headlightShader);  
        CAR_SPECS.AddLensFlares(aPlayerRef.gameObject, 0.7f, true, true);

        // A kinematic rigidbody is not moved by physics, leaving the recorded playback alone in
        // driving the car.
        aPlayerRef.GetComponent<Rigidbody>().isKinematic = true;
        if (aAICarRef)
        {
            InitAIPosition();
            aAICarRef.ResetEffects();
            aAICarRef.carSounds.SetMinDistance(8);
            aAICarRef.carSounds.SetMaxDistance(150);     
            aAICarRef.isParticleLock = true;
			aAICarRef.SetLightSystemShader(headlightShader);
        }

        if (aRemoteCarRef)
        {
            aRemoteCarRef.ResetEffects();
            aRemoteCarRef.carSounds.SetMinDistance(8);
            aRemoteCarRef.carSounds.SetMaxDistance(150);
            aRemoteCarRef.isParticleLock = true;
			aRemoteCarRef.SetLightSystemShader(headlightShader);
        }   	    

        Invoke ("EndStartReplay", 3);
    }

    /// <summary>
    /// Enters GameReplay, hides the end glow, starts replay music and swaps the fade-in for a
    /// fade-out. It adds the replay camera and starts playback of every recording. The EndOfReplay
    /// listener is given this object and the message "EndSequence3" for the end of replay. The
    /// fade-out is removed 3 seconds later.
    /// </summary>
    void EndStartReplay ()
    {
        gameCurrentState = GameState.GameReplay;

        GameObject EndGlow = GameObject.Find("End_Glow");
        if (EndGlow)
            EndGlow.SetActive(false);
        else
            Debug.LogWarning("Cannot find gameobject named End_Glow.");

        PlayReplayMusic();
        Destroy (fadeIn);
        fadeOut = Instantiate (Resources.Load ("Prefabs/UI/Effects/FADE_OUT_960")) as GameObject;
        m_replayCameraController = gameObject.AddComponent (typeof(ReplayCameraController)) as ReplayCameraController;
        StartReplays ();
        EndOfReplay endListenerRef = gameObject.AddComponent<EndOfReplay> ();
        endListenerRef.targetListener = this.gameObject;
        endListenerRef.targetMessage = "EndSequence3";

        Invoke ("EndSequence2", 3);
    }

    /// <summary>
    /// The same time multiplier is applied to every car's recorder so all replays stay in step.
    /// </summary>
    public void SetReplayTimeMult (float timeMult) {
        aPlayerRef.recRef.m_timeMult = timeMult;
        if (aAICarRef) {
            aAICarRef.recRef.m_timeMult = timeMult;
        }

        if (aRemoteCarRef) 
        {
            aRemoteCarRef.recRef.m_timeMult = timeMult;
        }
    }

    /// <summary>
    /// Keeps the screen awake during the replay and shows the first occlusion section. It switches
    /// the HUD to replay view and starts every recorder with velocity application turned off. A car
    /// whose first recorded snapshot has motor speed above 0.5 starts with a burnout. Car sounds
    /// fade in and particles are unlocked.
    /// </summary>
    public void StartReplays ()
    {
        //Cancel Sleep
        RRCore.Instance.SetScreenNeverSleep (true);

        m_environmentOcclusionSystem.SetSectionVisible(0, true);

        hudController.ChangeReplayView(true);

        aPlayerRef.recRef.CanApplyVelocity = false;
        aPlayerRef.recRef.startPlayback ();
        aPlayerRef.carSounds.SetFadeState(eFadeState.In);
        aPlayerRef.isParticleLock = false;

        if (aPlayerRef.recRef.GetFirstPlaybackSnapshot().motorSpeed > 0.5f) {
            aPlayerRef.DoBurnout();
        }

        if (aAICarRef)
        {
            aAICarRef.recRef.CanApplyVelocity = false;            
            aAICarRef.recRef.startPlayback();
            aAICarRef.carSounds.SetFadeState(eFadeState.In);
            aAICarRef.isParticleLock = false;
            if (aAICarRef.recRef.GetFirstPlaybackSnapshot().motorSpeed > 0.5f)
            {
                aAICarRef.DoBurnout();
            }
        }

        if (aRemoteCarRef)
        {
            aRemoteCarRef.recRef.CanApplyVelocity = false;   
            aRemoteCarRef.recRef.startPlayback();
            if (aRemoteCarRef.recRef.GetFirstPlaybackSnapshot().motorSpeed > 0.5f)
            {
                aRemoteCarRef.DoBurnout();
            }

            aRemoteCarRef.carSounds.SetFadeState(eFadeState.In);
            aRemoteCarRef.isParticleLock = false;
        }

        if (QUALITY_SPECS.HasDynamicObjects() && GameManager.Instance.PlayMode != ePlayMode.playmode_multiplayer)
        {
            ResetDynamicObjects();
        }
    }

    void EndSequence2 ()
    {
        Destroy (fadeOut);
    }

    /// <summary>
    /// Called at the end of replay through EndOfReplay. Screen sleep is allowed again and car
    /// sounds fade out. GameEnding stops Update from sending snapshots and OnDisconnect from
    /// showing a popup. A fade-in is laid, and EndSequence4 follows 3 seconds later.
    /// </summary>
    void EndSequence3 ()
    {
        RRCore.Instance.SetScreenNeverSleep (false);
        aPlayerRef.carSounds.SetFadeState(eFadeState.Out);
        if (aAICarRef) {
            aAICarRef.carSounds.SetFadeState(eFadeState.Out);
        }

        if (aRemoteCarRef)
        {
            aRemoteCarRef.carSounds.SetFadeState(eFadeState.Out);
        }
        gameCurrentState = GameState.GameEnding;
        fadeIn = Instantiate (Resources.Load ("Prefabs/UI/Effects/FADE_IN_960")) as GameObject;
        Invoke ("EndSequence4", 3);
    }

    /// <summary>
    /// Leaves the tutorial for whichever scene was recorded as having opened it.
    /// </summary>
    public void CloseTutorial()
    {
        CleanUpLevel();
        StartCoroutine(LevelLoading.INSTANCE.LoadLevelByName(CONST.TUTORIAL_LOADED_BY));
    }

    /// <summary>
    /// Stops screen recording when the recorder is supported and enabled, and logs the recorded
    /// length. It cancels any other pending EndSequence4, cleans up the level and loads results.
    /// The lite app shows a banner and goes through the upgrade scene with results queued; the full
    /// app loads race_results directly.
    /// </summary>
    void EndSequence4 ()
    {
        if (QUALITY_SPECS.HasKamcord() && RRPlugin.RRPlugins.GetInstance().Recorder.IsSupported() && RRPlugin.RRPlugins.GetInstance().Recorder.Enabled)
        {
            SESSION.KAMCORD_END_TIME = Time.time;
            RRPlugin.RRPlugins.GetInstance().Recorder.StopRecording();
            Debug.Log ("Total Kamcord = " + (SESSION.KAMCORD_END_TIME - SESSION.KAMCORD_BEGIN_TIME));
        }

        gameCurrentState = GameState.GameEnding;
        CancelInvoke ("EndSequence4");
        CleanUpLevel ();

        if (CONST.APP_TYPE == eAppType.lite) 
        {
            eGameState nextState = eGameState.gamestate_race_results;

            // New Remove Ad
            if (RRPlugin.RRPlugins.GetInstance().MediationController.IsImplemented())
            {
                RRPlugin.RRPlugins.GetInstance().MediationController.ShowBannerAd();
            }

            CONST.NEXT_LOADING = GameManager.GetLevelName(nextState);
            StartCoroutine(LevelLoading.INSTANCE.LoadLevelByName(GameManager.GetLevelName(eGameState.gamestate_upgrade)));            
        } 
        else 
        {
            GameManager.Instance.GamePrevState = GameManager.Instance.GameState;
            GameManager.Instance.GameState = eGameState.gamestate_race_results;
            Application.LoadLevel("race_results");
        }
    }
    
    /// <summary>
    /// Expects a JSON object with header and payload keys and passes both strings to SyncMMData.
    /// </summary>
    private void SendReceiveMessage(string str)
    {
        Hashtable payLoad = MiniJsonExtensions.hashtableFromJson(str);
        string header = payLoad[eMessageKeys.header.ToString()] as string;

        SyncMMData(header, payLoad[eMessageKeys.payload.ToString()] as string);
    }

    /*
	 * EVENT SYNC CODE BLOCK 
	 */
    //Handle callback
    private void SyncMMData(string header, string payLoadData)
    {
        if(header == eMessageTag.skip_intro.ToString() && oppoenentIntroSkiped == false)
        {
            oppoenentIntroSkiped = true;
            Debug.Log("opponentSkipIntro");
            // The flag is kept even if the intro is already over. A skip that arrives outside
            // GameIntro has no further effect.
            if(gameCurrentState == GameState.GameIntro)
            {
                m_introInstnace.SendMessage("SkipIntro", SendMessageOptions.DontRequireReceiver);
            }
        }
        else if(header == eMessageTag.count_down.ToString() && opponentCountDown == false)
        {            
            opponentCountDown = true;
            Debug.Log("opponentCountDown");
            // If this side is already waiting in GameCountDownStart, the countdown starts now.
            // Otherwise StartSequence4 finds the flag set when it gets there.
            if(gameCurrentState == GameState.GameCountDownStart)
            {
                StartSequence4();
            }
        }
        else if(header == eMessageTag.pause_game.ToString())
        {
            // The opponent's pause applies only while running, and resume only while paused, so a
            // message out of phase is ignored.
            if(gameCurrentState == GameState.GameRunning)
            {
                OnGamePause(new DMEvent(GameEvent.PAUSE_GAME));
                PauseMenuController.INSTANCE.SetVisible(true);
            }
        }
        else if (header == eMessageTag.resume_game.ToString())
        {
            if (gameCurrentState == GameState.GamePaused)
            {
                OnGameResume(new DMEvent(GameEvent.RESUME_GAME));
                PauseMenuController.INSTANCE.SetVisible(false);
            }
        }
        else if (header == eMessageTag.end_game.ToString() && opponentHasFinished == false)
        {
            opponentHasFinished = true;
            Debug.Log("oppoenetEndGame");
            // The payload is JSON with string values, for example
            // {"final_score":"1200","time_left":"15"}. A cast or parse exception is only logged,
            // and the code continues below.
            try
            {
                Hashtable scorInfo = MiniJsonExtensions.hashtableFromJson(payLoadData);
                if (scorInfo != null)
                {
                    string final_score = (string)scorInfo["final_score"];
                    string time_left = (string)scorInfo["time_left"];

                    // TryParse writes 0 when a value does not parse, so a malformed score counts
                    // as 0.
                    long.TryParse(final_score, out SESSION.STAT.OPPONENT_SCORE);
                    int.TryParse(time_left, out opponentTimeLeft);
                    
                    if (GameManager.Instance.PlayMode == ePlayMode.playmode_multiplayer)
                    {
                        ConnectionManager.INSTANCE.Log(payLoadData);
                    }
                }
                else
                {
                    Debug.Log("scorInfo is null!");
                }
            }
            catch (Exception ex)
            {
                Debug.Log(ex.StackTrace + " Message: " + ex.Message);
            }            

            // If this side finished first, the ending starts now. Otherwise OnGameEnd will see
            // opponentHasFinished and start it.
            if (gameCurrentState == GameState.GameFinished)
            {
                PrepareForEnding(lastEvt);
            }			
        }
        else if (header == eMessageTag.replay_done.ToString() && oppoenetReplayDone == false)
        {
            Debug.Log("oppoenetReplayDone");
            oppoenetReplayDone = true;
        }
        else if (header == eMessageTag.timer_update.ToString())
        {
            // The opponent's timer value is applied only during the race. An unparsable value
            // becomes 0.
            if(gameCurrentState == GameState.GameRunning)
            {
                float syncTime = 0;
                float.TryParse(payLoadData, out syncTime);
                hudController.Timer.doUpdate(syncTime);
            }
        }        
        else if (header == eMessageTag.game_data.ToString())
        {
            // Car snapshot data is handed to the remote car, which applies it. Without a remote
            // car it is only logged.
            if (aRemoteCarRef != null)
            {
                aRemoteCarRef.ReceiveMessage(payLoadData);
            }
            else
            {
                Debug.Log("aRemoteCarRef is null");
            }
        }
    }

    /*
 * UPDATE FUNCTION FOR MULTIPLAYER UPDATE 
 */
    private int m_frameCount = 0;
    private float m_totalTime = 0;
    /// <summary>
    /// Next Time.time threshold used to pace the resent skip-intro message in Update.
    /// </summary>
    private float m_introSyncTime = 0;
    private bool sanityCheckOnce = false;
    private bool m_alreadyDisconnected = false;
    /// <summary>
    /// Countdown to the next outgoing car snapshot. The interval of 0.0667 seconds gives about 15
    /// snapshots per second.
    /// </summary>
    private float m_syncTimeLeft = 0.0667f;
    private float mm_updateInterverl = 0.0667f;
    /// <summary>
    /// One SFSObject is reused for every UDP snapshot, so SendSnapShot replaces its payload each
    /// time.
    /// </summary>
    private ISFSObject syncData = new SFSObject();
    /// <summary>
    /// Finishes setup first if the HUD only became ready now. In multiplayer it resends this side's
    /// skip-intro signal while waiting for the opponent and sends the player car's snapshot at each
    /// sync interval.
    /// </summary>
    void Update () {
        if (!isInit)
        {
            if (hudController.isInit)
            {
                StartAfterHUDController();
            }
            else
            {
                return;
            }
        }

        m_frameCount ++;
        m_totalTime += Time.deltaTime;

        if (m_frameCount == 30)
        {
            m_frameCount = 0;
            m_totalTime = 0;
        }

        if (m_managerInstance.PlayMode == ePlayMode.playmode_multiplayer)
        {            
            if (gameCurrentState == GameState.GameCountDownStart)
            {
                // Resends about every 4 seconds, until the opponent's skip-intro arrives. For
                // example, a send at 10 s sets the mark to 12, so the next send waits until after
                // 14 s.
                if (!oppoenentIntroSkiped && (Time.time > m_introSyncTime + 2.0f))
                {
                    SendSkipIntroRequest();
                    m_introSyncTime = Time.time + 2.0f;
                    Debug.Log("m_introSyncTime-> " + m_introSyncTime);
                }
            }

            // Dividing by timeScale counts real time. For example, at timeScale 0.5 a 0.02 s frame
            // reports deltaTime 0.01, and 0.02 is subtracted.
            m_syncTimeLeft -= (Time.deltaTime / Time.timeScale);
            if (m_syncTimeLeft <= 0)
            {
                bool isValidStatus = true;
                // No snapshots are sent during the intro, while paused or while ending. The timer
                // still restarts each interval.
                if (gameCurrentState == GameState.GameIntro || gameCurrentState == GameState.GamePaused || gameCurrentState == GameState.GameEnding)
                {
                    isValidStatus = false;
                }

                if (aPlayerRef != null && isValidStatus && aPlayerRef.recRef != null)
                {
                    snapShot snap = aPlayerRef.recRef.GetSnapshot();
                    if (snap != null)
                    {
                        Hashtable payLoad = snap.SerializedJSON();

                        // The impact velocity is cleared after it has been serialised, so each
                        // impact is sent in one snapshot only.
                        aPlayerRef.v3ImpactVelocity = Vector3.zero;
                        string jsonStr = MiniJsonExtensions.toJson(payLoad);

                        SendSnapShot(jsonStr);
                    }	
                }

                m_syncTimeLeft = mm_updateInterverl;
            }
        }
    }

    /// <summary>
    /// Picks the snapshot interval from average ping. For example, 30 ms gives 0.05 s, 75 ms gives
    /// 0.0667 s, and 150 ms gives 0.1 s. Nothing changes while there is no time manager.
    /// </summary>
    private void AdjustMMSyncInterval ()
    {
        if (TimeManager.Instance == null)
        {
            return;
        }

        double avPing = TimeManager.Instance.AveragePing;
        if (avPing < 50)
        {
            mm_updateInterverl = 0.05f;
        }
        else if (avPing < 100)
        {
            mm_updateInterverl = 0.0667f;
        }
        else
        {
            mm_updateInterverl = 0.1f;
        }
    }

    /// <summary>
    /// A lost server connection takes the same path as a silent opponent.
    /// </summary>
    private void OnConnectionLost(BaseEvent evt)
    {
        Debug.Log("GC:OnConnectionLost");
        DisconnectFromOnline();
    }

    /// <summary>
    /// On its first run the watchdog restarts the response clock, so the initial 40-second delay is
    /// not counted. It never fires during the intro or replay. For example, a last response at 100
    /// s and a check at 221 s gives 121 s, which is over 120, so the game disconnects.
    /// </summary>
    private void SanityCheckforOnlineMM()
    {
        if (sanityCheckOnce == false)
        {
            m_lastRemoteResponse = Time.time;
            sanityCheckOnce = true;
        }

        if (this.gameCurrentState != GameState.GameIntro && this.gameCurrentState != GameState.GameReplay)
        {            
            float timePast = Time.time - m_lastRemoteResponse;
            Debug.Log("SanityCheckforOnlineMM ->" + timePast);
            if (timePast > m_maxWaitedTime)
            {
                DisconnectFromOnline();
            }
        }
    }

    /// <summary>
    /// A peer disconnect goes straight to the common disconnect handling.
    /// </summary>
    public void onPeerDisconnect(string peerId)
    {
        Debug.Log("GameController -> onPeerDisconnect-> " + peerId);
        OnDisconnect();
    }

    private void DisconnectFromOnline()
    {
        Debug.Log("DisconnectFromOnline");
        OnDisconnect();

    }

    /// <summary>
    /// Cancels the watchdog, then pauses the game and shows a disconnect popup whose button calls
    /// OnDisconnectDone. It is ignored while ending or replaying, and runs only once per level.
    /// Without a player car, time is frozen instead of pausing.
    /// </summary>
    private void OnDisconnect()
    {
        CancelInvoke("SanityCheckforOnlineMM");

        if (this.gameCurrentState != GameState.GameEnding && this.gameCurrentState != GameState.GameReplay)
        {
            if (!m_alreadyDisconnected)
            {
                m_alreadyDisconnected = true;

                if (aPlayerRef != null)
                {
                    OnGamePause(new DMEvent(GameEvent.PAUSE_GAME));
                }
                else
                {
                    Time.timeScale = 0;
                }

                PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_disconnected"), Language.Get("mm_peer_disconnected"), this, "OnDisconnectDone", false);

            }
        }
    }

    /// <summary>
    /// Popup callback after a disconnect. It cleans up the level, mutes both cars and loads the
    /// multiplayer lobby scene.
    /// </summary>
    private void OnDisconnectDone()
    {
        Debug.Log("OnDisconnectDone");
        CleanUpLevel();

        Time.timeScale = 2;
        if (aPlayerRef != null && aPlayerRef.carSounds != null)
        {
            aPlayerRef.carSounds.SetMute(true);
        }

        if(aRemoteCarRef != null && aRemoteCarRef.carSounds != null)
        {
            aRemoteCarRef.carSounds.SetMute(true);
        }        

        //go to lobby
        string nextScene = GameManager.GetLevelName(eGameState.gamestate_multiplayer);
        GameManager.Instance.GameState = eGameState.gamestate_multiplayer;
        StartCoroutine(LevelLoading.INSTANCE.LoadLevelByName(nextScene));
    }


    #region sfs2x event handler

    /// <summary>
    /// Opponent messages sent as a header and payload pair of user variables. This player's own
    /// updates are ignored unless loop-back is on. Any accepted update counts as a response for the
    /// watchdog.
    /// </summary>
    public void OnUserVariableUpdate(BaseEvent evt)
    {
        User sender = (User)evt.Params["user"];

        if (sender == smartFox.MySelf && !ConnectionManager.USE_LOOP_BACK)
        {
            return;
        }

        m_lastRemoteResponse = Time.time;

        string header = sender.GetVariable(eMessageKeys.header.ToString()).GetStringValue();
        string str = sender.GetVariable(eMessageKeys.payload.ToString()).GetStringValue();
        SyncMMData(header, str);
    }

    // listen for any exceptions that may be thrown by the server-side Extension
    private void OnExtensionResponse(BaseEvent evt)
    {
        // Extension responses carry a command name and a parameter object with the sender id. This
        // player's own broadcasts are ignored unless loop-back is on, and nothing is handled while
        // disconnected. Only "transform" refreshes the response clock and passes the snapshot with
        // its timestamp to the remote car; the other commands are routed to their handlers. Any
        // exception is logged and swallowed.
        try
        {
            string cmd = (string)evt.Params["cmd"];
            ISFSObject dt = (SFSObject)evt.Params["params"];

            int senderId = dt.GetInt("id");
            if (smartFox != null && smartFox.IsConnected)
            {
                //Ignore my own broadcast unless loop-back is enabled
                if (senderId == smartFox.MySelf.Id && !ConnectionManager.USE_LOOP_BACK)
                {
                    return;
                }

                if (cmd == "transform")
                {
                    if (aRemoteCarRef != null)
                    {
                        m_lastRemoteResponse = Time.time;

                        double timestamp = Convert.ToDouble(dt.GetLong("timestamp"));

                        ISFSObject snapshotSfs = dt.GetSFSObject("snapshot");
                        string snapShot = snapshotSfs.GetUtfString(eMessageKeys.payload.ToString());

                        aRemoteCarRef.ReceiveNetworkTransform(snapShot, timestamp);
                    }
                }
                else if (cmd == "time")
                {
                    HandleServerTime(dt);
                }
                else if (cmd == "skipintro")
                {
                    HandleSkipIntro(dt);
                }
                else if (cmd == "startcountdown")
                {
                    HandleCountDown(dt);
                }
                else if (cmd == "endgame")
                {
                    HandleEndGame(dt);
                }
                else if (cmd == "replaydone")
                {
                    HandleReplayDone(dt);
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log("Exception handling response: " + ex.Message + " >>> " + ex.StackTrace);
        }
    }

    #endregion


    #region sfs2x request function
    /// <summary>
    /// In online mode it takes the current connection. Over UDP it sends the "skipIntro" extension
    /// with an empty payload; otherwise it sets the skip_intro header and payload user variables,
    /// which the opponent receives in OnUserVariableUpdate.
    /// </summary>
    public void SendSkipIntroRequest()
    {
        if (CONST.MM_TYPE == eMMType.none)
        {
            Hashtable transMsg = new Hashtable();
            transMsg.Add(eMessageKeys.header, eMessageTag.skip_intro.ToString());
            transMsg.Add(eMessageKeys.payload, "skip");
        }
        else
        {
            smartFox = SmartFoxConnection.Connection;

            if (OnlineConnectionManager.USE_UDP)
            {
                Room room = smartFox.LastJoinedRoom;

                ISFSObject dataObj = new SFSObject();
                dataObj.PutUtfString(eMessageKeys.payload.ToString(), string.Empty);

                ExtensionRequest request = new ExtensionRequest("skipIntro", dataObj);

                smartFox.Send(request);
            }
            else
            {
                //Bundle
                List<UserVariable> userVars = new List<UserVariable>();
                userVars.Add(new SFSUserVariable(eMessageKeys.header.ToString(), eMessageTag.skip_intro.ToString()));
                userVars.Add(new SFSUserVariable(eMessageKeys.payload.ToString(), string.Empty));

                smartFox.Send(new SetUserVariablesRequest(userVars));
            }
        }
    }

    /// <summary>
    /// Same pattern as SendSkipIntroRequest, using the "startCountDown" extension or the count_down
    /// user variables. The opponent routes either one to its SyncMMData count_down branch.
    /// </summary>
    public void SendStartCountDownRequest()
    {
        if (CONST.MM_TYPE == eMMType.none)
        {
            Hashtable transMsg = new Hashtable();
            transMsg.Add(eMessageKeys.header, eMessageTag.count_down.ToString());
            transMsg.Add(eMessageKeys.payload, "countdown");
        }
        else
        {
            Debug.Log("Sending Signal ");
            smartFox = SmartFoxConnection.Connection;

            if (OnlineConnectionManager.USE_UDP)
            {
                Room room = smartFox.LastJoinedRoom;

                ISFSObject dataObj = new SFSObject();
                dataObj.PutUtfString(eMessageKeys.payload.ToString(), "countdown");

                ExtensionRequest request = new ExtensionRequest("startCountDown", dataObj);

                smartFox.Send(request);
            }
            else
            {
                //Bundle
                List<UserVariable> userVars = new List<UserVariable>();
                userVars.Add(new SFSUserVariable(eMessageKeys.header.ToString(), eMessageTag.count_down.ToString()));
                userVars.Add(new SFSUserVariable(eMessageKeys.payload.ToString(), "countdown"));

                smartFox.Send(new SetUserVariablesRequest(userVars));
            }
        }
    }

    /// <summary>
    /// Sends this side's total score and time left as strings in a JSON payload, which is the
    /// format the opponent's SyncMMData end_game branch parses. UpdateScore calls this in
    /// multiplayer after the records are compiled.
    /// </summary>
    public void SendEndGameRequest()
    {
        if (CONST.MM_TYPE == eMMType.none)
        {

            Hashtable payLoad = new Hashtable();
            payLoad.Add("final_score", SESSION.RECORD.TOTAL_SCORE.ToString());
            payLoad.Add("time_left", SESSION.STAT.TIME_LEFT.ToString());

            Hashtable transMsg = new Hashtable();
            transMsg.Add(eMessageKeys.header, eMessageTag.end_game.ToString());
            transMsg.Add(eMessageKeys.payload, MiniJsonExtensions.toJson(payLoad));
        }
        else
        {
            Hashtable payLoad = new Hashtable();
            payLoad.Add("final_score", SESSION.RECORD.TOTAL_SCORE.ToString());
            payLoad.Add("time_left", SESSION.STAT.TIME_LEFT.ToString());

            if (OnlineConnectionManager.USE_UDP)
            {
                Room room = smartFox.LastJoinedRoom;

                ISFSObject dataObj = new SFSObject();
                dataObj.PutUtfString(eMessageKeys.payload.ToString(), MiniJsonExtensions.toJson(payLoad));

                ExtensionRequest request = new ExtensionRequest("sendEndGame", dataObj);

                smartFox.Send(request);
            }
            else
            {
                //Bundle
                List<UserVariable> userVars = new List<UserVariable>();
                userVars.Add(new SFSUserVariable(eMessageKeys.header.ToString(), eMessageTag.end_game.ToString()));
                userVars.Add(new SFSUserVariable(eMessageKeys.payload.ToString(), MiniJsonExtensions.toJson(payLoad)));

                smartFox.Send(new SetUserVariablesRequest(userVars));
            }
        }
    }

    /// <summary>
    /// Tells the opponent this side's replay has ended, through the "sendReplayDone" extension or
    /// the replay_done user variables.
    /// </summary>
    public void SendReplayDoneRequest()
    {
        if (CONST.MM_TYPE == eMMType.none)
        {

            Hashtable transMsg = new Hashtable();
            transMsg.Add(eMessageKeys.header, eMessageTag.replay_done.ToString());
            transMsg.Add(eMessageKeys.payload, "endofreplay");
        }
        else
        {
            if (OnlineConnectionManager.USE_UDP)
            {
                Room room = smartFox.LastJoinedRoom;

                ISFSObject dataObj = new SFSObject();
                dataObj.PutUtfString(eMessageKeys.payload.ToString(), "endofreplay");

                ExtensionRequest request = new ExtensionRequest("sendReplayDone", dataObj);

                smartFox.Send(request);
            }
            else
            {
                //Bundle
                List<UserVariable> userVars = new List<UserVariable>();
                userVars.Add(new SFSUserVariable(eMessageKeys.header.ToString(), eMessageTag.replay_done.ToString()));
                userVars.Add(new SFSUserVariable(eMessageKeys.payload.ToString(), "endofreplay"));

                smartFox.Send(new SetUserVariablesRequest(userVars));
            }
        }
    }

    /// <summary>
    /// Sends one serialised car snapshot. Over UDP it uses the reused syncData object and the
    /// "sendTransform" extension; otherwise it uses the game_data user variables, which the
    /// opponent passes to its remote car.
    /// </summary>
    public void SendSnapShot(string serializedString)
    {
        if (CONST.MM_TYPE == eMMType.none)
        {
        }
        else
        {
            if (OnlineConnectionManager.USE_UDP)
            {
                //Send transform info to UDP server
                Room room = smartFox.LastJoinedRoom;

                if (syncData.ContainsKey(eMessageKeys.payload.ToString()))
                {
                    syncData.RemoveElement(eMessageKeys.payload.ToString());
                }
                syncData.PutUtfString(eMessageKeys.payload.ToString(), serializedString);
                //Json UDP packet
                ExtensionRequest request = new ExtensionRequest("sendTransform", syncData);

                smartFox.Send(request);
            }
            else
            {
                //Bundle
                List<UserVariable> userVars = new List<UserVariable>();
                userVars.Add(new SFSUserVariable(eMessageKeys.header.ToString(), eMessageTag.game_data.ToString()));
                userVars.Add(new SFSUserVariable(eMessageKeys.payload.ToString(), serializedString));

                smartFox.Send(new SetUserVariablesRequest(userVars));
            }
        }
    }

    //Room Messages
    public void SendPauseRequest()
    {
        if (CONST.MM_TYPE == eMMType.none)
        {
            Hashtable transMsg = new Hashtable();
            transMsg.Add(eMessageKeys.header, eMessageTag.pause_game.ToString());
            transMsg.Add(eMessageKeys.payload, "pause");
        }
        else
        {
            //Bundle
            List<UserVariable> userVars = new List<UserVariable>();
            userVars.Add(new SFSUserVariable(eMessageKeys.header.ToString(), eMessageTag.pause_game.ToString()));
            userVars.Add(new SFSUserVariable(eMessageKeys.payload.ToString(), "pause"));

            smartFox.Send(new SetUserVariablesRequest(userVars));
        }
    }

    public void SendResumeRequest()
    {
        if (CONST.MM_TYPE == eMMType.none)
        {
            Hashtable transMsg = new Hashtable();
            transMsg.Add(eMessageKeys.header, eMessageTag.resume_game.ToString());
            transMsg.Add(eMessageKeys.payload, "resume");
        }
        else
        {
            //Bundle
            List<UserVariable> userVars = new List<UserVariable>();
            userVars.Add(new SFSUserVariable(eMessageKeys.header.ToString(), eMessageTag.resume_game.ToString()));
            userVars.Add(new SFSUserVariable(eMessageKeys.payload.ToString(), "resume"));

            smartFox.Send(new SetUserVariablesRequest(userVars));
        }
    }

    #endregion


    #region server time synchronization

    // method to Sync client time with server time
    public void TimeSyncRequest()
    {
        if (CONST.MM_TYPE == eMMType.online && smartFox != null)
        {
            Room room = smartFox.LastJoinedRoom; // room for this client

            ExtensionRequest request = new ExtensionRequest("getTime", new SFSObject());

            smartFox.Send(request);
        }
    }

    /// <summary>
    /// Feeds the server's "t" value to the time manager for clock synchronisation.
    /// </summary>
    private void HandleServerTime(ISFSObject dt)
    {
        // sync client and server time here
        long serverTime = dt.GetLong("t");

        TimeManager.Instance.Synchronize(Convert.ToDouble(serverTime));
    }

    #endregion

    #region Server Extension Response

    /// <summary>
    /// The server wraps each relayed message in a "data" object. These handlers unwrap its payload
    /// and reuse the user-variable path through SyncMMData, so both transports share one handler.
    /// </summary>
    private void HandleSkipIntro(ISFSObject dt)
    {
        ISFSObject messageData = dt.GetSFSObject("data");
        SyncMMData(eMessageTag.skip_intro.ToString(), messageData.GetUtfString(eMessageKeys.payload.ToString()));
    }

    private void HandleCountDown(ISFSObject dt)
    {
        ISFSObject messageData = dt.GetSFSObject("data");
        SyncMMData(eMessageTag.count_down.ToString(), messageData.GetUtfString(eMessageKeys.payload.ToString()));
    }

    private void HandleEndGame(ISFSObject dt)
    {
        ISFSObject messageData = dt.GetSFSObject("data");
        SyncMMData(eMessageTag.end_game.ToString(), messageData.GetUtfString(eMessageKeys.payload.ToString()));
    }

    private void HandleReplayDone(ISFSObject dt)
    {
        ISFSObject messageData = dt.GetSFSObject("data");
        SyncMMData(eMessageTag.replay_done.ToString(), messageData.GetUtfString(eMessageKeys.payload.ToString()));
    }

    #endregion	
}
