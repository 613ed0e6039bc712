// Stand-in for UnityEngine (Unity's engine): the frame runner and global state that a host drives
// (Unity's player loop), with the scene builders that SceneManager.LoadScene runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static float Step = 1f / 30f;
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string ActiveScene { get; private set; }
		public static IEnumerable<GameObject> Objects { get { return objects.ToArray(); } }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Animator.Pending> animEvents = new List<Animator.Pending>();
		internal static string pendingScene;
		internal static int frame;
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		public static void Reset()
		{
			foreach (GameObject o in objects.ToArray()) o.DestroyNow();
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			animEvents.Clear();
			scenes.Clear();
			pendingScene = null;
			ActiveScene = null;
			Resources.UnloadAll();
			Time.ResetTime();
			Screen.width = 1280;
			Screen.height = 720;
			Screen.dpi = 160;
			Input.ResetState();
			GUI.ResetState();
			PlayerPrefs.ResetState();
			Application.QuitCalled = false;
			Application.OpenedURLs.Clear();
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		public static void Frame()
		{
			frame++;
			// Game time moves by the fixed Step each frame, unlike Unity, where it follows the
			// real frame time.
			Time.Advance(Step);
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (Runs(b) && !b.started)
				{
					b.started = true;
					if (b.Call("Start", null) is System.Collections.IEnumerator e) b.StartCoroutine(e);
				}
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (Runs(b) && b.started) b.Call("Update", null);
			// Neither FixedUpdate nor LateUpdate is called in this stub, unlike Unity.
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (!c.done && (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)) c.done = true;
				if (!c.done && c.Ready) c.Resume();
			}
			coroutines.RemoveAll(c => c.done);
			Animator.RunEvents();
			GUI.BeginFrame();
			// OnGUI runs once a frame here, whereas Unity calls it once for each GUI event, at
			// least for layout and repaint.
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (Runs(b) && b.started) b.Call("OnGUI", null);
			GUI.EndFrame();
			Input.EndFrame();
			foreach (Object o in destroyQueue.ToArray())
				if (o) o.DestroyNow();
			destroyQueue.Clear();
			behaviours.RemoveAll(b => b.destroyed);
			if (pendingScene != null)
			{
				string name = pendingScene;
				pendingScene = null;
				// Every object is destroyed on a scene change, unlike Unity, which keeps those
				// marked DontDestroyOnLoad.
				foreach (GameObject o in objects.ToArray()) o.DestroyNow();
				behaviours.Clear();
				coroutines.Clear();
				animEvents.Clear();
				if (!scenes.TryGetValue(name, out Action build)) throw new InvalidOperationException("no scene registered as " + name);
				build();
				ActiveScene = name;
			}
		}

		static bool Runs(MonoBehaviour b)
		{
			return !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;
		}

		// a method by name on the type or its bases, any visibility
		internal static MethodInfo FindMethod(Type t, string name)
		{
			if (methods.TryGetValue((t, name), out MethodInfo m)) return m;
			for (Type k = t; k != null && m == null; k = k.BaseType)
				m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
			methods[(t, name)] = m;
			return m;
		}

		// Unity logs an exception of a script and goes on
		internal static void LogException(Exception e, string where)
		{
			Console.Error.WriteLine("Exception in " + where + ": " + e);
		}
	}
}
