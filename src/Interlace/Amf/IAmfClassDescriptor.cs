using System.Collections.Generic;

namespace Interlace.Amf
{
	/// <summary>
	/// AMF class definition.
	/// </summary>
	public interface IAmfClassDescriptor
	{
		/// <summary>
		/// Alias of the AMF class.
		/// </summary>
		string Alias
		{
			// This is the alias that matches the class in AMF traits.
			get;
		}

		/// <summary>
		/// Begins deserialization of the class.
		/// </summary>
		/// <param name="traits">The class traits.</param>
		/// <returns>Object to deserialize to.</returns>
		object BeginDeserialization(AmfTraits traits);

		/// <summary>
		/// Ends deserialization of the class.
		/// </summary>
		/// <param name="traits">The class traits.</param>
		/// <param name="deserializingTo">Object to deserialize to.</param>
		/// <param name="staticMembers">The static members.</param>
		/// <param name="dynamicMembers">The dynamic members.</param>
		void EndDeserialization(AmfTraits traits, object deserializingTo, IDictionary<string, object> staticMembers, IDictionary<string, object> dynamicMembers);

		/// <summary>
		/// Serializes an object.
		/// </summary>
		/// <param name="value">Object to serialize.</param>
		/// <param name="traits">The class traits.</param>
		/// <param name="staticMembers">The static members.</param>
		/// <param name="dynamicMembers">The dynamic members.</param>
		void SerializeObject(object value, out AmfTraits traits, out IDictionary<string, object> staticMembers, out IDictionary<string, object> dynamicMembers);
	}
}
