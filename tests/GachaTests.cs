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

	// A showcase unit dragged sideways and let go springs the list to a unit's slot.
	[Fact]
	public void ADraggedShowcaseUnitSpringsTheListToAUnitsSlot()
	{
		StartScreens();
		GameObject list = new GameObject("UnitList");
		list.SetActive(false);
		Set(list.AddComponent<GachaUnitScrollDraggableMenu>(), "m_panel", list.AddComponent<UIPanel>());
		list.AddComponent<GachaUnitDynamicListHandler>();
		GameObject unit = new GameObject("Unit");
		unit.transform.parent = list.transform;
		unit.AddComponent<GachaUnitDragContent>();
		list.SetActive(true);
		EngineLoop.Step(Frame);

		unit.SendMessage("OnPress", true);
		unit.SendMessage("OnDrag", new Vector2(-300f, 0f));
		// Let go on another thread, so that a release that never returns fails the test.
		Assert.True(System.Threading.Tasks.Task.Run(() => unit.SendMessage("OnPress", false)).Wait(5000), "the release returned");
		Until(() => list.transform.localPosition.x == -220f);
	}
}
