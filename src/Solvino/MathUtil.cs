using UnityEngine;

namespace Solvino
{
	/// <summary>
	/// Small math helpers. ZeroY is also an extension method of Vector3.
	/// </summary>
	public static class MathUtil
	{
		/// <summary>
		/// The vector flattened onto the ground plane.
		/// </summary>
		public static Vector3 ZeroY(this Vector3 in_v)
		{
			return new Vector3(in_v.x, 0f, in_v.z);
		}
		
		/// <summary>
		/// Moves in_current toward in_target by at most in_maxDelta, without passing it.
		/// </summary>
		public static float Approach(float in_current, float in_target, float in_maxDelta)
		{
			return Mathf.MoveTowards(in_current, in_target, in_maxDelta);
		}
		
		/// <summary>
		/// Maps in_value linearly from [in_fromMin, in_fromMax] to [in_toMin, in_toMax], without
		/// clamping, so values outside the range extrapolate. An empty source range gives in_toMax
		/// when in_value has reached it and in_toMin otherwise.
		/// </summary>
		public static float MapRange(float in_fromMin, float in_fromMax, float in_toMin, float in_toMax, float in_value)
		{
			if(in_fromMin == in_fromMax)
			{
				return in_value >= in_fromMax ? in_toMax : in_toMin;
			}
			return in_toMin + (in_value - in_fromMin) * (in_toMax - in_toMin) / (in_fromMax - in_fromMin);
		}
	}
}
