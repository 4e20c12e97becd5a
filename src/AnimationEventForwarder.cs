/*
 * Receives animation events from a character rig and passes them on to particle, audio and
 * game-manager handlers. Start finds the nearest ParticleGroupHandler among the parents once, and
 * the VFX calls do nothing if none is found. PlaySound and PlaySound3D are skipped while the
 * manager's canPlayAnimEventSounds flag is off, and the pickup and playlist events ignore that
 * flag.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class AnimationEventForwarder : MonoBehaviour {

  ParticleGroupHandler particleGroupHandler;
  Transform myTransform;

  // Use this for initialization
  void Start() {
    myTransform = transform;
    particleGroupHandler = Solvino.Util.FindParentWithComponent<ParticleGroupHandler>( myTransform );
  }

  public void PlayVFX( string in_groupName ) {
    if ( particleGroupHandler != null ) {
      particleGroupHandler.PlayVFX( in_groupName );
    }
  }

  public void StopVFX( string in_groupName ) {
    if ( particleGroupHandler != null ) {
      particleGroupHandler.StopVFX( in_groupName );
    }
  }

  public void OnFullMonsterExtension() {
    GameManager.Instance.GetComponentInChildren<BuyItemFromMonster>().OnFullMonsterExtension();
  }

  public void OnMonsterDoorOpen() {
    GameManager.Instance.GetComponentInChildren<BuyItemFromMonster>().OnMonsterDoorOpen();
  }

  public void OnPickup() {
    // The pickup sounds play only when the parent Character reports that something was actually
    // picked up. The second sound starts after a 0.2 second delay.
    if ( GetComponentInParent<Character>().OnPickup() ) {
      if ( GameManager.Instance.currentAllowedCarryable == CarryableType.Potato ) {
        MasterAudio.PlaySound( "Pick_Up_Potato_01" );
        MasterAudio.PlaySound( "Pick_Up_Potato_02", 1.0f, 1.0f, 0.2f );
      } else {
        MasterAudio.PlaySound( "Pick_Up_Potato_01" );
        MasterAudio.PlaySound( "Pick_Up_Potato_02", 1.0f, 1.0f, 0.2f );
      }
    }
  }

  public void PlaySound(string in_soundName) {
    if ( GameManager.Instance.canPlayAnimEventSounds == false ) {
      return;
    }

    MasterAudio.PlaySound( in_soundName );
  }

  public void PlaySound3D( string in_soundName ) {
    if ( GameManager.Instance.canPlayAnimEventSounds == false ) {
      return;
    }

    MasterAudio.PlaySound3DFollowTransform( in_soundName, this.transform );
  }

  public void StartPlaylist(string in_playlistName) {
    MasterAudio.StartPlaylist( in_playlistName );
    // Records the started playlist's name on the game manager.
    GameManager.Instance.currentPlaylist = in_playlistName;
  }

  public void FadeAllPlaylistsToVolume(float in_fadeTime) {
    // Fades every playlist to silence over the given number of seconds.
    MasterAudio.FadeAllPlaylistsToVolume( 0.0f, in_fadeTime );
  }

  public void FadeSoundGroupToVolume(string in_soundgroupName) {
    // Uses a fixed 0.3 second fade to zero volume.
    MasterAudio.FadeSoundGroupToVolume( in_soundgroupName, 0.0f, 0.3f );
  }

}
