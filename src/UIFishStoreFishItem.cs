/*
 * Displays one store fish card: name, health and food meters, asking price, sold badge, and a
 * static fish picture rebuilt on each Setup. The card listens to FishSold for its whole lifetime
 * and shows the badge when the sold fish is the one it holds.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFishStoreFishItem : MonoBehaviour
{
	[SerializeField]
	private Transform			m_fishRoot = null;
	[SerializeField]
	private Text				m_fishNameText = null;
	[SerializeField]
	private Image				m_healthMeter = null;
	[SerializeField]
	private Image				m_foodMeter = null;
	[SerializeField]
	private Text				m_askingPriceAmountText = null;
	[SerializeField]
	private GameObject			m_soldBadge = null;
	[SerializeField]
	private GameObject			m_staticFishPrefab = null;
	[SerializeField]
	private float				m_staticFishScale = 0.0f;
		
	private FishStoreFish		m_fish;

	public void Setup(FishStoreFish fish)
	{
		m_fish = fish;

		FishPartDef bodyDef = DataStorage.FishDefs.GetBodyDef(m_fish.Data.bodyType);
		FishPartDef finDef = DataStorage.FishDefs.GetFinDef(m_fish.Data.finType);

		m_fishNameText.text = DataStorage.FishDefs.GetName(m_fish.Data.bodyType, m_fish.Data.finType, false);
		// Health fills relative to GameSettings.maxHealth and food against a fixed 100, so food 50
		// gives a half-full meter.
		m_healthMeter.fillAmount = (float)m_fish.Data.health / GameSettings.maxHealth;
		m_foodMeter.fillAmount = (float)m_fish.Data.food / 100.0F;
		m_askingPriceAmountText.text = "$" + GameSave.GetBreedPrice(m_fish.Data.bodyType, m_fish.Data.finType);
		m_soldBadge.SetActive(m_fish.Sold);

		// Destroy is deferred to the end of the frame, so childCount stays constant and the index
		// loop reaches every old picture.
		for(int child = 0; child < m_fishRoot.childCount; child++)
		{
			Destroy(m_fishRoot.GetChild(child).gameObject);
		}

		var item = Instantiate(m_staticFishPrefab);
		item.transform.SetParent(m_fishRoot);
		item.transform.localPosition = Vector3.zero;
		// Scale is reset before Init and set to m_staticFishScale only afterwards, with z fixed at
		// 1.
		item.transform.localScale = Vector3.one;
		var staticFish = item.GetComponent<UIStaticFish>();
		staticFish.Init(m_fish.Data.bodyType, m_fish.Data.finType);
		item.transform.localScale = new Vector3(m_staticFishScale, m_staticFishScale, 1.0F);
	}
	
	private void Awake()
	{
		EventManager.FishStore.FishSold += this.HandleFishSold;
	}

	void OnDestroy()
	{
		EventManager.FishStore.FishSold -= this.HandleFishSold;
	}

	private void HandleFishSold(FishStoreFish fish)
	{
		// Compared by reference, so only the card built for that exact fish object shows the
		// badge.
		if(fish == m_fish)
		{
			m_soldBadge.SetActive(true);
		}
	}
}
