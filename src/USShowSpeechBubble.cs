/*
 * A sequencer event that shows a speech bubble over a chosen transform and can pause the sequence
 * until the player clicks through one or more prompts. FireEvent picks the target (the innovator,
 * its closest follower, a named villager or the given transform), enables a full-screen click when
 * pausing, and asks the game manager for the bubble. HandleConversationPolish looks up the
 * animation, emotion, particle and sound settings for the current text key and applies only what
 * changed since the previous key. It remembers them so RevertCurrentPolishData can undo them.
 * Clicks step through numbered keys that share a prefix, and stopping, ending or undoing the event
 * destroys the bubble and reverts the polish.
 */
using UnityEngine;
using System.Collections;
using JaltaVan;

[USequencerFriendlyName("Show Speech Bubble")]
[USequencerEvent("Privodor/Show Speech Bubble")]
public class USShowSpeechBubble : USEventBase
{
    public bool showOnInnovator;
    public bool showOnClosestFollower;
    public Transform speechBubbleTransform;
    public string villagerName;
    public string speechText = string.Empty;
    public bool pauseForUserInput;
    public SpeechBubble.SpeechBubbleStyle speechBubbleStyle;

    /// <summary>
    /// Chosen at fire time; the polish and revert steps find the character under it.
    /// </summary>
    Transform targetTransform = null;
    SpeechBubble speechBubble;
    /// <summary>
    /// Stays false until WaitBeforeScreenClick's delay has passed, so clicks that come too early
    /// are ignored.
    /// </summary>
    bool acceptsScreenClicks = false;
    /// <summary>
    /// Polish applied for the key now shown; null when nothing is applied or after a revert.
    /// </summary>
    ConversationPolishData currentPolishData;

    public override void FireEvent()
    {
        if (!Application.isPlaying)
            return;

        // show above the prefab
        targetTransform = null;

        if (showOnInnovator)
        {
            targetTransform = GameManager.Instance.innovator.transform;
        }
        else if (showOnClosestFollower)
        {
            targetTransform = GameManager.Instance.innovator.GetClosestFollower().transform;
        }
        else if (!string.IsNullOrEmpty(villagerName))
        {
            targetTransform = GameManager.Instance.GetVillagerByName(villagerName).transform;
        }
        else
        {
            targetTransform = speechBubbleTransform;
        }

        // The click handler is registered before the pause; OnScreenClicked later unregisters it
        // and resumes.
        if (pauseForUserInput)
        {
            MainMenuManager.instance.GetPanel<GamePanel>().ActivateFullscreenClick(true, OnScreenClicked);
            StartCoroutine(WaitBeforeScreenClick());
            Sequence.Pause();
        }

        // show speech bubble
        speechBubble = GameManager.Instance.ShowSpeechBubbleForTransform(targetTransform, speechText, pauseForUserInput, speechBubbleStyle);

        // A villager target also gets KillSpeechBubble, called after the new bubble is created.
        Villager villager = targetTransform.GetComponent<Villager>();
        if (villager != null)
        {
            villager.KillSpeechBubble();
        }

        // Handle polish: Animations
        HandleConversationPolish(speechText);
    }

    IEnumerator WaitBeforeScreenClick()
    {
        acceptsScreenClicks = false;
        string processedString = Localization.Get(speechText);
        // The delay depends on the localized text length: text of at least charactersForLongPrompt
        // characters gets the long delay, shorter text the short one. For example, with a
        // threshold of 100, a 120-character line waits buttonPromptLongDelay.
        float delay = processedString.Length >= GameManager.Instance.charactersForLongPrompt ? GameManager.Instance.buttonPromptLongDelay : GameManager.Instance.buttonPromptShortDelay;
        yield return new WaitForSeconds(delay);
        acceptsScreenClicks = true;
    }

    void HandleConversationPolish(string in_locKey)
    {
        // A null or empty key, as UndoEvent passes, undoes whatever polish is applied.
        if (string.IsNullOrEmpty(in_locKey))
        {
            RevertCurrentPolishData();
            return;
        }

        ConversationPolishData polishData = null;
        // A key with no entry leaves polishData null, which reverts any earlier polish further
        // down.
        if (GameManager.Instance.conversationPolishDataMap.ContainsKey(in_locKey))
        {
            polishData = GameManager.Instance.conversationPolishDataMap[in_locKey];
        }

        if (polishData != null)
        {
            Character character = targetTransform.GetComponentInChildren<Character>();

            // Animations
            if (currentPolishData == null || polishData.animationTrigger != currentPolishData.animationTrigger)
            {
                // Reset the ReturnToIdle because not all animations have it and the variable will be left to
                // true waiting to be used.
                character.animator.ResetTrigger("ReturnToIdle");

                if (!string.IsNullOrEmpty(polishData.animationTrigger))
                {
                    character.animator.SetTrigger(polishData.animationTrigger);
                }
            }

            // Emotions
            if (string.IsNullOrEmpty(polishData.emotion))
            {
                // Revert to normal
                character.ChangeEmotion("Normal");
            }
            else
            {
                // An empty emotion always resets to Normal; a named emotion is only applied when
                // it changed.
                if (currentPolishData == null || polishData.emotion != currentPolishData.emotion)
                {
                    character.ChangeEmotion(polishData.emotion);
                }
            }

            // FX
            ParticleGroupHandler vfxGroupHandler = character.GetComponentInChildren<ParticleGroupHandler>();
            // The previous group is stopped only when the new key names a different group, so an
            // unchanged group keeps playing.
            if (currentPolishData != null && !string.IsNullOrEmpty(currentPolishData.fxGroup) &&
                currentPolishData.fxGroup != polishData.fxGroup && vfxGroupHandler != null)
            {
                vfxGroupHandler.StopVFX(currentPolishData.fxGroup);
            }

            if (!string.IsNullOrEmpty(polishData.fxGroup))
            {
                if (currentPolishData == null || currentPolishData.fxGroup != polishData.fxGroup)
                {
                    if (vfxGroupHandler != null)
                    {
                        vfxGroupHandler.PlayVFX(polishData.fxGroup);
                    }
                }
            }

            // Sound fx
            if (!string.IsNullOrEmpty(polishData.audio))
            {
                MasterAudio.PlaySound(polishData.audio);
            }

            // Remembered so the next key can compare against it and a revert knows what to undo.
            currentPolishData = polishData;
        }
        else if (currentPolishData != null)
        {
            RevertCurrentPolishData();
        }
    }

    void RevertCurrentPolishData()
    {
        if (currentPolishData != null)
        {
            Character character = targetTransform.GetComponentInChildren<Character>();

            if (!string.IsNullOrEmpty(currentPolishData.animationTrigger))
            {
                // ReturnToIdle is only set when the polish being reverted had played an animation
                // trigger.
                character.animator.SetTrigger("ReturnToIdle");
            }

            if (!string.IsNullOrEmpty(currentPolishData.emotion))
            {
                character.ChangeEmotion("Normal");
            }

            if (!string.IsNullOrEmpty(currentPolishData.fxGroup))
            {
                ParticleGroupHandler vfxGroupHandler = character.GetComponentInChildren<ParticleGroupHandler>();
                if (vfxGroupHandler != null)
                {
                    vfxGroupHandler.StopVFX(currentPolishData.fxGroup);
                }
            }
        }

        // Cleared in every case, so the next HandleConversationPolish treats every setting as
        // changed.
        currentPolishData = null;
        return;
    }

    public void OnScreenClicked()
    {
        if (!acceptsScreenClicks)
            return;

        // In a row of prompts, find the next prompt in the row
        int seperatorIndex = speechText.LastIndexOf('_');
        string number = speechText.Substring(seperatorIndex+1);
        int numberValue = 0;
        if (int.TryParse(number, out numberValue))
        {
            // Keep the prompt "group" prefix
            string newSpeech = speechText.Substring(0, seperatorIndex + 1);

            // Change text using new value
            newSpeech += string.Format("{0:00}", ++numberValue );


            // Check if key exists
            if (Localization.Exists(newSpeech))
            {
                speechText = newSpeech;
                speechBubble.ChangeText(newSpeech);
                HandleConversationPolish(newSpeech);

                StartCoroutine(WaitBeforeScreenClick());
                return;
            }
        }

        // End of the chain: the click is unregistered, the sequence resumes, and StopEvent tears
        // down the bubble and the polish.
        if (pauseForUserInput)
        {
            MainMenuManager.instance.GetPanel<GamePanel>().ActivateFullscreenClick(false, OnScreenClicked);
            Sequence.Play();

            StopEvent();
        }

    }

    public override void ProcessEvent(float deltaTime)
    {
        if (!Application.isPlaying)
            return;

        // Forwards each sequencer tick to the bubble's Update while a bubble exists.
        if (speechBubble != null)
        {
            speechBubble.Update();
        }
    }

    /// <summary>
    /// Stopping and ending both go through UndoEvent, so the bubble is removed however the event
    /// finishes.
    /// </summary>
    public override void StopEvent()
    {
        UndoEvent();
    }

    public override void EndEvent()
    {
        UndoEvent();
    }

    public override void UndoEvent()
    {
        if (!Application.isPlaying)
            return;

        if (speechBubble != null)
        {
            if (Application.isPlaying)
                Destroy(speechBubble.gameObject);
            else
                DestroyImmediate(speechBubble.gameObject);

            speechBubble = null;
        }

        // Null reverts any polish still applied to the target.
        HandleConversationPolish(null);
    }
}
