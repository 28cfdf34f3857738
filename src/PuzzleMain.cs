/*
 * Runs one puzzle battle scene: a match-three board held in gemArray, whose cleared gems charge
 * player cards that then attack waves of enemies. Update drains two delegate lists each frame.
 * Update functions run every frame until they remove themselves, and transition functions run
 * once, in the frame after they were queued. A turn goes from input (UpdatePuzzleWaitForMove)
 * through a tweened swap, match detection, burst coroutines counted by _animHoldCount, board
 * refill and cascade checks, then card attacks, the win or loot check, enemy attacks and the lose
 * check, and back to input. Special gems (stripes, bombs, hyper gems) branch off this loop through
 * coroutines that rejoin it by queuing a transition, while tutorial setup, loot, retry popups and
 * quitting with analytics hang off the same shared state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityExtensions;

/// <summary>
/// Most references are set in the inspector, but Start overwrites player, battleManager and
/// waveManager with FindObjectOfType results, so those scene lookups win over inspector values.
/// </summary>
public class PuzzleMain : MonoBehaviour {
	#region TO BE REMOVED / RE-READ
	
	// UI Stuff
	public GameObject hud = null;
	
	/// <summary>
	/// Receives every cleared gem list through RegisterMatch and owns the PlayerCards whose AP the
	/// burst trails raise; the attack, heal and turn-reset steps all go through it.
	/// </summary>
	public BattleManager battleManager;

	/// <summary>
	/// Tapping an enemy while input is active makes it the next target here; GetTarget and
	/// GetNextProbablyAliveTarget read targets back from it before falling back to the wave list.
	/// </summary>
	public TargetManager _targetManager;
	
	// gameplay moves
	public PlayerController player;
	
	// AI moves
	Holoville.HOTween.Tweener _swapTweener;
	/// <summary>
	/// Last fall tween returned by RegenBoard; UpdateRegenBots and CheckForComboCoroutine poll it,
	/// and a null value counts as a board that has already settled.
	/// </summary>
	Holoville.HOTween.Tweener _gemRegenTweener;
   	EvbeDor.Task _gemRegenTask;
    /// <summary>
    /// Set by AddFlyOffAnimation for its one-second curved flight toward _enemyTarget.
    /// </summary>
    Holoville.HOTween.Tweener _takeOffTweener;
    Holoville.HOTween.Tweener _attackTweener;
	
	/// <summary>
	/// Local position the gem holder settles on after the entry slide; OnCompleteBoardSlideIn snaps
	/// the holder here while the board sprite goes to local zero.
	/// </summary>
	[SerializeField]
	Vector3 _gemHolderStopPos = Vector3.zero;
	
	/// <summary>
	/// Parent of every gem created or recycled onto the board; gems are scaled by the aspect-ratio
	/// offset only after being parented here, so the scale applies in this transform's space.
	/// </summary>
	public Transform gemHolder = null;
	public Transform _boardSprite = null;	
	
	public GameObject		_AOEPoint;
	
	#region Factory Vars
	
	/// <summary>
	/// Named stages of a battle, stored through CurrentState and NextState; the per-frame
	/// sequencing in this class is chained through the delegate lists rather than a switch on this
	/// value.
	/// </summary>
	public enum PuzzleState
	{
		NullState,
		EntryState,
		WaveStart,
		HealOverTimeUpdate,
		PuzzleWaitForMove,
		PuzzleCheckForCombo,
		SkillActivation,
		HyperBotAnimation,
		DualSpecialBotActivation,
		HyperPlusStripeActivation,
		HyperPlusBombActivationPart1,
		HyperPlusBombActivationPart2,
		BotsAttack,
		RegenBots,
		PreAttackAnim,
		AttackAnim,
		CheckWin,
		NextWave,
		EnemySkill,
		EnemyAttack,
		ReflectDamage,
		CheckLoseState,
		VictoryState,
		LoseState,
		WaitState,
	};
	private PuzzleState _puzzleState;
    
    public delegate void PuzzleDelegate();
    
    /// <summary>
    /// Written by SetStateWithDelay and its coroutine, by OnCompleteTweenChangeState and by
    /// WaitForHyperPlusBombInitialActivation.
    /// </summary>
    private PuzzleState _nextPuzzleState;
    
    /// <summary>
    /// Added as a component by InitBoard and disabled there when a tutorial controller exists, so
    /// every hint call below checks both null and enabled.
    /// </summary>
    private PuzzleHint _puzzleHint;
    
    // Drop rates
    public int _redDropRate;
    /// <summary>
    /// Each rate is a weight: InitializeDropsTable gives a color that many keys in the drop table,
    /// reading the red, blue, green, yellow, purple and heal rates.
    /// </summary>
    public int _blueDropRate;
    public int _greenDropRate;
    public int _yellowDropRate;
    public int _purpleDropRate;
    public int _hyperDropRate;
    public int _powerDropRate;
    public int _starDropRate;
    public int _horizontalDropRate;
    public int _verticalDropRate;
    public int _timerDropRate;
	public int _healDropRate;
	
	/// <summary>
	/// Overlay prefabs indexed by TilePower for powers other than the stripes; the two stripe lists
	/// below are indexed by TileType instead, so each color has its own stripe art.
	/// </summary>
	public GameObject[]	_tileOverlaysList;
	public GameObject[]	_HorizontalPowerGemOverlayList;
	public GameObject[]	_verticalPowerGemOverlayList;
	
    public GameObject _indicator;
    
    /// <summary>
    /// Board cells indexed [x, y], with x below _gridWidth and y below _gridHeight. Falling gems
    /// move toward lower y, and refills spawn one row past the top index. Every Tile on the board
    /// is expected to carry indices equal to its cell, which the swap and refill code keeps in step
    /// through SetIndices.
    /// </summary>
    public GameObject[,] gemArray;
    
    private GameObject _currentIndicator;
    
    // Store gems in grid
    private GameObject _swappedGemA;
    /// <summary>
    /// With _swappedGemA, holds the pair from the last committed swap; GenerateSpecialGems prefers
    /// them as the spot for a new special gem, and the hyper and dual-special coroutines read the
    /// pair.
    /// </summary>
    private GameObject _swappedGemB;
    /// <summary>
    /// Tap selection: the first tapped gem, cleared after a swap or a rejected pair; the debug
    /// converters act on it.
    /// </summary>
    private GameObject selectedGemA;
    private GameObject selectedGemB;
    private List<SwapPair> swapPairList = new List<SwapPair>();
    
    /// <summary>
    /// Functions called every frame by Update until they remove themselves. Adds skip duplicates,
    /// and because C# delegates compare equal by target and method, a freshly built PuzzleDelegate
    /// finds or removes the instance added earlier.
    /// </summary>
    private List<PuzzleDelegate> updateFunctionList = new List<PuzzleDelegate>();
    /// <summary>
    /// One-shot functions: Update copies and clears this list before calling them, so anything
    /// queued during a transition runs in the next frame.
    /// </summary>
    private List<PuzzleDelegate> transitFunctionList = new List<PuzzleDelegate>();
    /// <summary>
    /// Removals applied in bulk by CleanupUpdateFunctionList, so they can be requested while the
    /// update list is being walked.
    /// </summary>
    private List<PuzzleDelegate> updateFunctionCleanupList = new List<PuzzleDelegate>();
	
	#endregion
	
	#region Instantiate Gem
	
	/// <summary>
	/// Gem prefabs indexed by the integer value of TileType; InstantiateNewGem needs an entry for
	/// every type it is asked to build.
	/// </summary>
	public GameObject[] _tileAssetsList;
	/// <summary>
	/// Placeholder prefab whose Tile is TileType.kEmpty; cleared cells hold one until RegenBoard
	/// drops a gem into the cell or replaces the placeholder with a new gem.
	/// </summary>
	public GameObject _emptyGameobject;
	public GameObject _particleExplosion;
	
	#endregion
	
	#region Enemy Variables
	
	public WaveManager waveManager;
    /// <summary>
    /// Special gems built by GenerateSpecialGems and kept inactive; PlaceSpecialGems activates them
    /// and puts them into gemArray after the bursting gems have been replaced by empty cells.
    /// </summary>
    private ArrayList _specialTiles = new ArrayList();
    /// <summary>
    /// Debug toggle: when false, swaps still animate and commit through OnCompleteSwapAnimation,
    /// but no matching, bursting or turn counting happens.
    /// </summary>
    private bool _enableMatching = true;
    public bool _canTransitDiagonally;
	private int _scoreTotal;
	
	public int _gridWidth;
	public int _gridHeight;
	public float _gridScale;
	
	public float _liftOffHeight;
	
	private bool _showFullDebug;
	
	public GameObject[] _enemyPool;
	public GameObject _enemyTarget;
    public GameObject[] _enemies;
    /// <summary>
    /// Layouts indexed by enemy count minus one; TransitionWaveStart parents the i-th enemy under
    /// the child named i+1 of the chosen layout.
    /// </summary>
    public GameObject[] _enemyPlacement;
    public GameObject _crossHairAsset;
    private GameObject _crossHair;

    public GameObject _playerAttackPoint;
	
	// player stuff
	public int _playerHp;
	/// <summary>
	/// Start and ResetPuzzle copy this into _playerHp.
	/// </summary>
	public int _playerBaseHp;
 	public UILabel _labelPlayerHp;
	
    /// <summary>
    /// Gems currently bursting; TransitionBotsAttack replaces and destroys all of them in one pass,
    /// and input refuses to swap any gem still listed.
    /// </summary>
    private List<GameObject> _attackingBots = new List<GameObject>();
	#endregion

	#region Animation Variables
	
	public GameObject[] _matchEffects;
	public Animation ultimateAnimation = null;
	/// <summary>
	/// Number of bursts still running in AddToAttackingBotsCO; WaitForTakeOffToFinish,
	/// UpdateBotsAttack and the hyper coroutines wait for zero before the board moves on.
	/// </summary>
	private int _animHoldCount;
	public GameObject		_stripeActivationPrefab;
	#endregion
	
	// background
	public GameObject	_waveLabel;
	public BattleBackground _battleBackground;
	public GameObject	background3D;
	public WaveTransitionController bgController;

	public ComboCounter _comboCounter;

	CharacterMeshController characterMeshController;
	BattleData battleData;

	/// <summary>
	/// Set to the striped gem of a hyper-plus-stripe swap; TransitionHyperPlusStripeActivation
	/// reads its color.
	/// </summary>
	Tile tileTriggerForHyperStripe;
	/// <summary>
	/// When set, CheckForComboCoroutine clears the most common color and bursts this tile, but only
	/// after regular matches and bomb children are exhausted.
	/// </summary>
	Tile tileHyperCombinedWithBomb;
	public GameObject startNode;
	
	/// <summary>
	/// Scene markers for board coordinates: GetGemPosition takes x from the column marker and y
	/// from the row marker. The row array needs one entry past the top row, because refills start
	/// at row index _gridHeight.
	/// </summary>
	public GameObject[] gemPositionsX;
	public GameObject[] gemPositionsY;
	
	/// <summary>
	/// Guards InitBoard so later waves keep the existing board and the drop table is built once.
	/// </summary>
	bool boardInitialized = false;
	bool activeSkillInitialized = false;
	public bool areALLGemsEnabled
	{
		get{return currentGemState;}
	}
	/// <summary>
	/// Last value given to SetGemState; gems created afterwards by InstantiateNewGem or the refill
	/// copy it, so a board disabled during an animation stays disabled for new gems too.
	/// </summary>
	bool currentGemState = true;
	
	public Camera enemyCamera;
	
	public Camera gemCamera;
	public Camera projectileCamera;
	
	/// <summary>
	/// Debug toggle: when on, input stays registered while a swap resolves, except during scripted
	/// tutorial sequences.
	/// </summary>
	bool enableBlitz = false;
	bool allowEnemyToAttack = false;
	public UISprite gameLegendHUD;
	
	// Treasure UI on top right screen
	public UISprite lootCoinsHUD;
	public UISprite lootDarumaHUD;

	public UILabel lootCoinsLabelHUD;
	public UILabel lootDarumaLabelHUD;
	
	/// <summary>
	/// Start seeds the HUD labels from these counters; TransitionGetLoot later writes the labels
	/// from battleData totals.
	/// </summary>
	uint lootCoinsCount = 0;
	uint lootDarumaCount = 0;
	
	GameObject bossMessage = null;
	
	public GameObject extraTutorialOverlay;
	
	/// <summary>
	/// Counted once per committed move and passed to the battle completion calls in QuitScene.
	/// </summary>
	private int turnsTaken;
	private int combosAchieved;
	private int highestComboAchieved;
	private int combosThisTurn;
	/// <summary>
	/// Time.time of the latest match activity; refreshed by matched swaps and on every frame while
	/// bursts are held.
	/// </summary>
	private float LastMatchTime;
	private bool isMatching;
	/// <summary>
	/// Set by TransitionAttackAnim from predicted damage; while true, StartNewTurn and
	/// AddPuzzleWaitForMoveWithChecks withhold input because the wave is about to end.
	/// </summary>
	private bool allEnemiesWillDie;
	/// <summary>
	/// Raised by PlaceInterruptState and by a loss, cleared by LiftInterruptState and
	/// ResetPlayerForRetry; while set, the guarded helper will not re-register input.
	/// </summary>
	private bool interruptCombo;
	/// <summary>
	/// When true, UpdatePuzzleWaitForMove returns at once; set through RemoveInput, AddInput and
	/// SetInputOnBoardEnabled.
	/// </summary>
	private bool disableInputOnBoard;
	
	public GameObject _inGameMenu;
	public GameObject _retryPopup;
	public GameObject _winPopup;
	public GameObject _reshufflePopup;
	public GameObject _enemySkillPopup;
	public GameObject _heroSkillBlockerPopup;
	public UILabel _heroSkillBlockerDesc1;
	public UILabel _heroSkillBlockerDesc2;
	
	private SkillManager _skillManager;
	private PuzzleAspectRatio aspectRatio;
	private CustomBoard boardSource;
	private TutorialController tutorialController;
	
	/// <summary>
	/// Its swipe direction components are cast to int and added to the touched gem's indices to
	/// find the neighbour to swap with.
	/// </summary>
	private Swipe swipeController = new Swipe();
	private List<GameObject> attackingCards = new List<GameObject>();
	private List<EnemyController> attackingEnemies = new List<EnemyController>();
	/// <summary>
	/// Loot pickups waiting on screen; TransitionFlyLootToHUD flies them to the HUD and each
	/// arrival removes one.
	/// </summary>
	public List<GameObject> OnScreenLoot = new List<GameObject>();
	/// <summary>
	/// Normal enemy skills, all started together once the special list is empty.
	/// </summary>
	private List<SkillEnemyBase> enemyAttackNormalSkillList = new List<SkillEnemyBase>();
	/// <summary>
	/// Special enemy skills, started one per call of TransitionPopEnemySpecialSkills.
	/// </summary>
	private List<SkillEnemyBase> enemyAttackSpecialSkillList = new List<SkillEnemyBase>();
	/// <summary>
	/// Striped or bomb-child gems created by a hyper combination; CheckForComboCoroutine bursts up
	/// to two of them per cascade cycle, and line and bomb-child clears skip them so each waits its
	/// own turn.
	/// </summary>
	private List<GameObject> hyperGemTargets = new List<GameObject>();
	/// <summary>
	/// Holds every board gem during a double-hyper sweep; FindMatch ignores listed gems, so no
	/// regular match forms while the sweep is still running.
	/// </summary>
	private List<GameObject> doubleHyperGemTarget = new List<GameObject>();
	
	public float kIdleIntervalToTriggerAttack = 1f;
	
	/// <summary>
	/// True while ShowWaveInfo brings the next wave in.
	/// </summary>
	public bool isDoingTransitionBetweenBattle
	{
		get { return m_isDoingTransitionBetweenBattle; }
	}
	
	public List<SkillEnemyBase> EnemyAttackSpecialSkillList
	{
		get { return enemyAttackSpecialSkillList; }
	}
	
	public List<SkillEnemyBase> EnemyAttackNormalSkillList
	{
		get { return enemyAttackNormalSkillList; }
	}
	
	/// <summary>
	/// Highest valid x index, which is _gridWidth - 1 once Start has built the array.
	/// </summary>
	public int TilesXBound()
	{
		return gemArray.GetUpperBound(0);
	}
	
	/// <summary>
	/// Highest valid y index, which is _gridHeight - 1.
	/// </summary>
	public int TilesYBound()
	{
		return gemArray.GetUpperBound(1);
	}
	
	public GameObject[,] BoardGems
	{
		get { return gemArray; }
	}
	
	public PuzzleState CurrentState
	{
		get { return _puzzleState; }
		private set { _puzzleState = value; }
	}
	
	public PuzzleState NextState
	{
		get { return _nextPuzzleState; }
		set { _nextPuzzleState = value; }
	}
	
	/// <summary>
	/// Queues a one-shot transition; without allowDuplicates, a delegate equal to one already
	/// queued is ignored, so a transition requested twice in one frame runs once.
	/// </summary>
	private void AddFunctionToTransitionFunctionList(PuzzleDelegate func, bool allowDuplicates = false)
	{
		if (!allowDuplicates && transitFunctionList.Contains(func))
			return;
		
		transitFunctionList.Add(func);
		Debug.Log("Adding:" + func.Method.Name);
	}
	
	/// <summary>
	/// Registers a per-frame function under the same duplicate rule, so repeated requests to enable
	/// input add UpdatePuzzleWaitForMove only once.
	/// </summary>
	private void AddFunctionToUpdateFunctionList(PuzzleDelegate func, bool allowDuplicates = false)
	{
		if (!allowDuplicates && updateFunctionList.Contains(func))
			return;
		
		updateFunctionList.Add(func);
		Debug.Log("Adding:" + func.Method.Name);
	}
	
	/// <summary>
	/// List.Remove uses delegate equality, so a new PuzzleDelegate for the same method removes the
	/// registered one; removing a function that is absent changes nothing.
	/// </summary>
	private void RemoveFunctionFromUpdateFunctionList(PuzzleDelegate func)
	{
		updateFunctionList.Remove(func);
		Debug.Log("Removing:" + func.Method.Name);
	}
	
	/// <summary>
	/// Applies deferred removals; does nothing when none are pending.
	/// </summary>
	private void CleanupUpdateFunctionList()
	{
		if (updateFunctionCleanupList.Count == 0)
			return;
		
		foreach (PuzzleDelegate func in updateFunctionCleanupList)
			updateFunctionList.Remove(func);
		
		updateFunctionCleanupList.Clear();
	}
	
	public TutorialController Tutorial
	{
		get { return tutorialController; }
	}
	
    /// <summary>
    /// Flips the shared debug flag that makes OnGUI draw its buttons.
    /// </summary>
    public void ToggleDebug() {
        PuzzleConstants.Instance.ShowDebug = !PuzzleConstants.Instance.ShowDebug;
    }
    
    /// <summary>
    /// Debug panel drawn only while PuzzleConstants.Instance.ShowDebug is on. Positions and sizes
    /// are laid out for a 480-pixel-wide screen and scaled by Screen.width / 480: on a 960-pixel
    /// screen the scale is 2, buttons become 100 by 80 and the first column sits at x 140.
    /// </summary>
    void OnGUI()
    {
        float scaleHack = Screen.width/480.0f;
        float width = 50.0f * scaleHack;
        float height = 40.0f * scaleHack;
        if (PuzzleConstants.Instance.ShowDebug)
        {
            // The label names the state a press switches to, not the current one.
            if (GUI.Button(new Rect(70.0f * scaleHack, 40.0f * scaleHack,width,height), _enableMatching ? "OFF" : "ON" ))
            {
                ToggleMatching();
            }
            
            if (GUI.Button(new Rect(70.0f * scaleHack, 80.0f * scaleHack,width,width), enableBlitz ? "Blitz On" : "Blitz Off" ))
            {
                enableBlitz = !enableBlitz;
            }
            
            // The conversion buttons act on selectedGemA, which only the tap path sets; with
            // nothing selected they return without effect.
            if (GUI.Button(new Rect(130.0f  * scaleHack, 40.0f * scaleHack, width, height), "Hyper"))
            {
                ConvertSelectedToHyperGem();
            }
            
            if(GUI.Button(new Rect(190.0f *scaleHack,40.0f * scaleHack,width,height), "Horiz"))
            {
                ConvertSelectedToHorizontal();
            }
            
            if(GUI.Button(new Rect(250.0f * scaleHack,40.0f * scaleHack,width,height), "Vert"))
            {
                ConvertSelectedToVertical();
            }
            
            if(GUI.Button(new Rect(310.0f * scaleHack,40.0f * scaleHack,width,height), "Blaster"))
            {
                ConvertSelectedToBlaster();
            }
            
            if(GUI.Button(new Rect(370.0f * scaleHack,40.0f * scaleHack,width,height), "Blocker"))
            {
                ConvertSelectedToBlocker();
            }
            
            if (GUI.Button(new Rect(430.0f * scaleHack,40.0f * scaleHack,width,height),"Reset"))
            {
                ResetPuzzle();
            }
			
			if (GUI.Button(new Rect(130.0f * scaleHack, 80.0f * scaleHack, width, height), "Cute1"))
			{
				characterMeshController.StartAnimation(CharacterAnimType.Cute1);
			}
			
			if (GUI.Button(new Rect(190.0f * scaleHack,80.0f * scaleHack,width,height),"Cute2"))
			{
				characterMeshController.StartAnimation(CharacterAnimType.Cute2);
			}
			
			if (GUI.Button(new Rect(250.0f * scaleHack,80.0f * scaleHack,width,height),"Power1"))
			{
				characterMeshController.StartAnimation(CharacterAnimType.Power1);
			}
			
			if (GUI.Button(new Rect(310.0f * scaleHack,80.0f * scaleHack,width,height),"Power2"))
			{
				characterMeshController.StartAnimation(CharacterAnimType.Power2);
			}
			
			if (GUI.Button(new Rect(370.0f * scaleHack,80.0f * scaleHack,width,height),"Super"))
			{
				characterMeshController.StartAnimation(CharacterAnimType.Super);
			}
			
			if (GUI.Button(new Rect(430.0f * scaleHack,80.0f * scaleHack,width,height),"Ulti"))
			{
				characterMeshController.StartUltimateAnim();
			}
			
			if (GUI.Button(new Rect(70.0f * scaleHack,120.0f * scaleHack,width,height), "Quit"))
			{
				QuitScene(true);
			}
			
			if (GUI.Button(new Rect(130.0f * scaleHack,120.0f * scaleHack,width,height), "Win"))
			{
				characterMeshController.StartVictoryAnimation();
			}
			
			if (GUI.Button(new Rect(190.0f * scaleHack,120.0f * scaleHack,width,height), "Continue"))
			{
				characterMeshController.EndVictoryAnimation();
			}
			
			if (GUI.Button(new Rect(250.0f * scaleHack,120.0f * scaleHack,width,height), "LevelUp"))
			{
				characterMeshController.StartLevelUpAnimation();
			}
			
			if (GUI.Button(new Rect(310.0f * scaleHack,120.0f * scaleHack,width,height), "Defeat"))
			{
				characterMeshController.StartDefeatAnimation();
			}
						
			if (GUI.Button(new Rect(370.0f * scaleHack,120.0f * scaleHack,width,height), "Revive"))
			{
				characterMeshController.StartReviveAnimation();
			}
			
			if (GUI.Button(new Rect(430.0f * scaleHack,120.0f * scaleHack,width,height), "RstBoard"))
			{
				ResetBoard(true);
			}
        }
    }
    
    public void ToggleMatching()
    {
        _enableMatching = !_enableMatching;
    }
    
    #region Unity events
    /// <summary>
    /// Runs before Start and picks the tutorial overlay. With no game player it only marks fake
    /// data and returns, leaving the HUD and tutorial untouched. Tutorial step 0 loads the first
    /// tutorial node; otherwise the quest id in battleData picks a node prefab, and any other quest
    /// id loads none.
    /// </summary>
    void Awake()
    {
        AnalyticsManager.trackViewCount("PUZZLE_SCENE");
		// Initialize the service locator
		EvbeDor.Service.Init();
		
		if(GameUtility.GetGamePlayer() == null)
		{
			PuzzleConstants.Instance.UseFakeData = true;
			return;
		}
        
        if(hud)
        {
            hud.SetActive(false);
        }

		battleData = GameUtility.GetGamePlayer().battleData;
		GameObject tempNode = null;
		
		if (GameUtility.GetGamePlayer().tutorialStep == 0)
    	{
			// The instantiated prefab carries the TutorialController that Start later finds with
			// FindObjectOfType.
			tempNode = Instantiate(Resources.Load("Puzzle/Tutorial/TutorialNode0")) as GameObject;
			tempNode.GetComponent<TutorialController>().currentNode = TutorialNode.Node0;
    	}
	    else if (battleData != null)
	    { 
			Debug.Log("qid "+battleData.qid);
			TutorialNode tutNode;
			switch(battleData.qid)
			{
			case 24000101:
				tempNode = Instantiate(Resources.Load("Puzzle/Tutorial/TutorialNode1")) as GameObject;
				tutNode = TutorialNode.Node1;
				break;
			
			case 24000202:
				tempNode = Instantiate(Resources.Load("Puzzle/Tutorial/TutorialNode2")) as GameObject;
				tutNode = TutorialNode.Node2;
				break;
			
			case 24000303:
				tempNode = Instantiate(Resources.Load("Puzzle/Tutorial/TutorialNode3")) as GameObject;
				tutNode = TutorialNode.Node3;
				break;
			
			case 24000404:
				tempNode = Instantiate(Resources.Load("Puzzle/Tutorial/TutorialNode4")) as GameObject;
				tutNode = TutorialNode.Node4;
				break;
							
			case 24000505:
				tempNode = Instantiate(Resources.Load("Puzzle/Tutorial/TutorialNode5")) as GameObject;
				tutNode = TutorialNode.Node5;
				break;
		
			// Quest ids without a tutorial leave tempNode null, so the node assignment below is
			// skipped.
			default:
				tutNode = TutorialNode.Node0;
				break;
			}
			
			if(tempNode)
				tempNode.GetComponent<TutorialController>().currentNode = tutNode;
	    }
    }
	
	/// <summary>
	/// World position for board cell (x, y), read from the column and row markers, with z fixed at
	/// -1. Swaps, falls and reverts all tween gems to these points, so moving a marker in the scene
	/// moves every gem that settles on it.
	/// </summary>
	Vector3 GetGemPosition(int x, int y)
	{
		float _currX = gemPositionsX[x].transform.position.x;
		float _currY = gemPositionsY[y].transform.position.y;		
		return new Vector3(_currX, _currY, -1.0f);
	}
	
    // Use this for initialization
    void Start () 
	{
		// Builds the battle in order: closes the HUD, sizes gemArray, queues TransitionWaveStart
		// for the first Update, finds scene collaborators, loads wave data, then picks terrain,
		// music and UI offsets.
		HUDService service = EvbeDor.Service.Get<HUDService>();
		service.OpenHUD(false);

		if(lootCoinsLabelHUD)
			lootCoinsLabelHUD.text = lootCoinsCount.ToString();
		
		if(lootDarumaLabelHUD)
			lootDarumaLabelHUD.text = lootDarumaCount.ToString();
		
		_skillManager = gameObject.GetComponent<SkillManager>();
		
		_playerHp = _playerBaseHp;
        // Allocated here but filled by InitBoard, which TransitionWaveStart queues; anything
        // reading cells before then sees nulls.
        gemArray = new GameObject[_gridWidth,_gridHeight];
		
        // First transition of the battle; it runs on the first Update and starts wave one.
        AddFunctionToTransitionFunctionList(new PuzzleDelegate(TransitionWaveStart));
        IsActivatingSkill = false;
        
        //initialize portrait
        aspectRatio = FindObjectOfType(typeof(PuzzleAspectRatio)) as PuzzleAspectRatio;
        boardSource = FindObjectOfType(typeof(CustomBoard)) as CustomBoard;
        tutorialController = FindObjectOfType(typeof(TutorialController)) as TutorialController;
		characterMeshController = FindObjectOfType(typeof(CharacterMeshController)) as CharacterMeshController;
		player = FindObjectOfType(typeof(PlayerController)) as PlayerController;
		battleManager = FindObjectOfType(typeof(BattleManager)) as BattleManager;
		waveManager = FindObjectOfType(typeof(WaveManager)) as WaveManager;
		EvbeDor.Service.Get<SoundService>().Stop("BGM_TITLE");
		
		// Tutorial step 0 uses a single scripted wave; other battles load waves from battleData
		// unless fake data is in use.
		if (battleData != null) {
			if(GameUtility.GetGamePlayer().tutorialStep == 0)
				waveManager.TotalWaves = 1;
			else if (!PuzzleConstants.Instance.UseFakeData)
			{
				waveManager.LoadBattleData();
			}
		}
		
		// Background start point handed to the wave transition controller; stays 1 unless a level
		// terrain asset is found.
		int startPoint = 1;

		if (GameUtility.GetGamePlayer()!=null && GameUtility.GetGamePlayer().tutorialStep == 0)
		{
            gemHolder.localPosition = Vector3.zero;
            _boardSprite.localPosition = Vector3.zero;
            background3D = Instantiate(Resources.Load("Backgrounds/terrain0")) as GameObject;
			EvbeDor.Service.Get<SoundService>().PlayNormalBattleBGM(null);
		}
		else if (battleData != null && battleData.GetLevelStats() != null)
		{
			UnityEngine.Object terrain = EvbeDor.Service.Get<BattleAssetService>().GetTerrainWithKey(battleData.GetLevelStats().GetTerrain());
			// Double negation uses Unity's object truth test, so a missing or destroyed asset
			// counts as absent.
			if (!!terrain)
			{			
                background3D = Instantiate(terrain) as GameObject;
				startPoint = battleData.GetLevelStats().GetStartPoint();
			}
            else
            {
				background3D = Instantiate(Resources.Load("Backgrounds/terrain1")) as GameObject;
            }
            
            EvbeDor.Service.Get<SoundService>().PlayNormalBattleBGM(battleData.GetLevelStats().GetNormalBattleSound());
		}
        
        // Fallback when no branch above produced a background, for example when running without
        // battle data.
        if (background3D == null)
        {
			background3D = Instantiate(Resources.Load("Backgrounds/terrain1")) as GameObject;
			EvbeDor.Service.Get<SoundService>().PlayNormalBattleBGM(null);
        }
        
		if (!!background3D)
		{
			bgController = background3D.GetComponent<WaveTransitionController>();
			bgController.Init(startPoint);
		}
        
        _playTime = 0f;

        // These offsets compensate for screens taller than the designed height by half the
        // difference: with a root height of 1136 and a designed height of 960, the heal bar and
        // enemy panel move down 88 units and the status icon tray moves up 176.
        BattlePrefabsManager.Instance._particleHealBar.transform.localPosition -= new Vector3(0f, (EvbeDor.EvbeDorUtilities.RootScreenHeight() - EvbeDor.EvbeDorUtilities.designedHeight) * 0.5f, 0f);
        
        StatusEffectsIconTray effectIconTrayParticles = _boardSprite.GetComponentInChildren<StatusEffectsIconTray>();
        if (!!effectIconTrayParticles) {
            Vector3 offset = (Vector3.up * ((EvbeDor.EvbeDorUtilities.RootScreenHeight() - EvbeDor.EvbeDorUtilities.designedHeight) * 0.5f)) * 2.0f;
            effectIconTrayParticles.transform.localPosition += offset;
        }

        UIPanel enemyPanel = enemyCamera.GetComponentInChildren<UIPanel>();
        if (!!enemyPanel) {
            enemyPanel.transform.localPosition -= new Vector3(0f, (EvbeDor.EvbeDorUtilities.RootScreenHeight() - EvbeDor.EvbeDorUtilities.designedHeight) * 0.5f, 0f);
        }
    }
	
	/// <summary>
	/// Slides the gems and the board sprite to local zero over 0.6 s. Both tweens share one
	/// parameter set, so OnCompleteBoardSlideIn runs once per tween; it only assigns positions, so
	/// the second call changes nothing.
	/// </summary>
	public void StartEntrySequence() {
		Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms().Prop("localPosition", Vector3.zero).
			Ease(Holoville.HOTween.EaseType.EaseInExpo).OnComplete(OnCompleteBoardSlideIn);
		Holoville.HOTween.HOTween.To(gemHolder, 0.6f, parms);
		Holoville.HOTween.HOTween.To(_boardSprite, 0.6f, parms);
	}
	
	private void OnCompleteBoardSlideIn(Holoville.HOTween.TweenEvent data) {
		 _boardSprite.localPosition = Vector3.zero;
         gemHolder.localPosition = _gemHolderStopPos;        
	}
	
    #endregion
    
    #region Instantiate and Generate Gems
    /// <summary>
    /// Builds the first board column by column (x outer, y inner), which
    /// InstantiateRandomGemNoCombo relies on: the two cells to the left and the two below are
    /// filled before each cell is chosen. When a CustomBoard is present its scripted gems for each
    /// column are used first, and random gems fill in when it has none left.
    /// </summary>
    private void InitBoard() {
        // The drop table is built once here; a second call to InitializeDropsTable would restart
        // its keys at 0 and Dictionary.Add would throw on the duplicates.
        InitializeDropsTable();
        
        if(boardSource) {
            for(int i = 0; i < _gridWidth; ++i) {
                for(int j = 0; j < _gridHeight; ++j) {
                    Transform tempGem = boardSource.GetGemAtColumn(i);
                    
                    if(tempGem) {
                        Tile tempTile = tempGem.gameObject.GetComponent<Tile>();
                        
                        if(tempTile) {
                            tempTile.SetGemEnabled(true);
                            tempTile.CreateEmptyGem = true;
                            tempTile.SetIndices(i, j);
                        }
                        
                        Vector3 scale = tempGem.localScale;
                        tempGem.parent = gemHolder;
                        // Scaled after parenting so the aspect-ratio offset applies in gemHolder's
                        // space.
                        tempGem.localScale = tempGem.localScale * aspectRatio.AROffset;
                        tempGem.position = GetGemPosition(i, j);
                        gemArray[i, j] = tempGem.gameObject;
                        // GemMovement is the component RegenerateBoard uses to build each gem's
                        // fall task.
                        tempTile.gameObject.AddComponent<GemMovement>();
                    } else {
                        GameObject obj = InstantiateRandomGemNoCombo(GetGemPosition(i, j), i, j);
                        gemArray[i, j] = obj;
                    }
                }
            }
        }
        else
        {
            for(int i = 0; i <= _gridWidth - 1; ++i) {
                for(int j = 0; j <= _gridHeight - 1; ++j) {
                    GameObject obj = InstantiateRandomGemNoCombo(GetGemPosition(i,j), i, j);
                    gemArray[i, j] = obj;
                }
            }
        }
		
		boardInitialized = true;
		
        //initialize hints
        _puzzleHint = (gameObject.AddComponent(typeof(PuzzleHint)) as PuzzleHint);
        
        // Tutorials guide the player themselves, so the automatic hint component stays off.
        if (_puzzleHint && tutorialController) _puzzleHint.enabled = false;
    }
        
	/// <summary>
	/// Fills each _enemies slot with a prefab from _enemyPool placed at the matching
	/// _enemyPlacement point and parented to gemHolder; _enemyPlacement needs at least as many
	/// entries as _enemies.
	/// </summary>
	private void SpawnRandomEnemies()
	{
		for(int i = 0; i <= _enemies.GetUpperBound(0); i++)
		{
			int random = UnityEngine.Random.Range(0,_enemyPool.GetUpperBound(0));
			_enemies[i] = Instantiate(_enemyPool[random],_enemyPlacement[i].transform.position, transform.rotation) as GameObject;
			_enemies[i].transform.parent = gemHolder;
		}
	}
	
    /// <summary>
    /// Builds a weighted table with one integer key per unit of weight, with keys counting up from
    /// 0 across the colors. With red 3, blue 2 and the rest 0, keys 0 to 2 map to red and 3 to 4 to
    /// blue, so a uniform pick over 0..4 yields red three times in five. No entry carries a power.
    /// </summary>
    private void InitializeDropsTable()
    {
        int count = 0;
        for (int i = 0; i < _redDropRate; ++i)
            _dropTable.Add(count++,new TypeAndPower(Tile.TileType.kRed,Tile.TilePower.kEmpty));
        for (int i = 0; i < _blueDropRate; ++i)
             _dropTable.Add(count++,new TypeAndPower(Tile.TileType.kBlue,Tile.TilePower.kEmpty));
        for (int i = 0; i < _greenDropRate; ++i)
             _dropTable.Add(count++,new TypeAndPower(Tile.TileType.kGreen,Tile.TilePower.kEmpty));
        for (int i = 0; i < _yellowDropRate; ++i)
             _dropTable.Add(count++,new TypeAndPower(Tile.TileType.kYellow,Tile.TilePower.kEmpty));
        for (int i = 0; i < _purpleDropRate; ++i)
             _dropTable.Add(count++,new TypeAndPower(Tile.TileType.kPurple,Tile.TilePower.kEmpty));
		for (int i = 0; i < _healDropRate; ++i)
			_dropTable.Add(count++,new TypeAndPower(Tile.TileType.kPink,Tile.TilePower.kEmpty));
    }
    
    
        
    /// <summary>
    /// Value pair stored in the drop table; a failed TryGetValue leaves the struct at its default.
    /// </summary>
    public struct TypeAndPower
    {
        public Tile.TileType type;
        public Tile.TilePower power;
        public TypeAndPower(Tile.TileType _type, Tile.TilePower _power)
        {
            type = _type;
            power = _power;
        }
    }
    
    private Dictionary<int,TypeAndPower> _dropTable = new Dictionary<int, TypeAndPower>();
    /// <summary>
    /// Draws a uniform key below the table size, so each color appears in proportion to its rate.
    /// Refills use this version, where a match on arrival is allowed and becomes a cascade.
    /// </summary>
    private GameObject InstantiateRandomGem(Vector3 pos, int indexX, int indexY)
    {
        int randomNo = UnityEngine.Random.Range(0,_dropTable.Count);
        TypeAndPower randomTypeAndPower;
        _dropTable.TryGetValue(randomNo, out randomTypeAndPower);
        
        return InstantiateNewGem(pos, indexX, indexY, randomTypeAndPower.type, randomTypeAndPower.power);
    }
    
    /// <summary>
    /// Rejection sampling for the first board and for reshuffles: it redraws until the pick would
    /// not complete three in a row with the two cells at lower x or the two at lower y. Higher
    /// cells are not checked because the fill order has not reached them. The table needs at least
    /// two colors, or the loop never ends at a cell whose two lower neighbours already share the
    /// only color.
    /// </summary>
    private GameObject InstantiateRandomGemNoCombo(Vector3 pos, int indexX, int indexY)
    {
        TypeAndPower randomTypeAndPower;
        
        while(true)
        {
            bool isValid = true;
            
            int randomNo = UnityEngine.Random.Range(0, _dropTable.Count);
            
            _dropTable.TryGetValue(randomNo, out randomTypeAndPower);
        
            // Only cells with two filled neighbours on that side can complete a run.
            if(indexX > 1)
            {
                Tile.TileType left1 = gemArray[indexX - 1, indexY].GetComponent<Tile>()._tileType;
                Tile.TileType left2 = gemArray[indexX - 2, indexY].GetComponent<Tile>()._tileType;
                
                if(randomTypeAndPower.type == left1 && randomTypeAndPower.type == left2) {
                    isValid = false;
                }
            }

            if(indexY > 1)
            {
                Tile.TileType below1 = gemArray[indexX, indexY - 1].GetComponent<Tile>()._tileType;
                Tile.TileType below2 = gemArray[indexX, indexY - 2].GetComponent<Tile>()._tileType;
                
                if(randomTypeAndPower.type == below1 && randomTypeAndPower.type == below2) {
                    isValid = false;
                }
            }
            
            if(isValid) {
                break;
            }
        }
        
        return InstantiateNewGem(pos, indexX, indexY, randomTypeAndPower.type, randomTypeAndPower.power);
    }
    
    /// <summary>
    /// Creates a gem object but does not store it in gemArray; callers place it. The prefab comes
    /// from _tileAssetsList by type, indices and power are set, the gem starts enabled or disabled
    /// to match currentGemState, and it gets the aspect-ratio scale and a GemMovement.
    /// </summary>
    public GameObject InstantiateNewGem(Vector3 pos, int indexX, int indexY, Tile.TileType tileType, Tile.TilePower power)
    {        
        if((int)tileType > _tileAssetsList.GetUpperBound(0))
        {
            Debug.Log(tileType.ToString());
        }

        GameObject go = Instantiate(_tileAssetsList[(int)tileType], new Vector3(pos.x, pos.y, pos.z), transform.rotation) as GameObject;
        
        Tile tile = go.GetComponent<Tile>();
        tile.SetGemEnabled(currentGemState);
        
        tile.CreateEmptyGem = true;
        
        tile.Type = tileType;
        tile.Power = power;
        tile.SetIndices(indexX, indexY);
		
		// Plain and hyper gems have no overlay; every other power gets an overlay child, so the
		// overlay moves and is destroyed with its gem.
		if(power != Tile.TilePower.kEmpty && power != Tile.TilePower.kHyper)
		{
			GameObject obj;
			//Hori and Vert move pivot to center
			if(power == Tile.TilePower.kHorizontal || power == Tile.TilePower.kVertical )
			{
				obj = Instantiate(power == Tile.TilePower.kHorizontal ? _HorizontalPowerGemOverlayList[(int)tileType] : _verticalPowerGemOverlayList[(int)tileType], new Vector3(go.transform.position.x,go.transform.position.y,-0.125f), transform.rotation) as GameObject;
			}
			else
			{
				obj = Instantiate(_tileOverlaysList[(int)power], new Vector3(go.transform.position.x,go.transform.position.y,-0.125f), transform.rotation) as GameObject;
			}
			obj.transform.parent = go.transform;
			// Heal power also marks the tile as healing.
			if(power == Tile.TilePower.kHeal)
        	{
				tile.IsHealing = true;
			}
		}
        
        Vector3 scale = go.transform.localScale;
        go.transform.parent = gemHolder;
        go.transform.localScale = go.transform.localScale * aspectRatio.AROffset;
        go.AddComponent<GemMovement>();
        
        return go;
    }
    #endregion

    /// <summary>
    /// The frame loop. Both lists are copied before use, so functions may add or remove entries
    /// while they run. Update functions go first, then the queued transitions, which are cleared
    /// before they run so anything they queue waits a frame. Play time accumulates here for the
    /// analytics sent by QuitScene.
    /// </summary>
    void Update()
    {   
        List<PuzzleDelegate> updateList =
            new List<PuzzleDelegate>(updateFunctionList);
        
        foreach(PuzzleDelegate func in updateList) {
            func();
        }
        
        // Change state
        List<PuzzleDelegate> newList = new List<PuzzleDelegate>(transitFunctionList);
        transitFunctionList.Clear();       
        
        foreach(PuzzleDelegate func in newList) {
            func();
        }

        // Keeps the legend panel in step with the player setting, touching it only when the two
        // differ.
        if (gameLegendHUD != null &&
            gameLegendHUD.gameObject.activeSelf != EvbeDor.Service.Get<PlayerService>().ShowLegend) {
      		gameLegendHUD.gameObject.SetActive(EvbeDor.Service.Get<PlayerService>().ShowLegend);
        }

        _playTime = _playTime + Time.deltaTime;
    }
    #endregion
	
	// HYPER BALL DEAL
    private bool IsMatchingHyperTile(ref GameObject hyperGem, ref GameObject targetTile)
    {
        // True when either gem's type is hyper; such a swap resolves through
        // ShowCharacterAnimationThenDoActionForHyper instead of regular matching.
        Tile hyperGemScript = hyperGem.GetComponent<Tile>();
        Tile targetGemScript = targetTile.GetComponent<Tile>();
        
        if(hyperGemScript._tileType != Tile.TileType.kHyper && targetGemScript._tileType != Tile.TileType.kHyper) {
            return false;
        }
        
        return true;
    }
    
    /// <summary>
    /// Collects the gems a hyper gem clears when swapped with targetGem: every gem of targetGem's
    /// type, found by scanning the whole board. Returns null when the first argument is not hyper.
    /// When targetGem is also hyper, every cell is added first.
    /// </summary>
    List<GameObject> MatchHyperTile(Tile hyperGem, Tile targetGem)
    {
        int numberOfTimes = 0;
        if(hyperGem._tileType != Tile.TileType.kHyper)
            return null;
        
        List<GameObject> tileMatches = new List<GameObject>();
        
        if(targetGem._tileType == Tile.TileType.kHyper)
        {
            for(int i = 0; i <= gemArray.GetUpperBound(0); ++i) 
            {
                for(int j = 0; j <= gemArray.GetUpperBound(1); ++j) 
                {
                    tileMatches.Add(gemArray[i, j]);
                    numberOfTimes++;
                }
            }
        }

        for(int i = 0; i <= gemArray.GetUpperBound(0); ++i)
        {
            for(int j = 0; j <= gemArray.GetUpperBound(1); ++j)
            {
                Tile tile = gemArray[i, j].GetComponent<Tile>();

                if(tile._tileType == targetGem._tileType)
                {
                    tileMatches.Add(gemArray[i,j]);
                    numberOfTimes++;
                }
            }
        }
        
        Debug.Log(numberOfTimes);

        return tileMatches;
    }

    /// <summary>
    /// Picks the cell for a special gem when neither swapped gem is in the match. Per axis: if
    /// every tile has a distinct coordinate, it takes the integer average; otherwise the most
    /// frequent coordinate. A run at x 2, 3, 4 on y 3 gives x (2+3+4)/3 = 3 and y 3. An L with
    /// cells (1,1), (1,2), (1,3), (2,1), (3,1) gives x 1 and y 1, its corner.
    /// </summary>
    private GameObject GetMiddleTile(List<GameObject> TileList)
    {   
        Tile tileMiddle = null;

        // Generate sum of x and y
        Dictionary<int,int> sumOfX = new Dictionary<int,int>();
        Dictionary<int,int> sumOfY = new Dictionary<int,int>();
        
        foreach(GameObject go in TileList)
        {
            Tile tileScript = go.GetComponent<Tile>();
            if(sumOfX.ContainsKey(tileScript._x)) {
                sumOfX[tileScript._x]++;
            } else {
                sumOfX[tileScript._x] = 1;
            }
            
            if(sumOfY.ContainsKey(tileScript._y)) {
                sumOfY[tileScript._y]++;
            } else {
                sumOfY[tileScript._y] = 1;
            }
        }  
        
        // Get dictionary of each with count of each row and col
        int xValue = 0;       
        int yValue = 0;
        if(sumOfX.Count == TileList.Count)
        {
            int totalX = 0;
            foreach(int x in sumOfX.Keys) {
                totalX += x;
            }
            
            // Integer division truncates, so a run of four at x 2 to 5 gives 14/4 = 3.
            xValue = totalX/sumOfX.Count;
        }
        else
        {
            int max = Int32.MinValue;
            foreach(int x in sumOfX.Keys) {
                if(sumOfX[x] > max) {
                    max = sumOfX[x];
                    xValue = x;
                }
            }
        }
        
        if(sumOfY.Count == TileList.Count)
        {
            int totalY = 0;
            foreach(int y in sumOfY.Keys) {
                totalY += y;
            }
            
            yValue = totalY/sumOfY.Count;
        }
        else
        {
            int max = Int32.MinValue;
            foreach(int y in sumOfY.Keys) {
                if(sumOfY[y] > max) {
                    max = sumOfY[y];
                    yValue = y;
                }
            }
        }
        return gemArray[xValue,yValue];
    }

    /// <summary>
    /// One match group: its tiles, its span along x (width) and y (height), and any special gems
    /// generated from it.
    /// </summary>
    public class MatchClass
    {
        public List<GameObject> tileList;
        public List<GameObject> specialGemGenerated;

        public MatchClass()
        {
            width = 0;
            height = 0;
            tileList = new List<GameObject>();
            specialGemGenerated = new List<GameObject>();
        }

        /// <summary>
        /// Adds the tiles not already present, then recomputes width and height from the tiles' own
        /// indices. The 1000 starting minimum assumes board indices stay below 1000. Merging three
        /// tiles at x 2, y 1..3 with three at y 1, x 2..4 gives five tiles with width 3 and height
        /// 3.
        /// </summary>
        public void MergeTileList(List<GameObject> incomingList)
        {
            foreach(GameObject go in incomingList) {
                if(!tileList.Contains(go)) {
                    tileList.Add(go);
                }
            }
            
            // Reset bounds
            int xMin = 1000;
            int yMin = 1000;
            int xMax = 0;
            int yMax = 0;
            
            foreach(GameObject go in tileList) {
                Tile t = go.GetComponent<Tile>();
                if(t._x < xMin) {
                    xMin = t._x;
                }
                
                if(t._x > xMax) {
                    xMax = t._x;
                }
                
                if(t._y < yMin) {
                    yMin = t._y;
                }
                
                if(t._y > yMax) {
                    yMax = t._y;
                }
            }
            
            width = xMax - xMin + 1;
            height = yMax - yMin + 1;
        }

        public bool ContainsGameObject(GameObject obj)
        {
            return tileList.Contains(obj);
        }

        public int width;
        public int height;
    }
    
	/// <summary>
	/// Turns large matches into special gems at the swapped gem inside the match (tileA or tileB
	/// when given), else at GetMiddleTile. Four tiles make a stripe, kHorizontal when width is 1
	/// and kVertical otherwise. Five or more in a straight line, or more than six in any shape,
	/// make a hyper gem; five or six in an L or T make a bomb. A 3 by 3 T has five tiles and width
	/// 3, so it makes a bomb. Results stay inactive in _specialTiles until PlaceSpecialGems puts
	/// them on the board.
	/// </summary>
	private void GenerateSpecialGems(List<MatchClass> matchedGems,GameObject tileA = null, GameObject tileB = null)
	{
        GameObject testObj = _swappedGemA;
        GameObject testObj2 = _swappedGemB;
        
        if(tileA != null) {
            testObj = tileA;
        }
        
        if(tileB != null) {
            testObj2 = tileB;
        }
		// create additional powered up gems after matching
		foreach(MatchClass s in matchedGems)
		{
			int count = s.tileList.Count;

			// Runs of three make nothing special.
			if(count < 4)
				continue;
            
            
            bool matchOverlaps = false;

            GameObject overlappedTile = null;
            foreach(GameObject tempGem in s.tileList) {
                if(tempGem == testObj) {
                    overlappedTile = tempGem;
                    break;
                }
                
                if(tempGem == testObj2) {
                    overlappedTile = tempGem;
                    break;
                }
            }
            
            matchOverlaps = overlappedTile != null;
            
            if(overlappedTile == null) {
                overlappedTile = GetMiddleTile(s.tileList);
            }
            
            if(count == 4)
            {
                Tile _tile = overlappedTile.GetComponent<Tile>();
                
                // Regular horizontal/vertical drop
                GameObject go = InstantiateNewGem(overlappedTile.transform.position, _tile._x, _tile._y, _tile._tileType, s.width == 1 ? Tile.TilePower.kHorizontal : Tile.TilePower.kVertical);

                // When the placement tile is itself a swapped bomb, the new gem bursts at once and
                // is destroyed after its effect instead of being queued for the board.
                if(matchOverlaps && _tile.Power == Tile.TilePower.kBomb)
                {
                    AddToAttackingBots(go, true);
                }
                else
                {
                    go.SetActive(false);
                    _specialTiles.Add(go);
                    s.specialGemGenerated.Add(go);
                }
            }
            else if((count >= 5 && (s.width == 1 || s.height == 1)) || count > 6)
            {
                Tile _tile = overlappedTile.GetComponent<Tile>();
                GameObject go = InstantiateNewGem(overlappedTile.transform.position, _tile._x, _tile._y, Tile.TileType.kHyper, Tile.TilePower.kHyper);
                
                if(matchOverlaps && _tile.Power == Tile.TilePower.kBomb)
                {
                    AddToAttackingBots(go, true);
                }
                else
                {
                    go.SetActive(false);
                    _specialTiles.Add(go);
                    s.specialGemGenerated.Add(go);
                }
            }
            else if(count >= 5)
            {   
                Tile _tile = overlappedTile.GetComponent<Tile>();
                GameObject go = InstantiateNewGem(overlappedTile.transform.position, _tile.X, _tile.Y, _tile.Type, Tile.TilePower.kBomb);
                
                go.SetActive(false);
                _specialTiles.Add(go);
                s.specialGemGenerated.Add(go);
            }
        }
	}
    
    /// <summary>
    /// Runs after bursting gems were replaced by empty cells, so each special gem destroys that
    /// placeholder and takes its cell; the queue is emptied afterwards.
    /// </summary>
    private void PlaceSpecialGems()
    {
        if(_specialTiles.Count > 0)
        {
            foreach(GameObject go in _specialTiles)
            {
                go.SetActive(true);
                Tile spTile = go.GetComponent<Tile>();
                
                if(spTile) {
                    Destroy(gemArray[spTile._x, spTile._y]);
                    gemArray[spTile._x, spTile._y] = go;
                }
            }
            
            // Clear out temp queue
            _specialTiles.Clear();
        }
    }
    
    /// <summary>
    /// Finds runs of three or more equal types and merges touching runs into one group, so crosses,
    /// Ls and Ts count once. Null cells, empties, blockers and double-hyper targets break runs. The
    /// first pass walks along the second index and records width 1 with the run length as height;
    /// the second walks along the first index and records height 1. Adjacency for merging comes
    /// from Tile.IsTilesAdjacent.
    /// </summary>
    private List<MatchClass> FindMatch(GameObject[,] cells)
    {
       
       List<MatchClass> matches = new List<MatchClass>();
       
          //match horizontal
        for(int y=0;y<cells.GetUpperBound(0)+1;y++) {
            for(int x=0;x<cells.GetUpperBound(1)+1;x++) {
                MatchClass tempMatch = new MatchClass();       
                GameObject originTile = cells[y,x];
                
                if(originTile == null)
                    continue;
                
                Tile t = originTile.GetComponent<Tile>();
                
                if(t.Type == Tile.TileType.kEmpty || t.Type == Tile.TileType.kBlocker || doubleHyperGemTarget.Contains(originTile))
                    continue;
                    
                tempMatch.tileList.Add(originTile);
                
                int boundaryX=cells.GetUpperBound(1);
                // match up side
                for(int m = x+1;m<=boundaryX;m++) {
                    if(cells[y,m] == null || cells[y,m].GetComponent<Tile>().Type == Tile.TileType.kEmpty || cells[y,m].GetComponent<Tile>().Type == Tile.TileType.kBlocker || t.Type != cells[y,m].GetComponent<Tile>().Type || doubleHyperGemTarget.Contains(cells[y,m])) {
                        // Jumps the outer loop to the last tile of this run, so the next origin
                        // starts where the run broke.
                        x = m-1;
                        break;
                    }
                    tempMatch.tileList.Add(cells[y,m]);
                }

                //if match is at least 3 record in List
                if (tempMatch.tileList.Count >= 3) {
                    tempMatch.height = tempMatch.tileList.Count;
                    tempMatch.width = 1;
                    matches.Add(tempMatch);
                }
                else {
                    tempMatch.tileList.Clear();
                }
            }
        }
        
        //match vertical
        for(int x=0;x<cells.GetUpperBound(1)+1;x++) {
            for(int y=0;y<cells.GetUpperBound(0)+1;y++) {
                MatchClass tempMatch = new MatchClass();       
                GameObject originTile = cells[y,x];
                
                if(originTile == null)
                    continue;
                
                Tile t = originTile.GetComponent<Tile>();
                
                if(originTile == null || t.Type == Tile.TileType.kEmpty || t.Type == Tile.TileType.kBlocker || doubleHyperGemTarget.Contains(originTile))
                    continue;
                    
                tempMatch.tileList.Add(originTile);
                
                int boundaryX=cells.GetUpperBound(0);
                // match up side
                for(int m = y+1;m<=boundaryX;m++) {
                    if(cells[m,x] == null || cells[m,x].GetComponent<Tile>().Type == Tile.TileType.kEmpty || cells[m,x].GetComponent<Tile>().Type == Tile.TileType.kBlocker || t.Type != cells[m,x].GetComponent<Tile>()._tileType || doubleHyperGemTarget.Contains(cells[m,x])) {
                        y = m-1;
                        break;
                    }
                    tempMatch.tileList.Add(cells[m,x]);
                }

                //if match is at least 3 record in List
                if (tempMatch.tileList.Count >= 3) {
                    tempMatch.height = 1;
                    tempMatch.width = tempMatch.tileList.Count;
                    matches.Add(tempMatch);
                }
                else {
                    tempMatch.tileList.Clear();
                }
            }
        }
        
        bool mergeState;
        
        // Each merge changes the list, so the scan breaks out and starts over; it ends because
        // every merge removes one group.
        do {
            mergeState = false;
            for(int curr = 0; curr < matches.Count; ++curr) {
                MatchClass match = matches[curr];
                
                // check adjacency
                foreach(GameObject go in match.tileList) {
                    // key targets
                    for(int target = curr + 1; target < matches.Count; ++target) {
                        MatchClass matchTarget = matches[target];
                        
                        // merge together so you can make cross
                        if(go.GetComponent<Tile>().IsTilesAdjacent(matchTarget.tileList)) {
                            mergeState = true;
                            match.MergeTileList(matchTarget.tileList);
                            matches.RemoveAt(target);
                            break;
                        }
                    }
                    
                    if(mergeState) {
                        break;
                    }
                }
                
                if(mergeState) {
                    break;
                }
            }
        } while(mergeState);

        return matches; 
    }
    
    /// <summary>
    /// Animates a swap that is judged when it lands. Both gems snap to their grid points, are
    /// marked InTransition and tween to each other's point. Only gem A's tween carries the
    /// completion, which receives isFirstSwap so a failed swap is reversed once and not again.
    /// gemArray is unchanged until OnCompleteSwapAnimationDoComboCheck runs.
    /// </summary>
    private void DoSwapMotionWithCheck(Tile a, Tile b, bool isFirstSwap = true)
    {
        Vector3 targetAPos = GetGemPosition(a.X, a.Y);
        Vector3 targetBPos = GetGemPosition(b.X, b.Y);
        
        a.transform.position = targetAPos;
        b.transform.position = targetBPos;
        
        a.InTransition = true;
        b.InTransition = true;
        
        Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms().Prop("position", targetBPos).Ease(Holoville.HOTween.EaseType.EaseOutQuart)
            .OnComplete(OnCompleteSwapAnimationDoComboCheck, a.gameObject, b.gameObject, isFirstSwap);
        
        // _swapTweener lets UpdatePuzzleCheckForCombo see whether a swap is still moving.
        a.GemTweener = _swapTweener = Holoville.HOTween.HOTween.To(a.transform, 
                                                        PuzzleConstants.Instance.SwapSpeed, 
                                                        parms);
        
        Holoville.HOTween.TweenParms parms2 = new Holoville.HOTween.TweenParms().Prop("position", targetAPos).Ease(Holoville.HOTween.EaseType.EaseOutQuart);
        
        
        b.GemTweener = Holoville.HOTween.HOTween.To(b.transform, 
                                                PuzzleConstants.Instance.SwapSpeed, 
                                                parms2);
        
        EvbeDor.Service.Get<SoundService>().Play("SFX_GEM_SWAP");
    }
    
    /// <summary>
    /// Same animation without judging, used while matching is off; its completion only commits the
    /// swap.
    /// </summary>
    private void DoSwapMotion(Tile a, Tile b)
    {
        Vector3 targetAPos = GetGemPosition(a.X, a.Y);
        Vector3 targetBPos = GetGemPosition(b.X, b.Y);
        
        a.transform.position = targetAPos;
        b.transform.position = targetBPos;
        
        a.InTransition = true;
        b.InTransition = true;
        
        Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms().Prop("position", targetBPos).Ease(Holoville.HOTween.EaseType.EaseOutQuart)
            .OnComplete(OnCompleteSwapAnimation, a.gameObject, b.gameObject);
        
        a.GemTweener = _swapTweener = Holoville.HOTween.HOTween.To(a.transform, 
                                                        PuzzleConstants.Instance.SwapSpeed, 
                                                        parms);
        
        Holoville.HOTween.TweenParms parms2 = new Holoville.HOTween.TweenParms().Prop("position", targetAPos).Ease(Holoville.HOTween.EaseType.EaseOutQuart);
        
        
        b.GemTweener = Holoville.HOTween.HOTween.To(b.transform, 
                                                PuzzleConstants.Instance.SwapSpeed, 
                                                parms2);
                                                
        // sound: Gem swap sound 
		EvbeDor.Service.Get<SoundService>().Play("SFX_GEM_SWAP");
    }
    
    /// <summary>
    /// Swaps two cells in the given array and rewrites both tiles' indices to match their new
    /// cells.
    /// </summary>
    private void DoSwapTile(GameObject a, GameObject b, ref GameObject[,] cells)
    {
   
        Tile _tileA = a.GetComponent<Tile>();
        Tile _tileB = b.GetComponent<Tile>();
        
        int posAX = _tileA._x;
        int posAY = _tileA._y;
        
        int posBX =_tileB._x;
        int posBY = _tileB._y;
                                                            
        GameObject tempGameObject = cells[_tileA._x,_tileA._y];
			
        cells[posAX,posAY] = cells[posBX,posBY];
        cells[posAX,posAY].GetComponent<Tile>().SetIndices(posAX, posAY);
        
        cells[posBX,posBY] = tempGameObject;
        cells[posBX,posBY].GetComponent<Tile>().SetIndices(posBX, posBY);
    }
    
    /// <summary>
    /// Commits a swap into gemArray: each gem moves to the other's cell and takes its indices.
    /// During the tutorial battle it also reports the first swap to analytics once, until QuitScene
    /// resets the flag.
    /// </summary>
    private void DoSwapTile(GameObject a, GameObject b)
    {
        // ftue tracking
        if(GameUtility.GetGamePlayer() != null) {
            if(GameUtility.GetGamePlayer().tutorialStep == 0) {
                if(!AnalyticsManager.firstSwapTracked && AnalyticsManager.ftueTracker == 11) {
                    // track swap is conducted during the tutorial battle
                    AnalyticsManager.firstSwapTracked = true;
                    AnalyticsManager.trackFirstTimeUserQuestExperience(12, "first_move_freeplay");
                }
            }
        }
        
        Tile _tileA = a.GetComponent<Tile>();
        Tile _tileB = b.GetComponent<Tile>();
        
        int posAX = _tileA._x;
        int posAY = _tileA._y;
        
        int posBX =_tileB._x;
        int posBY = _tileB._y;
        
        gemArray[posAX,posAY] = b;
        gemArray[posAX,posAY].GetComponent<Tile>().SetIndices(posAX, posAY);
        
        gemArray[posBX,posBY] = a;
        gemArray[posBX,posBY].GetComponent<Tile>().SetIndices(posBX, posBY);
    }
    
    /// <summary>
    /// Runs a special gem's effect when its burst reaches that point. Stripes clear their row or
    /// column, bombs a 3 by 3 area, bomb children 3 by 3 and bigger children 5 by 5, and hyper gems
    /// the most common color; plain and power tiles do nothing. Cleared tiles go through
    /// AddToAttackingBots, so a special gem caught in the area fires its own effect in turn.
    /// </summary>
    private void DoTileExtraAction(GameObject tile)
    {
        if(tile == null) {
            return;
        }
        
        Tile tileScript = tile.GetComponent<Tile>();
        
        if(tileScript == null) {
            return;
        }

        List<GameObject> affectedTiles = new List<GameObject>();
        switch(tileScript._power) 
        {
            case Tile.TilePower.kHorizontal:
                //Destroy everything in row
                BattleAchievementTracker.Instance.GemBurstLine++;
                
                GetAffectedTilesForStripedHorizontal(tileScript, affectedTiles);
            break;
            
            case Tile.TilePower.kVertical:
                //Destroy everything in a column
                BattleAchievementTracker.Instance.GemBurstLine++;
                
                GetAffectedTilesForStripedVertical(tileScript, affectedTiles);
            break;
            
            case Tile.TilePower.kBomb:
                //Destroy everything in 3 x 3 area centered on tile
                BattleAchievementTracker.Instance.GemBurstBlaster++;
                
                GetAffectedTilesForBomb(tileScript, affectedTiles);
            break;
            
            case Tile.TilePower.kBombChild:
                //Destroy everything in 3 x 3 area centered on tile
                GetAffectedTilesForBombChild(tileScript, affectedTiles);
            break;
            
            case Tile.TilePower.kBombChildBigger:
                GetAffectedTilesForBombChildBigger(tileScript, affectedTiles);
            break;
            
            case Tile.TilePower.kPower:
            break;
            
            case Tile.TilePower.kEmpty:
            break;
            
            case Tile.TilePower.kHyper:
                //Destroy everything of the most common color
                BattleAchievementTracker.Instance.GemBurstLine++;
                
                HyperAutoActivate();
            break;
            
            default:
            break;
        }
    }
    
    /// <summary>
    /// Re-enables input through the guarded helper.
    /// </summary>
    private void TransitionPuzzleWaitForMove()
    {
        AddPuzzleWaitForMoveWithChecks();
    }
    
    /// <summary>
    /// Per-frame input while the board waits for a move. A swipe that starts on a gem swaps it with
    /// the neighbour in the swipe direction; otherwise a press selects a gem, and a press on an
    /// adjacent gem swaps the pair. A press also hits enemies through enemyCamera to choose the
    /// next target. Either gem is refused if it is animating, a blocker, disabled, in transition or
    /// still bursting.
    /// </summary>
    public void UpdatePuzzleWaitForMove()
    {
        if(disableInputOnBoard) {
            return;
        }
        
        Vector2 swipe = swipeController.GetMouseSwipeDirection();
        bool uiHit = false;
        
        if (swipe.x != 0 || swipe.y != 0)
        {
            if(_puzzleHint != null && _puzzleHint.enabled) {
                _puzzleHint.DisplayMatchHint(false);
            }
            Destroy(_currentIndicator);
            // Raycasts at the point where the swipe began, so the gem under the finger at
            // touch-down is the one moved.
            RaycastHit2D thisHit = Physics2D.Raycast(gemCamera.ScreenToWorldPoint(swipeController.swipeStart), Vector2.zero);
            if (thisHit.transform != null)
            {
                Tile gemScript = thisHit.transform.gameObject.GetComponent<Tile>();
                if(gemScript && !gemScript.IsAnimating() && gemScript.Type != Tile.TileType.kBlocker && gemScript.IsEnabled && !gemScript.InTransition)
                {
                    // A gem at (2,5) swiped with direction (1,0) targets (3,5); targets outside
                    // the board end the check.
                    int x = (int)swipe.x + gemScript._x;
                    int y = (int)swipe.y + gemScript._y;
                    
                    if(y < 0 || y > gemArray.GetUpperBound(1)) {
                        return;
                    }
                    
                    if(x < 0 || x > gemArray.GetUpperBound(0)) {
                        return;
                    }
                    
                    if(IsInAttackingBots(thisHit.transform.gameObject) || IsInAttackingBots(gemArray[x, y])) {
                        return;
                    }
                    
                    if(gemArray[x, y] == null) {
                        return;
                    }
                    
                    Tile adjGemScript = gemArray[x, y].GetComponent<Tile>();
                    
                    if (!adjGemScript.IsAnimating() && adjGemScript.Type != Tile.TileType.kBlocker && !adjGemScript.InTransition &&adjGemScript.IsEnabled)
                    {
                        if(_enableMatching) {
                            selectedGemA = null;
                            selectedGemB = null;
                            DoSwapMotionWithCheck(gemScript, adjGemScript, true);

							// Input stays registered only in blitz mode outside scripted
							// tutorials; otherwise the swap's completion puts it back.
							if ((tutorialController && tutorialController.IsTutorialHasSequence()) || !enableBlitz)
								RemoveFunctionFromUpdateFunctionList(UpdatePuzzleWaitForMove);
                            // The result only refreshes LastMatchTime; the real judgement happens
                            // when the tween lands.
                            if(TestIfWillGenerateMatches(thisHit.transform.gameObject, adjGemScript.gameObject)) {
                                LastMatchTime = Time.time;
                            }
                        } else {
                            DoSwapMotion(gemScript, adjGemScript);
                        }
                        return;
                    }
                }
            }
        }
        
        if (Input.GetButtonDown("Fire1"))
        {   
            RaycastHit2D thisHit = Physics2D.Raycast(gemCamera.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
            
            if (thisHit.transform != null)
            {
                Tile gemScript = thisHit.transform.gameObject.GetComponent<Tile>();
                if(gemScript && !gemScript.IsAnimating() && gemScript.Type != Tile.TileType.kBlocker && gemScript.IsEnabled && !gemScript.InTransition)
                {
                    if(_puzzleHint != null && _puzzleHint.enabled) {
                        _puzzleHint.DisplayMatchHint(false);
                    }
                    Destroy(_currentIndicator);

                    // A press on a gem not adjacent to the current selection starts a new
                    // selection instead of swapping.
                    if(selectedGemA == null || !selectedGemA.GetComponent<Tile>().IsAdjacent(thisHit.transform.gameObject)) {
                        selectedGemA = thisHit.transform.gameObject;
                            
                        _currentIndicator = (GameObject)Instantiate(_indicator, new Vector3(thisHit.transform.gameObject.transform.position.x,thisHit.transform.gameObject.transform.position.y,-10), transform.rotation);
                        if(_puzzleHint != null && _puzzleHint.enabled) {
                            _puzzleHint.TimerEnabled = true;
                        }
                        return;
                    }
                    
                    selectedGemB = thisHit.transform.gameObject;
                    Tile tempTile = selectedGemB.GetComponent<Tile>();
                    uiHit = (!tempTile.IsAnimating() && tempTile.Type != Tile.TileType.kBlocker && !tempTile.InTransition);
                    
                    // Reselecting the same gem, or a pair involving a bursting gem, clears the
                    // selection.
                    if(IsInAttackingBots(selectedGemA) || IsInAttackingBots(selectedGemB) || selectedGemA == selectedGemB) {
                        selectedGemA = null;
                        selectedGemB = null;

                        if(_puzzleHint != null && _puzzleHint.enabled) {
                            _puzzleHint.TimerEnabled = true;
                        }
                        
                        return;
                    }
                    
                    if(uiHit) {
                        Tile _tileA = selectedGemA.GetComponent<Tile>();
                        Tile _tileB = selectedGemB.GetComponent<Tile>();
                        
                        if(_tileA.IsAdjacent(_tileB)) {
                            bool isMatchingHyper = IsMatchingHyperTile(ref selectedGemA, ref selectedGemB);

                            if(isMatchingHyper) { 
		                        player.ChargeSkills();
                            } else if(IsSpecialGemsCombined(ref selectedGemA, ref selectedGemB)) {
 		                        player.ChargeSkills();
                            }
                            
                            if(_enableMatching) {
                            	if ((tutorialController && tutorialController.IsTutorialHasSequence()) || !enableBlitz)
		                        	RemoveFunctionFromUpdateFunctionList(UpdatePuzzleWaitForMove);
		                        
                                DoSwapMotionWithCheck(_tileA, _tileB, true);
                                
                                if(TestIfWillGenerateMatches(_tileA.gameObject, _tileB.gameObject)) {
                                    LastMatchTime = Time.time;
                                }
                            } else {
                                DoSwapMotion(_tileA, _tileB);
                            }
                            
                            selectedGemA = null;
                            selectedGemB = null;
                        }
                        
                        Destroy(_currentIndicator);
                    } else {
                        if(_puzzleHint != null && _puzzleHint.enabled) {
                            _puzzleHint.TimerEnabled = true;
                        }
                    }
                }
            }
            
            // Checked on every press, so tapping an enemy retargets even when no gem was hit.
            RaycastHit2D enemy = Physics2D.Raycast(enemyCamera.ScreenToWorldPoint(Input.mousePosition),Vector2.zero);
            if(enemy.transform != null) {
                _targetManager.SetAsNextTarget(enemy.transform.gameObject);
            }
        }
    }
	private void TransitionCheckForCombo()
    {
        StartCoroutine(CheckForComboCoroutine());
    }
	
	/// <summary>
	/// Decides the next cascade step after each refill. It waits for the fall tween, then handles,
	/// in priority order: pending hyper targets (two per cycle, the first non-null and the last),
	/// regular matches, bomb children left by earlier bombs, and a stored hyper-plus-bomb tile.
	/// Each of these ends in WaitForTakeOffToFinish, which loops back through bursting and
	/// refilling. When none applies, the turn moves on to TransitionPreAttackAnim.
	/// </summary>
	IEnumerator CheckForComboCoroutine()
	{
		while (_gemRegenTweener != null && !_gemRegenTweener.isComplete) {
			yield return new WaitForFixedUpdate();
		}
       
        if(hyperGemTargets.Count > 0)
        {
            GameObject burstTarget = null;
            foreach(GameObject go in hyperGemTargets)
            {
                if(go != null)
                {
                    burstTarget = go;
                    break;
                }
            }
            // Every remaining target was already destroyed, so the list is dropped and the cascade
            // ends.
            if(burstTarget == null) 
            {
                hyperGemTargets.Clear();
                AddFunctionToTransitionFunctionList(new PuzzleDelegate(TransitionPreAttackAnim));
                yield break;
            }
                
            hyperGemTargets.Remove(burstTarget);
            
            AddToAttackingBots(burstTarget);

            if(hyperGemTargets.Count > 0) {
                GameObject lastBurst = hyperGemTargets[hyperGemTargets.Count - 1];
                
                if(lastBurst) {
                    AddToAttackingBots(lastBurst);
                }
                
                hyperGemTargets.Remove(lastBurst);
            }
            
            StartCoroutine(WaitForTakeOffToFinish());
            isMatching = true;
            
            yield break;
        }
        
		List<MatchClass> Matches = FindMatch(gemArray);
		bool matchesFound = true;
		if(Matches.Count > 0) 
		{
			// Fresh count for this step; each AddToAttackingBots call below raises it before
			// returning, because StartCoroutine runs a coroutine up to its first yield
			// immediately.
			_animHoldCount = 0;
			// check previously dropped gem.
			GenerateSpecialGems(Matches);

			foreach(MatchClass mc in Matches)
			{
				foreach (GameObject go in mc.tileList) 
				{
					AddToAttackingBots(go);
				}
				battleManager.RegisterMatch(mc.tileList, true);
				_comboCounter.IncrementCounter();
                // for combos achievement
                combosAchieved++;
                BattleAchievementTracker.Instance.ComboCount = combosAchieved;
                combosThisTurn++;
			}
			
			// Cleared so later cascade steps place special gems with GetMiddleTile rather than at
			// an old swap position.
			_swappedGemA = null;
			_swappedGemB = null;
			StartCoroutine(WaitForTakeOffToFinish());
		}
        else
        {
            List<GameObject> bombChildren = FindBombChild();
            
            if(bombChildren.Count > 0)
            {
                foreach(GameObject go in bombChildren)
                {
                    // Resetting the flag makes each child fire its blast when it bursts, including
                    // the bigger children that a bomb-plus-bomb swap creates with the flag set.
                    go.GetComponent<Tile>().ExtraActionDone = false;
                    AddToAttackingBots(go);
                }
                StartCoroutine(WaitForTakeOffToFinish());
            }
            
            else if(tileHyperCombinedWithBomb != null) 
            {
                List<GameObject> mostGem = MostNumberOfGems();
                
                foreach(GameObject go in mostGem)
                {
                    AddToAttackingBots(go);
                }
                
                battleManager.RegisterMatch(mostGem);
                AddToAttackingBots(tileHyperCombinedWithBomb.gameObject);
                tileHyperCombinedWithBomb = null;
                StartCoroutine(WaitForTakeOffToFinish());
            }
            
            else
            {
                AddFunctionToTransitionFunctionList(new PuzzleDelegate(TransitionPreAttackAnim));
                matchesFound = false;
            }
        }
        
        if(matchesFound) {
            isMatching = true;
            LastMatchTime = Time.time;
        }		
	}
    
    /// <summary>
    /// Per-frame hook that returns while the swap tween is still moving.
    /// </summary>
    private void UpdatePuzzleCheckForCombo()
    {           
        // Checks whether there are still gems being swapped
        if(_swapTweener != null && !_swapTweener.isComplete) {
            return;
        }
    }
    
	/// <summary>
	/// Waits until every burst counted in _animHoldCount has finished, keeping LastMatchTime
	/// current meanwhile, then queues TransitionBotsAttack; with the count already at zero it
	/// queues at once.
	/// </summary>
	IEnumerator WaitForTakeOffToFinish()
	{
        while(_animHoldCount > 0) {
            LastMatchTime = Time.time;
            yield return new WaitForFixedUpdate();
        }
        
        AddFunctionToTransitionFunctionList(new PuzzleDelegate(TransitionBotsAttack));
	}
    
    private void TransitionDualSpecialBotActivation()
    {
        StartCoroutine(ShowCharacterAnimationThenDoAction());
    }
	
	/// <summary>
	/// Resolves a swap of two powered gems when neither is hyper. A character animation plays with
	/// the board disabled and blocked, then the pair's combined effect runs: two stripes clear the
	/// row and column through gem A's cell, stripe plus bomb runs DoAnimForStripeAndBomb, and two
	/// bombs clear 5 by 5 areas around both. Both swapped gems are flagged ExtraActionDone so their
	/// single effects do not also fire, then burst with the cleared tiles.
	/// </summary>
	IEnumerator ShowCharacterAnimationThenDoAction()
	{
		Tile tileA = _swappedGemA.GetComponent<Tile>();
        Tile tileB = _swappedGemB.GetComponent<Tile>();
        
        // Two hyper gems never reach this path from a swap, since the hyper check runs first.
        if(tileA._power == Tile.TilePower.kHyper && tileB._power == Tile.TilePower.kHyper)
            yield break;
        
		CharacterAnimType animType = CharacterAnimType.Idle;
		//Cute hero animation
		if((tileA.Power == Tile.TilePower.kVertical || tileA.Power == Tile.TilePower.kHorizontal) &&
			(tileB.Power == Tile.TilePower.kVertical || tileB.Power == Tile.TilePower.kHorizontal))
		{
            animType = (CharacterAnimType)UnityEngine.Random.Range((int)CharacterAnimType.Cute1, (int)CharacterAnimType.Cute2);
		}
        else
        if((tileA._power == Tile.TilePower.kBomb && (tileB._power == Tile.TilePower.kHorizontal || tileB._power == Tile.TilePower.kVertical)) ||
            (tileB._power == Tile.TilePower.kBomb && (tileA._power == Tile.TilePower.kHorizontal || tileA._power == Tile.TilePower.kVertical)) )
        {
            animType = (CharacterAnimType)UnityEngine.Random.Range((int)CharacterAnimType.Power1, (int)CharacterAnimType.Power2);
        }
        else
        if(tileA._power == Tile.TilePower.kBomb && tileB._power == Tile.TilePower.kBomb)
        {
            animType = (CharacterAnimType)UnityEngine.Random.Range((int)CharacterAnimType.Power1, (int)CharacterAnimType.Power2);
        }
		
        isInExtraAnimation = true;
		PuzzleBlocker.Instance.SetBlockerActive(true,true);
		
		characterMeshController.StartAnimation(animType);
        
        SetGemState(false);
        
        // One fixed step first, so the animation has left idle before IsIdle is polled.
        yield return new WaitForFixedUpdate();
		
		while(!characterMeshController.IsIdle())
			yield return new WaitForFixedUpdate();
        
        SetGemState(true);
        
		PuzzleBlocker.Instance.SetBlockerActive(false);
        
        tileA.ExtraActionDone = true;
        tileB.ExtraActionDone = true;
		
		List<GameObject> affectedTiles = new List<GameObject>();
		
        if((tileA.Power == Tile.TilePower.kVertical || tileA.Power == Tile.TilePower.kHorizontal) &&
            (tileB.Power == Tile.TilePower.kVertical || tileB.Power == Tile.TilePower.kHorizontal))
        {
            GetAffectedTilesForDualStripe(tileA, tileB, affectedTiles);
        }
        else
        if((tileA._power== Tile.TilePower.kBomb && (tileB._power == Tile.TilePower.kHorizontal || tileB._power== Tile.TilePower.kVertical)) ||
            (tileB._power == Tile.TilePower.kBomb && (tileA._power == Tile.TilePower.kHorizontal || tileA._power == Tile.TilePower.kVertical)) )
        {
            // This combination runs its own timed sequence and queues TransitionRegenBots itself,
            // so the shared ending below is skipped.
            StartCoroutine(DoAnimForStripeAndBomb(tileA,tileB));
            yield break;
        }
        else
        if(tileA._power == Tile.TilePower.kBomb && tileB._power == Tile.TilePower.kBomb)
        {
            GetAffectedTilesForDualBomb(tileA,tileB,affectedTiles);
        }
        
        if(_swappedGemA)
		{
            AddToAttackingBots(_swappedGemA);
            affectedTiles.Add(_swappedGemA);
		}
		if(_swappedGemB)
		{
            AddToAttackingBots(_swappedGemB);
            affectedTiles.Add(_swappedGemB);
		}
		
        battleManager.RegisterMatch(affectedTiles);
        
        _swappedGemA = null;
        _swappedGemB = null;
        
		//Destroy indicator
		Destroy(_currentIndicator);
    	StartCoroutine(WaitForTakeOffToFinish());
		
        isInExtraAnimation = false;
	}
	
    private void TransitionHyperBotAnimation() {
        StartCoroutine(ShowCharacterAnimationThenDoActionForHyper());
    }
    
      /// <summary>
      /// Resolves a swap involving a hyper gem. After an animation, the full ultimate when both
      /// gems share a power and a short one otherwise, the effect depends on the other gem. Another
      /// hyper starts DoubleHyperActivation; a stripe turns every gem of its color into a random
      /// stripe; a bomb turns them into bomb children; a plain gem clears its whole color.
      /// Converted gems go into hyperGemTargets and burst two per cascade cycle from
      /// CheckForComboCoroutine.
      /// </summary>
      IEnumerator ShowCharacterAnimationThenDoActionForHyper()
	{
        List<GameObject> matchedTiles = null;
        
		Tile tempA = _swappedGemA.GetComponent<Tile>();
		Tile tempB = _swappedGemB.GetComponent<Tile>();
        
        //reuse tempA and tempB
        Tile hyperGem = null;
        Tile otherGem = null;
        
        if(tempA.Power == Tile.TilePower.kHyper) {
            hyperGem = tempA;
            otherGem = tempB;
        } else {
            hyperGem = tempB;
            otherGem = tempA;
        }
        
        CharacterAnimType animType = CharacterAnimType.Idle;
        
        if(otherGem.Power == Tile.TilePower.kVertical || otherGem.Power == Tile.TilePower.kHorizontal) {
            animType = CharacterAnimType.Power1;
        } 
		else if(otherGem.Power == Tile.TilePower.kBomb) {
            animType = CharacterAnimType.Power2;
        }
		else if(otherGem.Power == Tile.TilePower.kHyper) {
            animType = CharacterAnimType.Power2;
        }   
        
        if(animType != CharacterAnimType.Idle)
        {            
            PuzzleBlocker.Instance.SetBlockerActive(true, true);
            
			if (tempA.Power == tempB.Power)		// ultimate animation
			{
				isUltimateAnimating = true;
				ultimateAnimation.gameObject.SetActive(true);

				yield return new WaitForFixedUpdate();

				// OnCompleteUltiAnimation clears isUltimateAnimating when the ultimate animation
				// finishes.
				while (isUltimateAnimating)
	                yield return new WaitForFixedUpdate();
			}
			else	// short animation
			{			
	            isInExtraAnimation = true;
	            characterMeshController.StartAnimation(animType);

				yield return new WaitForFixedUpdate();
			
	            while(!characterMeshController.IsIdle()) {
	                yield return new WaitForFixedUpdate();
	            }
			}
            
            PuzzleBlocker.Instance.SetBlockerActive(false);
        }
        
        //initialize trigger tiles
        tileHyperCombinedWithBomb = null;
        tileTriggerForHyperStripe = null;
        
        // check hyper combined with hyper
        if(otherGem.Power == hyperGem.Power)
        {
            StartCoroutine(DoubleHyperActivation(otherGem, hyperGem));
            yield break;
        }

        // striped type
        if(otherGem.Power == Tile.TilePower.kVertical || otherGem.Power == Tile.TilePower.kHorizontal) {
            tileTriggerForHyperStripe = otherGem;
            hyperGemTargets.Clear();

            for(int i = 0; i <= gemArray.GetUpperBound(0); ++i) {
                for(int j = 0; j <= gemArray.GetUpperBound(1); ++j) {
                    Tile tile = gemArray[i, j].GetComponent<Tile>();
                    
                    if(tile == hyperGem) {
                        continue;
                    }
                    
                    // The other gem shares its own color, so it is converted too.
                    if(otherGem.IsSameColor(tile)) {                        
                        float isHorizontal = UnityEngine.Random.Range(-1, 1); // does nothing currently
                        // Random.Range with ints returns 0 to 98: the 49 odd rolls give a
                        // horizontal stripe, the 50 even rolls a vertical one.
                        int roll = UnityEngine.Random.Range(0, 99);
                        GameObject goNew = InstantiateNewGem(new Vector3(tile.transform.position.x, tile.transform.position.y, 0), tile.X, tile.Y, tile.Type, roll % 2 == 1 ? Tile.TilePower.kHorizontal : Tile.TilePower.kVertical);
                        hyperGemTargets.Add(goNew);
                        Destroy(gemArray[i, j]);
                        gemArray[tile.X, tile.Y] = goNew;
                    }
                }
            }

            // The hyper gem's cell gets an empty placeholder before the burst, so the following
            // refill fills it.
            gemArray[hyperGem.X, hyperGem.Y] = GenerateEmptyCell(hyperGem.gameObject);
            hyperGem.ExtraActionDone = true;
            AddToAttackingBots(hyperGem.gameObject);
            Destroy(hyperGem.gameObject, 0.075f);

            // Waits only for the hyper gem's own burst; the converted gems burst later, during the
            // cascade.
            while(_animHoldCount > 0) {
                yield return new WaitForFixedUpdate();
            }
            AddFunctionToTransitionFunctionList(new PuzzleDelegate(TransitionRegenBots));
        } 
        else if(otherGem.Power == Tile.TilePower.kBomb) {
            hyperGemTargets.Clear();

            for(int i = 0; i <= gemArray.GetUpperBound(0); ++i) {
                for(int j = 0; j <= gemArray.GetUpperBound(1); ++j) {
                    Tile tile = gemArray[i, j].GetComponent<Tile>();
                    
                    if(tile == hyperGem) {
                        continue;
                    }
                    
                    if(otherGem.IsSameColor(tile)) {
                        float isHorizontal = UnityEngine.Random.Range(-1, 1); // no use right now
                        GameObject goNew = InstantiateNewGem(new Vector3(tile.transform.position.x, tile.transform.position.y, 0), tile.X, tile.Y, tile.Type, Tile.TilePower.kBombChild);
                        hyperGemTargets.Add(goNew);
                        Destroy(gemArray[i, j]);
                        gemArray[tile.X, tile.Y] = goNew;
                    }
                }
            }
            
            gemArray[hyperGem.X, hyperGem.Y] = GenerateEmptyCell(hyperGem.gameObject);
            hyperGem.ExtraActionDone = true;
            AddToAttackingBots(hyperGem.gameObject);
            Destroy(hyperGem.gameObject, 0.075f);

            while(_animHoldCount > 0) {
                yield return new WaitForFixedUpdate();
            }
            
            AddFunctionToTransitionFunctionList(new PuzzleDelegate(TransitionRegenBots));
        }
        else
        {
            // Plain partner: every gem of that color bursts in one go together with the hyper gem.
            matchedTiles = MatchHyperTile(hyperGem, otherGem);
            
            float delayIncrement = 0.075f;
            float currentDelay = 0;
            float flightDuration = 0.75f;
            
            foreach(GameObject go in matchedTiles) 
            {
                AddToAttackingBots(go);
            }
            
            battleManager.RegisterMatch(matchedTiles);
            
            // after main loop, change hyper gems back to regular state
			if (_swappedGemA && _swappedGemA.GetComponent<Tile>()._tileType == Tile.TileType.kHyper)
			{
                _swappedGemA.GetComponent<Tile>().ExtraActionDone = true;
                AddToAttackingBots(_swappedGemA);
			}
			else if (_swappedGemB && _swappedGemB.GetComponent<Tile>()._tileType == Tile.TileType.kHyper)
			{
                _swappedGemB.GetComponent<Tile>().ExtraActionDone = true;
                AddToAttackingBots(_swappedGemB);
			}
            
            _swappedGemA = null;
            _swappedGemB = null;

			//Destroy indicator
			Destroy(_currentIndicator);
            StartCoroutine(WaitForTakeOffToFinish());
            isInExtraAnimation = false;			
        }
    }
    
    /// <summary>
    /// Effect of a hyper gem caught in another clear: every gem of the most numerous color bursts,
    /// registered as one match.
    /// </summary>
    private void HyperAutoActivate() {
        List<GameObject> mostGem = MostNumberOfGems();
        
        foreach(GameObject go in mostGem) {
            AddToAttackingBots(go);
        }
        
        battleManager.RegisterMatch(mostGem);
    }
    
    private void UpdateHyperBotAnimation() {
    }
    
    /// <summary>
    /// Removes bursting gems from the board. Each gem whose tile allows it gets an empty
    /// placeholder in its cell, is destroyed 0.125 s later and sends trails to matching cards.
    /// Special gems are placed only after this, so they replace the placeholders rather than being
    /// replaced by them. UpdateBotsAttack then waits for any bursts still holding.
    /// </summary>
    private void TransitionBotsAttack()
    {
        for(int i = 0; i < _attackingBots.Count; ++i)
        {
            if(_attackingBots[i] == null) {
                continue;
            }
            
			Tile thisTile = _attackingBots[i].GetComponent<Tile>();
			
			// A bomb clears this flag when it leaves a bomb child in its cell, so the child is not
			// overwritten here.
			if(thisTile.CreateEmptyGem)
			{
		        gemArray[thisTile.X,thisTile.Y] = GenerateEmptyCell(_attackingBots[i]);
			}
			
            Destroy(_attackingBots[i], 0.125f);			
            AddTrailEffectAfterGemBurstThenUpdateLabel(thisTile);
        }
        
        PlaceSpecialGems();
        _attackingBots.Clear();
        
        AddFunctionToUpdateFunctionList(new PuzzleDelegate(UpdateBotsAttack));
    }
    
    /// <summary>
    /// Flies a trail from a burst gem to every card of the same type or rallying for it, and the
    /// card gains AP from the tile when the trail lands. The path bends through a point at the
    /// gem's x, halfway in height and 3 units nearer in z. Flight takes 0.075 s per unit, so 8
    /// units take 0.6 s.
    /// </summary>
    void AddTrailEffectAfterGemBurstThenUpdateLabel(Tile t)
    {
        // find playercard that will have an effect
        foreach(PlayerCard card in battleManager.PlayerCardsList) {
            if(card.Type == t.Type || (card.IsRallying != null && card.IsRallying(t.Type)) ) 
            {
                GameObject trail = AttachTail(t.gameObject);
                
                // Card end points are in main-camera space; converting through screen space puts
                // them in gem-camera world space for the tween.
                Vector3 screenPos = UnityEngine.Camera.main.WorldToScreenPoint(card.GetTrailEffectEndPoint());

                Vector3 worldPosPlayer = gemCamera.ScreenToWorldPoint(screenPos);

                Vector3 midPoint = ((worldPosPlayer - t.gameObject.transform.position) * 0.5f) + t.gameObject.transform.position;
                
                midPoint += new Vector3(0,0,-3);
                
                midPoint = new Vector3(t.gameObject.transform.position.x, midPoint.y, midPoint.z);
                
                Vector3[] path = new Vector3[] { t.gameObject.transform.position, midPoint, worldPosPlayer};
                
                float secondsPerUnit = 0.075f;
                float distance = (worldPosPlayer - t.gameObject.transform.position).magnitude;
                
                
                Holoville.HOTween.HOTween.To(trail.transform,
                    secondsPerUnit * distance, 
                    new Holoville.HOTween.TweenParms().Prop("position", new Holoville.HOTween.Plugins.PlugVector3Path(path, Holoville.HOTween.EaseType.EaseInCubic,false,Holoville.HOTween.PathType.Curved))
                    .OnComplete(OnCompleteTweenUpdateLabel, trail, t, card)
                );
            }
        }
    }

    /// <summary>
    /// Destroys the trail and gives the card its AP; the parameters hold trail, tile and card in
    /// the order they were passed.
    /// </summary>
    private void OnCompleteTweenUpdateLabel(Holoville.HOTween.TweenEvent data)
    {
        if(data.parms != null) {
            Destroy(data.parms[0] as GameObject, 0.075f);
            
            PlayerCard playerCard = data.parms[2] as PlayerCard;
            Tile t = data.parms[1] as Tile;
            
            playerCard.IncrementAP(t);
        }
    }
    /// <summary>
    /// Builds an empty placeholder at the replaced gem's x and y (z 0), copying its indices and
    /// setting ReplaceWithNewGem so the next refill puts a fresh gem there; the caller stores it in
    /// gemArray.
    /// </summary>
    private GameObject GenerateEmptyCell(GameObject replacee)
    {                     
        GameObject go =  Instantiate(_emptyGameobject, new Vector3(replacee.transform.position.x, replacee.transform.position.y, 0), transform.rotation) as GameObject;
        
        Tile goTile = go.GetComponent<Tile>();
        Tile replaceeTile = replacee.GetComponent<Tile>();
        goTile.X = replaceeTile._x;
        goTile.Y = replaceeTile._y;
        goTile.ReplaceWithNewGem = true;
        
        return go;
    }
    
    /// <summary>
    /// Polls until no burst holds, then moves to refilling and removes itself; the while acts as a
    /// single check because its body returns.
    /// </summary>
    private void UpdateBotsAttack()
    {
        while(_animHoldCount > 0) {
            return;
        }
        
        AddFunctionToTransitionFunctionList(new PuzzleDelegate(TransitionRegenBots));
        RemoveFunctionFromUpdateFunctionList(new PuzzleDelegate(UpdateBotsAttack));
    }
    
    /// <summary>
    /// Starts the fall and polls its tween with UpdateRegenBots.
    /// </summary>
    private void TransitionRegenBots()
    {
        _gemRegenTweener = RegenBoard();
        AddFunctionToUpdateFunctionList(new PuzzleDelegate(UpdateRegenBots));
    }

    /// <summary>
    /// Task-based form of RegenBoard: the same three passes, then each moved gem falls through its
    /// GemMovement task after a delay that grows 0.05 s per row, so row 0 starts at once and row 3
    /// after 0.15 s. Returns the started ParallelTasks, or null when nothing moved.
    /// </summary>
    private EvbeDor.Task RegenerateBoard()   // task based board regeneration sequence
    {
        GameObject go;
            
        foreach(GameObject tgo in gemArray)
        {
            if (tgo == null) continue;
            
            Tile tTile = tgo.GetComponent<Tile>();         
            if(!!tTile)
            {
                tTile.Moved = false;
            }
        }

        // First pass, fill null idols with new gems
        for(int i = 0; i <= gemArray.GetUpperBound(0); i++)
        {
            for(int j = 0; j <= gemArray.GetUpperBound(1); j++)
            {
                go = gemArray[i,j];
                if (go == null)
                {
                    // Instatiate blank gem (filler)
                    GameObject go2 = Instantiate(_emptyGameobject, GetGemPosition(i,j), transform.rotation) as GameObject;
        
                    Tile goTile = go2.GetComponent<Tile>();
                    goTile.X = i;
                    goTile.Y = j;
                    
                    gemArray[i,j] = go2;
                }
            }
        }
        // Second pass shift down
        for(int i = 0; i <= gemArray.GetUpperBound(0); i++)
        {
            for(int j = 0; j <= gemArray.GetUpperBound(1); j++)
            {
                go = gemArray[i,j];
                if (go == null)
                    continue;
                    
                Tile goTile = go.GetComponent<Tile>();
           
                if(goTile != null && goTile.Type == Tile.TileType.kEmpty  && goTile.Type != Tile.TileType.kBlocker)
                {
                    // iterate up until no empty space
                    for(int k = j+1; k <= gemArray.GetUpperBound(1); k++)
                    {
                        Tile tempGoTile = gemArray[i,k].GetComponent<Tile>();
                        if(tempGoTile.Type != Tile.TileType.kEmpty && tempGoTile.Type != Tile.TileType.kBlocker)
                        {
                            if (tempGoTile.InTransition)
                            {
                                goTile.ReplaceWithNewGem = false;
                                break;
                            }
                            goTile.ReplaceWithNewGem = true;
                            gemArray[i,j] = gemArray[i,k];
                            gemArray[i,j].GetComponent<Tile>().SetIndices(i ,j);

                            gemArray[i,j].GetComponent<Tile>().Moved = true;

                            gemArray[i,k] = go;
                            gemArray[i,k].GetComponent<Tile>().SetIndices(i ,j);
                            break;
                        }
                    }
                }
            } 
        }

        // Third pass - replace all null remnants that couldnt be shifted down with new random gems
        for(int i = 0; i < gemArray.GetLength(0); ++i)
        {
            int offset = 0;
            
            for(int j = 0; j < gemArray.GetLength(1); ++j)
            {
                if (gemArray[i,j] != null && gemArray[i,j].GetComponent<Tile>().Type == Tile.TileType.kEmpty && gemArray[i,j].GetComponent<Tile>().ReplaceWithNewGem)
                {
                    Destroy(gemArray[i,j]);
                    
                    if(boardSource) {
                        Transform sourceGem = boardSource.GetGemAtColumn(i);
                        
                        if(sourceGem) {
                            Tile t = sourceGem.gameObject.GetComponent<Tile>();
                            
                            if(t) {
                                t.SetGemEnabled(true);
                                t.CreateEmptyGem = true;
                                t.SetIndices(i, j);
                            }
                            
                            Vector3 scale = sourceGem.localScale;
                            sourceGem.parent = gemHolder;
                            sourceGem.localScale = sourceGem.localScale * aspectRatio.AROffset;
                            sourceGem.position = GetGemPosition(i, gemArray.GetLength(1));

							t.SetGemEnabled(currentGemState);
	
                            gemArray[i, j] = sourceGem.gameObject;

                            if(t.GetComponent<GemMovement>() == null) {
                                t.gameObject.AddComponent<GemMovement>();
                            }
                        } else {
                            gemArray[i, j] = InstantiateRandomGem(GetGemPosition(i, gemArray.GetLength(1)), i, j);
                        }
                    } else {
                        // Spawn new random gem as tile is null
                        gemArray[i, j] = InstantiateRandomGem(GetGemPosition(i, gemArray.GetLength(1)), i, j);
                    }
					gemArray[i,j].GetComponent<Tile>().Moved = true;
                    offset++;
                }
            }
        }

        ParallelTasks tasks = new ParallelTasks(this);

        float incrementDelay = 0.05f;
        float currDelay = 0;

        for(int j = 0; j <= gemArray.GetUpperBound(1); j++)
        {
            for(int i = 0; i <= gemArray.GetUpperBound(0); i++)
            {
                if (gemArray[i,j] == null) 
                    continue;
                    
                Tile t = gemArray[i,j].GetComponent<Tile>();

                if(t.Moved)
                {
                    GemMovement gm = t.GetComponent<GemMovement>();
                    SeriesTasks seriesTasks = new SeriesTasks(this);
                    seriesTasks.addTask(delayFlow(currDelay));
                    seriesTasks.addTask(gm.generateTask(GetGemPosition(i, j)));
                    
                    tasks.addTask(seriesTasks);
                }
            }
            
            currDelay += incrementDelay;
        }
       
        if(tasks.taskCnt > 0) {
            tasks.Start();
            return tasks;
        }
         
        return null;
        
    }

    /// <summary>
    /// Waits the given number of seconds by summing frame deltas; a zero delay ends at once.
    /// </summary>
    private System.Collections.IEnumerator delayFlow(float delay) {
        if(delay == 0)
            yield break;
        
        float time = 0.0f;
        while(time < delay) {
            time += Time.deltaTime;
            yield return null;
        }
        yield break;
    }         
    
    /// <summary>
    /// Refills the board in three passes and tweens the result. Pass one puts empty placeholders in
    /// null cells. Pass two walks each column upward and, for each empty cell, pulls down the first
    /// gem above that is neither empty nor a blocker, so gems also fall past blockers. Pass three
    /// replaces every remaining empty cell marked ReplaceWithNewGem with a scripted or random gem
    /// at the spawn row above the board.
    /// </summary>
    private Holoville.HOTween.Tweener RegenBoard()
    {
        Holoville.HOTween.Tweener lastTweener = null;
        GameObject go;
            
        foreach(GameObject tgo in gemArray)
        {
            if (tgo == null) continue;

            Tile tTile = tgo.GetComponent<Tile>();         
            if(!!tTile)
            {
                tTile.Moved = false;
            }
        }

        // First pass, fill null idols with new gems
        for(int i = 0; i <= gemArray.GetUpperBound(0); i++)
        {
            for(int j = 0; j <= gemArray.GetUpperBound(1); j++)
            {
                go = gemArray[i,j];
                if (go == null)
                {
                    // Instatiate blank gem (filler)
                    GameObject go2 = Instantiate(_emptyGameobject, GetGemPosition(i,j), transform.rotation) as GameObject;
        
                    Tile goTile = go2.GetComponent<Tile>();
                    goTile.X = i;
                    goTile.Y = j;
                    
                    gemArray[i,j] = go2;
                }
            }
        }
        // Second pass shift down
        for(int i = 0; i <= gemArray.GetUpperBound(0); i++)
        {
            for(int j = 0; j <= gemArray.GetUpperBound(1); j++)
            {
                go = gemArray[i,j];
                if (go == null)
                    continue;
                    
                Tile goTile = go.GetComponent<Tile>();
           
                if(goTile != null && goTile.Type == Tile.TileType.kEmpty  && goTile.Type != Tile.TileType.kBlocker)
                {
                    // iterate up until no empty space
                    for(int k = j+1; k <= gemArray.GetUpperBound(1); k++)
                    {
                        Tile tempGoTile = gemArray[i,k].GetComponent<Tile>();
                        if(tempGoTile.Type != Tile.TileType.kEmpty && tempGoTile.Type != Tile.TileType.kBlocker)
                        {
                            // A gem still moving cannot be taken; the empty cell is left for a
                            // later refill.
                            if (tempGoTile.InTransition)
                            {
                                goTile.ReplaceWithNewGem = false;
                                break;
                            }
                            goTile.ReplaceWithNewGem = true;
                            gemArray[i,j] = gemArray[i,k];
                            gemArray[i,j].GetComponent<Tile>().SetIndices(i ,j);

                            gemArray[i,j].GetComponent<Tile>().Moved = true;
                            
                            gemArray[i,k] = go;
                            gemArray[i,k].GetComponent<Tile>().SetIndices(i ,j);
                            break;
                        }
                    }
                }
            } 
        }

        // Third pass - replace all null remnants that couldnt be shifted down with new random gems
        for(int i = 0; i < gemArray.GetLength(0); ++i)
        {
            int offset = 0;
            
            for(int j = 0; j < gemArray.GetLength(1); ++j)
            {
                if (gemArray[i,j] != null && gemArray[i,j].GetComponent<Tile>().Type == Tile.TileType.kEmpty && gemArray[i,j].GetComponent<Tile>().ReplaceWithNewGem)
                {
                    Destroy(gemArray[i,j]);
                    
                    // A CustomBoard supplies scripted gems per column first; random gems are used
                    // once it has none left.
                    if(boardSource) {
                        Transform sourceGem = boardSource.GetGemAtColumn(i);
                        
                        if(sourceGem) {
                            Tile t = sourceGem.gameObject.GetComponent<Tile>();
                            
                            if(t) {
                                t.SetGemEnabled(true);
                                t.CreateEmptyGem = true;
                                t.SetIndices(i, j);
                            }
                            
                            Vector3 scale = sourceGem.localScale;
                            sourceGem.parent = gemHolder;
                            sourceGem.localScale = sourceGem.localScale * aspectRatio.AROffset;
                            // New gems start one row above the board, at row index GetLength(1),
                            // and fall to their cell.
                            sourceGem.position = GetGemPosition(i, gemArray.GetLength(1));

							t.SetGemEnabled(currentGemState);
	
                            gemArray[i, j] = sourceGem.gameObject;
                        } else {
                            gemArray[i, j] = InstantiateRandomGem(GetGemPosition(i, gemArray.GetLength(1)), i, j);
                        }
                    } else {
                        // Spawn new random gem as tile is null
                        gemArray[i, j] = InstantiateRandomGem(GetGemPosition(i, gemArray.GetLength(1)), i, j);
                    }
					gemArray[i,j].GetComponent<Tile>().Moved = true;
                    offset++;
                }
            }
        }
		
        // For each moved gem object, tween it down to its grid position
        for(int i = 0; i <= gemArray.GetUpperBound(0); i++)
        {
            for(int j = 0; j <= gemArray.GetUpperBound(1); j++)
            {
                if (gemArray[i,j] == null)
                    continue;
                    
                Tile tile = gemArray[i,j].GetComponent<Tile>();
                
                // Every moved gem gets a 0.4 s tween to its cell. All start in this frame with the
                // same duration, so the last tweener created finishes with the rest and is
                // returned for polling; null means nothing moved.
                if(tile.Moved)
				{                      
                    Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms().Prop("position", GetGemPosition(i, j)).Ease(PuzzleConstants.Instance._gemDropEasing);
                    Transform curObject = gemArray[i,j].transform;
                    float distance = Vector3.Distance(GetGemPosition(i, j), curObject.position);
                    float time = Vector3.Distance(GetGemPosition(i, j), gemArray[i, j].transform.position) / PuzzleConstants.Instance._gemDropSpeed;
                    lastTweener = tile.GemTweener = Holoville.HOTween.HOTween.To(gemArray[i,j].transform, 0.4f, parms);
                }
            }
        }
        
        return lastTweener;
    }
    
    /// <summary>
    /// Once the fall tween is done, removes itself and queues the cascade check.
    /// </summary>
    private void UpdateRegenBots()
    {
        if(_gemRegenTweener != null && !_gemRegenTweener.isComplete) {
            return;
        }
        
        RemoveFunctionFromUpdateFunctionList(new PuzzleDelegate(UpdateRegenBots));
	    AddFunctionToTransitionFunctionList(new PuzzleDelegate(TransitionCheckForCombo));
    }
    
    private void UpdateWait()
    {
    }
    
    /// <summary>
    /// Flies a gem along a curve that lifts 2 units toward the camera and ends at _enemyTarget,
    /// over one second.
    /// </summary>
    private void AddFlyOffAnimation(Transform t)
    {
        Vector3[] path = new Vector3[]{t.localPosition,new Vector3(t.localPosition.x, t.localPosition.y, t.localPosition.z-2) ,_enemyTarget.transform.localPosition};
        _takeOffTweener = Holoville.HOTween.HOTween.To(t,
                            1f,
                                    new Holoville.HOTween.TweenParms().Prop("localPosition", new Holoville.HOTween.Plugins.PlugVector3Path(path, Holoville.HOTween.EaseType.EaseInCubic,false,Holoville.HOTween.PathType.Curved))
                        );
    }
    
    private void OnCompleteTweenDestroy(Holoville.HOTween.TweenEvent data)
    {
        if(data.parms != null) {
            Destroy(data.parms[0] as GameObject, 0.075f);
        }
    }
    
    /// <summary>
    /// Starts a gem's burst. With destroyObjectAfter the gem is not listed in _attackingBots, so
    /// TransitionBotsAttack leaves its cell alone, and the object is destroyed at the end of its
    /// own burst.
    /// </summary>
    public void AddToAttackingBots(GameObject obj, bool destroyObjectAfter = false)
    {
        StartCoroutine(AddToAttackingBotsCO(obj, destroyObjectAfter));
    }
    
    /// <summary>
    /// Ignores null gems and gems already bursting. Plays the type's sound and particle at once and
    /// raises _animHoldCount; after 0.6 s it runs the gem's special effect unless ExtraActionDone
    /// is set, waits a fixed step, then lowers the count. Sound and particle arrays are indexed by
    /// the tile type's integer value.
    /// </summary>
    IEnumerator AddToAttackingBotsCO(GameObject obj, bool destroyObjectAfter = false)
    {
        if (obj != null && !_attackingBots.Contains(obj)) 
        {
    		Tile t = obj.GetComponent<Tile>();
            
            if(!destroyObjectAfter) {
                _attackingBots.Add(obj);
            }
            
            EvbeDor.Service.Get<SoundService>().PlayOnUpdate(orbBurstSFX[(int)t.Type]);
					
		    GameObject effect = Instantiate(BattlePrefabsManager.Instance._particleMatchEffect[(int)t.Type], obj.transform.position, obj.transform.rotation) as GameObject;

            _animHoldCount++;
            
            yield return new WaitForSeconds(0.6f);

            if(!t.ExtraActionDone) {
                DoTileExtraAction(obj);
            }
                
            yield return new WaitForFixedUpdate();

            _animHoldCount--;
            
            if(destroyObjectAfter) {
                Destroy(obj);
            }
        }
    }
    
    /// <summary>
    /// Burst sound names indexed by tile type; the array covers type values 0 to 9.
    /// </summary>
    string[] orbBurstSFX = {"SFX_GEM_RED_BURST", "SFX_GEM_BLUE_BURST", "SFX_GEM_GREEN_BURST", "SFX_GEM_YELLOW_BURST", "SFX_GEM_PURPLE_BURST", 
    						"SFX_GEM_HEALING_BURST", "SFX_GEM_RED_BURST", "SFX_GEM_RED_BURST", "SFX_GEM_RED_BURST", "SFX_GEM_RED_BURST"};
    						
    
    /// <summary>
    /// Starts the enemy phase: clears both enemy skill lists, advances counters on living enemies
    /// and queues TransitionPopEnemySpecialSkills for the next frame.
    /// </summary>
    void TransitionEnemyAttack()
    {
        float inBetweenDelay = 0.25f;
        float maxSkillPopDelay = 0.25f;
        float maxAttackDelay = 0.25f;

        attackingEnemies.Clear();        

        bool willAttack = false;
		
		enemyAttackNormalSkillList.Clear();
		enemyAttackSpecialSkillList.Clear();

        foreach(EnemyController enemy in waveManager.CurrentWave) 
		{
            if (enemy && enemy.IsAlive())
                enemy.UpdateCounters();
        }
        
        AddFunctionToTransitionFunctionList(new PuzzleDelegate(TransitionPopEnemySpecialSkills));
    }
    
    /// <summary>
    /// Blocks the board and starts at most one special enemy skill per call. It does not queue
    /// itself again, so the next special skill, or the normal attack phase, starts only on a later
    /// call. A dead player clears both lists, which sends the call straight to the normal phase.
    /// </summary>
    public void TransitionPopEnemySpecialSkills()
    {
        PlaceInterruptState();
        
        if(player.GetCurrentHP() <= 0) {
            enemyAttackSpecialSkillList.Clear();
            enemyAttackNormalSkillList.Clear();
        }
        
        if(enemyAttackSpecialSkillList.Count > 0) {
            enemyAttackSpecialSkillList[0].StartSkill();
            enemyAttackSpecialSkillList.RemoveAt(0);
        } else {
            UpdateEnemySpecialSkills();
        }
    }
    
    /// <summary>
    /// Starts every normal skill, then watches every enemy of the wave until none is attacking.
    /// </summary>
    private void UpdateEnemySpecialSkills()
    {
        foreach(SkillEnemyBase skill in enemyAttackNormalSkillList) {
            skill.StartSkill();
        }
        
        foreach(EnemyController enemy in waveManager.CurrentWave) {
            attackingEnemies.Add(enemy);
        }
        
        AddFunctionToUpdateFunctionList(new PuzzleDelegate(UpdateEnemyAttack));
    }
    
    /// <summary>
    /// Waits until no watched enemy is attacking, then queues the lose check.
    /// </summary>
    private void UpdateEnemyAttack()
    {
        foreach(EnemyController enemy in attackingEnemies) {
            if(enemy.IsAttacking()) {
                return;
            }
        }
        
        RemoveFunctionFromUpdateFunctionList(new PuzzleDelegate(UpdateEnemyAttack));
        AddFunctionToTransitionFunctionList(new PuzzleDelegate(TransitionCheckLoseState));
    }
    
    /// <summary>
    /// Spawns the fly-trail particle for the gem's type; returns null when the type has no trail
    /// entry.
    /// </summary>
    private GameObject AttachTail(GameObject obj)
    {
        int tileTypeValue = (int)obj.GetComponent<Tile>()._tileType;

        if(tileTypeValue < 0 || tileTypeValue >= BattlePrefabsManager.Instance._particleFlyTrail.Length)
        {
            Debug.Log("invalid index: " + tileTypeValue.ToString());
            return null;
        }
        
        GameObject trail = Instantiate(BattlePrefabsManager.Instance._particleFlyTrail[tileTypeValue], obj.transform.position, transform.rotation) as GameObject;
        
        return trail;
    }
    
    /// <summary>
    /// Reshuffles the board. Only plain non-blocker gems are replaced, so special gems stay. New
    /// gems enter gemArray at once through no-combo picks, while the old objects remain for the
    /// animation. If the hint still finds no move, the old objects are destroyed and the reshuffle
    /// repeats without toggling the popup again.
    /// </summary>
    public void ResetBoard(bool showPopup) {
        
        //first toggle the popup
        if(showPopup) ToggleReshufflePopup();
        
	    GameObject[,] activeArray = BoardGems;
	    List<GameObject> oldGemList = new List<GameObject>();
	    
	    for (int m = 0; m <= activeArray.GetUpperBound(0); m++)
	    {
            for (int n = 0; n <= activeArray.GetUpperBound(1); n++) 
            {
                Tile tempTile = activeArray[m,n].GetComponent<Tile>();
    			if (tempTile.Type != Tile.TileType.kBlocker && tempTile.Power == Tile.TilePower.kEmpty) {
    			    oldGemList.Add(activeArray[m,n]);
    			}
            }
        }
        
        List<GameObject> newGemList = new List<GameObject>();
        foreach(GameObject go in oldGemList) {
            Tile tileScript = go.GetComponent<Tile>();
            
            int indexX = tileScript.X;
            int indexY = tileScript.Y;

            GameObject newGo = InstantiateRandomGemNoCombo(GetGemPosition(indexX, indexY), indexX, indexY);
            newGemList.Add(newGo);
            gemArray[indexX, indexY] = newGo;
        }
            
			if(_puzzleHint && _puzzleHint.enabled)
			{
				// check for matches to prevent instant match on spawn
				_puzzleHint.FindPotentialMatchGroups();
				
				if (!_puzzleHint.DoMatchesExist()) {
	                while(oldGemList.Count > 0) {
	                    GameObject destroyed = oldGemList[oldGemList.Count - 1];
	                    oldGemList.Remove(destroyed);
	                    Destroy(destroyed);
	                }
	                
	                newGemList.Clear();
					ResetBoard(false);
					return;
				}
				
				_puzzleHint.TimerEnabled = false;
			}
            // animate drop of both gems
            if(oldGemList.Count != newGemList.Count) {
                D.Warn("Number of Gems to be reset and the number of generated replacement Gems are not equal", false);
            }
            
            // Each pair animates in sequence: the old gem grows to 1.25 times and shrinks to 0.01,
            // then the new gem grows to 1.25 times and returns to full size, 0.3 s per step and
            // 1.2 s in all. Target scales are read before the new gem is shrunk, so they use its
            // full size.
            for(int ctr = 0; ctr < oldGemList.Count; ++ctr) {
                Holoville.HOTween.Sequence animDrop = new Holoville.HOTween.Sequence();
                
                animDrop.Append(Holoville.HOTween.HOTween.To(oldGemList[ctr].transform, 
                                                            0.3f, 
                                                            new Holoville.HOTween.TweenParms().Prop("localScale", oldGemList[ctr].transform.localScale * 1.25f)));
                
                animDrop.Append(Holoville.HOTween.HOTween.To(oldGemList[ctr].transform, 
                                                            0.3f, 
                                                            new Holoville.HOTween.TweenParms().Prop("localScale", oldGemList[ctr].transform.localScale * 0.01f)));
                
                animDrop.Append(Holoville.HOTween.HOTween.To(newGemList[ctr].transform, 
                                                            0.3f, 
                                                            new Holoville.HOTween.TweenParms().Prop("localScale", newGemList[ctr].transform.localScale * 1.25f)));
                
                animDrop.Append(Holoville.HOTween.HOTween.To(newGemList[ctr].transform, 
                                                            0.3f, 
                                                            new Holoville.HOTween.TweenParms().Prop("localScale", newGemList[ctr].transform.localScale)));
                                                            
                newGemList[ctr].transform.localScale *= 0.01f;
                
                // Only the last sequence carries the callback that destroys the old gems and
                // closes the popup.
                if(ctr == (oldGemList.Count - 1)) {
                    animDrop.AppendCallback(onResetBoardAnimationEnd, oldGemList);
                }
                
                animDrop.Play();
            }
    }
    
    /// <summary>
    /// Destroys the replaced gems, restarts the hint timer and toggles the reshuffle popup that
    /// ResetBoard(true) opened.
    /// </summary>
    private void onResetBoardAnimationEnd(Holoville.HOTween.TweenEvent tweenEventParam) {
        List<GameObject> destroyList = tweenEventParam.parms[0] as List<GameObject>;
        
        while(destroyList.Count > 0) {
            GameObject destroyed = destroyList[destroyList.Count - 1];
            destroyList.Remove(destroyed);
            Destroy(destroyed);
        }

        if(_puzzleHint && _puzzleHint.enabled) {
            _puzzleHint.TimerEnabled = true;
        }
        
        ToggleReshufflePopup();
    }
	    
    /// <summary>
    /// Creates the crosshair on first use; a null target leaves _enemyTarget and the crosshair
    /// where they were.
    /// </summary>
    private void SetTarget(GameObject target)
    {
        if (_crossHair == null)
        {
			_crossHair = Instantiate(_crossHairAsset,Vector3.zero,transform.rotation) as GameObject;
		}
		if(target)
		{
        	_enemyTarget = target;                
			_crossHair.transform.position = target.transform.position;
		}
    }
    
    /// <summary>
    /// The target manager's choice first; otherwise the first active living enemy of the wave, or
    /// null.
    /// </summary>
    private GameObject GetTarget()
    {
        GameObject target = _targetManager.GetNextTarget();
        if(target == null) {
            foreach(EnemyController e in waveManager.CurrentWave) {
                if (e == null){
                } else {
                
                    if(!e.gameObject.activeInHierarchy) {
                        continue;
                    }
                    
                    if(e.IsAlive()) {
                        target = e.gameObject;
                        break;
                    }
                }
            }
        }
        return target;
    }
    
    IEnumerator DelayedSoundPlay(float delay, AudioClip sfx)
    {
        yield return new WaitForSeconds(delay);
    }
	
	#region Debug Function
    /// <summary>
    /// Replaces the gem at a cell with a special gem of the same color, or with a hyper gem, and
    /// destroys the old object.
    /// </summary>
    public void ConvertToSpecialGem(Tile.TilePower power, int indexX, int indexY)
    {
        Tile tiles = gemArray[indexX,indexY].GetComponent<Tile>();
        
        GameObject specialGem = null;
        
        if(power == Tile.TilePower.kHyper) {
            specialGem = InstantiateNewGem(tiles.transform.position, tiles._x, tiles._y,Tile.TileType.kHyper, Tile.TilePower.kHyper);
        } else {
           specialGem = InstantiateNewGem(tiles.transform.position, tiles._x, tiles._y,tiles._tileType, power);
        }
            
        gemArray[tiles._x, tiles._y] = specialGem;
        
        Destroy(tiles.gameObject);
    }
    
    /// <summary>
    /// Debug: replaces the selected gem with a hyper gem and clears the selection and indicator;
    /// the other converters below follow the same steps.
    /// </summary>
    private void ConvertSelectedToHyperGem()
    {
        if(selectedGemA == null)
        {
            return;
        }
        
        Tile gemScript = selectedGemA.GetComponent<Tile>();
        
        GameObject hyperGem = InstantiateNewGem(selectedGemA.transform.position, gemScript._x, gemScript._y,Tile.TileType.kHyper, Tile.TilePower.kHyper);
            
        gemArray[gemScript._x, gemScript._y] = hyperGem;
        
        Destroy(selectedGemA);
        
        selectedGemA = null;
        
        if(_currentIndicator) {
            Destroy(_currentIndicator);
        }
    }
    
    private void ConvertSelectedToHorizontal()
    {
        if(selectedGemA == null)
        {
            return;
        }
        
        Tile gemScript = selectedGemA.GetComponent<Tile>();
        
        GameObject newGem = InstantiateNewGem(new Vector3(selectedGemA.transform.position.x,selectedGemA.transform.position.y,0), gemScript._x, gemScript._y, gemScript._tileType, Tile.TilePower.kHorizontal);
            
        gemArray[gemScript._x, gemScript._y] = newGem;
        
        Destroy(selectedGemA);
        
        selectedGemA = null;

        if(_currentIndicator) {
            Destroy(_currentIndicator);
        }
    }
    
    private void ConvertSelectedToVertical()
    {
        if(selectedGemA == null)
        {
            return;
        }
        
        Tile gemScript = selectedGemA.GetComponent<Tile>();
        
        GameObject newGem = InstantiateNewGem(new Vector3(selectedGemA.transform.position.x,selectedGemA.transform.position.y,0), gemScript._x, gemScript._y, gemScript._tileType, Tile.TilePower.kVertical);
            
        gemArray[gemScript._x, gemScript._y] = newGem;
        
        Destroy(selectedGemA);
        
        selectedGemA = null;

        if(_currentIndicator) {
            Destroy(_currentIndicator);
        }
    }
    
    private void ConvertSelectedToBlaster()
    {
        if(selectedGemA == null)
        {
            return;
        }
        
        Tile gemScript = selectedGemA.GetComponent<Tile>();
        
        GameObject newGem = InstantiateNewGem(new Vector3(selectedGemA.transform.position.x,selectedGemA.transform.position.y,0), gemScript._x, gemScript._y, gemScript._tileType, Tile.TilePower.kBomb);
            
        gemArray[gemScript._x, gemScript._y] = newGem;
        
        Destroy(selectedGemA);
        
        selectedGemA = null;

        if(_currentIndicator) {
            Destroy(_currentIndicator);
        }
    }
    
    private void ConvertSelectedToBlocker()
    {
        if(selectedGemA == null)
        {
            return;
        }
        
        Tile gemScript = selectedGemA.GetComponent<Tile>();
        
        GameObject newGem = InstantiateNewGem(new Vector3(selectedGemA.transform.position.x,selectedGemA.transform.position.y,0), gemScript._x, gemScript._y, Tile.TileType.kBlocker, Tile.TilePower.kEmpty);
            
        gemArray[gemScript._x, gemScript._y] = newGem;
        
        Destroy(selectedGemA);
        
        selectedGemA = null;

        if(_currentIndicator) {
            Destroy(_currentIndicator);
        }
    }
	#endregion
    
    /// <summary>
    /// True when both gems have a power; checked after the hyper test, so a true result sends the
    /// swap to ShowCharacterAnimationThenDoAction.
    /// </summary>
    private bool IsSpecialGemsCombined(ref GameObject baseObj, ref GameObject targetObj)
    {
        Tile baseTile = baseObj.GetComponent<Tile>();
        
        if(baseTile._power == Tile.TilePower.kEmpty) {
            return false;
        }
      
        Tile targetTile = targetObj.GetComponent<Tile>();   
        
        if(targetTile._power == Tile.TilePower.kEmpty) {
            return false;
        }
        
        return true;
    }
    
    /// <summary>
    /// End of the player's attack: resets the combo counter, keeps the best combo of the battle,
    /// clears dead enemies, then goes to loot collection when all are dead or to the enemy phase
    /// otherwise. A skill in progress is marked finished either way.
    /// </summary>
    void TransitionCheckWin()
    {      
        _comboCounter.ResetCounter();
        
	    // calculate highest combo for the battle
	    if(combosThisTurn > highestComboAchieved)
	    	highestComboAchieved = combosThisTurn;
	    
        combosThisTurn = 0;

        ClearDeadEnemies();
                
        if(waveManager.AreAllEnemiesDead()) {
            if(_skillManager.IsActivatingSkill() || IsActivatingSkill)
            {
                IsActivatingSkill = false;
            }
            AddFunctionToTransitionFunctionList(new PuzzleDelegate(TransitionFlyLootToHUD));
        } else {
            AddFunctionToTransitionFunctionList(new PuzzleDelegate(TransitionEnemyAttack));
			if(_skillManager.IsActivatingSkill() || IsActivatingSkill)
			{
				IsActivatingSkill = false;
			}
		}
    }
    
	/// <summary>
	/// Each active dead enemy either revives or transitions out.
	/// </summary>
	void ClearDeadEnemies()
    {
        foreach(EnemyController enemy in waveManager.CurrentWave) {
            if(!enemy.gameObject.activeInHierarchy) {
                continue;
            }
            
            if(enemy.IsDead()) {
                if (enemy.WillRevive())
                    enemy.PerformRevive();
                else
					enemy.TransitionOut();
            }
        }
    }
    
    /// <summary>
    /// Sets up a wave. The board is built only before the first wave, by queuing InitBoard for the
    /// next frame. Enemies are parented under the layout for their count, so three enemies use
    /// _enemyPlacement[2] and its children named 1, 2 and 3, and stay hidden until ShowWaveInfo
    /// brings them in. The last wave shows the boss message and music; others show a wave label.
    /// </summary>
    void TransitionWaveStart()
    {   
        BattleAchievementTracker.Instance.ResetWaveCounters();

        if(!boardInitialized) {
            AddFunctionToTransitionFunctionList(new PuzzleDelegate(InitBoard));
        }
        
        if(!activeSkillInitialized) {
            battleManager.InitializeActiveSkills();
            activeSkillInitialized = true;
        }

        waveManager.GetNextWave();

        int placementIndex = waveManager.CurrentWave.Count - 1;

        for(int i = 0; i < waveManager.CurrentWave.Count; ++i) {
            waveManager.CurrentWave[i].transform.parent = _enemyPlacement[placementIndex].transform.Find((i+1).ToString()).transform;
            waveManager.CurrentWave[i].transform.localPosition = Vector3.zero;
            waveManager.CurrentWave[i].transform.localScale = Vector3.one;
            waveManager.CurrentWave[i].gameObject.SetActive(false);
        }
        
        // Wave ids start at 1, so equality with TotalWaves means the last wave.
        if(waveManager.CurrentWaveId == waveManager.TotalWaves)
        {
			Transform t = _waveLabel.transform.parent.Find(("Boss_message"));
			if(t != null)
			{
				bossMessage = t.gameObject;
				bossMessage.SetActive(true);
			}
			
			this.StartTask(BossSoundFlow());
        }
        else
        {
            string waveMessage = "WAVE "+ waveManager.CurrentWaveId + " OF " + waveManager.TotalWaves;
            _waveLabel.GetComponent<UILabel>().text = waveMessage;
            _waveLabel.gameObject.SetActive(true);
        }
        
        bgController.StartMoving(waveManager.CurrentWaveId == 1);
        
        StartCoroutine(ShowWaveInfo());
            
	    // first time user tracking with each node
		if(!EvbeDor.Service.Get<TutorialService>().TutorialComplete && GameUtility.GetGamePlayer().tutorialStep != 0 && battleData.GetLevelStats().NodeId < 6) 
        {
            // Tutorial-flow battles on nodes below 6 report wave-start milestones to analytics
            // with the fixed ids shown.
            switch(battleData.GetLevelStats().NodeId)
            {
                case 1:
                    switch(waveManager.CurrentWaveId)
                    {
                    case 2:
                        AnalyticsManager.trackFirstTimeUserQuestExperience(21, "level_1_start_wave_2");												
                        break;
                    case 3:
                        AnalyticsManager.trackFirstTimeUserQuestExperience(22, "level_1_start_boss_battle");												
                        break;
                    }
                    break;
                    
                case 2:
                    switch(waveManager.CurrentWaveId)
                    {
                    case 2:
                        AnalyticsManager.trackFirstTimeUserQuestExperience(29, "level_2_start_wave_2");												
                        break;
                    case 3:
                        AnalyticsManager.trackFirstTimeUserQuestExperience(30, "level_2_start_boss_battle");												
                        break;
                    }
                    break;
                    
                case 3:
                    switch(waveManager.CurrentWaveId)
                    {
                    case 2:
                        AnalyticsManager.trackFirstTimeUserQuestExperience(37, "level_3_start_wave_2");												
                        break;
                    case 3:
                        AnalyticsManager.trackFirstTimeUserQuestExperience(38, "level_3_start_boss_battle");												
                        break;
                    }
                    break;
                    
                case 4:
                    switch(waveManager.CurrentWaveId)
                    {
                    case 2:
                        AnalyticsManager.trackFirstTimeUserQuestExperience(45, "level_4_start_wave_2");												
                        break;
                    case 3:
                        AnalyticsManager.trackFirstTimeUserQuestExperience(48, "level_4_start_boss_battle");												
                        break;
                    }
                    break;
                    
                case 5:
                    switch(waveManager.CurrentWaveId)
                    {
                    case 2:
                        AnalyticsManager.trackFirstTimeUserQuestExperience(55, "level_5_start_wave_2");												
                        break;
                    case 3:
                        AnalyticsManager.trackFirstTimeUserQuestExperience(56, "level_5_start_wave_3");												
                        break;
                    case 4:
                        AnalyticsManager.trackFirstTimeUserQuestExperience(57, "level_5_start_wave_4");												
                        break;
                    case 5:
                        AnalyticsManager.trackFirstTimeUserQuestExperience(58, "level_5_start_boss_battle");												
                        break;
                    }
                    break;
            }
        }
    }
	
	/// <summary>
	/// Stops the normal battle music, plays the boss warning as music, waits frame by frame until
	/// it ends, then plays the level's boss theme, passing null when there is no level data.
	/// </summary>
	private System.Collections.IEnumerator BossSoundFlow()
	{
		string bossBGM = null;
        
        if(battleData != null && battleData.GetLevelStats() != null) {
            string bgmName = battleData.GetLevelStats().GetNormalBattleSound();
            EvbeDor.Service.Get<SoundService>().Stop(bgmName);
            bossBGM = battleData.GetLevelStats().GetBossBattleSound();
        }
        
		EvbeDor.Service.Get<SoundService>().Play("SFX_BOSS_WARNING-01", SoundOpt.IsBGM,"",true);

		while (EvbeDor.Service.Get<SoundService>().isMusicPlaying("SFX_BOSS_WARNING-01"))
			yield return null;
		
		EvbeDor.Service.Get<SoundService>().PlayBossBattleBGM(bossBGM);	
	}
    
    void UpdateWaveStart()
    {
    }
    
    /// <summary>
    /// Wave intro. It flags the transition, waits for the background to stop, brings enemies in,
    /// holds the boss message 1.75 s, applies wave-start heals and start-of-wave effects, and ends
    /// with StartNewTurn enabling input. From wave 2 on it also queues the heal-over-time chain,
    /// which registers input again; the duplicate add is ignored.
    /// </summary>
    IEnumerator ShowWaveInfo()
    {
        m_isDoingTransitionBetweenBattle = true;
        
        _skillManager.closeSkillComfirmationPopup();
        
        while(bgController.IsMoving())
        	yield return new WaitForFixedUpdate();
		
        _waveLabel.gameObject.SetActive(false);

        for(int i = 0; i < waveManager.CurrentWave.Count; ++i) {
        	waveManager.CurrentWave[i].EnemyTransitionIn();
        }
        
        yield return new WaitForFixedUpdate();

		if(bossMessage != null)
		{ 
			yield return new WaitForSeconds(1.75f);
			bossMessage.SetActive(false);
		}
		
        // Check heal over time
        StatusEffectHealOnWaveStart[] comps = player.GetComponents<StatusEffectHealOnWaveStart>();
        // Heals from every wave-start effect are summed into one heal, followed by a 0.75 s pause.
        if(comps.Length > 0)
        {
            int value = 0;
            foreach(StatusEffectHealOnWaveStart comp in comps) {
                value += comp.GetHealValue();
            }
        
            player.ApplyHeal(value);
            yield return new WaitForSeconds(0.75f);
        }

        allEnemiesWillDie = false;
        List<PlayerCard> listPC = battleManager.PlayerCardsList;

        foreach(PlayerCard pc in listPC) {
            StatusEffectBase[] statusEffect = pc.GetComponents<StatusEffectBase>();
            foreach(StatusEffectBase s in statusEffect) {
                s.OnStartOfWave();
            }
        }

        {
            StatusEffectBase[] statusEffect = GetComponents<StatusEffectBase>();
            foreach(StatusEffectBase s in statusEffect) {
                s.OnStartOfWave();
            }
        }
        
        if(waveManager.CurrentWaveId != 1) {
            AddFunctionToTransitionFunctionList(new PuzzleDelegate(TransitionHealOverTimeUpdate));
        }
        
        // for some reason we dont want the warning to show up right after the player input is blocked
        StartCoroutine(DelayForEnemySpawnAtStartOfWaveForEnemySkills());
        
        yield return new WaitForFixedUpdate();

        m_isDoingTransitionBetweenBattle = false;
        
        if(battleData != null) {
            battleData.curr_wave = waveManager.CurrentWaveId;
        }
        
       	StartNewTurn();
    }
    
    /// <summary>
    /// Completion that sets NextState from the state passed as the first tween parameter.
    /// </summary>
    private void OnCompleteTweenChangeState(Holoville.HOTween.TweenEvent data)
    {
        if(data.parms != null) {
            NextState = ((PuzzleState)(int)data.parms[0]);
        }
    }
    
    /// <summary>
    /// Judges a swap when gem A's tween lands. The swap is committed to gemArray first, then
    /// tested: a hyper gem goes to the hyper path, two powered gems to the dual path, otherwise
    /// FindMatch runs on the new board. A valid move disables the board and counts a turn. A first
    /// swap with no match tweens back with isFirstSwap false, and that return pass, finding
    /// nothing, re-enables input.
    /// </summary>
    private void OnCompleteSwapAnimationDoComboCheck(Holoville.HOTween.TweenEvent data)
    {   
        
        if(data.parms == null)
           return;
        
        // These checks compare object references, so a destroyed gem still passes them; Unity's ==
        // on the GameObject casts below then reports it as null.
        if (data.parms[0] == null)
           return;
        
        if (data.parms[1] == null)
           return;
        
        GameObject itemA = data.parms[0] as GameObject;     
        GameObject itemB = data.parms[1] as GameObject;
        
        // in case destroyed, fail swap
        if(itemA == null && itemB != null) {
            Debug.Log("GemA got destroyed, failing swap");
            RevertGemDueToFailedSwap(itemB);
            return;
        }
        
        if(itemB == null && itemA != null) {
            Debug.Log("GemB got destroyed, failing swap");
            RevertGemDueToFailedSwap(itemA);
            return;
        }
        
        bool isFirstSwap = (bool)data.parms[2];
        
        Tile tileA = itemA.GetComponent<Tile>();
        Tile tileB = itemB.GetComponent<Tile>();

        tileA.InTransition = false;
        tileB.InTransition = false;
        
        //Do Actual Transition        
        DoSwapTile(itemA , itemB);
        
        //Check if matched, default action is to hold and reverse move if no match
        bool hasValidMatch = true;
        bool isMatchingHyper = IsMatchingHyperTile(ref itemA, ref itemB);
        
        // Having this flag set on means it can match;
        if(isMatchingHyper) {
            _swappedGemA = itemA;
            _swappedGemB = itemB;
            TransitionHyperBotAnimation();
            player.ChargeSkills();
        } else if(IsSpecialGemsCombined(ref itemA, ref itemB)) {
            _swappedGemA = itemA;
            _swappedGemB = itemB;
            TransitionDualSpecialBotActivation();
            player.ChargeSkills();
        } else {
            hasValidMatch = false;
            List<MatchClass> newMatches = FindMatch(gemArray);
            
            if (newMatches.Count > 0) {
                bool hasValidMatchMiddle = false;
                
                foreach(MatchClass matchGem in newMatches) {
                    if(matchGem.ContainsGameObject(itemA) || matchGem.ContainsGameObject(itemB)) {
                        hasValidMatchMiddle = true;
                        break;
                    }
                }
                
                // Matches exist but none uses the swapped gems: the swap is reversed, yet the
                // matches found are still burst.
                if(!hasValidMatchMiddle) {
                    DoSwapMotionWithCheck(tileA, tileB, false);
                }
                
                // Counts this move's bursts from zero.
                _animHoldCount = 0;
                GenerateSpecialGems(newMatches, itemA, itemB);
                
                foreach(MatchClass mc in newMatches)
                {
                    foreach (GameObject go in mc.tileList) 
                    {
                        AddToAttackingBots(go);
                    }
                    battleManager.RegisterMatch(mc.tileList, true);
                    _comboCounter.IncrementCounter();
                    // for combos achievement
                    combosAchieved++;
                    BattleAchievementTracker.Instance.ComboCount = combosAchieved;
                    combosThisTurn++;
                }
                
                hasValidMatch = true;
                
                player.ChargeSkills();
                StartCoroutine(WaitForTakeOffToFinish());
            } else if(isFirstSwap) {
                // revert
                DoSwapMotionWithCheck(tileA, tileB, false);
                
                if(_puzzleHint != null && _puzzleHint.enabled) {
                    _puzzleHint.TimerEnabled = true;
                }
            }
            
            _swappedGemA = null;
            _swappedGemB = null;
        }
        
        if(hasValidMatch) {
            //Disable gems
            SetGemState(false);
            
            // track turns taken
            turnsTaken++;
            BattleAchievementTracker.Instance.MoveCount++;

            BattleAchievementTracker.Instance.MovesOnLastWave++;
            
            if(tutorialController && tutorialController.IsTutorialHasSequence()) {
                tutorialController.HideTutorialPopup();
            }
            
            LastMatchTime = Time.time;
        } else {
			// Only the return pass re-enables input, once both gems are back in place.
			if(!isFirstSwap && tileA != null && tileB!=null)
			{
            	AddFunctionToUpdateFunctionList(new PuzzleDelegate(UpdatePuzzleWaitForMove));
			}
        }
    }

    /// <summary>
    /// Completion for swaps made while matching is off; it only clears InTransition and commits the
    /// swap.
    /// </summary>
    private void OnCompleteSwapAnimation(Holoville.HOTween.TweenEvent data)
    {
        if(data.parms != null) {
            GameObject itemA = data.parms[0] as GameObject;
            GameObject itemB = data.parms[1] as GameObject;
            
            Tile tileA = itemA.GetComponent<Tile>();
            Tile tileB = itemB.GetComponent<Tile>();

            tileA.InTransition = false;
            tileB.InTransition = false;
            
            //Do Actual Transition        
            DoSwapTile(itemA , itemB);
        }
    }

    /// <summary>
    /// Queues the delegate passed as the first tween parameter as a transition.
    /// </summary>
    private void OnCompleteTweenAddToUpdateFunction(Holoville.HOTween.TweenEvent data)
    {
        if(data.parms != null) {
            AddFunctionToTransitionFunctionList(data.parms[0] as PuzzleDelegate);
        }
    }
    
    /// <summary>
    /// Every bomb child and bigger bomb child on the board; CheckForComboCoroutine detonates them
    /// once no regular match is left.
    /// </summary>
    private List<GameObject> FindBombChild()
    {
        List<GameObject> allBombs = new List<GameObject>();
        
        foreach(GameObject go in gemArray)
        {
            if(go != null) {
                if(go.GetComponent<Tile>().Power == Tile.TilePower.kBombChild || go.GetComponent<Tile>().Power == Tile.TilePower.kBombChildBigger)
                {
                    allBombs.Add(go);
                }
            }
        }
        
        return allBombs;
    }

    /// <summary>
    /// Starts the attack stage with a short character reaction, then the AP multiplier step.
    /// </summary>
    private void TransitionPreAttackAnim()
    {
		characterMeshController.TriggerHappySmall();
		
        StartCoroutine(UpdateAPMultipliers());
    }
	
	private void UpdatePreAttackAnim()
	{
		while(_animHoldCount > 0)
			return;
	}
	
    /// <summary>
    /// Resolves card attacks and predicts their outcome. Area cards with primary AP record test
    /// damage on each active living enemy, after outgoing-damage effects, and attack all. Other
    /// cards take the next target not already predicted to die and attack with primary plus
    /// secondary AP after effects, started 0.125 s apart, so the third attacker starts at 0.25 s.
    /// allEnemiesWillDie ends true only if every enemy is or will be dead and will not revive; an
    /// empty wave leaves it true.
    /// </summary>
    private void TransitionAttackAnim()
    {
        float inBetweenDelay = 0.25f;
        float initDelay = 0.0f;
        float incrementDelay = 0.125f;
        attackingCards.Clear();
        
        List<GameObject> attackingAoE = new List<GameObject>();
        
        foreach(EnemyController e in waveManager.CurrentWave) {
            e.ResetTestDamage();
        }
        
        // Perform attack last to avoid interuption from previous checks
        foreach (PlayerCard p in battleManager.PlayerCardsList)
        {
            if(p.IsAttackingAll)
            {
                foreach(EnemyController tempTarget in waveManager.CurrentWave) {
                    if (tempTarget == null){
                        continue;
                    } else {
                        if(!tempTarget.gameObject.activeInHierarchy)
                            continue;
                            
                        if(!tempTarget.IsAlive())
                            continue;
                        
                        if(p.PrimaryAP > 0)
                        {
                            int dmg = p.PrimaryAP;
        
                            StatusEffectBase[] effect = p.gameObject.GetComponents<StatusEffectBase>();
                            foreach(StatusEffectBase s in effect) {
                                dmg = s.PreProcessOutGoingDamage(dmg);
                            }
                            
                            tempTarget.TestDamage(dmg,p.Type);
                        }
                    }
                }
                
                if(p.PrimaryAP > 0) {
                    p.AttackAOE(p.PrimaryAP,waveManager.CurrentWave,_AOEPoint.transform);
                    attackingCards.Add(p.gameObject);
                }
            }
            else
            {
                GameObject target = GetNextProbablyAliveTarget();
                GameObject goMissText = null;
                
                if(target != null) {
                    int damage = p.PrimaryAP + p.SecondaryAP;
            
                    if(damage > 0) {
                        StatusEffectBase[] effect = p.gameObject.GetComponents<StatusEffectBase>();
                        foreach(StatusEffectBase s in effect) {
                            int preNum = damage;
                            damage = s.PreProcessOutGoingDamage(damage);
                            if(preNum != damage) {
                                // Shows the changed value on the card when an effect alters the
                                // damage.
                                p._primaryAPLabel.SetValueWithJump = damage;
                            }
                        }
                        
                        EnemyController targetController = target.GetComponent<EnemyController>();
                        
                        if(targetController != null) {
                            targetController.TestDamage(damage, p.Type);
                            p.AttackNormal(damage, target, inBetweenDelay, initDelay);
                            attackingCards.Add(p.gameObject);
                            initDelay += incrementDelay;
                        }
                    }
                }
            }
        }
        
        allEnemiesWillDie = true;
        foreach(EnemyController enemy in waveManager.CurrentWave) {
            bool willDie = false;
            
            if(!enemy.WillRevive()) { 
                if(enemy.IsDead() || enemy.WillBeDead()) {
                    willDie = true;
                }
            }
            
            allEnemiesWillDie &= willDie;
        }

        AddFunctionToUpdateFunctionList(new PuzzleDelegate(UpdateAttackAnim));
    }
    
    private GameObject GetTargetWithOffset(int offset)
    {
        return _targetManager.GetTargetWithOffset(offset);
   }
    
    /// <summary>
    /// Finds a target the predicted damage so far will not kill: the current target, then the
    /// target manager's others by offset 1 up to TargetCount - 1, then any living enemy of the
    /// wave. When all fail it returns the last candidate examined.
    /// </summary>
    public GameObject GetNextProbablyAliveTarget() {

        int spanningCount = 0;
        GameObject test = GetTarget();
        
        if(test != null && !test.GetComponent<EnemyController>().WillBeDead()) {
            return test;
        }
        
        for(int i = 1; i < _targetManager.TargetCount; i++) {
            test = _targetManager.GetTargetWithOffset(i);
            if(!test.GetComponent<EnemyController>().WillBeDead()) {
                return test;
            }
        }
        
        foreach(EnemyController enemy in waveManager.CurrentWave) {
            test = enemy.gameObject;
            if(!enemy.WillBeDead() && enemy.IsAlive()) {
                return test;
            }
        }
        
        return test;
    }
    
    /// <summary>
    /// Waits for every attacking card to finish, then applies heals, resets the turn in
    /// BattleManager and queues the win check.
    /// </summary>
    private void UpdateAttackAnim()
    {
        foreach(GameObject card in attackingCards) {
            PlayerCard pc = card.GetComponent<PlayerCard>();
            if(pc != null && pc.IsAttacking()) {
                return;
            }
        }
        
        battleManager.ApplyHeal(true);
        battleManager.ResetForNextTurn();
        
        RemoveFunctionFromUpdateFunctionList(new PuzzleDelegate(UpdateAttackAnim));
        AddFunctionToTransitionFunctionList(new PuzzleDelegate(TransitionCheckWin));
    }

	/// <summary>
	/// After a skill, an empty field goes straight to the end-of-attack handling; otherwise dead
	/// enemies are cleared now.
	/// </summary>
	public void ClearDeadAfterSkillCast()
	{
        if(waveManager.AreAllEnemiesDead()) {
            AddFunctionToUpdateFunctionList(new PuzzleDelegate(UpdateAttackAnim));
        }
        else
        {
            ClearDeadEnemies();
        }
	}
	
    /// <summary>
    /// Pauses 0.5 s; when the combo multiplier is above 1, applies it to card AP and pauses another
    /// 0.5 s; then starts the attacks.
    /// </summary>
    private IEnumerator UpdateAPMultipliers() {
        yield return new WaitForSeconds(.5f);
        
        if(battleManager.GetComboMultiplier() > 1.0f) {
            battleManager.UpdateAPDueToComboCount();
            yield return new WaitForSeconds(0.5f);
        }

        AddFunctionToTransitionFunctionList(new PuzzleDelegate(TransitionAttackAnim));
    }
    
    private void TransitionPlayerSkill()
    {
    }
    
    /// <summary>
    /// Moves to waiting for input once the skill manager reaches its end state.
    /// </summary>
    private void UpdatePlayerSkill()
    {
        if(_skillManager.CurrentState != SkillManager.SkillState.End) {
            return;
        }
        
        NextState = PuzzleState.PuzzleWaitForMove;
    }

    /// <summary>
    /// Returns the object under the pointer on the gem camera, or null.
    /// </summary>
    public GameObject GetObjectUnderTouch() {
        GameObject returnVal = null;
        RaycastHit2D thisHit = Physics2D.Raycast(gemCamera.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
        
        if (thisHit.transform != null)
        {
            returnVal = thisHit.transform.gameObject; 
        }
        
        return returnVal;
    }
    
    /// <summary>
    /// Bursts every non-empty gem in the tile's row, registers them as one match and continues to
    /// the refill once the bursts finish.
    /// </summary>
    public void DestroyRow(Tile affectedTile) {
        List<GameObject> affectedTiles = new List<GameObject>();
        
        for(int i = 0; i <= gemArray.GetUpperBound(0); ++i) {
            GameObject target = gemArray[i, affectedTile._y];
            
            if(target.GetComponent<Tile>()._tileType != Tile.TileType.kEmpty) {
                AddToAttackingBots(target);
                affectedTiles.Add(target);
            }
        }
        
        battleManager.RegisterMatch(affectedTiles);
        StartCoroutine(WaitForTakeOffToFinish());
    }
    
    /// <summary>
    /// Column counterpart of DestroyRow.
    /// </summary>
    public void DestroyColumn(Tile affectedTile) {
        List<GameObject> affectedTiles = new List<GameObject>();
        
        for(int j = 0; j <= gemArray.GetUpperBound(1); ++j) {
            GameObject target = gemArray[affectedTile._x, j];

            if(target.GetComponent<Tile>()._tileType != Tile.TileType.kEmpty) {
                AddToAttackingBots(target);
                affectedTiles.Add(target);
            }
        }

        battleManager.RegisterMatch(affectedTiles);
        StartCoroutine(WaitForTakeOffToFinish());
    }
    
    /// <summary>
    /// Opening the menu also blocks input and disables gems; closing reverses both. Ignored while
    /// the tutorial hides the HUD.
    /// </summary>
    public void ToggleIGM() {
		// ignore checks if in tutorial
		if (tutorialController && tutorialController.disableHud)
			return;
		
        bool statusIGM = !_inGameMenu.activeSelf;
        _inGameMenu.SetActive(statusIGM);
        PuzzleBlocker.Instance.SetBlockerActive(statusIGM);
        SetGemState(!statusIGM);
    }
    
    /// <summary>
    /// Each call flips the popup and the blocker, so opens and closes must pair.
    /// </summary>
    public void ToggleReshufflePopup() {
        bool statusReshufflePopup = !_reshufflePopup.activeSelf;
        _reshufflePopup.SetActive(statusReshufflePopup);
        PuzzleBlocker.Instance.SetBlockerActive(statusReshufflePopup);
    }
    
    public void ToggleHeroSkillBlockerPopup() {
        bool statusActiveSkill = !_heroSkillBlockerPopup.activeSelf;
        _heroSkillBlockerPopup.SetActive(statusActiveSkill);
        
        _heroSkillBlockerDesc1.text = Text.Get("HERO_SKL_ACTIVE_DESC");
        _heroSkillBlockerDesc2.text = string.Format(Text.Get("HERO_SKL_ACTIVE_HEADER"), _skillManager.heroActivatedSkillTurnsLabel.text);
        
        PuzzleBlocker.Instance.SetBlockerActive(statusActiveSkill);
        SetGemState(!statusActiveSkill);
    }

    /// <summary>
    /// Confirmation popup: OK closes it and quits as a loss, Cancel only closes it.
    /// </summary>
    private void QuitScene(GameObject objectClicked)
    {
        PopupService service = EvbeDor.Service.Get<PopupService>();
        string buttonText = Text.Get("BUTTON_OK");
        service.ShowGeneralPopup(Text.Get("POPUP_BATTLE_QUIT_CONFIRMATION_TITLE"), Text.Get("POPUP_BATTLE_QUIT_CONFIRMATION_DESCRIPTION"),
                                 ErrorType.OtherErrors, buttonText, (GalnovoAction) delegate(System.Object[] action) {
                                        EvbeDor.Service.Get<PopupService>().CloseTopestPopup(false);
                                        QuitScene(false);
                                     }, Text.Get("BUTTON_CANCEL"),(GalnovoAction) delegate(System.Object[] action) {
                                        EvbeDor.Service.Get<PopupService>().CloseTopestPopup(false);
                                     });
    }
    
    public void QuitSceneLose()
    {
		QuitScene(false);
    }
    
    /// <summary>
    /// Leaves the battle and records the outcome. With battle data, play time is tracked and a loss
    /// also reports mission failure. Event battles report completion, and a loss returns to the
    /// quest scene. Otherwise the tutorial win advances the tutorial step and goes straight to the
    /// quest scene, other wins record HP and tutorial node and show the battle-end popup, and a
    /// loss reports defeat and leaves. Every path ends by stopping battle music and playing the
    /// victory theme.
    /// </summary>
    public void QuitScene(bool didWon = true) 
    {
        if(GameUtility.GetGamePlayer().tutorialStep == 0) {
            AnalyticsManager.firstSwapTracked = false; // Resets tutorial flag
            AnalyticsManager.trackFirstTimeUserQuestExperience(13, "tutorial_mission_succeed");
        }
	    if(battleData != null) 
	    {
            AnalyticsManager.trackPlayTime(QuestStatus.isEvent, battleData.GetLevelStats(), didWon, _playTime);
            
            if(!didWon) {
                MLevelStats levelStats = battleData.GetLevelStats();
                List<Unit> formation = GameUtility.GetGamePlayer().GetSelectedFormation();
                // Progress is the share of waves cleared before the current one. For example,
                // dying on wave 3 of 5 reports (3 - 1) / 5 = 0.4. formation[0] requires at least one unit
                // in the formation.
                AnalyticsManager.trackMissionFailed(QuestStatus.isEvent, levelStats, formation[0].unit_id, (battleData.curr_wave - 1f)/((float)levelStats.MaxBattleWaveCount), true, 0);
			}
			
			if (QuestStatus.isEvent)
			{
				battleData.EventCompleted(didWon,hud);
				
				//they lost, send them back to the stage screen
				if(!didWon)
				{
					if(_inGameMenu.activeSelf == true)
						_inGameMenu.SetActive(false);
					
                    EvbeDor.Service.Get<SceneService>().EnterQuestScene();
				}
			}
			else{
				bool tutWin = false;
				if(didWon) 
				{
					if(GameUtility.GetGamePlayer().tutorialStep == 0)
					{					
	                    GameUtility.GetGamePlayer().tutorialStep = 1;
	                    GameUtility.GetGamePlayer().IsDirty = true;
	                    
	                    tutWin = true;
	                    battleData.TutorialBattleCompleted(combosAchieved, turnsTaken);
	                    EvbeDor.Service.Get<SceneService>().EnterQuestScene();
	                }
	                else {
	                    BattleAchievementTracker.Instance.HPRatioOnEnd = player.GetHPPercentage();
	                    
	                    if(!!tutorialController) {
	                        // tutorialStep works as a bit set here: the current node's value is
	                        // OR-ed in.
	                        GameUtility.GetGamePlayer().tutorialStep |= (int)tutorialController.currentNode;
	                        GameUtility.GetGamePlayer().IsDirty = true;
	                    }
	                    
	                    battleData.BattleCompleted(combosAchieved, turnsTaken);
	                }
	                
	                if(!tutWin)
	                	EvbeDor.Service.Get<PopupService>().ShowBattleEnd(hud);
	            }
	            else
	            {
	                battleData.BattleDefeated();
	                
	                if(_inGameMenu.activeSelf == true) {
	                    _inGameMenu.SetActive(false);
	                }
	                
	                EvbeDor.Service.Get<SceneService>().EnterQuestScene();
	            }
			}
		}
		else if(GameUtility.GetGamePlayer().tutorialStep == 0) 
        {
			GameUtility.GetGamePlayer().tutorialStep = 1;
			GameUtility.GetGamePlayer().IsDirty = true;
            GameUtility.GetGameStateManager().PostGameStateOnS3();
			
            
			EvbeDor.Service.Get<SceneService>().EnterQuestScene();
		}
		else if (!!tutorialController) 
        {
            GameUtility.GetGamePlayer().tutorialStep |= (int)tutorialController.currentNode;
			GameUtility.GetGamePlayer().IsDirty = true;
            GameUtility.GetGameStateManager().PostGameStateOnS3();
			
            EvbeDor.Service.Get<SceneService>().EnterQuestScene();
		}
        
        if(battleData != null && battleData.GetLevelStats() != null) {
            // Stop BGM when quiting even if its a tutorial
            if(EvbeDor.Service.Get<SoundService>().isMusicPlaying(battleData.GetLevelStats().GetBossBattleSound())) {
                EvbeDor.Service.Get<SoundService>().Stop(battleData.GetLevelStats().GetBossBattleSound());
            }
            if(EvbeDor.Service.Get<SoundService>().isMusicPlaying(battleData.GetLevelStats().GetNormalBattleSound())) {
                EvbeDor.Service.Get<SoundService>().Stop(battleData.GetLevelStats().GetNormalBattleSound());
            }
        }

		// workaround for skill confirmation popup
		_skillManager.closeSkillComfirmationPopup();
        
        EvbeDor.Service.Get<SoundService>().Play("BGM_VICTORY", SoundOpt.LongVolume,"",true);
    }

    /// <summary>
    /// Runs at the end of the enemy phase. With no HP left, card charges reset, the board is
    /// blocked and the retry popup opens. Otherwise start-of-turn effects run, heal-over-time is
    /// queued, and the hint checks for a move: with all enemies dead the hint timer stops, and with
    /// no move the board is reshuffled.
    /// </summary>
    void TransitionCheckLoseState()
    {
        if(player && player.GetCurrentHP() <= 0) {
			FizzleMatches();
            player.UpdateCounters();
            
            PuzzleBlocker.Instance.SetBlockerActive(true);
            SetGemState(false);
            interruptCombo = true;

			if (_retryPopup != null)
				this.StartTask(ShowRetry());
            
        } else {
            {
                List<PlayerCard> listPC = battleManager.PlayerCardsList;
    
                foreach(PlayerCard pc in listPC) {
                    StatusEffectBase[] statusEffect = pc.GetComponents<StatusEffectBase>();
                    foreach(StatusEffectBase s in statusEffect) {
                        s.OnStartOfTurn();
                    }
                }
                
                {
                    StatusEffectBase[] statusEffect = GetComponents<StatusEffectBase>();
                    foreach(StatusEffectBase s in statusEffect) {
                        s.OnStartOfTurn();
                    }
                }

                AddFunctionToTransitionFunctionList(new PuzzleDelegate(TransitionHealOverTimeUpdate));
            }

			if(_puzzleHint && _puzzleHint.enabled)
            {
                _puzzleHint.FindPotentialMatchGroups();

                if(waveManager.AreAllEnemiesDead()) {
                    _puzzleHint.TimerEnabled = false;   
                } else if(!_puzzleHint.DoMatchesExist()) {
                    ResetBoard(true);
                }
            }
        }
    }
    
    void TransitionVictory()
    {   
        _skillManager.closeSkillComfirmationPopup();
        StartCoroutine(DelayedQuitScene());
    }
    
    IEnumerator DelayedQuitScene()
    {
        yield return new WaitForSeconds(0.75f);
        
		if(GameUtility.GetGamePlayer().tutorialStep == 0)
			QuitScene();
		else
			QuitScene();

    }

    /// <summary>
    /// Gathers the player's positive heal-over-time values; isHealing records whether any apply,
    /// and the values go to BattleManager. Proc effects run next.
    /// </summary>
    void TransitionHealOverTimeUpdate()
    {
        StatusEffectHealOverTime[] comps = player.GetComponents<StatusEffectHealOverTime>();
        List<int> healValue = new List<int>();
        foreach(StatusEffectHealOverTime comp in comps) {
            int value = comp.GetHealValue();
            
            if(value > 0) {
                healValue.Add(value);
            }
        }
        
        if(healValue.Count > 0) {
            isHealing = true;
            battleManager.UpdateHealValue(healValue);
        } else {
            isHealing = false;
        }
        
        AddFunctionToTransitionFunctionList(new PuzzleDelegate(TransitionPlayerProcEffects));
    }
    
    /// <summary>
    /// Last step before input returns: plays skill proc effects, advances player and board status
    /// counters, enables gems, advances the tutorial and registers the input function.
    /// </summary>
    void TransitionPlayerProcEffects()
    {
        List<PlayerCard> listPC = battleManager.PlayerCardsList;
        foreach(PlayerCard pc in listPC) {
            SkillBase[] s = pc.GetComponents<SkillBase>();
            foreach(SkillBase g in s) {
                g.PlayProcEffects();
            }
        }

        player.UpdateCounters();
        UpdateCounters();
		
        SetGemState(true);

        if(tutorialController) {
            tutorialController.IncrementTutorialStep(true);
        
            tutorialController.ShowTutorialPopup();
        }
        
        AddFunctionToUpdateFunctionList(new PuzzleDelegate(UpdatePuzzleWaitForMove));
    }
    void UpdateCounters()
    {
        StatusEffectBase[] s = GetComponents<StatusEffectBase>();
        foreach(StatusEffectBase g in s) {
            g.UpdateCounters();
        }
    }
    void UpdateCheckLoseState()
    {
    }
    public void OnPressedRetryNo()
    {
        QuitScene(false);
    }
    
    /// <summary>
    /// Spends one premium unit to continue when the player has any; otherwise opens the shop with a
    /// callback that calls this method again after a purchase. Failure and retry analytics are sent
    /// on every press.
    /// </summary>
    public void OnPressedRetryYes()
    {
        MLevelStats levelStats = battleData.GetLevelStats();
        
        // decrement only if the user has at least 1 continue and just show confirmation window if not
        if ( GameUtility.GetGamePlayer().premium_currency > 0 )
        {
			GameUtility.GetGamePlayer().DeductPremiumCurrency(1);
	        
	        AnalyticsManager.trackResourceSpending(EvbeDor.Analytics.TrackingConstants.SPEND_EVENT.RETRY_BATTLE, EvbeDor.Analytics.TrackingConstants.RESOURCE_TYPE.PREMIUM_CURRENCY, 1, "retry_battle", 1, QuestStatus.isEvent, levelStats);
	        this.StartTask(ShowContinue());
		}
		else
		{			
			EvbeDor.Service.Get<IAPService>().launchLocation = "battle";
	        EvbeDor.Service.Get<ShopService>().onInsufficientDiamondsInBattle(1, (GalnovoAction) delegate(System.Object[] action) {
	                OnPressedRetryYes();
	            }, false, 0, true);
		}
        
        List<Unit> formation = GameUtility.GetGamePlayer().GetSelectedFormation();
        AnalyticsManager.trackMissionFailed(QuestStatus.isEvent, levelStats, formation[0].unit_id, (battleData.curr_wave - 1f)/((float)levelStats.MaxBattleWaveCount), false, 0);
		AnalyticsManager.trackMissionRetry(QuestStatus.isEvent, levelStats, formation[0].unit_id, (int)(uint)QuestStatus.m_currenthID);		            
    }
    
    public void OnPressedWinOk()
    {
        _winPopup.SetActive(false);
        QuitScene();
    }
    
    /// <summary>
    /// Restores the player, the board and input after a continue.
    /// </summary>
    void ResetPlayerForRetry()
    {
        player.RevivePlayer();
        PuzzleBlocker.Instance.SetBlockerActive(false);
        SetGemState(true);
        interruptCombo = false;
		AddPuzzleWaitForMoveWithChecks();
        
        if(_puzzleHint != null && _puzzleHint.enabled) {
            _puzzleHint.FindPotentialMatchGroups();
        }
    }
    
	/// <summary>
	/// Lets a skill rejoin the normal flow: once its bursts finish, the refill runs.
	/// </summary>
	public void DropGemsAfterSkillActivation()
	{
		StartCoroutine(WaitForTakeOffToFinish());
	}
	
    void OnLevelWasLoaded(int level) 
    {
        Debug.Log("Loaded "+ level);
    }
    
    /// <summary>
    /// Moves to the wave-start state after one second.
    /// </summary>
    void TransitionEntry()
    {
        StartCoroutine(SetStateWithDelayCO(PuzzleState.WaveStart, 1f));
    }

    IEnumerator SomeDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
    }
    
    /// <summary>
    /// Stores WaitState at once and the given state after the delay.
    /// </summary>
    public void SetStateWithDelay(PuzzleState nextState, float delay)
    {
        NextState = PuzzleState.WaitState;
        StartCoroutine(SetStateWithDelayCO(nextState, delay));
    }

    IEnumerator SetStateWithDelayCO(PuzzleState nextState, float delay)
    {
        yield return StartCoroutine(SomeDelay(delay));
        
        NextState =  nextState;
    }
    
    /// <summary>
    /// Waits one frame so enemies spawned at wave start can queue skills, drops normal skills, and
    /// starts popping special ones if any were queued.
    /// </summary>
    IEnumerator DelayForEnemySpawnAtStartOfWaveForEnemySkills()
    {
        yield return 0;
        EnemyAttackNormalSkillList.Clear();
        
        if(enemyAttackSpecialSkillList.Count > 0) {
            AddFunctionToTransitionFunctionList(new PuzzleDelegate(TransitionPopEnemySpecialSkills));
        }
    }
    
    /// <summary>
    /// Gives control back unless every enemy is about to die. Tutorial sequences block board input
    /// and show their popup, and a board with no possible move is reshuffled.
    /// </summary>
    void StartNewTurn()
    {
        if(!allEnemiesWillDie) {
            AddFunctionToUpdateFunctionList(new PuzzleDelegate(UpdatePuzzleWaitForMove));
            
            SetGemState(true);

            if(tutorialController && tutorialController.IsTutorialHasSequence()) {
                RemoveInput();
                tutorialController.ShowTutorialPopup();
            }
			
            if(_puzzleHint != null && _puzzleHint.enabled) {
                _puzzleHint.FindPotentialMatchGroups();
            
                if(!_puzzleHint.DoMatchesExist()) {
                    ResetBoard(true);
                }
            }
        }
    }

    /// <summary>
    /// Fires the effect of every gem sharing the trigger stripe's color, registers them as one
    /// match and, after 0.5 s, waits for bursts before continuing.
    /// </summary>
    void TransitionHyperPlusStripeActivation()
    {
        RemoveFunctionFromUpdateFunctionList(new PuzzleDelegate(TransitionHyperPlusStripeActivation));
        
        List<GameObject> matchedTargets = new List<GameObject>();
        
        foreach(GameObject go in gemArray)
        {
            Tile t = go.GetComponent<Tile>();
            
            if(tileTriggerForHyperStripe.IsSameColor(t)) {
                DoTileExtraAction(go);
                matchedTargets.Add(go);
            }
        }

        battleManager.RegisterMatch(matchedTargets);
        StartCoroutine(WaitForTakeOfWithDelay());
    }
    
    IEnumerator WaitForTakeOfWithDelay()
    {
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(WaitForTakeOffToFinish());
    }
    
    void TransitionHyperPlusBombActivation1()
    {       
        StartCoroutine(WaitForHyperPlusBombInitialActivation()); 
    }
    
    /// <summary>
    /// Waits for bursts to finish, then stores the second hyper-plus-bomb state.
    /// </summary>
    IEnumerator WaitForHyperPlusBombInitialActivation()
    {
        while(_animHoldCount > 0) {
            yield return null;
        }
        
        NextState = PuzzleState.HyperPlusBombActivationPart2;
    }
    
    void TransitionHyperPlusBombActivation2()
    {
    }
    
    /// <summary>
    /// Groups gems by tile type values 0 to 5 and returns the largest group; other types are
    /// ignored. On a tie the lower type value wins, since only a strictly larger count replaces the
    /// current pick.
    /// </summary>
    List<GameObject> MostNumberOfGems()
    {   
        int kNumOfTypes = 6;
        List<GameObject>[] differentTypesList = new List<GameObject>[kNumOfTypes];
        
        for(int ctr = 0; ctr < kNumOfTypes; ++ctr) {
            differentTypesList[ctr] = new List<GameObject>();
        }
        
        foreach(GameObject go in gemArray) {
            Tile t = go.GetComponent<Tile>();
         
            if(t && (int)t.Type < kNumOfTypes) {
                differentTypesList[(int)t.Type].Add(go);
            }
        }
        
        List<GameObject> returnList = differentTypesList[0];
        
        for(int ctr = 0; ctr < kNumOfTypes; ++ctr) {
            if(differentTypesList[ctr].Count > returnList.Count) {
                returnList = differentTypesList[ctr];
            }
        }
        
        return returnList;
    }

    /// <summary>
    /// Debug reset: restarts waves, restores HP and queues a new wave start; the board itself is
    /// kept.
    /// </summary>
    public void ResetPuzzle()
    {
        waveManager.ResetWaveManager();
        _playerHp = _playerBaseHp;
        AddFunctionToTransitionFunctionList(new PuzzleDelegate(TransitionWaveStart));
    }

    #region Behavior Functions
        void LoseGemBehavior()
        {
        }
    #endregion

    /// <summary>
    /// Input returns only when the attack will not end the wave, no interrupt is active and board
    /// input is allowed.
    /// </summary>
    void AddPuzzleWaitForMoveWithChecks() {
        if(!allEnemiesWillDie && !interruptCombo && !disableInputOnBoard) {
            AddFunctionToUpdateFunctionList(new PuzzleDelegate(UpdatePuzzleWaitForMove));
        }
    }
    
	/// <summary>
	/// Clears accumulated card charges; used when the player loses.
	/// </summary>
	void FizzleMatches()
	{
		isMatching = false;
		foreach(PlayerCard pc in battleManager.PlayerCardsList)
		{
            pc.Reset();
		}
	}
    
    /// <summary>
    /// Enables or disables every gem and remembers the state for gems created later.
    /// </summary>
    public void SetGemState(bool isEnabled) {
        currentGemState = isEnabled;
        foreach(GameObject go in gemArray) {
            if (go == null) continue;

            Tile t = go.GetComponent<Tile>();
            if(!!t) {
                t.SetGemEnabled(isEnabled);
            }
        }
    }
    
    public bool IsActivatingSkill { get; set; }
    
    public int GetCurrentlyRunningUpdateFunctions()
    {
        return updateFunctionList.Count;
    }
    
    /// <summary>
    /// Blocks input and gems, for example while an enemy special skill plays.
    /// </summary>
    public void PlaceInterruptState() {
        interruptCombo = true;
        
        RemoveFunctionFromUpdateFunctionList(new PuzzleDelegate(UpdatePuzzleWaitForMove));
        SetGemState(false);
    }
    
    public void LiftInterruptState() {
        interruptCombo = false;
        
        SetGemState(true);
        
        AddPuzzleWaitForMoveWithChecks();
    }
    
    // Affected tiles calculation
    private void GetAffectedTilesForStripedHorizontal(Tile powerGem, List<GameObject> affectedTiles) {
        // Clears the stripe's row: every non-empty gem except bomb children and pending hyper
        // targets bursts, all registered as one match, with the stripe effect spanning the two
        // ends of the row.
        int indexY = powerGem.Y;
        
        for(int i = 0; i <= gemArray.GetUpperBound(0); ++i) {
            GameObject go = gemArray[i, indexY];

            if(hyperGemTargets.Contains(go)) {
                continue;
            }

            Tile t = go.GetComponent<Tile>();
            
            if(t.Type != Tile.TileType.kEmpty && t.Power != Tile.TilePower.kBombChild && t.Power != Tile.TilePower.kBombChildBigger) {
                AddToAttackingBots(go);
                affectedTiles.Add(go);
            }
        }
        
        battleManager.RegisterMatch(affectedTiles);

        GameObject _particleStripeActivationEffect = Instantiate(_stripeActivationPrefab, powerGem.transform.position, powerGem.transform.rotation) as GameObject;
        _particleStripeActivationEffect.GetComponent<StripeActivation>().Init(gemArray[0, powerGem.Y], gemArray[gemArray.GetUpperBound(0), indexY], null, null);
    }
    
   private void GetAffectedTilesForStripedVertical(Tile powerGem, List<GameObject> affectedTiles) {
        // Column counterpart of the horizontal stripe, with the effect spanning from the top cell
        // to the bottom cell.
        int indexX = powerGem.X;
        
        for(int i = 0; i <= gemArray.GetUpperBound(1); ++i) {
            GameObject go = gemArray[indexX, i];
            Tile t = go.GetComponent<Tile>();
            
            if(hyperGemTargets.Contains(go)) {
                continue;
            }

            if(t.Type != Tile.TileType.kEmpty && t.Power != Tile.TilePower.kBombChild && t.Power != Tile.TilePower.kBombChildBigger) {
                AddToAttackingBots(go);
                affectedTiles.Add(go);
            }
        }

        battleManager.RegisterMatch(affectedTiles);

        GameObject _particleStripeActivationEffect = Instantiate(_stripeActivationPrefab, powerGem.transform.position, powerGem.transform.rotation) as GameObject;
        _particleStripeActivationEffect.GetComponent<StripeActivation>().Init(null, null, gemArray[indexX, gemArray.GetUpperBound(1)], gemArray[indexX, 0]);
    }
    
    /// <summary>
    /// Clears the 3 by 3 block around the bomb, clipped at the edges by the loops, skipping
    /// empties, bomb children and the bomb's own cell. The bomb then leaves a bomb child in its
    /// cell, with CreateEmptyGem cleared on the old tile so the burst does not overwrite it;
    /// CheckForComboCoroutine later detonates the child for a second blast.
    /// </summary>
    private void GetAffectedTilesForBomb(Tile powerGem, List<GameObject> affectedTiles) {
        for(int i = 0; i <= gemArray.GetUpperBound(0); ++i) {
            if(i < powerGem.X - 1 || i > powerGem.X + 1) {
                continue;
            }
            
            for(int j = 0; j <= gemArray.GetUpperBound(1); ++j) {
                if(j < powerGem.Y - 1 || j > powerGem.Y + 1) {
                    continue;
                }
                
                GameObject go = gemArray[i, j];
                
                Tile t = go.GetComponent<Tile>();
                
                if(t.Type == Tile.TileType.kEmpty || t.Power == Tile.TilePower.kBombChild || t.Power == Tile.TilePower.kBombChildBigger) {
                    continue;
                }

                if(t.X == powerGem.X && t.Y == powerGem.Y) {
                    continue;
                }

                AddToAttackingBots(go);
                affectedTiles.Add(go);
            }
        }
        
        const float offset = -0.5f;
        GameObject explosionEffect = Instantiate(
            BattlePrefabsManager.Instance._bombParticleEffect, powerGem.transform.position + new Vector3(0, 0, offset), powerGem.transform.rotation) as GameObject;

        // registering here works as well because AddToAttackingBots registers after a negligible amount of delay
        battleManager.RegisterMatch(affectedTiles);

        // Generate child
        GameObject newGem = InstantiateNewGem(powerGem.transform.position, powerGem.X, powerGem.Y, powerGem.Type, Tile.TilePower.kBombChild);
        powerGem.CreateEmptyGem = false;
        newGem.GetComponent<Tile>().ExtraActionDone = false;
        gemArray[powerGem.X, powerGem.Y] = newGem;
    }
    
    /// <summary>
    /// Second blast of a bomb: the same 3 by 3 area, also skipping pending hyper targets.
    /// </summary>
    private void GetAffectedTilesForBombChild(Tile powerGem, List<GameObject> affectedTiles) {
        for(int i = 0; i <= gemArray.GetUpperBound(0); ++i) {
            if(i < powerGem.X - 1 || i > powerGem.X + 1) {
                continue;
            }
            
            for(int j = 0; j <= gemArray.GetUpperBound(1); ++j) {
                if(j < powerGem.Y - 1 || j > powerGem.Y + 1) {
                    continue;
                }
                
                GameObject go = gemArray[i, j];
                
                Tile t = go.GetComponent<Tile>();
                
                if(t.Type == Tile.TileType.kEmpty || t.Power == Tile.TilePower.kBombChild || t.Power == Tile.TilePower.kBombChildBigger) {
                    continue;
                }
                
                if(hyperGemTargets.Contains(go)) {
                    continue;
                }

                AddToAttackingBots(go);
                affectedTiles.Add(go);
            }
        }

        // registering here works as well because AddToAttackingBots registers after a negligible amount of delay
        battleManager.RegisterMatch(affectedTiles);

        const float offset = -0.5f;
        GameObject explosionEffect = Instantiate(
            BattlePrefabsManager.Instance._bombParticleEffect, powerGem.transform.position + new Vector3(0, 0, offset), powerGem.transform.rotation) as GameObject;
    }
    
    /// <summary>
    /// 5 by 5 area around a bigger bomb child; other bomb children in range, including itself, are
    /// spared.
    /// </summary>
    private void GetAffectedTilesForBombChildBigger(Tile powerGem, List<GameObject> affectedTiles) {
        for(int i = 0; i <= gemArray.GetUpperBound(0); ++i) {
            if(i < powerGem.X - 2 || i > powerGem.X + 2) {
                continue;
            }
            
            for(int j = 0; j <= gemArray.GetUpperBound(1); ++j) {
                if(j < powerGem.Y - 2 || j > powerGem.Y + 2) {
                    continue;
                }
                
                GameObject go = gemArray[i, j];
                
                Tile t = go.GetComponent<Tile>();
                
                if(t.Type == Tile.TileType.kEmpty || t.Power == Tile.TilePower.kBombChild || t.Power == Tile.TilePower.kBombChildBigger) {
                    continue;
                }

                AddToAttackingBots(go);
                affectedTiles.Add(go);
            }
        }
        
        battleManager.RegisterMatch(affectedTiles);
    }
    
    /// <summary>
    /// Row and column through gem A's cell, each gem listed once; registration is left to the
    /// caller.
    /// </summary>
    private void GetAffectedTilesForDualStripe(Tile powerGemA, Tile powerGemB, List<GameObject> affectedTiles) {
        for(int i = 0; i <= gemArray.GetUpperBound(0); ++i) {
            GameObject go = gemArray[i, powerGemA.Y];
            if(go.GetComponent<Tile>().Type != Tile.TileType.kEmpty) {
                AddToAttackingBots(go);
                affectedTiles.Add(go);
            }
        }
        
        for(int i = 0; i <= gemArray.GetUpperBound(1); ++i) {
            GameObject go = gemArray[powerGemA.X, i];
            if(go.GetComponent<Tile>().Type != Tile.TileType.kEmpty) {
                AddToAttackingBots(go);
                if(!affectedTiles.Contains(go))
                    affectedTiles.Add(go);
            }
        }
    }
    
    /// <summary>
    /// Clears every cell whose column lies within 2 of either bomb and whose row lies within 2 of
    /// either. For bombs at (3,3) and (4,3) that is columns 1 to 6 and rows 1 to 5, 30 cells, minus
    /// empties, children and the bombs. Each bomb then becomes a bigger bomb child flagged
    /// ExtraActionDone; CheckForComboCoroutine clears the flag and detonates both later.
    /// </summary>
    private void GetAffectedTilesForDualBomb(Tile powerGemA, Tile powerGemB, List<GameObject> affectedTiles) {
        for(int i = 0; i <= gemArray.GetUpperBound(0); ++i) {
            if((i < powerGemA.X - 2 || i > powerGemA.X + 2) && (i < powerGemB.X - 2 || i > powerGemB.X + 2)) {
                continue;
            }
            
            for(int j = 0; j <= gemArray.GetUpperBound(1); ++j) {
                if((j < powerGemA.Y - 2 || j > powerGemA.Y + 2) && (j < powerGemB.Y - 2 || j > powerGemB.Y + 2)) {
                    continue;
                }
                
                GameObject go = gemArray[i, j];
                
                Tile t = go.GetComponent<Tile>();
                
                if(t.Type == Tile.TileType.kEmpty || t.Power == Tile.TilePower.kBombChild || t.Power == Tile.TilePower.kBombChildBigger || t == powerGemA || t == powerGemB) {
                    continue;
                }

                AddToAttackingBots(go);
                affectedTiles.Add(go);
            }
        }
        
        // Generate child
        GameObject newGem = InstantiateNewGem(powerGemA.transform.position, powerGemA.X, powerGemA.Y, powerGemA.Type, Tile.TilePower.kBombChildBigger);
        powerGemA.CreateEmptyGem = false;
        newGem.GetComponent<Tile>().ExtraActionDone = true;
        gemArray[powerGemA.X, powerGemA.Y] = newGem;
        
        GameObject newGem2 = InstantiateNewGem(powerGemB.transform.position, powerGemB.X, powerGemB.Y, powerGemB.Type, Tile.TilePower.kBombChildBigger);
        powerGemB.CreateEmptyGem = false;
        newGem2.GetComponent<Tile>().ExtraActionDone = true;
        gemArray[powerGemB.X, powerGemB.Y] = newGem2;
    }
    
    /// <summary>
    /// True while the input function is registered; relies on delegate equality.
    /// </summary>
    public bool CanPerformAction() {
        if(updateFunctionList.Contains(new PuzzleDelegate(UpdatePuzzleWaitForMove))) {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Turning input off also unregisters the input function; turning it on registers it directly,
    /// without the checks in AddPuzzleWaitForMoveWithChecks.
    /// </summary>
    public void SetInputOnBoardEnabled(bool enabled) {
        disableInputOnBoard = !enabled;
        
        if(disableInputOnBoard) {
            RemoveFunctionFromUpdateFunctionList(new PuzzleDelegate(UpdatePuzzleWaitForMove));
        } else {
            AddFunctionToUpdateFunctionList(new PuzzleDelegate(UpdatePuzzleWaitForMove));
        }
    }
    
    /// <summary>
    /// True when the gem belongs to any pair in swapPairList.
    /// </summary>
    private bool IsGettingSwap(GameObject obj) {
        bool getsSwap = false;
        
        foreach(SwapPair pair in swapPairList) {
            if(obj == pair.gemA || obj == pair.gemB) {
                getsSwap = true;
                break;
            }
        }
        
        return getsSwap;
    }
    
    private bool IsInAttackingBots(GameObject checkee) {
        return _attackingBots.Contains(checkee);
    }
    
	/// <summary>
	/// Sets the flag only; the input function stays registered but returns early.
	/// </summary>
	public void RemoveInput()
	{
		disableInputOnBoard = true;
	}
	
	public void AddInput()
	{
		disableInputOnBoard = false;
	}
	
	public struct SwapPair
	{
		public GameObject gemA;
		public GameObject gemB;
        
        public SwapPair(GameObject a, GameObject b) {
            gemA = a;
            gemB = b;
        }
	}
    
    /// <summary>
    /// loot and materials here
    /// </summary>
    
    bool isUltimateAnimating = false;
    /// <summary>
    /// Seconds since Start, summed in Update and sent with the outcome.
    /// </summary>
    float _playTime;
    
    /// <summary>
    /// After a cleared wave, flies each loot object to its HUD icon by reward type and discards
    /// unknown types. TransitionGetLoot handles each arrival, and OnLootHandled runs once no loot
    /// is left.
    /// </summary>
    void TransitionFlyLootToHUD() 
    {
        if(OnScreenLoot.Count == 0) {
            OnLootHandled();
        }
        
        List<GameObject> allLoot = new List<GameObject>(OnScreenLoot);
        
        // can switch to new state (getter) when animation is finished
        // otherwise fly and delete the object first then move on to the next
		
        bool anyLootFlying = false;
        foreach(GameObject go in allLoot)
        {
            BattleLoot loot = go.GetComponent<BattleLoot>();
            MMasterLoot data = loot.Loot;
            switch(data.RewardType)
            {
                case 2: // material
		            loot.MoveLootToObject(lootDarumaHUD.gameObject, TransitionGetLoot);
                    anyLootFlying = true;
                    break;
                
                case 3: // unit
					loot.MoveLootToObject(lootDarumaHUD.gameObject, TransitionGetLoot);
                    anyLootFlying = true;
                    break;
                
                case 4: // ryo/gold
		            loot.MoveLootToObject(lootCoinsHUD.gameObject, TransitionGetLoot);
                    anyLootFlying = true;
                    break;
                
                case 5: // Unknown
                default:
                    OnScreenLoot.Remove(go);
                    Destroy(go);
                    break;
            }
        }
        
        if(!anyLootFlying) {
            OnLootHandled();
        }
    }
    
    // called when loot objects finish moving to the HUD
    
    public void TransitionGetLoot(Holoville.HOTween.TweenEvent data) 
    {
        // Credits the landed loot to battleData by reward type, updates and bounces the matching
        // HUD counter, then removes the object; the last removal ends the loot stage.
        if(data.parms == null)
            return;
            
        BattleLoot loot = data.parms[0] as BattleLoot;
        MMasterLoot param = loot.Loot;

        // if it is material response type == 2, if unit inventory response value == 3
        switch(param.RewardType)
        {
            case 2: // material
                MEvolutionMaterial material = GetMaterial((uint)param.EvolveMaterialId);
                
                if(material != null) {
                    battleData.materials_gained.Add(material);

		            if(lootDarumaLabelHUD && lootDarumaHUD)
		            {		            	
                    lootDarumaLabelHUD.text = (battleData.materials_gained.Count + battleData.units_gained.Count).ToString();
		            	OnTweenHUD(lootDarumaHUD.gameObject);
		            	OnTweenHUD(lootDarumaLabelHUD.gameObject);
                }            
                }
                
                break;
                
            case 3: // unit
                Unit tempUnit = new Unit(loot.unitIdThatDropped);
                
                if(tempUnit != null) {
                    battleData.units_gained.Add(tempUnit);
                    
		            if(lootDarumaLabelHUD && lootDarumaHUD)
		            {
                    lootDarumaLabelHUD.text = (battleData.materials_gained.Count + battleData.units_gained.Count).ToString();
                        
	            		OnTweenHUD(lootDarumaHUD.gameObject);
	            		OnTweenHUD(lootDarumaLabelHUD.gameObject);
                	}
                }
                
                break;
            
            case 4: // ryo/gold
                // Each coin pickup adds the level's whole Money value.
                int totalMoney = battleData.GetLevelStats().Money;

                if(totalMoney > 0) {
                    battleData.coins_gained += (uint)totalMoney;
                    
					if(lootCoinsLabelHUD && lootCoinsHUD)
					{
                    	lootCoinsLabelHUD.text = battleData.coins_gained.ToString();
				    	
						OnTweenHUD(lootCoinsLabelHUD.gameObject);
						OnTweenHUD(lootCoinsHUD.gameObject);
                    }
                }
                break;
                
            case 5:
            default:
                break;
        }
                
        // Remove loot pick up instance in front of camera from list and game screen.
        OnScreenLoot.Remove(loot.gameObject);
        Destroy(loot.gameObject);
        
        if(OnScreenLoot.Count == 0) {
            OnLootHandled();
        }
    }
    
    /// <summary>
    /// Ends the wave: the last wave leads to victory, others to the next wave start, and event
    /// battles report the wave reached.
    /// </summary>
    private void OnLootHandled() {
        if(waveManager.IsLastWave()) {
            characterMeshController.TriggerHappyBig();
            AddFunctionToTransitionFunctionList(new PuzzleDelegate(TransitionVictory));
        } else {
        	characterMeshController.TriggerHappyBig();
            AddFunctionToTransitionFunctionList(new PuzzleDelegate(TransitionWaveStart));
            
			if(QuestStatus.isEvent)
			{
				GamePlayer gp = GameUtility.GetGamePlayer();
				Dictionary<string, object> eventDict = new Dictionary<string, object>();
				eventDict.Add("event_mission_id", gp.event_mission_id);
				eventDict.Add("event_type", gp.event_type);
				eventDict.Add("current_wave", battleData.curr_wave);
				EvbeDor.Service.Get<EvbeDor.ServerService>().EventProgress(eventDict, 0);
			}
        }
    }
    
    /// <summary>
    /// Bounces an object to 1.25 times its scale and back over 0.5 s; both targets use the scale at
    /// the time of the call.
    /// </summary>
    private void OnTweenHUD(GameObject gameObject) 
    {
        // can make jump upon get
        Holoville.HOTween.Sequence seq = new Holoville.HOTween.Sequence();        
        
        seq.Append(                            
                    Holoville.HOTween.HOTween.To(gameObject.transform,
                        0.25f,
                        new Holoville.HOTween.TweenParms().Prop("localScale", gameObject.transform.localScale * 1.25f)
                    ));
        seq.Append(                            
                    Holoville.HOTween.HOTween.To(gameObject.transform,
                                                0.25f,
                                                new Holoville.HOTween.TweenParms().Prop("localScale", gameObject.transform.localScale)
                    ));
        seq.Play();
    }
    
    /// <summary>
    /// Linear scan of the material table; returns the last entry with the id, or null.
    /// </summary>
    public MEvolutionMaterial GetMaterial(uint matid) {
        EvbeDor.MetaTable<MEvolutionMaterial> materials = (EvbeDor.MetaTable<MEvolutionMaterial>)GameUtility.GetMetaManager().GetMetaTable("evo_material_list");
        MEvolutionMaterial m = null;
        
        foreach(KeyValuePair<string, MEvolutionMaterial> m1 in materials.data) {
        	if(m1.Value.ID == matid)
            {
               	m = m1.Value;
            }
        }
        
        return m;
    }

    /// <summary>
    /// Checks whether swapping a and b would leave any match on the board, without changing
    /// gemArray. Array.Copy copies references only, so the live tiles' indices are moved for the
    /// test and restored afterwards.
    /// </summary>
    private bool TestIfWillGenerateMatches(GameObject a, GameObject b)
    {
        
        GameObject[,] tempMatrix = new GameObject[_gridWidth, _gridHeight];
        
        System.Array.Copy(gemArray, tempMatrix, gemArray.GetLength(0)*gemArray.GetLength(1));
        
        Tile _tileA = a.GetComponent<Tile>();
        Tile _tileB = b.GetComponent<Tile>();
        
        int posAX = _tileA._x;
        int posAY = _tileA._y;
        
        int posBX =_tileB._x;
        int posBY = _tileB._y;
        
        tempMatrix[posAX,posAY] = b;
        tempMatrix[posAX,posAY].GetComponent<Tile>().SetIndices(posAX, posAY);
        
        tempMatrix[posBX,posBY] = a;
        tempMatrix[posBX,posBY].GetComponent<Tile>().SetIndices(posBX, posBY);
        
        List<MatchClass> matches =  FindMatch(tempMatrix);
        
        tempMatrix[posAX,posAY].GetComponent<Tile>().SetIndices(posBX, posBY);
        tempMatrix[posBX,posBY].GetComponent<Tile>().SetIndices(posAX, posAY);
        
        return matches.Count > 0;        
    }
    
    /// <summary>
    /// Sends a surviving gem back to its cell when its partner vanished mid-swap; the completion
    /// clears InTransition and restores input.
    /// </summary>
    private void RevertGemDueToFailedSwap(GameObject gemObject) {
        Tile tile = gemObject.GetComponent<Tile>();
        
        if(tile) {
            Vector3 targetPos = GetGemPosition(tile.X, tile.Y);
            Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms().Prop("position", targetPos).Ease(Holoville.HOTween.EaseType.EaseOutQuart)
                .OnComplete(OnCompleteRevertGem, tile);
        
            tile.GemTweener = Holoville.HOTween.HOTween.To(tile.transform, 
                                                            PuzzleConstants.Instance.SwapSpeed, 
                                                            parms);
        }
    }
    
    private void OnCompleteRevertGem(Holoville.HOTween.TweenEvent data) {
        if(data.parms != null) {
            Tile retriever = data.parms[0] as Tile;
            retriever.InTransition = false;
                    
            AddFunctionToUpdateFunctionList(new PuzzleDelegate(UpdatePuzzleWaitForMove));
        }
    }
    
	private void OnDefeatScreenClicked()
	{
		EvbeDor.Service.Get<SceneService>().EnterQuestScene();
	}
	
	#region Retry state

	// Retry popup

	GameObject r_retry_label = null;
	GameObject r_retry_background = null;
	GameObject r_retry_buttons = null;
	GameObject r_retry_darkscreen = null;

	bool retry = false;

	/// <summary>
	/// Finds the popup's parts once by path; the dark screen starts with its collider off so it
	/// does not catch taps.
	/// </summary>
	private void InitDefeatComponents()
	{
		if (r_retry_label == null)
		{
			r_retry_label = _retryPopup.transform.Find("Anchor Top/Title/Label").gameObject;
		}
		 
		if (r_retry_background == null)
		{
			r_retry_background = _retryPopup.transform.Find("Anchor Top/Title/Background").gameObject;
		}
		
		if (r_retry_buttons == null)
		{
			r_retry_buttons = _retryPopup.transform.Find("Anchor Bottom/Buttons").gameObject;
		}
		
		if (r_retry_darkscreen == null)
		{
			r_retry_darkscreen = _retryPopup.transform.Find("DarkScreen").gameObject; 
			r_retry_darkscreen.GetComponent<BoxCollider>().enabled = false;
		}
	}

	/// <summary>
	/// Opens the retry popup with its buttons, a clear dark screen and the defeat animation; retry
	/// records that the defeat animation already played.
	/// </summary>
	private IEnumerator ShowRetry()
	{
		retry = true;
		
		_retryPopup.SetActive(true);
		InitDefeatComponents();
		
		r_retry_label.SetActive(true);
		r_retry_background.SetActive(true);
		r_retry_label.GetComponent<UILabel>().text = Text.Get("RETRY_DIALOG_HEADER");
		r_retry_buttons.SetActive(true);
		
		r_retry_darkscreen.GetComponent<UITexture>().alpha = 0;
		characterMeshController.StartDefeatAnimation();
		
		yield return null;
	}

	/// <summary>
	/// Final defeat view with no buttons: the dark screen fades in at 0.2 alpha per second up to
	/// 0.5, about 2.5 s from clear, before its collider turns on.
	/// </summary>
	private IEnumerator ShowGiveUp()
	{
		_retryPopup.SetActive(true);
		InitDefeatComponents();
		r_retry_buttons.SetActive(false);
		r_retry_label.SetActive(true);
		r_retry_label.GetComponent<UILabel>().text = Text.Get("LOSE_DIALOG_HEADER");
		r_retry_background.SetActive(true);
		
		if (!retry && !characterMeshController.IsNonSelectedHeroAnimPlaying())
			characterMeshController.StartDefeatAnimation();
		
		UITexture tex = r_retry_darkscreen.GetComponent<UITexture>();
		
		float alpha = 0.5f;
		
		while (tex.alpha < alpha)
		{
			tex.alpha += Time.deltaTime * 0.2f;
			
			yield return null;
		}

		r_retry_darkscreen.GetComponent<BoxCollider>().enabled = true;
		tex.alpha = 0.5f;
		yield return null;
	}

	/// <summary>
	/// After a paid continue: plays revive, hides the popup once the character is idle, restores
	/// player and input, plays the heal-bar effect and reshuffles if no move exists.
	/// </summary>
	private IEnumerator ShowContinue()
	{
		retry = false;
		InitDefeatComponents();
		r_retry_darkscreen.GetComponent<BoxCollider>().enabled = false;
		r_retry_buttons.SetActive(false);
		r_retry_label.SetActive(true);
		r_retry_label.GetComponent<UILabel>().text = Text.Get("CONTINUE_DIALOG_HEADER");
		r_retry_background.SetActive(true);
		characterMeshController.StartReviveAnimation();

		while(!characterMeshController.IsIdle())
			yield return new WaitForFixedUpdate();
		
		r_retry_label.SetActive(false);
		r_retry_background.SetActive(false);
		_retryPopup.SetActive(false);
		
		ResetPlayerForRetry();
		
		GameObject healBarEffects = BattlePrefabsManager.Instance._particleHealBar;
		healBarEffects.GetComponentInChildren<ParticleSystem>().Play();
		
		if(_puzzleHint != null && _puzzleHint.enabled) {
			_puzzleHint.FindPotentialMatchGroups();
            
			if(!_puzzleHint.DoMatchesExist()) {
				ResetBoard(true);
			}
		}
		yield return null;
	}
	#endregion

	private bool isInExtraAnimation = false;
	private bool isHealing = false;

    /// <summary>
    /// Counts bursts that bypass _attackingBots, used by the stripe-plus-bomb and double-hyper
    /// sequences.
    /// </summary>
    private int gemsInAnimation = 0;
    private Holoville.HOTween.Tweener regenTweener = null;
    
    /// <summary>
    /// Stripe-plus-bomb effect in two waves around gem a. First the three rows a.Y-1 to a.Y+1
    /// burst, each gem delayed 0.075 s per column from a, so three columns away waits 0.225 s;
    /// their cells then become empty placeholders. Next the three columns around a.X burst
    /// together, and cells already emptied are skipped by the kEmpty check. The refill follows.
    /// </summary>
    IEnumerator DoAnimForStripeAndBomb(Tile a, Tile b)
    {
        // the animation effect will always be default for this
        
        gemsInAnimation = 0;

        GameObject _bombParticleEffect = Instantiate(BattlePrefabsManager.Instance._bombParticleEffect, a.gameObject.transform.position
            + new Vector3(0,0,-0.5f),Quaternion.identity) as GameObject;
        
        List<GameObject> affectedTiles = new List<GameObject>();
        
        int indexX = a.X;
        int indexY = a.Y;
        
        int kRowWidth = 1;
        
        int yStart = a.Y - kRowWidth;
        
        if(yStart < 0) {
            yStart = 0;
        }
        
        int yEnd = a.Y + kRowWidth;
        
        if(yEnd >= TilesXBound()) {
            yEnd = TilesXBound();
        }
        
        for(int i = yStart; i <= yEnd; ++i)
        {
            for(int j = 0; j <= gemArray.GetUpperBound(0); ++j)
            {
                GameObject go = gemArray[j,i];
                
                Tile t = go.GetComponent<Tile>();
                
                if(t._tileType == Tile.TileType.kEmpty)
                    continue;
                    
                if(affectedTiles.Contains(go) == false)
                {                                                             
                    float delay = Mathf.Abs((float)(indexX - t.X)) * 0.075f;
                    StartCoroutine(AddToAttackingBotsWithoutExtraAction(go, delay));
                    affectedTiles.Add(go);
                }
            }
        }
        
        battleManager.RegisterMatch(affectedTiles);
        
        while(gemsInAnimation > 0) {
            yield return new WaitForFixedUpdate();
        }
        
        DestroyTileThenPutParticles(affectedTiles);

        affectedTiles.Clear();
        gemsInAnimation = 0;
        
        int kColWidth = 1;
        
        int xStart = a.X - kColWidth;

        if(xStart < 0) {
            xStart = 0;
        }
        
        int xEnd = a.X + kColWidth;

        if(xEnd >= TilesXBound()) {
            xEnd = TilesXBound();
        }
        
        for(int i = xStart; i <= xEnd; ++i)
        {
            for(int j = 0; j <= gemArray.GetUpperBound(1); ++j)
            {
                GameObject go = gemArray[i,j];
                
                Tile t = go.GetComponent<Tile>();
                
                if(t._tileType == Tile.TileType.kEmpty)
                    continue;
                 
                float delay = (Mathf.Abs((float)(indexY - t.Y))+1) * 0.075f;
                    StartCoroutine(AddToAttackingBotsWithoutExtraAction(go, 0));
                    affectedTiles.Add(go);
            }
        }
        
        battleManager.RegisterMatch(affectedTiles);
        
        while(gemsInAnimation > 0) {
            yield return new WaitForFixedUpdate();
        }
        
        DestroyTileThenPutParticles(affectedTiles);

        AddFunctionToTransitionFunctionList(new PuzzleDelegate(TransitionRegenBots));
    }
    
    /// <summary>
    /// Burst without the gem's special effect and outside _attackingBots. It counts in
    /// gemsInAnimation from the first call, waits the delay, plays sound, particle and card trails,
    /// holds 0.7 s plus a fixed step, then optionally puts an empty placeholder in the cell and
    /// destroys the gem.
    /// </summary>
    IEnumerator AddToAttackingBotsWithoutExtraAction(GameObject obj, float delay, bool destroyOnEnd = false, bool generateEmpty = false) {
        // wait for a moment first before destruction
        gemsInAnimation++;
        yield return new WaitForSeconds(delay);
        
        // getting component
        Tile t = obj.GetComponent<Tile>();
        
		EvbeDor.Service.Get<SoundService>().PlayOnUpdate(orbBurstSFX[(int)t.Type]);

		GameObject effect = Instantiate(BattlePrefabsManager.Instance._particleMatchEffect[(int)t.Type], obj.transform.position, obj.transform.rotation) as GameObject;

        AddTrailEffectAfterGemBurstThenUpdateLabel(t);
        
        yield return new WaitForSeconds(0.7f);
        
        yield return new WaitForFixedUpdate();
        
        gemsInAnimation--;
        
        if(generateEmpty) { // for infinity ball mode
            gemArray[t.X, t.Y] = GenerateEmptyCell(obj);
        }
        
        if(destroyOnEnd) { // for infinity ball mode
            Destroy(obj);
        }
    }
    
    /// <summary>
    /// Board cleanup for gems burst outside _attackingBots: placeholders and delayed destruction as
    /// in TransitionBotsAttack. Its trails are visual only and are destroyed on landing; AP was
    /// already granted by the burst coroutine's own trails.
    /// </summary>
    void DestroyTileThenPutParticles(List<GameObject> affectedTiles)
    {
        for(int i = 0; i < affectedTiles.Count; ++i)
        {
            if(affectedTiles[i] == null) {
                continue;
            }
            
			Tile thisTile = affectedTiles[i].GetComponent<Tile>();

			if(thisTile.CreateEmptyGem)
			{
		        gemArray[thisTile.X,thisTile.Y] = GenerateEmptyCell(affectedTiles[i]);
			}
			
            Destroy(affectedTiles[i], 0.125f);
            
            // find playercard that will have an effect
            foreach(PlayerCard card in battleManager.PlayerCardsList) {
                if(card.Type == thisTile.Type || (card.IsRallying != null && card.IsRallying(thisTile.Type)) ) 
                {
                    GameObject trail = AttachTail(thisTile.gameObject);
                    
                    Vector3 screenPos = UnityEngine.Camera.main.WorldToScreenPoint(card.transform.position);

                    Vector3 worldPosPlayer = gemCamera.ScreenToWorldPoint(screenPos);
    
                    Vector3 midPoint = ((worldPosPlayer - thisTile.gameObject.transform.position) * 0.5f) + thisTile.gameObject.transform.position;
                    
                    midPoint += new Vector3(0,0,-3);
                    
                    midPoint = new Vector3(thisTile.gameObject.transform.position.x, midPoint.y, midPoint.z);
                    
                    Vector3[] path = new Vector3[] { thisTile.gameObject.transform.position, midPoint, worldPosPlayer};
                    
                    float secondsPerUnit = 0.075f;
                    float distance = (worldPosPlayer - thisTile.gameObject.transform.position).magnitude;
                    
                    
                    Holoville.HOTween.HOTween.To(trail.transform,
                        secondsPerUnit * distance, 
                        new Holoville.HOTween.TweenParms().Prop("position", new Holoville.HOTween.Plugins.PlugVector3Path(path, Holoville.HOTween.EaseType.EaseInCubic,false,Holoville.HOTween.PathType.Curved))
                        .OnComplete(OnCompleteTweenDestroy, trail)
                    );
                }
            }
        }
    }
    
    IEnumerator DoAnimForHyperAndStripe(Tile stripe, Tile hyper)          // LEGACY
    {   
        yield break;
    }
    
    // event handler to reset ultimate anim after it finishes playing
    public void OnCompleteUltiAnimation() {
		// Lets ShowCharacterAnimationThenDoActionForHyper continue past its wait.
		isUltimateAnimating = false;
        ultimateAnimation.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Clears the whole board. All gems are listed so FindMatch ignores them and registered as one
    /// match, then shot column by column from the top row down with a cumulative 0.1 s spacing; on
    /// a 7 by 7 board with no empties the last shot starts at 4.9 s. Each column's bottom gem also
    /// triggers a refill. When all shots end, the list is cleared and the cascade check resumes.
    /// </summary>
    IEnumerator DoubleHyperActivation(Tile hyperA, Tile hyperB)          
    {   
        // Activate every gem
        foreach(GameObject thisGem in gemArray) {
            doubleHyperGemTarget.Add(thisGem);
        }
        
        Vector3 startPosition = hyperB.gameObject.transform.position;
        
        float delay = 0.0f;
        
        // animation delay
        gemsInAnimation = 0;
        
        battleManager.RegisterMatch(doubleHyperGemTarget, true);
        
        for(int i = 0; i <= gemArray.GetUpperBound(0); ++i)
        {
            for(int j = gemArray.GetUpperBound(1); j >= 0; --j) 
            {
                GameObject thisGem = gemArray[i,j];
                Tile thisObj = thisGem.GetComponent<Tile>();
                
                if(thisObj.IsEmpty) {
                    continue;
                }
                
                delay += 0.1f;
                
                StartCoroutine(ShootGems(delay, startPosition, thisGem, j == 0));
            }
        }
        
        // wait for last to animate
        while(gemsInAnimation > 0) {
            yield return new WaitForFixedUpdate();
        }
        
        doubleHyperGemTarget.Clear();
        
        AddFunctionToTransitionFunctionList(new PuzzleDelegate(TransitionCheckForCombo));
    }
    
    /// <summary>
    /// Flies a trail from the first hyper gem to the target at 0.1 s per unit, so 5 units take 0.5
    /// s, then bursts the target and leaves an empty cell. For a column's last gem it waits out
    /// that burst and two fixed steps, then starts RegenForDoubleHyper.
    /// </summary>
    IEnumerator ShootGems(float delay, Vector3 origin, GameObject target, bool lastInColumn) {
        gemsInAnimation++;

        yield return new WaitForSeconds(delay);
        // effect particle
        GameObject goRewardGo = Instantiate(BattlePrefabsManager.Instance.doubleHyperTrail, origin, target.transform.rotation) as GameObject;

        // time it
        float time = Vector3.Distance(origin, target.transform.position) * 0.1f;
        
        // hotween                
        Holoville.HOTween.TweenParms parms;
        parms = new Holoville.HOTween.TweenParms().Prop("position",target.transform.position);
        Holoville.HOTween.HOTween.To(goRewardGo.transform, time, parms.OnComplete(OnCompleteTweenDestroy, goRewardGo));
        
        // new destroy item to pass original tile gameobject in
        StartCoroutine(AddToAttackingBotsWithoutExtraAction(target, time, true, true));
        
        if(lastInColumn) {
            yield return new WaitForSeconds(time);
            //delay for effect on the last gem to be destroyed
            yield return new WaitForSeconds(0.7f);
            
            // catch any matches finally
            yield return new WaitForFixedUpdate();
            yield return new WaitForFixedUpdate();
            // RegenForDoubleHyper raises gemsInAnimation before this coroutine lowers it, so the
            // count never reaches zero early.
            StartCoroutine(RegenForDoubleHyper());
            
        }
        
        gemsInAnimation--;
    }
    
    /// <summary>
    /// Waits for any earlier fall, refills, then bursts fresh matches without their special
    /// effects; it holds gemsInAnimation throughout so DoubleHyperActivation keeps waiting.
    /// </summary>
    IEnumerator RegenForDoubleHyper()    // regen + FindMatch
    {
    	gemsInAnimation++;
        // wait for the animation to finish
         while (regenTweener != null && !regenTweener.isComplete) {
            yield return new WaitForFixedUpdate();
        }
    
        // replenish
        regenTweener = RegenBoard();
        
        // wait till replenish to finish
        while(regenTweener != null && !regenTweener.isComplete) {
            yield return new WaitForFixedUpdate();
        }
        
        // check
        List<MatchClass> Matches = FindMatch(gemArray);
        bool matchesFound = true;
        if(Matches.Count > 0) 
        {
            // check previously dropped gem.
            GenerateSpecialGems(Matches);

            foreach(MatchClass mc in Matches)
            {
                foreach (GameObject go in mc.tileList) 
                {
                    StartCoroutine(AddToAttackingBotsWithoutExtraAction(go, 0, true, true));
                }
                battleManager.RegisterMatch(mc.tileList, true);
                _comboCounter.IncrementCounter();
                combosAchieved++;
                BattleAchievementTracker.Instance.ComboCount = combosAchieved;
                combosThisTurn++;
            }
        }
        
        gemsInAnimation--;
        
        yield break;
    }

    //used in victory/defeat/etc
    bool m_continue = false;
    
    /// <summary>
    /// Read through isDoingTransitionBetweenBattle.
    /// </summary>
    bool m_isDoingTransitionBetweenBattle = false;
}
