// Stand-in for UnityEngine (Unity's engine): colliders, the character controller with trigger messages,
// and Physics.Raycast against box and mesh colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		bool on = true;
		public bool enabled { get { return on; } set { if (value && !on) Cook(); on = value; } }
		public bool isTrigger;

		internal bool Live { get { return !destroyed && enabled && gameObject.activeInHierarchy; } }

		// the collider's box in its object's local space (a mesh collider: the mesh bounds)
		internal virtual Bounds LocalBox { get { return new Bounds(); } }

		// a mesh collider takes its mesh's shape again when enabled
		internal virtual void Cook() { }

		internal virtual bool Cast(Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Transform t = transform;
			Vector3 sc = t.lossyScale;
			if (sc.x == 0 || sc.y == 0 || sc.z == 0) return false; // a flat box (no inverse): the ray passes
			Vector3 o = t.InverseTransformPoint(ray.origin), d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
			Vector3 lo = LocalBox.min, hi = LocalBox.max;
			float tmin = 0, tmax = float.PositiveInfinity;
			int axis = -1;
			float sign = 0;
			for (int i = 0; i < 3; i++)
			{
				float oi = Get(o, i), di = Get(d, i), l = Get(lo, i), h = Get(hi, i);
				if (Math.Abs(di) < 1e-9f)
				{
					if (oi < l || oi > h) return false;
					continue;
				}
				float t1 = (l - oi) / di, t2 = (h - oi) / di, s = -1;
				if (t1 > t2) { float k = t1; t1 = t2; t2 = k; s = 1; }
				if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			if (axis < 0) return false; // the ray starts inside the box
			Vector3 n = Vector3.zero, ls = sc;
			if (axis == 0) n.x = sign / ls.x; else if (axis == 1) n.y = sign / ls.y; else n.z = sign / ls.z;
			hit.point = ray.GetPoint(tmin);
			hit.normal = (t.rotation * n).normalized;
			hit.distance = tmin;
			hit.collider = this;
			return true;
		}
		static float Get(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override Bounds LocalBox { get { return new Bounds(center, size); } }

		// fits the mesh of the object, as Unity does when the collider is added
		internal override void OnAdded()
		{
			MeshFilter f = GetComponent<MeshFilter>();
			if (f && f.sharedMesh)
			{
				center = f.sharedMesh.bounds.center;
				size = f.sharedMesh.bounds.size;
			}
		}
	}

	public class MeshCollider : Collider
	{
		// the mesh's shape as it was when another mesh was assigned or the collider enabled, as Unity cooks it:
		// the same mesh assigned again is not cooked again
		Mesh mesh;
		(int index, Vector3 a, Vector3 b, Vector3 c)[] cooked = new (int, Vector3, Vector3, Vector3)[0];
		Bounds box;
		public Mesh sharedMesh
		{
			get { return mesh; }
			set { if (!ReferenceEquals(value, mesh)) { mesh = value; Cook(); } }
		}

		internal override void Cook()
		{
			cooked = mesh ? mesh.Triangles().ToArray() : new (int, Vector3, Vector3, Vector3)[0];
			box = mesh ? mesh.bounds : new Bounds();
		}

		internal override Bounds LocalBox { get { return box; } }

		internal override void OnAdded()
		{
			MeshFilter f = GetComponent<MeshFilter>();
			if (f) sharedMesh = f.sharedMesh;
		}

		// triangle by triangle, front faces only (as Unity's queries)
		internal override bool Cast(Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit();
			if (!sharedMesh) return false;
			Transform t = transform;
			bool found = false;
			foreach (var tri in cooked)
			{
				Vector3 a = t.TransformPoint(tri.a), b = t.TransformPoint(tri.b), c = t.TransformPoint(tri.c);
				Vector3 e1 = b - a, e2 = c - a, n = Vector3.Cross(e1, e2);
				if (Vector3.Dot(n, ray.direction) >= 0) continue;
				Vector3 p = Vector3.Cross(ray.direction, e2);
				float det = Vector3.Dot(e1, p);
				if (Math.Abs(det) < 1e-12f) continue;
				Vector3 s = ray.origin - a;
				float u = Vector3.Dot(s, p) / det;
				if (u < 0 || u > 1) continue;
				Vector3 q = Vector3.Cross(s, e1);
				float v = Vector3.Dot(ray.direction, q) / det;
				if (v < 0 || u + v > 1) continue;
				float dist = Vector3.Dot(e2, q) / det;
				if (dist < 0 || (found && dist >= hit.distance)) continue;
				found = true;
				hit.distance = dist;
				hit.point = ray.GetPoint(dist);
				hit.normal = n.normalized;
				hit.triangleIndex = tri.index;
				hit.collider = this;
			}
			return found;
		}
	}

	public class CharacterController : Collider
	{
		public Vector3 center;
		public float height = 2f;
		public float radius = 0.5f;
		HashSet<Collider> inside = new HashSet<Collider>();

		public void Move(Vector3 motion)
		{
			// Goes through colliders here, unlike Unity's Move, which stops at them and returns
			// CollisionFlags.
			transform.position += motion;
			Touch();
		}

		// moves by speed × deltaTime on the ground plane (it keeps its height)
		public bool SimpleMove(Vector3 speed)
		{
			transform.position += new Vector3(speed.x, 0, speed.z) * Time.deltaTime;
			Touch();
			// Always true and with no gravity here; Unity's SimpleMove applies gravity and returns
			// whether the controller is grounded.
			return true;
		}

		internal override Component CloneFor(GameObject owner)
		{
			CharacterController c = (CharacterController)base.CloneFor(owner);
			c.inside = new HashSet<Collider>();
			return c;
		}

		// OnTriggerEnter/Exit for the enabled triggers the capsule now enters or leaves
		void Touch()
		{
			HashSet<Collider> now = new HashSet<Collider>();
			foreach (GameObject o in Engine.objects.ToArray())
				foreach (Component k in o.comps)
					if (k is Collider c && c != this && c.isTrigger && !(c is CharacterController) && c.Live && Overlaps(c))
						now.Add(c);
			foreach (Collider c in inside.Where(c => !now.Contains(c)).ToArray())
				if (c) c.gameObject.SendMessage("OnTriggerExit", this);
			foreach (Collider c in now.Where(c => !inside.Contains(c)).ToArray())
				c.gameObject.SendMessage("OnTriggerEnter", this);
			inside.Clear();
			inside.UnionWith(now);
		}

		// points along the capsule's axis, tested against the trigger's box grown by the radius
		bool Overlaps(Collider c)
		{
			Transform t = transform, ct = c.transform;
			Vector3 s = ct.lossyScale;
			Bounds box = c.LocalBox;
			Vector3 grow = new Vector3(radius / Math.Abs(s.x), radius / Math.Abs(s.y), radius / Math.Abs(s.z));
			Vector3 lo = box.min - grow, hi = box.max + grow;
			float half = Math.Max(height / 2 - radius, 0);
			for (int i = 0; i <= 4; i++)
			{
				Vector3 p = ct.InverseTransformPoint(t.TransformPoint(center + new Vector3(0, -half + half * i / 2, 0)));
				if (p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z) return true;
			}
			return false;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point, normal;
		public float distance;
		public int triangleIndex;
		public Transform transform { get { return collider ? collider.transform : null; } }
	}

	public static class Physics
	{
		// the nearest enabled collider of an active object (never a character controller)
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit();
			bool found = false;
			foreach (GameObject o in Engine.objects)
			{
				if (o.layer == 2 || !o.activeInHierarchy) continue; // layer 2: Ignore Raycast
				foreach (Component k in o.comps)
					if (k is Collider c && !(c is CharacterController) && c.Live && c.Cast(ray, out RaycastHit h)
						&& h.distance <= maxDistance && (!found || h.distance < hit.distance))
					{
						hit = h;
						found = true;
					}
			}
			return found;
		}
	}
}
