/*
 * Checks how RRInput turns keys, joystick buttons and axes into driving actions and menu events on
 * different platforms and device models. Each test launches fresh, sets the device, then loads a
 * scene where no screen takes the keys. StartOn binds the navigate, ok, cancel and device-back
 * events to the shared heard list, so a test can clear it and compare the order of what arrived.
 * EngineHost feeds the input between frame steps. Changing the joystick names plugs or unplugs a
 * pad, and the navigation-hidden value opens or shuts the slide-out pad.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static RRInput;

public class InputTests
{
	// What the screens hear through RRInput.
	readonly List<string> heard = new List<string>();

	// The answer a popup gives, by the method it calls on its target.
	class Answer : MonoBehaviour
	{
		/// <summary>
		/// Stays null until the popup calls Yes or No, so tests wait for it to become non-null
		/// before asserting.
		/// </summary>
		public string said;
		/// <summary>
		/// Never called in this file; ShowYesNo passes these method names as the strings "Yes" and
		/// "No".
		/// </summary>
		void Yes() { said = "yes"; }
		void No() { said = "no"; }
	}

	/// <summary>
	/// The device is set between Launch and StartTo, so the game starts up with that platform and
	/// model. The instance returned has all four listeners writing into heard.
	/// </summary>
	RRInput StartOn(RuntimePlatform platform, string model)
	{
		Fresh.Launch();
		EngineHost.SetDevice(platform, model);
		// Past the intro, then a scene that the table doesn't hold: no screen there answers the keys but the popups.
		Fresh.StartTo(ksConstManager.INTRO_LOADING);
		EngineHost.LoadScene("no_screen");
		RRInput input = RRInput.Instance;
		input.BindNavigateEvent(d => heard.Add(d.ToString()));
		input.BindOkEvent(() => heard.Add("ok"));
		input.BindCancelEvent(() => heard.Add("cancel"));
		input.BindDeviceBackEvent(() => heard.Add("back"));
		return input;
	}

	/// <summary>
	/// With the default model the game builds a HID pad and no joystick controller. Passing "AFTM"
	/// gives a joystick controller and no HID pad instead.
	/// </summary>
	RRInput StartOnAndroid(string model = "Stand-in Android Device")
	{
		return StartOn(RuntimePlatform.Android, model);
	}

	/// <summary>
	/// Holds the axis for the given number of frames, then sets it back to zero and steps two more
	/// frames so the release is seen before the next push. For example, Push("Horizontal", -0.8f,
	/// 20) holds for 20 frames and still yields one Left.
	/// </summary>
	static void Push(string axis, float value, int frames = 5)
	{
		EngineHost.SetAxis(axis, value);
		EngineHost.Frames(frames);
		EngineHost.SetAxis(axis, 0f);
		EngineHost.Frames(2);
	}

	/// <summary>
	/// Reports one pad named Gamepad, then steps until the current controller has the expected
	/// type, with a limit of 5 passed to RunUntil. The type that takes over depends on the device
	/// set in StartOn.
	/// </summary>
	static void PlugIn(RRInput input, eControllerType type)
	{
		EngineHost.SetJoystickNames(new[] { "Gamepad" });
		Fresh.RunUntil(() => input.CurrentController.Type() == type, 5);
	}

	static Answer ShowYesNo()
	{
		Answer answer = new GameObject("answer").AddComponent<Answer>();
		PopUpController.INSTANCE.ShowYesNoPopup("QUIT", "SURE?", answer, "Yes", "No");
		return answer;
	}

	/// <summary>
	/// Finds the button by its full path under the popup prefab, so the popup must be showing or
	/// Find returns null and the call throws.
	/// </summary>
	static UIButton.CONTROL_STATE State(string button)
	{
		return GameObject.Find("POPUPS_1280(Clone)/UIRoot/UIButtonLayer/" + button).GetComponent<UIButton>().controlState;
	}

	[Fact]
	public void KeyboardKeysGiveTheDrivingActionsAndAnswerTheMenus()
	{
		RRInput input = StartOnAndroid();
		// With no pad plugged in, the keyboard is the current controller.
		Assert.Equal(eControllerType.Keyboard, input.CurrentController.Type());

		// accelerate, handbrake, reverse, camera, pause, steer left, steer right
		KeyCode[] keys = { KeyCode.UpArrow, KeyCode.Space, KeyCode.DownArrow, KeyCode.C, KeyCode.Escape, KeyCode.LeftArrow, KeyCode.RightArrow };
		eKey[] actions = { eKey.Action0, eKey.Action1, eKey.Action2, eKey.Action3, eKey.Action4, eKey.Axis0, eKey.Axis1 };
		// Keys and actions pair by index. Each key is held one frame and then released one frame,
		// and the test checks GetKey while it is held and GetKeyUp on the release frame.
		for (int i = 0; i < keys.Length; i++)
		{
			EngineHost.HoldKey(keys[i], true);
			EngineHost.Frame();
			Assert.True(input.GetKey(actions[i]), actions[i].ToString());
			EngineHost.HoldKey(keys[i], false);
			EngineHost.Frame();
			Assert.True(input.GetKeyUp(actions[i]), actions[i].ToString());
		}
		EngineHost.HoldKey(KeyCode.LeftArrow, true);
		EngineHost.Frame();
		// Holding Left alone gives the full negative value on the steering axis.
		Assert.Equal(-1f, input.GetAxis(eAxis.Axis0));
		EngineHost.HoldKey(KeyCode.LeftArrow, false);
		EngineHost.Frames(2);

		// Arrows and Escape in the loop above also raised menu events, so those are dropped first.
		heard.Clear();
		foreach (KeyCode key in new[] { KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.Return, KeyCode.Backspace, KeyCode.Escape })
		{
			Fresh.Press(key);
		}
		// Escape: the device's back key heard once though the Xperia and the HID controller both report it.
		Assert.Equal(new[] { "Left", "Right", "Up", "Down", "ok", "cancel", "back" }, heard);
		Assert.True(RRInput.AnyActiveController());
	}

	[Fact]
	public void KeyboardMovesThePopupHighlightAndReturnAnswersIt()
	{
		StartOnAndroid();
		// The Down press comes before the popup exists. The popup then opens with the right (Yes)
		// button highlighted.
		Fresh.Press(KeyCode.DownArrow);
		Answer answer = ShowYesNo();
		Assert.Equal(UIButton.CONTROL_STATE.OVER, State("UIRightBtn"));

		// Left names the No button from Yes; Left again has no neighbour and keeps it.
		Fresh.Press(KeyCode.LeftArrow);
		Fresh.Press(KeyCode.LeftArrow);
		Assert.Equal(UIButton.CONTROL_STATE.NORMAL, State("UIRightBtn"));
		Assert.Equal(UIButton.CONTROL_STATE.OVER, State("UILeftBtn"));
		// The answer may land a frame after Return, so the test waits for it.
		Fresh.Press(KeyCode.Return);
		Fresh.RunUntil(() => answer.said != null, 1);
		Assert.Equal("no", answer.said);
		Assert.False(PopUpController.INSTANCE.IsPopupActive());
	}

	[Fact]
	public void GamepadPluggedInTakesOverMapsItsButtonsAndFallsBackWhenUnplugged()
	{
		RRInput input = StartOn(RuntimePlatform.WindowsPlayer, "PC");
		Assert.Null(input.GetController(eControllerType.HID));
		PlugIn(input, eControllerType.Joystick);
		Assert.IsType<RRControllerJoystick>(input.CurrentController);

		// Paired with actions by index: buttons 0 and 5 both give Action0, 1 and 4 give Action1,
		// and 2, 3 and 7 give Action2, Action3 and Action4.
		int[] buttons = { 0, 5, 1, 4, 2, 3, 7 };
		eKey[] actions = { eKey.Action0, eKey.Action0, eKey.Action1, eKey.Action1, eKey.Action2, eKey.Action3, eKey.Action4 };
		for (int i = 0; i < buttons.Length; i++)
		{
			// JoystickButton0 plus n gives button n, because those KeyCode values are consecutive.
			EngineHost.HoldKey(KeyCode.JoystickButton0 + buttons[i], true);
			EngineHost.Frame();
			Assert.True(input.GetKey(actions[i]), "button " + buttons[i]);
			EngineHost.HoldKey(KeyCode.JoystickButton0 + buttons[i], false);
			EngineHost.Frame();
		}

		// A stick push held for many frames moves the highlight one step; button 0 answers.
		Answer answer = ShowYesNo();
		Push("Horizontal", 0.3f);
		Assert.Equal(UIButton.CONTROL_STATE.OVER, State("UIRightBtn"));
		heard.Clear();
		// A -0.8 push held for 20 frames raises a single Left, not one per frame.
		Push("Horizontal", -0.8f, 20);
		Assert.Equal(new[] { "Left" }, heard);
		Assert.Equal(UIButton.CONTROL_STATE.OVER, State("UILeftBtn"));
		// The second horizontal axis also moves the highlight; a full push right takes it back to
		// Yes.
		Push("Horizontal2", 1f);
		Assert.Equal(UIButton.CONTROL_STATE.OVER, State("UIRightBtn"));
		Fresh.Press(KeyCode.JoystickButton0);
		Fresh.RunUntil(() => answer.said != null, 1);
		Assert.Equal("yes", answer.said);

		// Emptying the name list unplugs the pad, and control returns to the keyboard.
		EngineHost.SetJoystickNames(new string[0]);
		Fresh.RunUntil(() => input.CurrentController.Type() == eControllerType.Keyboard, 5);
	}

	[Theory]
	[InlineData(RuntimePlatform.WindowsPlayer, "PC", eControllerType.Joystick)]
	[InlineData(RuntimePlatform.Android, "Stand-in Android Device", eControllerType.HID)]
	[InlineData(RuntimePlatform.Android, "AFTM", eControllerType.Joystick)]
	public void AGamepadPulledOutLeavesAnEmptyNameAndAnotherDeviceTakesOver(RuntimePlatform platform, string model, eControllerType pad)
	{
		// The pad that takes over is a Joystick on the PC and on the AFTM model, and a HID pad on
		// the default Android model.
		RRInput input = StartOn(platform, model);
		PlugIn(input, pad);
		// The engine keeps the pulled-out pad's entry in the list, with an empty name.
		EngineHost.SetJoystickNames(new[] { "" });
		Fresh.RunUntil(() => input.CurrentController.Type() != pad, 5);
		Assert.False(input.GetController(pad).IsAvailable());
	}

	[Fact]
	public void AndroidHasTheHIDPadWithItsDpadAndKeys()
	{
		RRInput input = StartOnAndroid();
		// The default Android model has no joystick controller, yet Escape still gives back with
		// no pad plugged in.
		Assert.Null(input.GetController(eControllerType.Joystick));
		Fresh.Press(KeyCode.Escape);
		Assert.Contains("back", heard);

		PlugIn(input, eControllerType.HID);
		heard.Clear();
		// The pad's d-pad arrives as axes: 6th_Axis at +1 reads as Down and 5th_Axis at -1 as
		// Left.
		Push("6th_Axis", 1f);
		Push("5th_Axis", -1f);
		// With the HID pad current, Return raises no ok, since none appears in the expected list.
		// Button 1 gives cancel.
		Fresh.Press(KeyCode.Return);
		Fresh.Press(KeyCode.JoystickButton1);
		Assert.Equal(new[] { "Down", "Left", "cancel" }, heard);
		// Button 4 holds Action1 on this pad too.
		EngineHost.HoldKey(KeyCode.JoystickButton4, true);
		EngineHost.Frame();
		Assert.True(input.GetKey(eKey.Action1));
	}

	[Fact]
	public void AFireTVHasTheAmazonPad()
	{
		RRInput input = StartOnAndroid("AFTM");
		// This model gets its own joystick controller type and no HID pad.
		Assert.IsType<RRControllerAmazon>(input.GetController(eControllerType.Joystick));
		Assert.Null(input.GetController(eControllerType.HID));

		PlugIn(input, eControllerType.Joystick);
		heard.Clear();
		// Two keys and two axes give only three events, ok first. Here Vertical3 at +1 reads as
		// Up, unlike 6th_Axis, where +1 reads as Down.
		Fresh.Press(KeyCode.JoystickButton8);
		Fresh.Press(KeyCode.Menu);
		Push("Vertical3", 1f);
		Push("Horizontal3", 1f);
		Assert.Equal(new[] { "ok", "Up", "Right" }, heard);
	}

	[Fact]
	public void XperiaPlaySlideOutPadTakesOverWhileOpen()
	{
		RRInput input = StartOnAndroid("Sony Ericsson R800i");
		// Starting on this model stores 1 under this pref key.
		Assert.Equal(1, PlayerPrefs.GetInt("SonyEricssonDevice"));
		// A value of 1 makes the slide-out pad current one frame later and blocks touch. A value
		// of 2 hands control back to the keyboard and unblocks touch.
		EngineHost.SetNavigationHidden(1);
		EngineHost.Frame();
		Assert.Equal(eControllerType.Xperia, input.CurrentController.Type());
		Assert.True(input.TouchBlocked);

		heard.Clear();
		// On the slide-out pad, right shift gives ok, left shift gives cancel, and the Up arrow
		// gives Up.
		Fresh.Press(KeyCode.RightShift);
		Fresh.Press(KeyCode.LeftShift);
		Fresh.Press(KeyCode.UpArrow);
		Assert.Equal(new[] { "ok", "cancel", "Up" }, heard);

		EngineHost.SetNavigationHidden(2);
		EngineHost.Frame();
		Assert.Equal(eControllerType.Keyboard, input.CurrentController.Type());
		Assert.False(input.TouchBlocked);
	}

	[Fact]
	public void ADeviceLeavingWhileAnotherIsCurrentLeavesTheCurrentOne()
	{
		RRInput input = StartOnAndroid("Sony Ericsson R800i");
		PlugIn(input, eControllerType.HID);
		EngineHost.SetNavigationHidden(1);
		EngineHost.Frame();
		Assert.Equal(eControllerType.Xperia, input.CurrentController.Type());

		// Unplugging the HID pad while the slide-out pad is current leaves the slide-out pad
		// current.
		EngineHost.SetJoystickNames(new string[0]);
		Fresh.RunUntil(() => !input.GetController(eControllerType.HID).IsAvailable(), 5);
		Assert.Equal(eControllerType.Xperia, input.CurrentController.Type());

		// The pad shut with no other pad left: the keyboard, not the unplugged HID pad.
		EngineHost.SetNavigationHidden(2);
		EngineHost.Frame();
		Assert.Equal(eControllerType.Keyboard, input.CurrentController.Type());
	}
}
