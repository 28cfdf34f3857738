/*
 * Checks the meta data tables: an empty data folder gets the shipped default tables, tables sent
 * by the server overwrite their files and their hash, and a table with an empty key, or one that
 * arrives while an earlier save is still running, is not written. Each test builds a new
 * GameMetaManager and loads it from disk afterwards, which is how it sees what reached the files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvbeDor;
using UnityEngine;
using Xunit;

public class MetaTests : GameTest
{
	// A server reply's files_data: table name to { key, data: { id: row } }, as JSON gives it.
	static Dictionary<string, object> FilesData(string json)
	{
		// files_data is parsed into plain dictionaries, in the shape the server reply carries it.
		return JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(json);
	}

	[Fact]
	public void AFreshDataFolderGetsTheShippedDefaultsAndFindsAStarterUnit()
	{
		// No game is started here; LoadFromDisk alone fills the empty data folder.
		var meta = new GameMetaManager();
		meta.LoadFromDisk();

		var unit = (MUnit)meta.GetMetaObject(BH6Constants.STARTER_UNITS[0], GameConstant.TABLE_UNITS);
		Assert.Equal("Blaze Bot", unit.UnitName);
		Assert.Equal(MUnit.enumUnitElement.eRED, unit.UnitElement);
		Assert.Equal(62u, unit.NextEvolve);
		foreach (uint id in BH6Constants.STARTER_UNITS)
			Assert.NotNull(meta.GetMetaObject(id, GameConstant.TABLE_UNITS));
		// Every registered table was copied from DefaultState and read (a table never read reports "0").
		foreach (KeyValuePair<string, string> table in meta.GetLocalMetaHash())
		{
			Assert.True(File.Exists(LocalPath.DataPath + table.Key), table.Key);
			Assert.NotEqual("0", table.Value);
		}
	}

	[Fact]
	public void TablesFromTheServerAreSavedAndAFreshManagerLoadsThem()
	{
		StartGame();
		bool updated = false;
		Action onUpdated = delegate { updated = true; };
		// The test waits up to 30 frames for OnMetaUpdated and removes its handler in the finally
		// block, so later tests do not see it.
		MetaManager.OnMetaUpdated += onUpdated;
		try
		{
			var response = new GameServerResponse<GameMetaManager>();
			// The reply has unit_stats with a single row, id 61, under key "7"; later asserts read
			// it as TABLE_UNITS.
			response.files_data = FilesData("{\"unit_stats\":{\"key\":\"7\",\"data\":{\"61\":{\"_id\":61,\"_nm\":\"Blaze Bot Mk2\",\"element\":1,\"rarity_tier\":3,\"next_evolve\":0}}}}");
			// CheckMetaFiles returns true here, and the save goes on in later frames.
			Assert.True(response.CheckMetaFiles());
			Assert.True(EngineLoop.StepUntil(() => updated, Frame, 30));
		}
		finally
		{
			MetaManager.OnMetaUpdated -= onUpdated;
		}

		var reread = new GameMetaManager();
		reread.LoadFromDisk();
		var unit = (MUnit)reread.GetMetaObject(61, GameConstant.TABLE_UNITS);
		Assert.Equal("Blaze Bot Mk2", unit.UnitName);
		Assert.Equal(3, unit.RarityTier);
		Assert.Null(reread.GetMetaObject(94, GameConstant.TABLE_UNITS));   // the table is replaced whole
		Assert.Equal("7", reread.GetLocalMetaHash()[GameConstant.TABLE_UNITS]);
		// The running game's own manager reports key "7" as well, so the update reached memory as
		// well as disk.
		Assert.Equal("7", Loader.MetaDataManager.GetLocalMetaHash()[GameConstant.TABLE_UNITS]);
		// A table the reply left out keeps its file.
		Assert.NotNull(reread.GetMetaObject(1, GameConstant.TABLE_LEVEL_STATS));
	}

	[Fact]
	public void ATableWithoutAKeyOrOneArrivingDuringASaveIsNotSaved()
	{
		var meta = new GameMetaManager();
		meta.LoadFromDisk();
		var first = new GameMetaManager();
		// player_xp has an empty key and unit_xp has key "3".
		first.FromDict(new DictionaryExtended(FilesData("{\"player_xp\":{\"key\":\"\",\"data\":{\"1\":{\"_id\":1,\"xp_to_next_level\":5}}},"
			+ "\"unit_xp\":{\"key\":\"3\",\"data\":{\"1\":{\"_id\":1}}}}")));
		var second = new GameMetaManager();
		second.FromDict(new DictionaryExtended(FilesData("{\"story\":{\"key\":\"9\",\"data\":{}}}")));

		// The first update is accepted, and its save starts.
		Assert.True(meta.UpdateData(first));
		Assert.True(meta.UpdateData(second));   // dropped: the first save is still running
		EngineLoop.Step(10, Frame);

		var reread = new GameMetaManager();
		reread.LoadFromDisk();
		Dictionary<string, string> hash = reread.GetLocalMetaHash();
		Assert.Equal("3", hash[GameConstant.TABLE_UNIT_XP]);
		// player_xp on disk keeps the hash it had before, because a table with an empty key is not
		// saved.
		Assert.Equal(meta.GetLocalMetaHash()[GameConstant.TABLE_PLAYER_XP], hash[GameConstant.TABLE_PLAYER_XP]);
		// story's key "9" never reaches the disk.
		Assert.NotEqual("9", hash[GameConstant.TABLE_STORY]);
	}
}
