/*
 * Mouse-button and modifier-key states using Win32 MK_ bits. Example: Control with LeftButton
 * gives 0x9.
 */
using System;

namespace LogicNP.EZShellExtensions
{
	[Flags]
	public enum KeyStates
	{
		LeftButton = 0x00000001,
		RightButton = 0x00000002,
		Shift = 0x00000004,
		Control = 0x00000008,
		MedButton = 0x00000010,
		Alt = 0x00000020
	}
}
