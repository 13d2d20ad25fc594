/*
 * Polls Unity's joystick list every 120 Update calls to switch RRInput to this controller when a
 * pad appears, and to hand control to another controller when it disappears. While connected, it
 * turns button releases into OK, cancel and start events and runs each navigation axis through a
 * per-frame state machine. That state machine stores its state in m_AxisList, so ProcessAxisInput
 * must run for an axis before GetAxisKeyDown is read for it in the same Update. A held stick
 * therefore fires one navigation event per push.
 */
using UnityEngine;

public class RRControllerAmazon : RRControllerBase
{
    /// <summary>
    /// States of the per-axis machine in ProcessAxisInput. DOWN and UP each last a single frame,
    /// HOLD lasts while the axis stays past the dead zone, and UNDEFINE is rest.
    /// </summary>
    public enum eJoyStickAxisState
    {
        AXIS_UP = 0,
        AXIS_HOLD,
        AXIS_DOWN,
        AXIS_UNDEFINE
    }

    public RRControllerAmazon()
    {
        // The enum's default value is AXIS_UP, and ProcessAxisInput always moves AXIS_UP to
        // UNDEFINE. Starting at UNDEFINE lets the first push reach DOWN on the first frame instead
        // of the second. The field initializer allocates the array before this constructor body
        // runs.
        m_AxisList[(int)RRInput.eAxis.Axis0] = eJoyStickAxisState.AXIS_UNDEFINE;
        m_AxisList[(int)RRInput.eAxis.Axis4] = eJoyStickAxisState.AXIS_UNDEFINE;
        m_AxisList[(int)RRInput.eAxis.Axis1] = eJoyStickAxisState.AXIS_UNDEFINE;
        m_AxisList[(int)RRInput.eAxis.Axis5] = eJoyStickAxisState.AXIS_UNDEFINE;
    }
    /// <summary>
    /// Number of Update calls between joystick-list polls.
    /// </summary>
    private const int m_updateTotalCnt = 120;

    public static bool IsJoystickConnected()
    {
        return HasJoystickName(Input.GetJoystickNames());
    }

    /// <summary>
    /// Controller Interface functions
    /// </summary>
	public override string		Name()	            
    { 
        return Type().ToString(); 
    }
	public override bool		IsAvailable()	    
    { 
        return m_isConnected; 
    }
    public override bool		IsUIDependant()	    
    { 
        return false; 
    }
	public override eControllerType	Type()	    
    { 
        return eControllerType.Joystick;
    }	

	public override bool		HasActivity()		
    { 
        // Any held key counts, not just joystick buttons.
        return IsAvailable() && (Input.anyKey || HasAxisActivity()); 
    }

	public override void		Update()
	{
		// Checked before the connection test, so back is reported even with no pad attached.
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			OnDeviceBack();
		}
		// m_updateCnt starts at 0, so the first Update polls at once and later polls come every
		// 120 calls.
		if(--m_updateCnt <= 0)
        {
            m_updateCnt = m_updateTotalCnt;

            string[] joyStickNames = Input.GetJoystickNames();
            // Acts only on a change of state, so SetController and OnActive run once per plug-in,
            // not on every poll.
            if(!m_isConnected && joyStickNames != null && HasJoystickName(joyStickNames))
            {
                m_isConnected   = true;

                RRInput.Instance.SetController(Type());
                OnActive();
            }
            else if(m_isConnected && joyStickNames != null && !HasJoystickName(joyStickNames)) 
            {
                m_isConnected = false;

                // Control passes elsewhere, and the rest of this Update then returns early.
                RRInput.Instance.SetAnotherController(Type());
            }
        }


        if(!m_isConnected)
        {
            return; 
        }

        // Action
	    if(Input.GetKeyUp(c_szAccelerate) || Input.GetKeyUp(c_szSelect))
        {
			OnOk();
        }
        else if(Input.GetKeyUp(c_szEbrake))
        {
			OnCancel();
        }

        // Action4 maps to button 7, so either the pause button or the Menu key triggers start.
        if(GetKeyUp(RRInput.eKey.Action4) || Input.GetKeyUp(KeyCode.Menu))
        {
            OnStart();
        }

        // Updates all four axis states before the navigation checks below read them.
        ProcessAxisInput(RRInput.eAxis.Axis0, GetAxis(RRInput.eAxis.Axis0));
        ProcessAxisInput(RRInput.eAxis.Axis1, GetAxis(RRInput.eAxis.Axis1));
       
        ProcessAxisInput(RRInput.eAxis.Axis4, GetAxis(RRInput.eAxis.Axis4));
        ProcessAxisInput(RRInput.eAxis.Axis5, GetAxis(RRInput.eAxis.Axis5));

        // Left is tested before right, so only one horizontal event fires per frame. Example: the
        // stick moves from rest to -0.8, Axis0 becomes DOWN that frame and Left fires. On the next
        // frame Axis0 is HOLD, so nothing fires.
        if (GetAxisKeyDown(RRInput.eAxis.Axis0) && GetAxis(RRInput.eAxis.Axis0) < -0.5f || GetAxisKeyDown(RRInput.eAxis.Axis4) && GetAxis(RRInput.eAxis.Axis4) < -0.5f)
            OnNavigationChange(RRInput.eInputNavigation.Left);
        else if (GetAxisKeyDown(RRInput.eAxis.Axis0) && GetAxis(RRInput.eAxis.Axis0) > 0.5f || GetAxisKeyDown(RRInput.eAxis.Axis4) && GetAxis(RRInput.eAxis.Axis4) > 0.5f)
            OnNavigationChange(RRInput.eInputNavigation.Right);

        // Positive vertical means Up. A vertical event can fire in the same frame as a horizontal
        // one.
        if (GetAxisKeyDown(RRInput.eAxis.Axis1) && GetAxis(RRInput.eAxis.Axis1) > 0.5f || GetAxisKeyDown(RRInput.eAxis.Axis5) && GetAxis(RRInput.eAxis.Axis5) > 0.5f)
            OnNavigationChange(RRInput.eInputNavigation.Up);
        else if (GetAxisKeyDown(RRInput.eAxis.Axis1) && GetAxis(RRInput.eAxis.Axis1) < -0.5f || GetAxisKeyDown(RRInput.eAxis.Axis5) && GetAxis(RRInput.eAxis.Axis5) < -0.5f)
            OnNavigationChange(RRInput.eInputNavigation.Down);
    }

	/// <summary>
	/// Action0 and Action1 each accept either of two buttons. Unmapped keys return false.
	/// </summary>
	public override bool GetKey(RRInput.eKey nKey)
	{
        switch (nKey)
        {
		    case RRInput.eKey.Action0:
                 return Input.GetKey(c_szAccelerate) || Input.GetKey(c_szAccelerateRB);			
            case RRInput.eKey.Action2:
                return Input.GetKey(c_szReverse);	
            case RRInput.eKey.Action3:
                return Input.GetKey(c_szChangeCam);		
            case RRInput.eKey.Action1:
                return Input.GetKey(c_szEbrake) || Input.GetKey(c_szEbrakeLB);
            case RRInput.eKey.Action4:
                return Input.GetKey(c_szPause);
            default:
                return false;
        }
	}
	public override bool GetKeyUp(RRInput.eKey nKey)
	{
	    switch (nKey)
        {
		    case RRInput.eKey.Action0:
				return Input.GetKeyUp(c_szAccelerate) || Input.GetKeyUp(c_szAccelerateRB); 
		    case RRInput.eKey.Action2:
                return Input.GetKeyUp(c_szReverse);
		    case RRInput.eKey.Action3:
                return Input.GetKeyUp(c_szChangeCam);
		    case RRInput.eKey.Action1:
                return Input.GetKeyUp(c_szEbrake) || Input.GetKeyUp(c_szEbrakeLB);
		    case RRInput.eKey.Action4:
                return Input.GetKeyUp(c_szPause);
            default:
                return false;
        }
    }
	
	public override bool GetKeyDown(RRInput.eKey nKey)
	{
        switch (nKey)
        {
		    case RRInput.eKey.Action0:
                return Input.GetKeyDown(c_szAccelerate) || Input.GetKeyDown(c_szAccelerateRB);
            case RRInput.eKey.Action2:
                return Input.GetKeyDown(c_szReverse);
            case RRInput.eKey.Action3:
                return Input.GetKeyDown(c_szChangeCam);
		    case RRInput.eKey.Action1:
                return Input.GetKeyDown(c_szEbrake) || Input.GetKeyDown(c_szEbrakeLB);
            case RRInput.eKey.Action4:
                return Input.GetKeyDown(c_szPause);
            default:
                return false;
        }
	}

	/// <summary>
	/// The stick and d-pad are summed and then clamped. For example, 0.7 + 1 = 1.7 gives 1, while
	/// 0.7 + (-1) gives -0.3, so opposing inputs partly cancel.
	/// </summary>
	public override float	GetAxis(RRInput.eAxis nAxis)
	{
	    switch (nAxis)
	    {
		    case RRInput.eAxis.Axis0:
                float axisValue = Input.GetAxis(c_szUpperLeftAxisHor) + Input.GetAxis(c_szDpadAxisHor);
                return Mathf.Clamp(axisValue, -1f, 1f);
		    case RRInput.eAxis.Axis1:
                float axisValueVert = Input.GetAxis(c_szUpperLeftAxisVert) + Input.GetAxis(c_szDpadAxisVert);
                return Mathf.Clamp(axisValueVert, -1f, 1f);
            default:
				// Axis4 and Axis5 are read here, through the base class.
				return base.GetAxis(nAxis);
        }
    }

    bool GetAxisKey(RRInput.eAxis axis)
    {
        if (m_AxisList[(int)axis] == eJoyStickAxisState.AXIS_HOLD)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True only on the first frame an axis passes the dead zone from rest.
    /// </summary>
    bool GetAxisKeyDown(RRInput.eAxis axis)
    {
        if (m_AxisList[(int)axis] == eJoyStickAxisState.AXIS_DOWN)
        {
            return true;
        }
        return false;
    }
    bool GetAxisKeyUp(RRInput.eAxis axis)
    {
        if (m_AxisList[(int)axis] == eJoyStickAxisState.AXIS_UP)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Example with the value at 0.8 for three frames and then 0: UNDEFINE becomes DOWN, then HOLD,
    /// then stays HOLD, then becomes UP, and on the next frame UNDEFINE. A value between 0 and 0.5
    /// that is not about zero drops HOLD straight to UNDEFINE, with no UP frame.
    /// </summary>
    void ProcessAxisInput(RRInput.eAxis axis, float value, float deadZone = 0.5f)
    {
        // DOWN lasts one frame. Either the push continues into HOLD, or the state falls to
        // UNDEFINE through the last branch.
        if (Mathf.Abs(value) > deadZone && m_AxisList[(int)axis] == eJoyStickAxisState.AXIS_DOWN)
        {
            m_AxisList[(int)axis] = eJoyStickAxisState.AXIS_HOLD;
        }
        else if(Mathf.Abs(value) > deadZone && m_AxisList[(int)axis] == eJoyStickAxisState.AXIS_UNDEFINE)
        {
            m_AxisList[(int)axis] = eJoyStickAxisState.AXIS_DOWN;
        }
        else if (Mathf.Approximately (value, 0.0f) && m_AxisList[(int)axis] == eJoyStickAxisState.AXIS_HOLD)
        {
            // Needs a value of about zero, not merely one inside the dead zone.
            m_AxisList[(int)axis] = eJoyStickAxisState.AXIS_UP;
        }
        else if (m_AxisList[(int)axis] == eJoyStickAxisState.AXIS_HOLD && Mathf.Abs(value) > deadZone)
        {
            m_AxisList[(int)axis] = eJoyStickAxisState.AXIS_HOLD;
        }
        else
        {
            // Also moves UP back to rest. A push held from UP therefore takes two frames, through
            // UNDEFINE, before it reaches DOWN again.
            m_AxisList[(int)axis] = eJoyStickAxisState.AXIS_UNDEFINE;
        }
    }

    /// <summary>
    /// Unity's key names for joystick buttons, as accepted by the Input.GetKey family.
    /// </summary>
    private const string c_szAccelerate			= "joystick button 0";
    private const string c_szReverse				= "joystick button 2";
    private const string c_szChangeCam			= "joystick button 3";
    private const string c_szEbrake				= "joystick button 1";
    private const string c_szEbrakeLB            = "joystick button 4";
    private const string c_szAccelerateRB        = "joystick button 5";

    private const string c_szPause                = "joystick button 7"; 
    private const string c_szSelect				= "joystick button 8";
    
    /// <summary>
    /// Axis names that Input.GetAxis resolves through the project's Input Manager settings.
    /// </summary>
    private const string c_szUpperLeftAxisHor	= "Horizontal";
	private const string c_szUpperLeftAxisVert	= "Vertical";
	private const string c_szDpadAxisHor			= "Horizontal3";
    private const string c_szDpadAxisVert         = "Vertical3";

    private const string c_szTriggerLeft_7th      = "7th_Axis";
    private const string c_szTriggerRight_8th     = "8th_Axis";


    private const string c_szLeftTrigger          = "AmazonLeftTrigger";
    private const string c_szRightTrigger         = "AmazonRightTrigger";
    private bool m_isConnected = false;
    

    private int m_updateCnt = 0;
    /// <summary>
    /// Indexed by the integer value of RRInput.eAxis. Only Axis0, Axis1, Axis4 and Axis5 are
    /// processed.
    /// </summary>
    private eJoyStickAxisState[] m_AxisList = new eJoyStickAxisState[(int)RRInput.eAxis.Max];


}
