/*
 * In play mode, tells the game manager that the chosen progression marker, picked from the
 * ProgressionMarkers resource list, is done.
 */
using UnityEngine;
using JaltaVan;

[USequencerEvent("Privodor/Mark Progression Done")]
[USequencerEventHideDuration]
[USequencerFriendlyName("Mark Progression Done")]
public class USMarkProgressionDone : USEventBase 
{
	[LoadFromResourcesFile("ProgressionMarkers")]
	public string progressionMarker;

	public override void FireEvent()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		GameManager.Instance.MarkProgressionDone(progressionMarker);
	}

	public override void ProcessEvent(float deltaTime)
	{
		
	}
}
