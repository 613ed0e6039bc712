// The tests' visitor: starts the service replacement and the app as the player does, and drives the app
// only through frames, clicks on the drawn controls and typing.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Server;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Engine, screen, prefs and the redirect variable belong to the whole process, hence one visitor
/// at a time and no parallel tests.
/// </summary>
public sealed class Visitatore : IDisposable
{
	public Servizio servizio;
	public string cartella;

	// A fresh engine, prefs and data folder; the service on a free port (none when offline)
	public Visitatore(bool offline = false, string url = null, int width = 1280, int height = 720, float dpi = 160)
	{
		// Numbers then format and parse the same way on every machine.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// Each visitor gets its own folder, so no prefs or data carry over between tests.
		cartella = Path.Combine(Path.GetTempPath(), "home3d-test-" + Guid.NewGuid().ToString("N"));
		if (!offline)
			servizio = new Servizio(0);
		// nothing listens on port 9 here: the service is unreachable
		Environment.SetEnvironmentVariable("UNITY_WWW_REDIRECT", offline ? "http://127.0.0.1:9" : servizio.BaseUrl);
		Avvia(url, width, height, dpi);
	}

	// A new start of the app on the same data folder and service
	public void Avvia(string url = null, int width = 1280, int height = 720, float dpi = 160)
	{
		// The engine is cleared before the globals below are set, so nothing from a previous start
		// survives.
		Engine.Reset();
		Application.systemLanguage = SystemLanguage.English;
		Application.persistentDataPath = Path.Combine(cartella, "data");
		Application.temporaryCachePath = Path.Combine(cartella, "cache");
		Screen.width = width;
		Screen.height = height;
		Screen.dpi = dpi;
		if (url != null)
		{
			// The link must be saved before the scenes start, as the app reads it at startup.
			PlayerPrefs.SetString("url", url);
			PlayerPrefs.Save();
		}
		Host.SetupScenes();
		Frames(2);
	}

	public click app
	{
		get { return GameObject.Find("MainObject").GetComponent<click>(); }
	}

	public void Frames(int n)
	{
		Host.Frames(n);
	}

	public void Attendi(float secondi)
	{
		// Rounding up never waits less than asked: 0.5 s at a 0.02 s step is 25 frames.
		Frames((int)Math.Ceiling(secondi / Engine.Step));
	}

	// Frames until no request is pending, as the player's idle
	public void Idle()
	{
		Host.Idle();
	}

	// From the top left, as the GUI record gives it
	public void Mouse(float x, float y, bool premuto)
	{
		Host.Mouse(x, y, premuto);
	}

	public void Click(float x, float y)
	{
		Mouse(x, y, true);
		Mouse(x, y, false);
	}

	public void Click(GUI.Control c)
	{
		// The click goes to the centre: a rect at 100,50 sized 200×40 is clicked at 200,70.
		Click(c.Rect.x + c.Rect.width / 2, c.Rect.y + c.Rect.height / 2);
	}

	// The control of that kind whose text or texture is the given one, in the last frame
	public GUI.Control Trova(string testo, string tipo = "Button")
	{
		return GUI.Controls.FirstOrDefault(c => c.Kind == tipo && (c.Text == testo || c.Texture == testo));
	}

	public bool Mostra(string testo)
	{
		// This is a substring match, and controls without text are skipped.
		return GUI.Controls.Any(c => c.Text != null && c.Text.Contains(testo));
	}

	// Clicks the button and lets a frame pass; fails when it is not drawn
	public void Premi(string testo)
	{
		GUI.Control c = Trova(testo);
		// On failure the message lists every control drawn, to show what was there instead.
		Assert.True(c != null, "no button " + testo + " in:\n" + string.Join("\n", GUI.Controls));
		Click(c);
	}

	public void Scrivi(string testo)
	{
		Input.Type(testo);
		Engine.Frame();
	}

	// Past the intro, the demo loaded (the start of most tests)
	public void Entra()
	{
		Premi("SPIEGAZIONI DIFFERENZA EDITOR - APP MOBILE");
		Idle();
	}

	public string Loc(string chiave)
	{
		return (string)app.Loc[chiave];
	}

	public void Dispose()
	{
		Engine.Reset();
		Environment.SetEnvironmentVariable("UNITY_WWW_REDIRECT", null);
		if (servizio != null)
			servizio.Dispose();
		// A folder still in use is left behind rather than failing the test.
		try { Directory.Delete(cartella, true); } catch (IOException) { }
	}

	// A calm tap on a button, half a second from the taps before and after: quicker taps are a double
	// tap, which walks to where the tap was once the panel closes; and a panel's first frame is drawn
	// at the scale before it (this single OnGUI pass draws before the resize the click caused)
	public void Tocca(string testo)
	{
		Attendi(0.5f);
		Premi(testo);
		Attendi(0.5f);
	}

	// The microtutorial's three pages, read and closed
	public void ChiudiAiuto()
	{
		Tocca(Loc("231").ToUpper());
		Tocca(Loc("231").ToUpper());
		Tocca(Loc("234").ToUpper());
	}

	// Past the intro and the microtutorial, the panel "log in or sign up" open
	public void Invito()
	{
		Entra();
		ChiudiAiuto();
		Premi(Loc("60"));
	}

	// Logs in with that account through the login panel
	public void Accedi(string email, string password)
	{
		Invito();
		Premi("login");
		Scrivi(email);
		// Typing goes to the focused field: the first one right after the panel opens, the
		// password field only after a click on it.
		Click(GUI.Controls.First(c => c.Kind == "Password"));
		Scrivi(password);
		Premi(Loc("18"));
		Idle();
	}

	// Where a point of the scene is on the screen, from the top left
	public Vector2 Punto(Vector3 mondo)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(mondo);
		Assert.True(p.z > 0, "behind the camera: " + mondo);
		// Screen y counts from the bottom, so it is flipped: at height 720, y 700 becomes 20.
		return new Vector2(p.x, Screen.height - p.y);
	}
}
