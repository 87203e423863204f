/*
 * Runs the main aquarium screen. It turns button presses into sounds, analytics and events, and
 * moves fish and decorations between tanks in the save. It also periodically simulates each fish's
 * aging, breeding, health, food and sickness. Tanks 0 to 2 are regular tanks, -1 is the breeding
 * tank, and -2 and -3 are the selling and extra tanks, all created in SetupInitialGame. OnUpdate
 * calls DailyCheck whenever Time.time passes m_dailyCheckTimer; DailyCheck repeats UpdateAllFish
 * until a pass births no babies, and UpdateAllFish applies HealthTax, ChanceOfInfestation and
 * SpawnBabyFish to each fish. Changes are written to GameSave, persisted with
 * SaveController.SaveGame, and announced through EventManager events.
 */
using System;
using System.Collections.Generic;
using PlayFab.Json;
using UnityEngine;
using UnityEngine.UI;

public class GameControl : GameScreen 
{
	/// <summary>
	/// Set in Awake, so Instance returns the most recently woken GameControl.
	/// </summary>
	static GameControl s_instance;
	/// <summary>
	/// Item uses waiting for the cloud to confirm consumption. Each entry is added in
	/// UseInventoryItemOnTank and removed in HandleInventoryItemUsed, which then applies its
	/// effect.
	/// </summary>
	List<ItemUseInstance> m_itemUseInstances = new List<ItemUseInstance>();
	/// <summary>
	/// Fish whose species became discovered during the current DailyCheck. The list is cleared at
	/// the start of each check and filled by UpdateAllFish.
	/// </summary>
	List<FishData> m_newSpeciesDiscovered = new List<FishData>();
	int m_currentTankIndex;
	TankSystem m_currentTank;
	/// <summary>
	/// Time.time at or after which OnUpdate runs the next DailyCheck. Setting it to 0 makes the
	/// check run on the next update.
	/// </summary>
	float m_dailyCheckTimer;
	bool m_bSentStartGameEvent;
	bool m_bInfoActive;
	/// <summary>
	/// Set when a fish with rarity above 0 appears while the environment level is 1. DailyCheck
	/// consumes it and shows the reminder.
	/// </summary>
	bool m_bShouldShowEnvironmentResearchReminder;
	/// <summary>
	/// Once true, the environment research reminder is never scheduled again for this instance.
	/// </summary>
	bool m_bDisplayedEnvironmentResearchReminder;
	/// <summary>
	/// Stays false until HandleSceneChanged sees the GAME scene, so OnUpdate runs no daily check
	/// before then.
	/// </summary>
	bool m_bInitComplete;

	public override GameScenes GameScene { get { return GameScenes.GAME; } }
	public static GameControl Instance { get { return s_instance; } }
	public int CurrentTankIndex
	{
		get
		{
			return m_currentTankIndex;
		}
		// Only a real change resets the timer, so assigning the same index again does not force an
		// extra daily check.
		set
		{
			if (m_currentTankIndex != value)
			{
				m_currentTankIndex = value;

				// Update immediately once the tank is set
				m_dailyCheckTimer = 0f;
			}
		}
	}

	public TankSystem CurrentTank
	{
		get
		{
			return m_currentTank;
		}
		set
		{
			if (m_currentTank != value)
			{
				m_currentTank = value;
			}
		}
	}

	public bool IsInfoActive { get { return m_bInfoActive; } }

	/// <summary>
	/// Forces DailyCheck on the next OnUpdate once init is complete. Fish aging catches up from
	/// each fish's lastTimeChecked, so the earlier run loses no time.
	/// </summary>
	public void ResetDailyCheck()
	{
		m_dailyCheckTimer = 0f;
	}

	public void TestAdButtonPressed()
	{
		AdPop.ShowAd("ADC001");
	}
	
	public void InventoryButtonPressed()
	{
		SoundController.Play("SFX_TapButton3");
		EventManager.Game.OnInventoryButtonPressed();
	}
	
	public void FishStoreButtonPressed()
	{
		SoundController.Play("SFX_TapButton3");
		// While the tutorial step for dragging a fish to the selling tank is active, the store
		// stays closed and a reminder is shown instead.
		if (GameSave.GetTutorialState(TutorialStepId.DragFishToSellTank) == TutorialStepData.TutorialState.Active)
			EventManager.Game.OnTriggerReminder(ReminderId.DragFishToSellTank);
		else
		{
			// Ambient sound is stopped before leaving for the fish store.
			SoundController.StopSfxCollection(SoundCollections.SC_AMBIENT);
			GameControlAccess.GotoFishStore();
		}
	}
	
	public void SpeciesSectionButtonPressed()
	{
		SoundController.Play("SFX_TapButton3");
		EventManager.SpeciesSection.OnOpenSpeciesSection();
	}
	
	public void SupplyStoreButtonPressed()
	{
		// During the environment research tutorial step, the supply store opens on its research
		// tab instead of supplies.
		if (GameSave.GetTutorialState(TutorialStepId.BuyEnvironmentResearch) == TutorialStepData.TutorialState.Active)
			EventManager.SupplyStore.OnOpenSupplyStore("research", "storeButton");
		else
			EventManager.SupplyStore.OnOpenSupplyStore("supplies", "storeButton");
	}
	
	public void InfoButtonPressed()
	{
		SoundController.Play("SFX_TapButton3");
		// The flag is flipped before the event is raised, so listeners that read IsInfoActive see
		// the new value.
		m_bInfoActive = !m_bInfoActive;
		EventManager.Game.OnInfoButtonPressed();
	}

	/// <summary>
	/// Reassigns a fish to another tank in the save and tells views to remove and re-add it.
	/// Nothing happens if the fish id is unknown or the fish already has toTankIndex. Analytics are
	/// chosen in order: into the breeding tank (-1), then out of it, then into tank -2 or -3. A
	/// move from -1 to -2 therefore reports only the leaving-breeding event.
	/// </summary>
	public void MoveFishToTank(int fishId, int fromTankIndex, int toTankIndex)
	{
		FishData fishData = GameSave.Fish.GetObject(fishId);
		if (fishData != null && fishData.tankIndex != toTankIndex)
		{
			if (toTankIndex == -1)
				AnalyticSystem.ReportEvent("FT2.ACTION.FISH_TO_BREEDINGTANK", new Dictionary<string, object>{{ "fishSpecies", DataStorage.FishDefs.GetName(fishData.bodyType, fishData.finType)}});
			else if (fromTankIndex == -1)
				AnalyticSystem.ReportEvent("FT2.ACTION.FISH_FROM_BREEDINGTANK", new Dictionary<string, object>{{ "fishSpecies", DataStorage.FishDefs.GetName(fishData.bodyType, fishData.finType)}});
			else if (toTankIndex == -2 || toTankIndex == -3)
			{
				List<FishData> fishInTank = GameSave.GetFishDataListForTankIndex(-2);
				AnalyticSystem.ReportEvent("FT2.ACTION.FISH_TO_SELL_TANK", new Dictionary<string, object>{{ "fishSpecies", DataStorage.FishDefs.GetName(fishData.bodyType, fishData.finType)}, { "fishPopulation", fishInTank.Count}});
			}

			// The remove event is raised with the caller's fromTankIndex before tankIndex changes,
			// so listeners can still find the fish in its old tank.
			EventManager.Game.OnRemoveFishFromTank(fishId, fromTankIndex);

			fishData.tankIndex = toTankIndex;
			GameSave.Fish.SetObject(fishData);

			// The add event fires only after the save already holds the new tank index.
			EventManager.Game.OnAddFishToTank(fishId, toTankIndex, new Vector3(0f, 0f, -9999f));

			// The breeding tank is never reported full. The count is read after the move, so with
			// capacity 10 the tenth fish triggers TANK_FULL.
			if (toTankIndex != -1)
			{
				List<FishData> fishInTank = GameSave.GetFishDataListForTankIndex(toTankIndex);
				int newCount = fishInTank.Count ;
				TankData thisTank = GameSave.Tanks.GetObjects().Find(x => x.tankIndex == toTankIndex);
				if (newCount >= thisTank.capacity)
				{
					AnalyticSystem.ReportEvent("FT2.ACTION.TANK_FULL", new Dictionary<string, object>{{ "tank", toTankIndex}});
				}
			}

			SaveController.SaveGame();
		}
	}

	/// <summary>
	/// Performs the same steps as MoveFishToTank, written inline, and then returns true. It returns
	/// true even when the fish was missing or already in the target tank.
	/// </summary>
	public bool MoveFishToTankCheckFull(int fishId, int fromTankIndex, int toTankIndex)
	{
		FishData fishData = GameSave.Fish.GetObject(fishId);
		if (fishData != null && fishData.tankIndex != toTankIndex)
		{
			if (toTankIndex == -1)
				AnalyticSystem.ReportEvent("FT2.ACTION.FISH_TO_BREEDINGTANK", new Dictionary<string, object>{{ "fishSpecies", DataStorage.FishDefs.GetName(fishData.bodyType, fishData.finType)}});
			else if (fromTankIndex == -1)
				AnalyticSystem.ReportEvent("FT2.ACTION.FISH_FROM_BREEDINGTANK", new Dictionary<string, object>{{ "fishSpecies", DataStorage.FishDefs.GetName(fishData.bodyType, fishData.finType)}});
			else if (toTankIndex == -2 || toTankIndex == -3)
			{
				List<FishData> fishInTank = GameSave.GetFishDataListForTankIndex(-2);
				AnalyticSystem.ReportEvent("FT2.ACTION.FISH_TO_SELL_TANK", new Dictionary<string, object>{{ "fishSpecies", DataStorage.FishDefs.GetName(fishData.bodyType, fishData.finType)}, { "fishPopulation", fishInTank.Count}});
			}

			EventManager.Game.OnRemoveFishFromTank(fishId, fromTankIndex);

			fishData.tankIndex = toTankIndex;
			GameSave.Fish.SetObject(fishData);

			EventManager.Game.OnAddFishToTank(fishId, toTankIndex, new Vector3(0f, 0f, -9999f));

			if (toTankIndex != -1)
			{
				List<FishData> fishInTank = GameSave.GetFishDataListForTankIndex(toTankIndex);
				int newCount = fishInTank.Count ;
				TankData thisTank = GameSave.Tanks.GetObjects().Find(x => x.tankIndex == toTankIndex);
				if (newCount >= thisTank.capacity)
				{
					AnalyticSystem.ReportEvent("FT2.ACTION.TANK_FULL", new Dictionary<string, object>{{ "tank", toTankIndex}});
				}
			}

			SaveController.SaveGame();
		}

		return true;
	}

	/// <summary>
	/// Moves into tank -2 or -3 go through a confirmation for magic fish; every other move goes
	/// straight to MoveFishToTank.
	/// </summary>
	public void CheckThenMoveFishToTank(int fishId, int fromTankIndex, int toTankIndex)
	{
		if (toTankIndex == -2 || toTankIndex == -3)
		{
			FishData fishData = GameSave.Fish.GetObject(fishId);
			if (fishData != null && fishData.tankIndex != toTankIndex)
			{
				// IsFishMagic returns -1 for ordinary fish. For magic fish, the returned value
				// minus one is compared with MagicFish.GoldenGuppy, which moves without asking.
				int magicFish = GameSave.IsFishMagic(fishData.bodyType, fishData.finType);
				if (magicFish > -1)
				{
					if ((MagicFish)(magicFish - 1) == MagicFish.GoldenGuppy)
						MoveFishToTank(fishId, fromTankIndex, toTankIndex);
					else
					{
						// The first delegate performs the move when the player confirms. The empty
						// second delegate means cancelling leaves the fish where it is.
						SellMagicFishWarningPopup.Instance.Show(fishData, delegate
						{
							MoveFishToTank(fishId, fromTankIndex, toTankIndex);
						},
						delegate
						{
						});
					}
				}
				else
				{
					MoveFishToTank(fishId, fromTankIndex, toTankIndex);
				}
			}
		}
		else
			MoveFishToTank(fishId, fromTankIndex, toTankIndex);
	}

	/// <summary>
	/// Moves a decoration's saved tank and resets its stored position to the same fixed value
	/// passed to the add event. SaveGame runs whether or not a move happened.
	/// </summary>
	public void MoveDecorationToTank(string decorationId, int fromTankIndex, int toTankIndex)
	{
		TankItemSave tankItem = GameSave.TankItems.GetObject(decorationId);
		if (tankItem != null && tankItem.tankIndex != toTankIndex)
		{
			AnalyticSystem.ReportEvent("FT2.ACTION.MOVE_DECORATION", new Dictionary<string, object>{{ "item", tankItem.objectType }});

			EventManager.Game.OnRemoveDecorationFromTank(decorationId, fromTankIndex);

			tankItem.tankIndex = toTankIndex;
			tankItem.position = new Vector3(0f, 0f, -9999f);
			GameSave.TankItems.SetObject(tankItem);

			EventManager.Game.OnAddDecorationToTank(decorationId, toTankIndex, new Vector3(0f, 0f, -9999f));
		}

		SaveController.SaveGame();
	}

	/// <summary>
	/// Records a pregnancy on the first fish, which gives birth once its age reaches ageToBirth.
	/// The baby's body and fin types are the integer averages of the parents' types; for example,
	/// body types 4 and 7 give (4+7)/2 = 5. Both parents and all four grandparents are copied into
	/// babyData, so SpawnBabyFish can pass the lineage to the baby.
	/// </summary>
	public void ImpregnateFish(FishData fishToImpregnate, FishData fishStud)
	{
		fishToImpregnate.ageToBirth = fishToImpregnate.age + GameSettings.agesOfPregnancy;
		fishToImpregnate.babyData.bodyType = (fishToImpregnate.bodyType + fishStud.bodyType) / 2;
		fishToImpregnate.babyData.finType = (fishToImpregnate.finType + fishStud.finType) / 2;
		fishToImpregnate.babyData.parent1.bodyType = fishToImpregnate.bodyType;
		fishToImpregnate.babyData.parent1.finType = fishToImpregnate.finType;
		fishToImpregnate.babyData.parent2.bodyType = fishStud.bodyType;
		fishToImpregnate.babyData.parent2.finType = fishStud.finType;
		fishToImpregnate.babyData.grandparent1.bodyType = fishToImpregnate.parent1.bodyType;
		fishToImpregnate.babyData.grandparent1.finType = fishToImpregnate.parent1.finType;
		fishToImpregnate.babyData.grandparent2.bodyType = fishToImpregnate.parent2.bodyType;
		fishToImpregnate.babyData.grandparent2.finType = fishToImpregnate.parent2.finType;
		fishToImpregnate.babyData.grandparent3.bodyType = fishStud.parent1.bodyType;
		fishToImpregnate.babyData.grandparent3.finType = fishStud.parent1.finType;
		fishToImpregnate.babyData.grandparent4.bodyType = fishStud.parent2.bodyType;
		fishToImpregnate.babyData.grandparent4.finType = fishStud.parent2.finType;
		GameSave.Fish.SetObject(fishToImpregnate);
		
		// The stud is moved into the current tank. If it is already there, MoveFishToTank does
		// nothing.
		MoveFishToTank(fishStud.id, fishStud.tankIndex, CurrentTankIndex);

		// The list is read after the move, so the reported population includes the stud.
		List<FishData> fishInTank = GameSave.GetFishDataListForTankIndex(CurrentTankIndex);
		int count = fishInTank.Count;
		AnalyticSystem.ReportEvent("FT2.ACTION.FISH_PREGNANT", new Dictionary<string, object>{{ "fishSpecies", DataStorage.FishDefs.GetName(fishToImpregnate.bodyType, fishToImpregnate.finType)}, { "fishPopulation", count}});

		// ALL_FISH_PREGNANT is reported only when no fish in the current tank still has ageToBirth
		// 0.
		bool impregnateAll = true;
		for (int i = 0; i < count; ++i)
		{
			if (fishInTank[i].ageToBirth == 0)
			{
				impregnateAll = false;
				break;
			}
		}

		if (impregnateAll)
			AnalyticSystem.ReportEvent("FT2.ACTION.ALL_FISH_PREGNANT", new Dictionary<string, object>{{ "tank", CurrentTankIndex}});

        SoundController.Play("SFX_Breeding");
		SaveController.SaveGame();

		EventManager.Game.OnFishImpregnated();
	}

	/// <summary>
	/// Adds a fresh fish to a tank. Returns false without changes if the tank is at capacity;
	/// otherwise saves and returns true.
	/// </summary>
	public bool SpawnNewFishInTank(int bodyType, int finType, int tankIndex, Vector3 position, int secondsSinceHatching)
	{
		int tankCapacity = GameSave.GetCapacityForTankIndex(tankIndex);
		List<FishData> fishInTank = GameSave.GetFishDataListForTankIndex(tankIndex);

		if (fishInTank.Count >= tankCapacity)
			return false;

		// The age set below uses integer division. For example, with secondsSinceHatching 1800 and
		// secondsPerAge 600 the fish starts at age 3, and any leftover seconds are dropped.
		FishData fishData = new FishData(bodyType, finType, tankIndex);
		// Adjust the age, to try to make up for time lost while the DailyCheck wasn't running
		fishData.age = secondsSinceHatching / GameSettings.secondsPerAge;
		// Store the time in seconds when we last checked this fish for age, healing, etc
		fishData.lastTimeChecked = (int)GameSave.TimeSinceStart.TotalSeconds;
		GameSave.Fish.SetObject(fishData);

		EventManager.Game.OnSpawnNewFishInTank(fishData.id, tankIndex, position);

		// fishInTank was fetched before the new fish was stored, hence the added 1. The breeding
		// tank (-1) is never reported full.
		int newCount = 1 + fishInTank.Count;
		if (tankIndex != -1 && newCount >= tankCapacity)
		{
			AnalyticSystem.ReportEvent("FT2.ACTION.TANK_FULL", new Dictionary<string, object>{{ "tank", tankIndex}});
		}

		// A fish with rarity above 0, arriving while the environment level is 1, schedules the
		// environment research reminder. DailyCheck shows it later, at most once per instance.
		if (DataStorage.FishDefs.GetRarity(bodyType, finType) > 0 && !m_bDisplayedEnvironmentResearchReminder && GameSave.GetEnvironmentLevel() == 1)
		{
			m_bShouldShowEnvironmentResearchReminder = true;
		}

		SaveController.SaveGame();
		return true;
	}

	/// <summary>
	/// Removes a fish from views and from the save; unknown ids do nothing. The isFishDead
	/// analytics value is true when health is 0 or less.
	/// </summary>
	public void DeleteFish(int fishId)
	{
		FishData fish = GameSave.Fish.GetObject(fishId);
		if (fish != null)
		{
			AnalyticSystem.ReportEvent("FT2.ACTION.DISCARD_FISH", new Dictionary<string, object>{{ "fishSpecies", DataStorage.FishDefs.GetName(fish.bodyType, fish.finType)}, { "isFishDead", fish.health <= 0}});
			EventManager.Game.OnRemoveFishFromTank(fishId, fish.tankIndex);
			GameSave.Fish.RemoveObject(fish);
			SaveController.SaveGame();

			// After the removal, the first TankSystem found in the scene rechecks its critical
			// threshold against the smaller population.
			if (FindObjectOfType<TankSystem>())
			{
				FindObjectOfType<TankSystem>().CheckForCriticalThreshold();
			}
		}
	}

	/// <summary>
	/// Only saveable items have a save entry to delete. Passing bDestroyGameObject as false skips
	/// the OnTankItemRemoved event, so only the save entry is touched.
	/// </summary>
	public void RemoveTankItem(TankItem item, bool bDestroyGameObject= true)
	{
		if (item.IsSaveable)
		{
			GameSave.TankItems.RemoveObjectByKey(item.Id);
		}
		if (bDestroyGameObject)
		{
			EventManager.Game.OnTankItemRemoved(item);
		}
	}

	/// <summary>
	/// Items with uses left are consumed through the cloud. One use is deducted locally and the
	/// request is queued in m_itemUseInstances; the effect reaches the tank only when the
	/// InventoryItemUsed event comes back to HandleInventoryItemUsed. RemainingUses of -1 applies
	/// the effect at once with no cloud request. A value of 0, or any other negative value, does
	/// nothing.
	/// </summary>
	public void UseInventoryItemOnTank(InventoryItem item, TankSystem tankSystem, Vector3 worldPos)
	{
		if (!IsInventoryItemUseableOnTank(item, tankSystem))
		{
			return;
		}

		if (item.RemainingUses > 0)
		{
			--item.RemainingUses;
			var useItem = new ItemUseInstance
			{
				Item = item,
				Tank = tankSystem,
				WorldPos = worldPos,
			};
			m_itemUseInstances.Add(useItem);
			// One handler subscription is added per pending use, and each use
			// HandleInventoryItemUsed finds removes one subscription again.
			EventManager.Game.InventoryItemUsed += HandleInventoryItemUsed;
			EventManager.Cloud.OnConsumeInventoryItem(useItem);
			PlayItemUseSound(item);
		}
		else if (item.RemainingUses == -1)
		{
			tankSystem.InventoryItemUsed(item, worldPos);
			PlayItemUseSound(item);
		}
	}

	/// <summary>
	/// The treatments listed here need at least one fish in the tank; every other item id is
	/// accepted.
	/// </summary>
	private static bool IsInventoryItemUseableOnTank(InventoryItem item, TankSystem tankSystem)
	{
		switch (item.ItemId)
		{
		case "supplies_fungaltreatment":
		case "supplies_gestationpotion":
		case "supplies_growthhormone":
		case "supplies_icktreatment":
		case "supplies_medicine_generic":
			return tankSystem.NumFish > 0;
		}

		return true;
	}

	/// <summary>
	/// Plays the medicine sound for treatments and potions and the egg sound for egg items. Any
	/// other id plays nothing.
	/// </summary>
	private static void PlayItemUseSound(InventoryItem item)
	{
		switch (item.ItemId)
		{
		case "supplies_allurepotion":
		case "supplies_fungaltreatment":
		case "supplies_gestationpotion":
		case "supplies_growthhormone":
		case "supplies_hatchingformula":
		case "supplies_icktreatment":
		case "supplies_medicine_generic":
			SoundController.Play("SFX_UseMedicine");
			break;
		case "supplies_eggs_common":
		case "supplies_eggs_uncommon":
		case "supplies_eggs_rare":
		case "supplies_eggs_legendary":
			SoundController.Play("SFX_UseEggs");
			break;
		}
	}

	/// <summary>
	/// Applies a cloud-confirmed use to the tank it was made on, at the saved world position. A use
	/// that is not in the pending list is only logged, and its subscription stays in place.
	/// </summary>
	void HandleInventoryItemUsed(ItemUseInstance item)
	{
		var index = m_itemUseInstances.FindIndex(x => x == item);
		if (index == -1)
		{
			DebugTool.LogWarning("Item was used but we weren't expecting this one! Item: " + item.Item.ItemId);
			return;
		}
		item.Tank.InventoryItemUsed(item.Item, item.WorldPos);
		EventManager.Game.InventoryItemUsed -= HandleInventoryItemUsed;
		m_itemUseInstances.RemoveAt(index);
	}

	/// <summary>
	/// On first run, builds the starting tanks and profile and plays the intro movie. On later
	/// runs, adds tank -3 when the save lacks it and requests gift items through cloud script.
	/// Every subscription made here is removed in OnDeactivate.
	/// </summary>
	protected override void OnActivate()
	{
		base.OnActivate();

		m_dailyCheckTimer = 0f;

		if (!GameSave.HasTriggeredOnce("FreshGame"))
		{
			SetupInitialGame();
			// The flag is marked right after setup, so activating the screen again never reruns
			// SetupInitialGame.
			GameSave.TriggerOnce("FreshGame");
			var result = Handheld.PlayFullScreenMovie("IntroSmaller.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
			DebugTool.Log("PlayFullScreenMovie returned: " + result);
		}
		else
		{
			// Need to add new tank for tutorial
			var extraTank = GameSave.Tanks.GetObjects().Find(x => x.tankIndex == -3);
			if (extraTank == null)
			{
				var tankData = new TankData(-3, GameSettings.tankCapacity[0]);
				GameSave.Tanks.SetObject(tankData);
			}

			// Each gift request is sent only while the first item is owned and the second is
			// missing. Once the gift arrives the condition is false, so the request is not sent
			// again.
			if (GameSave.IsInventoryItemAcquired("research_icon_environment") && !GameSave.IsInventoryItemAcquired("research_icon_environment1"))
			{
				var cloudScriptData = new JsonObject();
				cloudScriptData.Add("items", new string[] { "research_icon_environment0", "research_icon_environment1" });
				EventManager.Cloud.OnCloudScriptRequest("GiftItems", cloudScriptData);
			}

			if (GameSave.IsInventoryItemAcquired("upgrade_upgradestore") && !GameSave.IsInventoryItemAcquired("upgrade_tv"))
			{
				var cloudScriptData = new JsonObject();
				cloudScriptData.Add("items", new string[] { "upgrade_tv", "upgrade_bookshelf", "upgrade_sellingtank" });
				EventManager.Cloud.OnCloudScriptRequest("GiftItems", cloudScriptData);
			}
		}

		// Sent once per GameControl instance, not once per activation.
		if (!m_bSentStartGameEvent)
		{
			AnalyticSystem.ReportEvent("FT2.GAME.START_GAME");
			m_bSentStartGameEvent = true;
		}

		// Ads are set to match the Summarize tutorial step before its change handler is
		// subscribed.
		CheckTutorialActive();

		EventManager.Game.TutorialStepStateChanged += HandleTutorialStepStateChanged;
		EventManager.System.SceneChanged += HandleSceneChanged;
		EventManager.Cloud.ItemsPurchased += HandleItemsPurchased;
		EventManager.SupplyStore.CloseSupplyStore += HandleCloseSupplyStore;
	}

	/// <summary>
	/// Removes exactly the four handlers OnActivate added, so repeated activations do not stack
	/// handlers.
	/// </summary>
	protected override void OnDeactivate()
	{
		EventManager.Game.TutorialStepStateChanged -= HandleTutorialStepStateChanged;
		EventManager.System.SceneChanged -= HandleSceneChanged;
		EventManager.Cloud.ItemsPurchased -= HandleItemsPurchased;
		EventManager.SupplyStore.CloseSupplyStore -= HandleCloseSupplyStore;
	}

	void Awake()
	{
		s_instance = this;
	}

	/// <summary>
	/// Resuming from pause forces a daily check, which catches up aging from each fish's
	/// lastTimeChecked.
	/// </summary>
	void OnApplicationPause(bool bPaused)
	{
		if(!bPaused)
			ResetDailyCheck();
	}

	/// <summary>
	/// Regaining focus forces a daily check in the same way.
	/// </summary>
	void OnApplicationFocus(bool bHasFocus)
	{
		if(bHasFocus)
			ResetDailyCheck();
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		// Don't do this check until the tank is initialized...
		if (!m_bInitComplete)
			return;

		// Check health, age fish, fish birth, etc. every so often
		if (Time.time >= m_dailyCheckTimer)
		{
			DailyCheck();
			// The next check is scheduled from the current time, so a long frame delays later
			// checks instead of running several at once.
			m_dailyCheckTimer = Time.time + GameSettings.dailyCheckInSeconds;
		}

	}

	/// <summary>
	/// Creates regular tanks 0, 1 and 2, the breeding tank -1 with capacity 2, and tanks -2 and -3.
	/// All tanks except -1 get the first capacity tier. It then makes the PlaceEggs tutorial step
	/// active. Input stays locked and a blocker is shown until HandleNewGameResponse receives the
	/// SetupNewProfile reply.
	/// </summary>
	void SetupInitialGame()
	{
		for (int i = 0; i < 3; ++i)
		{
			var tankData = new TankData(i, GameSettings.tankCapacity[0]);
			GameSave.Tanks.SetObject(tankData);
		}

		var breedTankData = new TankData(-1, 2);
		GameSave.Tanks.SetObject(breedTankData);

		var sellingTankData = new TankData(-2, GameSettings.tankCapacity[0]);
		GameSave.Tanks.SetObject(sellingTankData);

		var extraTank = new TankData(-3, GameSettings.tankCapacity[0]);
		GameSave.Tanks.SetObject(extraTank);

		GameSave.SetTutorialState(TutorialStepId.PlaceEggs, TutorialStepData.TutorialState.Active);

		// Add currency
		GameSystem.InputLock();
		EventManager.Cloud.CloudScriptResponse += HandleNewGameResponse;
		var cloudScriptData = new JsonObject
		{
			{ "startingCoins", GameSettings.startingCoins },
			{ "startingGems", GameSettings.startingGems },
		};
		EventManager.Cloud.OnCloudScriptRequest("SetupNewProfile", cloudScriptData);
		AlertPop.ShowBlocker("createNew", "Please Wait", "Preparing your tank, please wait...");
	}

	/// <summary>
	/// CloudScriptResponse carries the reply of every cloud function, so replies from other
	/// functions are ignored. The handler unsubscribes after the first SetupNewProfile reply. It
	/// then sets local currency to the starting amounts, notifies listeners, requests inventory and
	/// unlocks input.
	/// </summary>
	void HandleNewGameResponse(string function, object args)
	{
		if (function == "SetupNewProfile")
		{
			AlertPop.Hide("createNew");
			EventManager.Cloud.CloudScriptResponse -= HandleNewGameResponse;
			SaveController.UpdateCurrency("CN", GameSettings.startingCoins);
			SaveController.UpdateCurrency("GM", GameSettings.startingGems);

			Dictionary<string, int> changed = new Dictionary<string, int>(){ { "CN", GameSettings.startingCoins }, { "GM", GameSettings.startingGems } } ;
			EventManager.Cloud.OnCurrenciesResponse(changed);
			EventManager.Cloud.OnInventoryRequest();

			AnalyticSystem.VirtualCurrencyGiven("CN", GameSave.GetCurrency("CN"));
			AnalyticSystem.VirtualCurrencyGiven("GM", GameSave.GetCurrency("GM"));
			GameSystem.InputUnlock();
		}
	}


	/// <summary>
	/// UpdateAllFish works on a copy of the fish list, so babies it spawns are not processed in the
	/// same pass. It returns true when any were born, and it is called again until a pass births
	/// none. Repeats beyond four log an error but do not end the loop.
	/// </summary>
	void DailyCheck()
	{
		m_newSpeciesDiscovered.Clear();

		// Age the fish and check their health
		int tries = 0;
		while (UpdateAllFish())
		{
			tries ++;
			if (tries > 4)
			{
				Debug.LogError("Too many fish updates... look into this");
			}
		}

		// If species were discovered, the pending environment reminder is handed to the discovery
		// center to show once it completes; otherwise the reminder is triggered directly. Either
		// way it is marked as displayed.
		if (m_newSpeciesDiscovered.Count > 0)
		{
			if (m_bShouldShowEnvironmentResearchReminder)
			{
				m_bDisplayedEnvironmentResearchReminder = true;
				m_bShouldShowEnvironmentResearchReminder = false;
				UIFishDiscoveryCenter.ShowReminderWhenComplete = true;
			}
			EventManager.Game.OnNewSpeciesDiscovered(m_newSpeciesDiscovered);
		}
		else if (m_bShouldShowEnvironmentResearchReminder)
		{
			m_bDisplayedEnvironmentResearchReminder = true;
			m_bShouldShowEnvironmentResearchReminder = false;
			EventManager.Game.OnTriggerReminder(ReminderId.ResearchEnvironment);
		}

		// Listeners hear that the check is complete before the game is saved.
		EventManager.Game.OnDailyCheckComplete();

		SaveController.SaveGame();
	}
	
	/// <summary>
	/// Simulates one pass for every fish. Time since lastTimeChecked becomes whole ages, newly
	/// adult species are recorded as discovered, due pregnancies give birth, and each passed age
	/// runs the health, sickness and food steps. Returns true if any baby was born.
	/// </summary>
	bool UpdateAllFish()
	{
		int newBabyCount = 0;
		int numFishCured = 0;
		bool stillSomeFishAlive = false;
		bool fishDied = false;
		int now = (int)GameSave.TimeSinceStart.TotalSeconds;
		// A copy of the list is iterated, so SpawnBabyFish can add fish to the save during the
		// loop.
		List<FishData> fishData = new List<FishData>(GameSave.Fish.GetObjects());
		foreach (FishData fish in fishData)
		{
			// Age the fish and check their fitness...
			if(fish.health > 0)
			{
				// Fish with no health skip aging entirely and keep their age.
				int secondsSinceChecked = now - fish.lastTimeChecked;
				fish.secondsAccumulated += secondsSinceChecked;

				// Accumulated time is capped at 24*3*60*60 = 259200 seconds, so a long absence
				// adds at most that much time in one check.
				if(fish.secondsAccumulated > (24 * 3 * 60 * 60))
				{
					fish.secondsAccumulated = (24 * 3 * 60 * 60);
				}

				// For example, with secondsPerAge 600 and 1500 seconds accumulated, 2 ages pass
				// and 300 seconds carry over to the next check.
				int agesToPass = fish.secondsAccumulated / GameSettings.secondsPerAge;

				// When the paused setting is on, the time is discarded and agesChecked is synced
				// to age, so no health steps run in this pass.
				if(GameSave.Settings.paused)
				{
					fish.secondsAccumulated = 0;
					fish.agesChecked = fish.age;
					agesToPass = 0;
				}
				fish.lastTimeChecked = now;

				// With a Growth magic fish in the tank, agesToPass+1 rolls are made. Each adds an
				// extra age when Random.Range(0, 100), which yields 0 to 99, is at most 10: an 11%
				// chance per roll.
				if (GameSave.IsMagicFishInTank(MagicFish.Growth, fish.tankIndex) && fish.secondsAccumulated > 270)
				{
					for (int i=0; i <= agesToPass; ++i)
					{
						if (UnityEngine.Random.Range(0, 100) <= 10)
						{
							fish.age += 1;
						}
					}
				}

				fish.age += agesToPass;
				fish.secondsAccumulated -= agesToPass * GameSettings.secondsPerAge;

				if (fish.secondsAccumulated < 0)
				{
					fish.secondsAccumulated = 0;
				}

				// The first argument is the age before this pass's normal ages, but any Growth
				// bonus is already included in it.
				EventManager.Game.OnFishAged(fish.age - agesToPass, fish.age);

				if (fish.age >= GameSettings.ageUntilAdult && fish.health > 0)
				{
					// A breed price of -1 marks a species as not yet discovered. Storing its
					// default price records the discovery, so each species is reported only once.
					if (GameSave.GetBreedPrice(fish.bodyType, fish.finType) == -1)
					{
						Dictionary<string, string> analyticsProperties = new Dictionary<string, string>();

						int price = GameSave.GetBreedDefaultPrice(fish.bodyType, fish.finType);
						GameSave.SetBreedPrice(fish.bodyType, fish.finType, price);

						int magicFishType = GameSave.IsFishMagic(fish.bodyType, fish.finType);
						if (magicFishType > -1)
						{
							AnalyticSystem.ReportEvent("FT2.ACTION.MAGICFISH_0" + magicFishType + "_DISCOVERED", new Dictionary<string, object>{{ "magicFish", magicFishType}});
							analyticsProperties.Add("magic_fish_" + magicFishType, "true");
							EventManager.Game.OnMagicFishDiscovered(fish);
						}

						analyticsProperties.Add("species", GameSave.GetNumBreedsDiscovered().ToString());
						AnalyticSystem.UpdateUserProperties(analyticsProperties);

						m_newSpeciesDiscovered.Add(fish);
					}

					// FISH_ADULT is reported only on the pass that takes the fish across
					// ageUntilAdult.
					if (fish.age - agesToPass < GameSettings.ageUntilAdult)
					{
						AnalyticSystem.ReportEvent("FT2.ACTION.FISH_ADULT", new Dictionary<string, object>{{ "fishSpecies", DataStorage.FishDefs.GetName(fish.bodyType, fish.finType)}});
					}
				}
			}

			// Check for fish birth
			if (fish.ageToBirth != 0 && fish.age >= fish.ageToBirth)
			{
				// Birth happens only outside the breeding tank. In tank -1, ageToBirth is moved up
				// to the current age, so the pregnancy stays due until the fish is moved
				// elsewhere.
				if (fish.tankIndex != -1)
				{
					// With a Mutation magic fish, rolls of 0 to 15 (16 of 100) mutate the baby.
					// Body or fin is then chosen with even odds, and the chosen type moves up or
					// down by one with even odds. At 0 it always goes up and at 20 it always goes
					// down, so a type starting within 0 to 20 stays there.
					if (GameSave.IsMagicFishInTank(MagicFish.Mutation, fish.tankIndex))
					{
						if (UnityEngine.Random.Range(0, 100) <= 15)
						{
							if (UnityEngine.Random.Range(0, 100) <= 49)
							{
								if (fish.babyData.bodyType != 20 && (UnityEngine.Random.Range(0, 100) <= 49 || fish.babyData.bodyType == 0))
								{
									fish.babyData.bodyType += 1;
								}
								else
								{
									fish.babyData.bodyType -= 1;
								}
							}
							else
							{
								if (fish.babyData.finType != 20 && (UnityEngine.Random.Range(0, 100) <= 49 || fish.babyData.finType == 0))
								{
									fish.babyData.finType += 1;
								}
								else
								{
									fish.babyData.finType -= 1;
								}
							}
						}
					}

					bool bFertilityMagicInTank = GameSave.IsMagicFishInTank(MagicFish.Fertility, fish.tankIndex);
					bool bFertilityPlant = GameSave.IsInventoryItemAcquired("upgrade_plant of fertility");

					// Create the fish
					int schoolCount = 0;
					int miscarried = 0;
					// Each spawn attempt fails when the tank is full. schoolCount and miscarried
					// tally the outcomes for the FISH_BORN event.
					if (SpawnBabyFish(fish, fish.tankIndex))
					{
						schoolCount ++;
					}
					else
					{
						miscarried++;
					}
					
					// A Fertility magic fish and the fertility plant each add one more attempt, so
					// up to three babies can be born at once.
					if (bFertilityMagicInTank)
					{
						// Guaranteed one more fish!
						if (SpawnBabyFish(fish, fish.tankIndex))
						{
							schoolCount ++;
						}
						else
						{
							miscarried++;
						}
					}
					
					if (bFertilityPlant)
					{
						// Guaranteed one more fish!
						if (SpawnBabyFish(fish, fish.tankIndex))
						{
							schoolCount ++;
						}
						else
						{
							miscarried++;
						}
					}

					string babyName = DataStorage.FishDefs.GetName(fish.babyData.bodyType, fish.babyData.finType);
					string parent1Name = DataStorage.FishDefs.GetName(fish.babyData.parent1.bodyType, fish.babyData.parent1.finType);
					string parent2Name = DataStorage.FishDefs.GetName(fish.babyData.parent2.bodyType, fish.babyData.parent2.finType);
					string fertilityType = "none";
					if (bFertilityMagicInTank && bFertilityPlant)
					{
						fertilityType = "both";
					}
					else if (bFertilityMagicInTank)
					{
						fertilityType = "fertilityFish";
					}
					else if (bFertilityPlant)
					{
						fertilityType = "fertilityPlant";
					}

					AnalyticSystem.ReportEvent("FT2.ACTION.FISH_BORN", new Dictionary<string, object>{
						{ "schoolCount", schoolCount}, 
						{ "miscarried", miscarried},
						{ "fishSpecies", babyName}, 
						{ "fryParent", parent1Name + "_" + parent2Name}, 
						{ "fertilityItem", fertilityType}
					});

					// A baby with an odd body or fin type is reported as a fragile hybrid.
					if (fish.babyData.bodyType % 2 == 1 || fish.babyData.finType % 2 == 1)
					{
						AnalyticSystem.ReportEvent("FT2.ACTION.FRAGILE_HYBRID", new Dictionary<string, object>{{ "fishSpecies", babyName}});
					}

					newBabyCount += schoolCount;

					// A baby with rarity above 0 schedules the environment reminder under the same
					// rule as SpawnNewFishInTank.
					int babyRarity = DataStorage.FishDefs.GetRarity(fish.babyData.bodyType, fish.babyData.finType);
					if (babyRarity > 0 && GameSave.GetEnvironmentLevel() == 1 && !m_bDisplayedEnvironmentResearchReminder)
					{
						m_bShouldShowEnvironmentResearchReminder = true;
					}

					// Reset back to zero to indicate that this fish is no longer pregnant
					fish.ageToBirth = 0;
				}
				else
				{
					// Need to set this back if we're breeding in the breeding pond
					fish.ageToBirth = fish.age;
				}
			}

			// Check for health tax and sickness
			if (fish.agesChecked < fish.age && fish.health > 0)
			{
				// Runs the per-age steps once for each age from agesChecked up to age. A fish that
				// aged three times gets three rounds of health, sickness and food.
				for (int i = fish.agesChecked; i < fish.age; ++i)
				{
					// Check for health benefit/penalty based on environment and potion status
					HealthTax(fish);
					// This bonus can push health above the maximum briefly; the clamp later in the
					// same step brings it back.
					if (GameSave.IsMagicFishInTank(MagicFish.Health, fish.tankIndex))
					{
						fish.health += GameSettings.magicFishOfHealthBenefit;
					}

					// Check chance of disease for adult fish
					if (fish.age >= GameSettings.ageUntilAdult)
					{
						ChanceOfInfestation(fish);
					}

					// Magic fish of curing may cure!
					if (fish.infested > 0 && GameSave.IsMagicFishInTank(MagicFish.Curing, fish.tankIndex) && UnityEngine.Random.Range(0, 100) < 20)
					{
						// The Curing magic fish cures on Random.Range(0, 100) < 20, a 20% chance
						// per age step.
						AnalyticSystem.ReportEvent("FT2.ACTION.FISH_CURED", new Dictionary<string, object>
						{{ "fishSpecies", DataStorage.FishDefs.GetName(fish.bodyType, fish.finType)},
							{"fishHealth", fish.health },
							{"fishSickness", (fish.infested == 1 ? "fungal" : "ick")},
							{"medicine", "magic_fish_of_curing"}
						});
						fish.infested = 0;
						numFishCured += 1;
					}

					// An infestation ends any pregnancy. A miscarriage is reported only if the
					// fish was actually pregnant.
					if (fish.infested > 0)
					{
						if (fish.ageToBirth > 0)
						{
							AnalyticSystem.ReportEvent("FT2.ACTION.FISH_MISCARRIED", new Dictionary<string, object>
							{{ "fishSpecies", DataStorage.FishDefs.GetName(fish.babyData.bodyType, fish.babyData.finType)},
								{"reason", (fish.infested == 1 ? "fungal" : "ick")}
							});
						}

						// Fish has infestation and can't lay eggs!
						fish.ageToBirth = 0;
					}
					
					//Food bonus
					switch (GameSave.GetFoodLevel())
					{
					// Food level 1 and any unlisted level always cost one food per age. Levels 2,
					// 3 and 4 cost one only on rolls of at most 60, 45 and 30 out of 0 to 99, that
					// is, 61%, 46% and 31%.
					case 1:
						fish.food--;
						break;
					case 2:
						if (UnityEngine.Random.Range(0, 100) <= 60)
						{
							fish.food--;
						}
						
						break;
					case 3:
						if (UnityEngine.Random.Range(0, 100) <= 45)
						{
							fish.food--;
						}
						break;
					case 4:
						if (UnityEngine.Random.Range(0, 100) <= 30)
						{
							fish.food--;
						}
						break;
					default:
						fish.food--;
						break;
					}

					// Check for starvation
					if (fish.food <= 2)
					{
						// Food at 2 or below counts as starving and is zeroed. Without a
						// Sustenance magic fish, health drops by the starvation penalty and
						// starvationDamage grows by the same amount.
						fish.food = 0;
						if (!GameSave.IsMagicFishInTank(MagicFish.Sustenance, fish.tankIndex))
						{
							fish.health -= GameSettings.starvationPenalty;
							fish.starvationDamage += GameSettings.starvationPenalty;
						}
					}

					// Feeding upgrades run after the starvation check, so the food they add only
					// helps from the next age step. The nutrition plant adds 3 food with a 21%
					// chance, and the auto feeder adds 6 with a 41% chance.
					if (GameSave.IsInventoryItemAcquired("upgrade_plant of nutrition"))
					{
						if (UnityEngine.Random.Range(0, 100) <= 20)
							fish.food += 3;
					}

					if (GameSave.IsInventoryItemAcquired("upgrade_auto feeder"))
					{		
						if(UnityEngine.Random.Range(0, 100) <= 40)
						{
							fish.food+=6;
						}
					}

					// Across these circumstances, make sure fish health isn't going out of bounds
					fish.health = Mathf.Clamp(fish.health, 0, GameSettings.maxHealth);
					fish.food = Mathf.Clamp(fish.food, 0, 100);

					// Kill off some fish...
					if (fish.health <= 0)
					{
						// The fish's age is set back to the step where it died and the loop stops,
						// so later ages are not processed.
						fish.age = i;
						fishDied = true;

						bool bIsMagicFish = GameSave.IsFishMagic(fish.bodyType, fish.finType) > -1;
						AnalyticSystem.ReportEvent("FT2.ACTION.FISH_DEAD", new Dictionary<string, object>{
								{ "fishSpecies", DataStorage.FishDefs.GetName(fish.bodyType, fish.finType)}, 
								{ "isMagicFish", bIsMagicFish}, 
								{ "reason", GetDamageStringForFish(fish)}
							});
						GameSave.FishDead += 1;
						AnalyticSystem.UpdateUserProperties(new Dictionary<string, string>{{ "fish_dead", GameSave.FishDead.ToString()}});
						break;
					}
				}
			}

			// agesChecked catches up to age for every fish, so the same ages are never taxed
			// twice.
			fish.agesChecked = fish.age;


			if (fish.health > 0)
			{
				stillSomeFishAlive = true;
			}

			// Commit the data!
			GameSave.Fish.SetObject(fish);
		}

		// Cures are totalled per pass and written to the save and user properties once.
		if (numFishCured > 0)
		{
			GameSave.FishCured += numFishCured;
			AnalyticSystem.UpdateUserProperties(new Dictionary<string, string>{{ "fish_cured", GameSave.FishCured.ToString()}});
		}

		// ALL_FISH_DEAD fires only when a death happened in this pass and no fish in any tank has
		// health left.
		if (fishDied && !stillSomeFishAlive)
		{
			AnalyticSystem.ReportEvent("FT2.ACTION.ALL_FISH_DEAD");
		}

		return (newBabyCount > 0);
	}

	/// <summary>
	/// Builds the death reason as each damage type's share of the total, in a fixed order. A total
	/// of 0 or less is replaced by 1, so every share is 0 instead of a division by zero. For
	/// example, environment 30 and starvation 10 give
	/// environment0.75,ick0,fungus0,overfeeding0,starvation0.25.
	/// </summary>
	string GetDamageStringForFish(FishData fishData)
	{
		float total = fishData.environmentDamage + fishData.overfedDamage + fishData.ickDamage + 
						fishData.fungalDamage + fishData.starvationDamage;

		if (total <= 0f)
			total = 1f;
		string result = "environment" + (fishData.environmentDamage / total)
						+ "," + "ick" + (fishData.ickDamage / total)
						+ "," + "fungus" + (fishData.fungalDamage / total)
						+ "," + "overfeeding" + (fishData.overfedDamage / total)
						+ "," + "starvation" + (fishData.starvationDamage / total);

		return result;
	}

	/// <summary>
	/// Applies one age step of health change to a living fish. The environment table for the fish's
	/// rarity (0, 1 or 2) is indexed by environment level minus one, so level 1 reads entry 0. Any
	/// other rarity starts from 0. Negative effects are also added to environmentDamage.
	/// </summary>
	static void HealthTax(FishData fish)
	{
		if (fish.health <= 0)
			return;

		// Check environment factors
		int healthBenefit = 0;
		int environmentLevel = GameSave.GetEnvironmentLevel() - 1;
		int rarity = DataStorage.FishDefs.GetRarity(fish.bodyType, fish.finType);
		if (rarity == 2)
		{
			healthBenefit = GameSettings.environmentEffectOnRare[environmentLevel];
		}
		else if (rarity == 1)
		{
			healthBenefit = GameSettings.environmentEffectOnUncommon[environmentLevel];
		}
		else if (rarity == 0)
		{
			healthBenefit = GameSettings.environmentEffectOnCommon[environmentLevel];
		}

		if (healthBenefit < 0)
		{
			fish.environmentDamage += Math.Abs(healthBenefit);
		}

		// Each owned upgrade adds its benefit when Random.Range(0, 100) is at most its chance; a
		// chance of 25 succeeds on 26 of the 100 values.
		if (GameSave.IsInventoryItemAcquired("upgrade_temperature regulator"))
		{
			if (UnityEngine.Random.Range(0, 100) <= GameSettings.temperatureRegulatorChance)
			{
				healthBenefit += GameSettings.temperatureRegulatorBenefit;
			}
		}
		
		if (GameSave.IsInventoryItemAcquired("upgrade_aeration system"))
		{
			if (UnityEngine.Random.Range(0, 100) <= GameSettings.aerationSystemChance)
			{
				healthBenefit += GameSettings.aerationSystemBenefit;
			}
		}

		if (GameSave.IsInventoryItemAcquired("upgrade_power filter"))
		{
			if (UnityEngine.Random.Range(0, 100) <= GameSettings.powerFilterChance)
			{
				healthBenefit += GameSettings.powerFilterBenefit;
			}
		}

		// Sick fish, and fish with food below 5, get no positive benefit, but penalties still
		// apply.
		if(fish.infested > 0 || fish.food < 5)
		{
			if (healthBenefit > 0)
			{
				healthBenefit = 0;
			}
		}

		// infested 1 counts as fungal damage and any other positive value as ick, matching the
		// analytics labels.
		if(fish.infested > 0)
		{
			healthBenefit -= GameSettings.sicknessPenalty;
			if (fish.infested == 1)
				fish.fungalDamage += GameSettings.sicknessPenalty;
			else
				fish.ickDamage += GameSettings.sicknessPenalty;
		}

		fish.health = Mathf.Clamp(fish.health + healthBenefit, 0, GameSettings.maxHealth);
	}

	/// <summary>
	/// Rolls whether a fish catches a disease during one age step; fish that are already infested
	/// are skipped. The base chance is replaced by a food-level table chosen by body type. Odd
	/// bodies use the rare table, bodies 2, 6, 10 and so on use the uncommon table, and multiples
	/// of 4 use the common table.
	/// </summary>
	static void ChanceOfInfestation(FishData fish)
	{
		if (fish.infested > 0)
			return;

		int chanceOfInfestation = GameSettings.infestationBaseChance;
		int foodLevel = GameSave.GetFoodLevel() - 1;
		if (fish.bodyType % 2 == 1)
		{
			chanceOfInfestation = GameSettings.foodEffectOnRare[foodLevel];
		}
		else if ((fish.bodyType - 2) % 4 == 0)
		{
			chanceOfInfestation = GameSettings.foodEffectOnUncommon[foodLevel];
		}
		else if (fish.bodyType % 4 == 0)
		{
			chanceOfInfestation = GameSettings.foodEffectOnCommon[foodLevel];
		}

		// Every infested fish in the same tank adds the spread chance. The fish being rolled is
		// not infested at this point, so it never counts itself.
		List<FishData> fishInTank = GameSave.GetFishDataListForTankIndex(fish.tankIndex);
		foreach (FishData fishData in fishInTank)
		{
			if (fishData.infested > 0)
			{
				chanceOfInfestation += GameSettings.infestationSpreadChance;
			}
		}

		if (fish.age > GameSettings.infestationOldAgeThreshold)
		{
			chanceOfInfestation += GameSettings.infestationOldAgeChance;
		}

		// Both divisions are truncated to int; with a divisor of 2, a chance of 25 becomes 12.
		if (GameSave.IsInventoryItemAcquired("upgrade_plant of curing"))
		{
			chanceOfInfestation = (int)(chanceOfInfestation / GameSettings.plantOfCuringDivisor);
		}

		if(GameSave.IsInventoryItemAcquired ("upgrade_cleaningsnail"))
			if (UnityEngine.Random.Range(0, 100) <= GameSettings.cleaningSnailChance)
			{
				chanceOfInfestation = (int)(chanceOfInfestation / GameSettings.cleaningSnailDivisor);
			}

		// The chance is compared against a roll from 0 to infestationChanceRange minus one. A hit
		// sets infested to 1 (fungal) or 2 (ick) with even odds.
		if (UnityEngine.Random.Range(0, GameSettings.infestationChanceRange) < chanceOfInfestation)
		{
			fish.infested = 1 + UnityEngine.Random.Range(0, 2);
			AnalyticSystem.ReportEvent("FT2.ACTION.FISH_SICK", new Dictionary<string, object>
				{{ "fishSpecies", DataStorage.FishDefs.GetName(fish.bodyType, fish.finType)},
					{"fishHealth", fish.health },
					{"fishSickness", (fish.infested == 1 ? "fungal" : "ick")}
				});
		}
	}

	/// <summary>
	/// Creates one baby from the mother's babyData in the given tank. If the tank is at capacity,
	/// it reports a tankfull miscarriage and returns false instead.
	/// </summary>
	static bool SpawnBabyFish(FishData motherFish, int tankIndex)
	{
		int tankCapacity = GameSave.GetCapacityForTankIndex(tankIndex);
		List<FishData> fishInTank = GameSave.GetFishDataListForTankIndex(tankIndex);

		if (fishInTank.Count >= tankCapacity)
		{
			AnalyticSystem.ReportEvent("FT2.ACTION.FISH_MISCARRIED", new Dictionary<string, object>
			{{ "fishSpecies", DataStorage.FishDefs.GetName(motherFish.babyData.bodyType, motherFish.babyData.finType)},
				{"reason", "tankfull" }
			});
			return false;
		}

		FishData birthedFishData = new FishData(motherFish.babyData.bodyType, motherFish.babyData.finType, tankIndex);
		birthedFishData.parent1 = motherFish.babyData.parent1;
		birthedFishData.parent2 = motherFish.babyData.parent2;
		birthedFishData.grandparent1 = motherFish.babyData.grandparent1;
		birthedFishData.grandparent2 = motherFish.babyData.grandparent2;
		birthedFishData.grandparent3 = motherFish.babyData.grandparent3;
		birthedFishData.grandparent4 = motherFish.babyData.grandparent4;
		// ageToBirth is still set at this point, so the baby starts with the ages that passed
		// since the birth was due. For example, a mother of age 12 with ageToBirth 10 gives a baby
		// of age 2.
		birthedFishData.age = motherFish.age - motherFish.ageToBirth;
		birthedFishData.lastTimeChecked = (int)GameSave.TimeSinceStart.TotalSeconds;

		GameSave.Fish.SetObject(birthedFishData);

		// The baby appears at the mother's view position when she has a view, and otherwise at the
		// fixed position used by the other spawn and move calls.
		Vector3 startingPos = new Vector3(0f, 0f, -9999f);
		if (motherFish.view != null)
			startingPos = motherFish.view.transform.position;

		EventManager.Game.OnSpawnNewFishInTank(birthedFishData.id, tankIndex, startingPos);

		int newCount = 1 + fishInTank.Count;
		if (tankIndex != -1 && newCount >= tankCapacity)
		{
			AnalyticSystem.ReportEvent("FT2.ACTION.TANK_FULL", new Dictionary<string, object>{{ "tank", tankIndex}});
		}

		return true;
	}

	/// <summary>
	/// Ads stay disabled until the Summarize tutorial step is complete.
	/// </summary>
	void CheckTutorialActive()
	{
		if (GameSave.GetTutorialState(TutorialStepId.Summarize) == TutorialStepData.TutorialState.Complete)
		{
			VeltaliaAdSystem.AdControl.disableAll = false;
		}
		else
		{
			VeltaliaAdSystem.AdControl.disableAll = true;
		}
	}

	/// <summary>
	/// Only ever re-enables ads; disabling them is left to CheckTutorialActive on activation.
	/// </summary>
	void HandleTutorialStepStateChanged(TutorialStepId id, TutorialStepData.TutorialState data)
	{
		if (id == TutorialStepId.Summarize && data == TutorialStepData.TutorialState.Complete)
		{
			VeltaliaAdSystem.AdControl.disableAll = false;
		}
	}
	void HandleSceneChanged(GameScenes new_scene, GameScenes old_scene)
	{
		// Wait a frame so everything catches up after entering this scene
		// before we do daily check for the first time
		if (new_scene == GameScenes.GAME)
		{
			m_bInitComplete = true;
		}
	}

	/// <summary>
	/// Queues each purchased item whose store definition names the FishStore scene for construction
	/// there, using its construct time. Ids without a definition are skipped.
	/// </summary>
	void HandleItemsPurchased(List<InventoryItem> items)
	{
		int count = items.Count;
		StoreItemDefinition def = null;
		for (int i = 0; i < count; ++i)
		{
			def = DataStorage.GetStoreItem(items[i].ItemId);
			if (def == null)
				continue;
			
			if (def.constructScene == "FishStore")
			{
				FishStoreControl.Instance.AddConstructableItem(items[i].ItemId, def.constructTime);
			}
		}
	}

	/// <summary>
	/// After the supply store closes, the game goes to the fish store whenever it has anything
	/// queued to construct, including items queued by HandleItemsPurchased.
	/// </summary>
	void HandleCloseSupplyStore()
	{
		if(FishStoreControl.Instance.ConstructableItems.Count > 0)
			GameControlAccess.GotoFishStore();
	}

	/// <summary>
	/// Asks for confirmation and quits only when button 0 is chosen in the yes/no dialog.
	/// </summary>
	void BackButtonPressed()
	{
		AlertPop.ShowYesNo("SureToQuit", "Quit Game?", "Are you sure you want to quit?",
		                   delegate(string id, int button)
		{
			if (button == 0)
			{
				Application.Quit();
			}
		});
	}
}
