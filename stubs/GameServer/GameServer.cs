// Stand-in for the game's servers: an HTTPS server on 127.0.0.1 (self-signed certificate made at start).
// POST <base>        — the cloud-save and community actions (CloudStore), form fields as the client sends them.
// GET  <base>SpaceCommander/<platform>/<file> — GameConfig.txt, language files and the games-promo list from a folder;
//      a GamesPromoFile entry of GameConfig.txt that is a bare file name is served as a full address on this server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace SpaceCommander.GameServer
{
	public sealed class GameServer : IDisposable
	{
		public const string GameFolder = "SpaceCommander";

		WebApplication app;

		// "https://127.0.0.1:<port>/"
		public string BaseUrl { get; private set; }
		public int Port { get; private set; }
		public X509Certificate2 Certificate { get; private set; }
		// the certificate as PEM, for clients that trust it by file (SPACECOMMANDER_SERVER_CERT)
		public string CertificatePemPath { get; private set; }
		public string ContentFolder { get; private set; }
		public CloudStore Store { get; } = new CloudStore();
		// cancelled when the server is asked to stop (Stop, or Ctrl+C / SIGTERM to the program)
		public System.Threading.CancellationToken Stopping => app.Lifetime.ApplicationStopping;

		// Starts on 127.0.0.1:port (0 = a free port). contentFolder: where GameConfig.txt and the language files are
		// (default 001_Assets/Resources/Localization of the repository). certificatePemPath: where to write the
		// certificate (default a file in the temp folder).
		public static GameServer Start(int port = 0, string contentFolder = null, string certificatePemPath = null)
		{
			GameServer server = new GameServer();
			server.ContentFolder = contentFolder ?? FindDefaultContentFolder();
			server.Certificate = ServerCertificate.Create();
			server.CertificatePemPath = certificatePemPath ?? Path.Combine(Path.GetTempPath(), "spacecommander-gameserver-" + Guid.NewGuid().ToString("N") + ".pem");
			File.WriteAllText(server.CertificatePemPath, server.Certificate.ExportCertificatePem());

			WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
			builder.Logging.ClearProviders();
			builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port, l => l.UseHttps(server.Certificate)));
			server.app = builder.Build();
			server.app.Run(server.Serve);
			server.app.StartAsync().GetAwaiter().GetResult();

			string address = server.app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
			server.Port = new Uri(address).Port;
			server.BaseUrl = "https://127.0.0.1:" + server.Port + "/";
			return server;
		}

		public void Stop()
		{
			if (app == null)
				return;
			app.StopAsync().GetAwaiter().GetResult();
			((IDisposable)app).Dispose();
			app = null;
			if (File.Exists(CertificatePemPath))
				File.Delete(CertificatePemPath);
		}

		public void Dispose() => Stop();

		static string FindDefaultContentFolder()
		{
			string resources = Environment.GetEnvironmentVariable("UNITY_RESOURCES_ROOT");
			if (Directory.Exists(resources ?? ""))
				return Path.Combine(resources, "Localization");
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					string candidate = Path.Combine(dir.FullName, "001_Assets", "Resources", "Localization");
					if (Directory.Exists(Path.Combine(dir.FullName, "001_Assets")))
						return candidate;
				}
			return Path.Combine(Directory.GetCurrentDirectory(), "001_Assets", "Resources", "Localization");
		}

		async Task Serve(HttpContext ctx)
		{
			HttpRequest req = ctx.Request;
			if (HttpMethods.IsPost(req.Method) && req.HasFormContentType)
			{
				IFormCollection form = await req.ReadFormAsync();
				Dictionary<string, string> fields = form.ToDictionary(f => f.Key, f => f.Value.ToString());
				await Reply(ctx, 200, Store.Handle(fields));
				return;
			}
			if (HttpMethods.IsGet(req.Method))
			{
				string[] parts = req.Path.Value.Trim('/').Split('/');
				if (parts.Length == 3 && parts[0] == GameFolder && IsPlainName(parts[2]))
				{
					string file = Path.Combine(ContentFolder, parts[2]);
					if (File.Exists(file))
					{
						string text = File.ReadAllText(file);
						if (parts[2] == "GameConfig.txt")
							text = AbsolutePromoFile(text, BaseUrl + GameFolder + "/" + parts[1] + "/");
						await Reply(ctx, 200, text);
						return;
					}
				}
				await Reply(ctx, 404, "Not found");
				return;
			}
			await Reply(ctx, 400, "Bad request");
		}

		static bool IsPlainName(string name)
		{
			return name.Length > 0 && name != "." && name != ".." && name.IndexOfAny(new[] { '/', '\\' }) < 0;
		}

		static string AbsolutePromoFile(string config, string folderUrl)
		{
			string[] lines = config.Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				string line = lines[i].TrimEnd('\r');
				int eq = line.IndexOf('=');
				if (eq > 0 && line.Substring(0, eq).Trim() == "GamesPromoFile")
				{
					string value = line.Substring(eq + 1).Trim();
					if (value.Length > 0 && !value.Contains("://"))
						lines[i] = line.Substring(0, eq + 1) + folderUrl + value + (lines[i].EndsWith("\r") ? "\r" : "");
				}
			}
			return string.Join("\n", lines);
		}

		static Task Reply(HttpContext ctx, int status, string text)
		{
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = "text/plain; charset=utf-8";
			return ctx.Response.WriteAsync(text, Encoding.UTF8);
		}
	}
}
