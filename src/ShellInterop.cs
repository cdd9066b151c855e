/*
 * COM interface and struct declarations that the extension code uses to call native shell objects.
 * Each ComImport interface is reached by its Guid through QueryInterface, and its methods map to
 * vtable slots in declaration order, so members must not be reordered. Methods marked PreserveSig
 * return the raw HRESULT as int or uint for the caller to check, while the rest are turned into
 * exceptions on failure. The structs use the default sequential layout and are passed by ref, so
 * their field order and types fix the native byte layout.
 */
namespace Interop {
    using System;
    using System.Security;
    using System.Runtime.InteropServices;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Microsoft.Win32;
    using System.Runtime.CompilerServices;
    using LogicNP.EZShellExtensions;

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("000214fa-0000-0000-c000-000000000046")]
    internal interface IShellNameResolver {
        /// <summary>
        /// iconFile is a raw pointer that the marshaller leaves untouched, so the memory it points
        /// to is allocated and freed by the caller; maxChars travels alongside it as the size.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Resolve(uint flags, nint iconFile, int maxChars, out int iconIndex, out uint resultFlags);
        /// <summary>
        /// file is passed as a null-terminated UTF-16 string; the two icon handles are ref, so the
        /// caller's values go in and the callee's come back.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int ParseName([MarshalAs(UnmanagedType.LPWStr)] string file, uint iconIndex, ref nint largeIcon, ref nint smallIcon, uint iconSize);
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("8FCE5227-04DA-11d1-A004-00805F8ABE06")]
    internal interface IShellFolderCursor {
        /// <summary>
        /// The three ref arguments carry the caller's values in and any updated values back out.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Lookup(nint parent, [MarshalAs(UnmanagedType.LPWStr)] string title, ref nint rbpidlBrowseFolderRoot, ref nint rbpidlBrowseFolderSelectedPidl, ref uint rdwBrowseFolderInfoFlags);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int FetchNext(ref long criteria, IRangeStream info);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SkipItems(long criteria, IRangeStream info);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int ReleaseHandle(nint pidlVal);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int CountItems(ref uint rdwBrowseFlags);

    }

    /// <summary>
    /// IntPtr and nint are both pointer-sized, so Handle, ParentHandle and ItemHandle are each 8
    /// bytes in a 64-bit process and 4 in a 32-bit one.
    /// </summary>
    internal struct ShellItemInfo {
        internal IntPtr Handle;
        internal int Attributes;
        internal nint ParentHandle;
        internal nint ItemHandle;
        internal int Width;
        internal int Height;
        internal int Depth;
    }

    internal struct ShellItemLink {
        internal NativeBuffer Target;
        internal nint ItemHandle;
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("953BB1EE-93B4-11d1-98A3-00C04FB687DA")]
    internal interface IShellPathCache {
        /// <summary>
        /// pathBuffer is an unmarshalled pointer paired with bufferSize; size and flags are ref, so
        /// they are read on entry and can be changed on return.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int ReadData(nint pathBuffer, uint bufferSize, nint priority, ref Dimensions size, int colorDepth, ref int flags);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetHandle(ref nint handle);
		
		/// <summary>
		/// The timestamp is a 64-bit value written back through the ref argument.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetTimestamp(ref long timestamp);
    }

    /// <summary>
    /// Four uints fill the first 16 bytes; in a 64-bit process Context sits at offset 16, Mask at
    /// 24, four bytes of padding follow, and Owner sits at 32, giving 40 bytes in total, or 28
    /// bytes in a 32-bit process.
    /// </summary>
    internal struct DisplayRegion {
        internal uint Left;
        internal uint Top;
        internal uint Right;
        internal uint Bottom;
        internal IntPtr Context;
        internal uint Mask;
        internal IntPtr Owner;
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("fec87aaf-35f9-447a-adb7-20234491401a")]
    internal interface IShellItemDetails {
		/// <summary>
		/// SetOwner has no PreserveSig, so a failure HRESULT arrives as an exception, while
		/// GetItemInfo returns its status as a uint.
		/// </summary>
		void SetOwner(IntPtr owner);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint GetItemInfo(ref ShellItemInfo info);
    }

    internal struct ShellItemArray {
        internal int Count;
        internal StepMode Items;
    }

    /// <summary>
    /// Methods without PreserveSig throw on a failure HRESULT, while BrowseTo and GetViewHandle
    /// hand it back as an int. By default in COM interop, the bool parameters are marshalled as
    /// VARIANT_BOOL and SetTitle's string as a BSTR.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("000214E2-0000-0000-C000-000000000046")]
    internal interface IShellViewHost {
        void GetOwnerWindow(out nint window);
        void SetVisible(bool visible);
        void GetViewExtent(nint menu, ref Insets widths);
        void SetViewRange(nint menu, nint sharedMenu, nint activeObject);
        void ActivateView(nint menu);
        void SetTitle(string text);
        void SetEnabled(bool enable);
        void SetStatusText(nint message, short id);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int BrowseTo(nint itemList, BrowseFlags flags);
        void SetTimestamp(long mode, nint stream);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetViewHandle(uint id, ref nint window);
        void GetViewState(uint id, uint message, nint wParam, nint lParam, ref int result);
        void SetParentWindow(nint view);
        void SetFocusHandle(nint view);
        void SendViewMessage(nint buttons, int count, uint flags);
    }

    /// <summary>
    /// Each member is one bit from 1 to 64, so any combination fits in the low seven bits, with 127
    /// at most.
    /// </summary>
    [Flags]
    internal enum ItemAttributeFlags : uint {
        Option1 = 1,
        Option2 = 2,
        Option3 = 4,
        Option4 = 8,
        Option5 = 16,
        Option6 = 32,
        Option7 = 64
    }

    /// <summary>
    /// COM imported interfaces do not inherit vtable slots, so the earlier context-menu methods are
    /// repeated here first, then HandleMenuMsg, then HandleMenuMsg2; changing that order moves
    /// every call to the wrong slot.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("BCFCE0A0-EC17-11d0-8D10-00A0C90F2719")]
    internal interface IContextMenu3 {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int QueryContextMenu(nint menu, int indexMenu, int firstCommand, int lastCommand, QueryContextMenuFlags flags);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int InvokeCommand(ref InvokeCommandInfo info);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetCommandString(nint command, ShellFlags type, nint reserved, nint name, int maxChars);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int HandleMenuMsg(int message, nint wParam, nint lParam);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int HandleMenuMsg2(int message, nint wParam, nint lParam, nint result);
    }

    /// <summary>
    /// Six ints, 24 bytes, with no padding on any pointer width.
    /// </summary>
    internal struct ShellIndexRange {
        internal int StartIndex;
        internal int EndIndex;
        internal int Rows;
        internal int Columns;
        internal int Depth;
        internal int Priority;
    }

    /// <summary>
    /// Declares the same first three slots as IContextMenu, plus HandleMenuMsg fourth.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("000214F4-0000-0000-C000-000000000046")]
    internal interface IContextMenu2 {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int QueryContextMenu(nint menu, int indexMenu, int firstCommand, int lastCommand, QueryContextMenuFlags flags);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int InvokeCommand(ref InvokeCommandInfo info);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetCommandString(nint command, ShellFlags type, nint reserved, nint name, int maxChars);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int HandleMenuMsg(int message, nint wParam, nint lParam);
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("000214E4-0000-0000-C000-000000000046")]
    internal interface IContextMenu {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int QueryContextMenu(nint menu, int indexMenu, int firstCommand, int lastCommand, QueryContextMenuFlags flags);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int InvokeCommand(ref InvokeCommandInfo info);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetCommandString(nint command, ShellFlags type, nint reserved, nint name, int maxChars);
    }

    /// <summary>
    /// Every method returns its HRESULT. The out nint results are raw pointers the caller must
    /// release, and each riid is passed by reference as a pointer to the Guid.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("000214E6-0000-0000-C000-000000000046")]
    internal interface IShellStorage {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int CopyStorage(IntPtr owner, [In] nint bindContext, nint displayName, [In] nint eaten, ref nint itemList, [In] nint attributes);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int OpenStream(IntPtr owner, [In] int flags, out nint enumerator);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int BindToObject(IntPtr itemList, [In] IntPtr bindContext, [In] ref Guid riid, out nint result);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int BindToStorage(IntPtr itemList, IntPtr bindContext, [In] ref Guid riid, out nint result);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int CreateStream([In] int param, nint firstItem, nint secondItem);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int ParseDisplayName(IntPtr owner, [In] ref Guid riid, ref nint result);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int EnumerateItems([In] int count, IntPtr itemList, [In, Out] ref int attributes);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int CreateView(IntPtr owner, [In] uint count, nint itemLists, [In] ref Guid riid, [In, Out] nint reserved, out nint result);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetAttributes(IntPtr itemList, [In] int flags, IntPtr name);
        /// <summary>
        /// name is marshalled as a null-terminated UTF-16 string, and result comes back through
        /// ref.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetDisplayName(IntPtr owner, IntPtr itemList, [In, MarshalAs(UnmanagedType.LPWStr)] string name, [In] int flags, ref nint result);
    }

    /// <summary>
    /// Only GetItemInfo returns a status; failures in the void methods surface as exceptions.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("8895b1c6-b41f-4c1c-a562-0d564250836f")]
    internal interface IShellItemCollection {
        void SetItemDetails(nint handle, ref NativeRect rect);
        void GetItemDetails(ref NativeRect rect);
		void ClearItems();
		void CommitItems();
		void RefreshItems();
        void GetItemCount(out nint count);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint GetItemInfo(ref ShellItemInfo info);
    }

    /// <summary>
    /// CharSet.Auto makes FileName Unicode on current Windows, so its 128 characters take 256 bytes
    /// after the 20 bytes of uints, 276 in all. Longer names are cut to 127 characters plus the
    /// terminator.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct ShellFileData {
        internal uint CreationTime;
        internal uint LastAccessTime;
        internal uint LastWriteTime;
        internal uint FileSize;
        internal uint Attributes;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        internal string FileName;
	}

    internal struct ShellSizeInfo {
        internal uint Width;
        internal uint Height;
        internal uint MinWidth;
        internal uint MinHeight;
    }

    /// <summary>
    /// Both methods return their HRESULT; NextString updates value through ref.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
     Guid("00021500-0000-0000-C000-000000000046")]
    internal interface IEnumShellStrings {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int NextString(uint flags, ref nint value);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetStringCount(out uint count);
    }

    /// <summary>
    /// Not marked Flags, yet the values are single bits meant to be combined; 256 and 512 are
    /// unused.
    /// </summary>
    internal enum ShellFolderAttributes {
        None = 0,
        HasSubfolders = 1,
        Browsable = 2,
        Folder = 4,
        Removable = 8,
        Compressed = 16,
        Encrypted = 32,
        Hidden = 64,
        ReadOnly = 128,
        Shared = 1024,
        Offline = 2048,
        Temporary = 4096,
        Virtual = 8192,
    }

    /// <summary>
    /// Without a StructLayout CharSet, ByValTStr defaults to ANSI, so the names take 260 and 80
    /// bytes. With 8 + 4 + 4 bytes ahead of them that makes 356, padded to 360 in a 64-bit process.
    /// </summary>
    internal struct ShellFileInfo {
        internal IntPtr IconHandle;
        internal int IconIndex;
        internal uint Attributes;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        internal string DisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        internal string TypeName;
    }

    /// <summary>
    /// Each member is a single bit, 64 and 8, so both can be set together as 72.
    /// </summary>
    internal enum ShellLinkFlags : uint {
        Resolved = 64,
        Modified = 8,
    }

    /// <summary>
    /// A 16-byte Guid followed by a 4-byte uint, 20 bytes.
    /// </summary>
    [ComVisible(false)]
    internal struct ShellViewState {
        internal System.Guid ViewId;
        internal uint Flags;
    }

}
