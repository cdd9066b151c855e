using System;
using Interop;

namespace LogicNP.EZShellExtensions
{
	/// <summary>
	/// Base class for context menu shell extensions.
	/// </summary>
	public class ContextMenuExtension : IShellExtInit, IContextMenu
	{
		internal ShellMenuData menuData;
		internal string targetFolder;

		/// <summary>
		/// Constructor
		/// </summary>
		public ContextMenuExtension()
		{
		}

		/// <summary>
		/// The folder that the shell gave when it initialized the extension.
		/// </summary>
		public string TargetFolder
		{
			get { return targetFolder; }
		}

		/// <summary>
		/// Override to add the items of the extension to the shell's menu.
		/// </summary>
		/// <param name="menu">The shell's menu.</param>
		protected virtual void OnGetMenuItems(ShellMenu menu)
		{
		}

		/// <summary>
		/// Override to run a menu item of the extension that the user chose.
		/// </summary>
		/// <param name="item">The item chosen.</param>
		protected virtual void OnExecuteMenuItem(ShellMenuItem item)
		{
		}

		int IShellExtInit.Initialize(IntPtr folder, IntPtr dataObject, IntPtr registryKey)
		{
			// Only the folder is kept; the data object and registry key are ignored.
			targetFolder = Win32.SHGetPathFromIDListInt(folder);
			return Win32.S_OK;
		}

		int IContextMenu.QueryContextMenu(IntPtr menu, int indexMenu, int firstCommand, int lastCommand, QueryContextMenuFlags flags)
		{
			// Fresh data for each query, so command IDs from an earlier query no longer resolve.
			menuData = new ShellMenuData();
			menuData.firstCmdID = firstCommand;
			menuData.currCmdID = firstCommand;
			menuData.hMenu = menu;

			// When the shell asks only for the default item (CMF_DEFAULTONLY), nothing is added
			// and 0 is returned.
			if ((flags & QueryContextMenuFlags.DefaultOnly) == 0)
				OnGetMenuItems(new ShellMenu(menuData, menu, indexMenu));

			// The number of command IDs used, which the caller adds to get the next handler's
			// first ID.
			return menuData.currCmdID - menuData.firstCmdID;
		}

		int IContextMenu.InvokeCommand(ref InvokeCommandInfo info)
		{
			// A verb string is not a command offset.
			if (((long)info.Verb >> 16) != 0)
				return Win32.E_FAIL;

			// The offset counts from firstCommand of the last query.
			ShellMenuItem item = menuData.MenuItemFromCmdIDRelative((int)info.Verb);
			if (item == null)
				return Win32.E_FAIL;

			OnExecuteMenuItem(item);
			return Win32.S_OK;
		}

		int IContextMenu.GetCommandString(IntPtr command, ShellFlags type, IntPtr reserved, IntPtr name, int maxChars)
		{
			// No help text or verb names are supplied.
			return Win32.E_NOTIMPL;
		}
	}
}
