/*
 * The scene table: plays the part of the engine's scene files and prefabs, which are absent.
 * For each scene it names the game's components that the scene holds (each on an object of its
 * own) and the blank objects that the code looks up in it; for each prefab, the components that
 * the code expects on it but does not add itself. The host and the tests register it the same way.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class SceneTable
{
	public const string INTRO = "intro";

	// Scene name -> the game's components that sit in it.
	static readonly Dictionary<string, Type[]> s_scenes = new Dictionary<string, Type[]>
	{
		{ INTRO, new[] { typeof(PluginsController), typeof(UISoundController), typeof(RRIntroController) } },
		{ ksConstManager.INTRO_LOADING, new[] { typeof(RRIntroLoadingHandler) } },
		{ ksConstManager.DUMMY_SCENE, new[] { typeof(RRDummyLoader) } },
		{ ksConstManager.MAIN_MENU, new[] { typeof(LevelLoading), typeof(IAPController), typeof(RRMainMenuController) } },
		{ "tutorial", new Type[0] },
		{ "extra", new[] { typeof(LevelLoading), typeof(RRExtraController) } },
		{ "shop", new[] { typeof(LevelLoading), typeof(IAPController), typeof(RRShopController) } },
		{ "game_options", new[] { typeof(LevelLoading), typeof(IAPController), typeof(RRGameSettingsController) } },
	};

	// Blank objects that every scene holds and the code finds by name.
	static readonly string[] s_cameras = { "Main Camera", "UICamera" };

	public static void Register()
	{
		EngineHost.SceneBuilder = Build;
		EngineHost.PrefabBuilder = BuildPrefab;
	}

	public static bool Has(string scene)
	{
		return s_scenes.ContainsKey(scene);
	}

	static void Build(string scene)
	{
		foreach (string name in s_cameras)
		{
			GameObject cam = new GameObject(name);
			cam.AddComponent<Camera>();
		}

		Type[] parts;
		if (!s_scenes.TryGetValue(scene, out parts))
		{
			Debug.LogWarning("Scene table: no scene named " + scene);
			return;
		}
		foreach (Type part in parts)
		{
			new GameObject(part.Name).AddComponent(part);
		}
	}

	static void BuildPrefab(string path, GameObject instance)
	{
		string name = path.Substring(path.LastIndexOf('/') + 1);
		if (name.StartsWith("LOADER_"))
		{
			// The loader prefab holds its camera and the loading screen controller.
			GameObject cam = new GameObject("LOADER_CAM");
			cam.AddComponent<Camera>();
			cam.transform.parent = instance.transform;
			instance.AddComponent<RRLoadingScreenController>();
		}
		else if (name.StartsWith("EXTRA_"))
		{
			// The credits' first two rows, which the extra screen finds by name and spaces its rows by.
			Transform rows = instance.transform.Find("CREDITS_TAB/UIDevelopedPanel/UITextLayer");
			rows.Find("1_CREDIT");
			rows.Find("2_CREDIT").localPosition = new Vector3(0f, -40f, 0f);
		}
		else if (name.StartsWith("MAIN_MENU_"))
		{
			LabelledButton(instance, "UIButtonLayer/UIMultiplayerBtn");
		}
		else if (name.StartsWith("PROFILE_INPUT_"))
		{
			LabelledButton(instance, "UIButtonLayer/UICancelBtn");
			LabelledButton(instance, "UIButtonLayer/UIConfirmBtn");
			// The typed text shows its end when it is longer than the field.
			GameObject field = LaidOutLabel(instance, "UITextLayer/UITextInput", 5f, 0f);
			field.GetComponent<RRTextController>().m_wrapMode = RRTextController.eWrapMode.cutbeginning;
			field.SetActive(true);
		}
		else if (name.StartsWith("OPTIONS_"))
		{
			// The language buttons: toggles with the studio's hover extension, named by language.
			foreach (string code in new[] { "RU", "ZH", "DE", "EN", "ES", "FR", "IT", "JA", "KO", "PT" })
			{
				instance.transform.Find("LANGUAGE_SELECT/" + code).gameObject.AddComponent<UIToggleExtension>();
			}
			// The title, sized and moved for the non-Latin languages, and the first progress row,
			// whose value follows its name.
			GameObject title = LaidOutLabel(instance, "UICommonLayer/UITextLayer/UITitleText", 12f, 1f);
			RRTextLanguageSize size = title.AddComponent<RRTextLanguageSize>();
			size.m_arLanguages = GAME_SETTINGS.arNonLatinSupportedLanguages;
			size.m_sizes = new[] { 40, 40, 44, 40 };
			RRTextLanguageOffset offset = title.AddComponent<RRTextLanguageOffset>();
			offset.m_arLanguages = GAME_SETTINGS.arNonLatinSupportedLanguages;
			offset.m_offsets = new[] { Vector3.down, Vector3.down, Vector3.down, Vector3.down };
			title.SetActive(true);
			GameObject rowName = LaidOutLabel(instance, "PROFILE_MANAGER/UIGameProgressLayer/UITextLayer/1_CAREER_TOTAL/ATTRIB", 5f, 1f);
			rowName.SetActive(true);
			GameObject value = LaidOutLabel(instance, "PROFILE_MANAGER/UIGameProgressLayer/UITextLayer/1_CAREER_TOTAL/VALUE", 0f, 0f);
			value.AddComponent<AlignAfterLabel>().m_refLabelGO = rowName;
			value.SetActive(true);
		}
		else if (name == "road_mainmenu")
		{
			// The main menu's road holds the car's place, under the object that plays its animation.
			instance.transform.Find("road_animation/car_ROOT");
		}
	}

	// A label drawn by a TextMesh and laid out by the text controller (within maxWidth, shrunk to
	// maxHeight; 0: no limit). It is left inactive so that the components added to it are set up
	// before they wake, as a prefab's are.
	static GameObject LaidOutLabel(GameObject prefab, string path, float maxWidth, float maxHeight)
	{
		GameObject label = prefab.transform.Find(path).gameObject;
		label.SetActive(false);
		label.AddComponent<RRTextController>();
		label.GetComponent<SpriteText>().maxWidth = maxWidth;
		label.GetComponent<SpriteText>().maxHeight = maxHeight;
		return label;
	}

	// A button whose label the code sets through UIButtonExtention: button, label and extension.
	static void LabelledButton(GameObject prefab, string path)
	{
		GameObject button = prefab.transform.Find(path).gameObject;
		button.AddComponent<UIButton>();
		button.AddComponent<SpriteText>();
		button.AddComponent<UIButtonExtention>();
	}
}
