/*
 * Fetches the server list and lets the player enter a realm, then reports completion when the
 * enter response is accepted. If ServersInfo is null after reading, nothing is shown. A single
 * realm is entered without opening the window; otherwise each realm gets a grid button.
 */
using System;
using UnityEngine;
using TelnoFen.Infrastructure;
using Object = UnityEngine.Object;
using TelnoFen.MagicCraft.GameStates;

namespace TelnoFen.MagicCraft.Authorization
{
	public class SelectRealmWindow : SelectAuthWindow
	{
		public SelectRealmWindow()
		{
		}

		public override void Start()
		{
			var task = sessionManager.GetServers();
			task.Completed += HandleServers;
		}
		
		private void HandleServers(object sender, EventArgs e)
		{
			sessionManager.ReadServers((HttpCommandTask)sender);

			if(sessionManager.ServersInfo != null)
			{
				Build();
			}
		}

		private void Build()
		{
			var serverInfo = sessionManager.ServersInfo;

			// With exactly one realm the loop runs once and enters it directly.
			if(sessionManager.ServersInfo.realms.Count == 1)
			{
				foreach(var server in sessionManager.ServersInfo.realms.Values)
				{
					ServerEnter(server);
				}
			}
			else
			{
				BuildGrid();
				foreach(var server in sessionManager.ServersInfo.realms.Values)
				{
					// A realm with two characters gets a title of its name, its location and
					// "(2)", separated by spaces.
					string countText = string.Format("({0})", server.Characters.Count);
					string title = string.Format("{0} {1} {2}", server.name, server.location, countText);
					var lambda = server;
					grid.AddButton(title, () => ServerEnter(lambda), 440);
				}

				Log.Info(serverInfo.ToString());
				Open();
			}
		}
		
		void ServerEnter(RealmData realm)
		{
			var task = sessionManager.ServerEnter(realm);
			task.Completed += HandleTaskCompleted;
		}
		
		private void HandleTaskCompleted(object sender, System.EventArgs e)
		{
			HttpCommandTask task = (HttpCommandTask)sender;
			// Completion is reported only when ReadServerEnter returns true; otherwise the window
			// stays as it is.
			if(sessionManager.ReadServerEnter(task))
			{
				ReportCompleted();
			}
		}
	}
}
