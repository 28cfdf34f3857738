using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// A stack of one evolution material in the player's inventory. itemId is the material's id in the
/// evo_material_list table.
/// </summary>
public class EvolutionItem : Item
{
	public EvolutionItem(uint id, int count) : base(id, count) { }

	public EvolutionItem(Dictionary<string, object> dictionary) : base(dictionary) { }

	/// <summary>
	/// The material's meta row; null when the table has no row for itemId.
	/// </summary>
	public MEvolutionMaterial getEvolutionMaterial()
	{
		return GameLoader.Instance.MetaDataManager.GetMetaObject(itemId, GameConstant.TABLE_EVO_MATERIAL_LIST) as MEvolutionMaterial;
	}
}
