/*
 * Moves the innovator or a villager to a destination transform when fired, then runs a coroutine
 * that waits for the move to finish, pausing the sequence meanwhile if asked. On arrival it can
 * run the inherited rotation event, whose target fields Start fills from this event's mover
 * settings. waitingForArrival is public so USMultiMoveAgentTo can poll it.
 */
using UnityEngine;
using System.Collections;
using JaltaVan;
using System.Collections.Generic;

[USequencerEvent("Privodor/Move Agent To")]
[USequencerFriendlyName("Move Agent To")]
[USequencerEventHideDuration]
public class USMoveAgentTo : USSetCharacterRotation 
{	
	[Space(20)]
	[Header("MOVE TO OPTIONS", order = 1)]	

	public bool useInnovator;
	public Villager villager;
	public string villagerName;
	public Transform destination;
	public bool pauseSequenceUntilArrival;
	public bool useArrivalRotation;
	[HideInInspector]
	public bool waitingForArrival;//needed from AgentMovementData

	/// <summary>
	/// Copies the mover's target into the inherited rotation fields, using the same precedence as
	/// FireEvent: innovator first, then name, then reference.
	/// </summary>
	void Start()
	{
		if (!Application.isPlaying)
		{
			return;
		}
		if (useArrivalRotation)
		{
			if (useInnovator)
			{
				rotateInnovator = true;
			}
			else if (!string.IsNullOrEmpty(villagerName))
			{
				rotateVillagerByName = villagerName;
			}
			else
			{
				rotateVillager = villager;
			}
		}
	}

	public override void FireEvent()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		if (useInnovator)
		{
			GameManager.Instance.innovator.MoveTo(destination.position);
		}
		else if (!string.IsNullOrEmpty(villagerName))
		{
			// Stores the looked-up villager so the arrival loop polls the same one.
			villager = GameManager.Instance.GetVillagerByName(villagerName);
			villager.MoveTo(destination.position);
		}
		else
		{
			villager.MoveTo(destination.position);
		}

		// The coroutine runs even without a pause or arrival rotation, because USMultiMoveAgentTo
		// reads waitingForArrival to tell when this mover has arrived.
		StartCoroutine(WaitForArrival());
	}

	IEnumerator WaitForArrival()
	{
		waitingForArrival = true;
		
		if (pauseSequenceUntilArrival)
		{ 
			Sequence.Pause(); 
		}

		// The innovator's arrival is read from IsDoingMoveTo and a villager's from leaving the
		// MoveTo state; if the move is already over at the first check, the loop ends in the same
		// frame.
		if (useInnovator)
		{
			while (GameManager.Instance.innovator.IsDoingMoveTo())
			{
				yield return null;
			}
		}
		else
		{
			while (villager.IsInState(Villager.VillagerState.MoveTo))
			{
				yield return null;
			}
		}

		if (useArrivalRotation)
		{
			// The rotation runs only after arrival, through the base class FireEvent.
			BaseFireEvent ();
		}

		if (pauseSequenceUntilArrival)
		{ 
			Sequence.Play(); 
		} 

		waitingForArrival = false;
	}

	/// <summary>
	/// Calls the base FireEvent rather than this class's override, which would start another move.
	/// </summary>
	private void BaseFireEvent()
	{

		base.FireEvent ();
	}

	public override void ProcessEvent(float deltaTime)
	{
		
	}
}
