/*
 * Caps the screen's width-to-height ratio at a set maximum and hands the result to an
 * AspectRatioFitter once, in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class MaxAspectRatioAdjuster : MonoBehaviour
{
    [SerializeField]
    private AspectRatioFitter m_fitter;
    [SerializeField]
    private float m_maxAspectRatio = 16f / 9f;

	void Awake()
    {
        AdjustAspectRatio();
    }

    private void AdjustAspectRatio()
    {
        // Example: 2560x1080 gives about 2.37, which is above the default of about 1.78 (16:9), so
        // 1.78 is used; 1920x1080 passes through unchanged.
        float aspectRatio = (float)Screen.width / Screen.height;
        if (aspectRatio > m_maxAspectRatio)
        {
            aspectRatio = m_maxAspectRatio;
        }

        m_fitter.aspectRatio = aspectRatio;
    }
}
