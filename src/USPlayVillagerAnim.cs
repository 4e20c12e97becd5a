/*
 * Sets an animator trigger on the innovator, on a named villager or on a given object when fired
 * in play mode. For events with a positive duration, it sets "ReturnToIdle" when the event ends.
 * GetAnimator finds the character through the game manager in play mode and by searching the scene
 * in the editor.
 */
using UnityEngine;
using JaltaVan;

[USequencerFriendlyName("PlayVillagerAnim")]
[USequencerEvent("Privodor/Play Villager Anim")]
public class USPlayVillagerAnim : USEventBase 
{
	public bool useInnovator;
	public GameObject targetCharacter;
	[SelectionFromAnimatorTriggerList]
	public string animTrigger;
	public string villagerName = string.Empty;

	public Animator GetAnimator()
	{
		// In both modes the order is innovator, then villager name, then targetCharacter; null is
		// returned if none applies or no villager name matches in the editor.
		if (Application.isPlaying)
		{
			if (useInnovator)
			{
				return GameManager.Instance.innovator.GetComponentInChildren<Animator>();
			}
			else if (!string.IsNullOrEmpty(villagerName))
			{
				return GameManager.Instance.GetVillagerByName(villagerName).GetComponentInChildren<Animator>();
			}
			else if (targetCharacter != null)
			{
				return targetCharacter.GetComponentInChildren<Animator>();
			}
		}
		else
		{
			if (useInnovator)
			{
				return FindObjectOfType<Innovator>().GetComponentInChildren<Animator>();
			}
			else if (!string.IsNullOrEmpty(villagerName))
			{
				var allVillagers = FindObjectsOfType<Villager>();
				foreach (var villager in allVillagers)
				{
					if (villager.villagerName == villagerName)
					{
						return villager.GetComponentInChildren<Animator>();
					}
				}
			}
			else if (targetCharacter != null)
			{
				return targetCharacter.GetComponentInChildren<Animator>();
			}
		}


		return null;
	}


	public override void FireEvent()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		GetAnimator().SetTrigger(animTrigger);
	}

	public override void ProcessEvent(float deltaTime)
	{
		
	}
	public override void EndEvent()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		// Zero-duration events leave the triggered animation to run on its own.
		if (Duration > 0)
		{
			GetAnimator().SetTrigger("ReturnToIdle");
		}
	}
}
