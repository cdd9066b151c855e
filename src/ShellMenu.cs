using System;

namespace LogicNP.EZShellExtensions
{
	/// <summary>
	/// A menu of the shell to which a context menu extension adds its items.
	/// </summary>
	public class ShellMenu
	{
		internal IntPtr hMenu;
		internal ShellMenuData menuData;
		internal int position;

		internal ShellMenu(ShellMenuData menuData, IntPtr hMenu, int position)
		{
			this.menuData = menuData;
			this.hMenu = hMenu;
			this.position = position;
		}

		/// <summary>
		/// Adds an item to the menu, after the items added before it.
		/// </summary>
		/// <param name="text">The text of the item.</param>
		/// <returns>The item added.</returns>
		public ShellMenuItem AddItem(string text)
		{
			ShellMenuItem item = new ShellMenuItem(this, text);
			menuData.AddMenuItem(item);
			Win32.InsertMenu(hMenu, position++, MenuFlags.MF_BYPOSITION, item.id, text);
			return item;
		}
	}
}
