/*
 * A sequencer event that, when fired during play, unlocks the research entry named by monsterItem
 * through the game manager. It does nothing per frame.
 */
using UnityEngine;
using JaltaVan;

[USequencerFriendlyName("Unlock Monster Item")]
[USequencerEvent("Privodor/Unlock Monster Item")]
[USequencerEventHideDuration]
public class USUnlockMonsterItem : USEventBase
{
    [SelectionFromArrayAttribute("", typeof(GameManager), "research", "name")]
    public string monsterItem;

    public override void FireEvent()
    {
        if (!Application.isPlaying) 
            return;

        GameManager.Instance.UnlockResearch(monsterItem);
    }
    
    public override void ProcessEvent(float deltaTime)
    {
    }
}
