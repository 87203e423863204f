/*
 * Shows the special offer button with a countdown while a saved offer has time left. Once the
 * window reports zero seconds, it hides itself and clears the saved offer. Visibility is rechecked
 * when the game loads, when the offer opens, and from the countdown, which updates once per
 * second.
 */
using UnityEngine;
using UnityEngine.UI;
using PlayFab.Json;

public class SpecialOfferButton : MonoBehaviour
{
    [SerializeField] Text m_expiryText = null;

    float m_lastUpdatedTimeText = 0f;

	void Awake()
	{
        EventManager.Load.GameLoaded += HandleGameLoaded;
        EventManager.SpecialOffer.OpenSpecialOffer += HandleOpenSpecialOffer;
	}

    void OnDestroy()
    {
        EventManager.Load.GameLoaded -= HandleGameLoaded;
        EventManager.SpecialOffer.OpenSpecialOffer -= HandleOpenSpecialOffer;
    }
	
    public void SelectButton()
    {
        EventManager.SpecialOffer.OnOpenSpecialOffer();
    }

    void Update()
    {
        UpdateTimeRemaining();
    }

    void HandleGameLoaded()
    {
        UpdateAvailability();
    }

    void HandleOpenSpecialOffer()
    {
        UpdateAvailability();
    }

    void UpdateTimeRemaining()
    {
        if (Time.time - m_lastUpdatedTimeText >= 1f) {
            int seconds_remaining = SpecialOfferWindow.GetSecondsUntilExpired();
            m_expiryText.text = Utils.SecondsToString(seconds_remaining);
            m_lastUpdatedTimeText = Time.time;

            // At zero the countdown hides the button. Update stops running on an inactive object,
            // so the button can reappear only through the load or open events.
            if (seconds_remaining == 0) {
                UpdateAvailability();
            }
        }
    }

    void UpdateAvailability()
    {
        if (SpecialOfferWindow.GetSecondsUntilExpired() == 0) {
            GameSave.ClearSpecialOfferState();
            gameObject.SetActive(false);
        }
        else {
            gameObject.SetActive(true);
        }
    }
}
