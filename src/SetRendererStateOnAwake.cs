/*
 * On Awake, enables or disables every renderer on this object and its active children according to
 * showRenderers.
 */
using UnityEngine;

public class SetRendererStateOnAwake : MonoBehaviour
{
	public bool showRenderers;

	private void Awake()
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		
		if(renderers != null)
		{
			foreach (Renderer renderer in renderers)
			{
				renderer.enabled = showRenderers;
			}
		}
	}
}
