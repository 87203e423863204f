/*
 * Makes the object follow a pointer drag: the pointer's screen position is shifted so the screen
 * middle is the origin, divided by the canvas output scale, and given the object's own z.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIDragAndDrop : MonoBehaviour, IDragHandler, IEventSystemHandler
{
	private CanvasScaler m_canvas;

	private void OnEnable()
	{
		m_canvas = Utils.GetCanvasScalerForObject(base.gameObject);
	}

	public void OnDrag(PointerEventData eventData)
	{
		// This looks the scaler up again if OnEnable found none; the drag is ignored while it is
		// still null.
		if (m_canvas == null)
		{
			m_canvas = Utils.GetCanvasScalerForObject(base.gameObject);
		}
		if (!(m_canvas == null))
		{
			Vector3 outputPosition = eventData.position;
			float outputScale = Utils.GetOutputScale(m_canvas);
			// Example: on a 1920x1080 screen with scale 2, a pointer at (1060, 540) gives (70, 0).
			outputPosition.x -= (float)Screen.width * 0.5f;
			outputPosition.y -= (float)Screen.height * 0.5f;
			outputPosition.x /= outputScale;
			outputPosition.y /= outputScale;
			outputPosition.z = base.transform.position.z;
			base.transform.position = outputPosition;
		}
	}
}
