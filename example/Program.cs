// This program stands in for Windows Explorer, which hosts shell extensions and is not
// available here: it registers the sample extensions as regasm would, finds them in the
// registry as the shell does, creates them by CLSID, and calls them only through the COM
// interface that the shell asks for (by its IID), printing what comes back.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace LogicNP.EZShellExtensions.Example
{
	/// <summary>
	/// Each command runs the chain the shell uses: read CLSIDs from the registry, create the
	/// object, QueryInterface for one IID, and call that interface's methods by vtable slot through
	/// the delegates below.
	/// </summary>
	static class Program
	{
		const string IID_ICopyHookW = "000214FC-0000-0000-C000-000000000046";
		const string IID_ICopyHookA = "000214EF-0000-0000-C000-000000000046";
		const string IID_IShellExtInit = "000214E8-0000-0000-C000-000000000046";
		const string IID_IContextMenu = "000214E4-0000-0000-C000-000000000046";
		const string IID_IInitializeWithFile = "b7d14566-0509-4cce-a71f-0a554233bd9b";
		const string IID_IPropertyStore = "886d8eeb-8cf2-4446-8d02-cdba1dbdcf99";
		const string IID_IDropTarget = "00000122-0000-0000-C000-000000000046";

		const string CopyHooks = @"Directory\shellex\CopyHookHandlers";
		const string BackgroundMenus = @"Directory\Background\shellex\ContextMenuHandlers";
		const string PropertyHandlers = @"SOFTWARE\Microsoft\Windows\CurrentVersion\PropertySystem\PropertyHandlers";
		const string ControlPanel = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ControlPanel\NameSpace";
		const string Approved = @"Software\Microsoft\Windows\CurrentVersion\Shell Extensions\Approved";
		/// <summary>
		/// OpenControlPanelItems takes everything after this marker in the open command, less the
		/// closing quote, as "&lt;assembly path&gt;,&lt;type name&gt;".
		/// </summary>
		const string OpenEntry = ",OpenControlPanelItem \"";

		/// <summary>
		/// Each delegate mirrors one native vtable entry, so the interface pointer is passed
		/// explicitly as self; slots 0 to 2 belong to IUnknown, which is why each interface's first
		/// own method is called at slot 3.
		/// </summary>
		delegate int CopyCallbackW(IntPtr self, IntPtr hwnd, int func, int flags, [MarshalAs(UnmanagedType.LPWStr)] string src, int srcAttribs, [MarshalAs(UnmanagedType.LPWStr)] string dest, int destAttribs);
		delegate int CopyCallbackA(IntPtr self, IntPtr hwnd, int func, int flags, [MarshalAs(UnmanagedType.LPStr)] string src, int srcAttribs, [MarshalAs(UnmanagedType.LPStr)] string dest, int destAttribs);
		delegate int ShellExtInitialize(IntPtr self, IntPtr pidlFolder, IntPtr dataObject, IntPtr hkeyProgID);
		delegate int QueryContextMenu(IntPtr self, IntPtr hmenu, int indexMenu, int idCmdFirst, int idCmdLast, int flags);
		delegate int InvokeCommand(IntPtr self, ref CMINVOKECOMMANDINFO info);
		delegate int InitializeWithFile(IntPtr self, [MarshalAs(UnmanagedType.LPWStr)] string path, int mode);
		delegate int GetCount(IntPtr self, out int count);
		delegate int GetAt(IntPtr self, int index, out PROPERTYKEY key);
		delegate int GetValue(IntPtr self, ref PROPERTYKEY key, IntPtr value);
		/// <summary>
		/// Serves both DragEnter (slot 3) and Drop (slot 6), whose parameters have the same shape;
		/// the point travels as one 64-bit value and both calls pass 0.
		/// </summary>
		delegate int DragDrop(IntPtr self, IntPtr dataObject, int keyState, long point, ref int effect);

		/// <summary>
		/// Fields follow the native order, so Marshal.SizeOf gives the size written to cbSize; here
		/// lpVerb carries a command offset, not a string pointer.
		/// </summary>
		struct CMINVOKECOMMANDINFO
		{
			public int cbSize, fMask;
			public IntPtr hwnd, lpVerb, lpParameters, lpDirectory;
			public int nShow, dwHotKey;
			public IntPtr hIcon;
		}

		struct PROPERTYKEY
		{
			public Guid fmtid;
			public int pid;
		}

		[DllImport("shell32.dll", CharSet = CharSet.Auto)] static extern IntPtr ILCreateFromPath(string path);
		[DllImport("shell32.dll")] static extern void ILFree(IntPtr pidl);
		[DllImport("user32.dll")] static extern IntPtr CreatePopupMenu();
		[DllImport("user32.dll")] static extern int DestroyMenu(IntPtr hMenu);
		[DllImport("user32.dll")] static extern int GetMenuItemCount(IntPtr hMenu);
		[DllImport("user32.dll")] static extern int GetMenuItemID(IntPtr hMenu, int pos);
		[DllImport("user32.dll", CharSet = CharSet.Auto)] static extern int GetMenuString(IntPtr hMenu, int item, System.Text.StringBuilder text, int max, int flags);

		/// <summary>
		/// The classes whose register functions Register looks for; SampleTextProperties declares
		/// none, so for it the search goes on through its base types.
		/// </summary>
		static readonly Type[] samples = { typeof(SampleCopyHook), typeof(SampleMenu), typeof(SampleTextProperties), typeof(SampleSendTo), typeof(SamplePanel) };

		static int Main(string[] args)
		{
			string command = args.Length > 0 ? args[0] : "";
			// --ansi is dropped from the positional arguments wherever it appears, while Copy
			// still reads it from args; an unknown command or too few arguments breaks out of the
			// switch to the usage text and exit code 2.
			string[] rest = args.Skip(1).Where(a => a != "--ansi").ToArray();
			switch (command)
			{
				case "register":
				case "unregister":
					return Register(command == "register");
				case "copy":
					if (rest.Length < 2)
						break;
					return Copy(rest[0], rest[1], rest.Length > 2 ? rest[2] : null, args.Contains("--ansi"));
				case "properties":
					if (rest.Length != 1)
						break;
					return Properties(Path.GetFullPath(rest[0]));
				case "menu":
					return Menu(rest.Length > 0 ? int.Parse(rest[0]) : 0, rest.Length > 1 ? Path.GetFullPath(rest[1]) : Directory.GetCurrentDirectory());
				case "sendto":
					if (rest.Length == 0)
						break;
					return SendTo(rest.Select(Path.GetFullPath).ToArray());
				case "cpl":
					return OpenControlPanelItems();
			}
			Console.WriteLine("usage: Example.exe register | unregister | copy <operation> <source> [<destination>] [--ansi]");
			Console.WriteLine("                   | properties <file> | menu [<item number> [<folder>]] | sendto <file>... | cpl");
			Console.WriteLine("operations: move, copy, delete, rename");
			return 2;
		}

		// What regasm does: calls the [ComRegisterFunction] (or [ComUnregisterFunction]) of each class.
		static int Register(bool register)
		{
			Type attribute = register ? typeof(ComRegisterFunctionAttribute) : typeof(ComUnregisterFunctionAttribute);
			foreach (Type sample in samples)
			{
				// DeclaredOnly makes each level of the hierarchy be searched on its own, walking
				// up from the sample class; the first marked static method found is invoked once
				// and the climb stops.
				for (Type t = sample; t != null; t = t.BaseType)
				{
					MethodInfo method = t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.IsDefined(attribute, false));
					if (method != null)
					{
						// The sample type, not the class declaring the function, is passed, so a
						// function found on a base class still receives the derived sample type.
						method.Invoke(null, new object[] { sample });
						break;
					}
				}
			}

			string handler = typeof(SampleTextProperties).GUID.ToString("B");
			string panel = typeof(SamplePanel).GUID.ToString("B");
			Print(Registry.ClassesRoot, CopyHooks + @"\EZSampleCopyHook");
			Print(Registry.ClassesRoot, BackgroundMenus + @"\EZSampleMenu");
			Print(Registry.LocalMachine, PropertyHandlers + @"\.txt");
			Print(Registry.ClassesRoot, ProgID(".txt"));
			Print(Registry.ClassesRoot, @"PropertySystem\PropertyHandlers\" + handler);
			Print(Registry.LocalMachine, ControlPanel + @"\" + panel);
			Print(Registry.ClassesRoot, @"CLSID\" + panel);
			Print(Registry.ClassesRoot, @"CLSID\" + panel + @"\Shell\Open\Command");
			Print(Registry.LocalMachine, Approved);
			if (string.IsNullOrEmpty(Environment.GetFolderPath(Environment.SpecialFolder.SendTo)))
				Console.WriteLine("(no SendTo folder here: the SendTo sample is not registered)");
			return 0;
		}

		static void Print(RegistryKey root, string path)
		{
			using (RegistryKey key = root.OpenSubKey(path))
			{
				Console.WriteLine(@"{0}\{1}{2}", root.Name, path, key == null ? "  (none)" : "");
				if (key != null)
					foreach (string name in key.GetValueNames())
						Console.WriteLine("    {0} = {1}", name == "" ? "(Default)" : name, key.GetValue(name));
			}
		}

		static string ProgID(string extension)
		{
			// Takes the default value of HKCR\<extension>, falling back to the extension itself:
			// .txt with a default of txtfile gives txtfile, and with no key or an empty default
			// gives .txt.
			using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(extension))
			{
				string progID = key == null ? null : key.GetValue("") as string;
				return string.IsNullOrEmpty(progID) ? extension : progID;
			}
		}

		// The CLSIDs of the handlers registered under a key, as the shell finds them.
		static Guid[] Handlers(string path)
		{
			using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(path))
			{
				if (key == null)
					return new Guid[0];
				// Each subkey stands for one handler and holds its CLSID as its default value; a
				// subkey whose default is missing or not a GUID string makes new Guid throw,
				// ending the whole lookup.
				return key.GetSubKeyNames().Select(name => new Guid((string)key.OpenSubKey(name).GetValue(""))).ToArray();
			}
		}

		// What CoCreateInstance does for a managed class: finds it by CLSID and creates it.
		static IntPtr Create(Guid clsid)
		{
			// Searches only this assembly's types; interfaces are excluded because they carry
			// GUIDs too, and First throws when no class has the CLSID.
			Type type = typeof(Program).Assembly.GetTypes().First(t => t.GUID == clsid && !t.IsInterface);
			return Marshal.GetIUnknownForObject(Activator.CreateInstance(type));
		}

		static IntPtr Query(IntPtr unknown, string iid)
		{
			Guid id = new Guid(iid);
			IntPtr itf;
			Marshal.ThrowExceptionForHR(Marshal.QueryInterface(unknown, ref id, out itf));
			return itf;
		}

		static T Method<T>(IntPtr itf, int slot)
		{
			// The first pointer-sized value of an interface points at its vtable, and entry slot
			// sits slot * IntPtr.Size bytes in: slot 3 in a 64-bit process is offset 24. T must
			// match that entry's native signature.
			return Marshal.GetDelegateForFunctionPointer<T>(Marshal.ReadIntPtr(Marshal.ReadIntPtr(itf), slot * IntPtr.Size));
		}

		static int Copy(string operation, string source, string destination, bool ansi)
		{
			// Traced: move gives 1, copy 2, delete 3, rename 4; an unknown name gives -1 and the
			// empty string gives 0, so the placeholder at index 0 lets the check below reject
			// both.
			int func = Array.IndexOf(new[] { "", "move", "copy", "delete", "rename" }, operation.ToLowerInvariant());
			if (func < 1)
				return Main(new string[0]);
			Guid[] hooks = Handlers(CopyHooks);
			if (hooks.Length == 0)
				Console.WriteLine("No copy hook is registered: run register first.");
			foreach (Guid clsid in hooks)
			{
				IntPtr unknown = Create(clsid);
				int answer;
				if (ansi)
				{
					IntPtr hook = Query(unknown, IID_ICopyHookA);
					answer = Method<CopyCallbackA>(hook, 3)(hook, IntPtr.Zero, func, 0, source, 0, destination, 0);
				}
				else
				{
					IntPtr hook = Query(unknown, IID_ICopyHookW);
					answer = Method<CopyCallbackW>(hook, 3)(hook, IntPtr.Zero, func, 0, source, 0, destination, 0);
				}
				Console.WriteLine("{0} {1}: {2} ({3})", operation, source, answer == 6 ? "allowed" : answer == 7 ? "refused" : "cancelled", (ShellOperationResult)answer);
			}
			return 0;
		}

		// The folder whose background was clicked is handed to each menu as an item id list.
		static int Menu(int choice, string folder)
		{
			Guid[] menus = Handlers(BackgroundMenus);
			if (menus.Length == 0)
				Console.WriteLine("No directory background menu is registered: run register first.");
			// All handlers add to one popup menu, each taking the command ids after those the
			// previous one used: with ids from 1, a handler adding two items takes 1 and 2 and
			// returns 2, so the next starts at 3.
			IntPtr hMenu = CreatePopupMenu();
			IntPtr pidlFolder = ILCreateFromPath(folder);
			int first = 1;
			foreach (Guid clsid in menus)
			{
				IntPtr unknown = Create(clsid);
				IntPtr init = Query(unknown, IID_IShellExtInit);
				// Initialize must come before QueryContextMenu, because the extension stores the
				// folder there and TargetFolder later reads it; no data object or key is passed.
				Method<ShellExtInitialize>(init, 3)(init, pidlFolder, IntPtr.Zero, IntPtr.Zero);
				IntPtr menu = Query(unknown, IID_IContextMenu);
				int used = Method<QueryContextMenu>(menu, 3)(menu, hMenu, GetMenuItemCount(hMenu), first, 0x7fff, 0);
				// choice is a 1-based position among the items so far; its command id minus first
				// gives the offset within the current handler.
				if (choice > 0 && choice <= GetMenuItemCount(hMenu) && GetMenuItemID(hMenu, choice - 1) - first < used)
				{
					CMINVOKECOMMANDINFO info = new CMINVOKECOMMANDINFO();
					info.cbSize = Marshal.SizeOf(info);
					// InvokeCommand receives the offset, not the id: with first = 1, choosing
					// position 2, whose id is 2, sends offset 1, the handler's second item.
					info.lpVerb = (IntPtr)(GetMenuItemID(hMenu, choice - 1) - first);
					Console.WriteLine("InvokeCommand: 0x{0:X8}", Method<InvokeCommand>(menu, 4)(menu, ref info));
				}
				first += used;
			}
			if (choice == 0)
			{
				System.Text.StringBuilder text = new System.Text.StringBuilder(256);
				for (int i = 0; i < GetMenuItemCount(hMenu); i++)
				{
					GetMenuString(hMenu, i, text, text.Capacity, 0x400);
					Console.WriteLine("{0}. {1} (command {2})", i + 1, text, GetMenuItemID(hMenu, i));
				}
			}
			DestroyMenu(hMenu);
			ILFree(pidlFolder);
			return 0;
		}

		// The shell reads the file type's list of properties, finds the handler of the
		// extension and asks it for each property's value.
		static int Properties(string file)
		{
			// Needs both the handler CLSID under HKLM for the extension and the PreviewDetails
			// list on its ProgID; without either it returns 1.
			string extension = Path.GetExtension(file);
			string clsid;
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(PropertyHandlers + @"\" + extension))
				clsid = key == null ? null : key.GetValue("") as string;
			string list;
			using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(ProgID(extension)))
				list = key == null ? null : key.GetValue("PreviewDetails") as string;
			if (clsid == null || list == null)
			{
				Console.WriteLine("No property handler is registered for {0}: run register first.", extension);
				return 1;
			}

			IntPtr unknown = Create(new Guid(clsid));
			IntPtr init = Query(unknown, IID_IInitializeWithFile);
			Console.WriteLine("Initialize: 0x{0:X8}", Method<InitializeWithFile>(init, 3)(init, file, 0));
			IntPtr store = Query(unknown, IID_IPropertyStore);
			// Drops as many characters as prop: has and splits the rest on semicolons; the names
			// then label the properties by index.
			string[] names = list.Substring("prop:".Length).Split(';');
			int count;
			Method<GetCount>(store, 3)(store, out count);
			// One native buffer receives every value in turn and is read back as a VARIANT by
			// GetObjectForNativeVariant, then freed after the loop.
			IntPtr value = Marshal.AllocHGlobal(24);
			for (int i = 0; i < count; i++)
			{
				PROPERTYKEY key;
				Method<GetAt>(store, 4)(store, i, out key);
				Method<GetValue>(store, 5)(store, ref key, value);
				Console.WriteLine("{0} = {1}", i < names.Length ? names[i] : key.fmtid + " " + key.pid, Marshal.GetObjectForNativeVariant(value));
			}
			Marshal.FreeHGlobal(value);
			return 0;
		}

		static int SendTo(string[] files)
		{
			IntPtr target = Query(Create(typeof(SampleSendTo).GUID), IID_IDropTarget);
			IntPtr data = Marshal.GetIUnknownForObject(new FileDataObject(files));
			int effect = 7; // copy, move or link
			Method<DragDrop>(target, 3)(target, data, 1, 0, ref effect);
			Console.WriteLine("DragEnter: effect {0}", (System.Windows.Forms.DragDropEffects)effect);
			// Drop at slot 6 runs only if DragEnter offered some effect, and effect is reset to 7
			// first because DragEnter overwrote it.
			if (effect != 0)
			{
				effect = 7;
				Method<DragDrop>(target, 6)(target, data, 0, 0, ref effect);
				Console.WriteLine("Drop: effect {0}", (System.Windows.Forms.DragDropEffects)effect);
			}
			return 0;
		}

		// Windows runs the item's registered command; its native bridge creates the class
		// named there and calls OnOpen. This does the same.
		static int OpenControlPanelItems()
		{
			using (RegistryKey items = Registry.LocalMachine.OpenSubKey(ControlPanel))
			{
				string[] clsids = items == null ? new string[0] : items.GetSubKeyNames();
				if (clsids.Length == 0)
					Console.WriteLine("No Control Panel item is registered: run register first.");
				foreach (string clsid in clsids)
				{
					string command;
					using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + clsid + @"\Shell\Open\Command"))
						command = (string)key.GetValue("");
					Console.WriteLine("Open command: {0}", command);
					// A command ending in ,OpenControlPanelItem "<assembly path>,<type name>"
					// yields <assembly path>,<type name>; splitting at the last comma keeps any
					// earlier commas inside the path.
					string target = command.Substring(command.IndexOf(OpenEntry) + OpenEntry.Length).TrimEnd('"');
					int comma = target.LastIndexOf(',');
					ControlPanelItem item = (ControlPanelItem)Assembly.LoadFrom(target.Substring(0, comma)).CreateInstance(target.Substring(comma + 1));
					item.OnOpen();
				}
			}
			return 0;
		}
	}
}
