/*
 * Forwards the fish store mascot-activated event to every assigned balloon. It subscribes in Awake
 * and unsubscribes in OnDestroy, so the event does not keep a destroyed component listening.
 */
using UnityEngine;

public class FishStoreBalloons : MonoBehaviour
{

    [SerializeField]
    private FishStoreBalloon[] m_balloons;

    private int m_numBalloons;

    private void Awake()
    {
        m_numBalloons = m_balloons.Length;
        EventManager.FishStore.MascotActivated += HandleMascotActivated;
    }

    private void OnDestroy()
    {
        EventManager.FishStore.MascotActivated -= HandleMascotActivated;
    }

    void HandleMascotActivated()
    {
        for (int i = 0; i < m_numBalloons; ++i)
        {
            m_balloons[i].Activate();
        }
    }
}
