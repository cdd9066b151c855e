/*
 * Declares two sequential structures that carry command and execute-hook parameters across the COM
 * boundary; ExecuteHookInfo is the block passed by reference to IItemFetcher.Fetch.
 */
using System;
using System.Drawing;
using LogicNP.EZShellExtensions;
using System.IO;

#pragma warning disable 169
#pragma warning disable 649

namespace Interop
{
	internal struct InvokeCommandInfo
	{
		internal int Size; // must be size of this struct
		internal InvokeCommandMask Mask;
		internal IntPtr Hwnd;
		/// <summary>
		/// Verb, Directory and Parameters are raw pointers, so no string marshaling happens and
		/// readers must dereference them.
		/// </summary>
		internal IntPtr Verb;
		internal IntPtr Directory;
		internal IntPtr Parameters;
		internal int Show;
		internal int HotKey;
		internal IntPtr Icon;
	}

	internal struct ExecuteHookInfo
	{
		internal int Size;
		internal ShellExecuteHookFlags Flags;
		internal IntPtr Hwnd;
		internal IntPtr Verb;
		internal IntPtr File;
		internal IntPtr Directory;
		internal IntPtr Parameters;
		internal int Show;
		internal IntPtr Hotkey;
		internal IntPtr Icon;
		internal IntPtr Monitor;
		internal IntPtr Process;
		internal int Options;
		internal IntPtr Class;
		internal IntPtr Instance;
	}
}
