namespace GameParameters
{
	/// <summary>
	/// A chapter's state in the player's mission log (GamePlayer.missionLogDict): unlocked but not
	/// yet opened, opened, and its rewards claimed. Saved as its number.
	/// </summary>
	public enum MissionLogStatus
	{
		Unread = 0,
		Read,
		Claimed
	}
}
