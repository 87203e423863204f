/*
 * Shows the purchase popup for the offer saved in GameSave.SpecialOffer and computes how long that
 * offer has left. Open and close requests arrive as events. Show fills the labels from the store
 * definition and plays a scale-in animation, and Hide deactivates the object. A purchase
 * temporarily subscribes to the cloud purchase and server-error events. Whichever fires first
 * removes both handlers and clears the pending flag, and a success also clears the saved offer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class SpecialOfferWindow : MonoBehaviour
{
    [SerializeField] Image m_blanketImage = null;
    [SerializeField] Transform m_windowRoot = null;
    [SerializeField] Text m_itemDescriptionText = null;
    [SerializeField] Text m_oldCostText = null;
    [SerializeField] Text m_costText = null;
    [SerializeField] Text m_gemAmountText = null;
    [SerializeField] Text m_coinAmountText = null;
    [SerializeField] Text m_formulasText = null;
    [SerializeField] Text m_expiryText = null;

    /// <summary>
    /// Guards Show so a repeated open request does not restart the animation or add a second
    /// back-button listener.
    /// </summary>
    bool m_bShowing = false;
    float m_lastUpdatedTimeText = 0f;
    /// <summary>
    /// True between a buy request and its success or error reply; it blocks duplicate purchases.
    /// </summary>
    bool m_bPurchasePending = false;
    StoreItemDefinition m_specialOfferStoreItem = null;

    public static int GetSecondsUntilExpired()
    {
        // Having no saved offer counts as expired.
        if (String.IsNullOrEmpty(GameSave.SpecialOffer.Sku)) {
            return 0;
        }

        // Duration is in hours. An offer started 10 hours ago with Duration 24 ends in 14 hours,
        // so 50400 is returned.
        DateTime time_ends = GameSave.SpecialOffer.TimeStarted.AddHours(GameSave.SpecialOffer.Duration);

        TimeSpan remaining_time = time_ends - GameSystem.GetCurrentServerDateTime();
        int seconds = (int)remaining_time.TotalSeconds;
        // A past end time is clamped to 0, so callers treat 0 as expired.
        return seconds >= 0 ? seconds : 0;
    }

    public void SelectClose()
    {
        EventManager.SpecialOffer.OnCloseSpecialOffer();
    }

    public void SelectBuyNow()
    {
        if (m_bPurchasePending) {
            return;
        }

        m_bPurchasePending = true;
        // Handlers are attached before the purchase starts, so the reply is observed even if it
        // arrives at once.
        EventManager.Cloud.ItemsPurchased += HandleItemsPurchased;
        EventManager.Cloud.GameServerError += HandleGameServerError;
        EventManager.InAppPurchase.OnPurchase(m_specialOfferStoreItem.id);
    }

    void Awake()
    {
        // Subscriptions made here stay active while the object is hidden, which is how an open
        // event can show it.
        gameObject.SetActive(false);
        EventManager.Load.GameLoaded += HandleGameLoaded;
        EventManager.SpecialOffer.OpenSpecialOffer += HandleOpenSpecialOffer;
        EventManager.SpecialOffer.CloseSpecialOffer += HandleCloseSpecialOffer;
    }

    void OnDestroy()
    {
        EventManager.Load.GameLoaded -= HandleGameLoaded;
        EventManager.SpecialOffer.OpenSpecialOffer -= HandleOpenSpecialOffer;
        EventManager.SpecialOffer.CloseSpecialOffer -= HandleCloseSpecialOffer;
        // Also removes the purchase handlers in case the window is destroyed while a purchase is
        // pending.
        EventManager.Cloud.ItemsPurchased -= HandleItemsPurchased;
        EventManager.Cloud.GameServerError -= HandleGameServerError;
    }

    void Update()
    {
        UpdateTimeRemaining();
    }
	
    void HandleGameLoaded()
    {
    }

    void HandleOpenSpecialOffer()
    {
        Show();
    }

    void HandleCloseSpecialOffer()
    {
        Hide();
    }

    void HandleItemsPurchased(List<InventoryItem> itemsPurchased)
    {
        Hide();
        GameSave.ClearSpecialOfferState();

        EventManager.Cloud.ItemsPurchased -= HandleItemsPurchased;
        EventManager.Cloud.GameServerError -= HandleGameServerError;
        m_bPurchasePending = false;
    }

    void HandleGameServerError(string error, string message, string object_string)
    {
        EventManager.Cloud.ItemsPurchased -= HandleItemsPurchased;
        EventManager.Cloud.GameServerError -= HandleGameServerError;
        m_bPurchasePending = false;
    }

    void Show()
    {
        if (m_bShowing) {
            return;
        }

        m_bShowing = true;
        gameObject.SetActive(true);
        SoundController.Play("SFX_TapButton1");
        UpdateContents();
        StartCoroutine(_Showing());
        GameSystem.AddBackButtonListener(gameObject);
    }

    void Hide()
    {
        m_bShowing = false;
        gameObject.SetActive(false);
        GameSystem.RemoveBackButtonListener(gameObject);
    }

    void BackButtonPressed()
    {
        // Sends the back button through the same close event as the close button.
        SelectClose();
    }

    IEnumerator _Showing()
    {
        float t = 0f;
        float start_time = Time.time;
        const float TIME = 0.4f;

        Vector3 scale = Vector3.zero;

        while (t < 1f) {
            // t runs from 0 to 1 over 0.4 seconds. At 0.2 seconds t is 0.5, which gives a blanket
            // alpha of 0.4.
            t = ((Time.time - start_time) / TIME);
            if (t > 1f) { t = 1f; }

            // Lerp the blanket fade
            m_blanketImage.color = new Color(0f, 0f, 0f, t * 0.8f);

            // Use berp to lerp the scale
            scale.x = scale.y = Mathfx.Berp(0f, 1f, t);
            scale.z = 1f;
            m_windowRoot.localScale = scale;

            yield return 0;
        }

        m_blanketImage.color = new Color(0f, 0f, 0f, 0.8f);
        m_windowRoot.localScale = Vector3.one;
    }

    void UpdateContents()
    {
        SpecialOfferData data = GameSave.SpecialOffer;
        m_specialOfferStoreItem = DataStorage.GetStoreItem(data.Sku);
        if (m_specialOfferStoreItem != null) {
            m_itemDescriptionText.text = m_specialOfferStoreItem.description;
            m_costText.text = m_specialOfferStoreItem.GetCostString();
            // A missing reward key shows as 0; an offer that grants only coins reads 0 GEMS.
            m_gemAmountText.text = (m_specialOfferStoreItem.rewards.ContainsKey("GM") ? m_specialOfferStoreItem.rewards["GM"].ToString() : "0") + " GEMS";
            m_coinAmountText.text = (m_specialOfferStoreItem.rewards.ContainsKey("CN") ? m_specialOfferStoreItem.rewards["CN"].ToString() : "0") + " COINS";
            m_formulasText.text = m_specialOfferStoreItem.specialOfferFormulasText;

            // The crossed-out old price comes from a separate full-price store item. Without one,
            // the label is blank.
            StoreItemDefinition full_price_item = DataStorage.GetStoreItem(m_specialOfferStoreItem.specialOfferFullpriceSku);
            if (full_price_item != null) {
                m_oldCostText.text = full_price_item.GetCostString();

            }
            else {
                m_oldCostText.text = String.Empty;
            }
        }
        else {
            // An unknown SKU clears every label so that no text from an earlier offer remains.
            m_itemDescriptionText.text = String.Empty;
            m_oldCostText.text = String.Empty;
            m_costText.text = String.Empty;
            m_gemAmountText.text = String.Empty;
            m_coinAmountText.text = String.Empty;
            m_formulasText.text = String.Empty;
        }

        // Refreshes the timer as well, but the one-second throttle skips this if the timer was
        // updated within the last second.
        UpdateTimeRemaining();
    }

    void UpdateTimeRemaining()
    {
        // Updates at most once per second, since the label shows whole seconds.
        if (Time.time - m_lastUpdatedTimeText >= 1f) {
            int seconds_remaining = GetSecondsUntilExpired();
            m_expiryText.text = Utils.SecondsToString(seconds_remaining);
            m_lastUpdatedTimeText = Time.time;
        }
    }
}
