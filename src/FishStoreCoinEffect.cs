/*
 * A pooled coin that flies in an arc toward the top-left of a camera's view. SetCamera has to be
 * called by the end of the spawn frame, or the coin returns to the pool at once. Over about 2.5 s
 * it moves along the arc, grows, spins, then returns itself.
 */
using UnityEngine;

using System.Collections;

public class FishStoreCoinEffect : BaseEffect
{
	[SerializeField]
	private SpriteRenderer m_spriteRenderer;
	[SerializeField]
	private Animator m_coinAnimator;

	private Camera m_camera;

    public override void Spawned()
    {
		m_spriteRenderer.color = Color.white;

		StopAllCoroutines();
		StartCoroutine(_PlayEffect());
    }

	public override bool Active()
	{
		return true;
	}

	public void SetCamera(Camera camera)
	{
		m_camera = camera;
	}

	protected override void OnUpdate()
	{
	}

	public override void Stop()
	{
	}

	private IEnumerator _PlayEffect()
	{
		// Stays hidden at zero scale during the frame it waits.
		transform.localScale = Vector3.zero;

		// Gives the spawner the rest of the frame to call SetCamera.
		yield return new WaitForEndOfFrame();

		if(m_camera == null)
		{
			EffectsController.Return(this);
			yield break;
		}

        // The randomized duration, 2.4 to 2.6 s, keeps coins spawned together from arriving in
        // sync.
        float duration = 2.5f + Random.Range(-0.1f, 0.1f);
        float rotateSpeed = Random.Range(20f, 720f);

		float startTime = Time.time;
		Vector3 startPos = transform.position;
		// Viewport x is 0.05 to 0.15 and y is 1, the top edge. The depth is kept equal to the
		// start depth.
		Vector3 targetPos = m_camera.ViewportToWorldPoint(new Vector3(0.1f + Random.Range(-0.05f, 0.05f), 1, m_camera.nearClipPlane));
		targetPos.z = startPos.z;

		float t = 0.0f;

		while(t < 1.0f)
		{
            t = (Time.time - startTime)/duration;
			if(t > 1.0f)
			{
				t = 1.0f;
			}

			Vector3 pos = Vector3.Lerp(startPos, targetPos, t);
            // Dips below the straight line, by at most 220 units at t = 0.5.
            pos.y -= Mathf.Sin(t * Mathf.PI) * 220;
			transform.position = pos;
			// Scale eases from 0.3 to 0.8.
			transform.localScale = new Vector3(0.3f + Mathf.Sin(t * Mathf.PI * 0.5f) * 0.5f,  0.3f + Mathf.Sin(t * Mathf.PI * 0.5f) * 0.5f,  1);
            // rotateSpeed is in degrees per second, and the spin is added each frame.
            transform.localEulerAngles += new Vector3(0,0,rotateSpeed*Time.deltaTime);

            yield return null;
		}

		EffectsController.Return(this);
    }
    
}
