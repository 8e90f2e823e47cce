// Stand-in for the game's server, not the real one: a plain HTTP server on 127.0.0.1 that keeps
// runs and events in memory.
//   POST /run    {level, win, time, star, rec}  stores a finished run
//   POST /event  {category, action, data}       prints "server: <category> <action> <data json>"
//   GET  /run?level=L&index=i&win=0|1           the i-th (0-based) run of level L (win=1: of its
//                                               winning runs) as its rec text; empty when none
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace GameServer
{
	public class Server
	{
		class Run
		{
			public string Level;
			public int Win;
			public float Time;
			public int Star;
			public string Rec;
		}

		readonly object sync = new object();
		readonly List<Run> runs = new List<Run>();
		readonly List<string> events = new List<string>();
		HttpListener listener;

		/// <summary>Base address without a trailing slash, e.g. http://127.0.0.1:5000.</summary>
		public string Url { get; private set; }

		/// <summary>Runs of that level stored so far.</summary>
		public int RunsOf(string level) { lock (sync) return runs.Count(r => r.Level == level); }

		/// <summary>The events received so far, one line each as printed.</summary>
		public string[] Events { get { lock (sync) return events.ToArray(); } }

		/// <summary>
		/// Listens on http://127.0.0.1:port/ (port 0 picks a free one) and serves on a background task.
		/// </summary>
		public void Start(int port = 0)
		{
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Url = "http://127.0.0.1:" + port;
			listener = new HttpListener();
			listener.Prefixes.Add(Url + "/");
			listener.Start();
			HttpListener current = listener;
			// Its own thread, so the game's thread pool never waits for the server.
			new System.Threading.Thread(() => Serve(current)) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			if (listener == null)
				return;
			listener.Close();
			listener = null;
		}

		void Serve(HttpListener current)
		{
			while (current.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = current.GetContext();
				}
				catch (Exception)
				{
					return; // stopped
				}
				try
				{
					Handle(context);
				}
				catch (Exception e)
				{
					Reply(context, 400, e.Message);
				}
			}
		}

		void Handle(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string path = request.Url.AbsolutePath;
			if (request.HttpMethod == "POST" && path == "/run")
			{
				JsonElement body = ReadJson(request);
				Run run = new Run
				{
					Level = Text(body, "level"),
					Win = body.TryGetProperty("win", out JsonElement win) ? win.GetInt32() : 0,
					Time = body.TryGetProperty("time", out JsonElement time) ? time.GetSingle() : 0,
					Star = body.TryGetProperty("star", out JsonElement star) ? star.GetInt32() : 0,
					Rec = Text(body, "rec"),
				};
				lock (sync)
					runs.Add(run);
				Reply(context, 200, string.Empty);
			}
			else if (request.HttpMethod == "POST" && path == "/event")
			{
				JsonElement body = ReadJson(request);
				string data = body.TryGetProperty("data", out JsonElement d) ? d.GetRawText() : "null";
				string line = string.Format("server: {0} {1} {2}", Text(body, "category"), Text(body, "action"), data);
				lock (sync)
					events.Add(line);
				Console.WriteLine(line);
				Reply(context, 200, string.Empty);
			}
			else if (request.HttpMethod == "GET" && path == "/run")
			{
				string level = request.QueryString["level"] ?? string.Empty;
				int.TryParse(request.QueryString["index"], out int index);
				bool winOnly = request.QueryString["win"] == "1";
				string rec;
				lock (sync)
				{
					rec = runs.Where(r => r.Level == level && (!winOnly || r.Win == 1))
						.Skip(Math.Max(index, 0)).Select(r => r.Rec).FirstOrDefault();
				}
				Reply(context, 200, index < 0 ? string.Empty : rec ?? string.Empty);
			}
			else
			{
				Reply(context, 404, string.Empty);
			}
		}

		static JsonElement ReadJson(HttpListenerRequest request)
		{
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
			using (JsonDocument document = JsonDocument.Parse(reader.ReadToEnd()))
				return document.RootElement.Clone();
		}

		static string Text(JsonElement body, string name)
		{
			if (!body.TryGetProperty(name, out JsonElement value))
				return string.Empty;
			return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
		}

		static void Reply(HttpListenerContext context, int status, string text)
		{
			try
			{
				byte[] bytes = Encoding.UTF8.GetBytes(text);
				context.Response.StatusCode = status;
				context.Response.ContentType = "text/plain; charset=utf-8";
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
			catch (Exception)
			{
				// The client went away.
			}
		}
	}
}
