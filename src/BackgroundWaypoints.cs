/*
 * Stores waypoint objects for a background walk, plus an index into the wave waypoints that the
 * caller advances and that stops at the last entry.
 */
using UnityEngine;

public class BackgroundWaypoints : MonoBehaviour {

	public GameObject startPoint;
	public GameObject[] waveWayPoint;
	public GameObject bossWayPoint;

	public int WayPointIndex 
	{
		get;
		set;
	}
	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
	}

	public Vector3 GetCurrentWayPoint() 
	{
		Debug.Log ("CurrentWayPOint " + WayPointIndex);
		return waveWayPoint[WayPointIndex].transform.position ;
	}

	public Vector3 IncrementWayPointIndex()
	{
		WayPointIndex++;
		
		if ( WayPointIndex > waveWayPoint.GetUpperBound(0))
			WayPointIndex = waveWayPoint.GetUpperBound(0);		
		
		return GetCurrentWayPoint();
	
	}
	public void SetWayPointIndex( int numberOfWaves )
	{
		// Counts back from the last wave waypoint. With five points (upper bound 4) and 3 waves
		// the index becomes 1, and IncrementWayPointIndex then stops at 4.
		WayPointIndex = waveWayPoint.GetUpperBound(0) - numberOfWaves;
	}


}
