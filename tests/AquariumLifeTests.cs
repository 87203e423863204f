/*
 * Drives the game through boots, restarts after simulated time away, item uses and fish drags,
 * then checks the fish, tanks and tutorial state in GameSave against the balances, inventory and
 * user data held by PlayFabServerStandIn. Effects that land some frames later are awaited with
 * Until rather than asserted at once. Each Fact starts from BootToGame, and most hatch the starter
 * eggs first, which the counts here take to give seven fish. Tank index 0 is the main tank and -1
 * the breeding tank.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using UnityEngine;
using Xunit;

public class AquariumLifeTests : GameTest
{
    /// <summary>
    /// Reads GameSave afresh on every call, so lambdas passed to Until see the latest fish.
    /// </summary>
    static List<FishData> AllFish { get { return GameSave.Fish.GetObjects(); } }

    static int Uses(string id)
    {
        // Sums RemainingUses over every server inventory entry with that id, counting a null as 0,
        // so an item that is used up and one never owned both give 0.
        return PlayFabServerStandIn.GetInventory().Where(i => i.ItemId == id).Sum(i => i.RemainingUses ?? 0);
    }

    /// <summary>The first fish in the tank dragged onto the other tank.</summary>
    static void Drag(string from, string to) { DragOnto(Tank(from).Fish[0].gameObject, Tank(to).gameObject); }

    [Fact]
    public void FirstPlaySetsUpTheProfileAndASecondStartContinuesIt()
    {
        BootToGame();
        // A first play starts both currencies at the configured amounts, with six tanks indexed -3
        // to 2 and a breeding tank (-1) that holds two fish.
        Assert.Equal(GameSettings.startingCoins, PlayFabServerStandIn.GetBalance("CN"));
        Assert.Equal(GameSettings.startingGems, PlayFabServerStandIn.GetBalance("GM"));
        // Sorting the indexes makes the check independent of the order the tanks are saved in.
        Assert.Equal(new[] { -3, -2, -1, 0, 1, 2 }, GameSave.Tanks.GetObjects().Select(t => t.tankIndex).OrderBy(i => i));
        Assert.Equal(2, GameSave.GetCapacityForTankIndex(-1));
        Assert.Equal(TutorialStepData.TutorialState.Active, GameSave.GetTutorialState(TutorialStepId.PlaceEggs));

        // Changing only the server balance before the restart shows that the second start loads
        // the existing profile instead of making a new one.
        PlayFabServerStandIn.SetBalance("CN", 42);
        RestartGameAfter(TimeSpan.FromMinutes(5));
        Assert.Equal(42, PlayFabServerStandIn.GetBalance("CN"));
        Assert.Equal(42, GameSave.GetCurrency("CN"));
        // Still six tanks, so the second start adds no duplicates.
        Assert.Equal(6, GameSave.Tanks.GetObjects().Count);
    }

    [Fact]
    public void DaysAwayAgeTheFishMakeSomeSickAndKillSome()
    {
        BootToGame();
        HatchStarterFish();
        RestartGameAfter(TimeSpan.FromDays(3));
        // Ageing happens in a daily check that runs after the restart, so this polls instead of
        // asserting straight away.
        Until(() => AllFish.All(f => f.age >= GameSettings.ageUntilAdult), "the daily check ageing the fish");
        Assert.Contains(AllFish, f => f.infested > 0);
        Assert.Contains(AllFish, f => f.health == 0);
        // A fish's status label is its child object named "Canvas"; the info button toggles it for
        // the main tank's fish.
        Func<bool> labelShown = () => Tank("MainTank").Fish.Any(f => f.transform.Find("Canvas").gameObject.activeSelf);
        Tap("Canvas/GameView/InfoButton");
        // One frame lets the toggle take effect before the label is read.
        Frames(1);
        Assert.True(labelShown(), "the info button showed no fish status");
        Tap("Canvas/GameView/InfoButton");
        Frames(1);
        Assert.False(labelShown(), "the info button did not hide the fish status");
        // Body 8 with fin 12 is one of the starter species, and a breed price above zero marks it
        // as discovered.
        Assert.True(GameSave.GetBreedPrice(8, 12) > 0, "the grown species is discovered");
        // Waits until the JSON saved under "fish0" holds the first fish's current age; for
        // example, age 5 must appear as "age":5.
        Until(() => PlayFabServerStandIn.GetUserData("fish0").Contains("\"age\":" + AllFish[0].age), "the aged fish saved");
    }

    [Fact]
    public void EggsHatchTheStarterSetFirstThenFishOfTheirType()
    {
        BootToGame();
        HatchStarterFish();
        // Every hatched fish goes into the main tank, and the common eggs are used up.
        Assert.All(AllFish, f => Assert.Equal(0, f.tankIndex));
        Assert.Contains(AllFish, f => f.bodyType == 8 && f.finType == 12);
        Assert.Equal(0, Uses("supplies_eggs_common"));
        Assert.Equal(TutorialStepData.TutorialState.Complete, GameSave.GetTutorialState(TutorialStepId.PlaceEggs));

        PlayFabServerStandIn.GrantItems(new[] { "supplies_eggs_uncommon" });
        RestartGameAfter(TimeSpan.Zero);
        UIInventoryItem eggs = InInventory("supplies_eggs_uncommon");
        Touch(eggs.gameObject);
        Touch(eggs.transform.Find("UseButton").gameObject);
        Until(() => AllFish.Count > 7, "the uncommon eggs hatching");
        // Skip(7) passes over the seven starter fish. An uncommon species has body and fin both
        // equal to 2 mod 4, for example body 6 with fin 10.
        Assert.All(AllFish.Skip(7), f => Assert.True(f.bodyType % 4 == 2 && f.finType % 4 == 2, "an uncommon species"));
        Assert.Equal(0, Uses("supplies_eggs_uncommon"));
    }

    [Fact]
    public void FeedingFillsHungryFishAndOverfeedingCostsHealth()
    {
        BootToGame();
        HatchStarterFish();
        RestartGameAfter(TimeSpan.FromHours(10));
        // Ten hours away leave every fish below 50 food, so one dose of food cannot reach the cap
        // of 100.
        Until(() => AllFish.All(f => f.food < 50), "hungry fish");
        // Snapshots keyed by fish id, because the fish objects are read fresh after each dose.
        Dictionary<int, int> food = AllFish.ToDictionary(f => f.id, f => f.food), health = AllFish.ToDictionary(f => f.id, f => f.health);

        Use("food");
        // One dose adds exactly 50 to each fish, and health stays the same.
        Until(() => AllFish.All(f => f.food == food[f.id] + 50), "fed fish");
        Assert.All(AllFish, f => Assert.Equal(health[f.id], f.health));

        Use("food");
        Until(() => AllFish.All(f => f.food == 100), "overfed fish");
        // The second dose caps food at 100 and takes overfedPenalty from health, stopping at 0; if
        // health were 10 and the penalty 25, the result would be 0.
        Assert.All(AllFish, f => Assert.Equal(Math.Max(0, health[f.id] - GameSettings.overfedPenalty), f.health));
        // The food item is still in the server inventory after two doses.
        Assert.Contains(PlayFabServerStandIn.GetInventory(), i => i.ItemId == "food");
    }

    /// <summary>
    /// Counts fish whose infested value equals kind; the Facts here use 1 for fungus and 2 for ick.
    /// </summary>
    static int Sick(int kind) { return AllFish.Count(f => f.infested == kind); }

    static void UseAll(string id)
    {
        // Uses every remaining dose one at a time. Before the next dose, it waits until the server
        // count drops by exactly one. Until runs before left is decremented, so the lambda
        // compares against the current value.
        for (int left = Uses(id); left > 0; left--)
        {
            Use(id);
            Until(() => Uses(id) == left - 1, "a dose of " + id + " consumed");
            Frames(5);
        }
    }

    [Fact]
    public void TreatmentsCureTheirOwnSicknessAndMedicineHealsButNotInAnEmptyTank()
    {
        BootToGame();
        PlayFabServerStandIn.GrantItems(new[] { "supplies_fungaltreatment", "supplies_icktreatment", "supplies_medicine_generic" });
        RestartGameAfter(TimeSpan.Zero);
        // Medicine used while no fish exist is not consumed, so all three uses remain; one real
        // dose later leaves two.
        Use("supplies_medicine_generic");
        Frames(30);
        Assert.Equal(3, Uses("supplies_medicine_generic"));

        HatchStarterFish();
        RestartGameAfter(TimeSpan.FromHours(20));
        Until(() => AllFish.All(f => f.age >= GameSettings.ageUntilAdult), "the daily check ageing the fish");
        int ick = Sick(2), fungal = Sick(1);
        Assert.True(ick > 0 && fungal > 0, "fish sick with ick and with fungus");
        UseAll("supplies_icktreatment");
        Assert.True(Sick(2) < ick, "ick cured");
        // The ick treatment leaves the count of fungal fish unchanged, which shows that each
        // treatment cures only its own sickness.
        Assert.Equal(fungal, Sick(1));
        UseAll("supplies_fungaltreatment");
        Assert.True(Sick(1) < fungal, "fungus cured");

        Dictionary<int, int> health = AllFish.ToDictionary(f => f.id, f => f.health);
        // At least one fish must be alive but hurt, or the healing could not be seen.
        Assert.Contains(AllFish, f => f.health > 0 && f.health < GameSettings.maxHealth);
        Use("supplies_medicine_generic");
        Until(() => Uses("supplies_medicine_generic") == 2, "a dose of medicine consumed");
        Until(() => AllFish.Any(f => f.health > health[f.id]), "the medicine healing");
        // Dead fish stay at 0. Every other fish gains at least medicineBaseEffect, capped at
        // maxHealth; for example, if maxHealth were 100, a fish at 95 with an effect of 10 must
        // reach 100.
        Assert.All(AllFish, f => Assert.True(health[f.id] == 0 ? f.health == 0 : f.health >= Math.Min(GameSettings.maxHealth, health[f.id] + GameSettings.medicineBaseEffect)));
    }

    [Fact]
    public void PotionsHatchGrowBreedAndBirthAtOnce()
    {
        BootToGame();
        string[] potions = { "supplies_hatchingformula", "supplies_growthhormone", "supplies_allurepotion", "supplies_gestationpotion" };
        PlayFabServerStandIn.GrantItems(potions);
        RestartGameAfter(TimeSpan.Zero);
        Use("supplies_growthhormone");
        // Growth hormone used before any fish exist leaves one use for the dose given after
        // hatching.
        Frames(30);
        Assert.Equal(1, Uses("supplies_growthhormone"));

        Use("supplies_eggs_common");
        // The hatching formula hatches the eggs just placed into seven fish; 300 is a longer wait
        // limit for Until.
        Use("supplies_hatchingformula");
        Until(() => AllFish.Count == 7, "the formula hatching the eggs", 300);
        Use("supplies_growthhormone");
        Until(() => AllFish.All(f => f.age >= GameSettings.ageUntilAdult), "the hormone growing the fish", 300);

        Use("supplies_allurepotion");
        Until(() => GameSave.IsTankItemInTank("supplies_allurepotion", -1), "the potion in the breeding tank");
        Drag("MainTank", "BreedingTank");
        Drag("MainTank", "BreedingTank");
        // The short wait limit of 10 shows that the allure potion in the breeding tank starts a
        // pregnancy almost at once.
        Until(() => AllFish.Any(f => f.ageToBirth > 0), "the potion's instant breeding", 10);

        Drag("BreedingTank", "MainTank");
        Use("supplies_gestationpotion");
        // The gestation potion brings the birth forward, adding exactly one fish.
        Until(() => AllFish.Count == 8, "the potion's instant birth", 300);
        Assert.All(potions, id => Assert.Equal(0, Uses(id)));
    }

    [Fact]
    public void TwoAdultsBreedInTheBreedingTankAndTheBabyIsBornLater()
    {
        BootToGame();
        HatchStarterFish();
        RestartGameAfter(TimeSpan.FromHours(3));
        Until(() => AllFish.All(f => f.age >= GameSettings.ageUntilAdult), "adult fish");
        // Each Drag moves the main tank's first fish, so these two ids are the pair that goes into
        // the breeding tank.
        int a = Tank("MainTank").Fish[0].Id, b = Tank("MainTank").Fish[1].Id;
        Drag("MainTank", "BreedingTank");
        Drag("MainTank", "BreedingTank");
        Frames(30);
        // Thirty frames after the pair arrives, neither fish is pregnant yet.
        Assert.DoesNotContain(AllFish, f => f.ageToBirth > 0);
        // A restart before the pair has bred: the breeder counts the pair it finds at its start.
        RestartGameAfter(TimeSpan.Zero);
        Until(() => AllFish.Any(f => f.ageToBirth > 0), "the breeding");
        // Exactly one fish is pregnant, and the stud is whichever of the pair it isn't.
        FishData mother = AllFish.Single(f => f.ageToBirth > 0), stud = GameSave.Fish.GetObject(mother.id == a ? b : a);
        Assert.Equal(-1, mother.tankIndex);
        Assert.Equal(0, stud.tankIndex);
        // The due age is the mother's age plus agesOfPregnancy.
        Assert.Equal(mother.age + GameSettings.agesOfPregnancy, mother.ageToBirth);

        // The mother is by then the only fish in the breeding tank, so she is the one moved back.
        Drag("BreedingTank", "MainTank");
        RestartGameAfter(TimeSpan.FromHours(1));
        Until(() => AllFish.Count == 8, "the birth");
        FishData baby = AllFish.Single(f => f.age < GameSettings.ageUntilAdult);
        // Each of the baby's types is the parents' average using integer division, for example
        // body 8 and 11 give 9.
        Assert.Equal((mother.bodyType + stud.bodyType) / 2, baby.bodyType);
        Assert.Equal((mother.finType + stud.finType) / 2, baby.finType);
        Assert.Equal(stud.bodyType, baby.parent2.bodyType);
        Assert.Equal(0, baby.tankIndex);
    }

    /// <summary>
    /// Reads the text of the alert popup's message.
    /// </summary>
    static string AlertMessage() { return GameObject.Find("Canvas/AlertPop/Window/Message").GetComponent<UnityEngine.UI.Text>().text; }

    [Fact]
    public void TheBreedingTankRefusesBabiesAndAThirdFish()
    {
        BootToGame();
        HatchStarterFish();
        // Fish that have just hatched are too young, so the drag is refused with the adulthood
        // alert and the breeding tank stays empty.
        Drag("MainTank", "BreedingTank");
        Until(() => AlertMessage().Contains("ADULTHOOD"), "the too-young alert");
        Assert.Empty(GameSave.GetFishDataListForTankIndex(-1));

        RestartGameAfter(TimeSpan.FromHours(3));
        Until(() => AllFish.All(f => f.age >= GameSettings.ageUntilAdult), "adult fish");
        // Three adults are dragged in one after another. The third is refused with the full-tank
        // alert, and two fish stay.
        for (int i = 0; i < 3; i++) Drag("MainTank", "BreedingTank");
        Until(() => AlertMessage().Contains("ONLY HOLD 2 FISH"), "the breeding-tank-full alert");
        Assert.Equal(2, GameSave.GetFishDataListForTankIndex(-1).Count);
    }
}
