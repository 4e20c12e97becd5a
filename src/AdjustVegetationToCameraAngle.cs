/*
 * Tilts child objects that use a chosen material backward around their local X axis as the follow
 * camera looks further down. Start collects every child renderer that uses the filter material,
 * together with its starting local Euler angles, into two lists that share indices. Each
 * LateUpdate derives an angle from the camera's pitch, scales it, clamps it, and subtracts it from
 * each stored X angle.
 */
using UnityEngine;
using System.Collections.Generic;

public class AdjustVegetationToCameraAngle : MonoBehaviour {

  [Tooltip("All sub-objects containing this material will be affected.")]
  public Material materialFilter;

  [Tooltip("Current calculated angle. This gets auto-updated at runtime. You can also ")]
  public float currentAngle;
  FollowCamera mainCamera;

  [Tooltip("Max angle difference allowed from each sub-object's starting angle. Past that the rotation will be clamped.")]
  public float maxAngleDifference = 30.0f;
  [Tooltip("The angle between the camera and the horizon gets multiplied by this to get the final angle. Soften the effect of the camera tilt by putting this less than 1.0.")]
  public float angleMultiplier = .5f;

  [Tooltip("For Editor debugging only, uncheck this to manually change the currentAngle. Stops the auto update according to camera orientation.")]
  public bool updateFromCamera = true;

  List<Transform> props = new List<Transform>();
  List<Vector3> originalAngles = new List<Vector3>();

  void Start() {
    currentAngle = 0f;

    var renderers = GetComponentsInChildren<Renderer>();
    for (var i = 0; i < renderers.Length; i++) {
      for (var j = 0; j < renderers[i].sharedMaterials.Length; j++) {
        if (renderers[i].sharedMaterials[j] == materialFilter) {
          props.Add(renderers[i].transform);
          originalAngles.Add(renderers[i].transform.localEulerAngles);
          // Stopping at the first match keeps a renderer that has the filter material in several
          // slots from being added more than once.
          break;
        }
      }
    }

  }

  void LateUpdate() {
    if ( Application.isPlaying ) {
      if ( mainCamera == null ) {
        mainCamera = FindObjectOfType<FollowCamera>();
      }
      if ( mainCamera == null ) {
        return;
      }

      // In the editor with updateFromCamera cleared, currentAngle keeps its hand-set value; in a
      // build it always follows the camera.
      if ( updateFromCamera || Application.isEditor == false ) {
        if ( mainCamera.transform.forward.y >= 0.0f ) {
          currentAngle = 0.0f;
        } else {
          // For example, a camera facing straight down is 90 degrees from world back; with the 0.5
          // multiplier that gives 45, and the clamp below cuts it to the default 30.
          currentAngle = Vector3.Angle( Vector3.back, mainCamera.transform.forward );
        }

        currentAngle *= angleMultiplier;
      }
    }

    // The clamp also runs outside play mode, which keeps a hand-typed value within 0 to
    // maxAngleDifference.
    currentAngle = Mathf.Clamp( currentAngle, 0f, maxAngleDifference );

    for ( var i = 0; i < props.Count; ++i ) {
      props[i].localRotation = Quaternion.Euler( originalAngles[i].x - currentAngle, originalAngles[i].y, originalAngles[i].z );
    }
  }
}
