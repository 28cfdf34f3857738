using System;
using System.Collections.Generic;
using System.Reflection;
using EvbeDor;
using UnityEngine;
using Xunit;
using Step = TutorialService.TUTORIALSTEP;

// Quest map, level info, starting a level, story, first-time tutorial and starter unit, on the
// default meta data: levels 1-8 in a chain (level 1 costs 3 energy), story chapters 1-3.
public class QuestTests : GameTest
{
	public QuestTests()
	{
		// These statics live longer than one test instance, so the ally and the event flag are
		// cleared; one test checks that m_currentaID stays null.
		QuestStatus.m_currentaID = null;
		QuestStatus.isEvent = false;
	}

	// The application quits after each test, so the next one starts with new services (a
	// TutorialService reads the player's tutorial step when it is made).
	public override void Dispose()
	{
		EngineLoop.Quit();
		base.Dispose();
	}

	/// <summary>
	/// The service is fetched on each use, so after another start this returns the new one.
	/// </summary>
	QuestService Quest
	{
		get { return Service.Get<QuestService>(); }
	}

	// The player's progress as a won battle records it: the stars earned on a level.
	void Clear(uint level, bool star2, bool star3)
	{
		// cond1, the first star, is always set, and star2 and star3 choose the other two; map
		// nodes show them as the alpha of m_star1 to m_star3.
		QuestReward reward = new QuestReward();
		reward.cond1 = true;
		reward.cond2 = star2;
		reward.cond3 = star3;
		// This replaces any earlier record for the level.
		Player.rewards[level] = reward;
	}

	// Builds a screen as its prefab would: an inactive object with the script and, for each unset
	// object field the editor shows, a child of that name with that component. Activating it runs Awake.
	static T Screen<T>(GameObject go) where T : MonoBehaviour
	{
		// The object is inactive before the script is added, so Awake waits until the fields are
		// filled.
		go.SetActive(false);
		T screen = go.AddComponent<T>();
		// DeclaredOnly limits this to fields declared on T; fields of its base classes are left
		// unset.
		foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
		{
			// Public or [SerializeField] is what the editor shows.
			bool shown = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
			bool obj = f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType);
			// Fields that already hold a value, and fields that are not GameObject or Component
			// types (arrays included), are left alone.
			if (!shown || !obj || f.GetValue(screen) != null)
				continue;
			GameObject child = new GameObject(f.Name);
			child.transform.parent = go.transform;
			// A GameObject field gets the child itself, and a component field gets a new component
			// of the field's type on the child; for example, a UILabel field m_cost gets a child
			// "m_cost" that has a UILabel.
			f.SetValue(screen, f.FieldType == typeof(GameObject) ? (object)child : child.AddComponent(f.FieldType));
		}
		return screen;
	}

	static T Child<T>(GameObject parent, string name) where T : Component
	{
		// Screens find some children by name with transform.Find ("RewardQuantity", "Label"), so
		// the name given here matters.
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child.AddComponent<T>();
	}

	// The copies a screen made of a template: the active objects beside it.
	static List<GameObject> Clones(GameObject template)
	{
		List<GameObject> clones = new List<GameObject>();
		// The template must have a parent. It is skipped, and so are inactive siblings; Screen
		// leaves templates inactive, so only the copies are counted.
		foreach (Transform t in template.transform.parent)
			if (t.gameObject != template && t.gameObject.activeSelf)
				clones.Add(t.gameObject);
		return clones;
	}

	// Popups are prefabs, which are not here: asking for one throws in PopupService.CreatePopup, so
	// the stack tells which popup the game asked for.
	static string Offered(Action action)
	{
		// Record.Exception gives null when nothing is thrown. A method run through Call throws
		// TargetInvocationException, which is unwrapped so the trace is the game's own.
		Exception e = Record.Exception(action);
		if (e is TargetInvocationException)
			e = e.InnerException;
		// The tests look in the trace for a method name such as PopupService.ShowBattleSelect.
		return e == null ? "nothing" : e.StackTrace;
	}

	static SocialPlayer Ally()
	{
		// A stranger with a fixed key whose leader is a Unit made from id 94; the player does not
		// own it.
		SocialPlayer ally = new SocialPlayer();
		ally.player_key = "ally-key";
		ally.leader = new Unit(94u);
		return ally;
	}

	// The battle select popup as its prefab holds it: a template AllyNode, whose button messages the
	// popup, in the list; returns the template.
	static GameObject BattleSelect()
	{
		GameObject popup = new GameObject("BattleSelect");
		GameObject template = Child<UIButtonMessage>(popup, "AllyNode").gameObject;
		// Screen leaves the template inactive, so only the copies the popup makes are seen by
		// Clones.
		Screen<AllyNode>(template);
		// The template is handed to the handler only after the component has been added.
		Set(popup.AddComponent<PreBattleHandler>(), "m_allyNode", template);
		return template;
	}

	// The node that the popup shows for the player, once it is there.
	static AllyNode AllyNodeOf(GameObject template, string playerKey)
	{
		AllyNode found = null;
		// found is assigned inside the condition; if no node shows up within 100 frames, null is
		// returned and the caller's next use fails.
		EngineLoop.StepUntil(() => (found = Clones(template).ConvertAll(n => n.GetComponent<AllyNode>()).Find(a => a.GetPlayer().player_key == playerKey)) != null, Frame, 100);
		return found;
	}

	// Becomes the player's friend on the server, whose answer the player takes in place of its friend list.
	void AddFriend(string playerKey)
	{
		// The server's answer replaces the friend list object, so a reference that differs from
		// before shows that the answer has arrived.
		List<SocialPlayer> before = Player.getFriends();
		Player.AddFriend(new SocialPlayer(new Dictionary<string, object> { { "player_key", playerKey } }));
		Assert.True(EngineLoop.StepUntil(() => Player.getFriends() != before, Frame, 100));
	}

	// A node of the quest map (HQuestHandler copies its m_quest_node template for each level).
	HQuestNode MapNode(uint level, bool hasFriend)
	{
		HQuestNode node = Screen<HQuestNode>(new GameObject("qst"));
		// The node is activated before SetLevelData, which hides it for a locked level without a
		// friend.
		node.gameObject.SetActive(true);
		node.SetLevelData(Quest.GetLevelById(level), hasFriend, null);
		return node;
	}

	LevelInfoHandler2 LevelInfo(uint level)
	{
		// The popup reads its level from QuestStatus.m_currentlID, so this is set before it wakes.
		QuestStatus.m_currentlID = level;
		LevelInfoHandler2 info = Screen<LevelInfoHandler2>(new GameObject("LevelInfo2.0_Popup"));
		GameObject reward = Get<GameObject>(info, "m_reward_node");
		// Each template node is moved under a container of its own, so Clones finds only its own
		// copies, and each gets the named children the popup looks up.
		reward.transform.parent = Child<Transform>(info.gameObject, "rewards").transform;
		Child<UILabel>(reward, "RewardQuantity");
		Child<UITexture>(reward, "RewardPortrait");
		GameObject loot = Get<GameObject>(info, "m_loot_node");
		loot.transform.parent = Child<Transform>(info.gameObject, "loot").transform;
		Screen<LevelInfoNode>(loot).gameObject.SetActive(true);
		GameObject enemy = Get<GameObject>(info, "m_enemy_node");
		enemy.transform.parent = Child<Transform>(info.gameObject, "enemies").transform;
		Child<UITexture>(enemy, "Portrait");
		Child<UILabel>(enemy, "SkillName");
		// m_screen1Group is given an object that carries a BoxCollider.
		Set(info, "m_screen1Group", Child<BoxCollider>(info.gameObject, "group").gameObject);
		// Awake runs now, with every field set.
		info.gameObject.SetActive(true);
		return info;
	}

	// The story log (StoryInfoPopupHandler) as its prefab holds it: the list's grid, the details
	// panel and the list button prefab (Info/StoryListButton).
	StoryInfoPopupHandler StoryLog()
	{
		StoryInfoPopupHandler log = Screen<StoryInfoPopupHandler>(new GameObject("StoryInfoPopup"));
		Child<UIGrid>(log.m_scrollPanel, "Grid");
		StoryDetails story = Screen<StoryDetails>(log.m_details);
		// The content container sits under a UIDraggablePanel, and the story label sits under the
		// content.
		story.m_scrollContentContainer.transform.parent = Child<UIDraggablePanel>(story.gameObject, "drag").transform;
		story.m_storyLabel.transform.parent = story.m_scrollContentContainer.transform;
		story.m_scrollPanel.AddComponent<UIPanel>();
		story.m_scrollPanel.AddComponent<ClippingPanelExtender>();
		story.m_scrollBarBGObject.transform.parent = story.m_scrollPanel.transform;
		story.m_rewardObjectList = new List<GameObject>();
		for (int i = 0; i < 8; i++)
		{
			GameObject slot = Child<Transform>(story.m_rewardContainer, "slot" + i).gameObject;
			Child<UITexture>(slot, "Icon");
			Child<UILabel>(slot, "Label");
			story.m_rewardObjectList.Add(slot);
		}
		GameObject button = Screen<StoryListButton>(new GameObject("StoryListButton")).gameObject;
		button.SetActive(true);
		// Registers the button as the resource "Info/StoryListButton" that the log loads for each
		// chapter; the button is active, so its copies are too.
		Content("Info/StoryListButton", button);
		log.gameObject.SetActive(true);
		// One frame lets the log build its chapter list.
		EngineLoop.Step(Frame);
		return log;
	}

	// A tap on a chapter of the log; the details' buttons wake on the next frame.
	StoryDetails TapChapter(StoryInfoPopupHandler log, int chapter)
	{
		// Array.Find returns null if the chapter has no button, and then Get throws.
		StoryListButton entry = Array.Find(log.m_scrollPanel.GetComponentsInChildren<StoryListButton>(), b => b.m_chapter == chapter);
		Get<GameObject>(entry, "m_button").SendMessage("OnClick");
		EngineLoop.Step(Frame);
		return log.m_details.GetComponent<StoryDetails>();
	}

	[Fact]
	public void TheMapShowsClearedAndReachedLevelsAndHidesLockedOnes()
	{
		StartGame();
		// Levels 1 and 2 are cleared, so the refresh makes 3 the reached level.
		Clear(1, true, true);
		Clear(2, false, false);
		Quest.RefreshZone();

		HQuestNode cleared = MapNode(2, false), reached = MapNode(3, false);
		// Level 4 is past the reached one: without a friend its node is hidden, and with a friend
		// it stays visible with a background alpha of 0.3.
		HQuestNode locked = MapNode(4, false), lockedFriend = MapNode(4, true);
		Assert.Equal(3u, Quest.GetZone().reached_quest_id);
		Assert.Equal(1f, Get<UISprite>(cleared, "m_star1").alpha);
		Assert.Equal(0f, Get<UISprite>(cleared, "m_star2").alpha);
		Assert.True(reached.gameObject.activeSelf);
		Assert.Equal(0f, Get<UISprite>(reached, "m_star1").alpha);
		Assert.False(locked.gameObject.activeSelf);
		Assert.Equal(0.3f, Get<UISprite>(lockedFriend, "m_background").alpha);
	}

	[Fact]
	public void TheReachedLevelFollowsTheClearedChainAndOpensBuildingsAndStory()
	{
		StartGame();
		Quest.RefreshZone();
		// A fresh player: level 1 reached, only building 1 unlocked, no new mission log.
		Assert.Equal(1u, Quest.GetZone().reached_quest_id);
		Assert.True(Quest.CheckBuildingUnlocked(1));
		Assert.False(Quest.CheckBuildingUnlocked(2));
		Assert.False(Quest.CheckNewMissionLog());

		// Clearing the reached level moves it on; the map shows the move, so the cleared node's
		// stars wait for their fade-in.
		Clear(1, true, false);
		Quest.RefreshZone();
		Assert.Equal(2u, Quest.GetZone().reached_quest_id);
		Assert.Equal(1u, Quest.GetZone().prev_reached_quest_id);
		HQuestNode node = MapNode(1, false);
		// The map shows the move from level 1, so the cleared node's stars stay at 0 until the
		// fade runs.
		Assert.Equal(0f, Get<UISprite>(node, "m_star1").alpha);
		node.StarsFadeIn().StartTask(node);
		// With real time off, Step drives time: 3 steps of 0.5 s give 1.5 s, after which star 2 is
		// fully shown.
		EngineLoop.realTime = false;
		EngineLoop.Step(3, 0.5f);
		Assert.Equal(1f, Get<UISprite>(node, "m_star2").alpha);

		Assert.True(Quest.CheckNewMissionLog());
		// The first call records chapter 1 in missionLogDict and returns true; a second call finds
		// nothing new.
		Assert.False(Quest.CheckNewMissionLog());
		Assert.Equal(new[] { 1 }, new List<int>(Player.missionLogDict.Keys));

		// Clearing levels 2 to 8 leaves 8, the last of the chain, as the reached level.
		for (uint level = 2; level <= 8; level++)
			Clear(level, false, false);
		Quest.RefreshZone();
		Assert.Equal(8u, Quest.GetZone().reached_quest_id);
	}

	[Fact]
	public void LevelInfoShowsCostStarsRewardsAndLootAndLeadsToTheBattleSelect()
	{
		StartGame();
		Clear(2, true, false);
		LevelInfoHandler2 info = LevelInfo(2);
		GameObject reward = Get<GameObject>(info, "m_reward_node"), loot = Get<GameObject>(info, "m_loot_node");
		EngineLoop.StepUntil(() => Clones(reward).Count > 0 && Clones(loot).Count > 0, Frame, 100);

		// Shows the level's energy cost.
		Assert.Equal("3", Get<UILabel>(info, "m_cost").text);
		// The earned second star uses the "star_orange" sprite and the unearned third does not.
		Assert.Equal("star_orange", Get<UISprite>(info, "m_star2").spriteName);
		Assert.NotEqual("star_orange", Get<UISprite>(info, "m_star3").spriteName);
		// Evolve material, unit, social points, coins.
		Assert.Equal(new[] { "1", "1", "10", "200" }, Clones(reward).ConvertAll(r => r.transform.Find("RewardQuantity").GetComponent<UILabel>().text));
		Assert.Equal("Red Chip", Get<UILabel>(Clones(loot)[0].GetComponent<LevelInfoNode>(), "m_name").text);
		// On a reached level with enough energy, Enter asks for the battle select popup.
		Assert.Contains("PopupService.ShowBattleSelect", Offered(() => Call(info, "OnEnterClicked")));
	}

	[Fact]
	public void ChoosingTheAllySpendsTheLevelsEnergyAndPreparesItsBattle()
	{
		SceneTests.BuildFade();
		StartGame();
		// The formation is made only of a unit 94 that is added to the player.
		Player.ChangeFormation(Player.curr_formation_id, new List<int> { (int)Player.AddUnit(94u).ID });
		Quest.RefreshZone();
		QuestStatus.m_currentlID = 1;
		int energy = Player.GetEnergy();
		SocialPlayer ally = Ally();

		// Choosing the ally spends level 1's 3 energy, fills currentBattleData and asks for
		// BattleScene behind the transition scene.
		Make<PreBattleHandler>("BattleSelect").ChooseAlly(ally);

		Assert.Equal(energy - 3, Player.GetEnergy());
		BattleData battle = Service.Get<BattleManager>().currentBattleData;
		Assert.Equal(1u, battle.qid);
		Assert.Same(ally.leader, battle.friendLeader);
		Assert.Single(battle.waves);
		SceneService scenes = Service.Get<SceneService>();
		Assert.Equal("BattleScene", scenes.SceneAfterTransition);

		// The transition scene hands on to the battle, which loads the first wave's enemy (101).
		EngineLoop.levelLoading += delegate(string level)
		{
			if (level == scenes.TransitionScene)
				new GameObject("TransitionScene").AddComponent<LoadNextScene>();
		};
		Assert.True(EngineLoop.StepUntil(() => scenes.CurrentScene == "BattleScene" && !GameStatus.LoadingScene, Frame, 300));
		Assert.True(EngineLoop.StepUntil(() => Debug.history.Contains("Log: Loading prefab 101"), Frame, 100));
	}

	[Fact]
	public void AnAllyLendsTheLeaderOfTheStateItLastPosted()
	{
		StartGame();
		Unit lent = Player.AddUnit(94u);
		Player.ChangeFormation(Player.curr_formation_id, new List<int> { (int)lent.ID });
		Player.level = 7;
		bool posted = false;
		AmazonS3Binding.OnGameStatePostedToS3 onPosted = delegate (bool ok) { posted = ok; };
		AmazonS3Binding.OnStatePosted += onPosted;
		Loader.GameStateManager.PostGameStateOnS3();
		// The result is not asserted; if the post fails, the lookup on the second device finds no
		// node.
		EngineLoop.StepUntil(() => posted, Frame, 100);
		AmazonS3Binding.OnStatePosted -= onPosted;
		// The key is read before switching devices, because the second device logs in as another
		// player.
		string ally = EvbeDorUtilities.getPlayerKey();

		// The next device's player finds the first among the strangers before a battle.
		StartOnAnotherDevice();
		Quest.RefreshZone();
		QuestStatus.m_currentlID = 1;
		AllyNode node = AllyNodeOf(BattleSelect(), ally);
		// m_level shows the player level that was posted, 7, and m_iconText shows the lent unit's
		// level.
		Assert.Equal("7", Get<UILabel>(node, "m_level").text);
		Assert.Equal("Lv.1", Get<UILabel>(node, "m_iconText").text);
		// Clicking the node chooses that player as the ally; the battle's friend leader is the
		// lent unit, with the same id and unit 94.
		Call(node.GetComponent<UIButtonMessage>(), "OnClick");
		Unit leader = Service.Get<BattleManager>().currentBattleData.friendLeader;
		Assert.Equal(lent.ID, leader.ID);
		Assert.Equal(94u, leader.unit_id);
	}

	[Fact]
	public void AFriendLentAsAllyStillRestsAfterTheServersNextFriendList()
	{
		StartGame();
		Quest.RefreshZone();
		QuestStatus.m_currentlID = 1;
		OtherPlayer b = new OtherPlayer(), c = new OtherPlayer();
		AddFriend(b.PlayerKey);
		Call(AllyNodeOf(BattleSelect(), b.PlayerKey).GetComponent<UIButtonMessage>(), "OnClick");
		// The chosen ally is the same object as the first entry of the player's friend list.
		Assert.Same(Player.getFriends()[0], QuestStatus.m_currentaID);

		// Adding c makes the server send a new friend list, which replaces the old objects.
		AddFriend(c.PlayerKey);
		AllyNode node = AllyNodeOf(BattleSelect(), b.PlayerKey);
		// b is still resting in the new list: its countdown is shown and its button is disabled.
		Assert.True(Get<UILabel>(node, "m_countdown").gameObject.activeSelf);
		Assert.False(node.GetComponent<UIButtonMessage>().enabled);
	}

	[Fact]
	public void ALockedLevelOrOneWithoutEnoughEnergyDoesNotStart()
	{
		StartGame();
		Quest.RefreshZone();
		// Level 4 is locked for a fresh player, whose reached level is 1.
		LevelInfoHandler2 info = LevelInfo(4);
		GameObject enemy = Get<GameObject>(info, "m_enemy_node");
		EngineLoop.StepUntil(() => Clones(enemy).Count > 0, Frame, 100);
		Assert.Equal("- Revives once when defeated\n", Clones(enemy)[0].transform.Find("SkillName").GetComponent<UILabel>().text);
		// Enter on a locked level asks for nothing.
		Assert.Equal("nothing", Offered(() => Call(info, "OnEnterClicked")));

		QuestStatus.m_currentlID = 1;
		// Two energy is left, one short of level 1's cost of 3, so both Enter and ChooseAlly send
		// the player to the energy shop.
		Player.DeductEnergy(Player.GetEnergy() - 2);
		Assert.Contains("ShopService.OnShopButtonEnergy", Offered(() => Call(info, "OnEnterClicked")));
		PreBattleHandler select = Make<PreBattleHandler>("BattleSelect");
		Assert.Contains("ShopService.OnShopButtonEnergy", Offered(() => select.ChooseAlly(Ally())));
		// Nothing was spent, no battle was prepared and no ally was kept.
		Assert.Equal(2, Player.GetEnergy());
		Assert.Null(Player.battleData);
		Assert.Null(QuestStatus.m_currentaID);
	}

	[Fact]
	public void ATappedStoryChapterShowsItsTextAndRewardsAndPaysItsRewardOnce()
	{
		StartGame();
		Clear(1, false, false);
		Clear(2, false, false);
		// Records chapters 1 and 2, so the log lists them.
		Quest.CheckNewMissionLog();
		// Story rewards are a ';'-separated list of "type:amount"; appending energy:5 adds a
		// fourth reward slot.
		Quest.GetStory(2).reward_item_id += ";energy:5";
		StoryInfoPopupHandler log = StoryLog();
		Assert.True(log.m_main.activeSelf);
		Assert.False(log.m_details.activeSelf);

		StoryDetails story = TapChapter(log, 2);
		Assert.False(log.m_main.activeSelf);
		Assert.True(log.m_details.activeSelf);
		Assert.Equal("Sparks in the Dark", story.m_chapterLabel.text);
		Assert.Equal("The drones guarding the old factory are stronger than they look.", story.m_storyLabel.text);
		// Evolve material, hero power, social points, energy.
		Assert.Equal(new[] { "2", "1", "20", "5" }, story.m_rewardObjectList.FindAll(s => s.activeSelf).ConvertAll(s => s.transform.Find("Label").GetComponent<UILabel>().text));
		int power = Player.hero_power, social = Player.social_currency, energy = Player.GetEnergy();

		// Claim, then close; opening the chapter again shows it as claimed, and the amounts below
		// were paid only once.
		story.m_claimButton.SendMessage("OnClick");
		story.m_closeButton.SendMessage("OnClick");
		Assert.True(log.m_main.activeSelf);
		Assert.False(log.m_details.activeSelf);
		TapChapter(log, 2);
		Assert.False(story.m_claimButton.activeSelf);
		Assert.True(story.m_rewardClaimedLabel.gameObject.activeSelf);
		Assert.Equal(power + 1, Player.hero_power);
		Assert.Equal(social + 20, Player.social_currency);
		Assert.Equal(energy + 5, Player.GetEnergy());
		Assert.Equal(2, Player.GetEvolutionItemFromInventory(1).amount);
	}

	[Fact]
	public void AStoryChapterWithoutARewardHasNoClaim()
	{
		StartGame();
		for (uint level = 1; level <= 3; level++)
			Clear(level, false, false);
		Quest.CheckNewMissionLog();
		StoryDetails empty = TapChapter(StoryLog(), 3);
		// Chapter 3 has no reward, so both the claim button and the reward container stay hidden.
		Assert.False(empty.m_claimButton.activeSelf);
		Assert.False(empty.m_rewardContainer.activeSelf);
	}

	[Fact]
	public void TheStarterChoiceGivesItsSquadAndEndsTheWelcomeStep()
	{
		StartGame();
		TutorialService tutorial = Service.Get<TutorialService>();
		// A fresh player starts at the Welcome step.
		Assert.Equal(Tutorial.Step.Welcome, tutorial.CurrentTutorialStep);
		UnitStarterSelection select = Screen<UnitStarterSelection>(new GameObject("StarterUnitSelection_popup"));
		GameObject[] slots = new GameObject[3], covers = new GameObject[3];
		UILabel[] names = new UILabel[3];
		for (int i = 0; i < 3; i++)
		{
			slots[i] = Child<Transform>(select.gameObject, "slot" + i).gameObject;
			covers[i] = Child<Transform>(select.gameObject, "cover" + i).gameObject;
			names[i] = Child<UILabel>(select.gameObject, "name" + i);
		}
		// Screen fills only single object fields, so these arrays of three are set by hand.
		Set(select, "m_slots", slots);
		Set(select, "m_covers", covers);
		Set(select, "m_names", names);
		select.gameObject.SetActive(true);
		// Five frames let the selection set up its slots.
		EngineLoop.Step(5, Frame);

		Call(select, "OnUnitSelected", new GameObject("g"));
		// OnChoose asks for a general popup to confirm the choice.
		Assert.Contains("PopupService.ShowGeneralPopup", Offered(() => Call(select, "OnChoose")));
		// The confirmation popup's yes button.
		Call(select, "OnConfirm", new object[] { new object[0] });

		// The chosen squad's three units form the selected formation and are the player's only
		// units.
		Assert.Equal(new uint[] { 79, 13, 25 }, Player.GetSelectedFormation().FindAll(u => u != null).ConvertAll(u => u.unit_id));
		Assert.Equal(3, Player.units.Count);
		Assert.Equal(Step.START_COMPLETE, tutorial.CurrentTutorialStep);
		// The step is kept on the player as well as in the service.
		Assert.Equal((int)Step.START_COMPLETE, Player.um_tutorialStep);
	}

	[Fact]
	public void TheTutorialMovesOnOnlyOnceItsBattleIsWonAndItsDialogueFollows()
	{
		StartGame();
		TutorialService tutorial = Service.Get<TutorialService>();
		// Ending the Welcome tutorial moves the step to START_COMPLETE.
		tutorial.EndCurrentTutorial(false);
		Assert.Equal(Step.START_COMPLETE, tutorial.CurrentTutorialStep);

		// As PuzzleMain records the won tutorial battles.
		Player.tutorialStep |= (int)TutorialNode.Node0 | (int)TutorialNode.Node1;
		// The current step is worked out from the player's tutorialStep bits, so both won battles
		// give SQUADSETUP.
		Assert.Equal(Step.SQUADSETUP, tutorial.CurrentTutorialStep);
		Assert.True(tutorial.AddYellowUnit());
		// The yellow unit is added once; a second call adds nothing and returns false.
		Assert.False(tutorial.AddYellowUnit());
		Assert.Equal(7u, Player.GetUnit(tutorial.YellowID).unit_id);

		HiroPrompt prompt = Screen<HiroPrompt>(new GameObject("HiroPrompt_Popup"));
		GameObject[] arrows = { new GameObject("arrow0"), new GameObject("arrow1") };
		Set(prompt, "m_arrows", arrows);
		prompt.gameObject.SetActive(true);
		// Moving forward updates the open prompt: the TUTORIAL_2_1 text is shown, arrow 1 is
		// visible and arrow 0 is hidden.
		tutorial.ForwardProgress();
		Assert.Equal(Text.Get("TUTORIAL_2_1"), Get<UILabel>(prompt, "m_text").text);
		Assert.True(arrows[1].activeSelf);
		Assert.False(arrows[0].activeSelf);
		tutorial.ReverseProgress();
		tutorial.ReverseProgress();
		// After one step forward and two steps back, progress is 0.
		Assert.Equal(0, tutorial.GetTutorialProgress());

		tutorial.EndCurrentTutorial(false);
		// Ending SQUADSETUP moves the step to SQUADSETUP_COMPLETE, in the service and on the
		// player.
		Assert.Equal(Step.SQUADSETUP_COMPLETE, tutorial.CurrentTutorialStep);
		Assert.Equal((int)Step.SQUADSETUP_COMPLETE, Player.um_tutorialStep);
	}
}
