using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Interop;
		
namespace LogicNP.EZShellExtensions
{
    /// <summary>
    /// SendTo Extension class.
    /// Inherits class DropExtension
    /// </summary>
    public class SendToExtension : DropExtension
    {
        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public SendToExtension()
            : base()
        {

        }

        #endregion


        #region Registration and UnRegistration functions

        /// <summary>
        /// Sets the default icon for .&lt;CLASS_NAME&gt; file type.
        /// </summary>
        /// <param name="t">Type of your drag drop extension class</param>
        /// <param name="iconFile">Icon file (dll or exe or ico) containing icon</param>
        /// <param name="iconIndex">Zero based index of icon in iconFile</param>
        public static void RegisterDefaultIcon(Type t, string iconFile, int iconIndex) {
            // Types without a SendTo description are skipped silently.
            string strExtFileName = SendToDescriptionAttribute.GetSendToDescription(t);
            if(strExtFileName == null) return;

            string strClassName = t.Name;

			// This is the same ProgID RegisterExtension builds, so the icon applies to the SendTo
			// file's type.
			TargetExtensionAttribute a = new TargetExtensionAttribute(@"." + strClassName, true);
            string strProgID = a.ProgID;

            // Stored as "file,index", for example "app.dll,2".
            string strIconPath = string.Format("{0},{1}", iconFile, iconIndex);
            RegistryKey rkCLSIDExt = Registry.ClassesRoot.CreateSubKey(strProgID + @"\DefaultIcon");
            rkCLSIDExt.SetValue(string.Empty, strIconPath);
            rkCLSIDExt.Close();
        }

        /// <summary>
        /// Registers SendTo extension class in the ClassesRoot registry area
        /// and adds a file to "%USERPROFILE%\SendTo" folder
        /// </summary>
        /// <param name="t">Type of your drag drop extension class</param>
        public static void RegisterExtension(Type t)
        {
            // A missing SendTo folder or description ends registration without error.
            string strSendToFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.SendTo);
            if((strSendToFolder == null) || (strSendToFolder == "")) return;

            string strExtFileName = SendToDescriptionAttribute.GetSendToDescription(t);
			if((strExtFileName == null)) return;

			if(!strSendToFolder.EndsWith(@"\")) strSendToFolder += @"\";

			string strClassName = t.Name;
			// Example: description "Archive" and class Zipper give "Archive.Zipper". The class
			// name becomes the file extension that maps to the ProgID below.
			string strFileName = strSendToFolder + strExtFileName + @"." + strClassName;
				
			// write the file to "%USERPROFILE%\SendTo"
			FileStream fsTargetFile = File.Create(strFileName);
			// The file stays empty, since only its name and extension matter. File.Create
			// overwrites an existing one.
			fsTargetFile.Close();

			//-----------------------------------------//
			// register the class under the ClassesRoot
			//-----------------------------------------//
			// class id (progid)
			TargetExtensionAttribute attrTargetExt = new TargetExtensionAttribute("." + strClassName, true);
			string strProgID = attrTargetExt.ProgID;

			// The CLSID under the ProgID ties files with this extension to the handler class.
			RegistryKey rkCLSIDExt = Registry.ClassesRoot.CreateSubKey(strProgID + @"\CLSID");
			rkCLSIDExt.SetValue(string.Empty, t.GUID.ToString("B"));
			rkCLSIDExt.Close();

			// mark the file type as a shortcut
			rkCLSIDExt = Registry.ClassesRoot.CreateSubKey(strProgID);
			rkCLSIDExt.SetValue("IsShortcut", string.Empty);
			rkCLSIDExt.Close();

			Win32.ExtensionAddApproved(t);

			// notice the system 
			Win32.SHChangeNotify(Win32.SHCNE_ASSOCCHANGED, 0, System.IntPtr.Zero, System.IntPtr.Zero);
		}
		
		/// <summary>
		/// Un Registers SendTo extension class from the ClassesRoot registry area
		/// and removes the file from "%USERPROFILE%\SendTo" folder
		/// </summary>
		/// <param name="t">Type of your drag drop extension class</param>
		public static void UnRegisterExtension(Type t)
		{
			//delete the file first
			string strSendToFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.SendTo);
			if((strSendToFolder == null) || (strSendToFolder == "")) return;

			string strExtFileName = SendToDescriptionAttribute.GetSendToDescription(t);
			if((strExtFileName == null)) return;

			if(!strSendToFolder.EndsWith(@"\")) strSendToFolder += @"\";

			string strClassName = t.Name;
			string strFileName = strSendToFolder + strExtFileName + @"." + strClassName;

			try
			{
				File.Delete(strFileName);
			}
			catch(Exception)
			{
				// Not important.
			}

			//-----------------------------------------//
			// unregister the class from the ClassesRoot
			//-----------------------------------------//
			TargetExtensionAttribute attrTargetExt = new TargetExtensionAttribute("." + strClassName, true);
			string strProgID = attrTargetExt.ProgID;

			// Passing false means keys that are already gone do not throw.
			Registry.ClassesRoot.DeleteSubKey(strProgID + @"\CLSID", false);
			// Also clears the icon set by RegisterDefaultIcon.
			Registry.ClassesRoot.DeleteSubKey(strProgID + @"\DefaultIcon", false);
			// OpenSubKey gives null when the ProgID key is absent. The ProgID key itself is left
			// in place.
			using (RegistryKey rkProgID = Registry.ClassesRoot.OpenSubKey(strProgID, true))
				if (rkProgID != null) rkProgID.DeleteValue("IsShortcut", false);

			Win32.ExtensionRemoveApproved(t);

			// notice the system
			Win32.SHChangeNotify(Win32.SHCNE_ASSOCCHANGED, 0, System.IntPtr.Zero, System.IntPtr.Zero);
		}

		#endregion

		protected override DragDropEffects OnDragEnter(DragDropEventArgs e)
		{
			// Every drag is accepted as a copy, whatever the data.
			return DragDropEffects.Copy;
		}
    }
}
