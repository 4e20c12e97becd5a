using UnityEngine;

namespace Solvino
{
	/// <summary>
	/// A control point of a CubicSpline: the curve passes through pos with the given tangent.
	/// </summary>
	[System.Serializable]
	public class CubicSplinePoint
	{
		public Vector3 pos;
		public Vector3 tangent;
	}
}
