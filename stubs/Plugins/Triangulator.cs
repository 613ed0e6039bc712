// Stand-in for Triangulator (the Unity community polygon triangulator): ear clipping of a simple
// polygon given in either winding.
using System.Collections.Generic;
using UnityEngine;

public class Triangulator
{
	Vector2[] points;

	public Triangulator(Vector2[] points)
	{
		this.points = points;
	}

	// indices into the points, three a triangle, each clockwise (facing +y when x,y are laid on x,z)
	public int[] Triangulate()
	{
		List<int> result = new List<int>();
		int n = points.Length;
		if (n < 3)
			return result.ToArray();

		// work counter-clockwise
		List<int> ring = new List<int>();
		for (int i = 0; i < n; i++)
			ring.Add(i);
		if (Area() < 0)
			ring.Reverse();

		int misses = 0;
		for (int v = 0; ring.Count > 2; v = (v + 1) % ring.Count)
		{
			int a = ring[(v + ring.Count - 1) % ring.Count], b = ring[v], c = ring[(v + 1) % ring.Count];
			bool ear = IsEar(ring, a, b, c);
			// no ear in a whole turn: a degenerate (collinear) vertex, dropped without a triangle
			if (!ear && misses++ < ring.Count)
				continue;
			if (ear)
			{
				result.Add(a);
				result.Add(c);
				result.Add(b);
			}
			ring.RemoveAt(v);
			v = (v + ring.Count - 1) % ring.Count;
			misses = 0;
		}
		return result.ToArray();
	}

	float Area()
	{
		float area = 0;
		for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
			area += points[j].x * points[i].y - points[i].x * points[j].y;
		return area / 2;
	}

	static float Cross(Vector2 a, Vector2 b, Vector2 c)
	{
		return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
	}

	bool IsEar(List<int> ring, int a, int b, int c)
	{
		Vector2 pa = points[a], pb = points[b], pc = points[c];
		if (Cross(pa, pb, pc) <= 0)
			return false;
		foreach (int i in ring)
		{
			if (i == a || i == b || i == c)
				continue;
			// a vertex on the triangle's border also spoils the ear
			Vector2 p = points[i];
			if (p != pa && p != pb && p != pc && Cross(pa, pb, p) >= 0 && Cross(pb, pc, p) >= 0 && Cross(pc, pa, p) >= 0)
				return false;
		}
		return true;
	}
}
