/*
 * Bundles a vertex count, vertex, UV and color arrays and a MeshGenerator into one struct handed
 * to MeshGeneratorDelegate callbacks; the struct is copied, but its arrays stay shared references.
 */
using UnityEngine;

namespace Spine.Unity {
	public struct MeshGeneratorBuffers {
		public int vertexCount;
		public Vector3[] vertexBuffer;
		public Vector2[] uvBuffer;
		public Color32[] colorBuffer;
		public MeshGenerator meshGenerator;
	}

	public delegate void MeshGeneratorDelegate (MeshGeneratorBuffers buffers);
}
