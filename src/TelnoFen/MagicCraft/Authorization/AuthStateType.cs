/*
 * Flag bits for authorization state; Undefined is 1, so no zero member.
 */
using System;

namespace TelnoFen.MagicCraft.Authorization
{
	[Flags]
	public enum AuthStateType
	{
		Undefined = 1, 
		Authorization = 2, 
		RegisterNewAccount = 4
	}
}
