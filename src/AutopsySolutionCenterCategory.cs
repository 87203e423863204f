/*
 * One tips category: whenever it is shown, and whenever the supply store closes while it is shown,
 * each item decides its own visibility and the grid is resized to the number left visible.
 */
using UnityEngine;

public class AutopsySolutionCenterCategory : MonoBehaviour
{
    #region SERIALIZED_FIELDS

    [SerializeField]
    private AutopsySolutionCenterItem[] m_items;
    [SerializeField]
    private UIGridResizer m_gridResizer;
    #endregion

    #region PUBLIC_METHODS

    public void RegisterEvents()
    {
        EventManager.SupplyStore.CloseSupplyStore += HandleCloseSupplyStore;
    }

    public void UnregisterEvents()
    {
        EventManager.SupplyStore.CloseSupplyStore -= HandleCloseSupplyStore;
    }

    public void SetActive(bool bActive)
    {
        if (bActive)
        {
            InitItems();
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    #endregion

    #region PRIVATE_METHODS

    private void HandleCloseSupplyStore()
    {
        if (gameObject.activeSelf)
        {
            InitItems();
        }
    }

    /// <summary>
    /// Counts the items whose Init returned true; with 4 items of which one is already owned, the
    /// grid gets 3.
    /// </summary>
    private void InitItems()
    {
        int itemCount = 0;
        foreach (AutopsySolutionCenterItem item in m_items)
        {
            if (item.Init())
            {
                itemCount++;
            }
        }
        m_gridResizer.Resize(itemCount);
    }
    
    #endregion
}
