/*
 * Moves this object a given fraction of the way along the iTween path named "MapPath", and reports
 * its local y position negated.
 */
using UnityEngine;

public class HQuestMapPathHandler : MonoBehaviour
{
    public float y
    {
        get { return -gameObject.transform.localPosition.y; }
    }
	
	private void Awake()
    {
	}
	
	public void SetPosition(float percent)
	{
        if (iTweenPath.GetPath("MapPath") == null)
        {
            return;
        }
		iTween.PutOnPath(gameObject, iTweenPath.GetPath("MapPath") , percent);
	}
}
