using System;
using System.Collections.Generic;
using System.Reflection;
using EvbeDor;
using UnityEngine;
using Xunit;

// A logged-in game whose screens the test builds: popups come from prefabs, which are not written,
// so a call of the game ends where it opens one; the polling spinner is the one object the
// services look up, and the test places it.
public abstract class ScreenTest : GameTest
{
	protected void StartScreens()
	{
		StartGame();
		Set(Service.Get<PopupService>(), "m_pollingObject", new GameObject("BH6Polling"));
	}

	// A screen with every object it looks up (its public and [SerializeField] object fields: those
	// given as name, value pairs, the others made empty), woken once they are in place, as a scene would.
	protected static T Build<T>(string name, params object[] given) where T : MonoBehaviour
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		T screen = go.AddComponent<T>();
		for (int i = 0; i < given.Length; i += 2)
			Set(screen, (string)given[i], given[i + 1]);
		for (Type t = typeof(T); t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || f.GetValue(screen) != null)
					continue;
				if (f.FieldType == typeof(GameObject) || f.FieldType == typeof(Transform))
				{
					GameObject child = new GameObject(f.Name);
					child.transform.parent = go.transform;
					f.SetValue(screen, f.FieldType == typeof(GameObject) ? (object)child : child.transform);
				}
				else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
				{
					GameObject child = new GameObject(f.Name);
					child.transform.parent = go.transform;
					f.SetValue(screen, child.AddComponent(f.FieldType));
				}
			}
		go.SetActive(true);
		return screen;
	}

	// The call goes as far as the popup that it opens.
	protected static void UntilPopup(Action call)
	{
		Exception e = Record.Exception(call);
		while (e is TargetInvocationException)
			e = e.InnerException;
		Assert.True(e is ArgumentException && e.Message.Contains("instantiate is null"), "expected a popup, got: " + e);
	}

	// Steps frames until the condition holds; fails with the game's log when it does not.
	protected static void Until(Func<bool> condition)
	{
		if (!EngineLoop.StepUntil(delegate { return condition(); }, Frame, 300))
			throw new Xunit.Sdk.XunitException("the condition did not come true\n" + string.Join("\n", Debug.history.ToArray()));
	}
}

public class ShopTests : ScreenTest
{
	ShopService Shop { get { return Service.Get<ShopService>(); } }

	// The shop's confirmation popup (a prefab) runs these private purchases on its buy button.
	[Fact]
	public void RestoringEnergyAndBuyingSlotsAndHeroPowerTakePremiumCurrency()
	{
		StartScreens();
		GamePlayer p = Player;
		p.premium_currency = 5;
		p.DeductEnergy(15);

		UntilPopup(() => Call(Shop, "PurchaseRestoreEnergy"));
		UntilPopup(() => Call(Shop, "PurchaseUnitInventoryCapacity"));
		UntilPopup(() => Call(Shop, "PurchaseFriendCapacity"));
		UntilPopup(() => Call(Shop, "PurchaseHeroPower", 3, HeroPowerScrollPanelLocation.NONE, null, null));

		Assert.Equal(p.GetMaxEnergy(), p.GetEnergy());
		Assert.Equal(GamePlayer.INITIAL_UNIT_INVENTORY_CAPACITY + 5, p.GetTotalUnitInventoryCapacityCap());
		Assert.Equal(15, p.GetTotalFriendCapacityCap());
		Assert.Equal(3, p.hero_power);
		Assert.Equal(0, p.premium_currency);
	}

	[Fact]
	public void APurchaseShortOfPremiumCurrencyOrPastItsCapChangesNothing()
	{
		StartScreens();
		GamePlayer p = Player;
		p.DeductEnergy(15);

		UntilPopup(() => Call(Shop, "PurchaseRestoreEnergy"));
		UntilPopup(() => Call(Shop, "PurchaseUnitInventoryCapacity"));
		UntilPopup(() => Call(Shop, "PurchaseHeroPower", 1, HeroPowerScrollPanelLocation.NONE, null, null));
		p.premium_currency = 5;
		p.friend_capacity_purchased = 15;
		UntilPopup(() => Call(Shop, "PurchaseFriendCapacity"));
		UntilPopup(() => Call(Shop, "PurchaseHeroPower", 2, HeroPowerScrollPanelLocation.NONE, null, null));

		Assert.Equal(p.GetMaxEnergy() - 15, p.GetEnergy());
		Assert.Equal(GamePlayer.INITIAL_UNIT_INVENTORY_CAPACITY, p.GetTotalUnitInventoryCapacityCap());
		Assert.Equal(25, p.GetTotalFriendCapacityCap());
		Assert.Equal(0, p.hero_power);
		Assert.Equal(5, p.premium_currency);
	}

	// The bundles come from the server; each purchase checks, in the game's order, expiry, limit,
	// trigger and price, and the event bundle sells at its promotion price.
	[Fact]
	public void BundlesSellWithinTheirLimitsTriggersAndTimes()
	{
		StartScreens();
		GamePlayer p = Player;
		Build<ShopScene>("Shop");
		Until(() => !Shop.IsGettingEventBundleData);
		BundleObject limited = Shop.BundleList.Find(b => b.BundleID == 101);
		BundleObject triggered = Shop.BundleList.Find(b => b.BundleID == 102);
		Assert.Equal(new[] { 102, 101, 1, 2 }, Shop.BundleList.ConvertAll(b => b.BundleID));

		p.premium_currency = 20;
		int coins = p.GetCoins(), units = p.GetAllUnits().Count;
		// A row of the bundle list: its info button opens the unit preview (a prefab, so it ends
		// there); its buy button asks the server for the time and buys at the promotion price.
		BundleItemObject row = Build<BundleItemObject>("BundleItem", "m_bundleObject", limited);
		EngineLoop.Step(Frame);
		Get<GameObject>(row, "m_infoButton").SendMessage("OnClick");
		Until(() => Debug.history.Exists(l => l.Contains("PopupService.ShowBundlePreviewNoBackground")));
		Get<GameObject>(row, "m_purchaseButton").SendMessage("OnClick");
		Until(() => p.premium_currency != 20);
		Assert.Equal(5, p.premium_currency);
		Assert.Equal(coins + 100000, p.GetCoins());
		Assert.Equal(units + 1, p.GetAllUnits().Count);
		Assert.DoesNotContain(limited, Shop.BundleList);

		var failures = new List<ShopPurchaseFailureType>();
		GalnovoAction failed = param => failures.Add((ShopPurchaseFailureType)param[1]);
		long now = (long)EvbeDorUtilities.GetCurrentTime();
		BundleObject expired = JsonFx.Json.JsonReader.Deserialize<BundleObject>("{\"bundle_id\":103,\"type\":1,\"price\":1,\"end_time\":" + (now - 60) + "}");
		Shop.LoadBundleObjectIntoString(expired);
		Assert.DoesNotContain(expired, Shop.BundleList);
		Shop.PurchaseBundle(expired, now, null, failed);
		Shop.PurchaseBundle(limited, now, null, failed);
		Shop.PurchaseBundle(triggered, now, null, failed);
		p.level = 5;
		Shop.CheckAllBundlesTrigger(now);
		Shop.PurchaseBundle(triggered, now + 86400, null, failed);
		Shop.PurchaseBundle(Shop.BundleList.Find(b => b.BundleID == 2), now, null, failed);
		Assert.Equal(new[] { ShopPurchaseFailureType.ItemExpired, ShopPurchaseFailureType.OverPurchaseLimit, ShopPurchaseFailureType.EventTriggeredConditionNotFulfilled,
			ShopPurchaseFailureType.EventTriggeredOverDue, ShopPurchaseFailureType.NotEnoughPremiumCurrency }, failures);
		Assert.Equal(5, p.premium_currency);

		Shop.PurchaseBundle(triggered, now, null, failed);
		Assert.Equal(0, p.premium_currency);
		Assert.Equal(5, failures.Count);
	}

	// The stand-in store sells nothing; when a store answers (here the test, through the manager's
	// messages), its prices load, and a purchase it reports still goes to the receipt check,
	// which refuses it: nothing is paid.
	[Fact]
	public void TheInAppListLoadsFromTheStoreAndAPurchaseStaysUnpaid()
	{
		StartScreens();
		AppstoreManager store = Make<AppstoreManager>("AppstoreManager");
		var done = new List<string>();
		GalnovoAction purchaseDone = param => done.Add(param[0] + " " + param[1]);
		IAPService.OnPurchaseDone += purchaseDone;
		try
		{
			Buy(store);
		}
		finally
		{
			IAPService.OnPurchaseDone -= purchaseDone;
		}
		Assert.Equal(new[] { "False The store cannot make purchases", "False Receipt refused: no payment is taken here" }, done);
	}

	void Buy(AppstoreManager store)
	{
		ShopScene scene = Build<ShopScene>("Shop");
		IAPService iap = Service.Get<IAPService>();
		string pack = iap.IAPObjectList[1].ProductID;

		iap.LoadProductList();
		Until(() => !iap.LocalizedPriceLoading);
		Assert.False(iap.LocalizedPriceLoaded);
		Assert.Null(iap.getItemWithProductID(pack));

		store.gameObject.SendMessage("productListReceived", "[{\"productIdentifier\":\"" + pack + "\",\"localizedTitle\":\"5 Prisms\",\"localizedDescription\":\"\",\"localizedPrice\":\"EUR 4.49\",\"localeCode\":\"fr_FR\",\"currencyCode\":\"EUR\",\"price\":\"4.49\"}]");
		Assert.True(iap.LocalizedPriceLoaded);
		Assert.Equal("EUR 4.49", iap.getItemWithProductID(pack).localizedPriceString);

		UntilPopup(() => Call(scene, "OnIAPItemClicked", (object)new object[] { pack }));
		store.gameObject.SendMessage("purchaseSuccessful", "{\"quantity\":1,\"productId\":\"" + pack + "\",\"itemId\":\"1\",\"transaction\":{\"transactionIdentifier\":\"t1\",\"transactionReceipt\":\"r1\"}}");
		Assert.True(AppstoreManager.hasUnsentItems());
		Until(() => !AppstoreManager.hasUnsentItems());
		Assert.Equal(0, Player.premium_currency);
		Assert.False(Player.paidUser);
	}
}
