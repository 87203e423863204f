/*
 * Manages a strip of tank buttons: a window of permanent-tank buttons that pages over
 * NUM_PERM_TANKS tanks, plus two fixed sales-tank buttons for indexes -2 and -3. Paging changes
 * m_startIndex and calls UpdateButtons, which points each button at the tank its slot now shows.
 * Inventory changes refresh the buttons at once. A burst of fish being added or removed is merged
 * into one refresh a second later. While something is dragged high on the screen, the strip grows
 * and shifts toward m_bigPosition.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

public class UITankWindow : MonoBehaviour
{
    private const int NUM_PERM_TANKS = 3;

    [SerializeField]
    private UITankWindowButton[] m_tankButtons;
    [SerializeField]
    private UITankWindowButton m_salesTankButton;
    [SerializeField]
    private UITankWindowButton m_salesTank2Button;
    [SerializeField]
    private Button m_prevButton;
    [SerializeField]
    private Button m_nextButton;

    /// <summary>
    /// Tank index shown by the first button; it ranges from 0 to NUM_PERM_TANKS minus the button
    /// count.
    /// </summary>
    private int m_startIndex;
    private int m_numTankButtons;

    private RectTransform m_transform;
    private Vector3 m_normalPosition;
    private Vector3 m_bigPosition;

    private bool m_bUpdatePending;

	public void PrevButtonSelected()
    {
        --m_startIndex;
        if (m_startIndex < 0)
        {
            m_startIndex = 0;
        }
        UpdateButtons();
    }

    public void NextButtonSelected()
    {
        ++m_startIndex;
        // Example: with 2 buttons the highest start is 3 - 2 = 1, so the second button can show
        // tank 2.
        if (m_startIndex > NUM_PERM_TANKS - m_numTankButtons)
        {
            m_startIndex = NUM_PERM_TANKS - m_numTankButtons;
        }
        UpdateButtons();
    }

    void OnEnable()
    {
        m_startIndex = 0;
        m_numTankButtons = m_tankButtons.Length;
        m_transform = GetComponent<RectTransform>();
        // Captured on every enable; OnDisable restores it, so the next capture is never an
        // enlarged position.
        m_normalPosition = m_transform.localPosition;
        // The enlarged position is 80 units left of and 20 units below the normal one.
        m_bigPosition = m_normalPosition - new Vector3(80, 20, 0);

        SetupSalesTankButton();
        UpdateButtons();

        EventManager.Cloud.InventoryUpdated += HandleInventoryUpdated;
        EventManager.Game.FishWasAddedToTank += HandleFishWasAddedToTank;
        EventManager.Game.FishWasRemovedFromTank += HandleFishWasRemovedFromTank;
    }

    void OnDisable()
    {
        // Reset so that a pending refresh which never completes cannot stop later fish events from
        // scheduling another.
        m_bUpdatePending = false;
        m_transform.localPosition = m_normalPosition;
        EventManager.Cloud.InventoryUpdated -= HandleInventoryUpdated;
        EventManager.Game.FishWasAddedToTank -= HandleFishWasAddedToTank;
        EventManager.Game.FishWasRemovedFromTank -= HandleFishWasRemovedFromTank;
    }

    private void HandleInventoryUpdated()
    {
        UpdateButtons();
    }

    private void HandleFishWasAddedToTank(Fish fish, TankSystem tankSystem)
    {
        // The first event starts a one-second wait; any further events before it ends fold into
        // the same refresh.
        if (!m_bUpdatePending)
        {
            m_bUpdatePending = true;
            StartCoroutine(_WaitToUpdate());
        }
    }

    private void HandleFishWasRemovedFromTank(int fishId, TankSystem tankSystem)
    {
        if (!m_bUpdatePending)
        {
            m_bUpdatePending = true;
            StartCoroutine(_WaitToUpdate());
        }
    }

    private IEnumerator _WaitToUpdate()
    {
        yield return new WaitForSeconds(1);
        UpdateButtons();
        SetupSalesTankButton();
        m_bUpdatePending = false;
    }

    private void UpdateButtons()
    {
        for (int i = 0; i < m_numTankButtons; ++i)
        {
            // Finds the saved tank for this slot; if there is none, the button keeps whatever it
            // showed before.
            TankData data = GameSave.Tanks.GetObjects().Find(x => x.tankIndex == i + m_startIndex);
            if (data != null)
            {
                m_tankButtons[i].Setup(data.tankIndex);
            }
        }

        // Toggles the enabled flag of each Button component at the ends of the paging range.
        m_prevButton.enabled = m_startIndex > 0;
        m_nextButton.enabled = m_startIndex < NUM_PERM_TANKS - m_numTankButtons;
    }

    private void SetupSalesTankButton()
    {
        m_salesTankButton.Setup(-2);
        m_salesTank2Button.Setup(-3);
    }

    void Update()
    {
        if (TankDragManager.CurrentlyDragged != null)
        {
            Vector3 touchPos = new Vector3(TankDragManager.CurrentlyDragged.position.x, TankDragManager.CurrentlyDragged.position.y, 0f);
            // Above 300 in y the strip grows; otherwise it relaxes back, as it does when nothing
            // is dragged. Example: scaling from 1 to 1.3 on x and y is a step of about 0.42 at 4
            // per second, so about a tenth of a second; the 82-unit shift at 1000 per second takes
            // about 0.08 s.
            if (touchPos.y > 300f)
            {
                transform.localScale = Vector3.MoveTowards(transform.localScale, new Vector3(1.3f, 1.3f, 1f), 4f * Time.deltaTime);
                m_transform.localPosition = Vector3.MoveTowards(m_transform.localPosition, m_bigPosition, 1000f * Time.deltaTime);
            }
            else
            {
                transform.localScale = Vector3.MoveTowards(transform.localScale, Vector3.one, 4f * Time.deltaTime);
                m_transform.localPosition = Vector3.MoveTowards(m_transform.localPosition, m_normalPosition, 1000f * Time.deltaTime);
            }
        }
        else
        {
            transform.localScale = Vector3.MoveTowards(transform.localScale, Vector3.one, 4f * Time.deltaTime);
            m_transform.localPosition = Vector3.MoveTowards(m_transform.localPosition, m_normalPosition, 1000f * Time.deltaTime);
        }
    }
}
