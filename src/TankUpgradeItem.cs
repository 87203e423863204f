/*
 * Shows a tank upgrade's visual only while the player owns the matching inventory item. The
 * serialized upgrade type maps to an item id. Visibility is rechecked at Start and on every cloud
 * inventory update.
 */
using UnityEngine;

public class TankUpgradeItem : MonoBehaviour
{
    public enum UpgradeType
    {
        AutoFeeder,
        PowerFilter,
        TemperatureRegulator,
        AerationSystem,
        CleaningSnail,
        GoldenSeahorse,
        PlantOfCuring,
        PlantOfEggFertility,
        PlantOfFertility,
        PlantOfNutrition,
    }

    [SerializeField]
    UpgradeType m_itemType = UpgradeType.AutoFeeder;

	void Start()
	{
        UpdateVisibility();

        // Start runs only if the object begins active. Once subscribed, the handler keeps working
        // while the object is hidden, so acquiring the item can reveal it.
        EventManager.Cloud.InventoryUpdated += HandleInventoryUpdated;
	}

	void OnDestroy()
	{
        EventManager.Cloud.InventoryUpdated -= HandleInventoryUpdated;
	}

    void HandleInventoryUpdated()
    {
        UpdateVisibility();
    }

    void UpdateVisibility()
    {
        string item_id = GetItemIdForType(m_itemType);
        // A type with no mapped id leaves the current visibility unchanged.
        if (string.IsNullOrEmpty(item_id)) {
            return;
        }

        gameObject.SetActive(GameSave.IsInventoryItemAcquired(item_id));
    }

    /// <summary>
    /// Each id must match the inventory item id exactly, spaces included.
    /// </summary>
    static string GetItemIdForType(UpgradeType type)
    {
        switch (type)
        {
            case UpgradeType.AutoFeeder: return "upgrade_auto feeder";
            case UpgradeType.PowerFilter: return "upgrade_power filter";
            case UpgradeType.TemperatureRegulator: return "upgrade_temperature regulator";
            case UpgradeType.AerationSystem: return "upgrade_aeration system";
            case UpgradeType.CleaningSnail: return "upgrade_cleaningsnail";
            case UpgradeType.GoldenSeahorse: return "upgrade_golden seahorse";
            case UpgradeType.PlantOfCuring: return "upgrade_plant of curing";
            case UpgradeType.PlantOfEggFertility: return "upgrade_plant of egg fertility";
            case UpgradeType.PlantOfFertility: return "upgrade_plant of fertility";
            case UpgradeType.PlantOfNutrition: return "upgrade_plant of nutrition";
        }

        return string.Empty;
    }
}
