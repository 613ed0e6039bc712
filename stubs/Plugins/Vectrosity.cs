// Stand-in for Vectrosity (the Unity line-drawing plug-in): a VectorLine is a GameObject named
// after the line whose mesh holds the points; Draw3DAuto shows it, Destroy removes it.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Discrete }

	public class VectorLine
	{
		GameObject go;
		MeshRenderer rend;

		// Discrete: each pair of points is a segment; texture and width are not drawn here
		public VectorLine(string name, List<Vector3> points, Texture texture, float width, LineType lineType)
		{
			go = new GameObject(name);
			Mesh mesh = new Mesh();
			mesh.name = name;
			mesh.vertices = points.ToArray();
			go.AddComponent<MeshFilter>().sharedMesh = mesh;
			rend = go.AddComponent<MeshRenderer>();
			rend.enabled = false;
		}

		public Material material
		{
			set { rend.sharedMaterial = value; }
		}

		public bool active
		{
			set { go.SetActive(value); }
		}

		// drawn in the scene from now on
		public void Draw3DAuto()
		{
			rend.enabled = true;
		}

		public static void Destroy(List<VectorLine> lines)
		{
			foreach (VectorLine line in lines)
			{
				if (line != null)
					Object.Destroy(line.go);
			}
		}
	}
}
