/*
 * Holds the game's tuning numbers as static fields with built-in defaults, alongside constants for
 * special tank indexes, fish part counts, magic fish pairs and game-time conversion.
 * LoadFromSwrveResource and LoadFromPlayfab overwrite the same statics from two remote sources.
 * Scalars are read with the current value as the fallback, so an absent key keeps whatever was
 * there. List values are parsed from JSON and replace the whole array only when their key is
 * present. The Swrve loader uses camelCase keys and the PlayFab loader PascalCase, except the two
 * feature flags, which are lower camelCase in both.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using SwrveUnity.ResourceManager;

public class GameSettings
{
	/// <summary>
	/// Compile-time constants, unlike the statics further down that the loaders may change.
	/// </summary>
	public const int fishSaveBatchCount = 10;
	public const int tankSaveBatchCount = 5;

	/// <summary>
	/// Three entries, the same count as numTanks; neither loader changes it.
	/// </summary>
	public static int[] tankCapacity = new int[]{21, 21, 21};
	
	/// <summary>
	/// Not read by either loader, so it stays 120 unless other code assigns it.
	/// </summary>
	public static int dailyCheckInSeconds = 120;
	
	// Gold and Gem Values
	public static int startingCoins = 500;
	public static int startingGems = 100;
	
	/// <summary>
	/// How long do apples take to hatch based on tier? (in hours)
	/// </summary>
	public static int[] breedingDuration = { 3, 3, 3 };
	
	/// <summary>
	/// Kept apart from the game-time constants at the end of the class; both loaders may replace
	/// it.
	/// </summary>
	public static int secondsPerAge = 450;
	
	/// <summary>
	/// How long do allure potions last? (in seconds)
	/// </summary>
	public static int allurePotionDuration = 300;
	
	/// <summary>
	/// How long fish be broke about being sold (in seconds)
	/// </summary>
	public static int mascotSaleDuration = 90;
	
	/// <summary>
	/// How long fish be broke about a combined fish failure (in seconds)
	/// </summary>
	public static int mascotBreakDuration = 3600;
	
	/// <summary>
	/// What is the cost of skipping the Breaking Phase? (in gems)
	/// </summary>
	public static int mascotBreakSkipCost = 10;
	
	/// <summary>
	/// What percent chance for a fish store to use its attraction (50% if 50, etc)
	/// </summary>
	public static int fishStoreAttractionChance = 50;
	
	/// <summary>
	/// The age at which fish are considered a teenager. (non-inclusive, 5 = 5 is still baby)
	/// </summary>
	public static int ageUntilTeen = 6;
	
	/// <summary>
	/// The age at which fish are considered 'adult'. (non-inclusive, 25 = 25 is still teenager)
	/// </summary>
	public static int ageUntilAdult = 20;
	
	/// <summary>
	/// How long is the pregnancy across? (in ages)
	/// </summary>
	public static int agesOfPregnancy = 4;
	
	/// <summary>
	/// What is max health, for comparison purposes?
	/// </summary>
	public static int maxHealth = 300;
	
	/// <summary>
	/// If a fish is overfed, how much health will be taken for each meal?
	/// </summary>
	public static int overfedPenalty = 6;
	
	/// <summary>
	/// If a fish is starved, how much health will be taken for each meal?
	/// </summary>
	public static int starvationPenalty = 3;
	
	/// <summary>
	/// If a fish is sick, how much health will be taken per meal as they fight off their sickness?
	/// </summary>
	public static int sicknessPenalty = 1;
	
	//  ---------- Medicine varaties ---------
	public static int medicineBaseEffect = 60;
	public static int medicineRandomEffect = 40;
	
	/// <summary>
	/// Loaded under magicFishOfHealthBenefit by the Swrve loader and MagicFishOfHealthBenefit by
	/// the PlayFab loader.
	/// </summary>
	public static int magicFishOfHealthBenefit = 3;
	
	public static int temperatureRegulatorChance = 40;
	public static int temperatureRegulatorBenefit = 3;
	
	public static int aerationSystemChance = 40;
	public static int aerationSystemBenefit = 3;
	
	public static int powerFilterChance = 40;
	public static int powerFilterBenefit = 3;
	
	// `..........  Healthy Bonuses ---------
	public static int[]	environmentEffectOnCommon = { 3, 9, 12, 15 };
	/// <summary>
	/// Each environment and food array holds four entries per rarity by default. A loaded JSON list
	/// replaces the array with whatever length the config gives, so two items would leave a
	/// two-entry array.
	/// </summary>
	public static int[] environmentEffectOnUncommon = { -3, 3, 6, 9 };
	public static int[] environmentEffectOnRare = { -57, -18, -9, 0 };
	
	// ---------- Infestation Variables ----------
	public static int infestationBaseChance = 2;
	public static int infestationChanceRange = 10000;
	public static int infestationSpreadChance = 6;
	public static int infestationOldAgeThreshold = 600;
	public static int infestationOldAgeChance = 15;
	/// <summary>
	/// plantOfCuringDivisor and cleaningSnailDivisor are the only non-constant floats, so both
	/// loaders read them as floats rather than ints.
	/// </summary>
	public static float plantOfCuringDivisor = 2;
	
	// ---------- Infestation Cleaning ----------
	public static int cleaningSnailChance = 50;
	public static float cleaningSnailDivisor = 2;
	
	// ---------- Fed Bonuses ----------
	public static int[] foodEffectOnCommon = { 10, 5, 3, 1 };
	public static int[] foodEffectOnUncommon = { 20, 10, 6, 3 };
	public static int[] foodEffectOnRare = { 30, 20, 10, 5 };

	/// <summary>
	/// Stored as ints, so the config text must be an integer such as 0 or 1; text such as true
	/// fails integer conversion in GetAttribute and throws.
	/// </summary>
	public static int offerwallEnabled = 0;
	public static int hourlyRewardsEnabled = 0;

	// Revive fish
	public static int costToReviveFish = 2;

    /// <summary>
    /// Instance fields, unlike the statics around them, so reading them needs a GameSettings
    /// object; their x and y equal the constant velocity limits below.
    /// </summary>
    public Vector3 fishMinVelocityVector = new Vector3(5.0f, 5.0f, 0.0f);
    public Vector3 fishMaxVelocityVector = new Vector3(300.0f, 25.0f, 0.0f);

    /// <summary>
    /// numTanks matches the three entries of tankCapacity; the special indexes that follow are all
    /// negative and distinct from each other.
    /// </summary>
    public const int numTanks = 3;
    public const int breedingTankIndex = -1;
    public const int salesTankIndex = -2;
    public const int salesTank2Index = -3;
    public const int noTankIndex = -999;

    public const int maxNumInventoryItems = 6;

    public const int babyFishId = 999;
    /// <summary>
    /// DataStorage.LoadFishDefsFromSwrveResource reads exactly this many body and fin entries from
    /// keys body0 to body20 and fin0 to fin20.
    /// </summary>
    public const int fishNumBodyTypes = 21;
    public const int fishNumFinTypes = 21;
    public const int fishNumFrames = 8;
    public const float fishMinVelocityX = 5.0f;
    public const float fishMaxVelocityX = 300.0f;
    public const float fishMinVelocityY = 5.0f;
    public const float fishMaxVelocityY = 25.0f;

    /// <summary>
    /// Each magic fish is one body/fin pair of type ids. Under FishDefs.GetRarity, fertility 9 and
    /// 7 is Rare, health 6 and 2 is Uncommon, and sustenance 8 and 12 is Common.
    /// </summary>
    public const int magicFishFertilityBody = 9;
    public const int magicFishFertilityFin = 7;
    public const int magicFishSustenanceBody = 8;
    public const int magicFishSustenanceFin = 12;
    public const int magicFishCuringBody = 18;
    public const int magicFishCuringFin = 15;
    public const int magicFishGrowthBody = 15;
    public const int magicFishGrowthFin = 8;
    public const int magicFishHealthBody = 6;
    public const int magicFishHealthFin = 2;
    public const int magicFishMutationBody = 19;
    public const int magicFishMutationFin = 3;
    public const int magicFishGoldenGuppyBody = 7;
    public const int magicFishGoldenGuppyFin = 13;
    
    /// <summary>
    /// One game year is 7200 real seconds and one game month 600, a ratio of 12. The reciprocals
    /// turn real seconds into game time, so 3600 seconds is 0.5 year or 6 months.
    /// </summary>
    public const float gameYearToRealSeconds = 7200.0f;
    public const float realSecondsToGameYear = 1.0f / gameYearToRealSeconds;
    public const float gameMonthToRealSeconds = 600.0f;
    public const float realSecondsToGameMonth = 1.0f / gameMonthToRealSeconds;

    /// <summary>
    /// Scalar fields go through SwrveResource.GetAttribute with each field's current value as the
    /// fallback. List fields need their key in res.Attributes and are parsed as JSON int lists.
    /// Text that is not valid JSON throws out of the method, so the fields after it keep their
    /// previous values.
    /// </summary>
    public static void LoadFromSwrveResource(SwrveResource res)
    {
        startingCoins = res.GetAttribute("startingCoins", startingCoins);
        startingGems = res.GetAttribute("startingGems", startingGems);
        
        // The parsed length becomes the new tier count: [2,4] leaves breedingDuration with two
        // entries.
        if (res.Attributes.ContainsKey("breedingDuration"))
        {
            List<int> newList = JsonConvert.DeserializeObject<List<int>>(res.Attributes["breedingDuration"]);
            breedingDuration = newList.ToArray();
        }
        
        secondsPerAge = res.GetAttribute("secondsPerAge", secondsPerAge);
        allurePotionDuration = res.GetAttribute("allurePotionDuration", allurePotionDuration);
        mascotSaleDuration = res.GetAttribute("mascotSaleDuration", mascotSaleDuration);
        mascotBreakDuration = res.GetAttribute("mascotBreakDuration", mascotBreakDuration);
        mascotBreakSkipCost = res.GetAttribute("mascotBreakSkipCost", mascotBreakSkipCost);
        fishStoreAttractionChance = res.GetAttribute("fishStoreAttractionChance", fishStoreAttractionChance);
        ageUntilTeen = res.GetAttribute("ageUntilTeen", ageUntilTeen);
        ageUntilAdult = res.GetAttribute("ageUntilAdult", ageUntilAdult);
        agesOfPregnancy = res.GetAttribute("agesOfPregnancy", agesOfPregnancy);
        maxHealth = res.GetAttribute("maxHealth", maxHealth);
        overfedPenalty = res.GetAttribute("overfedPenalty", overfedPenalty);
        starvationPenalty = res.GetAttribute("starvationPenalty", starvationPenalty);
        sicknessPenalty = res.GetAttribute("sicknessPenalty", sicknessPenalty);
        medicineBaseEffect = res.GetAttribute("medicineBaseEffect", medicineBaseEffect);
        medicineRandomEffect = res.GetAttribute("medicineRandomEffect", medicineRandomEffect);
        magicFishOfHealthBenefit = res.GetAttribute("magicFishOfHealthBenefit", magicFishOfHealthBenefit);
        temperatureRegulatorChance = res.GetAttribute("temperatureRegulatorChance", temperatureRegulatorChance);
        temperatureRegulatorBenefit = res.GetAttribute("temperatureRegulatorBenefit", temperatureRegulatorBenefit);
        aerationSystemChance = res.GetAttribute("aerationSystemChance", aerationSystemChance);
        aerationSystemBenefit = res.GetAttribute("aerationSystemBenefit", aerationSystemBenefit);
        powerFilterChance = res.GetAttribute("powerFilterChance", powerFilterChance);
        powerFilterBenefit = res.GetAttribute("powerFilterBenefit", powerFilterBenefit);
        
        // The three environment lists load independently, so one rarity's list can be replaced
        // while the others keep their defaults.
        if (res.Attributes.ContainsKey("environmentEffectOnCommon"))
        {
            List<int> newList = JsonConvert.DeserializeObject<List<int>>(res.Attributes["environmentEffectOnCommon"]);
            environmentEffectOnCommon = newList.ToArray();
        }
        
        if (res.Attributes.ContainsKey("environmentEffectOnUncommon"))
        {
            List<int> newList = JsonConvert.DeserializeObject<List<int>>(res.Attributes["environmentEffectOnUncommon"]);
            environmentEffectOnUncommon = newList.ToArray();
        }
        
        if (res.Attributes.ContainsKey("environmentEffectOnRare"))
        {
            List<int> newList = JsonConvert.DeserializeObject<List<int>>(res.Attributes["environmentEffectOnRare"]);
            environmentEffectOnRare = newList.ToArray();
        }
        
        infestationBaseChance = res.GetAttribute("infestationBaseChance", infestationBaseChance);
        infestationChanceRange = res.GetAttribute("infestationChanceRange", infestationChanceRange);
        infestationSpreadChance = res.GetAttribute("infestationSpreadChance", infestationSpreadChance);
        infestationOldAgeThreshold = res.GetAttribute("infestationOldAgeThreshold", infestationOldAgeThreshold);
        infestationOldAgeChance = res.GetAttribute("infestationOldAgeChance", infestationOldAgeChance);
        plantOfCuringDivisor = res.GetAttribute("plantOfCuringDivisor", plantOfCuringDivisor);
        cleaningSnailChance = res.GetAttribute("cleaningSnailChance", cleaningSnailChance);
        cleaningSnailDivisor = res.GetAttribute("cleaningSnailDivisor", cleaningSnailDivisor);
        
        // Food lists follow the same pattern as the environment lists: each is replaced only when
        // its own key is present.
        if (res.Attributes.ContainsKey("foodEffectOnCommon"))
        {
            List<int> newList = JsonConvert.DeserializeObject<List<int>>(res.Attributes["foodEffectOnCommon"]);
            foodEffectOnCommon = newList.ToArray();
        }
        
        if (res.Attributes.ContainsKey("foodEffectOnUncommon"))
        {
            List<int> newList = JsonConvert.DeserializeObject<List<int>>(res.Attributes["foodEffectOnUncommon"]);
            foodEffectOnUncommon = newList.ToArray();
        }
        
        if (res.Attributes.ContainsKey("foodEffectOnRare"))
        {
            List<int> newList = JsonConvert.DeserializeObject<List<int>>(res.Attributes["foodEffectOnRare"]);
            foodEffectOnRare = newList.ToArray();
        }
        offerwallEnabled = res.GetAttribute("offerwallEnabled", offerwallEnabled);
        hourlyRewardsEnabled = res.GetAttribute("hourlyRewardsEnabled", hourlyRewardsEnabled);

        costToReviveFish = res.GetAttribute("costToReviveFish", costToReviveFish);
    }

    /// <summary>
    /// Sets the same fields as LoadFromSwrveResource, but from a plain dictionary with PascalCase
    /// keys and scalars converted by GetAttribute below. An entry whose text cannot be converted to
    /// its field's type throws, and every field after it keeps its earlier value.
    /// </summary>
    public static void LoadFromPlayfab(Dictionary<string, string> values)
    {
        startingCoins = GetAttribute(values, "StartingCoins", startingCoins);
        startingGems = GetAttribute(values, "StartingGems", startingGems);

        // A present key whose text is not a JSON int list throws from JsonConvert at this point.
        if (values.ContainsKey("BreedingDuration"))
        {
            List<int> newList = JsonConvert.DeserializeObject<List<int>>(values["BreedingDuration"]);
            breedingDuration = newList.ToArray();
        }

        secondsPerAge = GetAttribute(values, "SecondsPerAge", secondsPerAge);
        allurePotionDuration = GetAttribute(values, "AllurePotionDuration", allurePotionDuration);
        mascotSaleDuration = GetAttribute(values, "MascotSaleDuration", mascotSaleDuration);
        mascotBreakDuration = GetAttribute(values, "MascotBreakDuration", mascotBreakDuration);
        mascotBreakSkipCost = GetAttribute(values, "MascotBreakSkipCost", mascotBreakSkipCost);
        fishStoreAttractionChance = GetAttribute(values, "FishStoreAttractionChance", fishStoreAttractionChance);
        ageUntilTeen = GetAttribute(values, "AgeUntilTeen", ageUntilTeen);
        ageUntilAdult = GetAttribute(values, "AgeUntilAdult", ageUntilAdult);
        agesOfPregnancy = GetAttribute(values, "AgesOfPregnancy", agesOfPregnancy);
        maxHealth = GetAttribute(values, "MaxHealth", maxHealth);
        overfedPenalty = GetAttribute(values, "OverfedPenalty", overfedPenalty);
        starvationPenalty = GetAttribute(values, "StarvationPenalty", starvationPenalty);
        sicknessPenalty = GetAttribute(values, "SicknessPenalty", sicknessPenalty);
        medicineBaseEffect = GetAttribute(values, "MedicineBaseEffect", medicineBaseEffect);
        medicineRandomEffect = GetAttribute(values, "MedicineRandomEffect", medicineRandomEffect);
        magicFishOfHealthBenefit = GetAttribute(values, "MagicFishOfHealthBenefit", magicFishOfHealthBenefit);
        temperatureRegulatorChance = GetAttribute(values, "TemperatureRegulatorChance", temperatureRegulatorChance);
        temperatureRegulatorBenefit = GetAttribute(values, "TemperatureRegulatorBenefit", temperatureRegulatorBenefit);
        aerationSystemChance = GetAttribute(values, "AerationSystemChance", aerationSystemChance);
        aerationSystemBenefit = GetAttribute(values, "AerationSystemBenefit", aerationSystemBenefit);
        powerFilterChance = GetAttribute(values, "PowerFilterChance", powerFilterChance);
        powerFilterBenefit = GetAttribute(values, "PowerFilterBenefit", powerFilterBenefit);
        
        if (values.ContainsKey("EnvironmentEffectOnCommon"))
        {
            List<int> newList = JsonConvert.DeserializeObject<List<int>>(values["EnvironmentEffectOnCommon"]);
            environmentEffectOnCommon = newList.ToArray();
        }

        if (values.ContainsKey("EnvironmentEffectOnUncommon"))
        {
            List<int> newList = JsonConvert.DeserializeObject<List<int>>(values["EnvironmentEffectOnUncommon"]);
            environmentEffectOnUncommon = newList.ToArray();
        }

        if (values.ContainsKey("EnvironmentEffectOnRare"))
        {
            List<int> newList = JsonConvert.DeserializeObject<List<int>>(values["EnvironmentEffectOnRare"]);
            environmentEffectOnRare = newList.ToArray();
        }
        
        infestationBaseChance = GetAttribute(values, "InfestationBaseChance", infestationBaseChance);
        infestationChanceRange = GetAttribute(values, "InfestationChanceRange", infestationChanceRange);
        infestationSpreadChance = GetAttribute(values, "InfestationSpreadChance", infestationSpreadChance);
        infestationOldAgeThreshold = GetAttribute(values, "InfestationOldAgeThreshold", infestationOldAgeThreshold);
        infestationOldAgeChance = GetAttribute(values, "InfestationOldAgeChance", infestationOldAgeChance);
        // T is inferred as float from the default here, so 0.5 loads; the same text given for an
        // int field would throw.
        plantOfCuringDivisor = GetAttribute(values, "PlantOfCuringDivisor", plantOfCuringDivisor);
        cleaningSnailChance = GetAttribute(values, "CleaningSnailChance", cleaningSnailChance);
        cleaningSnailDivisor = GetAttribute(values, "CleaningSnailDivisor", cleaningSnailDivisor);

        if (values.ContainsKey("FoodEffectOnCommon"))
        {
            List<int> newList = JsonConvert.DeserializeObject<List<int>>(values["FoodEffectOnCommon"]);
            foodEffectOnCommon = newList.ToArray();
        }
        if (values.ContainsKey("FoodEffectOnUncommon"))
        {
            List<int> newList = JsonConvert.DeserializeObject<List<int>>(values["FoodEffectOnUncommon"]);
            foodEffectOnUncommon = newList.ToArray();
        }
        if (values.ContainsKey("FoodEffectOnRare"))
        {
            List<int> newList = JsonConvert.DeserializeObject<List<int>>(values["FoodEffectOnRare"]);
            foodEffectOnRare = newList.ToArray();
        }
        
        offerwallEnabled = GetAttribute(values, "offerwallEnabled", offerwallEnabled);
        hourlyRewardsEnabled = GetAttribute(values, "hourlyRewardsEnabled", hourlyRewardsEnabled);
        costToReviveFish = GetAttribute(values, "CostToReviveFish", costToReviveFish);
    }

	/// <summary>
	/// Converts the string with Convert.ChangeType using the invariant culture, so "1.5" parses
	/// the same on every locale. Bad text throws rather than falling back to the
	/// default.
	/// </summary>
	public static T GetAttribute<T>(Dictionary<string, string> attributes, string attributeName, T defaultValue)
	{
		// A present key with a null value falls back to the default, just as an absent key does;
		// with no StartingCoins entry and a default of 500, the result is 500.
		if (attributes.ContainsKey(attributeName))
		{
			string attributeValue = attributes[attributeName];
			if (attributeValue != null)
			{
				// ChangeType parses the text into typeof(T), so "42" with T int gives 42; it
				// returns an object, hence the cast back to T.
				return (T)System.Convert.ChangeType(attributeValue, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
			}
		}
		return defaultValue;
	}
}
