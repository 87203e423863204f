/*
 * A tank spot that one peep holds at a time; Unclaim frees it only when called by the holding
 * peep, so another peep cannot release it.
 */
using UnityEngine;

public class FishStoreSellTankZone : MonoBehaviour
{
    public int X;
    public int Y;

    private FishStorePeep m_peep = null;

    public bool IsClaimed { get { return m_peep != null; } }

    public void ClaimForPeep(FishStorePeep peep)
    {
        m_peep = peep;
    }

    public void Unclaim(FishStorePeep peep)
    {
        if (peep != m_peep)
            return;

        m_peep = null;
    }
}
