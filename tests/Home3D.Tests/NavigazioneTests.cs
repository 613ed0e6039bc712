using UnityEngine;
using Xunit;

// Navigation: double tap, drag, the navigation panel and the joystick; cardboard VR
public class NavigazioneTests
{
	// The administrator enables the choice of navigation in the settings and opens the navigation panel
	internal static void PannelloNavigazione(Visitatore v)
	{
		v.Tocca("logocirc");
		v.Tocca("login");
		v.Tocca("login");
		v.Scrivi("anna.verdi@example.com");
		// An empty text with kind Password finds the password field.
		v.Click(v.Trova("", "Password"));
		v.Scrivi("admin2018");
		v.Tocca(v.Loc("18"));
		v.Idle();
		v.Tocca("logocirc");
		v.Tocca("settings");
		// the switch is at the bottom of the list: scroll it up
		for (int y = 700; y >= 20; y -= 40)
			v.Mouse(900, y, true);
		v.Mouse(900, 20, false);
		v.Attendi(1);
		// The row is found by its Italian text, so the settings must show in Italian here.
		GUI.Control riga = v.Trova("Abilita scelta navigazione", "Label");
		v.Click(v.Trova("toggle_off").Rect.x + 50, riga.Rect.y + 28);
		v.Tocca("X");
		v.Tocca("logocirc");
		v.Tocca("doubletap");
	}

	// Double tap walks, a drag turns the view, the navigation panel sets the sticks
	[Fact]
	public void DoppioTocco_Trascinamento_Pannello_Joystick()
	{
		using (Visitatore v = new Visitatore())
		{
			v.Entra();
			v.ChiudiAiuto();
			Transform avatar = GameObject.Find("avatar").transform;

			// a double tap on the floor ahead walks there
			RaycastHit pavimento;
			// On a 720-high screen, y 70 from the bottom is the mouse's y 650 from the top, where
			// the taps follow.
			Assert.True(Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(640, 70, 0)), out pavimento, Mathf.Infinity));
			Assert.Equal("PAVIMENTO", pavimento.collider.tag);
			v.Click(640, 650);
			v.Click(640, 650);
			v.Attendi(2.5f);
			// The walk ends on the floor point at y 0, within 10 cm.
			Assert.True(Vector3.Distance(avatar.position, new Vector3(pavimento.point.x, 0, pavimento.point.z)) < 0.1f, "avatar at " + avatar.position);

			// a drag of 200 pixels to the right turns the view by 60 degrees
			v.Attendi(0.5f);
			for (int x = 400; x <= 600; x += 50)
				v.Mouse(x, 300, true);
			v.Mouse(600, 300, false);
			// 200 px for 60 degrees: 0.3 degrees a pixel.
			Assert.InRange(avatar.eulerAngles.y, 59f, 61f);

			// the panel sets the joystick mode, with its tutorial on the tutorial project
			PannelloNavigazione(v);
			v.Tocca("joystick");
			v.Idle();
			Assert.Equal(3, PlayerPrefs.GetInt("navmode"));
			// No sticks until the tutorial's lamp and door steps are done.
			Assert.False(GameObject.Find("MoveJoy"));
			// the sticks show after the lamp and the door
			Vector2 luce = v.Punto(GameObject.Find("MIA LUCE").transform.position);
			v.Click(luce.x, luce.y);
			v.Attendi(1.5f);
			Vector2 porta = v.Punto(GameObject.Find("56").transform.position + Vector3.up);
			v.Click(porta.x, porta.y);
			v.Attendi(1.5f);
			Assert.True(GameObject.Find("MoveJoy"));

			// the right stick turns the view until the lamp's foot shows behind the left stick
			v.Attendi(0.5f);
			// From x 1180 to 1270 at y 620: the right stick sits near the bottom right corner.
			for (int x = 1180; x <= 1270; x += 10)
				v.Mouse(x, 620, true);
			v.Mouse(1270, 620, false);
			Vector2 piede = v.Punto(GameObject.Find("6-Lamp").transform.position + new Vector3(0, 0.1f, 0));
			Assert.True(piede.x < 200 && piede.y > 520, "lamp at " + piede);

			// the left stick pushed up walks ahead, and the press is the stick's, not the lamp's
			Vector3 prima = avatar.position;
			v.Attendi(0.5f);
			// The press starts on the lamp's foot. The light stays on from the tutorial step, so
			// the press must not toggle it.
			v.Mouse(piede.x, piede.y, true);
			for (int i = 0; i < 45; i++)
				v.Mouse(100, 540, true);
			v.Mouse(100, 540, false);
			Vector3 passo = avatar.position - prima;
			// The step must pass 1 m along the avatar's forward.
			Assert.True(Vector3.Dot(passo, avatar.rotation * Vector3.forward) > 1f, "walked " + passo);
			Assert.True(GameObject.Find("MIA LUCE").GetComponent<Light>().enabled);
		}
	}

	// Cardboard without buttons: the gaze walks, the back button leaves VR
	[Fact]
	public void VR_Sguardo_Cammina_Indietro_Esce()
	{
		using (Visitatore v = new Visitatore(width: 1280, height: 720, dpi: 320))
		{
			v.Entra();
			v.ChiudiAiuto();
			v.Tocca("logocirc");
			v.Tocca("cardboardon");
			v.Tocca("cardboardsimple");
			Transform avatar = GameObject.Find("avatar").transform;
			Assert.True(v.app.vrmode && GvrViewer.Instance.VRModeEnabled);
			Assert.True(avatar.GetComponent<avatarscript>().nobuttonmode);

			// the visitor bends the head, as the player's head command does, to gaze at the floor
			Assert.True(Host.Head(30, 0));
			RaycastHit pavimento;
			// On 1280 x 720 the screen centre is the gaze point.
			Assert.True(Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(640, 360, 0)), out pavimento, Mathf.Infinity));
			Assert.Equal("PAVIMENTO", pavimento.collider.tag);
			v.Attendi(1f);
			Assert.True(GameObject.Find("icon"));
			// After a second the icon shows, but the avatar has not left (5, 0, 2).
			Assert.Equal(new Vector3(5, 0, 2), avatar.position);
			// the icon fills in a second and a half, then the walk takes as many seconds as metres (2.8)
			v.Attendi(4f);
			Assert.True(Vector3.Distance(avatar.position, new Vector3(pavimento.point.x, 0, pavimento.point.z)) < 0.1f, "avatar at " + avatar.position);

			// a finger held on the screen opens no finishes panel, which VR doesn't show
			v.Mouse(640, 360, true);
			v.Attendi(1.2f);
			v.Mouse(640, 360, false);
			v.Frames(1);
			Assert.False(v.app.changemat || v.app.longpressicon.activeSelf);

			// the back button leaves VR
			GvrViewer.Instance.BackButtonPressed = true;
			// The back button is held for exactly one frame, then released for another, before VR
			// is checked.
			v.Frames(1);
			GvrViewer.Instance.BackButtonPressed = false;
			v.Frames(1);
			Assert.False(v.app.vrmode || GvrViewer.Instance.VRModeEnabled);
			Assert.False(GameObject.Find("icon"));
			Assert.NotNull(v.Trova("logocirc"));
		}
	}
}
