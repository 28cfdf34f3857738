/*
 * Runs the post-battle victory sequence from the player's battle data. Awake counts the gained
 * units and materials by ID, fills every screen's widgets while the screens are hidden, and starts
 * the victory intro. Pages then advance through m_screenpage: victory, screen 1 (squad EXP and
 * coins), screen 2 (goals and rewards), the diamond screen when stage_clear_diamond is above 0,
 * and screen 3 (the ally prompt). OnScreenClick starts one coroutine per step and uses bTapped as
 * an input lock that the coroutines release when they are ready for the next tap. On screen 3 the
 * yes and no buttons award social currency and return to the quest scene.
 */
using System.Collections;
using System.Collections.Generic;
using EvbeDor;
using UnityEngine;
using UnityExtensions;

public partial class PostBattleHandler2 : MonoBehaviour
{
    /// <summary>
    /// Every transition clip (victory_in, victory_end, screen2_out, screenDiamond_in/out,
    /// screen3_in, level_up_in) plays on this component, and the coroutines wait on it before
    /// moving on.
    /// </summary>
    [SerializeField]
    private Animation m_animated_panel;

    //showVictory
    [SerializeField]
    private GameObject m_screenVictory;

    //showVictory
    [SerializeField]
    private GameObject m_screenVictoryBackground;

    [SerializeField]
    private GameObject m_screenDefeat;

    [SerializeField]
    private GameObject m_levelupScreen;

    //Screen top
    [SerializeField]
    private GameObject m_topScreen;

    //Screen 1
    [SerializeField]
    private GameObject m_screen1;

    //Screen 2
    [SerializeField]
    private GameObject m_screen2;

    //Screen 3
    [SerializeField]
    private GameObject m_screen3;

    [SerializeField]
    private GameObject m_screen_reveal;

    [SerializeField]
    private GameObject m_screenDiamond;

    // Screen Diamond
    [SerializeField]
    private UILabel m_diamond_title;

    [SerializeField]
    private UILabel m_diamond_variable;

    // =========================== SCREEN 1 ============================

    // Screen 1
    [SerializeField]
    private UILabel m_exp_label;

    [SerializeField]
    private UILabel m_exp_var;

    [SerializeField]
    private UILabel m_coin_var;

    // Slider
    [SerializeField]
    private UISlider m_level_slider;

    // Squad
    [SerializeField]
    private GameObject m_squadunit_node;

    // Units Leveluped
    private List<PostBattleUnit> m_units_levelup;

    // =========================== SCREEN 2 ============================

    // Goals
    [SerializeField]
    private UILabel m_achievement_title;

    [SerializeField]
    private UILabel m_achievements1;

    [SerializeField]
    private UILabel m_achievements2;

    [SerializeField]
    private UILabel m_achievements3;

    [SerializeField]
    private GameObject m_star1;

    [SerializeField]
    private GameObject m_star2;

    [SerializeField]
    private GameObject m_star3;

    // Gain
    [SerializeField]
    private UILabel m_gain_title;

    // Gain
    [SerializeField]
    private GameObject m_gain_group;

    // Levelup
    [SerializeField]
    private UILabel m_levelup_1;

    [SerializeField]
    private UILabel m_levelup_2;

    [SerializeField]
    private UILabel m_levelup_3;

    // =========================== SCREEN 3 ============================

    // Screen 3

    // Button
    [SerializeField]
    private GameObject m_ally_yes;

    [SerializeField]
    private GameObject m_ally_no;

    [SerializeField]
    private UILabel m_question;

    [SerializeField]
    private UILabel m_ally_points_title;

    [SerializeField]
    private UILabel m_ally_points_var;

    [SerializeField]
    private UITexture m_ally_portrait;

    [SerializeField]
    private UILabel m_ally_level;

    [SerializeField]
    private UILabel m_ally_name;

    [SerializeField]
    private UILabel m_ally_login;

    [SerializeField]
    private GameObject m_ally_type;

    [SerializeField]
    private UILabel lcl_victory;

    [SerializeField]
    private UILabel lcl_levelup;

    [SerializeField]
    private UILabel lcl_energyrefilled;

    // =========================== END ============================

    private BattleData m_battle;

    // Total Count
    private int m_total_display;

    /// <summary>
    /// Count of gained units per unit meta ID, filled in Awake; InitScreen2 gives each key one
    /// reward panel.
    /// </summary>
    private Dictionary<uint, int> m_unit_stack;

    /// <summary>
    /// Count of gained materials per material ID, built the same way and shown after the unit
    /// panels.
    /// </summary>
    private Dictionary<uint, int> m_mat_stack;

    /// <summary>
    /// Reward panels that InitScreen2 activated, in display order.
    /// </summary>
    private List<GameObject> m_daruma_list;

    private List<Unit> m_unitsObtained;

    private List<MEvolutionMaterial> m_matObtained;

    private List<Unit> m_units;

    private QuestService m_service;

    /// <summary>
    /// Social points shown for this battle: the battle's own points plus 10 or 5 from InitScreen3
    /// for a friend or a stranger ally. The yes and no buttons grant the currency through
    /// AddSocialCurrency, not from this field.
    /// </summary>
    private int m_social_points;

    /// <summary>
    /// Page that OnScreenClick routes on: 0 is the victory intro (the default), 1 is screen 1, 2 is
    /// screen 2, 3 is the diamond screen; any other value makes a tap only set bTapped.
    /// </summary>
    private int m_screenpage;

    private GameObject m_hudobject;

    private CharacterMeshController m_characterMeshController;

    /// <summary>
    /// Seconds into victory_in before LaunchVictory plays the victory text sound.
    /// </summary>
    [SerializeField]
    private float m_victoryTextInDelay = 1.2f;

    // Positioning
    private readonly Vector3 UNIT_OFFSET = new Vector3(0, -130, 0);

    // Sliding
    private float progress;

    private float slider_max;

    private bool m_showingNew;

    /// <summary>
    /// Set once the victory outro starts, so that neither a tap nor the 3-second auto-advance in
    /// LaunchVictory can start VictoryEnd a second time.
    /// </summary>
    private bool m_enterVictoryEnd;

    /// <summary>
    /// Input lock. While it is true, OnScreenClick ignores taps. Coroutines clear it when they
    /// accept input again. On the diamond page a tap sets it, and the waiting coroutine reads that
    /// as the signal to continue.
    /// </summary>
    private bool bTapped;

    private void Awake()
    {
        m_characterMeshController = FindObjectOfType(typeof(CharacterMeshController)) as CharacterMeshController;
        m_battle = GameUtility.GetGamePlayer().battleData;
        m_daruma_list = new List<GameObject>();
        m_units_levelup = new List<PostBattleUnit>();
        m_unitsObtained = m_battle.units_gained;
        m_matObtained = m_battle.materials_gained;
        m_unit_stack = new Dictionary<uint, int>();
        m_mat_stack = new Dictionary<uint, int>();
        m_total_display = 0;

        // Construct list for unit rewards
        foreach (var unit in m_unitsObtained)
        {
            // Duplicates stack: three units with meta ID 7 give m_unit_stack[7] = 3.
            // m_total_display grows once per distinct ID, so it counts panels, not items.
            if (!m_unit_stack.ContainsKey(unit.getMetaUnit().ID))
            {
                m_unit_stack.Add(unit.getMetaUnit().ID, 1);
                m_total_display++;
            }
            else
            {
                m_unit_stack[unit.getMetaUnit().ID]++;
            }
        }

        // Construct list for material rewards
        foreach (var mat in m_matObtained)
        {
            // Materials stack the same way and add their distinct IDs to the same panel total.
            if (!m_mat_stack.ContainsKey(mat.ID))
            {
                m_mat_stack.Add(mat.ID, 1);
                m_total_display++;
            }
            else
            {
                m_mat_stack[mat.ID]++;
            }
        }

        m_units = GameUtility.GetGamePlayer().GetSelectedFormation();

        m_service = Service.Get<QuestService>();

        // Uses += so that the ally bonus InitScreen3 adds afterwards is summed on top of the
        // battle's points.
        m_social_points += m_battle.social_points;

        // Only the victory screens start visible; the other pages are switched on as OnScreenClick
        // and the coroutines reach them.
        m_screenVictory.SetActive(true);
        m_screenVictoryBackground.SetActive(true);
        m_levelupScreen.SetActive(false);
        m_topScreen.SetActive(false);
        m_screen1.SetActive(false);
        m_screen2.SetActive(false);
        m_screen3.SetActive(false);
        m_screenDiamond.SetActive(false);

        // Resets the player EXP bar to its normal sprite; InitLevelUp swaps in the highlighted
        // sprite at max level.
        m_level_slider.foreground.GetComponent<UISprite>().spriteName = "EXP_bar";

        // Each Init call fills its own screen up front, so later page changes only toggle
        // visibility and play clips.
        Init();
        InitScreenVictory();
        InitScreenDefeat();
        InitLevelUp();
        InitScreen1();
        InitScreen2();
        InitScreen3();
        InitScreenDiamond();

        // Labels
        lcl_victory.text = Text.Get("QUEST_POSB_VICTORY");
        lcl_levelup.text = Text.Get("QUEST_POSB_UNIT_LEVELUP");
        lcl_energyrefilled.text = Text.Get("QUEST_POSB_ENERGY_REF");
        m_achievement_title.text = Text.Get("QUEST_POSB_ACHIEVEMENT");
        m_gain_title.text = Text.Get("QUEST_POSB_GAINED");

        // m_screenpage is still 0 here, so the first advance from the intro goes to VictoryEnd.
        this.StartTask(LaunchVictory());
    }

    public void SetHUD(GameObject hud)
    {
        m_hudobject = hud;
    }

    private void Init()
    {
    }

    private void InitScreenVictory()
    {
    }

    private void InitScreenDefeat()
    {
    }

    /// <summary>
    /// Sets the player EXP bar from the level held before the battle. For example, 300 EXP into a
    /// level needing 1200 gives 0.25.
    /// </summary>
    private void InitLevelUp()
    {
        MPlayerLevel lastlevel = GameUtility.GetGamePlayer().getMetaPlayerLevel(m_battle.prevPlayerLevel);
        progress = m_battle.prevPlayerEXP;
        slider_max = lastlevel.xp_to_next_level;

        // fixed: if player hit maxlevel, use sample bar to imitate full exp
        if (m_battle.prevPlayerLevel >= BH6Constants.PLAYER_MAX_LEVEL)
        {
            slider_max = 1;
            progress = 1;
            m_level_slider.foreground.GetComponent<UISprite>().spriteName = "EXP_bar_hl";
        }

        // Team capacity gained is the current cap minus the cap of the previous level. For
        // example, caps of 40 now and 35 before show "+5" and the localized suffix; no gain blanks
        // the label.
        int capacityGain = GameUtility.GetGamePlayer().team_capacity_cap - lastlevel.team_capacity_cap;
        if (capacityGain == 0)
        {
            m_levelup_2.text = string.Empty;
        }
        else
        {
            m_levelup_2.text = "+" + capacityGain + " " + Text.Get("QUEST_POSB_TEAM_PT");
        }

        // Zero progress is raised to 0.001, so the slider ratio is a small positive value instead
        // of exactly 0.
        if (progress == 0)
        {
            progress = 0.001f;
        }
        m_level_slider.sliderValue = progress / slider_max;
    }

    //screen 1
    private void InitScreen1()
    {
        m_exp_label.text = "EXP";
        m_exp_var.text = string.Empty;

        // Instantiate unit nodes
        var i = 0;
        // The template row stays hidden; each placed unit gets an active clone under the same
        // parent.
        m_squadunit_node.SetActive(false);
        foreach (var unit in GameUtility.GetGamePlayer().GetSelectedFormation())
        {
            // Empty formation slots are skipped without advancing i, so i counts placed units
            // only. It names the clone, sets its offset and picks its prevUnitEXP entry.
            if (unit == null)
            {
                continue;
            }
            var line = Instantiate(m_squadunit_node) as GameObject;
            line.name = i.ToString();
            line.transform.parent = m_squadunit_node.transform.parent;
            line.transform.localPosition = m_squadunit_node.transform.localPosition;
            line.transform.localScale = m_squadunit_node.transform.localScale;
            // Rows step down by UNIT_OFFSET, so the third placed unit (i = 2) sits 260 units below
            // the template.
            line.transform.localPosition += i * UNIT_OFFSET;
            line.SetActive(true);
            var rewardUnit = line.GetComponent<PostBattleUnit>();
            // Every row receives the same unit_exp_gained; only the starting EXP differs.
            rewardUnit.SetData(unit, m_battle.prevUnitEXP[i], m_battle.unit_exp_gained);
            m_units_levelup.Add(rewardUnit);
            ++i;
        }
        // The coin label starts at +0, and CoinUp counts it up to coins_gained.
        m_coin_var.text = "+" + 0;
    }

    //screen2
    private void InitScreen2()
    {
        // Requirements are cast to int to fill the "*" placeholder in each goal text.
        int star_2_req = (int)m_battle.star_grade.m_starReq2;
        int star_3_req = (int)m_battle.star_grade.m_starReq3;

        MLevelStats metalevelstat = m_battle.GetLevelStats();

        // Goal 1 always uses the key STAR_GRADING_99; goals 2 and 3 take their key from the
        // level's star types.
        m_achievements1.text = Text.Get("STAR_GRADING_99");
        m_achievements2.text = Text.Get("STAR_GRADING_" + metalevelstat.Star2Type).Replace("*", star_2_req.ToString());

        m_achievements3.text = Text.Get("STAR_GRADING_" + metalevelstat.Star3Type).Replace("*", star_3_req.ToString());

        // Show Daruma Material

        var i = 1;
        // Rewards fill the panels from Animated_Panel_1 upward, units first and then materials; i
        // is always the next free panel.
        foreach (var item in m_unit_stack)
        {
            MUnit meta = (MUnit)GameLoader.Instance.MetaDataManager.GetMetaObject(item.Key, "unit_stats");

            // An ID without metadata is skipped and does not use up a panel.
            if (meta == null)
            {
                continue;
            }
            var trans = m_gain_group.transform.FindChild("Animated_Panel_" + i);
            var go = trans.gameObject;
            go.SetActive(true);
            trans.Find("control_1/colored").GetComponent<UITexture>().mainTexture = meta.GetIconThumbnailTexture();
            trans.Find("control_count/Count").GetComponent<UILabel>().text = item.Value.ToString();
            // The panel records which unit it shows.
            trans.GetComponent<RewardData>().m_unitID = item.Key;
            m_daruma_list.Add(go);
            ++i;
        }

        // Add evomaterial
        foreach (var item in m_mat_stack)
        {
            var evomat = (MEvolutionMaterial)GameUtility.GetMetaManager().GetMetaObject(item.Key, "evo_material_list");

            if (evomat == null)
            {
                continue;
            }
            var trans = m_gain_group.transform.FindChild("Animated_Panel_" + i);
            var go = trans.gameObject;
            go.SetActive(true);
            trans.Find("control_1/colored").GetComponent<UITexture>().mainTexture = evomat.GetMaterialTexture();
            trans.Find("control_count/Count").GetComponent<UILabel>().text = item.Value.ToString();
            trans.GetComponent<RewardData>().m_matID = item.Key;
            // Material panels replace the daruma image with a crate texture.
            trans.Find("control_Daruma/Daruma").GetComponent<UITexture>().mainTexture = Resources.Load<Texture>("Textures/Quest/loot_materials_crate");
            m_daruma_list.Add(go);
            ++i;
        }

        // Hides the leftover panels up to 15. For example, two unit kinds and one material fill
        // panels 1-3 and hide panels 4-15.
        for (var temp = i; temp <= 15; ++temp)
        {
            Debug.Log("Animated_Panel_" + temp);
            var trans = m_gain_group.transform.FindChild("Animated_Panel_" + temp);
            trans.gameObject.SetActive(false);
        }
    }

    private void InitScreenDiamond()
    {
        m_diamond_title.text = Text.Get("QUEST_POSB_DIAMOND_TITLE");
        // The "*" in the localized text becomes the diamond count.
        m_diamond_variable.text = Text.Get("QUEST_POSB_DIAMOND_VAR").Replace("*", m_battle.stage_clear_diamond.ToString());
    }

    private void InitScreen3()
    {
        // The ally from this quest decides the page: an existing friend gets a confirm-only
        // prompt, and anyone else gets an add-or-decline choice.
        var friend = QuestStatus.m_currentaID;
        if (GameUtility.GetGamePlayer().IsFriend(friend.player_key))
        {
            m_ally_type.SetActive(true);
            // Friends add 10 to the displayed points and strangers add 5, matching what the
            // buttons later award.
            m_social_points += 10;
            m_ally_points_title.SetLocalizedText(Text.Get("QUEST_POSB_FR_PT")); 
            m_ally_points_var.text = "+" + 10;

            // With only one button, the yes button is moved to x = 0 to center it, and the
            // question is hidden by setting its alpha to 0.
            m_ally_no.SetActive(false);
            m_ally_yes.transform.localPosition = new Vector3(0, m_ally_yes.transform.localPosition.y, m_ally_yes.transform.localPosition.z);
            m_question.alpha = 0;
            var yesTrans = m_ally_yes.transform.Find("Label");
            yesTrans.GetComponent<UILabel>().text = Text.Get("QUEST_POSB_ALLY_OK");
        }
        else
        {
            m_ally_type.SetActive(false);
            m_social_points += 5;
            m_ally_points_title.SetLocalizedText(Text.Get("QUEST_POSB_STR_PT")); 
            m_ally_points_var.text = "+" + 5;

            var yesTrans = m_ally_yes.transform.Find("Label");
            yesTrans.GetComponent<UILabel>().text = Text.Get("QUEST_POSB_ALLY_ADD");
            var noTrans = m_ally_no.transform.Find("Label");
            noTrans.GetComponent<UILabel>().text = Text.Get("QUEST_POSB_ALLY_REJECT");
        }

        // Without a leader card, the portrait and level label keep their prefab contents.
        if (friend.leaderCard != null)
        {
            m_ally_portrait.mainTexture = friend.leaderCard.GetIconThumbnailTexture();
            m_ally_level.text = Text.Get("QUEST_POSB_ALLYUNIT_LV") + friend.leaderCard.GetCurrentLevel();
        }

        m_ally_name.text = friend.getDisplayName();
        // Last login is shown as converted date text followed by a localized suffix.
        m_ally_login.text = GameUtility.ConvertLongToDateText(friend.last_login, true) + " " + Text.Get("QUEST_PB_TIME_SUFFIX");
    }

    private IEnumerator LaunchVictory()
    {
        // Taps are locked until the intro clip ends.
        bTapped = true;

        m_animated_panel.PlayAnimationToEnd("victory_in", true, this);
        m_characterMeshController.StartVictoryAnimation();
        // Raises the parent camera's depth to 3 so this UI renders after cameras with a lower
        // depth.
        var camera = gameObject.GetComponentInParent<Camera>();
        camera.depth = 3;

        float time = 0.0f;
        bool isVictoryTextInSoundPlaying = false;
        // time only advances in the else branch, so the sound fires on the first frame where time
        // exceeds the delay, and then never again.
        while (m_animated_panel.isPlaying)
        {
            if (time > m_victoryTextInDelay && !isVictoryTextInSoundPlaying)
            {
                // prevent multiple sounds, as the animation's evet trigger can be a bit unreliable
                Service.Get<SoundService>().Play("SFX_victorytext", SoundOpt.None, string.Empty);
                isVictoryTextInSoundPlaying = true;
            }
            else
            {
                time += Time.deltaTime;
            }
            yield return null;
        }

        // Taps are accepted from here. If none has started the outro within 3 seconds, the
        // sequence advances by itself.
        bTapped = false;

        var autoclick_delay = 0.0f;
        while (autoclick_delay < 3.0f)
        {
            autoclick_delay += Time.deltaTime;
            yield return null;
        }

        // On page 0, OnScreenClick still requires the hero's win loop. If the hero is not in it
        // yet, this auto-advance is dropped and a tap is needed instead.
        if (!m_enterVictoryEnd)
        {
            OnScreenClick();
        }
        yield return null;
    }

    private IEnumerator VictoryEnd()
    {
        m_topScreen.SetActive(true);

        m_characterMeshController.EndVictoryAnimation();

        // Waits for the outro clip, one extra frame, and the hero animations before showing screen
        // 1.
        yield return m_animated_panel.PlayAnimationToEnd("victory_end", true, this);
        yield return null;

        while (m_characterMeshController.IsNonSelectedHeroAnimPlaying())
        {
            yield return null;
        }

        m_screen1.SetActive(true);
        // Page 1 sends the next tap to screen 2.
        m_screenpage = 1;
        this.StartTask(LaunchScreen1());
    }

    private IEnumerator LaunchDefeat()
    {
        yield return null;
    }

    /// <summary>
    /// Counts the coin label from 0 to coins_gained in about one second, whatever the amount: 500
    /// coins add 500 * deltaTime, about 8 per frame at 60 fps. Zero coins skip the loop. The last
    /// frame snaps the label to the exact total, then taps are unlocked.
    /// </summary>
    private IEnumerator CoinUp()
    {
        var progress = 0.0f;
        var target = m_battle.coins_gained;
        while (progress < target)
        {
            progress += Time.deltaTime * target;
            m_coin_var.text = "+" + Mathf.FloorToInt(progress);
            yield return null;
        }
        yield return null;
        progress = target;
        m_coin_var.text = "+" + Mathf.FloorToInt(progress);
        bTapped = false;
    }

    /// <summary>
    /// Callback that takes an object[] argument and only clears m_showingNew.
    /// </summary>
    private void NewUnitAnimationDone(object[] param)
    {
        m_showingNew = false;
    }

    /// <summary>
    /// Swaps screen 2 for the diamond screen, then waits. Page 3 has no case in OnScreenClick, so a
    /// tap there only sets bTapped, which this loop takes as the signal to show screen 3.
    /// </summary>
    private IEnumerator LaunchScreenDiamond()
    {
        Debug.Log("LaunchScreenDiamond()");
        yield return m_animated_panel.PlayAnimationToEnd("screen2_out", true, this);
        yield return m_animated_panel.PlayAnimationToEnd("screenDiamond_in", true, this);
        bTapped = false;

        m_screenpage = 3;

        // wait until player has clicked to continue
        while (!bTapped)
        {
            yield return null;
        }

        m_screen3.SetActive(true);
        this.StartTask(LaunchScreen3());

        yield return null;
    }

    private IEnumerator LaunchScreen3()
    {
        Debug.Log("LaunchScreen3()");

        // Screen 3 follows either the diamond screen or screen 2, chosen by the same test as
        // OnScreenClick, so the matching out clip is played. bTapped stays set afterwards, so only
        // the yes and no buttons act.
        if (m_battle.stage_clear_diamond > 0)
        {
            yield return m_animated_panel.PlayAnimationToEnd("screenDiamond_out", true, this);
        }
        else
        {
            yield return m_animated_panel.PlayAnimationToEnd("screen2_out", true, this);
        }
        
        yield return m_animated_panel.PlayAnimationToEnd("screen3_in", true, this);

        yield return null;
    }

    /// <summary>
    /// Shows the level-up overlay with its sound and hero animation, waits for the clip and the
    /// hero animations, then hides the overlay again.
    /// </summary>
    private IEnumerator LaunchLevelUp()
    {
        m_levelupScreen.SetActive(true);

        Service.Get<SoundService>().Play("SFX_PLAYER_LEVELUP", SoundOpt.None, string.Empty);

        m_characterMeshController.StartLevelUpAnimation();

        yield return m_animated_panel.PlayAnimationToEnd("level_up_in", true, this);

        while (m_characterMeshController.IsNonSelectedHeroAnimPlaying())
        {
            yield return null;
        }

        m_levelupScreen.SetActive(false);

        yield return null;
    }

    /// <summary>
    /// Routes a tap by m_screenpage and sets bTapped, so further taps are ignored until the started
    /// coroutine releases the lock.
    /// </summary>
    private void OnScreenClick()
    {
        if (bTapped)
        {
            return;
        }

        bTapped = true;
        switch (m_screenpage)
        {
            case 0:
                // The outro may only start once the hero is in its win loop; otherwise the lock is
                // released so a later tap can try again.
                if (!m_characterMeshController.IsOnWinLoop())
                {
                    bTapped = false;
                    return;
                }

                // The outro has already started: the lock stays set and the tap is ignored.
                if (m_enterVictoryEnd)
                {
                    return;
                }
                m_enterVictoryEnd = true;
                this.StartTask(VictoryEnd());
                break;
            case 1:
                m_screen1.SetActive(false);
                m_screen2.SetActive(true);
                this.StartTask(LaunchScreen2());
                break;
            case 2:
                // A stage with a diamond reward goes through the diamond page; otherwise screen 2
                // leads straight to screen 3.
                if (m_battle.stage_clear_diamond > 0)
                {
                    m_screen2.SetActive(false);
                    m_screenDiamond.SetActive(true);
                    this.StartTask(LaunchScreenDiamond());
                }
                else
                {
                    m_screen2.SetActive(false);
                    m_screen3.SetActive(true);
                    this.StartTask(LaunchScreen3());
                }
                break;
            default:
                break;
        }
    }

    private void OnBotClick()
    {
    }

    // Button Clicked
    private void OnYesClicked()
    {
        // An existing friend adds 10 social currency. A new friend adds 5, once the friend is
        // added, as screen 3 shows.
        if (GameUtility.GetGamePlayer().IsFriend(QuestStatus.m_currentaID.playerKey))
        {
            GameUtility.GetGamePlayer().AddSocialCurrency(10);
        }
        else
        {
            var player = GameUtility.GetGamePlayer();
            // With a full friend list, this opens the shop's friend capacity offer and returns, so
            // nothing is awarded and the scene stays open.
            if (player.GetFriendCount() >= player.GetTotalFriendCapacityCap())
            {
                Service.Get<ShopService>().ShopButtonIncreaseFriendCapacity(string.Empty);
                return;
            }
            GameUtility.GetGamePlayer().AddFriend(QuestStatus.m_currentaID);
            GameUtility.GetGamePlayer().AddSocialCurrency(5);
        }

        // During the tutorial, the choice is tracked for level nodes 1-5 (node 3 records step 40,
        // for example); other nodes track nothing.
        if (!Service.Get<TutorialService>().TutorialComplete)
        {
            // Tutorial step done? Track.. AddFriendChoice stat
            switch (m_battle.GetLevelStats().NodeId)
            {
                case 1:
                    AnalyticsManager.trackFirstTimeUserQuestExperience(24, "level_1_add_friend_choice");
                    break;
                case 2:
                    AnalyticsManager.trackFirstTimeUserQuestExperience(32, "level_2_add_friend_choice");
                    break;
                case 3:
                    AnalyticsManager.trackFirstTimeUserQuestExperience(40, "level_3_add_friend_choice");
                    break;
                case 4:
                    AnalyticsManager.trackFirstTimeUserQuestExperience(50, "level_4_add_friend_choice");
                    break;
                case 5:
                    AnalyticsManager.trackFirstTimeUserQuestExperience(60, "level_5_add_friend_choice");
                    break;
            }
        }
        // Both buttons end by entering the quest scene.
        Service.Get<SceneService>().EnterQuestScene();
    }

    private void OnNoClicked()
    {
        // Declining always awards 5, the stranger amount shown on screen 3.
        GameUtility.GetGamePlayer().AddSocialCurrency(5);

        if (!Service.Get<TutorialService>().TutorialComplete)
        {
            // Tutorial step done? Track.. AddFriendChoice stat
            switch (m_battle.GetLevelStats().NodeId)
            {
                case 1:
                    AnalyticsManager.trackFirstTimeUserQuestExperience(24, "level_1_add_friend_choice");
                    break;
                case 2:
                    AnalyticsManager.trackFirstTimeUserQuestExperience(32, "level_2_add_friend_choice");
                    break;
                case 3:
                    AnalyticsManager.trackFirstTimeUserQuestExperience(40, "level_3_add_friend_choice");
                    break;
                case 4:
                    AnalyticsManager.trackFirstTimeUserQuestExperience(50, "level_4_add_friend_choice");
                    break;
                case 5:
                    AnalyticsManager.trackFirstTimeUserQuestExperience(60, "level_5_add_friend_choice");
                    break;
            }
        }
        Service.Get<SceneService>().EnterQuestScene();
    }
}
