using UnityEngine;

// The TankDragManager only stores which item the player
// is currently dragging.
public class TankDragManager
{
	/// <summary>
	/// Null when nothing is being dragged.
	/// </summary>
	public static Transform CurrentlyDragged;
}
