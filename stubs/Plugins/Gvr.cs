// Stand-in for Google VR for Unity (GvrViewer, GvrHead, GvrIntent): the viewer is a scene object
// holding the VR-mode flag and the back button, which the host presses.
using UnityEngine;

public class GvrViewer : MonoBehaviour
{
	public static GvrViewer Instance { get; private set; }

	// stereo rendering on or off
	public bool VRModeEnabled;

	bool seen;

	// true for the frame in which the host pressed it
	public bool BackButtonPressed { get; set; }

	void Awake()
	{
		Instance = this;
	}

	void Update()
	{
		if (BackButtonPressed && seen)
			BackButtonPressed = false;
		seen = BackButtonPressed;
	}
}

// head tracking of the camera; the app only switches it on and off
public class GvrHead : MonoBehaviour
{
}

public static class GvrIntent
{
	// the data of the Android intent that started the app: none here
	public static string GetData()
	{
		return null;
	}
}
