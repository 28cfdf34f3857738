/*
 * Shows the description of the current hero from the "level_hero" meta table, matched by the ID in
 * QuestStatus. Awake fills it once, and UpdateHero refills it.
 */
using UnityEngine;
using EvbeDor;

public class HeroNode : MonoBehaviour
{
    [SerializeField] UISprite m_portrait;
    [SerializeField] UILabel m_description;

    void Awake()
    {
        PopulateHero();
    }

    void OnClose()
    {
        EvbeDor.Service.Get<PopupService>().CloseTopestPopup(false);
    }

    void PopulateHero()
    {
        MetaTable<MHero> heroData = (MetaTable<MHero>)GameUtility.GetMetaManager().GetMetaTable("level_hero");
        uint currentID = (uint)QuestStatus.m_currenthID;
        // Every entry is scanned, so if several share the ID the last one wins; with no match, the
        // label keeps its old text.
        foreach(var listItem in heroData.data)
        {
            if(listItem.Value.ID == currentID)
            {
                m_description.text = listItem.Value.Description;
            }
        }
    }

    public void UpdateHero()
    {
        PopulateHero();
    }
}
