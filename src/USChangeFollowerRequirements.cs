/*
 * In play mode, overwrites one villager's follower requirements with this event's values: the
 * skeptic flag, research list, progression marker and follower count. It also clears the
 * villager's pile clean-up requirement and then makes the villager stop following the innovator.
 */
using UnityEngine;
using JaltaVan;
using System.Collections.Generic;

[USequencerFriendlyName("[PRIVODOR] Change follower requirements")]
[USequencerEvent("Privodor/Change follower requirements")]
[USequencerEventHideDuration]
public class USChangeFollowerRequirements : USEventBase 
{	
	[SelectionFromArray("", typeof(GameManager), "research", "name")]
	public List<string> researchRequirements = new List<string>();
	public bool alwaysSkeptic;
	[LoadFromResourcesFile("ProgressionMarkers")]
	public string progressionMarkerRequirement;
	public int followersRequirements;
	public string villagerName;
	public Villager targetVillager; // villager by reference

	public override void FireEvent()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		// A non-empty name wins over the targetVillager reference and replaces it, so the
		// looked-up villager stays in the field after firing.
		if (!string.IsNullOrEmpty(villagerName))
		{
			targetVillager = GameManager.Instance.GetVillagerByName(villagerName);
		}

		targetVillager.alwaysSkeptic = alwaysSkeptic;
		// Cleared before the copy so the villager ends up with exactly this event's list rather
		// than a merge with its old one.
		targetVillager.researchRequirements.Clear();
		targetVillager.researchRequirements.AddRange(researchRequirements);
		targetVillager.ChangeProgressionMarkerRequirement(progressionMarkerRequirement);
		targetVillager.followersRequirements = followersRequirements;


		// hardcode implementation for clean-up quest
		targetVillager.pileCleanupRequirement = null;

		targetVillager.UnfollowInnovator();
	}

	public override void ProcessEvent(float runningTime)
	{
		
	}
}
