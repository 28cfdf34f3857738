/*
 * Reads each column named in KEYS into m_values as an int, and ToDict writes them back under the
 * same names. Every property reads one column through Value, so a column the row never set reads
 * as 0. Adding a column takes its name in KEYS and a property that reads it.
 */
using UnityEngine;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// One row of the skill_sub_group table: one effect of a skill. SkillTypeId picks the SkillData
/// (and so the StatusEffect class) that applies it; the other values are its parameters, most of
/// them percentages, 0 when absent. Ids 100000 to 199999 are permanent effects.
/// </summary>
public class MSkillSubGroup : MBaseObject {

	/// <summary>
	/// The column names that are read and written. Their order sets the order in which ToDict adds
	/// them after the base fields.
	/// </summary>
	private static readonly string[] KEYS = {
		"skill_type_id", "target_type_id", "affect_target_id", "attack_power", "defense", "recovery",
		"critical", "hp", "mp", "skill_chance", "turn", "others", "less_damage",
		"cause_affliction_type", "cause_affliction_chance", "cause_affliction_turn",
		"resist_affliction_type", "resist_affliction_chance", "resist_affliction_turn",
		"when_hp_more_than", "when_hp_less_than" };

	/// <summary>
	/// Empty until FromDict runs, then holds one entry for each KEYS name.
	/// </summary>
	private Dictionary<string, int> m_values = new Dictionary<string, int>();

	public MSkillSubGroup() {
	}

	public override void FromDict(DictionaryExtended info) {
		base.FromDict(info);
		foreach (string key in KEYS) {
			// The indexer overwrites existing entries, so calling FromDict again replaces the
			// earlier values instead of throwing on a duplicate key.
			m_values[key] = info.Get<int>(key);
		}
	}

	public override Dictionary<string, object> ToDict() {
		Dictionary<string, object> dict = base.ToDict();
		foreach (string key in KEYS) {
			// Goes through Value, so an object that was never loaded writes 0 for every column.
			dict.Add(key, Value(key));
		}
		return dict;
	}

	public override string getTableName() {
		return GameConstant.TABLE_SKILLS_SUB_GROUP;
	}

	private int Value(string key) {
		int v;
		// TryGetValue leaves v at 0 when the key is missing, so a key that is absent or misspelled
		// reads as 0 without any error.
		m_values.TryGetValue(key, out v);
		return v;
	}

	public int SkillTypeId { get { return Value("skill_type_id"); } }
	/// <summary>A SkillManager.TargetType value.</summary>
	public int TargetTypeId { get { return Value("target_type_id"); } }
	/// <summary>A SkillManager.TargetEffectType value.</summary>
	public int AffectTargetId { get { return Value("affect_target_id"); } }
	public int AttackPower { get { return Value("attack_power"); } }
	public int Defense { get { return Value("defense"); } }
	public int Recovery { get { return Value("recovery"); } }
	public int Critical { get { return Value("critical"); } }
	public int HP { get { return Value("hp"); } }
	public int MP { get { return Value("mp"); } }
	/// <summary>0 means always (StatusEffectBase reads it as 100).</summary>
	public int SkillChance { get { return Value("skill_chance"); } }
	public int Turn { get { return Value("turn"); } }
	public int Others { get { return Value("others"); } }
	public int LessDamage { get { return Value("less_damage"); } }
	public int CauseAfflictionType { get { return Value("cause_affliction_type"); } }
	public int CauseAfflictionChance { get { return Value("cause_affliction_chance"); } }
	public int CauseAfflictionTurn { get { return Value("cause_affliction_turn"); } }
	public int ResistAfflictionType { get { return Value("resist_affliction_type"); } }
	public int ResistAfflictionChance { get { return Value("resist_affliction_chance"); } }
	public int ResistAfflictionTurn { get { return Value("resist_affliction_turn"); } }
	/// <summary>
	/// As with every property here, a string that differs from its KEYS entry would always give 0.
	/// </summary>
	public int WhenHPMoreThan { get { return Value("when_hp_more_than"); } }
	public int WhenHPLessThan { get { return Value("when_hp_less_than"); } }
}
