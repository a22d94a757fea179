/*
 * Carries an array of InitialMessage entries, one per actor, which UNetClientServerLogic turns
 * into ActorData; one helper pair writes and reads the whole array.
 */
namespace TelnoFen.MagicCraft.Network
{
    using TelnoFen.MagicCraft.Data;
    using UnityEngine;
    using UnityEngine.Networking;

    public class ActorsCountMessage : MessageBase
    {
        public InitialMessage[] initial;

        public override void Serialize(NetworkWriter writer)
        {
            Unity.GeneratedNetworkCode._WriteArrayInitialMessage_None(writer, initial);
        }

        public override void Deserialize(NetworkReader reader)
        {
            initial = Unity.GeneratedNetworkCode._ReadArrayInitialMessage_None(reader);
        }
    }
}
