/*
 * A villager interaction where a set number of villagers stand evenly spaced between two points to
 * form a bridge. Start places one spot marker per required villager along that line before
 * base.Start. A tap with no villagers asks the innovator to send followers, and any other tap
 * cancels the bridge and drops the villagers at the cancel position nearest the innovator. Update
 * hides the closed-bridge object and the spot markers once every required villager is placed and
 * the interaction is allowed.
 */
using System.Collections.Generic;
using UnityEngine;

public class LiveBridge : VillagerInteraction
{
    public Transform spotA;
    public Transform spotB;
    public List<Transform> cancelPositions = new List<Transform>();
    public GameObject bridgeClosedObject;
    [SelectionFromArray("", typeof(GameManager), "research", "name")]
    public string researchNeededToUse;

    protected override void Start() {
        // Creates one spot per required villager, each at its share of the spotA to spotB line, as
        // a child of the bridge.
        for( int i = 0; i < villagersCount; ++i ) {
            Vector3 position = GetDestinationForIndex( i );
            GameObject newSpot = Instantiate( GameManager.Instance.spotPrefab, position, GameManager.Instance.spotPrefab.transform.rotation ) as GameObject;
            newSpot.transform.parent = this.transform;
            spots.Add( newSpot );
        }

        base.Start();
    }

    public override Vector3 GetDestinationForIndex( int in_index ) {
        // Even spacing from spotA to spotB. Example: 3 villagers give fractions 0, 0.5 and 1. A
        // single villager stands at spotA.
        return spotA.position + ( ( float ) in_index / Mathf.Max( 1, villagersCount - 1 ) ) * ( spotB.position - spotA.position );
    }

    /// <summary>
    /// Villagers take spots from index 0 (the base keeps index 0 for the innovator, who never joins a bridge).
    /// </summary>
    public override Vector3 GetDestination( Villager in_villager ) {
        int index = villagers.IndexOf( in_villager );
        // A villager not on this bridge gets its own position, so it stays where it is.
        return index >= 0 ? GetDestinationForIndex( index ) : in_villager.transform.position;
    }

    public override void ChangeProgressionMarker( string in_newMarker ) {
        // Releases every villager before the base reacts to the new marker.
        CancelBridge();
        base.ChangeProgressionMarker( in_newMarker );
    }

    public void CancelBridge() {
        // All villagers go to the same cancel position: the one nearest the innovator. With no
        // cancel positions the drop point stays at the world origin.
        for( int i = villagers.Count - 1; i >= 0; i-- ) {
            Villager villager = villagers[i];
            villager.CancelTask();
            float smallestDistance = float.MaxValue;
            Vector3 dropPoint = Vector3.zero;
            foreach( var cancelPosition in cancelPositions ) {
                float distance = ( cancelPosition.position - GameManager.Instance.innovator.transform.position ).magnitude;
                if( distance < smallestDistance ) {
                    smallestDistance = distance;
                    dropPoint = cancelPosition.position;
                }
            }
            villager.transform.position = dropPoint;
            // Resets the mesh offset and turns the agent back on so the villager can walk again.
            villager.meshParent.localRotation = Quaternion.identity;
            villager.meshParent.localPosition = Vector3.zero;
            villager.agent.enabled = true;
        }
        villagers.Clear();
        SetSpotsActive( true, true );
    }

    protected override bool IsInteractionAllowed() {
        if( !base.IsInteractionAllowed() )
            return false;
        // A research name that is set must also be researched; an empty name adds no condition.
        if( !string.IsNullOrEmpty( researchNeededToUse ) && !GameManager.Instance.IsResearched( researchNeededToUse ) )
            return false;

        return true;
    }

    void OnColliderTap() {
        if( IsInteractionAllowed() ) {
            if( villagers.Count == 0 ) {
                GameManager.Instance.innovator.OnLiveBridgeTouch( this );
            }
            else {
                CancelBridge();
            }
        }
    }

    void Update() {
        // Done only with a full count, the interaction allowed, and every villager placed on the
        // bridge.
        bool isDone = villagers.Count >= villagersCount && IsInteractionAllowed();
        foreach( var villager in villagers ) {
            if( !villager.placedOnBridge )
                isDone = false;
        }

        // Acts only on a change. The closed object is visible while the bridge is not done, so
        // equality with isDone means it must flip. For example, when done and still active, it
        // gets hidden.
        if( bridgeClosedObject.activeSelf == isDone )
        {
            bridgeClosedObject.SetActive( !isDone );
            SetSpotsActive( !isDone && IsInteractionAllowed(), true );
        }
    }
}
