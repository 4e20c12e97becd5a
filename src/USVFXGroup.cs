/*
 * A sequencer event that starts or stops a named particle group on a character or object. The
 * target is the innovator, then a named villager, then the assigned object, in that priority.
 * FireEvent writes the innovator or villager it resolves into targetGameObject, then calls PlayVFX
 * or StopVFX on the first ParticleGroupHandler found on that object or its children. EndEvent
 * stops the same group again when the event has a positive duration, so a timed event only plays
 * over its span.
 */
using UnityEngine;
using JaltaVan;

[USequencerEvent("Privodor/Toggle VFXGroup")]
[USequencerFriendlyName("Toggle VFXGroup")]
public class USVFXGroup : USEventBase
{
    public enum VFXGroupState
    {
        Activate,
        Deactivate,
    }

    public bool showOnInnovator;
    public string villagerName;
    public GameObject targetGameObject;
    [SelectionFromArrayAttribute("this_GetTargetGameObject", typeof(ParticleGroupHandler), "vfxGroups", "VFXGroupName")]
    public string vfxGroupName;
    public VFXGroupState vfxGroupState;

    /// <summary>
    /// Edit-time lookup that uses scene searches instead of GameManager. It returns the first
    /// villager whose name matches, or null when nothing matches or the game is playing.
    /// </summary>
    public GameObject GetTargetGameObject()
    {
        if (!Application.isPlaying)
        {
            if (showOnInnovator)
            {
                Innovator innovator = FindObjectOfType<Innovator>();
                return innovator.gameObject;
            }
            else if (!string.IsNullOrEmpty(villagerName))
            {
                Villager[] villagers = FindObjectsOfType<Villager>();
                for (int i = 0; i < villagers.Length; i++)
                {
                    if (villagers[i].villagerName == villagerName)
                        return villagers[i].gameObject;
                }
            }
            else if (targetGameObject != null)
            {
                return targetGameObject;
            }
        }

        return null;
    }
    
    public override void FireEvent()
    {
        if (!Application.isPlaying) 
            return;

        if (showOnInnovator)
        {
            targetGameObject = GameManager.Instance.innovator.gameObject;
        }
        else if (!string.IsNullOrEmpty(villagerName))
        {
            targetGameObject = GameManager.Instance.GetVillagerByName(villagerName).gameObject;
        }

        if (targetGameObject != null)
        {
            ParticleGroupHandler vfxGroupHandler = targetGameObject.GetComponentInChildren<ParticleGroupHandler>();
            if (vfxGroupHandler != null)
            {
                if (vfxGroupState == VFXGroupState.Activate)
                {
                    vfxGroupHandler.PlayVFX(vfxGroupName);
                }
                else
                {
                    vfxGroupHandler.StopVFX(vfxGroupName);
                }
            }
        }
    }
    
    public override void ProcessEvent(float runningTime)
    {
    }
    
    public override void EndEvent()
    {
        if (!Application.isPlaying) 
            return;

        // Zero-duration events are left as fired, so an Activate with no duration keeps playing
        // after the event ends.
        if (Duration > 0f && targetGameObject != null)
        {
            ParticleGroupHandler vfxGroupHandler = targetGameObject.GetComponentInChildren<ParticleGroupHandler>();
            if (vfxGroupHandler != null)
            {
                vfxGroupHandler.StopVFX(vfxGroupName);
            }
        }
    }
}
