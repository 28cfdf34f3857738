using EvbeDor;
using UnityEngine;
using Xunit;

public class GachaTests : ScreenTest
{
	// The scene reads the gachas from the server; a draw asks the server for units and the game
	// takes the price of the gacha the server drew from.
	[Fact]
	public void PremiumAndSocialDrawsSpendTheirCurrencyAndAddTheUnits()
	{
		StartScreens();
		GamePlayer p = Player;
		p.hasCompletedGachaTutorial = true;
		p.premium_currency = 4;
		p.social_currency = 250;
		int units = p.GetAllUnits().Count;
		GachaConfirmationPanel panel = Build<GachaConfirmationPanel>("Confirmation");
		GachaScene scene = Build<GachaScene>("Gacha", "m_confirmationPanel", panel.gameObject);
		EngineLoop.Step(Frame);
		Until(() => Get<GameObject>(scene, "m_gachaPanel").activeSelf);

		// The premium draw is the promotion's: 3 premium currency, one unit and a scout on top.
		Get<GameObject>(scene, "m_premiumButton").SendMessage("OnClick");
		EngineLoop.Step(Frame);
		panel.m_buySingleButton.SendMessage("OnClick");
		Until(() => p.gacha_seq == 1);
		Assert.Equal(1, p.premium_currency);
		Assert.Equal(units + 2, p.GetAllUnits().Count);

		Get<GameObject>(scene, "m_socialButton").SendMessage("OnClick");
		EngineLoop.Step(Frame);
		panel.m_buySingleButton.SendMessage("OnClick");
		Until(() => p.gacha_seq == 2);
		Assert.Equal(50, p.social_currency);
		Assert.Equal(units + 3, p.GetAllUnits().Count);
		Assert.All(p.GetAllUnits().Values, u => Assert.NotNull(u.getMetaUnit()));

		// Short of either currency, the draw is refused before the server is asked.
		panel.m_buySingleButton.SendMessage("OnClick");
		Get<GameObject>(scene, "m_premiumButton").SendMessage("OnClick");
		EngineLoop.Step(Frame);
		panel.m_buySingleButton.SendMessage("OnClick");
		EngineLoop.Step(10, Frame);
		Assert.Equal(2, p.gacha_seq);
		Assert.Equal(1, p.premium_currency);
		Assert.Equal(50, p.social_currency);
		Assert.Equal(units + 3, p.GetAllUnits().Count);
	}
}
