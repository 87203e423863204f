/*
 * Chest prize view that ignores the prize config and shows a closed chest, an open chest or light
 * beams depending on the day's state.
 */
using UnityEngine;

public class UIDailyRewardPrefabChest : UIDailyRewardPrefab
{
    [SerializeField]
    private UnityEngine.UI.Image m_closedChest;

    [SerializeField]
    private UnityEngine.UI.Image m_openChest;

    [SerializeField]
    private UnityEngine.UI.Image m_lightbeams;

    /// <summary>
    /// No per-prize setup; the chest looks the same for every prize.
    /// </summary>
    public override void Setup(DailyRewardsPrizeConfig prizeConfig)
    {
    }

    public override void SetState(UIDailyRewardItem.State state)
    {
        UnityEngine.UI.Image image = m_closedChest;
        // image refers to m_closedChest, so all three images reset to white before each state
        // applies its own tint.
        m_lightbeams.color = image.color = m_openChest.color = Color.white;
        switch (state)
        {
            // A collected day shows only the open chest, faded to 20% alpha.
            case UIDailyRewardItem.State.Acquired:
                // Show open chest
                m_closedChest.gameObject.SetActive(false);
                m_openChest.gameObject.SetActive(true);
                m_openChest.color = new Color(1, 1, 1, 0.2f);
                m_lightbeams.gameObject.SetActive(false);
                break;
            // Only Available shows the light beams; Waiting and Unavailable share the plain closed
            // chest.
            case UIDailyRewardItem.State.Available:
                m_closedChest.gameObject.SetActive(true);
                m_openChest.gameObject.SetActive(false);
                m_lightbeams.gameObject.SetActive(true);
                break;
            case UIDailyRewardItem.State.Unavailable:
                m_closedChest.gameObject.SetActive(true);
                m_openChest.gameObject.SetActive(false);
                m_lightbeams.gameObject.SetActive(false);
                break;
            case UIDailyRewardItem.State.Waiting:
                m_closedChest.gameObject.SetActive(true);
                m_openChest.gameObject.SetActive(false);
                m_lightbeams.gameObject.SetActive(false);
                break;
        }
    }
}
