using UnityEngine;

/// <summary>
/// What GameInputControl knows of the current touch: where it is, what it hit, and whether it is a
/// tap, a drag or on the UI.
/// </summary>
public struct TouchInfo
{
    public bool isActive;
    public bool isTap;
    public bool isUI;
    public bool objectDrag;
    public GameObject objectHit;
    public Vector3 touchLoc;
    public Vector2 lastLoc;
}
