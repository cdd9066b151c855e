/*
 * Managed view of a shell launch request: target file, verb, arguments, window mode and process
 * results.
 */
using System;

namespace LogicNP.EZShellExtensions
{
	public struct ShellExecuteInfo
	{
		public ShellExecuteHookFlags Mask;
		public IntPtr HWnd;
		public string Verb;
		public string File;
		public string Parameters;
		public string Directory;
		public ShowWindowStyle ShowMode;
		public IntPtr HInstApp;
		public IntPtr IDList;
		public string ClassStr;
		public IntPtr HKeyClass;
		public Int32 HotKey;
		/// <summary>
		/// Holds an icon or monitor handle, depending on whether Mask has Icon or hMonitor.
		/// </summary>
		public IntPtr HIconUnionhMonitor;
		public IntPtr HProcess;
	}
}
