/*
 * Plays named groups of particle effects attached to named children of an object. An attachment
 * builds its emitters from the prefab on first activation, moves each one under the named child,
 * and then only toggles emission. ResetParticleEmitters destroys the emitters so the next
 * activation builds them again. The handler plays or stops every group with a given name, and with
 * autoStopEmission it stops the group after the longest emitter duration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class VFXAttachment {
    public GameObject emitterPrefab;
    public string parentName;
    public Vector3 forwardDir = Vector3.forward;
    public Vector3 upDir = Vector3.up;
    public Vector3 localOffset;
    public bool useWorldOnTopLayer = true;

    /// <summary>
    /// Tracks the last requested state so repeated calls with the same value do nothing.
    /// </summary>
    bool isActive = false;
    ParticleSystem[] emitterInstances = null;
    GameObject particlesRoot = null;

    Transform parentTransform = null;
    [HideInInspector]
    public float maxDuration = 0f;

    public void SetActive( Transform in_root, bool in_active ) {
        if( isActive == in_active )
            return;
        isActive = in_active;
        if( isActive ) {
            // The child lookup runs once and is cached. If no child has the name, the emitters end
            // up with no parent.
            if( parentTransform == null ) {
                //Find child by name recursively
                parentTransform = Solvino.Util.FindChildRecursive( in_root, parentName );
            }
            if( emitterInstances == null ) {
                // Instantiated only on first activation; later activations reuse the same
                // emitters.
                particlesRoot = ( Object.Instantiate( emitterPrefab ) as GameObject );
                emitterInstances = particlesRoot.GetComponentsInChildren<ParticleSystem>( true );
                for( int i = 0; i < emitterInstances.Length; ++i ) {
                    if( useWorldOnTopLayer )
                        emitterInstances[i].gameObject.layer = LayerMask.NameToLayer( "WorldOnTop" );
                    emitterInstances[i].transform.parent = parentTransform;
                    emitterInstances[i].transform.localPosition = localOffset;
                    emitterInstances[i].transform.localRotation = Quaternion.LookRotation( forwardDir, upDir );

                    emitterInstances[i].Play();
                    // Set only while building, so maxDuration is 0 until the first activation.
                    if( emitterInstances[i].duration > maxDuration ) {
                        maxDuration = emitterInstances[i].duration;
                    }
                }
            }
            for( int i = 0; i < emitterInstances.Length; ++i ) {
                emitterInstances[i].enableEmission = true;
            }
        }
        else if( emitterInstances != null ) {
            for( int i = 0; i < emitterInstances.Length; ++i ) {
                emitterInstances[i].enableEmission = false;
            }
        }
    }

    public void ResetParticleEmitters() {
        if( emitterInstances != null ) {
            for( int i = 0; i < emitterInstances.Length; ++i ) {
                emitterInstances[i].Clear();
                emitterInstances[i].enableEmission = false;
                // The emitters were moved under the parent, so destroying the root alone would
                // leave them behind.
                GameObject.Destroy( emitterInstances[i].gameObject );
                emitterInstances[i] = null;
            }
            GameObject.Destroy( particlesRoot );
            particlesRoot = null;
            // The next SetActive makes the emitters anew.
            emitterInstances = null;
        }
        // Cleared so the next SetActive(true) passes the early return and builds new emitters.
        this.isActive = false;
    }
}

[System.Serializable]
public class VFXAttachmentGroup {
    public string VFXGroupName;
    public bool autoStopEmission = false;
    public List<VFXAttachment> vfx = new List<VFXAttachment>();

    public void SetActive( Transform in_root, bool in_active ) {
        foreach( var attachment in vfx ) {
            attachment.SetActive( in_root, in_active );
        }
    }

    public void ResetParticleEmitters() {
        foreach( var attachment in vfx ) {
            attachment.ResetParticleEmitters();
        }
    }

    /// <summary>
    /// Longest built emitter duration in the group; for example, 1.5 and 3 give 3.
    /// </summary>
    public float GetMaxDuration() {
        float tempMax = 0f;
        for( int i = 0; i < vfx.Count; ++i ) {
            if( vfx[i].maxDuration > tempMax ) {
                tempMax = vfx[i].maxDuration;
            }
        }
        return tempMax;
    }
}

/// <summary>
/// Handles the activation and deactivation of individual particle emitters
/// </summary>
public class ParticleGroupHandler : MonoBehaviour
{
    public List<VFXAttachmentGroup> vfxGroups = new List<VFXAttachmentGroup>();

    void Start() {
        // Adds a forwarder to the animator's object only when the hierarchy has none.
        if( GetComponentInChildren<AnimationEventForwarder>() == null )
            GetComponentInChildren<Animator>().gameObject.AddComponent<AnimationEventForwarder>();
    }

    public void PlayVFX( string in_groupName ) {
        // Every group with the name is played, not just the first match.
        for( int i = 0; i < vfxGroups.Count; ++i ) {
            if( vfxGroups[i].VFXGroupName == in_groupName ) {
                vfxGroups[i].SetActive( transform, true );
                if( vfxGroups[i].autoStopEmission ) {
                    // The duration is read after SetActive, so it is set even on the first play.
                    // The delayed stop works by name and stops every group with that name.
                    StartCoroutine( DelayedStop( in_groupName, vfxGroups[i].GetMaxDuration() ) );
                }
            }
        }
    }

    public void StopVFX( string in_groupName ) {
        for( int i = 0; i < vfxGroups.Count; ++i ) {
            if( vfxGroups[i].VFXGroupName == in_groupName ) {
                vfxGroups[i].SetActive( transform, false );
            }
        }
    }

    IEnumerator DelayedStop( string in_groupName, float in_delay ) {
        yield return new WaitForSeconds( in_delay );
        StopVFX( in_groupName );
    }
}
