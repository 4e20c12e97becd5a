/*
 * An obstacle that the assigned villagers and the innovator break down over time. Start places one
 * spot marker per villager slot along the line from spotA to spotB, hides every stage object
 * except the first, picks the wood or concrete sounds, and creates a hidden tap indicator. A tap
 * asks the innovator to start the task, or cancels everyone already working. While anyone is in
 * place, Update advances completion at a rate set by the number of workers, shows the stage
 * nearest that completion, and destroys the object at 1. Save and Load store the destroyed flag
 * after the base data.
 */
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using System.Text;
using System.IO;

public class DestructibleObject : VillagerInteraction {

  public enum SoundStyle {
    Wood,
    Concrete
  }

  public SoundStyle soundStyle;
  List<string> breakSounds = new List<string>();
  string hitLoopSound;
  bool playingLoop;

  public Transform spotA;
  public Transform spotB;

  public List<GameObject> objectsToShowInOrder = new List<GameObject>();
  List<ParticleSystem> particleSystems = new List<ParticleSystem>();
  float particlesInterval = 0.5f;
  public float maxTime;
  public float minTime;

  [LoadFromResourcesFile( "ProgressionMarkers" )]
  public string progressionMarkerToSetOnDestroyed;

  GameObject tapIndicator;

  [HideInInspector]
  public bool destroyed;

  float completionRatio;
  float particlesTimeLeft;
  /// <summary>
  /// Starts at 0, which matches the first stage object that is left visible.
  /// </summary>
  int currentShownIndex;

  protected override void Start() {
		for ( var i = 0; i < villagersCount; ++i ) {
			Vector3 destination = GetDestinationForIndex( i );
			GameObject instantiated = Instantiate( GameManager.Instance.spotPrefab, destination, GameManager.Instance.spotPrefab.transform.rotation ) as GameObject;
			instantiated.transform.parent = transform;
			spots.Add( instantiated );
		}

    var allParticles = GetComponentsInChildren<ParticleSystem>();
    foreach ( var particles in allParticles ) {
      // Only top-level systems are kept, because Stop(true) and Play(true) also drive their child
      // systems.
      if ( particles.transform.parent.GetComponent<ParticleSystem>() == null ) {
        particleSystems.Add( particles );
      }
    }

    // Only the first stage object stays visible at the start.
    for ( var i = 1; i < objectsToShowInOrder.Count; ++i ) {
      objectsToShowInOrder[i].SetActive( false );
    }

    particlesTimeLeft = particlesInterval;

    if ( soundStyle == SoundStyle.Wood ) {
      breakSounds.Add( "Wood_Break_01" );
      breakSounds.Add( "Wood_Break_02" );
      breakSounds.Add( "Wood_Break_03" );
      hitLoopSound = "Wood_Hit";
    } else {
      breakSounds.Add( "Concrete_Break_01" );
      breakSounds.Add( "Concrete_Break_02" );
      breakSounds.Add( "Concrete_Break_03" );
      hitLoopSound = "Concrete_Hit";
    }

    // The indicator lives under the UI speech-bubble root and is told which transform to follow.
    tapIndicator = NGUITools.AddChild( MainMenuManager.instance.speechBubblesParent.gameObject, GameManager.Instance.tapIndicatorPrefab );
    var indicatorTap = tapIndicator.GetComponent<TapIndicator>();
    indicatorTap.currentOwner = this.transform;
    tapIndicator.SetActive( false );

    base.Start();
  }

  void StopLoopSound() {
    if ( playingLoop ) {
      MasterAudio.StopAllOfSound( hitLoopSound );
    }

    playingLoop = false;
  }

  protected override bool IsInteractionAllowed() {
    if ( destroyed ) {
      return false;
    }
    return base.IsInteractionAllowed();
  }

  public override void ChangeProgressionMarker( string in_newMarker ) {
    StopLoopSound();
    for ( var i = villagers.Count - 1; i >= 0; --i ) {
      villagers[i].CancelTask();
    }
    villagers.Clear();
    base.ChangeProgressionMarker( in_newMarker );
  }

  /// <summary>
  /// Fills slots outward from the middle, alternating sides. For example, with a count of 3, the
  /// indices 0, 1, 2 get virtual slots 1, 2, 0, which gives ratios 0.5, 1, 0. A count of 1 gives
  /// spotA.
  /// </summary>
  public override Vector3 GetDestinationForIndex( int in_index ) {
    var virtualIndex = 0;
    if ( in_index % 2 == 0 ) {
      virtualIndex = villagersCount / 2 - (int)( in_index / 2.0f + 0.5f );
    } else {
      virtualIndex = villagersCount / 2 + (int)( in_index / 2.0f + 0.5f );
    }
    if ( villagersCount % 2 == 0 ) {
      // For an even count, the slots shift down by one. For example, with 4 the indices 0, 1, 2, 3
      // get slots 1, 2, 0, 3, which gives ratios 1/3, 2/3, 0 and 1.
      virtualIndex--;
    }
    var ratio = virtualIndex / (float)Mathf.Max( 1, villagersCount - 1 );
    return spotA.position + ratio * ( spotB.position - spotA.position );
  }

  void OnColliderTap() {
    if ( IsInteractionAllowed() ) {
			if ( villagers.Count == 0 ) {
        // The innovator returns how many spots are still missing a villager.
        int missingSpots = GameManager.Instance.innovator.OnDestructibleTouch( this );
        // With no spot missing, the spots hide; otherwise the free spots flash.
        if ( missingSpots == 0 ) {
          SetSpotsActive( false, false );
        } else {
          FlashMissingSpots( missingSpots );
        }
      } else {
        StopLoopSound();
        GameManager.Instance.innovator.CancelTask();
				for ( var i = villagers.Count - 1; i >= 0; --i ) {
          villagers[i].CancelTask();
        }
        villagers.Clear();
        // After a cancel, the spots and the tap indicator are shown again so that work can be
        // reassigned.
        SetSpotsActive( true, false );
      }
    }
  }

  public void DestroyNow() {
    if ( !destroyed ) {
      StopLoopSound();
      if ( string.IsNullOrEmpty( progressionMarkerToSetOnDestroyed ) == false ) {
        GameManager.Instance.MarkProgressionDone( progressionMarkerToSetOnDestroyed );
      }
      // The loop sound stops and the progression marker is set only here. DestroyForLoad alone
      // skips both.
      DestroyForLoad();
    }
  }

  void DestroyForLoad() {
    destroyed = true;
    SetSpotsActive( false, false );
    gameObject.SetActive( false );
  }

  public override int VillagersInPlace() {
    int count = base.VillagersInPlace();
    if ( GameManager.Instance.innovator.GetDestructionTarget() == this ) {
      var dest = GetDestination( GameManager.Instance.innovator );
      // The innovator counts as one extra worker while this is its destruction target and it
      // stands within the spot distance, measured without height.
      if ( Solvino.MathUtil.ZeroY( GameManager.Instance.innovator.myTransform.position - dest ).magnitude <= maximumVillagerSpotDistance ) {
        count++;
      }
    }
    return count;
  }

  void Update() {
    if ( !destroyed ) {
      var villagersInPlace = VillagersInPlace();
      var inPlace = villagersInPlace > 0;
      if ( inPlace ) {
        if ( !playingLoop ) {
          MasterAudio.PlaySound( hitLoopSound );
        }
        playingLoop = true;

        // The duration comes from the number of workers in place, through MapRange, between
        // maxTime and minTime. Completion grows by deltaTime divided by that duration, so a 10
        // second duration adds 0.1 per second.
        var totalDuration = Solvino.MathUtil.MapRange( 1, villagersCount, maxTime, minTime, villagersInPlace );
        var completion = 1.0f / totalDuration;
        var completionThisFrame = completion * Time.deltaTime;
        completionRatio += completionThisFrame;

        particlesTimeLeft -= Time.deltaTime;
        if ( particlesTimeLeft < 0 ) {
          if ( particleSystems.Count > 0 ) {
            // Every particlesInterval seconds, one random top-level system is restarted.
            var index = Random.Range( 0, particleSystems.Count );
            var particleSys = particleSystems[index];
            if ( particleSys != null ) {
              particleSys.Stop( true );
              particleSys.Play( true );
            }
          }
          particlesTimeLeft = particlesInterval;
        }

        var currentIndex = -1;
        var smallestDeltaIndex = float.MaxValue;
        for ( var i = 0; i < objectsToShowInOrder.Count; ++i ) {
          // The shown stage is the index i whose value i divided by count is nearest the
          // completion. For example, with 4 objects and a completion of 0.3, stage 1 (0.25) is
          // shown.
          var deltaIndex = Mathf.Abs( completionRatio - (float)i / (float)objectsToShowInOrder.Count );
          if ( deltaIndex < smallestDeltaIndex ) {
            smallestDeltaIndex = deltaIndex;
            currentIndex = i;
          }
        }
        for ( var i = 0; i < objectsToShowInOrder.Count; ++i ) {
          if ( currentIndex == i ) {
            if ( !objectsToShowInOrder[i].activeSelf ) {
              objectsToShowInOrder[i].SetActive( true );
            }
          } else {
            if ( objectsToShowInOrder[i].activeSelf ) {
              objectsToShowInOrder[i].SetActive( false );
            }
          }
        }

        if ( completionRatio < 1f && currentShownIndex != currentIndex ) {
          // When the stage changes, the break sound for the stage being left plays, and then the
          // new stage is recorded.
          MasterAudio.PlaySound( breakSounds[currentShownIndex] );
          currentShownIndex = currentIndex;
        }

        if ( completionRatio >= 1f ) {
          // At full completion the third break sound plays and the object is destroyed.
          MasterAudio.PlaySound( breakSounds[2] );
          DestroyNow();
        }
      }
    }
  }

  protected override void SetSpotsActive( bool in_active, bool in_playSound ) {
    base.SetSpotsActive( in_active, in_playSound );
    if ( tapIndicator != null ) {
      // The tap indicator appears and disappears together with the spots.
      tapIndicator.SetActive( in_active );
    }
  }

  public override void Save( StringBuilder in_stringBuilder ) {
    base.Save( in_stringBuilder );
    // The destroyed flag takes one line after the base data. Load reads it in the same order.
    in_stringBuilder.AppendLine( destroyed ? "1" : "0" );
  }

  public override void Load( StringReader in_reader ) {
    base.Load( in_reader );
    var destoyedAsString = in_reader.ReadLine();
    // Only "1" restores the destroyed state. Any other line leaves the object intact.
    if ( destoyedAsString == "1" ) {
      DestroyForLoad();
    }
  }
}
