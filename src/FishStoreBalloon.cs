/*
 * A clickable balloon that drifts upward while FishStoreMascot's sale is active. ResetPosition
 * respawns it at a random spot below its start, with random upward velocity and size. Clicking it
 * emits particles, plays a sound and respawns it. After a 3 s grace period, FixedUpdate respawns
 * balloons that have risen too high and places any that are still unplaced during a sale. After
 * the sale it speeds shown balloons upward.
 */
using UnityEngine;

using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Rigidbody))]
public class FishStoreBalloon : MonoBehaviour, IPointerDownHandler
{
    [SerializeField]
    private ParticleSystem m_balloonPopParticles;
    
    private Rigidbody m_rigidBody;
    private Collider m_collider;
    private bool m_bHasBeenActive;
    private float m_startTime;
    /// <summary>
    /// Static, so every balloon shares one start position, written by whichever balloon runs Awake
    /// last.
    /// </summary>
    private static Vector3 m_startPos;

    public void OnPointerDown(PointerEventData eventData)
	{
        m_balloonPopParticles.transform.localPosition = transform.localPosition;
        m_balloonPopParticles.Emit(20);

        SoundController.Play("SFX_BalloonPop");

        ResetPosition();
	}

    public void Activate()
    {
        ResetPosition();
    }

	private void Awake()
	{
        m_rigidBody = GetComponent<Rigidbody>();
        m_collider = GetComponent<Collider>();
	    
        m_startPos = transform.localPosition;
	    // The collider stays off until a reset during a sale, and FixedUpdate uses that state to
	    // spot unplaced balloons.
	    m_collider.enabled = false;
        
        m_startTime = Time.time;
	}

    private void ResetPosition()
    {
        if (FishStoreMascot.IsSaleActive)
        {
            gameObject.SetActive(true);
            
            m_bHasBeenActive = true;
            m_collider.enabled = true;
            // x ranges over ±800, y from 0 to 300 below the start, and z by ±100 around the start.
            transform.localPosition = new Vector3(Random.Range(-800f, 800f),
                m_startPos.y - Random.Range(0f, 300f),
                m_startPos.z + Random.Range(-100f, 100f));
            if (FishStoreMascot.IsSaleActive)
            {
                m_rigidBody.velocity = new Vector3(Random.Range(-50f, 50f), Random.Range(50f, 150f), 0.0f);
            }
            else
            {
                m_rigidBody.velocity = Vector3.zero;
            }
            float size = Random.Range(1.2f, 1.6f);
            transform.localScale = new Vector3(size, size, 1);
            
        }
        else
        {
            // Outside a sale, only the collider is turned off, so the balloon stays visible and
            // active.
            m_collider.enabled = false;
        }
    }

	private void FixedUpdate()
	{
        // For the first 3 s after Awake, FixedUpdate does nothing.
        if (Time.time - m_startTime < 3.0f)
        {
            return;
        }

        if (!FishStoreMascot.IsSaleActive)
        {
            if (m_bHasBeenActive)
            {
                // Adds 2 units/s of upward speed every fixed step, so balloons that were shown
                // speed off the top after the sale.
                m_rigidBody.velocity += Vector3.up * 2.0f;
            }
        }
        else if (!m_collider.enabled)
        {
            ResetPosition();
        }

        // Above local y 1300 the balloon respawns, or after the sale just loses its collider.
        if (transform.localPosition.y > 1300)
        {
            ResetPosition();
        }
	}
}
