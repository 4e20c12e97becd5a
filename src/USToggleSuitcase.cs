/*
 * A sequencer event that, when fired during play, shows or hides the innovator's suitcase
 * according to enable. It does nothing per frame.
 */
using UnityEngine;
using JaltaVan;

[USequencerEvent("Privodor/Toggle Suitcase")]
[USequencerFriendlyName("Toggle Suitcase")]
[USequencerEventHideDuration]
public class USToggleSuitcase : USEventBase
{
    public bool enable = true;
    public override void FireEvent()
    {
        if (!Application.isPlaying) 
            return;

        GameManager.Instance.innovator.ShowSuitcase(enable);
    }
    
    public override void ProcessEvent(float runningTime)
    {
    }
}
