/*
 * Holds one thought icon on its own canvas. It is shown and hidden by CanvasGroup alpha rather
 * than by deactivating the object, and callers can set its sorting order to layer bubbles. Awake
 * starts it hidden.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
public class UIFishStoreThoughtBubble : MonoBehaviour
{
    [SerializeField]
    private Image               m_iconImage = null;

    private Canvas              m_canvas;
    private CanvasGroup         m_canvasGroup;

    public void Show(Sprite thoughtSprite)
    {
        m_iconImage.sprite = thoughtSprite;
        // Resizes the image to the new sprite's native size before making it visible.
        m_iconImage.SetNativeSize();

        if(m_canvasGroup != null)
        {
            m_canvasGroup.alpha = 1.0F;
        }
    }

    public void Hide()
    {
        if(m_canvasGroup != null)
        {
            m_canvasGroup.alpha = 0.0F;
        }
    }

    public void SetSortingOrder(int sortingOrder)
    {
        if(m_canvas != null)
        {
            m_canvas.sortingOrder = sortingOrder;
        }
    }

    private void Awake()
    {
        m_canvas = GetComponent<Canvas>();
        m_canvasGroup = GetComponent<CanvasGroup>();
        m_canvasGroup.alpha = 0.0F;
    }
}
