/*
 * In play mode, asks the game manager to destroy all potatoes; the event takes no settings and
 * does nothing over its duration.
 */
using UnityEngine;
using JaltaVan;

[USequencerEvent("Privodor/Kill All Potatoes")]
[USequencerEventHideDuration]
[USequencerFriendlyName("Kill All Potatoes")]
public class USKillAllPotatoes : USEventBase 
{	
	public override void FireEvent()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		GameManager.Instance.DestroyAllPotatoes();
	}

	public override void ProcessEvent(float deltaTime)
	{
		
	}
}
