/*
 * Checks that the game's analytics calls reach two places: the SDK's recorded event list and the
 * analytics file in the test's data folder. Each test first clears the shared SDK list so that
 * only its own calls show there. The first test runs with a started game and a player key, and
 * checks both the SDK parameters and the last four file lines. The second test deletes the key
 * first and checks that the file alone gets the events, with view counts kept per location.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cytera.DMOAnalytics;
using EvbeDor;
using EvbeDor.Analytics;
using Xunit;

public class AnalyticsTests : GameTest
{
	/// <summary>
	/// Static and shared by every test, so each test clears it before its calls.
	/// </summary>
	static List<DMOAnalytics.AnalyticsEvent> Sdk
	{
		get { return DMOAnalytics.SharedAnalytics.RecordedEvents; }
	}

	// The lines of the analytics file that this test's data folder holds.
	static List<Dictionary<string, object>> FileEvents()
	{
		// Assert.Single fails unless the folder holds exactly one file.
		string[] files = Directory.GetFiles(LocalPath.AnalyticsPath);
		Assert.Single(files);
		// Each line of the file is one JSON object, read into a dictionary by itself.
		return File.ReadAllLines(files[0]).Select(l => JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(l)).ToList();
	}

	[Fact]
	public void ASpendAnEarnAScreenViewAndALevelReachTheFileAndTheSdkWithTheirValues()
	{
		StartGame();
		// Cleared after StartGame so events from starting the game are not in the list; the file
		// keeps them, which is why only its last four lines are compared below.
		Sdk.Clear();
		string key = EvbeDorUtilities.getPlayerKey();
		uint level = Service.Get<QuestService>().GetLatestCompleteLevel().NodeId;

		AnalyticsManager.trackResourceSpending(TrackingConstants.SPEND_EVENT.RESTORE_STAMINA, TrackingConstants.RESOURCE_TYPE.PREMIUM_CURRENCY, 1, "restore_energy", 20);
		AnalyticsManager.trackResourceEarning(TrackingConstants.EARN_EVENT.MISSION_LOG, TrackingConstants.RESOURCE_TYPE.GOLD, 150);
		AnalyticsManager.trackViewCount("SOCIAL_PAGE");
		// This call reaches the file as player_level but adds no SDK event, as the three expected
		// names show.
		AnalyticsManager.trackPlayerLevel(1, 2, 120);

		Assert.Equal(new[] { "in_app_currency_action", "in_app_currency_action", "page_view" }, Sdk.Select(e => e.name));
		Dictionary<string, object> spend = Sdk[0].parameters;
		Assert.Equal(key, spend["player_id"]);
		// A spend of 1 shows as -1: spending gives a negative amount, while the earn of 150 below
		// stays positive.
		Assert.Equal(-1, spend["amount"]);
		// The SDK names the premium currency "prisms" and gold "coins".
		Assert.Equal("prisms", spend["currency"]);
		Assert.Equal(Player.premium_currency, spend["balance"]);
		Assert.Equal("RESTORE_STAMINA", spend["context"]);
		Assert.Equal(20, ((Dictionary<string, object>)spend["item"])["item_count"]);
		Assert.Equal(level, spend["level"]);
		Dictionary<string, object> earn = Sdk[1].parameters;
		Assert.Equal(150, earn["amount"]);
		Assert.Equal("coins", earn["currency"]);
		Assert.Equal(Player.resources["resource1"], earn["balance"]);
		Assert.Equal("earn", earn["type"]);
		Assert.Equal("SOCIAL_PAGE", Sdk[2].parameters["location"]);

		// The framework's tracker has no earn event; the others arrive in order, with the player key.
		List<Dictionary<string, object>> lines = FileEvents();
		// Skip(lines.Count - 4) keeps only the last four lines; the login line comes before the
		// tracked events.
		Assert.Equal(new[] { "login", "resource_spending", "view", "player_level" }, lines.Select(l => (string)l["event"]).Skip(lines.Count - 4));
		Dictionary<string, object> spent = lines[lines.Count - 3];
		Assert.Equal(key, spent["player_key"]);
		Assert.Equal("RESTORE_STAMINA", spent["spend_event"]);
		Assert.Equal("PREMIUM_CURRENCY", spent["resource"]);
		// Convert.ToInt64 lets the check pass whichever integer type the JSON reader gives back.
		Assert.Equal(1L, Convert.ToInt64(spent["amount"]));
		Assert.Equal("SOCIAL_PAGE", lines[lines.Count - 2]["location"]);
		Dictionary<string, object> levelUp = lines[lines.Count - 1];
		Assert.Equal(2L, Convert.ToInt64(levelUp["level"]));
		Assert.Equal(120L, Convert.ToInt64(levelUp["exp_gained"]));
	}

	[Fact]
	public void WithoutAPlayerKeyOnlyTheFileHearsOfItAndViewsAreCountedPerLocation()
	{
		UtilityBinding.deletePlayerKey();
		Sdk.Clear();

		// Without StartGame, the file holds only this test's lines, so the whole list is compared
		// below.
		AnalyticsManager.trackResourceSpending(TrackingConstants.SPEND_EVENT.ENHANCE_UNIT, TrackingConstants.RESOURCE_TYPE.GOLD, 300, "", 0);
		AnalyticsManager.trackViewCount("TEAM_PAGE");
		AnalyticsManager.trackViewCount("BOTS_PAGE");
		AnalyticsManager.trackViewCount("TEAM_PAGE");
		AnalyticsManager.trackNavigate("BOTTOM_HUD_TEAM", "QuestTab", "TeamTab");

		Assert.Empty(Sdk);
		List<Dictionary<string, object>> lines = FileEvents();
		Assert.Equal(new[] { "resource_spending", "view", "view", "view" }, lines.Select(l => (string)l["event"]));
		// With the key deleted, player_key is written as an empty string, not left out.
		Assert.Equal("", lines[0]["player_key"]);
		Assert.Equal(300L, Convert.ToInt64(lines[0]["amount"]));
		// The count is per location: the BOTS_PAGE view in between does not raise TEAM_PAGE's
		// count, so if the first TEAM_PAGE line says 1, the second says 2.
		long team = Convert.ToInt64(lines[1]["count"]);
		Assert.Equal(team + 1, Convert.ToInt64(lines[3]["count"]));
		Assert.Equal("BOTS_PAGE", lines[2]["location"]);
	}
}
