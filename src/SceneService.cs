/*
 * Names the game's scenes and routes each scene change through a transition scene behind a fade.
 * LoadScene stores the requested scene and loads TransitionScene first; once there,
 * OnTransitionSceneFinished asks for the stored scene, which then loads directly. The shared
 * GameStatus.LoadingScene flag lets only one load coroutine start at a time. That coroutine raises
 * the pre-load event, fades out, closes popups, records the last and current scene, loads the
 * level asynchronously, clears the flag and raises the post-load event. It then preloads assets
 * when entering BattleScene and fades back in. RefreshCurrentScene reloads the current scene the
 * same way without changing the recorded scenes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using EvbeDor;
using UnityExtensions;

public class SceneService : CSingleton {

	public string StartScene {
		get { return "StartScene"; }
	}

	public string GameScene {
		get { return "Slot"; }
	}

	public string MainScreenScene {
		get { return "MainScreen"; }
	}

	public string AreaSelectScene {
		get { return "AreaSelect"; }
	}

	public string DungeonSelectScene {
		get { return "DungeonSelect"; }
	}

	public string BattleScene {
		get { return "BattleScene"; }
	}

	public string PuzzleScene {
		get { return "PuzzleScene"; }
	}

	public string QuestScene {
		get { return "QuestScene"; }
	}

	public string TeamScene {
		get { return "TeamScene"; }
	}

	public string UnitScene {
		get { return "UnitScene"; }
	}

	public string ShopScene {
		get { return "ShopScene"; }
	}

	public string GachaScene {
		get { return "GachaScene"; }
	}

	public string SocialScene {
		get { return "SocialScene"; }
	}

	public string InboxScene {
		get { return "InboxScene"; }
	}

	public string TransitionScene {
		get { return "TransitionScene"; }
	}

	public string LastScene {
		get { return m_lastScene; }
	}

	public string CurrentScene {
		get { return m_currentScene; }
	}

	public string SceneAfterTransition {
		get { return m_sceneAfterTransition; }
	}

	/// <summary>
	/// Static events raised by both coroutines: pre-load before the fade-out, and post-load once
	/// the level has loaded.
	/// </summary>
	public static event GalnovoAction OnPreSceneLoaded;
	public static event GalnovoAction OnPostSceneLoaded;

	private string m_lastScene;
	private string m_currentScene;
	private string m_sceneAfterTransition;
	
	private Fade m_fade;
	
	private bool isTransitioning;

	void Awake() {
		m_lastScene = string.Empty;
		// The first scene is taken to be StartScene, so a StartScene request made before any load
		// is ignored by LoadScene.
		m_currentScene = StartScene;
		m_sceneAfterTransition = string.Empty;

		// PopupService must be available when this object wakes, since the fade component is
		// fetched from it here.
		m_fade = Service.Get<PopupService>().Fade.GetComponentInChildren<Fade>();
	}

	public void Restart(string language = "") {
		LoadScene(StartScene, language);
	}

	public void EnterMainScreen() {
		LoadScene(MainScreenScene);
	}

	public void EnterAreaSelect() {
		LoadScene(AreaSelectScene);
	}
	
	public void EnterDungeonSelect() {
		LoadScene(DungeonSelectScene);
	}

	public void EnterGame() {
		LoadScene(GameScene);
	}

	public void EnterStartScene() {
		LoadScene(StartScene);
	}

	public void EnterBattleScene() {
		LoadScene(BattleScene);
	}

	public void EnterPuzzleScene() {
		LoadScene(PuzzleScene);
	}
	
	public void EnterTeamScene() {
		LoadScene(TeamScene);
	}
	
	public void EnterQuestScene() {
		LoadScene(QuestScene);
	}
	
	public void EnterUnitScene() {
		LoadScene(UnitScene);
	}
	
	public void EnterSocialScene() {
		LoadScene(SocialScene);
	}

	public void EnterGachaScene() {
		LoadScene(GachaScene);
	}

	public void EnterInboxScene() {
		LoadScene(InboxScene);
	}

	public void EnterTransitionScene() {
		LoadScene(TransitionScene);
	}

	public void OnTransitionSceneFinished() {
		// Loads the scene stored by the redirect in LoadScene; because the current scene is then
		// TransitionScene, it loads without another redirect.
		LoadScene(m_sceneAfterTransition);
	}

	public void LoadScene(
		string sceneName,
		string language = "",
		Dictionary<string, object> otherParams = null
	) {
		// Asking for StartScene while already on it does nothing, so Restart on the start screen
		// is a no-op.
		if (m_currentScene == sceneName && sceneName == StartScene)
			return;
		
		// Only warns; the call goes on and reloads the transition scene.
		if (sceneName == TransitionScene && CurrentScene == TransitionScene)
			D.Warn("Undefined Transitioning State");

		// For example, asking for ShopScene from MainScreen stores ShopScene and loads
		// TransitionScene. Only the scene name is kept, so language and otherParams are not passed
		// to this recursive call.
		if (sceneName != TransitionScene && CurrentScene != TransitionScene) {
			m_sceneAfterTransition = sceneName;
			LoadScene(TransitionScene);
			return;
		}

		// While a load is running, further requests are dropped, not queued.
		if (!GameStatus.LoadingScene) {
			GameStatus.LoadingScene = true;
			this.StartTask(LoadSceneCoroutine(sceneName, language, otherParams));
		}
	}

	public void RefreshCurrentScene() {
		if (!GameStatus.LoadingScene) {
			GameStatus.LoadingScene = true;
			this.StartTask(RefreshSceneCoroutine());	
		}
	}

	private IEnumerator RefreshSceneCoroutine() {
		SceneService.OnPreSceneLoaded.InvokeEvent();
		yield return this.StartTask(m_fade.FadeOutCoroutine()).UntilDone;

		m_fade.SetProgress(0.1f);

		Service.Get<PopupService>().CloseAllPopups();

		// Reloads the current scene; the last and current scene stay as they were and no battle
		// preload runs.
		AsyncOperation async = Application.LoadLevelAsync(m_currentScene);

		yield return async;

		m_fade.SetProgress(1.0f);
		
		D.Warn(m_currentScene + " is refreshed successfully!");
		
		GameStatus.LoadingScene = false;
		
		SceneService.OnPostSceneLoaded.InvokeEvent();

		// unload unused asset
		Service.Get<AssetService>().UnloadUnusedAssetsFromResource();
		
		yield return this.StartTask(m_fade.FadeInCoroutine()).UntilDone;
	}

	private IEnumerator LoadSceneCoroutine(
		string sceneName,
		string language,
		Dictionary<string, object> otherParams
	) {
		SceneService.OnPreSceneLoaded.InvokeEvent();

		yield return this.StartTask(m_fade.FadeOutCoroutine()).UntilDone;

		m_fade.SetProgress(0.1f);

		// close all popup
		Service.Get<PopupService>().CloseAllPopups();

		// Recorded before the load starts, so post-load handlers already see the new scene in
		// CurrentScene and the previous one in LastScene.
		m_lastScene = m_currentScene;
		m_currentScene = sceneName;

		AsyncOperation async = Application.LoadLevelAsync(sceneName);

		yield return async;

		m_fade.SetProgress(1.0f);

		// Cleared before the post-load event and the battle preloading, so a new LoadScene call is
		// accepted from this point on.
		GameStatus.LoadingScene = false;

		SceneService.OnPostSceneLoaded.InvokeEvent();

		BattleData data;
		

		switch (sceneName) {
			case "BattleScene":
				#region preload stuff for BattleScene
			
				data = Service.Get<BattleManager>().currentBattleData;

				SoundAssetService soundAssetService = Service.Get<SoundAssetService>();
				soundAssetService.Load();

				// preload for unit character data
				// leader
				// preload the unit assets including customized skill and customized LS
				UnitAssetService unitAssetService = Service.Get<UnitAssetService>();
				// The leader is always loaded. The friend leader is loaded only when present, and
				// friend support and team units only when their Evolve is null.
				unitAssetService.Load(data.leader);

				// friend leader
				if (data.friendLeader != null) {
					// preload unit asset
					unitAssetService.Load(data.friendLeader);
				}

				// friend support
				if (data.friendSupport != null) {
					if (data.friendSupport.Evolve == null) {
						// preload unit asset
						unitAssetService.Load(data.friendSupport);
					}
				}

				// team 1
				foreach (Unit p in data.team1) {
					if (p.Evolve == null) {
						// preload unit asset
						unitAssetService.Load(p);
					}
				}

				// team2
				foreach (Unit p in data.team2) {
					if (p.Evolve == null) {
						// preload unit asset
						unitAssetService.Load(p);
					}
				}

				// Used as a set of mob ids; the stored value is always 1.
				Dictionary<uint, int> mobs = new Dictionary<uint, int>();
				
				// preload for wave data
				foreach (WaveData wave in data.waves) {
					foreach (MobUnit mob in wave.mobUnits) {
						// for boss group
						if (mob.IsBossGroup) {
							EvbeDor.MetaTable<MBossGroup> mbossTable = 
								new EvbeDor.MetaTable<MBossGroup>(Service.Get<BinReader>());

							MBossGroup bossGroup = mbossTable.Rows.Find(
								x => x.id == mob.bossGroupId
							);
							
							foreach (MobUnit bossUnitInsideBossGroup in bossGroup.Mobs) {
								if (!mobs.ContainsKey(bossUnitInsideBossGroup.mobId)) {
									mobs.Add(bossUnitInsideBossGroup.mobId, 1);
								}
							}
						}
						// for mob group
						else if (mob.IsMobGroup) {
							EvbeDor.MetaTable<MMobGroup> mmobTable = 
								new EvbeDor.MetaTable<MMobGroup>(Service.Get<BinReader>());

							MMobGroup mobGroup = mmobTable.Rows.Find(
								x => x.id == mob.mobGroupId
							);

							foreach (MobUnit mobUnitInsideMobGroup in mobGroup.Mobs) {
								if (!mobs.ContainsKey(mobUnitInsideMobGroup.mobId)) {
									mobs.Add(mobUnitInsideMobGroup.mobId, 1);
								}
							}
						}
						else {
							if (!mobs.ContainsKey(mob.mobId)) {
								mobs.Add(mob.mobId, 1);
							}
						}
					} // END - foreach (MobUnit mob in wave.mobUnits)
				} // END - foreach (WaveData wave in data.waves)
				
				#endregion // END preload stuff for BattleScene
				
				#region UNIT_CHARACTER
				// preload unit (unit character) assets
				foreach (MobUnit unit in data.waves[0].mobUnits) {
					// Needs at least one wave, or indexing waves[0] throws. Only first-wave units
					// whose ids were collected into mobs are loaded; group entries are not.
					if (mobs.ContainsKey(unit.mobId)) {
						// preload unit asset
						unitAssetService.Load(unit);
					}
				}
				#endregion // END UNIT_CHARACTER
				
				// Sound
				Dictionary<uint,int> soundMobs = new Dictionary<uint, int>();

				#region MASTER_LOOT
				// Loot mobs not yet listed are added to both mobs and soundMobs, so their sounds
				// load below.
				List<MMasterLoot> lootStatus = GameUtility.GetLootStatus();
				foreach (MMasterLoot masterLoot in lootStatus) {
					if (!mobs.ContainsKey(masterLoot.MobId)) {
						if (!soundMobs.ContainsKey(masterLoot.MobId)) {
							mobs.Add(masterLoot.MobId, 1);
							soundMobs.Add(masterLoot.MobId, 1);
						}
					}
				}
				#endregion // END MASTER_LOOT
				
				// Every wave unit's own mobId, group entries included, also gets its sounds
				// loaded. Each id is loaded only once; for example, if three waves all contain mob
				// 12, its sounds load a single time.
				foreach (WaveData wave in data.waves) {
					foreach (MobUnit unit in wave.mobUnits) {
						if (!soundMobs.ContainsKey(unit.mobId)) {
							soundMobs.Add(unit.mobId, 1);
						}
					}
				}
				
				foreach (uint id in soundMobs.Keys) {
					soundAssetService.LoadMonsterSounds(id);
				}
				break;
		}

		// The fade-in starts only after the preload calls above return.
		yield return this.StartTask(m_fade.FadeInCoroutine()).UntilDone;
	}
}
