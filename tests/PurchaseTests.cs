using RRPlugin;
using UnityEngine;
using Xunit;

public class PurchaseTests
{
	static void Buy(IAPKeys.ProductKeys product)
	{
		RRPlugins.GetInstance().IAP.PurchaseProduct(PluginDatabase.Instance.GetProductDefinition(product).ProductKey, 1);
		EngineHost.Frame();
	}

	static PlayerProfile StartToMainMenu()
	{
		Fresh.Launch();
		Fresh.StartToMainMenu();
		return GameManager.Instance.Player;
	}

	[Fact]
	public void TheStoreAnswersUnpaidSoNothingIsCredited()
	{
		PlayerProfile player = StartToMainMenu();
		Buy(IAPKeys.ProductKeys.millionaire);
		Buy(IAPKeys.ProductKeys.doublecash_item);
		Assert.Equal(PlayerProfile.BASE_MONEY, player.Money);
		Assert.False(PlayerProfile.IsDoubleCash);
	}

	[Fact]
	public void PaidPurchasesAreCreditedOnceEvenAfterTheSceneReloads()
	{
		PlayerProfile player = StartToMainMenu();
		RRIAP.PaymentApproved = id => true;
		// The menu scene is loaded again: the purchase is still credited once.
		EngineHost.LoadScene(ksConstManager.MAIN_MENU);
		EngineHost.Frame();

		Buy(IAPKeys.ProductKeys.spareChange);
		Assert.Equal(PlayerProfile.BASE_MONEY + 20000, player.Money);
		Assert.True(PopUpController.INSTANCE.IsPopupActive());

		GAME_SETTINGS.AppType = eAppType.lite;
		ksConstManager.APP_TYPE = eAppType.lite;
		Buy(IAPKeys.ProductKeys.full_version_upgrade);
		Assert.Equal(eAppType.full, GAME_SETTINGS.AppType);
		Assert.Equal(eAppType.full, ksConstManager.APP_TYPE);

		Buy(IAPKeys.ProductKeys.quadcash_item);
		Buy(IAPKeys.ProductKeys.unlockcars_item);
		Assert.True(PlayerProfile.IsQuadCash);
		Assert.True(PlayerProfile.IsUnlockAllCars);
		Assert.False(CAR_SPECS.IsCarLocked(CAR_SPECS.GetProgressTotal() - 1));
		Assert.Equal(PlayerProfile.BASE_MONEY + 20000, player.Money);
	}
}
