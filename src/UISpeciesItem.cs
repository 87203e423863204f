/*
 * Fills one species card. It clears whatever fish was shown under the item root, spawns a fresh
 * fish image for the body and fin types at the given scale, and sets the name plus the banner
 * sprite and label for the species' rarity.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISpeciesItem : MonoBehaviour
{
	[SerializeField]
	private GameObject m_fishPrefab;

	[SerializeField]
	private Text m_fishNameText;

	[SerializeField]
	private Transform m_itemRoot;

	[SerializeField]
	private Sprite m_commonBannerSprite;

	[SerializeField]
	private Sprite m_uncommonBannerSprite;

	[SerializeField]
	private Sprite m_rareBannerSprite;

	[SerializeField]
	private Image m_bannerSpriteRenderer;

	[SerializeField]
	private Text m_rarityText;

	public void Setup(int bodyType, int finType, Vector3 scale)
	{
		// Destroy only takes effect at the end of the frame, so the child count stays fixed while
		// this loop indexes through it.
		for (int i = 0; i < m_itemRoot.childCount; i++)
		{
			UnityEngine.Object.Destroy(m_itemRoot.GetChild(i).gameObject);
		}
		m_fishNameText.text = DataStorage.FishDefs.GetName(bodyType, finType, bExcludeMagicFish: false);
		GameObject item = UnityEngine.Object.Instantiate(m_fishPrefab);
		item.transform.SetParent(m_itemRoot);
		item.transform.localPosition = Vector3.zero;
		UIStaticFish fishAppearance = item.GetComponent<UIStaticFish>();
		fishAppearance.Init(bodyType, finType);
		item.transform.localScale = scale;
		FishRarity rarity = (FishRarity)DataStorage.FishDefs.GetRarity(bodyType, finType);
		// A rarity value other than these three leaves the previous banner and label in place.
		switch (rarity)
		{
		case FishRarity.Common:
			m_bannerSpriteRenderer.sprite = m_commonBannerSprite;
			m_rarityText.text = "COMMON";
			break;
		case FishRarity.Uncommon:
			m_bannerSpriteRenderer.sprite = m_uncommonBannerSprite;
			m_rarityText.text = "UNCOMMON";
			break;
		case FishRarity.Rare:
			m_bannerSpriteRenderer.sprite = m_rareBannerSprite;
			m_rarityText.text = "RARE";
			break;
		}
	}
}
