/*
 * Runs the results screens after a battle as a chain of pages advanced by taps. Awake reads the
 * battle data, the selected formation and the rewards, and prepares the pages. On defeat it goes
 * straight to the squad screen, and the next allowed tap returns to the quest scene. On victory,
 * LaunchSequence1 counts up coins and experience and shows the level-up screen if the player
 * leveled up. OnScreenTapped then steps m_screenpage through the other screens. While a fade runs,
 * m_bClickable blocks advancing and a tap sets m_bEndClick to cut the fade short.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvbeDor;
using UnityExtensions;

public class PostBattleHandler : MonoBehaviour
{
	[SerializeField]
	private GameObject m_screen1;
	[SerializeField]
	private GameObject m_screen2;
	[SerializeField]
	private GameObject m_screen3;
	[SerializeField]
	private GameObject m_screen4;
	[SerializeField]
	private GameObject m_screen5;

    [SerializeField]
    private GameObject m_background_group;
    [SerializeField]
    private GameObject m_background;
    [SerializeField]
    private GameObject m_stargroup;
    [SerializeField]
    private GameObject m_defeated_stargroup;

	[SerializeField]
	private UILabel		m_coins_gained;
	[SerializeField]
	private UILabel		m_exp_gained;
	[SerializeField]
	private UISprite	m_star1;
	[SerializeField]
	private UISprite	m_star2;
	[SerializeField]
	private UISprite	m_star3;

	[SerializeField]
	private UILabel 	m_player_level;
	[SerializeField]
	private UILabel 	m_team_cost;

	[SerializeField]
	private UISprite	m_summary_star1;
	[SerializeField]
	private UISprite	m_summary_star2;
	[SerializeField]
	private UISprite	m_summary_star3;
	[SerializeField]
	private UILabel		m_summary_text1;
	[SerializeField]
	private UILabel		m_summary_text2;
	[SerializeField]
	private UILabel		m_summary_text3;

	[SerializeField]
	private GameObject m_squadunit_node;
	
	[SerializeField]
	private GameObject m_unit_captured_node;
	[SerializeField]
	private GameObject m_material_node;
	
	[SerializeField]
	private UILabel m_ally_points_title;
	[SerializeField]
	private UILabel	m_ally_points_var;
	
	[SerializeField]
	private UITexture m_ally_portrait;
	[SerializeField]
	private UILabel	m_ally_level;
	[SerializeField]
	private UILabel	m_ally_name;
	[SerializeField]
	private UILabel	m_ally_login;
	
	[SerializeField]
	private GameObject m_ally_yes;
	[SerializeField]
	private GameObject m_ally_no;

	[SerializeField]
    private UILabel m_lcl_congrats;
	[SerializeField]
    private UILabel m_lcl_xp_gained;
	[SerializeField]
    private UILabel m_lcl_coins_gained;
	[SerializeField]
    private UILabel m_lcl_criteria1;
	[SerializeField]
    private UILabel m_lcl_criteria2;
	[SerializeField]
    private UILabel m_lcl_criteria3;
	[SerializeField]
    private UILabel m_lcl_bot_title;
	[SerializeField]
    private UILabel m_lcl_mat_title;
	[SerializeField]
    private UILabel m_lcl_yes_btn;
	[SerializeField]
    private UILabel m_lcl_no_btn;

    /// <summary>
    /// Sum of the battle's social points (Awake) and the friend or stranger bonus (InitScreen5); it
    /// is granted only by OnYesClicked.
    /// </summary>
    private int social_points;
    /// <summary>
    /// Page shown now: 1 to 5 follow the screens, and 90 means screen 4 is still running its item
    /// reveal, so the next tap only stops that animation.
    /// </summary>
    private int m_screenpage;

	private readonly string STAR_ACTIVE = "star_yellow";
	private readonly string STAR_INACTIVE = "star_blue";
	
	private QuestService m_service;
	private List<GameObject> m_unitNodes;
	private List<Unit> m_units;
	private BattleData m_battle;
	private List<PostBattleUnit> m_units_levelup;
	private List<Unit> m_unitsObtained;
	private List<MEvolutionMaterial> m_matObtained;

    /// <summary>
    /// While m_bClickable is false, a tap does not change page and only sets m_bEndClick, which the
    /// fade loops check each frame to break early.
    /// </summary>
    private bool m_bClickable;
    private bool m_bEndClick;

    /// <summary>
    /// Set by InitScreen4 when any unit or non-null material was gained; it decides whether page 3
    /// passes through page 90.
    /// </summary>
    private bool m_has_itemsgained;
    /// <summary>
    /// The reveal loops in LaunchSubSequence4_1 and 4_2 run only while this is true; the tap on
    /// page 90 clears it, so remaining items jump straight to their final look.
    /// </summary>
    private bool m_itemgain_animation;

    /// <summary>
    /// When set, Awake takes a fixed quest's battle and marks it completed instead of using the
    /// player's current battle data.
    /// </summary>
    private bool m_hack;

    /// <summary>
    /// Each squad node sits 125 units right of the previous one: the first at the template's
    /// position, the third at +250.
    /// </summary>
    private readonly Vector3 SCREEN3_OFFSET = new Vector3(125, 0f, 0f);
	private readonly Vector3 SCREEN4_OFFSET_H = new Vector3(62.5f, 0f, 0f);
	private readonly Vector3 SCREEN4_OFFSET_V = new Vector3(-60f, 0f, 0f);
	
    private readonly float MAX_ALPHA = 1f;

    private void Awake()
    {
        // Shifts each group vertically by half the gap between the actual root height and the
        // designed height; for example, a root of 1136 against a design of 960 moves it up by 88.
        m_background_group.transform.localPosition += new Vector3(0, (EvbeDorUtilities.RootScreenHeight() - EvbeDorUtilities.designedHeight) * 0.5f, 0);
        m_stargroup.transform.localPosition += new Vector3(0, (EvbeDorUtilities.RootScreenHeight() - EvbeDorUtilities.designedHeight) * 0.5f, 0);
        m_defeated_stargroup.transform.localPosition += new Vector3(0, (EvbeDorUtilities.RootScreenHeight() - EvbeDorUtilities.designedHeight) * 0.5f, 0);

        m_unitNodes = new List<GameObject>();
        m_units_levelup = new List<PostBattleUnit>();

        Service.Get<HUDService>().SetHUDTitle(Text.Get("QUEST_POSB_HUD_TITLE"));
		Service.Get<HUDService>().OpenHUD(true, HUDService.HUDType.Top);

        if (m_hack)
        {
            m_battle = GameUtility.GetGamePlayer().GetBattleForQuest(24000100);
            m_battle.BattleCompleted();
        }
        else
        {
            m_battle = GameUtility.GetGamePlayer().battleData;
        }

        // Formation slots may be null; InitScreen3 skips them when cloning squad nodes.
        m_units = GameUtility.GetGamePlayer().GetSelectedFormation();
        m_service = Service.Get<QuestService>();

        // Show captured items
        m_unitsObtained = m_battle.units_gained;

        // Show gained materials
        m_matObtained = m_battle.materials_gained;

        // calculate social points
        social_points += m_battle.social_points;

        // All five screens start hidden; the victory or defeat path below activates the first one
        // to show.
        m_screenpage = 1;
        m_screen1.SetActive(false);
        m_screen2.SetActive(false);
        m_screen3.SetActive(false);
        m_screen4.SetActive(false);
        m_screen5.SetActive(false);


        // change visual if lost
        m_stargroup.SetActive(false);
        m_defeated_stargroup.SetActive(false);

        // Defeat shows screen 3 at once and allows taps, so the first tap leaves for the quest
        // scene because OnScreenTapped checks victory before the page.
        if (m_battle.victory != true)
        {
            m_defeated_stargroup.SetActive(true);

            m_screen3.SetActive(true);
            m_bClickable = true;
            InitScreen3();
            this.StartTask(LaunchSequence3());
        }
        else
        {
            m_stargroup.SetActive(true);

            InitTopBanner();
            InitScreen2();
            InitScreen3();
            InitScreen4();
            InitScreen5();
            // Started last: without a level-up it opens screen 2 at once, whose fade needs
            // InitScreen2's zeroed alphas.
            this.StartTask(LaunchSequence1());
        }
    }

	/// <summary>
	/// The first star is always earned, the second needs at least 9 combos and the third at most 10
	/// turns. Summary stars mark each test on its own, while banner stars fill left to right by
	/// count. Example: 5 combos and 8 turns lights summary stars 1 and 3 but banner stars 1 and 2.
	/// </summary>
	private void InitTopBanner()
	{
		m_star1.spriteName = STAR_ACTIVE;
		m_summary_star1.spriteName = STAR_ACTIVE;
		int stars = 1;
		
		if( m_battle.combos_achieved >= 9 )
		{
			m_summary_star2.spriteName = STAR_ACTIVE;
			stars += 1;
		}
		if( m_battle.turns_taken <= 10 )
		{
			m_summary_star3.spriteName = STAR_ACTIVE;
			stars += 1;
		}

		if( stars >= 2 )
			m_star2.spriteName = STAR_ACTIVE;
		if( stars == 3 )
			m_star3.spriteName = STAR_ACTIVE;
    }

    /// <summary>
    /// Called only from LaunchSequence1 when the player leveled up.
    /// </summary>
    private void InitScreen1()
    {
        m_player_level.text = GameUtility.GetGamePlayer().level.ToString();
        m_team_cost.text = GameUtility.GetGamePlayer().team_capacity_cap.ToString();
    }

    /// <summary>
    /// Zeroed so LaunchSequence2 can fade the summary stars and texts in from fully transparent.
    /// </summary>
    private void InitScreen2()
    {
        m_summary_star1.alpha = 0f;
        m_summary_star2.alpha = 0f;
        m_summary_star3.alpha = 0f;
        m_summary_text1.alpha = 0f;
        m_summary_text2.alpha = 0f;
        m_summary_text3.alpha = 0f;
    }

    /// <summary>
    /// Clones the template node for each non-null formation unit. unitCount counts only those
    /// clones, so it indexes both the offset and prevUnitEXP. Example: formation [A, null, B] gives
    /// B the second offset and prevUnitEXP[1].
    /// </summary>
    private void InitScreen3()
    {
        int unitCount = 0;
        foreach (Unit currentUnit in m_units)
        {
            if (currentUnit != null)
            {
                GameObject unitNode = GameObject.Instantiate(m_squadunit_node) as GameObject;
                unitNode.name = unitCount.ToString();
                unitNode.transform.parent = m_squadunit_node.transform.parent;
                unitNode.transform.localPosition = m_squadunit_node.transform.localPosition;

                unitNode.transform.localScale = m_squadunit_node.transform.localScale;
                unitNode.transform.localPosition += unitCount * SCREEN3_OFFSET;
                unitNode.SetActive(true);

                m_unitNodes.Add(unitNode);

                PostBattleUnit pb_unit = unitNode.GetComponent<PostBattleUnit>();

                // A win passes 10. A loss passes the share of waves reached, floored to tenths;
                // for example, wave 3 of 5 gives 6.
                float exp_percet = 10;
                if (!m_battle.victory)
                {
                    exp_percet = Mathf.FloorToInt((m_battle.curr_wave / (float)m_battle.waveList.Count) * 10);
                    Debug.Log("EXP GAINED");
                }
                pb_unit.SetData(currentUnit, m_battle.prevUnitEXP[unitCount], (int)exp_percet);
                m_units_levelup.Add(pb_unit);

                unitCount++;
            }
        }
        // The template itself is hidden so only the clones remain visible.
        m_squadunit_node.SetActive(false);
    }

	/// <summary>
	/// Marks the slots of gained units and materials. Slots are children named "1", "2", and so on,
	/// each with a "Daruma" child, so the parent needs one such child per item. Null materials are
	/// skipped without using a slot. Each Daruma is set fully opaque as the placeholder that
	/// LaunchSequence4 later cross-fades into the item picture.
	/// </summary>
	private void InitScreen4()
	{
        m_has_itemsgained = false;

        // purple unit node
        int unitCount = 1;
        foreach (Unit unit in m_battle.units_gained)
        {
            m_has_itemsgained = true;
            Transform thisNode = m_unit_captured_node.transform.Find(unitCount.ToString());
            Transform daruma = thisNode.transform.Find("Daruma");
            UITexture daruma_tex = daruma.GetComponent<UITexture>();
            daruma_tex.alpha = MAX_ALPHA;
            ++unitCount;
        }

        // orange node
        unitCount = 1;
		foreach( MEvolutionMaterial mat in m_battle.materials_gained )
		{
            if (mat == null)
            {

            }else
            {
                m_has_itemsgained = true;
                Transform thisNode = m_material_node.transform.Find(unitCount.ToString());
                Transform daruma = thisNode.transform.Find("Daruma");
                UITexture daruma_tex = daruma.GetComponent<UITexture>();
                daruma_tex.alpha = MAX_ALPHA;
                ++unitCount;
            }
		}
	}
	
	/// <summary>
	/// Sets up the ally screen for the battle's ally. A friend earns the friend bonus and keeps
	/// only the yes button, moved to x = 0, with a confirmation label. A stranger earns the
	/// stranger bonus and gets add and reject labels. Portrait and level appear only when the ally
	/// has a leader card.
	/// </summary>
	private void InitScreen5()
	{
        SocialPlayer ally_data = QuestStatus.m_currentaID;

		if( GameUtility.GetGamePlayer().IsFriend(ally_data.player_key) )
		{
			social_points += BH6Constants.FRIEND_POINTS;
			
			m_ally_points_title.SetLocalizedText(Text.Get("QUEST_POSB_FR_PT"));
			m_ally_points_var.text = "+"+BH6Constants.FRIEND_POINTS;
			
			m_ally_no.SetActive(false);
			m_ally_yes.transform.localPosition = new Vector3(0, m_ally_yes.transform.localPosition.y, m_ally_yes.transform.localPosition.z);
			
			Transform lbl = m_ally_yes.transform.Find("Label");
			lbl.GetComponent<UILabel>().text = Text.Get("QUEST_POSB_ALLY_OK");
		}
		else
		{
			social_points += BH6Constants.STRANGER_POINTS;
			
			m_ally_points_title.SetLocalizedText(Text.Get("QUEST_POSB_STR_PT"));
			m_ally_points_var.text = "+"+BH6Constants.STRANGER_POINTS;
			
			Transform lbl_y = m_ally_yes.transform.Find("Label");
			lbl_y.GetComponent<UILabel>().text = Text.Get("QUEST_POSB_ALLY_ADD");
			Transform lbl_n = m_ally_no.transform.Find("Label");
			lbl_n.GetComponent<UILabel>().text = Text.Get("QUEST_POSB_ALLY_REJECT");
		}
		
        if (ally_data.leaderCard != null)
        {
            m_ally_portrait.mainTexture = ally_data.leaderCard.GetIconThumbnailTexture();
            m_ally_level.text = Text.Get("QUEST_POSB_ALLYUNIT_LV") + ally_data.leaderCard.GetCurrentLevel();
        }
		
		m_ally_name.text = ally_data.getDisplayName();
		m_ally_login.text = GameUtility.ConvertLongToDateText(ally_data.last_login, true) + " " + Text.Get("QUEST_PB_TIME_SUFFIX");
	}

    /// <summary>
    /// Each count-up runs at half its total per second, so it ends in about two seconds at any
    /// size; for example, 300 coins at 150 per second. With a level-up, screen 1 fades in over
    /// about a second and a tap cuts the fade short. Without one, OnScreenTapped is called directly
    /// to move on to page 2.
    /// </summary>
    private IEnumerator LaunchSequence1()
    {
        this.StartTask(CountUp(m_coins_gained, 0, m_battle.coins_gained,
			m_battle.coins_gained / 2f));
        this.StartTask(CountUp(m_exp_gained, 0, m_battle.exp_gained, m_battle.exp_gained / 2f));

        if (m_battle.playerLevelUp)
        {
            InitScreen1();
            m_screen1.SetActive(true);

            m_bClickable = false;
            // Cleared here so a tap from an earlier fade does not end this one at once.
            m_bEndClick = false; 

            float speed = 1.0f;
            ChangeAlpha screen_alpha = m_screen1.GetComponent<ChangeAlpha>();
            screen_alpha.m_alpha = 0.0f;
            while (screen_alpha.m_alpha < 1f)
            {
                if (m_bEndClick)
                    break;
                screen_alpha.m_alpha += Time.deltaTime * speed;
                yield return null;
            }
            m_bClickable = true;
        }else
        {
            m_bClickable = true;
            OnScreenTapped();
        }
        yield return null;
    }

    /// <summary>
    /// Fades the three summary star and text pairs one after another, about one second each. A tap
    /// breaks the running loop, and since m_bEndClick stays true the later loops break at their
    /// first check. The final assignments then set everything fully visible.
    /// </summary>
    private IEnumerator LaunchSequence2()
    {
        m_bClickable = false;
        m_bEndClick = false; 

        float speed = 1;
        while (m_summary_star1.alpha < 1f)
        {
            if (m_bEndClick)
                break;
            m_summary_star1.alpha += Time.deltaTime * speed;
			m_summary_text1.alpha += Time.deltaTime * speed;		
            yield return null;
        }
        while (m_summary_star2.alpha < 1f)
        {
            if (m_bEndClick)
                break;
            m_summary_star2.alpha += Time.deltaTime * speed;
			m_summary_text2.alpha += Time.deltaTime * speed;		
            yield return null;
        }
        while (m_summary_star3.alpha < 1f)
        {
            if (m_bEndClick)
                break;
            m_summary_star3.alpha += Time.deltaTime * speed;
			m_summary_text3.alpha += Time.deltaTime * speed;		
            yield return null;
        }
        m_summary_star1.alpha = 1;
        m_summary_star2.alpha = 1;
        m_summary_star3.alpha = 1;
        m_summary_text1.alpha = 1;
        m_summary_text2.alpha = 1;
        m_summary_text3.alpha = 1;

        m_bClickable = true;
    }

    /// <summary>
    /// Starts every squad unit's level-up animation at once and returns; it does not block taps, so
    /// the next tap can leave this screen immediately.
    /// </summary>
    private IEnumerator LaunchSequence3()
    {
		foreach (PostBattleUnit unit in m_units_levelup)
		{
			unit.StartLevelUp();
		}
        yield return null;
    }

    /// <summary>
    /// After one second both reveal coroutines run in parallel, one over gained units and one over
    /// gained materials.
    /// </summary>
    private IEnumerator LaunchSequence4()
    {
        yield return new WaitForSeconds(1.0f);
        this.StartTask(LaunchSubSequence4_1());
        this.StartTask(LaunchSubSequence4_2());
        yield return null;
    }

	/// <summary>
	/// Reveals each non-null gained unit in turn: the portrait is set transparent and cross-faded
	/// up while the placeholder fades down, about one second per unit. Once m_itemgain_animation is
	/// false the loop is skipped and the slot jumps to its final state.
	/// </summary>
	private IEnumerator LaunchSubSequence4_1()
	{
        int count = 1;
		foreach (Unit unit in m_battle.units_gained)
        {
            if (unit == null)
            {

            }else
            {

                Transform unit_node = m_unit_captured_node.transform.Find(count.ToString());
                Transform portrait = unit_node.transform.Find("Portrait");
                UITexture portrait_tex = portrait.GetComponent<UITexture>();
                portrait_tex.mainTexture = unit.GetIconThumbnailTexture();
                portrait_tex.alpha = 0f;

                portrait.gameObject.SetActive(true);

                Transform daruma = unit_node.transform.Find("Daruma");
                UITexture daruma_tex = daruma.GetComponent<UITexture>();
                daruma_tex.alpha = MAX_ALPHA;

                while (portrait_tex.alpha < MAX_ALPHA && m_itemgain_animation)
                {
                    portrait_tex.alpha += MAX_ALPHA * Time.deltaTime;
                    daruma_tex.alpha -= MAX_ALPHA * Time.deltaTime;

                    yield return null;
                }

                portrait_tex.alpha = MAX_ALPHA;
                daruma_tex.alpha = 0f;

                count++;
            }
		}
		yield return null;
	}
	
    /// <summary>
    /// Same reveal as for units, applied to gained materials in the material slots; null entries
    /// are skipped without advancing the slot number.
    /// </summary>
    private IEnumerator LaunchSubSequence4_2()
    {
        int count = 1;
        foreach (MEvolutionMaterial mat in m_battle.materials_gained)
        {
            if (mat == null)
            {

            }else
            {
                Transform unit_node = m_material_node.transform.Find(count.ToString());
                Transform portrait = unit_node.transform.Find("Portrait");
                UITexture portrait_tex = portrait.GetComponent<UITexture>();
                portrait_tex.mainTexture = mat.GetMaterialTexture();
                portrait_tex.alpha = 0f;

                portrait.gameObject.SetActive(true);

                Transform daruma = unit_node.transform.Find("Daruma");
                UITexture daruma_tex = daruma.GetComponent<UITexture>();
                daruma_tex.alpha = MAX_ALPHA;

                while (portrait_tex.alpha < 1 && m_itemgain_animation)
                {
                    portrait_tex.alpha += MAX_ALPHA * Time.deltaTime;
                    daruma_tex.alpha -= MAX_ALPHA * Time.deltaTime;

                    yield return null;
                }

                portrait_tex.alpha = 1f;
                daruma_tex.alpha = 0f;

                count++;
            }
        }
        yield return null;
    }

    private IEnumerator LaunchSequence5()
    {
        yield return null;
    }

    private IEnumerator LaunchSequence6()
    {
        yield return null;
    }

    /// <summary>
    /// Progress grows by speed times frame time, and the label shows its floor; the last step sets
    /// exactly floor(end). If end is not above start, the label shows end at once; for example, 0
    /// coins gives "0" with no loop.
    /// </summary>
    private IEnumerator CountUp(UILabel label, float start, float end, float speed = 1)
    {
        float progress = start;
        while (progress < end)
        {
            progress += Time.deltaTime * speed;
            label.text = Mathf.FloorToInt(progress).ToString();
            yield return null;
        }
        label.text = Mathf.FloorToInt(end).ToString();
        yield return null;
    }

    /// <summary>
    /// Advances the page: 1 shows screen 2, 2 shows screen 3, 3 shows screen 4 and starts the
    /// reveal, 90 stops the reveal, 4 shows the ally screen, and 5 stays, waiting for the yes or no
    /// button.
    /// </summary>
    private void OnScreenTapped()
    {
        Debug.Log("OnScreenTapped" + m_bClickable + " " + m_battle.victory);
        if (!m_bClickable)
        {
            m_bEndClick = true;
            return;
        }

        if (!m_battle.victory)
        {
            Service.Get<SceneService>().EnterQuestScene();
            return;
        }

        switch (m_screenpage)
        {
            case 1:   // normal
                m_screen1.SetActive(false);
                m_screen2.SetActive(true);
                this.StartTask(LaunchSequence2());
                m_screenpage = 2;
                break;
            case 2:   // normal
                m_screen2.SetActive(false);
                m_screen3.SetActive(true);
                this.StartTask(LaunchSequence3());
                m_screenpage = 3;
                break;
            case 3:   // normal
                m_screen3.SetActive(false);
                m_screen4.SetActive(true);

                this.StartTask(LaunchSequence4());
                // Set after the task starts, but the reveal loops read it only after
                // LaunchSequence4's one-second wait.
                m_itemgain_animation = true;

                // With items, the next tap first stops the reveal (page 90) and a further tap
                // opens the ally screen; without items, the next tap opens it directly.
                if (m_has_itemsgained)
                {
                    m_screenpage = 90;
                }else
                {
                    m_screenpage = 4;
                }
                break;
            case 4:   // HIDDEN
                m_screen4.SetActive(false);
                m_screen5.SetActive(true);
                m_screenpage = 5;
                break;
            case 5:   // normal
                break;
            case 90:
                m_itemgain_animation = false;
                m_screenpage = 4;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Both branches grant the gathered social points; a player not yet a friend is also added as a
    /// friend before returning to the quest scene.
    /// </summary>
    private void OnYesClicked()
    {
        if (GameUtility.GetGamePlayer().IsFriend(QuestStatus.m_currentaID.playerKey))
        {
            GameUtility.GetGamePlayer().AddSocialCurrency(social_points);
        }else
        {
            GameUtility.GetGamePlayer().AddSocialCurrency(social_points);					
			GameUtility.GetGamePlayer().AddFriend(QuestStatus.m_currentaID);
        } 
        Service.Get<SceneService>().EnterQuestScene();
	}

    /// <summary>
    /// Returns to the quest scene without granting the social points gathered in social_points.
    /// </summary>
    private void OnNoClicked()
    {
		Service.Get<SceneService>().EnterQuestScene();
	}
}
