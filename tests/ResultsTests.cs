using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityExtensions;
using Xunit;

public class ResultsTests : GameTest
{
	List<Unit> Squad(params uint[] ids)
	{
		StartGame();
		EngineLoop.realTime = false;
		List<Unit> squad = new List<Unit>();
		List<int> formation = new List<int>(new int[BH6Constants.FORMATION_SIZE]);
		for (int i = 0; i < ids.Length; i++)
		{
			squad.Add(Player.AddUnit(ids[i]));
			formation[i] = (int)squad[i].ID;
		}
		Player.ChangeFormation(0, formation);
		Player.ChangeCurrentFormationIndex(0);
		BattleAchievementTracker.Reset();
		return squad;
	}

	[Fact]
	public void AWonBattleCreditsTheLevelsRewardsExperienceAndStars()
	{
		List<Unit> squad = Squad(22, 13);
		Player.AddEnergy(-10);
		int coins = Player.GetCoins(), social = Player.social_currency, power = Player.hero_power, units = Player.GetAllUnits().Count;
		// Level 5: star two for 8 red gems burst, star three for 15 blue ones.
		BattleData data = Player.GetBattleForQuest(5);
		BattleAchievementTracker.Instance.GemBurstRed = 8;
		BattleAchievementTracker.Instance.GemBurstBlue = 14;

		data.BattleCompleted(4, 6);

		Assert.True(data.victory);
		Assert.Equal(6, data.turns_taken);
		Assert.Equal(coins + 500, Player.GetCoins());
		Assert.Equal(social + 25, Player.social_currency);
		Assert.Equal(power + 1, Player.hero_power);
		Assert.Equal(0, data.stage_clear_diamond);
		Assert.Equal(units + 1, Player.GetAllUnits().Count);
		Assert.Equal(22u, data.units_gained[0].unit_id);
		Assert.False(data.units_gained[0].isNew);
		Assert.Equal(2, Player.GetEvolutionItemFromInventory(1).amount);
		Assert.Equal(1, Player.GetEvolutionItemFromInventory(4).amount);
		// 10 experience per level of every enemy of the waves: 1, 1 + 1, 2 + 2 + 2 and the boss's 3.
		Assert.Equal(120, data.exp_gained);
		Assert.True(data.playerLevelUp);
		Assert.Equal(1, data.prevPlayerLevel);
		Assert.Equal(2, Player.level);
		Assert.Equal(20, Player.exp);
		Assert.Equal(Player.GetMaxEnergy(), Player.GetEnergy());
		Assert.Equal(new int[] { 0, 0 }, data.prevUnitEXP);
		Assert.All(squad, u => Assert.Equal(120, u.exp));
		Assert.True(data.star_grade.STAR_TWO);
		Assert.False(data.star_grade.STAR_THREE);
		QuestReward reward = Player.GetReward(5);
		Assert.True(reward.cond1 && reward.cond2 && !reward.cond3);
	}

	[Fact]
	public void StarsAddUpOverClearsAndOnlyTheFirstClearPaysItsDiamonds()
	{
		Squad(22);
		// Level 4: one diamond; star two for 7 red gems, star three for 14 blue ones.
		BattleAchievementTracker.Instance.GemBurstRed = 7;
		Player.GetBattleForQuest(4).BattleCompleted();
		Assert.Equal(1, Player.premium_currency);
		Assert.True(Player.GetReward(4).cond2 && !Player.GetReward(4).cond3);

		BattleAchievementTracker.Reset();
		BattleAchievementTracker.Instance.GemBurstBlue = 14;
		BattleData again = Player.GetBattleForQuest(4);
		again.BattleCompleted();
		Assert.Equal(0, again.stage_clear_diamond);
		Assert.Equal(1, Player.premium_currency);
		Assert.True(Player.GetReward(4).cond2 && Player.GetReward(4).cond3);
	}

	bool Star(BattleData.STAR_OBJECTIVE objective, int count)
	{
		StarGrading grade = new StarGrading(null);
		grade.InitData(objective, count, BattleData.STAR_OBJECTIVE.DO_NOT_USE_UNIT_SKILLS, 0);
		return grade.STAR_TWO;
	}

	[Fact]
	public void StarGradingWeighsEachObjectiveAgainstTheBattle()
	{
		// A squad of two blue units, of one and two stars.
		Squad(22, 23);
		BattleAchievementTracker tracker = BattleAchievementTracker.Instance;
		tracker.GemBurstRed = tracker.GemBurstBlue = 10;
		tracker.GemBurstGreen = 9;
		tracker.MoveCount = 12;
		tracker.HPRatioOnEnd = 0.5f;

		// Each colour must reach the count on its own.
		Assert.True(Star(BattleData.STAR_OBJECTIVE.BURST_RED_BLUE_GREEN_GEMS, 9));
		Assert.False(Star(BattleData.STAR_OBJECTIVE.BURST_RED_BLUE_GREEN_GEMS, 10));
		Assert.True(Star(BattleData.STAR_OBJECTIVE.WIN_WITHIN_MOVES, 12));
		Assert.False(Star(BattleData.STAR_OBJECTIVE.WIN_WITHIN_MOVES, 11));
		Assert.True(Star(BattleData.STAR_OBJECTIVE.WIN_WITH_X_OR_MORE_HP_LEFT, 50));
		Assert.False(Star(BattleData.STAR_OBJECTIVE.WIN_WITH_X_OR_MORE_HP_LEFT, 51));
		Assert.True(Star(BattleData.STAR_OBJECTIVE.KILL_BOSS_WITH_ONLY_BLUE_UNITS, 0));
		Assert.False(Star(BattleData.STAR_OBJECTIVE.KILL_BOSS_WITHOUT_BLUE_UNITS, 0));
		Assert.True(Star(BattleData.STAR_OBJECTIVE.KILL_BOSS_WITHOUT_RED_UNITS, 0));
		Assert.False(Star(BattleData.STAR_OBJECTIVE.KILL_BOSS_WITH_X_OR_LESS_STAR_UNITS, 1));
		Assert.True(Star(BattleData.STAR_OBJECTIVE.KILL_BOSS_WITH_X_OR_LESS_STAR_UNITS, 2));
		Assert.False(Star(BattleData.STAR_OBJECTIVE.KILL_BOSS_WITH_X_OR_LESS_UNITS, 1));
		Assert.True(Star(BattleData.STAR_OBJECTIVE.DO_NOT_USE_UNIT_SKILLS, 0));
		Assert.False(Star(BattleData.STAR_OBJECTIVE.KILL_BOSS_WITH_A_SKILL, 0));

		tracker.UnitSkillsUsed = 1;
		tracker.SkillKilledBoss = true;
		Assert.False(Star(BattleData.STAR_OBJECTIVE.DO_NOT_USE_UNIT_SKILLS, 0));
		Assert.True(Star(BattleData.STAR_OBJECTIVE.USE_ANY_SKILL_X_AMOUNT_OF_TIMES, 1));
		Assert.True(Star(BattleData.STAR_OBJECTIVE.KILL_BOSS_WITH_A_SKILL, 0));
	}

	[Fact]
	public void TheResultScreenShowsWhatTheBattleEarned()
	{
		// The first unit is 10 short of level 2 (at 100).
		Squad(22, 13)[0].exp = 90;
		// Level 2: 30 experience (no level), 200 coins, a Spark and a material; star two for 5 red gems.
		BattleData data = Player.GetBattleForQuest(2);
		BattleAchievementTracker.Instance.GemBurstRed = 5;
		data.BattleCompleted(3, 4);
		QuestStatus.m_currentaID = new SocialPlayer();
		QuestStatus.m_currentaID.name = "Ally";
		try
		{
			PostBattleHandler2 screen = ResultScreen();
			PostBattleUnit[] rows = screen.GetComponentsInChildren<PostBattleUnit>();
			Assert.Equal(2, rows.Length);
			Assert.All(rows, row => Assert.Equal("+30", Get<UILabel>(row, "m_exp").text));
			Transform gains = Get<GameObject>(screen, "m_gain_group").transform;
			Assert.Equal(13u, gains.Find("Animated_Panel_1").GetComponent<RewardData>().m_unitID);
			Assert.Equal(1u, gains.Find("Animated_Panel_2").GetComponent<RewardData>().m_matID);
			Assert.Equal("1", gains.Find("Animated_Panel_2/control_count/Count").GetComponent<UILabel>().text);
			Assert.False(gains.Find("Animated_Panel_3").gameObject.activeSelf);
			Assert.Equal(Text.Get("STAR_GRADING_1").Replace("*", "5"), Get<UILabel>(screen, "m_achievements2").text);

			// Page 1 follows the victory animation of the hero's 3D model, content this project lacks:
			// it is started here as the animation's end starts it.
			screen.StartTask((IEnumerator)Call(screen, "LaunchScreen1"));
			Assert.True(EngineLoop.StepUntil(() => !Get<bool>(screen, "bTapped"), Frame, 300));
			Assert.Equal("+30", Get<UILabel>(screen, "m_exp_var").text);
			Assert.Equal("+200", Get<UILabel>(screen, "m_coin_var").text);
			Assert.Equal(0.3f, Get<UISlider>(screen, "m_level_slider").sliderValue, 2);
			// Each row's bar spans its level's gap: 20 of level 2's 200, and 30 of level 1's 100.
			UISlider crossed = Get<UISlider>(rows[0], "m_expBar"), filled = Get<UISlider>(rows[1], "m_expBar");
			Assert.True(EngineLoop.StepUntil(() => filled.sliderValue >= 0.3f, Frame, 300));
			EngineLoop.Step(30, Frame);
			Assert.Equal("2", Get<UILabel>(rows[0], "m_level").text);
			Assert.InRange(crossed.sliderValue, 0.085f, 0.115f);
			Assert.InRange(filled.sliderValue, 0.3f, 0.32f);

			Set(screen, "m_screenpage", 1);
			Call(screen, "OnScreenClick");
			Assert.True(EngineLoop.StepUntil(() => Get<int>(screen, "m_screenpage") == 2, Frame, 300));
			Assert.True(Get<GameObject>(screen, "m_star1").activeSelf && Get<GameObject>(screen, "m_star2").activeSelf);
			Assert.False(Get<GameObject>(screen, "m_star3").activeSelf);

			// The ally is a stranger: its Yes pays the 5 points that screen 3 shows.
			Assert.Equal("+5", Get<UILabel>(screen, "m_ally_points_var").text);
			int social = Player.social_currency;
			UIButtonMessage yes = Get<GameObject>(screen, "m_ally_yes").AddComponent<UIButtonMessage>();
			yes.target = screen.gameObject;
			yes.functionName = "OnYesClicked";
			yes.SendMessage("OnClick");
			Assert.Equal(social + 5, Player.social_currency);
		}
		finally
		{
			QuestStatus.m_currentaID = null;
		}
	}

	// The first result screen, on a win without a player level-up, opens on its summary page,
	// whose stars and texts fade in.
	[Fact]
	public void TheFirstResultScreenFadesInTheSummaryOfAWinWithoutALevelUp()
	{
		Squad(22, 13);
		Player.GetBattleForQuest(2).BattleCompleted(3, 4);
		QuestStatus.m_currentaID = new SocialPlayer();
		try
		{
			GameObject root = new GameObject("PostBattle");
			root.SetActive(false);
			PostBattleHandler screen = ResultPrefab<PostBattleHandler>(root);
			foreach (string gains in new string[] { "m_unit_captured_node", "m_material_node" })
				Node<UITexture>(Node<Transform>(Get<GameObject>(screen, gains).transform, "1"), "Daruma");
			root.SetActive(true);
			Assert.True(Get<GameObject>(screen, "m_screen2").activeSelf);
			Assert.True(EngineLoop.StepUntil(() => Get<UISprite>(screen, "m_summary_star3").alpha == 1f && Get<UILabel>(screen, "m_summary_text3").alpha == 1f, Frame, 300));
		}
		finally
		{
			QuestStatus.m_currentaID = null;
		}
	}

	// The result popup as its prefab holds it: one object for each [SerializeField] field.
	PostBattleHandler2 ResultScreen()
	{
		GameObject root = new GameObject("BattleEnd");
		root.SetActive(false);
		PostBattleHandler2 screen = ResultPrefab<PostBattleHandler2>(root);
		Foreground(Get<UISlider>(screen, "m_level_slider"));
		Transform gains = Get<GameObject>(screen, "m_gain_group").transform;
		for (int i = 1; i <= 15; i++)
		{
			Transform panel = Node<RewardData>(gains, "Animated_Panel_" + i).transform;
			Node<UITexture>(Node<Transform>(panel, "control_1"), "colored");
			Node<UILabel>(Node<Transform>(panel, "control_count"), "Count");
			Node<UITexture>(Node<Transform>(panel, "control_Daruma"), "Daruma");
		}
		root.SetActive(true);
		return screen;
	}

	// What both result screens hold: the objects of their fields, a unit row and the ally's buttons.
	static T ResultPrefab<T>(GameObject root) where T : Component
	{
		T screen = root.AddComponent<T>();
		Fill(screen);
		PostBattleUnit row = Get<GameObject>(screen, "m_squadunit_node").AddComponent<PostBattleUnit>();
		Fill(row);
		Foreground(Get<UISlider>(row, "m_expBar"));
		foreach (string button in new string[] { "m_ally_yes", "m_ally_no" })
			Node<UILabel>(Get<GameObject>(screen, button).transform, "Label");
		return screen;
	}

	static void Fill(Component screen)
	{
		foreach (FieldInfo f in screen.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
		{
			if (!f.IsDefined(typeof(SerializeField), false) || f.GetValue(screen) != null)
				continue;
			GameObject go = new GameObject(f.Name);
			go.transform.parent = screen.transform;
			f.SetValue(screen, f.FieldType == typeof(GameObject) ? (object)go : go.AddComponent(f.FieldType));
		}
	}

	static void Foreground(UISlider slider)
	{
		slider.foreground = Node<UISprite>(slider.transform, "Foreground").transform;
	}

	static T Node<T>(Transform parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return typeof(T) == typeof(Transform) ? go.GetComponent<T>() : go.AddComponent<T>();
	}
}
