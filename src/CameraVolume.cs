/*
 * Switches the follow camera's preset while the player is inside this trigger volume. On entry it
 * applies either a named zone default preset or this volume's own custom preset. On exit it
 * reverts only in custom mode. Both entry and exit are skipped while the optional progression
 * marker is unmet.
 */
using UnityEngine;

public class CameraVolume : MonoBehaviour {

  public enum CameraVolumeMode {
    SetZoneDefault,
    UseCustomPreset
  }

  public CameraVolumeMode cameraVolumeType;
  [Tooltip( "The name of the default preset to use (with SetZoneDefault mode)" ), SelectionFromArray( "", typeof( FollowCamera ), "cameraPresets", "presetName" )]
  public string zoneDefaultPreset;

  FollowCamera followCamera;

  [LoadFromResourcesFile( "ProgressionMarkers" )]
  public string progressionMarkerNeeded = string.Empty;

  [Tooltip( "Set this to use a completely custom preset (with UseCustomPreset mode)" )]
  public CameraPreset customPreset = new CameraPreset();

  /// <summary>
  /// The camera is found on first use and cached. If no camera exists yet, the search repeats on
  /// each call.
  /// </summary>
  FollowCamera GetFollowCamera() {
    if ( followCamera == null ) {
      followCamera = FindObjectOfType<FollowCamera>();
    }

    return followCamera;
  }

  void OnTriggerEnter( Collider in_other ) {
    if ( string.IsNullOrEmpty( progressionMarkerNeeded ) == false ) {
      if ( GameManager.Instance.IsProgressionDone( progressionMarkerNeeded, true ) == false ) {
        return;
      }
    }

    if ( in_other.tag == "Player" && GetFollowCamera() != null ) {
      if ( cameraVolumeType == CameraVolumeMode.SetZoneDefault ) {
        followCamera.SetDefaultPreset( zoneDefaultPreset );
      } else {
        followCamera.SetCameraPreset( customPreset );
      }
    }
  }

  void OnTriggerExit( Collider in_other ) {
    if ( string.IsNullOrEmpty( progressionMarkerNeeded ) == false ) {
      if ( GameManager.Instance.IsProgressionDone( progressionMarkerNeeded, true ) == false ) {
        return;
      }
    }

    if ( in_other.tag == "Player" && GetFollowCamera() != null ) {
      // The camera reverts only if it still uses this volume's custom preset, so a preset set by a
      // volume entered later is left alone.
      if ( cameraVolumeType != CameraVolumeMode.SetZoneDefault && followCamera.currentPreset == customPreset ) {
        followCamera.RevertToDefaultPreset();
      }
    }
  }
}
