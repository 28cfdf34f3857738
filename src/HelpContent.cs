/*
 * Fills one help tip from a category and a tip number, then sizes its background and collider from
 * the measured content. HelpDetails reads m_height to place the next tip below this one.
 */
using UnityEngine;

public class HelpContent : MonoBehaviour
{
    #region Fields
    [SerializeField]
    UILabel m_titleLabel;

    [SerializeField]
    UILabel m_descriptionLabel;

    [SerializeField]
    UITexture m_banner;

    [SerializeField]
    private UISlicedSprite m_background;

    [SerializeField]
    GameObject m_contentContainer;

    public float m_height;
    #endregion

    public void Init(HelpAndTipsCategory cat, int tipNumber)
    {
        int categoryNum = (int)cat;
        // The keys join the unpadded category number with a four-digit tip number, so category 2,
        // tip 3 gives HELP_TITLE_CAT2_TIP0003.
        m_titleLabel.text = Text.Get("HELP_TITLE_CAT" + categoryNum + "_TIP" + tipNumber.ToString("d4"));
        m_descriptionLabel.text = Text.Get("HELP_BODY_CAT" + categoryNum + "_TIP" + tipNumber.ToString("d4"));

        Texture texture = null;
        if (texture != null)
        {
            m_banner.mainTexture = texture;
        }

        // This is measured after the labels are set, so the height follows the text; 10 units of
        // padding are added, and the background takes that height at a fixed width of 580.
        m_height = NGUIMath.CalculateRelativeWidgetBounds(m_contentContainer.transform).size.y + 10f;
        m_background.transform.localScale = new Vector3(580f, m_height, 1);

        // This is measured again over the whole object, resized background included. A height of
        // 200 gives a collider centre y of -60 and a size y of 240.
        float scaledHeight = NGUIMath.CalculateRelativeWidgetBounds(gameObject.transform).size.y;
        gameObject.GetComponent<BoxCollider>().center = new Vector3(0, scaledHeight * -0.5f + 40, -2.75f);
        gameObject.GetComponent<BoxCollider>().size = new Vector3(580f, scaledHeight * 1.2f, 0);
    }
}
