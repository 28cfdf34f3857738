// One enemy of a wave as the data names it: a unit of unit_stats at a level, and the group it came from.
using UnityEngine;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// Read from {"unit_id", "level"} (the entries of a mob or boss group) plus, for an entry that stands
/// for a whole group, "mob_group_id" or "boss_group_id". gi and the file name ("mob_group" or
/// "boss_group") tell which group a wave's enemy was taken from; both are written back by ToDict.
/// </summary>
public class MobUnit : StateObject
{
	public uint unit_id;
	public int level = 1;
	/// <summary>The id of the group (mob_group or boss_group row) this enemy belongs to.</summary>
	public uint gi;
	public uint mobGroupId;
	public uint bossGroupId;

	private string m_groupTable = GameConstant.TABLE_MOB_GROUP;
	private MUnit m_meta;

	public MobUnit() {}

	public MobUnit(Dictionary<string, object> dictionary) : this(new DictionaryExtended(dictionary)) {}

	public MobUnit(DictionaryExtended info) : base(info)
	{
		FromDict(info);
	}

	public override void FromDict(DictionaryExtended info)
	{
		base.FromDict(info);
		unit_id = info.Get<uint>("unit_id");
		level = Mathf.Max(1, info.Get<int>("level"));
		gi = info.Get<uint>("gi");
		mobGroupId = info.Get<uint>("mob_group_id");
		bossGroupId = info.Get<uint>("boss_group_id");
		string table = info.Get<string>("gt");
		if (!string.IsNullOrEmpty(table))
		{
			m_groupTable = table;
		}
	}

	public override Dictionary<string, object> ToDict()
	{
		Dictionary<string, object> result = base.ToDict();
		result.Add("unit_id", unit_id);
		result.Add("level", level);
		result.Add("gi", gi);
		result.Add("gt", m_groupTable);
		if (mobGroupId != 0)
		{
			result.Add("mob_group_id", mobGroupId);
		}
		if (bossGroupId != 0)
		{
			result.Add("boss_group_id", bossGroupId);
		}
		return result;
	}

	public uint mobId
	{
		get { return unit_id; }
	}

	/// <summary>The entry stands for every enemy of mob group mobGroupId.</summary>
	public bool IsMobGroup
	{
		get { return mobGroupId != 0; }
	}

	/// <summary>The entry stands for every enemy of boss group bossGroupId.</summary>
	public bool IsBossGroup
	{
		get { return bossGroupId != 0; }
	}

	/// <summary>Marks the enemy as taken from group id of the given table (boss_group or mob_group).</summary>
	public void SetGroup(uint id, string table)
	{
		gi = id;
		m_groupTable = table;
	}

	/// <summary>The table of the enemy's group: "boss_group" for a boss, else "mob_group".</summary>
	public override string GetFileName()
	{
		return m_groupTable;
	}

	public MUnit getMetaUnit()
	{
		if (m_meta == null)
		{
			m_meta = GameUtility.GetMetaManager().GetMetaObject(unit_id, GameConstant.TABLE_UNITS) as MUnit;
		}
		return m_meta;
	}

	public Texture GetIconThumbnailTexture()
	{
		MUnit meta = getMetaUnit();
		return meta != null ? meta.GetIconThumbnailTexture() : null;
	}
}
