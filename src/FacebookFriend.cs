/// <summary>
/// A Facebook friend who plays the game. score is the id of the furthest quest level the friend has
/// reached, which the quest map uses to put the friend's picture on that level.
/// </summary>
public class FacebookFriend
{
	public int score;
}
