/*
 * Base class for status effects that sit as components on an enemy, a player, a player card or the
 * puzzle board. Awake finds which of those shares its GameObject. Start rebuilds the static list
 * of valid target colors, destroys the component if its target isn't on that list, then runs Init,
 * which copies values from the skill sub-group data into protected fields. From then on the battle
 * code drives the effect: UpdateCounters counts turnsLeft down and detaches the effect once it is
 * spent, the damage hooks let subclasses change damage, and the icon helpers add and remove a tray
 * icon that shows turns left.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class StatusEffectBase : MonoBehaviour
{
    /// <summary>
    /// Raised from DetachStatusEffect just before the component destroys itself.
    /// </summary>
    public delegate void OnStatusEffectUnloaded();
    /// <summary>
    /// Receives the turns-left value after Init and after each countdown, but only while
    /// blockRepeatedHeroSkillUsage is true.
    /// </summary>
    public delegate void OnTurnsCounterChange(int counter);

    public OnStatusEffectUnloaded onStatusEffectUnloaded = null;
    public OnTurnsCounterChange onTurnsCounterChange = null;
    /// <summary>
    /// When false, Init and UpdateCounters skip the onTurnsCounterChange callback; the DOT effect
    /// sets it to false.
    /// </summary>
    protected bool blockRepeatedHeroSkillUsage = true;

	protected StatusEffectBase()
	{
	}

    /// <summary>
    /// Static, so every subclass shares one list. Each subclass's InitValidationLists replaces it
    /// right before ValidateTargetEffectType reads it in Start, so those two calls must stay in
    /// that order.
    /// </summary>
    protected static List<SkillManager.TargetEffectType> listValidTargetEffectTypes = null;
    /// <summary>
    /// The base does nothing; subclasses fill listValidTargetEffectTypes with the colors they may
    /// target.
    /// </summary>
    protected virtual void InitValidationLists()
    {
    }

    public EnemyController EnemyAssignee
    {
        get { return enemyAssignee; }
    }

    public bool ToPlayEffectForProc
    {
        get { return toPlayEffectForProc; }
    }

    public SkillBase SkillCaster
    {
        get
        {
            return skillCaster;
        }
        set
        {
            skillCaster = value;
        }
    }

    /// <summary>
    /// Each parse method copies one column of skillSubGroup into its field. When no sub-group is
    /// set, the field keeps its default. Init calls them all.
    /// </summary>
    public void parseAttackPercentage()
    {
        if (skillSubGroup != null)
        {
            attackPercentage = skillSubGroup.AttackPower;
        }
    }

    public void paseDefensePercentage()
    {
        if (skillSubGroup != null)
        {
            defensePercentage = skillSubGroup.Defense;
        }
    }

    public void parserecoveryPercentage()
    {
        if (skillSubGroup != null)
        {
            recoveryPercentage = skillSubGroup.Recovery;
        }
    }

    public void parseCriticalPercentage()
    {
        if (skillSubGroup != null)
        {
            criticalPercentage = skillSubGroup.Critical;
        }
    }

    public void parseHpPercentage()
    {
        if (skillSubGroup != null)
        {
            hpPercentage = skillSubGroup.HP;
        }
    }

    public void parseMPPercentage()
    {
        if (skillSubGroup != null)
        {
            mpPercentage = skillSubGroup.MP;
        }
    }

    public void parseSkillChancePercentage()
    {
        if (skillSubGroup != null)
        {
            // A chance of 0 in the data means always: it becomes 100, so IsEffectChanceProc passes
            // for any roll up to 100.
            skillChancePercentage = skillSubGroup.SkillChance == 0 ? 100 : skillSubGroup.SkillChance;
        }
    }

    public void parseTurnsLeft()
    {
        if (skillSubGroup != null)
        {
            // Sub-group ids from 100000 up to 199999 mark a permanent effect: turnsLeft becomes
            // -1, which IsEffectForever checks, and originalTurns keeps its default of 1. Any
            // other id copies Turn into both counters, for example 3 and 3.
            if ((100000 <= skillSubGroup._id) && (skillSubGroup._id < 200000))
            {
                turnsLeft = -1;
            }
            else
            {
                originalTurns = turnsLeft = skillSubGroup.Turn;
            }
        }
    }

    public void parseOthers()
    {
        if (skillSubGroup != null)
        {
            others = skillSubGroup.Others;
        }
    }

    public void parseLessDamage()
    {
        if (skillSubGroup != null)
        {
            lessDamage = skillSubGroup.LessDamage;
        }
    }

    public void parseCauseAfflictionType()
    {
        if (skillSubGroup != null)
        {
            afflictionCauseType = (Affliction_Type)skillSubGroup.CauseAfflictionType;
        }
    }

    public void parseCauseAfflictionChance()
    {
        if (skillSubGroup != null)
        {
            // As with skill chance, a stored 0 is read as 100 percent; the resist chance below
            // follows the same rule.
            afflictionCauseChancePercentage = skillSubGroup.CauseAfflictionChance == 0 ? 100 : skillSubGroup.CauseAfflictionChance;
        }
    }

    public void parseCauseAfflictionTurns()
    {
        if (skillSubGroup != null)
        {
            afflictionCauseTurnsLeft = skillSubGroup.CauseAfflictionTurn;
        }
    }

    public void parseResistAfflictionType()
    {
        if (skillSubGroup != null)
        {
            afflictionResistType = (Affliction_Type)skillSubGroup.ResistAfflictionType;
        }
    }

    public void parseResistAfflictionChance()
    {
        if (skillSubGroup != null)
        {
            afflictionResistChancePercentage = skillSubGroup.ResistAfflictionChance == 0 ? 100 : skillSubGroup.ResistAfflictionChance;
        }
    }

    public void parseResistAfflictionTurns()
    {
        if (skillSubGroup != null)
        {
            afflictionResistTurnsLeft = skillSubGroup.ResistAfflictionTurn;
        }
    }

    public void parseWhenHPMoreThan()
    {
        if (skillSubGroup != null)
        {
            whenHPMoreThan = skillSubGroup.WhenHPMoreThan;
        }
    }

    public void parseWhenHPLessThan()
    {
        if (skillSubGroup != null)
        {
            whenHPLessThan = skillSubGroup.WhenHPLessThan;
        }
    }

    public bool HasIcon
    {
        get;
        set;
    }

	public int TurnsLeft
	{
		get { return turnsLeft; }
		set { turnsLeft = value; }
	}
	/// <summary>
	/// -1 means permanent, 0 means spent, and a positive value counts down in UpdateCounters.
	/// </summary>
	protected int turnsLeft;

    protected SkillBase skillCaster;
    protected bool isAttachedToEnemy;
    protected EnemyController enemyAssignee;
	protected PlayerController playerAssignee;
    protected PlayerCard playerCardAssignee;
	protected PuzzleMain puzzleAssignee;
	protected GameObject statusIcon;

    protected BattleManager battleManager;
	protected UILabel turnsLabel;

    public MSkillSubGroup skillSubGroup = null;
    protected int skillChancePercentage = 0;
    protected int attackPercentage = 0;
    protected int defensePercentage = 0;
    protected int recoveryPercentage = 0;
    protected int criticalPercentage = 0;
    protected int hpPercentage = 0;
    protected int mpPercentage = 0;
    protected int others = 0;
    protected int lessDamage = 0;
    protected Affliction_Type afflictionCauseType = 0;
    protected int afflictionCauseChancePercentage = 0;
    protected int afflictionCauseTurnsLeft = 0;
    protected Affliction_Type afflictionResistType = 0;
    protected int afflictionResistChancePercentage = 0;
    protected int afflictionResistTurnsLeft = 0;
    protected int whenHPMoreThan = 0;
    protected int whenHPLessThan = 0;
    protected bool toPlayEffectForProc = false;
    /// <summary>
    /// The turn count from the data, which stays fixed while turnsLeft counts down; DOT divides its
    /// total damage by it.
    /// </summary>
    protected int originalTurns = 1;

	/// <summary>
	/// Looks up each possible holder on this GameObject. The first non-null one in the checks of
	/// ValidateTargetEffectType and AddIconOnTray decides how the target is handled. The battle
	/// manager is found by searching the scene.
	/// </summary>
	public void Awake()
	{
		enemyAssignee	= gameObject.GetComponent<EnemyController>();
		playerAssignee	= gameObject.GetComponent<PlayerController>();
        playerCardAssignee = gameObject.GetComponent<PlayerCard>();
		puzzleAssignee	= gameObject.GetComponent<PuzzleMain>();

		battleManager = FindObjectOfType(typeof(BattleManager)) as BattleManager;
	}

	public void Start()
	{
        InitValidationLists();

        // Targets whose color isn't on the list lose this component.
        if (ValidateTargetEffectType() == false)
        {
            Destroy(this);
        }

        Init();
	}
	
	public virtual void Update()
	{
	}

    /// <summary>
    /// Updates the counters.
    /// Countdown of turns left indicator is here.
    /// </summary>
	public virtual void UpdateCounters()
	{
		// no countdown for infinite duration status
		if (IsEffectForever())
		{
			return;
		}

		// always update the countdown, because there might be
		// several others checking if this effect is active
		if (IsEffectActive(false))
		{
				// Example: turnsLeft 2 becomes 1 on the first call, then 0 on the second call,
				// which also removes the icon. On the third call IsEffectActive fails and the
				// effect detaches itself.
				turnsLeft--;
                if (turnsLabel)
                {
				    turnsLabel.text = turnsLeft.ToString();
                }
			
                if ((blockRepeatedHeroSkillUsage) && (onTurnsCounterChange != null))
                {
                    onTurnsCounterChange(turnsLeft);
                }

			// icon disappears regardless of players life status
			if (turnsLeft == 0)
			{
				RemoveIconFromTray();
			}
		}
		else
		{
			DetachStatusEffect();
		}
	}

	public virtual void CheckType()
	{

	}

    /// <summary>
    /// Runs every parse step and then reports the starting turn count, so a listener sees -1 for a
    /// permanent effect.
    /// </summary>
    public virtual void Init()
    {
        parseAttackPercentage();
        paseDefensePercentage();
        parserecoveryPercentage();
        parseCriticalPercentage();
        parseHpPercentage();
        parseMPPercentage();
        parseSkillChancePercentage();
        parseTurnsLeft();
        parseOthers();
        parseLessDamage();
        parseCauseAfflictionType();
        parseCauseAfflictionChance();
        parseCauseAfflictionTurns();
        parseResistAfflictionType();
        parseResistAfflictionChance();
        parseResistAfflictionTurns();
        parseWhenHPMoreThan();
        parseWhenHPLessThan();

        if ((blockRepeatedHeroSkillUsage) && (onTurnsCounterChange != null))
        {
            onTurnsCounterChange(turnsLeft);
        }
    }

	public virtual bool IsEffectForever()
	{
		return (turnsLeft == -1);
	}

    /// <summary>
    /// turnsLeft != 0 is true for effects still counting down and for permanent (-1) ones. With
    /// withProcChance true, the caster's roll must also pass IsEffectChanceProc.
    /// </summary>
    public virtual bool IsEffectActive(bool withProcChance)
    {
        if (withProcChance)
        {
            return (turnsLeft != 0) &&
                 IsEffectChanceProc();
        }
        else
        {
            return (turnsLeft != 0);
        }
    }

    public bool IsEffectChanceProc()
    {
        // Compares this effect's chance with the roll stored on the caster: a chance of 30 passes
        // for a roll of 20 and fails for 45. After OnStartOfTurn or OnStartOfWave sets the roll to
        // -1, any chance of 0 or more passes.
        int procNum = SkillCaster.SkillRandomGeneratedNum;
        if (skillChancePercentage >= procNum)
        {
            return true;
                
        }
        return false;
    }
	
	// Helper function to display status icons
	public virtual void AddIconOnTray(string iconName = "")
	{
		// There is no use to display icons when there is no more turns left
		if (turnsLeft == 0)
		{
			return;
		}
		
		// The icon is created from a prefab under Resources; if the load fails, no icon is made
		// and the method stops here.
		statusIcon = Instantiate(Resources.Load("Puzzle/StatusIconGroup")) as GameObject;;
		if (statusIcon == null)
		{
			return;
		}
		
		// for player we just add it to a tray
		if (playerCardAssignee != null || playerAssignee != null)
		{
            // Player and player-card effects share the player's one tray, reached through
            // BattleManager. Enemy effects use a tray found among this object's children.
            StatusEffectsIconTray tray = battleManager.GetPlayer().statusEffectsIconTray;
			if (tray)
			{
				tray.AddToTray(statusIcon);
                
                // Set status icon for player
                if(iconName != string.Empty)
                {
                    statusIcon.GetComponentInChildren<UISprite>().spriteName = iconName;
                }
                else
                {
                    statusIcon.GetComponentInChildren<UISprite>().spriteName = "enemy_counter/st_icon";   
                }                
			}		
		}
		// for monsters we add it to child object(s)
		else if (enemyAssignee != null)
		{
			StatusEffectsIconTray tray = GetComponentInChildren<StatusEffectsIconTray>();
			if (tray)
			{
				tray.AddToTray(statusIcon);
                
                // Set status icon for enemy
                if(iconName != string.Empty)
                {
                    statusIcon.GetComponentInChildren<UISprite>().spriteName = iconName;
                }
                else
                {
                    statusIcon.GetComponentInChildren<UISprite>().spriteName = "enemy_counter/st_icon";   
                }

			}
		}
		
		// The label comes from the new icon even when no tray took it, so UpdateCounters can keep
		// the count text current.
		turnsLabel = statusIcon.GetComponentInChildren<UILabel>();
		if (turnsLabel)
		{
			turnsLabel.text = turnsLeft.ToString();
		}
	}
	
	/// <summary>
	/// Removes the icon, notifies listeners, then destroys only this component and leaves the host
	/// object in place.
	/// </summary>
	public virtual void DetachStatusEffect()
	{
        RemoveIconFromTray();

        if (onStatusEffectUnloaded != null)
        {
            onStatusEffectUnloaded();
        }

        Destroy(this);
	}

    /// <summary>
    /// statusIcon is cleared only after a tray takes the icon back. The null check turns a second
    /// call into a no-op, for example DetachStatusEffect after UpdateCounters already removed the
    /// icon at zero.
    /// </summary>
    void RemoveIconFromTray()
    {
        if (statusIcon != null)
        {
            if (playerCardAssignee != null || playerAssignee != null)
            {
                StatusEffectsIconTray tray = battleManager.GetPlayer().statusEffectsIconTray;
                if (tray)
                {
                    tray.RemoveFromTray(statusIcon);
                    statusIcon = null;
                }
            }
            else if (enemyAssignee != null)
            {
                StatusEffectsIconTray tray = GetComponentInChildren<StatusEffectsIconTray>();
                if (tray)
                {
                    tray.RemoveFromTray(statusIcon);
				    statusIcon = null;
                }
            }
        }
    }

    /// <summary>
    /// Each damage hook returns its input, so an effect that doesn't override one leaves damage
    /// unchanged; subclasses return a changed amount.
    /// </summary>
    public virtual int PreProcessIncomingDamageTest(int baseDamage, Tile.TileType sourceType)
    {
        return baseDamage;
    }

    public virtual int PreProcessIncomingDamage(int baseDamage, GameObject dealer)
    {
        return baseDamage;
    }

    public virtual int PreProcessIncomingDamage(int baseDamage, Tile.TileType sourceType)
    {
        return baseDamage;
    }

	public virtual int PreProcessOutGoingDamage(int baseDamage)
	{
		return baseDamage;
	}

    // This is called when the target takes damage from a player or mob
	public virtual void OnRegisterDamageToMob(EnemyController target, PlayerCard dealer, Damage damage)
	{
	
	}

    // This is called when the player takes damage from a mob
	public virtual void OnRegisterDamageFromMob(PlayerController self, Damage damage)
	{

	}

	// This is called in the process of drawing player status panel
	public virtual int GetExtraHP(PlayerCard playerCard)
	{
		// The base adds no HP and no combo bonus.
		return 0;
	}

	public virtual float GetAdditionalPerComboBonus()
	{
		return 0;
	}

    /// <summary>
    /// A player always passes. An enemy is checked by its _color and a player card by its _type.
    /// With none of these, as for a board effect, the type stays kEmpty and only an all-elements
    /// entry lets it through. Entries are checked in list order, so a list that starts with
    /// AllElements passes every target.
    /// </summary>
    protected virtual bool ValidateTargetEffectType()
    {
        Tile.TileType checkedTargetType = Tile.TileType.kEmpty;

        if (enemyAssignee != null)
        {
            checkedTargetType = enemyAssignee._color;
        }
        else if (playerCardAssignee != null)
        {
            checkedTargetType = playerCardAssignee._type;
        }
        else if (playerAssignee != null)
        {
            // Players are always valid
            return true;
        }

        foreach (SkillManager.TargetEffectType targetType in listValidTargetEffectTypes)
        {
            switch (targetType)
            {
                case SkillManager.TargetEffectType.enumTargetEffectTypeAllElements:
                    {
                        return true;
                    }

                case SkillManager.TargetEffectType.enumTargetEffectTypeBlue:
                    {
                        if (checkedTargetType == Tile.TileType.kBlue)
                        {
                            return true;
                        }
                    }
                    break;

                case SkillManager.TargetEffectType.enumTargetEffectTypeGreen:
                    {
                        if (checkedTargetType == Tile.TileType.kGreen)
                        {
                            return true;
                        }
                    }
                    break;

                case SkillManager.TargetEffectType.enumTargetEffectTypePink:
                    {
                        if (checkedTargetType == Tile.TileType.kPink)
                        {
                            return true;
                        }
                    }
                    break;

                case SkillManager.TargetEffectType.enumTargetEffectTypePurple:
                    {
                        if (checkedTargetType == Tile.TileType.kPurple)
                        {
                            return true;
                        }
                    }
                    break;

                case SkillManager.TargetEffectType.enumTargetEffectTypeRed:
                    {
                        if (checkedTargetType == Tile.TileType.kRed)
                        {
                            return true;
                        }
                    }
                    break;

                case SkillManager.TargetEffectType.enumTargetEffectTypeYellow:
                    {
                        if (checkedTargetType == Tile.TileType.kYellow)
                        {
                            return true;
                        }
                    }
                    break;
            }
        }

        return false;
    }

    // Perform exactly once on first frame of player's turn
    public virtual void OnStartOfWave()
    {
        // A roll of -1 makes IsEffectChanceProc pass for any non-negative chance until the caster
        // stores a new roll.
        SkillCaster.SkillRandomGeneratedNum = -1;
    }

    public virtual void OnStartOfTurn()
    {
        // Same reset as OnStartOfWave, done at the start of each turn.
        SkillCaster.SkillRandomGeneratedNum = -1;
    }

#region EffectListeners
    // Called when gems matches.
    public virtual void CheckMatchedGems(KeyValuePair<Tile.TileType, int> matchedGem)
    {

    }
#endregion
}
