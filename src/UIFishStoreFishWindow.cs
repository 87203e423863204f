/*
 * Builds the fish store's sale list, one card per living adult fish, each time the scene changes
 * to the fish store, and keeps the for-sale count current as fish are sold. Subscriptions are made
 * in Awake and dropped in OnDestroy, so the window receives these events even while inactive.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFishStoreFishWindow : MonoBehaviour
{
	[SerializeField]
	private Text					m_fishForSaleAmountText		= null;
	[SerializeField]
	private GameObject 				m_nextButton 				= null;
	[SerializeField]
	private GameObject 				m_prevButton 				= null;
		
	[SerializeField]
	private Transform				m_fishItemRoot				= null;
	[SerializeField]
	private GameObject				m_fishItemPrefab			= null;
	[SerializeField]
	private GridLayoutGroup			m_fishGrid					= null;

	
	private void Awake()
	{
		EventManager.System.SceneChanged += HandleSceneChanged;
		EventManager.FishStore.FishSold += HandleFishSold;
	}
	
	void OnDestroy()
	{
		EventManager.System.SceneChanged -= HandleSceneChanged;
		EventManager.FishStore.FishSold -= HandleFishSold;
	}

	private void HandleSceneChanged(GameScenes newScene, GameScenes oldScene)
	{
		if(newScene != GameScenes.FISHSTORE)
		{
			return;
		}

		InitItems();
		UpdateNumFishForSaleText();
	}

	private void InitItems()
	{
		// Destroy is deferred to the end of the frame, so childCount does not shrink while the
		// loop runs.
		for(int child = 0; child < m_fishItemRoot.childCount; child++)
		{
			Destroy(m_fishItemRoot.GetChild(child).gameObject);
		}

		int numFish = FishStoreControl.Instance.NumFish;
		int numValidFish = 0;
		for(int fish = 0; fish < numFish; fish++)
		{
			FishStoreFish fishObj = FishStoreControl.Instance.GetFishAtIndex(fish);

			// Dead fish and fish younger than GameSettings.ageUntilAdult get no card and are not
			// counted.
			if(fishObj.Data.health <= 0)
			{
				continue;
			}

			if(fishObj.Data.age < GameSettings.ageUntilAdult)
			{
				continue;
			}

			SpawnFishItem(fishObj);
			numValidFish++;
		}

		RectTransform tr = m_fishGrid.GetComponent<RectTransform>();
		Vector2 size = tr.sizeDelta;
		// Width is cell plus spacing per card, so 3 cards of 200 with spacing 20 give 660. The
		// height is kept.
		tr.sizeDelta = new Vector2(m_fishGrid.cellSize.x * numValidFish + m_fishGrid.spacing.x * numValidFish, size.y);
	}

	private void SpawnFishItem(FishStoreFish item)
	{
		var newSlot = Instantiate(m_fishItemPrefab);
		newSlot.transform.SetParent(m_fishItemRoot);
		newSlot.transform.localPosition = Vector3.zero;
		newSlot.transform.localScale = Vector3.one;
		UIFishStoreFishItem newSlotController = newSlot.GetComponent<UIFishStoreFishItem>();
		newSlotController.Setup(item);
	}

	private void UpdateNumFishForSaleText()
	{
		// Taken from GetNumFishForSale, not from the number of cards built in InitItems.
		int numFish = FishStoreControl.Instance.GetNumFishForSale();
		m_fishForSaleAmountText.text = numFish.ToString();
	}

	private void HandleFishSold(FishStoreFish fish)
	{
		UpdateNumFishForSaleText();
	}
}
