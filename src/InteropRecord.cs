/*
 * Defines a record whose fields are marshaled to native memory in declaration order: five ints,
 * eight bytes, then inline text.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Xml.Serialization;


namespace Interop
{
  /// <summary>
  /// Sequential layout makes field order part of the native layout, so reordering or retyping
  /// fields shifts every later offset.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
  internal class InteropRecord
  {
    public int FirstValue = 0;
    public int SecondValue = 0;
    public int ThirdValue = 0;
    public int FourthValue = 0;
    public int FifthValue = 0;
    public byte FirstFlag = 0;
    public byte SecondFlag = 0;
    public byte ThirdFlag = 0;
    public byte FourthFlag = 0;
    public byte FifthFlag = 0;
    public byte SixthFlag = 0;
    public byte SeventhFlag = 0;
    public byte EighthFlag = 0;

    /// <summary>
    /// Marshaled as an inline 32-character buffer that includes the terminating null, so longer
    /// text is cut short.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public String LabelText = String.Empty;
  }
}
