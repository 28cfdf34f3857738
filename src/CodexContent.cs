/*
 * Shows one codex entry: the unit number on every Refresh, and the unit's thumbnail only when the
 * player has some knowledge of the unit. Init only stores the ID and knowledge level, so Refresh
 * must be called afterwards to apply them.
 */
using UnityEngine;

public class CodexContent : MonoBehaviour {
    [SerializeField]
    private UILabel m_idLabel;

    [SerializeField]
    private UITexture m_thumbnail;

    private uint m_unitID;
    private UnitKnowledgeType m_type;

    void Start() {
    }

    public void Init(uint unitID, UnitKnowledgeType type) {
        m_unitID = unitID;
        m_type = type;
    }

    public void Refresh() {
        // The "d4" format pads to four digits, so unit 7 shows as "No. 0007".
        m_idLabel.text = "No. " + m_unitID.ToString("d4");
        
        // Returning here leaves the thumbnail's texture and colour as they already were.
        if(m_type == UnitKnowledgeType.NoKnowledge) {
            return;
        }

        MUnit mUnitData = (MUnit)GameUtility.GetMetaManager().GetMetaObject(m_unitID, "unit_stats");
        Texture rewardTexture = mUnitData.GetIconThumbnailTexture();
        if (rewardTexture != null) {
            m_thumbnail.mainTexture = rewardTexture;
        }

        // Seen units are tinted grey, and every other known level is drawn at full white.
        if(m_type == UnitKnowledgeType.Seen) {
            m_thumbnail.color = Color.grey;
        }
        else {
            m_thumbnail.color = Color.white;
        }
    }
}
