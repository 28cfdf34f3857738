/*
 * Fills the title and the player's current hero power once, in Start; the value shown is not
 * updated afterwards.
 */
using UnityEngine;

using EvbeDor;

public class HeroPowerPanel : MonoBehaviour
{
    [SerializeField] UILabel m_titleLabel;
    [SerializeField] UILabel m_valueLabel;

    void Start()
    {
        m_titleLabel.text = Text.Get("POPUP_BUY_HERO_POWER_TITLE");
        m_valueLabel.text = ": " + GameUtility.GetGamePlayer().hero_power;
    }
}
