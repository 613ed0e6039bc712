using System.Linq;
using UnityEngine;
using Xunit;

// Finishes and variants: a long press on the selected element opens its panel, a pick changes its materials
public class FinitureTests
{
	// Holds the press on the point of the scene for more than a second
	static void PressioneLunga(Visitatore v, Vector3 punto)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(punto);
		// The screen point counts y from the bottom and the mouse from the top, hence the flip.
		v.Mouse(p.x, Screen.height - p.y, true);
		// 1.2 s is past the second a long press needs. The extra half second passes before the
		// checks.
		v.Attendi(1.2f);
		v.Mouse(p.x, Screen.height - p.y, false);
		v.Attendi(0.5f);
	}

	// The pick button on the row of that title
	static void Scegli(Visitatore v, string titolo)
	{
		GUI.Control riga = v.Trova(titolo, "Label");
		Assert.True(riga != null, "no row " + titolo + " in:\n" + string.Join("\n", GUI.Controls));
		// The pick button sits left of its label. The point 20 px left of the label, at its
		// vertical middle, must fall inside it.
		v.Click(GUI.Controls.First(c => c.Kind == "Button" && c.Rect.Contains(new Vector2(riga.Rect.x - 20, riga.Rect.y + riga.Rect.height / 2))));
	}

	static Material Faccia(string nome, int i)
	{
		// Index i is the material of submesh i. For the wall, 0 is the front face.
		return GameObject.Find(nome).GetComponent<Renderer>().sharedMaterials[i];
	}

	[Fact]
	public void UnaFinituraRifaLaFacciaDelMuro()
	{
		using (Visitatore v = new Visitatore())
		{
			v.Entra();
			v.ChiudiAiuto();
			// the front face of the wall with the door, beside the door
			PressioneLunga(v, new Vector3(7f, 2f, 7.9f));
			Assert.True(v.Mostra(v.Loc("68").ToUpper()));
			Assert.True(v.app.longpressicon.activeSelf);
			Assert.NotNull(Camera.main.GetComponent<GUILayer>());
			Assert.Equal("10", Faccia("Muro_3", 0).mainTexture.name);

			Scegli(v, "Tiles");
			Material m = Faccia("Muro_3", 0);
			Assert.Equal("12", m.mainTexture.name);
			Assert.Equal(new Color(1f, 1f, 1f, 60f / 255f), m.color);
			// Only the front face changes: face 1 keeps texture 2.
			Assert.Equal("2", Faccia("Muro_3", 1).mainTexture.name);

			// the close button hides the selection and the panel's layer
			v.Tocca("X");
			Assert.False(v.Mostra(v.Loc("68").ToUpper()));
			Assert.False(v.app.longpressicon.activeSelf);
			// Closing also removes the GUILayer that opening the panel added.
			Assert.Null(Camera.main.GetComponent<GUILayer>());
		}
	}

	[Fact]
	public void UnaVarianteDellArredoApplicaISuoiMateriali()
	{
		using (Visitatore v = new Visitatore())
		{
			v.Entra();
			v.ChiudiAiuto();
			// the sofa's seat, loaded with its variant "Blu"
			PressioneLunga(v, new Vector3(3f, 0.3f, 6.1f));
			Assert.True(v.Mostra(v.Loc("69").ToUpper()));
			Assert.Equal(new Color(60f / 255f, 40f / 255f, 20f / 255f), Faccia("schienale", 0).color);

			Scegli(v, "Red");
			Assert.Equal(new Color(200f / 255f, 40f / 255f, 40f / 255f), Faccia("seduta", 0).color);
			Assert.Equal("m_tessuto", Faccia("seduta", 0).mainTexture.name);
			Assert.Equal(Color.white, Faccia("schienale", 0).color);
			Assert.Equal("m_legno", Faccia("schienale", 0).mainTexture.name);
			// The sofa was loaded with variant 1. Picking Red makes it 0.
			Assert.Equal(0, GameObject.Find("11-Sofa").GetComponent<data>().variantnumb);

			// turned to the window, a press on its glass opens its variants, which go onto its frame, not the wall
			v.Tocca("X");
			// A drag to the left turns the view toward the window before the press.
			for (int x = 600; x >= 400; x -= 50)
				v.Mouse(x, 300, true);
			v.Mouse(400, 300, false);
			// The wall's materials before the pick, to prove the window's variant leaves them
			// alone.
			string muro = string.Join(",", GameObject.Find("Muro_2").GetComponent<Renderer>().sharedMaterials.Select(m => m.mainTexture.name + m.color));
			PressioneLunga(v, new Vector3(0f, 1.5f, 4f));
			Assert.True(v.Mostra(v.Loc("69").ToUpper()));
			Scegli(v, "White");
			Assert.Equal(new Color(245f / 255f, 245f / 255f, 245f / 255f), Faccia("cornice", 0).color);
			Assert.Null(Faccia("cornice", 0).mainTexture);
			Assert.Equal(muro, string.Join(",", GameObject.Find("Muro_2").GetComponent<Renderer>().sharedMaterials.Select(m => m.mainTexture.name + m.color)));
		}
	}
}
