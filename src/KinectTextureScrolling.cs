/*
 * Scrolls the UV rectangle of a UITexture on the same object over time, restarting each axis once
 * its offset passes 1.
 */
using UnityEngine;
using UnityExtensions;

public class KinectTextureScrolling : MonoBehaviour 
{
	
    public UnityEngine.Vector2 uvAnimationRate = new Vector2(1.0f, 0.0f);
	public bool m_moveX;
	public bool m_moveY;
	public float m_speedX = 0.005f;
	public float m_speedY = 0.005f;
	
	public Color m_color = new Color();
	
	public bool m_isTexture;
	private UITexture m_texture;
	
	private Vector2 m_offset;
	
	private bool m_scroll;

	float passtimeX = 0;
	float passtimeY = 0;
	// Use this for initialization
	void Start () 
	{
		if(m_isTexture)
		{
			m_texture = this.gameObject.GetComponent<UITexture>();
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(m_isTexture)
		{
			Rect rect = m_texture.uvRect;
			
			passtimeX += Time.deltaTime;
			passtimeY += Time.deltaTime;
			
			// The offset is elapsed time times speed. At the default 0.005 per second, an axis
			// passes 1 after about 200 seconds; that frame still shows the offset, and then its
			// timer resets to 0.
			m_texture.uvRect = new Rect(passtimeX*m_speedX, passtimeY*m_speedY, 1, 1);
			
			// Abs lets negative speeds reset the same way.
			if(Mathf.Abs(passtimeX*m_speedX) > 1.0f)
			{
				passtimeX = 0;
			}
			
			if(Mathf.Abs(passtimeY*m_speedY) > 1.0f)
			{
				passtimeY = 0;
			}
		}
		
	}
}
