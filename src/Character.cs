/*
 * Abstract base for characters that carry waste in a basket. Start attaches the basket to a named
 * bone, caches the face material and the scaled bones, and builds the emotion lookup. Picking up
 * waste takes two steps: CheckForWasteTrigger chooses a pending target and fires the "Pickup"
 * animation trigger, and OnPickup then attaches, destroys or spawns the carried item and clears
 * the pending state. The basket's visible contents follow the carried potato count. Subclasses
 * supply movement, rotation and any extra save data.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.IO;

public abstract class Character : MonoBehaviour {

  public enum BasketStates {
    PotatoesSome,
    PotatoesMany,
    PotatoesFull,
    PeelsFull,
    BasketEmpty,
  }

  public bool playFX;
  public bool stopFX;
  public string fxGroupName;
  public GameObject basket;

  [HideInInspector]
  public string currentEmotion;
	[SelectionFromArray("this", typeof(Character), "availableEmotions", "emotion")]
	public string wantedEmotion;
  [HideInInspector]
  public GameObject carriedObject;

  [HideInInspector]
  public Animator animator;

  Material faceMaterial;

  protected SingleWaste targetSingleWaste;
  /// <summary>
  /// True when the pending single waste should be attached to the character. False when its whole
  /// quantity was already absorbed and it only needs destroying.
  /// </summary>
  bool pickupTargetWaste;
  protected WastePile targetWastePile;
  /// <summary>
  /// The quantity already taken from the pending pile, waiting to be given to the item that
  /// OnPickup spawns.
  /// </summary>
  int targetWasteQuantity;

  /// <summary>
  /// The list order must match the BasketStates values 0 to 3, because SetBasketState indexes the
  /// list by the enum value.
  /// </summary>
  List<GameObject> basketStateObjects = new List<GameObject>();

  [System.Serializable]
  public class EmotionOffsets {
    public string emotion;
    public Vector2 textureOffset = new Vector2();
  };
  public List<EmotionOffsets> availableEmotions = new List<EmotionOffsets>();
  Dictionary<string, EmotionOffsets> availableEmotionsMap = new Dictionary<string, EmotionOffsets>();
  public Vector3 basketOffset = new Vector3(0.06f, -0.085f, 0f);
  public Vector3 basketRotationEuler = Vector3.zero;
  public string basketBoneName = "Bip001 Spine2";

  public Vector3 wasteScaleWhileCarried = new Vector3(0.05f, 0.05f, 0.05f);
  public Vector3 wasteOffsetWhileCarried = new Vector3(-0.0042f, -0.0032f, 0.0685f);

  [System.Serializable]
  public class BoneScale {
    public string targetBoneName;
    public Vector3 targetScale;
  };

	public List<BoneScale> boneScales = new List<BoneScale>();
  /// <summary>
  /// Bone transforms found for boneScales, in the same order as that list.
  /// </summary>
  List<Transform> bones = new List<Transform>();

  protected virtual void Start() {
    if ( basket != null ) {
      var parentForBasket = Solvino.Util.FindChildRecursive( transform, basketBoneName );
      if ( parentForBasket != null ) {
        // If the bone is missing, the basket keeps its current parent, but the offset below is
        // still applied.
        basket.transform.parent = parentForBasket;
      }
      basket.transform.localPosition = basketOffset;
      if ( basketRotationEuler != Vector3.zero ) {
        basket.transform.localRotation = Quaternion.Euler( basketRotationEuler );
      }

      basketStateObjects.Add( Solvino.Util.FindChildRecursive( basket.transform, "Panier_state001" ).gameObject );
      basketStateObjects.Add( Solvino.Util.FindChildRecursive( basket.transform, "Panier_state002" ).gameObject );
      basketStateObjects.Add( Solvino.Util.FindChildRecursive( basket.transform, "Panier_state003" ).gameObject );
      basketStateObjects.Add( Solvino.Util.FindChildRecursive( basket.transform, "Panier_Peel" ).gameObject );

      SetBasketState( BasketStates.BasketEmpty );
    }

    animator = GetComponentInChildren<Animator>();

    for ( var i = 0; i < boneScales.Count; ++i ) {
      bones.Add( Solvino.Util.FindChildRecursive( transform, boneScales[i].targetBoneName ) );
    }

		for ( var i = 0; i < availableEmotions.Count; ++i ) {
			// Dictionary.Add throws if two entries share an emotion name.
			availableEmotionsMap.Add( availableEmotions[i].emotion, availableEmotions[i] );
		}

    var skinnedMeshes = animator.GetComponentsInChildren<SkinnedMeshRenderer>();
    foreach ( var mesh in skinnedMeshes ) {
      bool found = false;
      var materials = mesh.sharedMaterials;
      for ( var i = 0; i < materials.Length; ++i ) {
        if ( materials[i].shader.name == "Character_Face" ) {
          // Renderer.materials gives this character its own material instance, so face offset
          // changes do not spread to other characters.
          faceMaterial = mesh.materials[i];
          found = true;
          break;
        }
      }
      if ( found ) {
        break;
      }
    }

    // Every character starts with the "Normal" emotion.
    wantedEmotion = "Normal";
    ChangeEmotion( wantedEmotion );
  }

  void LateUpdate() {
		// This runs after animation, so the fixed scales override any scale the animation applies
		// each frame.
		for ( var i = 0; i < boneScales.Count; ++i ) {
      bones[i].localScale = boneScales[i].targetScale;
    }
  }

  public void UpdateBasketStateFromCarryCount() {
    if ( GameManager.Instance.currentAllowedCarryable == CarryableType.Potato ) {
      var carryCount = GameManager.Instance.GetAvailableResourceCount( CarryableType.Potato );

      // For example, with a maximum of 10: 10 or more shows full, 5 to 9 shows many, 1 to 4 shows
      // some, and 0 shows empty. With a maximum of 9, integer division moves the many threshold
      // down to 4.
      if ( carryCount >= GameManager.Instance.maxCarryQuantityPotatoes ) {
        SetBasketState( BasketStates.PotatoesFull );
      } else if ( carryCount >= GameManager.Instance.maxCarryQuantityPotatoes / 2 ) {
        SetBasketState( BasketStates.PotatoesMany );
      } else if ( carryCount > 0 ) {
        SetBasketState( BasketStates.PotatoesSome );
      } else {
        SetBasketState( BasketStates.BasketEmpty );
      }
    }
  }

  public void SetBasketState( BasketStates in_newState ) {
    if ( basket != null ) {
      foreach ( var item in basketStateObjects ) {
        item.SetActive( false );
      }

      // BasketEmpty has no matching object, so in that state every basket object stays hidden.
      if ( in_newState != BasketStates.BasketEmpty ) {
        basketStateObjects[(int)in_newState].SetActive( true );
      }
    }
  }

  public void CheckForWasteTrigger( Collider in_other, bool in_allowTrashPile = true ) {
    // Only one pickup can be pending at a time, until OnPickup clears it.
    if ( targetSingleWaste != null || targetWastePile != null ) {
      return;
    }

    SingleWaste carriedSingleWaste = carriedObject != null ? carriedObject.GetComponent<SingleWaste>() : null;
    int carriedCount = 0;
    if ( carriedSingleWaste != null ) {
      carriedCount = carriedSingleWaste.quantity;
    }
    // If the character carries something that is not SingleWaste, the space stays 0, so nothing is
    // picked up.
    int spaceAvailable = 0;
    if ( carriedSingleWaste != null ) {
      spaceAvailable = GameManager.Instance.GetMaxCarryQuantity() - carriedCount;
    } else if ( carriedObject == null ) {
      spaceAvailable = GameManager.Instance.GetMaxCarryQuantity();
    }

    if ( spaceAvailable > 0 ) {
      SingleWaste singleWaste = in_other.GetComponent<SingleWaste>();
      if ( singleWaste != null && singleWaste.CanBeCarried() ) {
        animator.SetTrigger( "Pickup" );
        // For example, with a maximum of 10, 7 carried and an item of 5, the space is 3, 3 units
        // are consumed, and the item keeps 2.
        int quantityConsumed = Mathf.Min( spaceAvailable, singleWaste.quantity );
        if ( carriedObject == null ) {
          // With empty hands the item itself becomes the target and is attached at OnPickup. Its
          // quantity is left unchanged.
          targetSingleWaste = singleWaste;
          pickupTargetWaste = true;
        } else {
          // When already carrying something, the units move at once. The item becomes a target
          // only if it is drained, so that OnPickup destroys it.
          singleWaste.quantity = singleWaste.quantity - quantityConsumed;
          if ( singleWaste.quantity <= 0 ) {
            targetSingleWaste = singleWaste;
            pickupTargetWaste = false;
          }
          carriedSingleWaste.quantity += quantityConsumed;
          UpdateBasketStateFromCarryCount();
        }
      } else if ( in_allowTrashPile )  {
        if ( in_other.GetComponent<WastePile>() != null ) {
          var wastePile = in_other.GetComponent<WastePile>();
          if ( wastePile.CanBeMined() ) {
            animator.SetTrigger( "Pickup" );
            int quantityConsumed = Mathf.Min( spaceAvailable, wastePile.wasteCount );
            // The pile is reduced right away, before the animation event fires. The amount is kept
            // in targetWasteQuantity for the item spawned later.
            wastePile.RemoveWaste( quantityConsumed );
            targetWasteQuantity = quantityConsumed;
            if ( carriedObject == null ) {
              targetWastePile = wastePile;
            } else {
              carriedSingleWaste.quantity += quantityConsumed;
              UpdateBasketStateFromCarryCount();
            }
          }
        }
      }
    }
  }

  public bool OnPickup() {
    bool picked = false;
    if ( targetSingleWaste != null ) {
      if ( pickupTargetWaste ) {
        // The item is parented to the basket when there is one, otherwise to the character's root.
        targetSingleWaste.transform.parent = basket != null ? basket.transform : transform;
        carriedObject = targetSingleWaste.gameObject;
        targetSingleWaste.transform.localPosition = wasteOffsetWhileCarried;
        targetSingleWaste.transform.localRotation = Quaternion.Euler( 90.0f, 0.0f, 0.0f );
        targetSingleWaste.transform.localScale = wasteScaleWhileCarried;
        UpdateBasketStateFromCarryCount();
        targetSingleWaste.OnCarry( this );
      } else {
        targetSingleWaste.DestroyCarryable();
      }
      picked = true;
    } else if ( targetWastePile != null ) {
      // Mining a pile spawns a new item from the pile's prefab and hides it. The basket shows
      // peels, and the item takes the stored quantity and the pile's carryable type.
      var newObject = Instantiate( targetWastePile.singleBitPrefab ) as GameObject;
      var carried = newObject.GetComponent<SingleWaste>();
      carried.transform.parent = basket != null ? basket.transform : transform;
      carried.transform.localPosition = wasteOffsetWhileCarried;
      carried.transform.localRotation = Quaternion.Euler( 90.0f, 0.0f, 0.0f );
      carried.transform.localScale = wasteScaleWhileCarried;
      carriedObject = newObject;
      carriedObject.SetActive( false );
      carried = newObject.GetComponent<SingleWaste>();
      SetBasketState( BasketStates.PeelsFull );
      carried.OnCarry( this );
      carried.quantity = targetWasteQuantity;
      carried.carryableType = targetWastePile.carryableType;
      picked = true;
    }
    // The pending state is cleared in every case, so the next trigger can start a new pickup.
    targetSingleWaste = null;
    pickupTargetWaste = false;
    targetWastePile = null;
    targetWasteQuantity = 0;
    return picked;
  }

  public void DropCarriedObject() {
    if ( carriedObject != null ) {
      carriedObject.transform.parent = null;
      // The item keeps its x and z, snaps to the character's height, and gets back a unit scale.
      carriedObject.transform.position = new Vector3( carriedObject.transform.position.x, transform.position.y, carriedObject.transform.position.z );
      carriedObject.transform.localScale = Vector3.one;
      SingleWaste singleWaste = carriedObject.GetComponent<SingleWaste>();
      if ( singleWaste != null ) {
        singleWaste.OnDrop( this );
      }
      carriedObject = null;
    }
  }

  public virtual void Update() {
    // These inspector toggles work as one-shot buttons and reset themselves.
    if ( playFX ) {
      playFX = false;
      GetComponentInChildren<ParticleGroupHandler>().PlayVFX( fxGroupName );
    }
    if ( stopFX ) {
      stopFX = false;
      GetComponentInChildren<ParticleGroupHandler>().StopVFX( fxGroupName );
    }

    if ( basket != null ) {
      // The basket is shown only once the manager reports it as researched.
      bool shouldBeActive = GameManager.Instance.WasteBasketResearched();
      if ( basket.activeSelf != shouldBeActive ) {
        basket.SetActive( shouldBeActive );
      }
    }

		if ( wantedEmotion != currentEmotion ) {
			ChangeEmotion( wantedEmotion );
		}
  }

	public void ChangeEmotion( string in_newEmotion ) {
    if ( faceMaterial != null ) {
			if ( availableEmotionsMap.ContainsKey( in_newEmotion ) ) {
				currentEmotion = in_newEmotion;
				wantedEmotion = currentEmotion;
				EmotionOffsets faceDataForEmotion = availableEmotionsMap[in_newEmotion];
				// The chosen emotion's texture offset is written to the face shader's _OffsetX and
				// _OffsetY properties.
				faceMaterial.SetFloat( "_OffsetX", faceDataForEmotion.textureOffset.x );
				faceMaterial.SetFloat( "_OffsetY", faceDataForEmotion.textureOffset.y );
			} else {
				Debug.LogWarning( "Emotion [" + in_newEmotion + "] is not available for " + gameObject.name );
				// An unknown name resets wantedEmotion, so Update does not retry it every frame.
				wantedEmotion = currentEmotion;
			}
    }
  }

  public virtual void Save( StringBuilder in_stringBuilder ) {
    // Writes one line with the save id. The object needs a SavegameUniqueId component.
    in_stringBuilder.AppendLine( GetComponent<SavegameUniqueId>().stringId );
  }

  /// <summary>
  /// Reads nothing here. Overrides must read lines in the same order that Save writes them.
  /// </summary>
  public virtual void Load( StringReader in_reader ) {
  }

  public abstract void RotateTo( Quaternion in_rotation );
  public abstract void RotateTo( Vector3 in_direction );
  public abstract void MoveTo( Vector3 in_destination );
  public abstract bool IsDoingMoveTo();
}
