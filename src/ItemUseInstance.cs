/*
 * Plain data holder pairing an inventory item with a tank system and a world position.
 */
using UnityEngine;

public class ItemUseInstance
{
    public InventoryItem Item;
    public TankSystem Tank;
    public Vector3 WorldPos;
}
