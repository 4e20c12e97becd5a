/*
 * Drives blend shape 0 of the first SkinnedMeshRenderer under this object. With autoTransition on,
 * it ping-pongs the weight between 0 and 100; otherwise it applies the manually set percentage.
 */
using UnityEngine;

public class BlendShapeCycler : MonoBehaviour
{
	SkinnedMeshRenderer meshRenderer;
	[Range(0.0f, 100.0f)]
	public float currentBlendPercentage = 0.0f;
	public bool autoTransition = true;
	public float transitionDuration = 10.0f;
	bool increasing = true;

	void Start ()
	{
		meshRenderer = GetComponentInChildren<SkinnedMeshRenderer> ();
	}
	
	void Update ()
	{
		if (autoTransition) {
			if (increasing) {
				// The rate makes one full sweep last transitionDuration seconds: at 10 s and 60
				// fps, each frame adds about 0.167.
				currentBlendPercentage += Time.deltaTime * 100.0f / transitionDuration;
				if (currentBlendPercentage >= 100.0f) {
					currentBlendPercentage = 100.0f;
					increasing = false;
				}
			} else {
				currentBlendPercentage -= Time.deltaTime * 100.0f / transitionDuration;
				if (currentBlendPercentage <= 0.0f) {
					currentBlendPercentage = 0.0f;
					increasing = true;
				}
			}
		}

		if (meshRenderer.GetBlendShapeWeight (0) != currentBlendPercentage) {
			meshRenderer.SetBlendShapeWeight (0, currentBlendPercentage);
		}
	}
}
