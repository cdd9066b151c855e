using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Interop;
using LogicNP.EZShellExtensions.Interop;
using Microsoft.Win32;
using Xunit;
using IDropTarget = Interop.IDropTarget;

namespace LogicNP.EZShellExtensions.Tests
{
	// A data object that hands out its files as CF_HDROP, as the shell's does.
	public class FileDataObject : IOleDataObject
	{
		string[] files;

		public FileDataObject(params string[] files)
		{
			this.files = files;
		}

		public int GetData(ref FORMATETC format, ref STGMEDIUM medium)
		{
			if (format.cfFormat != Win32.CF_HDROP)
				return unchecked((int)0x80040064); // DV_E_FORMATETC
			byte[] names = Encoding.Unicode.GetBytes(string.Join("\0", files) + "\0\0");
			medium.tymed = TYMED.TYMED_HGLOBAL;
			medium.data = Marshal.AllocHGlobal(20 + names.Length);
			int[] header = { 20, 0, 0, 0, 1 }; // pFiles, pt, fNC, fWide
			Marshal.Copy(header, 0, medium.data, header.Length);
			Marshal.Copy(names, 0, medium.data + 20, names.Length);
			return 0;
		}

		public int GetDataHere(ref FORMATETC format, ref STGMEDIUM medium) { return Win32.E_NOTIMPL; }
		public int QueryGetData(ref FORMATETC format) { return Win32.E_NOTIMPL; }
		public int GetCanonicalFormatEtc(ref FORMATETC formatIn, ref FORMATETC formatOut) { return Win32.E_NOTIMPL; }
		public int SetData(ref FORMATETC format, ref STGMEDIUM medium, bool release) { return Win32.E_NOTIMPL; }
		public int EnumFormatEtc(int direction, IntPtr enumerator) { return Win32.E_NOTIMPL; }
		public int DAdvise(ref FORMATETC format, int advf, IntPtr sink, ref int connection) { return Win32.E_NOTIMPL; }
		public int DUnadvise(int connection) { return Win32.E_NOTIMPL; }
		public int EnumDAdvise(IntPtr enumerator) { return Win32.E_NOTIMPL; }
	}

	[Guid("5C1A3D2E-7B44-4F0A-9E61-2F1D8C0B7A04")]
	[SendToDescription("EZ test target")]
	public class RecordingSendTo : SendToExtension
	{
		internal string[] entered, dropped;

		protected override DragDropEffects OnDragEnter(DragDropEventArgs e)
		{
			entered = e.Files;
			return base.OnDragEnter(e);
		}

		protected override DragDropEffects OnDrop(DragDropEventArgs e)
		{
			dropped = e.Files;
			return DragDropEffects.Copy;
		}
	}

	public class PlainSendTo : SendToExtension
	{
	}

	public unsafe class SendToTests
	{
		[Fact]
		public void ReceivesTheFilesDropped()
		{
			RecordingSendTo extension = new RecordingSendTo();
			IDropTarget target = extension;
			IntPtr data = Marshal.GetIUnknownForObject(new FileDataObject("/tmp/a.txt", "/tmp/b é.txt"));
			int effect = 0;

			Assert.Equal(0, target.DragEnter(data, KeyStates.LeftButton, new Coordinate(), &effect));
			Assert.Equal((int)DragDropEffects.Copy, effect);
			Assert.Equal(new[] { "/tmp/a.txt", "/tmp/b é.txt" }, extension.entered);

			effect = 0;
			Assert.Equal(0, target.DragOver(KeyStates.LeftButton, new Coordinate(), &effect));
			Assert.Equal((int)DragDropEffects.Copy, effect);

			effect = 0;
			Assert.Equal(0, target.Drop(data, 0, new Coordinate(), &effect));
			Assert.Equal((int)DragDropEffects.Copy, effect);
			Assert.Equal(new[] { "/tmp/a.txt", "/tmp/b é.txt" }, extension.dropped);
			Marshal.Release(data);
		}

		[Fact]
		public void BaseDropTargetRefusesTheDrop()
		{
			IDropTarget target = new DropExtension();
			IntPtr data = Marshal.GetIUnknownForObject(new FileDataObject("/tmp/a.txt"));
			int effect = -1;
			Assert.Equal(0, target.DragEnter(data, 0, new Coordinate(), &effect));
			Assert.Equal(0, effect);
			Assert.Equal(0, target.DragLeave());
			Marshal.Release(data);
		}

		[Fact]
		public void RegistersTheDefaultIconOfItsFileType()
		{
			SendToExtension.RegisterDefaultIcon(typeof(RecordingSendTo), "/usr/share/icons/sendto.ico", 3);
			try
			{
				Assert.Equal("RecordingSendTofile", RegistrationTests.Value(Registry.ClassesRoot, ".RecordingSendTo", ""));
				Assert.Equal("/usr/share/icons/sendto.ico,3", RegistrationTests.Value(Registry.ClassesRoot, @"RecordingSendTofile\DefaultIcon", ""));
			}
			finally
			{
				Registry.ClassesRoot.DeleteSubKeyTree(".RecordingSendTo", false);
				Registry.ClassesRoot.DeleteSubKeyTree("RecordingSendTofile", false);
			}

			SendToExtension.RegisterDefaultIcon(typeof(PlainSendTo), "/usr/share/icons/sendto.ico", 3);
			Assert.Null(Registry.ClassesRoot.OpenSubKey(".PlainSendTo"));
		}
	}
}
