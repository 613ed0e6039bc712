// Stand-in for UnityEngine (Unity's engine): the object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform), coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		string objName = "";
		internal bool destroyed;

		public virtual string name { get { return objName; } set { objName = value; } }

		static bool Alive(Object o) { return (object)o != null && !o.destroyed; }
		// a destroyed object compares equal to null, as in Unity
		public static bool operator ==(Object a, Object b)
		{
			bool la = Alive(a), lb = Alive(b);
			return la && lb ? ReferenceEquals(a, b) : la == lb;
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return Alive(o); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		// a copy of an asset (Material, Mesh...); GameObjects clone through CloneTree
		internal virtual Object Copy() { return (Object)MemberwiseClone(); }

		public static T Instantiate<T>(T original) where T : Object { return (T)CloneObject(original); }
		static Object CloneObject(Object original)
		{
			if (original is GameObject go)
			{
				GameObject c = go.CloneTree(null);
				c.name = go.name + "(Clone)";
				c.AwakeTree();
				return c;
			}
			Object o = original.Copy();
			o.destroyed = false;
			o.name = original.name + "(Clone)";
			return o;
		}

		// takes effect at the end of the frame
		public static void Destroy(Object o)
		{
			if (o) Engine.destroyQueue.Add(o);
		}
		public static void DestroyImmediate(Object o)
		{
			if (o) o.DestroyNow();
		}
		internal virtual void DestroyNow() { destroyed = true; }
	}

	public class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool asset; // a prefab loaded from Resources: not in the scene
		bool active = true;
		public string tag = "Untagged";
		public int layer;
		public bool isStatic;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			this.asset = asset;
			Transform t = new Transform();
			t.go = this;
			comps.Add(t);
			if (!asset) Engine.objects.Add(this);
		}

		public Transform transform { get { return (Transform)comps[0]; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy
		{
			get { return active && !asset && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			active = value;
			if (value) AwakeTree();
		}

		// runs Awake on the behaviours that are now active and not yet awake
		internal void AwakeTree()
		{
			if (!activeInHierarchy) return;
			foreach (Component c in comps.ToArray())
				if (c is MonoBehaviour mb && !mb.awoken && !mb.destroyed) mb.DoAwake();
			foreach (Transform t in transform.kids.ToArray())
				t.gameObject.AwakeTree();
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		internal Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.go = this;
			comps.Add(c);
			c.OnAdded();
			if (c is MonoBehaviour mb)
			{
				Engine.behaviours.Add(mb);
				if (activeInHierarchy) mb.DoAwake();
			}
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in comps)
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy) return default(T);
			T c = GetComponent<T>();
			if (c != null) return c;
			foreach (Transform t in transform.kids)
			{
				c = t.gameObject.GetComponentInChildren<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		// self included, active objects only
		public T[] GetComponentsInChildren<T>()
		{
			List<T> list = new List<T>();
			Collect(list);
			return list.ToArray();
		}
		void Collect<T>(List<T> list)
		{
			if (!activeInHierarchy) return;
			foreach (Component c in comps)
				if (c is T t && !c.destroyed) list.Add(t);
			foreach (Transform t in transform.kids)
				t.gameObject.Collect(list);
		}

		// calls the named method on every behaviour of the object
		internal void SendMessage(string method, object value)
		{
			foreach (Component c in comps.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed)
					mb.Call(method, value);
		}

		public static GameObject Find(string name)
		{
			// Matches the whole name only, while Unity's GameObject.Find also treats a name
			// containing '/' as a path through the hierarchy.
			return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// An unknown tag gives an empty array here, unlike Unity, which throws for a tag that
			// is not defined in the project.
			return Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
		}

		/// <summary>
		/// The type argument is ignored and the collider is a MeshCollider sharing the sphere mesh,
		/// whereas Unity builds the requested primitive and gives a sphere a SphereCollider.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject o = new GameObject("Sphere");
			o.AddComponent<MeshFilter>().sharedMesh = Mesh.Sphere();
			o.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material" };
			o.AddComponent<MeshCollider>().sharedMesh = o.GetComponent<MeshFilter>().sharedMesh;
			return o;
		}

		// copies this object with its components (fields copied) and children under parent
		internal GameObject CloneTree(Transform parent)
		{
			GameObject c = new GameObject(name) { tag = tag, layer = layer, isStatic = isStatic, active = active };
			Transform t = c.transform, src = transform;
			t.localPosition = src.localPosition;
			t.localRotation = src.localRotation;
			t.localScale = src.localScale;
			if (parent != null) t.SetParentLocal(parent);
			foreach (Component comp in comps)
			{
				if (comp is Transform || comp.destroyed) continue;
				Component k = comp.CloneFor(c);
				c.comps.Add(k);
				if (k is MonoBehaviour mb) Engine.behaviours.Add(mb);
			}
			foreach (Transform kid in src.kids)
				kid.gameObject.CloneTree(t);
			return c;
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			foreach (Transform t in transform.kids.ToArray())
				t.gameObject.DestroyNow();
			foreach (Component c in comps)
				c.destroyed = true;
			if (transform.par != null) transform.par.kids.Remove(transform);
			destroyed = true;
			Engine.objects.Remove(this);
		}
	}

	public enum PrimitiveType { Sphere }

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }

		// set-up when AddComponent adds it
		internal virtual void OnAdded() { }

		// a field-by-field copy attached to another object
		internal virtual Component CloneFor(GameObject owner)
		{
			Component c = (Component)MemberwiseClone();
			c.go = owner;
			return c;
		}

		internal override void DestroyNow()
		{
			if (this is Transform) return;
			go.comps.Remove(this);
			destroyed = true;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		public bool useGUILayout = true;

		internal void DoAwake()
		{
			awoken = true;
			Call("Awake", null);
		}

		// invokes a lifecycle or message method found by reflection; exceptions are logged, as Unity does
		internal object Call(string method, object arg)
		{
			System.Reflection.MethodInfo m = Engine.FindMethod(GetType(), method);
			if (m == null) return null;
			try
			{
				return m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { arg });
			}
			catch (System.Reflection.TargetInvocationException e)
			{
				Engine.LogException(e.InnerException, GetType().Name + "." + method);
				return null;
			}
		}

		internal override Component CloneFor(GameObject owner)
		{
			MonoBehaviour c = (MonoBehaviour)base.CloneFor(owner);
			c.awoken = c.started = false;
			return c;
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine(this, routine);
			c.Resume();
			if (!c.done) Engine.coroutines.Add(c);
			return c;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Engine.coroutines)
				if (c.owner == this) c.done = true;
		}
	}

	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal bool done;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object wait;
		float until;
		int frame; // the frame of the last yield

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		internal bool Ready
		{
			get
			{
				if (wait is Coroutine c) return c.done;
				if (frame == Engine.frame) return false; // not again in the frame it yielded
				if (wait is WaitForSeconds) return Time.time >= until;
				if (wait is WWW w) return w.isDone;
				return true;
			}
		}

		// runs to the next yield that waits (nested enumerators run inside)
		internal void Resume()
		{
			while (!done)
			{
				bool more;
				try
				{
					more = stack.Peek().MoveNext();
				}
				catch (Exception e)
				{
					Engine.LogException(e, owner.GetType().Name + " coroutine");
					done = true;
					return;
				}
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) done = true;
					continue;
				}
				object y = stack.Peek().Current;
				if (y is IEnumerator e2)
				{
					stack.Push(e2);
					continue;
				}
				wait = y;
				frame = Engine.frame;
				if (y is WaitForSeconds s) until = Time.time + s.seconds;
				return;
			}
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform par;
		internal readonly List<Transform> kids = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return par; }
			set
			{
				// keeps the world pose
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				SetParentLocal(value);
				position = p;
				rotation = r;
				Vector3 ps = par == null ? Vector3.one : par.lossyScale;
				localScale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
			}
		}
		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		internal void SetParentLocal(Transform p)
		{
			if (par != null) par.kids.Remove(this);
			par = p;
			if (p != null) p.kids.Add(this);
		}

		public int childCount { get { return kids.Count; } }
		public Transform GetChild(int i) { return kids[i]; }
		public IEnumerator GetEnumerator() { return kids.ToList().GetEnumerator(); }

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}
		public Vector3 position
		{
			get { return par == null ? localPosition : par.TransformPoint(localPosition); }
			set { localPosition = par == null ? value : par.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return par == null ? localRotation : par.rotation * localRotation; }
			set { localRotation = par == null ? value : Quaternion.Inverse(par.rotation) * value; }
		}
		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}
		public Vector3 lossyScale
		{
			get { return par == null ? localScale : Vector3.Scale(par.lossyScale, localScale); }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = localPosition + localRotation * Vector3.Scale(localScale, p);
			return par == null ? q : par.TransformPoint(q);
		}
		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = Quaternion.Inverse(localRotation) * ((par == null ? p : par.InverseTransformPoint(p)) - localPosition);
			return new Vector3(Div(q.x, localScale.x), Div(q.y, localScale.y), Div(q.z, localScale.z));
		}
	}
}
