/*
 * Checks that setting the player's money keeps it between zero and the cash limit, and that an
 * amount written straight into the saved preferences reads back as zero, twice running.
 */
using UnityEngine;
using Xunit;

public class ProfileTests
{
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
}
