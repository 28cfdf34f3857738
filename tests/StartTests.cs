/*
 * Starts a game, checks it has a user ID, saves the state to the gameState file and reads it back
 * through a new GamePlayerHandler, expecting the same user ID, coins and unit count.
 */
using System.IO;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void AFreshStartLogsInAndSavesTheStateThatTheNextStartReads()
	{
		StartGame();

		Assert.False(string.IsNullOrEmpty(Player.game_user_id));
		Loader.GameStateManager.SaveGameState();
		Assert.True(File.Exists(LocalPath.GameStatePath + "gameState"));

		var reread = new GamePlayerHandler().GetPlayer() as GamePlayer;
		Assert.Equal(Player.game_user_id, reread.game_user_id);
		Assert.Equal(Player.GetCoins(), reread.GetCoins());
		Assert.Equal(Player.GetAllUnits().Count, reread.GetAllUnits().Count);
	}
}
