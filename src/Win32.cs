/*
 * Holds Win32 constants, P/Invoke declarations and helpers for the shell-extension code. A static
 * constructor runs once, before first use, and sets the fields that depend on the OS (isXP,
 * GCS_VERB, GCS_HELPTEXT). The helpers wrap raw calls so that callers get managed results: file
 * lists and PIDL arrays from an IOleDataObject, system icon indexes, HRESULT and word arithmetic,
 * and strings written into unmanaged buffers. Some helpers write registry values, some back up and
 * restore them, and some load the bitness-specific property-sheet helper library before calling
 * its exports.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Drawing;
using System.Text;
using System.Runtime.InteropServices;
using LogicNP.EZShellExtensions.Interop;
using Interop;

namespace LogicNP.EZShellExtensions
{
	/// <summary>
	/// Contains Win32 values and methods.
	/// </summary>
	internal class Win32
	{
		#region constants

		/// <summary>
		/// Return values for methods that return an int pseudo-boolean value.
		/// </summary>
		internal const int TRUE = 1; 

		/// <summary>
		/// Return values for methods that return an int pseudo-boolean value.
		/// </summary>
		internal const int FALSE = 0;

		/// <summary>
		/// OK return value for methods that return an HRESULT.
		/// </summary>
		internal const int S_OK = 0; 
		/// <summary>
		/// The error codes from here down are static fields rather than const, so they can't be
		/// used as switch case labels.
		/// </summary>
		internal const int S_FALSE = 1;
		internal static int E_FAIL = unchecked((int)0x80000008);
		internal static int E_PENDING = unchecked((int)0x8000000A);
		internal static int E_INVALIDARG = unchecked((int)0x80070057);
		internal static int E_NOTIMPL = unchecked((int)0x80000001);
		internal static int E_ABORT = unchecked((int)0x80000007);
		internal static int ERROR_ALREADY_INITIALIZED = 1247;
		internal static int STG_E_ACCESSDENIED = unchecked((int)0x80030005);
		internal const int SHCNE_ASSOCCHANGED = 0x08000000;
		internal const int CF_HDROP = 15;
		internal const int MAX_PATH = 260;
		internal const int STGM_READWRITE = 0x00000002;
		internal const int WM_SIZE = 0x5;
		internal const int WM_MOVE = 0x3;
		internal const int WM_ERASEBKGND = 0x14;
		internal const int WM_PAINT = 0x0F;
		internal const int WM_NOTIFY = 0x4E;
		internal const int WM_INITDIALOG = 0x0110;
		internal const int WM_DRAWITEM = 0x002B;
		internal const int WM_MEASUREITEM = 0x002C;
		internal const int WM_KEYDOWN = 0x0100;
		internal const int WM_CHAR = 0x0102;
		internal const int WM_USER = 0x0400;

		internal const int WM_INITMENUPOPUP = 0x0117;

		internal const int DBIMF_VARIABLEHEIGHT = 0x0008;
		internal const int DBIMF_BKCOLOR = 0x0040;

		/// <summary>
		/// Property-sheet messages are offsets from WM_USER; for example PSM_CHANGED is 0x0400 +
		/// 104 = 0x0468.
		/// </summary>
		internal const int PSM_CHANGED = (WM_USER + 104);
		internal const int PSM_UNCHANGED = (WM_USER + 109);
		internal const int PSM_APPLY = (WM_USER + 110);
		internal const int PSM_CANCELTOCLOSE = (WM_USER + 107);
		internal const int PSM_SETCURSEL = (WM_USER + 101);
		internal const int PSM_REMOVEPAGE = (WM_USER + 102);
		internal const int PSM_REBOOTSYSTEM = (WM_USER + 106);
		internal const int PSM_RESTARTWINDOWS = (WM_USER + 105);
		internal const int PSM_PRESSBUTTON = (WM_USER + 113);
		internal const int WS_VISIBLE = 0x10000000;
		internal const int WS_TABSTOP = 0x00010000;

		internal const int MIIM_STATE = 0x00000001;
		internal const int MIIM_ID = 0x00000002;
		internal const int MIIM_SUBMENU = 0x00000004;
		internal const int MIIM_CHECKMARKS = 0x00000008;
		internal const int MIIM_TYPE = 0x00000010;
		internal const int MIIM_DATA = 0x00000020;
		internal const int MIIM_STRING = 0x00000040;
		internal const int MIIM_BITMAP = 0x00000080;
		internal const int MIIM_FTYPE = 0x00000100;

		internal const int MIM_STYLE = 0x00000010;

		internal const int MNS_CHECKORBMP = 0x04000000;

		internal const int MFT_MENUBARBREAK = 0x00000020;
		internal const int MFT_MENUBREAK = 0x00000040;
		internal const int MFT_OWNERDRAW = 0x00000100;
		internal const int MFT_RADIOCHECK = 0x00000200;
		internal const int MFT_SEPARATOR = 0x00000800;
		internal const int MFT_STRING = 0x00000000;

		internal const int MFS_CHECKED = 0x00000008;
		internal const int MFS_DEFAULT = 0x00001000;
		internal const int MFS_DISABLED = 0x00000003;
		internal const int MFS_HILITE = 0x00000080;

		internal const int DWL_MSGRESULT = 0;

		/// <summary>
		/// Set only by the static constructor: true on the NT platform when the version is 5.1 or
		/// later.
		/// </summary>
		internal static bool isXP;

		internal const int IMAGE_ICON = 1;
		internal const int IMAGE_BITMAP = 0;
		internal const int IMAGE_CURSOR = 2;
		internal const int LR_LOADFROMFILE = 0x0010;
		internal const int LR_CREATEDIBSECTION = 0x2000;

		internal const int SHGFI_TYPENAME = 0x000000400;
		internal const int SHGFI_SHELLICONSIZE = 0x000000004;
		internal const int SHGFI_SYSICONINDEX = 0x000004000;
		internal const int SHGFI_OPENICON = 0x000000002;
		internal const int SHGFI_LARGEICON = 0x000000000;
		internal const int SHGFI_SMALLICON = 0x000000001;
		internal const int SHGFI_USEFILEATTRIBUTES = 0x000000010;
		internal const int SHGFI_ATTRIBUTES = 0x000000800;
		internal const int SHGFI_PIDL = 0x000000008;

		internal const int NOERROR = 0;

		internal const int MF_BYPOSITION = 0x00000400;
		internal const int MF_BYCOMMAND = 0x00000000;
		internal const int MF_STRING = 0x00000000;
		internal const int MF_ENABLED = 0x00000000;

		internal const int FILE_ATTRIBUTE_NORMAL = 0x00000080;

		internal const int CP_ACP = 0;
		internal const int MB_PRECOMPOSED = 1;

		internal const int FACILITY_WIN32 = 7;
		internal const int ERROR_NOT_SUPPORTED = 50;

		internal const short VT_EMPTY = 0;

		/// <summary>
		/// int.MinValue has the bit pattern 0x80000000. In a 64-bit process new IntPtr(int)
		/// sign-extends it to 0xFFFFFFFF80000000, which is the predefined-key handle form there.
		/// </summary>
		internal static IntPtr HKEY_CLASSES_ROOT = new IntPtr(int.MinValue);
		internal const int ERROR_NO_MORE_ITEMS = 259;
		internal const int ERROR_SUCCESS = 0;
		/// <summary>
		/// Equals STANDARD_RIGHTS_READ | KEY_QUERY_VALUE | KEY_ENUMERATE_SUB_KEYS | KEY_NOTIFY:
		/// 0x20000 | 0x1 | 0x8 | 0x10 = 0x20019, with SYNCHRONIZE left out.
		/// </summary>
		internal const int KEY_READ = 0x20019;
		internal const int STANDARD_RIGHTS_READ = 0x00020000;
		internal const int KEY_QUERY_VALUE = 0x0001;
		internal const int KEY_ENUMERATE_SUB_KEYS = 0x0008;
		internal const int KEY_NOTIFY = 0x0010;
		internal const int SYNCHRONIZE = 0x00100000;
		internal const int KEY_WOW64_32KEY = 0x0200;
		internal const int REG_SZ = 1;

		/// <summary>
		/// Alias for IntPtr.Zero, for use where a null handle or pointer argument is passed.
		/// </summary>
		internal static IntPtr NULL = IntPtr.Zero;

		internal const string MS_DEF_PROV = "Microsoft Base Cryptographic Provider v1.0";
		internal const int SEVERITY_SUCCESS = 0;
		internal const int PROV_RSA_FULL = 1;
		internal const uint CRYPT_DELETEKEYSET = 0x00000010;
		internal const uint CRYPT_NEWKEYSET = 0x00000008;
		/// <summary>
		/// Declared uint because 0xF0000000 exceeds int.MaxValue; it matches the uint dwFlags
		/// parameter of CryptAcquireContext.
		/// </summary>
		internal const uint CRYPT_VERIFYCONTEXT = 0xF0000000;
		internal const int ALG_CLASS_HASH = 0x8000;
		internal const int ALG_TYPE_ANY = 0;
		internal const int ALG_SID_MD5 = 3;
		/// <summary>
		/// Composed as ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_MD5 = 0x8000 | 0 | 3 = 0x8003.
		/// </summary>
		internal const int CALG_MD5 = 0x8003;

		internal static Guid IID_IContextMenu = new Guid("000214E4-0000-0000-C000-000000000046");
		internal static readonly Guid IID_IShellFolder = new Guid("000214E6-0000-0000-C000-000000000046");

		internal const int CMF_EXPLORE = 0x00000004;
		internal const int CMF_EXTENDEDVERBS = 0x00000100;
		internal const int CMF_CANRENAME = 0x00000010;
		internal const int CMF_DEFAULTONLY = 0x00000001;

		internal const int TPM_LEFTALIGN = 0x0000;
		internal const int TPM_RETURNCMD = 0x0100;
		internal const int TPM_RIGHTBUTTON = 0x0002;

		internal const int GCS_VERBA = 0x00000000;
		internal const int GCS_VERBW = 0x00000004;
		/// <summary>
		/// Not const: the static constructor picks GCS_VERBA or GCS_VERBW, and GCS_HELPTEXT below
		/// is chosen the same way, so that verb and help-text requests match the default character
		/// width.
		/// </summary>
		internal static int GCS_VERB;
		internal const int GCS_HELPTEXTA = 0x00000001;
		internal const int GCS_HELPTEXTW = 0x00000005;
		internal static int GCS_HELPTEXT;

		internal const int SW_SHOWNORMAL = 1;
		internal const int GMDI_USEDISABLED = 0x0001;
		internal const int MF_SEPARATOR = 0x00000800;

		/// <summary>
		/// Registered clipboard format name; GetPIDLListFromDataObject converts it to a format id
		/// at run time.
		/// </summary>
		internal const string CFSTR_SHELLIDLIST = "Shell IDList Array";

		/// <summary>
		/// Runs once before any member of Win32 is first used, so isXP, GCS_VERB and GCS_HELPTEXT
		/// are ready before any caller reads them.
		/// </summary>
		static Win32()
		{
			// Only the NT platform is checked; on any other platform isXP keeps its default of
			// false.
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				Version ver = Environment.OSVersion.Version;
				// Example: Windows 2000 (5.0) gives false, XP (5.1) gives true, and any major
				// version 6 or higher gives true.
				if ((ver.Major == 5 && ver.Minor > 0) || ver.Major > 5)
					isXP = true;
			}

			// SystemDefaultCharSize is 1 on ANSI systems and 2 on Unicode ones; the choice made
			// here decides whether GetCommandString requests ask for ANSI or wide strings.
			if (Marshal.SystemDefaultCharSize == 1)
			{
				GCS_VERB = GCS_VERBA;
				GCS_HELPTEXT = GCS_HELPTEXTA;
			}
			else
			{
				GCS_VERB = GCS_VERBW;
				GCS_HELPTEXT = GCS_HELPTEXTW;
			}
		}

		#endregion constants

		#region functions

		/// <summary>
		/// CopyImage returns a new handle, which the caller owns and must free, or zero on failure.
		/// </summary>
		[DllImport("user32.dll")]
		internal static extern IntPtr CopyImage(IntPtr handle, int uType, int cxDesired, int cyDesired, int uFlags);

		/// <summary>
		/// Unsafe because the key is written through a raw PROPERTYKEY pointer, which must point to
		/// pinned or stack memory.
		/// </summary>
		[DllImport("propsys.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
		internal static unsafe extern int PSGetPropertyKeyFromName([In, MarshalAs(UnmanagedType.LPWStr)] string pszName, PROPERTYKEY* ppropkey);

		[DllImport("propsys.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
		internal static extern int PSRegisterPropertySchema([In, MarshalAs(UnmanagedType.LPWStr)] string pszPath);

		[DllImport("propsys.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
		internal static extern int PSUnregisterPropertySchema([In, MarshalAs(UnmanagedType.LPWStr)] string pszPath);

		/// <summary>
		/// Both conversion imports take raw pointers to VARIANT and PROPVARIANT blocks that the
		/// caller allocates; VariantClear below frees what a VARIANT holds.
		/// </summary>
		[DllImport("propsys.dll", ExactSpelling = true)]
		internal static extern int PropVariantToVariant(IntPtr pPropVar, IntPtr pVar);

		[DllImport("propsys.dll", ExactSpelling = true)]
		internal static extern int VariantToPropVariant(IntPtr pVar, IntPtr pPropVar);

		[DllImport("Oleaut32.dll", ExactSpelling = true)]
		internal static extern int VariantClear(IntPtr pvarg);

		[DllImport("uxtheme.dll")]
		internal static extern int IsThemeActive();

		/// <summary>
		/// The rectangles are passed by ref as System.Drawing.Rectangle, whose layout of X, Y,
		/// Width, Height is not the RECT left, top, right, bottom layout.
		/// </summary>
		[DllImport("uxtheme.dll")]
		internal static extern int DrawThemeBackground(IntPtr hTheme, IntPtr hDc, int iPartID, int iStateID, ref Rectangle pRect, ref Rectangle pClipRect);

		[DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
		internal static extern IntPtr OpenThemeData(IntPtr hwnd, string pszClassList);

		[DllImport("uxtheme.dll")]
		internal static extern IntPtr CloseThemeData(IntPtr hTheme);

		/// <summary>
		/// Private: reached only through FileListFromIDataObject, which first calls it with index
		/// -1 to get the file count and then once per file.
		/// </summary>
		[DllImport("shell32.dll", CharSet = CharSet.Auto)]
		private static extern int DragQueryFile(IntPtr hDrop, int iFile, [Out] StringBuilder lpszFile, int cch);

		[DllImport("ole32.dll")]
		internal static extern void ReleaseStgMedium(ref STGMEDIUM pmedium);

		/// <summary>
		/// GlobalLock and GlobalUnlock must be paired; GetPIDLListFromDataObject locks the medium's
		/// HGLOBAL while reading the ID list and unlocks it before releasing the medium.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
		internal static extern IntPtr GlobalLock(IntPtr handle);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
		internal static extern bool GlobalUnlock(IntPtr handle);

		[DllImport("Shell32.dll")]
		internal static extern void SHChangeNotify(int wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

		[DllImport("user32.dll")]
		internal static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll")]
		internal static extern IntPtr PostMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll")]
		internal static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndParent);

		[DllImport("user32.dll")]
		internal static extern int IsMenu(IntPtr hMenu);

		[DllImport("user32.dll")]
		internal static extern IntPtr GetParent(IntPtr hWndChild);

		[DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
		internal static extern int GetMenuItemID(IntPtr hMenu, int nPos);

		/// <summary>
		/// fByPosition chooses whether uItem is a zero-based position or a command id;
		/// MENUITEMINFO.cbSize must be set before the call.
		/// </summary>
		[DllImport("User32")]
		internal static extern int InsertMenuItem(IntPtr hMenu, uint uItem, int fByPosition, ref MENUITEMINFO lpmii);

		[DllImport("User32", CharSet = CharSet.Auto)]
		internal static extern long InsertMenu(IntPtr hMenu, int nPosition, MenuFlags wFlags, int wIDNewItem, String lpNewItem);

		[DllImport("User32")]
		internal static extern IntPtr CreatePopupMenu();

		[DllImport("User32")]
		internal static extern int SetMenuItemInfo(IntPtr hMenu, uint uItem, int fByPosition, ref MENUITEMINFO lpmii);

		[DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
		internal static extern int SetMenuItemBitmaps(IntPtr hMenu, uint uPosition, uint uFlags, IntPtr hBitmapUnchecked, IntPtr hBitmapChecked);

		[DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
		internal static extern IntPtr GetDC(IntPtr hWnd);

		[DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
		internal static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

		[DllImport("kernel32.dll", ExactSpelling = true)]
		internal static extern int MulDiv(int n1, int n2, int n3);

		/// <summary>
		/// The page handle returned here belongs to the caller until it is handed to the add-page
		/// callback; otherwise it must be freed with DestroyPropertySheetPage.
		/// </summary>
		[DllImport("comctl32.dll")]
		internal static extern IntPtr CreatePropertySheetPage(ref PROPSHEETPAGE psp);

		[DllImport("comctl32.dll")]
		internal static extern IntPtr DestroyPropertySheetPage(IntPtr hPage);

		[DllImport("user32.dll")]
		internal static extern int MapWindowPoints(IntPtr hWndFrom, IntPtr hWndTo, ref POINT lpPoints, int cPoints);

		[DllImport("gdi32.dll")]
		internal static extern int OffsetWindowOrgEx(IntPtr hdc, int nXOffset, int nYOffset, ref POINT lpPoint);

		[DllImport("gdi32.dll")]
		internal static extern int SetWindowOrgEx(IntPtr hdc, int X, int Y, ref POINT lpPoint);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		internal static extern IntPtr GetFocus();

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		internal static extern int GetWindowsDirectory(StringBuilder sb, int length);

		/// <summary>
		/// SetWindowLong and SetWindowLongPtr are private; SetWindowLongInt chooses between them by
		/// pointer size, because a 32-bit user32 exports only SetWindowLong.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern IntPtr SetWindowLongPtr(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

		[DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
		internal static extern int GetMenuItemCount(IntPtr hMenu);

		/// <summary>
		/// The IntPtr buffer must hold nMaxCount characters whose width follows CharSet.Auto; flag
		/// takes MF_BYPOSITION or MF_BYCOMMAND.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		internal static extern int GetMenuString(IntPtr hMenu, int idItem, IntPtr buff, int nMaxCount, int flag);

		[DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
		internal static extern IntPtr GetSubMenu(IntPtr hMenu, int nPos);

		[DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
		internal static extern int DestroyMenu(IntPtr hMenu);

		[DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
		internal static extern int RemoveMenu(IntPtr hMenu, int uPosition, int uFlags);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		internal static extern int AppendMenu(IntPtr hMenu, int uFlags, IntPtr uID, IntPtr lpszItem);

		[DllImport("User32")]
		internal static extern int GetMenuItemInfo(IntPtr hMenu, uint uItem, int fByPosition, ref MENUITEMINFO lpmii);

		[DllImport("User32")]
		internal static extern int GetMenuInfo(IntPtr hmenu, ref MENUINFO lpcmi);

		[DllImport("User32")]
		internal static extern int SetMenuInfo(IntPtr hmenu, ref MENUINFO lpcmi);

		[DllImport("user32.dll")]
		internal static extern IntPtr LoadImage(IntPtr hinst, String lpszName, uint uType, int cxDesired, int cyDesired, uint fuLoad);

		/// <summary>
		/// The string overload takes a file path or, with SHGFI_USEFILEATTRIBUTES, just an
		/// extension; the IntPtr overload takes a PIDL and needs SHGFI_PIDL in uFlags.
		/// </summary>
		[DllImport("shell32.dll")]
		internal static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

		[DllImport("shell32.dll", CharSet = CharSet.Auto)]
		internal static extern IntPtr SHGetFileInfo(IntPtr pidl, int dwFileAttributes, ref SHFILEINFO psfi, int cbFileInfo, int uFlags);

		///<summary>
		///Copies a block of memory from one location to another. 
		///</summary>
		///<param name="Destination">Pointer to the destination memory block to copy to.</param>
		///<param name="Source">Pointer to the source memory block to copy from. </param>
		///<param name="Length">Size, in bytes, to copy.</param>
		[DllImport("kernel32", EntryPoint = "RtlMoveMemory")]
		internal static extern void CopyMemory(IntPtr Destination, IntPtr Source, int Length);

		/// <summary>
		/// On success the shell allocates the PIDL written to ppidl, and the caller must free it
		/// with the shell allocator.
		/// </summary>
		[DllImport("shell32.dll", ExactSpelling = true)]
		internal static extern int SHGetSpecialFolderLocation(IntPtr hwndOwner, int nFolder, ref IntPtr ppidl); // PIDL

		/// <summary>
		/// The StringBuilder overload expects a buffer of at least MAX_PATH characters;
		/// SHGetPathFromIDListInt supplies one of that size.
		/// </summary>
		[DllImport("shell32.dll")]
		internal static extern int SHGetPathFromIDList(IntPtr pidl, StringBuilder path);

		[DllImport("shell32.dll", CharSet = CharSet.Auto)]
		internal static extern int SHGetPathFromIDList(IntPtr pidl, IntPtr pszPath);

		/// <summary>
		/// Used with CP_ACP and MB_PRECOMPOSED. Passing 0 for cchWideChar asks only for the
		/// required length.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
		internal static extern int MultiByteToWideChar(int CodePage, int dwFlags, IntPtr lpMultiByteStr,
			int cchMultiByte, IntPtr lpWideCharStr, int cchWideChar);

		[DllImport("shell32.dll", ExactSpelling = true)]
		internal static extern int SHGetDesktopFolder(out IntPtr ppshf);

		[DllImport("kernel32.dll")]
		internal static extern IntPtr LoadLibrary(string lpFileName);

		/// <summary>
		/// Each helper export is declared twice, once for each DLL name. AddPage and GetDialogUnits
		/// load the DLL that matches the process first, so the bare DLL name here binds to a module
		/// that is already loaded.
		/// </summary>
		[DllImport("LogicNP.PropSheetExtensionHelper.dll", EntryPoint = "CallCallback", ExactSpelling = true)]
		internal static extern int CallCallback(IntPtr lpfnAddPage, IntPtr hProp, IntPtr lParam);

		[DllImport("LogicNP.PropSheetExtensionHelper.dll", EntryPoint = "GetDialogUnits", ExactSpelling = true)]
		internal static extern int GetDialogUnits();

		[DllImport("LogicNP.PropSheetExtensionHelper_x64.dll", EntryPoint = "CallCallback", ExactSpelling = true)]
		internal static extern int CallCallback_x64(IntPtr lpfnAddPage, IntPtr hProp, IntPtr lParam);

		[DllImport("LogicNP.PropSheetExtensionHelper_x64.dll", EntryPoint = "GetDialogUnits", ExactSpelling = true)]
		internal static extern int GetDialogUnits_x64();

		/// <summary>
		/// Declared with an [Out] array so the marshaller can return the interface through the
		/// first slot; GetSHMalloc wraps it.
		/// </summary>
		[DllImport("shell32.dll")]
		internal static extern int SHGetMalloc([Out, MarshalAs(UnmanagedType.LPArray)] IMalloc[] ppMalloc);

		/// <summary>
		/// lpcbName is in/out: it goes in as the buffer size in characters and comes back as the
		/// name length. The loop ends when the call returns ERROR_NO_MORE_ITEMS.
		/// </summary>
		[DllImport("advapi32.dll", CharSet = CharSet.Auto)]
		internal static extern int RegEnumKeyEx(
			IntPtr hKey,															// handle to key to enumerate
			int dwIndex,															// index of subkey to enumerate
			IntPtr lpName,															// address of buffer for subkey name
			ref int lpcbName,														// address for size of subkey buffer
			IntPtr lpReserved,														// reserved
			IntPtr lpClass,															// address of buffer for class string
			IntPtr lpcbClass,														// address for size of class buffer
			ref System.Runtime.InteropServices.FILETIME lpftLastWriteTime			// address for time key was last written to
		);

		/// <summary>
		/// Any key handle opened through hkResult must be closed with RegCloseKey. samDesired takes
		/// values such as KEY_READ, optionally OR-ed with KEY_WOW64_32KEY.
		/// </summary>
		[DllImport("advapi32.dll", CharSet = CharSet.Auto)]
		internal static extern int RegOpenKeyEx(
			IntPtr hKey,														// handle to open key
			string lpSubKey,													// subkey name
			int ulOptions,														// option
			int samDesired,														// access right
			ref IntPtr hkResult													// handle to open key
		);

		[DllImport("advapi32.dll", CharSet = CharSet.Auto)]
		internal static extern int RegOpenKeyEx(
			IntPtr hKey,														// handle to open key
			IntPtr lpSubKey,													// subkey name
			int ulOptions,														// option
			int samDesired,														// access right
			ref IntPtr hkResult													// handle to open key
		);

		[DllImport("advapi32.dll", ExactSpelling = true)]
		internal static extern int RegCloseKey(IntPtr hKey);

		/// <summary>
		/// With lpData zero the call only writes the needed byte count to lpcbData, so a caller can
		/// size a buffer and call again.
		/// </summary>
		[DllImport("advapi32.dll", CharSet = CharSet.Auto)]
		internal static extern int RegQueryValueEx(
			IntPtr hKey,														// handle to key to query
			IntPtr lpValueName,													// value name
			IntPtr lpReserved,													// reserved
			IntPtr lpType,														// type buffer
			IntPtr lpData,														// data buffer
			ref int lpcbData													// size of data buffer
		);

		[DllImport("advapi32.dll", CharSet = CharSet.Auto)]
		internal static extern int RegQueryValueEx(
			IntPtr hKey,														// handle to key to query
			string lpValueName,													// value name
			IntPtr lpReserved,													// reserved
			ref int lpType,														// type buffer
			IntPtr lpData,														// data buffer
			ref int lpcbData													// size of data buffer
		);

		/// <summary>
		/// The crypto imports follow the usual handle order: acquire a context, create a hash and
		/// import a key, hash data, verify, then destroy the hash and key and release the context.
		/// </summary>
		[DllImport("advapi32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
		internal static extern bool CryptReleaseContext(IntPtr hProv, int dwFlags);

		[DllImport("advapi32.dll", CharSet = CharSet.Auto)]
		internal static extern bool CryptVerifySignature(
			IntPtr hHash,														// handle to the hash object.
			IntPtr pbSignature,													// hash signature.
			int dwSigLen,														// size in bytes of signature.
			IntPtr hPubKey,														// : handle to the cryptographic provider's public
			IntPtr sDescription,												// string that describes the signed data
			int dwFlags															// flag.
		);

		[DllImport("advapi32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
		internal static extern bool CryptDestroyKey(IntPtr hKey);

		[DllImport("advapi32.dll", CharSet = CharSet.Auto)]
		internal static extern bool CryptImportKey(
			IntPtr hProv,														// handle to the cryptographic provider.
			IntPtr pbData,														// key data.
			int dwDataLen,														// size, in bytes, of the pbData buffer.
			IntPtr hPubKey,														// handle to the cryptographic provider
			int dwFlags,														// bit flags.
			ref IntPtr phKey													// handle to the imported key.
		);

		[DllImport("advapi32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
		internal static extern bool CryptHashData(
			IntPtr hHash,														// handle to the hash object.
			IntPtr pbData,														// pointer to the data buffer.
			int dwDataLen,														// length in bytes, of the data in pbData.
			int dwFlags															// flag values.
		);
		[DllImport("advapi32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
		internal static extern bool CryptDestroyHash(IntPtr hHash);

		/// <summary>
		/// Algid takes values such as CALG_MD5; the new hash handle comes back through phHash.
		/// </summary>
		[DllImport("advapi32.dll", CharSet = CharSet.Auto)]
		internal static extern bool CryptCreateHash(
			IntPtr hProv,														// handle to the cryptographic service provider (CSP).
			int Algid,															// hash algorithm.
			IntPtr hKey,														// optional key for hashing algorithms.
			int dwFlags,														// flag values.
			ref IntPtr phHash													// handle to the returned hash object.
		);

		[DllImport("advapi32.dll", CharSet = CharSet.Auto)]
		internal static extern bool CryptAcquireContext(
			ref IntPtr hCryptProv,												// : handle to the CSP.
			string pszContainer,												// name of the key container.
			string pszProvider,													// name of the CSP.
			int dwProvType,														// type of provider to acquire.
			uint dwFlags														// flag values.
		);

		/// <summary>
		/// OSVERSIONINFO.dwOSVersionInfoSize must be set before the call, as IsVistaOrHigher does.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		internal static extern bool GetVersionEx(ref OSVERSIONINFO lpVersionInfo);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		internal static extern int GetClassName(IntPtr hWnd, IntPtr lpClassName, int nMaxCount);

		[DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
		internal static extern int GetMenuDefaultItem(IntPtr hMenu, uint byPos, uint flags);

		[DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
		internal static extern int GetMenuState(IntPtr hMenu, int uId, int uFlags);

		[DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
		internal static extern int GetDriveType(string lpRootPathName);

		#endregion functions

		#region pinvokeExtension

		/// <summary>
		/// The hive comes from RegistryHiveAttribute for the type. The value name is the type's
		/// GUID in braces format ("B"), and the data is the type's short name.
		/// </summary>
		internal static void ExtensionAddApproved(Type t)
		{
			RegistryKey approvedKey = RegistryHiveAttribute.RegistryKeyFromType(t).CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Shell Extensions\\Approved");
			// SetValue overwrites an existing entry, so registering twice leaves a single value.
			approvedKey.SetValue(t.GUID.ToString("B"), t.Name);
			approvedKey.Close();
		}

		internal static void ExtensionRemoveApproved(Type t)
		{
			// CreateSubKey opens the Approved key, or creates it if it is missing, so removal
			// doesn't throw when the key is absent.
			RegistryKey approvedKey = RegistryHiveAttribute.RegistryKeyFromType(t).CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Shell Extensions\\Approved");
			// Passing false makes DeleteValue a no-op when the value is already gone.
			approvedKey.DeleteValue(t.GUID.ToString("B"), false);
			approvedKey.Close();
		}

		// Returns the file list from IOleDataObject.
		internal static string[] FileListFromIDataObject(IOleDataObject dataObj)
		{
			// Stays null when GetData fails or the drop holds no files, so callers must handle
			// null rather than an empty array.
			string[] strFileList = null;

			FORMATETC fmtetc = new FORMATETC();
			STGMEDIUM stgmedium = new STGMEDIUM();

			fmtetc.cfFormat = CF_HDROP;
			// CF_HDROP data is only requested as an HGLOBAL, which is what DragQueryFile reads
			// from stgmedium.data.
			fmtetc.tymed = TYMED.TYMED_HGLOBAL;
			fmtetc.dwAspect = DVASPECT.DVASPECT_CONTENT;

			// On failure nothing was returned, so there is no medium to release and the method
			// exits early.
			if (dataObj.GetData(ref fmtetc, ref stgmedium) != Win32.S_OK)
				return null;

			// Index -1 (0xFFFFFFFF) with a null buffer asks for the number of files instead of a
			// name.
			int count = DragQueryFile(stgmedium.data, -1, null, 0);
			// One MAX_PATH buffer is reused for every file; each DragQueryFile call overwrites it,
			// and sb.ToString() takes a copy before the next call.
			StringBuilder sb = new StringBuilder(MAX_PATH);
			if (count > 0)
			{
				strFileList = new string[count];
				for (int i = 0; i < count; i++)
				{
					DragQueryFile(stgmedium.data, i, sb, sb.Capacity);
					strFileList[i] = sb.ToString();
				}
			}

			// Frees the HGLOBAL that GetData handed over; this is reached whenever GetData
			// succeeded, including when count is 0.
			ReleaseStgMedium(ref stgmedium);

			return strFileList;
		}

		/// <summary>
		/// Plain byte arithmetic on the address; amount may be negative and nothing checks bounds.
		/// </summary>
		internal static unsafe IntPtr AdvancePtr(IntPtr ptr, int amount)
		{
			return (IntPtr)(((byte*)ptr) + amount);
		}

		internal static IntPtr SetWindowLongInt(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
		{
			// In a 32-bit process the value is narrowed to int for SetWindowLong and the old value
			// is widened back to IntPtr; in a 64-bit process the full pointer-sized value goes
			// through SetWindowLongPtr.
			if (IntPtr.Size == 4)
				return new IntPtr(SetWindowLong(hWnd, nIndex, (int)dwNewLong));
			else
				return SetWindowLongPtr(hWnd, nIndex, dwNewLong);
		}

		// Gets the Type Name of a file as specified in the registry.
		internal static string GetFileType(string path)
		{
			SHFILEINFO shfi = new SHFILEINFO();

			// The return value of SHGetFileInfo is ignored, so the result is whatever szTypeName
			// holds after the call.
			SHGetFileInfo(path, 0, ref shfi, (uint)Marshal.SizeOf(shfi),
				SHGFI_TYPENAME);

			return shfi.szTypeName;
		}

		// Returns the system image list index for a supplied path.
		internal static int SysIconIndexFromPath(string path, uint flags)
		{
			SHFILEINFO shfi = new SHFILEINFO();

			// SHGFI_SHELLICONSIZE is always added, and the caller's flags (for example
			// SHGFI_SMALLICON or SHGFI_OPENICON) choose the variant. Only the index into the
			// system image list is kept.
			SHGetFileInfo(path, 0, ref shfi, (uint)Marshal.SizeOf(shfi),
				flags | SHGFI_SYSICONINDEX | SHGFI_SHELLICONSIZE);

			return shfi.iIcon;
		}

		// Returns the system image list index for a supplied extension.
		internal static int SysIconIndexFromExtension(string extension, uint flags)
		{
			SHFILEINFO shfi = new SHFILEINFO();

			// SHGFI_USEFILEATTRIBUTES makes the shell treat the string as a name with
			// FILE_ATTRIBUTE_NORMAL instead of opening it, so an extension such as ".txt" needs no
			// real file.
			SHGetFileInfo(extension, FILE_ATTRIBUTE_NORMAL, ref shfi,
				(uint)Marshal.SizeOf(shfi),
				SHGFI_USEFILEATTRIBUTES | flags | SHGFI_SYSICONINDEX | SHGFI_SHELLICONSIZE);

			return shfi.iIcon;
		}
		
		// Returns the system image list index for a supplied PIDL.
		internal static int SysIconIndexFromPIDL(IntPtr pidl, int flags)
		{
			SHFILEINFO shfi = new SHFILEINFO();

			// SHGFI_PIDL is added here so the IntPtr overload reads its first argument as a PIDL
			// rather than a string pointer.
			SHGetFileInfo(pidl, 0, ref shfi, Marshal.SizeOf(shfi),
				flags | SHGFI_SYSICONINDEX | SHGFI_SHELLICONSIZE | SHGFI_PIDL);
			return shfi.iIcon;
		}

		// Extracts the HRESULT code from the HRESULT.
		internal static int HRESULT_CODE(int hr)
		{
			// Keeps the low 16 bits and reads them as a signed short. For example E_INVALIDARG,
			// 0x80070057, gives 0x57 = 87, while a code of 0xFFFF would come back as -1.
			return unchecked((short)((hr) & 0xFFFF)); 
		}

		///<summary>
		///Fills a block of memory with the given byte value. 
		///</summary>
		///<param name="Destination">A pointer to the block of memory to fill.</param>
		internal static unsafe void FillMemory(IntPtr Destination, int Length, byte value)
		{
			// The caller must own at least Length bytes at Destination; a Length of 0 or less
			// writes nothing.
			byte* pDestination = (byte*)Destination;
            for (int Index = 0; Index < Length; Index++)
            {
                pDestination[Index] = value;
            }
		}

		// Gets a path from a PIDL. We allocate a string of MAX_PATH size. The SHGetPathFromIDList() function
		//  will not write in memory outside the block allocated. Therefore, it will truncate our path and
		//  return false if the path is deeper than the StringBuilder's size. No memory would be overwritten.
		internal static string SHGetPathFromIDListInt(IntPtr pidl)
		{
			StringBuilder pathSB = new StringBuilder(MAX_PATH);
			// The return value is discarded, so a failed conversion can't be told apart from the
			// result by the caller.
			SHGetPathFromIDList(pidl, pathSB);
			return pathSB.ToString();
		}

		internal static bool IsUnicode
		{
			// True when the default marshalling character is two bytes, which is the same test the
			// static constructor uses for the GCS_ values.
			get { return Marshal.SystemDefaultCharSize != 1; }
		}

		internal static string AssemblyInSameFolderFromAssembly(string assemblyPath, string assemblyFileName)
		{
			// Only the directory of assemblyPath is kept; for example dir\a.dll with b.dll gives
			// dir\b.dll.
			return Path.Combine(Path.GetDirectoryName(assemblyPath), assemblyFileName);
		}

		// Loads the helper library matching the process bitness and adds the property sheet page through it.
		internal static int AddPage(object instance, IntPtr ptr, IntPtr hPage, IntPtr lParam)
		{
			// The helper DLL is looked for next to the assembly that defines the instance's type,
			// not next to the host process.
			string assemblyPath = instance.GetType().Assembly.Location;
			if (IntPtr.Size == 4)
			{
				// Loading by full path puts the module in the process under its bare name, so the
				// DllImport of CallCallback binds to this copy instead of going through the normal
				// DLL search order.
				LoadLibrary(AssemblyInSameFolderFromAssembly(assemblyPath, "LogicNP.PropSheetExtensionHelper.dll"));
				// The callback's result is not checked; the method reports TRUE whatever happens.
				CallCallback(ptr, hPage, lParam);
			}
			else
			{
				LoadLibrary(AssemblyInSameFolderFromAssembly(assemblyPath, "LogicNP.PropSheetExtensionHelper_x64.dll"));
				CallCallback_x64(ptr, hPage, lParam);
			}
			return TRUE;
		}

		// Loads the helper library matching the process bitness and gets the dialog units through it.
		internal static int GetDialogUnits(object instance, IntPtr ptr, IntPtr hPage, IntPtr lParam)
		{
			// The same loading order as AddPage: load the helper by full path first, then call its
			// export by the bare DllImport name.
			string assemblyPath = instance.GetType().Assembly.Location;
			if (IntPtr.Size == 4)
			{
				LoadLibrary(AssemblyInSameFolderFromAssembly(assemblyPath, "LogicNP.PropSheetExtensionHelper.dll"));
				return GetDialogUnits();
			}

			LoadLibrary(AssemblyInSameFolderFromAssembly(assemblyPath, "LogicNP.PropSheetExtensionHelper_x64.dll"));
			return GetDialogUnits_x64();
		}

		// Copies unicode string to unmanaged memory
		internal static void StringCopyToUnmanagedMemW(string str, IntPtr unmanagedMem, int unmanagedMemBytes)
		{
			// UTF-16 little-endian bytes, two per character, with no terminator of their own.
			byte[] unidataArr = System.Text.Encoding.Unicode.GetBytes(str);
			int count = unidataArr.Length;
			// Two bytes are kept for the wide null. Example: "abc" is 6 bytes; with a 6-byte
			// buffer, count drops to 4, so "ab" and the terminator are written.
			if ((count + 2) > unmanagedMemBytes)
			{
				count = unmanagedMemBytes - 2;
			}

			Marshal.Copy(unidataArr, 0, unmanagedMem, count);
			// Two separate zero bytes form the wide null at offset count.
			Marshal.WriteByte(unmanagedMem, count, 0);
			Marshal.WriteByte(unmanagedMem, count + 1, 0);
		}

		// Copies ASCII string to unmanaged memory
		internal static void StringCopyToUnmanagedMemA(string str, IntPtr unmanagedMem, int unmanagedMemBytes)
		{
			// ASCII encoding turns any character outside 0..127 into '?'.
			byte[] unidataArr = System.Text.Encoding.ASCII.GetBytes(str);
			int count = unidataArr.Length;
			// One byte is kept for the terminator. Example: "abc" with a 3-byte buffer copies "ab"
			// and then a zero byte.
			if ((count + 1) > unmanagedMemBytes) { count = unmanagedMemBytes - 1; }

			Marshal.Copy(unidataArr, 0, unmanagedMem, count);
			Marshal.WriteByte(unmanagedMem, count, 0);
		}

		internal static int HRESULT_FROM_WIN32(int x)
		{
			// Positive Win32 codes get the failure bit and FACILITY_WIN32; for example
			// ERROR_NOT_SUPPORTED 50 becomes 0x80070032. Zero and negative values pass through
			// unchanged, so ERROR_SUCCESS stays 0.
			return x > 0 ? unchecked((int)(((x) & 0xffff) | FACILITY_WIN32 << 16 | 0x80000000)) : x;
		}

		internal static uint HIWORD(uint num)
		{
			// The uint overloads are unsigned: HIWORD of 0xFFFF0010 is 0xFFFF and LOWORD is 0x10.
			return (num >> 16);
		}

		internal static uint LOWORD(uint num)
		{
			return num & 0xffff;
		}

		internal static int HIWORD(IntPtr num)
		{
			// The IntPtr overloads sign-extend each 16-bit half, which suits signed coordinates:
			// for 0xFFFF0010, HIWORD is -1 and LOWORD is 16.
			unchecked { return (short)(((long)num >> 16) & 0xffff); }
		}

		internal static int LOWORD(IntPtr num)
		{
			unchecked { return (short)((long)num & 0xffff); }
		}

		internal static IMalloc GetSHMalloc()
		{
			IMalloc[] imalloc = new IMalloc[1];
			// The HRESULT is ignored; the result is whatever the marshaller left in the first
			// slot.
			Win32.SHGetMalloc(imalloc);
			return imalloc[0];
		}

		internal static void BackupRegistryValue(RegistryKey key, string valueName, string newValue)
		{
			string oldValue = (string)key.GetValue(valueName);
			// A backup is written only if a current value exists, differs from the new one, and no
			// backup is stored yet. Repeated calls therefore keep the first value seen, not a
			// value written by an earlier registration.
			if (oldValue != null && oldValue != newValue && key.GetValue("EZShellExtensionsOld" + valueName) == null)
			{
				key.SetValue("EZShellExtensionsOld" + valueName, oldValue);
			}
		}

		internal static void BackupRegistryValue(RegistryKey key, string valueName, int newValue)
		{
			try
			{
				// int.MinValue is the absence marker, so a stored value equal to int.MinValue is
				// treated the same as a missing one.
				int oldValue = (int)key.GetValue(valueName, int.MinValue);
				if (oldValue != int.MinValue && oldValue != newValue && key.GetValue("EZShellExtensionsOld" + valueName) == null)
				{
					key.SetValue("EZShellExtensionsOld" + valueName, oldValue);
				}
			}
			catch { } // necessary if value is not an int
		}

		internal static void RestoreRegistryValue(RegistryKey key, string valueName)
		{
			// Pairs with the string BackupRegistryValue under the same prefixed name.
			string oldValue = (string)key.GetValue("EZShellExtensionsOld" + valueName);
			if (oldValue != null)
			{
				// The saved value is written back first and the backup is deleted after, so the
				// saved value is not lost if the write throws.
				key.SetValue(valueName, oldValue);
				key.DeleteValue("EZShellExtensionsOld" + valueName, false);
			}
			else
			{
				// With no backup the value is deleted outright; passing false keeps a missing
				// value from throwing.
				key.DeleteValue(valueName, false);
			}
		}

		internal static void RestoreRegistryValueDWORD(RegistryKey key, string valueName)
		{
			try
			{
				// int.MinValue again marks a missing backup, the same marker used by the int
				// BackupRegistryValue.
				int oldValue = (int)key.GetValue("EZShellExtensionsOld" + valueName, int.MinValue);
				if (oldValue != int.MinValue)
				{
					key.SetValue(valueName, oldValue);
					key.DeleteValue("EZShellExtensionsOld" + valueName, false);
				}
				else
				{
					key.DeleteValue(valueName, false);
				}
			}
			catch { } // necessary if value is not an int
		}

		internal static bool IsVistaOrHigher
		{
			get
			{
				// GetVersionEx is called on every read of the property; the result is not cached.
				OSVERSIONINFO osVer = new OSVERSIONINFO();
				osVer.dwOSVersionInfoSize = (uint)Marshal.SizeOf(osVer);
				GetVersionEx(ref osVer);

				// Any major version of 6 or higher counts, so later releases also read as true.
				return osVer.dwMajorVersion >= 6;
			}
		}

		internal static IShellFolder GetSHDesktop()
		{
			IntPtr folder;
			// The HRESULT is not checked before the pointer is used.
			Win32.SHGetDesktopFolder(out folder);

			// GetObjectForIUnknown takes its own reference for the wrapper, so the Release that
			// follows balances the reference returned by SHGetDesktopFolder. The "as" cast yields
			// null if the object does not expose IShellFolder.
			IShellFolder desktop = Marshal.GetObjectForIUnknown(folder) as IShellFolder;
			Marshal.Release(folder);

			return desktop;
		}
		
		internal static bool SUCCEEDED(int hr)
		{
			// Any non-negative value counts as success, so S_FALSE (1) passes as well as S_OK.
			return hr >= 0;
		}

		internal static IntPtr MAKEINTRESOURCE(int i)
		{
			// The id is cut to 16 bits and sign-extended; ids from 0 to 32767 come through
			// unchanged, for example 101 becomes a pointer value of 101.
			return new IntPtr((short)i);
		}

		internal unsafe static IntPtr[] GetPIDLListFromDataObject(IOleDataObject odo)
		{
			FORMATETC fmtetc = new FORMATETC();
			STGMEDIUM stgmedium = new STGMEDIUM();

			// DataFormats.GetFormat registers the "Shell IDList Array" name if needed and returns
			// its id, which is narrowed to the short cfFormat.
			fmtetc.cfFormat = (short)System.Windows.Forms.DataFormats.GetFormat(CFSTR_SHELLIDLIST).Id;
			fmtetc.tymed = TYMED.TYMED_HGLOBAL;
			fmtetc.dwAspect = DVASPECT.DVASPECT_CONTENT;

			// On failure an empty array is returned, not null, unlike FileListFromIDataObject.
			if (odo.GetData(ref fmtetc, ref stgmedium) != S_OK)
				return new IntPtr[0];

			IntPtr pBase = GlobalLock(stgmedium.data);
			// The block starts with a 32-bit item count followed by count + 1 32-bit offsets from
			// the block's base. Offset 0 is the parent folder and offsets 1..count are the items.
			int* pItemCount = (int*)AdvancePtr(pBase, 0);
			int* pOffset = (int*)AdvancePtr(pBase, 4);
			IntPtr[] PIDLs = new IntPtr[*pItemCount];

			// Example: count 2 with offsets {16, 30, 44} puts the folder at base+16 and the items
			// at base+30 and base+44.
			IntPtr pPIDLFolder = AdvancePtr(pBase, *pOffset);
			for (int i = 0; i < *pItemCount; i++)
			{
				IntPtr pPIDLItem = AdvancePtr(pBase, pOffset[i + 1]);
				// Each item PIDL is combined with the folder PIDL by PIDL.Concat, and the array
				// keeps only the combined results.
				PIDLs[i] = PIDL.Concat(pPIDLFolder, pPIDLItem);
			}

			// Unlock comes before release because the offsets point into the locked block, and
			// everything needed has been copied out by PIDL.Concat.
			GlobalUnlock(stgmedium.data);
			ReleaseStgMedium(ref stgmedium);

			return PIDLs;
		}

		#endregion pinvokeExtension
	}
}
