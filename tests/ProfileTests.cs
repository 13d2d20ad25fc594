using UnityEngine;
using Xunit;

public class ProfileTests
{
	[Fact]
	public void TheProfileIsSavedAndLoadedAgainAfterARestart()
	{
		string prefs = Fresh.Launch();
		Fresh.StartTo("tutorial");
		PlayerProfile player = GameManager.Instance.Player;
		Assert.Equal(PlayerProfile.BASE_MONEY, player.Money);
		Assert.Equal("PLAYER", player.Name);
		Assert.InRange(player.Progress, 0, 10);

		player.Name = "drifter";
		player.Money = 12345;
		player.Email = "me@localhost";
		player.SetHasCar(true);
		Application.Quit();

		Fresh.Relaunch(prefs);
		Fresh.StartTo(ksConstManager.MAIN_MENU);
		player = GameManager.Instance.Player;
		Assert.Equal("DRIFTER", player.Name);
		Assert.Equal(12345, player.Money);
		Assert.Equal("me@localhost", player.Email);
		Assert.True(player.GetHasCar());
	}

	[Fact]
	public void MoneyIsClampedAndATamperedAmountResetsToZero()
	{
		Fresh.Launch();
		Fresh.StartTo("tutorial");
		PlayerProfile player = GameManager.Instance.Player;

		player.Money = -5;
		Assert.Equal(0, player.Money);
		player.Money = int.MaxValue;
		Assert.Equal(ksConstManager.MAX_CASH_LIMIT, player.Money);

		PlayerPrefsExt.SetInt(ksConstManager.KEY_PLAYER_MONEY, 777777);
		Assert.Equal(0, player.Money);
		Assert.Equal(0, player.Money);
	}

	[Fact]
	public void ResetKeepsTheRunCountNameAndScenesAndStartsAFreshAccount()
	{
		Fresh.Launch();
		Fresh.StartTo("tutorial");
		PlayerProfile player = GameManager.Instance.Player;
		player.Name = "keeper";
		player.Money = 999;
		player.SetHasCar(true);
		PlayerProfile.IsDoubleCash = true;
		PlayerPrefs.SetString(ksConstManager.KEY_CURRENT_SCENE, "shop");

		player.Reset();

		Assert.Equal("KEEPER", player.Name);
		Assert.Equal(1, PlayerPrefsExt.GetInt(ksConstManager.KEY_APP_RUN_COUNT, 0));
		Assert.Equal("shop", PlayerPrefs.GetString(ksConstManager.KEY_CURRENT_SCENE, ""));
		Assert.Equal(PlayerProfile.BASE_MONEY, player.Money);
		Assert.False(player.GetHasCar());
		Assert.True(PlayerProfile.IsDoubleCash);
	}
}
