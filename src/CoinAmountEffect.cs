/*
 * A pooled floating "+N" label. On spawn it resets its text, rises and grows for 1.75 s, fades out
 * over 2.5 s, then returns itself to the pool. Call SetAmount after spawning, because Spawned
 * clears the text.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;

public class CoinAmountEffect : BaseEffect
{
	[SerializeField]
	private Text m_text;

    public override void Spawned()
    {
		m_text.text = string.Empty;
		m_text.color = new Color(1, 1, 1, 1);

		// Restarts the animation from the beginning if this instance is reused while still
		// playing.
		StopAllCoroutines();
		StartCoroutine(_PlayEffect());
    }

	public override bool Active()
	{
		return true;
	}

	protected override void OnUpdate()
	{
	}

	public override void Stop()
	{
	}

	public void SetAmount(int amount)
	{
		m_text.text = "+" + amount;
	}

	private IEnumerator _PlayEffect()
	{
		float startTime = Time.time;
		Vector3 startPos = transform.localPosition;
        
		float t = 0.0f;

		while(t < 1.0f)
		{
			// The rise uses sin(t·π/2) as an ease-out. At t = 0.5 that is about 0.707, giving a
			// rise of about 92 units and a scale of about 1.41.
			t = (Time.time - startTime) / 1.75f;
			if(t > 1.0f)
			{
				t = 1.0f;
			}

			transform.localPosition = new Vector3(startPos.x, startPos.y + Mathf.Sin(t * Mathf.PI * 0.5f) * 130,  startPos.z);
			transform.localScale = new Vector3(Mathf.Sin(t * Mathf.PI * 0.5f) * 2,  Mathf.Sin(t * Mathf.PI * 0.5f) * 2,  1.0f);

			yield return null;
		}

		startTime = Time.time;
		t = 0.0f;
		while(t < 1.0f)
		{
			t = (Time.time - startTime) / 2.5f;
			if(t > 1.0f)
			{
				t = 1.0f;
			}

			// Alpha falls linearly from 1 to 0 over the second phase.
			m_text.color = new Color(1, 1, 1, 1 - t);

			yield return null;
		}

		EffectsController.Return(this);
	}
}
