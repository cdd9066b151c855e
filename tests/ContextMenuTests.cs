/*
 * Drives a two-item directory background menu extension directly through its IShellExtInit and
 * IContextMenu interfaces against a real popup menu. Each test initializes the extension, lets it
 * fill the menu with command ids starting at 100, and checks the ids, the texts, the folder it
 * recorded, and how InvokeCommand treats offsets and verb strings. xUnit builds a new instance for
 * each test, so each gets a fresh menu and extension, and Dispose destroys the menu.
 */
using System;
using System.Runtime.InteropServices;
using Interop;
using Xunit;

namespace LogicNP.EZShellExtensions.Tests
{
	public class TwoItemMenu : DirBackgroundContextMenuExtension
	{
		internal string ran;

		protected override void OnGetMenuItems(ShellMenu menu)
		{
			menu.AddItem("First");
			menu.AddItem("Second");
		}

		protected override void OnExecuteMenuItem(ShellMenuItem item)
		{
			ran = item.Text;
		}
	}

	public class ContextMenuTests : IDisposable
	{
		IntPtr hMenu = Win32.CreatePopupMenu();
		TwoItemMenu extension = new TwoItemMenu();

		[DllImport("shell32.dll", CharSet = CharSet.Auto)] static extern IntPtr ILCreateFromPath(string path);
		[DllImport("shell32.dll")] static extern void ILFree(IntPtr pidl);

		public void Dispose()
		{
			Win32.DestroyMenu(hMenu);
		}

		int Query(QueryContextMenuFlags flags)
		{
			Assert.Equal(0, ((IShellExtInit)extension).Initialize(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero));
			// The first id is 100 with room up to 200, so the items get ids 100 and 101 and
			// offsets 0 and 1.
			return ((IContextMenu)extension).QueryContextMenu(hMenu, 0, 100, 200, flags);
		}

		int Invoke(IntPtr verb)
		{
			InvokeCommandInfo info = new InvokeCommandInfo();
			info.Size = Marshal.SizeOf(info);
			info.Verb = verb;
			return ((IContextMenu)extension).InvokeCommand(ref info);
		}

		string Text(int position)
		{
			IntPtr buffer = Marshal.AllocHGlobal(256);
			Win32.GetMenuString(hMenu, position, buffer, 256, Win32.MF_BYPOSITION);
			string text = Marshal.PtrToStringAnsi(buffer);
			Marshal.FreeHGlobal(buffer);
			return text;
		}

		[Fact]
		public void ShowsItsItemsAndRunsTheOneChosen()
		{
			Assert.Equal(2, Query(QueryContextMenuFlags.Normal));
			Assert.Equal(2, Win32.GetMenuItemCount(hMenu));
			Assert.Equal(new[] { 100, 101 }, new[] { Win32.GetMenuItemID(hMenu, 0), Win32.GetMenuItemID(hMenu, 1) });
			Assert.Equal(new[] { "First", "Second" }, new[] { Text(0), Text(1) });

			// Offset 1 maps to the second item; offset 2 matches no item and fails.
			Assert.Equal(Win32.S_OK, Invoke((IntPtr)1));
			Assert.Equal("Second", extension.ran);
			Assert.Equal(Win32.E_FAIL, Invoke((IntPtr)2));
		}

		[Fact]
		public void KnowsTheFolderWhoseBackgroundWasClicked()
		{
			IntPtr pidl = ILCreateFromPath("/tmp/a folder");
			Assert.Equal(0, ((IShellExtInit)extension).Initialize(pidl, IntPtr.Zero, IntPtr.Zero));
			ILFree(pidl);
			Assert.Equal("/tmp/a folder", extension.TargetFolder);
		}

		[Fact]
		public void AddsNothingForTheDefaultVerbOnly()
		{
			Assert.Equal(0, Query(QueryContextMenuFlags.DefaultOnly));
			Assert.Equal(0, Win32.GetMenuItemCount(hMenu));
		}

		[Fact]
		public void RefusesVerbStrings()
		{
			Query(QueryContextMenuFlags.Normal);
			// A pointer to a string has bits above its low 16, which InvokeCommand rejects before
			// looking up any item.
			IntPtr verb = Marshal.StringToHGlobalAnsi("open");
			Assert.Equal(Win32.E_FAIL, Invoke(verb));
			Marshal.FreeHGlobal(verb);
			Assert.Null(extension.ran);
			Assert.Equal(Win32.E_NOTIMPL, ((IContextMenu)extension).GetCommandString(IntPtr.Zero, ShellFlags.None, IntPtr.Zero, IntPtr.Zero, 0));
		}
	}
}
