using System.Linq;
using UnityEngine;
using Xunit;

// Accounts: log in, sign up, log out
public class AccountTests
{
	const string mario = "mario.rossi@example.com";

	// A wrong password gets the app's message, the right one the welcome and the session, and a new start is logged in at once
	[Fact]
	public void Accesso()
	{
		using (Visitatore v = new Visitatore())
		{
			v.Accedi(mario, "mare2019");
			Assert.True(v.Mostra(v.Loc("123")));
			// A refused login must leave no session in PlayerPrefs.
			Assert.False(PlayerPrefs.HasKey("loggedin"));

			v.Click(GUI.Controls.First(c => c.Kind == "Password"));
			// The backspace drops the last character of the wrong password and 8 replaces it, so
			// the stored pass reads "mare2018".
			v.Scrivi("\b8");
			v.Premi(v.Loc("18"));
			v.Idle();
			Assert.True(v.Mostra(v.Loc("40") + " Mario Rossi"));
			Assert.Equal("true", PlayerPrefs.GetString("loggedin"));
			Assert.Equal(mario, PlayerPrefs.GetString("user"));
			Assert.Equal("mare2018", PlayerPrefs.GetString("pass"));
			Assert.Equal("t5c1e9a70mario", PlayerPrefs.GetString("usertoken"));

			// the new start: the welcome, then the user's projects
			v.Avvia();
			v.Entra();
			Assert.True(v.Mostra(v.Loc("40") + " Mario Rossi"));
			Assert.True(v.Mostra(v.Loc("241").ToUpper()));
			Assert.True(v.Mostra("Casa al mare"));
		}
	}

	// Unverified past the 15 days: the account is disabled, and the button sends the mail again
	[Fact]
	public void NonVerificatoDisabilitato()
	{
		using (Visitatore v = new Visitatore())
		{
			const string luca = "luca.bianchi@example.com";
			v.Accedi(luca, "luca2018");
			Assert.True(v.Mostra(v.Loc("59")));
			Assert.False(v.servizio.Accounts.Single(a => a.Email == luca).Enabled);
			Assert.Empty(v.servizio.Mails);

			v.Premi(v.Loc("61"));
			v.Idle();
			Assert.Equal(luca, v.servizio.Mails.Single().To);
			Assert.True(v.Mostra(v.Loc("103")));
			Assert.False(PlayerPrefs.HasKey("loggedin"));
		}
	}

	// Sign up waits for the confirmation; a used email is refused, a new one gets its account and is logged in
	[Fact]
	public void Iscrizione()
	{
		using (Visitatore v = new Visitatore())
		{
			v.Invito();
			v.Premi("signin");
			foreach (string email in new[] { mario, "nuovo@example.com" })
			{
				v.Scrivi(email);	// the field selects its text on focus: typing replaces it
				// The second TextArea must repeat the email. The button stays disabled until the
				// last character makes the two match.
				v.Click(GUI.Controls.Where(c => c.Kind == "TextArea").ElementAt(1));
				v.Scrivi(email.Substring(0, email.Length - 1));
				Assert.False(v.Trova(v.Loc("54")).Enabled);
				v.Scrivi(email.Substring(email.Length - 1));
				v.Premi(v.Loc("54"));
				v.Idle();
				// Only the used address gets the refusal. The loop then goes on to sign up the new
				// one.
				if (email == mario)
					Assert.True(v.Mostra(v.Loc("90")));
			}
			Assert.True(v.Mostra(v.Loc("88")));
			Assert.True(v.Mostra(v.Loc("40")));
			Assert.Equal("nuovo@example.com", PlayerPrefs.GetString("user"));
			// The password kept in PlayerPrefs must be the one the service stored for the new
			// account.
			Assert.Equal(PlayerPrefs.GetString("pass"), v.servizio.Accounts.Single(a => a.Email == "nuovo@example.com").Password);
		}
	}

	// Log out: the session leaves PlayerPrefs
	[Fact]
	public void Uscita()
	{
		using (Visitatore v = new Visitatore())
		{
			v.Accedi(mario, "mare2018");
			v.Premi("logocirc");
			v.Premi("logout");
			v.Frames(1);	// the panel takes its scale a frame after it opens
			v.Premi(v.Loc("16"));
			// All five keys must be gone, not only the login flag.
			foreach (string chiave in new[] { "loggedin", "user", "pass", "usertoken", "userdata" })
				Assert.False(PlayerPrefs.HasKey(chiave), chiave);

			// with the choice of navigation on, the next start walks as by default
			PlayerPrefs.SetString("navchoiceenabled", "True");
			// Saved before Avvia, so the new start reads it.
			PlayerPrefs.Save();
			v.Avvia();
			v.Entra();
			Assert.Equal(1, v.app.navmode);
		}
	}
}
