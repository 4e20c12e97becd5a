/*
 * Sequencer event that, in play mode only, starts the buy sequence on the game manager's
 * BuyItemFromMonster component for a villager found by name. It then pauses the sequence and
 * resumes it from a coroutine once the component clears isDoingBuyingSequence.
 */
using UnityEngine;
using System.Collections;
using JaltaVan;
using System.Collections.Generic;

[USequencerEvent("Privodor/Buy Item From Monster")]
[USequencerFriendlyName("Buy Item From Monster")]
[USequencerEventHideDuration]
public class USBuyItemFromMonster : USEventBase 
{	
	public string villagerName;
	public GameObject objectToBuyPrefab;
	public bool skipMiamSound;
	BuyItemFromMonster buyItemComponent;

	public override void FireEvent()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		buyItemComponent = GameManager.Instance.GetComponent<BuyItemFromMonster>();
		buyItemComponent.DoBuySequence(null, GameManager.Instance.GetVillagerByName(villagerName), objectToBuyPrefab, skipMiamSound);

		Sequence.Pause();
		StartCoroutine(WaitForBuyingSequence());
	}

	IEnumerator WaitForBuyingSequence()
	{
		// The first check runs in the same call as StartCoroutine, so if DoBuySequence has not set
		// the flag by then, the sequence plays again at once.
		while (buyItemComponent.isDoingBuyingSequence)
		{
			yield return null;
		}

		Sequence.Play();
	}

	public override void ProcessEvent(float runningTime)
	{
		
	}
}
