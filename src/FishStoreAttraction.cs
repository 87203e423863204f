using UnityEngine;
using System;

/// <summary>
/// A spot in the shop that becomes usable once its required item is owned, holding zones that peeps
/// can occupy one at a time.
/// </summary>
public class FishStoreAttraction : MonoBehaviour
{
    [SerializeField]
    private string m_requiredItemId;

    [SerializeField]
    private FishStoreAttractionZone[] m_zones;

    public string RequiredItemId
    {
        get
        {
            return m_requiredItemId;
        }
    }

    public bool IsAvailable()
    {
        return GameSave.IsInventoryItemAcquired(m_requiredItemId);
    }

    public FishStoreAttractionZone GetUnclaimedZone()
    {
        // Returns the first free zone in array order, or null when all are taken.
        return Array.Find(m_zones, (FishStoreAttractionZone zone) => { return !zone.IsClaimed; });
    }

    private void Start()
    {
        // Zones copy the attraction's id before registration so they already carry it when the
        // control sees them.
        foreach (FishStoreAttractionZone zone in m_zones)
        {
            zone.RequiredItemId = RequiredItemId;
        }

        // Registration happens in Start, so FishStoreControl.Instance must already exist by then.
        FishStoreControl.Instance.RegisterFishStoreAttraction(this);
    }
}

[Serializable]
public class FishStoreAttractionZone
{
    public enum OrientationType
    {
        NorthEast,
        SouthEast,
        SouthWest,
        NorthWest,
    }

    public int X;
    public int Y;

    public OrientationType Orientation;

    /// <summary>
    /// Instead of specifying whether we want this to be a freebie for the player to play around with, or show this after 
    /// a period of time (two minutes for example); we'll enforce an order where, the fish store must have had the previous
    /// item before displaying this zone. The ones we show at the start of the game would simply be considered "always had".
    /// Same as inflating items.
    /// </summary>
    public string RequiredItemId;

    /// <summary>
    /// A zone is claimed exactly while it holds a peep reference.
    /// </summary>
    public bool IsClaimed
    {
        get
        {
            return m_peep != null;
        }
    }

    private FishStorePeep m_peep;

    public void ClaimForPeep(FishStorePeep peep)
    {
        m_peep = peep;
    }

    public void Unclaim(FishStorePeep peep)
    {
        // Only the peep holding the zone can release it, so a stale peep cannot free a zone
        // someone else claimed.
        if (peep != m_peep)
            return;

        m_peep = null;
    }
}
