/*
 * Confirmation popup for buying one store item. Show fills the name, description, discounted
 * price, currency icon and sprite from a StoreItemDefinition and registers for the back button;
 * SelectPurchase and SelectCancel close it. Awake publishes the instance and Start deactivates the
 * object, so the popup begins closed.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class RepairAttractionPopup : MonoBehaviour
{
    [SerializeField] Text m_attractionNameText = null;
    [SerializeField] Text m_attractionDescriptionText = null;
    [SerializeField] Image m_attractionImage;
    [SerializeField] Text m_attractionCostText = null;
    [SerializeField] GameObject m_coinImage = null;
    [SerializeField] GameObject m_gemImage = null;
    private static RepairAttractionPopup s_instance = null;
    private StoreItemDefinition m_itemDefinition;

    public static RepairAttractionPopup Instance { get { return s_instance; } }

    public bool IsShowing { get; private set; }

    public void SelectPurchase()
    {
        // Compares the balance with the discounted price that Show displays. When the player is
        // short, only an analytics event fires for coins (CN) or gems (GM); otherwise the purchase
        // event is raised. The popup hides in both cases.
        int user_cash = GameSave.GetCurrency(m_itemDefinition.currency);
        if (user_cash < GameSave.CalculateDiscount(m_itemDefinition.id, m_itemDefinition.cost))
        {
            if (m_itemDefinition.currency == "CN")
            {
                AnalyticSystem.ReportEvent("FT2.ECONOMY.INSUFFICIENT_COINS");
            }
            else if (m_itemDefinition.currency == "GM")
            {
                AnalyticSystem.ReportEvent("FT2.ECONOMY.INSUFFICIENT_GEMS");
            }
        }
        else
        {
            EventManager.Cloud.OnPurchaseItem(m_itemDefinition);
        }
        Hide(); 
    }

    public void SelectCancel()
    {
        Hide();
    }

    public void Show(StoreItemDefinition itemDefinition)
    {
        m_itemDefinition = itemDefinition;
        IsShowing = true;
        gameObject.SetActive(true);
        m_attractionNameText.text = m_itemDefinition.name;
        m_attractionDescriptionText.text = m_itemDefinition.description;
        int discountedPrice = GameSave.CalculateDiscount(m_itemDefinition.id, m_itemDefinition.cost);
        m_attractionCostText.text = Utils.NumberFormat(discountedPrice);
        m_coinImage.SetActive(m_itemDefinition.currency == "CN");
        m_gemImage.SetActive(m_itemDefinition.currency == "GM");

        // When no sprite is found, the image keeps the sprite it last had.
        Sprite sprite = StoreMenu.GetSpriteForItemDefinition(itemDefinition);
        if (sprite != null) {
            m_attractionImage.sprite = sprite;
            // SetNativeSize sizes the image to the sprite's pixels, and the 1.3 scale then
            // enlarges it equally in x and y.
            m_attractionImage.SetNativeSize();
            m_attractionImage.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
        }
        SoundController.Play("SFX_BubbleReveal");
        GameSystem.AddBackButtonListener(gameObject);
    }

    void Awake()
    {
        s_instance = this;
    }

    void Start()
    {
        IsShowing = false;
        gameObject.SetActive(false);
    }

    private void Hide()
    {
        gameObject.SetActive(false);
        IsShowing = false;
        GameSystem.RemoveBackButtonListener(gameObject);
    }

    private void BackButtonPressed() {
        SelectCancel();
    }
}
