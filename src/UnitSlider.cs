/*
 * Drives an experience bar for one unit. SetData places the bar at the unit's progress within its
 * current level, PreviewSlider shows where a gain would land, and StartLevelUp animates the gain
 * frame by frame in the LevelUp coroutine. The animation wraps the bar at each level, raising
 * ON_BARMAX per level gained and ON_LEVEL_COMPLETED at the end, then settles on the preview value.
 * StopLevelUp kills the task and jumps to the preview for the unit passed to SetData. progress and
 * slider_max are shared with LevelUp, so SetData must run before StartLevelUp.
 */
using UnityEngine;
using System.Collections;
using EvbeDor;
using UnityExtensions;

public class UnitSlider : MonoBehaviour
{
    [SerializeField]
    UISlider m_expBar;
    [SerializeField]
    UILabel m_percent;

    private Task m_curTask;

    private Unit m_unit;
    /// <summary>
    /// StopLevelUp previews from this copy rather than from m_unit.
    /// </summary>
    private Unit m_originalUnit;

    /// <summary>
    /// Amount the animation adds; LevelUp rereads it each frame, so UpdateExp can change it
    /// mid-animation.
    /// </summary>
    private SecureInt m_gainExp;

    private bool m_glow;

    /// <summary>
    /// XP into the current level and the width of that level's XP band; their ratio is the bar
    /// fill.
    /// </summary>
    private float progress;
    private float slider_max;


    public static GalnovoAction ON_BARMAX;
    public static GalnovoAction ON_LEVEL_COMPLETED;

    void Awake()
    {
        SliderGlow(false);
    }
    /// <summary>
    /// Places the bar without animation. With XP for the previous level at 100, XP for the current
    /// level at 250 and exp at 160, progress is 60, slider_max is 150, the bar is 0.4 and the label
    /// reads 40%; Truncate keeps 99.9% at 99%.
    /// </summary>
    public void SetData(Unit unit, int _exp, bool glow = true)
    {
        m_unit = new Unit(unit);
        m_originalUnit = new Unit(unit);
        m_gainExp = (SecureInt)_exp;

        SliderGlow(false);

        int currentlevel = m_unit.GetCurrentLevel();

        progress = m_unit.exp - (long)m_unit.GetXPForLevel(currentlevel - 1);
        slider_max = m_unit.GetXPForLevel(currentlevel) - m_unit.GetXPForLevel(currentlevel - 1);

        m_expBar.sliderValue = progress / slider_max;

        if (m_percent != null)
        {
            m_percent.text = string.Format("{0}%", System.Math.Truncate(m_expBar.sliderValue*100));
        }

        m_glow = glow;
    }

	public void UpdateExp(int _exp)
	{
		m_gainExp = (SecureInt)_exp;
	}
    /// <summary>
    /// Works out the level the unit would reach with the gain and shows the fill within that level;
    /// at or past MaxLevel the bar is full.
    /// </summary>
    public void PreviewSlider(Unit unit, int _exp)
    {
        int newxp = unit.exp + _exp;
        int newlevel = unit.GetLevelForXP((uint)newxp);
        if (newlevel < unit.getMetaUnit().MaxLevel)
        {
            progress = newxp - (long)unit.GetXPForLevel(newlevel - 1);
            slider_max = unit.GetXPForLevel(newlevel) - unit.GetXPForLevel(newlevel - 1);

            m_expBar.sliderValue = progress / slider_max;
            if (m_percent != null)
            {
                m_percent.text = string.Format("{0}%", System.Math.Truncate(m_expBar.sliderValue * 100));
            }
        }
        else
        {
            m_expBar.sliderValue = 1f;
            if (m_percent != null)
            {
                m_percent.text = "100%";
            }
        }
    }

    public void StartLevelUp()
    {
        m_curTask = this.StartTask(LevelUp());
    }

    public void StopLevelUp()
    {
        if(m_curTask != null)
        {
            m_curTask.Kill();
        }

        SliderGlow(true);
        PreviewSlider(m_originalUnit, (int)m_gainExp);
    }
    private IEnumerator LevelUp()
    {
        float overall_progress = 0f;

        // Already at MaxLevel: shows full and ends without firing ON_LEVEL_COMPLETED.
        if (m_unit.GetCurrentLevel() == m_unit.getMetaUnit().MaxLevel)
        {
            SliderGlow(m_glow);
            m_expBar.sliderValue = 1f;
        }
        else
        {
            int level = m_unit.GetCurrentLevel();
            float delta = 0;
            float time = 0;
            while (overall_progress < (int)m_gainExp)
            {
                // Adds two bar widths per second, so each level takes about half a second whatever
                // its XP size.
                delta = Time.deltaTime * slider_max * 2f;
                overall_progress += delta;
                progress += delta;
                m_expBar.sliderValue = progress / slider_max;
                if (m_percent != null)
                {
                    m_percent.text = string.Format("{0}%", System.Math.Truncate(m_expBar.sliderValue * 100));
                }

                // Plays the tick sound at most about every 0.05 s of frame time.
                if (time > 0.05f)
                {
					Service.Get<SoundService>().Play("SFX_ADD_POINTS_2");
                    time = 0;
                }
                else
                {
                    time += Time.deltaTime;
                }

                // When the bar fills, this fires ON_BARMAX with the unit and the new level,
                // restarts from empty and measures the next level's band. A zero band or MaxLevel
                // ends the animation with the bar full.
                if (progress >= slider_max)
                {
                    SliderGlow(m_glow);
                    level += 1;

                    if (ON_BARMAX != null) { ON_BARMAX.InvokeEvent(new object[] { m_unit, level }); }

                    progress = 0;

                    slider_max = m_unit.GetXPForLevel(level) - m_unit.GetXPForLevel(level - 1);
                    if (slider_max == 0 || level == m_unit.getMetaUnit().MaxLevel)
                    {
                        SliderGlow(true);
						Service.Get<SoundService>().Play("SFX_CARD_LEVELUP_ANIM");
                        m_expBar.sliderValue = 1f;
                        if (m_percent != null)
                        {
                            m_percent.text = "100%";
                        }
                        break;
                    }
                }

                yield return new WaitForEndOfFrame();
            }

            // Settles on the exact fill for the total gain, because the per-frame steps do not
            // land exactly on it.
            PreviewSlider(m_unit, (int)m_gainExp);

            if (ON_LEVEL_COMPLETED != null)
            {
                ON_LEVEL_COMPLETED.InvokeEvent(new object[0]);
            }
        }
    }

    private void SliderGlow(bool bGlow)
    {
        // Swaps the bar's foreground sprite between the glow and plain versions.
        m_expBar.foreground.GetComponent<UISprite>().spriteName = bGlow ? "bar_glow" : "bar_lightblue";
    }
}
