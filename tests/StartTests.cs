using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstLaunchReachesTheTutorialAndTheNextOneTheMainMenu()
	{
		string prefs = Fresh.Launch();
		Fresh.StartTo(ksConstManager.INTRO_LOADING, 2);
		Assert.Equal(1, ksConstManager.APP_RUN_COUNT);
		Assert.NotNull(GameManager.Instance.Player);
		Assert.True(PopUpController.INSTANCE != null);
		// As on a device, the application gained the focus as it started: the game's normal speed.
		Assert.Equal(2f, Time.timeScale);

		// The loading screen is built from its (placeholder) prefab, scaled and initialised.
		RRIntroLoadingHandler handler = Object.FindObjectOfType<RRIntroLoadingHandler>();
		Fresh.RunUntil(() => handler.isInit, 0.1f);
		GameObject prefab = GameObject.Find("INTROLOADING_1280(Clone)");
		Assert.Equal(new Vector3(ksConstManager.WIDTH_RATIO, ksConstManager.HEIGHT_RATIO, 1f), prefab.transform.localScale);

		// The store answers and the game network's refusal counts as loaded: no 30 s time-out.
		Fresh.RunUntil(() => Application.loadedLevelName == "tutorial", 3);
		Assert.Equal(ePlayMode.playmode_tutorial, GameManager.Instance.PlayMode);
		// The tutorial's slides; the first launch names the main menu for the drive to return to.
		Assert.Equal(ksConstManager.MAIN_MENU, TutorialController.LOADED_FROM);

		Application.Quit();
		Fresh.Relaunch(prefs);
		Fresh.StartTo(ksConstManager.MAIN_MENU, 3);
		Assert.Equal(2, ksConstManager.APP_RUN_COUNT);
		Assert.Equal(eGameState.gamestate_main_menu, GameManager.Instance.GameState);
	}

	[Fact]
	public void LevelLoadingPassesThroughTheLoaderAndTheDummyScene()
	{
		Fresh.Launch();
		Fresh.StartToMainMenu();
		Assert.True(LevelLoading.INSTANCE != null);

		PopUpController screen = PopUpController.INSTANCE;
		screen.StartCoroutine(screen.LoadLevelByName(ksConstManager.INTRO_LOADING));
		EngineHost.Frame();
		Assert.Equal(ksConstManager.MAIN_MENU, PlayerPrefs.GetString(ksConstManager.KEY_PREV_SCENE));
		Assert.Equal(ksConstManager.INTRO_LOADING, PlayerPrefs.GetString(ksConstManager.KEY_CURRENT_SCENE));

		RRLoadingScreenController loading = Object.FindObjectOfType<RRLoadingScreenController>();
		Assert.True(loading != null);
		Assert.Equal("LOADING_LOADING", loading.transform.Find("LOADING_SCREEN_1_1280(Clone)/UIDecorationLayer/UITopBar/UITitle").GetComponent<SpriteText>().Text);
		Assert.StartsWith("TIPS_TEXT", loading.transform.Find("LOADING_SCREEN_1_1280(Clone)/UIDecorationLayer/UIBotBar/UITipsVALUE").GetComponent<SpriteText>().Text);

		Fresh.RunUntil(() => Application.loadedLevelName == ksConstManager.DUMMY_SCENE, 1);
		Fresh.RunUntil(() => Application.loadedLevelName == ksConstManager.INTRO_LOADING, 1);
		// The loading screen goes once the new screen is initialised.
		Fresh.RunUntil(() => Object.FindObjectOfType<RRLoadingScreenController>() == null, 1);
		Assert.True(Object.FindObjectOfType<RRIntroLoadingHandler>().isInit);
	}
}
