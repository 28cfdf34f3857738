/*
 * Runs the in-game shop: confirmation popups for spending premium currency on energy, unit
 * inventory, friend capacity and hero power, plus the list of purchasable bundles. A shop button
 * opens a confirmation popup whose confirm action calls a private Purchase method, which checks
 * caps and currency, deducts, logs analytics, refreshes the HUD and shows a success popup; a
 * shortfall goes to the insufficient-diamonds flow. Bundles start as two built-in defaults loaded
 * in Awake and are replaced wholesale by each successful server fetch. The static OnIAPListOpen
 * and OnServiceClose actions are shared with other screens.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using JsonFx.Json;
using EvbeDor;
using EvbeDor.Analytics;

public sealed class UpdatePermanentBundleResponse
{
	/// <summary>
	/// Filled by deserializing the whole server response; only the permanent_bundle key is read
	/// into this shape.
	/// </summary>
	public List<BundleObject> permanent_bundle; 
}

public sealed class UpdateEventBundleResponse
{
	/// <summary>
	/// Filled by deserializing the same server response a second time; only the event_bundle key is
	/// read into this shape.
	/// </summary>
	public List<BundleObject> event_bundle; 
}

public class ShopService : CSingleton 
{ 
	private HUDService m_hud_service;

	/// <summary>
	/// Holds only bundles that passed LoadBundleObjectIntoString, with event bundles kept at the
	/// front and permanent ones after them.
	/// </summary>
	private List<BundleObject> m_bundleList = new List<BundleObject>();
	public List<BundleObject> BundleList { get {return m_bundleList;} }
	
	/// <summary>
	/// Server time of the last successful bundle fetch; it is also the time passed to
	/// CheckAllBundlesTrigger after that fetch.
	/// </summary>
	public long m_bundleLastUpdateTime;

	public bool m_eventTriggeredBundleAvailable = false;
	
	private bool m_isGettingEventBundleData = false;
	/// <summary>
	/// True from the start of a network bundle request until its response is handled, whether that
	/// response succeeds or fails.
	/// </summary>
	public bool IsGettingEventBundleData{ get {return m_isGettingEventBundleData;} }

	
	/// <summary>
	/// Only the most recent GetBundleData callback is kept; it runs once on a successful response
	/// and is then cleared.
	/// </summary>
	public GalnovoAction m_getBundleCallback;

	void Awake()
	{
		m_hud_service = Service.Get<HUDService>();
		
		LoadDefaultBundlesIntoList();
	}
	
	#region purchase
	 
	public static GalnovoAction OnIAPListOpen;
	public static GalnovoAction OnServiceClose;
	
	// ---------------------------------------------
	// insufficient diamonds in battle
	// ---------------------------------------------
	public void onInsufficientDiamondsInBattle (int required, GalnovoAction OnCloseCallback, bool purchaseForHeroPower, int heroPowerKey, bool purchaseForContinue)
	{
		int current = GameUtility.GetGamePlayer().premium_currency;
		// Shortfall shown in the message, e.g. required 5 with 2 owned gives 3.
		int lackOf = required - current;
		Service.Get<PopupService>().ShowGeneralPopup(
			Text.Get("POPUP_SHOP_INSUFFICIENT_PREMIUM_CURRENCY_TITLE"), 
			string.Format(Text.Get("POPUP_SHOP_INSUFFICIENT_PREMIUM_CURRENCY_DESCRIPTION"), lackOf),
			ErrorType.OtherErrors,
			Text.Get("BUTTON_OK"),
			new GalnovoAction(delegate(object[] action){
				// Clears every popup, including the battle screen's own confirmation, before
				// opening the store flow.
				Service.Get<PopupService>().CloseAllPopups ();
				if (!AppstoreManager.CanMakePurchase())
				{
					if (purchaseForHeroPower)
					{
						// Only the hero-power path passes the close callback on, so the battle
						// caller is told the flow ended.
						Service.Get<PopupService>().ShowIAPUnavailable(OnCloseCallback);
					}
					else
					{
						Service.Get<PopupService>().ShowIAPUnavailable();
					}
					return;
				}
				// Set before either popup opens so the IAP popup can run it on close; if neither
				// purchase flag is set, no popup opens but the callback stays assigned.
				ShopBuyIAPPopupHandler.closeCallback = OnCloseCallback;
				if (purchaseForHeroPower)
				{
					Service.Get<PopupService>().ShowShopBuyIAPPopupForHeroPower(heroPowerKey);
				}
				else if (purchaseForContinue)
				{
					Service.Get<PopupService>().ShowShopBuyIAPPopupForContinue();
				}
				return;
			}),
			Text.Get("BUTTON_CANCEL"),
			new GalnovoAction(delegate (object[] action) {
				Service.Get<PopupService>().CloseAllPopups ();
				// Cancelling a continue purchase does not run the close callback; only hero-power
				// purchases do.
				if (OnCloseCallback != null && purchaseForHeroPower){
					OnCloseCallback.InvokeEvent();
				}
				return;
			})
		);
	} // onInsufficientDiamondsInBattle

	// ---------------------------------------------
	// insufficient diamonds
	// ---------------------------------------------
	public void OnInsufficientDiamonds (int required)
	{
		int current = GameUtility.GetGamePlayer().premium_currency;
		int lackOf = required - current;
		Service.Get<PopupService>().ShowGeneralPopup(
			Text.Get("POPUP_SHOP_INSUFFICIENT_PREMIUM_CURRENCY_TITLE"), 
			string.Format(Text.Get("POPUP_SHOP_INSUFFICIENT_PREMIUM_CURRENCY_DESCRIPTION"), lackOf),
			ErrorType.OtherErrors,
			Text.Get("BUTTON_OK"),
			new GalnovoAction(delegate(object[] action){
				ClosePopup();
				if (!AppstoreManager.CanMakePurchase())
				{
					Service.Get<PopupService>().ShowIAPUnavailable();
					return;
				}
				// OnIAPListOpen is invoked before the shop opens, so listeners can switch the shop
				// to the IAP list first.
				SwitchToIAPList();
				Service.Get<HUDService>().TriggerShop();
				return;
			}),
			Text.Get("BUTTON_CANCEL"),
			new GalnovoAction(delegate (object[] action) {
				ClosePopup();
				return;
			})
		);
	} // OnInsufficientDiamonds


	// ---------------------------------------------
	// show energy restore dialog
	// ---------------------------------------------
	public void OnShopButtonEnergy(string title = "")
	{
		// Arguments are type, quantity, cost, title, then the cancel action and the confirm
		// action; energy shows quantity 0 because it refills to maximum.
		Service.Get<PopupService>().ShowShopConfirmationPopup(
			ShopConfirmationType.Energy,
			0,
			1,
			title, 
			new GalnovoAction(delegate(object[] action){
				ClosePopup();
				return;
			}),
			new GalnovoAction(delegate(object[] action){
				PurchaseRestoreEnergy();
				return;
			})
		);
	} // OnShopButtonEnergy
	
	// ---------------------------------------------
	// show unit inventory increase dialog
	// ---------------------------------------------
	public void ShopButtonIncreaseUnitInventoryCapacity(string title = "")
	{
		// Shows 5 slots for 1 premium currency, the same amounts PurchaseUnitInventoryCapacity
		// applies.
		Service.Get<PopupService>().ShowShopConfirmationPopup(
			ShopConfirmationType.InventoryCapacity,
			5,
			1,
			title, 
			new GalnovoAction(delegate(object[] action){
				ClosePopup();
				return;
			}),
			new GalnovoAction(delegate(object[] action){
				PurchaseUnitInventoryCapacity();
				return;
			})
		);
	} // ShopButtonIncreaseUnitInventoryCapacity

	// ---------------------------------------------
	// show friend list increase dialog
	// ---------------------------------------------
	public void ShopButtonIncreaseFriendCapacity(string title = "")
	{
		// Shows 5 friend slots for 1 premium currency, the same amounts PurchaseFriendCapacity
		// applies.
		Service.Get<PopupService>().ShowShopConfirmationPopup(
			ShopConfirmationType.FriendCapacity,
			5,
			1,
			title, 
			new GalnovoAction(delegate(object[] action){
				ClosePopup();
				return;
			}),
			new GalnovoAction(delegate(object[] action){
				PurchaseFriendCapacity();
				return;
			})
		);
	} // ShopButtonIncreaseFriendCapacity

	/// <summary>
	/// The cost argument is only displayed; the amount actually charged is looked up from the price
	/// list by quantity in PurchaseHeroPower.
	/// </summary>
	public void ShopButtonHeroPower (int quantity, int cost, string title = "",
		HeroPowerScrollPanelLocation location = HeroPowerScrollPanelLocation.NONE, 
		GalnovoAction OnPurchaseCallback = null, GalnovoAction OnCancelCallback = null, GalnovoAction OnCloseCallback = null)
	{
		Service.Get<PopupService>().ShowShopConfirmationPopup(
			ShopConfirmationType.HeroPower, 
			quantity, 
			cost, 
			title, 
			new GalnovoAction(delegate(object[] action){
			ClosePopup();
			if (OnCancelCallback != null)
				OnCancelCallback.InvokeEvent();
			return;
		}),
		new GalnovoAction(delegate(object[] action){
			// The confirmation is closed here because PurchaseHeroPower does not close it itself.
			ClosePopup();
			PurchaseHeroPower(quantity, location, OnPurchaseCallback, OnCloseCallback);
			return;
		})
		);
	} // ShopButtonHeroPower
	#endregion purchase
	
	#region action
	// ---------------------------------------------
	// purchase friend capacity
	// ---------------------------------------------
	private void PurchaseFriendCapacity()
	{
		// Closes the confirmation popup before any result popup is shown.
		Service.Get<PopupService>().CloseTopestPopup();
		GamePlayer player = GameUtility.GetGamePlayer();
		// Once the total friend cap is 25 or more, no further purchase is allowed and no currency
		// is spent.
		if (player.GetTotalFriendCapacityCap() >= 25)
		{
			Service.Get<PopupService>().ShowGeneralPopup(
				Text.Get("POPUP_SHOP_PURCHASE_FRIEND_CAPACITY_FAIL_TITLE"),
				Text.Get("POPUP_SHOP_PURCHASE_FRIEND_CAPACITY_FAIL_DESCRIPTION"),
				ErrorType.OtherErrors,
				Text.Get("BUTTON_OK"),
				new GalnovoAction(delegate(object[] action){
					Service.Get<PopupService>().CloseTopestPopup();
					return;
				})
			);
			return;
		}

		if (!player.isEnoughPremiumCurrency(1))
		{
			OnInsufficientDiamonds(1);
			return;
		}

		player.premium_currency -= 1;
		player.friend_capacity_purchased += 5;
		// Marks the player as changed so the new values get saved.
		player.IsDirty = true;
	
		AnalyticsManager.trackResourceSpending (TrackingConstants.SPEND_EVENT.EXTEND_FRIEND_LIST, 
		TrackingConstants.RESOURCE_TYPE.PREMIUM_CURRENCY, 1, 
		"friend_capacity", 5);
		m_hud_service.RefreshHUD ();
		Service.Get<PopupService>().ShowShopSuccessPopup(
			ShopConfirmationType.FriendCapacity,
			5,
			new GalnovoAction(delegate(object[] action){
				ClosePopup();
				return;
			})
		);
	} // PurchaseFriendCapacity
	
	// ---------------------------------------------
	// purchase unit inventory capacity
	// ---------------------------------------------
	private void PurchaseUnitInventoryCapacity()
	{
		Service.Get<PopupService>().CloseTopestPopup();
		GamePlayer player = GameUtility.GetGamePlayer();
		// Once the total inventory cap is 500 or more, the purchase is refused before the currency
		// check.
		if (player.GetTotalUnitInventoryCapacityCap() >= 500)
		{
			Service.Get<PopupService>().ShowGeneralPopup(
				Text.Get("POPUP_SHOP_PURCHASE_UNIT_INVENTORY_CAPACITY_FAIL_TITLE"),
				Text.Get("POPUP_SHOP_PURCHASE_UNIT_INVENTORY_CAPACITY_FAIL_DESCRIPTION"),
				ErrorType.OtherErrors,
				Text.Get("BUTTON_OK"),
				new GalnovoAction(delegate(object[] action){
					ClosePopup();
					return;
				})
			);
			return;
		}
		if (!player.isEnoughPremiumCurrency(1))
		{
			OnInsufficientDiamonds(1);
			return;
		}

		player.premium_currency -= 1;
		player.unit_inventory_capacity_purchased += 5;
		player.IsDirty = true;
	
		AnalyticsManager.trackResourceSpending (TrackingConstants.SPEND_EVENT.EXTEND_UNIT_INVENTORY, 
		TrackingConstants.RESOURCE_TYPE.PREMIUM_CURRENCY, 1, 
		"inventory_capacity", 5);
		m_hud_service.RefreshHUD ();
		// OnServiceClose is fired once and then cleared, so a listener must register again for the
		// next purchase.
		if (OnServiceClose != null){
			OnServiceClose.InvokeEvent();
			OnServiceClose = null;
		}
		Service.Get<PopupService>().ShowShopSuccessPopup(
			ShopConfirmationType.InventoryCapacity,
			5,
			new GalnovoAction(delegate(object[] action){
				ClosePopup();
				return;
			})
		);
	}
	
	// ---------------------------------------------
	// purchase stamina
	// ---------------------------------------------
	private void PurchaseRestoreEnergy()
	{
		Service.Get<PopupService>().CloseTopestPopup();
		GamePlayer player = GameUtility.GetGamePlayer();
		// Refuses the purchase when energy is already at maximum, so currency is not spent for
		// nothing.
		if (player.GetEnergy() >= player.GetMaxEnergy())
		{
			Service.Get<PopupService>().ShowGeneralPopup(
				Text.Get("POPUP_SHOP_RESTORE_ENERGY_FAIL_TITLE"),
				Text.Get("POPUP_SHOP_RESTORE_ENERGY_FAIL_DESCRIPTION"),
				ErrorType.OtherErrors,
				Text.Get("BUTTON_OK"),
				new GalnovoAction(delegate(object[] action){
					ClosePopup();
					return;
				})
			);
			return;
		}

		if (!player.isEnoughPremiumCurrency(1))
		{
			OnInsufficientDiamonds(1);
			return;
		}

		// Captured before the refill so analytics records the energy actually gained, e.g. 12 of
		// 60 reports 48.
		int oldValue = player.GetEnergy();
		player.premium_currency -= 1;
		player.RefillEnergyToMax();
		AnalyticsManager.trackResourceSpending (TrackingConstants.SPEND_EVENT.RESTORE_STAMINA, 
				TrackingConstants.RESOURCE_TYPE.PREMIUM_CURRENCY, 1, 
				"restore_energy", player.GetEnergy() - oldValue);
		m_hud_service.RefreshHUD ();
		Service.Get<PopupService>().ShowShopSuccessPopup(
			ShopConfirmationType.Energy,
			0, 
			new GalnovoAction(delegate(object[] action){
				ClosePopup();
				return;
			})
		);
	} // PurchaseRestoreEnergy
	
	// ---------------------------------------------
	// purchase hero power
	// ---------------------------------------------
	private void PurchaseHeroPower(int quantity, HeroPowerScrollPanelLocation location, GalnovoAction OnPurchaseCallback = null, GalnovoAction OnCloseCallback = null)
	{
		GamePlayer player = GameUtility.GetGamePlayer();
		int cost;
		// The price is chosen by quantity; a quantity missing from the list shows a failure popup
		// and charges nothing.
		if (!BH6Constants.SHOP_HERO_POWER_PRICE_LIST.TryGetValue(quantity, out cost))
		{
			Service.Get<PopupService>().ShowGeneralPopup(
				Text.Get("POPUP_SHOP_BUY_HERO_POWER_FAIL_TITLE"),
				Text.Get("POPUP_SHOP_BUY_HERO_POWER_FAIL_DESCRIPTION"),
				ErrorType.OtherErrors,
				Text.Get("BUTTON_OK"),
				new GalnovoAction(delegate(object[] action){
					ClosePopup();
					return;
				})
			);
			return;
		}

		if (!player.isEnoughPremiumCurrency(cost))
		{
			// Outside battle the general shop flow is used; in battle the battle flow is used,
			// with quantity passed as the hero power key.
			if (location == HeroPowerScrollPanelLocation.NONE)
				OnInsufficientDiamonds(cost);
			else
				onInsufficientDiamondsInBattle(cost, OnCloseCallback, true, quantity, false);
			return;
		}

		player.premium_currency -= cost;
		player.AddHeroPower(quantity);
	

		AnalyticsManager.trackResourceSpending (TrackingConstants.SPEND_EVENT.HERO_POWER_UP_PURCHASE, 
				TrackingConstants.RESOURCE_TYPE.PREMIUM_CURRENCY, cost, 
				"hero_power_purchase", quantity);
		m_hud_service.RefreshHUD ();
		// The purchase callback runs before the close callback, and the success popup is shown
		// after both.
		if (OnPurchaseCallback != null)
			OnPurchaseCallback.InvokeEvent();
		if (OnCloseCallback != null){
			OnCloseCallback.InvokeEvent();
			ClosePopup();
		}
		Service.Get<PopupService>().ShowShopSuccessPopup(
			ShopConfirmationType.HeroPower,
			quantity,
			new GalnovoAction(delegate(object[] action){
				ClosePopup();
				return;
			})
		);
	} // PurchaseHeroPower
	#endregion action	
	
	#region helper
	private void ClosePopup()
	{
		Service.Get<PopupService>().CloseTopestPopup();
	} // ClosePopup
	
	// ---------------------------------------------
	// switch to IAPListPopup from buying premium currency
	// ---------------------------------------------
	private void SwitchToIAPList()
	{
		OnIAPListOpen.InvokeEvent ();
	} // SwitchToIAPList

		/// <summary>
		/// Seeds the list with two built-in normal bundles, ids 1 and 2, so the shop has content
		/// before any server data arrives.
		/// </summary>
		private void LoadDefaultBundlesIntoList ()
		{
			string normalBundleBH0001 = @"{""purchase_limit"":0,""item_coins"":50000,""item_hero_power"":3,""_description"":""NORMAL_BUNDLE_DESC_0001"",""price"":3,""item_energy"":50,""_name"":""NORMAL_BUNDLE_NAME_0001"",""item_social_currency"":500,""bundle_id"":1,""_id"":2,""type"":0}";
			string normalBundleBH0002 = @"{""purchase_limit"":0,""item_coins"":200000,""item_hero_power"":10,""_description"":""NORMAL_BUNDLE_DESC_0002"",""price"":10,""item_energy"":200,""_name"":""NORMAL_BUNDLE_NAME_0002"",""item_social_currency"":2000,""bundle_id"":2,""_id"":1,""type"":0}"; 

			LoadBundleIntoList(normalBundleBH0001);
			LoadBundleIntoList(normalBundleBH0002);
		}
			
		private void LoadBundleIntoList(string bundleData)
		{
			BundleObject loadedBundleObject = JsonReader.Deserialize<BundleObject>(bundleData);
			LoadBundleObjectIntoString(loadedBundleObject);
		}
		
		/// <summary>
		/// Adds a bundle only when no bundle with the same BundleID is listed and it is neither
		/// expired nor over its purchase limit; the first copy of an id wins.
		/// </summary>
		public void LoadBundleObjectIntoString(BundleObject newBundle)
		{
			bool bundleSameAsExist = false;
			foreach (BundleObject bundle in m_bundleList)
			{
				if (bundle.BundleID == newBundle.BundleID)
				{
					bundleSameAsExist = true;
					break;
				}
			}
			
			if (!bundleSameAsExist)
			{
				if (newBundle.IsExpire() == false)
				{
					if (newBundle.IsOverPurchaseLimit() == false)
					{
						// Event bundles are inserted at index 0, so they come first in reverse
						// load order: permanent A, B then events E1, E2 give E2, E1, A, B.
						if (newBundle.IsEvent)
						{
							if(newBundle.IsEventTriggered)
							{						
								//Check ending time
								
								long cachedCurrentGetBundleTime = Convert.ToInt64(EvbeDorUtilities.GetCurrentTime());
									
								// An event-triggered bundle whose trigger window has already
								// passed is dropped; event bundles without a trigger skip this
								// check.
								if( (newBundle.IsTriggerDurationOver(cachedCurrentGetBundleTime)) == false )
								{
									m_bundleList.Insert(0, newBundle);
								}
							}
							else
							{
								m_bundleList.Insert(0, newBundle);
							}
						}
						else
						{
							m_bundleList.Add(newBundle);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Removes bundles that are expired, over their purchase limit or past their trigger
		/// window, all judged against a single current time.
		/// </summary>
		public void FilterBundleInList()
		{			
			long cachedCurrentGetBundleTime = Convert.ToInt64(EvbeDorUtilities.GetCurrentTime());
			for(int i = 0 ; i < m_bundleList.Count ; i++)
			{
				BundleObject bundle = m_bundleList[i];
				if (bundle.IsExpire() || bundle.IsOverPurchaseLimit() || bundle.IsTriggerDurationOver(cachedCurrentGetBundleTime))
				{
					BundleList.RemoveAt(i);
					// Steps back after removal so the element that moved into slot i is checked:
					// removing index 0 from X, Y makes i -1, then 0, so Y is still checked.
					i--;
				}
			}
		}
		
		
		/// <summary>
		/// Activates, at serverTime, each event-triggered bundle whose trigger condition is met,
		/// then sets the HUD's new-event-bundle marker and the public flag to whether any activated
		/// in this pass.
		/// </summary>
		public void CheckAllBundlesTrigger(long serverTime, GalnovoAction callback = null)
		{
			bool newEventTriggeredBundleExist = false;
			GamePlayer gp = GameUtility.GetGamePlayer();
			foreach (BundleObject bundle in BundleList)
			{
				if(bundle.IsEventTriggered)
				{
					if(bundle.CheckIsTriggerConditionFulfilled())
					{
						bundle.ActivateTrigger(serverTime);
						newEventTriggeredBundleExist = true;
					}
				}
			}
			
			if(newEventTriggeredBundleExist)
			{
				EvbeDor.Service.Get<HUDService>().EnableNewEventBundleObject(true);
				m_eventTriggeredBundleAvailable = true;
			}
			else
			{
				EvbeDor.Service.Get<HUDService>().EnableNewEventBundleObject(false);
				m_eventTriggeredBundleAvailable = false;
			}
			
			// The callback runs whether or not any bundle was activated.
			if(callback != null) callback.InvokeEvent();
		}
		
	    /// <summary>
	    /// True when the list has no bundles or none is still purchasable by expiry, purchase limit
	    /// and trigger window; unlike FilterBundleInList, nothing is removed.
	    /// </summary>
	    public bool IsBundleListEmpty()
		{
			if (m_bundleList.Count == 0)
			{
				return true;
			}

			long cachedCurrentGetBundleTime = Convert.ToInt64(EvbeDorUtilities.GetCurrentTime());
			
			foreach (BundleObject bundle in m_bundleList)
			{
				if( bundle.IsExpire() == false && bundle.IsOverPurchaseLimit() == false && bundle.IsTriggerDurationOver(cachedCurrentGetBundleTime) == false)
				{
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Uses the same purchasability checks as IsBundleListEmpty, restricted to event bundles.
		/// </summary>
		public bool IsEventBundleExist()
		{
			long cachedCurrentGetBundleTime = Convert.ToInt64(EvbeDorUtilities.GetCurrentTime());
			
			foreach (BundleObject bundle in m_bundleList)
			{
				if(bundle.IsEvent)
				{
					if( bundle.IsExpire() == false && bundle.IsOverPurchaseLimit() == false && bundle.IsTriggerDurationOver(cachedCurrentGetBundleTime) == false)
					{
						return true;
					}
				}
			}
			return false;
		}


		public void GetBundleData(GalnovoAction callback = null)
		{
			// Without a network connection it returns at once: the flag stays unchanged and the
			// callback is neither stored nor run.
			if(EvbeDorUtilities.IsNetworkNotAvailable ()) return;
			m_isGettingEventBundleData = true;
			m_getBundleCallback = callback;
			Service.Get<ServerService>().GetBundleData(0, new GalnovoAction(OnGetBundleDataResponse));
			
		}
		
		public void OnGetBundleDataResponse(object[] param)
		{
			HttpResponse response = param[0] as HttpResponse;
			// On failure the list and the stored callback are left as they are; only the
			// in-progress flag is reset.
			if(response.IsSuccess())
			{
				m_bundleLastUpdateTime = response.Time();
				
				//Clear list
				string decodedJsonResponse = response.GetDecodedResponse();
				Debug.Log(decodedJsonResponse);
				// Clearing drops the built-in defaults and all earlier bundles, so after a fetch
				// the list holds only server bundles that pass the load checks.
				m_bundleList.Clear();
				
				UpdatePermanentBundleResponse permanentData = JsonReader.Deserialize<UpdatePermanentBundleResponse>(decodedJsonResponse);
				
				if(permanentData.permanent_bundle != null)
				{
					foreach(BundleObject bl in permanentData.permanent_bundle)
					{
						LoadBundleObjectIntoString(bl);
					} //foreach(BundleObject bl in permanentData.permanent_bundle)
				} //if(permanentData.permanent_bundle != null)
				
				// Permanent bundles are loaded before event bundles, which keeps event bundles at
				// the front of the list.
				UpdateEventBundleResponse eventData = JsonReader.Deserialize<UpdateEventBundleResponse>(decodedJsonResponse);
				
				if(eventData.event_bundle != null)
				{
					foreach(BundleObject bl in eventData.event_bundle)
					{
						LoadBundleObjectIntoString(bl);
					} //foreach(BundleObject bl in eventData.event_bundle)
				} //if(eventData.event_bundle != null)
				
				// Triggers are checked against the server's response time, not the device clock.
				CheckAllBundlesTrigger(m_bundleLastUpdateTime, null);
				
				
				if (m_getBundleCallback != null)
				{
					m_getBundleCallback.InvokeEvent();
					m_getBundleCallback = null;
				}//if (m_getBundleCallback != null)
			} //if(response.IsSuccess()) 
			m_isGettingEventBundleData = false;
		}
		
		/// <summary>
		/// Checks run in order: expiry, purchase limit, then trigger state; each failure passes the
		/// bundle and a failure type to failureCallback and charges nothing.
		/// </summary>
		public void PurchaseBundle(BundleObject bundleObject, long currentTime = 0, GalnovoAction successCallback = null, GalnovoAction failureCallback = null)
		{
			GamePlayer gp = GameUtility.GetGamePlayer();
			if (bundleObject.IsExpire())
			{
				if (failureCallback != null)
					failureCallback.InvokeEvent(new object[] {bundleObject, ShopPurchaseFailureType.ItemExpired});
				
				return;
			}
			
			if (bundleObject.IsOverPurchaseLimit())
			{
				if (failureCallback != null)
					failureCallback.InvokeEvent(new object[] {bundleObject, ShopPurchaseFailureType.OverPurchaseLimit});
				return;
			}
			
			if(bundleObject.IsEventTriggered)
			{
				if(bundleObject.CheckIsTriggerConditionFulfilled())
				{
					// currentTime, which defaults to 0, is used for this trigger check and for the
					// promotion check below.
					if(bundleObject.IsTriggerDurationOver(currentTime))
					{
						if (failureCallback != null)
					failureCallback.InvokeEvent(new object[] {bundleObject, ShopPurchaseFailureType.EventTriggeredOverDue});
						return;
					}
				}
				else
				{
					if (failureCallback != null)
						failureCallback.InvokeEvent(new object[] {bundleObject, ShopPurchaseFailureType.EventTriggeredConditionNotFulfilled});
					return;
				}
			}
			
			int purchasePrice = 0;
			// Only event bundles can use the promotion price, and only while IsOnPromotion holds
			// at currentTime.
			if(bundleObject.IsEvent)
			{
				if(bundleObject.IsOnPromotion(currentTime))
				{
					purchasePrice = bundleObject.PromoCost;
				}
				else
				{
					purchasePrice = bundleObject.Cost;
				}
			}
			else
			{
				purchasePrice = bundleObject.Cost;
			}
			
			if(gp.isEnoughPremiumCurrency(purchasePrice))
			{
				gp.DeductPremiumCurrency(purchasePrice);
				
				bundleObject.PurchaseBundle();
				AnalyticsManager.trackResourceSpending (TrackingConstants.SPEND_EVENT.BUNDLE, 
				TrackingConstants.RESOURCE_TYPE.PREMIUM_CURRENCY, purchasePrice, 
				"bundle_" + bundleObject.BundleID, 1);
				// Bundles that the purchase made over-limit are removed, then triggers and the HUD
				// marker are re-evaluated at currentTime.
				FilterBundleInList();
				CheckAllBundlesTrigger(currentTime);
				
				if (successCallback != null)
				{
					successCallback.InvokeEvent(new object[] {bundleObject});
				}
			}
			else
			{
				if (failureCallback != null)
					failureCallback.InvokeEvent(new object[] {bundleObject, ShopPurchaseFailureType.NotEnoughPremiumCurrency});
				return;
			}
		}
	#endregion helper
} // ShopService
