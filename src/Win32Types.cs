/*
 * Declares the interop types used to call the Windows shell: COM interfaces marked ComImport,
 * which the runtime dispatches through the native vtable, and structs, enums and delegates whose
 * layouts mirror native ones. Callers get the interfaces from native objects and pass the structs
 * by pointer or by ref. The delegates reach native code as function pointers. No type holds state
 * or logic, so everything depends on member order, field order, sizes and numeric values matching
 * what native code expects.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace LogicNP.EZShellExtensions {
  /// <summary>
  /// Calls are dispatched by vtable slot in declaration order after the IUnknown methods, so these
  /// five methods must stay in this sequence. Each returns its HRESULT as an int and writes results
  /// through raw pointers the caller supplies, such as the address of a local uint for GetCount.
  /// </summary>
  [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("886d8eeb-8cf2-4446-8d02-cdba1dbdcf99")]
    internal interface IPropertyStore
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe int GetCount(uint* cProps);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe int GetAt(uint iProp, PROPERTYKEY* pkey);

        /// <summary>
        /// pv is an untyped pointer to caller-owned memory that receives the value. The marshaler
        /// converts nothing here, so the caller must keep the buffer alive and read it itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe int GetValue(PROPERTYKEY* key, IntPtr pv);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe int SetValue(PROPERTYKEY* key, IntPtr propvar);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Commit();
    }
}
namespace LogicNP.EZShellExtensions
{
    /// <summary>
    /// Because wpszInfoTip is passed by ref, the caller gets back the raw native string pointer the
    /// callee writes and must convert it to a string itself.
    /// </summary>
    [ComImport]
    [Guid("00021500-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IQueryInfo
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetInfoTip(uint uFlags, ref IntPtr wpszInfoTip);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetInfoFlags(out uint nIconIndex);
    }
}
namespace LogicNP.EZShellExtensions
{
    /// <summary>
    /// The values are distinct bits, so they combine: ISIOI_ICONFILE | ISIOI_ICONINDEX is 3.
    /// </summary>
    internal enum ISIOI
    {
        ISIOI_ICONFILE = 1,
        ISIOI_ICONINDEX = 2
    }
}
namespace LogicNP.EZShellExtensions
{
    /// <summary>
    /// Methods without PreserveSig turn a failing HRESULT into a COMException. BrowseObject and
    /// GetControlWindow return the raw HRESULT so callers can test it directly. Declaration order
    /// defines the vtable layout.
    /// </summary>
    [ComImport]
    [Guid("000214E2-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IShellBrowser
    {
        void GetWindow(out IntPtr phwnd);

        void ContextSensitiveHelp(bool fEnterMode);

        void InsertMenusSB(
            IntPtr hmenuShared,
            ref OLEMENUGROUPWIDTHS lpMenuWidths
            );

        void SetMenuSB(
            IntPtr hmenuShared,
            IntPtr holemenuRes,
            IntPtr hwndActiveObject
            );

        void RemoveMenusSB(IntPtr hmenuShared);

        void SetStatusTextSB(string pszStatusText);

        void EnableModelessSB(bool fEnable);

        void TranslateAcceleratorSB(
            IntPtr pmsg,
            short wID
            );

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int BrowseObject(
            IntPtr pidl,
            BrowseFlags wFlags
            );

        void GetViewStateStream(
            uint grfMode,
            IntPtr ppStrm
            );

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetControlWindow(
            uint id,
            ref IntPtr phwnd
            );

        void SendControlMsg(
            uint id,
            uint uMsg,
            IntPtr wParam,
            IntPtr lParam,
            ref int pret
            );

        void QueryActiveShellView(IntPtr ppshv);

        void OnViewWindowActive(IntPtr pshv);

        void SetToolbarItems(
            IntPtr lpButtons,
            int nButtons,
            uint uFlags
            );
    }
}
namespace LogicNP.EZShellExtensions
{
    [ComImport]
    [Guid("000214E8-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IShellExtInit
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Initialize(
            IntPtr pidlFolder,
            IntPtr lpIDataObject,
            IntPtr hkeyProgID
            );
    }
}
namespace LogicNP.EZShellExtensions
{
    /// <summary>
    /// Every method keeps PreserveSig, so callers must check each returned HRESULT themselves. Out
    /// IntPtr results such as ppenumIDList and ppv are raw interface pointers that the caller wraps
    /// or releases.
    /// </summary>
    [ComImport]
    [Guid("000214E6-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IShellFolder
    {
        [MethodImpl(
            MethodImplOptions.PreserveSig)]
        int ParseDisplayName(
            IntPtr hwnd,
            [In] IntPtr pbc,
            IntPtr pwszDisplayName,
            [In] IntPtr pchEaten,
            ref IntPtr ppidl,
            [In] IntPtr attrs
            );

        [MethodImpl(
            MethodImplOptions.PreserveSig)]
        int EnumObjects(
            IntPtr hwnd,
            [In] int grfFlags,
            out IntPtr ppenumIDList
            );

        [MethodImpl(
            MethodImplOptions.PreserveSig)]
        int BindToObject(
            IntPtr pidl,
            [In] IntPtr pbc,
            [In] ref Guid riid,
            out IntPtr ppv
            );

        [MethodImpl(
            MethodImplOptions.PreserveSig)]
        int BindToStorage(
            IntPtr pidl,
            IntPtr pbc,
            [In] ref Guid riid,
            out IntPtr ppv
            );

        [MethodImpl(
            MethodImplOptions.PreserveSig)]
        int CompareIDs(
            [In] int lParam,
            IntPtr pidl1,
            IntPtr pidl2
            );

        [MethodImpl(
            MethodImplOptions.PreserveSig)]
        int CreateViewObject(
            IntPtr hwndOwner,
            [In] ref Guid riid,
            ref IntPtr ppv
            );

        /// <summary>
        /// rgfInOut is both input and output: the caller sets the attribute bits it asks about and
        /// reads back the bits the folder reports.
        /// </summary>
        [MethodImpl(
            MethodImplOptions.PreserveSig)]
        int GetAttributesOf(
            [In] int cidl,
            IntPtr pidl,
            [In]
            [Out] ref int rgfInOut
            );

        [MethodImpl(
            MethodImplOptions.PreserveSig)]
        int GetUIObjectOf(
            IntPtr hwndOwner,
            [In] uint cidl,
            IntPtr apidl,
           [In] ref Guid riid,
           [In]
           [Out] IntPtr rgfReserved,
           out IntPtr ppv
           );

        [MethodImpl(
            MethodImplOptions.PreserveSig)]
        int GetDisplayNameOf(
            IntPtr pidl,
            [In] int uFlags,
            IntPtr pName
            );

        /// <summary>
        /// pszName is marshalled as a null-terminated UTF-16 string for the duration of the call
        /// only, and ppidlOut receives a pointer created by the callee.
        /// </summary>
        [MethodImpl(
            MethodImplOptions.PreserveSig)]
        int SetNameOf(
            IntPtr hwnd,
            IntPtr pidl,
            [In]
            [MarshalAs(UnmanagedType.LPWStr)]
            string pszName,
            [In] int uFlags,
            ref IntPtr ppidlOut
            );
    }
}
namespace LogicNP.EZShellExtensions
{
    /// <summary>
    /// PreserveSig matters for IsMemberOf because both S_OK (0) and S_FALSE (1) are success codes.
    /// With a void return, the caller could not tell them apart.
    /// </summary>
    [Guid("0C6C4200-C589-11D0-999A-00C04FD655E1")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    internal interface IShellOverlayIdentifier
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int IsMemberOf
            ([MarshalAs(UnmanagedType.LPWStr)] string pwszPath,
            [MarshalAs(UnmanagedType.U4)] int dwAttrib);

        /// <summary>
        /// fileName points to a caller buffer of cchMax characters that the callee fills.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetOverlayInfo(
            IntPtr fileName,
            int cchMax,
            out int pIndex,
            out uint pdwFlags);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetPriority(out int pPriority);
    }
}
namespace LogicNP.EZShellExtensions {
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("000214E9-0000-0000-C000-000000000046")]
    [ComImport]
    internal interface IShellPropSheetExt
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int AddPages(IntPtr lpfnAddPage, IntPtr lParam);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int ReplacePage(int uPageID, int lpfnReplaceWith, int lParam);
    }
}
namespace LogicNP.EZShellExtensions
{
    /// <summary>
    /// Plain sequential int fields with no marshalling attributes, so the struct maps field for
    /// field onto the native owner-draw measure record; a handler fills itemWidth and itemHeight.
    /// </summary>
    internal struct MEASUREITEMSTRUCT
    {
        internal int CtlType;
        internal int CtlID;
        internal int itemID;
        internal int itemWidth;
        internal int itemHeight;
        internal int itemData;
    }
}
namespace LogicNP.EZShellExtensions
{
    /// <summary>
    /// cbSize must hold the struct's own size, for example from Marshal.SizeOf, before native code
    /// sees it. fMask selects which of the remaining fields are read or written.
    /// </summary>
    internal struct MENUINFO
    {
        internal uint cbSize;
        internal uint fMask;
        internal uint dwStyle;
        internal uint cyMax;
        internal IntPtr hbrBack;
        internal uint dwContextHelpID;
        internal IntPtr dwMenuData;
    }
}
namespace LogicNP.EZShellExtensions
{
    /// <summary>
    /// As with MENUINFO, cbSize carries the struct size and fMask picks the active fields.
    /// dwTypeData with cch describes a text buffer whose length is counted in characters.
    /// </summary>
    internal struct MENUITEMINFO
    {
        internal uint cbSize;
        internal uint fMask;
        internal uint fType;
        internal uint fState;
        internal uint wID;
        internal IntPtr hSubMenu;
        internal IntPtr hbmpChecked;
        internal IntPtr hbmpUnchecked;
        internal IntPtr dwItemData;
        internal IntPtr dwTypeData;
        internal uint cch;
        internal IntPtr hbmpItem;
    }
}
namespace LogicNP.EZShellExtensions
{
    /// <summary>
    /// CharSet.Auto selects the wide-character form on current Windows. szCSDVersion is an inline
    /// 128-character buffer rather than a pointer, and dwOSVersionInfoSize must be set to the
    /// marshalled size before the call.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct OSVERSIONINFO
    {
        internal uint dwOSVersionInfoSize;
        internal uint dwMajorVersion;
        internal uint dwMinorVersion;
        internal uint dwBuildNumber;
        internal uint dwPlatformId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        internal string szCSDVersion;
    }
}
namespace LogicNP.EZShellExtensions
{
    /// <summary>
    /// pt_x and pt_y sit where an inline POINT would, so the layout matches the native message
    /// record without a nested struct.
    /// </summary>
    internal struct MSG
    {
        internal IntPtr hwnd;
        internal int message;
        internal IntPtr wParam;
        internal IntPtr lParam;
        internal int time;
        internal int pt_x;
        internal int pt_y;
    }
}
namespace LogicNP.EZShellExtensions
{
    /// <summary>
    /// Bits combine with |: MF_BYPOSITION | MF_POPUP gives 0x410, meaning the position argument is
    /// an index and the item opens a submenu.
    /// </summary>
    [Flags]
    internal enum MenuFlags
    {
        MF_BYPOSITION = 0x400,
        MF_SEPARATOR = 0x800,
        MF_OWNERDRAW = 0x100,
        MF_POPUP = 0x10
    }
}
namespace LogicNP.EZShellExtensions
{
    /// <summary>
    /// idFrom is pointer-sized, so the struct reads correctly from a notification's lParam in both
    /// 32- and 64-bit processes.
    /// </summary>
    internal struct NMHDR
    {
        internal IntPtr hwndFrom;
        internal UIntPtr idFrom;
        internal int code;
    }
}
namespace LogicNP.EZShellExtensions
{
    /// <summary>
    /// cmdF holds OLECMDF bits; a command that is both supported and enabled gets 1 | 2, which is
    /// 3.
    /// </summary>
    internal struct OLECMD
    {
        internal int cmdID;
        internal OLECMDF cmdF;
    }
}
namespace LogicNP.EZShellExtensions
{
    internal enum OLECMDF
    {
        OLECMDF_SUPPORTED = 0x0001,
        OLECMDF_ENABLED = 0x0002
    }
}
namespace LogicNP.EZShellExtensions
{
    /// <summary>
    /// Six consecutive ints lay out exactly like a six-element int array, which keeps the struct
    /// blittable when passed by ref to InsertMenusSB.
    /// </summary>
    internal struct OLEMENUGROUPWIDTHS
    {
        internal int m1;
        internal int m2;
        internal int m3;
        internal int m4;
        internal int m5;
        internal int m6;
    }
}
namespace LogicNP.EZShellExtensions
{
    internal struct POINT
    {
        internal int x;
        internal int y;
    }
}
namespace LogicNP.EZShellExtensions
{
    /// <summary>
    /// A Guid followed by a uint, 20 bytes in all. SHCOLUMNID below has the identical layout.
    /// </summary>
    [ComVisible(false)]
    internal struct PROPERTYKEY
    {
        internal Guid fmtid;
        internal uint pid;
    }
}
namespace LogicNP.EZShellExtensions {
  /// <summary>
  /// A delegate stored in PROPSHEETPAGE.pfnCallback reaches native code as a function pointer. It
  /// must stay referenced for as long as the page can call it, or the garbage collector may reclaim
  /// it.
  /// </summary>
  internal delegate int PropertySheetCallback(IntPtr hWnd, PSPCALLBACKMESSAGES msg, ref PROPSHEETPAGE psp);
}
namespace LogicNP.EZShellExtensions
{
    /// <summary>
    /// Set dwSize to the marshalled size. Marshalling converts the string fields to native strings
    /// and the delegate fields to function pointers, and pfnCallback is used only when dwFlags
    /// includes PSP_USECALLBACK.
    /// </summary>
    internal struct PROPSHEETPAGE
    {
        internal int dwSize;
        internal PSP_FLAGS dwFlags;
        internal IntPtr hInstance;
        internal IntPtr pResource;
        internal IntPtr hIcon;
        internal string pszTitle;
        internal WndProc pfnDlgProc;
        internal IntPtr lParam;
        internal PropertySheetCallback pfnCallback;
        internal int pcRefParent;
        internal string pszHeaderTitle;
        internal string pszHeaderSubTitle;
    }
}
namespace LogicNP.EZShellExtensions
{
    /// <summary>
    /// The struct starts with an NMHDR, so a notification pointer can first be read as NMHDR to
    /// check code and then as PSHNOTIFY to get lParam.
    /// </summary>
    internal struct PSHNOTIFY
    {
        internal NMHDR hdr;
        internal IntPtr lParam;
    }
}
namespace LogicNP.EZShellExtensions
{
    /// <summary>
    /// Codes count downward: PSN_FIRST and PSN_SETACTIVE share -200 and PSN_LAST is -299, so a code
    /// c is in range when -299 &lt;= c &lt;= -200. PSN_APPLY, at -202, falls inside it.
    /// </summary>
    internal enum PSNOTIFYCODES
    {
        PSN_FIRST = -200,
        PSN_LAST = -299,
        PSN_SETACTIVE = -200,
        PSN_KILLACTIVE = -201,
        PSN_APPLY = -202,
        PSN_RESET = -203,
        PSN_HELP = -205,
        PSN_WIZBACK = -206,
        PSN_WIZNEXT = -207,
        PSN_WIZFINISH = -208,
        PSN_QUERYCANCEL = -209,
        PSN_GETOBJECT = -210
    }
}
namespace LogicNP.EZShellExtensions
{
    internal enum PSPCALLBACKMESSAGES
    {
        PSPCB_RELEASE = 1,
        PSPCB_CREATE = 2
    }
}
namespace LogicNP.EZShellExtensions
{
    /// <summary>
    /// Apart from PSP_DEFAULT, which is zero, each value is a single bit, so they combine:
    /// PSP_USETITLE | PSP_USECALLBACK is 0x88.
    /// </summary>
    internal enum PSP_FLAGS
    {
        PSP_DEFAULT = 0x00000000,
        PSP_DLGINDIRECT = 0x00000001,
        PSP_USEHICON = 0x00000002,
        PSP_USEICONID = 0x00000004,
        PSP_USETITLE = 0x00000008,
        PSP_RTLREADING = 0x00000010,
        PSP_HASHELP = 0x00000020,
        PSP_USEREFPARENT = 0x00000040,
        PSP_USECALLBACK = 0x00000080,
        PSP_PREMATURE = 0x00000400,
        PSP_HIDEHEADER = 0x00000800,
        PSP_USEHEADERTITLE = 0x00001000,
        PSP_USEHEADERSUBTITLE = 0x00002000
    }
}
namespace LogicNP.EZShellExtensions
{
    [ComVisible(false)]
    internal struct SHCOLUMNID
    {
        internal Guid fmtid;
        internal uint pid;
    }
}
namespace LogicNP.EZShellExtensions
{
    /// <summary>
    /// Pack = 1 removes padding between fields. With CharSet.Unicode, the two ByValTStr fields are
    /// inline UTF-16 buffers of 80 and 128 characters (160 and 256 bytes), and a longer string is
    /// truncated to fit, including its terminator.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    [ComVisible(false)]
    internal struct SHCOLUMNINFO
    {
        internal SHCOLUMNID scid;
        internal ushort vt;
        internal ColumnJustification fmt;
        internal uint cChars;
        internal ColumnState csFlags;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        internal string wszTitle;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        internal string wszDescription;
    }
}
namespace LogicNP.EZShellExtensions
{
    /// <summary>
    /// szDisplayName and szTypeName are inline fixed buffers of 260 and 80 characters, not string
    /// pointers.
    /// </summary>
    internal struct SHFILEINFO
    {
        internal IntPtr hIcon;
        internal int iIcon;
        internal uint dwAttributes;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        internal string szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        internal string szTypeName;
    }
}
namespace LogicNP.EZShellExtensions
{
    internal struct SIZE
    {
        internal int cx;
        internal int cy;
    }
}
namespace LogicNP.EZShellExtensions
{
    /// <summary>
    /// Five int fields and no reference types, so the struct is blittable: 20 bytes copied as one
    /// block.
    /// </summary>
    internal struct TrialRecord
    {
        internal int day;
        internal int month;
        internal int year;
        internal int res1;
        internal int res2;
    }
}
namespace LogicNP.EZShellExtensions
{
    /// <summary>
    /// An instance passed to native code through PROPSHEETPAGE.pfnDlgProc must, like
    /// PropertySheetCallback, stay referenced while the page exists.
    /// </summary>
    internal delegate int WndProc(IntPtr hWnd, int uMsg, IntPtr wParam, IntPtr lParam);
}
