/*
 * Carries data handed across a data-object call, with tymed telling how data is stored.
 */
using System;
using System.Runtime.InteropServices;

namespace LogicNP.EZShellExtensions.Interop
{
	public struct STGMEDIUM
	{
		public TYMED tymed;
		public IntPtr data;
		/// <summary>
		/// When not null, this object is released to free the medium; when null, the receiver frees
		/// it.
		/// </summary>
		[MarshalAs(UnmanagedType.IUnknown)]
		public object pUnkForRelease;
	}
}
