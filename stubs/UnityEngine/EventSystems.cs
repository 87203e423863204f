// Stand-in for the engine's UnityEngine.EventSystems: the handler interfaces, the pointer event data
// and an event system without a pointing device (no raycast ever finds a UI element; a tap reaches
// the game when a test or the start calls the handler methods with a PointerEventData).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return enabled && gameObject.activeInHierarchy; }
    }

    public class BaseEventData
    {
        protected readonly EventSystem m_eventSystem;
        public BaseEventData(EventSystem eventSystem) { m_eventSystem = eventSystem; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public Vector3 worldPosition;
        public Vector2 screenPosition;
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public bool dragging { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }

        // The engine takes this camera from the raycaster that saw the press; without a device it
        // is whatever the caller set, else the main camera.
        Camera m_pressEventCamera;
        public Camera pressEventCamera
        {
            get { return m_pressEventCamera != null ? m_pressEventCamera : Camera.main; }
            set { m_pressEventCamera = value; }
        }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem s_current;

        // The last enabled event system; a scene without one gets one made on demand, so the
        // game's input code always finds it.
        public static EventSystem current
        {
            get
            {
                if (s_current == null)
                {
                    EventSystem[] all = FindObjectsOfType<EventSystem>();
                    s_current = all.Length > 0 ? all[0] : new GameObject("EventSystem").AddComponent<EventSystem>();
                }
                return s_current;
            }
            set { s_current = value; }
        }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

        // No device: nothing on screen is ever under a pointer.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }

        protected virtual void OnEnable() { s_current = this; }

        protected virtual void OnDisable()
        {
            if (s_current == this) s_current = null;
        }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }
}
