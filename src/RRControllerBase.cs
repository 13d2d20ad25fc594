/*
 * Sets up the shared contract and default behaviour for every input device. Subclasses report
 * their name, type and availability. The base answers key and axis queries by looking up Unity
 * input names in two static tables indexed by the RRInput.eKey or eAxis value. Activity combines
 * key-down edges with any axis beyond a small threshold, and HadActivity and SetActivityState keep
 * a flag that callers write and read back between frames. Subclasses poll hardware in Update and
 * raise menu events through the protected On* helpers, which invoke an event only when a handler
 * is attached.
 */
using UnityEngine;

/// <summary>
/// Base class for hardware devices
/// </summary>
public abstract class RRControllerBase
{
    #region variables and delegates
    /// <summary>
    /// An axis must exceed this magnitude, strictly, before HasAxisActivity counts it: 0.25 does
    /// not pass, while 0.26 or -0.26 does.
    /// </summary>
    private const float RRINPUT_MIN_AXIS_FOR_ACTIVITY = 0.25f;

    protected const float RRINPUT_NAVIGATE_DELAY = 0.1f;

    /// <summary>
    /// Holds the Time.time of the last navigation event that reached a handler, or zero after
    /// ResetNavigationTimer.
    /// </summary>
    protected float m_fLastNavigateTime = 0.0f;

    /// <summary>
    /// Changed only through SetActivityState; HasActivity never writes it, so callers decide when
    /// the remembered state moves.
    /// </summary>
    protected bool m_hadActivity = false;

    public delegate void RRControllerEvent();
    public delegate void RRControllerBoolEvent(bool nBool);
    public delegate void RRControllerNavEvent(RRInput.eInputNavigation nDirection);

    // Event fired,when the Ok event gets called
    public event RRControllerEvent onOk = null;

    // Event fired,when the Cancel event gets called
    public event RRControllerEvent onCancel = null;

    // Event fired,when the Start event gets called
    public event RRControllerEvent onStart = null;

    // Event fired,when the Select event gets called
    public event RRControllerEvent onSelect = null;

    // Event fired,the device awakes
    public event RRControllerEvent onActive = null;

    // Event fired,the device goes dormant
    public event RRControllerEvent onInactive = null;

    // Event fired, when device menu button is pressed
    public event RRControllerEvent onDeviceMenu = null;

    // Event fired, when device back button is pressed
    public event RRControllerEvent onDeviceBack = null;

    // Event fired,when the Navigation event gets called
    public event RRControllerNavEvent onNavigation = null;

    // Event fired when focus changes
    public event RRControllerBoolEvent onFocusChange = null;

    /// <summary>
    /// Default Actions
    /// </summary>
    protected static string[] arDefaultActionNames = { "joystick button 0",
																		"joystick button 1",
																		"joystick button 2",
																		"joystick button 3",
																		"joystick button 4",
																		"joystick button 5",
																		"joystick button 6",
																		"joystick button 7",
																		"joystick button 8",
																		"joystick button 9",
																		"joystick button 10",
																		"joystick button 11",
																		"joystick button 12",
																		"joystick button 13",
																		"joystick button 14",
																		"joystick button 15",
																		"joystick button 16"
	                                                    };

    /// <summary>
    /// Default Axis
    /// </summary>
    protected static string[] arDefaultAxisNames = {"Horizontal",
																		"Vertical",
																		"Horizontal2",
																		"Vertical2",
																		"Horizontal3",
																		"Vertical3",
																        string.Empty,
																        string.Empty,
																        string.Empty,
																        string.Empty
														    };
    #endregion

    #region regular methods
    public abstract string Name();

    public abstract bool IsAvailable();

    public abstract bool IsUIDependant();

    public abstract eControllerType Type();

    public virtual void Update()
    {

    }

    /// <summary>
    /// Whether Unity's joystick name list holds a pad: a pad pulled out leaves an empty entry.
    /// </summary>
    protected static bool HasJoystickName(string[] names)
    {
        return System.Array.Exists(names, name => name != string.Empty);
    }

    /// <summary>
    /// Looks up the Unity button name at the key's enum value. An empty name means the key is
    /// unmapped and yields false without asking Input.
    /// </summary>
    public virtual bool GetKey(RRInput.eKey nKey)
    {
        if (arDefaultActionNames[(int)nKey].Equals(string.Empty))
        {
            return false;
        }
        return Input.GetKey(arDefaultActionNames[(int)nKey]);
    }

    public virtual bool GetKeyUp(RRInput.eKey nKey)
    {
        if (arDefaultActionNames[(int)nKey].Equals(string.Empty))
        {
            return false;
        }
        return Input.GetKeyUp(arDefaultActionNames[(int)nKey]);
    }

    /// <summary>
    /// HasKeyActivity relies on this press-edge query, so a subclass that remaps keys must override
    /// it to change what wakes the device.
    /// </summary>
    public virtual bool GetKeyDown(RRInput.eKey nKey)
    {
        if (arDefaultActionNames[(int)nKey].Equals(string.Empty))
        {
            return false;
        }
        return Input.GetKeyDown(arDefaultActionNames[(int)nKey]);
    }

    /// <summary>
    /// Returns true, when the controller has any sort of activity
    /// </summary>
    public virtual bool HasActivity()
    {
        // Both calls are virtual, so a subclass's own key mapping and axis sources decide the
        // result. Key activity is checked first and short-circuits the axis scan.
        return (HasKeyActivity() || HasAxisActivity());
    }

    /// <summary>
    /// Checks for activity on an axis
    /// </summary>
    public virtual bool HasAxisActivity()
    {
        // Walks every slot of arDefaultAxisNames by index cast to eAxis, so with ten entries it
        // asks GetAxis for the first ten axis values. Slots with an empty name return 0 and never
        // count.
        for (int i = 0; i < arDefaultAxisNames.Length; i++)
        {
            if (Mathf.Abs(GetAxis((RRInput.eAxis)i)) > RRINPUT_MIN_AXIS_FOR_ACTIVITY)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// returns the last activity state
    /// </summary>
    public virtual bool HadActivity()
    {
        return m_hadActivity;
    }

    /// <summary>
    /// sets the activity state
    /// </summary>
    public virtual void SetActivityState(bool value)
    {
        m_hadActivity = value;
    }

    /// <summary>
    /// Only activates device when key has been pressed
    /// </summary>
    public virtual bool HasKeyActivity()
    {
        // Scans eKey values 0 through 13 with GetKeyDown, so only a press in the current frame
        // counts. A button that is merely held does not keep reporting activity.
        for (RRInput.eKey key = RRInput.eKey.Action0; key <= RRInput.eKey.Action13; key++)
        {
            if (GetKeyDown(key))
            {
                return true;
            }
        }
        return false;
    }

    public virtual float GetAxis(RRInput.eAxis nAxis)
    {
        // Unmapped slots, such as the trailing empty names, return a neutral 0 instead of querying
        // Input.
        if (arDefaultAxisNames[(int)nAxis].Equals(string.Empty))
        {
            return 0.0f;
        }
        return Input.GetAxis(arDefaultAxisNames[(int)nAxis]);
    }

    /// <summary>
    /// Puts the last-navigation stamp back to zero, as if no navigation had happened.
    /// </summary>
    protected void ResetNavigationTimer()
    {
        m_fLastNavigateTime = 0.0f;
    }

    /// <summary>
    /// fires when the Ok event gets called
    /// </summary>
    protected void OnOk()
    {
        // The null check skips the event when no handler is attached; every On* helper below
        // follows the same pattern.
        if (onOk != null)
        {
            onOk();
        }
    }

    /// <summary>
    /// fires when the Cancel event gets called
    /// </summary>
    protected void OnCancel()
    {
        if (onCancel != null)
        {
            onCancel();
        }
    }

    /// <summary>
    /// fires when the Start event gets called
    /// </summary>
    protected void OnStart()
    {
        if (onStart != null)
        {
            onStart();
        }
    }

    /// <summary>
    /// fires when the Select event gets called
    /// </summary>
    protected void OnSelect()
    {
        if (onSelect != null)
        {
            onSelect();
        }
    }

    /// <summary>
    /// fires when the device awakes
    /// </summary>
    protected void OnActive()
    {
        if (onActive != null)
        {
            onActive();
        }
    }

    /// <summary>
    /// fires when the device goes dormant
    /// </summary>
    protected void OnInactive()
    {
        if (onInactive != null)
        {
            onInactive();
        }
    }

    /// <summary>
    /// fires when device menu is pressed
    /// </summary>
    protected void OnDeviceMenu()
    {
        if (onDeviceMenu != null)
        {
            onDeviceMenu();
        }
    }

    /// <summary>
    /// fires when device back is pressed
    /// </summary>
    protected void OnDeviceBack()
    {
        if (onDeviceBack != null)
        {
            onDeviceBack();
        }
    }

    /// <summary>
    /// fires when focus state changes
    /// </summary>
    protected void OnFocusChange(bool focusState)
    {
        if (onFocusChange != null)
        {
            onFocusChange(focusState);
        }
    }

    /// <summary>
    /// fires when left,right,up,or down are actuated
    /// </summary>
    protected void OnNavigationChange(RRInput.eInputNavigation nDirection)
    {
        // The timestamp is updated only when a handler is attached, so with no listeners
        // m_fLastNavigateTime keeps its previous value.
        if (onNavigation != null)
        {
            onNavigation(nDirection);

            // reset the timer
            m_fLastNavigateTime = Time.time;
        }
    }
    #endregion
}
