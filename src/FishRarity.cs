/// <summary>
/// A species' rarity, compared as an int with FishDefs.GetRarity (same values as MascotRarity).
/// </summary>
public enum FishRarity
{
    Common,
    Uncommon,
    Rare
}
