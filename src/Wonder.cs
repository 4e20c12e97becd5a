/*
 * Villager interaction for an object that a full crew carries to targetDestination with a
 * NavMeshAgent. The innovator takes slot 0 and villagers take the rest. Update lifts the object
 * once villagersCount minus one villagers are close enough, switches from the obstacle to the
 * agent and steers it. Within 0.1 units of the target it places the object, unlocks research and
 * fires a sequence. CancelCarry drops the object where it is and releases everyone. Save and Load
 * add the position and the placed flag after the base lines, and Initialize runs from whichever of
 * Start or Load comes first.
 */
using UnityEngine;
using System.Text;
using System.IO;
using Solvino;

public class Wonder : VillagerInteraction
{
	public Transform					targetDestination;
	public GameObject					objectToOffset;
	
	public float						villagersRadius = 2.0f;
	public float						villagersCarryRadius = 1.5f;
	public float						carryOffset = 2.0f;
	/// <summary>
	/// A negative half turn, so the waiting spots spread over one side of the object.
	/// </summary>
	private float						angleForSpots = -180.0f;
	
	public int							trashCount = 0;
	public bool							isFinalWonder = false;
	public bool							carveOnArrival = false;
	public bool							hiddenOnLoadIfArrived = false;

	[SelectionFromArray("", typeof(GameManager), "research", "name")]
	public string						unlocksResearch = string.Empty;

	[HideInInspector]
	public bool							wonderPlaced = false;

	private NavMeshObstacle				obstacle;
	[HideInInspector]
	public NavMeshAgent					agent;
	[HideInInspector]
	public bool							wonderMoving = false;
	private bool						stalePathPending = false;

	public JaltaVan.USSequencer		sequenceToFire;

	private float						preCarryOffset;

	private GameObject					tutorialIndicator;

	private bool initialized = false;
	/// <summary>
	/// Guarded so that Load, which can run before Start, and Start can both call it without
	/// re-reading preCarryOffset after a lift.
	/// </summary>
	private void Initialize()
	{
		if( !initialized )
		{
			initialized = true;
			agent = GetComponent<NavMeshAgent>();
			obstacle = GetComponent<NavMeshObstacle>();
			// The resting height that CancelCarry and PlaceWonder restore after carryOffset lifts
			// the object.
			preCarryOffset = objectToOffset.transform.localPosition.y;
		}
	}

	protected override void Start()
	{
		Initialize();	// Called from Load if we're starting from a savegame, otherwise called here

		// Set up villager spots
		for( int i=0; i < villagersCount; ++i )
		{
			// Spots use the half-circle layout, not GetDestinationForIndex, which places
			// villagers.
			Vector3 spotDestination = GetDestinationForSpots(i);
			GameObject spot = Instantiate( GameManager.Instance.spotPrefab, spotDestination, GameManager.Instance.spotPrefab.transform.rotation ) as GameObject;
			spot.transform.parent = transform;
			
			spots.Add(spot);
		}

		base.Start();

		// A wonder already placed by Load hides the spots that base.Start may just have shown.
		if( wonderPlaced )
		{
			SetSpotsActive(false, false);
		}
	}

	public Vector3 GetDestinationForSpots( int in_index )
	{
		// With 4 villagers each step is -45 degrees plus a half-step of -22.5, giving -22.5,
		// -67.5, -112.5 and -157.5 degrees.
		Quaternion rot = Quaternion.AngleAxis( (float)in_index / (float)villagersCount * angleForSpots + angleForSpots / (float)villagersCount * 0.5f, Vector3.up );
		Vector3 offset = rot * Vector3.right;
		
		return transform.position + (offset * villagersRadius);
	}

	public override Vector3 GetDestinationForIndex( int in_index )
	{
		// While carrying, slots spread over a full circle of villagersCarryRadius (4 villagers:
		// index 1 at 90 degrees); otherwise every slot is the centre.
		if( wonderMoving )
		{
			Quaternion rot = Quaternion.AngleAxis( (float)in_index / (float)villagersCount * 360f, Vector3.up );
			Vector3 offset = rot * Vector3.right;
			
			return transform.position + (offset * villagersCarryRadius);
		}
		
		return transform.position;
	}

	public override void ChangeProgressionMarker( string in_newMarker )
	{
		// Drops any carry before the marker changes, since the new marker may block interaction.
		CancelCarry();
		base.ChangeProgressionMarker( in_newMarker );
	}

	public void CancelCarry()
	{
		if( wonderMoving )
		{
			MasterAudio.PlaySound("Drop_Object");
		}

		wonderMoving = false;

		// Clears the path and syncs nextPosition to the transform before disabling, then the
		// obstacle takes over blocking.
		if( agent != null && agent.enabled )
		{
			agent.Stop();		// Don't ask, seems like it's necessary. What the hell.
			agent.ResetPath();
			agent.nextPosition = transform.position;
			agent.enabled = false;
		}

		if( obstacle != null )
		{
			obstacle.enabled = true;
		}

		// Reset carry offset
		objectToOffset.transform.localPosition = new Vector3(objectToOffset.transform.localPosition.x, preCarryOffset, objectToOffset.transform.localPosition.z);

		PlayDropEffect();

		// Only with villagers attached are their tasks and the innovator's task cancelled and the
		// spots shown again with sound.
		if( villagers.Count > 0 )
		{
			for( int i=villagers.Count - 1; i>=0; --i )
			{
				villagers[i].CancelTask();
			}

			villagers.Clear();

			GameManager.Instance.innovator.CancelTask();

			SetSpotsActive(true, true);
		}

		// Pick-up made the collider a trigger; dropping makes it solid again.
		collider.isTrigger = false;		
	}

	private void OnColliderTap()
	{
		if( !wonderPlaced )
		{
			// A tap starts a carry only when the object is idle with no villagers; any other tap
			// before placement cancels. A return of 0 from OnWonderTouch removes the tutorial
			// indicator, otherwise the reported missing spots flash.
			if( !wonderMoving && villagers.Count == 0 && IsInteractionAllowed() )
			{
				int missingSpots = GameManager.Instance.innovator.OnWonderTouch( this );
				if( missingSpots == 0 )
				{
					if( tutorialIndicator != null )
					{
						Destroy(tutorialIndicator);
						tutorialIndicator = null;
					}
				}
				else
				{
					FlashMissingSpots( missingSpots );
				}
			}
			else
			{
				CancelCarry();

			}
		}
	}
	
	/// <summary>
	/// Snaps to the target's position and rotation; used both on arrival and by Load for a saved
	/// placed state.
	/// </summary>
	private void PlaceWonder()
	{
		// Place
		wonderPlaced = true;
		wonderMoving = false;

		transform.position = targetDestination.position;
		transform.rotation = targetDestination.rotation;

		// Set carry offset back
		objectToOffset.transform.localPosition = new Vector3(objectToOffset.transform.localPosition.x, preCarryOffset, objectToOffset.transform.localPosition.z);

		collider.isTrigger = false;
		if( carveOnArrival )
		{
			// Carving relies on obstacle, which Initialize fetched.
			obstacle.carving = true;
		}

		PlayDropEffect();

		SetSpotsActive(false, false);
	}

	private void PlayDropEffect()
	{
		GameObject dropEffect = Instantiate( GameManager.Instance.dropObjectPuffPrefab, transform.position, Quaternion.identity ) as GameObject;
		dropEffect.transform.localScale = Vector3.one;
	}

	private void Update()
	{
		// Arrival needs the object unplaced, a full crew (villagers plus innovator equal
		// villagersCount), a carry under way and a gap under 0.1 units after MathUtil.ZeroY.
		if( !wonderPlaced && villagers.Count + 1 == villagersCount && wonderMoving && Vector3.Distance( MathUtil.ZeroY(targetDestination.position), MathUtil.ZeroY(transform.position) ) < 0.1f )
		{
			if( isFinalWonder )
			{
				MasterAudio.PlaySound("ROCK_DROP");
			}
			else
			{
				MasterAudio.PlaySound("Drop_Object");
				MasterAudio.PlaySound("UI_Objective_Complete");
				MasterAudio.FadeAllPlaylistsToVolume(0.0f, 0.3f);
			}

			// Place
			PlaceWonder();

			// Fire unlocks
			if( unlocksResearch != string.Empty )
			{
				GameManager.Instance.UnlockResearch(unlocksResearch);
			}

			if( sequenceToFire != null )
			{
				sequenceToFire.Play();
			}
		}

		// While the crew is complete and the object unplaced, each frame picks it up if needed and
		// then drives the agent; otherwise the else branch shuts the agent off.
		if( !wonderPlaced && villagers.Count + 1 == villagersCount )
		{
			if( !wonderMoving )
			{
				for( int i=0; i<villagers.Count; ++i )
				{
					// Not moving yet, so each villager's destination is the object's centre, which
					// is why the limit adds obstacle.radius.
					Vector3 villDestination = GetDestination( villagers[i] );
					Vector3 distance = MathUtil.ZeroY( villagers[i].transform.position - villDestination );
					// A final wonder also requires every villager within villagersRadius of the
					// centre.
					if( isFinalWonder && distance.magnitude > villagersRadius )
					{
						return;
					}
					if( distance.magnitude > maximumVillagerSpotDistance + obstacle.radius )
					{
						return;
					}
				}

				// Pick up
				collider.isTrigger = true;
				SetSpotsActive(false);
				
				MasterAudio.PlaySound("Pick_Up_Object");
				wonderMoving = true;
			}

			bool updateDestination = false;
			// The first carrying frame enables the agent, disables the obstacle and lifts the
			// object to carryOffset.
			if( !agent.enabled )
			{
				agent.updateRotation = false;
				agent.enabled = true;
				obstacle.enabled = false;

				updateDestination = true;

				objectToOffset.transform.localPosition = new Vector3(objectToOffset.transform.localPosition.x, carryOffset, objectToOffset.transform.localPosition.z);
			}

			// A stale path is reset and requested again, and stalePathPending keeps the object
			// moving while the new one is computed.
			if( agent.hasPath && agent.isPathStale )
			{
				updateDestination = true;
				stalePathPending = true;
				agent.ResetPath();
			}

			if( updateDestination )
			{
				agent.SetDestination( targetDestination.transform.position );
				updateDestination = false;
			}

			if( stalePathPending )
			{
				if( agent.pathPending )
				{
					// Each frame the object is pushed along its forward direction at agent.speed
					// until the path is ready; the last push also sets that velocity.
					agent.Move(agent.speed * Time.deltaTime * this.transform.forward);
				}
				else
				{
					agent.Move(agent.speed * Time.deltaTime * this.transform.forward);
					agent.velocity = agent.speed * this.transform.forward;
					stalePathPending = false;
				}
			}
		}
		else
		{
			// This also runs after placement, so the agent stays off and the obstacle blocks.
			if( agent.enabled )
			{
				agent.Stop();
				agent.enabled = false;

				obstacle.enabled = true;
			}
		}
	}

	protected override void SetSpotsActive (bool in_active, bool in_playSound = true)
	{
		base.SetSpotsActive (in_active, in_playSound);

		if( tutorialIndicator != null )
		{
			tutorialIndicator.SetActive(in_active);
		}
	}

	public override void Save (StringBuilder in_stringBuilder)
	{
		// Line order is id, marker, x, y, z, then the placed flag as "1" or "0".
		base.Save (in_stringBuilder);

		in_stringBuilder.AppendLine( transform.position.x.ToString() );
		in_stringBuilder.AppendLine( transform.position.y.ToString() );
		in_stringBuilder.AppendLine( transform.position.z.ToString() );
		in_stringBuilder.AppendLine( wonderPlaced ? "1" : "0" );
	}

	public override void Load (StringReader in_reader)
	{
		// Initialize comes first because base.Load may call ChangeProgressionMarker, which runs
		// CancelCarry, and PlaceWonder needs obstacle and preCarryOffset.
		Initialize();
		base.Load(in_reader);

		Vector3 loadedPos;
		loadedPos = new Vector3();

		string readLine = in_reader.ReadLine();
		loadedPos.x = float.Parse( readLine );
		readLine = in_reader.ReadLine();
		loadedPos.y = float.Parse( readLine );
		readLine = in_reader.ReadLine();
		loadedPos.z = float.Parse( readLine );
		readLine = in_reader.ReadLine();

		// A placed wonder ignores the saved position and takes the target's; an unplaced one is
		// moved to the saved position.
		if( readLine == "1" )
		{
			PlaceWonder();

			if( hiddenOnLoadIfArrived )
			{
				gameObject.SetActive(false);
			}
		}
		else
		{
			transform.position = loadedPos;
		}
	}
}
