/*
 * Holds game-wide tuning values, paths, keys and lookup tables as constants and static members
 * that the rest of the game reads without an instance. Most entries are compile-time consts, so
 * their values are copied into callers and a change needs those callers rebuilt. The properties,
 * the readonly collections and the static floats are evaluated at run time instead. Several values
 * are derived from others, so squad sizes and time spans stay consistent when their base value
 * changes.
 */
using UnityEngine;
using System.Collections.Generic;

public static class BH6Constants
{
    public const uint PLAYER_SQUAD_SIZE       = 5;
    /// <summary>
    /// The battle side is one larger than the player squad, so a squad size of 5 gives 6 battle
    /// slots.
    /// </summary>
    public const uint BATTLE_SQUAD_SIZE       = PLAYER_SQUAD_SIZE + 1;
    public const int  FORMATION_SIZE          = (int)PLAYER_SQUAD_SIZE;

    public const uint PLAYER_MAX_LEVEL        = 200;
    /// <summary>
    /// Starting at 10, three steps of SHOP_INCREASE_FRIEND_CAPACITY (5 each) land exactly on
    /// MAX_FRIEND_LIMIT, 25.
    /// </summary>
    public const uint INITIAL_FRIEND_LIMIT    = 10;
    public const uint MAX_FRIEND_LIMIT        = 25;
    public const uint MAX_FRIENDS_AS_ALLIES   = 20;
    public const uint MAX_STRANGERS_AS_ALLIES = 3;
    public const uint AGE_GATE                = 13;
    public const uint MAX_UNIT_INVENTORY_CAPACITY = 500;

    public const int SHOP_PRICE_RESTORE_ENERGY = 1;
    public const int SHOP_PRICE_RESTORE_BATTLE_ENERGY = 1;
    public const int SHOP_PRICE_PURCHASE_UNIT_INVENTORY_CAPACITY = 1;
    public const int SHOP_PRICE_PURCHASE_FRIEND_CAPACITY = 1;
    public const int SHOP_INCREASE_UNIT_INVENTORY_CAPACITY = 5;
    public const int SHOP_INCREASE_FRIEND_CAPACITY = 5;

    // We must stop using this server validation
    public const string SECURITY_SALT = "YOUR_SECURITY_SALT";

    // This security string will be used to Encrypt All GameStates
    public const string ENCRYPTION_SALT = "YOUR_ENCRYPTION_SALT";

    // SECRET for the live service
    public const string SECRET = null;

    /// <summary>
    /// These are properties rather than consts, so callers read the value at run time and it is not
    /// compiled into their code.
    /// </summary>
    public static string GAME_SERVER_URL { get { return "https://api.game-server.example/"; } }

    public static string GALNOVO_LIVE_APP_KEY
    {
        get
        {
            return "YOUR_LIVE_APP_KEY";
        }
        
    }
    
    public static string GameServerClientId
    {
        get
        {
            return "YOUR_IOS_CLIENT_ID";
        }
    }

    #region ITUNES_CONNECT
    public static string AppUrl
    {
        get
        {
            return "itms://itunes.apple.com/app/idYOUR_APP_ID";
        }
    }

    public static string AppUrlHttp
    {
        get
        {
            return "https://itunes.apple.com/app/idYOUR_APP_ID";
        }
    }
    #endregion

    #region FACEBOOK
    public const string PLAYER_AGE = "PLAYER_AGE";
    public const string FB_ID = "FB";
    #endregion

    public static string GameStateFileName
    {
        get
        {
            return "gameState";
        }
    }

    public static string PatchInfoFileName
    {
        get
        {
            return "patchInfo";
        }
    }

    // PLATFORM PATH
    public static string BANNER_PATH
    {
        get
        {
            // Built on every read from Application.persistentDataPath, which Unity only resolves
            // at run time, so this cannot be a const.
            return Application.persistentDataPath + "/Banner";
        }
    }

	#region  GENERAL CONSTANTS
	/// <summary>
	/// A year is taken as 365 days (31,536,000 s), and a month is a twelfth of that, 2,628,000 s,
	/// not a calendar month. The products fit in int before being stored as long.
	/// </summary>
	public const long YEAR_IN_SECONDS	= 3600 * 24 * 365;
	public const long MONTH_IN_SECONDS	= 3600 * 24 * 365 / 12;
	public const long WEEK_IN_SECONDS	= 3600 * 24 * 7;
   	public const long DAY_IN_SECONDS    = 60 * 60 * 24;
    public const long HOUR_IN_SECONDS   = 60 * 60;
    public const long MINUTE_IN_SECONDS = 60;
	#endregion

	/// <summary>
	/// Explicit values fix each member's number, so reordering members changes nothing. Numbers 14
	/// to 19 have no member.
	/// </summary>
	public enum GameLayer
	{
		HUD = 8,
        Gem = 9,
        Board = 10,
        Popup = 11,
        Popup1 = 12,
        Popup2 = 13,
        Fade = 20,
        SquadFrame = 21,
        Scene = 22,
        UnitDetail = 23,
    }

    #region BUNDLE_FOLDER
    public const string BH6_UNIT_THUMBNAILS_DIRECTORY           = "Textures/UnitThumbNails/";
    public const string BH6_UNIT_FULL_DIRECTORY                 = "Textures/UnitFull/";
    public const string BH6_UNIT_PREFAB_DIRECTORY               = "Prefabs/UnitFull/RobotUnits/";
    public const string BH6_UNIT_FRAME_DIRECTORY                = "Textures/UnitUIFrame/";
    public const string BH6_DAILY_UI_DIRECTORY                  = "Textures/DailyUI/";
    public const string BH6_UNIT_TEAM_DIRECTORY                 = "Textures/UnitUIFrame/";
    public const string BH6_EVOLVE_MATERIAL_THUMBNAILS_DIRECTORY= "Textures/EvolveMatThumbnails/";
    public const string BH6_HERO_DIRECTORY                      = "Textures/HeroThumbNails/";
    public const string BH6_GENERIC_DIRECTORY                   = "Textures/Generic/";
    public const string BH6_SPLASH_DIRECTORY                    = "Textures/Splash/";
    #endregion

    #region STARTER_UNITS
    /// <summary>
    /// Readonly only fixes the array reference; its elements can still be changed at run time.
    /// </summary>
    public static readonly uint[] STARTER_UNITS = { 61, 94, 79 };
	#endregion //STARTER_UNITS

	#region POINT CONSTANTS
	public const int STRANGER_POINTS	= 5;
	public const int FRIEND_POINTS		= 10;
	public const int UNIT_EXP_GAIN		= 10;
	#endregion //POINT CONSTANTS

	#region BATTLE SCENE
	/// <summary>
	/// These battle scaling values are mutable statics, not consts, so any code can change them and
	/// every reader sees the change.
	/// </summary>
	public static float WIDE_SCREEN_BOSS_MAX_SCALE = 1.5f;
    public static float WIDE_SCREEN_BOSS_MIN_SCALE = 1.2f;

    public static float MAX_BOSS_HEIGHT = 700f;
    public static float MIN_BOSS_HEIGHT = 300f;
	#endregion //BATTLE SCENE 

    #region SHOP
    /// <summary>
    /// Only the dictionary reference is readonly; its entries can still change. Reading with the
    /// indexer needs an exact key, so any key other than 1, 3, 7 or 14 throws KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<int, int> SHOP_HERO_POWER_PRICE_LIST = new Dictionary<int, int>
                            {{1, 1}, {3, 2}, {7, 3}, {14, 5}};
    #endregion //SHOP

    #region Summon
    public const int HERO_UNLOCK_REWARD = 2;
    #endregion //Sumon

    #region RESOURCE_DOWNLOAD
    public const string RESOURCE_URL_SUB_PATH   = "DLC_SUB_PATH";
    public const string RESOURCE_FILE_NAME      = "DLC_FILE_NAME";
    public const string RESOURCE_SAVE_PATH      = "DLC_SAVE_PATH";
    public const string RESOURCE_VERSION        = "DLC_VERSION";
    public const string RESOURCE_REFERENCE      = "DLC_REF";
	#endregion

	#region GEM
	public const string LOOT_UNIT = "Unit Chance";
	#endregion

	#region RESOURCE KEY 
	public const string KEY_UNIT				= "u";
	public const string KEY_NORMAL_SOUND		= "nbb";
	public const string KEY_BOSS_SOUND			= "bbb";
    public const string KEY_TERRAIN				= "btn";
	public const string KEY_MODEL				= "m";
	public const string KEY_GLOBAL				= "g";
	public const string KEY_ASSET_INNER_KEY		= "k";
	#endregion // RESOURCE KEY 

    #region COMMON BUNDLE default UI
    public const string DEFAULT_UNIT_PORTRAIT = "btn_add";
	public const string DEFAULT_UNIT_EMPTY_PORTRAIT = "avatar_empty";
	#endregion // COMMON BUNDLE default UI
}
