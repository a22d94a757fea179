/*
 * Event arguments carrying one RealmData, passed in through the constructor and exposed as a
 * public field.
 */
using System;
using TelnoFen.MagicCraft.Authorization;

namespace TelnoFen.MagicCraft
    {
    public class SessionEventArgs : EventArgs
        {
        public RealmData realm;

        public SessionEventArgs(RealmData Realm)
            {
            realm = Realm;
            }
        }
    }
