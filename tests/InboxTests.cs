/*
 * Drives the inbox screens for a logged-in player: loading the inbox from the server, opening a
 * message so it is read, claiming its gift only once, and the daily login reward that arrives as a
 * player message, along with the thirty-day calendar of its popup. Reads and claims go first into
 * update lists on the player. The tests wait for those lists to empty and then load the inbox
 * again, so the checks that follow show what the server kept.
 */
using System.Collections.Generic;
using EvbeDor;
using UnityEngine;
using Xunit;

public class InboxTests : ScreenTest
{
	/// <summary>
	/// Gets the service on each use instead of keeping it in a field.
	/// </summary>
	InboxService Inbox { get { return Service.Get<InboxService>(); } }

	/// <summary>
	/// Asks the service for the inbox and steps the engine until its callback runs; the callback's
	/// argument is not checked, so this only shows that the call came back.
	/// </summary>
	void Load()
	{
		bool loaded = false;
		Inbox.GetInboxData(param => loaded = true);
		Until(() => loaded);
	}

	// The inbox page with its mail row template and its details page, whose eight reward slots
	// each hold an icon and a "Label".
	InboxScene BuildInbox(out InboxDetails details)
	{
		details = Build<InboxDetails>("Details");
		details.m_scrollPanel.AddComponent<UIPanel>();
		details.m_scrollPanel.AddComponent<UIDraggablePanel>();
		details.m_rewardObjectList = new List<GameObject>();
		for (int i = 0; i < 8; i++)
		{
			GameObject slot = new GameObject("Reward");
			slot.transform.parent = details.m_rewardContainer.transform;
			Make<UITexture>("Icon").transform.parent = slot.transform;
			// The children have to be named "Icon" and "Label" because the test finds the reward
			// text with transform.Find("Label").
			Make<UILabel>("Label").transform.parent = slot.transform;
			details.m_rewardObjectList.Add(slot);
		}
		// The mail row template and the details page are handed to the scene as its m_itemTemplate
		// and m_details fields before it starts.
		return Build<InboxScene>("Inbox", "m_itemTemplate", Build<InboxObjectScript>("Mail"), "m_details", details);
	}

	[Fact]
	public void AMessageOpensReadAndItsGiftIsClaimedOnce()
	{
		StartScreens();
		GamePlayer p = Player;
		Load();
		InboxDetails details;
		InboxScene scene = BuildInbox(out details);
		// After one frame a mail row is under m_listContainer; the first one found is taken as the
		// welcome message, the only unread one, since the unread count is 1.
		EngineLoop.Step(Frame);
		InboxObjectScript row = Get<GameObject>(scene, "m_listContainer").GetComponentInChildren<InboxObjectScript>();
		InboxObject welcome = row.m_inboxObject;
		Assert.False(welcome.IsRead());
		Assert.Equal(1, Inbox.GetUnreadInboxCount());

		EngineLoop.Step(Frame);
		row.m_detailButton.SendMessage("OnClick");
		// Opening the message marks it read on the client at once, without waiting for the server.
		Assert.True(welcome.IsRead());
		Assert.True(details.gameObject.activeSelf);
		Assert.Equal(welcome.Title, details.m_titleLabel.text);
		// The first reward slot shows 5 and the second is hidden, so the message has a single
		// gift, which the claim below turns into 5 premium currency.
		Assert.Equal("5", details.m_rewardObjectList[0].transform.Find("Label").GetComponent<UILabel>().text);
		Assert.False(details.m_rewardObjectList[1].activeSelf);

		details.m_claimButton.SendMessage("OnClick");
		Assert.Equal(5, p.premium_currency);
		Assert.True(details.m_rewardClaimedLabel.gameObject.activeSelf);
		Assert.False(details.m_claimButton.activeSelf);
		// The button is inactive now, so the second claim calls the click handler directly;
		// premium currency stays at 5.
		UntilPopup(() => Call(details, "OnClaimRewardsButtonClicked", details.m_claimButton));
		Assert.Equal(5, p.premium_currency);

		// The server has the read and the claim: the inbox loaded afresh says so.
		Until(() => p.inboxBroadcastClaimedServerUpdateList.Count == 0 && p.inboxBroadcastReadServerUpdateList.Count == 0);
		// Loading again replaces the client's objects, so the read and claimed flags checked below
		// come from the server.
		Load();
		Assert.True(Inbox.GetInboxObject(true, welcome.MessageID).read);
		Assert.True(Inbox.GetInboxObject(true, welcome.MessageID).claimed);
	}

	// The server gives the reward of the day as a player message; the popup shows the game's
	// thirty-day table with the day reached.
	[Fact]
	public void TheDailyLoginRewardOfTheDayArrivesOnceADay()
	{
		StartScreens();
		GamePlayer p = Player;
		p.hasCompletedGachaTutorial = true;
		Service.Get<TutorialService>().CurrentTutorialStep = TutorialService.TUTORIALSTEP.GACHA_COMPLETE;
		// InitDailyLogin takes a MonoBehaviour to run on, and a DontDestory component supplies
		// one.
		MonoBehaviour host = Make<DontDestory>("Host");

		new DailyLogin().InitDailyLogin(host);
		// The server's reply is seen only through the logged line that contains "Daily login
		// json", so the test waits for that line and reads login_day from the last one.
		Until(() => Debug.history.Exists(l => l.Contains("Daily login json")));
		Assert.Contains("\"login_day\":1", Debug.history.FindLast(l => l.Contains("Daily login json")));
		Load();
		// Day rows in daily_login_thirty_day are keyed by the day number as a string, so day 1 is
		// under "1".
		MDailyLoginReward day1 = ((MetaTable<MDailyLoginReward>)GameUtility.GetMetaManager().GetMetaTable("daily_login_thirty_day")).data["1"];
		InboxObject reward = Inbox.InboxPlayerObjectList.Find(m => m.GotReward);
		Assert.Equal(MDailyLoginReward.DailyLoginRewardType.Gold, day1.RewardType);
		Assert.Equal("gold", reward.Gift[0].type);
		Assert.Equal(day1.RewardAmount, reward.Gift[0].quantity);
		int coins = p.GetCoins();
		// Claiming adds the gift's quantity straight to the player's coins.
		reward.ClaimRewards();
		Assert.Equal(coins + day1.RewardAmount, p.GetCoins());

		// Again the same day: no reward.
		new DailyLogin().InitDailyLogin(host);
		// Two matching log lines mean the second reply has arrived.
		Until(() => Debug.history.FindAll(l => l.Contains("Daily login json")).Count == 2);
		Assert.Contains("\"can_login\":false", Debug.history.FindLast(l => l.Contains("Daily login json")));
		// The claim must reach the server first; after that the reloaded player list is empty.
		Until(() => p.inboxPlayerClaimedServerUpdateList.Count == 0);
		Load();
		Assert.Empty(Inbox.InboxPlayerObjectList);

		// The calendar of the popup: a day's claimed mark starts hidden.
		DailyRewardItem day = Build<DailyRewardItem>("Day");
		Get<GameObject>(day, "m_claimed").SetActive(false);
		DailyRewardList days = Build<DailyRewardList>("Days", "m_item", day.gameObject);
		// With day 3 reached the list makes thirty items: index 1 (day 2) shows its claimed mark
		// and index 2 (day 3) does not.
		days.CreateDailyLoginList(3);
		Assert.Equal(30, days.ItemList.Count);
		// The day label is the DL_DAY text, a space, then the day number.
		Assert.Equal(string.Format(Text.Get("DL_DAY") + " {0}", 3), Get<UILabel>(days, "m_daycount").text);
		Assert.True(Get<GameObject>(days.ItemList[1].GetComponent<DailyRewardItem>(), "m_claimed").activeSelf);
		Assert.False(Get<GameObject>(days.ItemList[2].GetComponent<DailyRewardItem>(), "m_claimed").activeSelf);
	}
}
