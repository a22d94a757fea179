/*
 * A Lua request's fields by name. Values are int, double, string, lists and nested StringDic,
 * encoded as one AMF3 object when the request is sent.
 */
using System.Collections.Generic;

namespace TelnoFen.MagicCraft
{
	public class StringDic : Dictionary<string, object>
	{
	}
}
