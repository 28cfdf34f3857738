/*
 * Static helpers shared across the game: opening unit detail popups with a matching HUD layout,
 * combo damage formulas, unit thumbnails with a fallback texture, layer and FX toggling over
 * GameObject hierarchies, anchor data read from a CSV resource, relative time text, prefab
 * unloading that spares squad units, boss scaling by screen ratio, and entry checks that show a
 * popup and return true when play is blocked. Most helpers reach game state through Service.Get or
 * the GameLoader singleton rather than through parameters. m_disabledFx carries state between
 * calls: DisableAllFx fills it and OnEnableAllFx empties it, so they are meant to be used as a
 * pair in that order.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using EvbeDor;
using UnityExtensions;

public class GameUtility
{
        private static GalnovoAction m_shopButtonDisabledMethod;

        private static GalnovoAction m_gachaButtonDisabledMethod;

        private static GalnovoAction m_friendButtonDisabledMethod;

        private static GalnovoAction m_questButtonDisabledMethod;

        private static GalnovoAction m_shopButtonDisabled2Method;

        /// <summary>
        /// Records the FX objects that DisableAllFx switched off, so OnEnableAllFx can turn the
        /// same objects back on. It keeps growing across repeated DisableAllFx calls until
        /// OnEnableAllFx clears it.
        /// </summary>
        private static List<GameObject> m_disabledFx = new List<GameObject>();

    public static void OpenHUD(bool bOpen, HUDService.HUDType type = HUDService.HUDType.Both)
    {
        HUDService hudService = Service.Get<HUDService>();
        hudService.OpenHUD(bOpen, type);
    }

    /// <summary>
    /// Shows the detail popup for a unit the player need not own, using a throwaway Unit with ID 0
    /// that is marked locked and built from the template id. For a level above 1 it adds the XP
    /// that GetLevelXP reports for level - 1, so level 1 or below shows the base unit.
    /// </summary>
    public static void LaunchUnitDetailDisplay(uint unit_id, int level, GalnovoAction callback = null, bool _openHUDAfterExtraAction =false, bool showlock =true)
    {
        Unit unit = new Unit
        {
            ID = 0,
            unit_id = unit_id,
            is_locked = true
        };

        if (level > 1)
        {
            unit.AddXP((int)unit.GetLevelXP(level - 1));
        }

        Service.Get<PopupService>().ShowUnitDetail(unit, callback, _openHUDAfterExtraAction, showlock);
        // The detail view keeps the top HUD bar visible and hides the bottom one. Every detail
        // launcher here ends with this same pair of calls.
        GameUtility.OpenHUD(true, HUDService.HUDType.Top);
        GameUtility.OpenHUD(false, HUDService.HUDType.Bottom);
    }

    /// <summary>
    /// Shows the detail popup for an existing unit. A null unit returns before any popup is shown
    /// or the HUD is changed.
    /// </summary>
    public static void LaunchUnitDetailDisplay(Unit unit, GalnovoAction callback = null, bool _openHUDAfterExtraAction = false, bool showlock = true)
    {
        if (unit == null)
        {
            return;
        }
        // Copy creation to prevent issues with detail refreshing on LevelUp
        Unit copy = new Unit(unit);
        Service.Get<PopupService>().ShowUnitDetail(copy, callback, _openHUDAfterExtraAction, showlock);
        GameUtility.OpenHUD(true, HUDService.HUDType.Top);
        GameUtility.OpenHUD(false, HUDService.HUDType.Bottom);
    }

    /// <summary>
    /// Opens the swipeable detail view, which takes no unit here, and applies the same layout: top
    /// HUD on, bottom HUD off.
    /// </summary>
    public static void LaunchUnitDetailDisplaySwipe(GalnovoAction callback = null, bool _openHUDAfterExtraAction = false)
    {
        Service.Get<PopupService>().ShowUnitDetailSwipe(callback, _openHUDAfterExtraAction);
        GameUtility.OpenHUD(true, HUDService.HUDType.Top);
        GameUtility.OpenHUD(false, HUDService.HUDType.Bottom);
    }
    /// <summary>
    /// Combo attack bonus for a single-hit unit: a base value from ATK_GAIN_TABLE by hit number,
    /// plus a level term summed piecewise over level brackets. Example: comboHitNumber 3 and level
    /// 12 give base 40. Level 12 exceeds 10, so the bracket is 3, and the level term is (12-10)*20
    /// + (10-8)*10 + (8-1)*5 = 40 + 20 + 35 = 95, for a total of 135.
    /// </summary>
    public static int CalculateSingleHitDemage(int comboHitNumber, int level)
    {
        int[] ATK_GAIN_SCALE = { 0, 5, 10, 20 };
        int[] ATK_GAIN_TABLE = { 0, 50, 45, 40, 35, 30, 25, 20, 15, 10, 5 };
        int[] ATK_BRACKET = { 1, 8, 10, 13 };
        // A hit number of 11 or more reuses the last entry (5). A negative hit number indexes out
        // of range and throws.
        int base_increase = comboHitNumber < ATK_GAIN_TABLE.Length ? ATK_GAIN_TABLE[comboHitNumber] : ATK_GAIN_TABLE[ATK_GAIN_TABLE.Length -1] ;
        int bracket = 0;
        // Searches from the highest threshold down, starting at index Length-2, so the last
        // bracket value 13 is never tested. Any level above 10 lands in bracket 3 and keeps the
        // top scale. Level 1 or below leaves the bracket at 0 and adds nothing.
        for( int i= ATK_BRACKET.Length -2; i>=0 ; --i)
        {
            if (level > ATK_BRACKET[i])
            {
                bracket = i + 1;
                break;
            }
        }
        if (bracket > 0)
        {
            int lev = level;
            int multi = 0;
            // Walks the brackets downward. Levels that fall inside each bracket are multiplied by
            // that bracket's scale, then lev drops to the bracket's lower bound.
            for (int i = bracket; i > 0; --i)
            {
                int rangeLev = lev - ATK_BRACKET[i - 1];
                multi += rangeLev * ATK_GAIN_SCALE[i];
                lev = ATK_BRACKET[i - 1];
            }

            //remaining
            base_increase += multi;
        }
        Debug.Log("CalculateSingleHitDemage Result  " + base_increase);
        return base_increase;
    }
    /// <summary>
    /// Same piecewise formula as CalculateSingleHitDemage, with smaller tables. Example:
    /// comboHitNumber 1 and level 9 give base 30. Level 9 exceeds 8, so the bracket is 2, and the
    /// level term is (9-8)*6 + (8-1)*3 = 6 + 21 = 27, for a total of 57.
    /// </summary>
    public static int CalculateMultiHitDemage(int comboHitNumber, int level)
    {
        int[] ATK_GAIN_SCALE = { 0, 3, 6, 9 };
        int[] ATK_GAIN_TABLE = { 0, 30, 27, 24, 21, 18, 15, 12, 9, 6, 3 };
        int[] ATK_BRACKET = { 1, 8, 10, 13 };
        int base_increase = comboHitNumber < ATK_GAIN_TABLE.Length ? ATK_GAIN_TABLE[comboHitNumber] : ATK_GAIN_TABLE[ATK_GAIN_TABLE.Length - 1];
        int bracket = 0;
        for (int i = ATK_BRACKET.Length - 2; i >= 0; --i)
        {
            if (level > ATK_BRACKET[i])
            {
                bracket = i + 1;
                break;
            }
        }
        if (bracket > 0)
        {
            int lev = level;
            int multi = 0;
            for (int i = bracket; i > 0; --i)
            {
                int rangeLev = lev - ATK_BRACKET[i - 1];
                multi += rangeLev * ATK_GAIN_SCALE[i];
                lev = ATK_BRACKET[i - 1];
            }

            //remaining
            base_increase += multi;
        }
        Debug.Log("CalculateMultiHitDemage Result  " + base_increase);
        return base_increase;
    }

    /// <summary>
    /// Left-pads the id with zeros to four characters, so 42 becomes "0042". Ids of four or more
    /// digits come back unchanged.
    /// </summary>
    public static string formatPrefabName(uint unitId)
    {
        string unitIdStr = unitId.ToString();
        int difference = 4 - unitIdStr.Length;
        for (int i = 0; i < difference; ++i)
        {
            unitIdStr = unitIdStr.Insert(0, "0");
        }

        return unitIdStr;
    }

    /// <summary>
    /// String form of the same padding: "7" becomes "0007". Strings of four or more characters are
    /// returned as given.
    /// </summary>
    public static string formatPrefabName(string prefabName)
    {
        int difference = 4 - prefabName.Length;
        for (int i = 0; i < difference; ++i)
        {
            prefabName = prefabName.Insert(0, "0");
        }

        return prefabName;
    }

    /// <summary>
    /// Yields an endless sequence of values picked uniformly at random with replacement, so callers
    /// must stop it with Take or a break. The values are copied into a list when enumeration
    /// starts. An empty dictionary makes rand.Next(0) return 0, and indexing the empty list throws.
    /// </summary>
    public static IEnumerable<TValue> RandomValues<TKey, TValue>(IDictionary<TKey, TValue> dict)
    {
        System.Random rand = new System.Random();
        List<TValue> values = Enumerable.ToList(dict.Values);
        int size = dict.Count;
        while (true)
        {
            yield return values[rand.Next(size)];
        }
    }

    /// <summary>
    /// Projects a screen point through the active UI camera onto the z = 0 plane and returns the
    /// hit point. If the ray never meets that plane, for example because it runs parallel to it,
    /// Vector3.zero is returned.
    /// </summary>
    public static Vector3 calculateTouchPositionFromScreenPoint(Vector2 screenPoint)
    {
        Ray ray = UICamera.currentCamera.ScreenPointToRay(screenPoint);
        float distanceToPlane = 0f;
        Plane plane = new Plane(Vector3.back, Vector3.zero);
        Vector3 touchPos = Vector3.zero;

        if (plane.Raycast(ray, out distanceToPlane))
        {
            touchPos = ray.GetPoint(distanceToPlane);
        }
        return touchPos;
    }

    /// <summary>
    /// Uses the unit's own thumbnail when one is available. A null unit or a missing texture logs a
    /// warning and falls back to the btn_add texture.
    /// </summary>
    public static Texture GetIconThumbnailTextureForUnit(Unit unit)
    {
        Texture texture = null;
        if (unit != null)
        {
            texture = unit.GetIconThumbnailTexture();
        }

        if (texture == null)
        {
            if (unit == null)
            {
                D.Warn("[GetIconThumbnailTextureForUnit] Unit is null");
            }
            else
            {
                D.Warn("[GetIconThumbnailTextureForUnit] No thumbnail for unitID " + unit.unit_id);
            }
            texture = Resources.Load<Texture>("Textures/UnitThumbNails/btn_add");
        }
        return texture;
    }


    public static Texture GetIconThumbnailTextureForUnitID(uint unit_id)
    {
        // D4 pads the id to four digits (7 gives 0007), the same padding formatPrefabName applies.
        Texture texture = Resources.Load<Texture>("Textures/UnitThumbNails/" + unit_id.ToString("D4"));

        if (texture == null)
        {
            D.Warn("[GetIconThumbnailTextureForUnit] No thumbnail for unitID " + unit_id);

            texture = Resources.Load<Texture>("Textures/UnitThumbNails/btn_add");
        }

        return texture;
    }

    /// <summary>
    /// Comparison for sorting by element. It ranks red as 1 through yellow as 5 and returns -1 when
    /// a ranks higher, so a sort puts yellow first and red last. An element missing from the map
    /// compares equal to everything.
    /// </summary>
    public static int CompareUnitElement(MUnit.enumUnitElement a, MUnit.enumUnitElement b)
    {
        Dictionary<MUnit.enumUnitElement, int> enum_dic = new Dictionary<MUnit.enumUnitElement, int>()
        {
            {MUnit.enumUnitElement.eRED, 1},
            {MUnit.enumUnitElement.eBLUE, 2},
            {MUnit.enumUnitElement.eGREEN, 3},
            {MUnit.enumUnitElement.ePURPLE, 4},
            {MUnit.enumUnitElement.eYELLOW, 5}
        };
        if (!enum_dic.ContainsKey(a) || !enum_dic.ContainsKey(b))
        {
            return 0;
        }

        if (enum_dic[a] == enum_dic[b])
        {
            return 0;
        }
        else if (enum_dic[a] > enum_dic[b])
        {
            return -1;
        }
        else if (enum_dic[a] < enum_dic[b])
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Maps a skill target colour to the matching tile colour. AllElements, and any value without a
    /// case, give kEmpty.
    /// </summary>
    public static Tile.TileType ConvertTargetEffectTypeToTileType(SkillManager.TargetEffectType targetEffectType)
    {       
        Tile.TileType type = Tile.TileType.kEmpty;

        switch (targetEffectType)
        {
            case SkillManager.TargetEffectType.enumTargetEffectTypeBlue:
                type = Tile.TileType.kBlue;
                break;

            case SkillManager.TargetEffectType.enumTargetEffectTypeGreen:
                type = Tile.TileType.kGreen;
                break;

            case SkillManager.TargetEffectType.enumTargetEffectTypePink:
                type = Tile.TileType.kPink;
                break;

            case SkillManager.TargetEffectType.enumTargetEffectTypePurple:
                type = Tile.TileType.kPurple;
                break;

            case SkillManager.TargetEffectType.enumTargetEffectTypeRed:
                type = Tile.TileType.kRed;
                break;

            case SkillManager.TargetEffectType.enumTargetEffectTypeYellow:
                type = Tile.TileType.kYellow;
                break;

            case SkillManager.TargetEffectType.enumTargetEffectTypeAllElements:
                type = Tile.TileType.kEmpty;
                break;
        }

       return type;
    }

    /// <summary>
    /// Sets the layer on obj and on every descendant, depth first. The enum is cast to its int
    /// layer index.
    /// </summary>
    public static void SetLayerRecursively(GameObject obj, BH6Constants.GameLayer layer)
    {
        obj.layer = (int)layer;
        foreach (Transform child in obj.transform)
        {
            SetLayerRecursively(child.gameObject, layer);
        }
    }

    /// <summary>
    /// Deactivates every active object tagged RobotFX, then every one tagged RobotEyeFX, recording
    /// each in m_disabledFx. FindGameObjectsWithTag returns only active objects, so objects that
    /// were already hidden are not recorded and stay hidden after OnEnableAllFx.
    /// </summary>
    public static void DisableAllFx()
    {
        GameObject[] listobj = GameObject.FindGameObjectsWithTag("RobotFX");

        foreach(GameObject obj in listobj)
        {
            m_disabledFx.Add(obj);
            obj.SetActive(false);
        }

        listobj = GameObject.FindGameObjectsWithTag("RobotEyeFX");
        foreach (GameObject obj in listobj)
        {
            m_disabledFx.Add(obj);
            obj.SetActive(false);
        }
    }
    /// <summary>
    /// Turns back on the FX that DisableAllFx turned off, skipping any destroyed since.
    /// </summary>
    public static void OnEnableAllFx()
    {
        foreach (GameObject obj in m_disabledFx)
        {
            if (obj != null)
                obj.SetActive(true);
        }
        // Clearing the list lets the next DisableAllFx start a fresh record.
        m_disabledFx.Clear();
    }

    /// <summary>
    /// Appends every descendant of prefab whose tag equals tag, in depth-first pre-order. The root
    /// prefab itself is never tested. There is no duplicate check, so two calls with the same
    /// container add each match twice.
    /// </summary>
    public static void AddTaggedChildRecursively(List<GameObject> container, GameObject prefab, string tag)
    {
        foreach(Transform child in prefab.transform)
        {
            if (child.tag == tag)
                container.Add(child.gameObject);
            AddTaggedChildRecursively(container, child.gameObject, tag);
        }
    }
    /// <summary>
    /// Gathers all tagged descendants first, then sets each one active or inactive. The root object
    /// keeps its own state.
    /// </summary>
    public static void SetFX(bool value, GameObject prefab, string tag)
    {
        List<GameObject> FXList = new List<GameObject>();
        AddTaggedChildRecursively(FXList, prefab, tag);

        foreach (GameObject obj in FXList)
        {
            obj.SetActive(value);
        }
    }

    /// <summary>
    /// Reads the UI_AnchorPoint CSV resource into a map from template unit id to anchor offset and
    /// scale. Row 0 is skipped as a header, and columns 0 to 4 hold id, x, y, scaleX and scaleY.
    /// </summary>
    public static Dictionary<uint, CustomAnchorPoint> LoadAnchorPointFromDisk()
    {
        Dictionary<uint, CustomAnchorPoint> anchorDB = new Dictionary<uint, CustomAnchorPoint>();

        string fileLocation = "Textures/UnitUIFrame/";
        string fileName = "UI_AnchorPoint";
        TextAsset anchorCsv = Service.Get<AssetService>().LoadFromResource(fileLocation, fileName) as TextAsset;

        List<List<string>> unitForceDetails = anchorCsv.text.Parse();
        for (int i = 1; i < unitForceDetails.Count; ++i)
        {
            uint templateUnitID = uint.Parse(unitForceDetails[i][0].Trim());

            CustomAnchorPoint customAnchor = new CustomAnchorPoint();
            // The invariant culture makes 1.5 parse the same way on devices whose locale uses a
            // decimal comma.
            customAnchor.x = float.Parse(unitForceDetails[i][1].Trim(), CultureInfo.InvariantCulture);
            customAnchor.y = float.Parse(unitForceDetails[i][2].Trim(), CultureInfo.InvariantCulture);
            customAnchor.scaleX = float.Parse(unitForceDetails[i][3].Trim(), CultureInfo.InvariantCulture);
            customAnchor.scaleY = float.Parse(unitForceDetails[i][4].Trim(), CultureInfo.InvariantCulture);

            // When ids repeat, the first row wins; later rows with that id are warned about and
            // dropped.
            if(anchorDB.ContainsKey(templateUnitID))
            {
                D.Warn("Similar Key Detected. Ensure CSV does not contain duplicate keys");
                continue;
            }

            anchorDB.Add(templateUnitID, customAnchor);
        }

        return anchorDB;
    }

    /// <summary>
    /// These accessors read through GameLoader.Instance. The casts throw InvalidCastException if
    /// the stored objects are of another type.
    /// </summary>
    public static GamePlayer GetGamePlayer()
    {
        return (GamePlayer)GameLoader.Instance.GameStateManager.GamePlayer;
    }

    public static GameMetaManager GetMetaManager()
    {
        return (GameMetaManager)GameLoader.Instance.MetaDataManager;
    }

    public static GameStateManager GetGameStateManager()
    {
        return GameLoader.Instance.GameStateManager;
    }

    /// <summary>
    /// The loot the enemies of the current battle's level can drop; empty without a battle or level.
    /// </summary>
    public static List<MMasterLoot> GetLootStatus()
    {
        BattleData data = Service.Get<BattleManager>().currentBattleData;
        MLevelStats level = (data != null) ? data.GetLevelStats() : null;
        return (level != null) ? level.GetLootItems() : new List<MMasterLoot>();
    }

    public static uint GetUniqueID()
    {
        return GetGamePlayer().GetUniqueID;
    }

    public static double GetCurrentServerTimeDiff()
    {
        return GetGamePlayer().server_time_difference;
    }

    /// <summary>
    /// "How many days ago was it?"
    /// </summary>
    public static string ConvertLongToDateText(long time, bool login_time = true)
    {
        string convertedText;
        long timeToday = EvbeDorUtilities.CurrentTimeStamp();
        long totalSec = timeToday - time;

        // For login times, a future timestamp is clamped to zero and reads as 0 minutes. Otherwise
        // the absolute gap is used, so future times read the same way as past ones.
        if (login_time)
            totalSec = totalSec < 0 ? 0 : totalSec;
        else
            totalSec = System.Math.Abs(totalSec);

        if (totalSec / BH6Constants.YEAR_IN_SECONDS > 0)    //1 year=31536000 seconds
        {
            long num = totalSec / BH6Constants.YEAR_IN_SECONDS;
            convertedText = num > 1 ? num + " " + Text.Get("YEARS") : num + " " + Text.Get("YEAR"); //x Years ago
        }
        else if (totalSec / BH6Constants.MONTH_IN_SECONDS > 0)    //1 month=2628000 seconds
        {
            long num = totalSec / BH6Constants.MONTH_IN_SECONDS;
            convertedText = num > 1 ? num + " " + Text.Get("MONTHS") : num + " " + Text.Get("MONTH");  //x Months ago
        }
        else if (totalSec / BH6Constants.WEEK_IN_SECONDS > 0) //1 week=604800 seconds
        {
            long num = totalSec / BH6Constants.WEEK_IN_SECONDS;
            convertedText = num > 1 ? num + " " + Text.Get("WEEKS") : num + " " + Text.Get("WEEK");  //x Weeks ago
        }
        else if (totalSec / BH6Constants.DAY_IN_SECONDS > 0)  //1 day=86400 seconds
        {
            long num = totalSec / BH6Constants.DAY_IN_SECONDS;
            convertedText = num > 1 ? num + " " + Text.Get("DAYS") : num + " " + Text.Get("DAY");  //x Days ago
        }
        else if (totalSec / BH6Constants.HOUR_IN_SECONDS > 0)   //1 hour=3600 seconds
        {
            long num = totalSec / BH6Constants.HOUR_IN_SECONDS;
            convertedText = num > 1 ? num + " " + Text.Get("HOURS") : num + " " + Text.Get("HOUR");  //x Hours ago
        }
        else //1 minute=60 seconds
        {
            // Minutes have no singular form, and any gap under 60 seconds gives 0 followed by the
            // MINS text.
            convertedText = totalSec/BH6Constants.MINUTE_IN_SECONDS + " " + Text.Get("MINS");    //x Minutes ago
        }

        return convertedText;
    }

    /// <summary>
    /// Frees loaded unit prefabs, except those for the player's formations and for the current
    /// quest leader. The keep list is complete before any Clear call. Only PREFAB assets are
    /// cleared, so other asset types for those ids are left loaded.
    /// </summary>
    public static void UnloadOtherPrefabs()
    {
        UnitAssetService service = Service.Get<UnitAssetService>();
        if (service != null)
        {
            List<uint> unitIds = LoadSquadOnlyList();
            foreach (uint unitId in unitIds)
            {
                UnityEngine.Debug.Log("dont remove " + unitId);
            }
            if (QuestStatus.m_currentaID != null && QuestStatus.m_currentaID.leader != null)
            {
                unitIds.Add(QuestStatus.m_currentaID.leader.unit_id);
            }
            
            List<uint> assetKeys = service.getAssetKeys();
            foreach (uint id in assetKeys)
            {
                if (!unitIds.Contains(id))
                {
                    service.Clear(id, UnitBundleLoader.UNIT_ASSET_TYPE.PREFAB);
                }
            }
        }
    }

    /// <summary>
    /// Collects the ids to keep loaded: every unit of the selected formation, plus the unit at
    /// index 0 of each other non-empty formation, skipping duplicates. If GetActiveFormation
    /// returns null for one formation, the loop stops and later formations are not checked.
    /// </summary>
    public static List<uint> LoadSquadOnlyList()
    {
        List<uint> exceptions = new List<uint>();
        GamePlayer gp = GameUtility.GetGamePlayer();
        List<Unit> currFormation = gp.GetSelectedFormation();
        if (currFormation != null && currFormation.Count > 0)
        {
            foreach (var unit in currFormation)
            {
                if (unit != null && !exceptions.Contains(unit.unit_id))
                {
                    exceptions.Add(unit.unit_id);
                }
            }
        }
        List<List<int>> formations = gp.formations;
        if (formations != null)
        {
            for (int i = 0; i < formations.Count; i++)
            {
                // The selected formation was already added in full above.
                if (i == gp.curr_formation_id)
                {
                    continue;
                }
                if (formations[i].Count > 0)
                {
                    List<Unit> tempFormation = gp.GetActiveFormation(i);
                    if (tempFormation == null)
                    {
                        break;
                    }
                    if (!exceptions.Contains(tempFormation[0].unit_id))
                    {
                        exceptions.Add(tempFormation[0].unit_id);
                    }
                }
            }
        }
        return exceptions;
    }

    /// <summary>
    /// Cuts the string to lengthToDisplay characters and appends three dots, so ("Guardian", 5)
    /// gives "Guard...", eight characters in all. A string no longer than the limit comes back
    /// unchanged.
    /// </summary>
    public static string TruncateString(string originalString, int lengthToDisplay)
    {
        if (originalString.Length <= lengthToDisplay)
            return originalString;

        //Otherwise must exceded the limit
        string stringToConvert = originalString.Substring(0, lengthToDisplay);
        stringToConvert += "...";

        return stringToConvert;
    }

    /// <summary>
    /// Replaces escape text written as a backslash, u and four hex digits with a plain hyphen or
    /// space. Actual Unicode characters in the string are not touched.
    /// </summary>
    public static string CleanText(string originalText)
    {
        Dictionary<string, string> charEncodings = new Dictionary<string, string>();
        charEncodings.Add("\\u2013", "-");
        charEncodings.Add("\\u00a0", " ");

        string cleanedText = originalText;

        foreach(KeyValuePair<string, string> kvp in charEncodings)
        {
           cleanedText = cleanedText.Replace(kvp.Key, kvp.Value);     
        }

        return cleanedText;
    }

    /// <summary>
    /// Compares height over width against the midpoint of 4:3 and 16:9, about 1.556. A 1080x1920
    /// portrait screen gives 1.778 and counts as wide, while 1536x2048 gives 1.333 and does not.
    /// Any landscape screen gives a ratio below 1 and never counts as wide.
    /// </summary>
    public static bool isWideScreen()
    {
        float width = (float)Screen.width;
        float height = (float)Screen.height;
        float aspectRatio = height / width;
        float std4_3 = 4.0f / 3.0f;
        float std16_9 = 16.0f / 9.0f;

        return aspectRatio > (std4_3 + std16_9) / 2;
    }

    /// <summary>
    /// Shrinks tall bosses on wide screens. The boss's widget height picks a scale between
    /// WIDE_SCREEN_BOSS_MAX_SCALE at MIN_BOSS_HEIGHT and WIDE_SCREEN_BOSS_MIN_SCALE at
    /// MAX_BOSS_HEIGHT. Every other case resets the scale to one.
    /// </summary>
    public static void setBossScale(GameObject boss, bool isBoss)
    {
        if (boss == null)
        {
            return;
        }

        if (isBoss && isWideScreen())
        {
            Bounds bossBounds = NGUIMath.CalculateRelativeWidgetBounds(boss.transform, boss.transform, true);
            float unitHeight = bossBounds.extents.y * 2.0f;
            // Vector3.Lerp interpolates height as x and scale as y at the same time, and only y is
            // read. Lerp clamps t to the range 0 to 1, so heights outside the range get the end
            // scales.
            Vector3 scale = Vector3.Lerp(new Vector3(BH6Constants.MIN_BOSS_HEIGHT, BH6Constants.WIDE_SCREEN_BOSS_MAX_SCALE), new Vector3(BH6Constants.MAX_BOSS_HEIGHT, BH6Constants.WIDE_SCREEN_BOSS_MIN_SCALE), (unitHeight - BH6Constants.MIN_BOSS_HEIGHT) / (BH6Constants.MAX_BOSS_HEIGHT - BH6Constants.MIN_BOSS_HEIGHT));
            float whichScaleFactorToRead = scale.y;
            boss.transform.localScale = new Vector3(whichScaleFactorToRead, whichScaleFactorToRead, 1.0f);
        }
        else
        {
            boss.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Returns true and shows a download prompt when the full package list reports missing
    /// resources. Returns false if any service or list is null, or if nothing is missing.
    /// </summary>
    public static bool CheckForDLC()
    {
        ResourceService resourceService = Service.Get<ResourceService>();
        if (resourceService != null)
        {
            List<MBaseObject> fullPackageList = resourceService.GetFullPackage();
            if (fullPackageList != null)
            {
                List<Dictionary<string, object>> missingList = resourceService.GetMissingResources(fullPackageList);
                if ((missingList != null) && (missingList.Count > 0))
                {
                    AnalyticsManager.trackDLCPopup();
                    PopupService pop_service = Service.Get<PopupService>();

                    string ok = Text.Get("DLC_BUTTON");
                    // The confirm button checks the network when tapped: offline, it closes the
                    // prompt and shows the network notice; online, it goes to the start scene.
                    // Later only closes the prompt.
                    pop_service.ShowGeneralPopup2(Text.Get("DLC_TITLE"), Text.Get("DLC_MESSAGE"), ErrorType.OtherErrors, ok, new GalnovoAction((checkinfo) =>
                    {
                        if (EvbeDorUtilities.IsNetworkNotAvailable())
                        {
                            Service.Get<PopupService>().CloseTopestPopup(false);
                            Service.Get<PopupService>().ShowNetworkUnAvailable();
                        }
                        else
                        {
                            AnalyticsManager.trackDLCConfirmDownload();
                            Service.Get<SceneService>().EnterStartScene();
                        }
                    }), "Later", new GalnovoAction((checkinfo) =>
                    {
                        AnalyticsManager.trackDLCCancelDownload();
                        pop_service.CloseTopestPopup(false);
                    }), false);

                    return true;
                }	// MissingDataList
            }	// fullPackageList
        }	// resourceService
        return false;
    }

    /// <summary>
    /// Gives the same result as SetLayerRecursively but takes a raw layer index. Each child's layer
    /// is set before recursing and again when the recursive call starts.
    /// </summary>
    public static void changeLayerRecursively(Transform targetTrans, int layer)
    {
        targetTrans.gameObject.layer = layer;
        for (int i = 0; i < targetTrans.childCount; ++i)
        {
            Transform trans = targetTrans.GetChild(i);
            trans.gameObject.layer = layer;
            changeLayerRecursively(trans, layer);
        }
    }	// end changeLayerRecursively

    /// <summary>
    /// Returns true when gacha entry is blocked, after a popup has already been shown. Once the
    /// full tutorial is complete, entry is blocked only while offline. Before that, entry is
    /// allowed if the gacha tutorial is done or can start now. Otherwise the no-entry popup is
    /// shown and true is returned, unless a tutorial is running, in which case false is returned.
    /// </summary>
    public static bool CheckGachaComplete()
    {
        bool isGachaCompleted = true;

        TutorialService ts = Service.Get<TutorialService>();

        if (Service.Get<TutorialService>().TutorialComplete)
        {
            isGachaCompleted = false;

            if (EvbeDorUtilities.IsNetworkNotAvailable())
            {
                Service.Get<PopupService>().ShowNetworkUnAvailable();
                return true;
            }
        }
        // 가차튜토리얼 진행 안 했으면 진행만 가능
        else if (!Service.Get<TutorialService>().HasCompleteGachaTutorial())
        {
            if (Service.Get<TutorialService>().CanStartGachaTutorial())
            {
                isGachaCompleted = false;
            }
        }
        // 모든 튜토리얼이 종료됐다고 가정한다
        else
        {
            isGachaCompleted = false;
        }

        if (!ts.TutorialStarted && isGachaCompleted)
        {
            PopupService pop_service = Service.Get<PopupService>();

            string buttonok = Text.Get("BUTTON_OK");
            pop_service.ShowGeneralPopup(Text.Get(string.Empty), Text.Get("POPUP_TUTORIAL_GACHA_NO_ENTRY"), ErrorType.OtherErrors, buttonok, new GalnovoAction((checkinfo) =>
            {
                Service.Get<PopupService>().CloseTopestPopup(false);
            }), string.Empty, null, false);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns true and shows the content-lock popup when no tutorial is running and the tutorial
    /// is not complete. Returning false lets the caller continue.
    /// </summary>
    public static bool CheckTutorialComplete()
    {
        TutorialService ts = Service.Get<TutorialService>();

        if (!ts.TutorialStarted && !Service.Get<TutorialService>().TutorialComplete)
        {
            PopupService pop_service = Service.Get<PopupService>();

            string buttonok = Text.Get("CONTENT_LOCK_BUTTON");
            pop_service.ShowGeneralPopup(Text.Get("CONTENT_LOCK_TITLE"), Text.Get("CONTENT_LOCK_MESSAGE"), ErrorType.OtherErrors, buttonok, new GalnovoAction((checkinfo) =>
            {
                Service.Get<PopupService>().CloseTopestPopup(false);
            }), string.Empty, null, false);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns true when battle entry is blocked. Checks run in order (energy, unit inventory, team
    /// cost) and only the first failure is reported. launchShop is set only for the first two,
    /// which open the shop.
    /// </summary>
    public static bool BattleReqCheck(int energy_req, out bool launchShop)
    {
        // Defaults to false, so the team cost failure and the passing path both report no shop
        // launch.
        launchShop = false;

        GamePlayer gp = GameUtility.GetGamePlayer();

        //energy
        if (gp.GetEnergy() < energy_req)
        {
            Service.Get<ShopService>().OnShopButtonEnergy(Text.Get("QUEST_INSUFFICIENT_ENERGY"));
            launchShop = true;
            return true;
        }
        //Unit Inventory Restriction
        else if (gp.units.Count > gp.GetTotalUnitInventoryCapacityCap())
        {
            Service.Get<ShopService>().ShopButtonIncreaseUnitInventoryCapacity(Text.Get("QUEST_INSUFFICIENT_UNIT_INVENTORY"));
            launchShop = true;
            return true;
        }
        //Team Cost Restriction
        else if (gp.team_capacity_cap < gp.GetSelectedFormationCost())
        {
            PopupService pop_service = Service.Get<PopupService>();

            string close = Text.Get("BUTTON_OK");
            pop_service.ShowGeneralPopup(Text.Get("QUEST_INSUFFICIENT_TEAMCOST_TITLE"), Text.Get("QUEST_INSUFFICIENT_TEAMCOST"), ErrorType.OtherErrors, close, new GalnovoAction((checkinfo) =>
            {
                pop_service.CloseTopestPopup(false);
            }), string.Empty, null, false);

            return true;
        }

        return false;
    }

}
