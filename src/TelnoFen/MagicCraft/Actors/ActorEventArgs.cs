/*
 * Names the actor that an actor interaction is about.
 */
using System;

namespace TelnoFen.MagicCraft.Actors
{
    public class ActorEventArgs : EventArgs
    {
        public ActorEventArgs(ActorBase target)
        {
            Target = target;
        }

        public ActorBase Target { get; private set; }
    }
}
