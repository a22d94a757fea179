// Stand-in for the game's servers, as one program on 127.0.0.1: the deploy host (GET, the repo's
// deploy/ folder) and the Lua HTTP API (POST /lua/...), both on one HttpListener.
// Usage: GameServer [--port N] [--data DIR] [--second-realm]   (default port 8780; DIR holds the
// server's state file; --second-realm serves two realms instead of one)
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace GameServer
{
	public static class Program
	{
		/// <summary>
		/// The folder for the server's state file (--data), ./server-data by default.
		/// </summary>
		public static string DataDir = Path.GetFullPath("server-data");

		public static void Main(string[] args)
		{
			int port = 8780;
			LuaApi.SecondRealm = Array.IndexOf(args, "--second-realm") >= 0;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--port")
					port = int.Parse(args[++i]);
				else if (args[i] == "--data")
					DataDir = Path.GetFullPath(args[++i]);
			}
			Directory.CreateDirectory(DataDir);

			string deployDir = DeployHost.FindDeployDir();
			if (deployDir == null)
			{
				Console.Error.WriteLine("No deploy/ folder (with versions.info) above the current folder or the program.");
				Environment.Exit(1);
			}

			Start(port, deployDir);
			Console.WriteLine("GameServer on http://127.0.0.1:{0}/ serving {1}", port, deployDir);
			SharedIslandServer.Start(LuaApi.PVP_PORT);
			// The shared-island server's messages are handled in the engine's frames.
			while (true)
			{
				UnityEngine.Engine.Frame(1f / 30);
				System.Threading.Thread.Sleep(33);
			}
		}

		/// <summary>
		/// Starts listening and answering in the background; Stop the listener to end.
		/// </summary>
		public static HttpListener Start(int port, string deployDir)
		{
			var deployHost = new DeployHost(deployDir);
			var listener = new HttpListener();
			listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
			listener.Start();

			Task.Run(() =>
			{
				while (listener.IsListening)
				{
					HttpListenerContext context;
					try
					{
						context = listener.GetContext();
					}
					catch (Exception)
					{
						break;
					}
					Task.Run(() => Handle(context, deployHost));
				}
			});
			return listener;
		}

		private static void Handle(HttpListenerContext context, DeployHost deployHost)
		{
			var request = context.Request;
			Console.WriteLine("{0} {1}", request.HttpMethod, request.Url.AbsolutePath);
			try
			{
				if (request.HttpMethod == "POST" && request.Url.AbsolutePath.StartsWith("/lua/", StringComparison.Ordinal))
					LuaApi.Handle(context);
				else
					deployHost.Handle(context);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("{0} {1}: {2}", request.HttpMethod, request.Url.AbsolutePath, e);
				try
				{
					context.Response.StatusCode = 500;
					context.Response.Close();
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
