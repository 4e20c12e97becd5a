/*
 * Integer 2D coordinate compared field by field, with Equals and GetHashCode agreeing with ==, so
 * equal vectors can key the same dictionary or set entry.
 */
namespace Solvino
{
	/// <summary>
	/// A pair of integer coordinates, compared by value.
	/// </summary>
	public struct IntVector2
	{
		public int x;
		public int y;
		
		public IntVector2(int in_x, int in_y)
		{
			x = in_x;
			y = in_y;
		}
		
		public static bool operator ==(IntVector2 in_a, IntVector2 in_b)
		{
			return in_a.x == in_b.x && in_a.y == in_b.y;
		}
		
		public static bool operator !=(IntVector2 in_a, IntVector2 in_b)
		{
			return !(in_a == in_b);
		}
		
		public override bool Equals(object in_other)
		{
			return in_other is IntVector2 && this == (IntVector2)in_other;
		}
		
		public override int GetHashCode()
		{
			// Example: (3, 2) hashes to 3 + 1000 * 2 = 2003.
			return x + 1000 * y;
		}
	}
}
