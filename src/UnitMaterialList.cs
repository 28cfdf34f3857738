/*
 * Calculates and applies the cost and XP of fusing the static UnitSelectedList.selectedList into
 * UnitSoloDisplay.unitdata. ComputeCost fills m_cost and xp, updates the labels and raises
 * FUSE_POTENTIAL. FuseUnitInList reuses both fields, so ComputeCost must run on the current
 * selection before fusing. The fusion checks coins, removes the materials, raises the skill level
 * and rolls a bonus multiplier. It then adds the XP and deducts the coins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnitMaterialList : UnitSelectedList
{
	[SerializeField] private UILabel[] m_costprice = new UILabel[2];
	[SerializeField] private UILabel[] m_xpgained = new UILabel[2];
	[SerializeField] private UILabel m_success;

	private Unit m_unit;
	public static GalnovoAction FUSE_POTENTIAL;

	private uint m_cost;
	
	/// <summary>
	/// Holds fractional XP: the 1.5 multipliers can produce fractions, and Exp and the casts
	/// elsewhere truncate them.
	/// </summary>
	private float xp;
	
	public uint Cost
	{
		get { return m_cost; }
	}

	public uint Exp
	{
		get { return (uint)xp; }
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
	}

	public override void DisplaySelectedList()
	{
		base.DisplaySelectedList();
	}
	
	/// <summary>
	/// Each material costs 100 times the target's level, not the material's level. For example, a
	/// level-12 target with 3 materials costs 3600.
	/// </summary>
	public void ComputeCost()
	{
		Unit unit = UnitSoloDisplay.unitdata;
   		uint totalCost = 0;
		float totalXp = 0;

        foreach (Unit u in UnitSelectedList.selectedList)
        {
            int lvl = unit.GetCurrentLevel();

            totalCost += (uint)(lvl * 100);

            // IDs 205 to 219 are fixed-XP materials. The loop steps i through 0, 3, 6, 9, 12 and
            // 15, so 205, 208 and so on give 2000, 206, 209 and so on give 10000, and 207, 210 and
            // so on give 50000. For example, ID 212 equals 206 + 6 and gives 10000. A matching
            // element multiplies the amount by 1.5.
            if (u.unit_id > 204 && u.unit_id < 220)
            {
                float materialXp = 0f;

                for (int i = 0; i <= 15; i += 3)
                {
                    if (u.unit_id == 205 + i)
                    {
                        materialXp = 2000f;
                        break;
                    }
                    if (u.unit_id == 206 + i)
                    {
                        materialXp = 10000f;
                        break;
                    }
                    if (u.unit_id == 207 + i)
                    {
                        materialXp = 50000f;
                        break;
                    }
                }

                if (unit.getMetaUnit().UnitElement == u.getMetaUnit().UnitElement)
                {
                    totalXp += materialXp * 1.5f;
                }
                else
                {
                    totalXp += materialXp;
                }
            }
            else
            {

                // Any other unit gives level × 100 × rarity tier × 2, times 1.5 when the elements
                // match. For example, a level-10, tier-3 material gives 6000, or 9000 with a
                // matching element.
                if (unit.getMetaUnit().UnitElement == u.getMetaUnit().UnitElement)
                {
                    totalXp += u.GetCurrentLevel() * 100 * u.getMetaUnit().RarityTier * 2 * 1.5f;
                }
                else
                {
                    totalXp += u.GetCurrentLevel() * 100 * u.getMetaUnit().RarityTier * 2;
                }
            }
        }
		
		m_cost = totalCost;
		xp = totalXp;

		// An empty selection forces both values to zero.
		if(UnitSelectedList.selectedList.Count == 0)
        {
			m_cost = 0;
			xp = 0;
		}
        
		if(m_costprice.Length > 0)
        {
			if(m_costprice[0] != null)
            {
				m_costprice[0].text = m_cost.ToString();
			}			
		}
        
		if(m_xpgained.Length > 0)
        {
			if(m_xpgained[0] != null)
            {
				m_xpgained[0].text = string.Format("+{0}", xp);	
			}
		}

		if(FUSE_POTENTIAL != null)
        {
            D.Warn("Calculating New stats", false);
			// Listeners get the XP truncated to an integer together with the target unit.
			FUSE_POTENTIAL((int)xp, unit);
		}
	}

	/// <summary>
	/// Passes only when the cost is no more than the player's coins; otherwise it shows a
	/// not-enough-coins popup with the cost formatted into the message.
	/// </summary>
	public bool CheckPrerequisite()
	{
		if(m_cost > GameUtility.GetGamePlayer().GetCoins())
        {
			string title = Text.Get("BM_UEL_ERROR_TITLE");
			string description = Text.Get("BM_UEL_ERROR_DES");
			string buttonLabel = Text.Get("BM_UEL_ERROR_BTN");
			EvbeDor.Service.Get<PopupService>().ShowErrorPopup(title, string.Format(description, m_cost), ErrorType.NotEnoughCoins, buttonLabel, null);
			return false;
		}
        
		return true;
	}

	/// <summary>
	/// A roll below 0.1 doubles xp, and a roll between 0.1 and 0.3 multiplies it by 1.5; a roll of
	/// exactly 0.1 gets the plain result. The method both changes xp and returns the factor, so
	/// each extra call compounds the bonus.
	/// </summary>
	private float CheckAdditionalXp()
	{
		float rand = Random.Range(0, 1.0f);

		m_success.gameObject.SetActive(true);
        
		float fac = 1.0f;

		if(rand < 0.1f)
        {
			m_success.text = Text.Get("LVL_SUPER_SUCCESS");
			fac = 2f;
			xp *= 2;
		}
        else if(rand > 0.1f && rand < 0.3f)
        {
			m_success.text = Text.Get("LVL_GREAT_SUCCESS");
			fac = 1.5f;
			xp *= 1.5f;
		}
        else
        {
			m_success.text = Text.Get("LVL_SUCCESS");
		}

		return fac;
	}

    /// <summary>
    /// The coin check comes before any unit is removed. If a removal fails, the method returns
    /// false after the earlier materials are already gone, with no XP added and no coins deducted.
    /// </summary>
    public bool FuseUnitInList()
    {
        #region Pretest

        D.Warn("********************FUSE******************", false);
        GamePlayer player = GameUtility.GetGamePlayer();

        if(!CheckPrerequisite())
        {
            return false;
        }
		
        D.Warn("BEFORE: " + xp + " LVL " + UnitSoloDisplay.unitdata.GetCurrentLevel(), false);

        int count = 0;
		
		List<uint> fusedIDs = new List<uint>();

        foreach (Unit u in UnitSelectedList.selectedList)
        {
			fusedIDs.Add(u.unit_id);
			
            // Each material with the same active skill adds one skill level, counted only while
            // the skill level plus the levels counted so far is below 10.
            if (UnitSoloDisplay.unitdata.GetActiveSkillID() == u.GetActiveSkillID()
                && UnitSoloDisplay.unitdata.skill_level + count < 10) /* Max Level */
            {
                count++;
            }
            
            AnalyticsManager.trackUnit(u.unit_id, u.ID, EvbeDor.Analytics.TrackingConstants.AREA.UNITS, -1);

            if (!player.RemoveUnit(u))
            {
                D.Error("Unable to remove unit");
                return false;
            }
        }

        #endregion

        #region Skill leveled up

        // The skill levels are added once after the loop. The skill message appears one second
        // later through the coroutine and replaces the success text that CheckAdditionalXp sets
        // just after this.
        if(count > 0)
        {
            UnitSoloDisplay.unitdata.skill_level += count;
            StartCoroutine(ShowSkillLeveled());
        }

        #endregion

        float fac = CheckAdditionalXp();

        // The XP added here already includes the random multiplier.
        UnitSoloDisplay.unitdata.AddXP((int)xp);

        D.Warn("FUSE: " + xp + " LVL " + UnitSoloDisplay.unitdata.GetCurrentLevel(), false);

        AnalyticsManager.trackUnitFusion(UnitSoloDisplay.unitdata, fac, Exp, fusedIDs);

		// Coins are deducted only after every removal has succeeded and the XP has been applied.
		player.DeductCoins(m_cost);
        EvbeDor.Service.Get<HUDService>().RefreshHUD();

        AnalyticsManager.trackResourceSpending(EvbeDor.Analytics.TrackingConstants.SPEND_EVENT.ENHANCE_UNIT,
                                   EvbeDor.Analytics.TrackingConstants.RESOURCE_TYPE.GOLD,
                                   (int)m_cost,
                                   "level_up", 1);

        return true;
    }

    private IEnumerator ShowSkillLeveled()
    {
        yield return new WaitForSeconds(1f);
        m_success.text = Text.Get("LVL_SKILL_SUCCESS");
    }
}
