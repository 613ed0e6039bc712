/*
 * Tests the rate request and the share panel by driving the app through Visitatore, then reading
 * PlayerPrefs "rated" and Application.OpenedURLs. FinoA moves game time to absolute seconds, so
 * each test checks a deadline just before and just after it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Rate and share: the rate request after two minutes, the share panel's store link
public class CondivisioneTests
{
	// Game time until the given second (the app's clock, from its start)
	static void FinoA(Visitatore v, float secondi)
	{
		// Waits only the gap between the app's clock and the target, so FinoA(v, 118f) at
		// Time.time 30 waits 88 seconds.
		v.Attendi(secondi - Time.time);
	}

	[Fact]
	public void PiuTardiRichiedeDopoDueMinutiVotaApreLoStore()
	{
		using (Visitatore v = new Visitatore())
		{
			v.Entra();
			v.ChiudiAiuto();
			string richiesta = v.Loc("96");
			// 118 and 121 straddle the two-minute mark: the request is hidden before it and shown
			// after it.
			FinoA(v, 118f);
			Assert.False(v.Mostra(richiesta));
			FinoA(v, 121f);
			Assert.True(v.Mostra(richiesta));

			// later: asked again two minutes after
			v.Tocca(v.Loc("98"));
			Assert.Equal("False", PlayerPrefs.GetString("rated"));
			// The later press came near 121 s, so the next request falls between 239 and 242.
			FinoA(v, 239f);
			Assert.False(v.Mostra(richiesta));
			FinoA(v, 242f);
			Assert.True(v.Mostra(richiesta));

			// rate: the store link, and no more requests
			int aperti = Application.OpenedURLs.Count;
			v.Tocca(v.Loc("97"));
			Assert.Equal(aperti + 1, Application.OpenedURLs.Count);
			Assert.Equal(v.Loc("116"), Application.OpenedURLs.Last());
			Assert.Equal("True", PlayerPrefs.GetString("rated"));
			FinoA(v, 370f);
			Assert.False(v.Mostra(richiesta));
		}
	}

	[Fact]
	public void MaiPiuNonRichiedeNeppureAlNuovoAvvio()
	{
		using (Visitatore v = new Visitatore())
		{
			v.Entra();
			v.ChiudiAiuto();
			FinoA(v, 121f);
			int aperti = Application.OpenedURLs.Count;
			v.Tocca(v.Loc("114"));
			Assert.False(v.Mostra(v.Loc("96")));
			Assert.Equal(aperti, Application.OpenedURLs.Count);
			Assert.Equal("True", PlayerPrefs.GetString("rated"));

			// The restart keeps "rated" as True, so no request shows even past 121 s.
			v.Avvia();
			v.Entra();
			FinoA(v, 125f);
			Assert.False(v.Mostra(v.Loc("96")));
		}
	}

	[Fact]
	public void IlPannelloCondividiApreLoStore()
	{
		using (Visitatore v = new Visitatore())
		{
			v.Entra();
			v.ChiudiAiuto();
			v.Tocca("logocirc");
			v.Tocca("linkandroid");
			Assert.True(v.Mostra(v.Loc("91").ToUpper()));
			int aperti = Application.OpenedURLs.Count;
			v.Tocca("rate_en");
			Assert.Equal(aperti + 1, Application.OpenedURLs.Count);
			Assert.Equal(v.Loc("116"), Application.OpenedURLs.Last());
			Assert.Equal("True", PlayerPrefs.GetString("rated"));
			Assert.False(v.Mostra(v.Loc("91").ToUpper()));
		}
	}
}
