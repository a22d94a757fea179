/*
 * Singleton with no state; only its empty constructor is defined.
 */
using TelnoFen.MagicCraft.GameStates;
using UnityEngine;

namespace TelnoFen.MagicCraft.UnityServer
{
	public class UnityServerClientsManager : Singleton
	{
		public UnityServerClientsManager()
		{
		}
	}
}
