// Stand-in for UnityEngine (Unity's engine): WWW and WWWForm, real HTTP requests on HttpClient that run
// beside the frames. Setting: with UNITY_WWW_REDIRECT=BASE, a request for https://HOST/PATH goes to BASE/HOST/PATH.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		static int pending;
		// requests started and not done
		public static int Pending { get { return Volatile.Read(ref pending); } }

		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done;
		byte[] data = new byte[0];
		string fault;

		public string url { get; private set; }
		public bool isDone { get { return done; } }
		// null on success
		public string error { get { return done ? fault : null; } }
		public byte[] bytes { get { return done ? data : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture { get { return Image(); } }
		public Texture2D textureNonReadable { get { return Image(); } }

		public WWW(string url) : this(url, null) { }

		// with a form: a POST of its fields
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			Interlocked.Increment(ref pending);
			Task.Run(() => Fetch(form));
		}

		// the stand-in's AudioClip holds no samples
		public AudioClip GetAudioClip(bool threeD) { return new AudioClip(); }

		// aborts a request still running
		public void Dispose() { cancel.Cancel(); }

		async Task Fetch(WWWForm form)
		{
			try
			{
				using HttpRequestMessage req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, Target(url));
				if (form != null)
					req.Content = new FormUrlEncodedContent(form.fields);
				using HttpResponseMessage res = await client.SendAsync(req, cancel.Token);
				data = await res.Content.ReadAsByteArrayAsync(cancel.Token);
				if (!res.IsSuccessStatusCode)
					fault = (int)res.StatusCode + " " + (res.ReasonPhrase ?? res.StatusCode.ToString());
			}
			catch (HttpRequestException e)
			{
				fault = e.HttpRequestError == HttpRequestError.NameResolutionError ? "Cannot resolve destination host" : "Cannot connect to destination host";
			}
			catch (Exception e)
			{
				fault = cancel.IsCancellationRequested ? "Aborted" : e is TaskCanceledException ? "Request timeout" : e.Message;
			}
			finally
			{
				done = true;
				Interlocked.Decrement(ref pending);
			}
		}

		// the environment is read at each request
		static string Target(string url)
		{
			const string https = "https://";
			string to = Environment.GetEnvironmentVariable("UNITY_WWW_REDIRECT");
			if (string.IsNullOrEmpty(to) || !url.StartsWith(https, StringComparison.OrdinalIgnoreCase))
				return url;
			return to.TrimEnd('/') + "/" + url.Substring(https.Length);
		}

		Texture2D Image()
		{
			Texture2D t = new Texture2D(2, 2);
			t.LoadImage(bytes);
			return t;
		}
	}

	// fields sent as application/x-www-form-urlencoded
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}
}
