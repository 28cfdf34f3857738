// Runs the skills of the battle: which status effect each skill type applies, the state of a skill
// cast in progress, and the hero power (a hero skill bought with hero power, one active at a time).
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sits on the PuzzleMain object. SkillDataDict maps a sub skill's skill_type_id to the status effect
/// class that carries it out (SkillCastGeneric calls that class's static ApplyStatusToTypeID).
/// A cast with its portrait animation sets NextState to CastingAnimation, then CastingAnimationEnd;
/// Update follows NextState and returns to Nothing through End.
/// </summary>
public class SkillManager : MonoBehaviour
{
	/// <summary>Whom a sub skill's effect goes to (skill_sub_group target_type_id).</summary>
	public enum TargetType
	{
		enumTargetTypeSingleEnemy = 0,
		enumTargetTypeAllEnemies = 1,
		enumTargetTypeBoard = 2
	}

	/// <summary>Which colour a sub skill affects (affect_target_id, others); the unit element order.</summary>
	public enum TargetEffectType
	{
		enumTargetEffectTypeAllElements = 0,
		enumTargetEffectTypeRed = 1,
		enumTargetEffectTypeBlue = 2,
		enumTargetEffectTypeGreen = 3,
		enumTargetEffectTypePurple = 4,
		enumTargetEffectTypeYellow = 5,
		enumTargetEffectTypePink = 6
	}

	public enum SkillState
	{
		Nothing,
		CastingAnimation,
		CastingAnimationEnd,
		End
	}

	/// <summary>The master skill (unit_master_skills id) the hero power casts.</summary>
	public uint heroSkillID = 1;
	/// <summary>Shows the turns the active hero skill still runs.</summary>
	public UILabel heroActivatedSkillTurnsLabel;

	private Dictionary<int, SkillData> m_skillDataDict;
	private SkillState m_state = SkillState.Nothing;
	private SkillHeroCastGeneric m_heroSkill;
	private bool m_heroSkillActive;

	public SkillState CurrentState
	{
		get { return m_state; }
	}

	public SkillState NextState { get; set; }

	public Dictionary<int, SkillData> SkillDataDict
	{
		get
		{
			if (m_skillDataDict == null)
			{
				m_skillDataDict = new Dictionary<int, SkillData>();
				m_skillDataDict.Add(1, new SkillData(1, "StatusEffectDOT", "SKILL_TYPE_DOT", "SKILL_TYPE_DOT_DESC"));
				m_skillDataDict.Add(2, new SkillData(2, "StatusEffectConvertGems", "SKILL_TYPE_CONVERT_GEMS", "SKILL_TYPE_CONVERT_GEMS_DESC"));
				m_skillDataDict.Add(3, new SkillData(3, "StatusEffectDelayTurns", "SKILL_TYPE_DELAY_TURNS", "SKILL_TYPE_DELAY_TURNS_DESC"));
				m_skillDataDict.Add(5, new SkillData(5, "StatusEffectHealOverTime", "SKILL_TYPE_HEAL_OVER_TIME", "SKILL_TYPE_HEAL_OVER_TIME_DESC"));
				m_skillDataDict.Add(6, new SkillData(6, "StatusEffectHealOnWaveStart", "SKILL_TYPE_HEAL_ON_WAVE_START", "SKILL_TYPE_HEAL_ON_WAVE_START_DESC"));
			}
			return m_skillDataDict;
		}
	}

	/// <summary>The hero skill is set up with the scene, so it has found the puzzle before the first tap.</summary>
	void Start()
	{
		m_heroSkill = gameObject.AddComponent<SkillHeroCastGeneric>();
		m_heroSkill.initializeWithSkillID(heroSkillID);
		m_heroSkill.skillCastFromConfirmationDialogDelegate += OnHeroSkillCast;
	}

	void Update()
	{
		if (NextState != m_state)
		{
			m_state = NextState;
		}
		else if (m_state == SkillState.CastingAnimationEnd)
		{
			NextState = SkillState.End;
		}
		else if (m_state == SkillState.End)
		{
			NextState = SkillState.Nothing;
		}
	}

	/// <summary>A skill cast is running (its animation, or its end this frame).</summary>
	public bool IsActivatingSkill()
	{
		return m_state != SkillState.Nothing || NextState != SkillState.Nothing;
	}

	/// <summary>Hides the skill popups that are open (a wave change or the end of the battle).</summary>
	public void closeSkillComfirmationPopup()
	{
		BattlePrefabsManager prefabs = BattlePrefabsManager.Instance;
		GameObject[] popups = new GameObject[] { prefabs._skillConfirmPopup, prefabs._heroSkillConfirmPopup };
		foreach (GameObject popup in popups)
		{
			if (popup != null && popup.activeSelf)
			{
				popup.SetActive(false);
				PuzzleBlocker.Instance.SetBlockerActive(false);
			}
		}
	}

	/// <summary>
	/// The hero power button: with no hero skill running and a hero power in stock, opens the hero
	/// skill's confirmation; while one runs, shows how long it still runs instead.
	/// </summary>
	public void OnHeroPowerClicked()
	{
		PuzzleMain puzzle = GetComponent<PuzzleMain>();
		if (m_heroSkillActive)
		{
			if (puzzle != null)
			{
				puzzle.ToggleHeroSkillBlockerPopup();
			}
			return;
		}
		GamePlayer player = GameUtility.GetGamePlayer();
		if (player == null || player.hero_power <= 0 || (puzzle != null && !puzzle.CanPerformAction()))
		{
			return;
		}
		m_heroSkill.InstantChargeSkill();
		m_heroSkill.LaunchConfirmationDialog(true);
	}

	/// <summary>The hero skill was confirmed: it costs one hero power and blocks the next until it expires.</summary>
	private void OnHeroSkillCast()
	{
		GamePlayer player = GameUtility.GetGamePlayer();
		if (player != null)
		{
			player.AddHeroPower(-1);
		}
		m_heroSkillActive = true;
	}

	/// <summary>An effect of the hero skill has run out: the hero power can be used again.</summary>
	public void OnHeroSkillExpired()
	{
		m_heroSkillActive = false;
		if (heroActivatedSkillTurnsLabel != null)
		{
			heroActivatedSkillTurnsLabel.text = string.Empty;
		}
	}

	public void OnTurnsCounterChange(int counter)
	{
		if (heroActivatedSkillTurnsLabel != null)
		{
			heroActivatedSkillTurnsLabel.text = counter > 0 ? counter.ToString() : string.Empty;
		}
	}
}
