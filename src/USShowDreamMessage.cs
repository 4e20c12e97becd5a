/*
 * A sequencer event that shows a large full-screen text on the game panel and holds the sequence
 * while the panel fades. Firing sets the text and starts a coroutine that pauses the sequence and
 * polls every frame until the panel's fade and text transition have finished. For empty text,
 * playback resumes at once. Otherwise a full-screen click is enabled, and OnScreenClicked removes
 * that click and resumes the sequence.
 */
using UnityEngine;
using System.Collections;
using JaltaVan;

[USequencerEvent("Privodor/Show Dream Message")]
[USequencerFriendlyName("Show Dream Message")]
[USequencerEventHideDuration]
public class USShowDreamMessage : USEventBase
{
    public string text;

    public override void FireEvent()
    {
        if (!Application.isPlaying)
            return;

        MainMenuManager.instance.GetPanel<GamePanel>().SetLargeScreenText(text);

        StartCoroutine(WaitForMessageChange(text));
    }

    IEnumerator WaitForMessageChange(string in_newText)
    {
        Sequence.Pause();

        while (MainMenuManager.instance.GetPanel<GamePanel>().waitingForFade ||
            MainMenuManager.instance.GetPanel<GamePanel>().inTextTransition)
        {
            yield return null;
        }

        // Empty text needs no acknowledgement, so no click is registered.
        if (string.IsNullOrEmpty(in_newText))
        {
            Sequence.Play();
        }
        else
        {
            MainMenuManager.instance.GetPanel<GamePanel>().ActivateFullscreenClick(true, OnScreenClicked);
        }
    }

    public void OnScreenClicked()
    {
        // Unregisters this handler so later clicks don't resume the sequence again.
        MainMenuManager.instance.GetPanel<GamePanel>().ActivateFullscreenClick(false, OnScreenClicked);

        Sequence.Play();
    }

    public override void ProcessEvent(float deltaTime)
    {
    }
}
