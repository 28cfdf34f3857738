/// <summary>
/// Result holding a coin amount and a success flag.
/// </summary>
public sealed class Reward{
	public int coin;
	public bool success;
}
