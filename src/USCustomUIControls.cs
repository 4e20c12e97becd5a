/*
 * Runs one of six UI commands on the main menu manager's panels when fired in play mode, such as
 * fading the screen blocker or game panel, hiding the menu or opening the credits. By default it
 * then pauses the sequence until the game panel shows no fade and no text transition.
 */
using UnityEngine;
using System.Collections;
using JaltaVan;
using System.Collections.Generic;

[USequencerFriendlyName("Custom UI Controls")]
[USequencerEvent("Privodor/Custom UI Controls")]
[USequencerEventHideDuration]
public class USCustomUIControls : USEventBase 
{
	
	public enum CustomUICommands
	{
		FadeInIntroBlocker,
		HideMainMenu,
		FadeOutIntroBlocker,
		FadeOutGamePanel,
		FadeInGamePanel,
		StartCredits,
	}

	public CustomUICommands command;

	public bool pauseSequenceUntilDone = true;

	public override void FireEvent()
	{
		if (!Application.isPlaying)
		{
			return;
		}


		switch (command)
		{
			case CustomUICommands.FadeInIntroBlocker:
				MainMenuManager.instance.GetPanel<GamePanel>().FadeInScreenBlocker();
				break;
			case CustomUICommands.HideMainMenu:
			MainMenuManager.instance.HidePanel();
				break;
			case CustomUICommands.FadeOutIntroBlocker:
				MainMenuManager.instance.GetPanel<GamePanel>().FadeOutScreenBlocker();
				break;
			case CustomUICommands.FadeOutGamePanel:
				// false fades the panel out over 0.5 seconds; FadeInGamePanel passes true with the
				// same time.
				MainMenuManager.instance.GetPanel<GamePanel>().FadePanel(false, 0.5f);
				break;
			case CustomUICommands.FadeInGamePanel:
				MainMenuManager.instance.GetPanel<GamePanel>().FadePanel(true, 0.5f);
				break;
			case CustomUICommands.StartCredits:
				MainMenuManager.instance.inCredits = true;
				MainMenuManager.instance.ShowPanel<AboutPanelChips>();
			break;
		}


		// The wait watches only the game panel's flags, even for HideMainMenu or StartCredits.
		if (pauseSequenceUntilDone)
		{
			StartCoroutine(PauseUntilDone());
		}


	}

	public override void ProcessEvent(float runningTime)
	{
	}

	IEnumerator PauseUntilDone()
	{
		Sequence.Pause();

		// Checked first in the same call; if neither flag is set at fire time, the sequence
		// resumes immediately.
		while (MainMenuManager.instance.GetPanel<GamePanel>().waitingForFade || MainMenuManager.instance.GetPanel<GamePanel>().inTextTransition)
		{
			yield return null;
		}

		Sequence.Play();
	}
}
