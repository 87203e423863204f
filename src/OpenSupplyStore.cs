/*
 * On a pointer press, raises the open-supply-store event for the configured tab, passing
 * "FishStore" as the second argument.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OpenSupplyStore : MonoBehaviour, IPointerDownHandler
{
    [SerializeField]
    private string m_tab;

    [SerializeField]
    private string m_itemId;

    public void OnPointerDown(PointerEventData eventData)
    {
        EventManager.SupplyStore.OnOpenSupplyStore(m_tab, "FishStore");
    }
}
