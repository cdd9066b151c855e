/*
 * Checks where copy hook and directory background menu registrations land, and under which key
 * names. It also checks which hive their approval value goes to, and that unregistration removes
 * both. Value, used across the test files, reads a registry value and returns null when the key is
 * missing. Parallel runs are disabled for the whole assembly because the tests share registry keys
 * and library files.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LogicNP.EZShellExtensions.Tests
{
	/// <summary>
	/// RegistryKeyName sets the name of the handler subkey, here EZTestCopyHook.
	/// </summary>
	[Guid("5C1A3D2E-7B44-4F0A-9E61-2F1D8C0B7A01")]
	[RegistryKeyName("EZTestCopyHook")]
	public class NamedCopyHook : CopyHookExtension
	{
	}

	/// <summary>
	/// Without RegistryKeyName, the handler key is named after the full type name. RegistryHive
	/// CurrentUser sends the approval value to the current user instead of the local machine.
	/// </summary>
	[Guid("5C1A3D2E-7B44-4F0A-9E61-2F1D8C0B7A02")]
	[RegistryHive(RegistryHive.CurrentUser)]
	public class UserBackgroundMenu : DirBackgroundContextMenuExtension
	{
	}

	public class RegistrationTests
	{
		internal const string Approved = @"Software\Microsoft\Windows\CurrentVersion\Shell Extensions\Approved";

		/// <summary>
		/// Returns null rather than throwing when the path does not exist, so tests can assert
		/// absence directly.
		/// </summary>
		internal static object Value(RegistryKey root, string path, string name)
		{
			using (RegistryKey key = root.OpenSubKey(path))
				return key == null ? null : key.GetValue(name);
		}

		[Fact]
		public void CopyHookIsRegisteredUnderItsKeyNameAndApproved()
		{
			Type t = typeof(NamedCopyHook);
			string guid = t.GUID.ToString("B");
			CopyHookExtension.RegisterExtension(t);
			try
			{
				Assert.Equal(guid, Value(Registry.ClassesRoot, @"Directory\shellex\CopyHookHandlers\EZTestCopyHook", ""));
				// The approval value is named by the braced GUID and holds the short class name.
				Assert.Equal("NamedCopyHook", Value(Registry.LocalMachine, Approved, guid));
			}
			finally
			{
				CopyHookExtension.UnRegisterExtension(t);
			}
			Assert.Null(Registry.ClassesRoot.OpenSubKey(@"Directory\shellex\CopyHookHandlers\EZTestCopyHook"));
			Assert.Null(Value(Registry.LocalMachine, Approved, guid));
		}

		[Fact]
		public void BackgroundMenuIsRegisteredUnderItsFullNameAndApprovedForTheUser()
		{
			Type t = typeof(UserBackgroundMenu);
			string guid = t.GUID.ToString("B");
			string key = @"Directory\Background\shellex\ContextMenuHandlers\" + t.FullName;
			DirBackgroundContextMenuExtension.RegisterExtension(t);
			try
			{
				Assert.Equal(guid, Value(Registry.ClassesRoot, key, ""));
				Assert.Equal("UserBackgroundMenu", Value(Registry.CurrentUser, Approved, guid));
				Assert.Null(Value(Registry.LocalMachine, Approved, guid));
			}
			finally
			{
				DirBackgroundContextMenuExtension.UnRegisterExtension(t);
			}
			Assert.Null(Registry.ClassesRoot.OpenSubKey(key));
			Assert.Null(Value(Registry.CurrentUser, Approved, guid));
		}
	}
}
