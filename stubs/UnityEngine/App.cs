// Stand-in for UnityEngine (Unity's engine): Screen, Time, Application, PlayerPrefs (kept in a file under
// persistentDataPath), QualitySettings, RenderSettings, Debug, the inspector attributes and the enums they use.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	// host settings
	public static class Screen
	{
		/// <summary>
		/// Fixed here, unlike Unity, where these follow the current window size.
		/// </summary>
		public static int width = 1280, height = 720;
		public static float dpi = 160;
	}

	// game time: the frame runner advances it by a fixed step
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }

		internal static void Advance(float dt)
		{
			time += dt;
			deltaTime = dt;
		}

		internal static void ResetTime() { time = deltaTime = 0; }
	}

	public static class Application
	{
		// what OpenURL was given, and whether Quit was called
		public static List<string> OpenedURLs = new List<string>();
		public static bool QuitCalled;

		static string dataPath, cachePath;
		// settable; by default folders under the system's temporary folder, created on demand
		public static string persistentDataPath { get { return Folder(ref dataPath, "data"); } set { dataPath = value; } }
		public static string temporaryCachePath { get { return Folder(ref cachePath, "cache"); } set { cachePath = value; } }

		/// <summary>
		/// Any language other than Italian reads as English here, unlike Unity, which reports the
		/// system's own language.
		/// </summary>
		public static SystemLanguage systemLanguage = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "it" ? SystemLanguage.Italian : SystemLanguage.English;
		public static string productName = "Home 3D";
		// the page of a web player: none here
		public static string absoluteURL = string.Empty, srcValue = string.Empty;
		public static int targetFrameRate = -1;

		public static RuntimePlatform platform
		{
			get { return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer; }
		}

		// the host runs on a desktop
		public static bool isMobilePlatform { get { return false; } }

		public static NetworkReachability internetReachability
		{
			get { return NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
		}

		public static void OpenURL(string url)
		{
			// Only recorded and printed, unlike Unity, which opens the URL in the system browser.
			OpenedURLs.Add(url);
			Console.WriteLine("OpenURL " + url);
		}

		public static void Quit()
		{
			// The process keeps running here, unlike Unity, where Quit ends the player.
			QuitCalled = true;
			Console.WriteLine("Application.Quit");
		}

		// the stand-in draws nothing: the shot is a black PNG of the screen's size
		public static void CaptureScreenshot(string path)
		{
			byte[] head = new byte[13], rows = new byte[(Screen.width * 3 + 1) * Screen.height];
			BinaryPrimitives.WriteInt32BigEndian(head, Screen.width);
			BinaryPrimitives.WriteInt32BigEndian(head.AsSpan(4), Screen.height);
			head[8] = 8;	// 8 bits a channel
			head[9] = 2;	// RGB
			MemoryStream packed = new MemoryStream();
			using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true))
				z.Write(rows);
			using (FileStream f = File.Create(path))
			{
				f.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
				Chunk(f, "IHDR", head);
				Chunk(f, "IDAT", packed.ToArray());
				Chunk(f, "IEND", new byte[0]);
			}
			Console.WriteLine("CaptureScreenshot " + path);
		}

		// a PNG chunk: length, type, data, CRC-32 of type and data
		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] b = new byte[data.Length + 4], n = new byte[4];
			Encoding.ASCII.GetBytes(type).CopyTo(b, 0);
			data.CopyTo(b, 4);
			uint crc = 0xFFFFFFFF;
			foreach (byte x in b)
			{
				crc ^= x;
				for (int k = 0; k < 8; k++)
					crc = (crc >> 1) ^ (0xEDB88320 & (0 - (crc & 1)));
			}
			BinaryPrimitives.WriteInt32BigEndian(n, data.Length);
			s.Write(n);
			s.Write(b);
			BinaryPrimitives.WriteUInt32BigEndian(n, ~crc);
			s.Write(n);
		}

		static string Folder(ref string path, string name)
		{
			path = path ?? Path.Combine(Path.GetTempPath(), "home3d", name);
			Directory.CreateDirectory(path);
			return path;
		}
	}

	// kept in memory; Save writes them to playerprefs.json under persistentDataPath
	public static class PlayerPrefs
	{
		static SortedDictionary<string, string> prefs;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		static SortedDictionary<string, string> Prefs
		{
			get
			{
				if (prefs == null)
				{
					Dictionary<string, string> read = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : null;
					prefs = new SortedDictionary<string, string>(read ?? new Dictionary<string, string>(), StringComparer.Ordinal);
				}
				return prefs;
			}
		}

		/// <summary>
		/// Values are stored as untyped text, so GetInt parses a number saved with SetString; Unity
		/// keeps each key's type and gives the default instead.
		/// </summary>
		public static void SetString(string key, string value) { Prefs[key] = value; }
		public static void SetInt(string key, int value) { Prefs[key] = value.ToString(CultureInfo.InvariantCulture); }
		public static void SetFloat(string key, float value) { Prefs[key] = value.ToString("R", CultureInfo.InvariantCulture); }

		public static string GetString(string key, string defaultValue = "") { return Prefs.TryGetValue(key, out string v) ? v : defaultValue; }
		public static int GetInt(string key, int defaultValue = 0)
		{
			return Prefs.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
		}
		public static float GetFloat(string key, float defaultValue = 0)
		{
			return Prefs.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
		}

		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { Prefs.Remove(key); }
		public static void DeleteAll() { Prefs.Clear(); }
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs)); }

		// host: every pref, by key
		public static IEnumerable<KeyValuePair<string, string>> All() { return Prefs.ToList(); }

		// forget the prefs in memory: the next use reads the file
		internal static void ResetState() { prefs = null; }
	}

	public static class QualitySettings
	{
		public static int antiAliasing, pixelLightCount = 4, vSyncCount = 1;
		public static AnisotropicFiltering anisotropicFiltering;
	}

	public static class RenderSettings
	{
		public static float ambientIntensity = 1;
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f);

		// a default skybox material until one is set
		static Material sky;
		static bool skySet;
		public static Material skybox
		{
			get
			{
				if (!skySet)
					skybox = new Material(Shader.Find("Skybox/Procedural")) { name = "Default-Skybox" };
				return sky;
			}
			set
			{
				sky = value;
				skySet = true;
			}
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	public enum SystemLanguage { English, Italian }
	public enum RuntimePlatform { OSXPlayer, WindowsPlayer, LinuxPlayer }
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
	public enum AnisotropicFiltering { Disable, ForceEnable }
}
