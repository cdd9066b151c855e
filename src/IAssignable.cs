/*
 * Declares a COM interface, found by its GUID, whose one method takes an element enumerator and
 * flags and returns its HRESULT as a plain int.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace Interop;

[ComImport]
[Guid("f1db8392-7331-11d0-8c99-00a0c92dbfe8")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IAssignable
{
  [MethodImpl(MethodImplOptions.PreserveSig)]
  int Assign(IElementEnumerator elements, int flags);
}
