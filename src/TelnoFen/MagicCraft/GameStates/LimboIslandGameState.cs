/*
 * Waits in limbo for a PVP match by sending PVP checks and retrying. A reply with status 0 and no
 * pvp_info enters the next PVP. A nonzero status or a present pvp_info sends the check again.
 * After the retry limit the player is sent home.
 */
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.Managers;
using TelnoFen.MagicCraft.Network.Server;

namespace TelnoFen.MagicCraft.GameStates
{
	class LimboIslandGameState : GameState
	{
		protected Server server;
		protected PVPInstancesManager pvpInstancesManager;

		/// <summary>
		/// Counts the checks already sent; it is never reset.
		/// </summary>
		private int currentRetryCount_;

		public override void OnDataLoaded()
		{
			SingletonManager.Get(out server);
			SingletonManager.Get(out pvpInstancesManager);

			server.PVPCheckReceived += OnPVPCheck;
			CheckPVP();
		}

		void OnPVPCheck(object sender, AmfObjectEventArgs e)
		{
			int status;
			AmfHelper.TryGet(e.amfObject, "status", out status);
			if(status == 0)
			{
				object pvpInfo;
				if(!AmfHelper.TryGet(e.amfObject, "pvp_info", out pvpInfo))
				{
					pvpInstancesManager.EnterNextPVP();
				}
				else
				{
					CheckPVP();
				}
			}
			else
			{
				CheckPVP();
			}
		}

		void CheckPVP()
		{
			// The <= 3 test allows four checks (counts 0 to 3), so the fifth call sends the player
			// home.
			if(currentRetryCount_ <= 3)
			{
				server.SendPVPCheck();
				currentRetryCount_++;
			}
			else
			{
				pvpInstancesManager.GoHome();
			}
		}

		public override void Dispose()
		{
			server.PVPCheckReceived -= OnPVPCheck;
			base.Dispose();
		}
	}
}
