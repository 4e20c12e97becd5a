/*
 * In play mode, gives potatoesAmount potatoes to the innovator through GivePotatoes; the amount is
 * passed unchecked, so zero or negative values go through as set.
 */
using UnityEngine;
using JaltaVan;

[USequencerEventHideDuration]
[USequencerEvent("Privodor/Give Potatoes")]
[USequencerFriendlyName("Give Potatoes")]
public class USGivePotatoes : USEventBase 
{	
	public int potatoesAmount;

	public override void FireEvent()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		GameManager.Instance.innovator.GivePotatoes(potatoesAmount);
	}

	public override void ProcessEvent(float deltaTime)
	{
		
	}
}
