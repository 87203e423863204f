/*
 * Shows eggs in a tank with a countdown and hatches them when the hatch time has passed on the
 * server clock, or at once when a hatching formula is used in the same tank. Hatching raises an
 * event carrying how long ago hatching was due, removes the item from the game, hides the eggs,
 * plays an effect and, eight seconds later, raises the removal event. Tapping unhatched eggs can
 * open the supply store. m_bHatched keeps Hatch to one run.
 */
using UnityEngine;

using UnityEngine.UI;

using UnityEngine.EventSystems;

using System.Collections;

using System.Collections.Generic;



public class TankItemEggs : SaveableTankItem, IPointerDownHandler, IPointerUpHandler {
    [SerializeField]
    private float m_hatchTime;

    [SerializeField]
    private GameObject m_eggs;
    [SerializeField]
    private GameObject m_hatchEffectPrefab;

    [SerializeField]
    private GameObject m_timer;
    [SerializeField]
    private Image m_timerMeterFill;
    [SerializeField]
    private Text m_timerText;

    private bool m_bHatched;

    private bool m_bDownOnMe;

    protected override void OnInit(TankItemSave data, bool bFreshlyCreated) {
        base.OnInit(data, bFreshlyCreated);

        // Saved x and y are kept; z is randomised in -250..-10 each time the item loads.
        transform.localPosition = new Vector3(data.position.x, data.position.y, UnityEngine.Random.Range(-250f, -10f));
    }

    void Start() {
        m_timer.SetActive(true);

        EventManager.Game.HatchingFormulaUsed += HandleHatchingFormulaUsed;
    }

    void OnDestroy() {
        EventManager.Game.HatchingFormulaUsed -= HandleHatchingFormulaUsed;
    }

    void HandleHatchingFormulaUsed(int tankIndex) {
        // The event fires for any tank, so eggs in other tanks ignore it.
        if (tankIndex != TankIndex)
            return;

        Hatch(true);
    }

    void Update() {
        System.TimeSpan delta = GameSystem.GetCurrentServerDateTime() - Data.timePlacedInTank;
        if (delta.TotalSeconds >= m_hatchTime) { // hatch

            Hatch(false);

        }

        // Remaining seconds and meter fill both come from elapsed time: with m_hatchTime 600 and
        // 150 seconds elapsed, 450 seconds show and the fill is 0.25.
        int timeLeft = (int)(m_hatchTime - delta.TotalSeconds);
        m_timerText.text = Utils.SecondsToMinutesString(timeLeft);

        float percentage = (float)(delta.TotalSeconds) / m_hatchTime;
        m_timerMeterFill.fillAmount = percentage;
    }

    void Hatch(bool bHatchingFormulaUsed) {
        // Update keeps calling Hatch every frame once the time has passed; this check turns later
        // calls into no-ops.
        if (m_bHatched) return;

        m_timer.SetActive(false);

        if ( bHatchingFormulaUsed )
        {
            EventManager.Game.OnEggsHatched(Data.objectType, TankIndex, transform.position, 0);
        }
        else
        {
            // Overdue seconds are taken on the game clock as elapsed seconds minus m_hatchTime,
            // truncated; a formula hatch reports 0 instead.
            System.TimeSpan delta = GameSystem.GetCurrentGameDateTime() - Data.timePlacedInTank;
            int timeAfterHatching = (int)(delta.TotalSeconds - m_hatchTime);

            EventManager.Game.OnEggsHatched(Data.objectType, TankIndex, transform.position, timeAfterHatching);
        }

        GameControl.Instance.RemoveTankItem(this, false);

        m_bHatched = true;

        m_eggs.SetActive(false);
        StartCoroutine(_PlayEffect());
    }

    IEnumerator _PlayEffect() {
        GameObject go = GameObject.Instantiate<GameObject>(m_hatchEffectPrefab);
        go.transform.SetParent(transform);
        go.transform.localPosition = Vector3.zero;

        // The item lingers eight seconds for the effect before the removal event is raised.
        yield return new WaitForSeconds(8);

        EventManager.Game.OnTankItemRemoved(this);
    }

    #region IPointerDownHandler implementation

    public void OnPointerDown(PointerEventData eventData) {
        if (m_bHatched)
            return;

        // Marks a press that began on these eggs; OnPointerUp acts only after such a press, and
        // only before hatching.
        m_bDownOnMe = true;
    }
    #endregion

    #region IPointerUpHandler implementation

    public void OnPointerUp(PointerEventData eventData) {
        if (!m_bDownOnMe)
            return;

        //if we haven't hatched it yet and the tutorial's been completed
        if (!m_bHatched && GameSave.GetTutorialState(TutorialStepId.UseGrowthHormone) == TutorialStepData.TutorialState.Complete) {
            //open supply store
            EventManager.SupplyStore.OnOpenSupplyStore("supplies", "tappedEggs");
        }

        m_bDownOnMe = false;
    }
    #endregion
}
