using System.Collections.Generic;
using EvbeDor;
using JsonFx.Json;

/// <summary>
/// Knows the downloadable resources: the ones the game expects are the rows of the meta table
/// dlc_global_assets (MGlobal: a bundle name and its version); the versions on this device are kept
/// by name in LocalPath.DataPath + VERSION_FILE_NAME as JSON. A resource is missing while its local
/// version is below the expected one (a resource never downloaded has version 0).
/// </summary>
public class ResourceService : CSingleton
{
	public const string VERSION_FILE_NAME = "assetVersion";

	private Dictionary<string, int> m_versions;

	void Awake()
	{
		string json = EvbeDorUtilities.getDataFromFile(LocalPath.DataPath, VERSION_FILE_NAME);
		m_versions = string.IsNullOrEmpty(json) ? null : JsonReader.Deserialize<Dictionary<string, int>>(json);
		if (m_versions == null)
		{
			m_versions = new Dictionary<string, int>();
		}
	}

	/// <summary>
	/// Every resource the game expects, as MGlobal rows.
	/// </summary>
	public List<MBaseObject> GetFullPackage()
	{
		MetaTable<MGlobal> table = GameUtility.GetMetaManager().GetMetaTable(GameConstant.TABLE_GLOBAL) as MetaTable<MGlobal>;
		List<MBaseObject> package = new List<MBaseObject>();
		foreach (MGlobal row in table.Rows)
		{
			package.Add(row);
		}
		return package;
	}

	/// <summary>
	/// The resources of package whose local version is below their own, each as
	/// {"name": bundle name, "version": version wanted}.
	/// </summary>
	public List<Dictionary<string, object>> GetMissingResources(List<MBaseObject> package)
	{
		List<Dictionary<string, object>> missing = new List<Dictionary<string, object>>();
		foreach (MBaseObject obj in package)
		{
			MGlobal resource = obj as MGlobal;
			if (resource != null && !string.IsNullOrEmpty(resource._nm) && GetLocalAssetVersion(resource._nm) < resource.ver)
			{
				Dictionary<string, object> entry = new Dictionary<string, object>();
				entry.Add("name", resource._nm);
				entry.Add("version", resource.ver);
				missing.Add(entry);
			}
		}
		return missing;
	}

	public int GetLocalAssetVersion(string fileName)
	{
		int version;
		return m_versions.TryGetValue(fileName, out version) ? version : 0;
	}

	public void SaveAssetVersionLocally(string fileName, int version)
	{
		m_versions[fileName] = version;
		EvbeDorUtilities.saveDataToFile(LocalPath.DataPath, VERSION_FILE_NAME, JsonWriter.Serialize(m_versions));
	}
}
