using System.Collections.Generic;
using EvbeDor;

/**
 * @brief Wave data stores each wave of a gungeon for logging and debugging.
 */
public class WaveData : StateObject
{
	/// <summary>
	/// Only mobUnits is saved and loaded. bossUnits is handled by neither ToDict nor FromDict.
	/// </summary>
	public List<MobUnit> mobUnits;
	public List<MobUnit> bossUnits;
	
	public WaveData() {}
	
	public WaveData(List<MobUnit> units)
	{
		mobUnits = units;
	}
	
	public WaveData (Dictionary<string, object> dictionary) : this (new DictionaryExtended(dictionary)){}
	
	public WaveData (DictionaryExtended info) : base(info)
	{
		FromDict(info);
	}
	
	public override void FromDict (DictionaryExtended info)
	{
		base.FromDict (info);
		
		// Expects an array. Without the key, mobUnits keeps its current value.
		var mobUnitsInfo = info.Get<object[]>("mobUnits");
		if (mobUnitsInfo != null)
		{
			mobUnits = new List<MobUnit>();
			foreach (var d in mobUnitsInfo)
			{
				if (d != null)
				{
					mobUnits.Add(new MobUnit(d as Dictionary<string, object>));
				}
				else
				{
					// Null entries are kept as nulls in both directions so list positions match
					// the saved data.
					mobUnits.Add(null);
				}
			}
		}
	}
	
	public override Dictionary<string, object> ToDict() //All non-standard fields must be converted to standard fields which are supported by .net's serializer
	{
		Dictionary<string, object> result = base.ToDict();
		
		var list = new List<Dictionary<string, object>>();
		
		if (mobUnits != null)
		{
			foreach (var unit in mobUnits)
			{
				if (unit != null)
				{
					list.Add(unit.ToDict());
				}
				else
				{
					list.Add(null);
				}
				
			}
			// The key is omitted when mobUnits is null.
			result.Add("mobUnits", list);
		}
		
		return result;
	}
	
	public override string GetFileName()
	{
		return this.GetType().Name;
	}
}
