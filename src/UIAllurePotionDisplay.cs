/*
 * Shows a countdown for the allure potion in a tank and hides itself when there is none,
 * rechecking the save data at start and whenever a potion is used.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIAllurePotionDisplay : MonoBehaviour
{
    [SerializeField]
    private Text m_timerText;

    private TankItemSave m_allureItemData;
    private bool m_bVisible;

    private void Start()
    {
        EventManager.Game.AllurePotionUsed += HandleAllurePotionUsed;
        EventManager.Game.TankItemRemoved += HandleTankItemRemoved;

        m_allureItemData = GetAllureItem();
        if (m_allureItemData != null)
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

    private void OnDestroy()
    {
        EventManager.Game.AllurePotionUsed -= HandleAllurePotionUsed;
        EventManager.Game.TankItemRemoved -= HandleTankItemRemoved;
    }

    /// <summary>
    /// tankIndex is ignored; the save data is searched again regardless of tank.
    /// </summary>
    private void HandleAllurePotionUsed(int tankIndex)
    {
        m_allureItemData = GetAllureItem();
        if (m_allureItemData != null)
        {
            Show();
        }
    }

    private void HandleTankItemRemoved(TankItem item)
    {
        if (item.ObjectType != "supplies_allurepotion")
        {
            return;
        }

        m_allureItemData = null;
        Hide();
    }

    private void Update()
    {
        if (!m_bVisible || m_allureItemData == null)
        {
            return;
        }

        TimeSpan timeSince = GameSystem.GetCurrentServerDateTime() - m_allureItemData.timePlacedInTank;
        // Remaining seconds are the lifetime minus time since placement, by server time:
        // secondsToLive 600 placed 150 s ago gives 450. Not clamped, so it goes negative after
        // expiry until a removal event hides it.
        int timeRemaining = (int)(m_allureItemData.secondsToLive - timeSince.TotalSeconds);
        m_timerText.text = Utils.SecondsToMinutesString(timeRemaining);
    }

    private void Show()
    {
        gameObject.SetActive(true);
        m_bVisible = true;
    }

    private void Hide()
    {
        // Deactivating also stops Update; handlers stay subscribed until OnDestroy, so a later
        // potion use can show it again.
        gameObject.SetActive(false);
        m_bVisible = false;
    }

    private static TankItemSave GetAllureItem()
    {
        return GameSave.GetTankItemData("supplies_allurepotion", -1);
    }
}
