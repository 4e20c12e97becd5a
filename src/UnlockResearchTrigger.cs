/*
 * Unlocks the selected research through GameManager each time the player enters this trigger.
 */
using UnityEngine;

public class UnlockResearchTrigger : MonoBehaviour
{
	[SelectionFromArray ("", typeof (GameManager), "research", "name")]
	public string unlockedResearch = string.Empty;
	
	void OnTriggerEnter (Collider in_other)
	{
		if (in_other.tag == "Player")
			GameManager.Instance.UnlockResearch (unlockedResearch);
	}
}
