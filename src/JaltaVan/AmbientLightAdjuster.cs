/*
 * Copies ambientLightColor into the scene's ambient light every frame, in edit mode as well.
 */
using UnityEngine;

namespace JaltaVan
{
	[ExecuteInEditMode]
	public class AmbientLightAdjuster : MonoBehaviour {
		public Color ambientLightColor = Color.red;

		void Update()
		{
			RenderSettings.ambientLight = ambientLightColor;
		}
	}
}
