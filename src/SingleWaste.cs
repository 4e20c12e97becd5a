/*
 * Represents a pickable waste item of a given carryable type and quantity that a character can
 * carry, use up or let wither. It can be carried only while not destroyed, not already carried,
 * and of the type GameManager currently allows; taps and player trigger entry hand it to the
 * innovator. Its child UI tweens run only while its mesh is on screen, toggled through an added
 * VisibilityForwarder.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SingleWaste : MonoBehaviour
{
	public CarryableType carryableType;
	public int quantity = 1;
	public TextMesh textMesh;

	Character carrier;
	bool waitForInnovatorExit;
	bool canBeCarried = true;
	List<UITweener> tweens = new List<UITweener>();

	void Start()
	{
		//Apply a specific script to the child MeshRenderer. When the object becomes visible, we enable the "Tween" components, when we hide it, we disable them. 
		GetComponentInChildren<MeshRenderer>().gameObject.AddComponent<VisibilityForwarder>().targetObject = this ;

		tweens.AddRange(GetComponentsInChildren<UITweener>());
		for (int i = 0; i < tweens.Count; i++) tweens[i].enabled = false;
	}

	public void OnBecameVisible()
	{
		for (int i = 0; i < tweens.Count; i++) tweens[i].enabled = true;
	}

	public void OnBecameInvisible()
	{
		for (int i = 0; i < tweens.Count; i++) tweens[i].enabled = false;
	}
	
	public bool BeingCarried()
	{
		return carrier != null;
	}

	public bool CanBeCarried()
	{
		return canBeCarried && !BeingCarried() && GameManager.Instance.currentAllowedCarryable == carryableType;
	}

	public bool IsCarriedBy(Character in_character)
	{
		return (carrier == in_character);
	}

	public void OnColliderTap()
	{
		if (CanBeCarried() && GameManager.Instance.canAssignTrashBits && carryableType == CarryableType.Peels)
		{
			GameManager.Instance.innovator.OnSingleWasteTouch(this);
		}
	}

	public void OnTriggerEnter(Collider in_other)
	{
		if (CanBeCarried() && !waitForInnovatorExit && in_other.tag == "Player")
		{
			Innovator innovator = in_other.GetComponentInParent<Innovator>();
			innovator.CheckForWasteTrigger(collider, true);
		}
	}

	public void OnTriggerExit(Collider in_other)
	{
		if (in_other.tag == "Player" && waitForInnovatorExit)
		{
			waitForInnovatorExit = false;
		}
	}

	public void OnCarry(Character in_character)
	{
		// Only the first carrier is kept; pickup hides the object and disables its collider.
		if(carrier == null)
		{
			carrier = in_character;
			collider.enabled = false;
			gameObject.SetActive(false);
		}
	}

	public void OnDrop(Character in_character)
	{
		// The carrier stays set, so CanBeCarried stays false after a drop.
		collider.enabled = false;
		gameObject.SetActive(false);
	}

	public void RemoveQuantity(int in_amount)
	{
		// The upper bound is the current quantity, so a negative amount changes nothing; e.g. 3
		// minus 5 clamps to 0 and destroys the item.
		quantity = Mathf.Clamp(quantity - in_amount, 0, quantity);

		if(quantity <= 0)
		{
			DestroyCarryable();
		}
	}

	public void DestroyCarryable()
	{
		// Cleared first so nothing can pick the item up while the carrier drops it.
		canBeCarried = false;

		if(BeingCarried())
		{
			carrier.DropCarriedObject();
		}

		gameObject.SetActive(false);
	}

	public void Wither()
	{
		// A coroutine cannot start on an inactive object, so an inactive item is destroyed at once
		// without particles.
		if(gameObject.activeInHierarchy)
		{
			StartCoroutine(DoWither());
		}
		else
		{
			DestroyCarryable();
		}
	}

	IEnumerator DoWither()
	{
		Instantiate(GameManager.Instance.potatoWitherParticlePrefab, transform.position, Quaternion.identity);
		yield return new WaitForSeconds(1);
		DestroyCarryable();
	}

}
