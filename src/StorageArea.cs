/*
 * Tracks waste dropped into a storage area and reacts when it fills. Start hides the area, and
 * ToggleStorage shows or hides it while rebuilding a floating "count / max" bubble. Characters
 * tagged Player or Villager who enter the trigger hand over carried peels, or a carried wonder
 * that holds trash, through CheckForWasteDrop into AddWaste. AddWaste clamps the count and, on
 * reaching maxWaste, latches wasFilled, sets a progression marker, plays a sequence and removes
 * the bubble. Save and Load keep the count and the filled flag as text lines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using JaltaVan;

public class StorageArea : MonoBehaviour
{
	public int maxWaste = 50;
	public int wasteCount;
	public GameObject indicatorVisualsParent;
	public GameObject trashPileParent;
	public USSequencer sequenceToFireWhenFull;
	[LoadFromResourcesFile("ProgressionMarkers")]
	public string progressionMarkerToSetWhenFull;
	
	/// <summary>
	/// Latches true once the area has been filled and nothing here resets it, so Isfull stays true
	/// even after SpendWaste lowers the count.
	/// </summary>
	bool wasFilled;
	
	SpeechBubble numbersBubble;
	
	void Start ()
	{
		ToggleStorage (false);
	}
	
	public void ToggleStorage (bool in_activate)
	{
		trashPileParent.SetActive (in_activate);
		// The indicator shows only while the area is active and has never been filled, but the
		// collider checks only the count, so drops are accepted again once SpendWaste frees room.
		indicatorVisualsParent.SetActive (in_activate && wasteCount < maxWaste && !wasFilled);
		collider.enabled = in_activate && wasteCount < maxWaste;
		
		// The old bubble is destroyed first, so repeated toggles never leave more than one on
		// screen.
		if (numbersBubble != null)
			Destroy (numbersBubble.gameObject);
		
		numbersBubble = null;
		
		if (in_activate)
		{
			MasterAudio.PlaySound ("UI_New_Objective");
			numbersBubble = GameManager.Instance.ShowSpeechBubbleForTransform (transform, wasteCount + " / " + maxWaste, false, SpeechBubble.SpeechBubbleStyle.Numbers); 
		}
	}
	
	public bool Isfull ()
	{
		return wasteCount >= maxWaste || wasFilled;
	}
	
	public void AddWaste (int in_value)
	{
		// Clamped to 0..maxWaste, so overflow is discarded: with 48 of 50, adding 5 stores 50 and
		// the extra 3 are lost.
		wasteCount = Mathf.Clamp (wasteCount + in_value, 0, maxWaste);
		
		if (numbersBubble != null)
			numbersBubble.ChangeText (wasteCount + " / " + maxWaste);
		
		// Drops through CheckForWasteDrop happen only below the cap, so from that path these full
		// actions run once per fill.
		if (wasteCount >= maxWaste)
		{
			wasFilled = true;
			indicatorVisualsParent.SetActive (false);
			if (!string.IsNullOrEmpty (progressionMarkerToSetWhenFull))
				GameManager.Instance.MarkProgressionDone (progressionMarkerToSetWhenFull);
			if (sequenceToFireWhenFull != null)
				sequenceToFireWhenFull.Play ();
			
			if (numbersBubble != null)
			Destroy (numbersBubble.gameObject);
		
			numbersBubble = null;
		}
	}
	
	/// <summary>
	/// Floors at zero instead of going negative: 3 waste with 5 spent leaves 0. The bubble and
	/// wasFilled are left unchanged.
	/// </summary>
	public void SpendWaste (int in_value)
	{
		if (wasteCount >= in_value)
			wasteCount -= in_value;
		else
			wasteCount = 0;
	}
	
	/// <summary>
	/// Accepts drops only while below the cap. A carried SingleWaste of type Peels plays the throw
	/// animation, adds its quantity, destroys the object and empties the basket. A villager
	/// carrying a wonder with trash adds its trashCount instead.
	/// </summary>
	void CheckForWasteDrop (Collider in_other)
	{
		if (wasteCount < maxWaste)
		{
			if (in_other.tag == "Player")
			{
				Innovator innovator = in_other.GetComponentInParent<Innovator> ();
				
				if (innovator.carriedObject != null)
				{
					SingleWaste singleWaste = innovator.carriedObject.GetComponent<SingleWaste> ();
					
					if (singleWaste != null && singleWaste.carryableType == CarryableType.Peels)
					{
						StartCoroutine (DoThrow (innovator));
						
						AddWaste (singleWaste.quantity);
						Destroy (innovator.carriedObject);
						innovator.carriedObject = null;
						innovator.SetBasketState (Character.BasketStates.BasketEmpty);
					}
				}
			}
			else if (in_other.tag == "Villager")
			{
				Villager villager = in_other.GetComponentInParent<Villager> ();
				
				if (villager.carriedObject != null)
				{
					SingleWaste singleWaste = villager.carriedObject.GetComponent<SingleWaste> ();
					
					if (singleWaste != null && singleWaste.carryableType == CarryableType.Peels)
					{
						StartCoroutine (DoThrow (villager));
						
						AddWaste (singleWaste.quantity);
						Destroy (villager.carriedObject);
						villager.carriedObject = null;
						villager.SetBasketState (Character.BasketStates.BasketEmpty);
					}
				}
				else if (villager.carriedWonder != null)
				{
					if (villager.carriedWonder.trashCount > 0)
					{
						// The carry is cancelled before the wonder is destroyed so the villager is
						// released first; that clears villager.carriedWonder, hence the local.
						Wonder wonder = villager.carriedWonder;
						wonder.CancelCarry ();
						
						AddWaste (wonder.trashCount);
						Destroy (wonder.gameObject);
						villager.carriedWonder = null;
					}
				}
			}
		}
	}
	
	IEnumerator DoThrow (Character in_thrower)
	{
		in_thrower.animator.SetTrigger ("StartThrowing");
		
		// The throw trigger runs for half a second before the animator is sent back to idle.
		yield return new WaitForSeconds (0.5f);
		
		in_thrower.animator.SetTrigger ("ReturnToIdle");
	}
	
	void OnTriggerEnter (Collider in_other)
	{
		CheckForWasteDrop (in_other);
	}
	
	/// <summary>
	/// Writes three lines: the SavegameUniqueId string, the waste count, and 1 or 0 for wasFilled.
	/// </summary>
	public void Save (StringBuilder in_stringBuilder)
	{
		in_stringBuilder.AppendLine (GetComponent<SavegameUniqueId> ().stringId);
		in_stringBuilder.AppendLine (wasteCount.ToString ());
		in_stringBuilder.AppendLine (wasFilled ? "1" : "0");
	}
	
	/// <summary>
	/// Reads the count and then the flag, in the order Save writes them after the id; the id line
	/// is not read here. int.Parse throws if the count line is not a number, and any flag other
	/// than 1 leaves wasFilled unchanged.
	/// </summary>
	public void Load (StringReader in_reader)
	{
		wasteCount = int.Parse (in_reader.ReadLine ());
		
		if (in_reader.ReadLine () == "1")
			wasFilled = true;
	}
}
