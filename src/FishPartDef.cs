/*
 * Plain record for one fish body or fin part, deserialized from JSON.
 */
using UnityEngine;

public class FishPartDef
{
    public int Id;
    public string Name;
    public int Value;
}
