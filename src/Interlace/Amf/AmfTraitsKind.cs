namespace Interlace.Amf
{
	/// <summary>
	/// AMF object traits kind.
	/// </summary>
	public enum AmfTraitsKind
	{
		/// <summary>
		/// Static traits kind.
		/// </summary>
		Static, 
		/// <summary>
		/// Dynamic traits kind.
		/// </summary>
		Dynamic, 
		/// <summary>
		/// Externalizable traits kind.
		/// </summary>
		Externalizable
	}
}
