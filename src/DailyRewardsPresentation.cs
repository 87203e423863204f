/*
 * Display is the static entry point and reaches the one popup through s_instance, which Awake
 * sets. Show fills the image and texts from the prize and makes the popup visible. SelectClose and
 * the back button hide it again.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup that shows what a prize just gave: the coin or gem sprite and amount for a currency prize,
/// the store item's sprite and name for an item prize.
/// </summary>
public class DailyRewardsPresentation : MonoBehaviour
{
    [SerializeField] private Image m_prizeImage;
    [SerializeField] private Text m_prizeText;
    [SerializeField] private Text m_amountText;
    [SerializeField] private Sprite m_coinSprite;
    [SerializeField] private Sprite m_gemSprite;

    /// <summary>
    /// Awake only runs on an object that starts active. A popup that starts disabled in the scene
    /// never registers here, and Display then does nothing.
    /// </summary>
    private static DailyRewardsPresentation s_instance;

    public static void Display(DailyRewardsPrizeConfig prizeConfig)
    {
        // With no popup in the scene, the prize is still granted; it just isn't shown.
        if (s_instance == null)
            return;

        s_instance.Show(prizeConfig);
    }

    public void SelectClose()
    {
        SoundController.Play("SFX_TapButton1");
        gameObject.SetActive(false);
        GameSystem.RemoveBackButtonListener(gameObject);
    }

    void Awake()
    {
        s_instance = this;

        // Hide ourself on launch
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        // Leaves s_instance alone when a newer popup has already replaced this one.
        if (s_instance == this)
            s_instance = null;
    }

    void BackButtonPressed()
    {
        SelectClose();
    }

    void Show(DailyRewardsPrizeConfig prizeConfig)
    {
        m_prizeImage.preserveAspect = true;
        // Only the first currency is shown, and it takes precedence over items. Any code other
        // than "CN" gets the gem sprite and text.
        if (prizeConfig.CurrencyPrizes.Count > 0)
        {
            DailyRewardsCurrencyPrizeDef currencyPrize = prizeConfig.CurrencyPrizes[0];
            m_prizeImage.sprite = (currencyPrize.Currency == "CN") ? m_coinSprite : m_gemSprite;
            m_prizeText.text = (currencyPrize.Currency == "CN") ? "Coins" : "Gems";
            m_amountText.text = currencyPrize.Amount.ToString();
        }
        else if (prizeConfig.ItemPrizes.Count > 0)
        {
            DailyRewardsItemPrizeDef itemPrize = prizeConfig.ItemPrizes[0];
            StoreItemDefinition storeItem = DataStorage.GetStoreItem(itemPrize.ItemId);
            if (storeItem != null)
            {
                // The sprite is only set when the store item is found. Otherwise the image keeps
                // whatever it showed last.
                m_prizeImage.sprite = StoreMenu.GetSpriteForItemDefinition(storeItem);
                m_prizeText.text = storeItem.name;
            }
            else
            {
                DebugTool.LogError("Could not find storeItem for: " + itemPrize.ItemId);
                // Falls back to the raw item id so the popup still says something.
                m_prizeText.text = itemPrize.ItemId;
            }
            // Only items get the "x" prefix, so an item amount of 3 reads "x3", while 50 coins
            // reads "50".
            m_amountText.text = "x" + itemPrize.Amount;
        }

        // Already up (e.g. two prizes in a row): just refresh the content
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            // Registering only on the hidden-to-visible step keeps the listener from being added
            // twice.
            GameSystem.AddBackButtonListener(gameObject);
        }
    }
}
