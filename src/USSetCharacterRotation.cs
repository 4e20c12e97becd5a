/*
 * A sequencer event that turns one character to face a chosen direction when fired during play.
 * The character is picked in priority order: the innovator flag, then the Villager reference, then
 * a villager looked up by name. The direction comes from a copied transform's forward, or from
 * facing back toward the follow camera, or from a target point that the character faces directly
 * or faces halfway between target and camera. The result goes to the character's RotateTo.
 * ProcessEvent is empty, so all the work happens at the moment the event fires.
 */
using UnityEngine;
using JaltaVan;

[USequencerEvent("Privodor/Set Character Rotation")]
[USequencerFriendlyName("Set Character Rotation")]
[USequencerEventHideDuration]
public class USSetCharacterRotation : USEventBase
{
    [Header("ROTATION OPTIONS", order = 0)]
    [Header("Rotation - What to rotate", order = 2)]
    public bool rotateInnovator = false;
    public Villager rotateVillager = null;
    public string rotateVillagerByName;

    [Header("Rotation - Rotation mode")]
    public Transform copyThisTransformRotation = null;
    public bool faceTheCamera = false;
    /// <summary>
    /// Only read when a target point is used and faceTarget is false.
    /// </summary>
    public bool faceBetweenCameraAndTarget = false;

    [Header("Rotation - Towards what?")]
    public Transform targetThisTransform = null;
    public bool targetInnovator = false;
    public string targetThisVillagerByName;
    /// <summary>
    /// Checked before faceBetweenCameraAndTarget, so it wins when both are set.
    /// </summary>
    public bool faceTarget = true;

    public override void FireEvent()
    {
        if (!Application.isPlaying)
            return;

        Character characterToRotate = null;
        Vector3 facingDirection = Vector3.forward;

        if (rotateInnovator)
            characterToRotate = GameManager.Instance.innovator;
        else if (rotateVillager != null)
            characterToRotate = rotateVillager;
        else if (!string.IsNullOrEmpty(rotateVillagerByName))
        {
            characterToRotate = GameManager.Instance.GetVillagerByName(rotateVillagerByName);
        }

        if (characterToRotate == null)
        {
            Debug.LogError("Couldn't find a character to rotate in " + Solvino.Util.GetPath(this));
            return;
        }

        // A copied rotation takes precedence over every other facing option, including the target
        // fields.
        if (copyThisTransformRotation != null)
        {
            facingDirection = copyThisTransformRotation.forward;
        }
        else if (faceTheCamera)
        {
            // Negated camera forward with Y zeroed points from the scene back toward the camera
            // along the ground, so the character turns toward the viewer.
            facingDirection = Solvino.MathUtil.ZeroY(-GameManager.Instance.followCamera.transform.forward);
        }
        else
        {
            Vector3 pointToFace;

            if (targetThisTransform != null)
                pointToFace = targetThisTransform.position;
            else if (targetInnovator)
                pointToFace = GameManager.Instance.innovator.myTransform.position;
            else if(!string.IsNullOrEmpty(targetThisVillagerByName))
            {
                pointToFace = GameManager.Instance.GetVillagerByName(targetThisVillagerByName).myTransform.position;
            }
            else
            {
                Debug.LogError("Couldn't find a target to face in " + Solvino.Util.GetPath(this));
                return;
            }

            if (faceTarget)
                facingDirection = pointToFace - characterToRotate.transform.position;
            else if (faceBetweenCameraAndTarget)
            {
                Vector3 directionToTarget = (pointToFace - characterToRotate.transform.position).normalized;
                Vector3 directionToCamera = (Solvino.MathUtil.ZeroY(-GameManager.Instance.followCamera.transform.forward)).normalized;

                // Averaging two unit vectors gives their bisector; for example, a target along +X
                // and a camera along +Z give (0.5, 0, 0.5), halfway between. Opposite directions
                // cancel to zero.
                facingDirection = (directionToTarget + directionToCamera) * 0.5f;
            }
            else
            {
                Debug.LogError("No facing option chosen. Choose FaceTarget or FaceBetweenCameraAndTarget in " + Solvino.Util.GetPath(this));
                return;
            }
        }

        characterToRotate.RotateTo(facingDirection);
    }
    public override void ProcessEvent(float deltaTime)
    {
    }
}
