/*
 * Holds the player's position, rotation, digging flag and held item; LuaClientServer reads it
 * through the singleton manager.
 */
using Interlace.Amf;
using UnityEngine;
using TelnoFen.MagicCraft;
using TelnoFen.MagicCraft.Models;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft.Data;
using TelnoFen.MagicCraft.Actors;
using TelnoFen.MagicCraft.Network.Server;
using TelnoFen.VoxelEngine;

public class PlayerStatus : Singleton
{
    public Vector3 position;
    public Vector3 rotation;
    public bool isDigging;
    public ushort handArtikul;
}
