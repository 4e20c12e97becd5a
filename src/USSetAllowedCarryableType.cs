/*
 * In play mode, passes the chosen CarryableType to the game manager as the current allowed
 * carryable; nothing happens over the event's duration.
 */
using UnityEngine;
using JaltaVan;

[USequencerFriendlyName("Set allowed carryable type")]
[USequencerEvent("Privodor/Set allowed carryable type")]
[USequencerEventHideDuration]
public class USSetAllowedCarryableType : USEventBase 
{
	public CarryableType carryableType;

	public override void FireEvent()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		GameManager.Instance.SetCurrentAllowedCarryable(carryableType);
	}

	public override void ProcessEvent(float deltaTime)
	{
		
	}
}
