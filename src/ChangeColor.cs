/*
 * Each frame, sets every widget under this object to one colour given as 0–255 channels plus a 0–1
 * alpha.
 */
using UnityEngine;

public class ChangeColor : MonoBehaviour
{
	private UIWidget[] m_widgets;
	public float m_r = 255;
	public float m_g = 255;
	public float m_b = 255;
	public float m_a = 1;

    void Awake()
    {
        this.m_widgets = this.gameObject.GetComponentsInChildren<UIWidget>();
    }
	// Update is called once per frame
	void Update () {

		foreach(UIWidget _widget in this.m_widgets){
			// Channels are scaled to 0–1, for example m_r 128 gives about 0.502; alpha is used as
			// given.
			_widget.color = new Color(m_r/255, m_g/255, m_b/255, m_a);
		}
	}
}
