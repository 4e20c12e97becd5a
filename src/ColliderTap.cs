/*
 * Turns a short press and release on this collider into an OnColliderTap message to target. The
 * tap is ignored if held too long or while a menu panel or popup is open.
 */
using UnityEngine;

public class ColliderTap : MonoBehaviour {

  public GameObject target;
  float mouseDownTime;

  void OnPressedClickTouch() {
    mouseDownTime = Time.time;
  }

  void OnReleasedClickTouch() {
    if ( Time.time - mouseDownTime < GameManager.Instance.colliderMaxTapTime && MainMenuManager.instance.currentPopupPanel == null && MainMenuManager.instance.currentPanel == null ) {
      target.SendMessage( "OnColliderTap", SendMessageOptions.DontRequireReceiver );
    }
  }
}
