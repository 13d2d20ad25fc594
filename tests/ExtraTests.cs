/*
 * Drives the extra screen from a fresh launch through its three tabs, its partner and band links,
 * its scrolling credits and its ways back. Every test reaches the screen through Extra, taps
 * controls by path with Fresh.Tap, and checks objects under the EXTRA_1280(Clone) root, the popup
 * controller's state and the console text that Fresh.Logged captures.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ExtraTests
{
	// The extra screen, reached from the main menu as its Bonus button does: through LevelLoading.
	static void Extra()
	{
		Fresh.Launch();
		Fresh.StartToMainMenu();
		LevelLoading.INSTANCE.StartCoroutine(LevelLoading.INSTANCE.LoadLevelByName("extra"));
		// Three seconds at 30 frames a second is 90 frames; waiting for isInit as well as the
		// level name makes sure the screen has built its prefab before any lookup.
		Fresh.RunUntil(() => Application.loadedLevelName == "extra" && UnityEngine.Object.FindObjectOfType<RRExtraController>().isInit, 3);
	}

	static Transform Screen()
	{
		// Looked up by name on every call rather than kept, so each check reads whatever screen
		// object exists at that moment.
		return GameObject.Find("EXTRA_1280(Clone)").transform;
	}

	static void AssertTab(string tab, string title)
	{
		// All three roots are checked, so exactly the named tab must be active; Find reaches
		// inactive children, and activeSelf reads each tab's own flag.
		foreach (string root in new[] { "CREDITS_TAB", "PARTNERS_TAB", "SOUND_TAB" })
		{
			Assert.Equal(root == tab, Screen().Find(root).gameObject.activeSelf);
		}
		// The title text equals the key-like string the test expects, e.g. text_partners on the
		// partners tab.
		Assert.Equal(title, Screen().Find("UICommonLayer/UITextLayer/UITitleText").GetComponent<SpriteText>().Text);
	}

	static string ToggleState(string button)
	{
		return Screen().Find("UIButtonLayer/" + button).GetComponent<UIStateToggleBtn>().StateName;
	}

	[Fact]
	public void TabsShowOnlyTheChosenPanelWithItsTitle()
	{
		Extra();
		// The partners tab is the one shown on arrival, before any tap.
		AssertTab("PARTNERS_TAB", "text_partners");

		Fresh.Tap("UIButtonLayer/UICreditsBtn");
		AssertTab("CREDITS_TAB", "text_credit");
		Assert.Equal("ON", ToggleState("UICreditsBtn"));
		Assert.Equal("OFF", ToggleState("UIPartnerBtn"));

		Fresh.Tap("UIButtonLayer/UISoundBtn");
		AssertTab("SOUND_TAB", "soundtrack_title");
		Assert.Equal("OFF", ToggleState("UICreditsBtn"));
		Assert.Equal("ON", ToggleState("UISoundBtn"));
	}

	[Fact]
	public void TheChosenTabTappedAgainStaysOn()
	{
		Extra();
		Fresh.Tap("UIButtonLayer/UIPartnerBtn");
		Assert.Equal("ON", ToggleState("UIPartnerBtn"));
		AssertTab("PARTNERS_TAB", "text_partners");
	}

	[Fact]
	public void TheCreditsScrollByThemselvesOnceIdle()
	{
		Extra();
		Fresh.Tap("UIButtonLayer/UICreditsBtn");
		// The rows from the prefab are the templates: hidden once the credits are built.
		Assert.True(GameObject.Find("1_CREDIT") == null && GameObject.Find("2_CREDIT") == null);
		Transform credits = Screen().Find("CREDITS_TAB/UIDevelopedPanel/UITextLayer/CREDITS_ROOT");
		float start = credits.position.y;

		// At the top the scroll turns at once, so it waits its three idle seconds twice (counted
		// times the time scale: 0.75 real seconds each at the game's speed).
		EngineHost.Seconds(1.4f);
		// Two waits of 0.75 real seconds make 1.5, so at 1.4 the credits have not yet risen; by
		// 1.9 they have.
		Assert.True(credits.position.y <= start);
		EngineHost.Seconds(0.5f);
		Assert.True(credits.position.y > start);
	}

	[Fact]
	public void APartnerLogoAsksThenHandsItsLinkToTheDeviceAndCancelDoesNothing()
	{
		Extra();
		PopUpController popups = PopUpController.INSTANCE;

		// The analytics line is logged when the popup opens, but the link is handed over only
		// after the confirm button.
		string log = Fresh.Logged(() => Fresh.Tap("PARTNERS_TAB/LOGOS/LOGO1"));
		Assert.True(popups.IsPopupActive());
		Assert.Contains("RRAnalytics: Partners {Sponsors=MAGNAFLOW}", log);
		Assert.DoesNotContain("Application.OpenURL", log);
		log = Fresh.Logged(() => Fresh.Tap("UIButtonLayer/UIRightBtn"));
		Assert.Contains("Application.OpenURL: http://partners.example/partner1/", log);
		Assert.False(popups.IsPopupActive());

		Fresh.Tap("PARTNERS_TAB/LOGOS/LOGO4");
		// The left button cancels: no link is handed over and the screen stays loaded.
		log = Fresh.Logged(() => Fresh.Tap("UIButtonLayer/UILeftBtn"));
		Assert.DoesNotContain("Application.OpenURL", log);
		Assert.False(popups.IsPopupActive());
		Assert.Equal("extra", Application.loadedLevelName);
	}

	[Fact]
	public void EachBandAsksThenHandsItsOwnLinkToTheDevice()
	{
		Extra();
		Fresh.Tap("UIButtonLayer/UISoundBtn");
		for (int band = 1; band <= 4; band++)
		{
			Fresh.Tap("SOUND_TAB/BANDS/BAND" + band);
			Assert.Equal(PopupType.QueryPopUp, PopUpController.INSTANCE.currentPopUp);
			string log = Fresh.Logged(() => Fresh.Tap("UIButtonLayer/UIRightBtn"));
			// Band n maps to GetBandURL(n - 1); requiring the newline after the URL means one
			// band's URL cannot match as a prefix of a longer logged one.
			Assert.Contains("Application.OpenURL: " + ksKeyManager.GetBandURL(band - 1) + Environment.NewLine, log);
		}
	}

	[Fact]
	public void BackLoadsTheMainMenu()
	{
		Extra();
		Fresh.Tap("UICommonLayer/UIBotBar/UILeftArrowBtn");
		Fresh.RunUntil(() => Application.loadedLevelName == ksConstManager.MAIN_MENU, 3);
		Assert.Equal(eGameState.gamestate_main_menu, GameManager.Instance.GameState);
	}

	[Fact]
	public void TheBackKeyFirstClosesAnOpenPopupWithoutTheLink()
	{
		Extra();
		Fresh.Tap("PARTNERS_TAB/LOGOS/LOGO2");
		string log = Fresh.Logged(() =>
		{
			// With a popup open, the first Backspace only closes it; the second, below, leaves for
			// the main menu.
			EngineHost.PressKey(KeyCode.Backspace);
			EngineHost.Frames(3);
		});
		Assert.False(PopUpController.INSTANCE.IsPopupActive());
		Assert.DoesNotContain("Application.OpenURL", log);
		Assert.Equal("extra", Application.loadedLevelName);

		EngineHost.PressKey(KeyCode.Backspace);
		Fresh.RunUntil(() => Application.loadedLevelName == ksConstManager.MAIN_MENU, 3);
	}
}
