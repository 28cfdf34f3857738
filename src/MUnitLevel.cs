using UnityEngine;
using System;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// One row of the unit_xp table, keyed by unit level: the total experience a unit needs to leave
/// that level on the plain curve (see Unit.GetLevel).
/// </summary>
public class MUnitLevel : MBaseObject {

	public uint xp;

	public MUnitLevel() {
	}

	public override void FromDict(DictionaryExtended info) {
		base.FromDict(info);
		xp = info.Get<uint>("xp");
	}

	public override Dictionary<string, object> ToDict() {
		Dictionary<string, object> dict = base.ToDict();
		dict.Add("xp", xp);
		return dict;
	}

	public override string getTableName() {
		return GameConstant.TABLE_UNIT_XP;
	}

	/// <summary>
	/// The row's experience scaled by a unit's ExpMod percent: xp 1000 at ExpMod 150 gives 1500.
	/// </summary>
	public uint GetXP(int expMod) {
		return (uint)((ulong)xp * (ulong)Math.Max(expMod, 0) / 100);
	}
}
