/*
 * Equality comparers for integer vectors, and a plane helper that intersects several rays from one
 * start point, caching the part of the line-plane formula that does not depend on direction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



namespace Solvino {
public class IntVector2Comparer : IEqualityComparer<IntVector2> {
	public static IntVector2Comparer instance = new IntVector2Comparer();

	public bool Equals(IntVector2 in_a, IntVector2 in_b) {
		return in_a == in_b;
	}
	public int GetHashCode(IntVector2 in_a) {
		// For example, (3, 2) hashes to 2003; hashes are distinct only while x stays within
		// 0..999, and Equals settles any collision.
		return in_a.x + 1000*in_a.y;
	}
}
public class IntVector3Comparer : IEqualityComparer<IntVector3> {
	public static IntVector3Comparer instance = new IntVector3Comparer();

	public bool Equals(IntVector3 in_a, IntVector3 in_b) {
		return in_a == in_b;
	}
	public int GetHashCode(IntVector3 in_a) {
		return in_a.x + 1000*in_a.y + 1000*1000*in_a.z;
	}
}

// Fun with plane + lines intersectors. Holds a plane, and allows for multiple line-plane intersections
public struct PlaneMultiLineIntersector {
	private Vector3 planeNormal;
	private Vector3 lineStart;
	private float intersectionNumerator;

	// Initializes the plane + intersector
	public PlaneMultiLineIntersector( Vector3 in_planeOrigin, Vector3 in_planeNormal, Vector3 in_lineStart ) {
		planeNormal = in_planeNormal;
		lineStart = in_lineStart;
		// Caches the numerator of t, dot(origin - start, normal), which is shared by every
		// direction.
		intersectionNumerator = Vector3.Dot( in_planeOrigin - in_lineStart, in_planeNormal );
	}

	// Intersects 
	public Vector3 IntersectInDirection( Vector3 in_lineDir ) {
		// Uses t = numerator / dot(dir, normal); a direction parallel to the plane divides by
		// zero.
		return lineStart + intersectionNumerator * in_lineDir / Vector3.Dot( in_lineDir, planeNormal );
	}
}

}
