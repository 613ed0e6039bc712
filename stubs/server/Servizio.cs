// Stands in for the Home 3D web service that the app calls (services, api, app, backend, viewer, models and
// storage .example) and for Facebook's picture API. Every answer is computed from the files of the data folder
// and the request; what the app changes (accounts created or disabled, mails sent) is kept in memory.
// A request for https://HOST/PATH?QUERY arrives as http://127.0.0.1:PORT/HOST/PATH?QUERY.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;
using Risposta = (int Stato, string Tipo, byte[] Corpo);

namespace Server
{
	// An account of the service (users.json) with what the app changes in it
	public sealed class Account
	{
		public string Email, Password, Token, FirstName, LastName, Typology;
		public bool Verified, Enabled, Superadmin;
		public DateTime Registered;

		// days since the registration: the app grants 15 of them to an unverified account
		public int VerifiedDay { get { return (int)(DateTime.Now - Registered).TotalDays; } }
	}

	// A mail that the service sent (it is printed to the console)
	public sealed class Mail
	{
		public string To, Subject, Body;

		public override string ToString()
		{
			return "To: " + To + "\nSubject: " + Subject + "\n" + Body;
		}
	}

	public sealed class Servizio : IDisposable
	{
		public int Port { get; private set; }
		public string DataDir { get; private set; }
		public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }

		static readonly JsonSerializerOptions opzioni = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		static readonly Risposta nontrovato = (404, "text/plain", Encoding.UTF8.GetBytes("Not Found"));

		readonly object sync = new object();
		readonly List<Account> accounts = new List<Account>();
		readonly List<Mail> mails = new List<Mail>();
		readonly string regkey;
		readonly JsonArray catalogue, projects;
		readonly JsonObject models, finishes;
		readonly HttpListener listener = new HttpListener();
		readonly Thread thread;
		readonly Random random = new Random();

		public Servizio(int port) : this(port, Path.Combine(AppContext.BaseDirectory, "data"))
		{
		}

		// port 0 takes a free loopback port (Port tells which)
		public Servizio(int port, string dataDir)
		{
			DataDir = Path.GetFullPath(dataDir);
			JsonNode users = Load("users.json");
			regkey = (string)users["regkey"];
			foreach (JsonNode u in users["accounts"].AsArray())
			{
				accounts.Add(new Account
				{
					Email = (string)u["email"], Password = (string)u["password"], Token = (string)u["token"],
					FirstName = (string)u["first_name"], LastName = (string)u["last_name"],
					Verified = (bool)u["verified"], Enabled = (bool)u["enabled"], Superadmin = (bool)u["superadmin"],
					Registered = DateTime.Parse((string)u["registered"], CultureInfo.InvariantCulture)
				});
			}
			catalogue = Load("catalogue.json").AsArray();
			models = Load("models.json").AsObject();
			projects = Load("projects.json").AsArray();
			finishes = Load("finishes.json").AsObject();

			if (port == 0)
			{
				TcpListener prova = new TcpListener(IPAddress.Loopback, 0);
				prova.Start();
				port = ((IPEndPoint)prova.LocalEndpoint).Port;
				prova.Stop();
			}
			Port = port;
			listener.Prefixes.Add(BaseUrl + "/");
			listener.Start();
			thread = new Thread(Serve) { IsBackground = true, Name = "Servizio" };
			thread.Start();
		}

		// the accounts as they are now (the ones of users.json and the new ones)
		public IReadOnlyList<Account> Accounts
		{
			get { lock (sync) return accounts.ToArray(); }
		}

		// the mails sent so far
		public IReadOnlyList<Mail> Mails
		{
			get { lock (sync) return mails.ToArray(); }
		}

		public void Dispose()
		{
			if (!listener.IsListening)
				return;
			listener.Stop();
			listener.Close();
			thread.Join();
		}

		JsonNode Load(string file)
		{
			return JsonNode.Parse(File.ReadAllText(Path.Combine(DataDir, file)));
		}

		// one request at a time, until Dispose stops the listener
		void Serve()
		{
			while (true)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				Risposta r;
				try
				{
					r = Handle(ctx.Request);
				}
				catch (Exception e)
				{
					r = (500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
				}
				try
				{
					ctx.Response.StatusCode = r.Stato;
					ctx.Response.ContentType = r.Tipo;
					ctx.Response.ContentLength64 = r.Corpo.Length;
					ctx.Response.OutputStream.Write(r.Corpo, 0, r.Corpo.Length);
					ctx.Response.Close();
				}
				catch (Exception)
				{
				}
			}
		}

		Risposta Handle(HttpListenerRequest req)
		{
			string[] parti = req.Url.AbsolutePath.TrimStart('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
			string host = parti[0];
			NameValueCollection q = req.QueryString;
			NameValueCollection form = ReadForm(req);

			if (parti.Length == 3 && parti[1] == "rest" && parti[2] == "services.php")
				return Metodo(host, q["m"], q, form);
			if (host == "models.example" && parti.Length == 3 && parti[1] == "modelnew" && parti[2].EndsWith(".h3d"))
				return Modello(parti[2].Substring(0, parti[2].Length - 4));
			if (host == "storage.example" && parti.Length == 3 && Sicuro(parti[1]))
				return Archivio(Path.Combine(DataDir, "storage", parti[1]), parti[2]);
			if (host == "graph.facebook.com" && parti.Length == 3 && parti[2] == "picture")
				return Foto(parti[1]);
			return nontrovato;
		}

		// method m of HOST/rest/services.php, with the query q and the POST form f
		Risposta Metodo(string host, string m, NameValueCollection q, NameValueCollection f)
		{
			switch (host + " " + m)
			{
				case "services.example sy_localemobile":
					return Archivio(Path.Combine(DataDir, "strings"), q["lang"] + ".json");
				case "services.example get_plants":
					return Archivio(DataDir, "plants.json");
				case "api.example object_model":
					return Json(Catalogo(f["id"], false));
				case "api.example users_textures":
					JsonArray utente = Catalogo(q["bag"], true);
					return Json(utente.Count > 0 ? (JsonNode)utente : new JsonObject { ["response"] = "false" });
				case "app.example get_capitolato":
					JsonNode voce = projects.FirstOrDefault(p => (string)p["id"] == q["id"]);
					JsonNode finiture = voce == null || voce["finishes"] == null ? null : finishes[(string)voce["finishes"]];
					return Json(finiture == null ? string.Empty : finiture.ToJsonString(opzioni));
				case "app.example load_project":
					Risposta progetto = Archivio(Path.Combine(DataDir, "projects"), q["id"] + ".json");
					return progetto.Stato == 200 ? progetto : Json("{}");
				case "backend.example get_info_user":
					return InfoUtente(Accedi(f));
				case "backend.example new_account":
					return NuovoAccount(f["email"], f["password"], f["typology"]);
				case "backend.example disable_account":
					return Disabilita(Accedi(f));
				case "backend.example send_verification_mail":
					return MailVerifica(Accedi(f));
				case "backend.example get_id_share":
					JsonNode condiviso = projects.FirstOrDefault(p => !string.IsNullOrEmpty(f["token"]) && (string)p["share"] == f["token"]);
					if (condiviso == null)
						return Json(new JsonObject { ["response"] = false });
					return Json(new JsonObject { ["response"] = true, ["data"] = new JsonObject { ["id_users_project"] = (string)condiviso["id"] } });
				case "backend.example list_project":
					return ListaProgetti(q["unity"]);
				case "viewer.example preview":
					return Archivio(Path.Combine(DataDir, "previews"), q["id"] + ".png");
			}
			return nontrovato;
		}

		// catalogue records with those RecIds, in that order (only the users' "u_" textures when utente);
		// a model's variants, animation and extra go out as JSON strings, "null" when it has none
		JsonArray Catalogo(string ids, bool utente)
		{
			JsonArray r = new JsonArray();
			foreach (string id in (ids ?? string.Empty).Split(','))
			{
				JsonNode rec = catalogue.FirstOrDefault(c => (string)c["RecId"] == id);
				if (rec == null || utente != id.StartsWith("u_"))
					continue;
				JsonObject copia = rec.DeepClone().AsObject();
				if (copia["modelType"] != null)
				{
					foreach (string k in new[] { "variants", "animation", "extra" })
						copia[k] = copia[k] == null ? "null" : copia[k].ToJsonString(opzioni);
				}
				r.Add(copia);
			}
			return r;
		}

		Account Accedi(NameValueCollection f)
		{
			lock (sync)
				return accounts.FirstOrDefault(a => string.Equals(a.Email, f["email"], StringComparison.OrdinalIgnoreCase) && a.Password == f["password"]);
		}

		Risposta InfoUtente(Account a)
		{
			if (a == null)
				return Json(new JsonObject { ["response"] = false });
			JsonObject data = new JsonObject
			{
				["token"] = a.Token, ["verified"] = a.Verified ? "1" : "0", ["verifiedDay"] = a.VerifiedDay.ToString(),
				["enabled"] = a.Enabled ? "1" : "0", ["superadmin"] = a.Superadmin ? "1" : "0",
				["first_name"] = a.FirstName, ["last_name"] = a.LastName
			};
			return Json(new JsonObject { ["response"] = true, ["data"] = data });
		}

		// a new unverified account with a generated password, sent by mail; refused for a used email or a wrong key
		Risposta NuovoAccount(string email, string chiave, string tipologia)
		{
			email = (email ?? string.Empty).Trim();
			lock (sync)
			{
				if (chiave != regkey || !email.Contains('@') || accounts.Any(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase)))
					return Json(new JsonObject { ["response"] = false });
				Account nuovo = new Account { Email = email, Password = Codice(8), Token = Codice(24), Typology = tipologia, Enabled = true, Registered = DateTime.Now };
				accounts.Add(nuovo);
				Invia(email, "Home 3D: your new account", "Your password: " + nuovo.Password + "\n" + Verifica(nuovo));
				return Json(new JsonObject { ["response"] = true, ["password"] = nuovo.Password });
			}
		}

		Risposta Disabilita(Account a)
		{
			if (a == null)
				return Json(new JsonObject { ["response"] = false, ["error"] = "wrong email or password" });
			lock (sync)
				a.Enabled = false;
			return Json(new JsonObject { ["response"] = true });
		}

		Risposta MailVerifica(Account a)
		{
			if (a == null)
				return Json(new JsonObject { ["response"] = false, ["error"] = "wrong email or password" });
			if (a.Verified)
				return Json(new JsonObject { ["response"] = false, ["error"] = "account already verified" });
			Invia(a.Email, "Home 3D: verify your account", Verifica(a));
			return Json(new JsonObject { ["response"] = true });
		}

		static string Verifica(Account a)
		{
			return "Verify your account: https://backend.example/verify?token=" + a.Token;
		}

		void Invia(string to, string subject, string body)
		{
			Mail mail = new Mail { To = to, Subject = subject, Body = body };
			lock (sync)
				mails.Add(mail);
			Console.WriteLine("--- mail sent ---\n" + mail + "\n-----------------");
		}

		// the user's projects (revisions under the project they revise), or {"response":"..."} when there are none
		Risposta ListaProgetti(string token)
		{
			Account a;
			lock (sync)
				a = accounts.FirstOrDefault(x => !string.IsNullOrEmpty(token) && x.Token == token);
			if (a == null)
				return Json(new JsonObject { ["response"] = "unknown user" });
			JsonArray lista = new JsonArray();
			foreach (JsonNode p in projects.Where(p => (string)p["owner"] == a.Email && p["revision_of"] == null))
			{
				JsonObject voce = Voce(p);
				foreach (JsonNode r in projects.Where(r => (string)r["revision_of"] == (string)p["id"]))
					voce["rev"].AsArray().Add(Voce(r));
				lista.Add(voce);
			}
			return Json(lista.Count > 0 ? (JsonNode)lista : new JsonObject { ["response"] = "no projects" });
		}

		static JsonObject Voce(JsonNode p)
		{
			return new JsonObject
			{
				["id"] = (string)p["id"], ["name"] = (string)p["name"], ["user"] = (string)p["user"],
				["fbid"] = (string)p["fbid"], ["signature"] = (string)p["signature"], ["rev"] = new JsonArray()
			};
		}

		// Facebook's picture API: where the user's picture is
		Risposta Foto(string fbid)
		{
			string cartella = Path.Combine(DataDir, "storage", "pictures");
			if (!Sicuro(fbid) || !Directory.Exists(cartella) || Directory.GetFiles(cartella, fbid + ".*").Length == 0)
				return nontrovato;
			string nome = Path.GetFileName(Directory.GetFiles(cartella, fbid + ".*")[0]);
			// This stub ignores the query and always answers with JSON holding only data.url.
			// Facebook's real picture endpoint redirects to the image itself unless redirect=false
			// is asked. With redirect=false, its JSON also carries height, width and is_silhouette
			// beside the url.
			return Json(new JsonObject { ["data"] = new JsonObject { ["url"] = "https://storage.example/pictures/" + nome } });
		}

		Risposta Modello(string id)
		{
			JsonNode nodi = models[id];
			if (nodi == null)
				return nontrovato;
			return (200, "application/octet-stream", H3d.Scrivi(nodi.AsArray()));
		}

		// a file of the folder by its name, or by its name without the extension
		static Risposta Archivio(string cartella, string nome)
		{
			if (!Sicuro(nome) || !Directory.Exists(cartella))
				return nontrovato;
			string file = Path.Combine(cartella, nome);
			if (!File.Exists(file))
				file = Directory.GetFiles(cartella, nome + ".*").FirstOrDefault();
			if (file == null)
				return nontrovato;
			string tipo;
			switch (Path.GetExtension(file))
			{
				case ".png": tipo = "image/png"; break;
				case ".json": tipo = "application/json; charset=utf-8"; break;
				case ".wav": tipo = "audio/wav"; break;
				case ".ogg": tipo = "audio/ogg"; break;
				default: tipo = "application/octet-stream"; break;
			}
			return (200, tipo, File.ReadAllBytes(file));
		}

		static bool Sicuro(string nome)
		{
			return !string.IsNullOrEmpty(nome) && !nome.Contains("..") && nome.IndexOfAny(new[] { '/', '\\', '*', '?', '\0' }) < 0;
		}

		static Risposta Json(JsonNode n)
		{
			return Json(n.ToJsonString(opzioni));
		}

		static Risposta Json(string testo)
		{
			return (200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(testo));
		}

		string Codice(int n)
		{
			const string segni = "abcdefghijkmnpqrstuvwxyz23456789";
			lock (random)
				return new string(Enumerable.Range(0, n).Select(i => segni[random.Next(segni.Length)]).ToArray());
		}

		// the POST fields, sent url-encoded or as multipart/form-data
		static NameValueCollection ReadForm(HttpListenerRequest req)
		{
			if (!req.HasEntityBody)
				return new NameValueCollection();
			string corpo;
			using (StreamReader sr = new StreamReader(req.InputStream, Encoding.UTF8))
				corpo = sr.ReadToEnd();
			string tipo = req.ContentType ?? string.Empty;
			if (!tipo.StartsWith("multipart/form-data"))
				return HttpUtility.ParseQueryString(corpo);
			NameValueCollection form = new NameValueCollection();
			string confine = "--" + tipo.Substring(tipo.IndexOf("boundary=") + 9).Split(';')[0].Trim('"');
			foreach (string parte in corpo.Split(confine))
			{
				int testa = parte.IndexOf("\r\n\r\n");
				int nome = parte.IndexOf("name=\"");
				if (testa < 0 || nome < 0 || nome > testa)
					continue;
				string valore = parte.Substring(testa + 4);
				form[parte.Substring(nome + 6, parte.IndexOf('"', nome + 6) - nome - 6)] = valore.EndsWith("\r\n") ? valore.Substring(0, valore.Length - 2) : valore;
			}
			return form;
		}
	}
}
