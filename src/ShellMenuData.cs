/*
 * Records the shell menu items added to a context menu and finds them by command ID or by submenu
 * handle. Items get sequential IDs from currCmdID unless an ID is passed in. Relative IDs are
 * offsets from firstCmdID, so firstCmdID must be set before relative lookups.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace LogicNP.EZShellExtensions {
	internal class ShellMenuData {
		// call data
		internal int firstCmdID=0;
		internal int currCmdID=0;
		// temp data
		internal IntPtr hMenu = IntPtr.Zero;
		internal ArrayList menuItems = new ArrayList();
		
		/// <summary>
		/// Example: with firstCmdID 100, relative ID 3 finds the item whose id is 103.
		/// </summary>
		internal ShellMenuItem MenuItemFromCmdIDRelative(int cmdID) {
			return MenuItemFromCmdIDAbsolute(cmdID + firstCmdID);
		}
		
		internal ShellMenuItem MenuItemFromCmdIDAbsolute(int cmdID) {
			for(int i=0; i<menuItems.Count; i++) {
				ShellMenuItem item = menuItems[i] as ShellMenuItem;
				if (item.id == cmdID)
					return item;
			}
			return null;
		}

		internal ShellMenuItem MenuItemFromCmdIDAbsolute(ShellMenu parent, int cmdID) {
			for(int i=0; i<menuItems.Count; i++) {
				ShellMenuItem item = menuItems[i] as ShellMenuItem;
				// Explicitly given IDs can repeat across menus, so the owner's menu handle must
				// match too.
				if ((item.id == cmdID) && (item.owner.hMenu == parent.hMenu))
					return item;
			}
			return null;
		}

		internal ShellMenuItem MenuItemFromSubMenu(IntPtr hSubMenu) {
			foreach(ShellMenuItem item in menuItems) {
				MENUITEMINFO mii = new MENUITEMINFO();
				mii.cbSize = (uint)Marshal.SizeOf(mii);
				mii.fMask = (uint)Win32.MIIM_SUBMENU;
				// Asks the owning menu, by the item's position, for its submenu handle and returns
				// the first item that matches.
				int pos = item.PosFromID(item.id);
				Win32.GetMenuItemInfo(item.owner.hMenu, (uint)pos, Win32.TRUE, ref mii);
				if (mii.hSubMenu == hSubMenu)
					return item;
			}
			return null;
		}

		internal void AddMenuItem(ShellMenuItem item) {
			item.id = currCmdID;
			currCmdID++;
			menuItems.Add(item);
		}

		internal void AddMenuItem(ShellMenuItem item, int id) {
			item.id = id;
			menuItems.Add(item);
		}
		internal void RemoveItem(ShellMenu owner, int id) {
			// Walks backwards so that RemoveAt does not shift entries not yet visited, and removes
			// every match.
			for (int i=menuItems.Count-1;i>=0;i--) {
				ShellMenuItem item = menuItems[i] as ShellMenuItem;
				if ((item.owner.hMenu == owner.hMenu) && item.id == id) {
					menuItems.RemoveAt(i);
				}
			}
		}
	}
}
