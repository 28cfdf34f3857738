/*
 * Keeps patch file records and DLC version numbers on disk across sessions. Awake reads both from
 * LocalPath.DataPath and decrypts them; pausing or quitting writes them back, creating the folder
 * first. Patch records are stored one encrypted JSON object per line and kept in memory keyed by
 * filename. DLC versions are stored as a single encrypted JSON dictionary. HandleError logs a
 * failed download, then yields every frame while its local flag stays set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using EvbeDor;
using UnityExtensions;

using JsonFx.Json;

/// <summary>
/// The parameterless constructor lets JsonReader.Deserialize build instances from saved lines.
/// </summary>
[Serializable]
public sealed class PatchInfo
{
	public PatchInfo(string name, string check_sum, long size)
	{
		filename = name;
		checksum = check_sum;
		filesize = size;
	}
	public PatchInfo(){}

	public string filename;
	public string checksum;
	public long filesize;
}

public class UpdateService : CSingleton
{
	private string m_gameDownload;
	private string m_paytableDownload;
	private string m_achievementDownload;
	private float m_timeOut = 10;

	/// <summary>
	/// Keyed by PatchInfo.filename; this is the map that is loaded from disk and saved back.
	/// </summary>
	private Dictionary<string, PatchInfo> m_currentPatchInfo = new Dictionary<string, PatchInfo>();
	private Dictionary<string, PatchInfo> m_lastestPatchInfo = new Dictionary<string, PatchInfo>();

	/// <summary>
	/// Replaced as a whole when the DLC file is read, so nothing added before Awake survives.
	/// </summary>
	private Dictionary<string, Dictionary<string, int>> m_newDLCVersionInfo = new Dictionary<string, Dictionary<string, int>>();

	private Dictionary<string, int> m_lobbyDownloadList = new Dictionary<string, int>();

	/// <summary>
	/// Saving on pause as well as on quit keeps the data when a mobile app is ended from the
	/// background without OnApplicationQuit.
	/// </summary>
	void OnApplicationPause (bool paused)
	{
		if (paused)
		{
			SavePatchInfoToDisk();
			SaveDlcVersionToDisk();
		}
		else
		{
		}
	}

	void OnApplicationQuit ()
	{
		SavePatchInfoToDisk();
		SaveDlcVersionToDisk();
	}

	void Awake()
	{
		LoadPatchInfoFromDisk();
		LoadDlcVersionFromDisk();
	}

	void LoadPatchInfoFromDisk ()
	{
		if(EvbeDorUtilities.CheckForExists(LocalPath.DataPath, BH6Constants.PatchInfoFileName))
		{
			// One record per line, as SavePatchInfoToDisk writes them; blank lines are skipped.
			string[] content = File.ReadAllText(LocalPath.DataPath + BH6Constants.PatchInfoFileName).Split(new[] {"\n"[0]});
			foreach(string line in content)
			{
				if(line != string.Empty)
				{
					PatchInfo patchInfo = JsonReader.Deserialize<PatchInfo>(EncryptionExtensions.Decrypt(line));
					// Dictionary.Add throws on a repeated filename, so two records with the same
					// name stop the load at the second one.
					m_currentPatchInfo.Add(patchInfo.filename, patchInfo);
				}
			}
		}
	}

	void SavePatchInfoToDisk()
	{
		// CreateDirectory does nothing if the folder already exists, and CreateText replaces the
		// previous file.
		Directory.CreateDirectory(LocalPath.DataPath);
		StreamWriter file = File.CreateText(LocalPath.DataPath + BH6Constants.PatchInfoFileName);
		foreach(KeyValuePair<string, PatchInfo> kvp in m_currentPatchInfo)
		{
			string patchInfo = JsonWriter.Serialize(kvp.Value);
			file.WriteLine(EncryptionExtensions.Encrypt(patchInfo));
		}
		file.Close();
	}

	void LoadDlcVersionFromDisk()
	{
		if(EvbeDorUtilities.CheckForExists(LocalPath.DataPath, EvbeDorConstants.NewDLCVersionFileName))
		{
			m_newDLCVersionInfo = JsonReader.Deserialize<Dictionary<string, Dictionary<string, int>>>(EncryptionExtensions.Decrypt(File.ReadAllText(LocalPath.DataPath + EvbeDorConstants.NewDLCVersionFileName)));
		}
	}
	void SaveDlcVersionToDisk()
	{
		Directory.CreateDirectory(LocalPath.DataPath);
		StreamWriter file = File.CreateText(LocalPath.DataPath + EvbeDorConstants.NewDLCVersionFileName);
		file.Write(EncryptionExtensions.Encrypt(JsonWriter.Serialize(m_newDLCVersionInfo)));
		file.Close();
	}

	/// <summary>
	/// Logs the failed url through D.Error, then waits one frame at a time while promptUser is
	/// true.
	/// </summary>
	IEnumerator HandleError(string url)
	{
		bool promptUser = true;

		D.Error("Download asset from " + url + " failed!");

		while(promptUser)
		{
			yield return null;
		}
	}
}
