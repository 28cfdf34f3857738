/*
 * Loads a unit's prefab, thumbnail and circle thumbnail from that unit's bundle and stores them in
 * a UnitAssetCollection by unit ID and asset type. A bit mask picks which parts to load, any part
 * already cached is skipped, and the bundle is unloaded at the end. getUnitResource reads back the
 * parts of the last unit loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityExtensions;

public class UnitBundleLoader : BundlerLoader
{
    public UnitBundleLoader()
    {
        m_unitAssets = new UnitAssetCollection();
    }

    public UnitBundleLoader(MonoBehaviour mono, UnitAssetCollection unitAssets)
    {
        m_mono = mono;
        m_unitAssets = unitAssets;
    }

    /// <summary>
    /// Flag values are PREFAB 2, THUMB 4 and CIRCLE 8. NB is 7 and ALL is 15, and both also set the
    /// 1 bit, which no single member uses.
    /// </summary>
    public enum UNIT_ASSET_TYPE
    {
        PREFAB = 1 << 1,
        THUMB = 1 << 2,
        NB = 1 << 0 | 1 << 1 | 1 << 2,
        CIRCLE = 1 << 3,
        ALL = 1 << 0 | 1 << 1 | 1 << 2 | 1 << 3
    };

    private static readonly string m_folder = "units/" + EvbeDor.EvbeDorUtilities.GetDeviceTypeKey() + "/";
    public static readonly string PREFAB = "p";

    public static readonly string ATLAS = "a";

    public static readonly string ATLAS_MAT = "m";

    public static readonly string ATLAS_TEX = "at";

    public static readonly string THUMBNAIL = "t";

    public static readonly string CIRCLE = "c";

    protected override void saveResouce(string key, Object asset)
    {
        m_unitAssets.setAsset(m_unitID, getTypeFromKey(key), asset);
    }

    public override void clear()
    {
        m_unitID = 0;
        m_url = string.Empty;
        m_unitAssets.clear();
    }

    public IEnumerator loadUnitResource(uint unitID
                                      , int unitBundleOption = (int)UNIT_ASSET_TYPE.ALL
                                      , bool overWrite = false
                                      , bool isAsync = false)
    {
        overWrite = false;
        m_unitID = unitID;
        // The bundle path is the device folder plus "u" and the ID, so unit 61 loads
        // "units/<device>/u61".
        string subPath = m_folder + "u" + m_unitID;
        SetURL(subPath);

        D.Warn("===load unit---- bundle from " + m_url);
        yield return m_mono.StartTask(loadBundleFlow()).UntilDone;

        // Only masked parts load. An option of 6 (PREFAB | THUMB) loads the prefab and the
        // thumbnail, while 6 & 8 is 0, so the circle is skipped.
        if ((unitBundleOption & (int)UNIT_ASSET_TYPE.PREFAB) != 0)
        {
            if (overWrite || !m_unitAssets.doesExist(unitID, UNIT_ASSET_TYPE.PREFAB))
            {
                // Asset keys are a prefix letter plus the ID padded to four digits, so unit 61's
                // prefab is "p0061". getTypeFromKey relies on that first letter.
                yield return m_mono.StartTask(loadAssetFlow(PREFAB + unitID.ToString("D4"), isAsync)).UntilDone;
                UnityEngine.Debug.Log("Loading prefab " + unitID);
            }
        }

        if ((unitBundleOption & (int)UNIT_ASSET_TYPE.THUMB) != 0)
        {
            if (overWrite || !m_unitAssets.doesExist(unitID, UNIT_ASSET_TYPE.THUMB))
            {
                yield return m_mono.StartTask(loadAssetFlow(THUMBNAIL + unitID.ToString("D4"), isAsync)).UntilDone;
                UnityEngine.Debug.Log("Loading thumbnail" + unitID);
            }
        }

        if ((unitBundleOption & (int)UNIT_ASSET_TYPE.CIRCLE) != 0)
        {
            if (overWrite || !m_unitAssets.doesExist(unitID, UNIT_ASSET_TYPE.CIRCLE))
            {
                yield return m_mono.StartTask(loadAssetFlow(CIRCLE + unitID.ToString("D4"), isAsync)).UntilDone;
                UnityEngine.Debug.Log("Loading circle thumbnail" + unitID);
            }
        }

        yield return m_mono.StartTask(unloadAssetFlow()).UntilDone;
        yield return null;
    }

    public Object getUnitResource(UNIT_ASSET_TYPE type)
    {
        if (m_unitAssets == null)
        {
            return null;
        }
        // Uses m_unitID, so this returns parts of the most recently loaded unit.
        return m_unitAssets.getAsset(m_unitID, type);
    }

    private UNIT_ASSET_TYPE getTypeFromKey(string key)
    {
        // Any first letter other than t or c maps to PREFAB, and an empty key would throw on
        // key[0].
        return key[0] == 'p' ? UNIT_ASSET_TYPE.PREFAB
             : key[0] == 't' ? UNIT_ASSET_TYPE.THUMB
             : key[0] == 'c' ? UNIT_ASSET_TYPE.CIRCLE
             : UNIT_ASSET_TYPE.PREFAB;
    }

    protected UnitAssetCollection m_unitAssets;
    protected MonoBehaviour m_mono;
    protected uint m_unitID;
}
