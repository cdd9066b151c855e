using System;
using System.IO;
using System.Text;
using System.Drawing.Imaging;
using System.Reflection;
using Microsoft.Win32;
using Interop;

namespace LogicNP.EZShellExtensions
{
	/// <summary>
	/// Base class for Windows Control Panel extension items. This class provides basic 
	/// functionality for registering a Control Panel item by setting the appropriate
	/// registry keys.
	/// </summary>
	public class ControlPanelItem 
	{ 
		/// <summary>
		/// Constructor
		/// </summary>
		public ControlPanelItem()
		{
		}

		/// <summary>
		/// Override specifies additional initialization or processing that is invoked
		/// when the Control Panel item is clicked.
		/// </summary>
		public virtual void OnOpen()
		{
		}

		/// <summary>
		/// Override to supply the information that is displayed for the Control Panel item.
		/// If null is returned, the item is not registered.
		/// </summary>
		/// <returns>The information about the Control Panel item, or null.</returns>
		public virtual ControlPanelItemInfo GetTargetInfo()
		{
			return null;
		}

		internal static string GetNativeLibraryPath()
		{
			string path = Assembly.GetExecutingAssembly().Location;
			path = Path.GetDirectoryName(path);

			// The runtime's major version (mscorlib's) below 2 selects the V1 library.
			string classExportName = typeof(object).Assembly.GetName().Version.Major < 2 ?
				"EZShellExtensionsClassesV1.dll" : "EZShellExtensionsClasses.dll";
			string exportClassFile = Path.Combine(path, classExportName);

			// A copy beside this assembly takes precedence. Otherwise one is copied there from the
			// folder GetVCCLI2FolderPath returns, and an empty folder path means none.
			if (File.Exists(exportClassFile))
				return exportClassFile;

			string baseDir = PropertySheetExtension.GetVCCLI2FolderPath();

			if (baseDir == String.Empty)
				return null;

			baseDir = Path.Combine(baseDir, classExportName);
			File.Copy(baseDir, exportClassFile, false);

			return exportClassFile;
		}

		/// <summary>
		/// Registers the ControlPanelItem extension.
		/// </summary>
		/// <param name="t">The type of object being registered. Pass the type of the 
		/// extension class derived from ControlPanelItem.</param>
		public static void RegisterExtension(Type t)
		{
			string exportClassFile = GetNativeLibraryPath();

			// The native library is required because the Open command runs it.
			if (exportClassFile == null || exportClassFile == String.Empty)
				throw new Exception(EZSE_Resources.ST_StoredLocally);

			// The type must have a public parameterless constructor; the instance is only used to
			// read its info.
			ControlPanelItem instance = Activator.CreateInstance(t) as ControlPanelItem;

			ControlPanelItemInfo itemInfo = instance.GetTargetInfo();

			// A null info writes nothing, not even the approval entry.
			if (itemInfo == null)
				return;

			string clsid = t.GUID.ToString("B");

			// Control Panel "list view" registration
			// Target Registry key definition:
			//
			// Key: {CLSID}
			//	   (Default) = CPL ItemName
			/////////////////////////////////
			RegistryKey key = Registry.LocalMachine.CreateSubKey(
				EZSE_Resources.REG_CPL_CP_NAMESPACE + clsid);

			key.SetValue(string.Empty, t.Name);
			key.Close();


			// Control Panel "large icons view" registration
			// Target Registry key definition:
			//
			// Key: {CLSID}
			//	   (Default) = CPL ItemName
			//	   InfoTip = CPL Description
			//     System.ApplicationName = <Full Class Name>
			////////////////////////////
			key = Registry.ClassesRoot.CreateSubKey(EZSE_Resources.REG_CPL_SHELL_NAMESPACE + clsid);
			key.SetValue(string.Empty, itemInfo.DisplayName);
			key.SetValue("InfoTip", itemInfo.InfoTip);		
			// Holds the full class name, the same name that appears in the Open command.
			key.SetValue("System.ApplicationName", t.FullName);		
			key.Close();

			// The DefaultIcon key is written only when an icon is named; the two-argument info
			// leaves it empty.
			if (itemInfo.IconFile != null && itemInfo.IconFile != String.Empty)
			{
				key = Registry.ClassesRoot.CreateSubKey(EZSE_Resources.REG_CPL_SHELL_NAMESPACE 
					+ clsid + "\\DefaultIcon");
				key.SetValue(string.Empty, itemInfo.IconFile);
				key.Close();
			}

			// Control Panel "Shell" registration
			// Target Registry key definition:
			//
			// Key: {CLSID}
			//		Shell
			//			Open
			//			Command = command line built from the native library,
			//				the assembly path and the full class name
			////////////////////////////
			key = Registry.ClassesRoot.CreateSubKey(EZSE_Resources.REG_CPL_SHELL_NAMESPACE 
				+ clsid + "\\Shell\\Open\\Command");

			// The assembly path and class name are joined by a comma. Readers split at the last
			// comma, so the class name must contain no comma.
			key.SetValue(string.Empty, exportClassFile + EZSE_Resources.FMT_EXPORT_ENTRY+
				t.Assembly.Location + "," + t.FullName + StringPool.GetString(3233));

			key.Close();

			// Approval is added only after all the keys have been written.
			Win32.ExtensionAddApproved(t);
		}


		/// <summary>
		/// Unregisters the ControlPanelItem extension.
		/// </summary>
		/// <param name="t">The type of object being registered. Pass the type of the 
		/// extension class derived from ControlPanelItem.</param>
		public static void UnRegisterExtension(Type t)
		{
			string clsid = t.GUID.ToString("B");

			try
			{
				// DeleteSubKey with false ignores a missing key. DeleteSubKeyTree throws on one,
				// and that is swallowed so the approval is still removed.
				Registry.LocalMachine.DeleteSubKey(EZSE_Resources.REG_CPL_CP_NAMESPACE + clsid, false);
				Registry.ClassesRoot.DeleteSubKeyTree(EZSE_Resources.REG_CPL_SHELL_NAMESPACE + clsid);
			}
			catch
			{}

			Win32.ExtensionRemoveApproved(t);
		}
	}

	/// <summary>
	/// Contains information about the item to be displayed in the Control Panel.
	/// </summary>
	public class ControlPanelItemInfo
	{
		/// <summary>
		/// An empty iconFile means no icon.
		/// </summary>
		internal string displayName, infoTip, iconFile;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="displayName">The name to be displayed in the control panel.</param>
		/// <param name="infoTip">The description text, or "Tip", that will be displayed
		/// when the control panel item is moused over.</param>
		public ControlPanelItemInfo(string displayName, string infoTip)
			: this(displayName, infoTip, string.Empty)
		{ }

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="displayName">The name to be displayed in the control panel.</param>
		/// <param name="infoTip">The description text, or "Tip", that will be displayed
		/// when the control panel item is moused over.</param>
		/// <param name="iconFile">An icon, or resource of an icon, to be imagine in the control
		/// panel when the item is displayed.</param>
		public ControlPanelItemInfo(string displayName, string infoTip, string iconFile)
		{
			this.displayName = displayName;
			this.infoTip = infoTip;
			this.iconFile = iconFile;
		}

		/// <summary>
		/// The name to be displayed in the control panel.
		/// </summary>
		public string DisplayName 
		{
			get { return displayName; }
			set { displayName = value; }
		}

		/// <summary>
		/// The description text, or "Tip", that will be displayed when the control panel 
		/// item is moused over.
		/// </summary>
		public string InfoTip 
		{
			get { return infoTip; }
			set { infoTip = value; }
		}

		/// <summary>
		/// An icon, or resource of an icon, to be imagine in the control panel when the item 
		/// is displayed.
		/// </summary>
		public string IconFile
		{
			get { return iconFile; }
			set { iconFile = value; }
		}
	}
}
