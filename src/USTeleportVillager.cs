/*
 * A sequencer event that, when fired during play, teleports the innovator or a villager to the
 * destination transform. A non-empty villager name takes precedence over the villager reference,
 * and the villager found by that name is written back into the villager field.
 */
using UnityEngine;
using JaltaVan;

[USequencerEvent("Privodor/Teleport Villager")]
[USequencerFriendlyName("Teleport Villager")]
[USequencerEventHideDuration]
public class USTeleportVillager : USEventBase
{
    public bool useInnovator;
    public Villager villager;
    public string villagerName;
    public Transform destination;

    public override void FireEvent()
    {
        if (!Application.isPlaying) 
            return;

        if (useInnovator)
            GameManager.Instance.innovator.Teleport(destination);
        else
        {
            if (!string.IsNullOrEmpty(villagerName))
            {
                villager = GameManager.Instance.GetVillagerByName(villagerName);
                villager.Teleport(destination);
            }
            else
                villager.Teleport(destination);
        }
    }
    
    public override void ProcessEvent(float deltaTime)
    {
        
    }
}
