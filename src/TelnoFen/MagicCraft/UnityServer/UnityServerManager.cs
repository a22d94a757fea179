using TelnoFen.MagicCraft.GameStates;
using TelnoFen.MagicCraft.UnityServer;
using UnityEngine;

namespace TelnoFen.MagicCraft.UnityServer
{
	/// <summary>
	/// Всё, связанное с Unity-сервером
	/// </summary>
	public class UnityServerManager : Singleton
	{
		public UnityServerManager()
		{
		}
	}
}
