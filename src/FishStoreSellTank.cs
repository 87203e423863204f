/*
 * A sell tank that registers itself with the store control at Start and gives out the first zone
 * in its array that no peep has claimed, or null when all are taken.
 */
using System;
using UnityEngine;

public class FishStoreSellTank : MonoBehaviour
{
    [SerializeField]
    private int m_requiredFishStoreLevel = 0;

    [SerializeField]
    private FishStoreSellTankZone[] m_zones;

    public int RequiredFishStoreLevel { get { return m_requiredFishStoreLevel; } }

    public FishStoreSellTankZone GetUnclaimedZone()
    {
        return Array.Find(m_zones, zone => !zone.IsClaimed);
    }
    
    private void Start()
    {
        FishStoreControl.Instance.RegisterFishStoreSellTank(this);
    }
}
