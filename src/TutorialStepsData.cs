using UnityEngine;
using System.Collections.Generic;

public class TutorialStepsData 
{
	/// <summary>
	/// Saved tutorial progress holds at most one entry per step id, as SetTutorialStepState
	/// enforces.
	/// </summary>
	public List<TutorialStepData> Steps = new List<TutorialStepData>(); 

	/// <summary>
	/// Only steps with no saved entry are touched, so progress already saved is never reset.
	/// </summary>
	public void Init()
	{
		// Initialize tutorial steps.  Because some of these steps are new, let's
		// set them to "Inactive" until the player can actually access the progression
		// point to use them.

		// If we don't have data on this step, create it
		if (GetTutorialStepData(TutorialStepId.PlaceEggs) == null)
		{
			// inactive until player goes to fish store
			SetTutorialStepState(TutorialStepId.PlaceEggs, TutorialStepData.TutorialState.Inactive);
		}
		if (GetTutorialStepData(TutorialStepId.UseGrowthHormone) == null)
		{
			// inactive until player goes to fish store
			SetTutorialStepState(TutorialStepId.UseGrowthHormone, TutorialStepData.TutorialState.Inactive);
		}
		if (GetTutorialStepData(TutorialStepId.DragFishToSellTank) == null)
		{
			// inactive until player goes to fish store
			SetTutorialStepState(TutorialStepId.DragFishToSellTank, TutorialStepData.TutorialState.Inactive);
		}
		if (GetTutorialStepData(TutorialStepId.HitSellFishButton) == null)
		{
			// inactive until player goes to fish store
			SetTutorialStepState(TutorialStepId.HitSellFishButton, TutorialStepData.TutorialState.Inactive);
		}
		if (GetTutorialStepData(TutorialStepId.WaitToSellFish) == null)
		{
			// inactive until player goes to fish store
			SetTutorialStepState(TutorialStepId.WaitToSellFish, TutorialStepData.TutorialState.Inactive);
		}
		if (GetTutorialStepData(TutorialStepId.BreedFish) == null)
		{
			// inactive until player goes to fish store
			SetTutorialStepState(TutorialStepId.BreedFish, TutorialStepData.TutorialState.Inactive);
		}
		if (GetTutorialStepData(TutorialStepId.Summarize) == null)
		{
			// inactive until player goes to fish store
			SetTutorialStepState(TutorialStepId.Summarize, TutorialStepData.TutorialState.Inactive);
		}
		// Make sure the player doesn't have to exit and come back if they've
		// already completed the associated tutorial steps
		if (GetTutorialStepData(TutorialStepId.ExitFishStore) == null)
		{
			// don't treat this as a real tutorial step.  Just a way to exit and come back.
			// Complete it once the player has completed the 2 real tutorial steps in the fish store.
			TutorialStepData StepWaitToSell = GetTutorialStepData(TutorialStepId.WaitToSellFish);
			// Both lookups are non-null here because the blocks above create any missing step.
			TutorialStepData StepBreedFish = GetTutorialStepData(TutorialStepId.BreedFish);
			
			if (StepWaitToSell.State == TutorialStepData.TutorialState.Complete &&
				StepBreedFish.State == TutorialStepData.TutorialState.Complete)
			{
				SetTutorialStepState(TutorialStepId.ExitFishStore, TutorialStepData.TutorialState.Complete);
			}
			else
			{
				// Make inactive until player goes to fish store
				SetTutorialStepState(TutorialStepId.ExitFishStore, TutorialStepData.TutorialState.Inactive);
			}			
		}
		
		// In the interest of allowing the player to access the research lab, we
		// trigger a 'ghost' tutorial step that gets completed as soon as you
		// breed fish, and then forces an 'environment' research to happen.
		if (GetTutorialStepData(TutorialStepId.BuyEnvironmentResearch) == null)
		{
			// The new environment research facility (and lockdown mode) is a new
			// feature, so we need to make sure the user gets 'forced' into using it
			// (aka thats when the ghost tutorial step gets added).  But that means
			// if the player has already completed this ghost step (because they have
			// completed the breeding step), then we should just flag it complete and let
			// them keep going.
			if (GameSave.IsInventoryItemAcquired("research_icon_environment0") ||
				GameSave.IsInventoryItemAcquired("research_icon_environment1") ||
				GameSave.IsInventoryItemAcquired("research_icon_environment"))
			{
				GameSave.SetTutorialState(TutorialStepId.BuyEnvironmentResearch,
				                          TutorialStepData.TutorialState.Complete);
			}
			else
			{
				// BreedFish exists by this point because the blocks above create it if missing.
				TutorialStepData breedStep = GetTutorialStepData(TutorialStepId.BreedFish);
				if (breedStep.State == TutorialStepData.TutorialState.Complete)
				{
					GameSave.SetTutorialState(TutorialStepId.BuyEnvironmentResearch,
					                          TutorialStepData.TutorialState.Active);
				}
				else
				{
					GameSave.SetTutorialState(TutorialStepId.BuyEnvironmentResearch,
					                          TutorialStepData.TutorialState.Inactive);
				}
			}
		}
	}

	/// <summary>
	/// Gets the tutorial step data.  Returns null if entry doesn't exist.
	/// </summary>
	/// <returns>The tutorial step data.</returns>
	/// <param name="id">Identifier.</param>
	public TutorialStepData GetTutorialStepData(TutorialStepId id)
	{
		// Returns the first match, or null when the step has no entry.
		return Steps.Find(x => x.Id == id);
	}

	/// <summary>
	/// Updates the step in place, or adds it when absent, so there is never more than one entry per
	/// id.
	/// </summary>
	public void SetTutorialStepState(TutorialStepId id, TutorialStepData.TutorialState state)
	{
		TutorialStepData step = GetTutorialStepData(id);
		if (step == null)
		{
			step = new TutorialStepData();
			step.Id = id;
			step.State = state;
			Steps.Add(step);
		}
		else
		{
			step.State = state;
		}
	}
}

public class TutorialStepData
{
	public TutorialStepId Id;
	public TutorialState State;

	public enum TutorialState
	{
		None,
		Inactive,
		Active,
		Complete
	}
}
