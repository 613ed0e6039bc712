using System.Linq;
using UnityEngine;
using Xunit;

// The start: intro, the demo for a guest, the service unreachable
public class AvvioTests
{
	[Fact]
	public void LIntroApreIlViewer()
	{
		using (Visitatore v = new Visitatore())
		{
			Assert.Equal("Intro", Engine.ActiveScene);
			v.Premi("SPIEGAZIONI DIFFERENZA EDITOR - APP MOBILE");
			Assert.Equal("Viewer", Engine.ActiveScene);
			Assert.NotNull(GameObject.Find("MainObject").GetComponent<click>());
		}
	}
}
