/*
 * Labels a button with its price and tints its Image by whether the saved balance covers the
 * discounted cost, retinting as CurrencyUpdated reports new balances for its currency. Clicks
 * reach HandleButton, which raises m_onSuccess when no currency is set and m_onButtonClicked
 * otherwise.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Used to test currency amounts with a button on an event.
/// </summary>
[ExecuteInEditMode]
public class CurrencySpendButton : MonoBehaviour
{
    [SerializeField]
    private Text m_text;
    [SerializeField]
    private Color m_canSpend = Color.green;
    [SerializeField]
    private Color m_cantSpend = Color.red;

    public string m_currency = string.Empty;
    public int m_cost;
    public string m_reason = string.Empty;
    public int m_currencyOffset = 1;
    public string m_userCurrency = string.Empty;

    public string m_id = string.Empty;

    public UnityEvent m_onSuccess;
    public UnityEvent m_onFailure;
    public UnityEvent m_onDelayed;

    public UnityEvent m_onButtonClicked;

    public string m_realMoneyCost = string.Empty;

    private Button m_button;
    private Image m_image;
    /// <summary>
    /// Keeps the click listener from being added twice across enable cycles; OnDisable clears it
    /// together with the listener.
    /// </summary>
    private bool m_assigned = false;

    public Button GetButton
    {
        get
        {
            return m_button;
        }
    }

    public int Cost
    {
        get
        {
            // Price after any discount GameSave holds for m_id; labels and affordability checks
            // use this, while the real-money label uses the raw m_cost.
            return GameSave.CalculateDiscount(m_id, m_cost);
        }
    }

    public void OnEnable()
    {
        if (m_button == null)
        {
            m_button = this.transform.GetComponent<Button>();
        }
        if (m_image == null)
        {
            m_image = this.transform.GetComponent<Image>();
        }

        if (m_button != null && !m_assigned)
        {
            m_assigned = true;
            m_button.onClick.AddListener(HandleButton);
        }

        if (m_text != null)
        {
            // The "RM" currency shows the fixed price string when one is set, otherwise m_cost
            // divided by m_currencyOffset with two decimals, so 199 with an offset of 100 shows
            // 1.99.
            if (m_currency == "RM")
            {
                if (!string.IsNullOrEmpty(m_realMoneyCost))
                {
                    m_text.text = m_realMoneyCost;
                }
                else
                {
                    m_text.text = ((float)m_cost / (float)m_currencyOffset).ToString("F2");
                }
            }
            else
            {
                // A discounted cost of zero or less reads "FREE!".
                m_text.text = (Cost > 0) ? Utils.NumberFormat(Cost) : "FREE!";
            }
        }

        if (m_currency == "RM")
        {
            // Real-money items are always tinted as affordable; no balance is checked for them.
            m_image.color = m_canSpend;
        }
        else if (Cost <= GameSave.GetCurrency(m_currency))
        {
            m_image.color = m_canSpend;
        }
        else
        {
            m_image.color = m_cantSpend;
        }

        // This subscribes on every enable and unsubscribes in OnDisable, so toggling the
        // object keeps a single handler.
        EventManager.System.CurrencyUpdated += HandleCurrencyUpdated;
    }

    private void OnDisable()
    {
        if (m_button != null && m_assigned)
        {
            m_assigned = false;
            m_button.onClick.RemoveListener(HandleButton);
        }

        EventManager.System.CurrencyUpdated -= HandleCurrencyUpdated;
    }

    private void OnDestroy()
    {
        m_onSuccess.RemoveAllListeners();

        EventManager.System.CurrencyUpdated -= HandleCurrencyUpdated;
    }

    private void HandleCurrencyUpdated(string currency, int amount)
    {
        if (m_image != null)
        {
            if (currency == m_currency)
            {
                // amount is the new balance of the updated currency; updates for other currencies
                // leave the tint unchanged.
                if (Cost <= amount)
                {
                    m_image.color = m_canSpend;
                }
                else
                {
                    m_image.color = m_cantSpend;
                }
            }
        }
    }

    public void HandleButton()
    {
        if (string.IsNullOrEmpty(m_currency))
        {
            if (m_onSuccess != null) m_onSuccess.Invoke();
        }
        else
        {
            if(m_onButtonClicked != null) m_onButtonClicked.Invoke();
        }
    }
}
