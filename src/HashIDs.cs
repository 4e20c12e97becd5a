/*
 * Holds Animator hash IDs computed once in Awake for the locomotion state and the Speed parameter,
 * which PlayerMovement reads through its hash field.
 */
using UnityEngine;

public class HashIDs : MonoBehaviour 
{
	public int locomotionState;
	public int dyingState;
	public int shoutState;
	public int speedFloat;
	public int shotFloat;
	public int aimWeightFloat;
	public int angularSpeedFloat;
	public int deadBool;
	public int pretendToDieBool;
	public int sneakingBool;
	public int shoutingBool;
	public int playerInSightBool;
	public int openBool;


	private void Awake ()
	{
		locomotionState = Animator.StringToHash("Base Layer.Locomotion");
		speedFloat = Animator.StringToHash("Speed");
	}
}
