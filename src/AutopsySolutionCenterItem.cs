/*
 * One tip item tied to a store item id. Init re-reads the store definition and hides the item only
 * when that definition exists, m_alwaysShow is off and the item is already acquired; otherwise it
 * is shown, and the return value reports which. Tapping opens the supply store on the definition's
 * tab, or does nothing without one.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class AutopsySolutionCenterItem : MonoBehaviour
{
    #region SERIALIZED_FIELDS

    [SerializeField]
    private bool m_alwaysShow = false;
    [SerializeField]
    private string m_itemId;

    #endregion

    #region PRIVATE_FIELDS

    private StoreItemDefinition m_storeItemDef;

    #endregion

    #region PUBLIC_METHODS

    public void SelectItem()
    {
        if (m_storeItemDef != null)
        {
            EventManager.SupplyStore.OnOpenSupplyStore(m_storeItemDef.tab, "autopsy");
        }
    }

    public bool Init()
    {
        if (!string.IsNullOrEmpty(m_itemId))
        {
            m_storeItemDef =  DataStorage.GetStoreItem(m_itemId);
        }

        if (m_storeItemDef == null || m_alwaysShow)
        {
            gameObject.SetActive(true);
            return true;
        }

        if (!GameSave.IsInventoryItemAcquired(m_itemId))
        {
            gameObject.SetActive(true);
            return true;
        }

        gameObject.SetActive(false);
        return false;
    }

    #endregion
}
