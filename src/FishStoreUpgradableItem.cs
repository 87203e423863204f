using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one of several appearance levels for a shop fixture, chosen from owned inventory items.
/// </summary>
public class FishStoreUpgradableItem : MonoBehaviour
{
    [SerializeField]
    private string m_itemRequiredToAllowConstruction = null;

    [SerializeField]
    private FishStoreConstructionTile[] m_constructionTiles;

    [SerializeField]
    private List<UpgradeLevel> m_upgradeLevels;
    
    public FishStoreConstructionTile[] ConstructionTiles { get { return m_constructionTiles; } }
    
    public bool IsAffectedByItem(string itemId)
    {
        // Until the prerequisite item is owned, no upgrade counts as affecting this fixture.
        if (!string.IsNullOrEmpty(m_itemRequiredToAllowConstruction) &&
            !GameSave.IsInventoryItemAcquired(m_itemRequiredToAllowConstruction))
        {
            return false;
        }
        
        for (int i = 0; i < m_upgradeLevels.Count; ++i)
        {
            if(m_upgradeLevels[i].ItemIdForUpgradeLevel == itemId)
                return true;
        }
        
        return false;
    }
    
    public void ConstructionComplete()
    {
        // Figure out what our new upgrade level is, and update our visuals.
        UpdateApperanceBasedOnLevel(GetActualUpgradeLevel());
    }
    
	private void Start()
    {
        FishStoreConstructionManager.RegisterUpgradableItem(this);

        // Figure out what our current upgrade level is, and set our visuals.
        UpdateApperanceBasedOnLevel(GetInitialUpgradeLevel());
    }
    
    /// <summary>
    /// Only the object set at index level is shown. A level outside the range hides all of them.
    /// </summary>
    private void UpdateApperanceBasedOnLevel(int level)
    {
        for (int i = 0; i < m_upgradeLevels.Count; ++i)
        {
            m_upgradeLevels[i].SetActive(level == i);
        }
    }
    
    /// <summary>
    /// Levels are climbed in order and the climb stops at the first unmet one, so owning a later
    /// upgrade without an earlier one still shows the earlier level.
    /// </summary>
    private int GetInitialUpgradeLevel()
    {
        var availableItems = FishStoreControl.Instance.ConstructableItems;
        int currentLevel = 0;
        
        for (int i = 0; i < m_upgradeLevels.Count; ++i)
        {
            // First check if this level is available with no qualifications, so we can display the correct object.
            if (string.IsNullOrEmpty(m_upgradeLevels[i].ItemIdForUpgradeLevel))
            {
                currentLevel = i;
            }
            // Next check if we have aquired the item associated with this level and it's not currently being constructed.
            else if (GameSave.IsInventoryItemAcquired(m_upgradeLevels[i].ItemIdForUpgradeLevel) && !availableItems.ContainsKey(m_upgradeLevels[i].ItemIdForUpgradeLevel))
            {
                currentLevel = i;
            }
            // Otherwise we didn't match any qualifications.
            else
            {
                break;
            }
        }
        
        return currentLevel;
    }
    
    /// <summary>
    /// Same climb as GetInitialUpgradeLevel, but it ignores construction state, so once
    /// construction is done every owned level counts.
    /// </summary>
    private int GetActualUpgradeLevel()
    {
        int currentLevel = 0;
        
        for (int i = 0; i < m_upgradeLevels.Count; ++i)
        {
            // First check if this level is available with no qualifications, so we can display the correct object.
            if (string.IsNullOrEmpty(m_upgradeLevels[i].ItemIdForUpgradeLevel))
            {
                currentLevel = i;
            }
            // Next check if we have aquired the item associated with this level.
            else if (GameSave.IsInventoryItemAcquired(m_upgradeLevels[i].ItemIdForUpgradeLevel))
            {
                currentLevel = i;
            }
            // Otherwise we didn't match any qualifications.
            else
            {
                break;
            }
        }
        
        return currentLevel;
    }
    
    [System.Serializable]
    public class UpgradeLevel
    {
        public string ItemIdForUpgradeLevel;
        public List<GameObject> Objects;
        
        public void SetActive(bool bActive)
        {
            for (int i = 0; i < Objects.Count; ++i)
            {
                Objects[i].SetActive(bActive);
            }
        }
    }
}
