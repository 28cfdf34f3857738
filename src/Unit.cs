using UnityEngine;
using System;
using Rand = UnityEngine.Random;
using System.Collections.Generic;
using EvbeDor;

/**
 * @brief A unit is not unit but a class of a unit.
 * @details The old unit who has no knowledge of character only had text knowledge. However many values were added and brought many difficulties between designer and programmer.
 * Now a unit is a class of a character (2D picture) and at this point of time there is no graphic data for character, We have stored its id data in the unit and update data if we have them.
 * @code
 * Fields & Methods
 * int _id
 * int unit_id = unit_01_001;
 * int exp = 999;
 * int recovery_gained = 30;
 * int hp_gained = 40;
 * int def_gained = 50;
 * int attack_gained = 60;
 * bool is_locked = true;
 *
 * GetCurrentLevel();
 * PrintData_DEBUG();
 * RemoveItem(_id);
 * @endcode
 */
public class Unit : StateObject
{
	/// <summary>
	/// The loading constructor treats eClassTypeEmpty (0) as "no class yet" and replaces it with a
	/// random class.
	/// </summary>
	public enum enumClassType
	{
		eClassTypeEmpty = 0,
		eClassTypeI,
		eClassTypeII,
		eClassTypeIII,
		eClassTypeIV,
		eClassTypeV,
		eClassTypeVI,
		eClassTypeMAX
	}

	// Element names by their MUnit.enumUnitElement values, as UnitDetailInfo reads them.
	public enum ElementType { Dark = 1, Water, Fire, Light, Star }


	public uint unit_id; //since the unit meta data may change, the client should use string number
	
	public int exp; //exp is the number of total exp
	public int recovery_gained; // get it from meta * level
	public int hp_gained;
	public int def_gained;
	public int attack_gained;
	public int level;
	public int skill_level = 1;

	
	public bool is_locked;
	
	public bool isNew; // Set true if the unit is a new. It is used for 'Decision Scene' that shows acquired unit
	public bool isInSquad; // Set true if the unit is in the squad
	
	public int fusionbonus = 0; // This is going to be deprecated.. --;
	
	public Dictionary<string, Item> items;	//use 1 base
	public int unit_leadership;
	public int unit_active_skill;	//from unit_stats

	public enumClassType class_type;
	public uint class_type_rank;
	MClassType classTypeMeta;
	
	/**
	 * @brief A unit should have a HP, recovery, def and attack when it was created. A unit is created via constructors and a prefab from meta data.
	 */
	public Unit()
	{
		this.level = 1;

		// The int overload of Random.Range excludes its maximum, so this picks 1 to 5, which is
		// eClassTypeI to eClassTypeV. eClassTypeVI is never rolled.
		class_type = (enumClassType)UnityEngine.Random.Range(1, 6);
		
		class_type_rank = 1;
		
		// Class meta depends only on class_type and class_type_rank, so it can be resolved before
		// unit_id is set.
		GetMetaClassType();
		
	}

	/// <summary>
	/// Copies by round-tripping through ToDict, so items are rebuilt from their dictionaries rather
	/// than shared. Any field that ToDict leaves out is lost in the copy.
	/// </summary>
	public Unit(Unit unit) : this(unit.ToDict()) { }
	
	public Unit(uint u_id) : this()
	{
		unit_id = u_id;
	}
	
	public Unit (Dictionary<string, object> dictionary) : this (new DictionaryExtended(dictionary)){}
	
	/**
	 * @brief Copy constructor of a unit. This constructor enables koinobori to copy unit with any kind of changes.
	 */
	public Unit (DictionaryExtended info) : base (info)
	{
		// Read as object and converted, so any numeric type stored under the key is accepted.
		unit_id = Convert.ToUInt32(info.Get<object>("unit_id"));
		exp = info.Get<int>("exp");
		recovery_gained = info.Get<int>("recovery_gained");
		hp_gained = info.Get<int>("hp_gained");
		def_gained = info.Get<int>("def_gained");
		attack_gained = info.Get<int>("attack_gained");
		level = info.Get<int>("level");
		is_locked = info.Get<bool>("is_locked");
		isInSquad = info.Get<bool>("isInSquad");
		unit_leadership = info.Get<int>("unit_leadership");
		unit_active_skill = info.Get<int>("unit_active_skill");
        skill_level = info.Get<int>("skill_level");
		class_type = (enumClassType)info.Get<int>("class_type");
		class_type_rank = Convert.ToUInt32(info.Get<object>("class_type_rank"));
		
		if (class_type == enumClassType.eClassTypeEmpty)
		{
			class_type = (enumClassType)UnityEngine.Random.Range(1, 6);
			class_type_rank = 1;
		}
		
		Dictionary<string, object> itemsDictionary = info.Get<Dictionary<string, object>>("items");
		// With no "items" key the field stays null, and ToDict then writes no "items" key, so the
		// absence survives a round trip.
		if (itemsDictionary != null)
		{
			items = new Dictionary<string, Item>();
			foreach (KeyValuePair<string, object> kvp in itemsDictionary)
			{
				Item item = new Item(kvp.Value as Dictionary<string, object>);
				items.Add(kvp.Key, item);
			}
		}
		
		// Must come after the class fields above, because the cached meta is keyed by them.
		GetMetaClassType();
	}
	
	/// <summary>
	/// Keys must match the ones the DictionaryExtended constructor reads. class_type is written as
	/// an int because it is read back with Get&lt;int&gt;.
	/// </summary>
	public override Dictionary<string, object> ToDict() //All non-standard fields must be converted to standard fields which are supported by .net's serializer
	{
		Dictionary<string, object> result = base.ToDict();

		result.Add("unit_id", unit_id);
		result.Add("exp", exp);
		result.Add("recovery_gained", recovery_gained);
		result.Add("hp_gained", hp_gained);
		result.Add("def_gained", def_gained);
		result.Add("attack_gained", attack_gained);
		result.Add("level", level);
		result.Add("is_locked", is_locked);
		result.Add("isInSquad", isInSquad);
		result.Add("unit_leadership", unit_leadership);
		result.Add("unit_active_skill", unit_active_skill);
		result.Add("skill_level", skill_level);
		result.Add("class_type", Convert.ToInt32(class_type));
		result.Add("class_type_rank", class_type_rank);
		
		if(items != null)
		{
			var itemDictionary = new Dictionary<string, object>();
			foreach(var kvp in items)
			{
				itemDictionary.Add(kvp.Key, kvp.Value.ToDict());
			}
			result.Add("items", itemDictionary);
		}
		
		return result;
	}
	
	public enumClassType GetClassType()
	{
		return class_type;
	}
	
	public uint GetClassTypeRank()
	{
		return class_type_rank;
	}
	
	public MClassType GetMetaClassType()
	{
		// Cached on the first call. Changing class_type or class_type_rank afterwards keeps the
		// earlier entry.
		if (classTypeMeta == null)
		{
			classTypeMeta = (MClassType)GameLoader.Instance.MetaDataManager.GetMetaObject((uint)((int)class_type - 1 + (int)(class_type_rank * 10)), ("class_type"));
		}
		
		return classTypeMeta;
	}
	/**
	 * @brief The name of the meta table of a unit is unit_stats
	 */
	public MUnit getMetaUnit()
	{
		// Cached per unit_id. EvolveUnit clears _ref after changing unit_id so the new stats get
		// loaded.
		if(_ref == null)
		{
			_ref = GameLoader.Instance.MetaDataManager.GetMetaObject(unit_id, ("unit_stats"));
		}
		return (MUnit)_ref;
	}
	/**
	 * @brief The unit_stats row of the unit this one evolves into (NextEvolve), or null at its last form.
	 */
	public MUnit Evolve
	{
		get
		{
			MUnit meta = getMetaUnit();
			if(meta == null || meta.NextEvolve == 0)
			{
				return null;
			}
			return GameLoader.Instance.MetaDataManager.GetMetaObject(meta.NextEvolve, ("unit_stats")) as MUnit;
		}
	}
	/**
	 * @return Current HP of a unit. It is calculated by HP meta and total HP gained by copulation with the host unit.
	 */
	public virtual int GetTotalHP()
	{
		float f = 1.0f;
		
		// Without class meta the base stat is used unscaled.
		if (classTypeMeta == null)
		{
			f = 1.0f;
		}
		else
		{
			f = classTypeMeta.HP;
		}
		// Rounded up after adding the gain. hm 101, HP factor 1.15 and hp_gained 10 give
		// ceil(116.15 + 10) = 127.
		return Mathf.CeilToInt(getMetaUnit().hm * f + hp_gained);
	}
	/**
	 * @return Current attack of a unit. It is calculated by Attack meta and total attack gained by copulation with the host unit.
	 */
	public virtual int GetTotalAttack()
	{
		float f = 1.0f;
		
		if (classTypeMeta == null)
		{
			f = 1.0f;
		}
		else
		{
			f = classTypeMeta.Attack;
		}
		return Mathf.CeilToInt(getMetaUnit().am * f + attack_gained);
	}
	/**
	 * @return Current recovery of a unit. It is calculated by recovery meta and total recovery gained by copulation with the host unit.
	 */
	public virtual int GetTotalRecovery()
	{
		float f;
		
		if (classTypeMeta == null)
		{
			f = 1.0f;
		}
		else
		{
			f = classTypeMeta.Recovery;
		}
		return Mathf.CeilToInt(getMetaUnit().rm * f + recovery_gained);
	}
	/**
	 * @return Current def of a unit. It is calculated by def meta and total def gained by copulation with the host unit.
	 */
	public virtual int GetTotalDef()
	{
		// Unlike the other totals, defence gets no class factor and no rounding.
		return getMetaUnit().dm + def_gained;
	}
	
	public virtual int GetCurrentLevel()
	{
		return this.level;
	}
	
	// Get Level base on given Exp & refer to unit_xp meta table.

	public int GetLevel(int _exp)
	{
		// Also overwrites level, even though the experience tested is the argument and not exp.
		int returnLevel = 0;
		MUnit mUnit = getMetaUnit();
		int expMod = mUnit.ExpMod;
		var levelTable = GameUtility.GetMetaManager().GetMetaTable("unit_xp") as MetaTable<MUnitLevel>;
		D.Warn("levelTable: "+levelTable, false);
		// With no unit_xp table the result is 0 and level becomes 0.
		if (levelTable != null && levelTable.data != null && levelTable.data.Count > 0)
		{
			int maxLevel = mUnit.MaxLevel;
			// The level is the first row whose XP exceeds the experience, so a row's XP is the
			// total needed to leave that level. With row 1 = 100 and row 2 = 250, 120 exp gives
			// level 2. Missing rows are skipped.
			for (int idx = 1;  idx <= maxLevel; ++idx) {
				var id = idx.ToString();
				if (levelTable.data.ContainsKey(id))
				{
					MUnitLevel mulv = levelTable.data[id];
					uint xp = mulv.GetXP(expMod);
					if(_exp < xp)
					{
						returnLevel = idx;
						break;
					}
				}
			}
			
			// Experience at or beyond every row is clamped to MaxLevel.
			if(returnLevel == 0) {
				returnLevel = maxLevel;
			}
		}
		level = returnLevel;
		return returnLevel;
	}
	/// <summary>
	/// Same rule as GetLevel(int), applied to exp. Every call also writes level.
	/// </summary>
	public virtual int GetLevel()
	{
		int returnLevel = 0;
		MUnit mUnit = getMetaUnit();
		int expMod = mUnit.ExpMod;
		var levelTable = GameUtility.GetMetaManager().GetMetaTable("unit_xp") as MetaTable<MUnitLevel>;
		D.Warn("levelTable: "+levelTable, false);
		if (levelTable != null && levelTable.data != null && levelTable.data.Count > 0)
		{
			int maxLevel = mUnit.MaxLevel;
			for (int idx = 1;  idx <= maxLevel; ++idx) {
				var id = idx.ToString();
				if (levelTable.data.ContainsKey(id))
				{
					MUnitLevel mulv = levelTable.data[id];
					uint xp = mulv.GetXP(expMod);
					if(exp < xp)
					{
						returnLevel = idx;
						break;
					}
				}
			}
			
			if(returnLevel == 0) {
				returnLevel = maxLevel;
			}
		}
		level = returnLevel;
		return returnLevel;
	}
	
	/**
	 * @return the next level xp required to level up the unit. return 0 if the unit is at max level
	 */
	public uint GetNextLevelXP()
	{
		// GetLevel recomputes level from exp and stores it before that level's row is looked up.
		var currentLevel = GetLevel();
		return currentLevel < getMetaUnit().MaxLevel ? this.GetXPForLevel(currentLevel) : 0;
	}

	public uint GetLevelXP(int level)
	{
		// Returns 0 past MaxLevel, and also when the unit_xp row is missing.
		var isLevelMax = level > getMetaUnit().MaxLevel;
		return isLevelMax ? 0 : this.GetXPForLevel(level);
	}

	/**
	 * return the name of this file in 'String' for saving data
	 */
	public override string GetFileName()
	{
		return this.GetType().Name;
	}
	/**
	 * @brief Print relevant unit data for DEBUG
	 */
	public void PrintData_DEBUG()
	{
		Debug.Log( string.Format("{0} : unit_meta_id = {1}, unit level = {2}, recovery_gained = {3}, hp_gained = {4}, def_gained = {5}, attack_gained = {6}, is_locked = {7}",
			_id, unit_id, GetCurrentLevel(), recovery_gained, hp_gained, def_gained, attack_gained, is_locked ) );
	}
	
	/**
	 * @brief Remove the item_id specified in the item vector.
	*/
	public bool RemoveItem(uint item_id)
	{	
		// One of the item goes back to the player inventory first. It is removed from this unit
		// only when that add returns an item. Returns true either way.
		Item retItem = GameUtility.GetGamePlayer().AddItem(item_id, 1);
		if(retItem != null)
		{
			items.Remove(item_id.ToString());
		}
		return true;
	}
	
	/**
	 * @brief Unit stats gained when user consumed unit to bump xp.
	*/
	public bool AddEXP (int xp)
	{
		// Negative amounts are rejected without touching exp.
		if (xp < 0) return false;

		// Levels are derived from exp, not from the stored level, so the gains below match the
		// experience actually held.
		var oldLevel = GetLevel();
		exp += xp;
		var newLevel = GetLevel();

		if (newLevel > oldLevel)
		{
			// Gains are added once per level crossed, each from that level's bracket. Going from
			// level 3 to level 6 adds the gains for 4, 5 and 6.
			for (var lvl = oldLevel + 1; lvl <= newLevel; ++lvl)
			{
				var atk = GetAttackForLevel(lvl);
				var def = GetDefenceForLevel(lvl);
				var hp = GetHPForLevel(lvl);
				var rec = GetRecoveryForLevel(lvl);

				D.Warn("OldLevel: " + oldLevel + ", currentLevel:" + lvl, false);
				attack_gained += atk;
				def_gained += def;
				hp_gained += hp;
				recovery_gained += rec;
				
				D.Warn("Attack: " + attack_gained + ", Defence: " + def_gained + ", Hp: " + hp_gained + ", Recovery: " + recovery_gained, false);
			}
			return true;
		}

		// Reached when the level did not rise. The experience has still been added.
		return false;
	}

	/// <summary>
	/// Unlike AddEXP, this accepts negative xp and lowers exp. A level drop returns null and
	/// removes no gains.
	/// </summary>
	public List<Dictionary<string, double>> AddXP(int xp)
	{
		var oldLevel = GetLevel();
		exp += xp;
		var newLevel = GetLevel();

		if (newLevel > oldLevel)
		{
			var levelDifference = newLevel - oldLevel;
			var result = new List<Dictionary<string, double>>(levelDifference);
			for (var lvl = oldLevel + 1; lvl <= newLevel; ++lvl)
			{
				var atk = GetAttackForLevel(lvl);
				var def = GetDefenceForLevel(lvl);
				var hp = GetHPForLevel(lvl);
				var rec = GetRecoveryForLevel(lvl);

				attack_gained += atk;
				def_gained += def;
				hp_gained += hp;
				recovery_gained += rec;

				var stats = new Dictionary<string, double> ();
				// Each entry holds the running totals after that level, not the increment for that
				// level.
				stats.Add ("atk", attack_gained);
				stats.Add ("def", def_gained);
				stats.Add ("hp", hp_gained);
				stats.Add ("rec", recovery_gained);

				result.Add (stats);
			}

			return result;
		}

		return null;
	}

	/**
	 * @brief Unit evolution function. A unit is evolved into a new unit. all levels and stac gained by copulation are disregarded in this function.
	 */
	public bool EvolveUnit ()
	{
		var unitMeta = getMetaUnit();
		var metaManager = GameUtility.GetMetaManager();
		//First find the material requirements for the unit's rarity tier
		var materialMeta = metaManager.GetMetaObject(unitMeta.RarityTier, "evo_material_requirements") as MEvolutionMaterialRequirement;

		if(materialMeta != null)
		{
			var required = materialMeta.GetEvolutionMaterialRequirement((int)unitMeta.UnitElement);
			
			if(required != null)
			{
				GamePlayer player = GameUtility.GetGamePlayer();
				// Every material is checked before any is spent, so a shortfall returns false and
				// leaves the inventory untouched.
				foreach(var kvp in required)
				{
					var materialID = kvp.Key;
					var materialAmount = kvp.Value;
					
					EvolutionItem materialFromPlayer = player.GetEvolutionItemFromInventory(materialID);
					
					if(materialFromPlayer == null || materialFromPlayer.amount < materialAmount)
					{
						return false;
					}
				}

				var unitRequirement = new List<uint>();
				foreach(var kvp in required)
				{
					unitRequirement.Add(kvp.Key);
				}
				AnalyticsManager.trackUnitEvolution(this, unitMeta.NextEvolve, unitRequirement);

				foreach(var kvp in required)
				{
					var materialID = kvp.Key;
					
					// Not null here, because the first pass returned on any missing material.
					EvolutionItem materialFromPlayer = player.GetEvolutionItemFromInventory(materialID);

					// notify analytics about using the evolution item
					AnalyticsManager.trackItems(materialFromPlayer.itemId, materialFromPlayer.ID, EvbeDor.Analytics.TrackingConstants.ITEM_TYPE.CONSUMABLE, EvbeDor.Analytics.TrackingConstants.AREA.UNITS, -1);
					var materialAmount = kvp.Value;
					player.DeductEvolutionItem(materialID, materialAmount);
				}

				// The unit becomes its next evolution at level 1 with no experience. The *_gained
				// stats and the class fields are kept. Clearing _ref makes getMetaUnit load the
				// new unit's stats.
				this.unit_id = unitMeta.NextEvolve;
				this.exp = 0;
				this.level = 1;
				this._ref = null;
				player.SetPlayerUnitKnowledge(this.unit_id, UnitKnowledgeType.Possess, true);
				return true; 
			}

		
		}
		// Without material or requirement data, nothing evolves and nothing is spent.
		return false;
	}
	
	public int GetActiveSkillID() {
		return getMetaUnit().Active;
	}
	
	public int GetActiveSkillCooldown() {
		return getMetaUnit().SkillCooldown;
	}

	public int GetActiveSkillCooldownWithSkillLevel() {
		// Cooldown drops by one for each skill level above 1. Cooldown 8 at skill level 3 gives 6.
		return getMetaUnit().SkillCooldown - (skill_level - 1);
	}

	#region Stats Calculation
	/// <summary>
	/// GainRecovery is ';'-separated, with one value per level bracket. The bracket is the first i
	/// where level &lt; UNIT_LEVEL_JUMP[i]. A short list reuses its last value, and so does a level
	/// past every jump. With "3;5;8" and jumps 10, 20, 30, level 15 gives 5 and level 35 gives 8. A
	/// non-numeric entry makes Convert.ToInt32 throw. A null or empty string gives 0.
	/// </summary>
	private int GetRecoveryForLevel(int level)
	{
		var recoveryString = getMetaUnit().GainRecovery;
		if (!string.IsNullOrEmpty(recoveryString))
		{
			var recoveryDivided = recoveryString.Split(new char[] { ';' });

			var recoveryForLevel = 0;
			var foundGoal = false;
			for (var i = 0; i < GameConstant.UNIT_LEVEL_JUMP.Length; ++i)
			{
				if (level < GameConstant.UNIT_LEVEL_JUMP[i])
				{
					foundGoal = true;
					if (i < recoveryDivided.Length)
					{
						var r = recoveryDivided[i];
						recoveryForLevel = Convert.ToInt32(r);
					}
					else
					{
						var r = recoveryDivided[recoveryDivided.Length - 1];
						recoveryForLevel = Convert.ToInt32(r);
					}
					break;
				}
			}
			//Early iteration failed out because level is too high? if true we should use the highest one
			if (!foundGoal)
			{
				var r = recoveryDivided[recoveryDivided.Length - 1];
				recoveryForLevel = Convert.ToInt32(r);
			}

			return recoveryForLevel;
		}
		return 0;
	}
	
	/// <summary>
	/// Same bracket rule as GetRecoveryForLevel, applied to GainAttack.
	/// </summary>
	private int GetAttackForLevel(int level)
	{
		var attackString = getMetaUnit().GainAttack;
		if (!string.IsNullOrEmpty(attackString))
		{
			var attackDivided = attackString.Split(new char[] { ';' });
			var attackForLevel = 0;
			var foundGoal = false;
			for (var i = 0; i < GameConstant.UNIT_LEVEL_JUMP.Length; ++i)
			{
				if (level < GameConstant.UNIT_LEVEL_JUMP[i])
				{
					foundGoal = true;
					if (i < attackDivided.Length)
					{
						var r = attackDivided[i];
						attackForLevel = Convert.ToInt32(r);
					}
					else
					{
						var r = attackDivided[attackDivided.Length - 1];
						attackForLevel = Convert.ToInt32(r);
					}
					break;
				}
			}
			//Early iteration failed out because level is too high? if true we should use the highest one
			if (!foundGoal)
			{
				var r = attackDivided[attackDivided.Length - 1];
				attackForLevel = Convert.ToInt32(r);
			}
			
			return attackForLevel;
		}
		return 0;
	}
	
	/// <summary>
	/// Same bracket rule as GetRecoveryForLevel, applied to GainDefence.
	/// </summary>
	private int GetDefenceForLevel(int level)
	{
		var defenceString = getMetaUnit().GainDefence;
		if (!string.IsNullOrEmpty(defenceString))
		{
			var defenceDivided = defenceString.Split(new char[] { ';' });
			var defenceForLevel = 0;
			var foundGoal = false;
			for (var i = 0; i < GameConstant.UNIT_LEVEL_JUMP.Length; ++i)
			{
				if (level < GameConstant.UNIT_LEVEL_JUMP[i])
				{
					foundGoal = true;
					if (i < defenceDivided.Length)
					{
						var r = defenceDivided[i];
						defenceForLevel = Convert.ToInt32(r);
					}
					else
					{
						var r = defenceDivided[defenceDivided.Length - 1];
						defenceForLevel = Convert.ToInt32(r);
					}
					break;
				}
			}
			//Early iteration failed out because level is too high? if true we should use the highest one
			if (!foundGoal)
			{
				var r = defenceDivided[defenceDivided.Length - 1];
				defenceForLevel = Convert.ToInt32(r);
			}
			
			return defenceForLevel;
		}
		return 0;
	}
	
	/// <summary>
	/// Same bracket rule as GetRecoveryForLevel, applied to GainHP.
	/// </summary>
	private int GetHPForLevel(int level)
	{
		var hpString = getMetaUnit().GainHP;
		if(!string.IsNullOrEmpty(hpString))
		{
			var hpDivided = hpString.Split(new char[] { ';' });
			var hpForLevel = 0;
			var foundGoal = false;
			for(var i = 0; i < GameConstant.UNIT_LEVEL_JUMP.Length; ++i)
			{
				if(level < GameConstant.UNIT_LEVEL_JUMP[i])
				{
					foundGoal = true;
					if(i < hpDivided.Length)
					{
						var r = hpDivided[i];	
						hpForLevel = Convert.ToInt32(r);
					}
					else
					{
						var r = hpDivided[hpDivided.Length - 1];	
						hpForLevel = Convert.ToInt32(r);
					}
					break;
				}
			}
			//Early iteration failed out because level is too high? if true we should use the highest one
			if(!foundGoal) 
			{
				var r = hpDivided[hpDivided.Length - 1];	
				hpForLevel = Convert.ToInt32(r);
			}
			return hpForLevel;
		}
		return 0; 
	}
	#endregion
	#region XP & Level
	/// <summary>
	/// Returns row level - 1, the total GetLevel needed to reach the current level. For example,
	/// level 3 returns row 2. Level 1 or below returns 0.
	/// </summary>
	public uint GetCurrentLevelXP()
	{
		if (level <= 1)
			return 0;

		var unitMeta = getMetaUnit();
		var expMod = unitMeta.ExpMod;
		var levelRow = GameLoader.Instance.MetaDataManager.GetMetaObject(level - 1, ("unit_xp")) as MUnitLevel;
		if (levelRow != null)
		{
			return levelRow.GetXP(expMod);
		}
		
		return 0;
	}
	/// <summary>
	/// Returns 0 when the row is missing.
	/// </summary>
	public uint GetXPForLevel(int level)
	{
		var unitMeta = getMetaUnit();
		var expMod = unitMeta.ExpMod;
		var levelRow = GameLoader.Instance.MetaDataManager.GetMetaObject(level, ("unit_xp")) as MUnitLevel;
		if (levelRow != null)
		{
			return levelRow.GetXP(expMod);
		}
		
		return 0;
	}
	/// <summary>
	/// Same search as GetLevel(int), but it leaves level untouched and returns the matching row's
	/// ID instead of the loop index.
	/// </summary>
	public int GetLevelForXP(uint xp)
	{
		int returnLevel = 0;
		var unitMeta = getMetaUnit();
		var expMod = unitMeta.ExpMod;
		var levelTable = GameUtility.GetMetaManager().GetMetaTable("unit_xp") as MetaTable<MUnitLevel>;
		if (levelTable != null && levelTable.data != null && levelTable.data.Count > 0)
		{
			int maxLevel = unitMeta.MaxLevel;
			for (int idx = 1;  idx <= maxLevel; ++idx) {
				var id = idx.ToString();
				if (levelTable.data.ContainsKey(id))
				{
					MUnitLevel mulv = levelTable.data[id];
					uint _xp = mulv.GetXP(expMod);
					if(xp < _xp)
					{
						returnLevel = (int)mulv.ID;
						break;
					}
				}
			}
			
			if(returnLevel == 0) {
				returnLevel = maxLevel;
			}
		}
		return returnLevel; 
	}
	
	#endregion
	#region Textures & Colors

	public Color GetUnitColor()
	{
		return getMetaUnit().GetUnitColor();
	}

	public Color GetTextColor()
	{
		return getMetaUnit().GetTextColor();
	}

	public Texture GetBigFrameTexture()
	{
		return getMetaUnit().GetBigFrameTexture();
	}

	public Texture GetSmallFrameTexture()
	{
		return getMetaUnit().GetSmallFrameTexture();
	}

	public Texture GetIconThumbnailTexture()
	{
		return getMetaUnit().GetIconThumbnailTexture();
	}

	public Texture GetFullTexture()
	{
		return getMetaUnit().GetFullTexture();
	}

	public GameObject GetFullUnitPrefab()
	{
		return getMetaUnit().GetFullUnitPrefab();
	}

	public Texture GetCircleThumbnail()
	{
		return getMetaUnit().GetCircleThumbnail();
	}
	#endregion

}
