// Stands in for the game server's per-player records: what the shop, gacha, social, inbox and event calls keep in Player.Data.
namespace GameServer
{
	public static class Kept
	{
		// The player's record under key, made empty on first use.
		public static T Get<T>(Player p, string key) where T : new()
		{
			object value;
			if (!p.Data.TryGetValue(key, out value) || !(value is T))
			{
				value = new T();
				p.Data[key] = value;
			}
			return (T)value;
		}
	}
}
