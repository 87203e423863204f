/*
 * On a pointer press, opens the repair popup for the configured store item, unless the item is
 * already acquired or has no store definition.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OpenRepairAttractionPopup : MonoBehaviour, IPointerDownHandler
{
	[SerializeField]
	private string m_itemId;
	
	public void OnPointerDown(PointerEventData eventData)
    {
        if(GameSave.IsInventoryItemAcquired(m_itemId))
			return;
		
		StoreItemDefinition itemDefinition = DataStorage.GetStoreItem(m_itemId);
        if(itemDefinition != null)
            RepairAttractionPopup.Instance.Show(itemDefinition);
    }
}
