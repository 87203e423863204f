/*
 * Shows the lineage and sale price of the fish selected in the game: the fish itself, its two
 * parents and its four grandparents, as species cards. The selection arrives through game events.
 * Each time the view opens, it either asks for a living adult fish or loads that fish's saved data
 * and breed price. Price edits stay local until the view hides, and only then is a changed price
 * written back to the save.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISpeciesView : UISpeciesSectionView
{
	[SerializeField]
	private GameObject m_speciesRoot;

	[SerializeField]
	private GameObject m_selectFishRoot;

	[SerializeField]
	private UISpeciesItem m_selectedFishItem;

	[SerializeField]
	private UISpeciesItem m_parent1Item;

	[SerializeField]
	private UISpeciesItem m_parent2Item;

	[SerializeField]
	private UISpeciesItem m_grandparent1Item;

	[SerializeField]
	private UISpeciesItem m_grandparent2Item;

	[SerializeField]
	private UISpeciesItem m_grandparent3Item;

	[SerializeField]
	private UISpeciesItem m_grandparent4Item;

	[SerializeField]
	private Text m_priceText;

	/// <summary>
	/// Set by the fish-selected event and cleared when the fish info panel hides. The subscriptions
	/// last from Awake to OnDestroy, so tracking continues while this view's object is inactive.
	/// </summary>
	private Fish m_selectedFish;

	private int m_price;

	private int m_originalPrice;

	/// <summary>
	/// True only after OnShow has completed a full setup, so OnHide never saves a price that was
	/// not loaded for the current fish.
	/// </summary>
	private bool m_bWasShowing;

	public void ModifyPriceDisplay(int modifier)
	{
		SetPrice(m_price + modifier);
	}

	public void SetDefaultPrice()
	{
		SoundController.Play("SFX_TapButton3");
		SetPrice(GameSave.GetBreedDefaultPrice(m_selectedFish.BodyType, m_selectedFish.FinType));
	}

	protected override void OnShow()
	{
		base.OnShow();
		// No selection, a dead fish, or a fish younger than the adult age shows the select-a-fish
		// prompt instead of the lineage.
		if (m_selectedFish == null || m_selectedFish.Health <= 0 || m_selectedFish.Age < GameSettings.ageUntilAdult)
		{
			m_speciesRoot.SetActive(value: false);
			m_selectFishRoot.SetActive(value: true);
			return;
		}
		m_speciesRoot.SetActive(value: true);
		m_selectFishRoot.SetActive(value: false);
		FishData fishData = GameSave.Fish.GetObject(m_selectedFish.Id);
		if (fishData == null)
		{
			Debug.Log("COULD NOT FIND DATA FOR FISH");
			return;
		}
		// Ancestor cards are drawn slightly smaller than the selected fish.
		Vector3 itemScale = new Vector3(0.9f, 0.9f, 1f);
		m_selectedFishItem.Setup(fishData.bodyType, fishData.finType, Vector3.one);
		m_parent1Item.Setup(fishData.parent1.bodyType, fishData.parent1.finType, itemScale);
		m_parent2Item.Setup(fishData.parent2.bodyType, fishData.parent2.finType, itemScale);
		m_grandparent1Item.Setup(fishData.grandparent1.bodyType, fishData.grandparent1.finType, itemScale);
		m_grandparent2Item.Setup(fishData.grandparent2.bodyType, fishData.grandparent2.finType, itemScale);
		m_grandparent3Item.Setup(fishData.grandparent3.bodyType, fishData.grandparent3.finType, itemScale);
		m_grandparent4Item.Setup(fishData.grandparent4.bodyType, fishData.grandparent4.finType, itemScale);
		m_price = GameSave.GetBreedPrice(fishData.bodyType, fishData.finType);
		// Kept so the close report can give the adjustment made during this visit.
		m_originalPrice = m_price;
		m_priceText.text = m_price.ToString();
		m_bWasShowing = true;
	}

	protected override void OnHide()
	{
		base.OnHide();
		if (m_selectedFish != null && m_bWasShowing)
		{
			int price = GameSave.GetBreedPrice(m_selectedFish.BodyType, m_selectedFish.FinType);
			// Writes to the save only when the price differs from the stored one.
			if (m_price != price)
			{
				GameSave.SetBreedPrice(m_selectedFish.BodyType, m_selectedFish.FinType, m_price);
			}
		}
		m_bWasShowing = false;
	}

	private void Awake()
	{
		EventManager.Game.FishSelected += HandleFishTouched;
		EventManager.Game.FishInfoPanelHid += HandleFishInfoPanelHid;
		EventManager.SpeciesSection.CloseSpeciesSection += HandleCloseSpeciesSection;
	}

	private void OnDestroy()
	{
		EventManager.Game.FishSelected -= HandleFishTouched;
		EventManager.Game.FishInfoPanelHid -= HandleFishInfoPanelHid;
		EventManager.SpeciesSection.CloseSpeciesSection -= HandleCloseSpeciesSection;
	}

	private void HandleFishTouched(Fish fish)
	{
		m_selectedFish = fish;
	}

	private void HandleFishInfoPanelHid()
	{
		m_selectedFish = null;
	}

	private void HandleCloseSpeciesSection()
	{
		// Reports the close with the species, the final price and the change from the price loaded
		// on show, or with placeholder values when no fish is selected.
		if (m_selectedFish != null)
		{
			AnalyticSystem.ReportEvent("FT2.ACTION.CLOSE_SPECIES", new Dictionary<string, object>
			{
				{
					"fishSpecies",
					DataStorage.FishDefs.GetName(m_selectedFish.BodyType, m_selectedFish.FinType, bExcludeMagicFish: false)
				},
				{
					"setPrice",
					m_price
				},
				{
					"adjustment",
					m_price - m_originalPrice
				}
			});
		}
		else
		{
			AnalyticSystem.ReportEvent("FT2.ACTION.CLOSE_SPECIES", new Dictionary<string, object>
			{
				{
					"fishSpecies",
					"none"
				},
				{
					"setPrice",
					0
				},
				{
					"adjustment",
					0
				}
			});
		}
	}

	private void SetPrice(int price)
	{
		m_price = price;
		// Clamps the price to 1..999. For example, 995 plus 10 gives 999, and 3 minus 5 gives 1.
		if (m_price > 999)
		{
			m_price = 999;
		}
		if (m_price < 1)
		{
			m_price = 1;
		}
		m_priceText.text = m_price.ToString();
	}
}
