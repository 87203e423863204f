/// <summary>
/// The tutorial steps, in the order they are played. Stored in the save (TutorialStepData.Id) and in
/// serialized fields, so the values must not move.
/// </summary>
public enum TutorialStepId
{
    NONE,
    PlaceEggs,
    UseGrowthHormone,
    DragFishToSellTank,
    HitSellFishButton,
    WaitToSellFish,
    BreedFish,
    Summarize,
    ExitFishStore,
    BuyEnvironmentResearch
}
