/*
 * Slides an inventory panel between a closed position and a point 765 local units below it, and
 * rebuilds its item list from GameSave.Inventory. A four-state machine (Closed, Opening, Open,
 * Closing) decides what the inventory button does. The OpenInventory and CloseInventory events
 * reuse that toggle only when it would move the panel the way they ask. Each move runs as one
 * coroutine tracked in m_moveCoroutine, and that coroutine is stopped before a reversal starts.
 * Items are rebuilt when the panel opens from Closed and whenever the cloud inventory changes,
 * with food first and active tutorial items pulled forward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIInventoryWindow : MonoBehaviour
{
    [SerializeField]
    private Transform m_inventoryItemsRoot;
    [SerializeField]
    private GameObject m_inventoryItemPrefab;
    [SerializeField]
    private Transform m_rootWhileDragging;

    private enum MoveState
    {
        Closed,
        Opening,
        Open,
        Closing
    }
    /// <summary>
    /// Opening and Closing mean a move coroutine is running; Open and Closed are set only when that
    /// coroutine finishes.
    /// </summary>
    private MoveState m_state;

    private Vector3 m_openPosition;
    private Vector3 m_closedPosition;

    private UIGridResizer m_gridResizer;

    private Coroutine m_moveCoroutine;


    /// <summary>
    /// Counts Opening as open, so callers see where the panel is heading, not where it currently
    /// sits.
    /// </summary>
    public bool IsOpen
    {
        get
        {
            return (m_state == MoveState.Open || m_state == MoveState.Opening);
        }
    }


    void Awake()
    {
        m_state = MoveState.Closed;
        // The panel's position at Awake is taken as closed, so it must start there in the scene.
        m_closedPosition = transform.localPosition;
        m_openPosition = m_closedPosition + (Vector3.down * 765f);

        m_gridResizer = m_inventoryItemsRoot.GetComponent<UIGridResizer>();
    }


    void OnEnable()
    {
        EventManager.Game.InventoryButtonPressed += HandleInventoryButtonPressed;
        EventManager.Game.OpenInventory += HandleOpenInventory;
        EventManager.Game.CloseInventory += HandleCloseInventory;

        EventManager.Cloud.InventoryUpdated += HandleInventoryUpdated;
    }

    void OnDisable()
    {
        EventManager.Game.InventoryButtonPressed -= HandleInventoryButtonPressed;
        EventManager.Game.OpenInventory -= HandleOpenInventory;
        EventManager.Game.CloseInventory -= HandleCloseInventory;

        EventManager.Cloud.InventoryUpdated -= HandleInventoryUpdated;
    }

    private void HandleInventoryButtonPressed()
    {
        switch (m_state)
        {
            case MoveState.Closed:
                // Rebuilds before sliding so the list is current when it comes into view;
                // reopening from Closing skips the rebuild.
                RefreshInventoryItems();

                m_state = MoveState.Opening;
                m_moveCoroutine = StartCoroutine(_Open());
                break;
            // Reversing mid-move stops the running coroutine first so two never write the position
            // at once; the new one starts from wherever the panel stopped.
            case MoveState.Opening:
                if (m_moveCoroutine != null)
                {
                    StopCoroutine(m_moveCoroutine);
                }
                m_state = MoveState.Closing;
                m_moveCoroutine = StartCoroutine(_Close());
                break;
            // No stop is needed here, because the state only becomes Open after the opening
            // coroutine has ended.
            case MoveState.Open:
                m_state = MoveState.Closing;
                m_moveCoroutine = StartCoroutine(_Close());
                break;
            case MoveState.Closing:
                if (m_moveCoroutine != null)
                {
                    StopCoroutine(m_moveCoroutine);
                }
                m_state = MoveState.Opening;
                m_moveCoroutine = StartCoroutine(_Open());
                break;
        }
    }

    private void HandleOpenInventory()
    {
        // Calls the toggle only when it would open the panel, so a redundant event never closes
        // it.
        if (m_state == MoveState.Closed || m_state == MoveState.Closing)
        {
            HandleInventoryButtonPressed();
        }
    }

    private void HandleCloseInventory()
    {
        if (m_state == MoveState.Open || m_state == MoveState.Opening)
        {
            HandleInventoryButtonPressed();
        }
    }

    private void HandleInventoryUpdated()
    {
        RefreshInventoryItems();
    }

    private IEnumerator _Open()
    {
        // Starts from the current position, so a reversal still takes the full 0.35 s over a
        // shorter distance. Example: 0.175 s after start, t is 0.5 and the panel is halfway.
        Vector3 startPos = this.transform.localPosition;
        float startTime = Time.time;
        float t = 0;
        while (t < 1)
        {
            t = (Time.time - startTime) / 0.35f;
            if (t >= 1)
            {
                t = 1;
            }
            this.transform.localPosition = Vector3.Lerp(startPos, m_openPosition, t);
            yield return 0;
        }
        // Snaps to the exact target and only then sets the state that HandleInventoryButtonPressed
        // reads.
        this.transform.localPosition = m_openPosition;
        m_state = MoveState.Open;
    }

    private IEnumerator _Close()
    {
        Vector3 startPos = this.transform.localPosition;
        float startTime = Time.time;
        float t = 0;
        while (t < 1)
        {
            t = (Time.time - startTime) / 0.35f;
            if (t >= 1)
            {
                t = 1;
            }
            this.transform.localPosition = Vector3.Lerp(startPos, m_closedPosition, t);
            yield return 0;
        }
        this.transform.localPosition = m_closedPosition;
        m_state = MoveState.Closed;
    }

    private void RefreshInventoryItems()
    {
        // Destroy takes effect at the end of the frame, so childCount stays fixed while this loop
        // runs.
        for (int i = 0; i < m_inventoryItemsRoot.childCount; i++)
        {
            Destroy(m_inventoryItemsRoot.GetChild(i).gameObject);
        }

        for (int i = 0; i < m_rootWhileDragging.childCount; i++)
        {
            Destroy(m_rootWhileDragging.GetChild(i).gameObject);
        }

        // Works on a new list so the removals below change only this copy.
        List<InventoryItem> inventoryItemsToShow = new List<InventoryItem>(GameSave.Inventory);

        List<InventoryItem> sortedInventoryItempToShow = new List<InventoryItem>();

        // Resulting order: food, then common eggs if the PlaceEggs step is active, then growth
        // hormone if UseGrowthHormone is active, then all other items in saved order. Only the
        // first match of each id is moved forward.
        int foodIndex = inventoryItemsToShow.FindIndex(x => x.ItemId == "food");
        if (foodIndex > -1)
        {
            sortedInventoryItempToShow.Add(inventoryItemsToShow[foodIndex]);
            inventoryItemsToShow.RemoveAt(foodIndex);
        }

        // check and see if inventory has eggs or growth hormone, if so, add to top of inventory when needed
        if (GameSave.GetTutorialState(TutorialStepId.PlaceEggs) == TutorialStepData.TutorialState.Active)
        {
            int eggIndex = inventoryItemsToShow.FindIndex(x => x.ItemId == "supplies_eggs_common");
            if (eggIndex > -1)
            {
                sortedInventoryItempToShow.Add(inventoryItemsToShow[eggIndex]);
                inventoryItemsToShow.RemoveAt(eggIndex);
            }
        }

        if (GameSave.GetTutorialState(TutorialStepId.UseGrowthHormone) == TutorialStepData.TutorialState.Active)
        {
            int hormoneIndex = inventoryItemsToShow.FindIndex(x => x.ItemId == "supplies_growthhormone");
            if (hormoneIndex > -1)
            {
                sortedInventoryItempToShow.Add(inventoryItemsToShow[hormoneIndex]);
                inventoryItemsToShow.RemoveAt(hormoneIndex);
            }
        }

        sortedInventoryItempToShow.AddRange(inventoryItemsToShow);

        int validItemCount = 0;
        foreach (InventoryItem item in sortedInventoryItempToShow)
        {
            // Used-up items are hidden, except food, which stays even at zero uses; the number
            // shown sets the grid size.
            if (item.RemainingUses > 0 || item.ItemId == "food")
            {
                SpawnInventoryItem(item);
                ++validItemCount;
            }
        }

        m_gridResizer.Resize(validItemCount);
    }

    private void SpawnInventoryItem(InventoryItem item)
    {
        // Parented after Instantiate and reset to the local origin; layout is left to the root and
        // its grid resizer.
        GameObject spawnedItem = Instantiate(m_inventoryItemPrefab);
        spawnedItem.transform.SetParent(m_inventoryItemsRoot);
        spawnedItem.transform.localPosition = Vector3.zero;
        UIInventoryItem uiItem = spawnedItem.GetComponent<UIInventoryItem>();
        uiItem.Setup(item, m_rootWhileDragging);
    }
    
}
