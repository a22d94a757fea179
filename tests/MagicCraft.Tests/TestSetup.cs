/*
 * The game keeps its state in statics (singletons, the engine stand-in's scene), so tests run one at a time.
 * TestGame holds what several test classes do alike: a fresh game, a free port, the game server stand-in
 * started in-process, and the engine's frame loop run until something holds.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GameServer;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MagicCraft.Tests
{
	static class TestGame
	{
		/// <summary>
		/// Drops the game's singletons and the engine stand-in's scene.
		/// </summary>
		public static void ResetGame()
		{
			SingletonManager.Dispose();
			Engine.Reset();
		}

		/// <summary>
		/// A loopback port that nothing listens on at the time of the call.
		/// </summary>
		public static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>
		/// Starts the game server stand-in in-process on a free port, serving the repo's deploy folder.
		/// </summary>
		public static HttpListener StartGameServer(out int port)
		{
			port = FreePort();
			return Program.Start(port, DeployHost.FindDeployDir());
		}

		/// <summary>
		/// Runs the given number of frames of 33 ms.
		/// </summary>
		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++)
				Engine.Frame(0.033f);
		}

		/// <summary>
		/// Runs frames of 33 ms until done holds; fails when that takes longer than timeoutSeconds.
		/// </summary>
		public static void RunFramesUntil(Func<bool> done, int timeoutSeconds)
		{
			var watch = Stopwatch.StartNew();
			while (!done())
			{
				Assert.True(watch.Elapsed < TimeSpan.FromSeconds(timeoutSeconds), "timed out");
				Engine.Frame(0.033f);
				Thread.Sleep(2);
			}
		}

		/// <summary>
		/// Runs frames until the task has completed (see RunFramesUntil) and returns it.
		/// </summary>
		public static HttpCommandTask Completed(HttpCommandTask task, int timeoutSeconds)
		{
			bool completed = false;
			task.Completed += (sender, e) => completed = true;
			RunFramesUntil(() => completed, timeoutSeconds);
			return task;
		}
	}
}
