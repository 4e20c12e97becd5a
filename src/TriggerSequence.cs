/*
 * Plays a sequence when the player reaches it, gated by a needed progression marker. Without a
 * transform to follow, entering the trigger plays the sequence at once, unless the ignore marker
 * is done. With one, given directly or found from a villager name in Start, the object tracks that
 * transform every frame. It shows an exclamation mark while the player is away and a tap indicator
 * while the player is in range, and plays only when tapped in range. activatedOnce is saved and
 * loaded so one-shot triggers stay disabled.
 */
using UnityEngine;
using System.IO;
using System.Text;
using JaltaVan;

public class TriggerSequence : MonoBehaviour
{
	[HideInInspector]
	public bool activatedOnce;
	
	[LoadFromResourcesFile("ProgressionMarkers")]
	public string progressionMarkerNeeded = string.Empty;
	[LoadFromResourcesFile("ProgressionMarkers")]
	public string progressionMarkerForIgnore = string.Empty;
	/// <summary>
	/// Every check uses these trimmed copies set in Start; they stay null when the inspector value
	/// is empty, which the checks treat as no requirement.
	/// </summary>
	string trimmedProgressionMarker;
	string trimmedProgressionMarkerForIgnore;
	public USSequencer sequenceToPlay;
	public string villagerToFollow;
	public Transform transformToFollow;
	public bool activateOnlyOnce = true;
	public bool saveGameBeforeFiring = true;
	Transform myTransform;
	GameObject exclamationMark;
	GameObject tapIndicator;
	bool playerInRange;
	
	void Start ()
	{
		myTransform = transform;
		if (!string.IsNullOrEmpty (progressionMarkerNeeded) )
			trimmedProgressionMarker = progressionMarkerNeeded.Trim ();
		
		if (!string.IsNullOrEmpty (progressionMarkerForIgnore) )
			trimmedProgressionMarkerForIgnore = progressionMarkerForIgnore.Trim ();
		
		// A villager name overrides any transform assigned in the inspector.
		if (!string.IsNullOrEmpty (villagerToFollow))
			transformToFollow = GameManager.Instance.GetVillagerByName (villagerToFollow).transform;
		
		if (transformToFollow != null)
		{
			exclamationMark = NGUITools.AddChild (gameObject, GameManager.Instance.exclamationMarkPrefab);
			exclamationMark.SetActive (false);
			
			// The tap indicator is parented under the speech-bubble UI rather than this object,
			// and is told which transform it belongs to.
			tapIndicator = NGUITools.AddChild (MainMenuManager.instance.speechBubblesParent.gameObject, GameManager.Instance.tapIndicatorPrefab);
			TapIndicator tapIndicatorScript = tapIndicator.GetComponent<TapIndicator> ();
			tapIndicatorScript.currentOwner = transform;
			tapIndicator.SetActive (false);
		}
		
		ColliderTap colliderTap = gameObject.AddComponent<ColliderTap> ();
		colliderTap.target = gameObject;
	}
	
	void OnColliderTap ()
	{
		// Fires only in follow mode, with the player inside the trigger and the needed marker
		// done; the ignore marker is not checked here.
		if (transformToFollow != null)
		{
			if (playerInRange)
			{
				if (string.IsNullOrEmpty (trimmedProgressionMarker) || GameManager.Instance.IsProgressionDone (trimmedProgressionMarker, false))
				{
					// The save runs before activatedOnce is set and the collider disabled, so it
					// still records the trigger as unfired.
					if (saveGameBeforeFiring)
					{
						GameManager.Instance.saveGameManager.SaveGame (SaveGameManager.savegameName);
					}
					
					activatedOnce = true;
					
					if (activateOnlyOnce)
						collider.enabled = false;
					
					if (tapIndicator != null)
						tapIndicator.SetActive (false);
					
					if (exclamationMark != null)
						exclamationMark.SetActive (false);
					
					sequenceToPlay.Stop ();
					sequenceToPlay.Play ();
				}
			}
		}
	}
	
	void OnTriggerEnter (Collider in_other)
	{
		if (in_other.tag == "Player")
		{
			if (string.IsNullOrEmpty (trimmedProgressionMarker) || GameManager.Instance.IsProgressionDone (trimmedProgressionMarker, false))
			{
				// The ignore marker is checked only on entry: once it is done, entering neither
				// fires nor marks the player in range.
				if (!string.IsNullOrEmpty (trimmedProgressionMarkerForIgnore) && GameManager.Instance.IsProgressionDone (trimmedProgressionMarkerForIgnore, false))
					return;
				
				if (transformToFollow == null)
				{
					activatedOnce = true;
					sequenceToPlay.Stop ();
					sequenceToPlay.Play ();
					
					if (activateOnlyOnce)
						collider.enabled = false;
				}
				else
				{
					playerInRange = true;
				}
			}
		}
	}
	
	void OnTriggerExit (Collider in_other)
	{
		if (in_other.tag == "Player")
		{
			// playerInRange is cleared only while the needed marker is done; otherwise it keeps
			// its value.
			if (string.IsNullOrEmpty (trimmedProgressionMarker) || GameManager.Instance.IsProgressionDone (trimmedProgressionMarker, false))
			{
				playerInRange = false;
			}
		}
	}
	
	void Update ()
	{
		// Follow-mode visuals run until a one-shot trigger has fired; after that, or with nothing
		// to follow, both indicators are hidden.
		if (transformToFollow != null && (!activatedOnce || !activateOnlyOnce)) 
		{
			if (string.IsNullOrEmpty (trimmedProgressionMarker) || GameManager.Instance.IsProgressionDone (trimmedProgressionMarker, false))
			{
				// The trigger moves with the followed transform, so the player's range is measured
				// around it.
				myTransform.position = transformToFollow.position;
				
				if (playerInRange)
				{
					// Each indicator is switched only when its state differs, so SetActive is
					// called on changes rather than every frame.
					if (exclamationMark != null && exclamationMark.activeSelf)
						exclamationMark.SetActive (false);
					
					if (tapIndicator != null && !tapIndicator.activeSelf)
						tapIndicator.SetActive (true);
				}
				else
				{
					if (exclamationMark != null && !exclamationMark.activeSelf)
						exclamationMark.SetActive (true);
					
					if (tapIndicator != null && tapIndicator.activeSelf)
						tapIndicator.SetActive (false);
				}
			}
			else
			{
				if (exclamationMark != null && exclamationMark.activeSelf)
					exclamationMark.SetActive (false);
				
				if (tapIndicator != null && tapIndicator.activeSelf)
						tapIndicator.SetActive (false);
			}
		}
		else
		{
			if (exclamationMark != null && exclamationMark.activeSelf)
					exclamationMark.SetActive (false);
			
			if (tapIndicator != null && tapIndicator.activeSelf)
						tapIndicator.SetActive (false);
		}
	}
	
	/// <summary>
	/// Writes the SavegameUniqueId string followed by 1 or 0 for activatedOnce.
	/// </summary>
	public void Save (StringBuilder in_stringBuilder)
	{
		in_stringBuilder.AppendLine (GetComponent<SavegameUniqueId> ().stringId);
		in_stringBuilder.AppendLine (activatedOnce ? "1" : "0");
	}
	
	public void Load (StringReader in_reader)
	{
		// Only a 1 changes state; restoring a fired one-shot trigger disables its collider, just
		// as firing does.
		if (in_reader.ReadLine () == "1")
		{
			activatedOnce = true;
			
			if (activateOnlyOnce)
				collider.enabled = false;
		}
	}
}
