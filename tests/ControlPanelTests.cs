/*
 * Tests for control panel items. Registration writes the namespace and CLSID keys plus a native
 * helper library, and unregistration removes them. Registration fails when the helper's source
 * folder is gone. The license provider saves a key only at design time. The tests delete and check
 * a real file beside the library assembly and write real registry keys, so each test puts back
 * whatever it moved or wrote in a finally block.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Xunit;

namespace LogicNP.EZShellExtensions.Tests
{
	/// <summary>
	/// The GUID, formatted with braces, is the CLSID under which every key in the registration test
	/// is looked up.
	/// </summary>
	[Guid("5C1A3D2E-7B44-4F0A-9E61-2F1D8C0B7A05")]
	public class TestPanelItem : ControlPanelItem
	{
		/// <summary>
		/// The three strings come back as the CLSID default value, the InfoTip value and the
		/// DefaultIcon value in RegistersTheItemWithTheCommandThatOpensIt.
		/// </summary>
		public override ControlPanelItemInfo GetTargetInfo()
		{
			return new ControlPanelItemInfo("EZ Test Panel", "Opens the test panel", "/usr/share/icons/panel.ico,0");
		}
	}

	/// <summary>
	/// With no GetTargetInfo override, registration writes neither the namespace key nor the CLSID
	/// key, as RegistersNothingWithoutItemInfo asserts.
	/// </summary>
	[Guid("5C1A3D2E-7B44-4F0A-9E61-2F1D8C0B7A06")]
	public class HiddenPanelItem : ControlPanelItem
	{
	}

	// Records the keys saved in it, which the framework's design-time context does not give back.
	public class RecordingLicenseContext : LicenseContext
	{
		/// <summary>
		/// Each test sets this to choose design-time or run-time behavior from the provider.
		/// </summary>
		internal LicenseUsageMode mode;
		internal Type savedType;
		internal string savedKey;

		public override LicenseUsageMode UsageMode
		{
			get { return mode; }
		}

		public override void SetSavedLicenseKey(Type type, string key)
		{
			savedType = type;
			savedKey = key;
		}
	}

	public class ControlPanelTests
	{
		/// <summary>
		/// The native library is expected in the same folder as the assembly that defines
		/// ControlPanelItem.
		/// </summary>
		static readonly string libraryFolder = Path.GetDirectoryName(typeof(ControlPanelItem).Assembly.Location);
		static readonly string nativeLibrary = Path.Combine(libraryFolder, "EZShellExtensionsClasses.dll");
		const string NameSpace = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ControlPanel\NameSpace\";

		[Fact]
		public void RegistersTheItemWithTheCommandThatOpensIt()
		{
			// Deleting the library first means the existence check below proves that
			// RegisterExtension created it.
			File.Delete(nativeLibrary);
			Type t = typeof(TestPanelItem);
			string clsid = t.GUID.ToString("B");
			ControlPanelItem.RegisterExtension(t);
			try
			{
				Assert.True(File.Exists(nativeLibrary));
				Assert.Equal("TestPanelItem", RegistrationTests.Value(Registry.LocalMachine, NameSpace + clsid, ""));
				Assert.Equal("EZ Test Panel", RegistrationTests.Value(Registry.ClassesRoot, @"CLSID\" + clsid, ""));
				Assert.Equal("Opens the test panel", RegistrationTests.Value(Registry.ClassesRoot, @"CLSID\" + clsid, "InfoTip"));
				Assert.Equal(t.FullName, RegistrationTests.Value(Registry.ClassesRoot, @"CLSID\" + clsid, "System.ApplicationName"));
				Assert.Equal("/usr/share/icons/panel.ico,0", RegistrationTests.Value(Registry.ClassesRoot, @"CLSID\" + clsid + @"\DefaultIcon", ""));
				// The open command runs the native library's OpenControlPanelItem entry with the
				// assembly path and type name quoted together, e.g.
				// <folder>/EZShellExtensionsClasses.dll,OpenControlPanelItem
				// "<assembly>,LogicNP.EZShellExtensions.Tests.TestPanelItem".
				Assert.Equal(nativeLibrary + ",OpenControlPanelItem \"" + t.Assembly.Location + "," + t.FullName + "\"",
					RegistrationTests.Value(Registry.ClassesRoot, @"CLSID\" + clsid + @"\Shell\Open\Command", ""));
			}
			finally
			{
				ControlPanelItem.UnRegisterExtension(t);
			}
			// Unregistering removes both keys and also the approval value for the CLSID.
			Assert.Null(Registry.LocalMachine.OpenSubKey(NameSpace + clsid));
			Assert.Null(Registry.ClassesRoot.OpenSubKey(@"CLSID\" + clsid));
			Assert.Null(RegistrationTests.Value(Registry.LocalMachine, RegistrationTests.Approved, clsid));
		}

		[Fact]
		public void RegistersNothingWithoutItemInfo()
		{
			Type t = typeof(HiddenPanelItem);
			ControlPanelItem.RegisterExtension(t);
			Assert.Null(Registry.LocalMachine.OpenSubKey(NameSpace + t.GUID.ToString("B")));
			Assert.Null(Registry.ClassesRoot.OpenSubKey(@"CLSID\" + t.GUID.ToString("B")));
		}

		[Fact]
		public void NeedsTheNativeLibrary()
		{
			string folder = Path.Combine(libraryFolder, "VCCLI2");
			File.Delete(nativeLibrary);
			// With the helper's folder moved aside and the library deleted, registration throws a
			// plain Exception whose message is ST_StoredLocally.
			Directory.Move(folder, folder + ".away");
			try
			{
				Exception e = Assert.Throws<Exception>(() => ControlPanelItem.RegisterExtension(typeof(TestPanelItem)));
				Assert.Equal(EZSE_Resources.ST_StoredLocally, e.Message);
			}
			finally
			{
				// Moving the folder back keeps later tests that need the library working.
				Directory.Move(folder + ".away", folder);
			}
		}

		[Fact]
		public void LicenseProviderSavesTheProductAtDesignTime()
		{
			RecordingLicenseContext context = new RecordingLicenseContext { mode = LicenseUsageMode.Designtime };
			License license = new EZLicenseProvider().GetLicense(context, typeof(TestPanelItem), null, true);
			// At design time the key is saved against InfoTipExtension, not against the requested
			// TestPanelItem type, and the license returned is an EZLicense.
			Assert.Equal(typeof(InfoTipExtension), context.savedType);
			Assert.Equal(StringPool.GetString(10709), context.savedKey);
			Assert.IsType<EZLicense>(license);

			context = new RecordingLicenseContext { mode = LicenseUsageMode.Runtime };
			license = new EZLicenseProvider().GetLicense(context, typeof(TestPanelItem), null, true);
			// At run time nothing is saved, and the returned license has an empty key.
			Assert.Null(context.savedKey);
			Assert.Equal("", license.LicenseKey);
		}
	}
}
