/*
 * Sends one ping to the current Lua server and completes when it answers; success tells whether
 * the session is still accepted.
 */
using System;
using TelnoFen.Infrastructure;

namespace TelnoFen.MagicCraft
{
	public class PingTask : AsyncTask
	{
		public bool success { get; private set; }

		public override void Start()
		{
			var task = SingletonManager.Get<HttpService>().Send("ping");
			task.Completed += HandlePing;
		}

		void HandlePing(object sender, EventArgs e)
		{
			success = ((HttpCommandTask)sender).success;
			Complete();
		}
	}
}
