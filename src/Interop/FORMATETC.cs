/*
 * Describes one data format request: clipboard format, target device, aspect, page index and
 * storage kind.
 */
using System;

namespace LogicNP.EZShellExtensions.Interop
{
	public struct FORMATETC
	{
		public short cfFormat;
		public IntPtr ptd;
		public DVASPECT dwAspect;
		public int lindex;
		public TYMED tymed;
	}
}
