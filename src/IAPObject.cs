/*
 * Holds one purchasable product record read from a keyed dictionary. ToDict writes it back under
 * the same seven keys, so the record round-trips.
 */
using System;
using System.Collections.Generic;
using EvbeDor;

public class IAPObject
{
	public IAPObject()
	{
	}
	public IAPObject(Dictionary<string,object> dictionary) : this(new DictionaryExtended(dictionary))
	{
	}
	public IAPObject(DictionaryExtended info)
	{
		// The id goes through Convert.ToUInt32, so a boxed number of another integer type, or a
		// numeric string, is accepted. A negative value throws.
		this._id = Convert.ToUInt32(info.Get<object>("_id"));
		this._nm = info.Get<string>("_nm");
		this._p = info.Get<string>("_p");
		this._a = info.Get<int>("_a");
		this._pid_ios = info.Get<string>("_pid_ios");
		this._pid_gp = info.Get<string>("_pid_gp");
		this._pid_a = info.Get<string>("_pid_a");
	}
	public uint ID {get{return this._id;}}
	public uint _id;
	public string Name {get{return this._nm;}}
	public string _nm;
	public string Price {get{return this._p;}}
	public string _p;
	public int Amount {get{return this._a;}}
	public int _a;

	/// <summary>
	/// ProductID exposes only _pid_ios. The other two ids are reachable only through their public
	/// fields.
	/// </summary>
	public string ProductID {get{return this._pid_ios;}}
	public string _pid_ios;
	public string _pid_gp;
	public string _pid_a;

	public Dictionary<string, object> ToDict()
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("_id", this._id);
		dictionary.Add("_nm", this._nm);
		dictionary.Add("_p", this._p);
		dictionary.Add("_a", this._a);
		dictionary.Add("_pid_ios", this._pid_ios);
		dictionary.Add("_pid_gp", this._pid_gp);
		dictionary.Add("_pid_a", this._pid_a);
		return dictionary;
	}
	public string GetFileName()
	{
		return "Gacha";
	}
}
