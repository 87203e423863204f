/*
 * Animates a fish built from separate body, fin and tail parts. SetFins creates fin and tail
 * prefabs under their root transforms and places them from a FishEditorFinFrame. Update then bends
 * the fins and squashes the tail, using one shared phase counter in degrees. Each time the counter
 * wraps past 360, a new random amplitude is picked for every part. While the object is enabled, a
 * coroutine randomly swaps between the closed-mouth and open-mouth body objects.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;


public class FishBody : MonoBehaviour 
{
	[SerializeField]
	GameObject m_bodyMouthClosed;

	[SerializeField]
	GameObject m_bodyMouthOpen;
	
	[SerializeField]
	Transform m_topFinRoot;
	
	[SerializeField]
	Transform m_bottomFinRoot;
	
	[SerializeField]
	Transform m_sideFinRoot;
	
	[SerializeField]
	Transform m_tailRoot;
	
	/// <summary>
	/// Each pair is the (min, max) range for a part's random amplitude. Fins use degrees of z
	/// rotation; the tail uses a fraction of its scale.
	/// </summary>
	Vector2 m_topFinRange = new Vector2( -12.0f, -5.0f );
	Vector2 m_bottomFinRange = new Vector2( 5.0f, 5.0f );
	Vector2 m_sideFinRange = new Vector2( 5.0f, 15.0f );
	Vector2 m_tailRange = new Vector2( 0.15f, 0.25f );
	
	float m_counter;
	
	/// <summary>
	/// These starting amplitudes are used until the counter first wraps past 360.
	/// </summary>
	float m_topFinAmount = -5.0f;
	float m_bottomFinAmount = 5.0f;
	float m_sideFinAmount = 10.0f;
	float m_tailAmount = 0.15f;

	/// <summary>
	/// This is how fast m_counter advances, in degrees per second.
	/// </summary>
	float m_cycleSpeed = 150.0f;
	
	GameObject m_topFinInstance;
	GameObject m_bottomFinInstance;
	GameObject m_sideFinInstance;

	Coroutine m_mouthCoroutine;
	
	/// <summary>
	/// finFrame is read whenever a top, bottom or side prefab and its root are both present, so it
	/// must be non-null in that case. The tail takes no placement from finFrame and is reset to
	/// zero position and unit scale.
	/// </summary>
	public void SetFins( GameObject topFinPrefab, GameObject bottomFinPrefab, GameObject sideFinPrefab, GameObject tailPrefab, FishEditorFinFrame finFrame, FishPrefabs.PrefabType prefabType )
	{
		if( topFinPrefab != null && m_topFinRoot != null )
		{
			GameObject topFin = Instantiate( topFinPrefab ) as GameObject;
			topFin.transform.SetParent( m_topFinRoot );
			topFin.transform.localPosition = finFrame.TopFin.Position;
			topFin.transform.localEulerAngles = finFrame.TopFin.Rotation;
			topFin.transform.localScale = finFrame.TopFin.Scale;
			m_topFinInstance = topFin;
		}
		
		if( bottomFinPrefab != null && m_bottomFinRoot != null )
		{
			GameObject bottomFin = Instantiate( bottomFinPrefab ) as GameObject;
			bottomFin.transform.SetParent( m_bottomFinRoot );
			bottomFin.transform.localPosition = finFrame.BottomFin.Position;
			bottomFin.transform.localEulerAngles = finFrame.BottomFin.Rotation;
			bottomFin.transform.localScale = finFrame.BottomFin.Scale;
			m_bottomFinInstance = bottomFin;
		}
		
		if( sideFinPrefab != null && m_sideFinRoot != null )
		{
			GameObject sideFin = Instantiate( sideFinPrefab ) as GameObject;
			sideFin.transform.SetParent( m_sideFinRoot );
			sideFin.transform.localPosition = finFrame.SideFin.Position;
			sideFin.transform.localEulerAngles = finFrame.SideFin.Rotation;
			sideFin.transform.localScale = finFrame.SideFin.Scale;
			m_sideFinInstance = sideFin;
		}
		
		if( tailPrefab != null && m_tailRoot != null )
		{
			GameObject tail = Instantiate( tailPrefab ) as GameObject;
			tail.transform.SetParent( m_tailRoot );
			tail.transform.localPosition = Vector3.zero;
			tail.transform.localScale = Vector3.one;
		}
		
		// Sprite fish set depth through z, not draw order. Top and bottom fins go one unit past
		// this object's z, and side fin and tail one unit short of it.
		if( prefabType == FishPrefabs.PrefabType.Sprite )
		{
			SetFinZ( m_topFinRoot, 1.0f );
			SetFinZ( m_bottomFinRoot, 1.0f );
			SetFinZ( m_sideFinRoot, -1.0f );
			SetFinZ( m_tailRoot, -1.0f );
		}

		// Each fish gets its own cycle speed, so fish in a tank do not flap in step.
		m_cycleSpeed = Random.Range( 85.0f, 180.0f );
	}

	public Bounds GetBounds()
	{
		// A sprite fish gives its renderer's world bounds. Otherwise the body is treated as a UI
		// Image, and a box centred at zero with the rect's size and depth 1 is returned.
		SpriteRenderer spriteRenderer = m_bodyMouthClosed.GetComponent<SpriteRenderer>();

		if( spriteRenderer != null )
		{
			return spriteRenderer.bounds;
		} else
		{
			Image image = m_bodyMouthClosed.GetComponent<Image>();
			return new Bounds( Vector3.zero, new Vector3(image.rectTransform.rect.width, image.rectTransform.rect.height, 1.0f));
		}
	}

	void OnEnable()
	{
		m_bodyMouthClosed.SetActive(true);

		// The mouth animation only runs for bodies that have an open-mouth object. Otherwise the
		// closed body is simply shown.
		if( m_bodyMouthOpen != null )
		{
			m_bodyMouthOpen.SetActive(false);
			m_mouthCoroutine = StartCoroutine(_AnimateMouth());
		}
	}

	void OnDisable()
	{
		if( m_mouthCoroutine != null )
		{
			StopCoroutine(m_mouthCoroutine);
			m_mouthCoroutine = null;
		}
	}

	IEnumerator _AnimateMouth() 
	{
		while (true)
		{
			// The mouth stays closed for 0.1 to 3 seconds, then opens for 0.2 to 1 second, and the
			// loop repeats until OnDisable stops it.
			yield return new WaitForSeconds(Random.Range(0.1f, 3f));
			m_bodyMouthClosed.SetActive(false);
			m_bodyMouthOpen.SetActive(true);
			yield return new WaitForSeconds(Random.Range(0.2f, 1f));
			m_bodyMouthClosed.SetActive(true);
			m_bodyMouthOpen.SetActive(false);
		}
	}
	
	public void SetSpeed( float val )
	{
		// Maps 0..1 linearly onto 100..300 degrees per second. For example, 0.5 gives 200, and any
		// input above 1 gives 300.
		val = Mathf.Clamp01( val );
		m_cycleSpeed = 200.0f * val + 100.0f;
	}
	
	public void SpeedUp()
	{
		m_cycleSpeed = 300.0f;
	}
	
	public void SlowDown()
	{
		m_cycleSpeed = 100.0f;
	}

	
	void Update () 
	{
		if( m_topFinRoot != null )
			m_topFinRoot.localEulerAngles = new Vector3(0.0f, 0.0f, Mathf.Abs( Mathf.Sin( m_counter * Mathf.Deg2Rad ) ) * m_topFinAmount);
		if( m_bottomFinRoot != null )
			m_bottomFinRoot.localEulerAngles = new Vector3(0.0f, 0.0f, Mathf.Sin( m_counter * Mathf.Deg2Rad ) * m_bottomFinAmount);
		if( m_sideFinRoot != null )
			m_sideFinRoot.localEulerAngles = new Vector3(0.0f, 0.0f, Mathf.Sin( m_counter * 4.0f * Mathf.Deg2Rad ) * m_sideFinAmount);
		
		if( m_tailRoot != null )
		{
			// The tail uses sin for x and cos for y, so the two axes grow and shrink a quarter
			// cycle apart.
			m_tailRoot.localScale = new Vector3( 
			     1.0f + Mathf.Sin( m_counter * 2.0f * Mathf.Deg2Rad ) * m_tailAmount,
			     1.0f + Mathf.Cos( m_counter * 2.0f * Mathf.Deg2Rad ) * m_tailAmount,
			     1.0f 
			);
		}

		// At 150 degrees per second, one full cycle takes 2.4 seconds.
		m_counter += Time.deltaTime * m_cycleSpeed;

		if( m_counter > 360.0f )
		{
			// Subtracting 360, rather than resetting to zero, keeps the overshoot so the motion
			// stays smooth across the wrap.
			m_counter -= 360.0f;
			m_topFinAmount = Random.Range( m_topFinRange.x, m_topFinRange.y );
			m_bottomFinAmount = Random.Range( m_bottomFinRange.x, m_bottomFinRange.y );
			m_sideFinAmount = Random.Range( m_sideFinRange.x, m_sideFinRange.y );
			m_tailAmount = Random.Range( m_tailRange.x, m_tailRange.y );
		}
	}
	
	void SetFinZ( Transform finTransform, float zAdjust )
	{
		if( finTransform == null )
			return;
			
		// The new z comes from this object's own localPosition.z, not from the fin root's current
		// z.
		finTransform.localPosition = new Vector3( 
			finTransform.localPosition.x,
			finTransform.localPosition.y,
			transform.localPosition.z + zAdjust
		);
	}
}
