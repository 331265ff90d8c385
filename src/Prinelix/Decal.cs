/*
 * Builds a ground-hugging square mesh: an 8 by 8 quad grid centred on the object and _size wide,
 * whose vertices are dropped onto the terrain layer by downward raycasts and lifted by _offset.
 * Start waits until LevelLoader stops loading before building, then assigns the mesh to the
 * object's MeshFilter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix
{
	public class Decal : MonoBehaviour
	{
		[SerializeField]
		private float _size = 1;

		[SerializeField]
		private float _offset = 0.03f;

		private IEnumerator Start()
		{
			while ( LevelLoader.IsLoading )
				yield return null;

			GenerateDecalMesh();
		}

		private void GenerateDecalMesh()
		{
			Mesh mesh = new Mesh();
			
			float size = _size;
			// 8 quads per edge gives 9 vertices per edge, 81 in total.
			int side = 8;
			int vertCountX = side + 1;
			int vertCountZ = side + 1;
			int totalVertCount = vertCountX * vertCountZ;

			Vector3[] verticies = new Vector3[totalVertCount];
			Vector2[] uv = new Vector2[totalVertCount];
			Vector2 uvScale = new Vector2(1f / (vertCountX - 1), 1f / (vertCountZ - 1));
			// Grid spacing is size/8 in x and z; with size 1 the steps are 0.125, and subtracting
			// size/2 below makes local x and z run from -0.5 to 0.5.
			Vector3 rotScale = new Vector3(size / (vertCountX - 1), 1f, size / (vertCountZ - 1));

			for ( int z = 0; z < vertCountZ; ++z )
			{
				for ( int x = 0; x < vertCountX; ++x )
				{
					Vector3 localPos = new Vector3(x, 0, z);

					Vector3 transformedPosition = Vector3.Scale(rotScale, localPos) - new Vector3(size / 2f, 0, size / 2f);
					transformedPosition = transform.TransformPoint(transformedPosition);

					RaycastHit hit;
					// Rays start at world height 100 and test only the terrain layer; on a miss,
					// hit keeps its default point, so the height becomes _offset.
					Physics.Raycast(new Vector3(transformedPosition.x, 100, transformedPosition.z), Vector3.down, out hit, Mathf.Infinity, 1 << Layers.TERRAIN);

					// Indexing is x-major (x * 9 + z), which matches the triangle indices below
					// and relies on both counts being equal.
					verticies[x * vertCountX + z] = transform.InverseTransformPoint(new Vector3(transformedPosition.x, hit.point.y + _offset, transformedPosition.z));
					uv[x * vertCountX + z] = Vector2.Scale(new Vector2(x, z), uvScale);
				}
			}
			mesh.vertices = verticies;
			mesh.uv = uv;

			int sidePlusOne = side + 1;
			int[] triangles = new int[side * side * 6];

			// Each quad gets two triangles, six indices; for x=0, z=0 these are 0,1,10 and 0,10,9.
			for ( int x = 0, vertCount = 0; x < side; ++x )
			{
				for ( int z = 0; z < side; ++z )
				{
					triangles[vertCount++] = x * sidePlusOne + z;
					triangles[vertCount++] = x * sidePlusOne + z + 1;
					triangles[vertCount++] = (x + 1) * sidePlusOne + z + 1;

					triangles[vertCount++] = x * sidePlusOne + z;
					triangles[vertCount++] = (x + 1) * sidePlusOne + z + 1;
					triangles[vertCount++] = (x + 1) * sidePlusOne + z;

				}
			}
			mesh.triangles = triangles;

			mesh.RecalculateNormals();
			mesh.RecalculateTangents();
			mesh.Optimize();

			GetComponent<MeshFilter>().mesh = mesh;
		}
	}
}
