/*
 * Tests the social screens (player search, friend requests, the friend list's sort orders and hold
 * gesture, and the profile) against the game server named by GAME_SERVER_URL. OtherPlayer signs in
 * as a fresh guest device and makes its own calls over HTTP, so a test can check both sides of a
 * friend request: what the game shows and what the server returns to the other account. Each test
 * starts the game with StartScreens and builds its screen with Build. List controls get a clipped
 * panel and template row from ListOf, and the test then steps frames and reads Debug.history to
 * see which popups and replies the game reached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using EvbeDor;
using UnityEngine;
using Xunit;

// Another device's player, playing on the game server directly, as its own game would.
sealed class OtherPlayer
{
	/// <summary>
	/// One shared client; Send is synchronous, so each request blocks until the reply arrives.
	/// </summary>
	static readonly HttpClient s_http = new HttpClient();
	/// <summary>
	/// Paths are appended to this by plain concatenation, so the value must end where a path can
	/// follow directly.
	/// </summary>
	readonly string m_url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
	/// <summary>
	/// m_eToken decodes every call_data reply in Data; m_session goes into every Call body.
	/// </summary>
	readonly string m_session, m_eToken;
	public readonly string GameUserId, PlayerKey;

	/// <summary>
	/// The order matters: guest_login makes the account, connect uses the same device id, and
	/// m_eToken must be stored before Data decodes that same connect reply to get the player key
	/// and session token.
	/// </summary>
	public OtherPlayer()
	{
		// A new 32-hex-digit device id per instance, so each OtherPlayer is a separate account.
		string device = Guid.NewGuid().ToString("N");
		HttpResponseMessage account = s_http.Send(new HttpRequestMessage(HttpMethod.Post, m_url + "live/guest_login") { Content = new StringContent("device_id=" + device, Encoding.UTF8, "application/x-www-form-urlencoded") });
		GameUserId = (string)JsonNode.Parse(account.Content.ReadAsStream())["game_user_id"];
		JsonObject connect = Post("game/connect", new JsonObject { ["device_token"] = device });
		m_eToken = (string)connect["e_token"];
		JsonNode session = Data(connect);
		PlayerKey = (string)session["player_key"];
		m_session = (string)session["session_token"];
	}

	// A game call of this player: its call_data.
	public JsonNode Call(string path, JsonObject body)
	{
		// These overwrite any player_key or session_token the caller put in the body, which is
		// changed in place.
		body["player_key"] = PlayerKey;
		body["session_token"] = m_session;
		return Data(Post(path, body));
	}

	/// <summary>
	/// Collects the player_key of each element of the array named by list; a null body becomes an
	/// empty object, so the call carries only the credentials.
	/// </summary>
	public List<string> Keys(string path, string list, JsonObject body = null)
	{
		List<string> keys = new List<string>();
		foreach (JsonNode p in Call(path, body ?? new JsonObject())[list].AsArray())
			keys.Add((string)p["player_key"]);
		return keys;
	}

	JsonNode Data(JsonObject reply)
	{
		// A non-zero status fails the test here rather than as a parse error on the missing
		// call_data.
		Assert.Equal(0, (int)reply["status_data"]["status_no"]);
		// call_data is base64; its bytes go through GameServer.Server.Rc4 with this player's
		// e_token and are then parsed as JSON.
		return JsonNode.Parse(GameServer.Server.Rc4(m_eToken, Convert.FromBase64String((string)reply["call_data"])));
	}

	JsonObject Post(string path, JsonObject body)
	{
		// The checksum is taken over exactly the bytes sent and passed in the GB_CHECKSUM query
		// parameter.
		byte[] json = Encoding.UTF8.GetBytes(body.ToJsonString());
		HttpResponseMessage reply = s_http.Send(new HttpRequestMessage(HttpMethod.Post, m_url + path + "?&GB_CHECKSUM=" + GameServer.Server.Checksum(json)) { Content = new ByteArrayContent(json) });
		MemoryStream plain = new MemoryStream();
		// Replies are zlib-compressed and are inflated fully into memory before parsing.
		using (ZLibStream z = new ZLibStream(reply.Content.ReadAsStream(), CompressionMode.Decompress))
			z.CopyTo(plain);
		// The cast throws if the reply's top level is not a JSON object.
		return (JsonObject)JsonNode.Parse(plain.ToArray());
	}
}

public class SocialTests : ScreenTest
{
	// The list's template row, under a clipped, draggable panel, as the scene has them.
	static void ListOf<TPanel>(MonoBehaviour control) where TPanel : UIDraggablePanel
	{
		// Only the panel's y scale is non-zero; the clip range is 600 by 700 around the origin.
		GameObject panel = Get<GameObject>(control, "ListPanel");
		panel.AddComponent<UIPanel>().clipRange = new Vector4(0, 0, 600, 700);
		panel.AddComponent<TPanel>().scale = new Vector3(0, 1, 0);
		// The template row is built with Build so its own fields are filled; the control's rows
		// end up under this same panel, where tests find them by player key.
		SocialPlayerListItem item = Build<SocialPlayerListItem>("Item");
		item.transform.parent = panel.transform;
		Set(control, "ListItem", item.gameObject);
	}

	/// <summary>
	/// Counts every line in Debug.history that contains the text.
	/// </summary>
	int Count(string log)
	{
		return Debug.history.FindAll(l => l.Contains(log)).Count;
	}

	[Fact]
	public void ASearchedPlayerGetsARequestAndRequestsToThePlayerAreAcceptedOrRefused()
	{
		StartScreens();
		GamePlayer p = Player;
		string me = EvbeDorUtilities.getPlayerKey();
		OtherPlayer b = new OtherPlayer(), c = new OtherPlayer(), d = new OtherPlayer();
		SocialSearchPage page = Build<SocialSearchPage>("Search");
		EngineLoop.Step(Frame);
		Assert.Equal(p.game_user_id, page.playerKeyLabel.text);

		// The player's own id is not searched; an unknown id is not found; b's id finds b.
		page.searchField.onSubmit(p.game_user_id);
		// Submitting the player's own id leaves the search button disabled.
		Assert.False(page.searchButton.isEnabled);
		// The unknown id comes first, then b's id; the button turning enabled again marks each
		// reply as handled, so the counts below are one failure and one success.
		foreach (string id in new[] { "100000000", b.GameUserId })
		{
			page.searchField.onSubmit(id);
			Assert.True(page.searchButton.isEnabled);
			page.SearchButtonPressed();
			Until(() => page.searchButton.isEnabled);
		}
		Assert.Equal(1, Count("SearchFriendByPlayerKeyResponse failed"));
		Assert.Equal(1, Count("SearchFriendByPlayerKeyResponse success"));

		// The found popup's Add button, with the player as the page read the reply it logged: b is a
		// friend here and gets the request, which b accepts.
		SocialPlayer found = JsonFx.Json.JsonReader.Deserialize<SocialPlayer>(Debug.history.FindLast(l => l.Contains(b.PlayerKey)).Substring("Log: ".Length));
		// found is read from the last log line holding b's key, with its "Log: " prefix cut off.
		UntilPopup(() => page.AddFriend(found));
		Assert.True(p.IsFriend(b.PlayerKey));
		// The request reaches b's side through the server, so the test polls until it appears.
		Until(() => b.Keys("game/friend_requests", "friend_requests").Contains(me));
		Assert.Equal(new[] { me }, b.Keys("game/friend_update", "friends", new JsonObject { ["add_friend_key"] = new JsonArray(me) }));

		// c and d ask the player; the player's next login fetches their requests.
		c.Call("game/friend_update", new JsonObject { ["add_friend_key"] = new JsonArray(p.game_user_id) });
		d.Call("game/friend_update", new JsonObject { ["add_friend_key"] = new JsonArray(p.game_user_id) });
		Assert.Empty(p.getFriendRequests());
		Loader.InitializeGame();
		Until(() => p.getFriendRequests().Count == 2);

		FriendRequestListControl requests = Build<FriendRequestListControl>("Requests");
		ListOf<UIDraggablePanel>(requests);
		EngineLoop.Step(Frame);
		// The list's rows share the template's parent and are named by player key.
		Transform rows = Get<GameObject>(requests, "ListItem").transform.parent;
		Assert.NotNull(rows.Find(c.PlayerKey));
		Assert.NotNull(rows.Find(d.PlayerKey));

		// The accept and reject popups' buttons.
		UntilPopup(() => Call(requests, "acceptFriendRequest", c.PlayerKey));
		UntilPopup(() => Call(requests, "rejectFriendRequest", d.PlayerKey));
		// After the two popups, c is a friend, d is not and no requests remain locally; the server
		// side is then polled.
		Assert.True(p.IsFriend(c.PlayerKey));
		Assert.False(p.IsFriend(d.PlayerKey));
		Assert.Empty(p.getFriendRequests());
		Until(() => d.Keys("game/friend_update", "friends").Count == 0);
		Assert.Equal(new[] { me }, c.Keys("game/friend_update", "friends"));
		Assert.Empty(c.Keys("game/friend_requests", "friend_requests"));
	}

	// The friends here are put in the list as the server sends players who posted their state: with
	// their leader units.
	[Fact]
	public void TheFriendListSortsByEachOrderInTurn()
	{
		StartScreens();
		GamePlayer p = Player;
		long now = (long)EvbeDorUtilities.GetCurrentTime();
		// The leaders get levels 1, 6 and 11, and last logins 100, 300 and 200 seconds ago.
		uint[] leaders = { 25, 33, 61 };
		long[] logins = { now - 100, now - 300, now - 200 };
		for (int i = 0; i < 3; i++)
		{
			Unit leader = new Unit(leaders[i]);
			leader.level = 5 * i + 1;
			p.getFriends().Add(new SocialPlayer(new Dictionary<string, object> { { "player_key", "friend" + leaders[i] }, { "level", 10 }, { "last_login", logins[i] }, { "leader", leader.ToDict() } }));
		}
		FriendListControl list = Build<FriendListControl>("Friends");
		ListOf<CustomBoundsUIDraggablePanel>(list);
		EngineLoop.Step(Frame);
		UILabel sortLabel = Get<UILabel>(list, "SortLabel");

		// Each call checks the current order, label and first row at y 0, then Sort advances to
		// the next order; for last login, the most recent comes first: friend25, friend61,
		// friend33.
		Action<string, string[]> inOrder = (label, keys) =>
		{
			Assert.Equal(Text.Get(label), sortLabel.text);
			Assert.Equal(keys, p.getFriends().ConvertAll(f => f.playerKey).ToArray());
			Assert.Equal(0f, Get<GameObject>(list, "ListItem").transform.parent.Find(keys[0]).localPosition.y);
			list.Sort();
		};
		// For stat sorts, only a non-increasing stat across the three leaders is checked, not
		// fixed keys.
		Action<string, Func<Unit, int>> descending = (label, stat) =>
		{
			Assert.Equal(Text.Get(label), sortLabel.text);
			List<SocialPlayer> f = p.getFriends();
			Assert.True(stat(f[0].leaderCard) >= stat(f[1].leaderCard) && stat(f[1].leaderCard) >= stat(f[2].leaderCard));
			list.Sort();
		};
		inOrder("SORT_BY_LAST_LOGIN", new[] { "friend25", "friend61", "friend33" });
		inOrder("SORT_BY_ELEMENT", new[] { "friend61", "friend25", "friend33" });
		inOrder("SORT_BY_RARITY", new[] { "friend33", "friend61", "friend25" });
		descending("SORT_BY_HP", u => u.GetTotalHP());
		descending("SORT_BY_ATTACK", u => u.GetTotalAttack());
		descending("SORT_BY_RECOVERY", u => u.GetTotalRecovery());
		// The seventh check shows Sort wrapping back to the first order.
		inOrder("SORT_BY_LAST_LOGIN", new[] { "friend25", "friend61", "friend33" });
	}

	// A friend's row held past half a second opens its leader's details; the release is no tap.
	[Fact]
	public void HoldingAFriendsRowShowsItsLeaderAndTheReleaseIsNoTap()
	{
		StartScreens();
		Player.getFriends().Add(new SocialPlayer(new Dictionary<string, object> { { "player_key", "friend" }, { "level", 10 }, { "last_login", (long)EvbeDorUtilities.GetCurrentTime() }, { "leader", new Unit(25).ToDict() } }));
		FriendListControl list = Build<FriendListControl>("Friends");
		ListOf<CustomBoundsUIDraggablePanel>(list);
		EngineLoop.Step(Frame);
		GameObject row = Get<GameObject>(list, "ListItem").transform.parent.Find("friend").gameObject;

		// Press, twenty frames, release: the held row opens the leader's unit detail, and the
		// following click opens no friend details.
		row.SendMessage("OnPress", true);
		EngineLoop.Step(20, Frame);
		row.SendMessage("OnPress", false);
		row.SendMessage("OnClick");
		Assert.Equal(1, Count("PopupService.ShowUnitDetail"));
		Assert.Equal(0, Count("PopupService.ShowFriendDetailsPopup"));

		// A press and release with no frame between them is a tap: the click opens friend details.
		row.SendMessage("OnPress", true);
		row.SendMessage("OnPress", false);
		row.SendMessage("OnClick");
		Assert.Equal(1, Count("PopupService.ShowFriendDetailsPopup"));
	}

	[Fact]
	public void TheProfileShowsThePlayerAndTheLeaderOfTheSquad()
	{
		StartScreens();
		GamePlayer p = Player;
		// The squad that the starter choice makes.
		p.ChangeFormation(p.curr_formation_id, new List<int> { (int)p.AddUnit(33, true).ID, (int)p.AddUnit(25, true).ID });
		// The stars object stays inactive until its five stars are set, as Build does for screens.
		GameObject stars = new GameObject("Rarity");
		stars.SetActive(false);
		GameObject[] starList = new GameObject[5];
		for (int i = 0; i < starList.Length; i++)
			starList[i] = Make<UISprite>("Star").gameObject;
		Set(stars.AddComponent<StarRarityController>(), "m_starList", starList);
		stars.SetActive(true);
		// m_rarityObject is given, so Build does not make an empty one.
		UserProfilePopupHandler profile = Build<UserProfilePopupHandler>("Profile", "m_rarityObject", stars);
		EngineLoop.Step(Frame);

		// The first unit in the active formation is the one added first, unit 33.
		Unit leader = p.GetActiveFormation(p.curr_formation_id)[0];
		Assert.Equal(p.game_user_id, Get<UILabel>(profile, "m_playerIDLabel").text);
		Assert.Equal(Text.Get("USER_PROFILE_PLAYER_LEVEL") + " " + p.level, Get<UILabel>(profile, "m_playerLevelLabel").text);
		Assert.Equal(Text.Get(leader.getMetaUnit().UnitName), Get<UILabel>(profile, "m_leaderCardNameLabel").text);
		Assert.Equal(leader.GetLevel() + "/" + leader.getMetaUnit().MaxLevel, Get<UILabel>(profile, "m_levelValueLabel").text);
		Assert.Equal(leader.GetTotalHP().ToString(), Get<UILabel>(profile, "m_hpValueLabel").text);
		// The active star count must equal the leader's MaxRarityTier.
		Assert.Equal(leader.getMetaUnit().MaxRarityTier, Array.FindAll(starList, s => s.activeSelf).Length);
	}
}
