using System;
using System.IO;
using System.Security;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Windows.Forms;
using Interop;

namespace LogicNP.EZShellExtensions
{
	/// <summary>
	/// Base class for create a Copy Hook type shell extension.
	/// </summary>
	public class CopyHookExtension : ICopyHookA, ICopyHookW
	{
		private const int SHCNE_ASSOCCHANGED = 0x08000000;
		private const uint SHCNF_IDLIST = 0;

		/// <summary>
		/// Constructor
		/// </summary>
		public CopyHookExtension()
		{
		}


		/// <summary>
		/// Override to apply custom feedback to a shell operation.
		/// </summary>
		/// <param name="e">ShellOperationEventArgs contains the details of the shell event being intercepted.</param>

		protected virtual ShellOperationResult OnShellOperation(ShellOperationEventArgs e)
		{
			// The default allows every operation, so a derived class that does not override this
			// never blocks anything.
			return ShellOperationResult.AllowAll;
		}
		#region CopyHook Members
	
		/// <summary>
		/// ANSI entry point: the paths arrive as narrow strings. The window handle is not passed on
		/// to the handler.
		/// </summary>
		int ICopyHookA.CopyCallback(IntPtr hwnd, int func, int flags,
			[MarshalAs(UnmanagedType.LPStr)] string srcFile,
			int srcAttribs, [MarshalAs(UnmanagedType.LPStr)] string destFile,
			int destAttribs)
		{
			// func and flags are cast without range checks, so values outside the enums still
			// reach the handler as plain numbers.
			ShellOperationEventArgs e =
				new ShellOperationEventArgs((ShellOperations) func, (ShellOperationFlags) flags, srcFile, 
				(FileAttributes)srcAttribs, destFile, (FileAttributes)destAttribs);

			if (!ComHelper.IsLicensed(this, 5))
			{
				DialogResult dr = MessageBox.Show(EZSE_Resources.MSG_NAG);
			}

			// The enum's number goes straight back to the shell, so ShellOperationResult values
			// must equal the IDYES, IDNO and IDCANCEL codes CopyCallback is expected to return.
			return (int)OnShellOperation(e);
		}

		// Unicode entry point
		int ICopyHookW.CopyCallback(IntPtr hwnd, int func, int flags,
			[MarshalAs(UnmanagedType.LPWStr)] string srcFile,
			int srcAttribs, [MarshalAs(UnmanagedType.LPWStr)] string destFile,
			int destAttribs)
		{
			ShellOperationEventArgs e =
				new ShellOperationEventArgs((ShellOperations) func, (ShellOperationFlags) flags, srcFile, 
				(FileAttributes)srcAttribs, destFile, (FileAttributes)destAttribs);

			return (int)OnShellOperation(e);
		}
		#endregion

		/// <summary>
		/// Registers the CopyHookExtension.
		/// </summary>
		/// <param name="t">The type of object being registered. Pass the type of the 
		/// extension class derived from CopyHookExtension.</param>
		public static void RegisterExtension(Type t)
		{
			string regKey = RegistryKeyNameAttribute.GetRegistryKeyName(t);

			// CopyHook handlers get attached at the following registry key location...
			//
			// Key: HKEY_CLASSES_ROOT\Directory\shellex\CopyHookHandlers\<RegistryKeyName>
			//  (Default) = <CLSID>
			RegistryKey key = Registry.ClassesRoot.CreateSubKey(
				EZSE_Resources.REG_CH_HANDLERS + regKey);

			// The default value is the CLSID in braced form, such as
			// "{00000000-0000-0000-0000-000000000000}", which the shell uses to create the
			// handler.
			key.SetValue(string.Empty, t.GUID.ToString("B"));
			key.Close();

			Win32.ExtensionAddApproved(t);

			// SHCNE_ASSOCCHANGED makes the shell reload its handler registrations. No item is
			// named, so both item pointers are zero.
			Win32.SHChangeNotify(SHCNE_ASSOCCHANGED, SHCNF_IDLIST,
				IntPtr.Zero, IntPtr.Zero);
		}

		/// <summary>
		/// Unregisters the CopyHookExtension.
		/// </summary>
		/// <param name="t">The type of object being registered. Pass the type of the 
		/// extension class derived from CopyHookExtension.</param>
		public static void UnRegisterExtension(Type t)
		{
			string regKey = RegistryKeyNameAttribute.GetRegistryKeyName(t);

			// Passing false makes a missing key a no-op, so unregistering twice does not throw.
			Registry.ClassesRoot.DeleteSubKey(EZSE_Resources.REG_CH_HANDLERS + regKey, false);

			Win32.ExtensionRemoveApproved(t);

			// Notifies the shell again so the removed handler stops being loaded.
			Win32.SHChangeNotify(SHCNE_ASSOCCHANGED, SHCNF_IDLIST,
				IntPtr.Zero, IntPtr.Zero);
		}
		}
		
		/// <summary>
		/// EventArgs class containing details about a shell operation.
		/// </summary>
	public class ShellOperationEventArgs
	{
		private ShellOperations	operation;
		private ShellOperationFlags flags;
	
		private string			srcFile;
		private string			destFile;
		private FileAttributes srcAttribs;
		private FileAttributes destAttribs;


		internal ShellOperationEventArgs(ShellOperations operation, ShellOperationFlags flags, string srcFile,
			FileAttributes srcAttribs, string destFile, FileAttributes destAttribs)
		{
			this.operation = operation;
			this.flags = flags;

			this.srcFile = srcFile;
			this.destFile = destFile;
			this.srcAttribs = srcAttribs;
			this.destAttribs = destAttribs;
		}

		/// <summary>
		/// The type of shell operation being performed.
		/// </summary>
		public ShellOperations Operation
		{ get { return operation; } }

		/// <summary>
		/// Flags assciated with the shell operation.
		/// </summary>
		public ShellOperationFlags Flags
		{ get { return flags; } }

		/// <summary>
		/// The name of the source file.
		/// </summary>
		public string SourceFile
		{ get { return srcFile; } }

		/// <summary>
		/// The attributes of the source file.
		/// </summary>
		public FileAttributes SourceFileAttributes
		{ get { return srcAttribs; } }

		/// <summary>
		/// The name of the destination file.
		/// </summary>
		public string DestinationFile
		{ get { return destFile; } }

		/// <summary>
		/// The attributes of the destination file.
		/// </summary>
		public FileAttributes DestinationFileAttributes
		{ get { return destAttribs; } }
	}
	}
