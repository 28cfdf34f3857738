using UnityEngine;
using System;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// One row of the unit_stats table: the stats a unit starts with at level 1, its growth per level
/// bracket, its skills, evolution and the art that belongs to its id.
/// </summary>
public class MUnit : MBaseObject {

	/// <summary>
	/// The element stored under "element". The values follow the order GameUtility sorts them in.
	/// </summary>
	public enum enumUnitElement {
		eNoElement = 0,
		eRED,
		eBLUE,
		eGREEN,
		ePURPLE,
		eYELLOW
	}

	public string _nm;
	public int element;
	public int rarity_tier;
	public int max_rarity_tier;
	public int max_level;
	public int cost;
	public int exp_mod;
	// Level 1 stats: HP, attack, recovery and defence.
	public int hm;
	public int am;
	public int rm;
	public int dm;
	// ';'-separated gains, one per UNIT_LEVEL_JUMP bracket (see Unit.GetHPForLevel).
	public string gain_hp;
	public string gain_attack;
	public string gain_recovery;
	public string gain_defence;
	public uint next_evolve;
	public int active;
	public int skill_cooldown;
	public int leader;
	public int unit_size;

	public MUnit() {
	}

	public override void FromDict(DictionaryExtended info) {
		base.FromDict(info);
		_nm = info.Get<string>("_nm");
		element = info.Get<int>("element");
		rarity_tier = info.Get<int>("rarity_tier");
		max_rarity_tier = info.Get<int>("max_rarity_tier");
		max_level = info.Get<int>("max_level");
		cost = info.Get<int>("cost");
		exp_mod = info.Get<int>("exp_mod");
		hm = info.Get<int>("hm");
		am = info.Get<int>("am");
		rm = info.Get<int>("rm");
		dm = info.Get<int>("dm");
		gain_hp = info.Get<string>("gain_hp");
		gain_attack = info.Get<string>("gain_attack");
		gain_recovery = info.Get<string>("gain_recovery");
		gain_defence = info.Get<string>("gain_defence");
		next_evolve = info.Get<uint>("next_evolve");
		active = info.Get<int>("active");
		skill_cooldown = info.Get<int>("skill_cooldown");
		leader = info.Get<int>("leader");
		unit_size = info.Get<int>("unit_size");
	}

	public override Dictionary<string, object> ToDict() {
		Dictionary<string, object> dict = base.ToDict();
		dict.Add("_nm", _nm);
		dict.Add("element", element);
		dict.Add("rarity_tier", rarity_tier);
		dict.Add("max_rarity_tier", max_rarity_tier);
		dict.Add("max_level", max_level);
		dict.Add("cost", cost);
		dict.Add("exp_mod", exp_mod);
		dict.Add("hm", hm);
		dict.Add("am", am);
		dict.Add("rm", rm);
		dict.Add("dm", dm);
		dict.Add("gain_hp", gain_hp);
		dict.Add("gain_attack", gain_attack);
		dict.Add("gain_recovery", gain_recovery);
		dict.Add("gain_defence", gain_defence);
		dict.Add("next_evolve", next_evolve);
		dict.Add("active", active);
		dict.Add("skill_cooldown", skill_cooldown);
		dict.Add("leader", leader);
		dict.Add("unit_size", unit_size);
		return dict;
	}

	public override string getTableName() {
		return GameConstant.TABLE_UNITS;
	}

	public string UnitName { get { return _nm; } }
	public enumUnitElement UnitElement { get { return (enumUnitElement)element; } }
	public int RarityTier { get { return rarity_tier; } }
	public int MaxRarityTier { get { return max_rarity_tier; } }
	public int MaxLevel { get { return max_level; } }
	public int Cost { get { return cost; } }
	/// <summary>Percent applied to the unit_xp rows; 100 is the plain curve.</summary>
	public int ExpMod { get { return exp_mod; } }
	public int MinHP { get { return hm; } }
	public int MinAttack { get { return am; } }
	public int MinRecovery { get { return rm; } }
	public string GainHP { get { return gain_hp; } }
	public string GainAttack { get { return gain_attack; } }
	public string GainRecovery { get { return gain_recovery; } }
	public string GainDefence { get { return gain_defence; } }
	/// <summary>The unit id this one evolves into; 0 when it cannot evolve.</summary>
	public uint NextEvolve { get { return next_evolve; } }
	public int Active { get { return active; } }
	public int SkillCooldown { get { return skill_cooldown; } }
	public int UnitSize { get { return unit_size; } }

	/// <summary>The active skill row, or null when the unit has none.</summary>
	public MUnitMasterSkill GetActiveSkill() {
		return GetSkill(active);
	}

	public MUnitMasterSkill GetLeaderSkill() {
		return GetSkill(leader);
	}

	private MUnitMasterSkill GetSkill(int id) {
		if (id <= 0) {
			return null;
		}
		return GameUtility.GetMetaManager().GetMetaObject(id, GameConstant.TABLE_UNIT_MASTER_SKILLS) as MUnitMasterSkill;
	}

	/// <summary>The squad frame colour of the element (blue for no element).</summary>
	public Color GetUnitColor() {
		switch (UnitElement) {
		case enumUnitElement.eRED:		return new Color(0.88235f, 0f, 0f);
		case enumUnitElement.eGREEN:	return new Color(0.098039f, 0.784313f, 0.588235f);
		case enumUnitElement.ePURPLE:	return new Color(0.5098f, 0f, 1f);
		case enumUnitElement.eYELLOW:	return new Color(1f, 0.8235f, 0f);
		default:						return new Color(0f, 0.2196f, 0.8196f);
		}
	}

	/// <summary>The colour a unit name is written in (the NGUI tags of the starter popup).</summary>
	public Color GetTextColor() {
		switch (UnitElement) {
		case enumUnitElement.eRED:		return new Color(0.863f, 0.078f, 0.235f);
		case enumUnitElement.eGREEN:	return new Color(0f, 1f, 0f);
		case enumUnitElement.eBLUE:		return new Color(0f, 0.749f, 1f);
		case enumUnitElement.ePURPLE:	return new Color(0.576f, 0.439f, 0.859f);
		case enumUnitElement.eYELLOW:	return new Color(1f, 0.843f, 0f);
		default:						return Color.white;
		}
	}

	private string ElementName() {
		switch (UnitElement) {
		case enumUnitElement.eRED:		return "red";
		case enumUnitElement.eGREEN:	return "green";
		case enumUnitElement.ePURPLE:	return "purple";
		case enumUnitElement.eYELLOW:	return "yellow";
		default:						return "blue";
		}
	}

	public Texture GetSmallFrameTexture() {
		return Resources.Load(BH6Constants.BH6_UNIT_FRAME_DIRECTORY + "avatar_frame_" + ElementName(), typeof(Texture)) as Texture;
	}

	public Texture GetBigFrameTexture() {
		return Resources.Load(BH6Constants.BH6_UNIT_FRAME_DIRECTORY + "unit_frame_" + ElementName(), typeof(Texture)) as Texture;
	}

	/// <summary>
	/// Art comes from the unit's loaded bundle (UnitAssetService) when it is there, else from
	/// Resources under the id padded to four digits, e.g. Textures/UnitThumbNails/0061.
	/// </summary>
	private UnityEngine.Object LoadAsset(UnitBundleLoader.UNIT_ASSET_TYPE type, string path, Type resType) {
		UnityEngine.Object asset = Service.Get<UnitAssetService>().getAsset(ID, type);
		if (asset == null) {
			asset = Resources.Load(path + ID.ToString("D4"), resType);
		}
		return asset;
	}

	public Texture GetIconThumbnailTexture() {
		return LoadAsset(UnitBundleLoader.UNIT_ASSET_TYPE.THUMB, BH6Constants.BH6_UNIT_THUMBNAILS_DIRECTORY, typeof(Texture)) as Texture;
	}

	public Texture GetCircleThumbnail() {
		return LoadAsset(UnitBundleLoader.UNIT_ASSET_TYPE.CIRCLE, BH6Constants.BH6_UNIT_THUMBNAILS_DIRECTORY + UnitBundleLoader.CIRCLE, typeof(Texture)) as Texture;
	}

	public Texture GetFullTexture() {
		return Resources.Load(BH6Constants.BH6_UNIT_FULL_DIRECTORY + ID.ToString("D4"), typeof(Texture)) as Texture;
	}

	public GameObject GetFullUnitPrefab() {
		return LoadAsset(UnitBundleLoader.UNIT_ASSET_TYPE.PREFAB, BH6Constants.BH6_UNIT_PREFAB_DIRECTORY, typeof(GameObject)) as GameObject;
	}
}
