/*
 * Data holders for player-side responses (profile, friends, tournaments, wheel spins, free coins),
 * plus the abstract Player state object. PlayerResponse and FreeCoinData both embed a PlayerData,
 * which nests a Machine, a VipStatus and a list of BoostStatus. Player reads its fields from an
 * EvbeDor.DictionaryExtended in its constructor and writes them back in ToDict, so the two must
 * stay in step key for key.
 */
using System.Collections.Generic;

public sealed class Machine{
	public string machine_name;
	public int entry_fee;
	public string single_or_tournament;
	public int machine_id;
	public int level_required;
}

public sealed class BoostStatus{
	public int left_time;
	public string type_name;
	public int type;
	public bool has_boost_in_queue;
	public string[] boost_in_queue;
}

public sealed class PlayerData{
	/// <summary>
	/// exp_percent is a float, while exp is a long here but an int in Player, so copying between
	/// them can lose range.
	/// </summary>
	public float exp_percent;
	public int line;
	public int min_bet_per_line;
	public int max_bet_per_line;
	/// <summary>
	/// Two bet stop arrays are kept, one plain and one VIP; nothing here chooses between them.
	/// </summary>
	public int[] bet_stops;
	public int[] bet_stops_vip;
	public int id;
	public string game_user_id;
	public string name;
	public string image;
	public int level;
	public long exp;
	public int reputation;
	public int gold;
	public int friends_count;
	public long lifetime_earnings;
	public long lifetime_spins;
	public int wheel_remaining_spins;
	public int timezone;
	public int diamond;
	public int diamonds_purchased;
	public string status_message;
	public int vip_rank;
	public VipStatus vip_status;
	public Machine current_machine;
	public List<BoostStatus> boost_status;
	public string most_played_machine;
	public string relationship;
	public List<TournamentHistory> tournament_history;
	public bool is_lifeline_promot_eligible;
	public List<int> unlocked_special_machines;
	public string[] achievement_title;
	public int medals;
	public int rank;
	public int score;
}

public sealed class PlayerResponse{
	public ChatAuthentication chat_parameters;
	public PlayerData player_data;
	public List<FriendData> friends;
	public int current_balance;
	public List<int> unlocked_machines;
	public Dictionary<string, string[]> ticker_bar;
}

public sealed class FriendData{
	public int achievements;
	public VipStatus vip_status;
	public GiftStatus gift_status;
	public string name;
	public int level;
	public string image;
	public string game_user_id;
	public long lifetime_earnings;
	public List<BoostStatus> boost_status;
	public int vip_rank;
}

public sealed class TournamentData{
	public int ranking;
	public int prize;
	public string name;
	public string image;
	public string game_user_id;
	public int score;
	public List<BoostStatus> boost_status;
	public int vip_rank;
	public VipStatus vip_status;
}

public sealed class WheelData{
	public int diamond_cost;
	public string[] wheels;
	public int remaining_spin_number;
	public float vip_multiplier;
	public bool has_free_wheel_spin;
}

public sealed class WheelResult{
	public int diamond_cost;
	public DailySpin daily_spin;
	public int remaining_spin_number;
	public int current_coins;
	public float free_wheel_spin_seconds_to_wait;
}

public sealed class FreeCoinData{
	public List<int> free_coin_10min;
	public int coins_claimed;
	public PlayerData player_data;
}

/// <summary>
/// The player that the game state holds (IGameState.GetPlayer; the game's own is GamePlayer): who
/// it is on the server, its level and the experience gained within that level. IsDirty marks a
/// change that GameStateManager has yet to save. Saved as {"ID", "game_user_id", "level", "exp"}.
/// </summary>
public abstract class Player : EvbeDor.StateObject{
	public string game_user_id;
	public int level;
	public int exp;
	/// <summary>
	/// The constructor does not set IsDirty and ToDict does not write it, so the flag never reaches
	/// the saved dictionary.
	/// </summary>
	public bool IsDirty;

	protected Player(EvbeDor.DictionaryExtended info) : base(info){
		game_user_id = info.Get<string>("game_user_id");
		// Floors the level at 1: a stored 0 or -3 loads as 1, while 5 stays 5; exp gets no such
		// floor.
		level = System.Math.Max(1, info.Get<int>("level"));
		exp = info.Get<int>("exp");
	}

	public override Dictionary<string, object> ToDict(){
		// The base entries go in first; Dictionary.Add throws if the base has already added any of
		// these three keys.
		Dictionary<string, object> result = base.ToDict();
		result.Add("game_user_id", game_user_id);
		result.Add("level", level);
		result.Add("exp", exp);
		return result;
	}
}
