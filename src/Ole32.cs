/*
 * Declares interop shapes for calling native Windows and COM code: sequential structs whose field
 * order must match native memory, flag and status enums, a window-procedure delegate, and COM
 * interfaces identified by their GUID attributes. Every interface method carries PreserveSig, so a
 * failure comes back as the integer HRESULT instead of a thrown exception, and callers must check
 * it. Many members take raw pointers or ref values that the native side writes, so callers supply
 * storage for the callee to fill. The interfaces reference the structs and delegates here, so
 * changing a field's type or order changes what native code reads.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;

namespace Interop;

/// <summary>
/// Fields are laid out in declaration order; inserting, removing or reordering one shifts every
/// later offset the native side reads.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct WindowLayout
{
  internal int Size;
  internal int Flags;
  internal int X;
  internal int Y;
  internal int Style;
  /// <summary>
  /// nint fields follow the process pointer width, 4 bytes in 32-bit and 8 in 64-bit processes, so
  /// the struct's size differs between them.
  /// </summary>
  internal nint Handle;
  internal nint Parent;
  internal NativeRect Bounds;
  internal nint UserData;
}

/// <summary>
/// Has no StructLayout attribute, but C# structs default to sequential layout, so the four edges
/// still sit in this order.
/// </summary>
internal struct NativeRect
{
  internal int Left;
  internal int Top;
  internal int Right;
  internal int Bottom;

  /// <summary>
  /// Converts edges to origin plus size: Left 10, Top 5, Right 30, Bottom 25 gives a Rectangle at
  /// (10,5) sized 20 by 20; if Right is below Left the width comes out negative, as the difference
  /// is used as is.
  /// </summary>
  public static Rectangle ToRectangle(NativeRect rect)
  {
    return new Rectangle(rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top);
  }
}

[ComImport]
[Guid("000214F5-0000-0000-C000-000000000046")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IBrowseSource
{
  /// <summary>
  /// info is passed by reference, so the callee can fill it in place.
  /// </summary>
  [PreserveSig]
  int Fetch(ref ExecuteHookInfo info);
}

[StructLayout(LayoutKind.Sequential)]
internal struct Insets
{
  internal int Left;
  internal int Top;
  internal int Right;
  internal int Bottom;
  internal int Width;
  internal int Height;
}

/// <summary>
/// Each value is a distinct power of two, so they combine with bitwise OR; None means no bit is
/// set.
/// </summary>
[Flags]
internal enum ShellFlags : int
{
  None = 0,
  Primary = 1,
  Secondary = 2,
  Tertiary = 4,
}

internal enum StatusCode : int
{
  Unknown = -200, // 0xFFFFFF38
  Aborted = -299, // 0xFFFFFED5
  Denied = -200, // 0xFFFFFF38
  Invalid = -201, // 0xFFFFFF37
  Missing = -202, // 0xFFFFFF36
  Expired = -203, // 0xFFFFFF35
  Closed = -205, // 0xFFFFFF33
  Locked = -206, // 0xFFFFFF32
  Busy = -207, // 0xFFFFFF31
  Full = -208, // 0xFFFFFF30
  Empty = -209, // 0xFFFFFF2F
  Stale = -210, // 0xFFFFFF2E
}

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("c8e2d566-186e-4d49-bf41-6909ead56acc")]
internal interface IPropertyStoreCapabilities
{
  /// <summary>
  /// Takes a raw pointer, so the caller must pass the address of a PROPERTYKEY that stays fixed in
  /// memory for the call, such as a local or a pinned value.
  /// </summary>
  [MethodImpl(MethodImplOptions.PreserveSig)]
  unsafe int IsPropertyWritable(LogicNP.EZShellExtensions.PROPERTYKEY* key);
}

/// <summary>
/// With no CharSet given, the string fields marshal as ANSI character pointers and the delegate
/// fields marshal as native function pointers.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct WindowClass
{
  internal int Size;
  internal ShellFolderAttributes Style;
  internal nint InstanceHandle;
  internal nint IconHandle;
  internal nint CursorHandle;
  internal string MenuName;
  /// <summary>
  /// Native code holds only a function pointer to this delegate, so the managed delegate must stay
  /// referenced for as long as native code may call it, or the garbage collector can reclaim it.
  /// </summary>
  internal WindowProc Callback;
  internal nint BackgroundBrush;
  internal PropSheetCallback ClassExtra;
  internal int ExtraFlags;
  internal string ClassName;
  internal string IconName;
}

[ComImport]
[Guid("02b7e3ba-4db3-11d2-b2d9-00c04f8eec8c")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IItemStorage
{
  [MethodImpl(MethodImplOptions.PreserveSig)]
  int Open(nint handle, [MarshalAs(UnmanagedType.LPWStr)] string path, ref nint firstResult, ref nint secondResult, ref uint flags);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  int Seek(ref long position, IRangeStream stream);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  int Write(long length, IRangeStream stream);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  int Close(nint handle);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  int GetSize(ref uint size);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  int Move(nint handle, [MarshalAs(UnmanagedType.LPWStr)] string path, [MarshalAs(UnmanagedType.LPWStr)] string destination, ref nint firstResult, ref nint secondResult, ref nint thirdResult, ref uint flags);
}

internal enum StepMode : int
{
  Single = 1,
  Double = 2,
}

internal struct BindingInfo
{
}

internal struct SourceInfo
{
}

/// <summary>
/// ComVisible(false) only keeps this interface out of type-library export; managed code can still
/// call through it.
/// </summary>
[ComVisible(false)]
[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("E8025004-1C42-11d2-BE2C-00A0C9A83DA1")]
internal interface IPropertyBag
{
  [MethodImpl(MethodImplOptions.PreserveSig)]
  int Initialize(BindingInfo info);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  int Read(int index, ref ColumnInfo info);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  int Query(ref ShellViewState state, SourceInfo source, out object value);
}

[ComImport]
[Guid("000214eb-0000-0000-c000-000000000046")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface INameParser
{
  [MethodImpl(MethodImplOptions.PreserveSig)]
  int Parse(uint menu, nint index, int firstCommand, out int lastCommand, out uint flags);

  /// <summary>
  /// verb marshals as an ANSI string, so characters outside the active code page do not survive the
  /// conversion.
  /// </summary>
  [MethodImpl(MethodImplOptions.PreserveSig)]
  int Bind([MarshalAs(UnmanagedType.LPStr)] string verb, uint type, ref nint reserved, ref nint buffer, uint size);
}

/// <summary>
/// Each value is a single bit, listed out of numeric order; test membership with bitwise AND, for
/// example (value &amp; Directory) != 0.
/// </summary>
[Flags]
internal enum ItemAttributes : int
{
  ReparsePoint = 1024, // 0x00000400
  Compressed = 2048, // 0x00000800
  Temporary = 256, // 0x00000100
  Directory = 16, // 0x00000010
}

/// <summary>
/// Signature for a native window procedure; the nint parameters follow pointer width and the int
/// return is what the native caller receives.
/// </summary>
internal delegate int WindowProc(
  nint hWnd,
  int uMsg,
  nint wParam,
  nint lParam);

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("B722BCCB-4E68-101B-A2BC-00AA00404770")]
internal interface IObjectFactory
{
  [MethodImpl(MethodImplOptions.PreserveSig)]
  int Create(ref System.Guid id, int flags, ref ShellItemArray items, nint reserved);

  /// <summary>
  /// result is a raw nint, so the marshaller does not wrap the returned pointer and any reference
  /// it carries is the caller's to manage.
  /// </summary>
  [MethodImpl(MethodImplOptions.PreserveSig)]
  int Instantiate(ref System.Guid id, int context, int flags, nint outer, ref nint result);
}

[ComImport]
[Guid("0c6c4200-c589-11d0-999a-00c04fd655e1")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IRegistrar
{
  [MethodImpl(MethodImplOptions.PreserveSig)]
  int Register([MarshalAs(UnmanagedType.LPWStr)] string name, [MarshalAs(UnmanagedType.U4)] int flags);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  int Query(nint handle, int flags, out int result, out uint size);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  int Count(out int count);
}

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("fc4801a3-2ba9-11cf-a229-00aa003d7352")]
internal interface IObjectHolder
{
  [MethodImpl(MethodImplOptions.PreserveSig)]
  int Attach([In][MarshalAs(UnmanagedType.IUnknown)] object site);

  /// <summary>
  /// site is out-only, so no value is sent in; id goes across as a pointer to the GUID.
  /// </summary>
  [MethodImpl(MethodImplOptions.PreserveSig)]
  int Resolve(ref System.Guid id, [MarshalAs(UnmanagedType.IUnknown)] out object site);
}

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("00000122-0000-0000-C000-000000000046")]
internal interface IDropTarget
{
  /// <summary>
  /// effect points into caller memory that the callee reads and writes, so it must stay valid and
  /// writable for the whole call.
  /// </summary>
  [MethodImpl(MethodImplOptions.PreserveSig)]
  unsafe int DragEnter(nint dataObject, LogicNP.EZShellExtensions.KeyStates keyState, Coordinate point, int* effect);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  unsafe int DragOver(LogicNP.EZShellExtensions.KeyStates keyState, Coordinate point, int* effect);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  int DragLeave();

  [MethodImpl(MethodImplOptions.PreserveSig)]
  unsafe int Drop(nint dataObject, LogicNP.EZShellExtensions.KeyStates keyState, Coordinate point, int* effect);
}

[ComImport]
[Guid("e357fccd-a995-4576-b01f-234630154e96")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IEnumItems
{
  /// <summary>
  /// count is how many items are requested; fetched receives how many were written to items.
  /// </summary>
  [MethodImpl(MethodImplOptions.PreserveSig)]
  int Next(uint count, ref nint items, ref uint fetched);
}

[ComImport]
[Guid("000214EF-0000-0000-C000-000000000046")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface ICopyHookA
{
  /// <summary>
  /// Both paths marshal as ANSI strings, so names with characters outside the active code page
  /// reach the callee altered.
  /// </summary>
  [MethodImpl(MethodImplOptions.PreserveSig)]
  int CopyCallback(nint windowHandle, int operation, int flags, [MarshalAs(UnmanagedType.LPStr)] string sourcePath, int sourceAttributes, [MarshalAs(UnmanagedType.LPStr)] string destinationPath, int destinationAttributes);
}

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("6E793361-73C6-11D0-8469-00AA00442901")]
internal interface IRangeStream
{
  /// <summary>
  /// buffer is a raw address; the caller must supply at least size bytes that stay valid during the
  /// call.
  /// </summary>
  [MethodImpl(MethodImplOptions.PreserveSig)]
  int Read(long offset, uint size, nint buffer);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  int Write(long offset, long length, uint size, nint buffer);
}

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("012dd920-7b26-11d0-8ca9-00a0c92dbfe8")]
internal interface IWindowHost
{
  [MethodImpl(MethodImplOptions.PreserveSig)]
  int GetWindow(out nint phwnd);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  int ContextHelp([In] bool enterMode);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  int SetHelpMode([In] bool enabled);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  int SetIconSize([In] uint size);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  int SetSite(nint border, [In][MarshalAs(UnmanagedType.IUnknown)] object site, bool reserved);
}

[ComImport]
[Guid("000214E9-0000-0000-C000-000000000046")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IEventSubscriber
{
  [MethodImpl(MethodImplOptions.PreserveSig)]
  int Subscribe(nint callback, nint parameter);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  int Unsubscribe(int id, int callback, int parameter);
}

[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("BB2E617C-0920-11d1-9A0B-00C04FC2D6C1")]
[ComImport]
internal interface IScriptInvoker
{
  [MethodImpl(MethodImplOptions.PreserveSig)]
  int Invoke(nint handle, uint flags, nint context, ref Dimensions dimensions, int mode, ref int result);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  int Release(ref nint handle);
}
