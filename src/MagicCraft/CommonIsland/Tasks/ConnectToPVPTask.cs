/*
 * Queue task that connects to the server and completes once the server reports that sync has
 * started. It sends the ready message as soon as the connection is made.
 */
using System;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft.Network.Server;

namespace MagicCraft.CommonIsland.Tasks
{
	public class ConnectToPVPTask : AsyncTask
	{
		Server server_;
		
		public ConnectToPVPTask()
		{
			SingletonManager.Get(out server_);
		}
		
		public override void Start()
		{
			// Subscribing before Connect keeps an immediate Connected event from being missed.
			server_.Connected += HandleConnected;
			server_.Connect();
		}

		private void HandleConnected(object sender, EventArgs args)
		{
			server_.Connected -= HandleConnected;
			server_.SyncStarted += OnSyncStarted;
			server_.SendReady();
		}

		private void OnSyncStarted(object sender,EventArgs e)
		{
			server_.SyncStarted -= OnSyncStarted;
			Complete();
		}
	}
}
