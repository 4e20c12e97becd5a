/*
 * Moves several agents at once by building a temporary USMoveAgentTo for each entry in
 * agentsToMove, copying that entry's move and rotation settings onto it and firing it. The
 * children never pause the sequence themselves. Instead, this event can pause the sequence once
 * and poll each child's waitingForArrival flag until all are clear. The children live on new scene
 * objects that are destroyed at the start of the next fire.
 */
using UnityEngine;
using System.Collections;
using JaltaVan;
using System.Collections.Generic;

[USequencerEvent("Privodor/Multi Move Agent To")]
[USequencerFriendlyName("Multi Move Agent To")]
[USequencerEventHideDuration]
public class USMultiMoveAgentTo : USEventBase 
{	
	/// <summary>
	/// Inspector-side copy of the move and rotation options of USMoveAgentTo; each field is copied
	/// onto the child field of the same name.
	/// </summary>
	[System.Serializable]
	public class AgentMovementData {
		[Space(20)]
		[Header("MOVE TO OPTIONS", order = 1)]	
		public bool useInnovator;
		public Villager villager;
		public string villagerName;
		public Transform destination;
		public bool useArrivalRotation;

		[Header("Rotation - What to rotate", order = 2)]
		[Header("ROTATION OPTIONS", order = 0)]	
		public bool rotateInnovator;
		public Villager rotateVillager;
		public string rotateVillagerByName;

		[Header("Rotation - Rotation mode")]
		public Transform copyThisTransformRotation;
		public bool faceTheCamera;
		public bool faceTarget = true;
		public bool faceBetweenCameraAndTarget;

		[Header("Rotation - Towards what?")]
		public Transform targetThisTransform;
		public bool targetInnovator;
		public string targetThisVillagerByName;
	}

	/// <summary>
	/// An empty list still works: no movers are made and, with pausing on, the wait ends after one
	/// frame.
	/// </summary>
	public List<AgentMovementData> agentsToMove = new List<AgentMovementData>();

	public bool pauseSequenceUntilAllArrived = true;
	/// <summary>
	/// Movers built by the last fire, kept so the next fire can destroy them.
	/// </summary>
	List<USMoveAgentTo> moveToComponents = new List<USMoveAgentTo>();


	public override void FireEvent()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		if (Application.isPlaying)
		{
			// The movers of an earlier fire are destroyed and dropped, so they neither pile up nor
			// move their agents again.
			for (int i = 0; i < moveToComponents.Count; i++)
			{
				Destroy(moveToComponents[i].gameObject);
			}
			moveToComponents.Clear();

			for (int i = 0; i < agentsToMove.Count; i++)
			{
				// Each entry gets its own temporary mover object, kept until the next fire.
				GameObject go = new GameObject();
				// Start on an added component runs only on a later frame, after FireEvent below
				// has already been called, which is why every rotation field is copied here
				// directly.
				USMoveAgentTo moveToComponent = go.AddComponent<USMoveAgentTo>();
				moveToComponent.useInnovator = agentsToMove[i].useInnovator;
				moveToComponent.villager = agentsToMove[i].villager;
				moveToComponent.villagerName = agentsToMove[i].villagerName;
				moveToComponent.destination = agentsToMove[i].destination;
				// Off so that only this event pauses the sequence, not each child.
				moveToComponent.pauseSequenceUntilArrival = false;
				moveToComponent.useArrivalRotation = agentsToMove[i].useArrivalRotation;

				moveToComponent.rotateInnovator = agentsToMove[i].rotateInnovator;
				moveToComponent.rotateVillager = agentsToMove[i].rotateVillager;
				moveToComponent.rotateVillagerByName = agentsToMove[i].rotateVillagerByName;

				moveToComponent.copyThisTransformRotation = agentsToMove[i].copyThisTransformRotation;
				moveToComponent.faceTheCamera = agentsToMove[i].faceTheCamera;
				moveToComponent.faceTarget = agentsToMove[i].faceTarget;
				moveToComponent.faceBetweenCameraAndTarget = agentsToMove[i].faceBetweenCameraAndTarget;

				moveToComponent.targetThisTransform = agentsToMove[i].targetThisTransform;
				moveToComponent.targetInnovator = agentsToMove[i].targetInnovator;
				moveToComponent.targetThisVillagerByName = agentsToMove[i].targetThisVillagerByName;

				moveToComponents.Add(moveToComponent);
			}

			// Fired in a second pass, after every mover has been built and configured.
			for (int i = 0; i < moveToComponents.Count; i++)
			{
				moveToComponents[i].FireEvent();
			}

			if (pauseSequenceUntilAllArrived)
			{
				StartCoroutine(WaitForArrival());
			}
	    }
	}

	IEnumerator WaitForArrival()
	{
		Sequence.Pause(); 

		bool allArrived = false;

		// Every child runs its arrival coroutine, so waitingForArrival stays set until it has arrived.
		while (!allArrived)
		{
			// Yields before the first check, so the wait lasts at least one frame even if every
			// mover has already arrived.
			yield return null;
			allArrived = true;
			for (int i = 0; i < moveToComponents.Count; i++)
			{
				if (moveToComponents[i].waitingForArrival)
				{
					allArrived = false;
					break;
				}
			}
		}

		Sequence.Play(); 
		yield return null;
	}

	public override void ProcessEvent(float deltaTime)
	{
		
	}
}
