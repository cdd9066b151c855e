/*
 * Declares the memory-allocator and byte-stream COM interfaces plus structures and a callback
 * delegate for shell interop. Interface methods keep declaration order because it defines their
 * vtable slots, and none is PreserveSig, so failing HRESULTs surface as exceptions.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using LogicNP.EZShellExtensions;

#pragma warning disable 169
#pragma warning disable 649

namespace Interop
{
	#region Interfaces

	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("00000002-0000-0000-c000-000000000046")]
	internal interface IMalloc
	{
		IntPtr Alloc(int cb);
		IntPtr Realloc(IntPtr pv, int cb);
		void Free(IntPtr pv);
		int GetSize(IntPtr pv);
		int DidAlloc(IntPtr pv);
		void HeapMinimize();
	}

	[ComImport, Guid("0000000c-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IByteStream
	{
		/// <summary>
		/// SizeParamIndex = 1 tells the marshaler the buffer length is cb, so pv must hold at least
		/// cb bytes.
		/// </summary>
		void Read([Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] pv, int cb, IntPtr pcbRead);
		void Write([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] pv, int cb, IntPtr pcbWritten);
		void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition);
		void SetSize(long libNewSize);
		void CopyTo(IByteStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten);
		void Commit(int grfCommitFlags);
		void Revert();
		void LockRegion(long libOffset, long cb, int dwLockType);
		void UnlockRegion(long libOffset, long cb, int dwLockType);
		void Stat(out System.Runtime.InteropServices.STATSTG pstatstg, int grfStatFlag);
		void Clone(out IByteStream ppstm);
	}
	#endregion

	#region Structures

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal struct OverlayInfo
	{
		internal uint Size;
		internal System.Drawing.Point Origin;
		internal System.Drawing.Point Anchor;
		internal System.Drawing.Point Corner;
		internal System.Drawing.Point Location;
		/// <summary>
		/// Text is an inline buffer of 256 UTF-16 characters, 512 bytes, placed after four Point
		/// values of two ints each.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
		internal string Text;
		internal int Id;
		internal int Style;
	}

	internal struct NativeBuffer
	{
		internal IntPtr Handle;
		internal UIntPtr Length;
		internal int Status;
	}
	#endregion

	#region Delegates

	/// <summary>
	/// The delegate receives a NotifyKind message and returns an int to the native caller; a
	/// reference to it must be kept alive while native code may still call it.
	/// </summary>
	internal delegate int PropSheetCallback(IntPtr hWnd, NotifyKind msg, ref WindowClass psp);
	#endregion
}
