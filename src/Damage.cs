// One hit: its amount, the element (gem colour) it is dealt in and the card that dealt it.
/// <summary>
/// Type kEmpty is typeless damage (no element advantage). Dealer is null for damage no card dealt
/// directly (e.g. poison ticks).
/// </summary>
public class Damage
{
	public int Amount;
	public Tile.TileType Type = Tile.TileType.kEmpty;
	public PlayerCard Dealer;

	public Damage(int amount)
	{
		Amount = amount;
	}
}
