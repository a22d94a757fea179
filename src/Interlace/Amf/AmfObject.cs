/*
 * An AMF3 object as read off the wire: its traits and all of its members, sealed and dynamic, by
 * name. A dynamic anonymous object (the usual reply body) has empty traits and only dynamic
 * members.
 */
using System.Collections.Generic;

namespace Interlace.Amf
{
	public class AmfObject
	{
		public AmfObject()
			: this(new AmfTraits(string.Empty, AmfTraitsKind.Dynamic, null))
		{
		}

		public AmfObject(AmfTraits traits)
		{
			Traits = traits;
			Properties = new Dictionary<string, object>();
		}

		public AmfTraits Traits { get; private set; }
		public IDictionary<string, object> Properties { get; private set; }
	}
}
