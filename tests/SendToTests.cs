/*
 * Exercises send-to extensions through the shell's IDropTarget interface. The enter, over and drop
 * calls pass file lists and key states to the overrides, then write back the effect those
 * overrides choose. A base drop target refuses the drop. RegisterDefaultIcon writes a file type
 * and icon for one extension class and nothing for a class without attributes. Each test takes a
 * COM reference to a FileDataObject and releases it at the end.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Interop;
using LogicNP.EZShellExtensions.Example;
using Microsoft.Win32;
using Xunit;
using IDropTarget = Interop.IDropTarget;

namespace LogicNP.EZShellExtensions.Tests
{
	[Guid("5C1A3D2E-7B44-4F0A-9E61-2F1D8C0B7A04")]
	[SendToDescription("EZ test target")]
	public class RecordingSendTo : SendToExtension
	{
		/// <summary>
		/// These record what the overrides receive so the tests can compare them.
		/// </summary>
		internal string[] entered, dropped;
		internal KeyStates keys;

		protected override DragDropEffects OnDragEnter(DragDropEventArgs e)
		{
			entered = e.Files;
			keys = e.KeyStates;
			// The base result is Copy, which DragEnter writes into the effect.
			return base.OnDragEnter(e);
		}

		protected override DragDropEffects OnDrop(DragDropEventArgs e)
		{
			dropped = e.Files;
			return DragDropEffects.Copy;
		}
	}

	/// <summary>
	/// Has no Guid or SendToDescription attribute.
	/// </summary>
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
			// The second path holds a non-ASCII character, to check that names reach e.Files
			// unchanged.
			IntPtr data = Marshal.GetIUnknownForObject(new FileDataObject("/tmp/a.txt", "/tmp/b é.txt"));
			int effect = 0;

			Assert.Equal(0, target.DragEnter(data, KeyStates.LeftButton, new Coordinate(), &effect));
			Assert.Equal((int)DragDropEffects.Copy, effect);
			Assert.Equal(new[] { "/tmp/a.txt", "/tmp/b é.txt" }, extension.entered);

			effect = 0;
			// DragOver is given no data, yet it reports the same Copy effect.
			Assert.Equal(0, target.DragOver(KeyStates.LeftButton, new Coordinate(), &effect));
			Assert.Equal((int)DragDropEffects.Copy, effect);

			effect = 0;
			Assert.Equal(0, target.Drop(data, 0, new Coordinate(), &effect));
			Assert.Equal((int)DragDropEffects.Copy, effect);
			Assert.Equal(new[] { "/tmp/a.txt", "/tmp/b é.txt" }, extension.dropped);
			// Balances the reference added by GetIUnknownForObject.
			Marshal.Release(data);
		}

		[Fact]
		public void ReadsTheMouseButtonsAndKeysHeld()
		{
			RecordingSendTo extension = new RecordingSendTo();
			IDropTarget target = extension;
			IntPtr data = Marshal.GetIUnknownForObject(new FileDataObject("/tmp/a.txt"));
			int effect = 0;

			// MK_RBUTTON | MK_CONTROL, then MK_MBUTTON | MK_ALT, as the shell sends them
			target.DragEnter(data, (KeyStates)0x0A, new Coordinate(), &effect);
			// 0x0A lacks the middle-button bit, so MedButton is clear; 0x30 sets both MedButton
			// and Alt.
			Assert.False(extension.keys.HasFlag(KeyStates.MedButton));
			target.DragEnter(data, (KeyStates)0x30, new Coordinate(), &effect);
			Assert.True(extension.keys.HasFlag(KeyStates.MedButton) && extension.keys.HasFlag(KeyStates.Alt));
			Marshal.Release(data);
		}

		[Fact]
		public void BaseDropTargetRefusesTheDrop()
		{
			IDropTarget target = new DropExtension();
			IntPtr data = Marshal.GetIUnknownForObject(new FileDataObject("/tmp/a.txt"));
			// Starting at -1 proves that the call wrote 0, meaning no drop effect.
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
				// The extension key is a dot plus the class name. It points to a ProgID made of
				// the class name plus "file", whose DefaultIcon holds the path and index joined by
				// a comma.
				Assert.Equal("RecordingSendTofile", RegistrationTests.Value(Registry.ClassesRoot, ".RecordingSendTo", ""));
				Assert.Equal("/usr/share/icons/sendto.ico,3", RegistrationTests.Value(Registry.ClassesRoot, @"RecordingSendTofile\DefaultIcon", ""));
			}
			finally
			{
				Registry.ClassesRoot.DeleteSubKeyTree(".RecordingSendTo", false);
				Registry.ClassesRoot.DeleteSubKeyTree("RecordingSendTofile", false);
			}

			SendToExtension.RegisterDefaultIcon(typeof(PlainSendTo), "/usr/share/icons/sendto.ico", 3);
			// For PlainSendTo, nothing is written.
			Assert.Null(Registry.ClassesRoot.OpenSubKey(".PlainSendTo"));
		}
	}
}
