/*
 * Moves the player character through its NavMeshAgent. It either follows an automatic route set by
 * MoveTo or steers toward the point under the mouse or a single touch, projected on a horizontal
 * plane through the player. Update handles automatic movement first and recovers when the
 * character does not move: it re-requests the path after 2 s stuck, or warps to the nearest
 * navmesh edge after 1 s of a pending path. When a menu or popup is open or movement is
 * disallowed, zero input goes to MovementManagement, which also drives the Speed animation value
 * and a short coasting stop. lastPosition, refreshed every frame, is the reference for stuck
 * checks and measured speed.
 */
using UnityEngine;
using System.Collections;

public class PlayerMovement : MonoBehaviour 
{
	public float turnSmoothing = 15f;
	public float locomotionSpeed = 5.5f;
	public float speedDampTime = 0.5f;
	[HideInInspector]
	public bool movementAllowed = true;
	[HideInInspector]
	public bool doingAutomaticMovement;
	private Vector3 automaticDestination;
	private Vector3 lastPosition = Vector3.zero;
	private Vector3 velocity = Vector3.zero;
	private Plane playerPlane;
	private Animator anim;
	[HideInInspector]
	public HashIDs hash;
	private Rigidbody movingRigidbody;
	[HideInInspector]
	public NavMeshAgent navAgent; 
	private Transform myTransform;
	[HideInInspector]
	public bool startedMoving;
	public float stoppingTime = 0.2f;

	// Value used if navigation is not working
	private float pathBlockedTime = 0;
	/// <summary>
	/// Seconds the path has been pending with no movement; one full second triggers the edge warp.
	/// </summary>
	private float pendingTime;

	/// <summary>
	/// pressing records that input was present on the last call; stopping keeps a 10% coasting move
	/// running for stoppingTime after input ends.
	/// </summary>
	private bool pressing;
	private bool stopping;

	private void Awake () 
	{
		myTransform = transform;
		anim = GetComponentInChildren<Animator>();
		hash = GetComponentInChildren<HashIDs>();
		navAgent = GetComponentInChildren<NavMeshAgent>();
		movingRigidbody = rigidbody;
		lastPosition = myTransform.position;
	}

	/// <summary>
	/// Also applies zero input at once, so the Speed parameter drops to 0 without waiting for
	/// Update.
	/// </summary>
	public void SetMovementAllowed(bool in_movementAllowed)
	{
		movementAllowed = in_movementAllowed;
		MovementManagement(0.0f, 0.0f);
	}

	public void MoveTo(Vector3 in_destination)
	{
		if(!navAgent.enabled)
		{
			navAgent.enabled = true;
		}
		navAgent.SetDestination(in_destination);
		// Seeds the agent's velocity from last frame's displacement, so the route starts at the
		// current speed.
		navAgent.velocity = (myTransform.position - lastPosition) / Time.deltaTime;
		doingAutomaticMovement = true;
		automaticDestination = in_destination;
	}

	public void CancelMoveTo()
	{
		navAgent.Stop();
		navAgent.nextPosition = myTransform.position;
		doingAutomaticMovement = false;
		navAgent.ResetPath();
	}

	private void Update () 
	{
		if(doingAutomaticMovement)
		{
			// Arrival cancels the route; otherwise, if the agent's destination differs from the
			// requested one, it is requested again.
			if (!navAgent.pathPending && navAgent.remainingDistance <= navAgent.stoppingDistance)
			{
				CancelMoveTo();
			}
			else if(navAgent.destination != automaticDestination)
			{
				navAgent.SetDestination(automaticDestination);
			}

			if(!navAgent.pathPending && lastPosition == myTransform.position)
			{
				pathBlockedTime += Time.deltaTime;

				// if we are stuck for two seconds retry path
				if(pathBlockedTime > 2.0f)
				{
					navAgent.Stop();
					navAgent.ResetPath();
					navAgent.SetDestination(automaticDestination);
					Debug.LogWarning("Innovator retrying path because stopped along the way.");
				}
			}
			else
			{
				pathBlockedTime = 0.0f;
			}

			if(navAgent.pathPending && lastPosition == myTransform.position)
			{
				pendingTime += Time.deltaTime;
				if(pendingTime >= 1.0f)
				{
					pendingTime = 0.0f;
					Debug.LogWarning("Teleported player to closest edge");
					NavMeshHit hit = new NavMeshHit();
					if(navAgent.FindClosestEdge(out hit))
					{
						// Warps to the nearest edge, pushed 0.5 units in the flat direction from
						// the player toward that edge. For example, a player at (0,0,0) and an
						// edge at (2,0,0) give (2.5,0,0).
						navAgent.Warp(hit.position + Solvino.MathUtil.ZeroY(hit.position - transform.position).normalized * 0.5f);
						navAgent.Stop();
						navAgent.ResetPath();
						if(doingAutomaticMovement)
						{
							navAgent.SetDestination(automaticDestination);
						}
					}
				}
			}
			else
			{
				pendingTime = 0.0f;
			}
		}
		else if(MainMenuManager.instance.currentPanel != null || !movementAllowed || MainMenuManager.instance.currentPopupPanel != null)
		{
			MovementManagement(0.0f, 0.0f);
		}
		else
		{
			float horizontal = 0.0f;
			float vertical = 0.0f;
			if(Input.GetKey(KeyCode.Mouse0) || Input.touchCount == 1 && Input.GetTouch(0).phase != TouchPhase.Ended)
			{
				// This runs at most once per session, because startedMoving is set just after it.
				if(!startedMoving && !SaveGameManager.HasValidSavegame(SaveGameManager.savegameName))
				{
					GameManager.Instance.followCamera.SetCameraPreset(GameManager.Instance.innovator.cameraPresetOnFirstMove);
					GameManager.Instance.saveGameManager.SaveGame(SaveGameManager.savegameName);
				}
				startedMoving = true;
				// The click is projected onto the player's height, and the direction is scaled to
				// locomotionSpeed. For example, a click due north-east at speed 5.5 gives about
				// (3.89, 3.89).
				playerPlane = new Plane(Vector3.up, myTransform.position);
				Ray cameraRay = Camera.main.ScreenPointToRay(Input.mousePosition);

				float rayLength;

				if(playerPlane.Raycast(cameraRay, out rayLength)) 
				{
					Vector3 pointToLook = cameraRay.GetPoint(rayLength);
					pointToLook = pointToLook - myTransform.position;
					pointToLook = pointToLook.normalized * locomotionSpeed;
					horizontal = pointToLook.x;
					vertical = pointToLook.z;
				}
			}
			MovementManagement(horizontal, vertical);
		}

		if(doingAutomaticMovement)
		{
			Vector3 deltaPosition = myTransform.position - lastPosition;
			// During routes, Speed is the measured units per second instead of the 0 or 1 used for
			// manual input.
			float speed = deltaPosition.magnitude / Time.deltaTime;
			anim.SetFloat(hash.speedFloat, speed);
		}
		lastPosition = myTransform.position;
	}
	
	
	private void MovementManagement (float horizontal, float vertical)
	{
		// Nothing happens while the animator's base layer is in the ChipTake state.
		if(!anim.GetCurrentAnimatorStateInfo(0).IsName("ChipTake"))
		{
			if (horizontal != 0.0f || vertical != 0.0f)
			{
				velocity.x = horizontal;
				velocity.z = vertical;
				navAgent.Move(velocity * Time.deltaTime);
				anim.SetFloat (hash.speedFloat, 1.0f);
				Rotating (velocity);
				pressing = true;
				stopping = false;
				// Any pending end of coasting is cancelled because input has resumed.
				StopCoroutine("StopStopping");
			}
			else
			{
				if(pressing)
				{
					pressing = false;
					stopping = true;
					StartCoroutine("StopStopping");
				}
				
				if(stopping)
				{
					navAgent.Move(velocity * Time.deltaTime * 0.1f);
				}
				
				anim.SetFloat (hash.speedFloat, 0.0f);
			}
		}
	}

	private IEnumerator StopStopping()
	{
		yield return new WaitForSeconds(stoppingTime);
		stopping = false;
	}


	private void Rotating (Vector3 in_direction)
	{
		Quaternion targetRotation = Quaternion.LookRotation (in_direction, Vector3.up);
		// Turns by a fraction of turnSmoothing times deltaTime toward the move direction, starting
		// from the rigidbody's rotation.
		Quaternion newRotation = Quaternion.Lerp (movingRigidbody.rotation, targetRotation, turnSmoothing * Time.deltaTime);
		myTransform.rotation = newRotation;
	}
}
