/*
 * Each LateUpdate, takes how far this object has drifted from the target, snaps itself back, and
 * moves the target by that offset, through its NavMeshAgent when one is set.
 */
using UnityEngine;

public class RootMotionForwarder : MonoBehaviour {
    //Root motion target transform (usually parent).
    public Transform	targetTransform;
    public NavMeshAgent	targetNavAgent;

    private Transform	myTransform;

    private void Awake() {
        myTransform = transform;
    }

    private void LateUpdate() {
        Vector3 deltaPosition = myTransform.position - targetTransform.position;
        // With the parent as target, this reset makes next frame's delta start from zero.
        myTransform.localPosition = Vector3.zero;

        if(targetNavAgent!=null) {
            targetNavAgent.Move (deltaPosition);
        } else {
            targetTransform.position = targetTransform.position + deltaPosition;
        }
    }
}
