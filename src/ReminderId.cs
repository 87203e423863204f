/// <summary>
/// The reminder windows the tutorial can show.
/// </summary>
public enum ReminderId
{
    DragFishToSellTank,
    ResearchEnvironment
}
