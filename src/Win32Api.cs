/*
 * Declares COM interfaces for window-hosting objects. Because interop interfaces do not inherit
 * vtable slots from C# base interfaces, IDockPanel repeats the six methods of IDockPanelLegacy in
 * the same order before adding its own, and IWindowSetting begins with the same two.
 */
using System;
using System.Runtime.InteropServices;
using LogicNP.EZShellExtensions;

#pragma warning disable 169
#pragma warning disable 649

namespace Interop
{
	#region Interfaces

	[ComImport, Guid("EB0FE172-1A3A-11D0-89B3-00A0C90A90AC"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IDockPanelLegacy
	{
		[PreserveSig] int GetWindow(out IntPtr phwnd);
		[PreserveSig] int SetShowState([In] bool show);
		[PreserveSig] int SetReadOnly([In] bool readOnly);
		[PreserveSig] int SetFlags([In] uint flags);
		/// <summary>
		/// The site is passed as a raw IUnknown pointer rather than a specific interface.
		/// </summary>
		[PreserveSig] int SetSite(IntPtr handle, [In, MarshalAs(UnmanagedType.IUnknown)] object site, bool reserved);
		[PreserveSig] int QueryLayout(uint id, uint mode, ref OverlayInfo info);
	}

	[ComImport]
	[Guid("79D16DE4-ABEE-4021-8D9D-9169B261D657")]
	[InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IDockPanel
	{
		[PreserveSig]
		int GetWindow(out IntPtr phwnd);
		[PreserveSig]
		int SetShowState([In] bool show);
		[PreserveSig]
		int SetReadOnly([In] bool readOnly);
		[PreserveSig]
		int SetFlags([In] uint flags);
		[PreserveSig]
		int SetSite(IntPtr handle, [In, MarshalAs(UnmanagedType.IUnknown)] object site, bool reserved);
		[PreserveSig]
		int QueryLayout(uint id, uint mode, ref OverlayInfo info);
		/// <summary>
		/// These three methods follow the six shared slots, so they exist only on objects that
		/// implement this GUID.
		/// </summary>
		[PreserveSig]
		int IsActive(out bool active);
		[PreserveSig]
		int SetActive(bool active);
		[PreserveSig]
		int IsVisible(out bool visible);
	}

	[ComImport]
	[Guid("b824b49d-22ac-4161-ac8a-9916e8fa3f7f")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IWindowHandleSetter
	{
		[PreserveSig]
		int SetHandle(IntPtr handle, uint flags);
	}

	[ComImport]
	[Guid("6d5140c1-7436-11ce-8034-00aa006009fa")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IServiceLookup
	{
		/// <summary>
		/// Not PreserveSig, so a failing HRESULT throws; the service comes back as an object to
		/// cast to the requested interface.
		/// </summary>
		void QueryService(ref Guid serviceId, ref Guid interfaceId, [MarshalAs(UnmanagedType.Interface)] out object service);
	}

	[ComImport]
	[Guid("b7d14566-0509-4cce-a71f-0a554233bd9b")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IInitializeWithFile
	{
		/// <summary>
		/// Returns the HRESULT directly; the path marshals as a null-terminated UTF-16 string.
		/// </summary>
		[PreserveSig]
		int Initialize([MarshalAs(UnmanagedType.LPWStr)] string pszFilePath, uint grfMode);
	}

	[ComImport]
	[Guid("00000114-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IWindowSetting
	{
		[PreserveSig]
		int GetWindow(out IntPtr phwnd);
		[PreserveSig]
		int SetShowState([In] bool show);
	}
	#endregion
}
