/*
 * A placeable tank decoration that the player can select, drag, drop and rescale, with position
 * and scale kept in the tank item save data. New items (saved z of -999 or less) drop in from the
 * top of the tank; saved ones are restored where they were. Update floats the item toward
 * m_targetPosition after spawning or a drop, and only on arrival writes position and scale back
 * and saves the game. SetScale saves at once. Pointer and drag handlers raise game events so other
 * systems know an object in the tank is being touched.
 */
using UnityEngine;






using UnityEngine.EventSystems;

using System;



public class TankItemDecoration : SaveableTankItem, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private bool m_bDragging;
    /// <summary>
    /// Lets other code tell whether the player is holding this item.
    /// </summary>
    public bool Dragging { get { return m_bDragging; } }

    private bool m_bFloating;
    private Rigidbody m_rigidbody;
    private Vector3 m_targetPosition;

    #region IBeginDragHandler implementation
    public void OnBeginDrag(PointerEventData eventData)
    {
        m_bDragging = true;
        m_bFloating = false;

        Utils.SetLayerRecursively( gameObject, "NotMain" );
        SoundController.PlayEffect("pickSplash");

        TankDragManager.CurrentlyDragged = transform;
    }
    #endregion

    #region IDragHandler implementation
    public void OnDrag(PointerEventData eventData)
    {
        Vector3 currPos = transform.position;

        // Only x and y follow the touch; world z is kept and y is held at or above the tank
        // bottom.
        Vector3 touchWorldPos = eventData.pressEventCamera.ScreenToWorldPoint(eventData.position);
        touchWorldPos.z = currPos.z;
        if (touchWorldPos.y < Tank.Bottom)
        {
            touchWorldPos.y = Tank.Bottom;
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
        if (touchWorldPos.y < Tank.Bottom)
        {
            touchWorldPos.y = Tank.Bottom;
        }

        float yPos = touchWorldPos.y;
        if (yPos < Tank.Bottom) yPos = Tank.Bottom;
        if (yPos > (Tank.Bottom + 240) ) yPos = (Tank.Bottom + 240);

        float mapped = (yPos - Tank.Bottom) / 240f;
        // Height is clamped into Tank.Bottom..Tank.Bottom + 240 and mapped to z from -805 to -5,
        // so higher drops sit further forward. A drop at Tank.Bottom + 60 gives mapped 0.25 and z
        // -605.
        float mappedWithStaticZ = -805 + mapped * (160 * 5);

        float xPos = touchWorldPos.x;

        // A drop within 50 units of either side snaps to that edge: with Tank.Left at -300, a drop
        // at x -280 targets -300.
        if (xPos < Tank.Left + 50)
        {
            xPos = Tank.Left;
        }

        if (xPos > Tank.Right - 50)
        {
            xPos = Tank.Right;
        }

        // The item shows at the raw touch point right away; Update then floats it to the clamped
        // target.
        transform.localPosition = new Vector3(touchWorldPos.x, touchWorldPos.y, mappedWithStaticZ);
        m_targetPosition = new Vector3(xPos, yPos, mappedWithStaticZ);

        EventManager.Game.OnMouseUpOnObjectInTank();

        TankDragManager.CurrentlyDragged = null;
    }
    #endregion

    public Bounds GetBounds()
    {
        // Uses the first SpriteRenderer found on this object or its children.
        SpriteRenderer s = GetComponentInChildren<SpriteRenderer>();
        return s.bounds;
    }

    #region IPointerDownHandler implementation
    public void OnPointerDown(PointerEventData eventData)
    {
        EventManager.Game.OnTankItemDecorationSelected(this);
        
        EventManager.Game.OnFishInfoPanelHid();

        EventManager.Game.OnMouseDownOnObjectInTank();
    }
    #endregion

    #region IPointerUpHandler implementation
    public void OnPointerUp(PointerEventData eventData)
    {
        EventManager.Game.OnMouseUpOnObjectInTank();
    }
    #endregion

    public void SetScale(Vector3 _Scale)
    {
        this.transform.localScale = _Scale;

        //save
        Data.scale = this.transform.localScale;
        // Scale is written to the save data and saved straight away, while position is saved only
        // when floating ends.
        GameSave.TankItems.SetObject(Data);

        SaveController.SaveGame();
    }

    protected override void OnInit(TankItemSave data, bool bFreshlyCreated)
    {
        base.OnInit(data, bFreshlyCreated);

        // A z of -999 or less marks an item with no placed position yet: it appears at a random x
        // along the top of the tank and floats down to the height derived from its z.
        if (data.position.z <= -999)
        {
            Vector3 pos = new Vector3(UnityEngine.Random.Range(Tank.Left, Tank.Right), Tank.Top, UnityEngine.Random.Range(-5f, -6f));
            m_bFloating = true;
            SetTargetPositionFromPosition(pos);
            transform.localPosition = pos;
        }
        else
        {
            transform.localPosition = data.position;
            transform.localScale = data.scale;
            m_bFloating = false;
        }
    }

    void Awake()
    {
        m_rigidbody = GetComponent<Rigidbody>();
        // Random z in -5..-6 on creation; OnInit sets the local position again afterwards.
        transform.position = new Vector3(transform.position.x, transform.position.y, UnityEngine.Random.Range(-5f, -6f));
    }

    void Update()
    {
        if (!m_bFloating || m_bDragging)
            return;

        Vector3 p = Vector3.MoveTowards(transform.localPosition, m_targetPosition, 200 * Time.deltaTime);
        if (Vector3.Distance(p, m_targetPosition) < 3)
        {
            p = m_targetPosition;
            m_bFloating = false;

            // Saving happens once, on arrival, so the save never holds a half-way position.
            Data.position = m_targetPosition;
            Data.scale = transform.localScale;
            GameSave.TankItems.SetObject(Data);
            SaveController.SaveGame();
        }
        transform.localPosition = p;
    }

    void SetTargetPositionFromPosition(Vector3 pos)
    {
        // Resting y = Tank.Bottom - 160 * z / 800; for z of -5.5 that is Tank.Bottom + 1.1.
        m_targetPosition = new Vector3(pos.x, Tank.Bottom - 160 * ( pos.z / 800.0f ), pos.z);
    }
}
