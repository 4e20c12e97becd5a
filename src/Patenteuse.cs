/*
 * A villager whose tank bone is shown only while animator layer 0 is in the weld or flail-arms
 * state. The tankShown flag means the bone's target scale is written only when that condition
 * changes.
 */
using UnityEngine;

public class Patenteuse : Villager {

    int weldHash;
    int flailHash;
    BoneScale tankBoneScale;
    bool tankShown = false;
    // Use this for initialization
    protected override void Start() {
        base.Start();
        // Full-path hashes, compared against the state's nameHash each frame.
        weldHash = Animator.StringToHash( "Base Layer.PatenteuseWeld" );
        flailHash = Animator.StringToHash( "Base Layer.ChipFlailArms" );
        tankBoneScale = boneScales.Find( p => p.targetBoneName == "tank_" );
    }

    // Update is called once per frame
    public override void Update() {
        base.Update();
        int stateNameHash = animator.GetCurrentAnimatorStateInfo(0).nameHash;
        if(stateNameHash == weldHash || stateNameHash == flailHash)
        {
            if(tankShown == false)
            {
                tankShown = true;
                tankBoneScale.targetScale = Vector3.one;
            }
        }
        else if(tankShown == true) {
            tankShown = false;
            tankBoneScale.targetScale = Vector3.zero;
        }
    }
}
