/*
 * Abstract base for scene objects that gather villagers on spots, optionally gated behind a
 * progression marker. Start either shows the spots or runs WaitForProgressionMarker, which hides
 * them, polls GameManager every frame and shows them once the marker is done.
 * ChangeProgressionMarker restarts that wait, or, while the object is inactive, leaves a flag that
 * OnEnable acts on. Villagers register through AddVillager and RemoveVillager, and their list
 * position picks their slot, with slot 0 left for the innovator. Save and Load write and read the
 * marker as text lines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Solvino;

public abstract class VillagerInteraction : MonoBehaviour
{
	/// <summary>
	/// Number of slots including the innovator's slot 0; subclasses divide by it to place spots.
	/// </summary>
	public int											villagersCount;
	[LoadFromResourcesFile("ProgressionMarkers")]
	public string										requiredProgressionMarker;
	[HideInInspector]
	public bool											isWaitingForProgressionMarker;

	/// <summary>
	/// Set only when a marker is changed while inactive, and cleared when the wait coroutine
	/// starts.
	/// </summary>
	private bool										markerChanged = false;
	public abstract Vector3 GetDestinationForIndex( int in_index );

	public float										maximumVillagerSpotDistance = 1.0f;
	[HideInInspector]
	public List<Villager>								villagers = new List<Villager>();

	/// <summary>
	/// Spot objects are created by subclasses in their Start before calling base.Start, which then
	/// shows or hides them.
	/// </summary>
	protected List<GameObject>							spots = new List<GameObject>();
	private int											spotsFlashes = 3;
	private float										spotsFlashTime = 0.15f;

	protected virtual void Start()
	{
		if( !string.IsNullOrEmpty( requiredProgressionMarker ) )
		{
			markerChanged = false;
			if( !GameManager.Instance.IsProgressionDone( requiredProgressionMarker, true ) )
			{
				StartCoroutine( "WaitForProgressionMarker" );
			}
			else
			{
				SetSpotsActive(true, false);
			}
		}
		else
		{
			SetSpotsActive(true, false);
		}
	}

	private void OnEnable()
	{
		// Retrigger check if marker was changed. Also done in Start() so that this instance will work if it's been dynamically enabled
		if( markerChanged && !GameManager.Instance.IsProgressionDone( requiredProgressionMarker, true ) )
		{
			StartCoroutine( "WaitForProgressionMarker" );
		}
	}

	public virtual void ChangeProgressionMarker( string in_newMarker )
	{
		requiredProgressionMarker = in_newMarker;
		
		if( !string.IsNullOrEmpty( requiredProgressionMarker ) )
		{
			// StartCoroutine would fail while the object is inactive; the flag defers the wait to
			// OnEnable.
			if( gameObject.activeInHierarchy )
			{
				if( !GameManager.Instance.IsProgressionDone( requiredProgressionMarker, true ) )
				{
					// Stopping first keeps a single wait running; both calls use the string name
					// so StopCoroutine can find it.
					StopCoroutine( "WaitForProgressionMarker" );
					StartCoroutine( "WaitForProgressionMarker" );
				}
			}
			else
			{
				markerChanged = true;
			}
		}
	}

	protected virtual bool IsInteractionAllowed()
	{
		// Subclasses may add further conditions; here only a pending marker wait blocks
		// interaction.
		return !isWaitingForProgressionMarker;
	}

	IEnumerator WaitForProgressionMarker()
	{
		markerChanged = false;
		isWaitingForProgressionMarker = true;
		// Hiding takes effect even while waiting, since SetSpotsActive only skips showing.
		SetSpotsActive(false, true);
		// The marker is read each frame, so a wait still running after ChangeProgressionMarker to a done or empty marker ends.
		while( !string.IsNullOrEmpty( requiredProgressionMarker.Trim() ) && !GameManager.Instance.IsProgressionDone( requiredProgressionMarker, true ) )
		{
			yield return null;
		}

		isWaitingForProgressionMarker = false;
		// Checked again because an override may still forbid interaction after the wait ends.
		if( IsInteractionAllowed() )
		{
			SetSpotsActive(true, true);
		}
	}

	public void AddVillager( Villager in_villager )
	{
		villagers.Add(in_villager);
	}

	public void RemoveVillager( Villager in_villager )
	{
		villagers.Remove(in_villager);
	}

	public virtual Vector3 GetDestination( Villager in_villager )
	{
		// List index 0 maps to slot 1, and so on: villager positions are offset by one because
		// GetDestination(Innovator) always takes slot 0.
		int villIndex = villagers.IndexOf(in_villager);
		if( villIndex >= 0 )
		{
			return GetDestinationForIndex(villIndex + 1);
		}

		// A villager not in the list is sent nowhere: its own position is returned.
		return in_villager.transform.position;
	}

	public virtual Vector3 GetDestination( Innovator in_innovator )
	{
		return GetDestinationForIndex(0);
	}

	public virtual int VillagersInPlace()
	{
		int inPlace = 0;
		for( int i=0; i<villagers.Count; ++i )
		{
			Vector3 villDestination = GetDestination( villagers[i] );
			// A villager counts as in place when the vector to its slot, after MathUtil.ZeroY, is
			// no longer than maximumVillagerSpotDistance.
			if( MathUtil.ZeroY( villagers[i].transform.position - villDestination ).magnitude <= maximumVillagerSpotDistance )
			{
				inPlace++;
			}
		}

		return inPlace;
	}

	protected virtual void SetSpotsActive( bool in_active, bool in_playSound = true )
	{
		// The sound needs spots, a request to show and in_playSound; it still plays when a pending
		// wait stops the spots from appearing.
		if( spots.Count > 0 && in_active && in_playSound )
		{
			// Spawn Sounds
			MasterAudio.PlaySound("UI_New_Objective");
		}

		// Hiding always applies; showing is skipped while a progression marker is still awaited.
		if( !in_active || !isWaitingForProgressionMarker )
		{
			foreach( GameObject spot in spots )
			{
				spot.SetActive(in_active);
			}
		}
	}

	public void FlashMissingSpots( int in_missingSpots )
	{
		StartCoroutine( DoFlashMissingSpots( in_missingSpots) );
	}

	IEnumerator DoFlashMissingSpots( int in_missingSpots )
	{
		// Swaps the material on the last in_missingSpots spots back and forth: 3 flashes of 0.15 s
		// on and 0.15 s off take 0.9 s.
		for( int i=0; i<spotsFlashes; ++i )
		{
			for( int j=0; j<in_missingSpots; ++j )
			{
				spots[(spots.Count - j - 1)].GetComponentInChildren<MeshRenderer>().sharedMaterial = GameManager.Instance.missingVillagerMaterial;
			}
			yield return new WaitForSeconds(spotsFlashTime);
			
			for( int j=0; j<in_missingSpots; ++j )
			{
				spots[(spots.Count - j - 1)].GetComponentInChildren<MeshRenderer>().sharedMaterial = GameManager.Instance.availableVillagerMaterial;
			}
			yield return new WaitForSeconds(spotsFlashTime);
		}
	}

	public virtual void Save( StringBuilder in_stringBuilder )
	{
		// Writes two lines: the SavegameUniqueId string, then the trimmed marker.
		in_stringBuilder.AppendLine( GetComponent<SavegameUniqueId>().stringId );
		in_stringBuilder.AppendLine( requiredProgressionMarker.Trim() );
	}
	public virtual void Load( StringReader in_reader )
	{
		// Reads only the marker line, so the reader must already be past the id line that Save
		// writes first.
		string loadedMarker = in_reader.ReadLine();
		// Compared trimmed, so whitespace alone does not trigger a marker change and its restarted
		// wait.
		if( loadedMarker.Trim() != requiredProgressionMarker.Trim() )
		{
			ChangeProgressionMarker(loadedMarker);
		}
	}
}
