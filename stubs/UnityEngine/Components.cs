// Stand-in for UnityEngine (Unity's engine): camera, light, animator with its controller events, audio,
// RectTransform, GUILayer, Flare, Font.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		const float Fov = 60f, Near = 0.3f;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public RenderingPath renderingPath = RenderingPath.Forward;
		public bool hdr;

		// the first enabled camera on an active object tagged MainCamera
		public static Camera main
		{
			get
			{
				foreach (GameObject o in Engine.objects)
					if (o.tag == "MainCamera" && o.activeInHierarchy)
						foreach (Component c in o.comps)
							if (c is Camera cam && cam.enabled) return cam;
				return null;
			}
		}

		static float TanHalf { get { return Mathf.Sin(Fov * Mathf.Deg2Rad / 2) / Mathf.Cos(Fov * Mathf.Deg2Rad / 2); } }
		static float Aspect { get { return (float)Screen.width / Screen.height; } }

		// from the near plane through the screen point (origin bottom-left)
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 d = new Vector3((2 * p.x / Screen.width - 1) * TanHalf * Aspect, (2 * p.y / Screen.height - 1) * TanHalf, 1);
			Quaternion r = transform.rotation;
			return new Ray(transform.position + r * (d * Near), r * d);
		}

		// screen pixels (origin bottom-left) and, in z, the distance in front of the camera
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3((l.x / (l.z * TanHalf * Aspect) + 1) / 2 * Screen.width, (l.y / (l.z * TanHalf) + 1) / 2 * Screen.height, l.z);
		}
	}

	public enum CameraClearFlags { Skybox, SolidColor }
	public enum RenderingPath { Forward, DeferredLighting }

	public class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public Color color = Color.white;
		public float intensity = 1, range = 10, spotAngle = 30;
		public LightShadows shadows;
		public float shadowBias = 0.05f, shadowStrength = 1;
		public Flare flare;
	}

	public enum LightType { Spot, Point }
	public enum LightShadows { None, Hard }

	public class Flare : Object { }

	public class Font : Object { }

	public class GUILayer : Behaviour { }

	public class AudioClip : Object { }

	// plays nothing: it keeps the state the app reads (a clip plays until stopped)
	public class AudioSource : Behaviour
	{
		bool playing;
		public AudioClip clip;
		public bool loop;
		public bool playOnAwake = true;
		public bool isPlaying { get { return playing && clip; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
	}

	// a .controller placeholder: one animation event a line, "SECONDS METHOD INT"
	public class RuntimeAnimatorController : Object
	{
		internal List<(float at, string method, int arg)> events = new List<(float, string, int)>();

		internal static RuntimeAnimatorController FromFile(string path)
		{
			RuntimeAnimatorController c = new RuntimeAnimatorController();
			foreach (string line in File.ReadAllLines(path))
			{
				string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (w.Length == 3)
					c.events.Add((float.Parse(w[0], CultureInfo.InvariantCulture), w[1], int.Parse(w[2], CultureInfo.InvariantCulture)));
			}
			return c;
		}
	}

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		// the last trigger set, for the host to print
		public string LastTrigger;

		internal class Pending
		{
			public Animator anim;
			public float at;
			public string method;
			public int arg;
		}

		// plays the controller's events: each is sent to the animated object after its seconds of game time
		public void SetTrigger(string name)
		{
			LastTrigger = name;
			if (!runtimeAnimatorController) return;
			foreach (var e in runtimeAnimatorController.events)
				Engine.animEvents.Add(new Pending { anim = this, at = Time.time + e.at, method = e.method, arg = e.arg });
		}

		internal static void RunEvents()
		{
			foreach (Pending p in Engine.animEvents.Where(p => p.at <= Time.time).ToArray())
			{
				Engine.animEvents.Remove(p);
				if (p.anim && p.anim.gameObject.activeInHierarchy) p.anim.gameObject.SendMessage(p.method, p.arg);
			}
		}
	}

	// a UI element's placement; the stand-in does no layout
	public class RectTransform : Component
	{
		public Vector2 anchorMin, anchorMax;
		public Vector3 anchoredPosition3D;
	}
}
