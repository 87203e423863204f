/*
 * Card for one newly discovered fish. Setup places a static fish picture, names it, colours a
 * rarity label, shrinks the card to zero, and starts a pop-in animation that begins after the
 * given delay.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UINormalFishDiscoveredItem : MonoBehaviour
{
	[SerializeField]
	private GameObject								m_fishPrefab				= null;
	[SerializeField]
	private Text									m_statusText				= null;
	[SerializeField]
	private Text									m_fishNameText				= null;
	[SerializeField]
	private Transform								m_fishRoot					= null;

	private float 									m_appearanceDelay;
	private GameObject								m_spawnedItem;

	/// <summary>
	/// Indexed by the value from GetRarity, so rarity 0, 1 and 2 pick the matching string and the
	/// colour at the same index.
	/// </summary>
	private static readonly string[]				m_rarityStrings				= {"COMMON", "UNCOMMON", "RARE"};
	private static readonly Color[]					m_rarityColors				= {new Color(0xEF/255.0F, 0x88/255.0F, 0xA3/255.0F), new Color(0x9B/255.0F, 0xFE/255.0F, 0xFE/255.0F), new Color(0xD6/255.0F, 0xAF/255.0F, 0xFF/255.0F)};

	public void Setup(int bodyType, int finType, float appearanceDelay)
	{
		m_appearanceDelay = appearanceDelay;

		var item = Instantiate(m_fishPrefab);
		item.transform.SetParent(m_fishRoot);
		item.transform.localPosition = Vector3.zero;
		var fish = item.GetComponent<UIStaticFish>();
		fish.Init(bodyType, finType);
		item.transform.localScale = new Vector3(0.85F, 0.85F, 1.0F);
		m_fishNameText.text = DataStorage.FishDefs.GetName(bodyType, finType, false);
		m_fishNameText.color = Color.white;
		
		int rarity = DataStorage.FishDefs.GetRarity(bodyType, finType);
		m_statusText.text = m_rarityStrings[rarity];
		m_statusText.color = m_rarityColors[rarity];

		// Zero scale hides the card until _Show starts growing it after m_appearanceDelay.
		transform.localScale = new Vector3(0.0F, 0.0F, 1.0F);
		StartCoroutine(_Show());
	}

	private IEnumerator _Show()
	{
		yield return new WaitForSeconds(m_appearanceDelay);

		float startTime = Time.time;
		float duration = 0.2F;
		float t = 0.0F;

		while(t < 1.0F)
		{
			t = (Time.time - startTime) / duration;
			if(t > 1.0F) t = 1.0F;

			// Sine easing grows the card fast and then slows, peaking at 1.1; at t of 0.5 the
			// scale is about 0.78.
			transform.localScale = new Vector3(Mathf.Sin(t * 90.0F * Mathf.Deg2Rad) * 1.1F, Mathf.Sin(t * 90.0F * Mathf.Deg2Rad) * 1.1F, 1.0F);
			yield return 0;
		}

		startTime = Time.time;
		duration = 0.05F;
		t = 0.0F;

		Vector3 bigScale = new Vector3(1.1F, 1.1F, 1.0F);
		Vector3 normalScale = Vector3.one;

		// Second phase settles the card from 1.1 back to 1 over 0.05 seconds.
		while(t < 1.0F)
		{
			t = (Time.time - startTime) / duration;
			if(t > 1.0F) t = 1.0F;

			transform.localScale = Vector3.Lerp(bigScale, normalScale, t);
			yield return 0;
		}

		transform.localScale = normalScale;
	}
}
