/*
 * Renders one social player as an ally entry on a pre-battle list. SetData stores the player and
 * fills the labels. It styles the button green or orange depending on whether the local player
 * counts them as a friend, and shows one leader-unit stat picked by the current sort type. For
 * friends, CheckCoolTime measures the time since the last use against a six-hour window. While
 * that window is open the entry is greyed and its button components are disabled, and Countdown
 * ticks once a second through InvokeRepeating until it reaches zero, then restores the entry and
 * stops itself.
 */
using System;
using UnityEngine;
using UnityExtensions;

using EvbeDor;

public class AllyNode : MonoBehaviour
{

    [SerializeField] private UILabel m_name;
    [SerializeField] private UILabel m_id;
    [SerializeField] private UILabel m_level;
    [SerializeField] private UILabel m_points;
    [SerializeField] private UITexture m_portrait;
    [SerializeField] private UITexture m_frame;
    [SerializeField] private UITexture m_pointIcon;
    [SerializeField] private UILabel m_login;
    [SerializeField] private UILabel m_countdown;

    [SerializeField]
    private UILabel m_button_label;
    [SerializeField]
    private UILabel m_button_bonus;
    [SerializeField]
    private UISprite m_button_background;
    [SerializeField]
    private UIImageButton m_image_button;

    [SerializeField]
    private UISprite m_icon;
    [SerializeField]
    private UILabel m_iconText;

    [SerializeField]
    private UILabel m_lcl_points;

    /// <summary>
    /// Player shown by this node; it stays null until SetData runs, so GetLeaderUnit throws if
    /// called earlier.
    /// </summary>
    SocialPlayer m_data;
    /// <summary>
    /// Remaining cooldown, set once by CheckCoolTime and then lowered by one second on each
    /// Countdown call.
    /// </summary>
    TimeSpan m_timeSpanCountdown;

    /// <summary>
    /// The highlighted (_HL) sprite names are used for the hover and pressed states, and the plain
    /// ones for the normal state and background.
    /// </summary>
    const string ORANGE_HL = "btn_xbig_orange_hl";
    const string ORANGE = "btn_xbig_orange";
    const string GREEN_HL = "btn_xbig_green_hl";
    const string GREEN = "btn_xbig_green";
    readonly Color FRIEND_COLOR = new Color(0, 0.919f, 0.12f);
    readonly Color STRANGER_COLOR = new Color(0.906f, 0.694f, 0.035f);

    /// <summary>
    /// Text shown in the stat label when the player has no leader card.
    /// </summary>
    const string DEFAULT = "";

    /// <summary>
    /// Keys for sort types
    /// </summary>
    const string ATK = "QUEST_PB_SORT_SMALL_ATK";
    const string RARITY = "QUEST_PB_SORT_SMALL_RARE";
    const string HP = "QUEST_PB_SORT_SMALL_HP";
    const string REC = "QUEST_PB_SORT_SMALL_REC";
    const string LVL = "QUEST_PB_SORT_SMALL_LVL";

    /// <summary>
    /// The countdown label starts hidden and is only shown by CheckCoolTime when a friend's
    /// cooldown is still running.
    /// </summary>
    void Awake()
    {
        m_icon.alpha = 0;

        m_lcl_points.SetLocalizedText("QUEST_PB_SOCIAL_PTS");

        m_countdown.gameObject.SetActive(false);
    }

    public SocialPlayer GetPlayer()
    {
        return m_data;
    }

    public Unit GetLeaderUnit()
    {
        return m_data.leaderCard;
    }

    /// <summary>
    /// The caller passes the active sort type so the stat line matches the order the list is sorted
    /// in.
    /// </summary>
    public void SetData(SocialPlayer data, PreBattleHandler.SortType type)
    {
        m_data = data;

        m_name.text = data.getDisplayName();
        m_id.text = data.playerKey;
        m_level.text = data.playerLevel.ToString();
        m_points.text = "+" + BH6Constants.FRIEND_POINTS;
        m_login.text = GameUtility.ConvertLongToDateText(data.lastLoginTime, true) + " " + Text.Get("QUEST_PB_TIME_SUFFIX");

        // The friend check decides both the styling and the bonus shown, FRIEND_POINTS or
        // STRANGER_POINTS.
        if(GameUtility.GetGamePlayer().IsFriend(data.player_key))
        {
            m_button_background.spriteName = GREEN;
            m_image_button.normalSprite = GREEN;
            m_image_button.hoverSprite = GREEN_HL;
            m_image_button.pressedSprite = GREEN_HL;
            m_button_label.SetLocalizedText("QUEST_PB_FRIEND");
            m_button_label.color = FRIEND_COLOR;
            m_button_bonus.text = "+" + BH6Constants.FRIEND_POINTS;
        }
        else
        {
            m_button_background.spriteName = ORANGE;
            m_image_button.normalSprite = ORANGE;
            m_image_button.hoverSprite = ORANGE_HL;
            m_image_button.pressedSprite = ORANGE_HL;
            m_button_label.SetLocalizedText("QUEST_PB_USER");
            m_button_label.color = STRANGER_COLOR;
            m_button_bonus.text = "+" + BH6Constants.STRANGER_POINTS;
        }

        if(data.leaderCard != null)
        {
            m_portrait.mainTexture = data.leaderCard.GetIconThumbnailTexture();

            // Attack and AttributeAtk both show total attack, and Attribute and Rarity both show
            // rarity tier. A sort type not listed here leaves the stat label with whatever text it
            // already had.
            switch(type)
            {
                case PreBattleHandler.SortType.Attack:
                {
                    m_iconText.text = Text.Get(ATK) + data.leaderCard.GetTotalAttack();
                    break;
                }
                case PreBattleHandler.SortType.Attribute:
                {
                    m_iconText.text = Text.Get(RARITY) + data.leaderCard.getMetaUnit().RarityTier;
                    break;
                }
                case PreBattleHandler.SortType.AttributeAtk:
                {
                    m_iconText.text = Text.Get(ATK) + data.leaderCard.GetTotalAttack();
                    break;
                }
                case PreBattleHandler.SortType.HP:
                {
                    m_iconText.text = Text.Get(HP) + data.leaderCard.GetTotalHP();
                    break;
                }
                case PreBattleHandler.SortType.Rarity:
                {
                    m_iconText.text = Text.Get(RARITY) + data.leader.getMetaUnit().RarityTier;
                    break;
                }
                case PreBattleHandler.SortType.Recovery:
                {
                    m_iconText.text = Text.Get(REC) + data.leader.GetTotalRecovery();
                    break;
                }
                case PreBattleHandler.SortType.Level:
                {
                    m_iconText.text = Text.Get(LVL) + data.leader.level;
                    break;
                }
            }
        }
        else //no leader
        {
            // Without a leader, the portrait falls back to a texture loaded from Resources by this
            // path.
            m_portrait.mainTexture = Resources.Load("Textures/UnitThumbNails/btn_add") as Texture;
            m_iconText.text = DEFAULT;
        }

        // The cooldown applies only to friends, so stranger entries are never greyed or disabled.
        if(GameUtility.GetGamePlayer().IsFriend(data.player_key))
        {
            CheckCoolTime(data.lastUsedTime);
        }
    }

    /// <summary>
    /// lastUsedTime is compared with DateTime.Now.Ticks, so it must be in local-time ticks (100 ns
    /// units). Example: last used 2 hours ago leaves 4 hours, shown as 04:00:00. If more than 6
    /// hours have passed, the result is negative and nothing changes.
    /// </summary>
    void CheckCoolTime(long lastUsedTime)
    {
        long temp = DateTime.Now.Ticks - lastUsedTime;
        TimeSpan timeUsed = new TimeSpan(temp);

        TimeSpan timeExpiry = new TimeSpan(6, 0, 0);

        m_timeSpanCountdown = timeExpiry - timeUsed;

        if(m_timeSpanCountdown.TotalSeconds > 0)
        {
            m_portrait.color = Color.grey;
            m_button_background.color = Color.grey;

            // These are the components on this node's own GameObject, looked up at run time and
            // skipped if absent.
            UIButtonMessage msg = GetComponent<UIButtonMessage>();
            if(msg)
            {
                msg.enabled = false;
            }

            UIImageButton btn = GetComponent<UIImageButton>();
            if(btn)
            {
                btn.enabled = false;
            }

            // Lifts the bonus label and point icon by 7 units to make room for the countdown
            // label. Countdown lowers them by the same 7, so the two offsets must stay equal.
            m_button_bonus.transform.localPosition += new Vector3(0, 7, 0);
            m_pointIcon.transform.localPosition += new Vector3(0, 7, 0);
            m_countdown.gameObject.SetActive(true);
            m_countdown.text = string.Format("{0:00}:{1:00}:{2:00}", m_timeSpanCountdown.Hours, m_timeSpanCountdown.Minutes, m_timeSpanCountdown.Seconds);

            // The method is named as a string, so it must match Countdown exactly. The first call
            // comes after 1 second, then one every second.
            InvokeRepeating("Countdown", 1, 1);
        }
    }

    /// <summary>
    /// Counts down by subtracting one second per tick rather than rereading the clock. Example: at
    /// 00:00:01 the next tick reaches zero, so the entry is restored and the repeat is cancelled.
    /// </summary>
    void Countdown()
    {
        TimeSpan sec = TimeSpan.FromSeconds(1);
        m_timeSpanCountdown = m_timeSpanCountdown.Subtract(sec);
        m_countdown.text = string.Format("{0:00}:{1:00}:{2:00}", m_timeSpanCountdown.Hours, m_timeSpanCountdown.Minutes, m_timeSpanCountdown.Seconds);

        if(m_timeSpanCountdown.TotalSeconds <= 0)
        {
            m_portrait.color = Color.white;
            m_button_background.color = Color.white;

            UIButtonMessage msg = GetComponent<UIButtonMessage>();
            if(msg)
            {
                msg.enabled = true;
            }

            UIImageButton btn = GetComponent<UIImageButton>();
            if(btn)
            {
                btn.enabled = true;
            }

            // Undoes the 7-unit lift applied in CheckCoolTime.
            m_button_bonus.transform.localPosition -= new Vector3(0, 7, 0);
            m_pointIcon.transform.localPosition -= new Vector3(0, 7, 0);
            m_countdown.gameObject.SetActive(false);
            CancelInvoke("Countdown");
        }
    }

}
