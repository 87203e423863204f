/*
 * Drives one tank button. It shows the tank number, a lock icon, and the fish count over capacity,
 * switches the view to its tank on click, and accepts dragged fish or decorations as a drop
 * target. Setup must run before any click or drop, since it caches the lock flag and the saved
 * TankData. Clicks are intercepted during the DragFishToSellTank tutorial step, and a locked
 * button opens the upgrades store instead. The selection indicator follows SwitchToTank events,
 * subscribed from Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class UITankWindowButton : MonoBehaviour, IPointerClickHandler, IDropHandler
{
    [SerializeField]
    private Text m_tankText;
    [SerializeField]
    private Image m_lockImage;
    [SerializeField]
    private Text m_tankCapacityText;
    [SerializeField]
    private GameObject m_selectedIndicator;

    private int m_tankIndex;
    bool m_bLocked;
    TankData m_tankData;

	public void Setup(int tankIndex)
    {
        m_tankIndex = tankIndex;
        // Checks GameControl.Instance for null so Setup can run before it exists; in that case no
        // tank is marked.
        m_selectedIndicator.SetActive(GameControl.Instance != null && m_tankIndex == GameControl.Instance.CurrentTankIndex);
        m_bLocked = ShouldBeLocked();
        m_tankData = GameSave.Tanks.GetObjects().Find(x => x.tankIndex == m_tankIndex);

        if (m_tankText != null)
        {
            // Shows the index plus one, so tank 0 reads as 1.
            m_tankText.text = (m_tankIndex + 1).ToString();
        }

        if (m_lockImage != null)
        {
            m_lockImage.gameObject.SetActive(m_bLocked);
        }

        if (m_bLocked)
        {
            // A locked tank shows no count.
            m_tankCapacityText.text = string.Empty;
            return;
        }

        List<FishData> dataList = GameSave.GetFishDataListForTankIndex(m_tankIndex);
        // Example: 4 saved fish and a first tankCapacity entry of 10 show "4/10"; the denominator
        // always comes from entry 0, whichever tank this is.
        m_tankCapacityText.text = dataList.Count + "/" + GameSettings.tankCapacity[0];
	}

    public void OnPointerClick(PointerEventData eventData)
    {
        if (GameSave.GetTutorialState(TutorialStepId.DragFishToSellTank) == TutorialStepData.TutorialState.Active)
        {
            EventManager.Game.OnTriggerReminder(ReminderId.DragFishToSellTank);
            return;
        }

        if (m_bLocked)
        {
            EventManager.SupplyStore.OnOpenSupplyStore("upgrades", "lockedTank");
            return;
        }

        EventManager.Game.OnSwitchToTank(m_tankIndex);
    }

    public void OnDrop(PointerEventData eventData)
    {
        // Ignores drops that are not part of a drag, and any drop on a locked tank.
        if (!eventData.dragging || m_bLocked)
        {
            return;
        }

        Fish fish = eventData.pointerDrag.GetComponent<Fish>();
        if (fish != null)
        {
            if (fish.TankIndex == m_tankIndex)
            {
                return;
            }


            List<FishData> fishInTarget = GameSave.GetFishDataListForTankIndex(m_tankIndex);
            int numFishInTarget = fishInTarget.Count;
            // During the WaitToSellFish tutorial step, a sales tank that already holds a fish
            // refuses another and shows an alert.
            if (m_tankIndex == -2 || m_tankIndex == -3)
            {
                if (GameSave.GetTutorialState(TutorialStepId.WaitToSellFish) == TutorialStepData.TutorialState.Active && numFishInTarget > 0)
                {
                    AlertPop.ShowAlert("notTooManyFishToSell", "TUTORIAL", "Let's stick to one fish for now!\nHead to your store below to start selling!", null, false, AlertType.NoScroll, 400);
                    return;
                }
            }

            // Uses the capacity from the cached TankData; a full tank does not return here, so the
            // drop falls through to the decoration check.
            if (numFishInTarget < m_tankData.capacity)
            {
                GameControl.Instance.CheckThenMoveFishToTank(fish.Id, fish.TankIndex, m_tankIndex);
                return;
            }
        }

        TankItemDecoration decoration = eventData.pointerDrag.GetComponent<TankItemDecoration>();
        if (decoration != null)
        {
            if (decoration.TankIndex == m_tankIndex)
            {
                return;
            }

            // First raises a tank tap with a zero position, which closes the panels that hide on a
            // tap, then moves the decoration.
            EventManager.Game.OnTankTapped(Vector3.zero);
            GameControl.Instance.MoveDecorationToTank(decoration.Id, decoration.TankIndex, m_tankIndex);
        }
    }

    void Start()
    {
        EventManager.Game.SwitchToTank += HandleSwitchToTank;
    }

    void OnDestroy()
    {
        EventManager.Game.SwitchToTank -= HandleSwitchToTank;
    }

    private void HandleSwitchToTank(int tankIndex)
    {
        m_selectedIndicator.SetActive(m_tankIndex == tankIndex);
    }

    /// <summary>
    /// Tanks 0 and -2 are never locked; tanks 1, 2 and -3 unlock once their upgrade item is
    /// acquired; any other index is locked.
    /// </summary>
    private bool ShouldBeLocked()
    {
        if (m_tankIndex == 0)
        {
            return false;
        }
        else if (m_tankIndex == 1 && GameSave.IsInventoryItemAcquired("upgrade_tank upgrade1"))
        {
            return false;
        }
        else if (m_tankIndex == 2 && GameSave.IsInventoryItemAcquired("upgrade_tank upgrade2"))
        {
            return false;
        }
        else if (m_tankIndex == -2)
        {
            return false;
        }
        else if (m_tankIndex == -3 && GameSave.IsInventoryItemAcquired("upgrade_sellingtank"))
        {
            return false;
        }

        return true;
    }
}
