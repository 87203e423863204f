/*
 * Repeats a price change while the button is held. Every 0.1 seconds it passes m_baseModifier,
 * scaled by how long the press has lasted, to UISpeciesView.ModifyPriceDisplay.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIModifyPriceButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    private UISpeciesView m_speciesView;

    [SerializeField]
    private int m_baseModifier;

    private bool m_bPressed = false;
    private float m_pressedTime = 0;
    private float m_lastUpdateTime = 0;

	public void OnPointerDown(PointerEventData eventData)
    {
        m_bPressed = true;
        m_pressedTime = Time.time;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        m_bPressed = false;
    }

    private void Update()
    {
        if (!m_bPressed)
        {
            return;
        }
        // Limits steps to one per 0.1 s. The first step after a press fires on the first frame
        // that is at least 0.1 s past the previous step.
        if ((Time.time - m_lastUpdateTime) < 0.1f)
        {
            return;
        }

        // The multiplier grows with hold time: times 1 up to 1 s, then times 2, 5, 10 and 50, and
        // times 100 after 5 s. Example: a modifier of 1 held for 3.5 s adds 10 per step, about 100
        // per second.
        float delta = Time.time - m_pressedTime;
        if( delta > 5 )
        {
            m_speciesView.ModifyPriceDisplay(m_baseModifier * 100);
        }
        else if ( delta > 4 )
        {
            m_speciesView.ModifyPriceDisplay(m_baseModifier * 50);
        }
        else if (delta > 3)
        {
            m_speciesView.ModifyPriceDisplay(m_baseModifier * 10);
        }
        else if (delta > 2)
        {
            m_speciesView.ModifyPriceDisplay(m_baseModifier * 5);
        }
        else if (delta > 1)
        {
            m_speciesView.ModifyPriceDisplay(m_baseModifier * 2);
        }
        else
        {
            m_speciesView.ModifyPriceDisplay(m_baseModifier);
        }

        m_lastUpdateTime = Time.time;
    }
}
