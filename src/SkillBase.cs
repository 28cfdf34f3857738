/*
 * Runs a hero skill's battle cycle: it charges energy from tile matches, waits for a tap on the
 * caster once full, shows a confirmation popup, and then casts. Status effects are attached as
 * components to enemies, player cards, the player or the board by name. Targets reported back by
 * those effects are gathered into lists and played as particle and sound effects from Update or
 * PlayProcEffects. The state field carries the skill from Charging to FullyCharged to
 * WaitingForInput (or Animation) and back. SkillCastGeneric supplies the concrete cast: a portrait
 * and background animation, a timed wait, then ApplySkill through reflection on each sub-skill.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using EvbeDor;
using Holoville.HOTween;

/// <summary>
/// Subclasses must implement ApplySkill. Start must run before Update or any popup or effect
/// method, because those use the scene objects that Start looks up.
/// </summary>
public abstract class SkillBase : MonoBehaviour
{
	protected SkillManager skillManager;
	protected BattleManager battleManager;
	protected PuzzleMain puzzle;
	protected MasterSkillListLocal masterSkillListLocal; // Hotfix for loading Master Skills from a local asset.
	
	public State state;

    /// <summary>
    /// Status effects waiting for a tray icon. AddStatusEffectToList fills it, and
    /// AddStatusEffectIcon empties it.
    /// </summary>
    protected List<StatusEffectBase> statusEffectList = new List<StatusEffectBase>();
    /// <summary>
    /// Cast targets that get a particle on the next cast-effect pass. It is cleared one frame after
    /// Update starts PlayCastEffect.
    /// </summary>
    protected List<GameObject> targetList = new List<GameObject>();
    protected List<GameObject> targetProcList = new List<GameObject>(); // Delay play effect
    protected List<GameObject> targetProcListImmediate = new List<GameObject>(); // Play effect immediately
    /// <summary>
    /// Each proc list is paired with a dictionary keyed by the same GameObject. The Add and Clear
    /// helpers keep the two in step, so every listed object has exactly one entry.
    /// </summary>
    protected Dictionary<GameObject, StatusEffectBase> targetProcToStatusEffectDict = new Dictionary<GameObject, StatusEffectBase>();
    protected Dictionary<GameObject, StatusEffectBase> targetProcToStatusEffectImmediateDict = new Dictionary<GameObject, StatusEffectBase>();
    
    protected GameObject confirmationPopup;
    protected bool showConfirmationPopup = true;
	
	public SkillData skillData;

	public int energyToCharge = 1;
	protected CharacterMeshController animator;
	
	/// <summary>
	/// Master Unit Skill that is required to load the description & skill name.
	/// </summary>
	protected MUnitMasterSkill mUnitMasterSkill;
	
	public int currentEnergy;
	protected bool isAutoCasted;
	protected Sequence bounceSequence;
	private Vector3 originalCasterPosition;
	
	public SkillCastFromConfirmationDialogDelegate skillCastFromConfirmationDialogDelegate;
	public delegate void SkillCastFromConfirmationDialogDelegate();

	public enum State
	{
		Idle,
		Charging,
		FullyCharged,
		WaitingForConfirm,
		WaitingForInput,
		Animation,
		AnimationCharacter,
		End
	}

	// Random Range, provides a way for several heroes to only select 1 (unique) skill
	private int skillRandomGeneratedNum = -1;
	protected List<MSkillSubGroup> listOfPendingSkillSubgroup = new List<MSkillSubGroup>();
	
	
	protected abstract void ApplySkill();
	
	public BattleManager BattleManager
	{
		get { return this.battleManager; }
	}
	
	/// <summary>
	/// Lazily draws a number the first time it is read and then returns that same number until it
	/// is set. Random.Range(int, int) excludes its upper bound, so the value falls in 1 to 99.
	/// Setting it to -1 makes the next read draw again.
	/// </summary>
	public int SkillRandomGeneratedNum
	{
		get
		{
			if( this.skillRandomGeneratedNum == -1 )
			{
				this.skillRandomGeneratedNum = UnityEngine.Random.Range( 1, 100 );
			}
			
			return this.skillRandomGeneratedNum;
		}
		set
		{
			this.skillRandomGeneratedNum = value;
		}
	}
	
	/// <summary>
	/// 
	/// Master Skill that bears the Skill Description & Skill Name.
	/// </summary>
	public MUnitMasterSkill MUnitMasterSkill
	{
		get { return this.mUnitMasterSkill;	}
		set { this.mUnitMasterSkill = value;	}
	}
	
	/// <summary>
	/// Finds the scene's singletons by type. Any that are missing stay null, and later calls such
	/// as puzzle.CanPerformAction would then throw.
	/// </summary>
	public virtual void Start()
	{
		skillManager = (SkillManager)UnityEngine.Object.FindObjectOfType( typeof( SkillManager ) );
		puzzle = (PuzzleMain)UnityEngine.Object.FindObjectOfType( typeof( PuzzleMain ) );
		this.battleManager = ( BattleManager )UnityEngine.Object.FindObjectOfType( typeof( BattleManager ) );
		this.animator = (CharacterMeshController)UnityEngine.Object.FindObjectOfType( typeof( CharacterMeshController ) );

		// The local master-skill list may already have been found by initializeWithSkillID, which
		// can run before Start.
		if( this.masterSkillListLocal == null )
		{
			this.masterSkillListLocal = (MasterSkillListLocal)UnityEngine.Object.FindObjectOfType( typeof( MasterSkillListLocal ) );
		}
		
		this.originalCasterPosition = gameObject.transform.localPosition;
		
		state = State.Charging;
	}

	public virtual void Update()
	{
		// Without a popup the skill casts itself on the first frame. isAutoCasted is set before
		// StartSkill so the branch cannot fire again while the flag stays true.
		if( !this.showConfirmationPopup && !isAutoCasted )
		{
			this.isAutoCasted = true;

			StartSkill();
			StartCoroutine( PlayCastEffect() );
		}
		else if( ( this.targetList.Count > 0  || this.statusEffectList.Count > 0 ) && (!isLeaderSkill()) )
		{
			StartCoroutine( PlayCastEffect() );
		}

		// Immediate proc targets are played on the frame after they are reported, with no heal
		// delay, unlike PlayProcEffects.
		if (this.targetProcListImmediate.Count > 0)
		{
			PlayProcEffectImmediate();
		}
		
		// Disable User from selecting (the caster) to play the skill if the caster of the skill is a multiple leader
		if( mUnitMasterSkill != null )
		{
			if( isLeaderSkill() )
			{
				return;	
			}	
		}
		
		if( puzzle.CanPerformAction() )
		{
			//do check to see if should launch the confirmation dialog box or not.
			if(state == State.FullyCharged && Input.GetButtonDown("Fire1") && skillManager.CurrentState == SkillManager.SkillState.Nothing)
			{
				// A zero-direction 2D ray at the pointer's world position hits whatever collider
				// lies under the click. The popup opens only if that collider belongs to this
				// caster.
				RaycastHit2D hit = Physics2D.Raycast(
					Camera.main.ScreenToWorldPoint( Input.mousePosition ),
					Vector2.zero );
				
				if( ( hit.transform != null ) &&
					( hit.transform.gameObject == gameObject )
				)
				{
					if( puzzle.Tutorial && puzzle.Tutorial.IsTutorialBlocking() ) return;
					LaunchConfirmationDialog( false );
				}
			}
		}
	}
	
	/// <summary>
	/// The master skill is looked up first in the meta manager under "unit_master_skills" and then
	/// in the local list. If either the meta manager or both lookups yield nothing, the method
	/// returns early and leaves showConfirmationPopup and skillData unchanged.
	/// </summary>
	public void initializeWithSkillID( uint skillID, bool showConfirmationPopup = true )
	{
		GameMetaManager metaManager = GameUtility.GetMetaManager();
		if( metaManager == null )
		{
			return;
		}
		
		this.mUnitMasterSkill = metaManager.GetMetaObject( skillID, "unit_master_skills" ) as MUnitMasterSkill;
		
		if( null == this.mUnitMasterSkill  )
		{
			if( this.masterSkillListLocal == null )
			{
				this.masterSkillListLocal = (MasterSkillListLocal)UnityEngine.Object.FindObjectOfType( typeof( MasterSkillListLocal ) );
			}

			this.mUnitMasterSkill = masterSkillListLocal.GetMasterSkill( skillID );
			
			if( null == this.mUnitMasterSkill  )
			{
				return;
			}
		}

		
		this.showConfirmationPopup = showConfirmationPopup;
		
		// Only the name and description come from the master skill. The other SkillData fields are
		// fixed to 0 and an empty string.
		this.skillData = new SkillData(0, string.Empty, mUnitMasterSkill.SkillName, mUnitMasterSkill.SkillDescription );

	}

	public virtual void UpdateCounters(){}
	
	/// <summary>
	/// isHeroSkill picks which of the two popup prefabs is shown. The buttons are wired by method
	/// name, "StartSkill" and "CancelSkill", and called on this GameObject, so renaming either
	/// method silently disconnects its button.
	/// </summary>
	public void LaunchConfirmationDialog(bool isHeroSkill)
	{
		EvbeDor.Service.Get<SoundService>().Play(Sound.ButtonClick);
		
		BattlePrefabsManager battlePrefabsManager = (BattlePrefabsManager)UnityEngine.Object.FindObjectOfType(typeof(BattlePrefabsManager));
		
		if( null == battlePrefabsManager ) return;
		
		if(!isHeroSkill)
		{
			confirmationPopup = battlePrefabsManager._skillConfirmPopup;
		}
		else if(isHeroSkill)
		{
			confirmationPopup = battlePrefabsManager._heroSkillConfirmPopup;
		}

		if(null == confirmationPopup ) return;
		
		SetDialogBox();
		
		confirmationPopup.SetActive( true );
		
		//Tutorial: Advance to next step
		if(puzzle.Tutorial && puzzle.Tutorial.IsTutorialHasSequence())
		{
			puzzle.Tutorial.HideTutorialPopup("TapSkill");
			puzzle.Tutorial.IncrementTutorialStep();
			puzzle.Tutorial.ShowTutorialPopup();
		}
		
		// The blocker and SetGemState(false) freeze the board while the popup is open. StartSkill,
		// CancelSkill and closeConformationDialog each undo both.
		PuzzleBlocker.Instance.SetBlockerActive(true);

		puzzle.SetGemState( false );
		
		Transform useSkillButton = confirmationPopup.transform.Find ( "Button - Use" );
		if ( useSkillButton )
		{
			UIButtonTween useButtonTweener = useSkillButton.gameObject.GetComponent< UIButtonTween >();
			useButtonTweener.eventReceiver = gameObject;
			useButtonTweener.callWhenFinished = "StartSkill";
		}
		
		Transform exitSkillButton = confirmationPopup.transform.Find ( "Button - Exit" );
		if ( exitSkillButton )
		{
			UIButtonTween exitButtonTweener = exitSkillButton.gameObject.GetComponent< UIButtonTween >();
			exitButtonTweener.eventReceiver = gameObject;
			exitButtonTweener.callWhenFinished = "CancelSkill";
		}
	}
	
	/// <summary>
	/// The state becomes WaitingForInput even when no popup was ever opened.
	/// </summary>
	public void closeConformationDialog()
	{
		if(confirmationPopup)
		{
			confirmationPopup.SetActive(false);
			
			PuzzleBlocker.Instance.SetBlockerActive(false);
			
			puzzle.SetGemState( true );
		}
		
		state = State.WaitingForInput;
	}
		
	/// <summary>
	/// The delegate runs first, then the puzzle is moved to skill activation. UI cleanup and
	/// achievement counting happen only if a popup has been assigned at some point, so an auto-cast
	/// that never opened one skips both.
	/// </summary>
	public virtual void StartSkill()
	{
		if(skillCastFromConfirmationDialogDelegate != null)
		{
			skillCastFromConfirmationDialogDelegate();
		}
		puzzle.NextState = PuzzleMain.PuzzleState.SkillActivation;
		puzzle.IsActivatingSkill = true;

		if(confirmationPopup)
		{
			//Tutorial: Advance to next step
			if(puzzle.Tutorial && puzzle.Tutorial.IsTutorialHasSequence())
			{
				puzzle.Tutorial.HideTutorialPopup("ConfirmSkill");		
				puzzle.Tutorial.IncrementTutorialStep();
			}
			
			confirmationPopup.SetActive(false);
			PuzzleBlocker.Instance.SetBlockerActive(false);
			puzzle.SetGemState(true);

            BattleAchievementTracker.Instance.UnitSkillsUsed++; // Increase the unit skill used number

            PlayerCard playercard = GetComponent<PlayerCard>();
            if (playercard != null)
            {
                // The per-unit use count is recorded only when the caster carries a PlayerCard.
                BattleAchievementTracker.Instance.AddSkillUse(playercard.unit.unit_id);
            }
		}
		
		state = State.WaitingForInput;
	}
	
	/// <summary>
	/// Returns to FullyCharged rather than Charging, so the charge is kept and the caster can be
	/// tapped again.
	/// </summary>
	public virtual void CancelSkill()
	{
		if(confirmationPopup)
		{
			//Tutorial: Advance to next step
			if(puzzle.Tutorial && puzzle.Tutorial.IsTutorialHasSequence())
			{
				puzzle.Tutorial.HideTutorialPopup("ConfirmSkill");		
				puzzle.Tutorial.IncrementTutorialStep(false);
			}
			
			confirmationPopup.SetActive(false);
			PuzzleBlocker.Instance.SetBlockerActive(false);
			puzzle.SetGemState(true);
		}

		state = State.FullyCharged;
	}
	
	/// <summary>
	/// Called after a cast. Energy restarts at zero and ChargeSkill counts up again.
	/// </summary>
	public virtual void ResetSkill()
	{
		state = State.Charging;
		currentEnergy = 0;
	}
	
	/// <summary>
	/// Fills the popup's labels by child name. A missing child or UILabel is skipped without error.
	/// </summary>
	public virtual void SetDialogBox()
	{
		if(confirmationPopup != null)
		{
			confirmationPopup.SetActive(true);
			
			Transform labelTransform = confirmationPopup.transform.Find("LabelSkillName");
			if(labelTransform != null)
			{
				UILabel label = labelTransform.gameObject.GetComponent<UILabel>();
				if(label != null)
				{
					label.text = this.skillData.Name;
				}
			}
			
			Transform labelDescriptionTransform = confirmationPopup.transform.Find("LabelDescription");
			if(labelDescriptionTransform != null)
			{
				UILabel label = labelDescriptionTransform.gameObject.GetComponent<UILabel>();
				if(label != null)
				{
					label.text = this.skillData.Description;
				}	
			}
			
			Transform heroAvatarTransform = confirmationPopup.transform.Find("HeroName");
			if(heroAvatarTransform != null)
			{
				// The hero shown defaults to Hero.Hiro. Once the player exists and tutorialStep is
				// not 0, the quest's current hero ID is used instead.
				Hero u_hero = Hero.Hiro;
				
				if( GameUtility.GetGamePlayer() != null && GameUtility.GetGamePlayer().tutorialStep != 0)
				{
					u_hero = (Hero)Convert.ToInt32(QuestStatus.m_currenthID);
				}

				MHero u_hero_m = Service.Get<QuestService>().GetHero((uint)u_hero);
				if(u_hero_m != null)
				{
					UILabel heroNameLabel = heroAvatarTransform.gameObject.GetComponent<UILabel>();
					
					if(heroNameLabel != null)
						heroNameLabel.text = Text.Get(u_hero_m.Name);
				}
			}
		}
	}
	
	/// <summary>
	/// This is the fraction of energyToCharge reached. For example, 3 of 5 gives 0.6. It goes above
	/// 1 when extra energy is gathered, and an energyToCharge of 0 makes it a float division by
	/// zero.
	/// </summary>
	public virtual float SkillChargePercentage()
	{
		return ((float)currentEnergy / (float)energyToCharge );
	}
	
	//Upon matching each tile, the skill value is incremented independent of the hero's
	//individual element
	public void ChargeSkill()
	{	

		// Energy is not capped. With energyToCharge 3, the third call sets FullyCharged, and later
		// calls keep counting. The switch happens only from Charging, so a skill that is waiting
		// or animating keeps its state.
		currentEnergy ++;
		if(currentEnergy >= energyToCharge)
		{
			if(state == State.Charging)
			{
				state = State.FullyCharged;
			}
		}
	}
	
	/// <summary>
	/// Forces FullyCharged from any state, which also interrupts WaitingForInput or Animation.
	/// </summary>
	public void InstantChargeSkill()
	{
		currentEnergy = energyToCharge;
		state = State.FullyCharged;
	}
	
	/// <summary>
	/// Applies one status component to each enemy in the current wave, through the overridable
	/// ApplyStatusEffectToEnemy.
	/// </summary>
	public void ApplyStatusEffectToAllEnemies(SkillData skillData, MSkillSubGroup skillSubGroup)
	{
		List<EnemyController> tempEnemyController = puzzle.waveManager.CurrentWave;
		foreach (EnemyController enemyController in tempEnemyController)
		{
			ApplyStatusEffectToEnemy(skillData, skillSubGroup, enemyController);
		}
	}
	
	/// <summary>
	/// skillData here is the parameter, not the field, and its FunctionName names the component
	/// type to add. If the added component is not a StatusEffectBase, the cast throws, the method
	/// returns, and skillSubGroup is never set.
	/// </summary>
	public virtual void ApplyStatusEffectToEnemy(SkillData skillData, MSkillSubGroup skillSubGroup, EnemyController enemyController)
	{
		StatusEffectBase tempStatusEffectBase = null;
		try
		{
			tempStatusEffectBase = (StatusEffectBase)enemyController.gameObject.AddComponent(skillData.FunctionName);
			tempStatusEffectBase.SkillCaster = this;
			//hacky way to call SkillManager method OnHeroSkillExpired
			if(skillCastFromConfirmationDialogDelegate != null) //if this doesnt get called then were dealing with transferred skills not allowing unloading
			{
				// The expiry and turn-counter callbacks are hooked up only when the first
				// subscriber of the cast delegate is a SkillManager. Other casters get status
				// effects without these callbacks.
				SkillManager tempSkillmanager = skillCastFromConfirmationDialogDelegate.GetInvocationList()[0].Target as SkillManager;
				if(tempSkillmanager != null)
				{
					tempStatusEffectBase.onStatusEffectUnloaded = tempSkillmanager.OnHeroSkillExpired;
					tempStatusEffectBase.onTurnsCounterChange = tempSkillmanager.OnTurnsCounterChange;
				}
			}
		}
		catch(InvalidCastException)
		{
			return;
		}

		tempStatusEffectBase.skillSubGroup = skillSubGroup;	
	}
	
	/// <summary>
	/// Same attach-and-hook steps as ApplyStatusEffectToEnemy, but the component goes on the player
	/// object from battleManager.
	/// </summary>
	public void ApplyStatusEffectToPlayerController(SkillData skillData, MSkillSubGroup skillSubGroup)
	{
		StatusEffectBase tempStatusEffectBase = null;
		try
		{
			tempStatusEffectBase = (StatusEffectBase)battleManager.GetPlayer().gameObject.AddComponent(skillData.FunctionName);
			tempStatusEffectBase.SkillCaster = this;
			//hacky way to call SkillManager method OnHeroSkillExpired
			if(skillCastFromConfirmationDialogDelegate != null) //if this doesnt get called then were dealing with transferred skills not allowing unloading
			{
				SkillManager tempSkillmanager = skillCastFromConfirmationDialogDelegate.GetInvocationList()[0].Target as SkillManager;
				if(tempSkillmanager != null)
				{
					tempStatusEffectBase.onStatusEffectUnloaded = tempSkillmanager.OnHeroSkillExpired;
					tempStatusEffectBase.onTurnsCounterChange = tempSkillmanager.OnTurnsCounterChange;
				}
			}
		}
		catch(InvalidCastException)
		{
			return;
		}
		
		tempStatusEffectBase.skillSubGroup = skillSubGroup;
	}
	
	/// <summary>
	/// Attaches the status component to every player card in the battle, one call per card.
	/// </summary>
	public void ApplyStatusEffectToGroupMember(SkillData skillData, MSkillSubGroup skillSubGroup)
	{
		List<PlayerCard> tempPlayerCardsList = battleManager.PlayerCardsList;
		foreach (PlayerCard playercard in tempPlayerCardsList)
		{
			ApplyStatusEffectToPlayer(skillData, skillSubGroup, playercard);
		}
		
	}
	
	/// <summary>
	/// Same attach-and-hook steps, aimed at a single player card.
	/// </summary>
	public void ApplyStatusEffectToPlayer(SkillData skillData, MSkillSubGroup skillSubGroup, PlayerCard playercard)
	{
		StatusEffectBase tempStatusEffectBase = null;
		try
		{
			tempStatusEffectBase = (StatusEffectBase)playercard.gameObject.AddComponent(skillData.FunctionName);
			tempStatusEffectBase.SkillCaster = this;
			//hacky way to call SkillManager method OnHeroSkillExpired
			if(skillCastFromConfirmationDialogDelegate != null) //if this doesnt get called then were dealing with transferred skills not allowing unloading
			{
				SkillManager tempSkillmanager = skillCastFromConfirmationDialogDelegate.GetInvocationList()[0].Target as SkillManager;
				if(tempSkillmanager != null)
				{
					tempStatusEffectBase.onStatusEffectUnloaded = tempSkillmanager.OnHeroSkillExpired;
					tempStatusEffectBase.onTurnsCounterChange = tempSkillmanager.OnTurnsCounterChange;
				}
			}
		}
		catch(InvalidCastException)
		{
			return;
		}
		
		tempStatusEffectBase.skillSubGroup = skillSubGroup;
	}

    /// <summary>
    /// Same attach-and-hook steps, with the component placed on the puzzle board object.
    /// </summary>
    public void ApplyStatusEffectToBoard(SkillData skillData, MSkillSubGroup skillSubGroup)
    {
        StatusEffectBase tempStatusEffectBase = null;
        try
        {
            tempStatusEffectBase = (StatusEffectBase)puzzle.gameObject.AddComponent(skillData.FunctionName);
            tempStatusEffectBase.SkillCaster = this;
            //hacky way to call SkillManager method OnHeroSkillExpired
            if (skillCastFromConfirmationDialogDelegate != null) //if this doesnt get called then were dealing with transferred skills not allowing unloading
            {
				SkillManager tempSkillmanager = skillCastFromConfirmationDialogDelegate.GetInvocationList()[0].Target as SkillManager;
                if (tempSkillmanager != null)
                {
                    tempStatusEffectBase.onStatusEffectUnloaded = tempSkillmanager.OnHeroSkillExpired;
                    tempStatusEffectBase.onTurnsCounterChange = tempSkillmanager.OnTurnsCounterChange;
                }
            }
        }
        catch (InvalidCastException)
        {
            return;
        }

        tempStatusEffectBase.skillSubGroup = skillSubGroup;
    }

    /// <summary>
    /// Only one status effect is kept per GameObject. A second effect on the same object is
    /// ignored, so the first one decides whether the proc effect plays.
    /// </summary>
    public void AddToTargetProcListImmediate(StatusEffectBase statusEffect)
    {
        if (targetProcListImmediate == null) return;

        if (!targetProcListImmediate.Contains(statusEffect.gameObject))
        {
            targetProcListImmediate.Add(statusEffect.gameObject);
            targetProcToStatusEffectImmediateDict.Add(statusEffect.gameObject, statusEffect);
        }
    }

    private void ClearTargetProcListImmediate()
    {
        if (targetProcListImmediate == null) return;
        targetProcListImmediate.Clear();

        if (targetProcToStatusEffectImmediateDict == null) return;
        targetProcToStatusEffectImmediateDict.Clear();
    }

    /// <summary>
    /// Same rule as the immediate list. These entries wait until PlayProcEffects is called.
    /// </summary>
    public void AddToTargetProcList(StatusEffectBase statusEffect)
    {
        if (targetProcList == null) return;
        
        if (!targetProcList.Contains( statusEffect.gameObject ))
        {

            targetProcList.Add(statusEffect.gameObject);
            targetProcToStatusEffectDict.Add(statusEffect.gameObject, statusEffect);
        }
    }

    private void ClearTargetProcList()
    {
        if (targetProcList == null) return;
        targetProcList.Clear();

        if (targetProcToStatusEffectDict == null) return;
        targetProcToStatusEffectDict.Clear();
    }

    /// <summary>
    /// The target is added only once, but every status effect is still offered to
    /// AddStatusEffectToList, which applies its own duplicate check.
    /// </summary>
    public void AddToTargetList(StatusEffectBase statusEffect)
    {
        if (targetList == null) return;
		
        if (!targetList.Contains( statusEffect.gameObject ))
        {
            targetList.Add(statusEffect.gameObject);
        }
		
		AddStatusEffectToList(statusEffect);
    }  
	
	private void ClearPlayerTargetList()
	{
		if ( targetList == null ) return;
		targetList.Clear();
	}
	
	/// <summary>
	/// Spawns one generic skill particle on each target that has a PlayerCard. The cast sound plays
	/// once if any particle was spawned. Tray icons are then added for the pending status effects.
	/// </summary>
	protected virtual void StartPlayerStatusFX()
	{
		bool played = false;
		foreach (var target in targetList)
		{
			PlayerCard pc = target.GetComponent<PlayerCard>();
			if(pc != null)
			{
				GameObject projectile = Instantiate(
				BattlePrefabsManager.Instance._particlePlayerGenericSkill[0],
				pc.transform.position,
				pc.transform.rotation) as GameObject;
				
				// Setting parent keeps the world scale by changing localScale. The prefab's own
				// local scale is saved and restored so the particle keeps its authored size under
				// the card.
				Vector3 scale = projectile.transform.localScale;
				projectile.transform.parent = pc.transform;
				projectile.transform.localPosition = Vector3.zero;
				projectile.transform.localScale = scale;				
				
				played = true;
			}
		}
		if (targetList.Count > 0 && played)
		{
			BounceCaster();
		}

        if (statusEffectList.Count > 0)
        {
            AddStatusEffectIcon();
        }
	}

    /// <summary>
    /// Only plays the active-skill trigger sound. Nothing is moved.
    /// </summary>
    private void BounceCaster()
    {
        EvbeDor.Service.Get<SoundService>().Play("SFX112_Active_Skill_trigger");
    }
	
	/// <summary>
	/// Waiting one frame lets every target and status effect reported during the same frame be
	/// included. targetList is then cleared, while statusEffectList is cleared inside
	/// AddStatusEffectIcon.
	/// </summary>
	private IEnumerator PlayCastEffect()
	{
		yield return 0;
		
		StartPlayerStatusFX();

		ClearPlayerTargetList();

	}

    /// <summary>
    /// When a heal effect is showing on the player, this waits 0.5 s first so the proc particles do
    /// not overlap it.
    /// </summary>
    private IEnumerator PlayProcEffect()
    {
        if (battleManager.GetPlayer().IsHealEffectShowing() )
        {
            // ensure if there is a heal effect, when will play after the heal
            yield return new WaitForSeconds(0.5f);
        }

        foreach (GameObject go in targetProcList)
        {
            StatusEffectBase status = targetProcToStatusEffectDict[go];
            // The loop stops at the first entry whose effect is null or has ToPlayEffectForProc
            // false. Later entries get no particle, but the sound below still plays.
            if (status == null || status.ToPlayEffectForProc == false)
            {
                break;
            }
            PlayerCard pc = go.GetComponent<PlayerCard>();
            if (pc != null)
            {
                GameObject projectile = Instantiate(
                BattlePrefabsManager.Instance._particlePlayerGenericSkill[0],
                pc.transform.position,
                pc.transform.rotation) as GameObject;

                Vector3 scale = projectile.transform.localScale;
                projectile.transform.parent = pc.transform;
                projectile.transform.localPosition = Vector3.zero;
                projectile.transform.localScale = scale;
            }
        }

        if (targetProcList.Count > 0)
        {
            BounceCaster();
        }

        ClearTargetProcList();

    }

    /// <summary>
    /// Mirrors PlayProcEffect for the immediate list, without the heal delay. Update calls it
    /// directly.
    /// </summary>
    private void PlayProcEffectImmediate()
    {
        foreach (GameObject go in targetProcListImmediate)
        {
			StatusEffectBase status = targetProcToStatusEffectImmediateDict[go];
				
            if (status == null || status.ToPlayEffectForProc == false)
            {
                break;
            }
			
            PlayerCard pc = go.GetComponent<PlayerCard>();
            if (pc != null)
            {
                GameObject projectile = Instantiate(
                BattlePrefabsManager.Instance._particlePlayerGenericSkill[0],
                pc.transform.position,
                pc.transform.rotation) as GameObject;

                Vector3 scale = projectile.transform.localScale;
                projectile.transform.parent = pc.transform;
                projectile.transform.localPosition = Vector3.zero;
                projectile.transform.localScale = scale;
            }
        }

        if (targetProcListImmediate.Count > 0)
        {
            BounceCaster();
        }

        ClearTargetProcListImmediate();

    }

	/// <summary>
	/// Reads mUnitMasterSkill.ID directly, so the master skill must be set before this is called.
	/// For example, an ID of 12000 counts as a leader skill, while 9999 and 20000 do not.
	/// </summary>
	public bool isLeaderSkill()
	{
		if( 10000 <=mUnitMasterSkill.ID && mUnitMasterSkill.ID <20000)
		{
			return true;	
		}
		
		return false;
	}

	/// <summary>
	/// Two effects count as duplicates when they share a SkillTypeId. If the stored effect has an
	/// enemy assignee, they must also sit on the same GameObject. For example, the same poison type
	/// on two different enemies gives two entries, while an effect with no assignee blocks any
	/// later effect of its type.
	/// </summary>
	public void AddStatusEffectToList( StatusEffectBase statusEffectBase)
	{
		bool contains = false;
		
		foreach(StatusEffectBase statusEffect in statusEffectList )
		{					
			if( statusEffect.EnemyAssignee == null )
			{
					// If theres no enemy assigned, check if it's the same Skill ID
				if ( statusEffect.skillSubGroup.SkillTypeId == statusEffectBase.skillSubGroup.SkillTypeId )
				{
				    contains = true;
				    break;
				}
			}
			else 
			{
				// If theres an enemy assignee, check if the skill ID & the gameObject are the same
				if ( statusEffect.skillSubGroup.SkillTypeId == statusEffectBase.skillSubGroup.SkillTypeId && 
					statusEffect.gameObject == statusEffectBase.gameObject )
				{
				    contains = true;
				    break;
				}
			}
		}
		
		if( contains == false )
		{
			statusEffectList.Add(statusEffectBase);
		}

	}

    /// <summary>
    /// Leader skills add no tray icons, but the list is still cleared, so their effects are dropped
    /// rather than kept for later.
    /// </summary>
    private void AddStatusEffectIcon()
    {
        if (!isLeaderSkill())
        {
            foreach(StatusEffectBase statusEffectBase in statusEffectList)
            {
                statusEffectBase.AddIconOnTray( string.Empty );
            }
        }
        
        statusEffectList.Clear();
    }

    /// <summary>
    /// Public entry point for the delayed proc list. Nothing is started when the list is empty.
    /// </summary>
    public void PlayProcEffects()
    {
        if (targetProcList.Count > 0)
        {
            StartCoroutine(PlayProcEffect());
        }
    }
    
}

/// <summary>
/// The standard cast. A manual cast plays a portrait and colored background for 2.2 s before
/// applying the skill. An auto-cast applies it at once.
/// </summary>
public class SkillCastGeneric : SkillBase
{
	private Dictionary<uint, CustomAnchorPoint> m_anchorpointList;
	SkillGenericCastBg skillGenericCastBg;
		
	private GameObject unitPortrait;
	
	/// <summary>
	/// Unity calls this Start. It runs the base lookups first, because puzzle must be set before
	/// the board's child "castingBackgroundObject" can be found.
	/// </summary>
	private void Start()
	{
		base.Start();
		this.skillGenericCastBg = puzzle._boardSprite.FindChild("castingBackgroundObject").gameObject.GetComponent<SkillGenericCastBg>();
	}
	
	/// <summary>
	/// The base call sets WaitingForInput, and this override then sets Animation. isAutoCasted
	/// decides whether the animated path or the immediate path is taken.
	/// </summary>
	public override void StartSkill()
	{
		base.StartSkill();
		
		state = State.Animation;
		
		if(isAutoCasted == false)
		{
			GenericCastAnimation();
		}
		else
		{
			GenericCastWithoutAnimation();
		}
	}
	
	private void GenericCastWithoutAnimation()
	{
        ApplySkill();
		ResetSkill();
	}
			
	private void GenericCastAnimation()
	{
		// Putting the skill manager into the casting-animation state and interrupting the puzzle
		// holds the board until OnCastAnimationEnd lifts it.
		skillManager.NextState = SkillManager.SkillState.CastingAnimation;
		puzzle.PlaceInterruptState();
		
		PlayerCard playercard = gameObject.GetComponent<PlayerCard>();
		if( playercard != null )
		{
			Transform portraitCastAnchor = puzzle._boardSprite.FindChild("portraitCastAnchor");
			GameObject unitPrefab = playercard.unit.GetFullUnitPrefab();

			if(unitPrefab == null)
			{
				D.Error("Animation cannot be found for casting tween");
			}
			else
			{
				unitPortrait = (GameObject)Instantiate(unitPrefab, unitPrefab.transform.position, unitPrefab.transform.rotation);
				unitPortrait.SetActive(true);
				
				PrefabAnchorPoint anchorPoint = unitPortrait.GetComponent<PrefabAnchorPoint>();
				
				//Default Values
				Vector3 tempScale = new Vector3(0.9f, 0.9f, 1.0f);
				Vector3 tempPos = Vector3.zero;
				
				if(anchorPoint != null)
				{
					tempScale = new Vector3(anchorPoint.scaleX, anchorPoint.scaleY, 1.0f);
					tempPos = new Vector3(anchorPoint.x, anchorPoint.y, 0.0f);
				}
				
				// With no anchor point, the portrait scale is 0.9 × 1.4 = 1.26. The Y offset is
				// anchor y × 1.4 + 850 + half the gap between screen and designed height. For
				// example, with y 10, height 1136 and designed height 960, that is 14 + 850 + 88 =
				// 952.
				const float AnimationScaleRatio = 1.4f;
				const float posOffsetY = 850.0f;
				Vector3 originalScale = unitPortrait.transform.localScale;
				unitPortrait.transform.parent = portraitCastAnchor;
				unitPortrait.transform.localPosition = Vector3.zero;
				unitPortrait.transform.localScale = new Vector3(tempScale.x * AnimationScaleRatio, tempScale.y * AnimationScaleRatio, 1.0f);
				unitPortrait.transform.localPosition += new Vector3(tempPos.x * AnimationScaleRatio, (tempPos.y * AnimationScaleRatio) + posOffsetY + ((EvbeDorUtilities.RootScreenHeight() - EvbeDorUtilities.designedHeight) * 0.5f), 50.0f);
			}
			
			// The portrait anchor's Animator must have a "startCast" trigger. GetComponent here is
			// not null-checked.
			Animator _anim = portraitCastAnchor.GetComponent<Animator>();
			_anim.SetTrigger("startCast");
		
			PlayCastingBackground(playercard.Type);
			PlayAvatarAnimIn(playercard.Type);
		}
		
		// 2.2 s covers the 1.6 s avatar animation before the skill applies; a caster without a
		// PlayerCard waits the same before OnCastAnimationEnd lifts the interrupt.
		StartCoroutine(delay(2.2f));
	}

	/// <summary>
	/// Undoes the cast presentation in reverse order: it lifts the interrupt, hides the background
	/// and streaks, destroys the portrait and stops the avatar. The skill is applied and reset only
	/// after all of that.
	/// </summary>
	protected virtual void OnCastAnimationEnd()
	{
		skillManager.NextState = SkillManager.SkillState.CastingAnimationEnd;
		puzzle.LiftInterruptState();
		
		//hide bg
		UISprite sprite = skillGenericCastBg.castBG.GetComponent< UISprite >();
		
		sprite.gameObject.SetActive( false );
		
		Destroy(unitPortrait);
		
		skillGenericCastBg.EnableStreaks( false );
		
		PlayerCard playercard = gameObject.GetComponent<PlayerCard>();
		if( playercard != null )
		{
			AvatarDisplayController avatar = playercard.GetComponentInChildren<AvatarDisplayController>();
			if(avatar != null)
			{
				avatar.StopAvatarAnimation();
			}
		}

		ApplySkill();
		
		ResetSkill();
	}

	/// <summary>
	/// For each sub-skill, looks up its SkillData by SkillTypeId in the SkillManager found here,
	/// not the field. A missing entry logs a warning and is skipped. The type named by FunctionName
	/// must expose a public ApplyStatusToTypeID that takes (sub-skill, caster, skill data).
	/// </summary>
	protected override void ApplySkill()
	{
		SkillManager skillManager = (SkillManager)UnityEngine.Object.FindObjectOfType( typeof( SkillManager ) );
		SkillData tempSkillData = null;
		
		List< MSkillSubGroup > subSkillList = this.mUnitMasterSkill.GetSubSkillList();

		foreach( MSkillSubGroup subSkill in subSkillList )
		{
			try
			{
				tempSkillData = skillManager.SkillDataDict[subSkill.SkillTypeId];				
			}
			catch(Exception)
			{
				D.Warn( "Sub Skill Not Found in SkillCastGeneric.ApplySkill()" );
				continue;
			}

			Type magicType = Type.GetType( tempSkillData.FunctionName );
			System.Reflection.MethodInfo magicMethod = magicType.GetMethod("ApplyStatusToTypeID");
	
			object[] parametersArray = new object[] { subSkill, this, tempSkillData };
	
			magicMethod.Invoke(magicType, parametersArray);
		}
	}

	/// <summary>
	/// Only the five tile colors set a prefix. Any other type leaves namePrefix null before the
	/// background is shown.
	/// </summary>
	private void PlayCastingBackground( Tile.TileType tiletype )
	{
		skillGenericCastBg.EnableStreaks( true );
		
		string bgPrefixColor = null;
		
		switch (tiletype)
		{
			case Tile.TileType.kGreen:
				bgPrefixColor = "green";
				break;
			case Tile.TileType.kRed:
				bgPrefixColor = "red";
				break;
			case Tile.TileType.kYellow:
				bgPrefixColor = "yellow";
				break;
			case Tile.TileType.kPurple:
				bgPrefixColor = "purple";
				break;
			case Tile.TileType.kBlue:
				bgPrefixColor = "blue";
				break;
		}
		
		UISprite sprite = skillGenericCastBg.castBG.GetComponent< UISprite >();
		
		sprite.GetComponent< UISpriteAnimation >().namePrefix = bgPrefixColor;
		
		sprite.gameObject.SetActive( true);
	}

	/// <summary>
	/// The IN and OUT frame prefixes follow the same color mapping as the background. The 1.6 s
	/// animation ends within the 2.2 s cast delay.
	/// </summary>
	private void PlayAvatarAnimIn( Tile.TileType tiletype )
	{
		PlayerCard playercard = gameObject.GetComponent<PlayerCard>();
		if( playercard != null )
		{
			AvatarDisplayController avatar = playercard.GetComponentInChildren<AvatarDisplayController>();
			if(avatar != null)
			{
				string animprefixIn = null;
				string animprefixOut = null;
				
				switch (tiletype)
				{
					case Tile.TileType.kGreen:
						animprefixIn = "GREEN/GREEN_IN_";
						animprefixOut = "GREEN/GREEN_OUT_";
						break;
					case Tile.TileType.kRed:
						animprefixIn = "RED/RED_IN_";
						animprefixOut = "RED/RED_OUT_";
						break;
					case Tile.TileType.kYellow:
						animprefixIn = "YELLOW/YELLOW_IN_";
						animprefixOut = "YELLOW/YELLOW_OUT_";
						break;
					case Tile.TileType.kPurple:
						animprefixIn = "PURPLE/PURPLE_IN_";
						animprefixOut = "PURPLE/PURPLE_OUT_";
						break;
					case Tile.TileType.kBlue:
						animprefixIn = "BLUE/BLUE_IN_";
						animprefixOut = "BLUE/BLUE_OUT_";
						break;
				}
				
				avatar.PlayAvatarAnimation(animprefixIn, animprefixOut, 1.6f);
			}
		}
	}
	
	/// <summary>
	/// Waits the given number of seconds, then ends the cast and applies the skill.
	/// </summary>
	private IEnumerator delay(float time)
	{
		yield return new WaitForSeconds(time);
		
		OnCastAnimationEnd();
	}
}
