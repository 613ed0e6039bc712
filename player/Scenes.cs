// The host's part of the app: the two scenes that Unity's editor held, built in code.
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using CodeStage.AdvancedFPSCounter;

public static partial class Host
{
	// Registers "Intro" and "Viewer" and loads Intro (call it after Engine.Reset)
	public static void SetupScenes()
	{
		Engine.RegisterScene("Intro", () => Script<intro>(new GameObject("Intro")));
		Engine.RegisterScene("Viewer", BuildViewer);
		SceneManager.LoadScene("Intro");
	}

	static void BuildViewer()
	{
		GameObject main = new GameObject("MainObject");

		// The visitor: controller at the feet, camera (child 0) at eye height, its light on the camera
		GameObject avatar = new GameObject("avatar");
		CharacterController cc = avatar.AddComponent<CharacterController>();
		cc.height = 1.7f;
		cc.center = new Vector3(0, 0.85f, 0);
		GameObject cam = Child("avatarcam", avatar, new Vector3(0, 1.6f, 0));
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<FXAA>();
		cam.AddComponent<SMAA>();
		cam.AddComponent<SSAOEffect>();
		cam.AddComponent<GvrHead>();
		Child("avatarlight", cam, Vector3.zero).AddComponent<Light>();

		// The gaze icon: a quad with its own material
		GameObject icon = new GameObject("icon");
		Mesh quad = new Mesh();
		quad.vertices = new Vector3[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0), new Vector3(0.5f, -0.5f, 0) };
		quad.uv = new Vector2[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
		quad.triangles = new int[] { 0, 1, 2, 2, 3, 0 };
		icon.AddComponent<MeshFilter>().sharedMesh = quad;
		icon.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));

		new GameObject("longpress");
		GameObject canvas = new GameObject("Canvas");
		Child("MoveJoy", canvas, Vector3.zero).AddComponent<RectTransform>();
		Child("RotJoy", canvas, Vector3.zero).AddComponent<RectTransform>();
		new GameObject("Osservatore");
		new GameObject("Sun").AddComponent<Light>();
		new GameObject("AFPSCounter").AddComponent<AFPSCounter>();
		new GameObject("GvrViewer").AddComponent<GvrViewer>();

		// The scripts last: their Awake finds the objects above; the sticks (UI in Unity, whose events come
		// before the scripts' Update) take a press before avatarscript sees it
		Script<click>(main).versione = "1.0";	// the version the scene file holds
		Script<Joystick>(avatar);
		Script<avatarscript>(avatar);
	}

	// A script as the scene file holds it: its public strings are "", never null; then its Awake runs
	static T Script<T>(GameObject o) where T : MonoBehaviour
	{
		o.SetActive(false);
		T s = o.AddComponent<T>();
		foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
			if (f.FieldType == typeof(string) && f.GetValue(s) == null)
				f.SetValue(s, "");
		o.SetActive(true);
		return s;
	}

	static GameObject Child(string name, GameObject parent, Vector3 localPosition)
	{
		GameObject o = new GameObject(name);
		o.transform.parent = parent.transform;
		o.transform.localPosition = localPosition;
		return o;
	}
}
