/*
 * Runs the player's leader character. It keeps a trail of marker objects behind it for followers
 * to walk to, and hands its nearest followers off to tasks: waste piles, single waste, wonders,
 * triggers, live bridges and destructible objects. Start caches components and creates the first
 * trail spot. Each Update then extends the trail and steers either the wonder carry or the
 * destruction task. CancelTask clears whichever task is active and disables the nav agent for one
 * frame. Save writes the position and potato count as text lines after the base data, and Load
 * reads lines back after base.Load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System.IO;

public class Innovator : Character
{
    #region Public fields
    [SelectionFromArray("", typeof(FollowCamera), "cameraPresets", "presetName")]
    public string cameraPresetOnFirstMove;
    /// <summary>
    /// The order of this list decides where each villager walks: the follower at index k goes to
    /// followPositions[k + 1].
    /// </summary>
    [HideInInspector]
    public List<Villager> followers = new List<Villager>();
    #endregion

    #region Hidden and private
    PlayerMovement playerMovement;
    [HideInInspector]
    public Transform myTransform;
    private Animator myAnimator;
    /// <summary>
    /// Trail spots with the newest at index 0, capped at maxTrailSpots entries. A new spot is added
    /// each time the leader moves distanceBetweenTrailSpots from the newest one.
    /// </summary>
    List<Transform> followPositions = new List<Transform>();
    /// <summary>
    /// With spots about 2 units apart, 20 spots cover roughly 40 units of recent path, so at most
    /// 19 followers get a distinct spot.
    /// </summary>
    int maxTrailSpots = 20;
    float distanceBetweenTrailSpots = 2f;
    /// <summary>
    /// Captured in Start from the nav agent; CancelTask puts it back after a wonder carry.
    /// </summary>
    float defaultSpeed = 0f;
    BoneScale suitcaseBoneScale;

    /// <summary>
    /// Always the same object as followPositions[0]; new spots are measured against it.
    /// </summary>
    Transform lastTrailSpot;
    DestructibleObject destructionTarget = null;
    Wonder wonderTarget = null;
    /// <summary>
    /// Set to ask Update to call SetDestination toward the wonder carry point.
    /// </summary>
    bool updateDestination = false;
    /// <summary>
    /// While true, Update pushes the agent by staleVelocity until a replacement path finishes
    /// computing.
    /// </summary>
    bool stalePathPending = false;
    /// <summary>
    /// Once true, Update stops pathfinding and warps onto the carry point every frame.
    /// </summary>
    bool reachedWonderCarryPoint = false;
    Vector3 staleVelocity;
    #endregion

    protected override void Start() {
        base.Start();
        //bone scales
        suitcaseBoneScale = boneScales.Find( p => p.targetBoneName == "valise" );
        SetBasketState(BasketStates.PotatoesSome);

        myTransform = transform;
        playerMovement = GetComponentInChildren<PlayerMovement>();
        myAnimator = GetComponentInChildren<Animator>();
        //hook up animation event forwarder
        if( GetComponentInChildren<AnimationEventForwarder>() == null )
            myAnimator.gameObject.AddComponent<AnimationEventForwarder>();
        
        // Must run after playerMovement is assigned above.
        defaultSpeed = playerMovement.navAgent.speed;
        //To fix a bug where the engine sometimes would make the rigidbody sleep
        GetComponentInChildren<Rigidbody>().sleepVelocity = 0;

        //the tag "Player" needs to be set on this gameobject for the raycast hit testing to work
        this.gameObject.tag = "Player";
        // Applies the Player layer to every child object as well as this one.
        Solvino.Util.SetLayerRecursively( this.gameObject, LayerMask.NameToLayer( "Player" ) );

        
        // Needs myTransform, which is assigned above, because the first spot is placed at the
        // current position.
        ReinitializeFollowersTrail();
    }

    /// <summary>
    /// Destroys every existing spot object and leaves a single spot at the current position. Start
    /// and Teleport call it so followers do not walk back to an old trail.
    /// </summary>
    void ReinitializeFollowersTrail() {
        //delete existing trail
        for( int i = followPositions.Count - 1; i >= 0; i-- ) {
            GameObject.Destroy( followPositions[i].gameObject );
        }
        followPositions.Clear();
        //create new
        GameObject newTrailSpot = new GameObject( "TrailSpot" );
        lastTrailSpot = newTrailSpot.transform;
        lastTrailSpot.position = myTransform.position;
        followPositions.Add( lastTrailSpot );
    }

    void HandleFollowersTrail() {
        // Adds at most one spot per frame, and only once the leader has moved 2 units or more from
        // the newest spot.
        if( ( myTransform.position - lastTrailSpot.position ).magnitude >= distanceBetweenTrailSpots ) {
            //udpate and create a new one
            GameObject newTrailSpot = new GameObject( "TrailSpot" );
            lastTrailSpot = newTrailSpot.transform;

            // The random offset is flattened to the ground plane, so spots lie up to 2 units
            // sideways from the leader. The next distance check measures from this shifted point.
            lastTrailSpot.position = myTransform.position + ( Solvino.MathUtil.ZeroY( UnityEngine.Random.insideUnitSphere * 2f ) );
            followPositions.Insert( 0, lastTrailSpot );

            // At 21 spots the oldest one, at the end of the list, is removed and its object
            // destroyed.
            if( followPositions.Count > maxTrailSpots ) {
                //remove the last one
                GameObject lastMarker = followPositions[followPositions.Count - 1].gameObject;
                followPositions.RemoveAt( followPositions.Count - 1 );
                GameObject.Destroy( lastMarker );
            }
        }
    }

    /// <summary>
    /// Maps a follower to its trail spot. For example, followers[0] gets followPositions[1], the
    /// spot before the newest. A villager missing from the list gets IndexOf -1 and so the newest
    /// spot. When the leader is neither player controlled nor carrying a wonder, or the trail is
    /// too short, the follower gets its own position and stays put.
    /// </summary>
    public Vector3 GetFollowPosition( Villager in_follower ) {
        if( playerMovement.movementAllowed || wonderTarget != null ) {
            int followerId = followers.IndexOf( in_follower );
            int trailPositionIndex = followerId + 1; //Skip the first position
            if( trailPositionIndex < followPositions.Count ) {
                return followPositions[trailPositionIndex].position;
            }
        }
        return in_follower.myTransform.position;
    }

    /// <summary>
    /// Linear scan on squared distance, which avoids a square root. It skips null entries, keeps
    /// the earlier follower on ties, and returns null when the list is empty or holds only nulls.
    /// </summary>
    Villager FindClosestFollower( Vector3 in_targetPoint ) {
        if( followers.Count <= 0 )
            return null;
        Villager closest = null;
        float shortest = float.MaxValue;
        for( int i = 0; i < followers.Count; ++i ) {
            if( followers[i] == null )
                continue;
            float squaredMag = ( followers[i].myTransform.position - in_targetPoint ).sqrMagnitude;
            if( squaredMag < shortest ) {
                shortest = squaredMag;
                closest = followers[i];
            }
        }
        return closest;
    }

    /// <summary>
    /// Returns true whenever there was at least one follower to consider, and false with no
    /// followers.
    /// </summary>
    public bool OnWastePileTouch( WastePile in_wastePile ) {
        if( followers.Count > 0 ) {
            Villager closest = FindClosestFollower( in_wastePile.transform.position );
            if( closest != null ) {
                RemoveFollower( closest );
                closest.StartMining( in_wastePile );
            }
            return true;
        }
        return false;
    }

    public void OnSingleWasteTouch( SingleWaste in_singleWaste ) {
        if( followers.Count > 0 ) {
            Villager closest = FindClosestFollower( in_singleWaste.transform.position );
            if( closest != null ) {
                RemoveFollower( closest );
                closest.CarrySingleWaste( in_singleWaste );
            }
        }
    }

    /// <summary>
    /// Returns the number of villagers required to carry this wonder
    /// </summary>
    public int OnWonderTouch( Wonder in_wonder ) {
        // Remaining free slots on the wonder. For example, a wonder needing 4 that already has 1
        // leaves 3. The leader fills one of them, so 2 followers are enough.
        int villagersNeeded = in_wonder.villagersCount - in_wonder.villagers.Count;
        // All or nothing: if the group is too small, nobody is assigned and the shortfall is
        // returned.
        if( followers.Count + 1 >= villagersNeeded ) { //+1 for Innovator
            CarryWonder( in_wonder );
            // Starts at 1 because the leader already took one slot. Each pass takes the follower
            // nearest the wonder out of the list.
            for( int i = 1; i < villagersNeeded; ++i ) {
                Villager closest = FindClosestFollower( in_wonder.transform.position );
                if( closest != null ) {
                    RemoveFollower( closest );
                    closest.CarryWonder( in_wonder );
                }
            }
            return 0;
        }
        // Number of extra villagers still missing. For example, 3 needed with 0 followers gives 3
        // - 1 = 2.
        return villagersNeeded - ( followers.Count + 1 );
    }

    public void OnVillagerTriggerTouch( VillagerCountTrigger in_trigger ) {
        int villagersNeeded = in_trigger.villagersCount - in_trigger.villagers.Count;
        // The leader does not take part here, so the followers alone must cover every slot.
        // Otherwise the call does nothing.
        if( followers.Count >= villagersNeeded ) {
            for( int i = 0; i < villagersNeeded; ++i ) {
                Villager closest = FindClosestFollower( in_trigger.transform.position );
                if( closest != null ) {
                    RemoveFollower( closest );
                    closest.UseVillagerTrigger( in_trigger );
                }
            }
        }
    }

    public void OnLiveBridgeTouch( LiveBridge in_liveBridge ) {
        int villagersNeeded = in_liveBridge.villagersCount - in_liveBridge.villagers.Count;
        // Same all-or-nothing rule as the trigger: followers alone must fill each remaining bridge
        // slot.
        if( followers.Count >= villagersNeeded ) {
            for( int i = 0; i < villagersNeeded; ++i ) {
                Villager closest = FindClosestFollower( in_liveBridge.transform.position );
                if( closest != null ) {
                    RemoveFollower( closest );
                    closest.DoLiveBridge( in_liveBridge );
                }
            }
        }
    }

    public int OnDestructibleTouch( DestructibleObject in_object ) {
        int villagersNeeded = in_object.villagersCount - in_object.villagers.Count;
        // Same counting as OnWonderTouch: the leader fills one slot and followers fill the rest.
        if( followers.Count + 1 >= villagersNeeded ) { //+1 for Innovator
            StartDestroyObject( in_object );
            for( int i = 1; i < villagersNeeded; ++i ) {
                // Ends the assignment early once no followers remain.
                if( followers.Count <= 0)
                    break;
                Villager closest = FindClosestFollower( in_object.transform.position );
                if( closest != null ) {
                    RemoveFollower( closest );
                    closest.StartDestroyObject( in_object );
                }
            }
            return 0;
        }
        return villagersNeeded - ( followers.Count + 1 );
    }

    public DestructibleObject GetDestructionTarget() {
        return destructionTarget;
    }

    /// <summary>
    /// Takes control away from the player and walks to this character's spot at the object. Update
    /// then checks the distance and starts the flailing animation.
    /// </summary>
    public void StartDestroyObject( DestructibleObject in_object ) {
        destructionTarget = in_object;
        playerMovement.SetMovementAllowed( false );
        playerMovement.MoveTo( destructionTarget.GetDestination( this ) );
    }

    /// <summary>
    /// Does not move the character yet; Update sets the destination on the next frame because
    /// updateDestination is true.
    /// </summary>
    public void CarryWonder( Wonder in_wonder ) {
        wonderTarget = in_wonder;
        playerMovement.SetMovementAllowed( false );
        updateDestination = true;
        stalePathPending = false;
    }

    /// <summary>
    /// If both targets were set, only the destruction task is cleared. Either way, control returns
    /// to the player, and the agent is then cycled off and on.
    /// </summary>
    public void CancelTask() {
        playerMovement.CancelMoveTo();
        if( destructionTarget != null ) {
            animator.ResetTrigger( "FlailArms" );
            animator.SetTrigger( "ReturnToIdle" );
            destructionTarget = null;
            playerMovement.SetMovementAllowed( true );
		}
		else if( wonderTarget != null ) {
			wonderTarget = null;
			playerMovement.navAgent.speed = defaultSpeed;
			animator.SetFloat( playerMovement.hash.speedFloat, 0 );
			playerMovement.SetMovementAllowed( true );
			reachedWonderCarryPoint = false;
		}

		ForceNavAgentReactivation();
    }

	public void ForceNavAgentReactivation()
	{
		StartCoroutine( DelayedAgentReactivation() );
	}

	/// <summary>
	/// Disables the agent, waits one frame, and enables it again.
	/// </summary>
	IEnumerator DelayedAgentReactivation() {
		playerMovement.navAgent.enabled = false;
		yield return null;
		playerMovement.navAgent.enabled = true;
	}
    
    #region Follower and playerMovement management
    public void AddFollower( Villager in_villager ) {
        // Keeps followers free of duplicates, so each villager holds a single trail index.
        if( !followers.Contains( in_villager ) ) {
            followers.Add( in_villager );
        }
    }
    public void RemoveFollower( Villager in_villager ) {
        followers.Remove( in_villager );
    }
    /// <summary>
    /// False during wonder carry and destruction, because both tasks turn off player movement.
    /// </summary>
    public bool IsPlayerControlled() {
        return playerMovement.movementAllowed;
    }
    public override void MoveTo( Vector3 in_destination ) {
        playerMovement.MoveTo( in_destination );
    }
    public void CancelMoveTo() {
        playerMovement.CancelMoveTo();
    }
    /// <summary>
    /// Counts as moving during automatic movement, and also while animator layer 0 is still in the
    /// Stop or Walk state.
    /// </summary>
    public override bool IsDoingMoveTo() {
        return playerMovement.doingAutomaticMovement || myAnimator.GetCurrentAnimatorStateInfo( 0 ).IsName( "Stop" ) || myAnimator.GetCurrentAnimatorStateInfo( 0 ).IsName( "Walk" );
    }
    /// <summary>
    /// Clears the path and syncs nextPosition and velocity to the transform, so the agent does not
    /// pull the character off the new facing.
    /// </summary>
    public override void RotateTo( Quaternion in_rotation ) {
        playerMovement.navAgent.Stop();
        playerMovement.navAgent.ResetPath();
        myTransform.rotation = in_rotation;
        playerMovement.navAgent.nextPosition = myTransform.position;
        playerMovement.navAgent.velocity = Vector3.zero;
    }
    public override void RotateTo( Vector3 in_direction ) {
        playerMovement.navAgent.Stop();
		playerMovement.navAgent.ResetPath();
        myTransform.rotation = Quaternion.LookRotation( in_direction, Vector3.up );
        playerMovement.navAgent.nextPosition = myTransform.position;
        playerMovement.navAgent.velocity = Vector3.zero;
    }
    #endregion
    #region Other methods
    /// <summary>
    /// Spawns a potato item as the carried object, parented to the basket if there is one and
    /// otherwise to this character. It is hidden, set to the given quantity, and the basket look is
    /// updated from it.
    /// </summary>
    public void GivePotatoes( int in_amount ) {
        var waste = ( Instantiate( GameManager.Instance.potatoBitPrefab ) as GameObject ).GetComponent<SingleWaste>();
        waste.transform.parent = basket != null ? basket.transform : this.transform;
        waste.transform.localPosition = wasteOffsetWhileCarried;
        waste.transform.localRotation = Quaternion.Euler( 90, 0, 0 );
        waste.transform.localScale = wasteScaleWhileCarried;
        this.carriedObject = waste.gameObject;
        waste = carriedObject.GetComponent<SingleWaste>();
        waste.OnCarry( this );
        waste.quantity = in_amount;
        waste.carryableType = CarryableType.Potato;
        waste.gameObject.SetActive( false );
        UpdateBasketStateFromCarryCount();
    }

    /// <summary>
    /// Measures to the leader itself rather than to a target point; returns null with no followers.
    /// </summary>
    public Villager GetClosestFollower() {
        Villager closest = null;
        float shortest = float.MaxValue;
        for( int i = 0; i < followers.Count; ++i ) {
            float squaredMag = ( followers[i].myTransform.position - myTransform.position ).sqrMagnitude;
            if( squaredMag < shortest ) {
                shortest = squaredMag;
                closest = followers[i];
            }
        }
        return closest;
    }

    /// <summary>
    /// Warp moves the agent and transform together; the trail is then rebuilt at the new place.
    /// </summary>
    public void Teleport( Vector3 in_destination, bool in_cancelMoveTo = false ) {
        if( in_cancelMoveTo ) {
            CancelMoveTo();
        }
        playerMovement.navAgent.ResetPath();
        playerMovement.navAgent.Warp( in_destination );
        //Reinitialize Follower Trail position
        ReinitializeFollowersTrail();
    }

    public void Teleport( Transform in_destination ) {
        Teleport( in_destination.position, in_cancelMoveTo: false );
    }
    #endregion

    /// <summary>
    /// The trail is updated every frame before the task logic. A wonder carry takes precedence over
    /// a destruction target.
    /// </summary>
    public override void Update() {
        base.Update();
        HandleFollowersTrail();
        if( wonderTarget != null ) {
            // Ends the carry once the wonder has been placed.
            if(wonderTarget.wonderPlaced == true) {
                CancelTask();
                return;
            }
            // Keeps the walk animation speed at 1 for the whole carry, even while standing at the
            // carry point.
            animator.SetFloat( playerMovement.hash.speedFloat, 1f );
            if( reachedWonderCarryPoint ) {
                // The carry point moves with the wonder, so the leader is warped onto it each
                // frame instead of pathing there.
                playerMovement.navAgent.Warp( wonderTarget.GetDestination( this ) );
                // While the wonder stands still the leader keeps its facing.
                if( wonderTarget.agent.velocity != Vector3.zero )
                    RotateTo( wonderTarget.agent.velocity );
                return;
            }
            // Horizontal distance only, so height differences do not stop the 0.5 unit arrival
            // check.
            float distance = Solvino.MathUtil.ZeroY( ( wonderTarget.GetDestination( this ) - myTransform.position ) ).magnitude;
            // Re-targets every frame so the destination follows the moving carry point.
            updateDestination = true;
            // When the path goes stale, the current velocity is saved once per stale episode and
            // the path is dropped.
            if( playerMovement.navAgent.isPathStale ) {
                updateDestination = true;
                if( !stalePathPending ) {
                    staleVelocity = playerMovement.navAgent.velocity;
                    stalePathPending = true;
                }
                playerMovement.navAgent.ResetPath();
            }

            if( updateDestination ) {
                playerMovement.navAgent.SetDestination( wonderTarget.GetDestination( this ) );
                updateDestination = false;
            }

            // Until the new path is ready, the agent is moved by hand at the saved velocity. When
            // pathPending clears, that velocity is handed back to the agent.
            if( stalePathPending ) {
                playerMovement.navAgent.Move( staleVelocity * Time.deltaTime );
                if( !playerMovement.navAgent.pathPending ) {
                    playerMovement.navAgent.velocity = staleVelocity;
                    stalePathPending = false;
                }
            }

            // Within 0.5 units horizontally, the leader stops pathfinding and switches to
            // per-frame warping from the next Update.
            if( distance <= 0.5f ) {
                reachedWonderCarryPoint = true;
                playerMovement.navAgent.Stop();
                playerMovement.navAgent.ResetPath();
            }
        }
        else if( destructionTarget != null ) {
            // Ends the task once the object reports that it is destroyed.
            if(destructionTarget.destroyed == true) {
                CancelTask();
                return;
            }
            var targetSpot = destructionTarget.GetDestination( this );
            var distance = Solvino.MathUtil.ZeroY( ( myTransform.position - targetSpot ) ).magnitude;
            if( distance <= 0.5f ) {
                //ok, i'm close enough
                animator.SetTrigger( "FlailArms" );
                myTransform.rotation = Quaternion.LookRotation( destructionTarget.transform.position - myTransform.position );
            }
        }
    }

    public void ShowSuitcase( bool in_show ) {
        // Scale 1 shows the suitcase and scale 0 hides it.
        suitcaseBoneScale.targetScale = in_show ? Vector3.one : Vector3.zero;
    }

    /// <summary>
    /// Appends four lines after the base data: x, y and z of the position, then the potato count.
    /// The count is written as 0 when potatoes are not the current allowed carryable.
    /// </summary>
    public override void Save( StringBuilder in_stringBuilder ) {
        base.Save( in_stringBuilder );
        in_stringBuilder.AppendLine( myTransform.position.x.ToString() );
        in_stringBuilder.AppendLine( myTransform.position.y.ToString() );
        in_stringBuilder.AppendLine( myTransform.position.z.ToString() );

        if( GameManager.Instance.currentAllowedCarryable == CarryableType.Potato ) {
            in_stringBuilder.AppendLine( GameManager.Instance.GetAvailableResourceCount( CarryableType.Potato ).ToString() );
        }
        else {
            in_stringBuilder.AppendLine( "0" );
        }
    }

    /// <summary>
    /// Reading happens after base.Load, in the order the lines were written.
    /// </summary>
    public override void Load( StringReader in_reader ) {
        base.Load( in_reader );
        playerMovement.startedMoving = true;

        Vector3 pos = new Vector3();
        // The first line read here is dropped; the next three are parsed as x, y and z.
        string readLine = in_reader.ReadLine();
        readLine = in_reader.ReadLine(); pos.x = float.Parse( readLine );
        readLine = in_reader.ReadLine(); pos.y = float.Parse( readLine );
        readLine = in_reader.ReadLine(); pos.z = float.Parse( readLine );
        // Teleport also rebuilds the follower trail at the loaded position.
        Teleport( pos );
        string savedString = in_reader.ReadLine();
        int potatoCount = Int32.Parse( savedString );
        // A count of 0 or less creates no potato item.
        if( potatoCount > 0 ) {
            var waste = ( Instantiate( GameManager.Instance.potatoBitPrefab ) as GameObject ).GetComponent<SingleWaste>();
            waste.quantity = potatoCount;
            this.CheckForWasteTrigger( waste.collider, false );

            UpdateBasketStateFromCarryCount();
        }
    }
}
