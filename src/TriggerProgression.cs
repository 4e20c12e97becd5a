/*
 * When the player enters and the needed marker is empty or already done, sets another progression
 * marker and disables the collider, so it stops firing.
 */
using UnityEngine;

public class TriggerProgression : MonoBehaviour
{
	[LoadFromResourcesFile("ProgressionMarkers")]
	public string progressionMarkerNeeded = string.Empty;
	[LoadFromResourcesFile("ProgressionMarkers")]
	public string progressionMarkerToSet;
	
	void OnTriggerEnter (Collider in_other)
	{
		if (in_other.tag == "Player")
		{
			if (string.IsNullOrEmpty (progressionMarkerNeeded) || GameManager.Instance.IsProgressionDone (progressionMarkerNeeded, true))
			{
				GameManager.Instance.MarkProgressionDone (progressionMarkerToSet);
				collider.enabled = false;
			}
		}
	}
}
