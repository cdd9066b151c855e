using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Interop;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("886d8eeb-8cf2-4446-8d02-cdba1dbdcf99")]
internal interface IItemList
{
  [MethodImpl(MethodImplOptions.PreserveSig)]
  unsafe int GetCount(uint* count);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  unsafe int GetItem(uint index, TypedId* item);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  unsafe int Insert(TypedId* item, nint value);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  unsafe int Remove(TypedId* item, nint value);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  int Clear();
}
