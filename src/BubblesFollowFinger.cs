/*
 * Moves a bubble particle emitter to the first touch point each frame and plays it, stopping it
 * when no finger is down. Pressing an object in the tank turns dragging off until release, and
 * while it is off the bubbles are stopped.
 */
using UnityEngine;

public class BubblesFollowFinger : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem bubbles;

    [SerializeField]
    private Camera cameraReference;

    public bool AllowDragging = true;

    private void Start()
    {
        EventManager.Game.MouseDownOnObjectInTank += ToggleOff;
        EventManager.Game.MouseUpOnObjectInTank += ToggleOn;
    }

    private void OnDisable()
    {
        EventManager.Game.MouseDownOnObjectInTank -= ToggleOff;
        EventManager.Game.MouseUpOnObjectInTank -= ToggleOn;
    }

    private void Update()
    {
        if (!AllowDragging)
        {
            if (bubbles.isPlaying)
            {
                bubbles.Stop();
            }

            return;
        }

        if (Input.touchCount >= 1)
        {
            Vector3 pos = cameraReference.ScreenToWorldPoint(Input.GetTouch(0).position);
            // Only x and y come from the converted touch point; z keeps the object's own depth.
            transform.position = new Vector3(pos.x, pos.y, transform.position.z);
            bubbles.Play();
        }
        else if (bubbles.isPlaying)
        {
            bubbles.Stop();
        }
    }

    private void ToggleOff()
    {
        AllowDragging = false;
    }

    private void ToggleOn()
    {
        AllowDragging = true;
    }
}
