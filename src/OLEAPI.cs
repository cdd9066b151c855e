/*
 * Declares COM interfaces and native-layout structures for shell interop. Each ComImport interface
 * is bound by its GUID, and its methods map to vtable slots after IUnknown in declaration order,
 * so methods must not be reordered or removed. PreserveSig methods hand the raw HRESULT back; the
 * others turn a failing HRESULT into an exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using LogicNP.EZShellExtensions;

namespace Interop
{
	#region Interfaces

	/// <summary>
	/// Without PreserveSig, a failing HRESULT from any of these three setters is thrown as a
	/// COMException rather than returned.
	/// </summary>
	[ComImportAttribute()]
	[GuidAttribute("8327b13c-b63f-4b24-9b8a-d010dcc3f599")]
	[InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IDisplayState
	{
		void SetWidth(
			int value);

		void SetInfo(
			ref InteropRecord info);

		void SetLimit(
			int value);
	}

	[ComImport, GuidAttribute("68284faa-6a48-11d0-8c78-00c04fd918b4"),
		InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IElementEnumerator
	{
		[PreserveSig]
		int Next(
			int count,
			ref ShellItemInfo item);

		[PreserveSig]
		int Reset();

		[PreserveSig]
		int Clone(
			ref ShellItemInfo item);
	}

	[ComImport]
	[Guid("000214FB-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IItemFetcher
	{
		[PreserveSig]
		int Fetch(
			ref ExecuteHookInfo info);
	}

	[ComImport]
	[Guid("000214FC-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface ICopyHookW
	{
		/// <summary>
		/// Both paths marshal as null-terminated UTF-16 strings; the int result comes back
		/// unchanged.
		/// </summary>
		[PreserveSig]
		int CopyCallback(
			IntPtr hwnd,
			int func,
			int flags,
			[MarshalAs(UnmanagedType.LPWStr)]
			string srcFile,
			int srcAttribs,
			[MarshalAs(UnmanagedType.LPWStr)]
			string destFile,
			int destAttribs);
	}

	[ComImport, Guid("00000109-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IPersistableStream
	{
		[PreserveSig]
		int GetClassId(
			out Guid pClassID);

		[PreserveSig]
		int IsDirty();

		[PreserveSig]
		int SetOwner(
			IntPtr pStm);

		[PreserveSig]
		int SetOwnerLink(
			IntPtr pStm,
			[In]
			bool fClearDirty);

		[PreserveSig]
		int GetStamp(
			ref ulong pcbSize);
	}

	/// <summary>
	/// GetClassId occupies the same first slot that IPersistableStream declares before its own
	/// methods.
	/// </summary>
	[ComImport, Guid("0000010c-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IPersistId
	{
		[PreserveSig]
		int GetClassId(
			out Guid pClassID);
	}
	#endregion

	#region Structures

	/// <summary>
	/// Pack = 2 caps field alignment at two bytes; Name is marshaled as a pointer to a UTF-16
	/// string regardless of the Auto character set.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 2, CharSet = CharSet.Auto)]
	internal struct ItemDescriptor
	{
		internal ShellLinkFlags Header;
		internal uint Size;
		internal ushort Code;
		internal short Left;
		internal short Top;
		internal short Right;
		internal short Bottom;
		internal short Flags;
		internal short Level;
		internal short Order;
		internal short Reserved;
		[MarshalAs(UnmanagedType.LPWStr)]
		internal string Name;
	}

	[ComVisibleAttribute(false)]
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
	internal struct ColumnInfo
	{
		internal ShellViewState Mask;
		internal ushort Index;
		internal ColumnJustification Justification;
		internal uint Width;
		internal ColumnState State;
		/// <summary>
		/// Pack = 1 and Unicode ByValTStr make Text and Tooltip inline buffers of 80 and 128 UTF-16
		/// characters, 160 and 256 bytes.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
		internal string Text;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
		internal string Tooltip;
	}

	internal struct PropertyKey { internal Guid FormatId; internal UInt32 PropertyId; internal ShellSizeInfo Value; }
	#endregion
}
