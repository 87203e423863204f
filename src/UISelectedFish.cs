/*
 * Frames the selected fish with four corner markers and follows it every frame, in the same way as
 * the decoration marker. A fish whose TankIndex is -1 is ignored, and any earlier target stays in
 * place. Hiding the fish info panel clears the target and parks the marker at (100000, 100000).
 */
using UnityEngine;

public class UISelectedFish : MonoBehaviour
{
    [SerializeField]
    private Transform m_topRight;
    [SerializeField]
    private Transform m_bottomRight;
    [SerializeField]
    private Transform m_bottomLeft;
    [SerializeField]
    private Transform m_topLeft;

    private Fish m_fishToFollow;

	void OnEnable()
    {
        this.transform.position = new Vector3(100000, 100000, 0);
        EventManager.Game.FishSelected += HandleFishTouched;
        EventManager.Game.FishInfoPanelHid += HandleFishInfoPanelHid;
    }

    void OnDisable()
    {
        EventManager.Game.FishSelected -= HandleFishTouched;
        EventManager.Game.FishInfoPanelHid -= HandleFishInfoPanelHid;
    }

    private void HandleFishTouched(Fish fish)
    {
        // only touch fish in a tank
        if (fish.TankIndex == -1)
        {
            return;
        }

        m_fishToFollow = fish;

        Bounds myBounds = m_fishToFollow.GetBounds();
        // Corner offsets are the bounds' extents scaled by this object's local scale, and they are
        // computed only when the fish is selected.
        m_topRight.localPosition = new Vector3(myBounds.extents.x * this.transform.localScale.x, myBounds.extents.y * this.transform.localScale.y, 0);
        m_bottomRight.localPosition = new Vector3(myBounds.extents.x * this.transform.localScale.x, -myBounds.extents.y * this.transform.localScale.y, 0);
        m_bottomLeft.localPosition = new Vector3(-myBounds.extents.x * this.transform.localScale.x, -myBounds.extents.y * this.transform.localScale.y, 0);
        m_topLeft.localPosition = new Vector3(-myBounds.extents.x * this.transform.localScale.x, myBounds.extents.y * this.transform.localScale.y, 0);
    }

    private void HandleFishInfoPanelHid()
    {
        m_fishToFollow = null;
        this.transform.position = new Vector3(100000, 100000, 0);
    }

	void Update()
    {
        if (m_fishToFollow == null)
        {
            return;
        }
        // Tracks the x and y of the fish's root transform; z becomes -5000 while the fish is
        // dragged and 0 otherwise.
        this.transform.position = new Vector3(m_fishToFollow.transform.position.x, m_fishToFollow.transform.position.y, m_fishToFollow.Dragging ? -5000f : 0);
	}
}
