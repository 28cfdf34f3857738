// The first two result pages of PostBattleHandler2: experience and coins, then stars and rewards.
using System.Collections;
using System.Collections.Generic;
using EvbeDor;
using UnityEngine;
using UnityExtensions;

public partial class PostBattleHandler2
{
    /// <summary>
    /// Longest wait for a new unit's animation popup to report back before the reveal goes on.
    /// </summary>
    private const float NEW_UNIT_WAIT = 10f;

    /// <summary>
    /// Page 1: the experience gained fills the player's bar (the level-up screen plays at each level
    /// crossed), every squad row counts up its unit's experience, then the coins count up and taps
    /// are taken again.
    /// </summary>
    private IEnumerator LaunchScreen1()
    {
        yield return m_animated_panel.PlayAnimationToEnd("screen1_in", true, this);

        m_exp_var.text = "+" + m_battle.exp_gained;
        foreach (var unit in m_units_levelup)
        {
            unit.StartLevelUp();
        }

        var player = GameUtility.GetGamePlayer();
        var level = m_battle.prevPlayerLevel;
        float remaining = m_battle.prevPlayerLevel >= BH6Constants.PLAYER_MAX_LEVEL ? 0 : m_battle.exp_gained;
        while (remaining > 0 && slider_max > 0)
        {
            // The bar fills at one full level per second.
            var step = Mathf.Min(remaining, slider_max * Time.deltaTime);
            progress += step;
            remaining -= step;
            if (progress >= slider_max)
            {
                progress -= slider_max;
                level++;
                var next = player.getMetaPlayerLevel(level);
                slider_max = next != null ? next.xp_to_next_level : 0;
                m_levelup_1.text = level.ToString();
                m_levelup_3.text = player.team_capacity_cap.ToString();
                if (m_battle.playerLevelUp)
                {
                    yield return this.StartTask(LaunchLevelUp()).UntilDone;
                }
            }
            m_level_slider.sliderValue = slider_max > 0 ? progress / slider_max : 1f;
            yield return null;
        }

        // CoinUp ends by taking taps again.
        yield return this.StartTask(CoinUp()).UntilDone;
    }

    /// <summary>
    /// Page 2: the stars earned (the first for the victory, the others from the star grading), then
    /// the gained units and materials are uncovered one by one; a unit the player never had before
    /// plays its new-unit animation first. Later taps are handled as page 2.
    /// </summary>
    private IEnumerator LaunchScreen2()
    {
        m_star1.SetActive(m_battle.victory);
        m_star2.SetActive(m_battle.star_grade != null && m_battle.star_grade.STAR_TWO);
        m_star3.SetActive(m_battle.star_grade != null && m_battle.star_grade.STAR_THREE);

        yield return m_animated_panel.PlayAnimationToEnd("screen1_out", true, this);
        yield return m_animated_panel.PlayAnimationToEnd("screen2_in", true, this);

        var shownNew = new List<uint>();
        foreach (var panel in m_daruma_list)
        {
            var daruma = panel.transform.Find("control_Daruma");
            if (daruma != null)
            {
                daruma.gameObject.SetActive(false);
            }

            var data = panel.GetComponent<RewardData>();
            Unit newUnit = null;
            foreach (var unit in m_unitsObtained)
            {
                if (data != null && unit.isNew && unit.unit_id == data.m_unitID && !shownNew.Contains(unit.unit_id))
                {
                    newUnit = unit;
                    break;
                }
            }

            if (newUnit != null)
            {
                shownNew.Add(newUnit.unit_id);
                m_showingNew = true;
                Service.Get<PopupService>().ShowNewUnitAnimationPopup(newUnit, NewUnitAnimationDone);
                var waited = 0f;
                while (m_showingNew && waited < NEW_UNIT_WAIT)
                {
                    waited += Time.deltaTime;
                    yield return null;
                }
                m_showingNew = false;
            }
            yield return new WaitForSeconds(0.2f);
        }

        m_screenpage = 2;
        bTapped = false;
    }
}
