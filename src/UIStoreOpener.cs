/*
 * Opens the supply store on the serialized tab, passing "currencyWindow" as the second argument.
 */
using UnityEngine;

public class UIStoreOpener : MonoBehaviour
{
    [SerializeField]
    private string m_tabToOpen;

	public void OpenStore()
    {
        EventManager.SupplyStore.OnOpenSupplyStore(m_tabToOpen, "currencyWindow");
    }
}
