using UnityEngine;

/// <summary>
/// A grid tile used by construction, with a facing of East, West or NorthEast.
/// </summary>
[System.Serializable]
public class FishStoreConstructionTile
{
    public int X;
    public int Y;
    
    public enum OrientationType
    {
        East,
        West,
        NorthEast
    }
    
    public OrientationType Orientation;
}
