using System.Collections.Generic;

namespace Solvino
{
	/// <summary>
	/// One point of a sampled spline: the curve value there and the arc length from the start.
	/// </summary>
	public class SplineSample
	{
		public float value;
		public float length;
		
		public SplineSample(float in_value, float in_length)
		{
			value = in_value;
			length = in_length;
		}
		
		/// <summary>
		/// Orders samples by arc length.
		/// </summary>
		public class LengthComparer : IComparer<SplineSample>
		{
			public static LengthComparer instance = new LengthComparer();
			
			public int Compare(SplineSample in_a, SplineSample in_b)
			{
				return in_a.length.CompareTo(in_b.length);
			}
		}
		
		/// <summary>
		/// Orders samples by curve value.
		/// </summary>
		public class ValueComparer : IComparer<SplineSample>
		{
			public static ValueComparer instance = new ValueComparer();
			
			public int Compare(SplineSample in_a, SplineSample in_b)
			{
				return in_a.value.CompareTo(in_b.value);
			}
		}
	}
}
