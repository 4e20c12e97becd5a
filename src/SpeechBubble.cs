/*
 * Keeps a localized text bubble floating above an owning transform and facing the follow camera,
 * and hides it once the owner is cleared. An optional button prompt appears after a delay that
 * grows with the text's localized length.
 */
using UnityEngine;
using System.Collections;

public class SpeechBubble : MonoBehaviour 
{
	public enum SpeechBubbleStyle
	{
		Above, 
		Below,
		Numbers
	}

	public GameObject	parentObject;
	public UILabel		label;
	public UILocalize	localize;
	public Transform 	currentOwner;

	public GameObject	buttonPromptParent;

	public float 		orthoSizeMultiplier = 2.0f;

	bool showPrompt = false;

	public void ShowForTransform(Transform in_transform, string in_text, bool in_showPrompt = false)
	{
		currentOwner 			= in_transform;
		localize.key			= in_text;
		parentObject.SetActive(true);
		buttonPromptParent.SetActive(false);

		showPrompt = in_showPrompt;
		// Positions the bubble at once rather than waiting for the next frame.
		Update();

		if (showPrompt == true)
		{
			// Started by name so ChangeText's StopCoroutine by name can cancel it.
			StartCoroutine("DelayedShowPrompt");
		}
	}

	IEnumerator DelayedShowPrompt()
	{
		//based on string, either show with short or long delay
		string processedString = Localization.Get(localize.key);

		if (processedString.Length >= GameManager.Instance.charactersForLongPrompt)
		{
			yield return new WaitForSeconds(GameManager.Instance.buttonPromptLongDelay);
		}
		else
		{
			yield return new WaitForSeconds(GameManager.Instance.buttonPromptShortDelay);
		}

		buttonPromptParent.SetActive(true);
	}

	public void HideForTransform(Transform in_transform)
	{
		// Only the current owner can hide the bubble, so a stale caller cannot close a bubble
		// another transform has taken over.
		if (currentOwner == in_transform)
		{
			parentObject.SetActive(false);
			currentOwner = null;
		}
	}

	public void ChangeText(string in_newText)
	{
		localize.key = in_newText;
		localize.gameObject.SendMessage("OnLocalize");

		buttonPromptParent.SetActive(false);
		StopCoroutine("DelayedShowPrompt");
		
		if (showPrompt == true)
		{
			StartCoroutine("DelayedShowPrompt");
		}
	}
	
	public void Update()
	{
		if (parentObject.activeSelf == true)
		{
			if (currentOwner != null)
			{
				//always update bubble location to follows its owner (only using the root transform right now)
				transform.position = currentOwner.position + (Vector3.up * 2.0f);

				transform.rotation = Quaternion.LookRotation(-GameManager.Instance.followCamera.transform.forward, GameManager.Instance.followCamera.transform.up);

				// Scale follows the orthographic size, e.g. size 5 with multiplier 2 gives scale
				// 10, keeping the bubble's screen size steady under zoom.
				parentObject.transform.localScale = Vector3.one * Camera.main.orthographicSize * orthoSizeMultiplier;
			}
			else
			{
				parentObject.SetActive(false);
			}
		}
	}
}
