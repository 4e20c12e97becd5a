/*
 * Plays a sound that follows targetTransform when the player enters the trigger, and stops the
 * entire named bus when the player leaves.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class AudioTrigger : MonoBehaviour {

  public Transform targetTransform;
  public string soundName;
  public string busName;

  private void OnTriggerEnter( Collider in_other ) {
    if ( in_other.CompareTag( "Player" ) ) {
      MasterAudio.PlaySound3DFollowTransformAndForget( soundName, targetTransform );
    }
  }

  private void OnTriggerExit( Collider in_other ) {
    if ( in_other.CompareTag( "Player" ) ) {
      MasterAudio.StopBus( busName );
    }
  }

}
