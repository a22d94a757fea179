/*
 * Singleton holding app-rating state that SynchronisePlayerTask fills on first sync, including the
 * disabled and loaded flags.
 */
using TelnoFen.Infrastructure;

namespace TelnoFen.MagicCraft.Managers
    {
    class RateManager : Singleton
        {
        public bool disabled = false;
        public int reward_time = 0;
        public int refusal_time = 0;
        public int refusal_cnt = 0;
        public int rating = 0;
        public bool loaded = false;

        public bool firstInPrivate = true;
        }
    }
