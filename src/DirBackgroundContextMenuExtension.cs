using System;
using System.IO;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32;
using Interop;

namespace LogicNP.EZShellExtensions
{
	/// <summary>
	/// Base class for create a directory background context menu shell extension.
	/// </summary>
	public class DirBackgroundContextMenuExtension : ContextMenuExtension
	{
		private const int SHCNE_ASSOCCHANGED = 0x08000000;
		private const uint SHCNF_IDLIST = 0;

		/// <summary>
		/// Constructor
		/// </summary>
		public DirBackgroundContextMenuExtension()
		{}
		
		/// <summary>
		/// Registers the DirBackgroundContextMenuExtension.
		/// </summary>
		/// <param name="t">The type of object being registered. Pass the type of the 
		/// extension class derived from DirBackgroundContextMenuExtension.</param>
		public static void RegisterExtension(Type t)
		{
			string regKey = RegistryKeyNameAttribute.GetRegistryKeyName(t);

			// Context menu extensions get attached at the following registry key location...
			//
			// Key: HKEY_CLASSES_ROOT\Directory\Background\shellex\ContextMenuHandlers\<RegistryKeyName>
			//  (Default) = <CLSID>
			RegistryKey key = Registry.ClassesRoot.CreateSubKey(
				EZSE_Resources.REG_DCM_HANDLERS + regKey);

			// The shell finds the handler through the braced CLSID in the key's default value.
			key.SetValue(string.Empty, t.GUID.ToString("B"));
			key.Close();

			Win32.ExtensionAddApproved(t);

			// The association-change notice makes Explorer pick up the new menu handler without a
			// restart.
			Win32.SHChangeNotify(SHCNE_ASSOCCHANGED, SHCNF_IDLIST,
				IntPtr.Zero, IntPtr.Zero);
		}


		/// <summary>
		/// Unregisters the DirBackgroundContextMenuExtension.
		/// </summary>
		/// <param name="t">The type of object being registered. Pass the type of the 
		/// extension class derived from DirBackgroundContextMenuExtension.</param>
		public static void UnRegisterExtension(Type t)
		{
			string regKey = RegistryKeyNameAttribute.GetRegistryKeyName(t);

			// With false, a missing key is ignored, so unregistering twice does not throw.
			Registry.ClassesRoot.DeleteSubKey(EZSE_Resources.REG_DCM_HANDLERS + regKey, false);

			Win32.ExtensionRemoveApproved(t);

			Win32.SHChangeNotify(SHCNE_ASSOCCHANGED, SHCNF_IDLIST,
				IntPtr.Zero, IntPtr.Zero);
		}
	}
}
