/*
 * Drives a HID joystick. Every 120 calls to Update it polls Unity's joystick name list and caches
 * the connection in m_isConnected. On each change it calls RRInput.Instance.SetController or
 * SetAnotherController with this type, and it raises onActive when a device first appears. While
 * connected, each Update turns button releases into Ok, Cancel and Start events, feeds the
 * combined stick-plus-dpad axes through ProcessAxisInput, and raises one navigation event on the
 * frame an axis first crosses 0.5. IsAvailable reports only the cached flag, so it can lag a plug
 * or unplug by up to 120 updates.
 */
using System;
using UnityEngine;

public class RRControllerHIDJoystick : RRControllerBase
{
    /// <summary>
    /// Number of Update calls between connection polls. Because m_updateCnt starts at 0, the first
    /// Update polls at once.
    /// </summary>
    private const int m_updateTotalCnt = 120;

    /// <summary>
    /// Custom mapping for the default Joystick input.
    /// </summary>
    private const string c_szAccelerate = "joystick button 0";
    private const string c_szReverse = "joystick button 2";
    private const string c_szChangeCam = "joystick button 3";
    private const string c_szEbrake = "joystick button 1";
    private const string c_szEbrakeLB = "joystick button 4";
    private const string c_szAccelerateRB = "joystick button 5";
    private const string c_szUpperLeftAxisHor = "Horizontal";
    private const string c_szUpperLeftAxisVert = "Vertical";
    /// <summary>
    /// The dpad is read from these two axes and added to the stick values in GetAxis.
    /// </summary>
    private const string c_szDpadAxisHor = "5th_Axis";
    private const string c_szDpadAxisVert = "6th_Axis";

    /// <summary>
    /// Per-axis press state that ProcessAxisInput keeps across frames. DOWN lasts exactly one call
    /// after the axis leaves the dead zone, HOLD lasts while it stays out, UP lasts one call after
    /// a held axis returns to zero, and UNDEFINE covers everything else.
    /// </summary>
    public enum eJoyStickAxisState
    {
        AXIS_UP, AXIS_HOLD, AXIS_DOWN, AXIS_UNDEFINE
    }

    

    private bool m_isConnected;

    private int m_updateCnt;

    /// <summary>
    /// Indexed by eAxis value, with one slot per value up to Max. Slots not set in the constructor
    /// start as AXIS_UP, the enum's zero value.
    /// </summary>
    private eJoyStickAxisState[] m_AxisList = new eJoyStickAxisState[1+(int)RRInput.eAxis.Max];

    

    /// <summary>
    /// Starting Axis0 and Axis1 at UNDEFINE lets the very first push past the dead zone go straight
    /// to DOWN. From AXIS_UP it would first drop to UNDEFINE, and the navigation event would come
    /// one call late.
    /// </summary>
    public RRControllerHIDJoystick()
    {
        //  setup Axis List
        m_AxisList[(int) RRInput.eAxis.Axis0] = eJoyStickAxisState.AXIS_UNDEFINE;
        m_AxisList[(int) RRInput.eAxis.Axis1] = eJoyStickAxisState.AXIS_UNDEFINE;
        
        
    }

    #region regular methods
    /// <summary>
    /// Static check usable without an instance; it is true as soon as Unity lists any joystick
    /// name that is not empty (a pad pulled out leaves an empty entry), whatever the device.
    /// </summary>
    public static bool IsJoystickConnected()
    {
        return HasJoystickName(Input.GetJoystickNames());
    }

    public override string Name()
    {
        return Type().ToString();
    }

    public override bool IsAvailable()
    {
        // Cached flag, refreshed only on the polling calls in Update.
        return m_isConnected;
    }

    public override bool IsUIDependant()
    {
        return false;
    }

    public override eControllerType Type()
    {
        return eControllerType.HID;
    }

    public override bool HasActivity()
    {
        // Adds the connection gate, so a device marked disconnected reports no activity whatever
        // Input returns.
        return (IsAvailable() && (HasKeyActivity() || HasAxisActivity()));
    }

    public override void Update()
    {
        // Checked before the connection gate, so Escape raises DeviceBack even with no joystick
        // attached.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            OnDeviceBack();
        }

        // Counts down once per call and re-arms to 120, so the name list is read on the first call
        // and then on every 120th.
        if ((--m_updateCnt) <= 0)
        {
            m_updateCnt = m_updateTotalCnt;

            //connected flag
            string[] names = Input.GetJoystickNames();
            // Only transitions act. The device connects when the list gains a non-empty name while
            // disconnected and disconnects when it holds none while connected (a pad pulled out
            // leaves an empty entry); a null list changes nothing.
            if ((!m_isConnected) && (names != null) && HasJoystickName(names))
            {
                m_isConnected = true;

                //ping dev controller
                RRInput.Instance.SetController(this.Type());

                //call activation handler
                OnActive();
            }
            else if (m_isConnected && (names != null) && !HasJoystickName(names))
            {
                m_isConnected = false;

                //ping dev controller
                RRInput.Instance.SetAnotherController(this.Type());
            }
        }

        // Everything below reads buttons and axes, so it is skipped until the cached flag says a
        // device is present.
        if (!m_isConnected)
        {
            return;
        }

        // A release, not a press, raises Ok or Cancel. Because of the else, a frame in which both
        // buttons are released raises only Ok.
        if (Input.GetKeyUp(c_szAccelerate))
        {
            OnOk();
        }
        else if (Input.GetKeyUp(c_szEbrake))
        {
            OnCancel();
        }

        // Start goes through the overridden GetKeyUp, so for this device it fires on the keyboard
        // Pause or Return key rather than on a joystick button.
        if (GetKeyUp(RRInput.eKey.Action4))
        {
            OnStart();
        }

        // Axis Input
        // Buttons & Axis INPUT CALC 
        ProcessAxisInput(RRInput.eAxis.Axis0, GetAxis(RRInput.eAxis.Axis0), 0.5f);
        // Axis states must be advanced before the navigation checks below, which act only on the
        // single call an axis is in DOWN. A stick held at 0.8 gives DOWN and then HOLD, so it
        // navigates once per push.
        ProcessAxisInput(RRInput.eAxis.Axis1, GetAxis(RRInput.eAxis.Axis1), 0.5f);

        //SEND Axis UPDATE for GAME CONTROLLER
        if (GetAxisKeyDown(RRInput.eAxis.Axis0) && GetAxis(RRInput.eAxis.Axis0) < -0.5f)
        {
            // Left needs DOWN plus a value below -0.5. DOWN already implies a magnitude above 0.5,
            // so the sign alone picks the direction.
            OnNavigationChange(RRInput.eInputNavigation.Left);
        }
        else if (GetAxisKeyDown(RRInput.eAxis.Axis0) && GetAxis(RRInput.eAxis.Axis0) > 0.5f)
        {
            OnNavigationChange(RRInput.eInputNavigation.Right);
        }

        //SEND Axis UPDATE for GUI CONTROLLER -> UP Tilt 
        if (GetAxisKeyDown(RRInput.eAxis.Axis1) && GetAxis(RRInput.eAxis.Axis1) > 0.5f)
        {
            // A positive Axis1 value means Up here. For the dpad, that sign comes after the
            // inversion in GetAxis.
            OnNavigationChange(RRInput.eInputNavigation.Up);
        }
        else if (GetAxisKeyDown(RRInput.eAxis.Axis1) && GetAxis(RRInput.eAxis.Axis1) < -0.5f)
        {
            OnNavigationChange(RRInput.eInputNavigation.Down);
        }

    }

    public override bool GetKey(RRInput.eKey nKey)
    {
        switch (nKey)
        {
            case RRInput.eKey.Action0:
                // Accelerate answers to either of its two buttons, and the emergency brake does
                // the same below.
                return Input.GetKey(c_szAccelerate) || Input.GetKey(c_szAccelerateRB);
            case RRInput.eKey.Action2:
                return Input.GetKey(c_szReverse);
            case RRInput.eKey.Action3:
                return Input.GetKey(c_szChangeCam);
            case RRInput.eKey.Action1:
                return Input.GetKey(c_szEbrake) || Input.GetKey(c_szEbrakeLB);
            case RRInput.eKey.Action4:
                // Action4 is read from the keyboard Pause and Return keys, not from a joystick
                // button.
                return Input.GetKey(KeyCode.Pause) || Input.GetKey(KeyCode.Return);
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
                return Input.GetKeyUp(KeyCode.Pause) || Input.GetKeyUp(KeyCode.Return);
            default:
                return false;
        }
    }

    public override bool GetKeyDown(RRInput.eKey nKey)
    {
        switch (nKey)
        {
            case RRInput.eKey.Action0:
                // This mapping is what the inherited HasKeyActivity scans. Keys outside these five
                // cases always report false.
                return Input.GetKeyDown(c_szAccelerate) || Input.GetKeyDown(c_szAccelerateRB);
            case RRInput.eKey.Action2:
                return Input.GetKeyDown(c_szReverse);
            case RRInput.eKey.Action3:
                return Input.GetKeyDown(c_szChangeCam);
            case RRInput.eKey.Action1:
                return Input.GetKeyDown(c_szEbrake) || Input.GetKeyDown(c_szEbrakeLB);
            case RRInput.eKey.Action4:
                return Input.GetKeyDown(KeyCode.Pause) || Input.GetKeyDown(KeyCode.Return);
            default:
                return false;
        }
    }

    public override float GetAxis(RRInput.eAxis nAxis)
    {
        if (nAxis == RRInput.eAxis.Axis0)
        {
            // Stick and dpad are summed and then clamped, so pressing both the same way saturates
            // (0.8 + 1.0 = 1.8 becomes 1.0), while opposite inputs partly cancel (0.8 - 1.0 =
            // -0.2).
            float result = Input.GetAxis(c_szUpperLeftAxisHor) + Input.GetAxis(c_szDpadAxisHor);
            return Mathf.Clamp(result, -1.0f, 1.0f);
        }
        else if (nAxis == RRInput.eAxis.Axis1)
        {
            // The dpad's vertical reading is negated before the sum, so a positive raw value on
            // that axis pulls Axis1 down and registers as Down navigation.
            float result = Input.GetAxis(c_szUpperLeftAxisVert) + (Input.GetAxis(c_szDpadAxisVert) * -1);
            return Mathf.Clamp(result, -1.0f, 1.0f);
        }

        // Any other axis uses the base table of Unity axis names.
        return base.GetAxis(nAxis);
    }
    #endregion

    #region helper methods
    /// <summary>
    /// These helpers only read the state that ProcessAxisInput last wrote; none of them queries
    /// Input.
    /// </summary>
    private bool GetAxisKey(RRInput.eAxis axis)
    {
        if (m_AxisList[(int)axis] == eJoyStickAxisState.AXIS_HOLD)
        {
            return true;
        }

        return false;
    }

    private bool GetAxisKeyDown(RRInput.eAxis axis)
    {
        if (m_AxisList[(int)axis] == eJoyStickAxisState.AXIS_DOWN)
        {
            return true;
        }

        return false;
    }

    private bool GetAxisKeyUp(RRInput.eAxis axis)
    {
        if (m_AxisList[(int)axis] == eJoyStickAxisState.AXIS_UP)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Safely calc axis states, keeping things persistent 
    /// </summary>
    private void ProcessAxisInput(RRInput.eAxis axis, float value, float deadZone = 0.5f)
    {
        // Dead-zone comparisons are strict, so exactly 0.5 counts as inside.
        if (Mathf.Abs(value) > deadZone && m_AxisList[(int)axis] == eJoyStickAxisState.AXIS_DOWN) //was pressed
        {
            m_AxisList[(int)axis] = eJoyStickAxisState.AXIS_HOLD; //now held
        }
        else if (Mathf.Abs(value) > deadZone && m_AxisList[(int)axis] == eJoyStickAxisState.AXIS_UNDEFINE) //outside deadzone, was inactive
        {
            m_AxisList[(int)axis] = eJoyStickAxisState.AXIS_DOWN;
        }
        else if (Mathf.Approximately(value, 0.0f) && m_AxisList[(int)axis] == eJoyStickAxisState.AXIS_HOLD) //was held, then axis released
        {
            // Release to UP requires the value to be approximately zero. A held axis that drops to
            // 0.3 skips UP and falls to UNDEFINE in the else branch, so pushing back past 0.5
            // gives a fresh DOWN and another navigation event.
            m_AxisList[(int)axis] = eJoyStickAxisState.AXIS_UP;
        }
        else if ((m_AxisList[(int)axis] == eJoyStickAxisState.AXIS_HOLD) && (Mathf.Abs(value) > deadZone))
        {
            m_AxisList[(int)axis] = eJoyStickAxisState.AXIS_HOLD;
        }
        else
        {
            // Every other case resets. This includes DOWN followed by a value back inside the dead
            // zone, and UP on the next call whatever the value, so UP never lasts more than one
            // call.
            m_AxisList[(int)axis] = eJoyStickAxisState.AXIS_UNDEFINE;
        }
    }

    #endregion

}
