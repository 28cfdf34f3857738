using UnityEngine;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// One row of the boss_group table: the enemies of a level's last wave, in the form of a mob
/// group.
/// </summary>
public class MBossGroup : MMobGroup {

	public MBossGroup() {
	}

	public override string getTableName() {
		return GameConstant.TABLE_BOSS_GROUP;
	}
}
