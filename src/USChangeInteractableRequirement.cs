/*
 * In play mode, swaps the progression marker required by the given VillagerInteraction object for
 * a marker name picked from the ProgressionMarkers resource list.
 */
using UnityEngine;
using JaltaVan;

[USequencerEvent("Privodor/Change interactable requirement")]
[USequencerEventHideDuration]
[USequencerFriendlyName("[PRIVODOR] Change interactable requirement")]
public class USChangeInteractableRequirement : USEventBase 
{	
	[LoadFromResourcesFile("ProgressionMarkers")]
	public string requiredProgressionMarker;
	public VillagerInteraction targetInteractionObject;

	public override void FireEvent()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		// The string is passed on as set, including when it is empty.
		targetInteractionObject.ChangeProgressionMarker(requiredProgressionMarker);
	}

	public override void ProcessEvent(float runningTime)
	{
		
	}
}
