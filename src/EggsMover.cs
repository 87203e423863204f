/*
 * Moves every child of this object along its own looping path in the local x/y plane. Awake gives
 * each child a random scale and a tracker holding per-axis phase, angular speed and amplitude.
 * Each frame, Update advances the phases and sets x and y from sines of them, keeping z. The child
 * list is built once in Awake, so children added later are not moved.
 */
using UnityEngine;
using System.Collections.Generic;

public class EggsMover : MonoBehaviour 
{
	/// <summary>
	/// Parallel to m_trackers: both lists are filled in the same Awake loop, so index i in one
	/// matches index i in the other.
	/// </summary>
	List<Transform> m_eggs = new List<Transform>();
	List<EggsMoverTracker> m_trackers = new List<EggsMoverTracker>();
	
	void Awake() 
	{
		for( int i = 0; i < transform.childCount; ++i ) 
		{
			m_eggs.Add( transform.GetChild(i) );
			m_eggs[i].localScale = Vector3.one * Random.Range(0.3f, 0.5f);
			
			m_trackers.Add( new EggsMoverTracker() { 
				Angle = new Vector2( Random.Range(0.0f, 360.0f), Random.Range(0.0f, 360.0f)),
				Speed = new Vector2( Random.Range(8.0f, 20.0f), Random.Range(8.0f, 20.0f)),
				Range = new Vector2( Random.Range(8.0f, 35.0f), Random.Range(8.0f, 35.0f)) 
			});
		}
	}
	
	void Update () 
	{
		for( int i = 0; i < m_eggs.Count; ++i )
		{
			// The speeds are in degrees per second. For example, Speed.x 10 and Range.x 20 swing x
			// between -20 and 20 with a period of 36 seconds.
			m_trackers[i].Angle += m_trackers[i].Speed * Time.deltaTime;
			
			m_eggs[i].localPosition = new Vector3(
				Mathf.Sin( m_trackers[i].Angle.x * Mathf.Deg2Rad ) * m_trackers[i].Range.x,
				Mathf.Sin( m_trackers[i].Angle.y * Mathf.Deg2Rad ) * m_trackers[i].Range.y,
				m_eggs[i].localPosition.z
			);
		}
	}

	class EggsMoverTracker
	{
		public Vector2 Angle;
		public Vector2 Speed;
		public Vector2 Range;
	}

}
