/*
 * Runs the store panel, which has five tabs, each a toggle paired with a content root. An open
 * event shows the panel, picks the tab named in the event (supplies when empty), reports where the
 * store was opened from and resets the purchase counters. Purchase events then update those
 * counters until the close event hides the panel and reports them. Only one root is active at a
 * time. Other code can read the active tab and the open flag through a static instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISupplyStore : MonoBehaviour
{
	public enum TabType
	{
		Supplies,
		Bank,
		Upgrades,
		Research,
		Decorations,
		None
	}

	[SerializeField]
	private Toggle m_suppliesToggle;

	[SerializeField]
	private Toggle m_bankToggle;

	[SerializeField]
	private Toggle m_upgradesToggle;

	[SerializeField]
	private Toggle m_researchToggle;

	[SerializeField]
	private Toggle m_decorationsToggle;

	[SerializeField]
	private GameObject m_suppliesRoot;

	[SerializeField]
	private GameObject m_bankRoot;

	[SerializeField]
	private GameObject m_upgradesRoot;

	[SerializeField]
	private GameObject m_researchRoot;

	[SerializeField]
	private GameObject m_decorationsRoot;

	/// <summary>
	/// Each instance sets this in Awake, so Instance returns whichever one woke last.
	/// </summary>
	private static UISupplyStore s_instance;

	private CanvasGroup m_canvasGroup;

	/// <summary>
	/// None after SelectClose; otherwise the tab whose Show method ran last.
	/// </summary>
	private TabType m_activeTab;

	private bool m_bOpen;

	/// <summary>
	/// Counters for the current visit: zeroed on open and reported on close.
	/// </summary>
	private int m_numItemsPurchased;

	private int m_numCoinPacksPurchased;

	private int m_numGemPacksPurchased;

	public static UISupplyStore Instance => s_instance;

	public TabType ActiveTab => m_activeTab;

	public bool IsOpen => m_bOpen;

	/// <summary>
	/// Clears the open flag and the active tab itself, as well as raising the close event that this
	/// component's handler uses to hide the panel.
	/// </summary>
	public void SelectClose()
	{
		m_bOpen = false;
		EventManager.SupplyStore.OnCloseSupplyStore();
		m_activeTab = TabType.None;
	}

	/// <summary>
	/// All tab roots start inactive, so no content shows until a tab is selected on open.
	/// </summary>
	private void Awake()
	{
		s_instance = this;
		m_canvasGroup = GetComponent<CanvasGroup>();
		m_suppliesRoot.SetActive(value: false);
		m_bankRoot.SetActive(value: false);
		m_upgradesRoot.SetActive(value: false);
		m_researchRoot.SetActive(value: false);
		m_decorationsRoot.SetActive(value: false);
		m_bOpen = false;
	}

	private void Start()
	{
		// Hide clears the open flag and makes the panel invisible and unclickable before any
		// listeners are added.
		Hide();
		EventManager.SupplyStore.OpenSupplyStore += HandleOpenSupplyStore;
		EventManager.SupplyStore.CloseSupplyStore += HandleCloseSupplyStore;
		EventManager.Cloud.ItemsPurchased += HandleItemsPurchased;
		m_suppliesToggle.onValueChanged.AddListener(HandleSuppliesToggle);
		m_bankToggle.onValueChanged.AddListener(HandleBankToggle);
		m_upgradesToggle.onValueChanged.AddListener(HandleUpgradesToggle);
		m_researchToggle.onValueChanged.AddListener(HandleResearchToggle);
		m_decorationsToggle.onValueChanged.AddListener(HandleDecorationsToggle);
	}

	private void OnDestroy()
	{
		EventManager.SupplyStore.OpenSupplyStore -= HandleOpenSupplyStore;
		EventManager.SupplyStore.CloseSupplyStore -= HandleCloseSupplyStore;
		EventManager.Cloud.ItemsPurchased -= HandleItemsPurchased;
		m_suppliesToggle.onValueChanged.RemoveListener(HandleSuppliesToggle);
		m_bankToggle.onValueChanged.RemoveListener(HandleBankToggle);
		m_upgradesToggle.onValueChanged.RemoveListener(HandleUpgradesToggle);
		m_researchToggle.onValueChanged.RemoveListener(HandleResearchToggle);
		m_decorationsToggle.onValueChanged.RemoveListener(HandleDecorationsToggle);
	}

	private void HandleOpenSupplyStore(string tab, string source)
	{
		Show();
		// An empty or null tab falls back to supplies. A name that matches no case leaves the tab
		// roots as they were.
		string text = ((!string.IsNullOrEmpty(tab)) ? tab : "supplies");
		StoreMenu.ShowStore(text);
		switch (text)
		{
		case "supplies":
			SelectTab(m_suppliesToggle, ShowSupplies);
			break;
		case "bank":
			SelectTab(m_bankToggle, ShowBank);
			break;
		case "upgrades":
			SelectTab(m_upgradesToggle, ShowUpgrades);
			break;
		case "research":
			SelectTab(m_researchToggle, ShowResearch);
			break;
		// The decorations tab is requested as "decorate", the same key that ShowDecorations passes
		// to StoreMenu.
		case "decorate":
			SelectTab(m_decorationsToggle, ShowDecorations);
			break;
		}
		AnalyticSystem.ReportEvent("FT2.ECONOMY.OPEN_STORE", new Dictionary<string, object>
		{
			{
				"source",
				source
			}
		});
		// Each opening starts new totals for the close report.
		m_numItemsPurchased = 0;
		m_numCoinPacksPurchased = 0;
		m_numGemPacksPurchased = 0;
		GameSystem.AddBackButtonListener(base.gameObject);
	}

	private void HandleCloseSupplyStore()
	{
		Hide();
		StoreMenu.HideStore();
		AnalyticSystem.ReportEvent("FT2.ECONOMY.CLOSE_STORE", new Dictionary<string, object>
		{
			{
				"purchaseCount",
				m_numItemsPurchased
			},
			{
				"isPurchased",
				m_numItemsPurchased > 0
			},
			{
				"coinsPacks",
				m_numCoinPacksPurchased
			},
			{
				"gemsPacks",
				m_numGemPacksPurchased
			}
		});
		GameSystem.RemoveBackButtonListener(base.gameObject);
	}

	private void HandleItemsPurchased(List<InventoryItem> items)
	{
		bool flag = false;
		bool flag2 = GameSave.GetTutorialState(TutorialStepId.BuyEnvironmentResearch) == TutorialStepData.TutorialState.Active;
		// Each purchased item counts once. A bank item counts as a coin pack if its rewards hold
		// CN, otherwise as a gem pack if they hold GM, so an item with both counts only as coins.
		foreach (InventoryItem item in items)
		{
			m_numItemsPurchased++;
			StoreItemDefinition storeItem = DataStorage.GetStoreItem(item.ItemId);
			if (storeItem.tab == "bank")
			{
				if (storeItem.rewards.ContainsKey("CN"))
				{
					m_numCoinPacksPurchased++;
				}
				else if (storeItem.rewards.ContainsKey("GM"))
				{
					m_numGemPacksPurchased++;
				}
			}
			// Buying this item while the environment research tutorial step is active closes the
			// store automatically.
			if (flag2 && storeItem.id == "research_icon_environment0")
			{
				flag = true;
			}
		}
		if (flag)
		{
			StartCoroutine(_AutoCloseSupplyStore());
		}
	}

	private IEnumerator _AutoCloseSupplyStore()
	{
		// Waits one frame, so the close event is raised after the purchase handling rather than
		// inside it.
		yield return 0;
		EventManager.SupplyStore.OnCloseSupplyStore();
	}

	/// <summary>
	/// Setting isOn on a toggle fires onValueChanged, which runs the matching Show method, but only
	/// if the toggle was off before; a toggle the last close left on is shown directly.
	/// </summary>
	private void SelectTab(Toggle toggle, System.Action show)
	{
		if (toggle.isOn)
		{
			show();
		}
		else
		{
			toggle.isOn = true;
		}
		// Gives the toggle focus in the event system, whichever branch ran.
		toggle.Select();
	}

	private void HandleSuppliesToggle(bool bEnabled)
	{
		// Only a toggle turning on switches tabs; a toggle turning off does nothing.
		if (bEnabled)
		{
			ShowSupplies();
		}
	}

	private void HandleBankToggle(bool bEnabled)
	{
		if (bEnabled)
		{
			ShowBank();
		}
	}

	private void HandleUpgradesToggle(bool bEnabled)
	{
		if (bEnabled)
		{
			ShowUpgrades();
		}
	}

	private void HandleResearchToggle(bool bEnabled)
	{
		if (bEnabled)
		{
			ShowResearch();
		}
	}

	private void HandleDecorationsToggle(bool bEnabled)
	{
		if (bEnabled)
		{
			ShowDecorations();
		}
	}

	/// <summary>
	/// Each Show method activates only its own root, passes its tab key to StoreMenu and records
	/// the active tab.
	/// </summary>
	private void ShowSupplies()
	{
		m_suppliesRoot.SetActive(value: true);
		m_bankRoot.SetActive(value: false);
		m_upgradesRoot.SetActive(value: false);
		m_researchRoot.SetActive(value: false);
		m_decorationsRoot.SetActive(value: false);
		StoreMenu.ShowStore("supplies");
		m_activeTab = TabType.Supplies;
	}

	private void ShowBank()
	{
		m_suppliesRoot.SetActive(value: false);
		m_bankRoot.SetActive(value: true);
		m_upgradesRoot.SetActive(value: false);
		m_researchRoot.SetActive(value: false);
		m_decorationsRoot.SetActive(value: false);
		StoreMenu.ShowStore("bank");
		m_activeTab = TabType.Bank;
	}

	private void ShowUpgrades()
	{
		m_suppliesRoot.SetActive(value: false);
		m_bankRoot.SetActive(value: false);
		m_upgradesRoot.SetActive(value: true);
		m_researchRoot.SetActive(value: false);
		m_decorationsRoot.SetActive(value: false);
		StoreMenu.ShowStore("upgrades");
		m_activeTab = TabType.Upgrades;
	}

	private void ShowResearch()
	{
		m_suppliesRoot.SetActive(value: false);
		m_bankRoot.SetActive(value: false);
		m_upgradesRoot.SetActive(value: false);
		m_researchRoot.SetActive(value: true);
		m_decorationsRoot.SetActive(value: false);
		StoreMenu.ShowStore("research");
		m_activeTab = TabType.Research;
	}

	private void ShowDecorations()
	{
		m_suppliesRoot.SetActive(value: false);
		m_bankRoot.SetActive(value: false);
		m_upgradesRoot.SetActive(value: false);
		m_researchRoot.SetActive(value: false);
		m_decorationsRoot.SetActive(value: true);
		StoreMenu.ShowStore("decorate");
		m_activeTab = TabType.Decorations;
	}

	private void Show()
	{
		m_bOpen = true;
		m_canvasGroup.alpha = 1f;
		m_canvasGroup.interactable = true;
		m_canvasGroup.blocksRaycasts = true;
	}

	private void Hide()
	{
		// Clears the open flag along with hiding; the CanvasGroup keeps the object active while
		// making it invisible and blind to input.
		m_bOpen = false;
		m_canvasGroup.alpha = 0f;
		m_canvasGroup.interactable = false;
		m_canvasGroup.blocksRaycasts = false;
	}

	private void BackButtonPressed()
	{
		// The back button takes the same path as the close button.
		SelectClose();
	}
}
