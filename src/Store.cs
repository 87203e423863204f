/*
 * Runs the singleton in-game store. ShowStore opens a named tab; Show asks for fresh currency data
 * and builds one StoreItem per visible definition; Hide destroys those items. While the store is
 * open, an inventory change rebuilds the current tab, and LateUpdate restores the tab's horizontal
 * scroll offset afterwards. The currency offset and exchange rates start at defaults and are
 * replaced by a one-shot store currencies response.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class StoreMenu : MonoBehaviour
{
    private static StoreMenu s_instance = null;

    public static StoreMenu Instance
    {
        get
        {
            return s_instance;
        }
    }

    public int CurrencyOffset
    {
        get
        {
            return m_currencyOffset;
        }
    }

    public float UsdExchange
    {
        get
        {
            return m_usdExchange;
        }
    }

    public float UsdExchangeInverse
    {
        get
        {
            return m_usdExchangeInverse;
        }
    }

    public string UserCurrency
    {
        get
        {
            return m_userCurrency;
        }
    }

    public bool IsOpened
    {
        get
        {
            return m_bOpen;
        }
    }

    private StoreMenuTab m_currentTab;

    [SerializeField]
    private List<StoreMenuTab> m_tabs;

    private bool m_bOpen = false;
    /// <summary>
    /// Pending x offset for the current tab's item root. Zero means nothing is pending, so an
    /// offset of exactly 0 is never reapplied.
    /// </summary>
    private float m_latePosSet = 0f;

    /// <summary>
    /// These defaults apply until HandleCurrenciesResponse replaces them.
    /// </summary>
    private int m_currencyOffset = 100;
    private float m_usdExchange = 1f;
    private float m_usdExchangeInverse = 1f;
    private string m_userCurrency = "USD";
    /// <summary>
    /// StoreItems created by SetupStore; Hide destroys and clears them.
    /// </summary>
    private List<StoreItem> m_itemsList = new List<StoreItem>();

    protected void Awake()
    {
        s_instance = this;
        EventManager.Cloud.InventoryUpdated += HandleInventoryUpdated;
    }

    protected void OnDestroy()
    {
        EventManager.Store.StoreCurrenciesResponse -= HandleCurrenciesResponse;
        EventManager.Cloud.InventoryUpdated -= HandleInventoryUpdated;

        s_instance = null;
    }

    public static bool CheckOpen()
    {
        if (s_instance == null)
        {
            return false;
        }

        return s_instance.IsOpened;
    }

    public static void ShowStore(string tab)
    {
        Debug.Log("Showing store: " + tab);
        if (s_instance == null)
        {
            return;
        }

        // If the store is open on a different tab, it is rebuilt on the new one. If it is open on
        // the same tab, nothing happens. If it is closed, it opens on the requested tab.
        if (s_instance.IsOpened
            && s_instance.m_currentTab != null
            && s_instance.m_currentTab.key != tab)
        {
            s_instance.Hide();
            s_instance.Show(new object[] { tab });
        }
        else if (!s_instance.IsOpened)
        {
            s_instance.Show(new object[] { tab });
        }
    }

    public static void HideStore()
    {
        SoundController.Play("SFX_TapButton2");
        s_instance.Hide();
    }

    private void Show(object[] parameters)
    {
        // A missing, non-string or empty first parameter falls back to the supplies tab.
        string tab = "supplies";
        if (parameters != null && parameters.Length >= 1)
        {
            tab = parameters[0] as string;
            if (string.IsNullOrEmpty(tab))
            {
                tab = "supplies";
            }
        }

        // The handler unsubscribes itself on the first response, so each Show listens for one
        // reply.
        EventManager.Store.StoreCurrenciesResponse += HandleCurrenciesResponse;
        EventManager.Store.OnStoreCurrenciesRequest();

        float pos = 0f;
        // HandleInventoryUpdated passes the previous scroll offset as a second element, which must
        // be a boxed float.
        if (parameters.Length > 1)
        {
            pos = (parameters[1] as float?).Value;
        }

        TabTapped(tab, pos);

        SoundController.Play("SFX_TapButton1");
        m_bOpen = true;
    }

    public void Hide()
    {
        // Destroy is deferred to the end of the frame, so the objects stay until then, but the
        // list is emptied at once.
        for (int i = 0; i < m_itemsList.Count; i++)
        {
            Destroy(m_itemsList[i].gameObject);
        }
        m_itemsList.Clear();
        m_bOpen = false;
    }

    public void TabTapped(string tab, float pos = 0f)
    {
        SetupStore(tab, pos);
    }

    public static int GetCurrencyOffset()
    {
        return s_instance.CurrencyOffset;
    }

    public static float GetUsdExchangeInverse()
    {
        return s_instance.UsdExchangeInverse;
    }

    /// <summary>
    /// Searches every tab's sprite list for a sprite whose name equals either the definition's id
    /// or its icon. The first match wins, and null means no sprite was found.
    /// </summary>
    public static Sprite GetSpriteForItemDefinition(StoreItemDefinition itemDefinition)
    {
        for (int i = 0; i < s_instance.m_tabs.Count; i++)
        {
            for (int j = 0; j < s_instance.m_tabs[i].itemSprites.Count; j++)
            {
                if (s_instance.m_tabs[i].itemSprites[j].name == itemDefinition.id || s_instance.m_tabs[i].itemSprites[j].name == itemDefinition.icon)
                {
                    return s_instance.m_tabs[i].itemSprites[j];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Builds the items for one tab. It filters DataStorage.StoreItems by tab, sorts them by their
    /// sort value, and instantiates the tab prefab for each item that passes the sprite and
    /// purchase-chain checks.
    /// </summary>
    private void SetupStore(string tab, float pos = 0f)
    {
        List<StoreItemDefinition> itemDefinitions = new List<StoreItemDefinition>();
        List<StoreItemDefinition> allItems = DataStorage.StoreItems;
        for (int i = 0; i < allItems.Count; i++)
        {
            if (allItems[i].tab == tab)
            {
                itemDefinitions.Add(allItems[i]);
            }
        }

        if (itemDefinitions.Count == 0)
        {
            DebugTool.LogError("Couldn't find any items for " + tab);
        }

        // The loop has no break, so if several tabs share a key, the last one wins.
        for (int i = 0; i < m_tabs.Count; i++)
        {
            if (m_tabs[i].key == tab)
            {
                m_currentTab = m_tabs[i];
            }
        }

        if (m_currentTab == null)
        {
            DebugTool.LogError("Couldn't find any tabs for " + tab);
            return;
        }

        itemDefinitions.Sort(delegate(StoreItemDefinition x, StoreItemDefinition y)
        {
            return x.sort.CompareTo(y.sort);
        });

        GameObject newGameObect = null;
        StoreItem newItem = null;
        for (int i = 0; i < itemDefinitions.Count; i++)
        {
            Sprite itemSprite = StoreMenu.GetSpriteForItemDefinition(itemDefinitions[i]);
            if (itemSprite == null)
            {
                DebugTool.LogError("Couldn't find sprite for item " + itemDefinitions[i].name);
                continue;
            }

            // Items in a purchase chain stay hidden until their prerequisite is owned.
            if (!string.IsNullOrEmpty(itemDefinitions[i].prereqPurchase))
            {
                InventoryItem inventoryItem = GameSave.GetInventoryItem(itemDefinitions[i].prereqPurchase);
                if (inventoryItem == null)
                {
                    continue;
                }
            }

            // An owned item is hidden when another item in the tab lists it as a prerequisite, so
            // only the next tier shows. Example: with A, and B that requires A, owning neither
            // shows A; owning A shows only B; owning both still shows only B.
            InventoryItem inventoryItem2 = GameSave.GetInventoryItem(itemDefinitions[i].id);
            if (inventoryItem2 != null)
            {
                bool hasNextItem = false;
                for (int j = 0; j < itemDefinitions.Count; j++)
                {
                    if (j == i)
                    {
                        continue;
                    }

                    if (itemDefinitions[j].prereqPurchase == itemDefinitions[i].id)
                    {
                        hasNextItem = true;
                        break;
                    }
                }

                if (hasNextItem)
                {
                    continue;
                }
            }

            newGameObect = Instantiate(m_currentTab.itemPrefab);
            newGameObect.transform.SetParent(m_currentTab.itemRoot, false);
            // i is the index in the sorted list and counts skipped items, so names such as
            // Item_supplies_003 can have gaps.
            newGameObect.transform.name = "Item_" + tab + "_" + i.ToString("D3");
            newItem = newGameObect.GetComponent<StoreItem>();
            newItem.Setup(itemDefinitions[i], itemSprite, this);
            m_itemsList.Add(newItem);
        }

        UIGridResizer gridResizer = m_currentTab.itemRoot.GetComponent<UIGridResizer>();
        if (gridResizer != null)
        {
            gridResizer.Resize(m_itemsList.Count);
        }

        // Forces layout now, so the grid holds the new items before LateUpdate applies the scroll
        // offset.
        Canvas.ForceUpdateCanvases();

        m_latePosSet = pos;
        EventManager.SupplyStore.OnItemSelected(null);
    }

    private void HandleCurrenciesResponse(int currencyOffset, float usdExchange, float usdExchangeInverse, string userCurrency)
    {
        EventManager.Store.StoreCurrenciesResponse -= HandleCurrenciesResponse;

        m_currencyOffset = currencyOffset;
        m_usdExchange = usdExchange;
        m_userCurrency = userCurrency;
        m_usdExchangeInverse = usdExchangeInverse;
    }

    private void HandleInventoryUpdated()
    {
        if (!IsOpened)
        {
            return;
        }

        // Keeps the current horizontal scroll position so the rebuilt tab reopens at the same
        // spot.
        float? pos = m_currentTab.itemRoot.localPosition.x;
        this.Hide();
        this.Show(new object[] { m_currentTab.key, pos });
    }

    private void LateUpdate()
    {
        // Runs after every Update, applies the offset stored by SetupStore once, then clears it.
        if (m_latePosSet != 0)
        {
            Vector3 pos = m_currentTab.itemRoot.localPosition;
            pos.x = m_latePosSet;
            m_currentTab.itemRoot.localPosition = pos;
            m_latePosSet = 0f;
        }
    }
}

/// <summary>
/// Inspector data for one tab. Its key matches StoreItemDefinition.tab, items are spawned from
/// itemPrefab under itemRoot, and GetSpriteForItemDefinition searches itemSprites.
/// </summary>
[System.Serializable]
public class StoreMenuTab
{
    public string key;
    public Toggle toggleButton;
    public GameObject itemPrefab;
    public Transform itemRoot;
    public List<Sprite> itemSprites;
}
