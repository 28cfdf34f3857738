/*
 * Plays the enhance sequence for the units in UnitSelectedList.selectedList. Init fills up to five
 * slots with frames and portraits and spawns a glow copy over each slot. FadeOutAll fades every
 * slot through its ChangeAlpha, MoveAllUnits then moves every glow to the target, and Enhance
 * switches to the next layer and raises ON_LEVELUP. Each stage polls its tasks every frame and
 * starts the next stage only when none is still running. m_tasklist is shared between stages and
 * cleared at the start of each one.
 */
using UnityEngine;
using UnityExtensions;
using System.Collections;
using System.Collections.Generic;

public class UnitEnhanceAnimation : MonoBehaviour 
{	
	[SerializeField]
	private float m_fadeouttime;
	
	[SerializeField]
	private float m_movetime;
	
	[SerializeField]
	private GameObject m_smallglow;
	
	[SerializeField]
	private GameObject m_bigglow;
	
	[SerializeField]
	private Transform m_target;
	
	[SerializeField]
	private GameObject[] m_slots; 
	
	[SerializeField]
	private UITexture[] m_frames;
	
	[SerializeField]
	private UITexture[] m_portrait;
	
	[SerializeField]
	private GameObject m_nextlayer;
	
	/// <summary>
	/// Index i in m_alphalist and m_objlist belongs to slot i, because Init appends to both in the
	/// same loop.
	/// </summary>
	private List<ChangeAlpha> m_alphalist = new List<ChangeAlpha>();
	private List<EvbeDor.Task> m_tasklist= new List<EvbeDor.Task>();
	private List<GameObject> m_objlist = new List<GameObject>();
	
	public static GalnovoAction ON_LEVELUP;
	
	void OnDisable()
	{
		foreach(GameObject obj in m_objlist)
		{
			DestroyObject(obj);
		}
		
		m_objlist.Clear();	
	}
	
	public void Init()
	{
		var list = UnitSelectedList.selectedList;
		
		for (int i=0;i<list.Count;i++)
		{
			m_frames[i].SetTexture(list[i].GetSmallFrameTexture());
			m_portrait[i].SetTexture(list[i].GetIconThumbnailTexture());
			
			var obj = Instantiate(m_smallglow,m_smallglow.transform.position,m_smallglow.transform.rotation)as GameObject;
			obj.transform.parent = this.transform;
			// The glow copy is placed over its slot's x and y at z 0, under this transform.
			obj.transform.position = new Vector3(m_slots[i].transform.position.x,m_slots[i].transform.position.y,0);
			obj.transform.localScale = Vector3.one;
			m_objlist.Add(obj);
			
			var ch = m_slots[i].GetComponent<ChangeAlpha>();
			m_alphalist.Add(ch);
		}
		
		// There are always five slots, and those past the selection count are hidden. For example,
		// three selected units hide slots 3 and 4.
		for (int x=list.Count;x<5;x++)
		{
			m_slots[x].SetActive(false);
		}
		
		this.StartTask(FadeOutAll());	
	}
	
	// loop through all the received unit and start fading out all the units	
	private IEnumerator FadeOutAll()
	{		
		m_tasklist.Clear();
		bool anyRunning;
		
		for(int count = 0;count<UnitSelectedList.selectedList.Count;count++)
		{
			// Fade tasks start together, one per selected unit, all with the same m_fadeouttime.
			m_tasklist.Add(this.StartTask(GameGUIUtility.FadeOut(m_fadeouttime,m_alphalist[count])));
		}
		
		while(true)
		{
			anyRunning = false;
			
			foreach( var task in m_tasklist)
			{
				if( task.Running ) anyRunning = true;
			}
			
			if(!anyRunning)
			{
				this.StartTask(MoveAllUnits());
				break;
			}
			
			yield return new WaitForEndOfFrame();
		}
	}
	
	private IEnumerator MoveAllUnits()
	{
		bool anyRunning=true;
		
		m_tasklist.Clear();
		
		for(int count = 0;count<UnitSelectedList.selectedList.Count;count++)
		{
			// Each glow copy moves from where it is now to the same target point over m_movetime.
			m_tasklist.Add(this.StartTask(MoveToTarget(m_objlist[count].transform,m_target.transform.position,m_movetime)));
		}
		
		while(anyRunning)
		{
			anyRunning=false;
			
			foreach( var task in m_tasklist)
			{
				if( task.Running ) anyRunning = true;
			}
			
			if (!anyRunning)
			{
				Enhance();			
				break;
			}
			
			yield return new WaitForEndOfFrame();
		}
	}
	
	
	private IEnumerator MoveToTarget(Transform trans,Vector3 endpos,float timeinterval)
	{
		float startTime = Time.time;
		var TimeElapsed =0f;
		
		Vector3 startpos = trans.position;
		
		while(TimeElapsed < timeinterval)
		{
			TimeElapsed = Time.time-startTime;
			// t is the elapsed fraction of the move. For example, 0.5 s into a 2 s move puts the
			// glow halfway. If timeinterval is zero or less the loop never runs, and the line
			// after it sets the final position.
			float t = TimeElapsed/timeinterval;
			trans.position = Vector3.Lerp(startpos,endpos,t);
			yield return new WaitForEndOfFrame();
		}
		
		trans.position = endpos;	
	}
		
	private IEnumerator HoldTimer(float seconds)
	{
		yield return new WaitForSeconds(seconds);
	}
	
	private void Enhance()
	{
		StartCoroutine(HoldTimer(1f));
		
		if (m_nextlayer!=null)
		{
			m_nextlayer.SetActive(true);
			// Deactivating this object triggers OnDisable, which destroys the glow copies.
			gameObject.SetActive(false);
		}
		
		if (ON_LEVELUP!=null)ON_LEVELUP.InvokeEvent();
	}
}
