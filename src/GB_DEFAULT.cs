/*
 * Builds the common parameter set sent with requests and declares plain data classes with public
 * fields. GB_DEFAULT captures the device identifier and a fixed device type when constructed.
 * Callers then fill its public fields, and toDictionary turns them into a string-keyed map,
 * stamping the current time and adding optional keys only when their source is set. The remaining
 * classes hold no logic, and several nest one another or shared types such as PlayerData,
 * TournamentData and Reward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EvbeDor;

public sealed class GB_DEFAULT
{
	private double client_time;
	private String device_token;
	public byte device_type;
	public byte language;
	public String player_key;
	public String server_identifier;
	public String publisher_id;
	
    public GB_DEFAULT()
    {
		// The device identifier is read once here, so each instance keeps the value it saw at
		// construction.
		this.device_token = SystemInfo.deviceUniqueIdentifier;
		this.device_type = 1;
    }

	/// <summary>
	/// The keys device_type, language, device_token, client_time and publisher_id are always
	/// present, even when a value is null. For example, with player_key null, server_identifier
	/// "s1" and config false, the map holds six keys.
	/// </summary>
	public Dictionary<String, object> toDictionary(bool config)
	{
        Dictionary<String, object> result = new Dictionary<string, object>();
		result.Add("device_type", this.device_type);
		result.Add("language", this.language);
		result.Add("device_token", this.device_token);
		// The timestamp is taken at each call rather than from the client_time field, so two calls
		// on one instance can send different times.
		result.Add("client_time", EvbeDorUtilities.CurrentTimeStamp());
		result.Add("publisher_id", this.publisher_id);
		if(this.player_key != null)
		{
			result.Add("player_key", this.player_key);
			// The session token is looked up from player_key while the map is built, which is why
			// it is added only together with that key.
			result.Add("session_token", UtilityBinding.getSessionToken(this.player_key));
		}
		if(this.server_identifier != null)
		{
			result.Add("server_identifier", this.server_identifier);
		}
		if(config)
		{
			// The flag is sent as the string "1", not as a boolean.
			result.Add("game_configs", "1");
		}
		return result;
	}
}

public sealed class GalnovoLiveResponse
{
	public String status;
	public String info;
	public int status_no;
	public String token;
	public String game_user_id;
}

public sealed class AdminMessage
{
	public String message_body;
	public String message_title;
	public String redeem_code;
	public String message_code;
	public long valid_until;
	public int created_on;
}

public sealed class VipStatus
{
	public int sssr_to_next_level;
	public int current_sssr;
	public int current_rank;
	public int diamonds_purchased_of_this_rank;
	public String rank_up_criteria;	
}

public sealed class GiftStatus 
{ 
	public String received_time;
	public String sent_time;
	public int sent_amount;
	public int sending_cooldown;
	public int received_amount;
}

public sealed class TournamentHistory
{
	public int ranking;
	public int prize;
	public int themeId;
	public int tournament_id;
	public int entry_fee;
	public int unlock_level;
	public string machine_name;
	public string tournament_rule;
	public bool is_ended;
}

public sealed class ChatAuthentication
{
	public String app_id;
    public string state;
	public String nonce;
    public string hashcode;
    public string timestamp;
    public string temp;
}
public sealed class TournamentUpdate
{
    public List<TournamentData> ranking;
    public PlayerData player_data;
    public int remaining_seconds;
}
public sealed class TournamentHistoryData
{
    public int ranking;
    public string machine_name;
    public string tournament_rule;
    public bool is_ended;
    public int total_player_number;
    public string date; 
	public int species;
	public int tournament_id;
	public int prize;
	public int themeId;
	public bool prize_claimed;     
}

public sealed class TournamentHistoryResponse
{
    public List<TournamentHistoryData> tournament_histories;
}

public sealed class TournamentHistoryDetail
{
    public List<TournamentData> tournament_results;
}

public sealed class DailySpin
{
	public int friend_bonus;
	public int stop_position;
	public string daily_bonus;
	public int return_bonus;
	public string[] wheels;
	public int daily_login_times;
	public int friends;
}

public sealed class AchievementRecieveData
{
	public int count;
	public bool completed;
	public bool claimed;
	public int progress;
	public int coin_prize;
	public int medals;
}

public sealed class AchievementReceiveList
{
	/// <summary>
	/// Two levels of string keys, each leading to one achievement's counters and rewards.
	/// </summary>
	public Dictionary<string, Dictionary<string, AchievementRecieveData>> achievements;
	public PlayerData player_data;
}

public sealed class NewlyUnlockAchievementList
{
	public Dictionary<string, AchievementRecieveData> newly_completed_achievements;
}

public sealed class ClaimAchievementResponse
{
	public AchievementRecieveData rewards;
	public PlayerData player_data;
}

/// <summary>
/// Carries both a rank range with its reward and a final rank and point total, so one type serves
/// both the rewards and unclaimed_rewards lists of TieredTournamentInfo.
/// </summary>
public sealed class TieredTournamentReward
{
	public int end_rank;
    public string primary_reward;    	
    public int start_rank;
    public Reward reward; 
	public int final_victory_point;
	public int tournament_id;
	public int final_rank;
}

/// <summary>
/// Has no members.
/// </summary>
public sealed class TieredTournamentPromotion 
{ 
}

public sealed class TieredTournamentInfo
{
    public List<TieredTournamentReward> rewards;
	public List<TieredTournamentReward> unclaimed_rewards;
	public int rank;
	public bool has_joined;
	public int victory_point;
	public int current_tournament_ends_after;
	public bool is_running;
	public int next_tournament_starts_after;
}

public sealed class TieredTournamentLeaderboard
{
    public List<PlayerData> top_players_list;
    public bool has_joined;
    public List<PlayerData> nearby_players_list;
    public bool is_running;
}
