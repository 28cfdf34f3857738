/*
 * On Start, sets every assigned camera to render only the layer of this object.
 */
using UnityEngine;

public class UnitEvolveSetCamera : MonoBehaviour 
{
	[SerializeField]
	private Camera[] m_camera;

	public static GalnovoAction ON_END;
	
	// Use this for initialization
	void Start () 
	{
		foreach(Camera cam in m_camera)
		{
			cam.cullingMask=1<<gameObject.layer;
		}
	}

	private void End()
	{
		
	}
}
