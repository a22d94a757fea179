/*
 * Single-bit flags for authorization screen blocks, plus composite masks grouping them by kind.
 */
using System;

namespace TelnoFen.MagicCraft.Authorization
{
	[Flags]
	public enum AuthBlockType
	{
		Undefined = 1, 
		NickField = 2, 
		LoginField = 4, 
		NewPasswordField = 8, 
		NewPasswordRepeatField = 0x10, 
		AgreeToggle = 0x20, 
		SubmitButton = 0x40, 
		TermsButton = 0x80, 
		PolicyButton = 0x100, 
		ResetPasswordHelp = 0x200, 
		BackButton = 0x400, 
		ForwardButton = 0x800, 
		CodeField = 0x1000, 
		Info = 0x2000, 
		PasswordField = 0x4000, 
		Forgot = 0x8000, 
		RemeberToggle = 0x10000, 
		NewAccount = 0x20000, 
		LogOut = 0x40000, 
		/// <summary>
		/// IsButton 0x205C0 sets NewAccount, BackButton, PolicyButton, TermsButton and
		/// SubmitButton; IsInput 0x501E covers the six field bits.
		/// </summary>
		IsButton = 0x205C0, 
		IsInput = 0x501E, 
		IsToggle = 0x10020, 
		IsInfo = 0x2200
	}
}
