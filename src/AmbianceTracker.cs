/*
 * Stores this volume's ambiance on the game manager when an object tagged Player enters its
 * trigger.
 */
using UnityEngine;

public class AmbianceTracker : MonoBehaviour {

  public Ambiances ambiance;

  private void OnTriggerEnter( Collider in_other ) {
    if ( in_other.CompareTag( "Player" ) ) {
      GameManager.Instance.lastAmbianceStarted = ambiance;
    }
  }

}
