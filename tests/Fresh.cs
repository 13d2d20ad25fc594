/*
 * Test start: each test begins as a fresh launch of the program would. The game and its
 * stand-ins keep statics, so they are put back to the values they had before the first test ran
 * (collections and arrays copied, so later changes to them do not reach the saved values), the
 * saves point at a new empty folder, and the host's scene table is registered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Fresh
{
	const BindingFlags STATICS = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	static readonly Dictionary<FieldInfo, object> s_firstValues = TakeFirstValues();

	static Dictionary<FieldInfo, object> TakeFirstValues()
	{
		Assembly game = typeof(GameManager).Assembly;
		// A generic type's statics live in each closed use of it: the ones the game declares as bases.
		IEnumerable<Type> types = new[] { game, typeof(EngineHost).Assembly }
			.SelectMany(a => a.GetTypes())
			.Where(t => !t.ContainsGenericParameters)
			.Concat(game.GetTypes().Select(t => t.BaseType).Where(b => b != null && b.IsConstructedGenericType && !b.ContainsGenericParameters))
			.Distinct();
		Dictionary<FieldInfo, object> values = new Dictionary<FieldInfo, object>();
		foreach (Type t in types)
		{
			RuntimeHelpers.RunClassConstructor(t.TypeHandle);
			foreach (FieldInfo f in t.GetFields(STATICS).Where(f => !f.IsLiteral && !f.IsInitOnly))
			{
				values[f] = Copy(f.GetValue(null));
			}
		}
		return values;
	}

	static object Copy(object value)
	{
		if (value is Array array)
		{
			return array.Clone();
		}
		Type type = value == null ? null : value.GetType();
		if (type != null && type.IsGenericType && value is IEnumerable && !(value is string))
		{
			return Activator.CreateInstance(type, value);
		}
		return value;
	}

	/// <summary>A fresh launch with empty saves; returns the saves folder.</summary>
	public static string Launch()
	{
		string prefs = Path.Combine(Path.GetTempPath(), "drift-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(prefs);
		// The web server stand-in's boards start empty too; a relaunch keeps them, as it keeps the saves.
		Environment.SetEnvironmentVariable("WEB_SERVER_DIR", prefs + "-server");
		return Relaunch(prefs);
	}

	/// <summary>A fresh launch that keeps the saves in the given folder (a restart of the program).</summary>
	public static string Relaunch(string prefs)
	{
		Environment.SetEnvironmentVariable("GAME_PREFS_DIR", prefs);
		foreach (KeyValuePair<FieldInfo, object> first in s_firstValues)
		{
			first.Key.SetValue(null, Copy(first.Value));
		}
		EngineHost.Reset();
		SceneTable.Register();
		return prefs;
	}

	/// <summary>Starts the program as the host does and runs until the scene is loaded.</summary>
	public static void StartTo(string scene, float maxSeconds = 40f)
	{
		EngineHost.LoadScene(SceneTable.INTRO);
		RunUntil(() => Application.loadedLevelName == scene, maxSeconds);
	}

	/// <summary>Starts past the tutorial and the name prompt to the main menu and closes the day's reward popup there.</summary>
	public static void StartToMainMenu()
	{
		GAME_SETTINGS.ShowTutorial = 1;
		GAME_SETTINGS.HasShownCreateProfilePopup = true;
		StartTo(ksConstManager.MAIN_MENU);
		RunUntil(() => PopUpController.INSTANCE.IsPopupActive(), 1);
		PopUpController.INSTANCE.OnDone();
		EngineHost.Frame();
	}

	/// <summary>What the program writes to its log (hand-offs to the device, the stand-ins' answers) while it runs.</summary>
	public static string Logged(Action run)
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			run();
		}
		finally
		{
			Console.SetOut(console);
		}
		return log.ToString();
	}

	/// <summary>Runs until the scene is loaded and its screen has built its prefab, then a second more.</summary>
	public static void WaitForScreen<T>(string scene) where T : UIBase
	{
		RunUntil(() => Application.loadedLevelName == scene, 3);
		RunUntil(() => UnityEngine.Object.FindObjectOfType<T>().isInit, 1);
		EngineHost.Seconds(1);
	}

	/// <summary>Taps a control by its name or path and checks that the tap took (or, wanted false, that
	/// it was refused), then runs the given seconds, else that many frames.</summary>
	public static void Tap(string path, bool wanted = true, float seconds = 0, int frames = 1)
	{
		Assert.True(wanted == UIManager.Tap(path), "tap " + path);
		if (seconds > 0)
		{
			EngineHost.Seconds(seconds);
		}
		else
		{
			EngineHost.Frames(frames);
		}
	}

	/// <summary>Presses and releases a key, then runs three frames.</summary>
	public static void Press(KeyCode key)
	{
		EngineHost.PressKey(key);
		EngineHost.Frames(3);
	}

	/// <summary>Types on the on-screen keyboard of the open input dialog (\b deletes) and closes the keyboard.</summary>
	public static void Type(string keys)
	{
		foreach (char c in keys)
		{
			Press(c == '@' ? KeyCode.At : c == '.' ? KeyCode.Period : (KeyCode)c);
		}
		Press(KeyCode.Return);
	}

	/// <summary>The text of the open popup's label in that layer (null when no popup is open).</summary>
	public static string PopupText(string name, string layer = "UITextLayer")
	{
		return PopUpController.INSTANCE.IsPopupActive() ? GameObject.Find("POPUPS_1280(Clone)/UIRoot/" + layer + "/" + name).GetComponent<SpriteText>().Text : null;
	}

	public static void RunUntil(Func<bool> done, float maxSeconds = 20f)
	{
		for (int i = 0; i < maxSeconds * 30 && !done(); i++)
		{
			EngineHost.Frame();
		}
		Assert.True(done(), "not reached within " + maxSeconds + " s; scene " + Application.loadedLevelName);
	}
}
