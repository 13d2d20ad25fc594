/*
 * The host's commands, one a line: tap <control name or path>, key <KeyCode>,
 * hold <KeyCode>[+<KeyCode>...] <seconds>, wait <seconds>, look, plug/unplug <gamepad name>,
 * axis <name> <value>, touch <finger> <x> <y>, lift <finger>, tilt <x> <y> <z>, focus off/on, quit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public static class Commands
{
	public static void Run(TextReader input, TextWriter output)
	{
		string line;
		while ((line = input.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0)
			{
				continue;
			}
			output.WriteLine("$ " + line);
			if (!Execute(line, output))
			{
				return;
			}
		}
	}

	// Runs one command; false on quit.
	public static bool Execute(string line, TextWriter output)
	{
		string[] words = line.Split(new[] { ' ' }, 2);
		string arg = words.Length > 1 ? words[1].Trim() : string.Empty;
		switch (words[0])
		{
			case "tap":
				output.WriteLine(UIManager.Tap(arg) ? "tapped " + arg : "refused " + arg);
				EngineHost.Frame();
				break;
			case "key":
				EngineHost.PressKey(ParseKey(arg));
				EngineHost.Frames(3);
				break;
			case "hold":
				string[] hold = arg.Split(' ');
				KeyCode[] keys = Array.ConvertAll(hold[0].Split('+'), ParseKey);
				Array.ForEach(keys, key => EngineHost.HoldKey(key, true));
				EngineHost.Seconds(ParseSeconds(hold[1]));
				Array.ForEach(keys, key => EngineHost.HoldKey(key, false));
				EngineHost.Frames(2);
				break;
			case "wait":
				EngineHost.Seconds(ParseSeconds(arg));
				break;
			case "look":
				output.Write(Look());
				break;
			case "plug":
			case "unplug":
				List<string> pads = new List<string>(Input.GetJoystickNames());
				if (words[0] == "plug")
				{
					pads.Add(arg);
				}
				else
				{
					pads.Remove(arg);
				}
				EngineHost.SetJoystickNames(pads.ToArray());
				EngineHost.Frame();
				break;
			case "axis":
				string[] axis = arg.Split(' ');
				EngineHost.SetAxis(axis[0], float.Parse(axis[1], CultureInfo.InvariantCulture));
				EngineHost.Frame();
				break;
			case "touch":
				float[] touch = Numbers(arg);
				EngineHost.Touch((int)touch[0], touch[1], touch[2]);
				EngineHost.Frame();
				break;
			case "lift":
				EngineHost.Lift(int.Parse(arg));
				EngineHost.Frame();
				break;
			case "tilt":
				float[] tilt = Numbers(arg);
				EngineHost.SetAcceleration(new Vector3(tilt[0], tilt[1], tilt[2]));
				EngineHost.Frame();
				break;
			case "focus":
				// Off: the app loses the focus and goes to the background; on: it comes back.
				bool focus = arg == "on";
				if (focus)
				{
					EngineHost.ApplicationPause(false);
				}
				EngineHost.SetFocus(focus);
				if (!focus)
				{
					EngineHost.ApplicationPause(true);
				}
				EngineHost.Frame();
				break;
			case "quit":
				return false;
			default:
				output.WriteLine("unknown command: " + words[0]);
				break;
		}
		return true;
	}

	// The scene's name, the current input controller, then the visible texts, buttons, toggles and sliders.
	public static string Look()
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("scene: " + Application.loadedLevelName);
		if (RRInput.Instance != null && RRInput.Instance.CurrentController != null)
		{
			sb.AppendLine("input: " + RRInput.Instance.CurrentController.Name() + (RRInput.AnyActiveController() ? " (in use)" : ""));
		}
		foreach (SpriteText text in UnityEngine.Object.FindObjectsOfType<SpriteText>())
		{
			if (text.gameObject.activeInHierarchy && !text.IsHidden() && !string.IsNullOrEmpty(text.Text))
			{
				sb.AppendLine("text: " + UIManager.PathOf(text.transform) + " = " + Drawn(text));
			}
		}
		foreach (UIButton button in UnityEngine.Object.FindObjectsOfType<UIButton>())
		{
			if (button.gameObject.activeInHierarchy && !button.IsHidden())
			{
				sb.AppendLine("button: " + UIManager.PathOf(button.transform) + (button.controlState == UIButton.CONTROL_STATE.OVER ? " (highlighted)" : "")
					+ (button.TruncatedWidth < 1f ? " (shown to " + button.TruncatedWidth.ToString("0.000", CultureInfo.InvariantCulture) + ")" : ""));
			}
		}
		foreach (UIStateToggleBtn toggle in UnityEngine.Object.FindObjectsOfType<UIStateToggleBtn>())
		{
			if (toggle.gameObject.activeInHierarchy && !toggle.IsHidden())
			{
				sb.AppendLine("toggle: " + UIManager.PathOf(toggle.transform) + " = " + toggle.StateName);
			}
		}
		foreach (UISlider slider in UnityEngine.Object.FindObjectsOfType<UISlider>())
		{
			if (slider.gameObject.activeInHierarchy && !slider.IsHidden())
			{
				sb.AppendLine("slider: " + UIManager.PathOf(slider.transform) + " = " + slider.Value.ToString("0.00", CultureInfo.InvariantCulture));
			}
		}
		return sb.ToString();
	}

	// A label's text; for one drawn by a TextMesh, what it draws (lines joined by "\n"), where
	// and how big.
	static string Drawn(SpriteText text)
	{
		TextMesh mesh = text.GetComponent<TextMesh>();
		if (mesh == null)
		{
			return text.Text;
		}
		return mesh.text.Replace("\n", "\\n") + string.Format(CultureInfo.InvariantCulture, "  (x {0:0.00}, y {1:0.00}, size {2}, scale {3:0.00})",
			text.transform.position.x, text.transform.position.y, mesh.fontSize, text.transform.lossyScale.x);
	}

	static KeyCode ParseKey(string name)
	{
		return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
	}

	static float ParseSeconds(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	// The numbers of an argument, separated by spaces.
	static float[] Numbers(string arg)
	{
		return Array.ConvertAll(arg.Split(' '), s => float.Parse(s, CultureInfo.InvariantCulture));
	}
}
