using UnityEngine;
using System.Collections;
using JaltaVan;
using System.Collections.Generic;

[USequencerFriendlyName("Pick Up Object")]
[USequencerEvent("Privodor/Pick Up Object")]
[USequencerEventHideDuration]
public class USPickUpObject : USEventBase 
{
	public bool pauseSequenceUntilPickup = true;
	public bool destroyCarryable = true;
	public float timeUntilCarryableDestruction = 5f;
	public SingleWaste carryTarget;
	public bool useInnovator;
	public string villagerName;
	Character targetCharacter;

	public override void FireEvent()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		if (useInnovator)
		{
			GameManager.Instance.innovator.MoveTo(carryTarget.transform.position);
			targetCharacter = GameManager.Instance.innovator;
		}
		else if (!string.IsNullOrEmpty(villagerName))
		{
			Villager villager = GameManager.Instance.GetVillagerByName(villagerName);
			targetCharacter = villager;
			villager.MoveTo(carryTarget.transform.position);
		}
		else
		{
			// With no target there is no one to pick up, so the coroutine is not started.
			Debug.LogError("No target assigned for USPickUpObject");
			return;
		}

		// The coroutine starts even when pauseSequenceUntilPickup is false; it still plays the
		// pickup animation and destroys the carryable.
		StartCoroutine(WaitForPickup());
	}

	public override void ProcessEvent(float deltaTime)
	{
	}

	IEnumerator WaitForPickup()
	{
		if (pauseSequenceUntilPickup)
		{ 
			Sequence.Pause(); 
		}

		// Pickup starts once the character is within 1 world unit of the target, or once the
		// target is gone.
		while (carryTarget != null && (targetCharacter.transform.position - carryTarget.transform.position).magnitude > 1)
		{
			yield return null;
		}

		targetCharacter.GetComponentInChildren<Animator>().SetTrigger("Pickup");
		// A short delay so the Pickup animation begins before the object disappears.
		yield return new WaitForSeconds(0.2f);

		if (carryTarget != null)
		{
			carryTarget.DestroyCarryable();
		}

		if (pauseSequenceUntilPickup)
		{ 
			Sequence.Play(); 
		}
	}
}
