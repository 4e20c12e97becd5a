/*
 * A sequencer event that fades the shared dream-sequence material in or out over the event's
 * duration and switches the panel, audio and render layers to match. FireEvent resets time and
 * alpha and applies targetColor. When enabling, it fades out the game panel, shows the fade plane,
 * plays the mentor or final dream audio and moves the listed objects to the WorldOnTop layer;
 * disabling brings back the panel and audio. ProcessEvent maps running time through the matching
 * curve to alpha on each tick. EndEvent then sets the final alpha and, when disabling, hides the
 * plane and restores each object's layer.
 */
using UnityEngine;
using System.Collections.Generic;
using JaltaVan;

[USequencerFriendlyName("Toggle Dream Sequence")]
[USequencerEvent("Privodor/Toggle Dream Sequence")]
public class USToggleDreamSequence : USEventBase
{
    public bool enable = true;
    public List<GameObject> visibleObjects = new List<GameObject>();
    public AnimationCurve fadeInCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    public AnimationCurve fadeOutCurve = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);
    public Color targetColor;
    public bool playMentorDreamSounds = true;
    public bool fadeOutGamePanelOnStart = true;
    public bool fadeInGamePanelOnEnd = true;
    public bool playFinalDreamSounds = false;

    float currentAlpha = 0f;
    float currentTime = 0f;

    void Awake()
    {
        // A negative duration becomes one second, so ProcessEvent clamps time to a positive span
        // and divides by a positive value.
        if (Duration < 0f)
            Duration = 1f;
    }

    void UpdateColor()
    {
        // Only alpha changes here; the RGB values come from the targetColor written at fire time.
        Color currentColor = GameManager.Instance.dreamSequenceMaterialInstance.color;
        currentColor.a = currentAlpha;
        GameManager.Instance.dreamSequenceMaterialInstance.color = currentColor;
    }
    
    public override void FireEvent()
    {
        if (!Application.isPlaying)
            return;

        currentTime = 0;
        // Alpha starts at the opposite end of the fade: 0 when enabling, 1 when disabling.
        currentAlpha = enable ? 0f : 1f;
        // targetColor's own alpha is overwritten by UpdateColor at the end of this method.
        GameManager.Instance.dreamSequenceMaterialInstance.color = targetColor;
        
        if (enable)
        {
            if (fadeOutGamePanelOnStart)
            {
                MainMenuManager.instance.GetPanel<GamePanel>().FadePanel(false);
            }

            GameManager.Instance.dreamSequenceFadeOutPlane.SetActive(true);

            if (playMentorDreamSounds)
            {
                // Music fades to silence over two seconds, and the mentor loop bus is set to full
                // volume.
                MasterAudio.FadePlaylistToVolume(0, 2.0f);

                MasterAudio.SetBusVolumeByName("Mentor_Loop", 1.0f);
                
                MasterAudio.PlaySound("Mentor_Dream_In");
                MasterAudio.PlaySound("Mentor_Dream_July_13");

                FadeOutCurrentAmbience();
            }
            else if (playFinalDreamSounds)
            {
                // The final dream only lowers music to 0.3 volume instead of muting it.
                MasterAudio.FadePlaylistToVolume(0.3f, 2.0f);
            }

            // EndEvent later picks each object's restored layer from its components.
            for (int i = 0; i < visibleObjects.Count; i++)
                Solvino.Util.SetLayerRecursively(visibleObjects[i], LayerMask.NameToLayer("WorldOnTop"));
        }
        else
        {
            if (fadeInGamePanelOnEnd)
            {
                MainMenuManager.instance.GetPanel<GamePanel>().FadePanel(true);
            }

            if (playMentorDreamSounds)
            {
                MasterAudio.PlaySound("Mentor_Dream_Out");
                MasterAudio.FadeBusToVolume("Mentor_Loop", 0, 2.0f);
                MasterAudio.FadePlaylistToVolume(1, 2.0f);

                FadeInCurrentAmbience();
            }
            else if (playFinalDreamSounds)
            {
                MasterAudio.FadePlaylistToVolume(1, 2.0f);

                // Disabling with final dream sounds restores the music but fades the ambience out.
                FadeOutCurrentAmbience();
            }

        }
        
        UpdateColor();
    }

    void FadeOutCurrentAmbience()
    {
        // Only the bus for the ambience that is active fades; the other bus is left as it is.
        if (GameManager.Instance.IsVillageAmbianceActive())
        {
            MasterAudio.FadeBusToVolume("Village_Amb_Bus", 0f, 2.0f);
        }
        else
        {
            MasterAudio.FadeBusToVolume("Coast_Amb_Bus", 0f, 2.0f);
        }
    }

    void FadeInCurrentAmbience()
    {
        if (GameManager.Instance.IsVillageAmbianceActive())
        {
            MasterAudio.PlaySound("Birds_Loop");
            MasterAudio.PlaySound("Amb_Short_loop");
            MasterAudio.FadeBusToVolume("Village_Amb_Bus", 1, 2.0f);
        }
        else
        {
            MasterAudio.PlaySound("Birds_Loop");
            MasterAudio.PlaySound("Amb_Short_loop");
            MasterAudio.FadeBusToVolume("Coast_Amb_Bus", 1, 2.0f);
        }
    }
    
    public override void ProcessEvent(float runningTime)
    {
        if (!Application.isPlaying) 
            return;

        // The clamp keeps the curve input in 0..1. For example, Duration 2 and runningTime 0.5
        // give 0.25, which the default EaseInOut fade-in curve maps to about 0.16.
        currentTime = Mathf.Clamp(runningTime, 0, Duration);

        if (enable)
        {
            currentAlpha = fadeInCurve.Evaluate(currentTime / Duration);
        }
        else
        {
            currentAlpha = fadeOutCurve.Evaluate(currentTime / Duration);
        }
        UpdateColor();
    }

    public override void EndEvent()
    {
        if (!Application.isPlaying) 
            return;

        // Sets the end value directly in case the last tick stopped short of the curve's end.
        currentAlpha = enable ? 1f : 0f;
        UpdateColor();

        if (!enable)
        {
            GameManager.Instance.dreamSequenceFadeOutPlane.SetActive(false);
            for (int i = 0; i < visibleObjects.Count; i++)
            {
                // The layer is restored by type: an Innovator goes to Player, a Villager to
                // Villagers and anything else to Default, whatever layer it had before the fade.
                if (visibleObjects[i].GetComponent<Innovator>() != null)
                    Solvino.Util.SetLayerRecursively(visibleObjects[i], LayerMask.NameToLayer("Player"));
                else if (visibleObjects[i].GetComponent<Villager>() != null)
                    Solvino.Util.SetLayerRecursively(visibleObjects[i], LayerMask.NameToLayer("Villagers"));
                else
                    Solvino.Util.SetLayerRecursively(visibleObjects[i], LayerMask.NameToLayer("Default"));
            }
        }
    }
}
