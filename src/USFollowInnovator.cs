/*
 * In play mode, makes one villager follow the innovator, passing true to FollowInnovator.
 */
using UnityEngine;
using JaltaVan;

[USequencerFriendlyName("Follow Innovator")]
[USequencerEvent("Privodor/Follow Innovator")]
[USequencerEventHideDuration]
public class USFollowInnovator : USEventBase 
{	
	public string villagerName;
	public Villager villager;

	public override void FireEvent()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		// A non-empty villagerName is looked up and used in place of the villager reference.
		if (!string.IsNullOrEmpty(villagerName))
		{
			GameManager.Instance.GetVillagerByName(villagerName).FollowInnovator(true);
		}
		else
		{
			villager.FollowInnovator(true);
		}
	}

	public override void ProcessEvent(float deltaTime)
	{
		
	}
}
