/*
 * A modal window opened and closed through the cross-promo events, which the crab raises when
 * tapped. Show activates it, plays the intro and registers the back-button listener, and
 * m_bShowing makes repeat opens do nothing while it is open. Yes raises GoToUrl for the crab to
 * handle and hides the window directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MELRAVEXCrossPromoWindow : MonoBehaviour
{
    #region SERIALIZED_FIELDS

    [SerializeField]
    private Image m_blanketImage;
    [SerializeField]
    private Transform m_windowRoot;

    #endregion

    #region PRIVATE_FIELDS

    private bool m_bShowing = false;

    #endregion

    #region PUBLIC_METHODS

    /// <summary>
    /// Only raises CloseWindow; HandleCloseWindow hides this window and the crab hides its thought
    /// bubble on the same event.
    /// </summary>
    public void SelectClose()
    {
        EventManager.MELRAVEXCrossPromo.OnCloseWindow();
        AnalyticSystem.ReportEvent("FT2.CROSSPROMO.WINDOW_CLOSED", new Dictionary<string, object> { { "product", "melravex2" } });
    }

    /// <summary>
    /// Hides directly instead of raising CloseWindow, so the crab's bubble handler does not run;
    /// the crab hides itself in its GoToUrl handler.
    /// </summary>
    public void SelectYes()
    {
        EventManager.MELRAVEXCrossPromo.OnGoToUrl();
        Hide();
        AnalyticSystem.ReportEvent("FT2.CROSSPROMO.ACCEPT", new Dictionary<string, object> { { "product", "melravex2" } });
    }

    #endregion

    #region PRIVATE_METHODS

    private void Awake()
    {
        gameObject.SetActive(false);
        EventManager.MELRAVEXCrossPromo.OpenWindow += HandleOpenWindow;
        EventManager.MELRAVEXCrossPromo.CloseWindow += HandleCloseWindow;
    }

    private void OnDestroy()
    {
        EventManager.MELRAVEXCrossPromo.OpenWindow -= HandleOpenWindow;
        EventManager.MELRAVEXCrossPromo.CloseWindow -= HandleCloseWindow;
    }

    private void HandleOpenWindow()
    {
        Show();
    }

    private void HandleCloseWindow()
    {
        Hide();
    }

    private void Show()
    {
        if (m_bShowing)
        {
            return;
        }

        m_bShowing = true;
        gameObject.SetActive(true);
        SoundController.Play("SFX_TapButton1");
        StartCoroutine(_Showing());
        GameSystem.AddBackButtonListener(gameObject);
        AnalyticSystem.ReportEvent("FT2.CROSSPROMO.WINDOW_OPENED", new Dictionary<string, object> { { "product", "melravex2" } });
    }

    private void Hide()
    {
        m_bShowing = false;
        gameObject.SetActive(false);
        GameSystem.RemoveBackButtonListener(gameObject);
    }

    private void BackButtonPressed()
    {
        SelectClose();
    }

    /// <summary>
    /// Over 0.4 seconds the blanket darkens to 0.8 alpha and the window grows from zero scale on x
    /// and y, eased by Mathfx.Berp; at t = 0.5 the blanket alpha is 0.4. Final values are set
    /// exactly after the loop.
    /// </summary>
    private IEnumerator _Showing()
    {
        float t = 0;
        float startTime = Time.time;
        Vector3 scale = Vector3.zero;
        while (t < 1f)
        {
            t = (Time.time - startTime) / 0.4f;
            if (t > 1)
            {
                t = 1;
            }
            m_blanketImage.color = new Color(0, 0, 0, t * 0.8f);
            scale.x = scale.y = Mathfx.Berp(0, 1, t);
            scale.z = 1f;
            m_windowRoot.localScale = scale;
            yield return 0;
        }
        m_blanketImage.color = new Color(0, 0, 0, 0.8f);
        m_windowRoot.localScale = Vector3.one;
    }
    #endregion
}
