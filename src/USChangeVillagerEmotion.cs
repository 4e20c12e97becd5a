/*
 * Sets an emotion on the innovator or on a villager found by name when the event fires, and sets
 * it back to "Normal" when the event ends if it is still the current one. GetTargetGameObject
 * finds the same character in edit mode by searching the scene.
 */
using UnityEngine;
using JaltaVan;

[USequencerEvent("Privodor/Change Villager Emotion")]
[USequencerFriendlyName("Change Villager Emotion")]
public class USChangeVillagerEmotion : USEventBase 
{
	public bool showOnInnovator;
	public string villagerName;
	[SelectionFromArray("this_GetTargetGameObject", typeof(Character), "availableEmotions", "emotion")]
	public string wantedEmotion;
	Character targetCharacter;

	public override void FireEvent()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		// showOnInnovator takes precedence over villagerName; with neither, targetCharacter keeps
		// whatever it held from an earlier fire.
		if (showOnInnovator)
		{
			targetCharacter = GameManager.Instance.innovator;
		}
		else if (!string.IsNullOrEmpty(villagerName))
		{
			targetCharacter = GameManager.Instance.GetVillagerByName(villagerName);
		}

		if (targetCharacter != null)
		{
			targetCharacter.ChangeEmotion(wantedEmotion);
		}
	}

	public override void ProcessEvent(float runningTime)
	{
	}
	public override void EndEvent()
	{
		// Only reverts if no other emotion was set since, so a later emotion change is not undone.
		if (targetCharacter != null && targetCharacter.currentEmotion == wantedEmotion)
		{
			targetCharacter.ChangeEmotion("Normal");
		}
	}


	public GameObject GetTargetGameObject()
	{
		// In play mode this returns null; only the edit-mode scene search is done here.
		if (!Application.isPlaying)
		{
			if (showOnInnovator)
			{
				return FindObjectOfType<Innovator>().gameObject;
			}
			else
			{
				var allVillagers = FindObjectsOfType<Villager>();
				for (int i = 0; i < allVillagers.Length; i++)
				{
					if (allVillagers[i].villagerName == villagerName)
					{
						return allVillagers[i].gameObject;
					}
				}
			}

		}
		return null;
	}
}
