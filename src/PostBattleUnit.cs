/*
 * One row of the post-battle squad list. SetData fills the portrait, name and level, and places
 * the bar within the unit's level before the battle. StartLevelUp then animates the gained EXP
 * into the bar, rolling over into new levels and stopping at max level.
 */
using System.Collections;
using EvbeDor;
using UnityEngine;
using UnityExtensions;

public class PostBattleUnit : MonoBehaviour
{
    [SerializeField]
    private UITexture m_portrait;

    [SerializeField]
    private UILabel m_level;

    [SerializeField]
    private UISlider m_expBar;

    [SerializeField]
    private UILabel m_level_title1;

    [SerializeField]
    private UILabel m_unitName;

    [SerializeField]
    private UILabel m_exp;

    private Unit m_unit;

    private SecureInt m_gainExp;

    private SecureInt m_prevExp;

    private float progress;

    private float slider_max;

    /// <summary>
    /// Level derived from the EXP the unit had before the battle.
    /// </summary>
    private int current_level;

    private void Awake()
    {
        // Every row starts with the plain bar sprite; LevelUp switches to the glow sprite on a
        // level-up or at max level.
        SliderGlow(false);
    }

    public void SetData(Unit unit, int _prevExp, int _exp)
    {
        m_unit = unit;
        m_gainExp = (SecureInt)_exp;
        m_prevExp = (SecureInt)_prevExp;
        m_portrait.mainTexture = m_unit.GetIconThumbnailTexture();

        current_level = m_unit.GetLevel((int)m_prevExp);

        m_level.text = current_level.ToString();
        m_level_title1.gameObject.SetActive(false);
        // The bar spans the current level's gap between thresholds. Example: prevExp 1250 with
        // thresholds 1000 and 1600 gives progress 250 of 600, a bar at about 0.42.
        progress = (int)m_prevExp - (int)m_unit.GetLevelXP(current_level - 1);
        slider_max = m_unit.GetXPForLevel(current_level) - m_unit.GetXPForLevel(current_level - 1);
        m_expBar.sliderValue = progress / slider_max;

        m_unitName.text = Text.Get(unit.getMetaUnit().UnitName);

        m_exp.text = "+" + m_gainExp;

        Debug.Log("Current Level " + current_level);
        Debug.Log("Next Level " + slider_max);
    }

    /// <summary>
    /// Fades the row in through its ChangeAlpha component; from alpha 0 at speed 1 this takes about
    /// one second.
    /// </summary>
    public IEnumerator ShowUnit(float speed = 1)
    {
        var alpha_script = gameObject.GetComponent<ChangeAlpha>();
        while (alpha_script.m_alpha < 1.0f)
        {
            alpha_script.m_alpha += Time.deltaTime * speed;
            yield return null;
        }
    }

    public void StartLevelUp()
    {
        // Rows that are inactive in the hierarchy skip the animation.
        if (gameObject.activeInHierarchy)
        {
            this.StartTask(LevelUp());
        }
    }

    private IEnumerator LevelUp()
    {
        var overall_progress = 0.0f;
        Debug.Log(m_unit.ID + " had " + m_unit.exp + " exp");

        // if unit hit max lvl, sliderbar = 0
        if (slider_max == 0)
        {
            // A zero gap from SetData means the unit was already at max level, so the row shows a
            // full glowing bar with the max label and animates nothing.
            SliderGlow(true);
            m_level_title1.gameObject.SetActive(true);
            m_expBar.sliderValue = 1;
            m_level_title1.text = "MAX LEVEL";
            m_level_title1.alpha = 1;
        }
        else
        {
            // The level number to display the next time the bar fills.
            var level = current_level + 1;
            var delta = 0f;
            var time = 0.0f;

            // The fill rate is a fifth of the current gap per second, so each level takes about 5
            // seconds. For example, a gap of 600 at 60 fps adds 2 per frame, and a 300 EXP gain
            // runs about 150 frames. Because the condition adds the last delta, the fill can run
            // one frame past the gain.
            while (overall_progress <= (int)m_gainExp + delta)
            {
                delta = Time.deltaTime * slider_max / 5f;
                overall_progress += delta;
                progress += delta;

                // The tick sound plays at most once every 0.05 seconds.
                if (time > 0.05f)
                {
                    Service.Get<SoundService>().Play("SFX_ADD_POINTS_2", SoundOpt.None, string.Empty);
                    time = 0;
                }
                else
                {
                    time += Time.deltaTime;
                }
                m_expBar.sliderValue = progress / slider_max;
                // A full bar rolls over: it glows, plays a sound, shows the new level number and
                // starts empty again.
                if (progress >= slider_max)
                {
                    m_level_title1.gameObject.SetActive(true);
                    SliderGlow(true);
                    Service.Get<SoundService>().Play("SFX_CARD_LEVELUP_ANIM", SoundOpt.None, string.Empty);
                    m_level.text = level.ToString();
                    level++;
                    progress = 0;
                    // The next bar spans the gap of the level just shown (level - 1); a zero gap
                    // marks max level.
                    slider_max = m_unit.GetXPForLevel(level - 1) - m_unit.GetXPForLevel(level - 2);

                    if (slider_max == 0)
                    {
                        m_level_title1.text = "MAX LEVEL";
                        break;
                    }
                }
                yield return new WaitForEndOfFrame();
            }
            Debug.Log(m_unit.ID + " now has " + m_unit.exp + " exp");
        }
    }

    private void SliderGlow(bool bGlow)
    {
        if (bGlow)
        {
            m_expBar.foreground.GetComponent<UISprite>().spriteName = "bar_glow";
        }
        else
        {
            m_expBar.foreground.GetComponent<UISprite>().spriteName = "bar_lightblue";
        }
    }
}
