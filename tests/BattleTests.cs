/*
 * Builds a battle scene by hand around PuzzleMain on bare GameObjects, then drives it frame by
 * frame through EngineLoop and checks matches, damage, enemy turns, skills, waves and the end of a
 * battle. Battle must run first in every test: it starts the game, sets the formation and the
 * level, and fills m_puzzle, which every other helper reads. WaveIn waits for the first turn, the
 * board helpers paint gems and swap them through PuzzleMain's own swap method, and Turn waits for
 * the board to be disabled and then enabled again. Enemy turns are sometimes forced by calling
 * UpdateCounters directly rather than by making moves.
 */
using System.Collections.Generic;
using EvbeDor;
using UnityEngine;
using Xunit;

public class BattleTests : GameTest
{
	/// <summary>
	/// Set by Battle; every other helper reads it.
	/// </summary>
	PuzzleMain m_puzzle;

	// The battle scene: what PuzzleMain and its neighbours look up, on bare objects.
	PuzzleMain Battle(uint level, params uint[] squad)
	{
		StartGame();
		EngineLoop.realTime = false;
		Player.tutorialStep = 1;
		// A list of FORMATION_SIZE zeros; the squad fills the first slots in order, so Battle(5,
		// 22, 13) puts unit 22 in slot 0 and unit 13 in slot 1, and the other slots stay 0.
		List<int> ids = new List<int>(new int[BH6Constants.FORMATION_SIZE]);
		for (int i = 0; i < squad.Length; i++)
			ids[i] = (int)Player.AddUnit(squad[i]).ID;
		Player.ChangeFormation(0, ids);
		Player.ChangeCurrentFormationIndex(0);
		Player.GetBattleForQuest(level);

		Service.Get<BattleManager>();
		GameObject tile = new GameObject("Tile");
		tile.AddComponent<Tile>();
		tile.transform.position = new Vector3(0f, 0f, 100f);
		GameObject fx = new GameObject("Fx");
		BattlePrefabsManager prefabs = Make<BattlePrefabsManager>("BattlePrefabs");
		// Many repeats one instance, so all ten slots of these three lists hold the same fx
		// object.
		prefabs._particleMatchEffect = prefabs._particleFlyTrail = prefabs._particlePlayerGenericSkill = Many(fx, 10);
		// The gem-in and gem-out effects are ten empty slots.
		prefabs._particleGemInEffect = prefabs._particleGemOutEffect = new GameObject[10];
		prefabs._skillConfirmPopup = Popup("SkillPopup");
		prefabs._heroSkillConfirmPopup = Popup("HeroSkillPopup");
		// Cascades may make stripe and bomb gems: their effects are on the scene too.
		prefabs._bombParticleEffect = fx;
		Make<Camera>("Main").tag = "MainCamera";
		Make<PlayerController>("Player");
		Make<WaveManager>("Waves");
		Make<PuzzleAspectRatio>("Aspect");
		Make<CharacterMeshController>("Hero");

		m_puzzle = Make<PuzzleMain>("Puzzle");
		m_puzzle.gameObject.AddComponent<SkillManager>().heroActivatedSkillTurnsLabel = Make<UILabel>("HeroTurns");
		m_puzzle._targetManager = Make<TargetManager>("Target");
		m_puzzle._comboCounter = Make<ComboCounter>("Combo");
		m_puzzle._comboCounter.countLabel = Make<UILabel>("Count");
		m_puzzle._comboCounter.bonusLabel = Make<UILabel>("Bonus");
		// The one Tile object serves as all nine tile assets.
		m_puzzle._tileAssetsList = Many(tile, 9);
		m_puzzle._tileOverlaysList = m_puzzle._HorizontalPowerGemOverlayList = m_puzzle._verticalPowerGemOverlayList = Many(fx, 9);
		m_puzzle._emptyGameobject = tile;
		m_puzzle._stripeActivationPrefab = Make<StripeActivation>("Stripe").gameObject;
		// A 5 by 5 board; the markers below are spaced one unit apart, five across from the origin
		// and six up.
		m_puzzle._gridWidth = m_puzzle._gridHeight = 5;
		// No blue gem drops, so only the gems a test lays out count for the blue card.
		m_puzzle._yellowDropRate = m_puzzle._purpleDropRate = m_puzzle._greenDropRate = 1;
		m_puzzle.gemPositionsX = Markers(5, Vector3.right);
		m_puzzle.gemPositionsY = Markers(6, Vector3.up);
		m_puzzle.gemHolder = new GameObject("Gems").transform;
		m_puzzle._boardSprite = new GameObject("Board").transform;
		Child<Animator>(m_puzzle._boardSprite, "portraitCastAnchor");
		SkillGenericCastBg castBg = Child<SkillGenericCastBg>(m_puzzle._boardSprite, "castingBackgroundObject");
		castBg.castBG = Make<UISprite>("CastBg").gameObject.AddComponent<UISpriteAnimation>();
		castBg.slidingTexture1 = Make<UITexture>("Streak1");
		castBg.slidingTexture2 = Make<UITexture>("Streak2");
		m_puzzle.gemCamera = Make<Camera>("GemCam");
		m_puzzle._inGameMenu = Popup("Menu");
		m_puzzle._reshufflePopup = Popup("Reshuffle");
		m_puzzle._heroSkillBlockerPopup = Popup("HeroBlocker");
		m_puzzle._heroSkillBlockerDesc1 = Make<UILabel>("Desc1");
		m_puzzle._heroSkillBlockerDesc2 = Make<UILabel>("Desc2");
		m_puzzle.lootCoinsHUD = Make<UISprite>("Coins");
		m_puzzle.lootDarumaHUD = Make<UISprite>("Daruma");
		m_puzzle._enemyPlacement = new GameObject[3];
		// Placement n holds n + 1 children named "1" up to "n+1": Place0 has "1", Place2 has "1",
		// "2" and "3".
		for (int n = 0; n < 3; n++)
		{
			m_puzzle._enemyPlacement[n] = new GameObject("Place" + n);
			for (int i = 1; i <= n + 1; i++)
				new GameObject(i.ToString()).transform.parent = m_puzzle._enemyPlacement[n].transform;
		}
		Transform labels = new GameObject("Labels").transform;
		m_puzzle._waveLabel = Make<UILabel>("Wave").gameObject;
		m_puzzle._waveLabel.transform.parent = labels;
		// The boss message popup is inactive and hangs under the same Labels parent as the wave
		// label.
		Popup("Boss_message").transform.parent = labels;
		// The level's terrain prefab is content this project lacks: Start stops where it loads it.
		m_puzzle.bgController = Make<WaveTransitionController>("Terrain");
		return m_puzzle;
	}

	/// <summary>
	/// Made inactive so a test can see it come on through activeSelf.
	/// </summary>
	static GameObject Popup(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	static T Child<T>(Transform parent, string name) where T : Component
	{
		T c = Make<T>(name);
		c.transform.parent = parent;
		// Made by Make first and only then put under the parent.
		return c;
	}

	// Waits for the player's turn: the board takes moves again.
	void Turn()
	{
		// Up to 60 frames for the board to be disabled, which shows the move was taken, then up to
		// 900 for it to be enabled again; the messages tell which of the two waits failed.
		Assert.True(EngineLoop.StepUntil(() => !m_puzzle.areALLGemsEnabled, Frame, 60), "the move was taken");
		Assert.True(EngineLoop.StepUntil(() => m_puzzle.areALLGemsEnabled, Frame, 900), "the turn came back");
	}

	// Waits until the wave has come on and the first turn begins.
	void WaveIn()
	{
		// Up to 300 frames: the wave manager exists, its wave holds enemies, the first enemy is
		// active and no transition between waves is running.
		Assert.True(EngineLoop.StepUntil(() => m_puzzle.waveManager != null && m_puzzle.waveManager.CurrentWave.Count > 0
			&& Enemy.gameObject.activeSelf && !m_puzzle.isDoingTransitionBetweenBattle, Frame, 300), "the wave came on");
	}

	EnemyController Enemy
	{
		// The first enemy of the current wave; it reads the wave afresh each time, so after a new
		// wave it is a different enemy.
		get { return m_puzzle.waveManager.CurrentWave[0]; }
	}

	// Yellow and purple alternate: no run on the board.
	void Checkerboard()
	{
		GameObject[,] gems = m_puzzle.BoardGems;
		for (int x = 0; x <= gems.GetUpperBound(0); x++)
			for (int y = 0; y <= gems.GetUpperBound(1); y++)
				gems[x, y].GetComponent<Tile>().Type = (x + y) % 2 == 0 ? Tile.TileType.kYellow : Tile.TileType.kPurple;
	}

	GameObject Paint(int x, int y, Tile.TileType colour)
	{
		m_puzzle.BoardGems[x, y].GetComponent<Tile>().Type = colour;
		return m_puzzle.BoardGems[x, y];
	}

	void Swap(int x1, int y1, int x2, int y2)
	{
		// Calls the method by name, so a rename in PuzzleMain breaks only this test helper.
		Call(m_puzzle, "DoSwapMotionWithCheck", m_puzzle.BoardGems[x1, y1].GetComponent<Tile>(), m_puzzle.BoardGems[x2, y2].GetComponent<Tile>(), true);
	}

	// Three blue gems in the bottom row, the third one swapped in; returns them.
	List<GameObject> LineOfThree()
	{
		Checkerboard();
		List<GameObject> line = new List<GameObject>();
		// On the checkerboard, painting x = 0, 1 and 3 blue gives the row B B Y B Y; the swap
		// brings the blue from 3 to 2, giving B B B Y Y, and column 3 then reads Y Y P upward, so
		// only the blue line matches.
		foreach (int x in new int[] { 0, 1, 3 })
			line.Add(Paint(x, 0, Tile.TileType.kBlue));
		Swap(2, 0, 3, 0);
		// The list holds the three blue gem objects, which after the swap sit at x = 0, 1 and 2.
		return line;
	}

	int Count(Tile.TileType colour)
	{
		int n = 0;
		foreach (GameObject gem in m_puzzle.BoardGems)
			if (gem != null && gem.GetComponent<Tile>().Type == colour) n++;
		return n;
	}

	static GameObject[] Many(GameObject go, int n)
	{
		GameObject[] list = new GameObject[n];
		// Every slot holds the same instance.
		for (int i = 0; i < n; i++) list[i] = go;
		return list;
	}

	static GameObject[] Markers(int n, Vector3 step)
	{
		GameObject[] list = new GameObject[n];
		for (int i = 0; i < n; i++)
		{
			list[i] = new GameObject("Marker" + i);
			// Marker i sits at step times i: Markers(5, Vector3.right) gives x = 0 to 4.
			list[i].transform.position = step * i;
		}
		return list;
	}

	[Fact]
	public void ASwapThatLinesUpThreeBurstsThemAndHitsTheEnemyByElement()
	{
		// Level 5 with unit 22 as the only card; the first asserts show the card is blue and the
		// enemy red.
		Battle(5, 22);
		WaveIn();
		EnemyController enemy = Enemy;
		PlayerCard card = m_puzzle.player.playerCardsList[0];
		Assert.Equal(Tile.TileType.kBlue, card.Type);
		Assert.Equal(Tile.TileType.kRed, enemy._color);
		int hp = enemy.hp;

		List<GameObject> line = LineOfThree();
		Assert.True(EngineLoop.StepUntil(() => card.IsAttacking(), Frame, 300), "the card attacked");

		// Burst gems are destroyed, so each compares equal to null.
		Assert.All(line, gem => Assert.True(gem == null));
		Assert.True(BattleAchievementTracker.Instance.GemBurstBlue >= 3);
		int ap = card.PrimaryAP;
		// Each blue gem gives the blue card a third of its attack; the cascades burst only other colours.
		int perGem = Mathf.CeilToInt(card.GetActualAP() / 3f);
		Assert.Equal(Mathf.RoundToInt(3 * perGem * Service.Get<BattleManager>().GetComboMultiplier()), ap);
		// Blue hits red twice as hard, less the enemy's defence.
		Assert.Equal(hp - Mathf.Min(hp, ap * 2 - enemy.defense), enemy.hp);
	}

	[Fact]
	public void TwoLinesInOneMoveRaiseTheComboMultiplier()
	{
		Battle(5, 22);
		WaveIn();
		PlayerCard card = m_puzzle.player.playerCardsList[0];
		Checkerboard();
		foreach (int x in new int[] { 0, 1, 3 })
			Paint(x, 0, Tile.TileType.kBlue);
		// The red gem that goes to (3,0) lines up with two reds above it.
		Paint(2, 0, Tile.TileType.kRed);
		Paint(3, 1, Tile.TileType.kRed);
		Paint(3, 2, Tile.TileType.kRed);
		Swap(2, 0, 3, 0);
		Assert.True(EngineLoop.StepUntil(() => card.IsAttacking(), Frame, 300), "the card attacked");

		int combos = BattleAchievementTracker.Instance.ComboCount;
		Assert.True(combos >= 2);
		float multiplier = Service.Get<BattleManager>().GetComboMultiplier();
		// For example, with 2 combos and a perComboBonus of 25 the multiplier is 1 + 25 / 100 =
		// 1.25; the last argument compares to 3 decimal places.
		Assert.Equal(1f + (combos - 1) * PuzzleConstants.Instance.perComboBonus / 100f, multiplier, 3);
		Assert.Equal(Mathf.RoundToInt(3 * Mathf.CeilToInt(card.GetActualAP() / 3f) * multiplier), card.PrimaryAP);

		Turn();
		// Once the turn has come back, the multiplier is 1 again.
		Assert.Equal(1f, Service.Get<BattleManager>().GetComboMultiplier());
	}

	[Fact]
	public void AnEnemyAttacksWhenItsTurnCounterRunsOut()
	{
		Battle(5, 22);
		WaveIn();
		EnemyController enemy = Enemy;
		// Raised so the enemy outlives both lines and stays on to attack.
		enemy.hp = enemy.maxHp = 100000;
		PlayerController player = m_puzzle.player;
		int hp = player.GetCurrentHP();
		// The counter starts at 2, drops by one with each move, and after the enemy attacks it is
		// back at 2.
		Assert.Equal(2, enemy.TurnsBeforeAttack);

		LineOfThree();
		Turn();
		Assert.Equal(1, enemy.TurnsBeforeAttack);
		Assert.Equal(hp, player.GetCurrentHP());

		LineOfThree();
		Turn();
		// The player loses exactly the enemy's attack value.
		Assert.Equal(hp - enemy.attack, player.GetCurrentHP());
		Assert.Equal(2, enemy.TurnsBeforeAttack);
	}

	[Fact]
	public void AUnitSkillCastsAfterItsPortraitAndConvertsGems()
	{
		// Volt's Charge Up turns at most six purple gems yellow.
		Battle(5, 51);
		WaveIn();
		Checkerboard();
		// The 5 by 5 checkerboard has 13 yellow (x + y even) and 12 purple, so the six converted
		// below leave 6 purple and 19 yellow.
		int purple = Count(Tile.TileType.kPurple), yellow = Count(Tile.TileType.kYellow);
		SkillCastGeneric skill = m_puzzle.player.playerCardsList[0].GetComponent<SkillCastGeneric>();
		Assert.Equal(SkillBase.State.Charging, skill.state);

		skill.InstantChargeSkill();
		skill.LaunchConfirmationDialog(false);
		// Opening the confirmation dialog disables the board before the skill starts.
		Assert.False(m_puzzle.areALLGemsEnabled);
		skill.StartSkill();
		EngineLoop.Step(60, Frame);
		// 60 frames in, no gem has changed yet.
		Assert.Equal(purple, Count(Tile.TileType.kPurple));

		EngineLoop.Step(45, Frame);
		Assert.Equal(purple - 6, Count(Tile.TileType.kPurple));
		Assert.Equal(yellow + 6, Count(Tile.TileType.kYellow));
		Assert.Equal(1, BattleAchievementTracker.Instance.UnitSkillsUsed);
		Assert.Equal(SkillBase.State.Charging, skill.state);
		// After the cast, its energy is emptied and it goes back to charging.
		Assert.Equal(0, skill.currentEnergy);
		Assert.True(m_puzzle.areALLGemsEnabled && m_puzzle.CanPerformAction());
	}

	[Fact]
	public void TheHeroPowerCostsOneAndItsPoisonTicksEachEnemyTurnUntilItRunsOut()
	{
		// The hero skill, Flame Burst: poison on every enemy and every green gem made red.
		Battle(5, 22, 13);
		WaveIn();
		EnemyController enemy = Enemy;
		enemy.hp = enemy.maxHp = 100000;
		// Two corners are painted green, so there are green gems to turn red whatever the board
		// dropped.
		Paint(0, 0, Tile.TileType.kGreen);
		Paint(4, 4, Tile.TileType.kGreen);
		int red = Count(Tile.TileType.kRed), green = Count(Tile.TileType.kGreen);
		// Set to 2 so the check below shows a cost of exactly one.
		Player.hero_power = 2;
		SkillManager skills = m_puzzle.GetComponent<SkillManager>();

		skills.OnHeroPowerClicked();
		Assert.True(BattlePrefabsManager.Instance._heroSkillConfirmPopup.activeSelf);
		SkillHeroCastGeneric hero = m_puzzle.GetComponent<SkillHeroCastGeneric>();
		// The hero's 3D model is content this project lacks: no animator to play his cast.
		Set(hero, "animator", null);
		hero.StartSkill();
		EngineLoop.Step(30, Frame);
		Assert.Equal(1, Player.hero_power);
		Assert.Equal(0, Count(Tile.TileType.kGreen));
		Assert.Equal(red + green, Count(Tile.TileType.kRed));

		// The poison strikes at each enemy turn, three times. (How hard it strikes is worked out after
		// its tray icon, a prefab this project lacks, so only that it strikes is checked.)
		for (int turn = 1; turn <= 3; turn++)
		{
			int hp = enemy.hp;
			// Called directly as one enemy turn; the 30 frames after it let the poison's tick
			// land.
			enemy.UpdateCounters();
			EngineLoop.Step(30, Frame);
			Assert.True(enemy.hp < hp);
			// While it runs the hero power cannot be used again.
			skills.OnHeroPowerClicked();
			Assert.Equal(1, Player.hero_power);
			Assert.True(m_puzzle._heroSkillBlockerPopup.activeSelf);
			// Closes the blocker popup again, so the next round's check sees it open anew.
			m_puzzle.ToggleHeroSkillBlockerPopup();
		}
		int left = enemy.hp;
		enemy.UpdateCounters();
		EngineLoop.Step(30, Frame);
		// A fourth enemy turn does no damage, and the poison component is gone.
		Assert.Equal(left, enemy.hp);
		Assert.Null(enemy.GetComponent<StatusEffectDOT>());
		skills.OnHeroPowerClicked();
		Assert.False(m_puzzle._heroSkillBlockerPopup.activeSelf);
		// Once the poison is over, the hero skill is fully charged and the blocker no longer
		// shows.
		Assert.Equal(SkillBase.State.FullyCharged, hero.state);
	}

	[Fact]
	public void DelayTurnsAndAComboShieldActOnTheEnemy()
	{
		Battle(5, 31);
		WaveIn();
		EnemyController enemy = Enemy;
		enemy.hp = enemy.maxHp = 100000;

		// Shade's Time Lock, cast on its own: one more turn before every enemy attacks.
		m_puzzle.player.playerCardsList[0].gameObject.AddComponent<SkillCastGeneric>().initializeWithSkillID(4, false);
		EngineLoop.Step(3, Frame);
		Assert.Equal(3, enemy.TurnsBeforeAttack);
		StatusEffectDelayTurns delay = enemy.GetComponent<StatusEffectDelayTurns>();
		enemy.UpdateCounters();
		// One enemy turn uses up the delay: TurnsLeft is 0.
		Assert.Equal(0, delay.TurnsLeft);
		enemy.UpdateCounters();
		EngineLoop.Step(1, Frame);
		// A second enemy turn and one more frame remove the delay component.
		Assert.Null(enemy.GetComponent<StatusEffectDelayTurns>());

		// A shield that holds until more than one combo is made in a turn.
		SkillEnemyComboShield shield = enemy.gameObject.AddComponent<SkillEnemyComboShield>();
		shield.skillInfo = new MMobSpecialSkill();
		shield.skillInfo.mob_special_id = (int)MobSkillType.ComboShield;
		shield.skillInfo.number_of_cast = 1;
		shield.StartSkill();
		EngineLoop.Step(1, Frame);
		Damage hit = new Damage(1000);
		int hp = enemy.hp;
		enemy.ReceiveDamage(hit, false, false);
		// While the shield holds, a hit of 1000 takes exactly 1 hp.
		Assert.Equal(hp - 1, enemy.hp);
		BattleManager battle = Service.Get<BattleManager>();
		// Two matches registered in the same turn make more than one combo, and that breaks the
		// shield.
		battle.RegisterMatch(new List<GameObject>(new GameObject[] { Paint(0, 0, Tile.TileType.kRed) }), true);
		battle.RegisterMatch(new List<GameObject>(new GameObject[] { Paint(1, 0, Tile.TileType.kBlue) }), true);
		hp = enemy.hp;
		enemy.ReceiveDamage(hit, false, false);
		// With the shield down, the hit does 1000 less the enemy's defence.
		Assert.Equal(hp - (1000 - enemy.defense), enemy.hp);
		// A new enemy turn brings the shield back: hits do 1 again.
		enemy.UpdateCounters();
		hp = enemy.hp;
		enemy.ReceiveDamage(hit, false, false);
		Assert.Equal(hp - 1, enemy.hp);
	}

	[Fact]
	public void TheLeadersLeaderSkillHealsTheTeamAsEachWaveBegins()
	{
		// Splash II leads with Water Leader: 20% of the team's HP back as each wave begins.
		Battle(2, 23);
		WaveIn();
		PlayerController player = m_puzzle.player;
		Enemy.hp = Enemy.maxHp = 100000;
		// Half the team's max HP, attacking after one turn, so the team is hurt before the heal
		// and the gain can be seen.
		Enemy.attack = player.GetMaxHP() / 2;
		Enemy.TurnsBeforeAttack = 1;
		LineOfThree();
		Turn();
		int hp = player.GetCurrentHP();

		// Set to 1 so the next line kills it and wave 2 begins.
		Enemy.hp = 1;
		LineOfThree();
		Turn();
		WaveIn();
		Assert.Equal(2, m_puzzle.waveManager.CurrentWaveId);
		// For example, max HP 1000 and hp 500 give 500 + 1000 * 20 / 100 = 700; the division is
		// integer.
		Assert.Equal(hp + player.GetMaxHP() * 20 / 100, player.GetCurrentHP());
	}

	[Fact]
	public void TheEnemiesOfAShieldedGroupComeOnWithAComboShield()
	{
		// Level 8 opens with mob group 4, whose special is a combo shield: every hit does 1 damage.
		Battle(8, 22);
		WaveIn();
		List<EnemyController> wave = m_puzzle.waveManager.CurrentWave;
		Assert.True(EngineLoop.StepUntil(() => wave.TrueForAll(e => e.GetComponent<StatusEffectComboShield>() != null)
			&& m_puzzle.CanPerformAction(), Frame, 300), "the shields came up");
		LineOfThree();
		Turn();
		int lost = 0;
		foreach (EnemyController e in wave)
			lost += e.maxHp - e.hp;
		// The sum over every enemy of the wave is 1: under the combo shield only a single point of
		// damage got through.
		Assert.Equal(1, lost);
	}

	[Fact]
	public void ClearingTheLastWaveWinsAndFillsBattleData()
	{
		Battle(2, 22);
		int coins = Player.GetCoins();
		WaveIn();
		Enemy.hp = 1;
		LineOfThree();
		Turn();
		// Level 2 has two waves: after the first one is cleared, wave 2 is current.
		Assert.Equal(2, m_puzzle.waveManager.CurrentWaveId);
		BattleData data = Player.battleData;
		// No victory yet with a wave left.
		Assert.False(data.victory);

		WaveIn();
		Assert.Equal(2, data.curr_wave);
		foreach (EnemyController e in m_puzzle.waveManager.CurrentWave)
			e.hp = 1;
		LineOfThree();
		Turn();
		LineOfThree();
		Assert.True(EngineLoop.StepUntil(() => data.victory, Frame, 600), "the battle was won");
		// Three moves in all: one in wave 1 and two in wave 2.
		Assert.Equal(3, data.turns_taken);
		Assert.Equal(30, data.exp_gained);
		Assert.True(data.combos_achieved >= 3);
		Assert.True(data.coins_gained >= 200);
		// The coins won are added to the player's coins when the battle is won.
		Assert.Equal(coins + (int)data.coins_gained, Player.GetCoins());
		// Winning records the reward for level 2 with cond1 set.
		Assert.True(Player.GetReward(2).cond1);
	}

	[Fact]
	public void LosingAllHpLosesTheBattle()
	{
		Battle(5, 22);
		int coins = Player.GetCoins();
		WaveIn();
		Enemy.hp = Enemy.maxHp = 100000;
		Enemy.attack = 100000;
		Enemy.TurnsBeforeAttack = 1;
		LineOfThree();
		// Up to 600 frames for the 100000-attack enemy, on a one-turn counter, to bring the team's
		// HP to 0.
		Assert.True(EngineLoop.StepUntil(() => m_puzzle.player.GetCurrentHP() == 0, Frame, 600), "the enemy drained the HP");
		EngineLoop.Step(30, Frame);
		Assert.False(m_puzzle.areALLGemsEnabled);
		Assert.False(m_puzzle.CanPerformAction());

		// Turning down the retry ends the battle lost: no coins gained, coins unchanged, and no
		// reward record for level 5.
		m_puzzle.OnPressedRetryNo();
		Assert.False(Player.battleData.victory);
		Assert.Equal(0u, Player.battleData.coins_gained);
		Assert.Equal(coins, Player.GetCoins());
		Assert.Null(Player.GetReward(5));
	}
}
