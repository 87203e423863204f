/*
 * Sways the object along world X around its start position, following the sine of an angle
 * advanced m_speed degrees per second, with amplitude m_range.
 */
using UnityEngine;

public class SunShaftsEffect : MonoBehaviour {
	[SerializeField] private float m_speed;
	[SerializeField] private float m_range;
	private Vector3 m_startPosition;
	private float   m_angle;

	private void Awake() 
	{
		m_startPosition = transform.position;
	}

	private void Update() 
	{
		m_angle += m_speed * Time.deltaTime;

		if (m_angle > 360.0f) 
		{
			m_angle -= 360.0f;
		}

		transform.position = m_startPosition + (Vector3.right * ( Mathf.Sin(m_angle * Mathf.Deg2Rad) * m_range) );
	}
}
