/// <summary>
/// The magic fish, in the order GameSave.IsFishMagic numbers them (1..7 is Fertility..GoldenGuppy).
/// </summary>
public enum MagicFish
{
    Fertility,
    Sustenance,
    Curing,
    Growth,
    Health,
    Mutation,
    GoldenGuppy
}
