/*
 * Plain data for one listed battle instance, filled from the server's list reply.
 */
namespace TelnoFen.MagicCraft.Models
{
    public class PVPInstanceModel
    {
        public string forkId;
        public int islandId;
        public string clientIp;
        public int port;
        public int players;
        public int startTime;
        /// <summary>
        /// Stays 0 when the island's content has no ttl.
        /// </summary>
        public int endTime;
    }
}
