/*
 * Moves the follow camera to a fixed pose copied from a scene transform in play mode: its world
 * position, its rotation as Euler angles, and the orthographic size of a Camera on that same
 * object. Duration and curve come from the fields, and the sequence can be paused until the
 * transition ends.
 */
using UnityEngine;
using System.Collections;
using JaltaVan;
using System.Collections.Generic;

[USequencerEvent("Privodor/Set Camera Preset World Pos")]
[USequencerFriendlyName("[PRIVODOR] Set Camera Preset World Pos")]
[USequencerEventHideDuration]
public class USSetCameraPresetWorldPos : USEventBase 
{
	public Transform transformToCopy;

	/// <summary>
	/// Defaults to 0, unlike the 2 seconds of the look-at event.
	/// </summary>
	public float transitionDuration;
	public bool pauseSequenceUntilArrival;
	public AnimationCurve transitionCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);

	public override void FireEvent()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		CameraPreset cameraPreset = new CameraPreset();
		cameraPreset.useWorldLocationAndRotation = true;
		cameraPreset.worldLocation = transformToCopy.position;
		cameraPreset.worldRotation = transformToCopy.rotation.eulerAngles;
		cameraPreset.transitionToDuration = transitionDuration;
		cameraPreset.transitionCurve = transitionCurve;
		// transformToCopy must carry a Camera component; its orthographic size becomes the
		// preset's ortho distance.
		cameraPreset.orthoCameraDistance = transformToCopy.GetComponent<Camera>().orthographicSize;

		GameManager.Instance.followCamera.SetCameraPreset(cameraPreset);

		if (pauseSequenceUntilArrival)
		{
			StartCoroutine(WaitForArrival());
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
