/*
 * Holds the body and fin part definitions and combines one body type and one fin type into a
 * fish's value, display name and rarity. Parts are found by their Id field, not by array position.
 */
using UnityEngine;
using SwrveUnity.ResourceManager;
using Newtonsoft.Json;

public class FishDefs
{
    public FishPartDef[] Bodies;
    public FishPartDef[] Fins;

    public FishPartDef GetBodyDef(int bodyType)
    {
        return System.Array.Find(Bodies, x => x.Id == bodyType);
    }

    public FishPartDef GetFinDef(int finType)
    {
        return System.Array.Find(Fins, x => x.Id == finType);
    }

    public int GetValue(int bodyType, int finType)
    {
        // Ids below 0 or at or above the array length return -1 before any lookup.
        if (bodyType < 0 || finType < 0 || bodyType >= Bodies.Length || finType >= Fins.Length)
            return -1;

        FishPartDef bodyPart = GetBodyDef(bodyType);
        FishPartDef finPart = GetFinDef(finType);

        return bodyPart.Value + finPart.Value;
    }

    public string GetName(int bodyType, int finType, bool bExcludeMagicFish = false)
    {
        // Unless excluded, a match from GameSave.IsFishMagic takes precedence: its result minus
        // one is cast to MagicFish, and that fish's name is used when non-empty.
        if (!bExcludeMagicFish)
        {
            // quickly check if this is a magic fish
            int magicFish = GameSave.IsFishMagic(bodyType, finType);
            if (magicFish > -1)
            {
                string magicFishName = GameSave.GetMagicFishName((MagicFish)(magicFish - 1));
                if (!string.IsNullOrEmpty(magicFishName))
                    return magicFishName;
            }
        }

        if (bodyType < 0 || finType < 0 || bodyType >= Bodies.Length || finType >= Fins.Length)
            return string.Empty;

        FishPartDef bodyPart = GetBodyDef(bodyType);
        FishPartDef finPart = GetFinDef(finType);

        // The fin name comes first, so fin Spotted with body Guppy gives Spotted Guppy.
        return finPart.Name + " " + bodyPart.Name;
    }

    /// <summary>
    /// Rare beats Uncommon: body 4 with fin 6 is all even, and (6-2)%4 is 0, so Uncommon; body 4
    /// with fin 8 gives Common.
    /// </summary>
    public int GetRarity(int bodyType, int finType)
    {
        // determine fish rarity based on body and fin type (this should match the definitions)
        if (bodyType % 2 == 1 || finType % 2 == 1)
            return (int)MascotRarity.Rare;
        else if ((bodyType - 2) % 4 == 0 || (finType - 2) % 4 == 0)
            return (int)MascotRarity.Uncommon;
        return (int)MascotRarity.Common;
    }
}
