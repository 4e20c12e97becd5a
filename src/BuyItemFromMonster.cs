/*
 * Plays the scripted exchange in which a character walks to a spot in front of the monster, tosses
 * potatoes or peels into its mouth in batches, and receives a bought item that pops out, grows
 * above the character and shrinks away. DoBuySequence starts the UpdateBuySequence coroutine. That
 * coroutine drives every step with timed waits, starts one UpdateTossedItem coroutine per throw,
 * and starts UpdateScaleSpawnedObject coroutines for the prize. spawnedObject and
 * currentResearchedThing are shared with the public callbacks OnFullMonsterExtension and
 * OnMonsterDoorOpen, which rely on the running sequence having set them. isDoingBuyingSequence
 * stays true from the start of the sequence until its final step.
 */
using UnityEngine;
using System.Collections;

public class BuyItemFromMonster : MonoBehaviour 
{
	public GameObject potatoesMesh;
	public GameObject peelsMesh;
	public AnimationCurve horizontalTossCurve;
	public AnimationCurve verticalTossCurve;
	public AnimationCurve wonderScaleCurve;
	public AnimationCurve smallGoodScaleCurve;
	public CameraPreset feedMonsterCameraPreset;
	public AnimationCurve goodieScaleCurve;
	public GameObject largeObjectAppearPuff;
	public int potatoesPerThrow = 2;
	public int peelsPerThrow = 30;
	public float timeBetweenThrows = 0.5f;
	public float receiverDistanceFromMonster = 5.0f;
	/// <summary>
	/// Set true when a sequence begins and false at its last step; hidden from the Inspector
	/// because only the coroutine sets it.
	/// </summary>
	[HideInInspector]
	public bool isDoingBuyingSequence;

	private Animator monsterAnimator;
	private Animator buyerAnimator;
	/// <summary>
	/// The prize currently on display. A new sequence destroys a leftover one first, and the
	/// shrink-and-destroy call clears it to null.
	/// </summary>
	private Transform spawnedObject;
	/// <summary>
	/// Seconds each tossed batch takes to fly from the buyer to the mouth.
	/// </summary>
	private float timeForToss = 0.75f;
	/// <summary>
	/// Holds the purchase only while a sequence runs, so OnMonsterDoorOpen can pick the prize's
	/// target scale. It is null between sequences and for a fake purchase.
	/// </summary>
	private Research currentResearchedThing;
	/// <summary>
	/// Seconds one grow or shrink of the prize lasts; the sequence waits twice this after starting
	/// the final shrink.
	/// </summary>
	public float goodieScaleTime = 0.25f;

	/// <summary>
	/// Starts the sequence as a coroutine on this component and returns at once. A null
	/// in_researchedThing means a fake purchase: 10 items are tossed and in_fakeBuyPrefabObject is
	/// instantiated as the prize. in_skipMiamSound suppresses the eating loop sound.
	/// </summary>
	public void DoBuySequence(Research in_researchedThing, Character in_buyer, GameObject in_fakeBuyPrefabObject = null, bool in_skipMiamSound = false)
	{
		StartCoroutine(UpdateBuySequence(in_researchedThing, in_buyer, in_fakeBuyPrefabObject, in_skipMiamSound));
	}

	private IEnumerator UpdateBuySequence(Research in_researchedThing, Character in_buyer, GameObject in_fakeBuyPrefabObject, bool in_skipMiamSound)
	{
		currentResearchedThing = in_researchedThing;
		// A prize left from an earlier sequence is removed, so spawnedObject refers only to the
		// new one.
		if(spawnedObject != null)
		{
			Destroy(spawnedObject.gameObject);
			spawnedObject = null;
		}

		// Research entry and the research center's collider stay off until the very end of the
		// sequence.
		GameManager.Instance.researchCenter.canEnterResearch = false;
		// Only an innovator buyer switches the camera to the "Monster" preset; the same check
		// reverts it near the end.
		if(in_buyer == GameManager.Instance.innovator)
		{
			GameManager.Instance.followCamera.SetCameraPreset("Monster");
		}
		isDoingBuyingSequence = true;
		GameObject monsterObject = GameManager.Instance.GetVillagerByName("Monster").gameObject;
		monsterAnimator = monsterObject.GetComponentInChildren<Animator>();
		Collider researchCenterCollider = monsterObject.GetComponentInChildren<ResearchCenter>().collider;
		researchCenterCollider.enabled = false;
		GameObject buyerObject = in_buyer.gameObject;
		buyerAnimator = in_buyer.animator;
		// Number of items to toss: the research's wasteCost, or 10 for a fake purchase.
		int amountToToss = in_researchedThing == null ? 10 : in_researchedThing.wasteCost;
		GameManager.Instance.playerMovement.SetMovementAllowed(false);
		// The spot lies receiverDistanceFromMonster units straight out from the monster's front,
		// which is 5 units ahead with the default value.
		Vector3 throwingSpot = monsterObject.transform.position + monsterObject.transform.forward.normalized * receiverDistanceFromMonster;
		in_buyer.RotateTo(throwingSpot - buyerObject.transform.position);
		in_buyer.MoveTo(throwingSpot);

		// Waits frame by frame until the character reports that its MoveTo is done.
		while(in_buyer.IsDoingMoveTo())
		{
			yield return null;
		}

		Vector3 buyerFaceDirection = monsterObject.transform.position - buyerObject.transform.position;
		in_buyer.RotateTo(buyerFaceDirection);
		monsterAnimator.SetTrigger("OpenMouth");
		// Gives the mouth half a second to open before throwing starts.
		yield return new WaitForSeconds(0.5f);
		// ReturnToIdle is cleared first, so a trigger left set earlier cannot pull the animator
		// straight back to idle.
		buyerAnimator.ResetTrigger("ReturnToIdle");
		buyerAnimator.SetTrigger("StartThrowing");
		if(!in_skipMiamSound)
		{
			MasterAudio.SetGroupVolume("Monster_Voice_Eat_Loop", 1.0f);
			MasterAudio.PlaySound("Monster_Voice_Eat_Loop");
		}
		while(amountToToss > 0)
		{
			// Each throw takes at most one batch: with potatoes and cost 5, the
			// throws are 2, 2, 1; with peels and cost 45, 30 then 15.
			int amountTossed = Mathf.Min(amountToToss, GameManager.Instance.currentAllowedCarryable == CarryableType.Potato ? potatoesPerThrow : peelsPerThrow);
			// Only the innovator's stock is spent; other buyers toss without cost.
			if(in_buyer == GameManager.Instance.innovator)
			{
				GameManager.Instance.SpendResources(GameManager.Instance.currentAllowedCarryable, amountTossed);
			}

			amountToToss -= amountTossed;
			MasterAudio.PlaySound("Throwing_To_Monster");
			MasterAudio.PlaySound("Potato_In_Monster", 1.0f, 1.0f, 0.8f);
			GameObject newTossedItem;
			// The flying mesh matches the carryable type and spawns one unit above the buyer,
			// facing the monster.
			if(GameManager.Instance.currentAllowedCarryable == CarryableType.Potato)
			{
				newTossedItem = Instantiate(potatoesMesh, in_buyer.transform.position + Vector3.up, Quaternion.LookRotation(buyerFaceDirection)) as GameObject;
			}
			else
			{
				newTossedItem = Instantiate(peelsMesh, in_buyer.transform.position + Vector3.up, Quaternion.LookRotation(buyerFaceDirection)) as GameObject;
			}
			// The basket visuals refresh after each spend, but only for potatoes; with peels the
			// basket is emptied once after the loop.
			if(in_buyer == GameManager.Instance.innovator && GameManager.Instance.currentAllowedCarryable == CarryableType.Potato)
			{
				GameManager.Instance.innovator.UpdateBasketStateFromCarryCount();
			}
			// Each batch flies in its own coroutine, so batches overlap when timeBetweenThrows is
			// shorter than the toss time (0.5 s against 0.75 s by default).
			StartCoroutine(UpdateTossedItem(newTossedItem, monsterObject));
			yield return new WaitForSeconds(timeBetweenThrows);
		}
		if(GameManager.Instance.currentAllowedCarryable == CarryableType.Peels)
		{
			in_buyer.SetBasketState(Character.BasketStates.BasketEmpty);
		}

		buyerAnimator.SetTrigger("ReturnToIdle");
		yield return new WaitForSeconds(1.0f);
		monsterAnimator.SetTrigger("CloseMouth");
		MasterAudio.StopAllOfSound("Monster_Voice_Eat_Loop");
		if(!in_skipMiamSound)
		{

		}
		MasterAudio.SetGroupVolume("Monster_Digest", 1.0f);
		MasterAudio.PlaySound("Monster_Digest");
		yield return new WaitForSeconds(1.8f);

		// The prize spawns at zero scale under the monster's "Item_Ref" child, so it moves with
		// that transform until OnFullMonsterExtension detaches it.
		if(in_researchedThing == null)
		{
			spawnedObject = (Instantiate(in_fakeBuyPrefabObject) as GameObject).transform;
		}
		else
		{
			spawnedObject = (Instantiate(in_researchedThing.boughtItemObject) as GameObject).transform;
		}

		Transform monsterSpringHelper = Solvino.Util.FindChildRecursive(monsterObject.transform, "Item_Ref");
		spawnedObject.transform.parent = monsterSpringHelper;
		spawnedObject.transform.localRotation = Quaternion.identity;
		spawnedObject.localPosition = Vector3.zero;
		spawnedObject.localScale = Vector3.zero;
		monsterAnimator.SetTrigger("GiveObject");
		MasterAudio.FadeOutAllOfSound("Monster_Digest", 0.2f);
		MasterAudio.StopAllOfSound("Monster_Voice_Eat_Loop");
		MasterAudio.PlaySound("Monster_Give_Prize");
		MasterAudio.PlaySound("Monster_Gift_Jingle");
		yield return new WaitForSeconds(0.4f);
		// The Peel_Fall particle systems play for 0.3 s.
		ParticleSystem[] peels = Solvino.Util.FindChildRecursive(monsterObject.transform, "Peel_Fall").GetComponentsInChildren<ParticleSystem>();
		for(int i = 0; i < peels.Length; i++)
		{
			peels[i].Play();
		}
		yield return new WaitForSeconds(0.3f);
		for(int i = 0; i < peels.Length; i++)
		{
			peels[i].Stop();
		}
		// Two waits are needed. The first lasts until the animator enters either give-object
		// state; the second lasts until it has left both and finished any transition. The buyer's
		// reaction therefore starts only after the give animation is complete.
		while(!monsterAnimator.GetCurrentAnimatorStateInfo(0).IsName("MonsterGiveObject") && !monsterAnimator.GetCurrentAnimatorStateInfo(0).IsName("MonsterGiveObjectFat"))
		{
			yield return null;
		}
		while(monsterAnimator.GetCurrentAnimatorStateInfo(0).IsName("MonsterGiveObject") || monsterAnimator.GetCurrentAnimatorStateInfo(0).IsName("MonsterGiveObjectFat") || monsterAnimator.IsInTransition(0))
		{
			yield return null;
		}
		// The buyer turns opposite the camera's forward, which means facing the camera, and
		// celebrates.
		in_buyer.RotateTo(-GameManager.Instance.followCamera.transform.forward);
		buyerAnimator.ResetTrigger("ReturnToIdle");
		buyerAnimator.SetTrigger("Joy");
		in_buyer.ChangeEmotion("Joy");
		MasterAudio.PlaySound("Happy_Voice_Gift");
		// The prize is placed 4 units above the buyer and grown to its target scale. Two seconds
		// later it shrinks to zero and is destroyed.
		spawnedObject.position = buyerObject.transform.position + Vector3.up * 4.0f;
		if(in_researchedThing == null)
		{
			StartCoroutine(UpdateScaleSpawnedObject(true, 1.0f));
		}
		else
		{
			StartCoroutine(UpdateScaleSpawnedObject(true, in_researchedThing.spawnedItemScale));
		}

		yield return new WaitForSeconds(2.0f);
		StartCoroutine(UpdateScaleSpawnedObject(false, 0.0f, true));
		yield return new WaitForSeconds(goodieScaleTime * 2.0f);
		researchCenterCollider.enabled = true;
		in_buyer.ChangeEmotion("Normal");
		buyerAnimator.SetTrigger("ReturnToIdle");

		// Movement was locked above for any buyer, so it is given back for any buyer.
		GameManager.Instance.playerMovement.SetMovementAllowed(true);

		if(in_buyer == GameManager.Instance.innovator)
		{
			GameManager.Instance.followCamera.RevertToDefaultPreset();
		}

		// Unlocks run only for real purchases: each listed object is activated, then the
		// progression marker is recorded and the sequence is played.
		if(in_researchedThing != null)
		{
			for(int i = 0; i < in_researchedThing.objectsToSetActive.Count; i++)
			{
				if(in_researchedThing.objectsToSetActive[i] != null)
				{
					in_researchedThing.objectsToSetActive[i].SetActive(true);
					if(largeObjectAppearPuff != null)
					{
						// The puff is placed at the Wonder component found under the activated
						// object, so such a component is required whenever largeObjectAppearPuff
						// is set.
						Transform targetForPuff = in_researchedThing.objectsToSetActive[i].GetComponentInChildren<Wonder>().transform;
						GameObject puff = Instantiate(largeObjectAppearPuff, targetForPuff.position, Quaternion.identity) as GameObject;
						puff.transform.localScale = Vector3.one;
						MasterAudio.PlaySound("Object_Pop");
					}
				}
			}
		
			if(!string.IsNullOrEmpty(in_researchedThing.progressionMarker))
			{
				GameManager.Instance.MarkProgressionDone(in_researchedThing.progressionMarker);
			}

			if(in_researchedThing.sequenceToFire != null)
			{
				in_researchedThing.sequenceToFire.Play();
			}
		}
		// The flags are reset last, after all unlock effects.
		GameManager.Instance.researchCenter.canEnterResearch = true;
		isDoingBuyingSequence = false;
		currentResearchedThing = null;
	}

	/// <summary>
	/// Detaches the prize from the monster so it stays in world space, then shrinks it to zero
	/// without destroying it. It uses spawnedObject as set by the running sequence.
	/// </summary>
	public void OnFullMonsterExtension()
	{
		spawnedObject.parent = null;
		StartCoroutine(UpdateScaleSpawnedObject(false, 0.0f, false));
	}

	/// <summary>
	/// Grows the prize to the current research's spawnedItemScale, or to 1 for a fake purchase.
	/// </summary>
	public void OnMonsterDoorOpen()
	{
		if(currentResearchedThing == null)
		{
			StartCoroutine(UpdateScaleSpawnedObject(true, 1.0f));
		}
		else
		{
			StartCoroutine(UpdateScaleSpawnedObject(true, currentResearchedThing.spawnedItemScale));
		}
	}

	/// <summary>
	/// Animates spawnedObject's world scale over goodieScaleTime. Growing uses curve times
	/// in_targetScale; for example, with target 2 and a curve value of 0.5, the scale is 1.
	/// Shrinking subtracts curve times the starting scale, so a curve that ends at 1 reaches zero.
	/// One frame after the loop, the scale snaps to in_targetScale, and the object is destroyed and
	/// cleared if requested.
	/// </summary>
	private IEnumerator UpdateScaleSpawnedObject(bool in_scaleUp, float in_targetScale, bool in_destroyWhenDone = false)
	{
		float timeElapsed = 0.0f;
		// The starting size is read from lossyScale.x, so the scale is treated as uniform.
		float startingScale = spawnedObject.lossyScale.x;
		float currentScale = startingScale;
		while(timeElapsed < goodieScaleTime)
		{
			yield return null;
			// Clamped so that the last step evaluates the curve at exactly 1.
			timeElapsed = Mathf.Clamp(timeElapsed + Time.deltaTime, 0.0f, goodieScaleTime);
			if(in_scaleUp)
			{
				currentScale = goodieScaleCurve.Evaluate(timeElapsed / goodieScaleTime) * in_targetScale;
			}
			else
			{
				currentScale = startingScale - goodieScaleCurve.Evaluate(timeElapsed / goodieScaleTime) * startingScale;
			}
			SetAbsoluteScale(spawnedObject, new Vector3(currentScale, currentScale, currentScale));
		}
		yield return null;
		currentScale = in_targetScale;
		SetAbsoluteScale(spawnedObject, new Vector3(currentScale, currentScale, currentScale));
		if(in_destroyWhenDone)
		{
			Destroy(spawnedObject.gameObject);
			spawnedObject = null;
		}
	}

	/// <summary>
	/// Applies a world-space scale: the transform is unparented, given its localScale, then
	/// reparented. Assigning Transform.parent keeps the world scale, so the parent's scale is
	/// compensated.
	/// </summary>
	private void SetAbsoluteScale(Transform in_tranformToScale, Vector3 in_newScale)
	{
		Transform cachedParent = in_tranformToScale.parent;
		in_tranformToScale.parent = null;
		in_tranformToScale.localScale = in_newScale;
		in_tranformToScale.parent = cachedParent;
	}

	/// <summary>
	/// Flies a tossed batch over timeForToss seconds to a point halfway between the neck bone and
	/// the midpoint of the two lips. Position follows horizontalTossCurve, then y is overwritten
	/// from verticalTossCurve, so a vertical curve above 1 lifts the item over the straight line.
	/// The item is destroyed 0.2 s after it arrives.
	/// </summary>
	private IEnumerator UpdateTossedItem(GameObject in_item, GameObject in_monster)
	{
		float timeElapsed = 0.0f;
		Vector3 sourcePositionForToss = in_item.transform.position;

		Transform upperLip = Solvino.Util.FindChildRecursive(in_monster.transform, "MounthTop");
		Transform lowerLip = Solvino.Util.FindChildRecursive(in_monster.transform, "MounthDown");
		Transform neck = Solvino.Util.FindChildRecursive(in_monster.transform, "Bip001 Neck");

		// Example: lips at heights 3 and 1 give a midpoint of 2, and a neck at 4 gives a target
		// height of 3.
		Vector3 targetPositionForToss = ((upperLip.position + lowerLip.position) * 0.5f + neck.position) * 0.5f;
		Vector3 deltaPosition = targetPositionForToss - sourcePositionForToss;
		
		while(timeElapsed < timeForToss)
		{
			yield return null;
			timeElapsed = Mathf.Clamp(timeElapsed + Time.deltaTime, 0.0f, timeForToss);

			Vector3 newPosition = sourcePositionForToss + deltaPosition * horizontalTossCurve.Evaluate(timeElapsed / timeForToss);
			newPosition.y = sourcePositionForToss.y + deltaPosition.y * verticalTossCurve.Evaluate(timeElapsed / timeForToss);
			in_item.transform.position = newPosition;
		}
		Destroy(in_item, 0.2f);
	}
}

/// <summary>
/// Serializable camera settings read by FollowCamera: the target mode, offsets, smoothing,
/// orthographic size and how a switch to the preset is eased.
/// </summary>
[System.Serializable]
public class CameraPreset
{
	public string presetName = "Preset";
	public bool followPlayer;
	public float positionSmoothing = 5.0f;
	public bool usePositionSmoothing;
	public float rotationSmoothing = 5.0f;
	public bool useRotationSmoothing;
	public float orthoCameraDistance = 8.0f;
	public bool useLookAtTarget;
	public Transform lookAtTarget;
	public bool useWorldLocationAndRotation;
	public Vector3 worldLocation;
	public Vector3 worldRotation;
	public Vector3 relativeCameraPos;
	public Vector3 lookAtOffset;
	public float transitionToDuration = 1.0f;
	public AnimationCurve transitionCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);
}
