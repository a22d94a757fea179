/*
 * An AMF3 array: the dense part (indexed from 0) and the associative part (string keys), either
 * of which may be empty.
 */
using System.Collections.Generic;

namespace Interlace.Amf
{
	public class AmfArray
	{
		public AmfArray()
		{
			DenseElements = new List<object>();
			AssociativeElements = new Dictionary<string, object>();
		}

		public IList<object> DenseElements { get; private set; }
		public IDictionary<string, object> AssociativeElements { get; private set; }
	}
}
