/*
 * Displays one inventory item that can be dragged out of the list or tapped to reveal a use
 * button. The drag handlers move the item image under a separate root so it follows the pointer,
 * then return it. Update hides the name label and use button after five seconds; the use button
 * raises InventoryHitUseButton with this entry.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIInventoryItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
    public InventoryItem Item { get { return m_item; } }

    [SerializeField]
    private Image m_itemImage = null;
    [SerializeField]
    private Text m_itemNameText = null;
    [SerializeField]
    private GameObject m_quantityHolder = null;
    [SerializeField]
    private Text m_quantityText = null;
    [SerializeField]
    private GameObject m_useButton = null;

    private InventoryItem m_item;
    private Vector3 m_startDragPos;
    private float m_startTimeForItemName;
    private float m_startTimeForUseButton;
    private Transform m_normalRoot;
    private Transform m_draggingRoot;
    private bool m_bUseButtonEnabled;
    /// <summary>
    /// Static, so while any entry is being dragged every entry hides its name and use button.
    /// </summary>
    private static bool IsDragging { get; set; }

    public void SelectUseButton()
    {
        m_useButton.SetActive(false);
        m_startTimeForUseButton = 0.0f;
        m_bUseButtonEnabled = false;
        EventManager.Game.InventoryHitUseButton.Invoke(this);
    }

    public void Setup(InventoryItem item, Transform draggingRoot)
    {
        m_item = item;

        m_itemImage.sprite = InventoryItems.Instance.GetSpriteForId(m_item.ItemId);
        m_itemImage.SetNativeSize();
        m_itemImage.preserveAspect = true;
        // Native size is applied first, then the rect is set to 130×130 with preserveAspect so
        // each icon fits the same box.
        m_itemImage.rectTransform.sizeDelta = new Vector2(130f, 130f);

        // The image's original parent is kept so OnEndDrag can put it back.
        m_normalRoot = m_itemImage.transform.parent;
        m_draggingRoot = draggingRoot;

        m_itemNameText.text = item.DisplayName;

        if (item.RemainingUses == -1)
        {
            m_quantityHolder.SetActive(false);
        }
        else
        {
            m_quantityHolder.SetActive(true);
            m_quantityText.text = item.RemainingUses.ToString();
        }

        // Until the growth-hormone tutorial step is complete the name timer starts at 0, so the
        // label shows only while Time.time is at most 5; afterwards each Setup shows it for five
        // seconds.
        if (GameSave.GetTutorialState(TutorialStepId.UseGrowthHormone) != TutorialStepData.TutorialState.Complete)
        {
            m_startTimeForItemName = 0.0f;
        }
        else
        {
            m_startTimeForItemName = Time.time;
        }

        m_useButton.SetActive(false);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        m_startDragPos = m_itemImage.transform.position;
        // Moving the entry to Ignore Raycast and turning off image raycasts lets pointer events
        // reach whatever lies under the dragged icon.
        Utils.SetLayerRecursively(gameObject, "Ignore Raycast");
        Image[] images = gameObject.GetComponentsInChildren<Image>(true);
        foreach (Image i in images)
        {
            i.raycastTarget = false;
        }

        IsDragging = true;
        m_itemImage.transform.SetParent(m_draggingRoot);
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector3 pos = transform.position;
        // Converts with the camera that received the press and keeps the entry's own z, so the
        // icon stays in its plane.
        Vector3 newPos = eventData.pressEventCamera.ScreenToWorldPoint(eventData.position);
        newPos.z = pos.z;
        m_itemImage.transform.position = newPos;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        m_itemImage.transform.position = m_startDragPos;
        Utils.SetLayerRecursively(gameObject, "UI");
        Image[] images = gameObject.GetComponentsInChildren<Image>(true);
        foreach (Image i in images)
        {
            i.raycastTarget = true;
        }

        IsDragging = false;
        m_itemImage.transform.SetParent(m_normalRoot);
        // As first sibling the image is drawn behind the other children again.
        m_itemImage.transform.SetAsFirstSibling();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (m_bUseButtonEnabled)
        {
            m_useButton.SetActive(false);
            m_bUseButtonEnabled = false;
        }
        else
        {
            m_useButton.SetActive(true);
            m_bUseButtonEnabled = true;
            m_startTimeForUseButton = Time.time;
        }
    }

    private void Update()
    {
        if (Time.time > m_startTimeForItemName + 5.0f)
        {
            m_itemNameText.gameObject.SetActive(false);
        }
        else if (m_bUseButtonEnabled)
        {
            m_itemNameText.gameObject.SetActive(false);
        }
        else
        {
            m_itemNameText.gameObject.SetActive(!IsDragging);
        }

        // m_startTimeForUseButton starts at 0, so the button stays hidden until a click sets the
        // timer; it then lasts five seconds.
        if (Time.time > m_startTimeForUseButton + 5.0f)
        {
            m_useButton.SetActive(false);
            m_bUseButtonEnabled = false;
        }
        else if (m_bUseButtonEnabled)
        {
            m_useButton.SetActive(!IsDragging);
        }
        else
        {
            m_useButton.SetActive(false);
        }
    }
}
