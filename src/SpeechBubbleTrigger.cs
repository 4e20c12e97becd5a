/*
 * Shows a speech bubble above this object while a collider tagged tagFilter is inside its trigger,
 * optionally applying a camera preset until exit.
 */
using UnityEngine;

public class SpeechBubbleTrigger : MonoBehaviour
{
	public string tagFilter = "Player";
	[Multiline]
	public string text;

	public bool useCameraPreset;
	public CameraPreset cameraPreset = new CameraPreset();

	SpeechBubble speechBubble;

	void OnTriggerEnter(Collider in_other)
	{
		// The null check keeps a second entering collider from opening another bubble.
		if(in_other.tag == tagFilter && speechBubble == null)
		{
			speechBubble = GameManager.Instance.ShowSpeechBubbleForTransform(transform, text, false, SpeechBubble.SpeechBubbleStyle.Above);

			if(useCameraPreset)
			{
				FollowCamera camera = GameManager.Instance.followCamera;

				if (camera != null)
				{
					camera.SetCameraPreset(cameraPreset);
				}
			}
		}
	}

	void OnTriggerExit(Collider in_other)
	{
		if(in_other.tag == tagFilter && speechBubble != null)
		{
			if(useCameraPreset)
			{
				FollowCamera camera = GameManager.Instance.followCamera;

				if (camera != null)
				{
					camera.RevertToDefaultPreset();
				}
			}

			// Destroyed and forgotten so the next entry creates a new bubble.
			Destroy(speechBubble.gameObject);
			speechBubble = null;
		}
	}
}
