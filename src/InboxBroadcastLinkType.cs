public enum InboxBroadcastLinkType
{
	/// <summary>
	/// Zero is the enum default, so unset entries show no button.
	/// </summary>
	Empty = 0,				// no button
	Generic= 1,				// generic
	Gacha = 2,				// hard coded to link to "Rare Recruit"
	Event = 3,				// link to the quest_quest_download_version.yyyymmdd
	Celebratory = 4, 		// link to the Inbox_Broadcast_main_xx.a3m3ree(auto download)
}
