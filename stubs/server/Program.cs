// Stands in for the Home 3D web service as a console program:
// dotnet run --project stubs/server -- --port 8080 [--data DIR]  (serves on 127.0.0.1 until Ctrl+C)
using System;
using System.IO;
using System.Threading;

namespace Server
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = 8080;
			string data = Path.Combine(AppContext.BaseDirectory, "data");
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--port")
					port = int.Parse(args[++i]);
				else if (args[i] == "--data")
					data = args[++i];
			}
			using (Servizio servizio = new Servizio(port, data))
			{
				ManualResetEventSlim fine = new ManualResetEventSlim();
				Console.CancelKeyPress += (s, e) => { e.Cancel = true; fine.Set(); };
				Console.WriteLine("Home 3D service on " + servizio.BaseUrl + " (data: " + servizio.DataDir + ")");
				fine.Wait();
			}
		}
	}
}
