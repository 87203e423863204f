using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class GameInputControl : MonoBehaviour
{
    private TouchInfo touchInfo;
    private int delayInput = 0;
    private int lockCount = 0;
    private bool skipObject = false;
	
    private Vector2 screenPos;

    private bool allowInput = true;

    [SerializeField]
    private float m_dragThreshold = 40;
    [SerializeField]
    private string m_worldMask = "Default";
    [SerializeField]
    private string m_worldNotMask = "NotMain";
    [SerializeField]
    private string m_uiMask = "UI";

    private void BeginTouch(Vector3 loc)
    {
        List<RaycastResult> results = new List<RaycastResult>();
        PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
        pointerEventData.position = loc;

        EventSystem.current.RaycastAll(pointerEventData, results);
        if (results.Count > 0)
        {
            touchInfo.isActive = false;
            return;
        }
        

        touchInfo.touchLoc = loc;
        touchInfo.isActive = true;
        touchInfo.objectHit = null;
        touchInfo.isUI = false;
        touchInfo.isTap = true;
        touchInfo.lastLoc = loc;
        touchInfo.objectDrag = false;

        if (lockCount <= 0)
        {
            RaycastHit col = new RaycastHit();
            //check UI layer first
            Camera activeCam = Utils.GetCameraForLayer(m_worldMask, m_worldNotMask);

            Ray ray = Utils.GetCameraForLayer(m_uiMask, m_worldMask).ScreenPointToRay(touchInfo.touchLoc);
            if (Physics.Raycast(ray, out col, Mathf.Infinity, 1 << LayerMask.NameToLayer(m_uiMask)))
            {
                touchInfo.isUI = true;
                touchInfo.objectHit = col.collider.gameObject;
                if (touchInfo.objectHit != null)
                {
                    touchInfo.objectHit.SendMessage("TouchStart", this, SendMessageOptions.DontRequireReceiver);
                }
            }

            if (!touchInfo.isUI)
            {
                //Check for touched objects
                ray = activeCam.ScreenPointToRay(touchInfo.touchLoc);
                RaycastHit[] cols = Physics.RaycastAll(ray, Mathf.Infinity, 1 << LayerMask.NameToLayer(m_worldMask));
                skipObject = false;
                for (int i = 0; i < cols.Length; i++)
                {
                    if (cols[i].collider.gameObject != null)
                    {
                        cols[i].collider.gameObject.SendMessage("TouchStart", this, SendMessageOptions.DontRequireReceiver);
                        if (!skipObject)
                        {
                            touchInfo.objectHit = cols[i].collider.gameObject;
                            break;
                        }
                        else
                        {
                            skipObject = false; //reset for the next up on the list
                        }
                    }
                }
            }
            if (touchInfo.objectHit == null)
            {
                EventManager.Game.OnMapTapped(activeCam.ScreenToWorldPoint(touchInfo.touchLoc), touchInfo.touchLoc);
            }
        }

        CameraController.instance.StopGlide();
    }

    public void SkipThisObject()
    {
        skipObject = true;
    }

    public void ObjectIsDraggable()
    {
        touchInfo.objectDrag = true;
    }

    private void MoveTouch(Vector3 loc, Vector2 delta)
    {
        if (!touchInfo.isActive) return;

		if (touchInfo.isTap)
        {
            if (Mathf.Abs(loc.x - touchInfo.touchLoc.x) > m_dragThreshold || Mathf.Abs(loc.y - touchInfo.touchLoc.y) > m_dragThreshold)
            {
                touchInfo.isTap = false;	// it's a drag

                if (touchInfo.objectHit != null)
                {
                    touchInfo.objectHit.SendMessage("CanDrag", this, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        if (!touchInfo.isTap)
        {
            if (!touchInfo.objectDrag && touchInfo.isUI == false)
            {
                CameraController.instance.WorldMove(delta);
            }
            else
            {
                if (touchInfo.objectHit != null)
                {
                    touchInfo.objectHit.SendMessage("Drag", SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        touchInfo.lastLoc = loc;
    }

    private void EndTouch(Vector2 delta)
    {
        if (!touchInfo.isActive) return;

        if (touchInfo.isTap)
        {
            if (touchInfo.objectHit != null)
            {
				//tell the item touched that the user tapped on it
                touchInfo.objectHit.SendMessage("Tap", SendMessageOptions.DontRequireReceiver);
            }
        }
        else if (touchInfo.isUI == false && touchInfo.objectDrag == false)
        {
            CameraController.instance.WorldSlide(delta);
        }

        if (touchInfo.objectDrag)
        {
            touchInfo.objectHit.SendMessage("StopDrag", SendMessageOptions.DontRequireReceiver);
        }

        touchInfo.objectDrag = false;
        touchInfo.isActive = false;
        touchInfo.objectHit = null;
        touchInfo.isUI = false;
    }

    public void Update()
    {
        if (!allowInput) return;

        if (GameSystem.IsInputLocked() || MenuController.IsShowing() || !CameraController.Exists() ) return;

        //delay, used to clear any output
        if (delayInput > 0)
        {
            delayInput -= 1;
            if (delayInput < 0)
            {
                delayInput = 0;
            }
            return;
        }

#if UNITY_EDITOR
        if (Input.GetMouseButtonDown(0))
        {
            BeginTouch(Input.mousePosition);
        }
        else if (Input.GetMouseButton(0))
        {
            MoveTouch(Input.mousePosition, new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")));
        }
        else if (Input.GetMouseButtonUp(0))
        {
            EndTouch(new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")));
        }
        
				if (Input.GetAxis ("Mouse ScrollWheel") < 0) {
					CameraController.instance.ScaleByTouchDelta(-1);
				} else if (Input.GetAxis ("Mouse ScrollWheel") > 0) {
					CameraController.instance.ScaleByTouchDelta(1);
				}
#endif

        Touch touch0;
        Touch touch1;

        //Normal count check
        if (Input.touchCount == 1)
        {
            touch0 = Input.GetTouch(0);

            if (touch0.phase == TouchPhase.Began)
            {
                BeginTouch(touch0.position);
            }
            else if (touch0.phase == TouchPhase.Moved)
            {
                MoveTouch(touch0.position, (touch0.position - touchInfo.lastLoc));
            }
            else if (touch0.phase == TouchPhase.Ended)
            {
                EndTouch(touch0.position - touchInfo.lastLoc);
            }

        }
        //Two fingers input
        else if (Input.touchCount == 2)
        {
            touch0 = Input.GetTouch(0);
            touch1 = Input.GetTouch(1);

            CameraController.instance.ScaleByTouch(touch0, touch1);

            if (touch0.phase == TouchPhase.Moved)
            {
                MoveTouch(touch0.position, (touch0.position - touchInfo.lastLoc));
            }

        }
    }
}
