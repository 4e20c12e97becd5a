// Stand-in for UnityEngine.LayerMask (engine replacement; fixed layer table of the game's project settings).
namespace UnityEngine
{
	public struct LayerMask
	{
		int m_Mask;

		static readonly string[] names = new string[32];

		static LayerMask()
		{
			names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water";
			names[5] = "UI"; names[8] = "Player"; names[9] = "Villagers"; names[10] = "WorldOnTop";
		}

		public static implicit operator int(LayerMask mask) => mask.m_Mask;
		public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

		/// <summary>Layer index for a name, or -1 when no layer has that name.</summary>
		public static int NameToLayer(string layerName) => layerName == null ? -1 : System.Array.IndexOf(names, layerName);
	}
}
