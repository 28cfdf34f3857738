using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityExtensions;
using EvbeDor;


/// <summary>
/// Keeps loaded unit assets in m_unitAssets, keyed by unit id and asset type.
/// </summary>
public class UnitAssetService : EvbeDor.CSingleton 
{
    protected UnitAssetCollection m_unitAssets;
    [SerializeField] protected int m_parallelLoadingCnt = 10;

    public UnitAssetService()
    {
    }

    void Awake()
    {
        init();
    }

    public void init(){
        m_unitAssets = new UnitAssetCollection();
    }

    public UnityEngine.Object getAsset(uint unitID, UnitBundleLoader.UNIT_ASSET_TYPE assetType = UnitBundleLoader.UNIT_ASSET_TYPE.PREFAB){
        UnityEngine.Object ret = null;
        if (m_unitAssets != null) {
            ret = m_unitAssets.getAsset (unitID, assetType);
        }
        return ret;
    }

    /// <summary>
    /// Returns an empty list rather than null when nothing has been created yet.
    /// </summary>
    public List<uint> getAssetKeys()
    {
        List<uint> ret = new List<uint>(); ;

        if (m_unitAssets != null) {
            ret = m_unitAssets.getAssetKeys();
        } 

        return ret;
    }

    public bool isUnitLoaded(uint unitID, UnitBundleLoader.UNIT_ASSET_TYPE assetType)
    {
        return ( m_unitAssets != null && m_unitAssets.doesExist (unitID, assetType));
    }

    public bool isUnitLoaded(uint unitID)
    {
        return ( m_unitAssets != null && m_unitAssets.doesExist (unitID));
    }

    /// <summary>
    /// True both before init and after every asset has been removed.
    /// </summary>
    public bool isNotLoaded()
    {
        return (m_unitAssets == null || m_unitAssets.getAssetCnt() == 0);
    }

    public void Clear()
    {
        if (m_unitAssets != null) {
            m_unitAssets.clear();
        }
    }

    public void Clear(uint unitId, UnitBundleLoader.UNIT_ASSET_TYPE assetType = UnitBundleLoader.UNIT_ASSET_TYPE.ALL)
    {
        m_unitAssets.remove (unitId, assetType);
    }

    /// <summary>
    /// Used to a list of loadFlow type of IEnumerator for Multiple units without parallel execution
    /// </summary>
    /// <returns>The load task.</returns>
    /// <param name="unitList">Unit list.</param>
    /// <param name="assetType">Asset type.</param>
    /// <param name="overWrite">If set to <c>true</c> over write.</param>
    /// <param name="isAsync">If set to <c>true</c> is async.</param>
    public List<Task> generateListLoadTask(List<uint> unitList,
        UnitBundleLoader.UNIT_ASSET_TYPE assetType = UnitBundleLoader.UNIT_ASSET_TYPE.PREFAB,
        bool overWrite = false,
        bool isAsync = false)
    {
        // Created here too, so tasks can be built before Awake has run.
        if (m_unitAssets == null) {
            m_unitAssets = new UnitAssetCollection();    
        }

        List<Task> tasks = new List<Task> ();
        foreach (uint unitId in unitList) {
            tasks.Add (new Task (this, loadSingleUnitFlow (unitId, assetType, overWrite, isAsync)));
        }

        return tasks;
    }

    public Task generateSingleFlow(uint unitId,
        UnitBundleLoader.UNIT_ASSET_TYPE assetType = UnitBundleLoader.UNIT_ASSET_TYPE.PREFAB,
        bool overWrite = false,
        bool isAsync = false)
    {
        return new Task (this, loadSingleUnitFlow (unitId, assetType, overWrite, isAsync));
    }

    public IEnumerator loadMultipleUnits(List<uint> unitList,
        UnitBundleLoader.UNIT_ASSET_TYPE assetType = UnitBundleLoader.UNIT_ASSET_TYPE.PREFAB,
        bool overWrite = false,
        bool isAsync = false)
    {
        foreach (uint unitId in unitList) {
            // Each unit finishes loading before the next one starts.
            yield return StartCoroutine (loadSingleUnitFlow (unitId, assetType, overWrite, isAsync));
        }

        yield return null;
    }

    public IEnumerator loadSingleUnitFlow(uint munitId,
        UnitBundleLoader.UNIT_ASSET_TYPE assetType = UnitBundleLoader.UNIT_ASSET_TYPE.PREFAB,
        bool overWrite = false,
        bool isAsync = false)
    {
        // The loader writes into the shared m_unitAssets, so m_unitAssets must already exist when
        // this runs.
        UnitBundleLoader loader = new UnitBundleLoader (this, m_unitAssets);

        // An asset already held skips the load even when overWrite is true. overWrite only reaches
        // the loader.
        if (!m_unitAssets.doesExist(munitId, assetType))
        {
            yield return this.StartTask(loader.loadUnitResource (munitId, (int)assetType, overWrite, isAsync)).UntilDone;
        }
        yield return null;
    }

    /// <summary>
    /// Starts loading every asset of a player's unit (prefab, thumbnail, circle), without waiting.
    /// </summary>
    public void Load(Unit unit)
    {
        StartCoroutine(loadSingleUnitFlow(unit.unit_id, UnitBundleLoader.UNIT_ASSET_TYPE.ALL));
    }

    /// <summary>
    /// Starts loading an enemy's prefab, the figure the battle shows, without waiting.
    /// </summary>
    public void Load(MobUnit unit)
    {
        StartCoroutine(loadSingleUnitFlow(unit.mobId, UnitBundleLoader.UNIT_ASSET_TYPE.PREFAB));
    }

    // Units whose character load has run to its end (found in a bundle or not), and those loading.
    protected List<uint> m_characterIds = new List<uint>();
    protected List<uint> m_loadingCharacterIds = new List<uint>();

    /// <summary>
    /// True once the unit's character load has ended; without a bundle its art then comes from
    /// Resources (MUnit). The first call for a unit not yet loading starts that load.
    /// </summary>
    public bool IsCharacterIdLoaded(uint unitId)
    {
        // Once a unit's load has ended, this stays true. While the load runs, no second load is
        // started.
        if (m_characterIds.Contains(unitId))
        {
            return true;
        }
        if (!m_loadingCharacterIds.Contains(unitId))
        {
            LoadCharacterForPlayer(unitId, null);
        }
        return false;
    }

    /// <summary>
    /// Loads the character of a unit the player gets: its prefab and thumbnail (NB). onLoaded runs
    /// when the load has ended.
    /// </summary>
    public Coroutine LoadCharacterForPlayer(uint unitId, Action onLoaded)
    {
        // Nothing here checks for a load already running; IsCharacterIdLoaded makes that check
        // before calling.
        m_loadingCharacterIds.Add(unitId);
        return StartCoroutine(loadCharacterFlow(unitId, onLoaded));
    }

    private IEnumerator loadCharacterFlow(uint unitId, Action onLoaded)
    {
        yield return this.StartTask(loadSingleUnitFlow(unitId, UnitBundleLoader.UNIT_ASSET_TYPE.NB)).UntilDone;
        // The id is listed as loaded whether or not a bundle held the asset. The Contains check
        // keeps each id listed once.
        m_loadingCharacterIds.Remove(unitId);
        if (!m_characterIds.Contains(unitId))
        {
            m_characterIds.Add(unitId);
        }
        // This runs after the id is listed, so the callback already sees IsCharacterIdLoaded
        // return true.
        onLoaded.InvokeEvent();
    }

    /// <summary>
    /// Unit bundles (UnitBundleLoader) hold no weapon asset of their own, only the prefab, thumbnail
    /// and circle; the weapon can only come with the prefab, which this makes sure is held.
    /// </summary>
    public Coroutine LoadWeaponForPlayer(uint unitId)
    {
        return StartCoroutine(loadSingleUnitFlow(unitId, UnitBundleLoader.UNIT_ASSET_TYPE.PREFAB));
    }

    /// <summary>
    /// Loads the rest of the unit's art, the circle thumbnail its lists and squads show.
    /// </summary>
    public Coroutine FinalizeLoadingForPlayer(uint unitId)
    {
        return StartCoroutine(loadSingleUnitFlow(unitId, UnitBundleLoader.UNIT_ASSET_TYPE.ALL));
    }
}
