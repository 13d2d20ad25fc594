/*
 * The HUD's touch controls. Each covers screen areas (updateRect: shares of the screen, for the
 * default hand layout, mirrored for layout_left) and drives the player's car while a touch is in
 * them, as the settings choose: the steering wheel (on-screen wheel steering) steers by how far the
 * touch is from its centre; the pedals (pedal control) accelerate, and brake then reverse; with
 * automatic acceleration (the throttle control) the car accelerates unless the brake area is
 * touched, while no game controller is in use (the HUD reads the controller's pedals then); the
 * handbrake also takes the controller's handbrake button.
 */
using UnityEngine;

public abstract class HUDTouchControl : MonoBehaviour
{
	/// <summary>
	/// The reverse pedal's strength, as the HUD gives it for a controller.
	/// </summary>
	protected const float REVERSE = -0.5f;

	public abstract void updateRect();

	/// <summary>
	/// A screen area in pixels from shares of the screen (left, bottom, width, height).
	/// </summary>
	protected static Rect ScreenRect(float x, float y, float width, float height)
	{
		if (GAME_SETTINGS.HUDLayout == eHUDLayout.layout_left)
		{
			x = 1f - x - width;
		}
		return new Rect(x * Screen.width, y * Screen.height, width * Screen.width, height * Screen.height);
	}

	/// <summary>
	/// A finger on the area: where.
	/// </summary>
	protected static bool IsTouched(Rect area, out Vector2 position)
	{
		foreach (Touch touch in Input.touches)
		{
			if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled && area.Contains(touch.position))
			{
				position = touch.position;
				return true;
			}
		}
		position = Vector2.zero;
		return false;
	}

	protected static bool IsTouched(Rect area)
	{
		Vector2 position;
		return IsTouched(area, out position);
	}

	protected static carController Player
	{
		get { return GameController.GetInstance() != null ? GameController.GetInstance().GetPlayer() : null; }
	}
}

public class SteeringWheelController : HUDTouchControl
{
	public static SteeringWheelController INSTANCE;

	private Rect m_rect;
	private bool m_isSteering;

	void Awake()
	{
		INSTANCE = this;
		updateRect();
	}

	public override void updateRect()
	{
		m_rect = ScreenRect(0.02f, 0.02f, 0.34f, 0.45f);
	}

	void Update()
	{
		if (Player == null || GAME_SETTINGS.SteeringType != eSteeringType.virtual_wheel)
		{
			return;
		}
		Vector2 touch;
		bool isTouched = IsTouched(m_rect, out touch);
		if (isTouched || m_isSteering)
		{
			float steer = isTouched ? Mathf.Clamp((touch.x - m_rect.center.x) / (m_rect.width / 2f), -1f, 1f) : 0f;
			HUDController.GetInstance().SendMessage("HandleSteerInput", steer);
			m_isSteering = isTouched;
		}
	}
}

public class PedalController : HUDTouchControl
{
	public static PedalController INSTANCE;

	private Rect m_gasRect;
	private Rect m_brakeRect;
	private bool m_isGas;
	private bool m_isBrake;

	void Awake()
	{
		INSTANCE = this;
		updateRect();
	}

	public override void updateRect()
	{
		m_gasRect = ScreenRect(0.82f, 0.02f, 0.16f, 0.45f);
		m_brakeRect = ScreenRect(0.64f, 0.02f, 0.16f, 0.3f);
	}

	void Update()
	{
		if (Player == null || GAME_SETTINGS.ControlType != eControlType.pedal)
		{
			return;
		}
		bool isGas = IsTouched(m_gasRect);
		if (isGas != m_isGas)
		{
			Player.UpdateMotor(isGas ? 1f : 0f, !isGas);
			m_isGas = isGas;
		}
		bool isBrake = IsTouched(m_brakeRect);
		if (isBrake != m_isBrake)
		{
			Player.UpdateReverseMotor(isBrake ? REVERSE : 0f, !isBrake);
			m_isBrake = isBrake;
		}
	}
}

public class ThrottleController : HUDTouchControl
{
	public static ThrottleController INSTANCE;

	private Rect m_brakeRect;

	void Awake()
	{
		INSTANCE = this;
		updateRect();
	}

	public override void updateRect()
	{
		m_brakeRect = ScreenRect(0.64f, 0.02f, 0.34f, 0.3f);
	}

	void Update()
	{
		if (Player == null || GAME_SETTINGS.ControlType != eControlType.autoaccel || RRInput.AnyActiveController())
		{
			return;
		}
		bool isBrake = IsTouched(m_brakeRect);
		Player.UpdateMotor(isBrake ? 0f : 1f, isBrake);
		Player.UpdateReverseMotor(isBrake ? REVERSE : 0f, !isBrake);
	}
}

public class HandbrakeController : HUDTouchControl
{
	public static HandbrakeController INSTANCE;

	private Rect m_rect;

	void Awake()
	{
		INSTANCE = this;
		updateRect();
	}

	public override void updateRect()
	{
		m_rect = ScreenRect(0.82f, 0.5f, 0.16f, 0.25f);
	}

	void Update()
	{
		if (Player != null)
		{
			Player.Handbrake = IsTouched(m_rect) || RRInput.Instance.GetKey(RRInput.eKey.Action1);
		}
	}
}
