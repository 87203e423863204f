/*
 * Lets the player drag a snail around a tank and lets it drift to a resting spot when released.
 * Tank bounds come from two marker transforms, read as local positions. Update moves the snail
 * only while m_bFloating is set and m_bDragging is not. OnEndDrag sets the resting target and
 * turns floating on, so the snail glides there frame by frame. Switching to another tank respawns
 * it at a random spot.
 */
using UnityEngine;


using UnityEngine.UI;

using UnityEngine.EventSystems;




using System;



public class SnailUpgrade : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField]
    private Transform m_tankTopLeft;
    [SerializeField]
    private Transform m_tankBottomRight;

    /// <summary>
    /// Bounds are read from the markers' local positions on every access, so moving a marker
    /// changes them at once.
    /// </summary>
    public float Left { get { return m_tankTopLeft.transform.localPosition.x; } }
    public float Top { get { return m_tankTopLeft.transform.localPosition.y; } }
    public float Right { get { return m_tankBottomRight.transform.localPosition.x; } }
    public float Bottom { get { return m_tankBottomRight.transform.localPosition.y; } }

    private int m_currentTankIndex;

    private bool m_bDragging;

    private bool m_bFloating;
    private Vector3 m_targetPosition;

    /// <summary>
    /// x spans the tank width, y runs from Bottom up to Bottom + 240, and z is fixed at -4.
    /// </summary>
    private Vector3 GetRandomPosition()
    {
        return new Vector3(
            UnityEngine.Random.Range(Left, Right),
            UnityEngine.Random.Range(Bottom, Bottom + 240),
            -4f );
    }

    void Start()
    {
        BoxCollider boxCollider = GetComponent<BoxCollider>();
        if (boxCollider == null)
        {
            boxCollider = gameObject.AddComponent<BoxCollider>();
        }

        m_currentTankIndex = 0;
        transform.localPosition = GetRandomPosition();

        // The handler is removed in OnDestroy; without that, the event would keep calling into a
        // destroyed object.
        EventManager.Game.SwitchToTank += HandleSwitchToTank;

        SetTargetPositionFromPosition(transform.localPosition);
    }

    void OnDestroy()
    {
        EventManager.Game.SwitchToTank -= HandleSwitchToTank;
    }

    void SetTargetPositionFromPosition(Vector3 pos)
    {
        // Resting height is derived from depth as y = Bottom - 160 * z / 800; for the spawn z of
        // -4 this gives Bottom + 0.8.
        m_targetPosition = new Vector3(pos.x, Bottom - 160 * (pos.z / 800.0f), pos.z);
    }

    void HandleSwitchToTank(int tankIndex)
    {
        // Only a change of tank respawns the snail; the same index leaves it where it is.
        if (tankIndex != m_currentTankIndex)
        {
            transform.localPosition = GetRandomPosition();
            m_currentTankIndex = tankIndex;
        }
    }

    void Update()
    {
        if ( m_bFloating == false || m_bDragging)
            return;

        // Moves at 200 units per second; once within 3 units it snaps to the target and floating
        // stops.
        Vector3 p = Vector3.MoveTowards(transform.localPosition, m_targetPosition, 200 * Time.deltaTime);
        if (Vector3.Distance(p, m_targetPosition) < 3)
        {
            p = m_targetPosition;
            m_bFloating = false;
        }
        transform.localPosition = p;
    }

    #region IBeginDragHandler implementation
    public void OnBeginDrag(PointerEventData eventData)
    {
        m_bDragging = true;
        m_bFloating = false;

        Utils.SetLayerRecursively(gameObject, "NotMain");
        SoundController.PlayEffect("pickSplash");

        // Registers the snail as the dragged object; OnEndDrag clears it again.
        TankDragManager.CurrentlyDragged = transform;
    }
    #endregion

    #region IDragHandler implementation
    public void OnDrag(PointerEventData eventData)
    {
        Vector3 currPos = transform.position;

        // Keeps the snail's current world z, so dragging changes only x and y, with y held at or
        // above Bottom.
        Vector3 touchWorldPos = eventData.pressEventCamera.ScreenToWorldPoint(eventData.position);
        touchWorldPos.z = currPos.z;

        if (touchWorldPos.y < Bottom)
        {
            touchWorldPos.y = Bottom;
        }

        transform.position = touchWorldPos;
    }
    #endregion

    #region IEndDragHandler implementation
    public void OnEndDrag(PointerEventData eventData)
    {
        m_bDragging = false;

        Utils.SetLayerRecursively(gameObject, "Default");
        m_bFloating = true;
        Vector3 touchWorldPos = eventData.pressEventCamera.ScreenToWorldPoint(eventData.position);
        if ( touchWorldPos.y < Bottom)
        {
            touchWorldPos.y = Bottom;
        }

        float yPos = touchWorldPos.y;
        if (yPos < Bottom) yPos = Bottom;
        // The drop height is clamped into Bottom..Bottom + 240 and mapped linearly to z from -805
        // to -5. For a drop at Bottom + 120, mapped is 0.5 and z is -805 + 400 = -405.
        if (yPos > (Bottom + 240) ) yPos = (Bottom + 240);

        float mapped = (yPos - Bottom) / 240f;
        float mappedWithStaticZ = -805 + mapped * (160 * 5);

        // The snail jumps to the touch x and y with the new z at once, while the target uses the
        // clamped height, so Update floats it only vertically into range.
        transform.localPosition = new Vector3(touchWorldPos.x, touchWorldPos.y, mappedWithStaticZ);
        m_targetPosition = new Vector3(touchWorldPos.x, yPos, mappedWithStaticZ);

        TankDragManager.CurrentlyDragged = null;
    }
    #endregion
}
