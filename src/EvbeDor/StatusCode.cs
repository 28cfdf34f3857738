namespace EvbeDor
{

/// <summary>
/// All possible GalnovoOne Status codes.
/// </summary>
public enum StatusCode
{
	// unknown, not from server
	UNKNOWN = -1,
	
	// All OK, success
	SUCCESS = 0,
	
	// 403 Server forbidden request.
	Forbidden = 403,

	// Bad request, bad HTTP headers, bad ....
	BAD_PARAMETER = 10,
	// Wrong JSON or protocol used
	BAD_INPUT = 11,
	// No Default datas has been found on the server, or they had invalid format or versions
	MISSING_OR_WRONG_DEFAULT_DATA =12,
	// If checksum is enabled, you need to sign every request and response
	MISSING_CHECKSUM = 13,
	// If Default data checking enabled
	MISSING_OR_WRONG_FILES_VERSIONS = 14,
	// Checksum mismatch
	CHECKSUM_MISSMATCH = 15,
	// Some data required in the request body is missing
	WRONG_BODY = 16,

	// Missing Game Token
	MISSING_TOKEN = 20,
	// Missing or bad Player Key
	MISSING_PLAYER_KEY = 21,
	// Missing Client version
	MISSING_CLIENT_VERSION = 22,
	// Missing device type of client
	MISSING_DEVICE_TYPE = 23,
	// Missing timestamp of client
	MISSING_CLIENT_TIME = 24,

	// GalnovoLive Server can not handle request
	INVALID_GAME_USER = 100,
	// GalnovoLive Server not available
	GALNOVO_LIVE_NOT_AVAILABLE = 101,
	// Login failed to GalnovoLive
	LOGIN_FAIL = 102,

	// Player with requested key doesn't exist
	PLAYER_NOT_FOUND = 103,
	// Missing Player Exp
	MISSING_PLAYER_EXP = 104,
	// Missing Player Level
	MISSING_PLAYER_LEVEL = 105,
	// Missing Player Primary Currency
	MISSING_PLAYER_PRIMARY_CURRENCY = 106,
	// Missing Player Resources
	MISSING_PLAYER_RESOURCES = 107,
	// Bad player key used to authenticate. player does not exist any more in the server
	INVALID_PLAYER_KEY = 108,
	// Missing player social type info
	MISSING_PLAYER_SOCIAL_TYPE = 109,
	// Missing player social id info
	MISSING_PLAYER_SOCIAL_ID = 110,
	// Missing player name info
	MISSING_NAME = 111,



	// Player is playing on other device. Only one login is allowed.
	PLAYING_FROM_OTHER_DEVICE = 150,
	// Requested social mapping not found
	SOCIAL_MAPPING_NOT_FOUND = 151,
	// Social already bound
	SOCIAL_ALREADY_BOUND = 152,

	// Invalid Party format of Deck formation structure
	INVALID_FORMATION = 500,
	// No Master Data found to find requested master, event configuration, etc
	NO_MASTER_DATA_FOUND = 501,

	// Requested event is expired
	EVENT_EXPIRED = 700,

	// Resources cannot be loaded
	GAME_LOADER_NOT_CONFIGURED = 9100,
	// Game load state is not fully loaded
	GAME_STATE_NOT_LOADED =9101,
	// Meta data response from server is not fully loaded
	META_DATA_NOT_LOADED =9102,

	// GalnovoOne Server needs client to update to separate apps.
	// only galnovo apps  (market,appstore) and galnovo android patch can send that message,
	// game has to throw the loop over this message
	FORCE_UPDATE = 9103,

	// GalnovoOne server notifies player to update their clients. Only galnovo apps and galnovo app patch
	// can send this message. This request is not blocking and normaly if game responds withou any
	// action, we continue to client consume the request
	PROMPT_UPDATE = 9104,

}
}
