/*
 * Drives a tappable mascot through a saved Ready, Sale and Break cycle timed by server time. A
 * press and release on the mascot while it is Ready starts a sale. Update then checks elapsed time
 * each frame, turning Sale into Break and Break into Ready when their configured durations pass,
 * and updates the countdown text and the draining meter. SetState writes each new state and start
 * time to the save, then refreshes the animator and UI. During a break the player can pay gems
 * through a cloud script call to return to Ready early, and the static IsSaleActive reports
 * whether a sale is running.
 */
using Spine.Unity;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FishStoreMascot : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    [SerializeField]
    private GameObject m_mascotEffects = null;
    [SerializeField]
    private GameObject m_statusHolder = null;
    [SerializeField]
    private Image      m_meterFill = null;
    [SerializeField]
    private Text       m_readyText = null;
    [SerializeField]
    private Text       m_timerText = null;
    [SerializeField]
    private Text       m_headerText = null;
    [SerializeField]
    private GameObject m_skipButton = null;
    [SerializeField]
    private Text       m_skipAmountText = null;

    /// <summary>
    /// Set by the latest Awake and cleared in OnDestroy, so IsSaleActive is false when no mascot
    /// exists.
    /// </summary>
    private static FishStoreMascot s_instance;
    public static bool IsSaleActive {
        get {
            if(s_instance == null) {
                return false;
            }

            return s_instance.m_bSaleActive;
        }
    }

    private Animator         m_animator;
    private SkeletonAnimator m_skeletonAnimator;
    private MascotData       m_data;
    /// <summary>
    /// True only between a press on the mascot and the next release, so a release that began
    /// elsewhere starts nothing.
    /// </summary>
    private bool             m_bDownOnMe;
    /// <summary>
    /// Gem price for skipping the break. It is recomputed every Break frame except while a skip
    /// request is pending, so the price sent stays the one checked against the balance.
    /// </summary>
    private int              m_costToSkip;
    
    /// <summary>
    /// Blocks repeated skip requests until the cloud response has been handled.
    /// </summary>
    private bool             m_bSkipping;
    private bool             m_bSaleActive;

    #region Button Callbacks

    /// <summary>
    /// Checks the local gem balance, then locks input and sends the cost to the SkipMascotBreak
    /// cloud script; HandleSkipMascotBreak completes the skip.
    /// </summary>
    public void SelectSkipButton() {
        if(m_bSkipping == true) {
            return;
        }
        
        int currency = GameSave.GetCurrency("GM");

        // Without enough gems, the player is sent to the supply store's bank instead of the server
        // being called.
        if(currency < m_costToSkip) {
            AnalyticSystem.ReportEvent("FT2.ECONOMY.INSUFFICIENT_GEMS");

            EventManager.SupplyStore.OnOpenSupplyStore("bank", "mascot");
            return;
        }

        m_bSkipping = true;
        GameSystem.InputLock();

        // Subscribing before the request means the response cannot be missed; the handler
        // unsubscribes itself when its response comes.
        EventManager.Cloud.CloudScriptResponse += HandleSkipMascotBreak;

        PlayFab.Json.JsonObject parameters = new PlayFab.Json.JsonObject();
        parameters.Add("costToSkip", m_costToSkip);
        EventManager.Cloud.OnCloudScriptRequest("SkipMascotBreak", parameters);
    }

    private void HandleSkipMascotBreak(string function, object args) {
        // The response event carries every cloud script's replies, so other function names are
        // ignored and the subscription remains.
        if(function == "SkipMascotBreak") {
            EventManager.Cloud.CloudScriptResponse -= HandleSkipMascotBreak;

            string result = ((PlayFab.Json.JsonObject)args).ToString();
            SkipMascotBreakResponse response = PlayFab.Json.JsonWrapper.DeserializeObject<SkipMascotBreakResponse>(result);

            if(response != null) {
                if(response.Error != 0) {
                    Debug.LogError("DIDN'T HAVE ENOUGH MONEY TO SKIP");
                }
                else {
                    // The server's balance replaces the local gem count and is broadcast to
                    // listeners.
                    SaveController.UpdateCurrency("GM", response.Balance, false);
                    EventManager.Cloud.OnCurrenciesResponse(new System.Collections.Generic.Dictionary<string, int>{{"GM", response.Balance}});

                    SetState(MascotState.Ready, GameSystem.GetCurrentServerDateTime());

                    //analytics
                    AnalyticSystem.ReportEvent("FT2.ECONOMY.GEM_SPEND", new System.Collections.Generic.Dictionary<string, object>(){ {"source", "mascotSkipBreak"}, { "price", m_costToSkip }});
                    AnalyticSystem.VirtualCurrencyPurchase("mascotSkipBreak", "GM", m_costToSkip, 1);
                }
            }

            // The skip flag and input lock are released whenever this function's response arrives,
            // whether it failed, succeeded or could not be parsed.
            m_bSkipping = false;
            GameSystem.InputUnlock();
        }
    }

    public class SkipMascotBreakResponse {
        public int Error;
        public int Balance;
    }

    #endregion

    #region Unity Methods

    private void Awake() {
        s_instance = this;

        m_data = GameSave.Mascot;
        m_animator = GetComponent<Animator>();
        m_skeletonAnimator = GetComponent<SkeletonAnimator>();

        // Syncing here makes the animator and UI match the saved state as soon as the mascot
        // loads.
        SyncDisplayToState();
    }

    private void OnDestroy() {
        s_instance = null;
    }

    private void Update() {
        switch(m_data.State) {
            case MascotState.Ready:
                UpdateReady();
                break;
            case MascotState.Sale:
                UpdateSale();
                break;
            case MascotState.Break:
                UpdateBreak();
                break;
        }
    }

    #endregion

    #region State Voids

    private void UpdateReady() {
        m_bSaleActive = false;
    }

    private void UpdateSale() {
        m_bSaleActive = true;

        // Elapsed time is measured by server time from the saved start, so time spent away from
        // the game counts too.
        TimeSpan timePassed = GameSystem.GetCurrentServerDateTime() - m_data.StateStartTime;
        
        if(timePassed.TotalSeconds >= GameSettings.mascotSaleDuration) {
            // The break starts when the sale ended, not now, since now minus (now minus end) is
            // end. For example, with a 60 s sale started at 0 and now at 150, the break starts at
            // 60 and has already run 90 s.
            DateTime endTime = m_data.StateStartTime.AddSeconds(GameSettings.mascotSaleDuration);
            TimeSpan timeAfterEnd = (GameSystem.GetCurrentServerDateTime() - endTime);
            SetState(MascotState.Break, GameSystem.GetCurrentServerDateTime().Subtract(timeAfterEnd));
        }

        int secondsLeft = GameSettings.mascotSaleDuration - (int)timePassed.TotalSeconds;
        m_timerText.text = Utils.SecondsToMinutesString(secondsLeft);
        // The meter drains from 1 at the start toward 0 as the duration runs out.
        m_meterFill.fillAmount = 1 - (float)timePassed.TotalSeconds / GameSettings.mascotSaleDuration;
    }

    private void UpdateBreak() {
        m_bSaleActive = false;

        TimeSpan timePassed = GameSystem.GetCurrentServerDateTime() - m_data.StateStartTime;

        if(timePassed.TotalSeconds >= GameSettings.mascotBreakDuration) {
            DateTime endTime = m_data.StateStartTime.AddSeconds(GameSettings.mascotBreakDuration);
            TimeSpan timeAfterEnd = (GameSystem.GetCurrentServerDateTime() - endTime);
            // As with the sale, Ready is dated from the break's end time rather than from now.
            SetState(MascotState.Ready, GameSystem.GetCurrentServerDateTime().Subtract(timeAfterEnd));
        }

        int secondsLeft = GameSettings.mascotBreakDuration - (int)timePassed.TotalSeconds;
        m_timerText.text = Utils.SecondsToMinutesString(secondsLeft);
        m_meterFill.fillAmount = 1 - (float)timePassed.TotalSeconds / GameSettings.mascotBreakDuration;

        if(m_bSkipping == false) {
            //this handles the price for the break skip, which is relative to how long until the mascot is ready again
            float skipPercentage = (float)secondsLeft / (float)GameSettings.mascotBreakDuration; 
            // Cost is the remaining fraction times (mascotBreakSkipCost + 0.5), truncated and kept
            // between 1 and mascotBreakDuration. For example, with a 600 s break, 150 s left and a
            // skip cost of 20, 0.25 × 20.5 = 5.125, so the cost is 5 gems.
            m_costToSkip = Mathf.Min(GameSettings.mascotBreakDuration, Mathf.Max(1, (int)(skipPercentage * (float)(GameSettings.mascotBreakSkipCost + 0.5f))));
            m_skipAmountText.text = m_costToSkip.ToString();
        }
    }

    #endregion

    /// <summary>
    /// Callers pass the start time so that later elapsed-time checks count from it, which can be in
    /// the past.
    /// </summary>
    private void SetState(MascotState newState, DateTime stateStartTime) {
        GameSave.SetMascotState(newState, stateStartTime);

        SyncDisplayToState();
    }

    /// <summary>
    /// Sets the animator's Sale and Break flags and fires DoTransition. It then shows only the
    /// widgets for the state: effects in Sale, the skip button in Break, ready text in Ready, and a
    /// full meter with a header while a sale or break is timed.
    /// </summary>
    private void SyncDisplayToState() {
        switch(m_data.State) {
            case MascotState.Ready:
                    m_animator.SetBool("Sale", false);
                    m_animator.SetBool("Break", false);
                    m_animator.SetTrigger("DoTransition");

                    m_mascotEffects.SetActive(false);
                    
                    m_meterFill.gameObject.SetActive(false);
                    m_readyText.gameObject.SetActive(true);
                    m_timerText.gameObject.SetActive(false);
                    m_headerText.gameObject.SetActive(false);

                    m_skipButton.SetActive(false);
                    break;
            case MascotState.Sale:
                    m_animator.SetBool("Sale", true);
                    m_animator.SetBool("Break", false);
                    m_animator.SetTrigger("DoTransition");

                    m_mascotEffects.SetActive(true);
                    
                    m_meterFill.gameObject.SetActive(true);
                    m_meterFill.fillAmount = 1.0f;
                    m_readyText.gameObject.SetActive(false);
                    m_timerText.gameObject.SetActive(true);
                    m_headerText.gameObject.SetActive(true);
                    m_headerText.text = "Sale!";

                    m_skipButton.SetActive(false);
                    break;
            case MascotState.Break:
                    m_animator.SetBool("Sale", false);
                    m_animator.SetBool("Break", true);
                    m_animator.SetTrigger("DoTransition");

                    m_mascotEffects.SetActive(false);
                    
                    m_meterFill.gameObject.SetActive(true);
                    m_meterFill.fillAmount = 1.0f;
                    m_readyText.gameObject.SetActive(false);
                    m_timerText.gameObject.SetActive(true);
                    m_headerText.gameObject.SetActive(true);
                    m_headerText.text = "On break";

                    m_skipButton.SetActive(true);
                    break;
        }
    }

    public void OnPointerDown(PointerEventData eventData) {
        m_bDownOnMe = true;
    }

    /// <summary>
    /// A release counts only after a press on the mascot and starts a sale only from Ready; the
    /// press flag is cleared afterwards either way.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData) {
        if(m_bDownOnMe == false) {
            return;
        }

        if(m_data.State == MascotState.Ready) {
            SoundController.Play("SFX_BonusCheer1");
            // Setting the flag here makes IsSaleActive true at once, before the next Update runs
            // UpdateSale.
            m_bSaleActive = true;
            
            SetState(MascotState.Sale, GameSystem.GetCurrentServerDateTime());
            EventManager.FishStore.OnMascotActivated();

            //analytics
            AnalyticSystem.ReportEvent("FT2.ACTION.USE_MASCOT");
        }

        m_bDownOnMe = false;
    }
}
