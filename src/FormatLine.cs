/*
 * Each frame, lays out the listed widgets in a row starting at x = 0 of this object. Each widget
 * starts where the previous one's width plus m_offset ends. For CENTER alignment the row is then
 * shifted left by half its total width; other alignments leave it starting at 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class FormatLine : MonoBehaviour {

    [SerializeField]
	private List<UIWidget> m_widgetList;
    [SerializeField]
    private WidgetAlignment m_alignment;
    [SerializeField]
    private float m_offset;
    
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        float widgetLenght = 0;
        for (int i = 0; i < m_widgetList.Count; i++)
        {
            UIWidget widget = m_widgetList[i];
            // Bounds are measured relative to this object; only their width, extents.x * 2, is
            // used.
            Bounds uiBounds = NGUIMath.CalculateRelativeWidgetBounds(this.transform, widget.transform);
            widget.transform.localPosition = new Vector3(widgetLenght, widget.transform.localPosition.y, widget.transform.localPosition.z);
            widgetLenght += uiBounds.extents.x * 2.0f;
            if (i != m_widgetList.Count - 1)
            {
                widgetLenght += m_offset;
            }
        }

        switch (m_alignment)
        {
            case WidgetAlignment.CENTER:
                {
                    alignWidgetsCenter(widgetLenght);
                    break;
                }
        }
	}

    private void alignWidgetsCenter(float totalWidth)
    {
        // Example: widths 40 and 60 with offset 10 give x = 0 and 50 and a total of 110. Shifting
        // by 55 moves them to -55 and -5.
        float offset = totalWidth / 2.0f;
        for (int i = 0; i < m_widgetList.Count; i++)
        {
            Transform widget = m_widgetList[i].transform;
            widget.localPosition = new Vector3(widget.localPosition.x - offset, widget.localPosition.y, widget.localPosition.z);
        }
    }
}
