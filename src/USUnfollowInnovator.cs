/*
 * A sequencer event that, when fired during play, makes one villager stop following the innovator.
 * A non-empty villager name is looked up and takes precedence over the villager reference.
 */
using UnityEngine;
using JaltaVan;

[USequencerEvent("Privodor/Unfollow Innovator")]
[USequencerFriendlyName("Unfollow Innovator")]
[USequencerEventHideDuration]
public class USUnfollowInnovator : USEventBase
{
    public string villagerName;
    public Villager villager;

    public override void FireEvent()
    {
        if (!Application.isPlaying) 
            return;

        if (!string.IsNullOrEmpty(villagerName))
        {
            GameManager.Instance.GetVillagerByName(villagerName).UnfollowInnovator();
        }
        else
        {
            villager.UnfollowInnovator();
        }
    }
    
    public override void ProcessEvent(float deltaTime)
    {
        
    }
}
