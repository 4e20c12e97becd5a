// The code that no game script calls: mesh simplification, the uniform spline, joystick input mapping, the list and plane helpers.
using System.Collections.Generic;
using Solvino;
using UnityEngine;
using Xunit;

public class UtilityCodeTests : GameTest
{
	/// <summary>A flat 6 x 6 grid of vertices in two submeshes, red for x &lt;= 2 and blue beyond, so the seam lies between x = 2 and 3;
	/// green rises by 10 a step in x and z, within the colour tolerance.</summary>
	static Mesh Grid()
	{
		var vertices = new List<Vector3>();
		var colors = new List<Color32>();
		var normals = new List<Vector3>();
		for (int z = 0; z < 6; z++)
			for (int x = 0; x < 6; x++)
			{
				vertices.Add(new Vector3(x, 0, z));
				colors.Add(x <= 2 ? new Color32(255, (byte)(10 * (x + z)), 0, 255) : new Color32(0, (byte)(10 * (x + z)), 255, 255));
				normals.Add(Vector3.up);
			}
		var near = new List<int>();
		var far = new List<int>();
		for (int z = 0; z < 5; z++)
			for (int x = 0; x < 5; x++)
			{
				int i = z * 6 + x;
				(z < 2 ? near : far).AddRange(new[] { i, i + 6, i + 1, i + 1, i + 6, i + 7 });
			}
		var mesh = new Mesh();
		mesh.vertices = vertices.ToArray();
		mesh.colors32 = colors.ToArray();
		mesh.normals = normals.ToArray();
		mesh.uv = new Vector2[36];
		mesh.subMeshCount = 2;
		mesh.SetTriangles(near.ToArray(), 0);
		mesh.SetTriangles(far.ToArray(), 1);
		return mesh;
	}

	[Fact]
	public void SimplifyingAMeshRemovesVerticesButKeepsBorderSeamSubmeshesAndFacing()
	{
		var info = new MeshAdjacencyInfo(Grid());
		info.SimplifyCollapseEdges(30);
		Mesh result = info.ExportMesh();

		Vector3[] vertices = result.vertices;
		Color32[] colors = result.colors32;
		Assert.InRange(vertices.Length, 28, 35);
		Assert.Equal(2, result.subMeshCount);
		for (int s = 0; s < 2; s++)
		{
			int[] tris = result.GetTriangles(s);
			Assert.NotEmpty(tris);
			for (int t = 0; t < tris.Length; t += 3)
			{
				Vector3 n = Vector3.Cross(vertices[tris[t + 1]] - vertices[tris[t]], vertices[tris[t + 2]] - vertices[tris[t]]);
				Assert.True(n.y > 0.0001f, "a triangle was flipped or flattened");
			}
		}
		// Every border and seam vertex of the grid stands where it was, with its colour.
		for (int z = 0; z < 6; z++)
			for (int x = 0; x < 6; x++)
			{
				if (x != 0 && x != 5 && z != 0 && z != 5 && x != 2 && x != 3) continue;
				int index = System.Array.FindIndex(vertices, v => v == new Vector3(x, 0, z));
				Assert.True(index >= 0, "vertex (" + x + ", " + z + ") moved");
				Assert.Equal(x <= 2 ? 255 : 0, colors[index].r);
				Assert.Equal(10 * (x + z), colors[index].g);
			}
		// A collapse moves the kept vertex; a cost worked out again reads the edge's new length.
		foreach (MeshAdjacencyInfo.EdgeInfo edge in info.edgeData)
		{
			edge.RecalculateCollapseCost();
			Assert.Equal(Vector3.Distance(edge.v0.position, edge.v1.position), edge.length, 4);
		}
	}

	[Fact]
	public void SimplifyingUntilNothingIsLeftToCollapseStopsThereAndCountsWhatItRemoved()
	{
		// In one colour all over, one call takes every collapse it can: a second finds none.
		Mesh mesh = Grid();
		mesh.colors32 = new Color32[36];
		var info = new MeshAdjacencyInfo(mesh);
		info.SimplifyCollapseEdges(0);
		int left = info.ExportMesh().vertices.Length;
		Assert.InRange(left, 20, 30);
		info.SimplifyCollapseEdges(0);
		Assert.Equal(left, info.ExportMesh().vertices.Length);

		// The blue side's inner column stands out in green until the tolerance is raised, and a
		// call that runs out still counts what it removed.
		mesh = Grid();
		Color32[] colors = mesh.colors32;
		for (int i = 4; i < 36; i += 6)
			colors[i].g += 30;
		mesh.colors32 = colors;
		info = new MeshAdjacencyInfo(mesh);
		info.SimplifyCollapseEdges(0);
		left = info.ExportMesh().vertices.Length;
		Assert.InRange(left, 28, 35);
		// With that column let through, one more vertex can go, and only one.
		MeshAdjacencyInfo.perChannelVertexColorTolerance = 50;
		try
		{
			info.SimplifyCollapseEdges(left - 1);
		}
		finally
		{
			MeshAdjacencyInfo.perChannelVertexColorTolerance = 25;
		}
		Assert.Equal(left - 1, info.ExportMesh().vertices.Length);
	}

	[Fact]
	public void UniformSplineMapsLengthAndValueBothWaysAndWalksAtEvenSteps()
	{
		var spline = new UniformCubicSpline();
		spline.points.Add(new CubicSplinePoint { pos = Vector3.zero, tangent = new Vector3(4, 0, 0) });
		spline.points.Add(new CubicSplinePoint { pos = new Vector3(4, 0, 4), tangent = new Vector3(0, 0, 8) });
		spline.points.Add(new CubicSplinePoint { pos = new Vector3(4, 0, 12), tangent = new Vector3(0, 0, 8) });
		Assert.Equal(0f, spline.GetTotalLength());
		spline.Initialize();

		float total = spline.GetTotalLength();
		Assert.InRange(total, 13f, 16f);
		for (float length = 0.5f; length < total; length += 1.5f)
			Assert.Equal(length, spline.GetLengthForValue(spline.GetValueForLength(length)), 2);
		Assert.Equal(2f, spline.GetValueForLength(total + 5f));
		Assert.Equal(0f, spline.GetLengthForValue(-1f));

		Vector3 last = spline.EvaluateForLength(0f);
		Assert.Equal(Vector3.zero, last);
		for (int i = 1; i <= 10; i++)
		{
			Vector3 next = spline.EvaluateForLength(total * i / 10f);
			Assert.Equal(total / 10f, Vector3.Distance(last, next), 1);
			last = next;
		}
		Assert.Equal(new Vector3(4, 0, 12), last);

		// Before the start the first chord is the nearest, and the length runs on below 0.
		float length0, offset;
		spline.GetSplineLengthAndDistanceAt(new Vector3(-2, 0, 0), out length0, out offset);
		Assert.Equal(-2f, length0, 1);
		Assert.InRange(offset, -0.2f, 0.2f);
	}

	[Fact]
	public void JoystickNamesPickTheirLayoutAndSwitchBetweenTouchAndJoystickInput()
	{
		InputUtil input = InputUtil.instance;
		Wait(0.1f);
		Assert.Equal("none", input.GetButtonName(InputUtil.Button.A));
		Assert.False(Util.joystickInput);

		Input.SetJoystickNames("Microsoft X-Box 360 pad");
		Wait(0.1f);
		Assert.True(Util.joystickInput);
		Assert.Equal("X360_XButton", input.GetButtonName(InputUtil.Button.X));
		Assert.Equal("Joy1 Axis 5", input.GetAxisName(InputUtil.Axis.RightStickY));

		Input.SetJoystickNames("Nyko Playpad Pro");
		Wait(0.1f);
		Assert.Equal("X360_YButton", input.GetButtonName(InputUtil.Button.X));

		Input.SetJoystickNames("Unknown pad");
		Wait(0.1f);
		Assert.Equal("none", input.GetAxisName(InputUtil.Axis.LeftStickX));
		Assert.Equal(0f, input.GetAxis(InputUtil.Axis.LeftStickX));

		Input.SetJoystickNames();
		Wait(0.1f);
		Assert.False(Util.joystickInput);
	}

	class Descending : IComparer<int>
	{
		public int Compare(int in_a, int in_b) { return in_b.CompareTo(in_a); }
	}

	[Fact]
	public void SortedInsertKeepsOrderWithAndWithoutAComparer()
	{
		var ascending = new List<int>();
		var descending = new List<int>();
		Assert.Equal(-1, ascending.FindInsertIndexBinarySearch(5));
		foreach (int value in new[] { 5, 1, 9, 5, 3, 12, 0, 7, 7, 2 })
		{
			ascending.AddSorted(value);
			descending.AddSorted(value, new Descending());
		}
		Assert.Equal(new[] { 0, 1, 2, 3, 5, 5, 7, 7, 9, 12 }, ascending);
		Assert.Equal(new[] { 12, 9, 7, 7, 5, 5, 3, 2, 1, 0 }, descending);
		Assert.Equal(-1, ascending.FindInsertIndexBinarySearch(13));
		Assert.Equal(4, ascending.FindInsertIndexBinarySearch(4));
		Assert.Equal(0, descending.FindInsertIndexBinarySearch(20, new Descending()));
	}

	[Fact]
	public void PlaneIntersectorAndIntVectorComparers()
	{
		var intersector = new PlaneMultiLineIntersector(new Vector3(0, 2, 0), Vector3.up, new Vector3(1, 6, 1));
		Assert.Equal(new Vector3(5, 2, 1), intersector.IntersectInDirection(new Vector3(1, -1, 0)));
		Assert.Equal(new Vector3(1, 2, -3), intersector.IntersectInDirection(new Vector3(0, -2, -2)));

		var cells = new HashSet<IntVector2>(IntVector2Comparer.instance) { new IntVector2(1000, 0), new IntVector2(0, 1), new IntVector2(1000, 0) };
		Assert.Equal(2, cells.Count);
		var voxels = new HashSet<IntVector3>(IntVector3Comparer.instance) { new IntVector3(1, 2, 3), new IntVector3(1, 2, 3), new IntVector3(3, 2, 1) };
		Assert.Equal(2, voxels.Count);
	}
}
