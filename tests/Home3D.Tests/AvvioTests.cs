using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

// The start: intro, the demo for a guest, the service unreachable, projects that hold nothing
public class AvvioTests
{
	[Fact]
	public void LIntroApreIlViewer()
	{
		using (Visitatore v = new Visitatore())
		{
			Assert.Equal("Intro", Engine.ActiveScene);
			// The choice is stored: the next Avvia goes straight to the Viewer.
			v.Premi("Non mostrare più");
			Assert.Equal("Viewer", Engine.ActiveScene);
			Assert.NotNull(GameObject.Find("MainObject").GetComponent<click>());
			v.Idle();

			// the choice holds at the next start
			v.Avvia();
			Assert.Equal("Viewer", Engine.ActiveScene);
		}
	}

	[Fact]
	public void UnOspiteHaLaDemo()
	{
		using (Visitatore v = new Visitatore())
		{
			CultureInfo.CurrentCulture = new CultureInfo("it-IT");	// a decimal comma: the data keeps its dots
			v.Entra();
			// walls of each kind; the WDWALLs hold the window (84, 90 cm up) and the door (56)
			Assert.Equal("WALL", Dati("Muro_1").tipo);
			Assert.Equal("ROUNDWALL", Dati("Muro_5").tipo);
			Assert.Equal("WDWALL", Dati("Muro_2").tipo);
			Assert.Equal("Muro_2", GameObject.Find("84").transform.parent.name);
			Assert.Equal(0.9f, GameObject.Find("84").transform.position.y, 2);
			Assert.Equal("84", GameObject.Find("vetro").transform.parent.name);
			Assert.Equal("Muro_3", GameObject.Find("56").transform.parent.name);
			Assert.Equal("STAIR", Dati("Scala_6").tipo);
			Assert.True(GameObject.Find("Scala_6").GetComponent<MeshFilter>().sharedMesh.vertices.Length > 0);

			// floors, and the ceiling without thickness: their top as drawn (10 x 8 m, 2 x 2 m); Pavimento_8 rises 10 cm along x
			Assert.Equal(80f, Area("Pavimento_7"), 1);
			Assert.Equal(4f, Area("Pavimento_8"), 1);
			Assert.Equal(80f, Area("Soffitto_9"), 1);
			// The flat floor's bounds are 0.1 m high, its thickness. With the same thickness,
			// Pavimento_8's 0.2 is that plus the 10 cm rise.
			Assert.Equal(0.1f, GameObject.Find("Pavimento_7").GetComponent<MeshFilter>().sharedMesh.bounds.size.y, 2);
			Assert.Equal(0.2f, GameObject.Find("Pavimento_8").GetComponent<MeshFilter>().sharedMesh.bounds.size.y, 2);
			// and a ray meets it where it is drawn, 9.5 cm up at x 11.9
			Assert.True(Physics.Raycast(new Ray(new Vector3(11.9f, 1f, 4f), Vector3.down), out RaycastHit suolo, 5f));
			Assert.Equal(0.095f, suolo.point.y, 3);

			// furniture: the lamp's light (off; the model's child is its switch), the radio's sound, the door's animator, the sofa's variant 1
			GameObject luce = GameObject.Find("MIA LUCE");
			Assert.Equal("10-Lamp", luce.transform.parent.name);
			Assert.Equal(1.6f, luce.transform.localPosition.y, 2);
			Assert.False(luce.GetComponent<Light>().enabled);
			Assert.Equal("radio.wav", GameObject.Find("12-Radio").GetComponent<AudioSource>().clip.name);
			Assert.NotNull(GameObject.Find("anta").GetComponent<Animator>().runtimeAnimatorController);
			Assert.Equal((Color)new Color32(60, 40, 20, 255), GameObject.Find("schienale").GetComponent<Renderer>().sharedMaterial.color);

			// two teleports with triggers, plant lines hidden, baseboards on their walls, the avatar at the observer
			GameObject[] tp = Engine.Objects.Where(o => o.GetComponent<teleport>() != null).ToArray();
			Assert.Equal(2, tp.Length);
			Assert.All(tp, o => Assert.True(o.GetComponent<Collider>().isTrigger));
			GameObject[] linee = Engine.Objects.Where(o => o.name.StartsWith("Electrical_") || o.name.StartsWith("Plumbing_") || o.name.StartsWith("Gas_")).ToArray();
			// The demo holds four plant lines, all inactive until the plants button turns them on.
			Assert.Equal(4, linee.Length);
			Assert.All(linee, o => Assert.False(o.activeSelf));
			Assert.Equal("Muro_1", GameObject.Find("Zoccolino_16").transform.parent.name);
			Assert.Equal("Muro_3", GameObject.Find("Zoccolino_17").transform.parent.name);
			Assert.Equal(new Vector3(5, 0, 2), v.app.osservatore.transform.position);
			Assert.Equal(new Vector3(5, 0, 2), GameObject.Find("avatar").transform.position);

			// the microtutorial's three pages, then never again
			v.ChiudiAiuto();
			Assert.False(v.Mostra(v.Loc("234").ToUpper()));
			// Level 3 is stored, so a new start skips the microtutorial.
			Assert.Equal(3, PlayerPrefs.GetInt("microtutlevel"));
			v.Avvia();
			v.Entra();
			Assert.True(GameObject.Find("Muro_1") != null);
			Assert.Null(v.Trova(v.Loc("231").ToUpper()));
		}
	}

	[Fact]
	public void SenzaServizioSoloLAvvisoFatale()
	{
		using (Visitatore v = new Visitatore(offline: true))
		{
			v.Entra();
			Assert.True(v.Mostra("WARNING"));
			// Text ?? Texture matches a button drawn with either. QUIT must be the only one.
			Assert.Equal(new[] { "QUIT" }, GUI.Controls.Where(c => c.Kind == "Button").Select(c => c.Text ?? c.Texture));
			v.Premi("QUIT");
			Assert.True(Application.QuitCalled);
			// Nothing of a house is built when the service cannot be reached.
			Assert.Empty(Engine.Objects.Where(o => o.GetComponent<data>() != null));
		}
	}

	// A shared project with no walls, then a share whose project is gone ("{}"): nothing, and no error
	[Fact]
	public void UnProgettoVuotoNonCaricaNulla()
	{
		using (Visitatore v = new Visitatore(url: "https://app.example/Vu0t0Pr6"))
		{
			foreach (string id in new[] { "206", "207" })
			{
				if (id == "207")
					v.Avvia("https://app.example/El1m1n7x");
				v.Entra();
				// fileid names the project the share resolved to. haveloaded must be set even
				// though nothing was built.
				Assert.Equal(id, v.app.fileid);
				Assert.True(v.app.haveloaded);
				Assert.Empty(Engine.Objects.Where(o => o.GetComponent<data>() != null));
				// No warning, no message and an empty log: an empty or missing project is not an
				// error.
				Assert.False(v.app.warnreq);
				Assert.False(v.Mostra(v.Loc("55")));
				Assert.Equal(string.Empty, v.app.logmessage);
			}
		}
	}

	static data Dati(string nome)
	{
		return GameObject.Find(nome).GetComponent<data>();
	}

	// Area of the mesh's first submesh (the top) seen from above
	static float Area(string nome)
	{
		Mesh m = GameObject.Find(nome).GetComponent<MeshFilter>().sharedMesh;
		Vector3[] p = m.vertices;
		int[] t = m.GetTriangles(0);
		float a = 0;
		for (int i = 0; i < t.Length; i += 3)
			a += Math.Abs(Vector3.Cross(p[t[i + 1]] - p[t[i]], p[t[i + 2]] - p[t[i]]).y) / 2;
		return a;
	}
}
