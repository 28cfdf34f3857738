/*
 * Shows one node of the quest map. SetLevelData labels the node with the level's node id, shows
 * its earned stars, and dims or hides levels that are neither completed nor reached.
 * SetBuildingData shows a building's unlock state through the sprite, the lock icon or visibility,
 * depending on the mode flags. Unlock and Clicked show and remove the "new" badge. The
 * QuestService fetched in Awake is used by the data and star methods, so they must run after
 * Awake.
 */
using UnityEngine;
using System.Collections;
using EvbeDor;

public class HQuestNode : MonoBehaviour
{
	public const string NEW_SPRITE = "round_nodes_green";
	public const string NEW_SPRITE_HL = "round_nodes_green_hl";
	public const string COMPLETE_SPRITE = "round_nodes_blue";
    public const string COMPLETE_SPRITE_HL = "round_nodes_blue_hl";

    [SerializeField]
    private UISprite m_lock;

    [SerializeField]
    private UISprite m_background;

    [SerializeField]
    private UILabel m_name;

    [SerializeField]
    private UISprite m_star1;

    [SerializeField]
    private UISprite m_star2;

    [SerializeField]
    private UISprite m_star3;

    [SerializeField]
    private UISprite m_new;

    private readonly Vector3 TEXT_POS_HIGH = new Vector3(0f, 4f, -3f);
    private readonly Vector3 TEXT_POS_LOW = new Vector3(0f, -4f, -3f);
	/// <summary>
	/// Display modes for SetBuildingData, tested in the order color code, lock, visibility, so only
	/// the first true flag takes effect; with these defaults a locked building's node is
	/// deactivated.
	/// </summary>
	private bool bByVisibility = true;
	private bool bByColorCode = false;
    private bool bByLock = false;

    private QuestService m_service;
    private MLevelStats m_level;
    private bool b_fading;
    private int data_version = 1;

    private void Awake()
    {
        m_service = Service.Get<QuestService>();
    }

    public MLevelStats GetLevelData()
    {
        return m_level;
    }

    public void SetLevelData(MLevelStats level, bool hasFriend, GameObject line)
    {
        m_level = level;
        m_background.spriteName = COMPLETE_SPRITE;
        UISprite imgbutton = m_background.GetComponent<UISprite>();
        imgbutton.spriteName = COMPLETE_SPRITE;
        m_lock.alpha = 0f;
        m_new.gameObject.SetActive(false);

        m_name.text = level.NodeId.ToString();

        int rewardLevel = m_service.GetRewardLevel(level.ID);
        // All three stars are hidden first because ShowStars only touches the first rewardLevel
        // stars. Earned stars are then shown at once unless the reached quest just changed and the
        // previous one is this level. Example: reached 5, previous 4, this level 4 fails both
        // tests, so its stars stay hidden for StarsFadeIn.
        ShowStars(3, 0f);
        if (m_service.GetZone().reached_quest_id == m_service.GetZone().prev_reached_quest_id || m_service.GetZone().prev_reached_quest_id != level.ID)
        {
            ShowStars(rewardLevel, 1f);
        }

        // A level neither completed nor reached is dimmed to 0.3 alpha when hasFriend is set and
        // deactivated otherwise; its connecting line, when given, is hidden in both cases.
        if (m_service.CheckLevelCompleted(level.ID) || m_service.IsReachedQuest(level.ID))
        {
            // SHOW THIS NODE - COMPLETED
        }
        else
        {
            // HIDE THIS NODE
            if (hasFriend)
            {
                m_name.alpha = 0.3f;
                m_background.alpha = 0.3f;
            }
            else
            {
                gameObject.SetActive(false);
            }

            if (line != null)
            {
                line.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The lock icon is hidden first, so it shows only in lock mode for a building that is not
    /// unlocked.
    /// </summary>
    public void SetBuildingData(uint buildingId)
    {
		m_background.spriteName = COMPLETE_SPRITE;
        m_name.text = buildingId.ToString();

        m_lock.gameObject.SetActive(false);
        if (m_service.CheckBuildingUnlocked(buildingId))
        {
			if( bByColorCode )
			{
				m_background.spriteName = COMPLETE_SPRITE;
			}
            else if (bByLock)
            {
                m_background.spriteName = COMPLETE_SPRITE;
                m_lock.gameObject.SetActive(false);
            }
			else if( bByVisibility )
			{
				gameObject.SetActive( true );
			}
        }
        else
        {
            if (bByColorCode)
            {
                m_background.spriteName = NEW_SPRITE;
            }
            else if (bByLock)
            {
                m_background.spriteName = NEW_SPRITE;
                m_lock.gameObject.SetActive(true);
            }
            else if( bByVisibility )
            {
                gameObject.SetActive( false );
            }
        }
    }

    public void Clicked()
    {
        if (m_new != null)
        {
            // remove "NEW" from quest node
            b_fading = false;
            m_new.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Coroutine that turns the background green and shows the "new" badge with a
    /// NotificationAnimator added, then ends after one frame; Clicked hides the badge again.
    /// </summary>
    public IEnumerator Unlock()
    {

        b_fading = true;

        // turn node green and add "NEW" icon
        UISprite imgbutton = m_background.GetComponent<UISprite>();
        imgbutton.spriteName = NEW_SPRITE;

        if(m_new != null)
        {
            m_new.gameObject.SetActive(true);
            m_new.gameObject.AddComponent<NotificationAnimator>();
        }
        yield return null;
    }

    /// <summary>
    /// Alpha grows by the frame time each frame, so the stars fade in over about one second; the
    /// last call sets exactly full alpha after the final overshooting step. Does nothing until
    /// SetLevelData has stored a level.
    /// </summary>
    public IEnumerator StarsFadeIn()
    {
        if (m_level != null)
        {
            int stars = m_service.GetRewardLevel(m_level.ID);
            float alpha = 0f;
            while (alpha < 1f)
            {
                ShowStars(stars, alpha);
                alpha += Time.deltaTime;
                yield return null;
            }
            ShowStars(stars, 1f);
        }
        yield return null;
    }

    /// <summary>
    /// A count of 0 or less changes nothing, and counts above 3 act like 3.
    /// </summary>
    private void ShowStars(int stars, float alpha)
    {
        if (stars > 0)
        {
            m_star1.alpha = alpha;
        }
        if (stars > 1)
        {
            m_star2.alpha = alpha;
        }
        if (stars > 2)
        {
            m_star3.alpha = alpha;
        }
    }
}
