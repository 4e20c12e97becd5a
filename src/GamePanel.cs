/*
 * Drives the in-game HUD: while the main scene is loaded, Update reads GameManager counts every
 * frame, slides the waste and followers counters in or out, and relabels the waste type when the
 * allowed carryable changes. Objective and large-screen text are swapped by coroutines that fade
 * the old content out before showing the new key. A screen blocker fades in or out, and a shared
 * waitingForFade flag gates both the blocker's deactivation and the large-text transitions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GamePanel : BasePanel
{

	[HideInInspector]
	public string currentObjective = string.Empty;

	public UILabel newResearchLabel;
	public GameObject fullscreenInputHandler;

	public TweenPosition wasteTweenParent;
	public TweenPosition followersTweenParent;
	public TweenPosition objectiveTweenParent;
	public TweenPosition upDownTweenParent;

	public UILabel wasteTypeLabel;
	public UILabel objectiveLabel;

	public UILabel largeScreenMessage;
	public UISprite screenBlocker;

	public delegate void OnFullscreenClick();

	/// <summary>
	/// These flags record the last requested state, so Update, which runs every frame, starts each
	/// slide tween only once per show or hide instead of restarting it.
	/// </summary>
	bool wasteShown = false;
	bool followersShown = false;
	bool objectiveShown = false;

	CarryableType currentDisplayedCarryable;

	/// <summary>
	/// Shared by the screen blocker and the large-text fades and cleared only through
	/// OnBlockerFadeDone or OnLargeScreenFadeDone, so a pending blocker fade also holds back a
	/// large-text change.
	/// </summary>
	[HideInInspector]
	public bool waitingForFade = false;

	public bool inTextTransition = false;

	public List<GameObject> stuffToHideForResearch = new List<GameObject>();

	public GameObject optionsButton;
	public event OnFullscreenClick onFullscreenClick;

	// Use this for initialization
	protected override void Start()
	{
		base.Start();

		// Disable autoResize on all
		optionsButton.GetComponent<UIWidget>().autoResizeBoxCollider	=	false;
		// Set to 200x200
		optionsButton.GetComponent<BoxCollider>().size					=	new Vector3(200f, 200f, 0f);

		//disable transitions
		screenBlocker.alpha = 0f;
		screenBlocker.GetComponent<TweenAlpha>().enabled = false;
		screenBlocker.gameObject.SetActive(false);

		largeScreenMessage.alpha = 0f;
		largeScreenMessage.GetComponent<TweenAlpha>().enabled = false;

		currentDisplayedCarryable = CarryableType.Potato;
		UILocalize locComp = wasteTypeLabel.GetComponent<UILocalize>();
		locComp.key = "UI_Potatoes";
		locComp.value = Localization.Get(locComp.key);
	}

	private void UpdateWasteType()
	{
		currentDisplayedCarryable = GameManager.Instance.currentAllowedCarryable;

		// Any carryable other than Potato is shown with the peels key.
		string key = currentDisplayedCarryable == CarryableType.Potato ? "UI_Potatoes" : "UI_Peels";
		UILocalize locComp = wasteTypeLabel.GetComponent<UILocalize>();
		locComp.key = key;
		locComp.value = Localization.Get(locComp.key);
	}

	void ShowWasteCounter()
	{
		wasteTweenParent.enabled = true;

		if (wasteShown == false)
		{
			wasteTweenParent.PlayForward();
		}

		wasteShown = true;
	}
	
	void HideWasteCounter()
	{
		if (wasteShown == true)
		{
			wasteTweenParent.PlayReverse();
		}

		wasteShown = false;
	}

	void ShowFollowersCounter()
	{
		followersTweenParent.enabled = true;
		upDownTweenParent.enabled = true;

		if (followersShown == false)
		{
			followersTweenParent.PlayForward();
			upDownTweenParent.PlayForward();
		}

		followersShown = true;
	}

	void HideFollowersCounter()
	{
		if (followersShown == true)
		{
			followersTweenParent.PlayReverse();

			upDownTweenParent.PlayReverse();
		}

		followersShown = false;
	}

	public void HideStuffForResearch(bool in_hide)
	{
		// Objects go inactive when in_hide is true; ResearchPanel passes true on activate and
		// false on deactivate.
		foreach (GameObject go in stuffToHideForResearch)
		{
			go.SetActive(!in_hide);
		}
	}

	public void ShowObjectiveText(string in_objectiveTextKey)
	{
		currentObjective = in_objectiveTextKey;

		StartCoroutine(SwapObjective(in_objectiveTextKey));
	}

	public void HideObjective()
	{
		if (objectiveShown == true)
		{
			objectiveTweenParent.PlayReverse();
		}

		objectiveShown = false;
		currentObjective = string.Empty;
	}

	IEnumerator SwapObjective(string in_newObjectiveTextKey)
	{ 
		if (objectiveShown == true)
		{
			objectiveTweenParent.PlayReverse();
		}

		// Waits until the slide has rewound to factor 0; if nothing was shown and the factor is
		// already 0, the swap proceeds at once.
		while (objectiveTweenParent.tweenFactor > 0f)
		{
			yield return null;
		}

		UILocalize locComp = objectiveLabel.GetComponent<UILocalize>();
		locComp.key = in_newObjectiveTextKey;
		locComp.value = Localization.Get(locComp.key);

		yield return new WaitForSeconds(0.5f);

		objectiveTweenParent.enabled = true;
		objectiveTweenParent.PlayForward();
		objectiveShown = true;
	}

	// Update is called once per frame
	protected override void Update()
	{
		base.Update();

		// Counts come fresh from GameManager each frame, so a count of 0 hides a counter and any
		// positive count shows it.
		if (MainMenuManager.instance.mainSceneLoaded == true)
		{
			if (currentDisplayedCarryable != GameManager.Instance.currentAllowedCarryable)
			{
				UpdateWasteType();
			}

			if (GameManager.Instance.GetBelieversCount() > 0)
			{
				ShowFollowersCounter();
			}
			else
			{
				HideFollowersCounter();
			}

			if (GameManager.Instance.GetAvailableResourceCount(GameManager.Instance.currentAllowedCarryable) > 0)
			{
				ShowWasteCounter();
			}
			else
			{
				HideWasteCounter();
			}
		}
	}

	public void OnOptionsButton()
	{
		MainMenuManager.instance.ShowPanelAsPopup<OptionsPanel>();
	}

	/// <summary>
	/// A null callback only toggles the input object; subscribing the same callback twice makes it
	/// run twice per click, and each deactivation removes one copy.
	/// </summary>
	public void ActivateFullscreenClick(bool in_activate, OnFullscreenClick in_notifyOnClick)
	{
		fullscreenInputHandler.SetActive(in_activate);

		if (in_notifyOnClick != null)
		{
			if (in_activate == true)
			{
				onFullscreenClick += in_notifyOnClick;
			}
			else
			{
				onFullscreenClick -= in_notifyOnClick;
			}
		}
	}

	public void OnFullscreenInputPressed()
	{
		if (onFullscreenClick != null)
		{
			onFullscreenClick();
		}
	}

	public bool IsWaitingForFullscreenClick()
	{
		return fullscreenInputHandler.activeSelf;
	}

	public void FadeInScreenBlocker()
	{
		screenBlocker.alpha = 0.0f;
		screenBlocker.gameObject.SetActive(true);

		TweenAlpha tween = screenBlocker.GetComponent<TweenAlpha>();
		// The first PlayForward sets the tween direction so ResetToBeginning rewinds to that
		// direction's start, and the second then runs the fade from there; FadeOutScreenBlocker
		// uses the same pattern with PlayReverse.
		tween.enabled = true;
		tween.PlayForward();
		tween.ResetToBeginning();
		tween.PlayForward();

		waitingForFade = true;
	}

	public void FadeOutScreenBlocker()
	{
		screenBlocker.alpha = 1.0f;
		screenBlocker.gameObject.SetActive(true);

		TweenAlpha tween = screenBlocker.GetComponent<TweenAlpha>();
		tween.enabled = true;
		tween.PlayReverse();
		tween.ResetToBeginning();
		tween.PlayReverse();

		waitingForFade = true;

		// The blocker stays active until waitingForFade is cleared, then DeactivateBlockerOnDone
		// switches it off.
		StartCoroutine(DeactivateBlockerOnDone());
	}

	IEnumerator DeactivateBlockerOnDone()
	{
		while (waitingForFade == true)
		{
			yield return null;
		}

		screenBlocker.gameObject.SetActive(false);
	}

	public void OnBlockerFadeDone()
	{
		waitingForFade = false;
	}

	public void SetLargeScreenText(string in_newLocKey)
	{
		StartCoroutine(ChangeLargeScreenText(in_newLocKey));
	}

	public void OnLargeScreenFadeDone()
	{
		waitingForFade = false;
	}

	IEnumerator ChangeLargeScreenText(string in_newLocKey)
	{
		inTextTransition = true;

		TweenAlpha tween = largeScreenMessage.GetComponent<TweenAlpha>();
		// At alpha 0 no fade-out runs, but the wait below still blocks while any other fade holds
		// waitingForFade.
		if (largeScreenMessage.alpha > 0.0f)
		{
			tween.enabled = true;
			tween.PlayReverse();
			tween.ResetToBeginning();
			tween.PlayReverse();

			waitingForFade = true;
		}

		while (waitingForFade == true)
		{
			yield return null;
		}

		// A null or empty key leaves the message faded out, so passing one clears the text.
		if (!string.IsNullOrEmpty(in_newLocKey))
		{
			largeScreenMessage.text = Localization.Get(in_newLocKey);

			tween.enabled = true;
			tween.PlayForward();
			tween.ResetToBeginning();
			tween.PlayForward();

			waitingForFade = true;
		}
		
		// Cleared as soon as the fade-in starts, not when it ends; waitingForFade stays true until
		// the fade-done callback.
		inTextTransition = false;
	}

	protected override void OnBackButton()
	{
		// Back returns to the main menu only during play with no options or research panel open;
		// OptionsPanel and ResearchPanel set those flags.
		if (MainMenuManager.instance.inMenus == false && 
			MainMenuManager.instance.optionsOpen == false && 
			MainMenuManager.instance.shopOpen == false)
		{
			MainMenuManager.instance.ShowPanel<MainMenuPanel>();
		}
	}

}
