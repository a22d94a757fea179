/*
 * Bundles a batch of actor statuses and changed voxels with a final flag; UNetClientServerLogic
 * reports each entry and starts periodic status sending on the first message that is marked final
 * or that it treats as final.
 */
namespace TelnoFen.MagicCraft.Network
{
    using TelnoFen.MagicCraft.Data;
    using UnityEngine;
    using UnityEngine.Networking;

    public class LocationStatusMessage : MessageBase
    {
        public ActorStatusMessage[] actorsStatus;
        public VoxelStateChangeMessage[] changedVoxels;
        /// <summary>
        /// The client may force this to true when a voxel batch is short; see
        /// HandleSceneStatusChangedBase.
        /// </summary>
        public bool final;

        public override void Serialize(NetworkWriter writer)
        {
            Unity.GeneratedNetworkCode._WriteArrayActorStatusMessage_None(writer, actorsStatus);
            Unity.GeneratedNetworkCode._WriteArrayVoxelStateChangeMessage_None(writer, changedVoxels);
            writer.Write(final);
        }

        public override void Deserialize(NetworkReader reader)
        {
            actorsStatus = Unity.GeneratedNetworkCode._ReadArrayActorStatusMessage_None(reader);
            changedVoxels = Unity.GeneratedNetworkCode._ReadArrayVoxelStateChangeMessage_None(reader);
            final = reader.ReadBoolean();
        }
    }
}
