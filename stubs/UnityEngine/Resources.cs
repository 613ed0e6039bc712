// Stand-in for UnityEngine (Unity's engine): Resources.Load from the Resources folder, and
// UnityEngine.SceneManagement.SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		// the file path.* under Engine.ResourcesPath; its extension gives the type; no file: null
		public static Object Load(string path)
		{
			if (loaded.TryGetValue(path, out Object o) && o) return o;
			string full = Path.Combine(Engine.ResourcesPath, path);
			string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			string file = Directory.GetFiles(dir, stem + ".*").FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == stem);
			if (file == null) return null;
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
				case ".png":
					Texture2D t = new Texture2D(4, 4);
					t.LoadImage(File.ReadAllBytes(file));
					o = t;
					break;
				case ".guiskin": o = GUISkin.FromFile(file); break;
				case ".mat": o = new Material(Shader.Find("Standard")); break;
				case ".ttf": o = new Font(); break;
				case ".prefab": o = new GameObject(stem, true); break;
				case ".controller": o = RuntimeAnimatorController.FromFile(file); break;
				default: return null;
			}
			o.name = stem;
			loaded[path] = o;
			return o;
		}

		public static T Load<T>(string path) where T : Object { return Load(path) as T; }

		// the stand-in keeps loaded assets until Engine.Reset
		public static void UnloadUnusedAssets() { }

		internal static void UnloadAll() { loaded.Clear(); }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// the host's builder for the scene runs at the end of the frame
		public static void LoadScene(string name) { Engine.pendingScene = name; }
	}
}
