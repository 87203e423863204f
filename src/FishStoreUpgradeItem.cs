/*
 * Shows or hides its object depending on whether the inventory item mapped from its upgrade type
 * has been acquired. The check runs at Start and again on every cloud inventory update. By default
 * the object disappears once the item is bought; with the flag cleared it appears only once
 * bought.
 */
using UnityEngine;

public class FishStoreUpgradeItem : MonoBehaviour
{
    /// <summary> The specific upgrade that this object is displaying. </summary>
    [SerializeField]
    private UpgradeType m_itemType = UpgradeType.Fountain;
    
    /// <summary> Set to false to only display if the item is owned, instead of hiding when it's owned. </summary>
    [SerializeField]
    private bool m_bHideWhenPurchased = true;
    
    public enum UpgradeType
    {
        Fountain,
        StoreUpgrade,
        TankUpgrade1,
        TankUpgrade2,
        TemperatureRegulator,
        AerationSystem,
        PowerFilter,
        AutoFeeder
    }
    
    private void Start()
    {
        UpdateVisibility();
        EventManager.Cloud.InventoryUpdated += HandleInventoryUpdated;
    }
    
    /// <summary>
    /// Unsubscribing in OnDestroy rather than OnDisable keeps the handler alive while
    /// UpdateVisibility has the object deactivated, so a later inventory update can show it again.
    /// </summary>
    private void OnDestroy()
    {
        EventManager.Cloud.InventoryUpdated -= HandleInventoryUpdated;
    }
    
    private void HandleInventoryUpdated()
    {
        UpdateVisibility();
    }
    
    private void UpdateVisibility()
    {
        string itemId = GetItemIdForType(m_itemType);
        
        // An unmapped type leaves the object's active state untouched.
        if(string.IsNullOrEmpty(itemId))
            return;
        
        if(m_bHideWhenPurchased)
            gameObject.SetActive(!GameSave.IsInventoryItemAcquired(itemId));
        else
            gameObject.SetActive(GameSave.IsInventoryItemAcquired(itemId));
    }
    
    /// <summary>
    /// Each string must match the inventory item id exactly, including the spaces inside.
    /// </summary>
    private static string GetItemIdForType(UpgradeType type)
    {
        switch(type)
        {
            case UpgradeType.Fountain:
                return "upgrade_revealfountain";
            case UpgradeType.StoreUpgrade:
                return "upgrade_upgradestore";
            case UpgradeType.TankUpgrade1:
                return "upgrade_tank upgrade1";
            case UpgradeType.TankUpgrade2:
                return "upgrade_tank upgrade2";
            case UpgradeType.TemperatureRegulator:
                return "upgrade_temperature regulator";
            case UpgradeType.AerationSystem:
                return "upgrade_aeration system";
            case UpgradeType.PowerFilter:
                return "upgrade_power filter";
            case UpgradeType.AutoFeeder:
                return "upgrade_auto feeder";
            default:
                return string.Empty;
        }
    }
}
