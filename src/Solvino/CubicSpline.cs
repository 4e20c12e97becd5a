using UnityEngine;
using System.Collections.Generic;

namespace Solvino
{
	/// <summary>
	/// A cubic Hermite curve through its points, in order, leaving each with its tangent. The
	/// curve value runs from 0 at the first point to points.Count - 1 at the last, point i being
	/// at value i.
	/// </summary>
	[System.Serializable]
	public class CubicSpline
	{
		public List<CubicSplinePoint> points = new List<CubicSplinePoint>();
		
		/// <summary>
		/// Setup hook for subclasses; the base needs none.
		/// </summary>
		public virtual void Initialize()
		{
		}
		
		/// <summary>
		/// The position at in_value, clamped to the ends of the curve.
		/// </summary>
		public Vector3 EvaluateForValue(float in_value)
		{
			if(points.Count == 0)
			{
				return Vector3.zero;
			}
			if(points.Count == 1)
			{
				return points[0].pos;
			}
			
			float value = Mathf.Clamp(in_value, 0f, points.Count - 1);
			int index = System.Math.Min((int)value, points.Count - 2);
			float t = value - index;
			float t2 = t * t;
			float t3 = t2 * t;
			
			CubicSplinePoint a = points[index];
			CubicSplinePoint b = points[index + 1];
			return (2f * t3 - 3f * t2 + 1f) * a.pos + (t3 - 2f * t2 + t) * a.tangent
				+ (3f * t2 - 2f * t3) * b.pos + (t3 - t2) * b.tangent;
		}
		
		/// <summary>
		/// Samples the curve in_density times per segment, from the first point to the last. Each
		/// sample holds its value and the chord length summed from the start, so both ascend.
		/// </summary>
		public void SampleSpline(out List<SplineSample> out_samples, int in_density)
		{
			out_samples = new List<SplineSample>();
			if(points.Count == 0)
			{
				return;
			}
			
			int count = (points.Count - 1) * System.Math.Max(in_density, 1);
			float length = 0f;
			Vector3 lastPoint = EvaluateForValue(0f);
			out_samples.Add(new SplineSample(0f, 0f));
			
			for(int i = 1; i <= count; ++i)
			{
				float value = (points.Count - 1) * (float)i / count;
				Vector3 point = EvaluateForValue(value);
				length += Vector3.Distance(lastPoint, point);
				out_samples.Add(new SplineSample(value, length));
				lastPoint = point;
			}
		}
	}
}
