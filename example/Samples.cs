/*
 * Defines one extension of each kind, each deriving from a library base class and overriding the
 * callbacks that base invokes when the shell, or Program acting as it, calls through COM. The Guid
 * attribute gives the CLSID that Program creates each class by, and the other attributes give a
 * registry name, a file type or SendTo text. Four classes declare register functions that pass
 * their own type on; SampleTextProperties declares none.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LogicNP.EZShellExtensions.Example
{
	// One small extension of each kind, as a user of the library writes them.
	// The register functions are those that regasm calls.

	[Guid("B1E6F6A0-3C2D-4E5F-8A71-6D0C9E2B4A01")]
	[RegistryKeyName("EZSampleCopyHook")]
	public class SampleCopyHook : CopyHookExtension
	{
		// Files whose names end in .keep are not deleted.
		protected override ShellOperationResult OnShellOperation(ShellOperationEventArgs e)
		{
			// The comparison ignores case, so a.KEEP is kept too; moves, copies, renames and other
			// deletes are all allowed.
			if (e.Operation == ShellOperations.Delete && e.SourceFile.EndsWith(".keep", StringComparison.OrdinalIgnoreCase))
				return ShellOperationResult.DisallowCurrent;
			return ShellOperationResult.AllowAll;
		}

		[ComRegisterFunction]
		static void Register(Type t) { RegisterExtension(t); }

		[ComUnregisterFunction]
		static void Unregister(Type t) { UnRegisterExtension(t); }
	}

	[Guid("B1E6F6A0-3C2D-4E5F-8A71-6D0C9E2B4A02")]
	[RegistryKeyName("EZSampleMenu")]
	public class SampleMenu : DirBackgroundContextMenuExtension
	{
		/// <summary>
		/// Set in OnGetMenuItems and compared by reference in OnExecuteMenuItem, so
		/// QueryContextMenu must have run on this instance first.
		/// </summary>
		ShellMenuItem countItem;

		protected override void OnGetMenuItems(ShellMenu menu)
		{
			menu.AddItem("Show the folder");
			countItem = menu.AddItem("Count the files");
		}

		protected override void OnExecuteMenuItem(ShellMenuItem item)
		{
			string folder = TargetFolder;
			if (item == countItem)
				Console.WriteLine("{0} holds {1} files", folder, Directory.GetFiles(folder).Length);
			else
				Console.WriteLine("The folder is {0}", folder);
		}

		[ComRegisterFunction]
		static void Register(Type t) { RegisterExtension(t); }

		[ComUnregisterFunction]
		static void Unregister(Type t) { UnRegisterExtension(t); }
	}

	[Guid("B1E6F6A0-3C2D-4E5F-8A71-6D0C9E2B4A03")]
	[TargetExtension(".txt", false)]
	public class SampleTextProperties : PropertyHandler
	{
		/// <summary>
		/// The same two instances are returned by GetProperties and compared by reference in
		/// GetPropertyValue.
		/// </summary>
		UserDefinedProperty lines = new UserDefinedProperty("EZSample.LineCount") { Description = "Number of lines", LabelText = "Lines" };
		UserDefinedProperty words = new UserDefinedProperty("EZSample.WordCount") { Description = "Number of words", LabelText = "Words" };

		protected override Property[] GetProperties()
		{
			return new Property[] { lines, words };
		}

		protected override object GetPropertyValue(Property property)
		{
			// The file is read again on every request; joining lines with spaces makes line breaks
			// separate words: lines "a b" and "\tc" give "a b \tc", 3 words.
			string[] fileLines = File.ReadAllLines(TargetFile);
			if (property == lines)
				return fileLines.Length;
			return string.Join(" ", fileLines).Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).Length;
		}
	}

	[Guid("B1E6F6A0-3C2D-4E5F-8A71-6D0C9E2B4A04")]
	[SendToDescription("EZ Sample")]
	public class SampleSendTo : SendToExtension
	{
		protected override DragDropEffects OnDrop(DragDropEventArgs e)
		{
			foreach (string file in e.Files)
				Console.WriteLine("Received {0} ({1})", file, Directory.Exists(file) ? "folder" : new FileInfo(file).Length + " bytes");
			// Every drop reports Copy, whatever the files were.
			return DragDropEffects.Copy;
		}

		[ComRegisterFunction]
		static void Register(Type t) { RegisterExtension(t); }

		[ComUnregisterFunction]
		static void Unregister(Type t) { UnRegisterExtension(t); }
	}

	[Guid("B1E6F6A0-3C2D-4E5F-8A71-6D0C9E2B4A05")]
	public class SamplePanel : ControlPanelItem
	{
		public override ControlPanelItemInfo GetTargetInfo()
		{
			return new ControlPanelItemInfo("EZ Sample Panel", "Shows the machine's name");
		}

		public override void OnOpen()
		{
			Console.WriteLine("EZ Sample Panel opened on {0}", Environment.MachineName);
		}

		[ComRegisterFunction]
		static void Register(Type t) { RegisterExtension(t); }

		[ComUnregisterFunction]
		static void Unregister(Type t) { UnRegisterExtension(t); }
	}
}
