/*
 * Declares the COM data-object interface so managed code can call shell-supplied data objects
 * through their IUnknown-based vtable. Each method returns its HRESULT as an int for the caller to
 * check, rather than raising exceptions. Callers pass a FORMATETC to say what they want and get or
 * give a STGMEDIUM holding it.
 */
using System;
using System.Runtime.InteropServices;

namespace LogicNP.EZShellExtensions.Interop
{
    /// <summary>
    /// The GUID is the standard IDataObject interface ID; methods must stay in vtable order or
    /// calls reach the wrong slot.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("0000010e-0000-0000-C000-000000000046")]
    public interface IOleDataObject
    {
        [PreserveSig]
        int GetData(ref FORMATETC pformatetc, ref STGMEDIUM pmedium);
        [PreserveSig]
        int GetDataHere(ref FORMATETC pformatetc, ref STGMEDIUM pmedium);
        [PreserveSig]
        int QueryGetData(ref FORMATETC pformatetc);
        [PreserveSig]
        int GetCanonicalFormatEtc(ref FORMATETC pFormatetcIn, ref FORMATETC pFormatetcOut);
        [PreserveSig]
        int SetData(
            ref FORMATETC pformatetc,
            ref STGMEDIUM pmedium,
            [MarshalAs(UnmanagedType.Bool)] bool fRelease);
        /// <summary>
        /// The enumerator pointer is passed as a raw IntPtr, so callers manage the returned COM
        /// object themselves.
        /// </summary>
        [PreserveSig]
        int EnumFormatEtc(int dwDirection, IntPtr ppenumFormatetc);
        [PreserveSig]
        int DAdvise(
            ref FORMATETC pformatetc, int advf,
            IntPtr pAdvSink,
            ref int pdwConnection);
        [PreserveSig]
        int DUnadvise(int dwConnection);
        [PreserveSig]
        int EnumDAdvise(IntPtr ppenumAdvise);
    }
}
