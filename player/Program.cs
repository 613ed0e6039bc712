// The host example: runs the app at a fixed step and takes a visitor's commands from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

public static partial class Host
{
	static float lastx, lasty;	// last pointer, from the top left

	public static void Main(string[] args)
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Engine.Reset();
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			string v = args[i + 1];
			switch (args[i])
			{
				case "--width": Screen.width = int.Parse(v); break;
				case "--height": Screen.height = int.Parse(v); break;
				case "--dpi": Screen.dpi = float.Parse(v); break;
				case "--url": PlayerPrefs.SetString("url", v); PlayerPrefs.Save(); break;
				default: Console.Error.WriteLine("unknown option " + args[i]); return;
			}
		}
		SetupScenes();
		Engine.Frame();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#"))
				continue;
			if (w[0] == "quit")
				break;
			if (!Command(w, line.Trim()))
				Console.WriteLine("? " + line);
			if (Application.QuitCalled)
				break;
		}
	}

	static bool Command(string[] w, string line)
	{
		if (w[0] == "type")
		{
			Input.Type(line.Length > 5 ? line.Substring(5).Replace("\\b", "\b") : "");
			Engine.Frame();
			return true;
		}
		if (w[0] == "url" && w.Length == 2)
			return Url(w[1]);
		float a = 0, b = 0;
		if (w.Length > 1 && !float.TryParse(w[1], out a) || w.Length > 2 && !float.TryParse(w[2], out b))
			return false;
		switch (w[0])
		{
			case "frames": Frames((int)a); break;
			case "wait": Frames((int)Math.Ceiling(a / Engine.Step)); break;
			case "idle": Idle(); break;
			case "click": Click(a, b); break;
			case "dclick": Click(a, b); Click(a, b); break;
			case "press": Mouse(a, b, true); break;
			case "move": Mouse(a, b, true); break;
			case "release": Mouse(lastx, lasty, false); break;
			case "head": return Head(a, b);
			case "back":
				if (GvrViewer.Instance == null)
					return false;
				GvrViewer.Instance.BackButtonPressed = true;
				Engine.Frame();
				GvrViewer.Instance.BackButtonPressed = false;
				break;
			case "screen":
				foreach (GUI.Control c in GUI.Controls)
					Console.WriteLine(c);
				break;
			case "scene":
				foreach (GameObject o in Engine.Objects.Where(o => o.activeInHierarchy).ToList())
					Console.WriteLine(Describe(o));
				break;
			case "prefs":
				foreach (KeyValuePair<string, string> p in PlayerPrefs.All())
					Console.WriteLine(p.Key + " = " + p.Value);
				break;
			default: return false;
		}
		return true;
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n && !Application.QuitCalled; i++)
			Engine.Frame();
	}

	// Frames until no request has been pending for a second of game time (at most ten minutes of it);
	// while one is, game time goes no faster than the clock, as on a phone
	public static void Idle()
	{
		for (int quiet = 0, n = 0; quiet < 30 && n < 18000 && !Application.QuitCalled; n++)
		{
			quiet = WWW.Pending == 0 ? quiet + 1 : 0;
			if (WWW.Pending > 0)
				Thread.Sleep((int)(Engine.Step * 1000));
			Engine.Frame();
		}
	}

	// X, Y from the top left, as the screen command prints them; one frame
	public static void Mouse(float x, float y, bool held)
	{
		lastx = x;
		lasty = y;
		Input.SetMouse(x, Screen.height - y, held);
		Engine.Frame();
	}

	// Turns the camera as turning the phone would, while head tracking is on; one frame
	public static bool Head(float pitch, float yaw)
	{
		GvrHead h = Camera.main != null ? Camera.main.GetComponent<GvrHead>() : null;
		if (h == null || !h.enabled)
			return false;
		h.transform.localEulerAngles += new Vector3(pitch, yaw, 0);
		Engine.Frame();
		return true;
	}

	// A link opened while the app runs, as the phone hands it on: to the intro, or else to the Viewer
	static bool Url(string link)
	{
		GameObject o = GameObject.Find("Intro");
		if (o != null)
			o.GetComponent<intro>().WakeupFromURL(link);
		else if ((o = GameObject.Find("MainObject")) != null)
			o.GetComponent<click>().WakeupFromURL(link);
		else
			return false;
		Engine.Frame();
		return true;
	}

	static void Click(float x, float y)
	{
		Mouse(x, y, true);
		Mouse(x, y, false);
	}

	// One line: path, tag, position, mesh, materials, light, sound, animator
	static string Describe(GameObject o)
	{
		string path = o.name;
		for (Transform t = o.transform.parent; t != null; t = t.parent)
			path = t.name + "/" + path;
		string s = path + " [" + o.tag + "] at " + V(o.transform.position);
		MeshFilter mf = o.GetComponent<MeshFilter>();
		if (mf != null && mf.sharedMesh != null)
			s += " mesh " + mf.sharedMesh.vertices.Length + "v/" + mf.sharedMesh.subMeshCount + "sub";
		Renderer r = o.GetComponent<Renderer>();
		if (r != null)
			s += " mats " + string.Join(",", r.sharedMaterials.Select(m => m == null ? "-" : m.name + "(" + (m.mainTexture != null ? m.mainTexture.name : "") + " " + C(m.color) + ")"));
		Light l = o.GetComponent<Light>();
		if (l != null)
			s += " light " + (l.enabled ? "on" : "off");
		AudioSource au = o.GetComponent<AudioSource>();
		if (au != null)
			s += " sound " + (au.clip != null ? au.clip.name + " " : "") + (au.isPlaying ? "playing" : "stopped");
		Animator an = o.GetComponent<Animator>();
		if (an != null)
			s += " animator " + (an.LastTrigger ?? "-");
		return s;
	}

	static string V(Vector3 v)
	{
		return string.Format("({0:0.##},{1:0.##},{2:0.##})", v.x, v.y, v.z);
	}

	static string C(Color c)
	{
		return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", (int)Math.Round(c.r * 255), (int)Math.Round(c.g * 255), (int)Math.Round(c.b * 255), (int)Math.Round(c.a * 255));
	}
}
