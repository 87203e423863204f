/*
 * Shows a loading object while ProgressTracking reports activity and hides it otherwise, polling
 * every frame and toggling activation only when it changes.
 */
using UnityEngine;

/// <summary>
/// Activate an object while progress is being tracked
/// </summary>
public class SavingIndicator : MonoBehaviour
{
    [SerializeField]
    private GameObject m_loadingIndicator;

    [SerializeField]
    private TweenRotation m_loadingTween;

    public void Update()
    {
        if (ProgressTracking.IsActive())
        {
            if (!m_loadingIndicator.activeInHierarchy)
            {
                m_loadingIndicator.SetActive(true);
            }
            // The duration rises with progress: a progress of 0 gives 0.1 and a progress of 1
            // gives 0.6.
            m_loadingTween.duration = ProgressTracking.GetProgress(false) * 0.5f + 0.1f;
        }
        else
        {
            if (m_loadingIndicator.activeInHierarchy)
            {
                m_loadingIndicator.SetActive(false);
            }
        }
    }
}
