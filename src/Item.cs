using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// A stack of one kind of item that the player or a unit holds: the item's meta id (itemId) and how
/// many (amount). ID is the stack's unique id in the player's state. Saved as {"ID", "item_id",
/// "amount"}.
/// </summary>
public class Item : StateObject
{
	public uint itemId;
	public int amount;

	public Item()
	{
	}

	public Item(uint id, int count)
	{
		itemId = id;
		amount = count;
	}

	public Item(Dictionary<string, object> dictionary) : this(new DictionaryExtended(dictionary)) { }

	public Item(DictionaryExtended info) : base(info)
	{
		itemId = info.Get<uint>("item_id");
		amount = info.Get<int>("amount");
	}

	public override Dictionary<string, object> ToDict()
	{
		Dictionary<string, object> result = base.ToDict();
		result.Add("item_id", itemId);
		result.Add("amount", amount);
		return result;
	}
}
