/*
 * Reverts the follow camera to its default preset when fired in play mode. It can force the
 * transition to finish at once, and it can pause the sequence until the camera is no longer in
 * transition.
 */
using UnityEngine;
using System.Collections;
using JaltaVan;
using System.Collections.Generic;

[USequencerEventHideDuration]
[USequencerEvent("Privodor/Set Camera Preset Default")]
[USequencerFriendlyName("[PRIVODOR] Set Camera Preset to Default")]
public class USSetCameraPresetDefault : USEventBase 
{
	public bool pauseSequenceUntilArrival;
	public bool instant;

	public override void FireEvent()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		GameManager.Instance.followCamera.RevertToDefaultPreset();
		if (pauseSequenceUntilArrival)
		{
			StartCoroutine(WaitForArrival());
		}
		// Forced after the wait coroutine has made its first check, so if the camera was in
		// transition then, the sequence stays paused until the next frame even with instant set.
		if (instant)
		{
			GameManager.Instance.followCamera.ForceCompleteTransition();
		}
	}

	IEnumerator WaitForArrival()
	{
		Sequence.Pause(); 
		while (GameManager.Instance.followCamera.IsInTransition())
		{
			yield return null;
		}
		Sequence.Play(); 
	}


	public override void ProcessEvent(float runningTime)
	{

	}
}
