using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Per-breed value and price table covering every body and fin pair, stored flat in Entries.
/// </summary>
public class BreedInfo
{
    public int NumBodies = 0;
    public int NumFins = 0;

    public List<BreedInfoEntry> Entries = new List<BreedInfoEntry>();

    /// <summary>
    /// The table is rebuilt when its stored size is not 21×21 or any value differs from the fish
    /// definitions.
    /// </summary>
    public void EnsureUpToDate()
    {
        if (NumBodies != 21 || NumFins != 21)
        {
            RefreshEntries();
        }
        else
        {
            // Ok, our breed entries data matches the number of
            // bodies and fins, so let's check if the values
            // have been changed in our fish-breed definitions
            if (HaveValuesChanged())
            {
                RefreshEntries();
            }
        }
    }

    /// <summary>
    /// Out-of-range pairs log an error and return -1.
    /// </summary>
    public int GetValue(int bodyType, int finType)
    {
        int index = GetIndex(bodyType, finType);
        if (index < 0 || index >= Entries.Count)
        {
            DebugTool.LogError("Invalid index!!!");
            return -1;
        }

        return Entries[index].Value;
    }

    public int GetDefaultPrice(int bodyType, int finType)
    {
        int index = GetIndex(bodyType, finType);
        if (index < 0 || index >= Entries.Count)
        {
            DebugTool.LogError("Invalid index!!!");
            return -1;
        }

        return Entries[index].DefaultPrice;
    }

    /// <summary>
    /// A Price of -1 doubles as "not discovered", so callers cannot tell a bad index from an
    /// undiscovered breed.
    /// </summary>
    public int GetPrice(int bodyType, int finType)
    {
        int index = GetIndex(bodyType, finType);
        if (index < 0 || index >= Entries.Count)
        {
            DebugTool.LogError("Invalid index!!!");
            return -1;
        }

        return Entries[index].Price;
    }

    public void SetPrice(int bodyType, int finType, int price)
    {
        int index = GetIndex(bodyType, finType);
        if (index < 0 || index >= Entries.Count)
        {
            DebugTool.LogError("Invalid index!!!");
            return;
        }

        Entries[index].Price = price;
    }

    /// <summary>
    /// Gets the number of breeds discovered by the player (aka, are displayable in the trade window).
    /// </summary>
    /// <returns>the number of breeds discovered</returns>
    public int GetNumBreedsDiscovered()
    {
        int count = 0;
        foreach (BreedInfoEntry entry in Entries)
        {
            if (entry.Price > -1)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Gets the number of breeds discovered by the player (aka, are displayable in the trade window) for the given rarity.
    /// </summary>
    /// <returns>the number of breeds discovered for that rarity</returns>
    public int GetNumBreedsDiscoveredOfRarity(int rarity)
    {
        int count = 0;
        // Scans all 21×21 pairs and counts only discovered breeds whose rarity matches.
        for (int bodyType = 0; bodyType < 21; bodyType++)
        {
            for (int finType = 0; finType < 21; finType++)
            {
                if (GetPrice(bodyType, finType) > -1)
                {
                    if (DataStorage.FishDefs.GetRarity(bodyType, finType) == rarity)
                    {
                        count++;
                    }
                }
            }
        }
        return count;
    }

    private int GetIndex(int bodyType, int finType)
    {
        // Flat index is row * NumBodies + column. With 21×21, (8,12) gives 8*21+12 = 180. NumFins
        // must be nonzero for the modulo.
        return (bodyType * NumBodies) + (finType % NumFins);
    }

    private bool HaveValuesChanged()
    {
        for (int bodyType = 0; bodyType < 21; bodyType++)
        {
            for (int finType = 0; finType < 21; finType++)
            {
                // Stops at the first mismatch, since any single change is enough to force a
                // rebuild.
                if (GetValue(bodyType, finType) != DataStorage.FishDefs.GetValue(bodyType, finType))
                {
                    return true;
                }
            }
        }
        return false;
    }

    private void RefreshEntries()
    {
        DebugTool.Log("BreedInfo: Refreshing entries...");
        // Built in a new list and swapped in at the end, so Entries is never seen half-filled.
        List<BreedInfoEntry> newEntries = new List<BreedInfoEntry>();
        for (int bodyType = 0; bodyType < 21; bodyType++)
        {
            for (int finType = 0; finType < 21; finType++)
            {
                BreedInfoEntry entry = new BreedInfoEntry();
                if (bodyType < NumBodies && finType < NumFins)
                {
                    // If we have data for that fish/index, let's just copy it over,
                    // unless the value is now different than the one we have stored.
                    BreedInfoEntry existingEntry = Entries[GetIndex(bodyType, finType)];
                    // A changed value gets a new rolled default price, but the player's current
                    // price and discovery state are kept.
                    if (GetValue(bodyType, finType) != DataStorage.FishDefs.GetValue(bodyType, finType))
                    {
                        SetValue(ref entry, DataStorage.FishDefs.GetValue(bodyType, finType));
                        entry.Price = existingEntry.Price;
                    }
                    else
                    {
                        entry.Value = existingEntry.Value;
                        entry.DefaultPrice = existingEntry.DefaultPrice;
                        entry.Price = existingEntry.Price;
                    }
                }
                else
                {
                    // If we don't have data for this new fish-index, that means it is new,
                    // so let's set up the price for it, etc.
                    SetValue(ref entry, DataStorage.FishDefs.GetValue(bodyType, finType));
                    // Breeds with no previous data start undiscovered.
                    entry.Price = -1;   // not discovered yet
                }
				newEntries.Add(entry);
            }
        }
        // The size must be set to 21×21 before the GetIndex calls below, which depend on it.
        Entries = newEntries;
        NumBodies = 21;
        NumFins = 21;

        // set up pricing for curated breeds       
        BreedInfoEntry e = null;
        // Fixed values for hand-picked breeds. They are applied after the copy, so each rebuild
        // rerolls their default price.
        e = Entries[GetIndex(8, 8)];            //lac_longnose_fin
        SetValue(ref e, 20);
        e = Entries[GetIndex(10, 10)];          //paper_frill_fin
        SetValue(ref e, 33);
        e = Entries[GetIndex(2, 6)];            //glasseye_splash_tail
        SetValue(ref e, 33);
        e = Entries[GetIndex(6, 14)];           //ribbon_funny_fin
        SetValue(ref e, 33);
        e = Entries[GetIndex(17, 9)];           //stubby_pout_fin
        SetValue(ref e, 45);

        e = Entries[GetIndex(1, 2)];            // buttface_splash_tail
        SetValue(ref e, 30);

        e = Entries[GetIndex(9, 7)];            // electric_pennant
        SetValue(ref e, 70);
        e = Entries[GetIndex(8, 12)];           //lac_draped	
        SetValue(ref e, 48);
        e = Entries[GetIndex(18, 15)];          //tear_fabulous_fin
        SetValue(ref e, 70);
        e = Entries[GetIndex(15, 8)];           //serpent_longnose_fin
        SetValue(ref e, 70);

        e = Entries[GetIndex(6, 2)];            //ribbon_splash_tail
        SetValue(ref e, 55);
        e = Entries[GetIndex(19, 3)];           //trigger_cloud_tail
        SetValue(ref e, 95);

        e = Entries[GetIndex(7, 13)];           // right_horn_swimmer_fin
        SetValue(ref e, 190);
    }

    private static void SetValue(ref BreedInfoEntry entry, int value)
    {
        entry.Value = value;
        // The default price is the value shifted up or down by a fifth, with equal odds. For 20,
        // it is 16 or 24. Integer division gives a shift of 0 for values under 5.
        int range = value / 5; // +- 20% of the EV value
        // The integer Range excludes its maximum, giving 0–99. Values 0–49 pick the lower price.
        int pos = UnityEngine.Random.Range(0, 100);
        if (pos <= 49) range *= -1;
        entry.DefaultPrice = value + range;
    }
}

public class BreedInfoEntry
{
    public int Value; // the "true" value of this breed (i.e. the object worthValue)
    public int DefaultPrice; // the default initial price for this breed
    public int Price; // the current price we display in the UI
}
