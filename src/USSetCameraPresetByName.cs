/*
 * Switches the follow camera to a named preset when fired in play mode and, if asked, pauses the
 * sequence until the camera reports that its transition is over.
 */
using UnityEngine;
using System.Collections;
using JaltaVan;
using System.Collections.Generic;

[USequencerEvent("Privodor/Set Camera Preset by Name")]
[USequencerFriendlyName("[PRIVODOR] Set Camera Preset by Name")]
[USequencerEventHideDuration]
public class USSetCameraPresetByName : USEventBase 
{
	public string presetName;
	public bool pauseSequenceUntilArrival;

	public override void FireEvent()
	{
		if (!Application.isPlaying)
		{
			return;
		}


		GameManager.Instance.followCamera.SetCameraPreset(presetName);

		if (pauseSequenceUntilArrival)
		{
			StartCoroutine(WaitForArrival());
		}
	}

	/// <summary>
	/// The transition is checked in the same call first; if the camera is not in transition, the
	/// sequence resumes immediately.
	/// </summary>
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
	{}
}
