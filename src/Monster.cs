/*
 * A villager whose animator Fatness value follows its blend shape cycler every frame. Save appends
 * the blend percentage and a fallen flag after the base data, and Load reads them back in that
 * order.
 */
using UnityEngine;
using System.Text;
using System.IO;

public class Monster : Villager
{
    BlendShapeCycler blendShapeCyler;

    protected override void Start() {
        base.Start();
        // Fetched after base.Start and used each Update and in Save and Load.
        blendShapeCyler = GetComponentInChildren<BlendShapeCycler>();
    }

    public override void Update() {
        base.Update();
        anim.SetFloat( "Fatness", blendShapeCyler.currentBlendPercentage );
    }

    public override void Save( StringBuilder in_stringBuilder ) {
        base.Save( in_stringBuilder );
        in_stringBuilder.AppendLine( blendShapeCyler.currentBlendPercentage.ToString() );
        var currentState = animator.GetCurrentAnimatorStateInfo( 0 );
        // Written as 1 if layer 0 is in any of the three fallen states, otherwise 0.
        if( currentState.IsName( "MonsterFall" )
            || currentState.IsName( "MonsterFallenIdleTemp" )
            || currentState.IsName( "MonsterSpeakFallen" ) )
            in_stringBuilder.AppendLine( "1" );
        else
            in_stringBuilder.AppendLine( "0" );
    }

    public override void Load( StringReader in_reader ) {
        base.Load( in_reader );
        blendShapeCyler.currentBlendPercentage = float.Parse( in_reader.ReadLine() );
        if( in_reader.ReadLine() == "1" ) {
            // Restores the fallen pose by firing the fall trigger, not by setting the state
            // directly.
            animator.SetTrigger( "FallDown" );
        }
    }
}
