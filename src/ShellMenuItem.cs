using System;

namespace LogicNP.EZShellExtensions
{
	/// <summary>
	/// An item that a context menu extension added to a shell menu.
	/// </summary>
	public class ShellMenuItem
	{
		internal int id;
		internal ShellMenu owner;
		internal string text;

		internal ShellMenuItem(ShellMenu owner, string text)
		{
			this.owner = owner;
			this.text = text;
		}

		/// <summary>
		/// The text of the item.
		/// </summary>
		public string Text
		{
			get { return text; }
		}

		// The position of the item with the given command id in the owner's menu, or -1.
		internal int PosFromID(int id)
		{
			int count = Win32.GetMenuItemCount(owner.hMenu);
			for (int i = 0; i < count; i++)
			{
				if (Win32.GetMenuItemID(owner.hMenu, i) == id)
					return i;
			}
			return -1;
		}
	}
}
