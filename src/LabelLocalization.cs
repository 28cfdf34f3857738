/*
 * Fills each serialized label with localized text on Awake, pairing labels and text keys by index,
 * so the two arrays are expected to have the same length.
 */
using UnityEngine;

public class LabelLocalization : MonoBehaviour 
{
	[SerializeField]
	private UILabel[] m_label;

	[SerializeField]
	private string[] m_enums;
	
	public string[] MTF_ENUMS
	{
		get{ return m_enums; }
		set{ m_enums = value; }
	}
	
	private void Awake()
	{
		if (m_label.Length != m_enums.Length)
		{
			D.Error("number of labels and number of enoughs does not tally");
		}
		
		for(int i=0;i<m_label.Length;i++)
		{
			m_label[i].text = Text.Get(m_enums[i]);
		}
	}
	
	private void Start()
	{
	}
}
