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
		// The tutorial's slides (each quality's scene); their last one goes on to the drive on the parking track.
		{ "tutorial", new[] { typeof(LevelLoading), typeof(RRTutorialController) } },
		{ "extra", new[] { typeof(LevelLoading), typeof(RRExtraController) } },
		{ "shop", new[] { typeof(LevelLoading), typeof(IAPController), typeof(RRShopController) } },
		{ "select_vehicle", new[] { typeof(LevelLoading), typeof(RRVehicleSelectController) } },
		{ "upgrade_vehicle", new[] { typeof(LevelLoading), typeof(RRVehicleUpgradeController) } },
		{ "upgrade", new[] { typeof(LevelLoading), typeof(IAPController), typeof(RRUpgradeController) } },
		{ "select_course", new[] { typeof(LevelLoading), typeof(RRTrackSelectionController) } },
		{ "multiplayer", new[] { typeof(LevelLoading), typeof(RRMMController) } },
		{ "game_options", new[] { typeof(LevelLoading), typeof(IAPController), typeof(RRGameSettingsController) } },
		{ "race_results", new[] { typeof(LevelLoading), typeof(RRRaceResultController) } },
		{ "congratulations", new[] { typeof(LevelLoading), typeof(RRCongratsController) } },
		{ "drift_battle", new[] { typeof(LevelLoading), typeof(RRDriftBattleController) } },
		{ "leaderboards", new[] { typeof(LevelLoading), typeof(RRLeaderboardsController) } },
	};

	// Scene name -> the named objects that the code finds in it, each with the components it has there.
	static readonly Dictionary<string, (string, Type[])[]> s_objects = new Dictionary<string, (string, Type[])[]>
	{
		{ "select_vehicle", new[] { ("PLACE_HOLDER", new Type[0]), ("CAR_TARP", new Type[0]), ("ipad_0001_cam", new Type[0]), ("Iphone_0001_cam", new Type[0]), ("3DCamera", new[] { typeof(Camera), typeof(IndexToFOV) }) } },
	};

	// Every track scene (track_1 to track_13, each quality's): the CHEATS object with its inspector
	// defaults (which GameController applies as it wakes), the race's controllers, and the
	// blank objects the race finds by name (BuildTrack).
	static readonly Type[] s_trackParts = { typeof(CHEATS), typeof(LevelLoading), typeof(GameController), typeof(HUDController) };

	// The upgrade screen's upgrades, each with its stages STAGE_1..4, by panel.
	static readonly string[] s_upgradeStages =
	{
		"UIEnginePanel/1_AIR_INTAKE", "UIEnginePanel/2_EXHAUST", "UIEnginePanel/3_ECU_MODULE", "UIEnginePanel/4_ENGINE_OIL",
		"UIDrivetrainPanel/1_CLUTCH", "UIDrivetrainPanel/2_LUBRICANTS", "UIDrivetrainPanel/3_TRANSMISSION", "UIDrivetrainPanel/4_DRIVESHAFT",
		"UIHandlingPanel/1_TIRES", "UIHandlingPanel/2_SUSPENSIONS", "UIHandlingPanel/3_BRAKE", "UIHandlingPanel/4_WEIGTH"
	};

	// Blank objects that every scene holds and the code finds by name.
	static readonly string[] s_cameras = { "Main Camera", "UICamera" };

	public static void Register()
	{
		EngineHost.SceneBuilder = Build;
		EngineHost.PrefabBuilder = BuildPrefab;
	}

	// A scene's name without its quality suffix.
	static string Unsuffixed(string scene)
	{
		return scene.Replace("_lowres", string.Empty).Replace("_large", string.Empty);
	}

	static bool IsTrack(string scene)
	{
		eGameState state = GameManager.GetLevelState(Unsuffixed(scene));
		return state >= eGameState.gamestate_track_1 && state <= eGameState.gamestate_track_13;
	}

	// The tracks' art and layout are absent; every track has this one: a straight road north from
	// the start, 80 m wide, checkpoints every 250 m to the finish at 2 km, spawn points on it, replay cameras, and the
	// environment with its sections (each with its scenery, its ground and wall colliders on the
	// environment layer 10: the road's ground, 700 m of it from 50 m behind the section, and a wall
	// along the road's right edge; its left edge is open); two dynamic objects (1 m boxes), two crowds
	// with their sound, a reverb zone's triggers across the road (layer 19) and the minimap's corners.
	static void BuildTrack()
	{
		Box(Place("dynamic_01", 3f, 120f, typeof(Rigidbody), typeof(Collider)), 1f, 1f, false);
		Box(Place("dynamic_02", -3f, 300f, typeof(Rigidbody), typeof(Collider)), 1f, 1f, false);
		Place("crowd_01", -15f, 200f, typeof(MeshRenderer), typeof(AudioSource), typeof(setVolumeEffect));
		Place("crowd_02", 15f, 1000f, typeof(MeshRenderer), typeof(AudioSource), typeof(setVolumeEffect));
		Box(Place("rev_on", 0f, 900f, typeof(Collider)), 80f, 1f, true).layer = 19;
		Box(Place("rev_off", 0f, 1100f, typeof(Collider)), 80f, 1f, true).layer = 19;
		Place("locator_nw", -1100f, 2100f);
		Place("locator_se", 1100f, -100f);
		Place("startposition_1", 0f, 0f);
		Place("startposition_2", 4f, 0f);
		GameObject environment = Place("environment", 0f, 0f);
		environment.transform.parent = Place("rootenv", 0f, 0f).transform;
		for (int i = 1; i <= 8; i++)
		{
			Place(string.Format("checkpoint_{0:D2}", i), 0f, 250f * i);
		}
		for (int i = 1; i <= 3; i++)
		{
			Place(string.Format("spawnpoint_{0:D2}", i), 0f, 750f * (i - 1));
			Place(string.Format("replaycam_{0:D2}", i), 20f, 600f * i - 300f).tag = "replayCam";
			GameObject section = Place(string.Format("section_{0:D2}", i), 0f, 700f * (i - 1));
			section.transform.parent = environment.transform;
			Place("scenery", 0f, 700f * (i - 1)).transform.parent = section.transform;
			GameObject ground = Box(Place(string.Format("ground_{0:D4}_col", i), 0f, 700f * i - 400f, typeof(MeshCollider)), 80f, 700f, false);
			ground.transform.position += Vector3.down;
			ground.layer = 10;
			Box(Place(string.Format("wall_{0:D4}_col", i), 40.5f, 700f * i - 400f, typeof(MeshCollider)), 1f, 700f, false).layer = 10;
		}
	}

	// The object's collider: a box this wide and long, 2 m high.
	static GameObject Box(GameObject go, float width, float length, bool isTrigger)
	{
		Collider box = go.GetComponent<Collider>();
		box.size = new Vector3(width, 2f, length);
		box.isTrigger = isTrigger;
		return go;
	}

	static GameObject Place(string name, float x, float z, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.transform.position = new Vector3(x, 0f, z);
		foreach (Type component in components)
		{
			go.AddComponent(component);
		}
		return go;
	}

	static void Build(string scene)
	{
		foreach (string name in s_cameras)
		{
			GameObject cam = Place(name, 0f, 0f, typeof(Camera));
			cam.tag = name == "Main Camera" ? "MainCamera" : cam.tag;
		}
		// The UI camera is orthographic, a unit a pixel around the screen's centre, so UI shapes map to the screen.
		Camera ui = GameObject.Find("UICamera").GetComponent<Camera>();
		ui.orthographic = true;
		ui.orthographicSize = Screen.height / 2f;

		Type[] parts;
		if (IsTrack(scene))
		{
			BuildTrack();
			parts = s_trackParts;
		}
		else if (!s_scenes.TryGetValue(Unsuffixed(scene), out parts))
		{
			Debug.LogWarning("Scene table: no scene named " + scene);
			return;
		}
		foreach (Type part in parts)
		{
			new GameObject(part.Name).AddComponent(part);
		}
		(string, Type[])[] objects;
		if (s_objects.TryGetValue(scene, out objects))
		{
			foreach ((string name, Type[] components) in objects)
			{
				Place(name, 0f, 0f, components);
			}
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
		else if (name.StartsWith("INGAMEHUD_"))
		{
			// The HUD's texts, its slide angle indicator with the button it turns, its intro bars.
			foreach (string text in new[] { "TEXT_SPEED", "TEXT_SPEEDBONUS", "TEXT_TIMER", "TEXT_PROGRESS", "TEXT_OPPONENT", "TEXT_TOTAL_SCORE_OPPONENT" })
			{
				instance.transform.Find("HUD_TEXTS/" + text).gameObject.AddComponent<SpriteText>();
			}
			instance.transform.Find("HUD_CARANGLE_INDICATOR/INDICATOR").gameObject.AddComponent<UIButton>();
			instance.transform.Find("HUD_CINEMATIC").gameObject.AddComponent<CinematicBars>();
			// The minimap's frame, a 200 pixel circle at the HUD's right.
			PlacedButton(instance, "HUD_MINIMAP/MM_CONTAINER", 500f, 200f);
		}
		else if (name.StartsWith("HUD_PAUSE_MENU_"))
		{
			instance.AddComponent<PauseMenuController>();
		}
		else if (name.StartsWith("FADE_IN_"))
		{
			instance.AddComponent<FadeIn>();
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
		else if (name.StartsWith("POPUPS_"))
		{
			LabelledButton(instance, "UIRoot/UIButtonLayer/UILeftBtn");
			LabelledButton(instance, "UIRoot/UIButtonLayer/UIRightBtn");
			// The background shown with a popup covers the screen: the popup takes every touch.
			instance.transform.Find("UIRoot/UIBackground").gameObject.AddComponent<UIFrontLayer>().prefab = instance;
		}
		else if (name.StartsWith("PROFILE_INPUT_"))
		{
			// The prompt covers the screen while it is shown.
			instance.AddComponent<UIFrontLayer>();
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
		else if (name.StartsWith("PERFMODS_"))
		{
			// Each upgrade stage's PURCHASE label, which the upgrade screen dims through its text controller.
			foreach (string upgrade in s_upgradeStages)
			{
				for (int stage = 1; stage <= 4; stage++)
				{
					instance.transform.Find(upgrade + "/STAGE_" + stage + "/UITextLayer/PURCHASE").gameObject.AddComponent<RRTextController>();
				}
			}
		}
		else if (name.StartsWith("SELECT_COURSE_"))
		{
			// The arrows either side of the track's picture (its locked sign): the swipe zone spans them.
			PlacedButton(instance, "UIButtonLayer/UIMainLeftArrowBtn", -500f, 80f);
			PlacedButton(instance, "UIButtonLayer/UIMainRightArrowBtn", 500f, 80f);
			PlacedButton(instance, "UICommonLayer/UILevelLocaked", 0f, 100f);
		}
		else if (name.StartsWith("RACE_RESULTS_"))
		{
			// The results' own popup: its close button, panel and medals are buttons before the keyboard's highlight looks at them.
			foreach (string button in new[] { "UICloseBtn", "UIPopupPanel", "UIMedals/GOLD", "UIMedals/SILVER", "UIMedals/BRONZE", "UIMedals/WON", "UIMedals/LOST" })
			{
				instance.transform.Find("UIPopupLayer/" + button).gameObject.AddComponent<UIButton>();
			}
		}
		else if (name.StartsWith("MULTIPLAYER_"))
		{
			// The locked course's sign, which the matchmaking screen shows and hides.
			instance.transform.Find("UIGameSettingsPanel/SETTINGS/UISelectCourse/UICourseLock").gameObject.AddComponent<PackedSprite>();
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

	// A square button of the given size, centred at x on the screen's middle line (in pixels).
	static void PlacedButton(GameObject prefab, string path, float x, float size)
	{
		UIButton button = prefab.transform.Find(path).gameObject.AddComponent<UIButton>();
		button.SetOffset(new Vector3(x, 0f, 0f));
		button.width = button.height = size;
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
