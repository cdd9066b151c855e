/*
 * Context-menu query options matching Win32 CMF_ bits, combined with bitwise OR.
 */
using System;

namespace LogicNP.EZShellExtensions
{
	[Flags]
	public enum QueryContextMenuFlags
	{
		Normal = 0,
		DefaultOnly = 1,
		VerbsOnly = 2,
		Explore = 4,
		NoVerbs = 8,
		CanRename = 16,
		NoDefault = 32,
		IncludeStatic = 64,
		ForFileMenu = 0x00010000,
		/// <summary>
		/// Covers the upper 16 bits; unchecked lets 0xFFFF0000 fit a signed int.
		/// </summary>
		Reserved = unchecked((int)0xFFFF0000)
	}
}
