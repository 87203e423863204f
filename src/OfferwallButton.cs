/*
 * Shows or hides the offerwall button. The offerwall setting at 0 always hides it; otherwise it
 * follows the controller's readiness. The check runs on enable and whenever the supply store opens
 * on its "bank" tab.
 */
using UnityEngine;

public class OfferwallButton : MonoBehaviour {
	public void ButtonSelected ()
	{
		AnalyticSystem.ReportEvent ("FT2.ACTION.SELECT_OFFERWALL");
		OfferwallController.Instance.Show();
	}

    void Awake()
    {
        // Subscribing in Awake rather than OnEnable keeps the handler running while the object is
        // inactive, so it can reactivate itself.
        EventManager.SupplyStore.OpenSupplyStore += HandleOpenSupplyStore;
    }

    void OnDestroy()
    {
        EventManager.SupplyStore.OpenSupplyStore -= HandleOpenSupplyStore;
    }

    void OnEnable()
    {
        UpdateAvailablity();
    }

    void HandleOpenSupplyStore(string tab, string source)
    {
        if(tab != "bank")
        {
            return;
        }
        UpdateAvailablity();
    }

    void UpdateAvailablity()
    {
        if (GameSettings.offerwallEnabled == 0) {
            Debug.Log ("OfferwallButton: I don't think Playfab wants me to show");
            gameObject.SetActive(false);
        }
        else if(OfferwallController.Instance)
        {
            Debug.Log("OfferwallButton: IsOfferwallReady: "+OfferwallController.Instance.IsOfferwallReady);
            gameObject.SetActive(OfferwallController.Instance.IsOfferwallReady);
        }
    }
}
