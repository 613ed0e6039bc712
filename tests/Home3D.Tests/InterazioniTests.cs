using UnityEngine;
using Xunit;

// Interacting with the house: the tutorial of a navigation mode, lights, doors, sounds, teleports
public class InterazioniTests
{
	static void Tocco(Visitatore v, Vector3 mondo)
	{
		Vector2 p = v.Punto(mondo);
		v.Click(p.x, p.y);
	}

	static void DoppioTocco(Visitatore v, Vector3 mondo)
	{
		// The half-second pause keeps these two taps apart from any tap before them.
		v.Attendi(0.5f);
		Tocco(v, mondo);
		Tocco(v, mondo);
	}

	// Holding the finger still for some seconds
	static void Tieni(Visitatore v, float x, float y, float secondi)
	{
		v.Attendi(0.5f);
		// Thirty held calls for each second: 1.5 s gives 45.
		for (int i = 0; i < secondi * 30; i++)
			v.Mouse(x, y, true);
		v.Mouse(x, y, false);
	}

	// The tutorial of the single tap mode, then skip
	[Fact]
	public void TutorialTocco_FinoAllaFine_PoiIlProgettoDiPrima()
	{
		using (Visitatore v = new Visitatore())
		{
			v.Entra();
			v.ChiudiAiuto();
			NavigazioneTests.PannelloNavigazione(v);
			v.Tocca("show");
			v.Idle();
			click app = v.app;
			Transform avatar = GameObject.Find("avatar").transform;
			Assert.True(v.Mostra(v.Loc("44")));

			// the lamp
			Tocco(v, GameObject.Find("MIA LUCE").transform.position);
			Assert.True(GameObject.Find("MIA LUCE").GetComponent<Light>().enabled);
			// Each step's next hint is checked after 1.5 s.
			v.Attendi(1.5f);
			Assert.True(v.Mostra(v.Loc("46")));

			// the door
			Tocco(v, GameObject.Find("56").transform.position + Vector3.up);
			Assert.Equal("action", GameObject.Find("anta").GetComponent<Animator>().LastTrigger);
			v.Attendi(1.5f);
			Assert.True(v.Mostra(v.Loc("62")));

			// holding walks
			Vector3 prima = avatar.position;
			Tieni(v, 640, 600, 1.5f);
			Assert.True(Vector3.Distance(avatar.position, prima) > 0.5f);
			v.Attendi(1.5f);
			Assert.True(v.Mostra(v.Loc("63")));

			// looking around
			for (int x = 400; x <= 600; x += 50)
				v.Mouse(x, 300, true);
			v.Mouse(600, 300, false);
			v.Attendi(1.5f);
			Assert.True(v.Mostra(v.Loc("53")));

			// skip: the project seen before the tutorial comes back
			v.Tocca("skip");
			v.Idle();
			Assert.Equal(0, app.tutlevel);
			Assert.Equal("True", PlayerPrefs.GetString("tut2viewed"));
			// 121 is the project seen before the tutorial. Skipping must bring it back, radio
			// included.
			Assert.Equal("121", app.fileid);
			Assert.True(GameObject.Find("12-Radio"));

			// there holding on the floor walks as taught (the long press for the finishes is not this mode's)
			prima = avatar.position;
			Tieni(v, 640, 650, 2f);
			Assert.True(Vector3.Distance(avatar.position, prima) > 1f);
			// A long hold in this mode must walk, not open the finishes panel.
			Assert.False(app.changematreq);
		}
	}

	// Double taps on the lamp, the door, the radio; a walk onto a teleport
	[Fact]
	public void Luce_Porta_Suono_Teletrasporto()
	{
		using (Visitatore v = new Visitatore())
		{
			v.Entra();
			v.ChiudiAiuto();
			Transform avatar = GameObject.Find("avatar").transform;
			avatarscript passi = avatar.GetComponent<avatarscript>();

			Light luce = GameObject.Find("MIA LUCE").GetComponent<Light>();
			Assert.False(luce.enabled);
			// A point on the lamp, whose light starts off.
			DoppioTocco(v, new Vector3(1.2f, 1f, 7f));
			Assert.True(luce.enabled);

			// the door's animator plays its events: the listener marks the animation under way for a second
			DoppioTocco(v, GameObject.Find("56").transform.position + Vector3.up);
			Assert.Equal("action", GameObject.Find("anta").GetComponent<Animator>().LastTrigger);
			Assert.True(passi.isanimating);
			// The animation is marked for about a second, and 1.2 s is past it.
			v.Attendi(1.2f);
			Assert.False(passi.isanimating);

			// turned to the radio (behind, on the right): on, then off
			v.Attendi(0.5f);
			for (int x = 300; x <= 660; x += 40)
				v.Mouse(x, 300, true);
			v.Mouse(660, 300, false);
			AudioSource radio = GameObject.Find("12-Radio").GetComponent<AudioSource>();
			DoppioTocco(v, radio.transform.position + new Vector3(0, 0.1f, 0));
			Assert.True(radio.isPlaying);
			DoppioTocco(v, radio.transform.position + new Vector3(0, 0.1f, 0));
			Assert.False(radio.isPlaying);

			// turned further to the teleport behind on the left: walking onto it puts the avatar at its twin
			v.Attendi(0.5f);
			for (int x = 100; x <= 600; x += 50)
				v.Mouse(x, 300, true);
			v.Mouse(600, 300, false);
			DoppioTocco(v, GameObject.Find("14-Teleport 1").transform.position);
			// 2.5 s covers the walk onto the teleport and the jump to its twin.
			v.Attendi(2.5f);
			Assert.True(Vector3.Distance(avatar.position, GameObject.Find("15-Teleport 2").transform.position) < 1f, "avatar at " + avatar.position);
		}
	}
}
