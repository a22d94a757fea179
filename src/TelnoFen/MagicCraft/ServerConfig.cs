/*
 * Addresses of the game's servers. The auth server is DataStorage.rpc (the rpc= argument); the
 * deploy host may be replaced by the deploy_url= argument.
 */
namespace TelnoFen.MagicCraft
{
	public static class ServerConfig
	{
		public static string AUTH_URL
		{
			get { return DataStorage.rpc; }
		}

		public static string DEPLOY_BASE_URL = "http://127.0.0.1:8780/";

		public static string serverName = "local";
	}
}
