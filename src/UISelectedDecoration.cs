/*
 * Draws four corner markers around the selected tank decoration and moves them with it every
 * frame. A selection event stores the decoration and places the corners from its bounds. The
 * info-panel-hid event drops the decoration and parks the marker far off-screen. Hiding is done by
 * position rather than by deactivation, so the component stays enabled and subscribed.
 */
using UnityEngine;

public class UISelectedDecoration : MonoBehaviour
{
    [SerializeField]
    private Transform m_topRight;
    [SerializeField]
    private Transform m_bottomRight;
    [SerializeField]
    private Transform m_bottomLeft;
    [SerializeField]
    private Transform m_topLeft;

    private TankItemDecoration m_decorationToFollow;

    void OnEnable()
    {
        // Parked at (100000, 100000) until a decoration is selected.
        this.transform.position = new Vector3(100000, 100000, 0);
        EventManager.Game.TankItemDecorationSelected += HandleTankItemDecorationSelected;
        EventManager.Game.TankItemDecorationInfoPanelHid += HandleTankItemDecorationInfoPanelHid;
    }

    void OnDisable()
    {
        EventManager.Game.TankItemDecorationSelected -= HandleTankItemDecorationSelected;
        EventManager.Game.TankItemDecorationInfoPanelHid -= HandleTankItemDecorationInfoPanelHid;
    }

    private void HandleTankItemDecorationSelected(TankItemDecoration tankItem)
    {
        m_decorationToFollow = tankItem;

        Bounds myBounds = m_decorationToFollow.GetBounds();
        // Each corner sits at the bounds' extents times this object's own local scale. Example:
        // extents (2, 1) with scale (1.5, 1.5) put the top-right corner at (3, 1.5, 0).
        m_topRight.localPosition = new Vector3(myBounds.extents.x * this.transform.localScale.x, myBounds.extents.y * this.transform.localScale.y, 0);
        m_bottomRight.localPosition = new Vector3(myBounds.extents.x * this.transform.localScale.x, -myBounds.extents.y * this.transform.localScale.y, 0);
        m_bottomLeft.localPosition = new Vector3(-myBounds.extents.x * this.transform.localScale.x, -myBounds.extents.y * this.transform.localScale.y, 0);
        m_topLeft.localPosition = new Vector3(-myBounds.extents.x * this.transform.localScale.x, myBounds.extents.y * this.transform.localScale.y, 0);
    }

    private void HandleTankItemDecorationInfoPanelHid()
    {
        m_decorationToFollow = null;
        this.transform.position = new Vector3(100000, 100000, 0);
    }

    void Update()
    {
        if (m_decorationToFollow == null)
        {
            return;
        }
        // Follows the first child SpriteRenderer of the decoration rather than its root, and moves
        // to z -100 while the decoration is being dragged.
        this.transform.position = new Vector3(m_decorationToFollow.GetComponentInChildren<SpriteRenderer>().transform.position.x, m_decorationToFollow.GetComponentInChildren<SpriteRenderer>().transform.position.y, m_decorationToFollow.Dragging ? -100 : 0);
    }
}
