/*
 * Traits of an AMF3 object: its class name (empty for an anonymous object), its kind and the
 * names of its sealed members, in the order their values travel.
 */
using System.Collections.Generic;

namespace Interlace.Amf
{
	public class AmfTraits
	{
		public AmfTraits(string className, AmfTraitsKind kind, IList<string> memberNames)
		{
			ClassName = className ?? string.Empty;
			Kind = kind;
			MemberNames = memberNames ?? new List<string>();
		}

		public string ClassName { get; private set; }
		public AmfTraitsKind Kind { get; private set; }
		public IList<string> MemberNames { get; private set; }
	}
}
