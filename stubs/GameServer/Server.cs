// Stand-in for the game's server, started in-process: HTTP and a WebSocket on 127.0.0.1 (HttpListener). It answers
// LoginSystem's requests, serves the asset bundles AssetSystem downloads (the files of Data/AssetBundles, their list and
// manifest) and runs the commands DataSystem sends over WebSocketSystem. The master data are the JSON files of Data/.
// Use: var server = new GameServer.Server(); server.Start(); then point GAME_SERVER_HOST at server.Address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServer
{
	public class Server
	{
		const string BUNDLES = "/AssetBundles/";
		const string MANIFEST = "AssetBundleManifest";

		readonly HttpListener listener = new HttpListener();
		readonly List<Session> sessions = new List<Session>();
		readonly string bundleFolder;
		readonly Game game;
		int port;

		// Port 0 takes a free one. With a store file the server keeps its players there from one start to the next.
		public Server(int port = 0, string storeFile = null)
		{
			this.port = port;
			string data = Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "Data");
			bundleFolder = Path.Combine(data, "AssetBundles");
			game = new Game(data);
			if (storeFile != null) game.Open(storeFile);
		}

		// "127.0.0.1:PORT", the value for GAME_SERVER_HOST.
		public string Address
		{
			get { return "127.0.0.1:" + port; }
		}

		public void Start()
		{
			if (port == 0) {
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			listener.Prefixes.Add("http://" + Address + "/");
			listener.Start();
			Task.Run(accept);
		}

		public void Stop()
		{
			lock (sessions) {
				foreach (Session session in sessions) session.Close();
			}
			try {
				listener.Close();
			} catch (ObjectDisposedException) {
				// A connection that its client already dropped fails as it is closed; the listener is stopped all the same.
			}
		}

		async Task accept()
		{
			while (listener.IsListening) {
				HttpListenerContext context;
				try {
					context = await listener.GetContextAsync();
				} catch (Exception) {
					return;
				}
				_ = Task.Run(() => handle(context));
			}
		}

		async Task handle(HttpListenerContext context)
		{
			HttpListenerResponse response = context.Response;
			try {
				if (context.Request.IsWebSocketRequest) {
					Session session = new Session(game, (await context.AcceptWebSocketAsync(null)).WebSocket);
					lock (sessions) sessions.Add(session);
					await session.Run();
					lock (sessions) sessions.Remove(session);
					return;
				}
				string path = context.Request.Url.AbsolutePath;
				byte[] body;
				int bundles = path.IndexOf(BUNDLES, StringComparison.Ordinal);
				if (bundles >= 0) {
					body = bundle(Uri.UnescapeDataString(path.Substring(bundles + BUNDLES.Length)));
				} else {
					JsonObject request = JsonNode.Parse(context.Request.InputStream).AsObject();
					JsonObject reply = game.Http(path, request, "ws://" + Address + "/socket");
					body = reply == null ? null : Encoding.UTF8.GetBytes(reply.ToJsonString());
					response.ContentType = "application/json";
				}
				if (body == null) {
					response.StatusCode = 404;
				} else {
					response.OutputStream.Write(body, 0, body.Length);
				}
			} catch (Exception e) {
				Console.Error.WriteLine(context.Request.Url + ": " + e.Message);
				response.StatusCode = 400;
			}
			response.Close();
		}

		//=== asset bundles ===

		string[] bundleNames()
		{
			return Directory.GetFiles(bundleFolder, "*", SearchOption.AllDirectories)
				.Select(f => Path.GetRelativePath(bundleFolder, f).Replace('\\', '/')).OrderBy(n => n, StringComparer.Ordinal).ToArray();
		}

		// "<version>/list.txt": every bundle with its path under the folder; "AssetBundleManifest": the manifest bundle, each
		// bundle's hash taken from its content; anything else: the bundle file.
		byte[] bundle(string name)
		{
			string[] names = bundleNames();
			if (name.EndsWith("/list.txt", StringComparison.Ordinal)) {
				JsonArray list = new JsonArray(new JsonObject { ["name"] = MANIFEST, ["path"] = MANIFEST });
				foreach (string bundleName in names) list.Add(new JsonObject { ["name"] = bundleName, ["path"] = bundleName });
				JsonObject file = new JsonObject { ["version"] = name.Substring(0, name.Length - "/list.txt".Length), ["bundles"] = list };
				return Encoding.UTF8.GetBytes(file.ToJsonString());
			}
			if (name == MANIFEST) {
				JsonObject manifest = new JsonObject();
				foreach (string bundleName in names) {
					string hash = Convert.ToHexString(MD5.HashData(File.ReadAllBytes(Path.Combine(bundleFolder, bundleName)))).ToLowerInvariant();
					manifest[bundleName] = new JsonObject { ["hash"] = hash, ["dependencies"] = new JsonArray() };
				}
				JsonObject asset = new JsonObject { [MANIFEST] = new JsonObject { ["bundles"] = manifest } };
				return Encoding.UTF8.GetBytes(asset.ToJsonString());
			}
			return names.Contains(name) ? File.ReadAllBytes(Path.Combine(bundleFolder, name)) : null;
		}
	}
}
