/*
 * Loads the default NGUI fonts and atlases from resources, and for each language loads
 * language-specific ones from a local asset bundle. It also keeps a per-language record of
 * localized content versions. Awake reads the encrypted version record, maps each of five
 * languages to its font keys and loads the default assets; the record is written back on pause and
 * on quit. LoadLanguageBundleFromDisk builds bundle keys with GetAssetKeyForLanguage and waits for
 * the bundle. It then stores the fonts, plus the atlases for the two Chinese languages only, in
 * the Ref fields, and unloads the bundle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityExtensions;
using JsonFx.Json;
using EvbeDor;

public class LocalizationService : CSingleton
{
    private UIFont m_futuraMdBTBig;
    private UIFont m_futuraMdBTSmall;
    private UIFont m_futuraXBlkBT;
    private UIFont m_futuraHelvetica;

    private UIAtlas m_lobbyScene_Atlas;
    private UIAtlas m_gameScene_Atlas;
    private UIAtlas m_common4Atlas;
    private UIAtlas m_localizationText_Atlas;

    /// <summary>
    /// Language-specific counterparts filled by LoadLanguageBundleFromDisk; all four font fields
    /// receive the same bundle font.
    /// </summary>
    private UIFont m_futuraMdBTBigRef;
    private UIFont m_futuraMdBTSmallRef;
    private UIFont m_futuraXBlkBTRef;
    private UIFont m_futuraHelveticaRef;

    /// <summary>
    /// Set from the bundle for the two Chinese languages and set to null for every other language.
    /// </summary>
    private UIAtlas m_lobbyScene_AtlasRef;
    private UIAtlas m_gameScene_AtlasRef;
    private UIAtlas m_common4AtlasRef;
    private UIAtlas m_localizationText_AtlasRef;

    /// <summary>
    /// Base keys of the atlases looked up in a language bundle; GetAssetKeyForLanguage adds the
    /// language suffix to each one.
    /// </summary>
    private List<string> m_languageAtlasMap = new List<string>()
    {
        "Common_Atlas_4",
        "GameScene",
        "Lobby",
        "LocalizeText"
    };

    /// <summary>
    /// Font keys to load from each language's bundle; only the five languages added in Awake have
    /// entries.
    /// </summary>
    private Dictionary<string, List<string>> m_languageFontMap = new Dictionary<string, List<string>>();

    /// <summary>
    /// Maps a language name to its stored version string, which LocalizationVersionHasChanged
    /// compares with the target version.
    /// </summary>
    private Dictionary<string, string> m_localizationVersionInfo = new Dictionary<string, string>();

    #region monobehavior

    void OnApplicationPause(bool paused)
    {
        // Saved on pause because a mobile app may be killed in the background without reaching
        // OnApplicationQuit.
        if (paused)
        {
            SaveLocalizationVersionToDisk();
        }
        else
        {

        }
    }

    void OnApplicationQuit()
    {
        SaveLocalizationVersionToDisk();
    }

    void Awake()
    {
        // The version record loads first. When its file is missing, the dictionary stays empty and
        // every language counts as changed.
        LoadLocalizationVersionFromDisk();

        m_languageFontMap.Add(TextLanguage.TRADITIONALCHINESE.ToString(), new List<string>() { "UniversalFont" });
        m_languageFontMap.Add(TextLanguage.SIMPLIFIEDCHINESE.ToString(), new List<string>() { "UniversalFont" });
        m_languageFontMap.Add(TextLanguage.RUSSIAN.ToString(), new List<string>() { "UniversalFont" });
        m_languageFontMap.Add(TextLanguage.SPANISH.ToString(), new List<string>() { "UniversalFont" });
        m_languageFontMap.Add(TextLanguage.ITALIAN.ToString(), new List<string>() { "UniversalFont" });

        LoadFontsFromDisk();
    }

    void OnDestroy()
    {
        // Clears the replacement on each base font and atlas, so none keeps forwarding to another
        // asset after this service is destroyed.
        m_futuraMdBTBig.replacement = null;
        m_futuraMdBTSmall.replacement = null;
        m_futuraHelvetica.replacement = null;
        m_futuraXBlkBT.replacement = null;

        m_lobbyScene_Atlas.replacement = null;
        m_gameScene_Atlas.replacement = null;
        m_common4Atlas.replacement = null;
        m_localizationText_Atlas.replacement = null;
    }
    #endregion

    #region Load Local Asset

    private void LoadFontsFromDisk()
    {
        m_futuraMdBTBig = GetFontFromPath("Fonts", "Futura Md BT-Big");
        m_futuraMdBTSmall = GetFontFromPath("Fonts", "Futura Md BT-Small");
        m_futuraXBlkBT = GetFontFromPath("Fonts", "Futura XBlk BT");
        m_futuraHelvetica = GetFontFromPath("Fonts", "Helvetica");

        m_lobbyScene_Atlas = GetAtlasFromPath("Atlases", "Lobby");
        m_gameScene_Atlas = GetAtlasFromPath("Atlases", "GameScene");
        m_common4Atlas = GetAtlasFromPath("Atlases", "Common_Atlas_4");
        m_localizationText_Atlas = GetAtlasFromPath("Atlases", "LocalizationText");
    }


    private UIFont GetFontFromPath(string folder, string path)
    {
        // The resource must be a GameObject carrying a UIFont; otherwise the cast yields null and
        // the GetComponent call throws.
        GameObject go = Service.Get<AssetService>().LoadFromResource(folder, path) as GameObject;
        return go.GetComponent<UIFont>();
    }

    private UIFont GetFontFromAsset(Asset asset, string key, string language)
    {
        // Reads the prefab stored under the language-suffixed key in the loaded bundle's values.
        return (asset.Values[GetAssetKeyForLanguage(key, language)] as GameObject).GetComponent<UIFont>();
    }

    private UIAtlas GetAtlasFromPath(string folder, string path)
    {
        GameObject go = Service.Get<AssetService>().LoadFromResource(folder, path) as GameObject;
        return go.GetComponent<UIAtlas>();
    }

    private UIAtlas GetAtlasFromAsset(Asset asset, string key, string language)
    {
        return (asset.Values[GetAssetKeyForLanguage(key, language)] as GameObject).GetComponent<UIAtlas>();
    }

    #region Disk
    /// <summary>
    /// Check for language bundle existance
    /// </summary>
    private bool CheckIfLanguageBundleExists(string language)
    {
        // Looks for "<language>.assetbundle" inside the Localization folder under the temp path.
        return EvbeDorUtilities.CheckForExists(LocalPath.TempPath + "Localization", string.Format("{0}.assetbundle", language));
    }

    /// <summary>
    /// Checks whether the stored localization version of the language differs from the target version
    /// </summary>
    private bool LocalizationVersionHasChanged(string language)
    {
        if (m_localizationVersionInfo.ContainsKey(language))
        {
            // Compares as strings, so a stored "3" against a target of 4 reports a change; a
            // missing entry also counts as changed.
            return !m_localizationVersionInfo[language].Equals(GameStatus.TargetLocalizationVersion.ToString());
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Appends a language suffix to the key, so "Lobby" with SIMPLIFIEDCHINESE gives
    /// "Lobby_SC_Prefab"; any other language gives an empty string.
    /// </summary>
    private string GetAssetKeyForLanguage(string assetKey, string language)
    {
        if (language == TextLanguage.TRADITIONALCHINESE.ToString())
        {
            return string.Format("{0}_{1}", assetKey, "TC_Prefab");
        }
        else if (language == TextLanguage.SIMPLIFIEDCHINESE.ToString())
        {
            return string.Format("{0}_{1}", assetKey, "SC_Prefab");
        }
        else if (language == TextLanguage.RUSSIAN.ToString())
        {
            return string.Format("{0}_{1}", assetKey, "RU_Prefab");
        }
        else if (language == TextLanguage.SPANISH.ToString())
        {
            return string.Format("{0}_{1}", assetKey, "SP_Prefab");
        }
        else if (language == TextLanguage.ITALIAN.ToString())
        {
            return string.Format("{0}_{1}", assetKey, "IT_Prefab");
        }

        return string.Empty;
    }

    private IEnumerator LoadLanguageBundleFromDisk(string language)
    {
        string localPath = "Localization";

        List<string> keyList = new List<string>();

        // Only the two Chinese languages load atlases from their bundles; the other languages load
        // fonts alone.
        bool needToLoadAtlas = language == TextLanguage.SIMPLIFIEDCHINESE.ToString() || language == TextLanguage.TRADITIONALCHINESE.ToString();
        if (needToLoadAtlas)
        {
            foreach (string key in m_languageAtlasMap)
            {
                keyList.Add(GetAssetKeyForLanguage(key, language));
            }
        }

        // The language must be one of the five keys added in Awake; any other language throws
        // KeyNotFoundException here.
        foreach (string key in m_languageFontMap[language])
        {
            keyList.Add(GetAssetKeyForLanguage(key, language));
        }

        // Requests the collected keys from the bundle named after the language, then waits until
        // the load is done.
        Asset asset = Service.Get<AssetService>().LoadFromBundle(localPath, language, false, keyList);
        yield return asset.UntilDone;

        // All four fonts resolve to the same UniversalFont prefab, which is the only font key in
        // the map.
        m_futuraMdBTBigRef = GetFontFromAsset(asset, "UniversalFont",language);
        m_futuraMdBTSmallRef = GetFontFromAsset(asset, "UniversalFont", language);
        m_futuraXBlkBTRef = GetFontFromAsset(asset, "UniversalFont", language);
        m_futuraHelveticaRef = GetFontFromAsset(asset, "UniversalFont", language);

        if(needToLoadAtlas)
        {
            m_lobbyScene_AtlasRef = GetAtlasFromAsset(asset, "Lobby", language);
            m_gameScene_AtlasRef = GetAtlasFromAsset(asset, "GameScene", language);
            m_common4AtlasRef = GetAtlasFromAsset(asset, "Common_Atlas_4", language);
            m_localizationText_AtlasRef = GetAtlasFromAsset(asset, "LocalizeText", language);
        }
        else
        {
            // Non-Chinese languages clear the atlas refs, so values from an earlier Chinese load
            // do not remain.
            m_lobbyScene_AtlasRef = null;
            m_gameScene_AtlasRef = null;
            m_common4AtlasRef = null;
            m_localizationText_AtlasRef = null;
        }

        // The bundle is unloaded only after the components have been read from it.
        Service.Get<AssetService>().UnLoadFromBundle(localPath, language);
    }

    private void LoadLocalizationVersionFromDisk()
    {
        if (EvbeDorUtilities.CheckForExists(LocalPath.DataPath, EvbeDorConstants.LocalizationVersionFileName))
        {
            // The file holds encrypted JSON; it is decrypted before being parsed into the
            // dictionary.
            m_localizationVersionInfo = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, string>>(File.ReadAllText(LocalPath.DataPath + EvbeDorConstants.LocalizationVersionFileName).Decrypt());
        }
    }

    private void SaveLocalizationVersionToDisk()
    {
        // Creates the data folder if it is missing; CreateText then overwrites any previous file.
        Directory.CreateDirectory(LocalPath.DataPath);

        StreamWriter sw = File.CreateText(LocalPath.DataPath + EvbeDorConstants.LocalizationVersionFileName);
        sw.Write(JsonFx.Json.JsonWriter.Serialize(m_localizationVersionInfo).Encrypt());
        sw.Close();
    }

    #endregion
    
    #endregion
}
