using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Settings and the top bar: what they change, and what a new start keeps
public class ImpostazioniTests
{
	[Fact]
	public void LeImpostazioniRestanoAUnNuovoAvvio()
	{
		using (Visitatore v = new Visitatore())
		{
			v.Entra();
			v.ChiudiAiuto();
			v.Premi("logocirc");
			v.Premi("settings");
			// the panel's scale settles the frame after
			v.Frames(1);
			// The toggle turns the sun's shadows from none to hard.
			Interruttore(v, "23");
			Assert.Equal(LightShadows.Hard, Sole().shadows);
			// the flags are further down: a drag up scrolls to them
			Rect titolo = v.Trova(v.Loc("110"), "Label").Rect;
			// Held from y 600 up to 100, the list scrolls up. The 1.5 s wait lets it settle before
			// the flag is pressed.
			for (int y = 600; y >= 100; y -= 50)
				v.Mouse(titolo.x + 100, y, true);
			v.Mouse(titolo.x + 100, 100, false);
			v.Attendi(1.5f);
			v.Premi("flag_ita");
			v.Idle();
			// The flag switches the texts at once: the panel's title reads in Italian.
			Assert.True(v.Mostra("IMPOSTAZIONI"));

			v.Avvia();
			v.Entra();
			Assert.Equal(LightShadows.Hard, Sole().shadows);
			// Shadows and language both survive Avvia.
			Assert.True(v.Mostra("Accedi o registrati per vedere i tuoi progetti"));
		}
	}

	[Fact]
	public void LaBarraInAlto()
	{
		using (Visitatore v = new Visitatore())
		{
			v.Entra();
			v.ChiudiAiuto();
			// night: a blue moon, dimmer
			v.Premi("day");
			// Night gives a sun of (0, 0, 0.5) at intensity 0.1.
			Assert.Equal(new Color(0, 0, 0.5f, 1), Sole().color);
			Assert.Equal(0.1f, Sole().intensity, 3);
			Assert.NotNull(v.Trova("night"));

			v.Premi("logocirc");
			v.Premi("avlight_on");
			Assert.False(GameObject.Find("avatarlight").GetComponent<Light>().enabled);
			Assert.Equal("False", PlayerPrefs.GetString("avatarlight"));

			// the next avatar is 1 m tall, and so is its view
			v.Premi("avatar0");
			Assert.Equal(1f, GameObject.Find("avatar").GetComponent<CharacterController>().height);
			Assert.Equal(1f, GameObject.Find("avatarcam").transform.position.y, 3);

			v.Premi("plants_on");
			GameObject[] linee = Engine.Objects.Where(o => o.name.StartsWith("Electrical_") || o.name.StartsWith("Plumbing_") || o.name.StartsWith("Gas_")).ToArray();
			Assert.Equal(4, linee.Length);
			Assert.All(linee, o => Assert.True(o.activeSelf));
		}
	}

	// The settings file of an older version (shadows on, Italian, microtutorial seen) is reset to defaults
	[Fact]
	public void PrefsDiUnaVersionePrecedenteTornanoAiPredefiniti()
	{
		using (Visitatore v = new Visitatore())
		{
			// A prefsver below 1 makes the start discard the saved values and store 1.
			PlayerPrefs.SetFloat("prefsver", 0.9f);
			PlayerPrefs.SetString("sunshadow", "True");
			PlayerPrefs.SetString("lang", "it");
			PlayerPrefs.SetInt("microtutlevel", 3);
			PlayerPrefs.Save();
			v.Avvia();
			v.Entra();
			Assert.Equal(LightShadows.None, Sole().shadows);
			Assert.Equal(1f, PlayerPrefs.GetFloat("prefsver"));
			Assert.Equal("False", PlayerPrefs.GetString("sunshadow"));
			Assert.Equal("en", PlayerPrefs.GetString("lang"));
			// NEXT shows: the microtutorial starts again, its level reset too.
			Assert.NotNull(v.Trova("NEXT"));
		}
	}

	static Light Sole()
	{
		return GameObject.Find("Sun").GetComponent<Light>();
	}

	// The toggle on the row of the setting that the string names
	static void Interruttore(Visitatore v, string chiave)
	{
		Rect riga = v.Trova(v.Loc(chiave), "Label").Rect;
		// The toggle is the one whose rect overlaps the label's row vertically, not one found by
		// its place in the list.
		v.Click(GUI.Controls.First(c => c.Kind == "Button" && c.Texture != null && c.Texture.StartsWith("toggle")
			&& c.Rect.y < riga.y + riga.height && riga.y < c.Rect.y + c.Rect.height));
	}
}
