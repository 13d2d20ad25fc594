/*
 * Runs the first scene as a three-state machine that Update advances once per frame. It starts a
 * permission check, polls until both phone-state and external-storage permissions are granted,
 * then sets up globals, the device id and a popup controller. Finally it loads the intro loading
 * scene.
 */
using RRPlugin;
using RRPlugin.RRPattern;
using UnityEngine;

public class RRIntroController : UIBase
{
    private enum eState
    {
        loadPermissions = 0,
        init,
        videos
    }

    private RRPlugin.RRPattern.RRStateMachine<eState> m_stateMachine = new RRPlugin.RRPattern.RRStateMachine<eState>();

    public RRIntroController()
    {
    }

    public override void Awake()
    {
        RRCore.Instance.Create();

        prefabName = "RR_INTRO";

        base.Awake();
    }

    protected override void OnEnableImpl()
    {
    }

    protected override void OnDisableImpl()
    {
        Debug.Log("OnDisableImpl");
    }

    public override void Start()
    {
        m_stateMachine.AddState(eState.loadPermissions, new RRState(InitLoadPermissions, UpdateLoadPermissions, null));
        m_stateMachine.AddState(eState.init, new RRState(InitInit, UpdateInit, null));
        m_stateMachine.AddState(eState.videos, new RRState(InitVideos, null, null));

        // Only the permission state is entered here; the other two are reached solely through the
        // transitions in UpdateLoadPermissions and UpdateInit.
        m_stateMachine.SetState(eState.loadPermissions);
    }

    public override void Update()
    {
        base.Update();

        m_stateMachine.UpdateState();
    }

    private void InitLoadPermissions()
    {
        RRPlugin.RRAndroidAppPermission.StartPermissionCheck();
    }

    /// <summary>
    /// Polled every frame with no timeout, so if either permission is never granted the intro stays
    /// in this state.
    /// </summary>
    private void UpdateLoadPermissions()
    {
        if (RRPlugins.GetInstance().AppPermission.IsPermitted(RRAppPermissionType.PERMISSION_READ_PHONE_STATE) && RRPlugins.GetInstance().AppPermission.IsPermitted(RRAppPermissionType.PERMISSION_WRITE_EXTERNAL_STORAGE))
        {
            m_stateMachine.SetState(eState.init);
        }
    }

    private void InitInit()
    {
        CONST.InitGlobal();

        GameUtil.GetUUID();

		// Created only when none exists, so reaching this scene again does not add a second popup
		// controller.
		if(PopUpController.INSTANCE == null)
        {
            new GameObject().AddComponent<PopUpController>();
        }

        Screen.sleepTimeout = SleepTimeout.NeverSleep;	// never sleep
    }

    /// <summary>
    /// Moves on at the first update, so the setup in InitInit runs once before the scene load.
    /// </summary>
    private void UpdateInit()
    {
        m_stateMachine.SetState(eState.videos);
    }

    void InitVideos()
    {
        ShowDmc2Intro();
    }

    void ShowDmc2Intro()
    {
        RRApplication.LoadScene(CONST.INTRO_LOADING);

    }
}
