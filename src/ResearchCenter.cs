/*
 * Shows a tap indicator over this object while the player stands in its trigger and may move, and
 * opens the research panel when tapped under the same conditions. Trigger enter and exit track the
 * player's presence and play sounds, while Update recomputes the indicator's visibility every
 * frame.
 */
using UnityEngine;


public class ResearchCenter : MonoBehaviour
{
	GameObject tapIndicator;
	bool playerInRange;

	[HideInInspector]
	public bool canEnterResearch = true;

	void Start()
	{
		tapIndicator = NGUITools.AddChild(MainMenuManager.instance.speechBubblesParent.gameObject, GameManager.Instance.tapIndicatorPrefab);
		TapIndicator tapIndicatorScript = tapIndicator.GetComponent<TapIndicator>();
		tapIndicatorScript.currentOwner = transform;
		tapIndicator.SetActive(false);
		tapIndicator.transform.localScale = new Vector3(2.0f, 2.0f, 2.0f);
		canEnterResearch = true;
	}

	bool CanEnterResearch()
	{
		// All three must hold: canEnterResearch is set, player movement is allowed, and the player
		// is inside the trigger.
		return canEnterResearch && GameManager.Instance.playerMovement.movementAllowed && playerInRange;
	}

	void Update()
	{
		tapIndicator.SetActive(CanEnterResearch());
	}

	void OnTriggerEnter(Collider in_other)
	{
		if (in_other.tag == "Player")
		{
			playerInRange = true;
			if (GameManager.Instance.playerMovement.movementAllowed)
			{
				GameManager.Instance.followCamera.SetCameraPreset("Monster");

				tapIndicator.SetActive(true);
				MasterAudio.PlaySound("UI_Monster_Circle_Activate");
			}
		}
	}

	void OnTriggerExit(Collider in_other)
	{
		if (in_other.tag == "Player")
		{
			playerInRange = false;
			tapIndicator.SetActive(false);

			if (GameManager.Instance.playerMovement.movementAllowed)
			{
				MasterAudio.PlaySound("UI_Monster_Circle_Deactivate");
			}
		}
	}

	void OnColliderTap()
	{
		if (CanEnterResearch())
		{
			MainMenuManager.instance.ShowPanel<ResearchPanel>();
		}
	}
}
