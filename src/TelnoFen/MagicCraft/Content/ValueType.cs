/*
 * Int, Float and Stirng tag a value's type, numbered from zero.
 */
namespace TelnoFen.MagicCraft.Content
{
	internal enum ValueType
	{
		Int, 
		Float, 
		Stirng
	}
}
