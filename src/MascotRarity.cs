/// <summary>
/// The rarity FishDefs.GetRarity returns as an int; FishRarity shares these values.
/// </summary>
public enum MascotRarity
{
    Common,
    Uncommon,
    Rare
}
