/*
 * Pairs a player record with a greeting text and has no logic of its own.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace TelnoFen.MagicCraft.Data
{
    public class InitialData
    {
        public PlayerInfo player;
        public string helloMessage;
    }
}
