/*
 * A sequencer event that, when fired during play, shows the objective text for the given key on
 * the game panel, or hides the objective when showObjective is false. It does nothing per frame.
 */
using UnityEngine;
using JaltaVan;

[USequencerEvent("Privodor/Change Current Objective")]
[USequencerFriendlyName("Change Current Objective")]
[USequencerEventHideDuration]
public class USSetCurrentObjective : USEventBase
{
    public string objectiveTextKey;
    public bool showObjective = true;

    public override void FireEvent()
    {
        if (!Application.isPlaying) 
            return;
        
        if (showObjective)
        {
            MainMenuManager.instance.GetPanel<GamePanel>().ShowObjectiveText(objectiveTextKey);
        }
        else
            MainMenuManager.instance.GetPanel<GamePanel>().HideObjective();
    }
    public override void ProcessEvent(float runningTime)
    {
        
    }
}
