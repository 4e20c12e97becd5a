/*
 * A tree that withers by moving its first blend shape from 0 to 100 over transitionDuration
 * seconds while its particle system plays. The withered flag is saved as one line after the tree's
 * unique id.
 */
using System.Text;
using UnityEngine;
using System.Collections;

public class PotatoTree : MonoBehaviour {
    SkinnedMeshRenderer meshRenderer;
    [Range( 0f, 100f )]
    float currentBlendPercentage = 0f;
    ParticleSystem deathParticle;
    [HideInInspector]
    public bool withered = false;

    public float transitionDuration = 1f;

    // Use this for initialization
    void Start() {
        meshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
        deathParticle = GetComponentInChildren<ParticleSystem>();
    }

    public void Wither() {
        // Set at once, so a save taken mid-animation already records the tree as withered.
        withered = true;
        StartCoroutine( UpdateWither() );
    }

    IEnumerator UpdateWither() {
        deathParticle.Play();
        while( currentBlendPercentage < 100f ) {
            // Advances 100 / transitionDuration per second. For example, with 1 second at 60
            // frames per second, each step adds about 1.67.
            currentBlendPercentage += Time.deltaTime * 100f / transitionDuration;
            meshRenderer.SetBlendShapeWeight( 0, currentBlendPercentage );
            yield return null;
        }
        // The last step can overshoot, so the weight is pinned to exactly 100.
        meshRenderer.SetBlendShapeWeight( 0, 100f );
    }

    public void Save( StringBuilder in_stringBuilder ) {
        in_stringBuilder.AppendLine( GetComponent<SavegameUniqueId>().stringId );
        in_stringBuilder.AppendLine( withered ? "1" : "0" );
    }

    public void Load( System.IO.StringReader in_reader ) {
        // Reads only the flag line. A withered tree gets full weight at once, with no particles or
        // animation.
        withered = in_reader.ReadLine() == "1";
        if( withered ) {
            currentBlendPercentage = 100f;
            meshRenderer.SetBlendShapeWeight( 0, currentBlendPercentage );
        }
    }
}
