/*
 * Keeps the game's meta tables in memory and mirrors them to disk as gzip-compressed,
 * Base64-encoded JSON files named after each table. On load, missing files are first copied from
 * the DefaultState resources, then every registered table is read, decoded and filled through its
 * FromDict. An update from another manager is written table by table in a coroutine guarded by the
 * savingMeta flag. InformMetaUpdated is called once all the writes finish. GetLocalMetaHash
 * reports each table's current key, with "0" for tables that have none.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using EvbeDor;
using UnityExtensions;

public class GameMetaManager : MetaManager {

    /// <summary>
    /// Set for the whole save coroutine; while it is true, UpdateData ignores new updates instead
    /// of queuing them.
    /// </summary>
    private bool savingMeta = false;
    public Dictionary<string,MTable> tables;
    
    public GameMetaManager() {
    	//Tables that are supported save and load locally
        Debug.Log("MetaManager Constructor");
        // Only the tables registered here are loaded, copied from resources, saved and hashed. A
        // name missing from this dictionary makes the lookups below throw KeyNotFoundException.
        tables = new Dictionary<string, MTable>{
            {GameConstant.TABLE_UNIT_MASTER_SKILLS, new MetaTable<MUnitMasterSkill>()},
            {GameConstant.TABLE_SKILLS_SUB_GROUP, new MetaTable<MSkillSubGroup>()},
            { GameConstant.TABLE_ATTACK_TYPE, new MetaTable<MAttackType>() },
            { GameConstant.TABLE_CLASS_TYPE, new MetaTable<MClassType>() },
            { GameConstant.TABLE_ELEMENTS_MODS, new MetaTable<MElementMods>() },
            { GameConstant.TABLE_FUSION_STATS, new MetaTable<MFusionStats>() },
            { GameConstant.TABLE_PLAYER_XP, new MetaTable<MPlayerLevel>() },
			{GameConstant.TABLE_STORY, new MetaTable<MStory>()},
			
            //Login Bonus
            { GameConstant.TABLE_DAILY_BONUS, new MetaTable<MDailyLoginReward>() },
            { GameConstant.TABLE_LEVEL_HERO, new MetaTable<MHero>() },
            //evolve Meta Strucutre
            { GameConstant.TABLE_EVO_MATERIAL_LIST, new MetaTable<MEvolutionMaterial>() },
            { GameConstant.TABLE_EVOLUTION_MATERIAL_REQ, new MetaTable<MEvolutionMaterialRequirement>() },
            { GameConstant.TABLE_EVOLUTION_MATERIAL_MAPPING, new MetaTable<MEvolutionMaterialElementMapping>() },
            { GameConstant.TABLE_LEVEL_REWARD, new MetaTable<MLevelReward>() },
            { GameConstant.TABLE_LEVEL_STATS, new MetaTable<MLevelStats>() },
            { GameConstant.TABLE_MASTER_LOOT_LIST, new MetaTable<MMasterLoot>() },

            { GameConstant.TABLE_PARENT_ZONE, new MetaTable<MParentZone>() },
            //Unit
            { GameConstant.TABLE_UNITS, new MetaTable<MUnit>() },
            { GameConstant.TABLE_UNIT_GROWTH, new MetaTable<MUnitGrowth>() },
            { GameConstant.TABLE_UNIT_XP, new MetaTable<MUnitLevel>() },
            //Bosses
            { GameConstant.TABLE_BOSS_GROUP, new MetaTable<MBossGroup>() },
            { GameConstant.TABLE_MOB_GROUP, new MetaTable<MMobGroup>() },
            { GameConstant.TABLE_MOB_SPECIAL_COMPARISION, new MetaTable<MMobSpecialComparison>() },
            { GameConstant.TABLE_GLOBAL, new MetaTable<MGlobal>() }
            
        };

    }

    /// <summary>
    /// Returns true whether or not a save was started, so a caller cannot tell that an update
    /// arriving mid-save was dropped.
    /// </summary>
    public override bool UpdateData(MetaManager manager) {

        if (!savingMeta) {
                Task.Create(SaveMetaTables(manager as GameMetaManager));
        }

        return true;
    }

    /// <summary>
    /// Walks the incoming manager's tables. A table whose key is null or empty is skipped, so it
    /// neither replaces the local table nor gets written.
    /// </summary>
    private IEnumerator SaveMetaTables(GameMetaManager mgr) {
        savingMeta = true;
        foreach (var meta in mgr.tables) {
			string jsontest = JsonFx.Json.JsonWriter.Serialize(meta.Value.ToDict());
            if (!String.IsNullOrEmpty(meta.Value.key)) {
                tables[meta.Key] = meta.Value;
                String json = JsonFx.Json.JsonWriter.Serialize(meta.Value.ToDict());
                // Each write is waited on before the next starts, so files are written one at a
                // time and the flag stays set until the last one finishes.
                yield return Task.Create(SaveMetaTable(LocalPath.DataPath, meta.Key, json)).UntilDone;
            }
        }
        savingMeta = false;

        InformMetaUpdated();
		
    }

    private IEnumerator SaveMetaTable(string filePath, string fileName, string data) {
		// Compresses, then Base64-encodes; LoadFromDisk undoes these steps in the opposite order,
		// so both sides must stay in step.
		byte[] compressed = Ionic.Zlib.GZipStream.CompressString(data);
		string encodedStr = EvbeDorUtilities.EncodeBytesToBase64(compressed);

        EvbeDorUtilities.saveDataToFile(filePath,  fileName, encodedStr);
        // The no-backup flag is set on the data directory path passed in, not on the file just
        // written.
        iPhone.SetNoBackupFlag(filePath);
        yield return null;
    }

    public override void LoadFromDisk() {
        // Runs first so that on a fresh install the bundled defaults exist before any table is
        // read.
        copyFilesFromBundle();
        List<string> keys = tables.Keys.ToList();
        foreach (string metaKey in keys) {
            string fileData = EvbeDorUtilities.getDataFromFile(LocalPath.DataPath,metaKey);
			byte[] decodedData = EvbeDorUtilities.DecodeBase64String(fileData);
			string data = Ionic.Zlib.GZipStream.UncompressString(decodedData);
            // Empty or missing content leaves the table as it was instead of clearing it.
            if (!string.IsNullOrEmpty(data)) {
                this.PopulateTable(metaKey, JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(data));
            }
        }
    }

    /// <summary>
    /// Expects one dictionary holding every table's data under its table name; a table whose entry
    /// comes back null is left untouched by PopulateTable.
    /// </summary>
    public override void FromDict(DictionaryExtended info) {
        List<string> keys = tables.Keys.ToList();
        foreach (string table in keys) {
            this.PopulateTable(table, info.Get<Dictionary<string, object>>(table));
        }
    }

    private void PopulateTable(string tableName, Dictionary<string, object> dict) {
        if (dict != null) {
            tables[tableName].FromDict(new DictionaryExtended(dict));
        }
    }

    /// <summary>
    /// For example, a table with key "abc" maps to "abc", while one whose key is null or empty maps
    /// to "0".
    /// </summary>
    public override Dictionary<string, string> GetLocalMetaHash() {
        Dictionary<string, string> metaHash = new Dictionary<string, string>();
        List<string> keys = tables.Keys.ToList();
        foreach (string table in keys) {
            string k = tables[table].key;
            if (string.IsNullOrEmpty(k)) {
                metaHash[table] = "0";
            }
            else {
                metaHash[table] = k;
            }
        }
        return metaHash;
    }

    public MTable GetMetaTable(string tableName) {
        return tables[tableName];
    }

    public override MBaseObject GetMetaObject(long objId, string tableName) {
        return tables[tableName].getObject(objId);
    }

    /// <summary>
    /// Copies only files that do not yet exist, so data saved by SaveMetaTables is never
    /// overwritten by the bundled defaults. The resource text is written as is, so it must already
    /// be in the compressed and encoded form LoadFromDisk expects.
    /// </summary>
    private void copyFilesFromBundle() {
        List<string> keys = tables.Keys.ToList();
        Directory.CreateDirectory(LocalPath.DataPath);
        foreach (string file in keys) {
            string dataBundlePath = "DefaultState/" + file;
            // This is plain concatenation, so DataPath must end with a directory separator for the
            // file to land inside it.
            string realPath = LocalPath.DataPath + file;
            if (!EvbeDorUtilities.CheckForExists(LocalPath.DataPath, file)) {
                TextAsset bundle = Resources.Load(dataBundlePath) as TextAsset;
                if(bundle == null)
                {
                    Debug.Log(String.Format("fileData is NULL for file {0}. Resource path is {1}", file, dataBundlePath));
                    continue;    
                }
                
                File.WriteAllText(realPath, bundle.text);
                // Checks for the file again after writing; when it is still absent, the no-backup
                // flag is skipped and the next file is tried.
                if (!EvbeDorUtilities.CheckForExists(LocalPath.DataPath, file)) {
                    Debug.Log(
                        String.Format("Tried to copy a file {0} from {1} to {2} but failed",file, dataBundlePath, realPath));
                    continue;
                }
                iPhone.SetNoBackupFlag(realPath);
            }
        }
    }
}
