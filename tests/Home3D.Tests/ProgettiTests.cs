using System.Linq;
using UnityEngine;
using Xunit;

// Projects: the gallery and its revisions, shared links, a missing model, the empty gallery
public class ProgettiTests
{
	// Logged in with that account, the gallery open
	static void Galleria(Visitatore v, string email, string password)
	{
		v.Accedi(email, password);
		v.Premi("logocirc");
		v.Premi("load1");
		v.Idle();
	}

	static string Anteprima(string id)
	{
		return "https://viewer.example/rest/services.php?m=preview&id=" + id;
	}

	// the first wall of project 201 is 5 m long (the demo's 10 m)
	static float MuroUno()
	{
		// Bounds of the shared mesh are in its own units, so the object's scale does not count.
		return GameObject.Find("Muro_1").GetComponent<MeshFilter>().sharedMesh.bounds.size.x;
	}

	// Mario's projects with their previews; the revisions by Anna and back; one opens
	[Fact]
	public void GalleriaERevisioni()
	{
		using (Visitatore v = new Visitatore())
		{
			Galleria(v, "mario.rossi@example.com", "mare2018");
			// The gallery names each preview texture by its preview address, and the order of the
			// list is checked too.
			Assert.Equal(new[] { Anteprima("201"), Anteprima("202") }, v.app.pnglist.Select(t => t.name));
			Assert.NotNull(v.Trova(Anteprima("201")));

			v.Premi(v.Loc("237"));
			v.Idle();
			// Labels from the localisation table are drawn in capitals, so the lookups upper-case
			// them.
			Assert.True(v.Mostra(v.Loc("242").ToUpper()));
			Assert.NotNull(v.Trova(Anteprima("203")));
			Assert.True(v.Mostra("Anna Verdi, 15/03/2018"));
			Assert.NotNull(v.Trova("10002", "Texture"));

			v.Premi(v.Loc("239"));
			v.Idle();
			Assert.True(v.Mostra(v.Loc("241").ToUpper()));
			v.Premi(v.Loc("240").ToUpper());
			v.Idle();
			Assert.Equal("201", v.app.fileid);
			// The third argument is a precision in decimal places: 5 ± 0.005 passes.
			Assert.Equal(5f, MuroUno(), 2);
		}
	}

	// A shared link at the start opens its project
	[Fact]
	public void LinkCondiviso()
	{
		using (Visitatore v = new Visitatore(url: "https://viewer.example/share/k7Qm2xR4"))
		{
			v.Entra();
			Assert.Equal("201", v.app.fileid);
			Assert.Equal(5f, MuroUno(), 2);
		}
	}

	// A link with a bad token, handed to the running app as the phone's side does: the error, the demo stays
	// (at a cold start the demo's Initialize clears the warning as soon as the start is done)
	[Fact]
	public void LinkNonValido()
	{
		using (Visitatore v = new Visitatore())
		{
			v.Entra();
			// This runs after the start, so nothing clears the warning before the asserts.
			v.app.WakeupFromURL("https://viewer.example/share/zzzz");
			v.Idle();
			Assert.True(v.Mostra(v.Loc("55")));
			Assert.True(v.Mostra(v.Loc("206")));
			Assert.Equal("121", v.app.fileid);
		}
	}

	// A model the service lacks becomes the placeholder sphere, listed for the superadmin
	[Fact]
	public void ModelloMancante()
	{
		using (Visitatore v = new Visitatore())
		{
			Galleria(v, "anna.verdi@example.com", "admin2018");
			v.Premi(v.Loc("240").ToUpper());
			v.Idle();
			Assert.True(v.Mostra("MISSING MODELS"));
			// The newlines on both sides match 360 only as a whole line of the list, not inside a
			// longer number.
			Assert.True(v.Mostra("\n360\n"));
			// Only the start of the mesh name is fixed.
			Assert.StartsWith("Sphere", GameObject.Find("6-Plant").GetComponent<MeshFilter>().sharedMesh.name);
		}
	}

	// A user without projects gets the loader's message
	[Fact]
	public void NessunProgetto()
	{
		using (Visitatore v = new Visitatore())
		{
			Galleria(v, "giulia.neri@example.com", "giulia2018");
			Assert.True(v.Mostra(v.Loc("84")));
		}
	}
}
