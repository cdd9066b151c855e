/*
 * Serves a fixed list of paths only as CF_HDROP. GetData builds a fresh memory block on each call,
 * and every other data object method returns E_NOTIMPL.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using LogicNP.EZShellExtensions.Interop;

namespace LogicNP.EZShellExtensions.Example
{
	/// <summary>
	/// The shell's data object for dragged files: hands them out as CF_HDROP,
	/// a DROPFILES block of UTF-16 names in memory that the receiver releases.
	/// </summary>
	public class FileDataObject : IOleDataObject
	{
		const short CF_HDROP = 15;
		const int DV_E_FORMATETC = unchecked((int)0x80040064);
		const int E_NOTIMPL = unchecked((int)0x80004001);

		string[] files;

		public FileDataObject(params string[] files)
		{
			this.files = files;
		}

		public int GetData(ref FORMATETC format, ref STGMEDIUM medium)
		{
			// Any other clipboard format is refused before anything is allocated.
			if (format.cfFormat != CF_HDROP)
				return DV_E_FORMATETC;
			// The join separates names with one null and the suffix ends the last name and then
			// the list, e.g. {"a","b"} gives a, \0, b, \0, \0: five chars, ten bytes.
			byte[] names = Encoding.Unicode.GetBytes(string.Join("\0", files) + "\0\0");
			// pFiles is 20 because the header is five 4-byte ints, so names start right after it;
			// fWide=1 marks them as UTF-16.
			int[] header = { 20, 0, 0, 0, 1 }; // pFiles, pt.x, pt.y, fNC, fWide
			medium.tymed = TYMED.TYMED_HGLOBAL;
			medium.data = Marshal.AllocHGlobal(20 + names.Length);
			Marshal.Copy(header, 0, medium.data, header.Length);
			Marshal.Copy(names, 0, medium.data + 20, names.Length);
			return 0;
		}

		public int GetDataHere(ref FORMATETC format, ref STGMEDIUM medium) { return E_NOTIMPL; }
		public int QueryGetData(ref FORMATETC format) { return E_NOTIMPL; }
		public int GetCanonicalFormatEtc(ref FORMATETC formatIn, ref FORMATETC formatOut) { return E_NOTIMPL; }
		public int SetData(ref FORMATETC format, ref STGMEDIUM medium, bool release) { return E_NOTIMPL; }
		public int EnumFormatEtc(int direction, IntPtr enumerator) { return E_NOTIMPL; }
		public int DAdvise(ref FORMATETC format, int advf, IntPtr sink, ref int connection) { return E_NOTIMPL; }
		public int DUnadvise(int connection) { return E_NOTIMPL; }
		public int EnumDAdvise(IntPtr enumerator) { return E_NOTIMPL; }
	}
}
