/*
 * Builds a look-at camera preset in play mode and gives it to the follow camera. The preset aims
 * at the innovator, at a villager found by name, or at a given transform, in that order of
 * precedence. Camera position, aim offset, orthographic distance, duration and easing curve come
 * from the fields, and the sequence can wait for the transition to end.
 */
using UnityEngine;
using System.Collections;
using JaltaVan;
using System.Collections.Generic;

[USequencerEventHideDuration]
[USequencerEvent("Privodor/Set Camera Preset Look At")]
[USequencerFriendlyName("[PRIVODOR] Set Camera Preset Look At")]
public class USSetCameraPresetLookAt : USEventBase 
{
	public bool useInnovator;
	public string villagerName;

	public Transform lookAtTarget;
	public bool pauseSequenceUntilArrival;
	public Vector3 relativeCameraPos = new Vector3();
	public Vector3 lookAtOffset = new Vector3();
	public float orthoCameraDistance = 8f;
	public float transitionDuration = 2f;
	/// <summary>
	/// The default curve eases in and out from 0 to 1 over normalized time 0 to 1.
	/// </summary>
	public AnimationCurve transitionCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);

	public override void FireEvent()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		// A new preset is built on each fire, so the camera gets this event's current field
		// values.
		CameraPreset cameraPreset = new CameraPreset();
		cameraPreset.useLookAtTarget = true;
		if (useInnovator)
		{
			cameraPreset.lookAtTarget = GameManager.Instance.innovator.transform;
		}
		else if (!string.IsNullOrEmpty(villagerName))
		{
			cameraPreset.lookAtTarget = GameManager.Instance.GetVillagerByName(villagerName).transform;
		}
		else
		{
			// lookAtTarget is used only when neither the innovator nor a villager name is chosen.
			cameraPreset.lookAtTarget = lookAtTarget;
		}
		cameraPreset.lookAtOffset = lookAtOffset;
		cameraPreset.relativeCameraPos = relativeCameraPos;
		cameraPreset.orthoCameraDistance = orthoCameraDistance;
		cameraPreset.transitionToDuration = transitionDuration;
		cameraPreset.transitionCurve = transitionCurve;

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
