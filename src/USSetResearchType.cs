/*
 * A sequencer event that, when fired during play, sets the game manager's current research type to
 * the chosen value. It does nothing per frame.
 */
using UnityEngine;
using JaltaVan;

[USequencerEvent("Privodor/Set Research Type")]
[USequencerFriendlyName("Set Research Type")]
[USequencerEventHideDuration]
public class USSetResearchType : USEventBase
{
    public Research.ResearchType researchType;

    public override void FireEvent()
    {
        if (!Application.isPlaying)
            return;

        GameManager.Instance.currentResearchType = researchType;
    }
    public override void ProcessEvent(float deltaTime)
    {
    }
}
