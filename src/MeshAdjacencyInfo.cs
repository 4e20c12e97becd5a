using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Solvino;

public class MeshAdjacencyInfo
{
	#region Nested classes
    public class MeshData {
		public Color32[] colors32;

		public Vector3[] vertices;
		public Vector3[] normals;
		public Vector4[] tangents;
		public Vector2[] uv;
		public Vector2[] uv2;

		public List<int[]> subMeshTriangles = new List<int[]>();
		public string name;
		
		internal MeshData(){
		}

		public MeshData(Mesh mesh){
			vertices = mesh.vertices;
			colors32 = mesh.colors32;
			normals = mesh.normals;
			tangents = mesh.tangents;
			uv = mesh.uv;
			uv2 = mesh.uv2;

			for(int subMeshIndex = 0; subMeshIndex < mesh.subMeshCount; subMeshIndex++){
				subMeshTriangles.Add(mesh.GetTriangles(subMeshIndex));
			}

			if(!string.IsNullOrEmpty(mesh.name)) name = mesh.name;
			
			//remove triangles from subMeshTriangles where 2 of the indices are the same

			List<int> badIndexes = new List<int>();

			for(int subMeshIndex = 0; subMeshIndex < mesh.subMeshCount; subMeshIndex++){
				int[] tris = subMeshTriangles[subMeshIndex];

				for(int i = 0; i < tris.Length; i+=3){
					//cache refs
					int a = tris[i];
					int b = tris[i + 1];
					int c = tris[i + 2];

					if(
						a == b ||
						a == c ||
						b == c 
					){
						// The stored value is the start offset of the triangle, which matches the
						// i checked in the rebuild loop.
						badIndexes.Add(i);
					}
				}

				int removedCount = 0;
				if(badIndexes.Count > 0){
					int[] cleanTris = new int[tris.Length - 3 * badIndexes.Count];
					//we gotta build it up manually
					int cleanStart = 0;

					for(int i = 0; i < tris.Length; i += 3){
						//is this among the bad ones?
						if(badIndexes.Exists(x => x == i)){
							//yup, skip it
							removedCount++;
						}else{
							cleanTris[cleanStart] = tris[i];
							cleanTris[cleanStart + 1] = tris[i + 1];
							cleanTris[cleanStart + 2] = tris[i + 2];
							
							//shift index
							cleanStart += 3;
						}
					}

					//save the cleaned triangles
					subMeshTriangles[subMeshIndex] = cleanTris;
				}

				badIndexes.Clear();
			}
		}

		public MeshData(MeshData meshData){
			vertices = meshData.vertices.Clone() as Vector3[];
			
			if(meshData.HasColors()) 	colors32 		= meshData.colors32.Clone() 	as Color32[];
			if(meshData.HasNormals()) 	normals 		= meshData.normals.Clone() 		as Vector3[];
			if(meshData.HasTangents()) 	tangents 		= meshData.tangents.Clone() 	as Vector4[];
			if(meshData.HasUv1()) 		uv 				= meshData.uv.Clone() 			as Vector2[];
			if(meshData.HasUv2()) 		uv2 			= meshData.uv2.Clone() 			as Vector2[];
			
			
			for(int subMeshIndex = 0; subMeshIndex < meshData.subMeshTriangles.Count; subMeshIndex++){
				subMeshTriangles.Add(meshData.subMeshTriangles[subMeshIndex].Clone() as int[]);
			}
			
			if(!string.IsNullOrEmpty(meshData.name)){
				name = meshData.name.Clone() as string;
			}
		}
		
		public bool HasUv2(){	return uv2 != null && uv2.Length > 0;	}
		public bool HasColors(){	return colors32 != null && colors32.Length > 0;	}
		public bool HasNormals(){	return normals != null && normals.Length > 0;	}
		public bool HasTangents(){ return tangents != null && tangents.Length > 0;	}
		public bool HasUv1(){	return uv != null && uv.Length > 0;	}
		
		public Mesh CopyToMesh(ref Mesh mesh)
		{
			// The triangles are cleared first because Unity rejects assigning a smaller vertex
			// array while the old triangles still point past its end.
			mesh.triangles = new int[]{};

			mesh.vertices = vertices.Clone() as Vector3[];

			if(HasColors()) 	mesh.colors32 	= colors32.Clone() 		as Color32[];
			if(HasNormals()) 	mesh.normals 	= normals.Clone() 		as Vector3[];
			if(HasTangents()) 	mesh.tangents 	= tangents.Clone() 		as Vector4[];
			if(HasUv1()) 		mesh.uv 			= uv.Clone() 			as Vector2[];
			if(HasUv2()) 		mesh.uv2 		= uv2.Clone() 			as Vector2[];

			// Setting subMeshCount before SetTriangles is needed so that every submesh index is in
			// range.
			mesh.subMeshCount = subMeshTriangles.Count;

			for(int subMeshIndex = 0; subMeshIndex < subMeshTriangles.Count; subMeshIndex++){
				mesh.SetTriangles(subMeshTriangles[subMeshIndex], subMeshIndex);
			}
			
			if(!string.IsNullOrEmpty(name)){
				mesh.name = name;
			}
			return mesh;
		}

		public Mesh ToMesh(){
			Mesh mesh = new Mesh();

			mesh.vertices = vertices.Clone() 	as Vector3[];
			
			if(HasColors()) 	mesh.colors32 	= colors32.Clone() 		as Color32[];
			if(HasNormals()) 	mesh.normals 	= normals.Clone() 		as Vector3[];
			if(HasTangents()) 	mesh.tangents 	= tangents.Clone() 		as Vector4[];
			if(HasUv1()) 		mesh.uv 			= uv.Clone() 			as Vector2[];
			if(HasUv2()) 		mesh.uv2 		= uv2.Clone() 			as Vector2[];
			
			mesh.subMeshCount = subMeshTriangles.Count;
			
			for(int subMeshIndex = 0; subMeshIndex < subMeshTriangles.Count; subMeshIndex++){
				mesh.SetTriangles(subMeshTriangles[subMeshIndex], subMeshIndex);
			}

			mesh.name = name;
			
			return mesh;
		}
		
	}

	public class VertexInfo
	{
		public bool valid = true;
		public bool immovable;
		public int index = -1;

		public Vector3 position;
		public Color32 color32;
		public Vector3 normal;
		public Vector4 tangent;
		public Vector2 uv, uv2;
		public List<VertexInfo> neighbours = new List<VertexInfo>();
		public List<TriangleInfo> triangles = new List<TriangleInfo>();

		public int originalIndex = -1;
		public Vector3 originalPosition;

		public VertexInfo(){
		}

		public VertexInfo AddNeighbour(VertexInfo neighbour){
			if(neighbours.FindIndex(x => x == neighbour) == -1){
				neighbours.Add(neighbour);
			}
			return this;
		}
		
		public VertexInfo RemoveNeighbour(VertexInfo neighbour){
			int index = neighbours.FindIndex(x => x == neighbour);
			if(index != -1) { neighbours.RemoveAt(index); }
			return this;
		}

		public VertexInfo AddTriangle(TriangleInfo tri){
			if(triangles.FindIndex(x => x == tri) == -1){
				triangles.Add(tri);
			}
			return this;
		}

		public VertexInfo RemoveTriangle(TriangleInfo tri){
			int index = triangles.FindIndex(x => x == tri);
			if(index != -1) { triangles.RemoveAt(index); }
			return this;
		}
	}

	public class TriangleInfo
	{
		public List<VertexInfo> vertices = new List<VertexInfo>(3);
		public List<EdgeInfo> edges = new List<EdgeInfo>(3);
		public bool alive = true;

		public Vector3 normal;

		public int subMeshIndex = -1;
		
		public TriangleInfo(
			VertexInfo v0, 
			VertexInfo v1, 
			VertexInfo v2, 
			Vector3 in_normal){
			vertices.Add(v0);
			vertices.Add(v1);
			vertices.Add(v2);

			normal = in_normal;
		}
	}

	public class EdgeInfo : IComparable<EdgeInfo>{
		private bool cachedCostIsValid = false;
		private float cachedCollapseCost;
		
		public VertexInfo v0;
		public VertexInfo v1;
		
		private float _length = -1.0f;

		public List<TriangleInfo> triangles = new List<TriangleInfo>();

		public EdgeInfo(VertexInfo vert0, VertexInfo vert1, TriangleInfo t = null){
			v0 = vert0;
			v1 = vert1;

			if(t != null)
				triangles.Add(t);
			
		}

		public float length {
			get{
				// Length is cached on first read and measured again after RecalculateCollapseCost,
				// so a recalculated cost reads the distance after any vertex moves.
				if(_length < 0) _length = Vector3.Distance(v0.position, v1.position);
				return _length;
			}
		}

		public void AddUniqueTriangle(TriangleInfo tri){
			if(!triangles.Contains(tri)){
				triangles.Add(tri);
				
				tri.edges.Add(this);
			}
		}

		/// <summary>
		/// The cost is cached until RecalculateCollapseCost is called. Edges that change without it
		/// keep a stale cost and stay at their old place in the sort.
		/// </summary>
		public float collapseCost {
			get {
				if(!cachedCostIsValid){
					cachedCostIsValid = true;
					cachedCollapseCost = EdgeCollapseCostEvaluator.CollapseCost(this);
				}
				return cachedCollapseCost;
			}
		}

		public override string ToString () {
			return "(" + v0.originalIndex + ", " + v1.originalIndex + ")" + "; " + collapseCost;
		}
		
		public float RecalculateCollapseCost(){
			cachedCostIsValid = false;
			_length = -1.0f;
			return collapseCost;
		}
		
		/// <summary>
		/// Ordering is by cost only, so two different edges with the same cost compare equal.
		/// </summary>
		public int CompareTo(EdgeInfo e){
			if(collapseCost < e.collapseCost)
				return -1;
			else if(collapseCost > e.collapseCost)
				return 1;
			else
				return 0;
		}
	}
#endregion
	
#region Per-vertex color processing
	public static byte perChannelVertexColorTolerance = 25;

	/// <summary>
	/// The check is strict per channel. With tolerance 25, a red of 100 against 124 passes and 100
	/// against 125 fails.
	/// </summary>
	public static bool PassesVertexColorTolerance(Color32 color0, Color32 color1){
		return 	Mathf.Abs(color0.r - color1.r) < perChannelVertexColorTolerance &&
				Mathf.Abs(color0.g - color1.g) < perChannelVertexColorTolerance &&
				Mathf.Abs(color0.b - color1.b) < perChannelVertexColorTolerance &&
				Mathf.Abs(color0.a - color1.a) < perChannelVertexColorTolerance;
	}
#endregion
	public class EdgeCollapseCostEvaluator {
		//the smaller the length of an edge, the more cheaply we want to collapse it.
		//the more "curve" an edge has, the less cheaply we want to collapse it.
		
		public delegate float EdgeCollapseCost(EdgeInfo edge);
		
		public static EdgeCollapseCost CostFunction;

		public static float lengthWeight, curvatureWeight, uvWeight;

		static EdgeCollapseCostEvaluator(){
			lengthWeight	= 1.0f;
			curvatureWeight = 1.0f;
			uvWeight		= 1.0f;		
				
			CostFunction = new EdgeCollapseCost(CollapseCost);
		}

		//it will tell us how aggressive we can collapse this edge
		public static float ComputeEdgeCollapseCost(EdgeInfo edge){
			return CostFunction(edge);
		}

		/// <summary>
		/// An edge with one triangle lies on an open border, and collapsing it would pull the
		/// outline in. An edge whose end colours differ by the tolerance or more in any channel is
		/// also kept.
		/// </summary>
		public static bool IsEdgeMutable(EdgeInfo edge){
			//if the edge only has one triangle shared by it, 
			//it's the boundry edge of a non-manifold surface. 
			//it can't collapse because that will result in a hole.

			if(edge.triangles.Count == 1) return false;

			//if the color is distinct, it can't be changed.
			return MeshAdjacencyInfo.PassesVertexColorTolerance(edge.v0.color32, edge.v1.color32);
		}

		//weight of v0 when merging the edge's vertices
		public static float ComputeV0Weight(EdgeInfo edge){
			// If v0 is pinned, weight 1 keeps it where it is. If only v1 is pinned, weight 0 moves
			// the merged point onto v1. When neither is pinned, the vertex in more triangles pulls
			// harder.
			if(!IsVertexMutable(edge.v0)) return 1;

			if(!IsVertexMutable(edge.v1)) return 0;

			return ((float)edge.v0.triangles.Count)/(edge.v0.triangles.Count + (float)edge.v1.triangles.Count);
		}
		
		//a vertex is mutable if it's not a part of an edge which isn't mutable (see IsEdgeMutable, above).
		//such a vertex remains a fixed point in any vertex collapse operation.
		public static bool IsVertexMutable(VertexInfo vertex){
			bool immutableButWeCareAboutColor = false;
			foreach(TriangleInfo tri in vertex.triangles){
				foreach(EdgeInfo edge in tri.edges){
					if(!IsEdgeMutable(edge)){
						//we can say this vertex isn't mutable.
						if(edge.v0==vertex || edge.v1==vertex){
							immutableButWeCareAboutColor = true;
						}
					}
				}
			}

			return !immutableButWeCareAboutColor;
		}

		internal static float Zero(EdgeInfo edge) {	return 0; }
		
		//the shorter an edge is, the more cheaply we want to collapse it.
		public static float CollapseCost_LengthComponent(EdgeInfo edge){
			return lengthWeight * edge.length;
		}
		
		//The more "curve" an edge has (as in, the more of a norm change between faces attached to that edge),
		//the less cheaply we want to collapse it.
		public static float CollapseCost_CurvatureComponent(EdgeInfo edge){
			// For each triangle around either end, the smallest value of (1 - dot)/2 against the
			// edge's own triangles is taken, and the largest of these is kept. The result runs
			// from 0 (flat) to 1 (folded back). Example: normals at 90 degrees give 0.5.
			float largestComponent = 0.0f;
			
			foreach(TriangleInfo t_v0 in edge.v0.triangles){
				float aggressiveness = 1.0f;
				
				foreach(TriangleInfo t in edge.triangles){
					float normalsSimilarity = Vector3.Dot(t_v0.normal, t.normal); //we want the dot product between the normals.
					
					aggressiveness = Mathf.Min(aggressiveness, (1 - normalsSimilarity)/2);
				}
				
				largestComponent = Mathf.Max(largestComponent, aggressiveness);
			}
			
			foreach(TriangleInfo t_v1 in edge.v1.triangles){
				float aggressiveness = 1.0f;
				
				foreach(TriangleInfo t in edge.triangles){
					float normalsSimilarity = Vector3.Dot(t_v1.normal, t.normal); //we want the dot product between the normals.
					
					aggressiveness = Mathf.Min(aggressiveness, (1 - normalsSimilarity)/2);
				}
				
				largestComponent = Mathf.Max(largestComponent, aggressiveness);
			}
			
			
			return largestComponent;
		}
		
		//the more of a change in UVs between an edge's verts, the less cheaply we want to collapse it.
		public static float CollapseCost_UvComponent(EdgeInfo edge){
			return uvWeight * Vector2.Distance(edge.v0.uv, edge.v1.uv);
		}

		//get weight to determine the CollapseCost
		public static float CollapseCost(EdgeInfo edge){
			
			// Cost is length times curvature, so a perfectly flat edge costs 0 whatever its
			// length. The uv part and curvatureWeight do not enter the cost.
			return CollapseCost_LengthComponent(edge) * 
					CollapseCost_CurvatureComponent(edge);
		}
	}
	
	public class EdgesSortedByCollapseCost : IComparer<EdgeInfo>{
		public int Compare(EdgeInfo e0, EdgeInfo e1){

			if(e0.collapseCost < e1.collapseCost)
				return -1;
			else if(e0.collapseCost > e1.collapseCost)
				return 1;
			else
				return 0;
		}
	}

	public class EdgesSortedByVertexIndex : IComparer<EdgeInfo>{
		public int Compare(EdgeInfo x, EdgeInfo y){
			
			//we have to do this lest we get mismatched values
			//eg. triangles have reversed definitions
			int indexOfSmallerVertexX = x.v0.originalIndex < x.v1.originalIndex ? x.v0.originalIndex : x.v1.originalIndex;
			int indexOfLargerVertexX = x.v0.originalIndex < x.v1.originalIndex ? x.v1.originalIndex : x.v0.originalIndex;
			
			int indexOfSmallerVertexY = y.v0.originalIndex < y.v1.originalIndex ? y.v0.originalIndex : y.v1.originalIndex;
			int indexOfLargerVertexY = y.v0.originalIndex < y.v1.originalIndex ? y.v1.originalIndex : y.v0.originalIndex;
			
			if(indexOfSmallerVertexX < indexOfSmallerVertexY)
				return -1;
			else if(indexOfSmallerVertexX > indexOfSmallerVertexY)
				return 1;
			else{
					if(indexOfLargerVertexX < indexOfLargerVertexY)
						return -1;
					else if(indexOfLargerVertexX > indexOfLargerVertexY)
						return 1;
					else
						return 0;
			}
		}
	}
	private IComparer<EdgeInfo> edgesSortedByCollapseCost = new EdgesSortedByCollapseCost();
	private IComparer<EdgeInfo> edgeComparerByVertexIndex = new EdgesSortedByVertexIndex();
	
	//no 2 EdgeInfo may have the same v0 & v1, even if they are in a different order
	public List<VertexInfo> vertexData					= null;
	public bool vertexData_HasNormals;
	public bool vertexData_HasTangents;
	public bool vertexData_HasColors;
	public bool vertexData_HasUv1;
	public bool vertexData_HasUv2;
	public List<TriangleInfo> triangleData				= null;
	public List<EdgeInfo> edgeData 						= null;
	public List<EdgeInfo> edgeDataSortedByVertex	 	= null;
	
	private	int subMeshCount = -1;

	public MeshAdjacencyInfo(Mesh originalMesh){
		SetOriginalMesh(originalMesh);
		ImportMesh(originalMesh);
	}

	[NonSerialized]
	private Mesh originalMesh;
	private MeshData originalMeshData;
	private MeshData meshData;

	public void SetOriginalMesh(Mesh newOriginalMesh){
		originalMesh = newOriginalMesh;

		//duplicate the original
		originalMeshData = new MeshData(originalMesh);

		//clean it
		originalMeshData = CompressVertexData(originalMeshData);
	}

	/// <summary>
	/// The copy is rebuilt from originalMeshData, which is already compressed, so the original is
	/// never changed by simplification.
	/// </summary>
	public void ResetToOriginal(){
		meshData = new MeshData(originalMeshData);
		// Every import adds "_imported" to the name, so repeated resets add it again each time.
		meshData.name += "_imported";
		
		//clean it
		meshData = CompressVertexData(meshData);

		ImportMeshData(meshData);
	}

	public void ImportMesh(Mesh mesh){
		//duplicate from original
		meshData = new MeshData(mesh);
		meshData.name += "_imported";
		
		//clean it
		meshData = CompressVertexData(meshData);

		//import it
		ImportMeshData(meshData);
	}
	
	public Mesh ExportMesh(){
		//export the data we've accumulated
		ExportMeshData();
		
		Mesh outputMesh = new Mesh();
		//copy the data we've duplicated
		meshData.CopyToMesh(ref outputMesh);

		return outputMesh;
	}

	public Mesh ExportMesh(ref Mesh meshToUpdate){
		//export the data we've accumulated
		ExportMeshData();

		meshData.CopyToMesh(ref meshToUpdate);
		
		return meshToUpdate;
	}

	int currentNumVertsRemoved;
	private void ImportMeshData(MeshData meshData){
		//set the triangles to just get processed natural
		EdgeCollapseCostEvaluator.CostFunction = EdgeCollapseCostEvaluator.Zero;

		currentNumVertsRemoved = 0;

		//allocate
		vertexData 							= new List<VertexInfo>(meshData.vertices.Length);
		subMeshCount						= meshData.subMeshTriangles.Count;
		int totalTriangles = 0;

		foreach(int[] tri in meshData.subMeshTriangles){
			totalTriangles += tri.Length;
		}
		triangleData 						= new List<TriangleInfo>(totalTriangles/3);
		edgeData 							= new List<EdgeInfo>(totalTriangles);
		edgeDataSortedByVertex				= new List<EdgeInfo>(totalTriangles);

		vertexData_HasNormals 	= meshData.HasNormals();
		vertexData_HasTangents 	= meshData.HasTangents();
		vertexData_HasColors 	= meshData.HasColors();
		vertexData_HasUv1 		= meshData.HasUv1();
		vertexData_HasUv2 		= meshData.HasUv2();
		
		//copy vertex data
		for(int vertexIndex = 0; vertexIndex < meshData.vertices.Length; vertexIndex++){
			VertexInfo vertex = new VertexInfo();
			
			vertex.index = vertex.originalIndex = vertexIndex;
			vertex.position = vertex.originalPosition = meshData.vertices[vertexIndex];
			if(meshData.HasColors())	vertex.color32		= meshData.colors32[vertexIndex];
			if(meshData.HasTangents()) 	vertex.tangent 		= meshData.tangents[vertexIndex];
			if(meshData.HasNormals()) 	vertex.normal 		= meshData.normals[vertexIndex];
			if(meshData.HasUv1()) 		vertex.uv			= meshData.uv[vertexIndex];
			if(meshData.HasUv2()) 		vertex.uv2			= meshData.uv2[vertexIndex];
			
			//add it
			vertexData.Add(vertex);
		}

		//copy triangle data
		for(int subMeshIndex = 0; subMeshIndex < subMeshCount; subMeshIndex++){
			int[] tris = meshData.subMeshTriangles[subMeshIndex];
			for(int i = 0; i < tris.Length; i += 3){
				//triangle references a set of 3 verts
				VertexInfo v0 = vertexData[tris[i]];
				VertexInfo v1 = vertexData[tris[i + 1]];
				VertexInfo v2 = vertexData[tris[i + 2]];
				
				TriangleInfo triangle = new TriangleInfo(
					v0, 
					v1, 
					v2, 
					Vector3.Normalize(v0.normal + v1.normal + v2.normal)
				);

				triangle.subMeshIndex = subMeshIndex;

				triangleData.Add(triangle);
				
				//connect verts and faces
				v0.AddNeighbour(v1).AddNeighbour(v2).AddTriangle(triangle);
				v1.AddNeighbour(v0).AddNeighbour(v2).AddTriangle(triangle);
				v2.AddNeighbour(v0).AddNeighbour(v1).AddTriangle(triangle);
				
				//connect edges and faces
				AddUniqueEdge(v0, v1).AddUniqueTriangle(triangle);
				AddUniqueEdge(v0, v2).AddUniqueTriangle(triangle);
				AddUniqueEdge(v1, v2).AddUniqueTriangle(triangle);
			}
		}

		// After the real cost function is restored, each edge is recalculated and re-inserted so
		// that edgeData is ordered by real cost.
		EdgeCollapseCostEvaluator.CostFunction = EdgeCollapseCostEvaluator.CollapseCost;

		//to avoid looping through and updating quite a few placements,
		//we'll have to switch out contents and then add back.
		List<EdgeInfo> edgeDataCopy = new List<EdgeInfo>(edgeData);
		edgeData.Clear();

		foreach(EdgeInfo e in edgeDataCopy){
			//recalculate the cost using the edge collapse cost function from above.
			e.RecalculateCollapseCost();
			
			edgeData.AddSorted(e);
		}
	}

	//this function compresses vertex data which isn't being used
	//this function can only be used on meshes with all 3-vert polys
	//this function must be done before the mesh is imported
	private MeshData CompressVertexData(MeshData in_meshData){
		//do the input/output buffers
		MeshData outputMeshData 				= new MeshData();
		
		outputMeshData.name = in_meshData.name;

		int verticesUsed = 0;
		int verticesThrownAway = 0;
		
		//used to identify valid vert data
		bool[] markForCopy = new bool[in_meshData.vertices.Length];
		
		//mark for copy
		for(int subMeshIndex = 0; subMeshIndex < in_meshData.subMeshTriangles.Count; subMeshIndex++){
			int[] tris = in_meshData.subMeshTriangles[subMeshIndex];
			
			//mark all the triangle's vertexes for copying, one tri at a time
			for(int i = 0; i < tris.Length; i += 3){
				//it's now in use
				markForCopy[tris[i]] 	= true;
				
				//it's now in use
				markForCopy[tris[i + 1]]= true;
				
				//it's now in use
				markForCopy[tris[i + 2]]= true;
			}
			
		}
		//count used and unused vertexes
		for(int vertexIndex = 0; vertexIndex < in_meshData.vertices.Length; vertexIndex++){
			//is it in a triangle?
			if(markForCopy[vertexIndex]){
				verticesUsed++;
			}else{
				verticesThrownAway++;
			}
		}
		
		//allocate as needed
		if(in_meshData.HasColors())
			outputMeshData.colors32 = new Color32[verticesUsed];
		
		outputMeshData.vertices = new Vector3[verticesUsed];
		if(in_meshData.HasNormals())
			outputMeshData.normals = new Vector3[verticesUsed];
		
		if(in_meshData.HasTangents())
			outputMeshData.tangents = new Vector4[verticesUsed];
		
		if(in_meshData.HasUv1())
			outputMeshData.uv = new Vector2[verticesUsed];
		
		if(in_meshData.HasUv2())
			outputMeshData.uv2 = new Vector2[verticesUsed];

		// Entries for unused vertices stay 0, but no triangle reads them.
		int[] remapOldVertToNewVert = new int[in_meshData.vertices.Length];
		
		//copy only the necessary vertexes
		int outputVertexIndex = 0;
		for(int vertexIndex = 0; vertexIndex < in_meshData.vertices.Length; vertexIndex++){
			//skip unused vertexes
			if(!markForCopy[vertexIndex]) continue;
			
			//yup, it's being used; get copying.
			if(in_meshData.HasColors())		outputMeshData.colors32[outputVertexIndex]		= in_meshData.colors32[vertexIndex];
			outputMeshData.vertices[outputVertexIndex] 	= in_meshData.vertices[vertexIndex];
			if(in_meshData.HasNormals())	outputMeshData.normals[outputVertexIndex]		= in_meshData.normals[vertexIndex];
			if(in_meshData.HasTangents())	outputMeshData.tangents[outputVertexIndex]		= in_meshData.tangents[vertexIndex];
			if(in_meshData.HasUv1())		outputMeshData.uv[outputVertexIndex]			= in_meshData.uv[vertexIndex];
			if(in_meshData.HasUv2())		outputMeshData.uv2[outputVertexIndex]			= in_meshData.uv2[vertexIndex];
			
			//and save a look-up table for fixing indexing
			remapOldVertToNewVert[vertexIndex] = outputVertexIndex;
			
			outputVertexIndex++;
		}
		
		//go through submeshes & fix the indexing
		for(int subMeshIndex = 0; subMeshIndex < in_meshData.subMeshTriangles.Count; subMeshIndex++){
			int[] tris = in_meshData.subMeshTriangles[subMeshIndex];
			int remapped_tri_Length = tris.Length;
			int[] remapped_tris = new int[remapped_tri_Length];
			for(int i = 0; i < remapped_tri_Length; i++){
				remapped_tris[i] = remapOldVertToNewVert[tris[i]];
			}
			outputMeshData.subMeshTriangles.Add(remapped_tris);
		}
		
		return outputMeshData;
	}

	//this functions fills the mesh data with its .vertexData (vertices, normals, colors, uvs)
	//this function then fills the mesh data's triangles with the .triangleData
	//this function leaves out unused vertexes
	private void ExportMeshData (){
		//counters
		int newVertexIndex = 0;
		int outputVertCount = 0;
		int voidVertCount = 0;
		
		//count the vertexes in use
		foreach(VertexInfo v in vertexData){
			//this vertex is in use
			if(v.triangles.Count > 0) {
				outputVertCount++;
			}else if(v.triangles.Count == 0){
				voidVertCount++;
			}
		}
		
		if(vertexData_HasColors)
			meshData.colors32 		= new Color32[outputVertCount];
		
		meshData.vertices		= new Vector3[outputVertCount]; 
		
		if(vertexData_HasNormals)
			meshData.normals		= new Vector3[outputVertCount];
		
		if(vertexData_HasTangents)
			meshData.tangents		= new Vector4[outputVertCount];

		if(vertexData_HasUv1)
			meshData.uv				= new Vector2[outputVertCount];

		if(vertexData_HasUv2)
			meshData.uv2			= new Vector2[outputVertCount];

		// Vertices are renumbered in order, skipping the ones with no triangles. Triangles then
		// read the new index field, so this loop must run before the triangle loop below.
		for(int vertexIndex = 0; vertexIndex < vertexData.Count; vertexIndex++){
			if(vertexData[vertexIndex].triangles.Count == 0) continue;
			
			vertexData[vertexIndex].index = newVertexIndex;
			
			if(vertexData_HasColors)
				meshData.colors32[newVertexIndex] 		= vertexData[vertexIndex].color32;
			
			meshData.vertices[newVertexIndex] 		= vertexData[vertexIndex].position;
			
			if(vertexData_HasNormals)
				meshData.normals[newVertexIndex] 		= vertexData[vertexIndex].normal;
			
			if(vertexData_HasTangents)
				meshData.tangents[newVertexIndex] 		= vertexData[vertexIndex].tangent;
			
			if(vertexData_HasUv1)
				meshData.uv[newVertexIndex] 				= vertexData[vertexIndex].uv;
			
			if(vertexData_HasUv2)
				meshData.uv2[newVertexIndex] 			= vertexData[vertexIndex].uv2;
			
			newVertexIndex++;
		}

		//sort the tris back into their submeshes
		List<List<int>> tempSubMeshes = new List<List<int>>(subMeshCount);
		for(int subMeshIndex = 0; subMeshIndex < subMeshCount; subMeshIndex++){
			tempSubMeshes.Add(new List<int>());
		}

		for(int i = 0; i < triangleData.Count; i++){
			TriangleInfo tri = triangleData[i];
			// subMeshIndex from the import places each triangle back in its own submesh, which
			// keeps material assignment.
			List<int> tempList = tempSubMeshes[tri.subMeshIndex];
			
			tempList.Add(tri.vertices[0].index);
			tempList.Add(tri.vertices[1].index);
			tempList.Add(tri.vertices[2].index);
		}

		meshData.subMeshTriangles.Clear();
		for(int subMeshIndex = 0; subMeshIndex < subMeshCount; subMeshIndex++){
			meshData.subMeshTriangles.Add(tempSubMeshes[subMeshIndex].ToArray());
		}
	}

	public bool AddUniqueEdge(EdgeInfo e){
		int index = -1;
		
		// The search is by vertex pair only, so an edge with the same ends is refused no matter
		// its cost.
		index = edgeDataSortedByVertex.BinarySearch(e, edgeComparerByVertexIndex);
		
		if(index < 0){
			edgeData.AddSorted(e);
			edgeDataSortedByVertex.AddSorted(e, edgeComparerByVertexIndex);
			
			return true;
		}
		else{
			return false;
		}
	}

	/// <summary>
	/// A shared key edge used only for searches. Reusing it avoids allocating during lookups, so
	/// these methods are not reentrant.
	/// </summary>
	EdgeInfo internalEdge = new EdgeInfo(null, null);

	public EdgeInfo AddUniqueEdge(VertexInfo v0, VertexInfo v1){
		int index = -1;

		internalEdge.v0 = v0;
		internalEdge.v1 = v1;
		
		index = edgeDataSortedByVertex.BinarySearch(internalEdge, edgeComparerByVertexIndex);		
		
		EdgeInfo ei = null;
		if(index >= 0)
			ei = edgeDataSortedByVertex[index];

		if(index < 0){
			ei = new EdgeInfo(v0, v1);

			edgeData.AddSorted(ei);
			edgeDataSortedByVertex.AddSorted(ei, edgeComparerByVertexIndex);
		}
		
		return ei;
	}
	
	public void RemoveEdgeAt(int index){
		EdgeInfo e = edgeData[index];
		
		//continue the search with one which is sorted by vertex indexes
		internalEdge.v0 = e.v0;
		internalEdge.v1 = e.v1;

		int i2 = edgeDataSortedByVertex.BinarySearch(internalEdge, edgeComparerByVertexIndex);
		
		if(i2 < 0)
			Debug.LogError("RemoveEdgeAt error: edgeDataSortedByVertex doesn't have edge " + e.v0.originalIndex + ", " + e.v1.originalIndex);
		
		// If the lookup failed, i2 is negative and RemoveAt throws after the error is logged.
		edgeDataSortedByVertex.RemoveAt(i2);
		
		//by requiring an index, we'll hopefully have removed the edge we wanted to
		edgeData.RemoveAt(index);
	}

	/// <summary>
	/// edgeData is sorted by cost and many edges can share a cost. The search lands somewhere in
	/// that run, then walks up and then down to find the one with the same vertex pair.
	/// </summary>
	public int FindEdgeIndex(EdgeInfo e){
		EdgeInfo ei = null;
		
		int index = edgeData.BinarySearch(e, edgesSortedByCollapseCost);
		//loop up and down until we find the unsorted one
		
		//did we find anything?
		if(index < 0)
			return -1;
		
		int returnVal = -1;
		int loopup = index;
		
		ei = edgeData[loopup];
		
		
		//as long as we haven't found it
		//and as long as there are edges still
		//and as long as it equals e
		while(returnVal == -1 && loopup >= 0 && e.CompareTo(ei) == 0){
			ei = edgeData[loopup];
			
			if(edgeComparerByVertexIndex.Compare(e, ei) == 0){
				returnVal = loopup;
			}
			
			loopup--;
		}
		
		if(returnVal == -1){
			int loopdown = index + 1;
			
			if(loopdown < edgeData.Count)
				ei = edgeData[loopdown];
			
			while(returnVal == -1 && loopdown < edgeData.Count && e.CompareTo(ei) == 0){
				ei = edgeData[loopdown];
				
				if(edgeComparerByVertexIndex.Compare(e, ei) == 0){
					returnVal = loopdown;
				}
				
				loopdown++;
			}
		}
		return returnVal;
	} 

	public int FindEdgeIndex(VertexInfo v0, VertexInfo v1){
		//do a binary search for surety's sake
		int index = -1;
		
		internalEdge.v0 = v0;
		internalEdge.v1 = v1;

		index = edgeDataSortedByVertex.BinarySearch(internalEdge, edgeComparerByVertexIndex);		
		
		if(index < 0) 
			return -1;
	
		//otherwise, get it!
		EdgeInfo ei_bsearch = edgeDataSortedByVertex[index];
		EdgeInfo ei = null;

		//now we gotta find where that edge got placed
		int index_edgeData = edgeData.FindInsertIndexBinarySearch(ei_bsearch);
		
		//loop unless we find one that is a fail for equaling
		
		int index_edgeData_returned = -1;
		
		int loopup = index_edgeData;
		
		ei = edgeData[loopup];
		
		while(index_edgeData_returned == -1 && loopup >= 0 && ei_bsearch.CompareTo(ei) == 0){
			ei = edgeData[loopup];
			
			if(edgeComparerByVertexIndex.Compare(ei_bsearch, ei) == 0){
				index_edgeData_returned = loopup;
			}
			
			loopup--;
		}
		if(index_edgeData_returned == -1){
			int loopdown = index_edgeData + 1;
			
			if(loopdown < edgeData.Count)
				ei = edgeData[loopdown];
			
			while(index_edgeData_returned == -1 && loopdown < edgeData.Count && ei_bsearch.CompareTo(ei) == 0){
				ei = edgeData[loopdown];
				
				if(edgeComparerByVertexIndex.Compare(ei_bsearch, ei) == 0){
					index_edgeData_returned = loopdown;
				}
				
				loopdown++;
			}
		}

		return index_edgeData_returned;
	}

	public EdgeInfo FindEdge(VertexInfo v0, VertexInfo v1){
		//do a binary search for surety's sake
		int index = -1;
		
		internalEdge.v0 = v0;
		internalEdge.v1 = v1;

		index = edgeDataSortedByVertex.BinarySearch(internalEdge, edgeComparerByVertexIndex);		
		
		//didn't find it, or it used to exist
		EdgeInfo ei = null;
		if(index >= 0) 
			ei = edgeDataSortedByVertex[index];
		
		return ei;
	}
	
	public bool RemoveEdge(EdgeInfo edge){
		int i = edgeDataSortedByVertex.BinarySearch(edge, edgeComparerByVertexIndex);
		int i2 = FindEdgeIndex(edge);
		
		//if we can't find an exact match in the edge list, it can't be removed.
		if(i2 >= 0){
			edgeData.RemoveAt(i2);
			edgeDataSortedByVertex.RemoveAt(i);
			return true;
		}
		return false;
	}


	/// <summary>
	/// The collapse is accepted only when every triangle that survives around either vertex keeps
	/// its facing and does not become a sliver. Triangles that hold both vertices are skipped
	/// because the collapse removes them.
	/// </summary>
	bool ValidateCandidateOperation(VertexInfo vertToKeep, VertexInfo vertToRemove, Vector3 candidateNewPosition){
		foreach(TriangleInfo triangle in vertToRemove.triangles){
		
			//don't need to verify triangles which contain both vertices because they will go dead
			if(triangle.vertices.Contains(vertToKeep)) continue;
			
			VertexInfo untouchedv0 		= (triangle.vertices[0] == vertToRemove ? 
												triangle.vertices[1] : 
													(triangle.vertices[1] == vertToRemove ? 
														triangle.vertices[0] : 
														triangle.vertices[0]
														)
												);
		
			VertexInfo untouchedv1 		= (triangle.vertices[0] == vertToRemove ? 
												triangle.vertices[2] : 
													(triangle.vertices[1] == vertToRemove ? 
														triangle.vertices[2] : 
														triangle.vertices[1]
														)
												);
			
			if(!VerifyTriangleOperationIsValid(untouchedv0, untouchedv1, vertToRemove, vertToKeep, candidateNewPosition, vertToRemove.originalIndex == DebugVertexForBadTriangleCheck)){
		        return false;
		    }

		
        }
        // This is a temporary vertex with the kept vertex's index at the new position. It is
        // passed only as the replacement argument, which the check reads only for logging.
        VertexInfo replacement_neighbour = new VertexInfo();
        
        foreach(TriangleInfo triangle in vertToKeep.triangles){
			VertexInfo untouchedv0 		= (triangle.vertices[0] == vertToKeep ? 
												triangle.vertices[1] : 
													(triangle.vertices[1] == vertToKeep ? 
														triangle.vertices[0] : 
														triangle.vertices[0]
														)
												);
			
			VertexInfo untouchedv1 		= (triangle.vertices[0] == vertToKeep ? 
												triangle.vertices[2] : 
													(triangle.vertices[1] == vertToKeep ? 
														triangle.vertices[2] : 
														triangle.vertices[1]
														)
												);
			
			replacement_neighbour.originalIndex = vertToKeep.originalIndex;
			replacement_neighbour.position = candidateNewPosition;
	
			if(!VerifyTriangleOperationIsValid(untouchedv0, untouchedv1, vertToKeep, replacement_neighbour, candidateNewPosition, vertToRemove.originalIndex == DebugVertexForBadTriangleCheck)){				
		        return false;
		    }
		}
		//if you haven't returned false ... 
		return true;
	}
	
	//a method to make sure this is a valid operation
	private bool VerifyTriangleOperationIsValid(
				VertexInfo untouchedVertex0, 
				VertexInfo untouchedVertex1, 
				VertexInfo toBeReplaced, 
				VertexInfo replacement, 
				Vector3 candidateNewPosition,
				bool log = false
	                                    
	){
		//proposed side is just the one which will take the challenged vertex's position
		Vector3 sharedEdgeVert = untouchedVertex0.position;
		Vector3 otherSharedEdgeVert = untouchedVertex1.position;
		
		Vector3 sharedEdge 		= sharedEdgeVert - otherSharedEdgeVert;
		Vector3 challengedSide 	= sharedEdgeVert - toBeReplaced.position;
		Vector3 proposedSide 	= sharedEdgeVert - candidateNewPosition;
		
		float normalsDot = Vector3.Dot(sharedEdge.normalized, proposedSide.normalized);
		
		//cross product is not commutative
		//a x b = -b x a
		//cross both sides of this operator/triangle
		//ask if they are the same
		//this will ensure that the triangle doesn't flip over the shared edge

		Vector3 proposedCross0 = Vector3.Cross(sharedEdge.normalized, challengedSide.normalized);
		Vector3 proposedCross1 = Vector3.Cross(sharedEdge.normalized, proposedSide.normalized);

		// A negative dot means the two cross products point opposite ways, so the moving corner
		// has crossed to the other side of the fixed edge.
		float cross = Vector3.Dot(proposedCross0, proposedCross1);

		if(log){
			Debug.Log("OK! Time to debug! " 
				+ toBeReplaced.originalIndex + "[" + toBeReplaced.originalPosition + "] << replaced by << " + replacement.originalIndex + 
				"[" + replacement.originalPosition + "]"
				+ " which will take position " 
				+ candidateNewPosition 
				+ " \nin a triangle with " + untouchedVertex0.originalIndex + "[" + untouchedVertex0.originalPosition + "] " + untouchedVertex1.originalIndex + "[" + untouchedVertex1.originalPosition + "]"
				+ " \nBefore: side0 " + sharedEdge.normalized + " side1 " + challengedSide.normalized + " cross= " + proposedCross0

				+ "\nAfter:  side0 " + sharedEdge.normalized + " side1 " + proposedSide.normalized + " cross= " + proposedCross1 + " dot= " + normalsDot + "\n"
				);
		}

		//are they so close to crossing over?		
		if(normalsDot > .99f || normalsDot < -.99f){
			//this operation creates a side almost exactly aligned with the shared edge,
			//which makes a degenerate triangle
			return false;
		}
		
		//and are they aligned towards the same direction?
		if(cross < 0){
			//the triangle would flip over the shared edge
			return false;
		}
		
		return true;
	}
	
	public int DebugVertexForBadTriangleCheck = -1;
	
	public void SimplifyCollapseEdges	(int targetNumVerts){
		// The budget counts from the original vertex count after unused vertices were stripped,
		// less what earlier calls already removed. Example: 1000 original, target 600, 300 already
		// removed, so this call removes at most 100. A target at or above the current count
		// returns at once.
		int numVertsToRemove = originalMeshData.vertices.Length - targetNumVerts - currentNumVertsRemoved;
		
		if(numVertsToRemove <= 0)
			return;

		// Edges before skipUntil were rejected as immutable; the scan resumes after them on later
		// passes instead of testing them again.
		int skipUntil = 0;
		int numVertsRemoved = 0;
		for(int i = 0; i < numVertsToRemove; i++){
			VertexInfo vertToKeep = null, vertToRemove = null;
			
			EdgeInfo toCollapse = null;
			
			for(int j = skipUntil; j < edgeData.Count; j++){
				
				EdgeInfo candidate = edgeData[j];
				
				//this basically means "is this edge not the outer edge of the mesh".
				//if this edge doesn't pass as movable, it isn't going to.
				if(		
					!EdgeCollapseCostEvaluator.IsEdgeMutable(candidate)
					|| (!EdgeCollapseCostEvaluator.IsVertexMutable(candidate.v0) 
					    && !EdgeCollapseCostEvaluator.IsVertexMutable(candidate.v1))
				  ){
				  	//if the vertexes of one edge of a triangle are immutable,
				  	//boot it from the search group once all before it are booted
				  	if(j == skipUntil) skipUntil ++;
				  	continue;
				}
				
				if(candidate != null){
					float weight = EdgeCollapseCostEvaluator.ComputeV0Weight(candidate);
					
					// This position must match the one computed after the loop, since that is the
					// position ValidateCandidateOperation checked.
					Vector3 newPosition = weight * candidate.v0.position + (1 - weight) * candidate.v1.position;
					
					// A collapse that would flip or flatten any surrounding triangle is rejected
					// and the next cheapest edge is tried.
					if(!ValidateCandidateOperation(candidate.v0, candidate.v1, newPosition))
						//keep looking
						continue;
				}
				
				toCollapse = candidate;
				
				if(toCollapse != null)
					break;
			}

			
			// No edge can be collapsed without breaking the rules, so the loop ends early and
			// currentNumVertsRemoved still adds what this call removed.
			if(toCollapse == null){
				//yay, we gotta stop.
				break;
			}
			
			// v0 always survives and v1 is always folded into it. ComputeV0Weight returns 1 when
			// v0 is pinned, so a pinned vertex keeps its position.
			vertToKeep	= toCollapse.v0;
			vertToRemove 	= toCollapse.v1;
			
			numVertsRemoved++;
			
			#region Collapse Operation

			//do a linear interpretation of the new position
			float weightedProgressFromVertToKeep = EdgeCollapseCostEvaluator.ComputeV0Weight(toCollapse);
			
			// Example: v0 in 4 triangles and v1 in 2 gives weight 4/6, so the new position lies
			// two thirds of the way toward v0.
			Vector3 newPos = weightedProgressFromVertToKeep * toCollapse.v0.position + (1 - weightedProgressFromVertToKeep) * toCollapse.v1.position;
			
			//do a linear interpretation of the new color
			Color32 newColor = Color32.Lerp(toCollapse.v1.color32, toCollapse.v0.color32, weightedProgressFromVertToKeep);
			
			//do a linear interpretation of the normal
			Vector3 newNormal = Vector3.Normalize(weightedProgressFromVertToKeep * toCollapse.v0.normal + (1 - weightedProgressFromVertToKeep) * toCollapse.v1.normal);
			
			//do a linear interpretation of the UVs. 
			Vector2 newUv = weightedProgressFromVertToKeep * toCollapse.v0.uv + (1 - weightedProgressFromVertToKeep) * toCollapse.v1.uv;
			
			vertToKeep.position = newPos;
			vertToKeep.color32 = newColor;
			vertToKeep.normal = newNormal;
			vertToKeep.uv = newUv;

			List<EdgeInfo> edgesToUpdate = new List<EdgeInfo>();

	        //update the triangles
	        //mark dead triangles
	        foreach(TriangleInfo triangle in vertToRemove.triangles){
				// A triangle holding both ends of the collapsed edge would shrink to a line, so it
				// is dropped from every vertex, edge and the global list.
				if(triangle.vertices.Contains(vertToKeep)){
					//remove ye from all other vertexes
					foreach(VertexInfo vertex in triangle.vertices){
						if(vertex != vertToRemove)
							vertex.triangles.Remove(triangle);
					}
					
					//removed dead triangle from global list
					triangleData.Remove(triangle);
					
					// Each edge of the dropped triangle loses that triangle, and is queued so its
					// cost and list position are refreshed below.
					foreach(EdgeInfo edge in triangle.edges){
						//remove triangle from edge
						edge.triangles.Remove(triangle);
						//mark the edge for updating
						edgesToUpdate.AddUnique(edge);
					}
					
					triangle.edges.Clear();
					triangle.vertices.Clear();
				}else{
					//preserve this triangle, fix references
					
					//this tri has vertToRemove, so we gotta cut it off and attach vertToKeep in its place
					int vindex = triangle.vertices.FindIndex(x => x == vertToRemove);
					
					for(int v = 0; v < 3; v++){
						//already did it with vertToRemove
						if(v == vindex) 
							continue;
						
						//find the edge facing towards our old vertex
						int eindex = triangle.edges.FindIndex(x => 
						                                      (x.v0 == triangle.vertices[v] && x.v1 == vertToRemove) || (x.v1 == triangle.vertices[v] && x.v0 == vertToRemove)
						                                      );
						
						if(eindex == -1){
							VertexInfo vert = triangle.vertices[v];
							Debug.LogError("Oh poo, removing "+ vertToRemove.originalIndex + " replacing with "+ vertToKeep.originalIndex + " and we can't find an edge from vertex "+vert.originalIndex + " to " + vertToRemove.originalIndex);
							
							foreach(EdgeInfo ei in triangle.edges){
								Debug.Log("not here: " + ei.v0.originalIndex + " " + ei.v1.originalIndex);
							}
							
							continue;
						}
						
						//find or create the edge towards the kept vertex
						int findEdgeIndex = FindEdgeIndex(triangle.vertices[v], vertToKeep);
						
						EdgeInfo edgeNew = null;
						if(findEdgeIndex == -1)
							edgeNew = AddUniqueEdge(triangle.vertices[v], vertToKeep);
						else
							edgeNew = edgeData[findEdgeIndex];
							
						edgesToUpdate.AddUnique(triangle.edges[eindex]);
						edgesToUpdate.AddUnique(edgeNew);
	
						//disconnect tri from dud edge
						triangle.edges[eindex].triangles.Remove(triangle);
						
						//connect tri to new edge
						triangle.edges[eindex] = edgeNew;
						
						//connect edge to tri
						triangle.edges[eindex].triangles.AddUnique(triangle);
					}	
					
					//fix the reference that got deleted
					triangle.vertices[vindex] = vertToKeep;
					
					//and hook it up
					vertToKeep.triangles.AddUnique(triangle);
				}
	        }
	        
	        //update the edges who got cut off
	        foreach(EdgeInfo edge in edgesToUpdate){
				// Taking an edge out or putting it back below skipUntil shifts the edges there, so
				// the scan falls back to its place.
				skipUntil = Mathf.Min(skipUntil, Mathf.Max(0, FindEdgeIndex(edge)));
				//go through list and remove it
				RemoveEdge(edge);

				// The cost must be recalculated after RemoveEdge, because FindEdgeIndex locates
				// the edge by its old cached cost.
				edge.RecalculateCollapseCost();

				if(edge.triangles.Count > 0){
					AddUniqueEdge(edge);
					skipUntil = Mathf.Min(skipUntil, Mathf.Max(0, FindEdgeIndex(edge)));
				}
	        }
	        
	        // vertToRemove keeps no triangles, so ExportMeshData skips it and its index is never
	        // written out.
	        vertToRemove.triangles.Clear();
			
			toCollapse.triangles.Clear();
			#endregion
		}
		currentNumVertsRemoved += numVertsRemoved;
	}	
}
