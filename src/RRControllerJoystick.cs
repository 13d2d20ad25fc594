/*
 * Drives a standard gamepad through Unity's joystick buttons and named axes. Like the HID device,
 * it polls the joystick name list every 120 Update calls and records the connection in
 * m_isConnected. On each change it calls RRInput.Instance.SetController or SetAnotherController
 * with its type, and it raises onActive on connect. While connected, each Update maps button
 * releases to Ok, Cancel and Start and tracks four axes through ProcessAxisInput, raising a
 * navigation event only on the call an axis first leaves the 0.5 dead zone. IsAvailable, unlike
 * the cached flag that gates Update, queries Unity on every call.
 */
using System;
using UnityEngine;

public class RRControllerJoystick : RRControllerBase
{
    /// <summary>
    /// Update calls between connection polls. The counter starts at 0, so the first call polls
    /// immediately.
    /// </summary>
    private const int m_updateTotalCnt = 120;

    /// <summary>
    /// Custom mapping for the default Joystick input.
    /// </summary>
    private const string c_szAccelerate = "joystick button 0";
    private const string c_szReverse = "joystick button 2";
    private const string c_szHandbrake = "joystick button 1";
    private const string c_szChangeCam = "joystick button 3";
    private const string c_szAccelerateRB = "joystick button 5";
    private const string c_szHandbrakeLB = "joystick button 4";
    /// <summary>
    /// Action4, and so the Start event, maps to this button alone.
    /// </summary>
    private const string c_szPause = "joystick button 7";

    private const string c_szUpperLeftAxisHor = "Horizontal";
    private const string c_szUpperLeftAxisVert = "Vertical";
    /// <summary>
    /// These dpad axes are added to the stick axes in GetAxis to form Axis0 and Axis1.
    /// </summary>
    private const string c_szDpadAxisHor = "Horizontal2";
    private const string c_szDpadAxisVert = "Vertical2";

    private const string c_szTriggers = "XboxTriggers";

    /// <summary>
    /// Four-state press tracking. DOWN lasts one call after the axis leaves the dead zone, HOLD
    /// lasts while it stays out, UP lasts one call after a held axis returns to zero, and UNDEFINE
    /// covers rest and everything else.
    /// </summary>
    public enum eJoyStickAxisState
    {
        AXIS_UP, AXIS_HOLD, AXIS_DOWN, AXIS_UNDEFINE
    }

    

    private bool m_isConnected;

    private int m_updateCnt;

    /// <summary>
    /// Slots are indexed by eAxis value. Those not set in the constructor hold AXIS_UP, the enum's
    /// zero value.
    /// </summary>
    private eJoyStickAxisState[] m_AxisList = new eJoyStickAxisState[1 + (int)RRInput.eAxis.Max];

    /// <summary>
    /// The four tracked axes start at UNDEFINE, so their first push past 0.5 becomes DOWN on that
    /// same call rather than one call later.
    /// </summary>
    public RRControllerJoystick()
    {
        //  setup Axis List
        m_AxisList[(int) RRInput.eAxis.Axis0] = eJoyStickAxisState.AXIS_UNDEFINE;
        m_AxisList[(int) RRInput.eAxis.Axis2] = eJoyStickAxisState.AXIS_UNDEFINE;
        m_AxisList[(int) RRInput.eAxis.Axis1] = eJoyStickAxisState.AXIS_UNDEFINE;
        m_AxisList[(int) RRInput.eAxis.Axis3] = eJoyStickAxisState.AXIS_UNDEFINE;
    }

    #region regular methods
    /// <summary>
    /// Static check usable without an instance; it is true whenever Unity lists at least one
    /// joystick name that is not empty (Unity keeps an empty entry for a pad pulled out).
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
        // Unlike m_isConnected, this asks Unity on each call, so it can change before Update's
        // next poll notices.
        return IsJoystickConnected();
    }

    public override bool IsUIDependant()
    {
        return false;
    }

    public override eControllerType Type()
    {
        return eControllerType.Joystick;
    }

    public override bool HasActivity()
    {
        // Gated on availability, so no joystick attached means no activity, whatever Input
        // returns.
        return (IsAvailable() && (HasKeyActivity() || HasAxisActivity()));
    }

    public override void Update()
    {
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
                RRInput.Instance.SetController(Type());
                //call activation handler
                OnActive();
            }
            else if (m_isConnected && (names != null) && !HasJoystickName(names))
            {
                m_isConnected = false;

                //ping dev controller
                RRInput.Instance.SetAnotherController(Type());
            }
        }

        // Button and axis handling is skipped until a poll has seen a joystick.
        if (!m_isConnected)
        {
            return;
        }


        // A release raises Ok or Cancel. Because of the else, releasing both buttons in one frame
        // raises only Ok.
        if (Input.GetKeyUp(c_szAccelerate))
        {
            OnOk();
        }
        else if (Input.GetKeyUp(c_szHandbrake))
        {
            OnCancel();
        }

        // Start comes from the overridden GetKeyUp, which for Action4 is the pause button.
        if (GetKeyUp(RRInput.eKey.Action4))
        {
            OnStart();
        }

        // Axis Input
        // Buttons & Axis INPUT CALC 
        ProcessAxisInput(RRInput.eAxis.Axis0, GetAxis(RRInput.eAxis.Axis0), 0.5f);
        // All four axis states are advanced before the checks below. Axis0 and Axis1 are stick
        // plus dpad from GetAxis, while Axis2 and Axis3 come from the base table lookup.
        ProcessAxisInput(RRInput.eAxis.Axis1, GetAxis(RRInput.eAxis.Axis1), 0.5f);
        ProcessAxisInput(RRInput.eAxis.Axis2, GetAxis(RRInput.eAxis.Axis2), 0.5f);
        ProcessAxisInput(RRInput.eAxis.Axis3, GetAxis(RRInput.eAxis.Axis3), 0.5f);

        //SEND Axis UPDATE for GAME CONTROLLER
        if (((GetAxisKeyDown(RRInput.eAxis.Axis0) && GetAxis(RRInput.eAxis.Axis0) < -0.5f) ||
             (GetAxisKeyDown(RRInput.eAxis.Axis2) && GetAxis(RRInput.eAxis.Axis2) < -0.5f)))
        {
            // Either horizontal source can trigger Left or Right, but the else makes the pair
            // exclusive, so at most one horizontal and one vertical event are raised per frame.
            OnNavigationChange(RRInput.eInputNavigation.Left);
        }
        else if (((GetAxisKeyDown(RRInput.eAxis.Axis0) && GetAxis(RRInput.eAxis.Axis0) > 0.5f) ||
                 (GetAxisKeyDown(RRInput.eAxis.Axis2) && GetAxis(RRInput.eAxis.Axis2) > 0.5f)))
        {
            OnNavigationChange(RRInput.eInputNavigation.Right);
        }

        //SEND Axis UPDATE for GUI CONTROLLER -> UP Tilt 
        if (((GetAxisKeyDown(RRInput.eAxis.Axis1) && GetAxis(RRInput.eAxis.Axis1) > 0.5f) ||
             (GetAxisKeyDown(RRInput.eAxis.Axis3) && GetAxis(RRInput.eAxis.Axis3) > 0.5f)))
        {
            // As with Left and Right, Up is a positive value on either vertical axis in its DOWN
            // call.
            OnNavigationChange(RRInput.eInputNavigation.Up);
        }
        else if (((GetAxisKeyDown(RRInput.eAxis.Axis1) && GetAxis(RRInput.eAxis.Axis1) < -0.5f) ||
                 (GetAxisKeyDown(RRInput.eAxis.Axis3) && GetAxis(RRInput.eAxis.Axis3) < -0.5f)))
        {
            OnNavigationChange(RRInput.eInputNavigation.Down);
        }

    }

    public override bool GetKey(RRInput.eKey nKey)
    {
        switch (nKey)
        {
            case RRInput.eKey.Action0:
                // Accelerate and the handbrake below each answer to either of two buttons.
                return Input.GetKey(c_szAccelerate) || Input.GetKey(c_szAccelerateRB);
            case RRInput.eKey.Action2:
                return Input.GetKey(c_szReverse);
            case RRInput.eKey.Action3:
                return Input.GetKey(c_szChangeCam);
            case RRInput.eKey.Action1:
                return Input.GetKey(c_szHandbrake) || Input.GetKey(c_szHandbrakeLB);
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
                return Input.GetKeyUp(c_szHandbrake) || Input.GetKeyUp(c_szHandbrakeLB);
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
                // The inherited HasKeyActivity scans through this override, so only these five
                // mapped presses wake the device.
                return Input.GetKeyDown(c_szHandbrake) || Input.GetKeyDown(c_szHandbrakeLB);
            case RRInput.eKey.Action4:
                return Input.GetKeyDown(c_szPause);
            default:
                return false;
        }
    }

    public override float GetAxis(RRInput.eAxis nAxis)
    {
        if (nAxis == RRInput.eAxis.Axis0)
        {
            // The sum is clamped, so stick 0.8 plus dpad 1.0 gives 1.0, and opposite inputs partly
            // cancel (0.8 - 1.0 = -0.2).
            float result = Input.GetAxis(c_szUpperLeftAxisHor) + Input.GetAxis(c_szDpadAxisHor);
            return Mathf.Clamp(result, -1.0f, 1.0f);
        }
        else if (nAxis == RRInput.eAxis.Axis1)
        {
            // Unlike the HID controller, the dpad vertical value is added without inversion.
            float result = Input.GetAxis(c_szUpperLeftAxisVert) + Input.GetAxis(c_szDpadAxisVert);
            return Mathf.Clamp(result, -1.0f, 1.0f);
        }

        // Axis2, Axis3 and any other axis use the base lookup of arDefaultAxisNames by enum value.
        return base.GetAxis(nAxis);
    }
    #endregion

    #region helper methods
    private bool GetAxisKey(RRInput.eAxis axis)
    {
        if (m_AxisList[(int)axis] == eJoyStickAxisState.AXIS_HOLD)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Reads the stored state only; the value becomes true for exactly one call per push.
    /// </summary>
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
        // Example: starting at UNDEFINE, the values 0.9, 0.9, 0.9, 0 give DOWN, HOLD, HOLD, UP in
        // turn.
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
            // UP needs an approximately zero value. A held axis that eases to 0.3 goes to UNDEFINE
            // instead, and pushing back past 0.5 gives a new DOWN and a second navigation event.
            m_AxisList[(int)axis] = eJoyStickAxisState.AXIS_UP;
        }
        else if ((m_AxisList[(int)axis] == eJoyStickAxisState.AXIS_HOLD) && (Mathf.Abs(value) > deadZone))
        {
            m_AxisList[(int)axis] = eJoyStickAxisState.AXIS_HOLD;
        }
        else
        {
            // Every other case resets, including DOWN followed by a value inside the dead zone,
            // and any call after UP.
            m_AxisList[(int)axis] = eJoyStickAxisState.AXIS_UNDEFINE;
        }
    }

    #endregion

}
