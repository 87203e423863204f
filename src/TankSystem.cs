/*
 * Runs one on-screen aquarium: it loads the fish and placed items saved for its tank index,
 * instantiates their prefabs, and keeps live Fish and TankItem lists in step with GameSave as game
 * events arrive. Enabling subscribes to the EventManager.Game events and calls Init, and disabling
 * unsubscribes and destroys everything spawned. Most handlers first drop events whose tank index
 * differs from this tank's. They then edit the saved FishData or TankItemSave records, report
 * analytics and call SaveController.SaveGame. Switching tanks reuses the same component:
 * SetTankIndex clears the scene objects, re-registers as GameControl's current tank and reruns
 * Init.
 */
using PlayFab;
using PlayFab.Json;
using System.Collections.Generic;
using UnityEngine;

public class TankSystem : MonoBehaviour
{
	/// <summary>
	/// Parent transform for spawned fish; SpawnFish attaches each new fish GameObject here.
	/// </summary>
	[SerializeField]
	private Transform m_fishRoot;
	[SerializeField]
	private GameObject m_fishPrefab;
	/// <summary>
	/// Passed unchanged, together with m_fishType, to every Fish.Init call.
	/// </summary>
	[SerializeField]
	private float m_fishScale;
	[SerializeField]
	private FishPrefabs.PrefabType m_fishType;
	[SerializeField]
	private Transform m_itemsRoot;
	/// <summary>
	/// Corner markers whose local x and y give the Left, Top, Right and Bottom bounds used for
	/// random fish placement.
	/// </summary>
	[SerializeField]
	private Transform m_tankTopLeft;
	[SerializeField]
	private Transform m_tankBottomRight;

	/// <summary>
	/// Selects which saved tank this component shows, and Init filters fish, items and TankData by
	/// it. A value of -1 skips registering as current tank, ignores SwitchToTank and selection
	/// cycling, skips the critical check, and places fish at z 0.
	/// </summary>
	[SerializeField]
	private int m_tankIndex = 0;

	/// <summary>
	/// Backdrop roots, of which Init activates exactly one for indices 0, 1, 2, -2 and -3; for any
	/// other index they are left as they were.
	/// </summary>
	[SerializeField]
	private GameObject m_coralReefTankArt;
	[SerializeField]
	private GameObject m_atlantisTankArt;
	[SerializeField]
	private GameObject m_muddyRiverTankArt;
	[SerializeField]
	private GameObject m_rockyShoreTankArt;

	/// <summary>
	/// Saved TankData whose tankIndex matches, found in Init and read by Capacity.
	/// </summary>
	private TankData m_tankData;
	/// <summary>
	/// Live fish components in spawn order; the selection index points into this list.
	/// </summary>
	private List<Fish> m_fish = new List<Fish>();
	/// <summary>
	/// Live tank items; the count at the moment of adding sets each new item's depth in
	/// AddTankItem.
	/// </summary>
	private List<TankItem> m_tankItems = new List<TankItem>();
	/// <summary>
	/// Position in m_fish of the selected fish, or -1 after cycling through an empty tank.
	/// </summary>
	private int m_selectedFishIndex = 0;

	public int TankIndex														{ get { return m_tankIndex; } }
	public int NumFish															{ get { return m_fish.Count; } }
	public List<Fish> Fish														{ get { return m_fish; } }
	public int Capacity															{ get { return m_tankData.capacity; } }

	/// <summary>
	/// Bounds come from local positions, so they are relative to each marker's parent rather than
	/// world space.
	/// </summary>
	public float Left															{ get { return m_tankTopLeft.transform.localPosition.x; } }
	public float Top															{ get { return m_tankTopLeft.transform.localPosition.y; } }
	public float Right															{ get { return m_tankBottomRight.transform.localPosition.x; } }
	public float Bottom															{ get { return m_tankBottomRight.transform.localPosition.y; } }

	public delegate void CriticalFailEvent();
	/// <summary>
	/// Raised by CheckForCriticalThreshold after it requests a gift; being static, one subscription
	/// hears every tank.
	/// </summary>
	public static event CriticalFailEvent OnCriticalFail;

	public delegate void MedicineTipEvent();
	/// <summary>
	/// Raised after fungal or ick treatment, even when no fish were cured.
	/// </summary>
	public static event MedicineTipEvent OnUsedMedicine;

	/// <summary>
	/// Places an inventory item dropped on this tank at worldPos. Eggs and the allure potion get a
	/// saved TankItemSave record so they persist across loads, while any other id is spawned from
	/// its prefab without a save record.
	/// </summary>
	public void InventoryItemUsed(InventoryItem item, Vector3 worldPos) {
		DebugTool.Log("Inventory item used on tank - item: " + item.ItemId + " tank: " + TankIndex);
		switch (item.ItemId) {
			case "supplies_eggs_common":
			case "supplies_eggs_uncommon":
			case "supplies_eggs_rare":
			case "supplies_eggs_legendary":
				// The placement time is taken from the server clock rather than the device clock.
				TankItemSave tankItemSave = new TankItemSave();
				tankItemSave.tankIndex = TankIndex;
				tankItemSave.objectType = item.ItemId;
				tankItemSave.timePlacedInTank = GameSystem.GetCurrentServerDateTime();
				tankItemSave.position = worldPos;

				// Stored in GameSave.TankItems first; SpawnSaveableTankItem then builds the scene
				// object from this same record.
				GameSave.TankItems.SetObject(tankItemSave);
				AddTankItem(SpawnSaveableTankItem(tankItemSave, true));

				AnalyticSystem.ReportEvent("FT2.ACTION.DROP_EGGS", new Dictionary<string, object>() {
					{ "itemId", item.ItemId },
					{ "tank", TankIndex }
				});
				break;
			case "supplies_allurepotion":
				// Only one potion record is kept, so a repeat use stacks duration instead of
				// spawning a second object: with 100 seconds left and a duration of 300, the
				// record ends with 400.
				TankItemSave potionItemSave = GameSave.GetTankItemData("supplies_allurepotion");
				if (potionItemSave != null) { //already has a potion placed
					potionItemSave.secondsToLive = potionItemSave.secondsToLive + GameSettings.allurePotionDuration;
					GameSave.TankItems.SetObject(potionItemSave);	//save the tankItem with it's updated data - the tank item should update itself (ie: it will reference this potionItemSave)
				}
				else {
					TankItemSave allurePotionSave = new TankItemSave();
					allurePotionSave.tankIndex = TankIndex;
					allurePotionSave.objectType = item.ItemId;
					allurePotionSave.timePlacedInTank = GameSystem.GetCurrentServerDateTime();
					allurePotionSave.secondsToLive = GameSettings.allurePotionDuration;
					allurePotionSave.position = worldPos;

					GameSave.TankItems.SetObject(allurePotionSave);	//save the data first so the tankItem can use it
					AddTankItem(SpawnSaveableTankItem(allurePotionSave, true));
				}

				AnalyticSystem.ReportEvent("FT2.ACTION.USE_OTHER_CONSUMABLES", new Dictionary<string, object>() {
					{ "itemId", "supplies_allurepotion" },
					{ "tank", TankIndex }
				});
				break;
			default:
				// SpawnTankItem returns null when the id has no prefab; AddTankItem then logs a
				// warning and adds nothing.
				AddTankItem(SpawnTankItem(item.ItemId, true, worldPos));
				break;
		}
	}

	/// <summary>
	/// Each += here has a matching -= in OnDisable, so a disabled tank reacts to none of these
	/// events.
	/// </summary>
	private void OnEnable() {
		EventManager.Game.AddFishToTank				+= HandleAddFishToTank;
		EventManager.Game.RemoveFishFromTank		+= HandleRemoveFishFromTank;
		EventManager.Game.SpawnNewFishInTank		+= HandleSpawnNewFishInTank;
		EventManager.Game.TankItemRemoved			+= HandleTankItemRemoved;
		EventManager.Game.AddDecorationToTank		+= HandleAddDecorationToTank;
		EventManager.Game.RemoveDecorationFromTank	+= HandleRemoveDecorationFromTank;
		EventManager.Game.DecorationAddedToTank		+= HandleDecorationAddedToTank;
		EventManager.Game.SwitchToTank				+= HandleSwitchToTank;

		EventManager.Game.EggsHatched				+= HandleEggsHatched;

		EventManager.Game.FoodDropped				+= HandleFoodDropped;

		EventManager.Game.FungalTreatmentUsed		+= HandleFungalTreatmentUsed;
		EventManager.Game.GestationPotionUsed		+= HandleGestationPotionUsed;
		EventManager.Game.GrowthHormoneUsed			+= HandleGrowthHormoneUsed;
		EventManager.Game.IckTreatmentUsed			+= HandleIckTreatmentUsed;
		EventManager.Game.MedicineUsed				+= HandleMedicineUsed;

		EventManager.Game.FishSelected				+= HandleFishSelected;
		EventManager.Game.SelectNextFish			+= HandleSelectNextFish;
		EventManager.Game.SelectPreviousFish		+= HandleSelectPreviousFish;

		//Register with the CurrentTank if you are the current tank
		if (m_tankIndex != -1) {
			// Registration happens before Init, so GameControl already points at this tank while
			// fish and items spawn and CheckForCriticalThreshold runs.
			GameControl.Instance.CurrentTankIndex = m_tankIndex;
			GameControl.Instance.CurrentTank = this;
		}

		Init();
	}

	/// <summary>
	/// Tears down only scene objects; saved fish and item records stay in GameSave, so re-enabling
	/// rebuilds the same contents through Init.
	/// </summary>
	private void OnDisable() {
		EventManager.Game.AddFishToTank				-= HandleAddFishToTank;
		EventManager.Game.RemoveFishFromTank		-= HandleRemoveFishFromTank;
		EventManager.Game.SpawnNewFishInTank		-= HandleSpawnNewFishInTank;
		EventManager.Game.TankItemRemoved			-= HandleTankItemRemoved;
		EventManager.Game.AddDecorationToTank		-= HandleAddDecorationToTank;
		EventManager.Game.RemoveDecorationFromTank	-= HandleRemoveDecorationFromTank;
		EventManager.Game.DecorationAddedToTank		-= HandleDecorationAddedToTank;
		EventManager.Game.SwitchToTank				-= HandleSwitchToTank;

		EventManager.Game.EggsHatched				-= HandleEggsHatched;

		EventManager.Game.FoodDropped				-= HandleFoodDropped;

		EventManager.Game.FungalTreatmentUsed		-= HandleFungalTreatmentUsed;
		EventManager.Game.GestationPotionUsed		-= HandleGestationPotionUsed;
		EventManager.Game.GrowthHormoneUsed			-= HandleGrowthHormoneUsed;
		EventManager.Game.IckTreatmentUsed			-= HandleIckTreatmentUsed;
		EventManager.Game.MedicineUsed				-= HandleMedicineUsed;

		EventManager.Game.FishSelected				-= HandleFishSelected;
		EventManager.Game.SelectNextFish			-= HandleSelectNextFish;
		EventManager.Game.SelectPreviousFish		-= HandleSelectPreviousFish;

		RemoveAllFish();
		RemoveAllTankItems();
	}

	/// <summary>
	/// Entry point for callers outside the event system; it behaves exactly like the AddFishToTank
	/// event, including ignoring other tank indices.
	/// </summary>
	public void HandleAddFishToTankPublic(int fishId, int tankIndex, Vector3 position) {
		HandleAddFishToTank(fishId, tankIndex, position);
	}

	/// <summary>
	/// Looks up the saved FishData by id and spawns it at position, ignoring ids with no record. No
	/// capacity check is made here; HandleSpawnNewFishInTank does that before raising this event.
	/// </summary>
	private void HandleAddFishToTank(int fishId, int tankIndex, Vector3 position) {
		if (tankIndex != TankIndex)
			return;

		FishData fishData = GameSave.Fish.GetObject(fishId);
		if (fishData != null)
			AddFish(SpawnFish(fishData, position));
	}

	private void HandleRemoveFishFromTank(int fishId, int tankIndex) {
		if (tankIndex != TankIndex)
			return;

		// Matches by Id, so only the first fish with that id is removed.
		Fish fish = m_fish.Find(x => x.Id == fishId);
		if (fish != null) {
			fish.ChangeToSwimState_Request();
			RemoveFish(fish);
		}
	}

	private void HandleSpawnNewFishInTank(int fishId, int tankIndex, Vector3 position) {
		// With Capacity 10 and 10 fish already spawned, the request is dropped and no
		// AddFishToTank event is raised.
		if (tankIndex != TankIndex || NumFish >= Capacity) {
			return;
		}

		// Re-raised as AddFishToTank, which reaches HandleAddFishToTank on this tank and any other
		// listener.
		EventManager.Game.OnAddFishToTank(fishId, TankIndex, position);
	}

	/// <summary>
	/// Not filtered by tank index; RemoveTankItem ignores items this tank does not hold but still
	/// saves the game.
	/// </summary>
	private void HandleTankItemRemoved(TankItem item) {
		RemoveTankItem(item);
	}

	private void HandleAddDecorationToTank(string decorationId, int tankIndex, Vector3 position) {
		if (tankIndex != TankIndex)
			return;

		// The decoration must already exist in GameSave.TankItems, since this path looks the
		// record up by id.
		TankItemSave tankItem = GameSave.TankItems.GetObject(decorationId);
		if (tankItem != null)
			AddTankItem(SpawnSaveableTankItem(tankItem, true));
	}

	private void HandleRemoveDecorationFromTank(string decorationId, int tankIndex) {
		if (tankIndex != TankIndex)
			return;

		TankItem tankItem = m_tankItems.Find(x => x.Id == decorationId);
		if (tankItem != null)
			RemoveTankItem(tankItem);
	}

	/// <summary>
	/// Receives the record itself, so no GameSave lookup happens before spawning.
	/// </summary>
	private void HandleDecorationAddedToTank(TankItemSave itemSave, int tankIndex) {
		if (tankIndex != TankIndex)
			return;

		AddTankItem(SpawnSaveableTankItem(itemSave, true));
	}

	private void HandleSwitchToTank(int tankIndex) {
		// A tank of index -1 never switches; any other tank rebuilds itself for the new index
		// unless it already shows it.
		if (TankIndex != -1 && tankIndex != TankIndex) {  //Yeah should be observer/update but lazy...
			SetTankIndex(tankIndex);
		}
	}

	/// <summary>
	/// Hatches a batch of fish for the egg type at position. The first hatch in a save ignores
	/// objectType and spawns the starter set, then records the once-only flag so later hatches use
	/// the type-specific rolls.
	/// </summary>
	private void HandleEggsHatched(string objectType, int tankIndex, Vector3 position, int secondsSinceHatching) {
		if (tankIndex != TankIndex)
			return;

		if (!GameSave.HasTriggeredOnce("UsedStarterEggs")) {
			SpawnInitialFish(position, secondsSinceHatching);
			GameSave.TriggerOnce("UsedStarterEggs");
		} else {
			switch (objectType) {
				case "supplies_eggs_common":
					string fishNames = string.Empty;
					// Integer Random.Range excludes its upper bound, so the base is 3 or 4, and
					// owning the fertility plant adds 1, giving 3 to 5 eggs.
					int eggsToHatch = Random.Range(0, 2) + 3;
					// + upgrade fertility plant
					eggsToHatch += GameSave.IsInventoryItemAcquired("upgrade_plant of egg fertility") ? 1 : 0;
					int spawned = 0;
					for (int i = 0; i < eggsToHatch; i++) {
						// Common rolls give body and fin types from 0, 4, 8, 12, 16 and 20.
						int bodyType = Random.Range(0, 6) * 4;
						int finType = Random.Range(0, 6) * 4;
						// SpawnNewFishInTank can refuse a fish, so spawned counts successes only
						// while fishNames lists every rolled pair.
						if (GameControl.Instance.SpawnNewFishInTank(bodyType, finType, TankIndex, position, secondsSinceHatching))
							spawned++;

						fishNames += (i > 0 ? "," : string.Empty) + DataStorage.FishDefs.GetName(bodyType, finType);
					}
					AnalyticSystem.ReportEvent("FT2.ACTION.EGGS_HATCH", new Dictionary<string, object>() {
												{ "schoolCount", spawned },
												{ "itemId", "supplies_eggs_common" },
												{ "fishSpecies", fishNames },
												{ "eggFertilityPlant", GameSave.IsInventoryItemAcquired("upgrade_plant of egg fertility") } });
					break;
				case "supplies_eggs_uncommon":
					string fishNames1 = string.Empty;
					int eggsToHatch1 = Random.Range(0, 2) + 3;
					// + upgrade fertility plant
					eggsToHatch1 += GameSave.IsInventoryItemAcquired("upgrade_plant of egg fertility") ? 1 : 0;
					int spawned1 = 0;
					for (int i = 0; i < eggsToHatch1; i++) {
						// Uncommon types are 2 plus a multiple of 4: 2, 6, 10, 14 or 18.
						int bodyType = 2 + Random.Range(0, 5) * 4;
						int finType = 2 + Random.Range(0, 5) * 4;
						if (GameControl.Instance.SpawnNewFishInTank(bodyType, finType, TankIndex, position, secondsSinceHatching))
							spawned1++;

						fishNames1 += (i > 0 ? "," : string.Empty) + DataStorage.FishDefs.GetName(bodyType, finType);
					}
					AnalyticSystem.ReportEvent("FT2.ACTION.EGGS_HATCH", new Dictionary<string, object>() {
												{ "schoolCount", spawned1 },
												{ "itemId", "supplies_eggs_uncommon" },
												{ "fishSpecies", fishNames1 },
												{ "eggFertilityPlant", GameSave.IsInventoryItemAcquired("upgrade_plant of egg fertility") } });
					break;
				case "supplies_eggs_rare":
					string fishNames2 = string.Empty;
					int eggsToHatch2 = Random.Range(0, 2) + 3;
					// + upgrade fertility plant
					eggsToHatch2 += GameSave.IsInventoryItemAcquired("upgrade_plant of egg fertility") ? 1 : 0;
					int spawned2 = 0;
					for (int i = 0; i < eggsToHatch2; i++) {
						// Rare types are odd, 1 plus twice a value from 0 to 9, giving 1 to 19.
						int bodyType = 1 + Random.Range(0, 10) * 2;
						int finType = 1 + Random.Range(0, 10) * 2;
						if (GameControl.Instance.SpawnNewFishInTank(bodyType, finType, TankIndex, position, secondsSinceHatching))
							spawned2++;

						fishNames2 += (i > 0 ? "," : string.Empty) + DataStorage.FishDefs.GetName(bodyType, finType);
					}
					AnalyticSystem.ReportEvent("FT2.ACTION.EGGS_HATCH", new Dictionary<string, object>() {
												{ "schoolCount", spawned2 },
												{ "itemId", "supplies_eggs_rare" },
												{ "fishSpecies", fishNames2 },
												{ "eggFertilityPlant", GameSave.IsInventoryItemAcquired("upgrade_plant of egg fertility") } });
					break;
			}
		}

		// Runs after every hatch in this tank, the starter set included.
		GameControl.Instance.ResetDailyCheck();
	}

	/// <summary>
	/// Feeds every fish saved for this tank, whatever its health.
	/// </summary>
	private void HandleFoodDropped(int tankIndex, Vector3 position) {
		if (tankIndex != TankIndex)
			return;

		List<FishData> data = GameSave.GetFishDataListForTankIndex(tankIndex);

		foreach (FishData item in data) {
			// Each drop adds 50 food, capped at 100, and any overflow costs overfedPenalty health
			// (not below 0), also totalled in overfedDamage. For example, food 70 becomes 120, is
			// capped to 100 and takes the penalty, while food 40 becomes 90 with no penalty.
			item.food = item.food + 50;
			if (item.food > 100) {
				item.food = 100;
				item.health = item.health - GameSettings.overfedPenalty;		//penalty for overfeeding
				if (item.health < 0) {
					item.health = 0;
				}

				item.overfedDamage += GameSettings.overfedPenalty;
			}



			// Written back per fish; this handler does not call SaveController.SaveGame itself.
			GameSave.Fish.SetObject(item);
		}

		AnalyticSystem.ReportEvent("FT2.ACTION.FEED_FISH", new Dictionary<string, object>() {
					{ "tank", tankIndex } });
	}

	/// <summary>
	/// Cures fish marked with infested == 1, which this handler reports as fungal.
	/// </summary>
	private void HandleFungalTreatmentUsed(int tankIndex) {
		if (tankIndex != TankIndex)
			return;

		int fishAffected = 0;

		List<FishData> data = GameSave.GetFishDataListForTankIndex(tankIndex);

		//Loop through infested fish and cure them by 40%
		foreach (FishData item in data) {
			if (item.infested != 1)
				continue;

			// Integer Random.Range(0, 100) yields 0 to 99, so values 0 to 39 give each infested
			// fish an independent 40 percent chance.
			if (UnityEngine.Random.Range(0, 100) < 40) {
				fishAffected++;
				item.infested = 0;
				GameSave.Fish.SetObject(item);
				EventManager.Game.FishAppearanceChanged(item.id);
				AnalyticSystem.ReportEvent("FT2.ACTION.FISH_CURED", new Dictionary<string, object>() {
					{ "fishSpecies", DataStorage.FishDefs.GetName(item.bodyType, item.finType) },
					{ "fishHealth", item.health },
					{ "fishSickness", "fungal" },
					{ "medicine", "supplies_fungaltreatment" }
				});
			}
		}

		// Remaining doses are read after use, and a missing inventory entry is reported as 0.
		InventoryItem itemTemp = GameSave.GetInventoryItem("supplies_fungaltreatment");
		AnalyticSystem.ReportEvent("FT2.ACTION.USE_MEDICINE", new Dictionary<string, object>() {
					{ "itemId", "supplies_fungaltreatment" },
					{ "doseLeft", itemTemp != null ? itemTemp.RemainingUses : 0 },
					{ "fishAffected", fishAffected },
					{ "tank", tankIndex }
		});

		//TriggerEvents for UI/Tips/Advisors
		if (OnUsedMedicine != null)
			OnUsedMedicine();

		//Updat share button saves
		GameSave.FishCured = GameSave.FishCured + fishAffected;
		// The running cured total is mirrored into the analytics user properties as a string.
		AnalyticSystem.UpdateUserProperties(new Dictionary<string, string>() {
			{ "fish_cured", GameSave.FishCured.ToString() }
		});

		SaveController.SaveGame();
	}

	/// <summary>
	/// Only fish with a positive ageToBirth are changed, and ResetDailyCheck runs only when at
	/// least one was.
	/// </summary>
	private void HandleGestationPotionUsed(int tankIndex) {
		if (tankIndex != TankIndex)
			return;

		int fishAffected = 0;

		List<FishData> data = GameSave.GetFishDataListForTankIndex(tankIndex);

		//ageToBirth = age for each female fish - which triggers babies for next 3 days checks
		foreach (FishData item in data) {
			if (item.ageToBirth > 0) {
				item.ageToBirth = item.age;

				GameSave.Fish.SetObject(item);

				fishAffected++;
			}
		}

		if (fishAffected > 0)
			GameControl.Instance.ResetDailyCheck();

		AnalyticSystem.ReportEvent("FT2.ACTION.USE_OTHER_CONSUMABLES", new Dictionary<string, object>() {
					{ "itemId", "supplies_gestationpotion" },
					{ "tank", tankIndex }
		});
		// schoolCount is every saved fish in the tank, not just those changed.
		AnalyticSystem.ReportEvent("FT2.ACTION.USE_INSTABIRTH", new Dictionary<string, object>() {
					{ "fishAffected", fishAffected },
					{ "schoolCount", data.Count},
					{ "tank", tankIndex } });

		SaveController.SaveGame();
	}

	private void HandleGrowthHormoneUsed(int tankIndex, Vector3 position) {
		if (tankIndex != TankIndex)
			return;

		int fishAffected = 0;

		List<FishData> data = GameSave.GetFishDataListForTankIndex(tankIndex);

		foreach (FishData item in data) {
			// Adults and dead fish are skipped, and the rest jump to ageUntilAdult plus 0 to 4.
			if (item.age >= GameSettings.ageUntilAdult || item.health == 0) //adult or dead
				continue;

			int oldAge = item.age;
			item.age = GameSettings.ageUntilAdult + Random.Range(0, 5);  //make them adults (slightly random age progress for each fish)
			//trigger event for off screen (from inventory) hidden big fishes so age changes can be reflected, hatching entitlements are given.
			EventManager.Game.OnFishAged(oldAge, item.age);

			//If ageToBirth is right near breeding age is makes sense to reset the agesChecked
			//So set this so next 3 day check is either 1 or 2 days away...
			//In the AgeGrowthCheck - there is a special check for when the fish ages into adulthood...
			item.agesChecked = item.age - 3; //ie: 20 would be reset to 17 so the 3 day check runs at 19, 20, 21 for births

			GameSave.Fish.SetObject(item);

			fishAffected++;

			AnalyticSystem.ReportEvent("FT2.ACTION.FISH_ADULT", new Dictionary<string, object>() {
					{ "fishSpecies", DataStorage.FishDefs.GetName(item.bodyType, item.finType) } });
		}

		if (fishAffected > 0)
			GameControl.Instance.ResetDailyCheck();

		AnalyticSystem.ReportEvent("FT2.ACTION.USE_OTHER_CONSUMABLES", new Dictionary<string, object>() {
					{ "itemId", "supplies_growthhormone" },
					{ "tank", tankIndex }
		});
		AnalyticSystem.ReportEvent("FT2.ACTION.USE_INSTAGROW", new Dictionary<string, object>() {
					{ "fishAffected", fishAffected },
					{ "schoolCount", data.Count },
					{ "tank", tankIndex } });

		SaveController.SaveGame();
	}

	/// <summary>
	/// Same flow as HandleFungalTreatmentUsed, but for fish with infested == 2, reported as ick.
	/// </summary>
	private void HandleIckTreatmentUsed(int tankIndex) {
		if (tankIndex != TankIndex)
			return;

		int fishAffected = 0;

		List<FishData> data = GameSave.GetFishDataListForTankIndex(tankIndex);

		//Loop through infested fish and cure them by 40%
		foreach (FishData item in data) {
			if (item.infested != 2)
				continue;

			if (UnityEngine.Random.Range(0, 100) < 40) {
				fishAffected++;
				item.infested = 0;
				GameSave.Fish.SetObject(item);
				EventManager.Game.FishAppearanceChanged(item.id);
				AnalyticSystem.ReportEvent("FT2.ACTION.FISH_CURED", new Dictionary<string, object>() {
					{ "fishSpecies", DataStorage.FishDefs.GetName(item.bodyType, item.finType) },
					{ "fishHealth", item.health },
					{ "fishSickness", "ick" },
					{ "medicine", "supplies_icktreatment" }
				});
			}
		}

		InventoryItem itemTemp = GameSave.GetInventoryItem("supplies_icktreatment");
		AnalyticSystem.ReportEvent("FT2.ACTION.USE_MEDICINE", new Dictionary<string, object>() {
					{ "itemId", "supplies_icktreatment" },
					{ "doseLeft", itemTemp != null ? itemTemp.RemainingUses : 0 },
					{ "fishAffected", fishAffected },
					{ "tank", tankIndex }
		});

		//TriggerEvents for UI/Tips/Advisors
		if (OnUsedMedicine != null)
			OnUsedMedicine();

		//Updat share button saves
		GameSave.FishCured = GameSave.FishCured + fishAffected;
		AnalyticSystem.UpdateUserProperties(new Dictionary<string, string>() {
			{ "fish_cured", GameSave.FishCured.ToString() }
		});

		SaveController.SaveGame();
	}

	private void HandleMedicineUsed(int tankIndex) {
		if (tankIndex != TankIndex)
			return;

		//Loop through fish and add health if health is > 0 (So dead fish can't be revived)
		List<FishData> data = GameSave.GetFishDataListForTankIndex(tankIndex);

		foreach (FishData item in data) {
			// Fish already at maxHealth are left unchanged and unsaved. Others gain
			// medicineBaseEffect plus a random bonus, capped at maxHealth.
			if (item.health > 0 && item.health < GameSettings.maxHealth) {
				item.health = item.health + UnityEngine.Random.Range(0, GameSettings.medicineRandomEffect) + GameSettings.medicineBaseEffect;

				if (item.health > GameSettings.maxHealth) {
					item.health = GameSettings.maxHealth;
				}

				GameSave.Fish.SetObject(item);
				EventManager.Game.FishAppearanceChanged(item.id);
			}
		}
		AnalyticSystem.ReportEvent("FT2.ACTION.USE_OTHER_CONSUMABLES", new Dictionary<string, object>() {
					{ "itemId", "supplies_medicine_generic" },
					{ "tank", tankIndex }
		});

		SaveController.SaveGame();
	}

	/// <summary>
	/// Selection events from any tank arrive here; a fish not in m_fish leaves the index unchanged.
	/// </summary>
	private void HandleFishSelected(Fish fish) {
		int index = m_fish.FindIndex(x => x == fish);
		if (index != -1)
			m_selectedFishIndex = index;
	}

	/// <summary>
	/// Steps forward with wraparound: with 3 fish and index 2, it becomes 3, wraps to 0, and fish 0
	/// is selected. An empty tank sets -1 and raises no event.
	/// </summary>
	private void HandleSelectNextFish() {
		if (TankIndex == -1)
			return;

		m_selectedFishIndex++;
		if (m_selectedFishIndex >= m_fish.Count)
			m_selectedFishIndex = 0;

		if (m_fish.Count == 0)
			m_selectedFishIndex = -1;
		else
			m_selectedFishIndex = Mathf.Clamp(m_selectedFishIndex, 0, m_fish.Count);

		if (m_selectedFishIndex >= 0)
			EventManager.Game.OnFishSelected(m_fish[m_selectedFishIndex]);
	}

	/// <summary>
	/// Steps back with wraparound: from index 0 with 3 fish, it wraps to 2.
	/// </summary>
	private void HandleSelectPreviousFish() {
		if (TankIndex == -1)
			return;

		m_selectedFishIndex--;
		if (m_selectedFishIndex < 0)
			m_selectedFishIndex = m_fish.Count - 1;

		if (m_fish.Count == 0)
			m_selectedFishIndex = -1;
		else
			m_selectedFishIndex = Mathf.Clamp(m_selectedFishIndex, 0, m_fish.Count);

		if (m_selectedFishIndex >= 0)
			EventManager.Game.OnFishSelected(m_fish[m_selectedFishIndex]);
	}

	/// <summary>
	/// Spawns seven fish for the first hatch, and the first spawn is always the pair (8, 12). The
	/// next three use body types from 0 to 16 in steps of 4, with fins fixed or rolled per case.
	/// The last three roll both types from 0 to 20 in steps of 4.
	/// </summary>
	private void SpawnInitialFish(Vector3 position, int secondsSinceHatching) {
		//Guaranteed at least 1 of each starter fish
		//Guaranteed at least 1 mateable pairs of starter fish
		for (int i = 0; i < 7; i++) {
			int bodyType;
			int finType;

			switch (i) {
				case 0:
					bodyType = 8;
					finType = 4 + Random.Range(0, 5) * 4;
					break;

				case 1:
					bodyType = Random.Range(0, 5) * 4;
					finType = Random.Range(0, 5) * 4;
					break;

				case 2:
					bodyType = Random.Range(0, 5) * 4;
					finType = 0;
					break;

				case 3:
					bodyType = Random.Range(0, 5) * 4;
					finType = 20;
					break;

				default:
					bodyType = Random.Range(0, 6) * 4;
					finType = Random.Range(0, 6) * 4;
					break;
			}

			if (bodyType == 8 && finType == 12) {
				finType = 12; //Guaruntee babies from megafata x omegafin (8,12)
			}

			if (i == 0) {
				GameControl.Instance.SpawnNewFishInTank(8, 12, TankIndex, position, secondsSinceHatching);    //megafata x omegafin (8,12); meganatey (8,8); megaomega (12,12);
			} else {
				GameControl.Instance.SpawnNewFishInTank(bodyType, finType, TankIndex, position, secondsSinceHatching);
			}
		}
	}

	/// <summary>
	/// Loads this tank's saved contents, returning early and leaving m_tankData unset when
	/// GameControl.Instance is null. Fish get a fresh random position on each load, and items are
	/// spawned as not freshly created.
	/// </summary>
	private void Init() {
		if (GameControl.Instance == null)
			return;

		// Find yields null when no saved TankData has this index.
		m_tankData = GameSave.Tanks.GetObjects().Find(x => x.tankIndex == m_tankIndex);

		List<FishData> data = GameSave.GetFishDataListForTankIndex(TankIndex);
		for (int i = 0; i < data.Count; i++) {
			AddFish(SpawnFish(data[i], GetRandomPositionInTank()));
			DebugTool.Log("Loaded fish!");
		}

		List<TankItemSave> tankItemSave = GameSave.GetTankItemsDataForTankIndex(TankIndex);
		for (int i = 0; i < tankItemSave.Count; i++) {
			// Each AddTankItem calls SaveController.SaveGame, so loading n items triggers n saves.
			AddTankItem(SpawnSaveableTankItem(tankItemSave[i], false));
			DebugTool.Log("Loaded tank item!");
		}

		//Only do this once on our fully loaded tank...
		if (TankIndex != -1)
			CheckForCriticalThreshold();


		//GameObject for decoration objects/decoration art
		switch (m_tankIndex) {

			//APEX POND
			case 0:
				m_coralReefTankArt.SetActive(true);
				m_atlantisTankArt.SetActive(false);
				m_muddyRiverTankArt.SetActive(false);
				m_rockyShoreTankArt.SetActive(false);
				break;


			//Uncharted Waters
			case 1:
				m_coralReefTankArt.SetActive(false);
				m_atlantisTankArt.SetActive(false);
				m_muddyRiverTankArt.SetActive(false);
				m_rockyShoreTankArt.SetActive(true);
				break;


			//ATLANTIS
			case 2:
				m_coralReefTankArt.SetActive(false);
				m_atlantisTankArt.SetActive(true);
				m_muddyRiverTankArt.SetActive(false);
				m_rockyShoreTankArt.SetActive(false);
				break;


			//MUDDY RIVER OBJECTS
			case -3:
			case -2:
				m_coralReefTankArt.SetActive(false);
				m_atlantisTankArt.SetActive(false);
				m_muddyRiverTankArt.SetActive(true);
				m_rockyShoreTankArt.SetActive(false);
				break;

		}
	}

	/// <summary>
	/// Gives players who would otherwise runout of money to buy things a stock of eggs (+growth hormone, if they've never used it before).
	/// </summary>
	public void CheckForCriticalThreshold() {
		//Check if balance under $1.20 amd number of alive fish size of less than 2 (no bread winners) & don't have any eggs
		int soft = GameSave.GetCurrency("CN");
		// Counts living fish across every saved fish, not only this tank's.
		int numFish = GetNumFishTotalThatAreAlive();

		// All three conditions must hold: 100 CN, one living fish and no eggs triggers the gift,
		// while owning any common, uncommon or rare eggs blocks it.
		if (soft < 120 && numFish < 2 && !DoesPlayerHaveAnyEggs()) {
			//Put code in here to gift player...
			JsonObject jsonObject = new JsonObject();

			//If they don't have growth hormone - give it to them in addition to common eggs
			if (GameSave.GetInventoryItem("supplies_growthhormone") != null)
				jsonObject.Add("items", new string[] { "supplies_eggs_common" });
			else
				jsonObject.Add("items", new string[] { "supplies_eggs_common", "supplies_growthhormone" });

			// The gift is requested through the cloud event, and this method adds no items
			// locally.
			EventManager.Cloud.OnCloudScriptRequest("GiftItems", jsonObject);

			if (OnCriticalFail != null)
				OnCriticalFail();
		}
	}

	/// <summary>
	/// Take into account if player already have eggs and no fish and low balance, would this direct player to air out even more
	/// </summary>
	private static bool DoesPlayerHaveAnyEggs() {
		if (GameSave.GetInventoryItem("supplies_eggs_common") != null || GameSave.GetInventoryItem("supplies_eggs_uncommon") != null || GameSave.GetInventoryItem("supplies_eggs_rare") != null)
			return true;

		return false;
	}

	private int GetNumFishTotalThatAreAlive() {
		int num = 0;

		List<FishData> data = GameSave.Fish.GetObjects();
		foreach (FishData item in data) {
			if (item.health > 0)
				num++;
		}

		return num;
	}

	/// <summary>
	/// Linear search by Id over the live fish, returning -1 when absent.
	/// </summary>
	public int GetFishIndex(int FishID)
	{
		for (int i = 0; i < Fish.Count; i++)
		{
			if (Fish[i].Id == FishID)
				return i;
		}
		return -1;
	}

	private Vector3 GetRandomPositionInTank() {
		// Float Random.Range includes both ends. Fish get z between -250 and -10, except in a tank
		// of index -1, where z is 0.
		return new Vector3(Random.Range(Left, Right), Random.Range(Bottom, Top), TankIndex == -1 ? 0f : Random.Range(-250f, -10f));
	}

	/// <summary>
	/// Returns null for null data, which AddFish turns into a warning instead of a list entry.
	/// </summary>
	private Fish SpawnFish(FishData data, Vector3 position) {
		if (data == null)
			return null;

		GameObject newFish = GameObject.Instantiate(m_fishPrefab);
		// D3 pads the id to three digits, so id 7 names the object Fish_007.
		newFish.transform.name = "Fish_" + data.id.ToString("D3");
		newFish.transform.SetParent(m_fishRoot);

		Fish fish = newFish.GetComponent<Fish>();
		fish.Init(data, this, m_fishScale, m_fishType, position);

		return fish;
	}

	private void AddFish(Fish fish) {
		if (fish == null) {
			DebugTool.LogWarning("Could not add fish to tank!");
			return;
		}

		m_fish.Add(fish);
		// Listeners are told after the fish is in m_fish, so they already see it in Fish and
		// NumFish.
		EventManager.Game.OnFishWasAddedToTank(fish, this);
	}

	public void RemoveFishPublic(Fish fish) {
		RemoveFish(fish);
	}

	/// <summary>
	/// Only fish held by this tank are removed. The removal event fires before Destroy, which Unity
	/// carries out at the end of the frame, so listeners can still read the fish.
	/// </summary>
	private void RemoveFish(Fish fish) {
		Fish fishToRemove = m_fish.Find(x => x == fish);
		if (fishToRemove != null) {
			fishToRemove.ChangeToSwimState_Request();
			m_fish.Remove(fishToRemove);
			EventManager.Game.OnFishWasRemovedFromTank(fishToRemove.Id, this);
			GameObject.Destroy(fishToRemove.gameObject);
		}
	}

	/// <summary>
	/// Unlike RemoveFish, this does not call ChangeToSwimState_Request; listeners still get one
	/// removal event per fish before the list is cleared.
	/// </summary>
	private void RemoveAllFish() {
		foreach (Fish fish in m_fish) {
			EventManager.Game.OnFishWasRemovedFromTank(fish.Id, this);
			GameObject.Destroy(fish.gameObject);
		}

		m_fish.Clear();
	}

	/// <summary>
	/// Builds a non-saveable item from its prefab, passing the id as both of the first two
	/// TankItem.Init arguments.
	/// </summary>
	private TankItem SpawnTankItem(string objectType, bool bFreshlyCreated, Vector3 worldPos) {
		GameObject tankPrefab = InventoryItems.Instance.GetTankPrefabForId(objectType);
		if (tankPrefab == null) {
			DebugTool.LogError("Prefab not found for tank item type: " + objectType);
			return null;
		}

		GameObject newTankItem = GameObject.Instantiate(tankPrefab);
		newTankItem.transform.name = "TankItem_" + objectType;
		newTankItem.transform.SetParent(m_itemsRoot);
		// The z of -500 is replaced by the layering depth in AddTankItem.
		newTankItem.transform.localPosition = new Vector3(worldPos.x, worldPos.y, -500); //give it a middle 0z value.  Will plop in front of that once init

		TankItem tankItem = newTankItem.GetComponent<TankItem>();
		tankItem.Init(objectType, objectType, this, bFreshlyCreated);

		return tankItem;
	}

	/// <summary>
	/// A null record or a missing prefab returns null, which AddTankItem logs and ignores.
	/// </summary>
	private TankItem SpawnSaveableTankItem(TankItemSave data, bool bFreshlyCreated) {
		if (data == null)
			return null;

		GameObject tankPrefab = InventoryItems.Instance.GetTankPrefabForId(data.objectType);
		if (tankPrefab == null) {
			DebugTool.LogError("Prefab not found for tank item type: " + data.objectType);
			return null;
		}

		GameObject newTankItem = GameObject.Instantiate(tankPrefab);
		// Named by record id rather than by object type.
		newTankItem.transform.name = "TankItem_" + data.id;
		newTankItem.transform.SetParent(m_itemsRoot);

		SaveableTankItem tankItem = newTankItem.GetComponent<SaveableTankItem>();
		tankItem.Init(data, this, bFreshlyCreated);

		return tankItem;
	}

	/// <summary>
	/// Each new item sits 0.1 nearer in z than the one before: with 2 items already held, the next
	/// goes to z -5.2. Every add saves the game.
	/// </summary>
	private void AddTankItem(TankItem tankItem) {
		if (tankItem == null) {
			DebugTool.LogWarning("Could not add tank item to tank!");
			return;
		}

		//Tweak for layering items in tank
		tankItem.transform.position = new Vector3(tankItem.transform.position.x, tankItem.transform.position.y, -5 - (m_tankItems.Count * 0.1f));

		m_tankItems.Add(tankItem);
		SaveController.SaveGame();
	}

	/// <summary>
	/// Saves even when this tank does not hold the item.
	/// </summary>
	private void RemoveTankItem(TankItem tankItem) {
		TankItem tankItemToRemove = m_tankItems.Find(x => x == tankItem);
		if (tankItemToRemove != null) {
			m_tankItems.Remove(tankItemToRemove);
			GameObject.Destroy(tankItemToRemove.gameObject);
		}

		SaveController.SaveGame();
	}

	private void RemoveAllTankItems() {
		foreach (TankItem tankItem in m_tankItems) {
			// Unity's overloaded null check skips items whose GameObject is already destroyed.
			if (tankItem.gameObject != null)
				GameObject.Destroy(tankItem.gameObject);
		}

		// No save here, so the item records remain in GameSave.
		m_tankItems.Clear();
	}

	/// <summary>
	/// Clearing comes first, so removal events go out while m_tankIndex still names the old tank;
	/// Init then loads the new tank's records.
	/// </summary>
	private void SetTankIndex(int tankIndex) {
		RemoveAllFish();
		RemoveAllTankItems();

		m_tankIndex = tankIndex;
		GameControl.Instance.CurrentTankIndex = m_tankIndex;
		GameControl.Instance.CurrentTank = this;

		Init();
	}
}
