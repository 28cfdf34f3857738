/*
 * Builds and drives a quest level info popup. Awake resets it to the first tab and calls Init for
 * the current quest level. Init fills in the stamina cost, the star grading and the reward
 * instructions, then starts LoadMobList. LoadMobList loads the thumbnails of enemies and reward
 * units in parallel, and only then starts PopulateLootList and PopulateRewardList, which run side
 * by side and clone hidden template nodes into lists. The click handlers switch tabs, close the
 * popup or start a battle. When the battle check asks for the shop, they set m_launchShop, which
 * the IAP list event reads and then clears.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityExtensions;
using EvbeDor;

public class LevelInfoHandler2 : MonoBehaviour
{

    #region SERIALIZED VARS
    /// <summary>
    /// Only one of the two screens and its scrollbar is active at a time; Awake and
    /// OnLevelInfoTabbed switch them together.
    /// </summary>
    [SerializeField] private GameObject m_screen1;
    [SerializeField] private GameObject m_screen2;

    [SerializeField] private GameObject m_scrollbar_1;
    [SerializeField] private GameObject m_scrollbar_2;

    [SerializeField] private UITexture m_tab;
    [SerializeField] private UILabel m_title1;
    [SerializeField] private UILabel m_title2;

    [SerializeField] private UILabel m_achievement_title;
    [SerializeField] private UILabel m_enemy_title;
    [SerializeField] private UISprite m_enemy_background;

    [SerializeField] private UILabel m_instructions;

    /// <summary>
    /// The reward, enemy and loot nodes below are hidden templates. They are cloned under their own
    /// parent, and the clones are placed relative to the template's local position.
    /// </summary>
    [SerializeField] private GameObject m_reward_node;

    [SerializeField] private UISprite m_star1;
    [SerializeField] private UISprite m_star2;
    [SerializeField] private UISprite m_star3;

    [SerializeField] private UILabel m_star1label;
    [SerializeField] private UILabel m_star2label;
    [SerializeField] private UILabel m_star3label;

    [SerializeField] private GameObject m_enemy_node;

    [SerializeField] private UILabel m_cost;

    /// <summary>
    /// Its BoxCollider height is recomputed from the widget bounds after the loot list is built.
    /// </summary>
    [SerializeField] private GameObject m_screen1Group;

    [SerializeField] private GameObject m_loot_node;
    #endregion

    #region CACHED VARS
    private QuestService m_service;
    #endregion

    #region PRIVATE VARS
    /// <summary>
    /// Horizontal spacing between reward icons, applied once or twice around the template position.
    /// </summary>
    private readonly Vector3 OFFSET_REWARD_NODE = new Vector3(50.0f, 0.0f, 0.0f);
    /// <summary>
    /// Vertical step between enemy entries. It is subtracted per entry, so each next enemy sits 120
    /// lower.
    /// </summary>
    private readonly Vector3 OFFSET_ENEMY_NODE = new Vector3(0.0f, 120.0f, 0.0f);
    /// <summary>
    /// Vertical step between loot rows. Row n is placed at the template position plus n times this,
    /// e.g. row 2 at -226.
    /// </summary>
    private readonly Vector3 LOOT_OFFSET = new Vector3(0.0f, -113.0f, 0.0f);
    /// <summary>
    /// Loot name that stands for random unit drops. Such an entry is expanded into one row per mob
    /// of the level.
    /// </summary>
    private readonly string UNIT_STRING = "Unit Chance";
    /// <summary>
    /// Set through the out parameter of the battle requirement check in OnEnterClicked, and read
    /// when the IAP list event fires.
    /// </summary>
    private bool m_launchShop = false;
    #endregion

    #region ON ENABLE
    private void OnEnable()
    {
        // Subscribed only while enabled, so a hidden popup never reacts to the shop event.
        ShopService.OnIAPListOpen += OnIAPListLaunch;
    }
    #endregion

    #region ON DISABLE
    private void OnDisable()
    {
        ShopService.OnIAPListOpen -= OnIAPListLaunch;
    }
    #endregion

    #region ON IAP LIST LAUNCH
    /// <summary>
    /// Acts only after OnEnterClicked has flagged that the stamina check wants the shop. The flag
    /// is then cleared, so each flag opens at most one IAP shop popup.
    /// </summary>
    private void OnIAPListLaunch(params object[] param)
    {
        if (m_launchShop)
        {
            Service.Get<IAPService>().launchLocation = "level_info";
            Service.Get<PopupService>().ShowShopPopup(ShopState.ShopStateIAPOnly, HUDHandler.HUDTabs.QuestTab);
            m_launchShop = false;
        }
    }
    #endregion

    #region AWAKE
    void Awake()
    {
        //default setting
        m_screen1.SetActive(true);
        m_scrollbar_1.SetActive(true);

        m_screen2.SetActive(false);
        m_scrollbar_2.SetActive(false);

        m_loot_node.SetActive(false);

        // Left-tab art matches the first screen being shown.
        m_tab.mainTexture = Resources.Load("Textures/Quest/box_tap_left") as Texture;

        //Initialize Service
        m_service = Service.Get<QuestService>();

        //Initialize popup content
        Init((uint)QuestStatus.m_currentlID);
        // The enemy title and its background start fully transparent. PopulateRewardList raises
        // their alpha only when at least one enemy with special skills is listed.
        m_achievement_title.text = Text.Get("QUEST_NODE_INFO_ACHIEVEMENT_LABEL");
        m_enemy_title.text = Text.Get("QUEST_NODE_INFO_ENEMY_LABEL");
        m_enemy_title.alpha = 0;
        m_enemy_background.alpha = 0;
    }
    #endregion

    #region INITIALIZE
    /// <summary>
    /// Sets the stamina cost label from the looked-up level, then hands the level to the overload
    /// that builds the rest.
    /// </summary>
    public void Init(uint locationID)
    {
        var _level = Service.Get<QuestService>().GetLevelById(locationID);
        m_cost.text = _level.CostStamina.ToString();
        
        Init(_level);
    }

    /// <summary>
    /// A null level leaves the popup untouched, with no stars, labels or lists filled.
    /// </summary>
    public void Init(MLevelStats level)
    {
        if (level != null)
        {
            // The player's saved reward state for this level decides which stars turn orange. If
            // there is no record, the stars keep their default sprites and the instructions keep
            // their current text.
            var _rewards = GameUtility.GetGamePlayer().GetReward(level.ID);
            if (_rewards != null)
            {
                Debug.Log(_rewards.cond1 + " " + _rewards.cond2 + " " + _rewards.cond3 + " " + _rewards.stars);
                m_instructions.text = Text.Get("QUEST_NODE_INFO_REWARD_LABEL");

                if (_rewards.cond1)
                {
                    m_star1.spriteName = "star_orange";
                }
                if (_rewards.cond2)
                {
                    m_star2.spriteName = "star_orange";
                }
                if (_rewards.cond3)
                {
                    m_star3.spriteName = "star_orange";
                    // The third condition also replaces the instruction text with the completed
                    // message, overriding the reward label set above.
                    m_instructions.text = Text.Get("QUEST_NODE_INFO_REWARD_COMPLETE");
                }
            }

            // Star one always uses a fixed grading key. Stars two and three build the key from the
            // level's star type and put the value in place of "*". For example, type 3 with value
            // 5 reads key STAR_GRADING_3 and shows 5 where the asterisk was.
            m_star1label.text = Text.Get("STAR_GRADING_99");
            m_star2label.text = Text.Get("STAR_GRADING_" + level.Star2Type).Replace("*", level.Star2Value.ToString());
            m_star3label.text = Text.Get("STAR_GRADING_" + level.Star3Type).Replace("*", level.Star3Value.ToString());

            // Measured height times scale exceeds the scale alone when the label's relative height
            // is above one unit. The label is then rescaled to 30.
            if(NGUIMath.CalculateRelativeWidgetBounds(m_star1label.transform).size.y * m_star1label.transform.localScale.y > m_star1label.transform.localScale.y)
            {
                m_star1label.transform.localScale = new Vector3(30f, 30f, 1f);
            }

            if(NGUIMath.CalculateRelativeWidgetBounds(m_star2label.transform).size.y * m_star2label.transform.localScale.y > m_star2label.transform.localScale.y)
            {
                m_star2label.transform.localScale = new Vector3(30f, 30f, 1f);
                // Star three moves down 10 when star two is rescaled, and another 10 when it is
                // rescaled itself, so by up to 20 in all.
                m_star3label.transform.localPosition -= new Vector3(0, 10f, 0);
            }

            if(NGUIMath.CalculateRelativeWidgetBounds(m_star3label.transform).size.y * m_star3label.transform.localScale.y > m_star3label.transform.localScale.y)
            {
                m_star3label.transform.localScale = new Vector3(30f, 30f, 1f);
                m_star3label.transform.localPosition -= new Vector3(0, 10f, 0);
            }

            // Runs as a task because thumbnail loading must finish before any list is built.
            this.StartTask(LoadMobList(level));
        }
    }

    /// <summary>
    /// Collects thumbnail loads for each distinct unit that is not yet loaded, first for mobs and
    /// then for reward units. _loaded_ids keeps a unit shared by both lists from being queued
    /// twice.
    /// </summary>
    private IEnumerator LoadMobList(MLevelStats level)
    {
        var _pt = new ParallelTasks(this);
        //Grab units from mob list, and convert them into meta units
        var _mobs = BattleData.GetMobs(level.ID);

        var _loader = Service.Get<UnitAssetService>();
        var _loaded_ids = new List<uint>();

        foreach (var _mob in _mobs)
        {
            // Ids land in _loaded_ids only when a load is queued. Units that are already loaded
            // are checked again through isUnitLoaded on each repeat.
            if (_loaded_ids.Contains(_mob.Value.getMetaUnit().ID))
            {
                continue;
            }

            if (!_loader.isUnitLoaded(_mob.Value.getMetaUnit().ID, UnitBundleLoader.UNIT_ASSET_TYPE.THUMB))
            {
                _loaded_ids.Add(_mob.Value.getMetaUnit().ID);
                _pt.addTask(_loader.generateSingleFlow(_mob.Value.getMetaUnit().ID, UnitBundleLoader.UNIT_ASSET_TYPE.THUMB, false, false));
            }
        }

        //load rewards
        var _rewards = level.GetRewardUnits();
        foreach (var _reward in _rewards)
        {
            if (_loaded_ids.Contains(_reward.Key))
            {
                continue;
            }
            
            if (!_loader.isUnitLoaded(_reward.Key, UnitBundleLoader.UNIT_ASSET_TYPE.THUMB))
            {
                _loaded_ids.Add(_reward.Key);
                _pt.addTask(_loader.generateSingleFlow(_reward.Key, UnitBundleLoader.UNIT_ASSET_TYPE.THUMB, false, false));
            }
        }

        // Waits for every queued thumbnail load. The two populate tasks start only afterwards and
        // then run concurrently, each writing its own nodes.
        _pt.Start();
        yield return _pt.UntilDone;

        this.StartTask(PopulateLootList(level));
        this.StartTask(PopulateRewardList(level));
        yield return null;
    }

    /// <summary>
    /// Only loot with an evolution material id, or with the unit-chance name, is kept. The kept
    /// entries are sorted with MMasterLoot.CompareLoots, and each becomes one or more rows stacked
    /// by LOOT_OFFSET.
    /// </summary>
    private IEnumerator PopulateLootList(MLevelStats level)
    {
        var _master_loot = level.GetLootItems();

        var _loot_list = new List<MMasterLoot>();
        foreach(var _loot in _master_loot)
        {
            if (_loot.EvolveMaterialId == 0 && !_loot.Name.Equals(UNIT_STRING))
            {
                continue;
            }
            _loot_list.Add(_loot);
        }

        _loot_list.Sort(MMasterLoot.CompareLoots);

        var _m_service = Service.Get<QuestService>();

        var _count = 0;

        var _pt = new ParallelTasks(this);
        foreach (var _loot in _loot_list)
        {
            //load evo materials first
            if (_loot.EvolveMaterialId != 0)
            {
                var _mat = _m_service.GetMaterial((uint)_loot.EvolveMaterialId);
                // A material id with no matching material is skipped without taking up a row, so
                // later rows move up.
                if (_mat != null)
                {
                    var _node = CreateLootNode(level, _count);
                    var _infoNode = _node.GetComponent<LevelInfoNode>();
                    _infoNode.SetMatData(_mat);
                    _count++;
                }
            }
            else if (_loot.Name.Equals(UNIT_STRING))
            {
                // Expands into one unit row per mob of the level, using the same mob list whose
                // thumbnails LoadMobList loaded.
                var _mobs = BattleData.GetMobs(level.ID);

                
                foreach (var _mob in _mobs)
                {
                    var _node = CreateLootNode(level, _count);
                    var _infoNode = _node.GetComponent<LevelInfoNode>();

                    _infoNode.SetUnitData(_mob.Value.getMetaUnit());
                    _count++;
                }
                // Yields one frame after each unit-chance block, which spreads node creation over
                // frames.
                yield return null;
            }
        }

        //resize boundaries
        var _collider = m_screen1Group.GetComponent<BoxCollider>();
        // Only the height changes. It is set to twice the measured widget bounds, while x and z
        // keep their values.
        _collider.size = new Vector3(_collider.size.x,
                                     NGUIMath.CalculateRelativeWidgetBounds(_collider.transform).size.y * 2,
                                     _collider.size.z);
    }

    /// <summary>
    /// Clones the loot template under the template's parent and names the clone after the level id.
    /// The clone is shifted down by LOOT_OFFSET times count and activated.
    /// </summary>
    private GameObject CreateLootNode(MLevelStats level, int count)
    {
        var _instance = Instantiate(m_loot_node) as GameObject;
        _instance.transform.parent = m_loot_node.transform.parent;
        _instance.transform.name = level.ID.ToString();
        _instance.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        
        _instance.transform.localPosition = m_loot_node.transform.localPosition;
        _instance.transform.localPosition += LOOT_OFFSET * count;
        _instance.SetActive(true);

        return _instance;
    }

    /// <summary>
    /// Builds one reward icon for each evo material, each reward unit and each positive hero power,
    /// social point, diamond or coin amount, in that order. It then builds one enemy entry for each
    /// mob group that has special skills.
    /// </summary>
    private IEnumerator PopulateRewardList(MLevelStats level)
    {
        var _evolist = level.GetEvoMatReward();
        var _unitlist = level.GetRewardUnits();
        
        var _moblist = BattleData.GetMobs(level.ID);

        // Hides the template so that only the clones are visible.
        m_reward_node.SetActive(false);
        var _rewards = new List<GameObject>();

        foreach (var _evo in _evolist)
        {
            // Material and unit metadata that are not found produce no icon, which changes the
            // count used for layout below.
            var _mEvo = GameLoader.Instance.MetaDataManager.GetMetaObject(_evo.Key, "evo_material_list") as MEvolutionMaterial;
            
            if (_mEvo != null)
            {
                Texture _tex = _mEvo.GetMaterialTexture();
                
                //we cant use the same instance of m_loot_node
                var _instance = Instantiate(m_reward_node) as GameObject;
                _instance.transform.FindChild("RewardQuantity").GetComponent<UILabel>().text = _evo.Value.ToString();
                _instance.transform.FindChild("RewardPortrait").GetComponent<UITexture>().mainTexture = _tex;
                _instance.transform.parent = m_reward_node.transform.parent;
                _instance.transform.localScale = Vector3.one;
                _instance.SetActive(true);

                _rewards.Add(_instance);
            }
        }

        foreach (var _unit in _unitlist)
        {
            Debug.Log("Getting unit: " + _unit.Key);
            var _mUnit = GameLoader.Instance.MetaDataManager.GetMetaObject(_unit.Key, "unit_stats") as MUnit;

            if (_mUnit != null)
            {
                Texture _tex = _mUnit.GetIconThumbnailTexture();
                
                var _instance = Instantiate(m_reward_node) as GameObject;
                _instance.transform.FindChild("RewardQuantity").GetComponent<UILabel>().text = _unit.Value.ToString();
                _instance.transform.FindChild("RewardPortrait").GetComponent<UITexture>().mainTexture = _tex;
                _instance.transform.parent = m_reward_node.transform.parent;
                _instance.transform.localScale = Vector3.one;
                _instance.SetActive(true);

                _rewards.Add(_instance);
            }
        }

        if (level.RewardHeroPower > 0)
        {
            var _instance = Instantiate(m_reward_node) as GameObject;
            _instance.transform.FindChild("RewardQuantity").GetComponent<UILabel>().text = level.RewardHeroPower.ToString();
            _instance.transform.FindChild("RewardPortrait").GetComponent<UITexture>().mainTexture = Resources.Load<Texture>("Textures/Generic/icon_heropower");
            _instance.transform.parent = m_reward_node.transform.parent;
            _instance.transform.localScale = Vector3.one;
            _instance.SetActive(true);

            _rewards.Add(_instance);
        }

        if (level.RewardSocialPoints > 0)
        {
            var _instance = Instantiate(m_reward_node) as GameObject;
            _instance.transform.FindChild("RewardQuantity").GetComponent<UILabel>().text = level.RewardSocialPoints.ToString();
            _instance.transform.FindChild("RewardPortrait").GetComponent<UITexture>().mainTexture = Resources.Load<Texture>("Textures/Generic/icon_social");
            _instance.transform.parent = m_reward_node.transform.parent;
            _instance.transform.localScale = Vector3.one;
            _instance.SetActive(true);
            
            _rewards.Add(_instance);
        }

        
        if (level.RewardDiamonds > 0)
        {
            var _instance = Instantiate(m_reward_node) as GameObject;
            _instance.transform.FindChild("RewardQuantity").GetComponent<UILabel>().text = level.RewardDiamonds.ToString();
            _instance.transform.FindChild("RewardPortrait").GetComponent<UITexture>().mainTexture = Resources.Load<Texture>("Textures/Generic/icon_premium");
            _instance.transform.parent = m_reward_node.transform.parent;
            _instance.transform.localScale = Vector3.one;
            _instance.SetActive(true);
            
            _rewards.Add(_instance);
        }

        
        if (level.RewardCoins > 0)
        {
            var _instance = Instantiate(m_reward_node) as GameObject;
            _instance.transform.FindChild("RewardQuantity").GetComponent<UILabel>().text = level.RewardCoins.ToString();
            _instance.transform.FindChild("RewardPortrait").GetComponent<UITexture>().mainTexture = Resources.Load<Texture>("Textures/Generic/icon_coin");
            _instance.transform.parent = m_reward_node.transform.parent;
            _instance.transform.localScale = Vector3.one;
            _instance.SetActive(true);
            
            _rewards.Add(_instance);
        }
        

        // Only counts of one, two or three are placed here. Two icons sit at ±50 in x and three at
        // +100, 0 and -100. Other counts keep the position they were given at instantiation.
        if (_rewards.Count == 1)
        {
            _rewards[0].transform.localPosition = m_reward_node.transform.localPosition;
        }
        else if (_rewards.Count == 2)
        {
            _rewards[0].transform.localPosition = m_reward_node.transform.localPosition + OFFSET_REWARD_NODE;
            _rewards[1].transform.localPosition = m_reward_node.transform.localPosition - OFFSET_REWARD_NODE;
        }
        else if (_rewards.Count == 3)
        {
            _rewards[0].transform.localPosition = m_reward_node.transform.localPosition + OFFSET_REWARD_NODE * 2;
            _rewards[1].transform.localPosition = m_reward_node.transform.localPosition;
            _rewards[2].transform.localPosition = m_reward_node.transform.localPosition - OFFSET_REWARD_NODE * 2;
        }

        yield return null;

        m_enemy_node.SetActive(false);

        var _count = 0;
        foreach (var _mob in _moblist)
        {
            //Get mob group from boss or mob table
            MMobGroup _group = null;
            // The mob's file name picks the boss or the mob group table, and the group is looked
            // up by the mob's gi value as a string.
            if (_mob.Value.GetFileName() == "boss_group")
            {
                var _bossTable = GameUtility.GetMetaManager().GetMetaTable("boss_group") as MetaTable<MBossGroup>;
                _group = _bossTable.data[_mob.Value.gi.ToString()];
                Debug.Log("---------------boss " + _mob.Value.gi.ToString() + " " + _group.special);
            }
            else
            {
                var _mobTable = GameUtility.GetMetaManager().GetMetaTable("mob_group") as MetaTable<MMobGroup>;
                _group = _mobTable.data[_mob.Value.gi.ToString()];
                Debug.Log("---------------mob " + _mob.Value.gi.ToString() + " " + _group.special);
            }

            // Mobs whose group has no special list get no entry and do not advance the vertical
            // offset.
            if (_group != null && _group.special != null)
            {
                Debug.Log("mob special ID ------------ " + _group.special.Count);

                //Generate new enemy
                var _instance = Instantiate(m_enemy_node) as GameObject;
                Texture _tex = _mob.Value.GetIconThumbnailTexture();
                _instance.transform.FindChild("Portrait").GetComponent<UITexture>().mainTexture = _tex;
                _instance.transform.parent = m_enemy_node.transform.parent;
                _instance.transform.localPosition = m_enemy_node.transform.localPosition;
                _instance.transform.localScale = Vector3.one;

                //Offset enemy
                _instance.transform.localPosition -= OFFSET_ENEMY_NODE * _count;

                //Show
                _instance.SetActive(true);

                //Create skill list
                string _skill_list = string.Empty;
                foreach (var _skill in _group.special)
                {
                    Debug.Log("--------------- " + _skill.Value.MobSpecialId);
                    // Each skill becomes one "- name" line of localized text, keyed by its special
                    // id.
                    _skill_list += "- " + Text.Get("ENEMY_SKILLS_" + _skill.Value.MobSpecialId) + "\n";
                }
                _instance.transform.FindChild("SkillName").GetComponent<UILabel>().text = _skill_list;

                _count++;
            }
        }

        if (_count > 0)
        {
            m_enemy_title.alpha = 1.0f;
            m_enemy_background.alpha = 1.0f;
        }
    }
    #endregion

    #region ON LEVEL INFO TAB
    /// <summary>
    /// The clicked object's name is parsed as a tab number, and int.Parse throws on a non-numeric
    /// name. A value of 1 shows the first screen with the left tab art, and any other number shows
    /// the second.
    /// </summary>
    private void OnLevelInfoTabbed(GameObject objClicked)
    {
        if (int.Parse(objClicked.name) == 1)
        {
            m_screen1.SetActive(true);
            m_scrollbar_1.SetActive(true);

            m_screen2.SetActive(false);
            m_scrollbar_2.SetActive(false);

            m_tab.mainTexture = Resources.Load("Textures/Quest/box_tap_left") as Texture;
        }
        else
        {
            m_screen1.SetActive(false);
            m_scrollbar_1.SetActive(false);

            m_screen2.SetActive(true);
            m_scrollbar_2.SetActive(true);

            m_tab.mainTexture = Resources.Load("Textures/Quest/box_tap_right") as Texture;
        }
    }
    #endregion

    #region ON CLICK
    private void OnCloseClicked()
    {
        Service.Get<PopupService>().CloseTopestPopup(false);
    }

    /// <summary>
    /// The battle requirement check comes first. When it returns true the method stops, and its out
    /// value decides whether the next IAP list event opens the shop.
    /// </summary>
    private void OnEnterClicked()
    {
        var _level = m_service.GetZone().GetLevelStatsByID((uint)QuestStatus.m_currentlID);

        var _player = GameUtility.GetGamePlayer();
        if (GameUtility.BattleReqCheck(_level.CostStamina, out m_launchShop))
        {
            return;
        }

        // Event quests go straight to battle select without the progress check.
        if (QuestStatus.isEvent)
        {
            Debug.Log("show pre battle!");
                        
            Service.Get<PopupService>().ShowBattleSelect();
            
            return;
        }

        //check if user has reached this point
        if (m_service.CheckLevelCompleted((uint)QuestStatus.m_currentlID) || m_service.IsReachedQuest((uint)QuestStatus.m_currentlID))
        {
            Debug.Log("-------------------------- " + QuestStatus.m_currentlID);
            QuestStatus.isEvent = false;
            Service.Get<PopupService>().ShowBattleSelect();
        }
    }

    /// <summary>
    /// Opens the unit detail view for a held loot row. Objects without a LevelInfoNode are ignored.
    /// </summary>
    private void OnUnitHoldPress(GameObject obj)
    {
        //pass in id of obj
        var _node = obj.GetComponent<LevelInfoNode>();

        if (_node == null)
        {
            return;
        }

        //make unit
        var _metaUnit = _node.GetUnitData();
        var _unit = new Unit(_metaUnit.ID);

        GameUtility.LaunchUnitDetailDisplay(_unit, OnUnitDetailCallback, false, false);
    }

    /// <summary>
    /// Reopens the bottom HUD once the unit detail display calls back.
    /// </summary>
    private void OnUnitDetailCallback(params object[] param)
    {
        Service.Get<HUDService>().OpenHUD(true, HUDService.HUDType.Bottom);
    }
    #endregion
}
