/*
 * Plain data holders with public fields and no methods: client configuration, a login result, a
 * social-account mapping request, temporary storage credentials, and a shop listing nested as
 * response, then categories, then items.
 */
using System.Collections.Generic;

public sealed class ConfigData{
	public int _id;
	public string localization_file_name;
	public string dlc_base_url;
	public int game_state_upload_delta;
	public int logs_upload_delta;
	public string live_version;
}

/// <summary>
/// The player key, player token and session token are three separate strings; nothing here derives
/// one from another.
/// </summary>
public sealed class LoginResponse{
	public string server_identifier;
	public int last_login;
	public uint account_type;
	public byte language;
	public string player_key;
	public string player_token;
	public string session_token;
	public string name;
	public int level;
	public int exp;
	public string social_id;
	public EvbeDor.TYPE_SOCIAL social_type;
}

public sealed class MapSocialRequest{
	public string name;
	public string social_id;
	public EvbeDor.TYPE_SOCIAL social_type;
}

public sealed class S3CredentialsResponse{
	public string access_key;
	public string secret_key;
	public string session_token;
	public string region;
	public string bucket_name;
	public string save_path;
	public long expire_time;
}

public sealed class ShopItem{
	/// <summary>
	/// Prices and item amounts are held as strings, so comparing or summing them needs parsing
	/// first.
	/// </summary>
	public string price_amount;
	public string image_version;
	public string text_lower;
	public string text_upper;
	public string price_unit;
	public string ref_id;
	public string image_url;
	public string item_amount_extra_free;
	public string item_amount_total;
	public string price_amount_confirm;
	public string product_id;
}

public sealed class ShopCategory{
	public int shop_type;
	public string banner_url;
	public string image_version;
	public string image_url;
	public string name;
	public List<ShopItem> items;
}

public sealed class ShopResponse{
	public string status;
	public int status_no;
	public List<ShopCategory> shops;
}
