/*
 * A crab in the tank that opens the cross-promo window when tapped, shown on a schedule kept in
 * the save. The state starts Undefined, becomes Visible once the BuyEnvironmentResearch tutorial
 * step is complete, then alternates between Visible for showDuration hours and Hidden for
 * hideDuration hours, and ends Disabled once the offer is accepted. Timings come from a remote
 * resource read at Start; without it the crab stays hidden and the state never advances. Accepting
 * runs GoToUrl, a GivePrize cloud request, the switch to Disabled, and the URL opens after the
 * next game save.
 */
using System;
using PlayFab.Json;
using UnityEngine;
using UnityEngine.EventSystems;

public class MELRAVEXCrossPromoCrab : MonoBehaviour, IPointerDownHandler
{
    #region SERIALIZED_FIELDS

    [SerializeField]
    private string m_swrveResourceName;
    [SerializeField]
    private Animator m_crabAnimator;
    [SerializeField]
    private SpriteRenderer m_crabSprite;
    [SerializeField]
    private GameObject m_thoughtBubble;

    #endregion

    #region PRIVATE_FIELDS

    /// <summary>
    /// True only once the resource was found; DetermineState does nothing while it is false.
    /// </summary>
    private bool m_bGotConfig = false;
    /// <summary>
    /// Hours, compared against the time the current state began; the field's own value is passed as
    /// the fallback when an attribute is missing.
    /// </summary>
    private int m_showDuration;
    private int m_hideDuration;
    private string m_promoUrl;
    private bool m_bWalking = false;
    private Vector3 m_targetPosition;
    private float m_lastWalkCheckTime;
    private Collider m_collider;

    #endregion

    #region PUBLIC_CLASSES

    public enum State
    {
        Undefined,
        Visible,
        Hidden,
        Disabled,
    }

    #endregion

    #region PUBLIC_METHODS

    public void OnPointerDown(PointerEventData eventData)
    {
        EventManager.MELRAVEXCrossPromo.OnOpenWindow();
    }

    #endregion

    #region PRIVATE_METHODS

    private void Start()
    {
        // Read before GetConfig, which calls SetActive and so uses the collider when the resource
        // is missing.
        m_collider = GetComponent<Collider>();

        GetConfig();

        EventManager.Game.SwitchToTank += HandleSwitchToTank;
        EventManager.MELRAVEXCrossPromo.CloseWindow += HandleCloseWindow;
        EventManager.MELRAVEXCrossPromo.GoToUrl += HandleGoToUrl;

        DetermineState();

        // Only a loaded config and an existing Visible state in the save show the crab now;
        // DetermineState may change that first.
        SetActive(m_bGotConfig && GameSave.MELRAVEXCrossPromo.State == MELRAVEXCrossPromoCrab.State.Visible);
    }

    private void OnDestroy()
    {
        EventManager.Game.SwitchToTank -= HandleSwitchToTank;
        EventManager.MELRAVEXCrossPromo.CloseWindow -= HandleCloseWindow;
        EventManager.MELRAVEXCrossPromo.GoToUrl -= HandleGoToUrl;
    }

    /// <summary>
    /// Moves only in the Visible state. While idle it rolls at most once per 3 seconds, with a 30
    /// percent chance (0 to 29 out of 0 to 99) of picking a new target; while walking it moves 50
    /// units a second and snaps to the target once within 3 units.
    /// </summary>
    private void Update()
    {
        if (GameSave.MELRAVEXCrossPromo.State != MELRAVEXCrossPromoCrab.State.Visible)
        {
            return;
        }

        if (!m_bWalking)
        {
            if (Time.time - m_lastWalkCheckTime > 3f)
            {
                m_lastWalkCheckTime = Time.time;
                if (UnityEngine.Random.Range(0, 100) < 30)
                {
                    // Targets stay 50 units inside the tank's sides and up to 240 units above its
                    // bottom.
                    float x = UnityEngine.Random.Range(GameControl.Instance.CurrentTank.Left + 50f, GameControl.Instance.CurrentTank.Right - 50f);
                    float y = UnityEngine.Random.Range(GameControl.Instance.CurrentTank.Bottom, GameControl.Instance.CurrentTank.Bottom + 240f);
                    float normalizedY = (y - GameControl.Instance.CurrentTank.Bottom) / 240f; // 0 -> 1
                    // Depth follows height: at the bottom z is -805, at the top -805 + 800 = -5,
                    // and 120 units up it is -405.
                    float z = -805f + (normalizedY * 160f * 5f);
                    m_targetPosition = new Vector3(x, y, z);
                    m_bWalking = true;
                    m_crabAnimator.SetBool("Moving", true);
                    // Faces the sprite toward targets to the right of its current position.
                    m_crabSprite.flipX = x > transform.localPosition.x;
                }
            }
            return;
        }

        Vector3 localPosition = Vector3.MoveTowards(transform.localPosition, m_targetPosition, 50f * Time.deltaTime);
        if (Vector3.Distance(localPosition, m_targetPosition) < 3f)
        {
            localPosition = m_targetPosition;
            m_bWalking = false;
            m_crabAnimator.SetBool("Moving", false);
        }
        transform.localPosition = localPosition;
    }

    /// <summary>
    /// Elapsed-time transitions are checked only here and at Start.
    /// </summary>
    private void HandleSwitchToTank(int tankIndex)
    {
        DetermineState();
    }

    private void HandleCloseWindow()
    {
        m_thoughtBubble.SetActive(false);
    }

    /// <summary>
    /// Asks the server for the prize with source "crossPromo" and hides the crab at once; the
    /// handler is subscribed before the request so the reply is not missed.
    /// </summary>
    private void HandleGoToUrl()
    {
        DailyRewardsPrizeConfig prizeConfig = DailyRewardsPrizeConfig.CreatePrizeConfigFromString("gift^CN^100");
        PlayFab.Json.JsonObject args = new PlayFab.Json.JsonObject { { "prizeConfig", prizeConfig }, { "source", "crossPromo" } };
        EventManager.Cloud.CloudScriptResponse += HandleCloudScript;
        EventManager.Cloud.OnCloudCurrencyTransactionRequest("GivePrize", args);
        SetActive(false);
    }

    /// <summary>
    /// Other code can also call GivePrize, so replies are filtered by function and by source, and
    /// only the matching one unsubscribes.
    /// </summary>
    private void HandleCloudScript(string function, object arguments)
    {
        if (function != "GivePrize")
        {
            return;
        }

        string str = ((JsonObject)arguments).ToString();
        GivePrizeResponse response = JsonWrapper.DeserializeObject<GivePrizeResponse>(str);
        if (response.Source != "crossPromo")
        {
            return;
        }

        EventManager.Cloud.CloudScriptResponse -= HandleCloudScript;
        // Subscribed before the state is written, so the URL opens on the first GameSaved event
        // from then on.
        EventManager.Save.GameSaved += HandleGameSaved;
        GameSave.SetMELRAVEXCrossPromoState(MELRAVEXCrossPromoCrab.State.Disabled, GameSystem.GetCurrentServerDateTime());
    }

    private void HandleGameSaved()
    {
        EventManager.Save.GameSaved -= HandleGameSaved;
        Application.OpenURL(m_promoUrl);
    }

    private void GetConfig()
    {
        SwrveUnity.ResourceManager.SwrveResource resource = AnalyticSystem.GetSwrveResource(m_swrveResourceName);
        if (resource == null)
        {
            SetActive(false);
            return;
        }

        m_promoUrl = resource.GetAttribute<string>("promoUrl", m_promoUrl);
        m_hideDuration = resource.GetAttribute<int>("hideDuration", m_hideDuration);
        m_showDuration = resource.GetAttribute<int>("showDuration", m_showDuration);

        m_bGotConfig = true;
    }

    /// <summary>
    /// Each change stores the current server time as the new state's start. Durations compare hours
    /// with a strict greater-than: with showDuration 24, a Visible state begun 25 hours ago turns
    /// Hidden, one begun 24 hours ago does not. A Visible state still within its time is not shown
    /// here; Start's final SetActive covers it.
    /// </summary>
    private void DetermineState()
    {
        if (!m_bGotConfig)
        {
            return;
        }

        switch (GameSave.MELRAVEXCrossPromo.State)
        {
            case State.Undefined:
                if (GameSave.GetTutorialState(TutorialStepId.BuyEnvironmentResearch) == TutorialStepData.TutorialState.Complete)
                {
                    GameSave.SetMELRAVEXCrossPromoState(MELRAVEXCrossPromoCrab.State.Visible, GameSystem.GetCurrentServerDateTime());
                    SetActive(true);
                }
                break;
            case MELRAVEXCrossPromoCrab.State.Visible:
                if ((GameSystem.GetCurrentServerDateTime() - GameSave.MELRAVEXCrossPromo.StateStartTime).TotalHours > m_showDuration)
                {
                    GameSave.SetMELRAVEXCrossPromoState(MELRAVEXCrossPromoCrab.State.Hidden, GameSystem.GetCurrentServerDateTime());
                    SetActive(false);
                }
                break;
            case MELRAVEXCrossPromoCrab.State.Hidden:
                if ((GameSystem.GetCurrentServerDateTime() - GameSave.MELRAVEXCrossPromo.StateStartTime).TotalHours > m_hideDuration)
                {
                    GameSave.SetMELRAVEXCrossPromoState(MELRAVEXCrossPromoCrab.State.Visible, GameSystem.GetCurrentServerDateTime());
                    m_thoughtBubble.SetActive(true);
                    SetActive(true);
                }
                break;
            case MELRAVEXCrossPromoCrab.State.Disabled:
                SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Toggles the sprite, bubble and collider but not this GameObject, so Update and the event
    /// handlers keep running while hidden; the disabled collider stops taps.
    /// </summary>
    private void SetActive(bool bActive)
    {
        m_crabSprite.gameObject.SetActive(bActive);
        m_thoughtBubble.SetActive(bActive);
        m_collider.enabled = bActive;
    }

    #endregion
}

/// <summary>
/// A crab state with the time it began, matching the State and StateStartTime that DetermineState
/// reads from the save.
/// </summary>
public class CrossPromoTankItemData
{
    public MELRAVEXCrossPromoCrab.State State;
    public DateTime StateStartTime;
}
