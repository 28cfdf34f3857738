using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using EvbeDor;
using GameParameters;

/// <summary>
/// The game's player: currencies, energy, units and squads, friends, inventory, quest progress,
/// mission log, tutorial flags and inbox records. It is built from the saved dictionary (or from
/// nothing, for a new player) and ToDict gives that dictionary back, key for key. Every change that
/// must be kept sets IsDirty, and GameStateManager then saves.
/// </summary>
public class GamePlayer : Player
{
	public const int FORMATION_COUNT = 5;
	public const int INITIAL_UNIT_INVENTORY_CAPACITY = 50;
	public const int DEFAULT_MAX_ENERGY = 20;
	public const int DEFAULT_MAX_BATTLE_ENERGY = 5;
	/// <summary>
	/// Seconds in which one point of energy refills; the HUD counts it down.
	/// </summary>
	public const double ENERGY_FILL_TIME = 300.0;

	#region members
	public int premium_currency;
	public int social_currency;
	public int hero_power;
	/// <summary>
	/// Soft currencies by key; coins are GameConstant.KEY_RESOURCE_COINS ("resource1").
	/// </summary>
	public Dictionary<string, int> resources;
	public bool paidUser;

	/// <summary>
	/// The units owned, by the decimal string of their ID.
	/// </summary>
	public Dictionary<string, Unit> units;
	/// <summary>
	/// FORMATION_COUNT squads of unit IDs, 0 for an empty slot; the first slot is the leader.
	/// </summary>
	public List<List<int>> formations;
	public int curr_formation_id;
	public int unit_inventory_capacity_purchased;
	public int friend_capacity_purchased;

	/// <summary>
	/// Quest map progress, and the stars earned per level ID.
	/// </summary>
	public ParentZone zone;
	public Dictionary<uint, QuestReward> rewards;
	/// <summary>
	/// The battle being played or just finished; not saved.
	/// </summary>
	public BattleData battleData;
	public int event_mission_id;
	public int event_type;

	public Dictionary<int, MissionLogStatus> missionLogDict;

	/// <summary>
	/// Tutorial battle nodes finished, one bit per node (0 before the first battle).
	/// </summary>
	public int tutorialStep;
	/// <summary>
	/// The TutorialService.TUTORIALSTEP reached.
	/// </summary>
	public int um_tutorialStep;
	/// <summary>
	/// The ID of the unit that the tutorial hands over (TutorialService.YellowID).
	/// </summary>
	public int starterUnitId;
	public uint tutorialGachaUnitID;
	public bool hasCompletedGachaTutorial;
	public int gacha_seq;
	public bool has_dlc;

	/// <summary>
	/// Server clock minus device clock, in seconds.
	/// </summary>
	public double server_time_difference;

	/// <summary>
	/// Inbox messages read or claimed, by message ID: 1 when done here, 2 once the server has it.
	/// The lists hold the IDs still to report to the server; they are not saved.
	/// </summary>
	public Dictionary<int, int> inboxBroadcastReadDictionary;
	public Dictionary<int, int> inboxBroadcastClaimedDictionary;
	public Dictionary<int, int> inboxPlayerReadDictionary;
	public Dictionary<int, int> inboxPlayerClaimedDictionary;
	public List<int> inboxBroadcastReadServerUpdateList = new List<int>();
	public List<int> inboxBroadcastClaimedServerUpdateList = new List<int>();
	public List<int> inboxPlayerReadServerUpdateList = new List<int>();
	public List<int> inboxPlayerClaimedServerUpdateList = new List<int>();

	/// <summary>
	/// Raised when the energy amount changes: refilled with time, restored or spent.
	/// </summary>
	public event Action<GamePlayer> OnEnergyAmountChanged;

	private RefillingResource m_energy;
	private RefillingResource m_battleEnergy;
	private List<SocialPlayer> m_friends;
	private List<SocialPlayer> m_friendRequests;
	private Dictionary<string, EvolutionItem> m_evolutionItems;
	private Dictionary<string, Item> m_items;
	private Dictionary<int, int> m_unitKnowledge;
	private uint m_lastUniqueID;
	#endregion

	#region save
	public GamePlayer() : this((Dictionary<string, object>)null) { }

	/// <summary>
	/// A missing key gives that part's starting value: level 1, full energy, no units, empty squads.
	/// </summary>
	public GamePlayer(Dictionary<string, object> dictionary) : this(new DictionaryExtended(dictionary)) { }

	private GamePlayer(DictionaryExtended info) : base(info)
	{
		double now = EvbeDorUtilities.GetCurrentTime();
		premium_currency = info.Get<int>("premium_currency");
		social_currency = info.Get<int>("social_currency");
		hero_power = info.Get<int>("hero_power");
		resources = new Dictionary<string, int>();
		foreach (KeyValuePair<string, object> kvp in ReadDict(info, "resources"))
		{
			resources[kvp.Key] = Convert.ToInt32(kvp.Value);
		}
		if (!resources.ContainsKey(GameConstant.KEY_RESOURCE_COINS))
		{
			resources[GameConstant.KEY_RESOURCE_COINS] = 0;
		}
		paidUser = info.Get<bool>("paidUser");
		m_energy = new RefillingResource(info.Get<Dictionary<string, object>>(GameConstant.KEY_ENERGY), DEFAULT_MAX_ENERGY, now);
		m_battleEnergy = new RefillingResource(info.Get<Dictionary<string, object>>(GameConstant.KEY_BATTLE_ENERGY), DEFAULT_MAX_BATTLE_ENERGY, now);

		m_lastUniqueID = info.Get<uint>("unique_id");
		units = new Dictionary<string, Unit>();
		foreach (KeyValuePair<string, object> kvp in ReadDict(info, "units"))
		{
			Unit unit = new Unit(kvp.Value as Dictionary<string, object>);
			units[unit.ID.ToString()] = unit;
			m_lastUniqueID = Math.Max(m_lastUniqueID, unit.ID);
		}
		formations = new List<List<int>>();
		foreach (object formation in ReadList(info, "formations"))
		{
			List<int> ids = new List<int>();
			foreach (object id in (IEnumerable)formation)
			{
				ids.Add(Convert.ToInt32(id));
			}
			formations.Add(ids);
		}
		while (formations.Count < FORMATION_COUNT)
		{
			formations.Add(new List<int>(new int[BH6Constants.FORMATION_SIZE]));
		}
		curr_formation_id = Mathf.Clamp(info.Get<int>("curr_formation_id"), 0, formations.Count - 1);
		unit_inventory_capacity_purchased = info.Get<int>("unit_inventory_capacity_purchased");
		friend_capacity_purchased = info.Get<int>("friend_capacity_purchased");
		m_unitKnowledge = ReadIntMap(info, "unit_knowledge");

		m_friends = ReadPlayers(info, "friends");
		m_friendRequests = ReadPlayers(info, "friend_requests");

		m_evolutionItems = new Dictionary<string, EvolutionItem>();
		foreach (KeyValuePair<string, object> kvp in ReadDict(info, "evolution_items"))
		{
			EvolutionItem item = new EvolutionItem(kvp.Value as Dictionary<string, object>);
			m_evolutionItems[item.itemId.ToString()] = item;
			m_lastUniqueID = Math.Max(m_lastUniqueID, item.ID);
		}
		m_items = new Dictionary<string, Item>();
		foreach (KeyValuePair<string, object> kvp in ReadDict(info, "items"))
		{
			Item item = new Item(kvp.Value as Dictionary<string, object>);
			m_items[item.itemId.ToString()] = item;
			m_lastUniqueID = Math.Max(m_lastUniqueID, item.ID);
		}

		zone = new ParentZone(info.Get<Dictionary<string, object>>("zone"));
		rewards = new Dictionary<uint, QuestReward>();
		foreach (KeyValuePair<string, object> kvp in ReadDict(info, "rewards"))
		{
			rewards[Convert.ToUInt32(kvp.Key)] = new QuestReward(kvp.Value as Dictionary<string, object>);
		}
		event_mission_id = info.Get<int>("event_mission_id");
		event_type = info.Get<int>("event_type");
		missionLogDict = new Dictionary<int, MissionLogStatus>();
		foreach (KeyValuePair<int, int> kvp in ReadIntMap(info, "mission_log"))
		{
			missionLogDict[kvp.Key] = (MissionLogStatus)kvp.Value;
		}

		tutorialStep = info.Get<int>("tutorialStep");
		um_tutorialStep = info.Get<int>("um_tutorialStep");
		starterUnitId = info.Get<int>("starterUnitId");
		tutorialGachaUnitID = info.Get<uint>("tutorialGachaUnitID");
		hasCompletedGachaTutorial = info.Get<bool>("hasCompletedGachaTutorial");
		gacha_seq = info.Get<int>("gacha_seq");
		has_dlc = info.Get<bool>("has_dlc");
		server_time_difference = info.Get<double>("server_time_difference");

		inboxBroadcastReadDictionary = ReadIntMap(info, "inbox_broadcast_read");
		inboxBroadcastClaimedDictionary = ReadIntMap(info, "inbox_broadcast_claimed");
		inboxPlayerReadDictionary = ReadIntMap(info, "inbox_player_read");
		inboxPlayerClaimedDictionary = ReadIntMap(info, "inbox_player_claimed");
	}

	public override Dictionary<string, object> ToDict()
	{
		Dictionary<string, object> result = base.ToDict();
		result.Add("premium_currency", premium_currency);
		result.Add("social_currency", social_currency);
		result.Add("hero_power", hero_power);
		Dictionary<string, object> resourceDict = new Dictionary<string, object>();
		foreach (KeyValuePair<string, int> kvp in resources)
		{
			resourceDict.Add(kvp.Key, kvp.Value);
		}
		result.Add("resources", resourceDict);
		result.Add("paidUser", paidUser);
		result.Add(GameConstant.KEY_ENERGY, m_energy.ToDict());
		result.Add(GameConstant.KEY_BATTLE_ENERGY, m_battleEnergy.ToDict());

		result.Add("unique_id", m_lastUniqueID);
		Dictionary<string, object> unitDict = new Dictionary<string, object>();
		foreach (KeyValuePair<string, Unit> kvp in units)
		{
			unitDict.Add(kvp.Key, kvp.Value.ToDict());
		}
		result.Add("units", unitDict);
		List<object> formationList = new List<object>();
		foreach (List<int> formation in formations)
		{
			formationList.Add(new List<int>(formation));
		}
		result.Add("formations", formationList);
		result.Add("curr_formation_id", curr_formation_id);
		result.Add("unit_inventory_capacity_purchased", unit_inventory_capacity_purchased);
		result.Add("friend_capacity_purchased", friend_capacity_purchased);
		result.Add("unit_knowledge", WriteIntMap(m_unitKnowledge));

		result.Add("friends", WritePlayers(m_friends));
		result.Add("friend_requests", WritePlayers(m_friendRequests));

		Dictionary<string, object> evolutionDict = new Dictionary<string, object>();
		foreach (KeyValuePair<string, EvolutionItem> kvp in m_evolutionItems)
		{
			evolutionDict.Add(kvp.Key, kvp.Value.ToDict());
		}
		result.Add("evolution_items", evolutionDict);
		Dictionary<string, object> itemDict = new Dictionary<string, object>();
		foreach (KeyValuePair<string, Item> kvp in m_items)
		{
			itemDict.Add(kvp.Key, kvp.Value.ToDict());
		}
		result.Add("items", itemDict);

		result.Add("zone", zone.ToDict());
		Dictionary<string, object> rewardDict = new Dictionary<string, object>();
		foreach (KeyValuePair<uint, QuestReward> kvp in rewards)
		{
			rewardDict.Add(kvp.Key.ToString(), kvp.Value.ToDict());
		}
		result.Add("rewards", rewardDict);
		result.Add("event_mission_id", event_mission_id);
		result.Add("event_type", event_type);
		Dictionary<int, int> missionLog = new Dictionary<int, int>();
		foreach (KeyValuePair<int, MissionLogStatus> kvp in missionLogDict)
		{
			missionLog.Add(kvp.Key, (int)kvp.Value);
		}
		result.Add("mission_log", WriteIntMap(missionLog));

		result.Add("tutorialStep", tutorialStep);
		result.Add("um_tutorialStep", um_tutorialStep);
		result.Add("starterUnitId", starterUnitId);
		result.Add("tutorialGachaUnitID", tutorialGachaUnitID);
		result.Add("hasCompletedGachaTutorial", hasCompletedGachaTutorial);
		result.Add("gacha_seq", gacha_seq);
		result.Add("has_dlc", has_dlc);
		result.Add("server_time_difference", server_time_difference);

		result.Add("inbox_broadcast_read", WriteIntMap(inboxBroadcastReadDictionary));
		result.Add("inbox_broadcast_claimed", WriteIntMap(inboxBroadcastClaimedDictionary));
		result.Add("inbox_player_read", WriteIntMap(inboxPlayerReadDictionary));
		result.Add("inbox_player_claimed", WriteIntMap(inboxPlayerClaimedDictionary));
		return result;
	}

	private static Dictionary<string, object> ReadDict(DictionaryExtended info, string key)
	{
		Dictionary<string, object> dict = info.Get<Dictionary<string, object>>(key);
		return dict != null ? dict : new Dictionary<string, object>();
	}

	private static object[] ReadList(DictionaryExtended info, string key)
	{
		object[] list = info.Get<object[]>(key);
		return list != null ? list : new object[0];
	}

	private static List<SocialPlayer> ReadPlayers(DictionaryExtended info, string key)
	{
		List<SocialPlayer> players = new List<SocialPlayer>();
		foreach (object player in ReadList(info, key))
		{
			players.Add(new SocialPlayer(player as Dictionary<string, object>));
		}
		return players;
	}

	private static List<object> WritePlayers(List<SocialPlayer> players)
	{
		List<object> list = new List<object>();
		foreach (SocialPlayer player in players)
		{
			list.Add(player.ToDict());
		}
		return list;
	}

	/// <summary>
	/// A JSON object of numbers by decimal key, such as {"12": 2}.
	/// </summary>
	private static Dictionary<int, int> ReadIntMap(DictionaryExtended info, string key)
	{
		Dictionary<int, int> map = new Dictionary<int, int>();
		foreach (KeyValuePair<string, object> kvp in ReadDict(info, key))
		{
			map[Convert.ToInt32(kvp.Key)] = Convert.ToInt32(kvp.Value);
		}
		return map;
	}

	private static Dictionary<string, object> WriteIntMap(Dictionary<int, int> map)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		foreach (KeyValuePair<int, int> kvp in map)
		{
			dict.Add(kvp.Key.ToString(), kvp.Value);
		}
		return dict;
	}
	#endregion

	#region currencies
	public int GetCoins()
	{
		return resources[GameConstant.KEY_RESOURCE_COINS];
	}

	public void AddCoins(uint amount)
	{
		resources[GameConstant.KEY_RESOURCE_COINS] = GetCoins() + (int)amount;
		IsDirty = true;
	}

	/// <summary>
	/// Takes nothing and returns false when the player holds fewer coins.
	/// </summary>
	public bool DeductCoins(uint amount)
	{
		if (GetCoins() < amount)
		{
			return false;
		}
		resources[GameConstant.KEY_RESOURCE_COINS] = GetCoins() - (int)amount;
		IsDirty = true;
		return true;
	}

	public bool isEnoughPremiumCurrency(int amount)
	{
		return premium_currency >= amount;
	}

	public void AddPremiumCurrency(int amount)
	{
		premium_currency += amount;
		IsDirty = true;
	}

	/// <summary>
	/// Takes nothing and returns false when the player holds less.
	/// </summary>
	public bool DeductPremiumCurrency(int amount)
	{
		if (!isEnoughPremiumCurrency(amount))
		{
			return false;
		}
		premium_currency -= amount;
		IsDirty = true;
		return true;
	}

	public bool isEnoughSocialCurrency(int amount)
	{
		return social_currency >= amount;
	}

	public void AddSocialCurrency(long amount)
	{
		social_currency += (int)amount;
		IsDirty = true;
	}

	public void AddHeroPower(int amount)
	{
		hero_power += amount;
		IsDirty = true;
	}
	#endregion

	#region energy
	/// <summary>
	/// The energy now, after adding what has refilled since the last count.
	/// </summary>
	public int GetEnergy()
	{
		if (m_energy.Update(EvbeDorUtilities.GetCurrentTime()))
		{
			EnergyChanged();
		}
		return m_energy.amount;
	}

	public int GetMaxEnergy()
	{
		return m_energy.max;
	}

	public double GetEnergyFillTime()
	{
		return m_energy.fill_time;
	}

	/// <summary>
	/// The time (Unix seconds) from which the next point is counted.
	/// </summary>
	public double GetEnergyLastSaveTime()
	{
		return m_energy.last_save_time;
	}

	public void RefillEnergyToMax()
	{
		m_energy.Refill(EvbeDorUtilities.GetCurrentTime());
		IsDirty = true;
		EnergyChanged();
	}

	public void AddEnergy(int amount)
	{
		GetEnergy();
		m_energy.amount += amount;
		IsDirty = true;
		EnergyChanged();
	}

	/// <summary>
	/// Spends energy on a level; refused, with nothing spent, when there is not enough.
	/// </summary>
	public bool DeductEnergy(int amount)
	{
		if (GetEnergy() < amount)
		{
			return false;
		}
		m_energy.amount -= amount;
		IsDirty = true;
		EnergyChanged();
		return true;
	}

	private void EnergyChanged()
	{
		if (OnEnergyAmountChanged != null)
		{
			OnEnergyAmountChanged(this);
		}
	}

	/// <summary>
	/// Energy of a kind that refills by one point every fill_time seconds counted from
	/// last_save_time, up to max; an amount above max (a reward) stays until spent. Saved as
	/// {"amount", "max", "fill_time", "last_save_time"}.
	/// </summary>
	private class RefillingResource
	{
		public int amount;
		public int max;
		public double fill_time;
		public double last_save_time;

		public RefillingResource(Dictionary<string, object> dictionary, int defaultMax, double now)
		{
			DictionaryExtended info = new DictionaryExtended(dictionary);
			amount = dictionary != null ? info.Get<int>("amount") : defaultMax;
			max = dictionary != null ? info.Get<int>("max") : defaultMax;
			fill_time = info.Get<double>("fill_time");
			if (fill_time <= 0)
			{
				fill_time = ENERGY_FILL_TIME;
			}
			last_save_time = dictionary != null ? info.Get<double>("last_save_time") : now;
		}

		/// <summary>
		/// Adds the points refilled up to now and moves last_save_time on by their time; while full
		/// it follows now, so spending starts a fresh count. Returns whether amount changed.
		/// </summary>
		public bool Update(double now)
		{
			if (amount >= max || now < last_save_time)
			{
				last_save_time = now;
				return false;
			}
			int points = (int)((now - last_save_time) / fill_time);
			if (points <= 0)
			{
				return false;
			}
			amount = Math.Min(max, amount + points);
			last_save_time = amount >= max ? now : last_save_time + points * fill_time;
			return true;
		}

		public void Refill(double now)
		{
			amount = Math.Max(amount, max);
			last_save_time = now;
		}

		public Dictionary<string, object> ToDict()
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			result.Add("amount", amount);
			result.Add("max", max);
			result.Add("fill_time", fill_time);
			result.Add("last_save_time", last_save_time);
			return result;
		}
	}
	#endregion

	#region level
	/// <summary>
	/// The player_xp row for a player level: experience to the next level and squad cost cap.
	/// </summary>
	public MPlayerLevel getMetaPlayerLevel(int playerLevel)
	{
		return GameLoader.Instance.MetaDataManager.GetMetaObject(playerLevel, GameConstant.TABLE_PLAYER_XP) as MPlayerLevel;
	}

	/// <summary>
	/// The squad cost allowed at the player's level; 0 without its player_xp row.
	/// </summary>
	public int team_capacity_cap
	{
		get
		{
			MPlayerLevel meta = getMetaPlayerLevel(level);
			return meta != null ? meta.team_capacity_cap : 0;
		}
	}
	#endregion

	#region units
	/// <summary>
	/// A new ID, unique among the objects the player owns (units, items).
	/// </summary>
	public uint GetUniqueID
	{
		get { return ++m_lastUniqueID; }
	}

	public Dictionary<string, Unit> GetAllUnits()
	{
		return units;
	}

	/// <summary>
	/// The owned unit with this ID; null when none.
	/// </summary>
	public Unit GetUnit(uint id)
	{
		Unit unit;
		units.TryGetValue(id.ToString(), out unit);
		return unit;
	}

	/// <summary>
	/// Adds a new level 1 unit of the unit_stats row unitID, with a new ID, and records it as
	/// possessed. Units may exceed the inventory capacity; battles are refused until some go.
	/// </summary>
	public Unit AddUnit(uint unitID, bool isLocked = false)
	{
		Unit unit = new Unit(unitID);
		unit.ID = GetUniqueID;
		unit.is_locked = isLocked;
		unit.isNew = true;
		units.Add(unit.ID.ToString(), unit);
		SetPlayerUnitKnowledge(unitID, UnitKnowledgeType.Possess);
		IsDirty = true;
		return unit;
	}

	/// <summary>
	/// Removes the unit with this unit's ID (sold or used up). Refuses, returning false, a unit not
	/// owned, a locked one, or one in any squad.
	/// </summary>
	public bool RemoveUnit(Unit unit)
	{
		if (unit == null || unit.is_locked || !units.ContainsKey(unit.ID.ToString()))
		{
			return false;
		}
		foreach (List<int> formation in formations)
		{
			if (formation.Contains((int)unit.ID))
			{
				return false;
			}
		}
		units.Remove(unit.ID.ToString());
		IsDirty = true;
		return true;
	}

	public int GetTotalUnitInventoryCapacityCap()
	{
		return INITIAL_UNIT_INVENTORY_CAPACITY + unit_inventory_capacity_purchased;
	}

	/// <summary>
	/// The units of squad index in slot order, null for an empty slot or a unit no longer owned;
	/// null for an index with no squad. The list is a new one each call.
	/// </summary>
	public List<Unit> GetActiveFormation(int index)
	{
		if (index < 0 || index >= formations.Count)
		{
			return null;
		}
		List<Unit> squad = new List<Unit>();
		foreach (int id in formations[index])
		{
			squad.Add(id > 0 ? GetUnit((uint)id) : null);
		}
		return squad;
	}

	public List<Unit> GetSelectedFormation()
	{
		return GetActiveFormation(curr_formation_id);
	}

	/// <summary>
	/// The summed cost (unit_stats Cost) of the units in the selected squad.
	/// </summary>
	public int GetSelectedFormationCost()
	{
		int cost = 0;
		foreach (Unit unit in GetSelectedFormation())
		{
			if (unit != null)
			{
				cost += unit.getMetaUnit().Cost;
			}
		}
		return cost;
	}

	/// <summary>
	/// Sets squad index to a copy of the unit IDs; save marks the state for saving.
	/// </summary>
	public void ChangeFormation(int index, List<int> unitIDs, bool save = false)
	{
		if (index < 0 || unitIDs == null)
		{
			return;
		}
		while (formations.Count <= index)
		{
			formations.Add(new List<int>(new int[BH6Constants.FORMATION_SIZE]));
		}
		formations[index] = new List<int>(unitIDs);
		if (save)
		{
			IsDirty = true;
		}
	}

	/// <summary>
	/// Selects squad index; an index with no squad is ignored. save marks the state for saving.
	/// </summary>
	public void ChangeCurrentFormationIndex(int index, bool save = false)
	{
		if (index < 0 || index >= formations.Count)
		{
			return;
		}
		curr_formation_id = index;
		if (save)
		{
			IsDirty = true;
		}
	}

	/// <summary>
	/// What the player knows of a unit_stats row, for the codex; Undiscovered until recorded.
	/// </summary>
	public UnitKnowledgeType GetPlayerUnitKnowledge(uint unitID)
	{
		int knowledge;
		if (m_unitKnowledge.TryGetValue((int)unitID, out knowledge))
		{
			return (UnitKnowledgeType)knowledge;
		}
		return UnitKnowledgeType.Undiscovered;
	}

	/// <summary>
	/// Records what the player knows of a unit; once possessed, a unit stays so. save marks the
	/// state for saving.
	/// </summary>
	public void SetPlayerUnitKnowledge(uint unitID, UnitKnowledgeType knowledge, bool save = false)
	{
		if (knowledge != UnitKnowledgeType.Possess && GetPlayerUnitKnowledge(unitID) == UnitKnowledgeType.Possess)
		{
			return;
		}
		m_unitKnowledge[(int)unitID] = (int)knowledge;
		if (save)
		{
			IsDirty = true;
		}
	}
	#endregion

	#region items
	/// <summary>
	/// The stack of evolution material materialID; null when the player has none.
	/// </summary>
	public EvolutionItem GetEvolutionItemFromInventory(uint materialID)
	{
		EvolutionItem item;
		m_evolutionItems.TryGetValue(materialID.ToString(), out item);
		return item;
	}

	public void AddEvolutionItem(uint materialID, int amount)
	{
		EvolutionItem item = GetEvolutionItemFromInventory(materialID);
		if (item == null)
		{
			item = new EvolutionItem(materialID, 0);
			item.ID = GetUniqueID;
			m_evolutionItems.Add(materialID.ToString(), item);
		}
		item.amount += amount;
		IsDirty = true;
	}

	/// <summary>
	/// Takes amount of the material; a stack used up is removed. Takes nothing and returns false
	/// when the player holds fewer.
	/// </summary>
	public bool DeductEvolutionItem(uint materialID, int amount)
	{
		EvolutionItem item = GetEvolutionItemFromInventory(materialID);
		if (item == null || item.amount < amount)
		{
			return false;
		}
		item.amount -= amount;
		if (item.amount <= 0)
		{
			m_evolutionItems.Remove(materialID.ToString());
		}
		IsDirty = true;
		return true;
	}

	/// <summary>
	/// Adds amount of item itemID to the player's inventory and returns its stack.
	/// </summary>
	public Item AddItem(uint itemID, int amount)
	{
		Item item;
		if (!m_items.TryGetValue(itemID.ToString(), out item))
		{
			item = new Item(itemID, 0);
			item.ID = GetUniqueID;
			m_items.Add(itemID.ToString(), item);
		}
		item.amount += amount;
		IsDirty = true;
		return item;
	}
	#endregion

	#region friends
	public List<SocialPlayer> getFriends()
	{
		return m_friends;
	}

	public List<SocialPlayer> getFriendRequests()
	{
		return m_friendRequests;
	}

	public int GetFriendCount()
	{
		return m_friends.Count;
	}

	public int GetTotalFriendCapacityCap()
	{
		return (int)BH6Constants.INITIAL_FRIEND_LIMIT + friend_capacity_purchased;
	}

	public bool HasCapacityForNewFriend()
	{
		return GetFriendCount() < GetTotalFriendCapacityCap();
	}

	public bool IsFriend(string playerKey)
	{
		return FindPlayer(m_friends, playerKey) != null;
	}

	/// <summary>
	/// Makes the player a friend, here and on the server, and drops any request from them.
	/// Returns false for no player key, an existing friend or a full friend list.
	/// </summary>
	public bool AddFriend(SocialPlayer player)
	{
		if (player == null || string.IsNullOrEmpty(player.player_key) || IsFriend(player.player_key) || !HasCapacityForNewFriend())
		{
			return false;
		}
		SocialPlayer request = FindPlayer(m_friendRequests, player.player_key);
		if (request != null)
		{
			m_friendRequests.Remove(request);
		}
		m_friends.Add(player);
		IsDirty = true;
		SendFriendUpdate(new List<string> { player.player_key }, null);
		return true;
	}

	/// <summary>
	/// Moves the request from playerKey to the friend list. Returns false when there is no such
	/// request or the friend list is full.
	/// </summary>
	public bool AcceptFriendRequest(string playerKey)
	{
		SocialPlayer request = FindPlayer(m_friendRequests, playerKey);
		if (request == null)
		{
			return false;
		}
		if (IsFriend(playerKey))
		{
			m_friendRequests.Remove(request);
			IsDirty = true;
			return true;
		}
		return AddFriend(request);
	}

	/// <summary>
	/// Drops the request from playerKey, here and on the server; false when there is none.
	/// </summary>
	public bool RejectFriendRequest(string playerKey)
	{
		SocialPlayer request = FindPlayer(m_friendRequests, playerKey);
		if (request == null)
		{
			return false;
		}
		m_friendRequests.Remove(request);
		IsDirty = true;
		SendFriendUpdate(null, new List<string> { playerKey });
		return true;
	}

	public void RejectAllFriendRequests()
	{
		if (m_friendRequests.Count == 0)
		{
			return;
		}
		List<string> keys = new List<string>();
		foreach (SocialPlayer request in m_friendRequests)
		{
			keys.Add(request.player_key);
		}
		m_friendRequests.Clear();
		IsDirty = true;
		SendFriendUpdate(null, keys);
	}

	private static SocialPlayer FindPlayer(List<SocialPlayer> players, string playerKey)
	{
		if (string.IsNullOrEmpty(playerKey))
		{
			return null;
		}
		foreach (SocialPlayer player in players)
		{
			if (player.player_key == playerKey)
			{
				return player;
			}
		}
		return null;
	}

	/// <summary>
	/// Tells the server of friends added and players dropped (friends or requests), when online
	/// and logged in; the lists that it answers with replace the player's.
	/// </summary>
	private void SendFriendUpdate(List<string> added, List<string> deleted)
	{
		if (EvbeDorUtilities.IsNetworkNotAvailable() || string.IsNullOrEmpty(EvbeDorUtilities.getPlayerKey()))
		{
			return;
		}
		Service.Get<ServerService>().UpdateFriends(added, deleted, 0, OnFriendsResponse);
	}

	/// <summary>
	/// Asks the server for the friend requests that it holds for the player, which replace the list.
	/// </summary>
	public void LoadFriendRequests()
	{
		Service.Get<ServerService>().GetFriendRequests(BH6Constants.MAX_FRIEND_LIMIT, 0, OnFriendsResponse);
	}

	// Takes the lists that a successful reply carries ("friends", "friend_requests": players as
	// SocialPlayer reads them) in place of the player's. A friend keeps the time this device last
	// used it as an ally, which the server does not know.
	private void OnFriendsResponse(params object[] param)
	{
		HttpResponse response = param[0] as HttpResponse;
		if (response == null || !response.IsSuccess())
		{
			return;
		}
		Dictionary<string, object> data = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(response.GetDecodedResponse());
		if (data == null)
		{
			return;
		}
		if (data.ContainsKey("friends"))
		{
			List<SocialPlayer> friends = ReadPlayers(new DictionaryExtended(data), "friends");
			foreach (SocialPlayer friend in friends)
			{
				SocialPlayer kept = FindPlayer(m_friends, friend.player_key);
				if (kept != null)
				{
					friend.lastUsedTime = kept.lastUsedTime;
				}
			}
			m_friends = friends;
		}
		if (data.ContainsKey("friend_requests"))
		{
			m_friendRequests = ReadPlayers(new DictionaryExtended(data), "friend_requests");
		}
		IsDirty = true;
	}
	#endregion

	#region quest
	/// <summary>
	/// The stars earned on the level; null for a level never cleared.
	/// </summary>
	public QuestReward GetReward(uint levelID)
	{
		QuestReward reward;
		rewards.TryGetValue(levelID, out reward);
		return reward;
	}

	/// <summary>
	/// Starts a battle of quest level qid (without the battle scene) and makes it the current one.
	/// </summary>
	public BattleData GetBattleForQuest(uint qid)
	{
		battleData = new BattleData(qid);
		return battleData;
	}

	public void ReachQuestClicked(ParentZone parentZone)
	{
		parentZone.b_reached_quest_clicked = true;
		IsDirty = true;
	}

	/// <summary>
	/// Records that the map has shown the move to the reached level.
	/// </summary>
	public void UpdatePrevReachedQuest(ParentZone parentZone)
	{
		parentZone.prev_reached_quest_id = parentZone.reached_quest_id;
		IsDirty = true;
	}

	public bool HasClaimedMissionLogReward(int chapter)
	{
		MissionLogStatus status;
		return missionLogDict.TryGetValue(chapter, out status) && status == MissionLogStatus.Claimed;
	}

	public void SetMissionLogClaimed(int chapter)
	{
		missionLogDict[chapter] = MissionLogStatus.Claimed;
		IsDirty = true;
	}
	#endregion

	#region inbox
	public bool IsInboxRead(bool isBroadcast, int messageID)
	{
		return (isBroadcast ? inboxBroadcastReadDictionary : inboxPlayerReadDictionary).ContainsKey(messageID);
	}

	public bool IsInboxClaimed(bool isBroadcast, int messageID)
	{
		return (isBroadcast ? inboxBroadcastClaimedDictionary : inboxPlayerClaimedDictionary).ContainsKey(messageID);
	}
	#endregion
}
