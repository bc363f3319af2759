namespace BansheeGz.BGSpline.Components {
	
	
	using BansheeGz.BGSpline.Curve;
	using System.Collections.Generic;
	using UnityEngine;
	
	
	/// <summary>Creates 2d mesh by list of points</summary>
	public class PolygonMeshBuilder{
		/// <summary>
		/// Limits for the Scale UV mode, so a zero or huge scale setting cannot collapse or blow up
		/// the UVs.
		/// </summary>
		private const float MinScale = 9.99999974737875E-07f;
		private const float MaxScale = 1000000f;
		/// <summary>
		/// These static buffers are shared by every builder, so builds must not overlap. Each build
		/// clears them before and after.
		/// </summary>
		private static readonly List<int> polygonIndices = new List<int>();
		private static readonly List<Vector3> vertices = new List<Vector3>();
		private static readonly List<Vector2> flatPoints = new List<Vector2>();
		private static readonly List<Vector2> uvs = new List<Vector2>();
		private static readonly List<int> triangles = new List<int>();

		#region methods
		/// <summary>Creates mesh by list of points</summary>
		/// <param name="meshProp">mesh to store the result</param>
		/// <param name="points">points list</param>
		/// <param name="arg">config</param>
		public void BuildMesh(Mesh meshProp, List<Vector3> points, BuildOptions arg){
			var count = points.Count;
			// The closing point repeats the first one and is dropped, so it does not become a
			// duplicate vertex.
			if (arg.Closed){
				count--;
			}
			ClearBuffers();
			// Fewer than three points give an empty mesh, because the buffers stay cleared.
			if (count > 2){

				//get points and compute min/max 
				Vector4 bounds = new Vector4(float.MaxValue, float.MaxValue, float.MinValue,float.MinValue);
				for (var i = 0; i < count; ++i){
					var v3 = points[i];
					Vector3 vector3;
					Vector2 v2;
					// vertices keep the 3D position on the chosen plane with the other axis
					// zeroed. flatPoints hold the same point in 2D for triangulation and UVs.
					switch (arg.Plane){
						case BGCurve.CurvePlane.XY:
							vector3 = new Vector3(v3.x, v3.y);
							v2 = new Vector2(v3.x, v3.y);
							break;
						case BGCurve.CurvePlane.XZ:
							vector3 = new Vector3(v3.x, 0, v3.z);
							v2 = new Vector2(v3.x, v3.z);
							break;
						default:
							vector3 = new Vector3(0, v3.y, v3.z);
							v2 = new Vector2(v3.y, v3.z);
							break;
					}
					vertices.Add(vector3);
					flatPoints.Add(v2);
					if (v2.x < bounds.x){bounds.x = v2.x;}
					if (v2.y < bounds.y){bounds.y = v2.y;}
					if (v2.x > bounds.z){bounds.z = v2.x;}
					if (v2.y > bounds.w){bounds.w = v2.y;}
				}

				Triangulate(flatPoints, triangles);
				// This needs Camera.main and at least one triangle. The first triangle's normal is
				// compared with the camera's view direction.
				if(arg.AutoWinding && triangles.Count > 2){
					
					Vector3 left = vertices[triangles[1]] - vertices[triangles[0]];
					Vector3 right = vertices[triangles[2]] - vertices[triangles[0]];
					
					if (Vector3.Dot(Vector3.Cross(left, right), Camera.main.transform.forward) > 0) {
						// Reversing the whole list also reverses each index triple, which flips
						// every triangle's winding.
						triangles.Reverse();
					}
				}
				else if (!arg.ReverseWinding){
					// Without ReverseWinding the triangulated winding is always flipped, while
					// ReverseWinding keeps it as built.
					triangles.Reverse();
				}

				switch (arg.UvMode){
					case BuildOptions.UvMode2.Scale:
						ApplyScaleUvs(bounds, arg.UvScale, arg.UvOffset);
						break;
					default:
						ApplyPpuUvs(bounds, arg.MeshPpu, arg.ReferencePpu);
						break;
				}

				//Now the back side (geometry is cloned if DoubleSided)
				if (arg.DoubleSided){
					// Back vertices are copies, so the front and back get separate UVs and
					// normals.
					int length = vertices.Count;
					for (int i = 0; i < length; i++){
						vertices.Add(vertices[i]);
					}

					// Walking the indices backwards flips each triangle, so the back faces the
					// other way. Example: front (0,1,2) with 5 vertices becomes (7,6,5).
					for (int i = triangles.Count - 1; i >= 0; i--){
						triangles.Add(triangles[i] + length);
					}

					// Back UVs are appended after the front ones, matching the vertex order.
					switch (arg.UvMode){
						case BuildOptions.UvMode2.Scale:
							ApplyScaleUvs(bounds, arg.BackUvScale, arg.BackUvOffset);
							break;
						default:
							ApplyPpuUvs(bounds, arg.BackMeshPpu, arg.ReferencePpu);
							break;
					}
				}
			}


			//meshProp stuff
			meshProp.Clear();
			meshProp.SetVertices(vertices);
			meshProp.SetTriangles(triangles, 0);

			//UVs
			meshProp.SetUVs(0, uvs);

			// Normals are computed after both sides exist, so each side gets its own direction.
			meshProp.RecalculateNormals();

			ClearBuffers();
		}

		private void ClearBuffers(){
			vertices.Clear();
			triangles.Clear();
			uvs.Clear();
			flatPoints.Clear();
		}

		#endregion
		
		#region helper methods

		/// <summary>UVs scale method</summary>
		///<param name="bounds">bounds</param>
		/// <param name="scale">uniform UV scale</param>
		/// <param name="offset">UV offset</param>
		private static void ApplyScaleUvs(Vector4 bounds, Vector2 scale, Vector2 offset){
			// Example: with x from 2 to 6 and scale 2, x = 4 maps to 0.5 × 2 = 1, plus the offset.
			// A zero-width range makes the UVs non-finite.
			var x1 = bounds.z - bounds.x;
			var y1 = bounds.w - bounds.y;
			var count = flatPoints.Count;
			var x2 = Mathf.Clamp(scale.x, MinScale, MaxScale);
			var y2 = Mathf.Clamp(scale.y, MinScale, MaxScale);
			for (var index = 0; index < count; index++){
				Vector2 v = flatPoints[index];
				uvs.Add(new Vector2(offset.x + (v.x - bounds.x)/x1*x2, offset.y + (v.y - bounds.y)/y1*y2));
			}
		}

		/// <summary>Pixel per unit scale method</summary>
		/// <param name="boundsRender">bounds</param>
		/// <param name="meshPpu">mesh pixels per unit</param>
		/// <param name="referencePpu">reference pixels per unit</param>
		private void ApplyPpuUvs(Vector4 boundsRender, BGPpu meshPpu, BGPpu referencePpu){
			// UV grows by the mesh/reference ratio per unit from the min corner. Example: mesh 50
			// and reference 100 give 0.5 UV per world unit.
			var num1 = meshPpu.PixelsX/(float) referencePpu.PixelsX;
			var num2 = meshPpu.PixelsY/(float) referencePpu.PixelsY;
			var count = flatPoints.Count;
			for (var index = 0; index < count; ++index){
				var v = flatPoints[index];
				var x = (v.x - boundsRender.x)*num1;
				var y = (v.y - boundsRender.y)*num2;
				uvs.Add(new Vector2(x, y));
			}
		}


		/// <summary>Triangle setup</summary>
		/// <param name="pointsNodes">points</param>
		/// <param name="triangles">target</param>
		private static void Triangulate(List<Vector2> pointsNodes, List<int> triangles){
			triangles.Clear();

			var count = pointsNodes.Count;

			if (count < 3){
				return;
			}

			polygonIndices.Clear();

			int num2, num3, num4, index1;
			// Ear clipping expects counter-clockwise order, so a clockwise outline is read
			// backwards through polygonIndices.
			if (Area(pointsNodes) > 0.0){
				for (num4 = 0; num4 < count; ++num4){
					polygonIndices.Add(num4);
				}
			} else{
				for (index1 = 0; index1 < count; ++index1){
					polygonIndices.Add(count - 1 - index1);
				}
			}

			num2 = count;
			// num3 counts the attempts left. Going 2 × remaining vertices tries without an ear
			// means a degenerate or self-crossing outline, and triangulation stops with the
			// triangles found so far.
			num3 = 2*num2;
			var num6 = num2 - 1;
			// A full run yields count - 2 triangles.
			while (num2 > 2){
				if (num3-- <= 0){
					return;
				}
				// num7, num6 and num8 are three consecutive positions that wrap at num2. num6 is
				// the candidate ear tip.
				var num7 = num6;
				if (num2 <= num7){
					num7 = 0;
				}
				num6 = num7 + 1;
				if (num2 <= num6){
					num6 = 0;
				}
				var num8 = num6 + 1;
				if (num2 <= num8){
					num8 = 0;
				}

				if (IsEar(pointsNodes, num7, num6, num8, num2, polygonIndices)){
					var i = polygonIndices[num7];
					var num9 = polygonIndices[num6];
					var num10 = polygonIndices[num8];

					triangles.Add(i);
					triangles.Add(num9);
					triangles.Add(num10);
					// Removing the ear tip shifts the later indices down, and then the attempt
					// budget is reset.
					var num11 = num6;
					for (var index2 = num6 + 1; index2 < num2; ++index2){
						polygonIndices[num11] = polygonIndices[index2];
						++num11;
					}
					--num2;
					num3 = 2*num2;
				}
			}
		}

		/// <summary>Polygon area</summary>
		/// <param name="contour">points</param>
		private static float Area(List<Vector2> contour){
			var count = contour.Count;
			var num = 0.0f;
			var p = count - 1;
			// Shoelace sum, where a positive result means counter-clockwise. Example: the unit
			// square (0,0), (1,0), (1,1), (0,1) gives 1.
			for (var q = 0; q < count; p = q++){
				var vector2_1 = contour[p];
				var vector2_2 = contour[q];
				num += vector2_1.x*vector2_2.y - vector2_2.x*vector2_1.y;
			}
			return num*0.5f;
		}

		/// <summary>Given three points in the contour, return whether they are in CCW order and no other point lies inside their triangle.</summary>
		/// <param name="pointsNodes">Contour</param>
		/// <param name="u">Index p</param>
		/// <param name="v">Index q</param>
		/// <param name="w">Index r</param>
		/// <param name="n">points count</param>
		/// <param name="graph">list</param>
		private static bool IsEar(List<Vector2> pointsNodes, int u, int v, int w, int n, List<int> graph){
			int num;
			var vector2_1 = pointsNodes[graph[u]];
			var vector2_2 = pointsNodes[graph[v]];
			var vector2_3 = pointsNodes[graph[w]];
			// The cross product must exceed Epsilon, so clockwise or collinear triples are never
			// ears.
			if (Mathf.Epsilon > (vector2_2.x - vector2_1.x)*(vector2_3.y - vector2_1.y) - (vector2_2.y - vector2_1.y)*(vector2_3.x - vector2_1.x)){
				return false;
			}
			for (num = 0; num < n; ++num){
				if (num != u && num != v && num != w){
					var vector2_4 = pointsNodes[graph[num]];
					// A point on a triangle edge also counts as inside and blocks the ear.
					if (IsInsideTriangle(vector2_1, vector2_2, vector2_3, vector2_4)){
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>Inside triangle p1,p2,p3 test</summary>
		private static bool IsInsideTriangle(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 point){
			var num1 = p3.x - p2.x;
			var num2 = p3.y - p2.y;
			var num3 = p1.x - p3.x;
			var num4 = p1.y - p3.y;
			var num5 = p2.x - p1.x;
			var num6 = p2.y - p1.y;
			var num7 = point.x - p1.x;
			var num8 = point.y - p1.y;
			var num9 = point.x - p2.x;
			var num10 = point.y - p2.y;
			var num11 = point.x - p3.x;
			var num12 = point.y - p3.y;
			// Each cross product gives the side of one edge. All three non-negative means inside,
			// or on an edge, of a counter-clockwise triangle.
			var num13 = num1*num10 - num2*num9;
			var num14 = num5*num8 - num6*num7;
			var num15 = num3*num12 - num4*num11;
			return num13 >= 0.0 && num15 >= 0.0 && num14 >= 0.0;
		}
		#endregion
		
		#region nested

		/// <summary>Config object</summary>
		public class BuildOptions{

			#region nested class
			
			/// <summary>Options define the way UV should be mapped</summary>
			public enum UvMode2{

				/// <summary>Same percentage</summary>
				Scale,
				/// <summary>Pixel to pixel, BGPpu configures this mode</summary>
				PPU
			}
			
			#endregion
			
			
			/// <summary>UV mapping mode</summary>
			public UvMode2 UvMode;
			
			/// <summary>[Scale mode] Uniform UV scale of the front side. {1,1} - means single material. If {2,2} - then material will be rendered twice</summary>
			public Vector2 UvScale = Vector2.one;
			
			/// <summary>[Scale mode] UV offset of the front side</summary>
			public Vector2 UvOffset = Vector2.zero;

			/// <summary>[Scale mode] Uniform UV scale of the back side. {1,1} - means single material. If {2,2} - then material will be rendered twice</summary>
			public Vector2 BackUvScale = Vector2.one;
			
			/// <summary>[Scale mode] UV offset of the back side</summary>
			public Vector2 BackUvOffset = Vector2.zero;
			
			/// <summary>Keep the triangulated winding (used if AutoWinding is off)</summary>
			public bool ReverseWinding;
			
			/// <summary>Cycled or not (last point duplicates the first one)</summary>
			public bool Closed;

			/// <summary>Choose the winding by the main camera direction</summary>
			public bool AutoWinding;

			/// <summary>Create the back side?</summary>
			public bool DoubleSided;

			/// <summary>Plane to work with (XY, XZ, YZ)</summary>
			public BGCurve.CurvePlane Plane;
			
			/// <summary>[PPU mode] Pixels per unit of the back side</summary>
			public BGPpu BackMeshPpu;
			
			/// <summary>[PPU mode] Pixels per unit of the front side</summary>
			public BGPpu MeshPpu;

			/// <summary>[PPU mode] Reference pixels per unit</summary>
			public BGPpu ReferencePpu;
		}
		#endregion
	}
}
