/*
 * Villager interaction that lays villagersCount spots evenly around a circle and switches two
 * object lists depending on whether every slot has a villager in place. Start spawns one spot per
 * index before base.Start, so the base can then show or hide them. A tap either asks the innovator
 * to bring villagers or, once all slots are taken, releases them. Changing the progression marker
 * also releases the current villagers first.
 */
using UnityEngine;
using System.Collections.Generic;

public class VillagerCountTrigger : VillagerInteraction
{
	public float						villagersRadius = 2.0f;
	public List<GameObject>				objectsToActivate = new List<GameObject>();
	public List<GameObject>				objectsToDeactivate = new List<GameObject>();

	protected override void Start()
	{
		for( int i=0; i < villagersCount; ++i )
		{
			Vector3 spotDestination = GetDestinationForIndex(i);
			GameObject spot = Instantiate( GameManager.Instance.spotPrefab, spotDestination, GameManager.Instance.spotPrefab.transform.rotation ) as GameObject;
			spot.transform.parent = transform;
			
			spots.Add(spot);
		}

		base.Start();
	}

	public override Vector3 GetDestinationForIndex( int in_index )
	{
		// Index i sits at i/villagersCount of a full turn about Y: with 4 villagers, index 1 is at
		// 90 degrees, villagersRadius from the centre. Index villagersCount wraps to 360 degrees,
		// the same point as index 0.
		Quaternion rot = Quaternion.AngleAxis((float)in_index / (float)villagersCount * 360f, Vector3.up );
		Vector3 offset = rot * Vector3.right;
		
		return transform.position + (offset * villagersRadius);
	}

	public override void ChangeProgressionMarker( string in_newMarker )
	{
		CancelTrigger();
		base.ChangeProgressionMarker( in_newMarker );
	}

	public void CancelTrigger()
	{
		for( int i=villagers.Count - 1; i>=0; --i )
		{
			villagers[i].CancelTask();
		}

		villagers.Clear();
	}

	private void OnColliderTap()
	{
		if( IsInteractionAllowed() )
		{
			if( villagers.Count < villagersCount )
			{
				GameManager.Instance.innovator.OnVillagerTriggerTouch( this );
			}
			else
			{
				CancelTrigger();
			}
		}
	}

	private void Update()
	{
		int villInPlace = VillagersInPlace();
		// Exactly villagersCount villagers must be in range; then the activate list turns on and
		// the deactivate list turns off, and the reverse otherwise. SetActive is called only when
		// the state differs.
		bool fullyFilled = villInPlace == villagersCount;
		foreach( GameObject rightObj in objectsToActivate )
		{
			bool right = fullyFilled;
			if( rightObj.activeSelf != right )
			{
				rightObj.SetActive(right);
			}
		}

		foreach( GameObject wrongObj in objectsToDeactivate )
		{
			bool wrong = !fullyFilled;
			if( wrongObj.activeSelf != wrong )
			{
				wrongObj.SetActive(wrong);
			}
		}
	}
}
