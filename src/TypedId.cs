using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Interop;

[StructLayout(LayoutKind.Sequential)]
[ComVisible(false)]
internal struct TypedId
{
  internal Guid Guid;
  internal uint Tag;
}
