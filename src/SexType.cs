/// <summary>
/// A fish-store customer's gender, which picks the customer window's graphic.
/// </summary>
public enum SexType
{
    MALE,
    FEMALE
}
