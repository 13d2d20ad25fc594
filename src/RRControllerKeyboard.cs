/*
 * Maps keyboard keys to game actions and menu events. A per-action KeyCode table, preset in the
 * constructor and changed with BindAction, answers GetKey and GetKeyUp. Activity and menu
 * navigation read the arrow keys, plus WASD unless OnlyNavWithArrows is set. Update does nothing
 * unless RRInput.Instance reports the keyboard as the current controller, and the keyboard is
 * always available and never reports axis activity.
 */
using UnityEngine;

public class RRControllerKeyboard : RRControllerBase
{
    #region variables and delegates

    private bool m_onlyNavWithArrows;

    /// <summary>
    /// Indexed by eKey value, with one slot per value up to Max; KeyCode.None marks an unbound
    /// action.
    /// </summary>
    private KeyCode[] m_arKeyCodeMap = new KeyCode[1 + (int)RRInput.eKey.Max];

    #endregion

    #region constructors

    public RRControllerKeyboard()
    {
        // Every slot starts unbound, and the presets below then fill the driving actions.
        for (int i = 0; i < 1 + (int)RRInput.eKey.Max; i++)
		{
            m_arKeyCodeMap[i] = KeyCode.None;
        }

        //Preset
        m_arKeyCodeMap[(int)RRInput.eKey.Action1] = KeyCode.Space;
        m_arKeyCodeMap[(int)RRInput.eKey.Action0] = KeyCode.UpArrow;
        m_arKeyCodeMap[(int)RRInput.eKey.Action2] = KeyCode.DownArrow;
        m_arKeyCodeMap[(int)RRInput.eKey.Action3] = KeyCode.C;
        m_arKeyCodeMap[(int)RRInput.eKey.Action4] = KeyCode.Escape;
        // The steering slots take the left and right arrows, which also drive menu navigation in
        // Update.
        m_arKeyCodeMap[(int)RRInput.eKey.Axis0] = KeyCode.LeftArrow;
        m_arKeyCodeMap[(int)RRInput.eKey.Axis1] = KeyCode.RightArrow;
    }

    #endregion

    #region properties

    /// <summary>
    /// Write-only switch. When true, WASD neither wakes the device nor navigates.
    /// </summary>
    public bool OnlyNavWithArrows
    {
        set
        {
            m_onlyNavWithArrows = value;
        }
    }

    #endregion

    #region regular methods

    public override string Name()
    {
        return Type().ToString();
    }

    public override bool IsAvailable()
    {
        return true;
    }

    public override bool IsUIDependant()
    {
        return false;
    }

    public override eControllerType Type()
    {
        return eControllerType.Keyboard;
    }

    public override bool GetKey(RRInput.eKey nKey)
    {
        // Unbound actions return false without querying Input.
        if (m_arKeyCodeMap[(int)nKey] == KeyCode.None)
        {
            return false;
        }

        return Input.GetKey(m_arKeyCodeMap[(int)nKey]);
    }

    public override bool GetKeyUp(RRInput.eKey nKey)
    {
        if (m_arKeyCodeMap[(int)nKey] == KeyCode.None)
        {
            return false;
        }

        return Input.GetKeyUp(m_arKeyCodeMap[(int)nKey]);
    }

    /// <summary>
    /// Only activates device when key has been pressed
    /// </summary>
    public override bool HasKeyActivity()
    {
        // Only fresh presses count, so holding a key does not keep reporting activity, and keys
        // such as Space or Return never count here.
        if (m_onlyNavWithArrows)
        {
            return Input.GetKeyDown(KeyCode.RightArrow) ||
                   Input.GetKeyDown(KeyCode.LeftArrow) ||
                   Input.GetKeyDown(KeyCode.UpArrow) ||
                   Input.GetKeyDown(KeyCode.DownArrow);
        }

        return Input.GetKeyDown(KeyCode.RightArrow) ||
                Input.GetKeyDown(KeyCode.A) ||
                Input.GetKeyDown(KeyCode.LeftArrow) ||
                Input.GetKeyDown(KeyCode.D) ||
                Input.GetKeyDown(KeyCode.UpArrow) ||
                Input.GetKeyDown(KeyCode.W) ||
                Input.GetKeyDown(KeyCode.DownArrow) ||
                Input.GetKeyDown(KeyCode.S);
    }

	/// <summary>
	/// The keyboard never reports axis activity
	/// </summary>
    public override bool HasAxisActivity()
    {
        return false;
    }

    public override void Update()
    {
        // Menu events are raised only while the keyboard is the current controller, so keyboard
        // presses raise nothing while another device is selected.
        if (RRInput.Instance == null ||
             RRInput.Instance.CurrentController == null ||
            RRInput.Instance.CurrentController.Type() != eControllerType.Keyboard || !IsAvailable())
        {
            return;
        }

        // Escape raises Start here, whereas the HID joystick raises DeviceBack for the same key.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            OnStart();
        }


        // Return takes precedence when Return and Backspace are released in the same frame.
        if (Input.GetKeyUp(KeyCode.Return))
        {
            OnOk();
        }
        else if (Input.GetKeyUp(KeyCode.Backspace))
        {
            OnCancel();
        }

        // Navigation
        if (Input.GetKeyDown(KeyCode.LeftArrow) || (!m_onlyNavWithArrows && Input.GetKeyDown(KeyCode.A)))
        {
            // Left is checked before Right and the two are exclusive, but the vertical check below
            // is independent, so a diagonal press can raise two events in one frame.
            OnNavigationChange(RRInput.eInputNavigation.Left);
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow) || (!m_onlyNavWithArrows && Input.GetKeyDown(KeyCode.D)))
        {
            OnNavigationChange(RRInput.eInputNavigation.Right);
        }

        if (Input.GetKeyDown(KeyCode.UpArrow) || (!m_onlyNavWithArrows && Input.GetKeyDown(KeyCode.W)))
        {
            OnNavigationChange(RRInput.eInputNavigation.Up);
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow) || (!m_onlyNavWithArrows && Input.GetKeyDown(KeyCode.S)))
        {
            OnNavigationChange(RRInput.eInputNavigation.Down);
        }


        // Runs on every processed frame, so m_fLastNavigateTime is back at zero after each Update,
        // replacing any time stamped by the events above.
        ResetNavigationTimer();
    }

    /// <summary>
    /// Overwrites one slot, and binding KeyCode.None turns the action off. HasKeyActivity and
    /// Update use fixed keys and ignore this table.
    /// </summary>
    public void BindAction(RRInput.eKey rrKey, KeyCode keyCode)
    {
        m_arKeyCodeMap[(int)rrKey] = keyCode;
    }

    #endregion
}
