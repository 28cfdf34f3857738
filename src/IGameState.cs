using System.Collections.Generic;

/// <summary>
/// Where the game state comes from (GamePlayerHandler): GetPlayer loads the saved player, or gives
/// a new one when nothing is saved; GetFilesToLoad maps each state table to the type that holds it.
/// </summary>
public interface IGameState
{
	Player GetPlayer();
	Dictionary<string, string> GetFilesToLoad();
}
