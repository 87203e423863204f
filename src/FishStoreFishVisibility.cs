using UnityEngine;

/// <summary>
/// Activates and deactivates the fish of a store, depending on if it's for sale.
/// </summary>
public class FishStoreFishVisibility : MonoBehaviour {

	private void OnEnable() {
        EventManager.FishStore.FishSold += HandleFishSold;

        // Checked on enable too, since sales made while disabled raise no event here.
        UpdateAppearance();
    }

    private void OnDisable() {
        EventManager.FishStore.FishSold -= HandleFishSold;
    }

    /// <summary>
    /// Shows or hides this object on every sale; the fish argument is not needed because only the
    /// remaining count matters.
    /// </summary>
    private void HandleFishSold(FishStoreFish fish) {
        UpdateAppearance();
    }

    private void UpdateAppearance() {
        // Deactivating fires OnDisable, which unsubscribes, so once hidden this object no longer
        // reacts to later sales.
        gameObject.SetActive(FishStoreControl.Instance.GetNumFishForSale() > 0);
    }
}
