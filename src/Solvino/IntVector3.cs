/*
 * Integer 3D coordinate compared field by field; Equals checks the type before casting, so null or
 * any other type gives false instead of a cast error.
 */
namespace Solvino
{
	/// <summary>
	/// A triple of integer coordinates, compared by value.
	/// </summary>
	public struct IntVector3
	{
		public int x;
		public int y;
		public int z;
		
		public IntVector3(int in_x, int in_y, int in_z)
		{
			x = in_x;
			y = in_y;
			z = in_z;
		}
		
		public static bool operator ==(IntVector3 in_a, IntVector3 in_b)
		{
			return in_a.x == in_b.x && in_a.y == in_b.y && in_a.z == in_b.z;
		}
		
		public static bool operator !=(IntVector3 in_a, IntVector3 in_b)
		{
			return !(in_a == in_b);
		}
		
		public override bool Equals(object in_other)
		{
			return in_other is IntVector3 && this == (IntVector3)in_other;
		}
		
		public override int GetHashCode()
		{
			// Example: (1, 2, 3) hashes to 1 + 2000 + 3000000 = 3002001.
			return x + 1000 * y + 1000 * 1000 * z;
		}
	}
}
