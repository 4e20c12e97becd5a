/*
 * Moves the camera in each LateUpdate toward a target taken from the current CameraPreset: the
 * player, a look-at transform or a fixed world pose, tried in that order. Switching presets by
 * name, index, object or default records the current position, rotation and orthographic size. The
 * camera then eases from those values over the new preset's transitionToDuration along its
 * transitionCurve. Outside a transition the camera goes straight to the target, with optional Lerp
 * smoothing only in follow-player mode. Start picks the first listed preset, or builds and adds a
 * follow-player preset, as the default and snaps the camera to it.
 */
using UnityEngine;
using System.Collections.Generic;

public class FollowCamera : MonoBehaviour 
{
	public List<CameraPreset> cameraPresets = new List<CameraPreset>();
	[HideInInspector]
	public CameraPreset currentDefaultPreset;
	public CameraPreset currentPreset;
	private Transform myTransform;
	/// <summary>
	/// Counts up to currentPreset.transitionToDuration; reaching that value ends the transition.
	/// </summary>
	private float currentTransitionTimeElapsed;
	private Vector3 currentTransitionStartLocation;
	private Quaternion currentTransitionStartRotation;
	private float currentTransitionStartOrthoSize;
	private Transform playerTransform;
	private Camera cam;

	private Vector3 destination = Vector3.zero;
	private Quaternion rotation = Quaternion.identity;

	private void Start () 
	{
		cam = camera;
		myTransform = transform;
		playerTransform = FindObjectOfType<Innovator>().transform;
		if(cameraPresets.Count > 0)
		{
			currentPreset = cameraPresets[0];
		}
		else
		{
			currentPreset = new CameraPreset();
			currentPreset.followPlayer = true;
			currentPreset.relativeCameraPos = new Vector3(0.0f, 17.0f, -11.0f);
			currentPreset.lookAtOffset = Vector3.up;
			currentPreset.usePositionSmoothing = true;
			currentPreset.useRotationSmoothing = false;
			cameraPresets.Add(currentPreset);
		}
		currentDefaultPreset = currentPreset;
		currentTransitionTimeElapsed = currentPreset.transitionToDuration;
		ForceCompleteTransition();
	}

	public void ForceCompleteTransition()
	{
		myTransform.position = GetTargetDestination();
		myTransform.rotation = GetTargetRotation(myTransform.position);
		currentTransitionTimeElapsed = currentPreset.transitionToDuration;
	}

	private Vector3 GetTargetDestination()
	{
		if(currentPreset.followPlayer)
		{
			return playerTransform.position + currentPreset.relativeCameraPos;
		}
		else if(currentPreset.useLookAtTarget)
		{
			return currentPreset.lookAtTarget.position + currentPreset.relativeCameraPos;
		}
		else if(currentPreset.useWorldLocationAndRotation)
		{
			return currentPreset.worldLocation + currentPreset.relativeCameraPos;
		}
		// With no mode set, the camera stays where it is.
		return myTransform.position;
	}
	private Quaternion GetTargetRotation(Vector3 in_cameraPosition)
	{
		if(currentPreset.followPlayer)
		{
			// In follow mode, the aim is taken from the unsmoothed target destination, not from
			// the position that was passed in.
			return Quaternion.LookRotation(playerTransform.position - GetTargetDestination() + currentPreset.lookAtOffset, Vector3.up);
		}
		else if(currentPreset.useLookAtTarget)
		{
			return Quaternion.LookRotation(currentPreset.lookAtTarget.position - in_cameraPosition + currentPreset.lookAtOffset, Vector3.up);
		}
		else if(currentPreset.useWorldLocationAndRotation)
		{
			return Quaternion.Euler(currentPreset.worldRotation);
		}
		return Quaternion.identity;
	}

	private Quaternion GetTransitionLookAtRotation(float in_factor)
	{
		return Quaternion.Lerp(currentTransitionStartRotation, GetTargetRotation(GetTargetDestination()), in_factor);
	}

	public bool IsInTransition()
	{
		// A zero or negative duration never counts as a transition.
		return currentTransitionTimeElapsed < currentPreset.transitionToDuration && currentPreset.transitionToDuration > 0.0f;
	}

	private void LateUpdate()
	{
		if(currentTransitionTimeElapsed < currentPreset.transitionToDuration && currentPreset.transitionToDuration > 0.0f)
		{
			currentTransitionTimeElapsed = Mathf.Clamp(currentTransitionTimeElapsed + Time.deltaTime, 0.0f, currentPreset.transitionToDuration);
			// Example: with the default ease curve and a 1 s duration, at 0.5 s the factor is 0.5.
			// The camera is then halfway between its start and the live target, which may itself
			// be moving.
			float factor = currentPreset.transitionCurve.Evaluate(currentTransitionTimeElapsed / currentPreset.transitionToDuration);
			destination = Vector3.Lerp(currentTransitionStartLocation, GetTargetDestination(), factor);
			if(currentPreset.followPlayer || currentPreset.lookAtTarget)
			{
				rotation = GetTransitionLookAtRotation(factor);
			}
			else
			{
				rotation = Quaternion.Lerp(currentTransitionStartRotation, GetTargetRotation(destination), factor);
			}
			cam.orthographicSize = Mathf.Lerp(currentTransitionStartOrthoSize, currentPreset.orthoCameraDistance, factor);
		}
		else
		{
			if(currentPreset.followPlayer && currentPreset.usePositionSmoothing)
			{
				// Each frame covers positionSmoothing times deltaTime of the remaining gap; for
				// example, 5 times 0.02 gives 10% at 50 fps.
				destination = Vector3.Lerp(myTransform.position, GetTargetDestination(), currentPreset.positionSmoothing * Time.deltaTime);
			}
			else
			{
				destination = GetTargetDestination();
			}

			if(currentPreset.followPlayer && currentPreset.useRotationSmoothing)
			{
				rotation = Quaternion.Lerp(myTransform.rotation, GetTargetRotation(destination), currentPreset.rotationSmoothing * Time.deltaTime);
				
			}
			else
			{
				rotation = GetTargetRotation(destination);
			}
			if(cam.orthographicSize != currentPreset.orthoCameraDistance)
			{
				cam.orthographicSize = currentPreset.orthoCameraDistance;
			}
		}
		myTransform.position = destination;
		myTransform.rotation = rotation;
	}

	private void StartTransition(CameraPreset in_newPreset)
	{
		currentTransitionTimeElapsed = 0.0f;
		currentTransitionStartLocation = myTransform.position;
		currentTransitionStartRotation = myTransform.rotation;
		currentTransitionStartOrthoSize = cam.orthographicSize;
		currentPreset = in_newPreset;	
	}

	public void SetCameraPreset(string in_presetName)
	{
		// Empty or unknown names are ignored, and the first preset with a matching name is used.
		if(!string.IsNullOrEmpty(in_presetName))
		{
			for(int i = 0; i < cameraPresets.Count; i++)
			{
				if(cameraPresets[i].presetName == in_presetName)
				{
					StartTransition(cameraPresets[i]);
					break;
				}
			}
		}
	}

	public void SetCameraPreset(int in_index)
	{
		// Indices past the end of the list are ignored.
		if(in_index < cameraPresets.Count)
		{
			StartTransition(cameraPresets[in_index]);
		}
	}
	public void SetCameraPreset(CameraPreset in_newPreset)
	{
		StartTransition(in_newPreset);
	}

	public void RevertToDefaultPreset()
	{
		if(cameraPresets.Count > 0)
		{
			StartTransition(currentDefaultPreset);
		}
	}

	public void SetDefaultPreset(string in_presetName)
	{
		for(int i = 0; i < cameraPresets.Count; i++)
		{
			if(cameraPresets[i].presetName == in_presetName)
			{
				// Transitions at once only when the camera is on the old default and the default
				// actually changes; otherwise the new default waits for RevertToDefaultPreset.
				if(currentPreset == currentDefaultPreset && currentDefaultPreset != cameraPresets[i])
				{
					StartTransition(cameraPresets[i]);
				}
				currentDefaultPreset = cameraPresets[i];
				break;
			}
		}
	}
}
