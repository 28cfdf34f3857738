/// <summary>
/// The quest the player is setting out on: the level (l), the building on the map (b), the hero
/// (h, a Hero number) and the ally (a). isEvent marks an event quest rather than a story quest.
/// </summary>
public static class QuestStatus
{
	public static SecureUInt m_currentlID;
	public static SecureUInt m_currentbID;
	public static SecureUInt m_currenthID = (uint)Hero.Hiro;
	public static SocialPlayer m_currentaID;
	public static bool isEvent;
}
