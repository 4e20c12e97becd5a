using UnityEngine;

/// <summary>
/// Marker kept 2 units above its owner, facing the camera and scaled with the orthographic size.
/// </summary>
public class TapIndicator : MonoBehaviour 
{
	public Transform currentOwner;
	public GameObject parentObject;

	public float orthoSizeMultiplier = 0.1f;

	void Update()
	{
		// With no owner it stays where it last was.
		if (currentOwner != null)
		{
			//always update indicator location to follows its owner (only using the root transform right now)
			transform.position = currentOwner.position + (Vector3.up * 2.0f);

			transform.rotation = Quaternion.LookRotation(-GameManager.Instance.followCamera.transform.forward, GameManager.Instance.followCamera.transform.up);

			parentObject.transform.localScale = Vector3.one * Camera.main.orthographicSize * orthoSizeMultiplier;
		}
	}
}
