/*
 * Tests a property handler that counts the lines and words of a temp file. Initialization goes
 * through IInitializeWithFile and values are read through IPropertyStore. The tests also cover the
 * read-only answers, the generated property description schema, and registration for the .eztest
 * extension. Each test gets a fresh temp file holding "one two\nthree" from the constructor.
 * Dispose deletes that file and clears the static refuse flag, so one test's setting cannot leak
 * into the next.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using Interop;
using Microsoft.Win32;
using Xunit;

namespace LogicNP.EZShellExtensions.Tests
{
	[Guid("5C1A3D2E-7B44-4F0A-9E61-2F1D8C0B7A03")]
	[TargetExtension(".eztest", true)]
	public class CountHandler : PropertyHandler
	{
		/// <summary>
		/// This is static so a test can make the next handler's OnInitialize fail; Dispose resets
		/// it.
		/// </summary>
		internal static bool refuse;
		internal UserDefinedProperty lines = new UserDefinedProperty("EZTest.LineCount") { Description = "Lines of text", LabelText = "Lines" };
		internal UserDefinedProperty words = new UserDefinedProperty("EZTest.WordCount") { Description = "Words of text", LabelText = "Words" };

		/// <summary>
		/// The order here sets the property ids: the first property gets pid 10 and the second gets
		/// 11, as ReadsTheValuesOfTheFile checks.
		/// </summary>
		protected override Property[] GetProperties()
		{
			return new Property[] { lines, words };
		}

		protected override bool OnInitialize()
		{
			return !refuse;
		}

		/// <summary>
		/// For the sample text "one two\nthree", splitting on newlines gives 2 lines. Splitting on
		/// spaces and newlines with empty entries removed gives 3 words. Any property other than
		/// lines is answered with the word count.
		/// </summary>
		protected override object GetPropertyValue(Property property)
		{
			string text = File.ReadAllText(TargetFile);
			if (property == lines)
				return text.Split('\n').Length;
			return text.Split(new char[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries).Length;
		}

		/// <summary>
		/// Exposes the protected schema so the test can read it.
		/// </summary>
		internal Stream Schema()
		{
			return GetPropertyDescriptionSchema();
		}
	}

	public unsafe class PropertyHandlerTests : IDisposable
	{
		string file = Path.GetTempFileName();

		public PropertyHandlerTests()
		{
			File.WriteAllText(file, "one two\nthree");
		}

		public void Dispose()
		{
			File.Delete(file);
			CountHandler.refuse = false;
		}

		/// <summary>
		/// Allocates 24 bytes, enough for one PROPVARIANT on 32- or 64-bit. It asserts that
		/// GetValue succeeded and converts the result to a managed object. The block is freed in
		/// finally even when the assertion throws.
		/// </summary>
		static object GetValue(IPropertyStore store, PROPERTYKEY key)
		{
			IntPtr pv = Marshal.AllocHGlobal(24);
			try
			{
				Assert.Equal(0, store.GetValue(&key, pv));
				return Marshal.GetObjectForNativeVariant(pv);
			}
			finally
			{
				Marshal.FreeHGlobal(pv);
			}
		}

		[Fact]
		public void ReadsTheValuesOfTheFile()
		{
			CountHandler handler = new CountHandler();
			IPropertyStore store = handler;
			Assert.Equal(0, ((IInitializeWithFile)handler).Initialize(file, 0));
			Assert.Equal(file, handler.TargetFile);

			uint count;
			Assert.Equal(0, store.GetCount(&count));
			Assert.Equal(2u, count);

			PROPERTYKEY key;
			Assert.Equal(0, store.GetAt(0, &key));
			// The format id of each key is the handler class GUID.
			Assert.Equal(typeof(CountHandler).GUID, key.fmtid);
			Assert.Equal(10u, key.pid);
			Assert.Equal(2, GetValue(store, key));

			Assert.Equal(0, store.GetAt(1, &key));
			Assert.Equal(11u, key.pid);
			Assert.Equal(3, GetValue(store, key));

			// An unknown pid still succeeds but yields an empty value, which reads back as null.
			// An index past the two properties is rejected with E_INVALIDARG.
			key.pid = 99;
			Assert.Null(GetValue(store, key));
			Assert.Equal(Win32.E_INVALIDARG, store.GetAt(2, &key));
		}

		[Fact]
		public void IsReadOnlyAndInitializedOnce()
		{
			CountHandler handler = new CountHandler();
			IPropertyStore store = handler;
			PROPERTYKEY key = new PROPERTYKEY();
			// Opening for writing is refused with access denied, and that refusal does not count
			// as initialization, so the next call with mode 0 succeeds. A third call reports
			// already initialized.
			Assert.Equal(Win32.STG_E_ACCESSDENIED, ((IInitializeWithFile)handler).Initialize(file, Win32.STGM_READWRITE));
			Assert.Equal(0, ((IInitializeWithFile)handler).Initialize(file, 0));
			Assert.Equal(Win32.HRESULT_FROM_WIN32(Win32.ERROR_ALREADY_INITIALIZED), ((IInitializeWithFile)handler).Initialize(file, 0));
			// Writes are refused whatever the key.
			Assert.Equal(Win32.STG_E_ACCESSDENIED, store.SetValue(&key, IntPtr.Zero));
			Assert.Equal(Win32.STG_E_ACCESSDENIED, store.Commit());
			Assert.Equal(Win32.S_FALSE, ((IPropertyStoreCapabilities)handler).IsPropertyWritable(&key));
		}

		[Fact]
		public void FailsWhenOnInitializeRefuses()
		{
			CountHandler.refuse = true;
			// When OnInitialize returns false, Initialize returns E_FAIL.
			Assert.Equal(Win32.E_FAIL, ((IInitializeWithFile)new CountHandler()).Initialize(file, 0));
		}

		[Fact]
		public void SchemaDescribesEachUserDefinedProperty()
		{
			CountHandler handler = new CountHandler();
			((IInitializeWithFile)handler).Initialize(file, 0);
			XmlDocument document = new XmlDocument();
			using (Stream schema = handler.Schema())
			{
				// Load reads from the current position, so rewinding makes it read the whole
				// document.
				schema.Position = 0;
				document.Load(schema);
			}

			// The first child of the root holds one element per user-defined property, in
			// GetProperties order.
			XmlElement[] descriptions = document.DocumentElement.FirstChild.ChildNodes.Cast<XmlElement>().ToArray();
			Assert.Equal(new[] { "EZTest.LineCount", "EZTest.WordCount" }, descriptions.Select(d => d.GetAttribute("name")));
			Assert.Equal(typeof(CountHandler).GUID.ToString("B"), descriptions[1].GetAttribute("formatID"));
			Assert.Equal("11", descriptions[1].GetAttribute("propID"));
			Assert.Equal("Words of text", descriptions[1]["description"].InnerText);
			Assert.Equal("Words", descriptions[1]["labelInfo"].GetAttribute("label"));
		}

		[Fact]
		public void RegistersTheListsAndRestoresTheOldHandler()
		{
			Type t = typeof(CountHandler);
			string guid = t.GUID.ToString("B");
			string handlers = @"SOFTWARE\Microsoft\Windows\CurrentVersion\PropertySystem\PropertyHandlers\.eztest";
			string schema = Path.Combine(Path.GetDirectoryName(t.Assembly.Location), t.FullName + ".propdesc");
			// Seeding an existing handler and ProgID lets the test check that registration keeps
			// the old handler and restores it afterwards.
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(handlers))
				key.SetValue("", "OldHandler");
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Classes\.eztest"))
				key.SetValue("", "eztestfile");
			try
			{
				PropertyHandler.RegisterExtension(t);
				Assert.Equal(guid, RegistrationTests.Value(Registry.LocalMachine, handlers, ""));
				// The displaced handler is kept under EZShellExtensionsOld so unregistration can
				// put it back.
				Assert.Equal("OldHandler", RegistrationTests.Value(Registry.LocalMachine, handlers, "EZShellExtensionsOld"));
				Assert.Equal("eztestfile", RegistrationTests.Value(Registry.LocalMachine, @"SOFTWARE\Classes\.eztest", ""));
				// Registration writes a .propdesc schema file named after the full type name
				// beside the assembly, and unregistration deletes it.
				Assert.Contains("EZTest.WordCount", File.ReadAllText(schema));
				Assert.Equal("eztestfile", RegistrationTests.Value(Registry.ClassesRoot, ".eztest", ""));
				// Both the PreviewDetails and QuickTip lists name the properties in order, with a
				// prop: prefix and semicolons between them; FullDetails stays unset.
				Assert.Equal("prop:EZTest.LineCount;EZTest.WordCount", RegistrationTests.Value(Registry.ClassesRoot, "eztestfile", "PreviewDetails"));
				Assert.Equal("prop:EZTest.LineCount;EZTest.WordCount", RegistrationTests.Value(Registry.ClassesRoot, "eztestfile", "QuickTip"));
				Assert.Null(RegistrationTests.Value(Registry.ClassesRoot, "eztestfile", "FullDetails"));
				Assert.Equal(1, RegistrationTests.Value(Registry.ClassesRoot, @"PropertySystem\PropertyHandlers\" + guid, "IsRestricted"));

				PropertyHandler.UnRegisterExtension(t);
				Assert.Equal("OldHandler", RegistrationTests.Value(Registry.LocalMachine, handlers, ""));
				Assert.False(File.Exists(schema));
				Assert.Null(RegistrationTests.Value(Registry.ClassesRoot, "eztestfile", "PreviewDetails"));
			}
			finally
			{
				// Passing false lets cleanup go on even when a key was never created or has
				// already been removed.
				Registry.LocalMachine.DeleteSubKeyTree(handlers, false);
				Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Classes\.eztest", false);
				Registry.ClassesRoot.DeleteSubKeyTree(".eztest", false);
				Registry.ClassesRoot.DeleteSubKeyTree("eztestfile", false);
				Registry.ClassesRoot.DeleteSubKeyTree(@"PropertySystem\PropertyHandlers\" + guid, false);
				// Removes any approval value left for the handler GUID.
				using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RegistrationTests.Approved))
					key.DeleteValue(guid, false);
			}
		}
	}
}
