/*
 * Serves a read-only Windows Shell property store for one file, and registers or unregisters that
 * handler. The shell first calls IInitializeWithFile.Initialize, which stores the path and, once
 * per instance, runs OnInitialize and then InitializeProperties to fill the shared properties
 * array. GetCount, GetAt, GetValue and FindProperty all read that array, so they rely on
 * Initialize having succeeded first. RegisterExtension and UnRegisterExtension build a temporary
 * instance, fill the array the same way, and then, for each TargetExtensionAttribute, write or
 * restore registry values and a generated .propdesc schema.
 */
using Interop;
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace LogicNP.EZShellExtensions {

	/// <summary>
	/// Implementation for writing a managed property handler extension.
	/// </summary>
	public class PropertyHandler : IInitializeWithFile, IPropertyStore, IPropertyStoreCapabilities {

		/// <summary>
		/// Subclasses override this to supply the handler's properties; the result becomes the
		/// properties array, and by default it also feeds most of the registry layout lists.
		/// </summary>
		protected virtual Property[] GetProperties() {

			return new Property[0];
		}

		/// <summary>
		/// A null list makes ExtractCanonicalNames return null, so RegisterExtension writes no
		/// FullDetails value.
		/// </summary>
		protected virtual Property[] GetPropertiesFullDetails() {

			return null;
		}

		protected virtual Property[] GetPropertiesPreviewDetails() {

			return GetProperties();
		}

		/// <summary>
		/// Null by default, so no PreviewTitle value is written unless a subclass supplies one.
		/// </summary>
		protected virtual Property[] GetPropertiesPreviewTitle() {

			return null;
		}

		protected virtual Property[] GetPropertiesTileInfo() {

			return GetProperties();
		}

		protected virtual Property[] GetPropertiesExtendedTileInfo() {

			return GetProperties();
		}

		protected virtual Property[] GetPropertiesInfoTip() {

			return GetProperties();
		}

		protected virtual Property[] GetPropertiesQuickTip() {

			return GetProperties();
		}

		/// <summary>
		/// Reports the length of the array built by InitializeProperties, so the count matches the
		/// indexes that GetAt accepts.
		/// </summary>
		unsafe int IPropertyStore.GetCount(uint* cElem) {

			*cElem = (uint)properties.Length;
			return Win32.S_OK;
		}

		/// <summary>
		/// Maps an index to its (format ID, PID) key; any exception thrown while reading the array
		/// is turned into E_FAIL.
		/// </summary>
		unsafe int IPropertyStore.GetAt(uint whichElem, PROPERTYKEY* propertyKey) {

			int result = Win32.S_OK;

			try {

				// Valid indexes run from 0 to Length - 1; with 3 properties, index 3 or higher
				// gets E_INVALIDARG.
				if (whichElem >= properties.Length)
					return Win32.E_INVALIDARG;

				propertyKey->fmtid = properties[whichElem].FmtID;
				propertyKey->pid = (uint)properties[whichElem].PID;
			}
			catch {
				result = Win32.E_FAIL;
			}

			return result;
		}

		/// <summary>
		/// Subclasses return the value for the given property; null makes GetValue report an empty
		/// variant.
		/// </summary>
		protected virtual object GetPropertyValue(Property property) {

			return null;
		}

		/// <summary>
		/// Linear search that needs both the format ID and the PID to match; if two entries share a
		/// key, the first one in the array wins.
		/// </summary>
		internal unsafe Property FindProperty(PROPERTYKEY* propertyKey) {

			foreach (Property property in properties)
				if (property.FmtID == propertyKey->fmtid)
					if (property.PID == propertyKey->pid)
						return property;

			return null;
		}

		/// <summary>
		/// An unknown key and a null value both produce VT_EMPTY with S_OK instead of an error
		/// code.
		/// </summary>
		unsafe int IPropertyStore.GetValue(PROPERTYKEY* propertyKey, IntPtr ppropvar) {

			Property property = FindProperty(propertyKey);
			object value = property == null ? null : GetPropertyValue(property);

			// Only the 16-bit variant type field at the start of the PROPVARIANT is written in the
			// empty case.
			if (value == null)
				Marshal.WriteInt16(ppropvar, Win32.VT_EMPTY);
			else
				Marshal.GetNativeVariantForObject(value, ppropvar);

			return Win32.S_OK;
		}

		/// <summary>
		/// Every write is refused, which matches IsPropertyWritable reporting S_FALSE.
		/// </summary>
		unsafe int IPropertyStore.SetValue(PROPERTYKEY* propertyKey, IntPtr ppropvar) {

			return Win32.STG_E_ACCESSDENIED;
		}

		int IPropertyStore.Commit() {

			return Win32.STG_E_ACCESSDENIED;
		}

		/// <summary>
		/// Registration uses this to decide whether a .propdesc schema has to be generated and
		/// registered.
		/// </summary>
		internal bool HasUserDefinedProperties() {

			foreach (Property property in properties)
				if (property is UserDefinedProperty)
					return true;

			return false;
		}

		/// <summary>
		/// The attribute is created with an empty namespace URI.
		/// </summary>
		XmlAttribute BuildXmlAttribute(XmlDocument document, string name, string value) {

			XmlAttribute attribute = document.CreateAttribute(name, "");
			attribute.Value = value;
			return attribute;
		}

		/// <summary>
		/// Starts from an embedded .propdesc resource and adds one propertyDescription element for
		/// each UserDefinedProperty; other Property types are skipped. After Save, the
		/// MemoryStream's position is at its end, which is why both callers seek to 0 before
		/// reading it.
		/// </summary>
		protected virtual Stream GetPropertyDescriptionSchema() {

			XmlDocument document = new XmlDocument();
			// The resource is looked up in the assembly containing this code, not in the
			// subclass's assembly.
			Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("LogicNP.EZShellExtensions.SampleProperties.propdesc");
			document.Load(s);
			// New elements go under the first child of the root element, so the resource must have
			// that structure.
			XmlNode root = document.DocumentElement.FirstChild;

			foreach (Property property in properties) {

				UserDefinedProperty userDefinedProperty = property as UserDefinedProperty;

				if (userDefinedProperty != null) {

					XmlElement propertyNode = document.CreateElement("propertyDescription");
					root.AppendChild(propertyNode);

					propertyNode.Attributes.Append(BuildXmlAttribute(document, "name", userDefinedProperty.CanonicalName));
					propertyNode.Attributes.Append(BuildXmlAttribute(document, "formatID", userDefinedProperty.FmtID.ToString("B")));
					propertyNode.Attributes.Append(BuildXmlAttribute(document, "propID", userDefinedProperty.PID.ToString()));

					XmlElement descriptionNode = document.CreateElement("description");
					descriptionNode.InnerText = userDefinedProperty.Description;
					propertyNode.AppendChild(descriptionNode);

					XmlElement displayNode = document.CreateElement("displayName");
					displayNode.Attributes.Append(BuildXmlAttribute(document, "baseType", "System.String"));
					displayNode.Attributes.Append(BuildXmlAttribute(document, "resID", "false"));
					displayNode.Attributes.Append(BuildXmlAttribute(document, "vmresID", "0"));
					propertyNode.AppendChild(displayNode);

					XmlElement datatypeNode = document.CreateElement("typeInfo");
					datatypeNode.Attributes.Append(BuildXmlAttribute(document, "type", "String"));
					// Appending an attribute with a name that is already present replaces it, so
					// the AllowMultipleValues value appended later is the one that ends up in the
					// XML.
					datatypeNode.Attributes.Append(BuildXmlAttribute(document, "multipleValues", "System.String"));
					datatypeNode.Attributes.Append(BuildXmlAttribute(document, "isInnate", "false"));
					datatypeNode.Attributes.Append(BuildXmlAttribute(document, "isPublic", "false"));
					// bool.ToString produces "True" or "False".
					datatypeNode.Attributes.Append(BuildXmlAttribute(document, "isQueryable", userDefinedProperty.isVisible.ToString()));
					datatypeNode.Attributes.Append(BuildXmlAttribute(document, "multipleValues", userDefinedProperty.AllowMultipleValues.ToString()));
					propertyNode.AppendChild(datatypeNode);

					XmlElement viewNode = document.CreateElement("labelInfo");
					viewNode.Attributes.Append(BuildXmlAttribute(document, "label", userDefinedProperty.LabelText));
					propertyNode.AppendChild(viewNode);
				}
			}

			MemoryStream ms = new MemoryStream(1000);
			document.Save(ms);

			return ms;
		}

		/// <summary>
		/// Registers the shell extension in the Windows Registry.
		/// </summary>
		/// <param name="t">The type of the managed shell extension class.</param>
		/// <remarks>If you are implementing a property handler extension, and you are using it with a file type, you should
		/// call this method within a COM register function, e.g. [System.Runtime.InteropServices.ComRegisterFunctionAttribute]</remarks>
		[ComRegisterFunction]
		public static void RegisterExtension(Type t) {

			// Needs a public parameterless constructor; the as-cast yields null for a type that
			// does not derive from PropertyHandler.
			PropertyHandler handler = Activator.CreateInstance(t) as PropertyHandler;
			// Runs the same ID assignment as Initialize, so the schema and registry entries carry
			// the same keys that GetAt reports at run time.
			handler.InitializeProperties();

			string guid = t.GUID.ToString("B");

			// Every step below repeats for each target attribute, including schema generation and
			// the IsRestricted key.
			foreach (TargetExtensionAttribute target in TargetExtensionAttribute.GetAttributes(t)) {

				// Property Handlers
				using (RegistryKey propertiesRegistryKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\PropertySystem\PropertyHandlers\" + target.fileExtension)) {
					// Saves the previous default value before overwriting it, so that
					// UnRegisterExtension can restore it.
					Win32.BackupRegistryValue(propertiesRegistryKey, string.Empty, guid);
					propertiesRegistryKey.SetValue(string.Empty, guid);
				}

				if (handler.HasUserDefinedProperties()) {
					using (Stream schemaStream = handler.GetPropertyDescriptionSchema()) {
						schemaStream.Seek(0, SeekOrigin.Begin);
						// The schema file is written next to the handler's assembly and named
						// after the type's full name.
						string schemaFile = Path.Combine(Path.GetDirectoryName(t.Assembly.Location), t.FullName + ".propdesc");

						using (FileStream fileStream = File.Create(schemaFile)) {
							byte[] buffer = new byte[1024];
							int count;
							while ((count = schemaStream.Read(buffer, 0, buffer.Length)) != 0)
								fileStream.Write(buffer, 0, count);
						}

						// A failing HRESULT becomes an exception, which stops the rest of the
						// registration.
						int error = Win32.PSRegisterPropertySchema(schemaFile);
						Marshal.ThrowExceptionForHR(error);
					}
				}

				string progid = target.ProgID;

				using (RegistryKey progidRegistryKey = Registry.ClassesRoot.CreateSubKey(progid)) {

					string properties;

					// Each layout list is written as a "prop:" string; a null or empty list leaves
					// the existing value unchanged.
					properties = ExtractCanonicalNames(handler.GetPropertiesFullDetails());
					if (properties != null) {
						Win32.BackupRegistryValue(progidRegistryKey, "FullDetails", properties);
						progidRegistryKey.SetValue("FullDetails", properties);
					}

					properties = ExtractCanonicalNames(handler.GetPropertiesPreviewDetails());
					if (properties != null) {
						Win32.BackupRegistryValue(progidRegistryKey, "PreviewDetails", properties);
						progidRegistryKey.SetValue("PreviewDetails", properties);
					}

					properties = ExtractCanonicalNames(handler.GetPropertiesPreviewTitle());
					if (properties != null) {
						Win32.BackupRegistryValue(progidRegistryKey, "PreviewTitle", properties);
						progidRegistryKey.SetValue("PreviewTitle", properties);
					}

					properties = ExtractCanonicalNames(handler.GetPropertiesTileInfo());
					if (properties != null) {
						Win32.BackupRegistryValue(progidRegistryKey, "TileInfo", properties);
						progidRegistryKey.SetValue("TileInfo", properties);
					}

					properties = ExtractCanonicalNames(handler.GetPropertiesExtendedTileInfo());
					if (properties != null) {
						Win32.BackupRegistryValue(progidRegistryKey, "ExtendedTileInfo", properties);
						progidRegistryKey.SetValue("ExtendedTileInfo", properties);
					}

					properties = ExtractCanonicalNames(handler.GetPropertiesInfoTip());
					if (properties != null) {
						Win32.BackupRegistryValue(progidRegistryKey, "InfoTip", properties);
						progidRegistryKey.SetValue("InfoTip", properties);
					}

					properties = ExtractCanonicalNames(handler.GetPropertiesQuickTip());
					if (properties != null) {
						Win32.BackupRegistryValue(progidRegistryKey, "QuickTip", properties);
						progidRegistryKey.SetValue("QuickTip", properties);
					}
				}

				// Creates a key under the handler's own CLSID and sets IsRestricted to the DWORD
				// 1.
				using (RegistryKey propertiesRegistryKey = Registry.ClassesRoot.CreateSubKey(@"PropertySystem\PropertyHandlers\" + t.GUID.ToString("B"))) {
					propertiesRegistryKey.SetValue("IsRestricted", 1);
				}

				Win32.ExtensionAddApproved(t);
			}
		}

		/// <summary>
		/// Unregisters the shell extension in the Windows Registry.
		/// </summary>
		/// <param name="t">The type of the managed shell extension class.</param>
		/// <remarks>If you are implementing a property handler extension, and you are using it with a file type, you should
		/// call this method within a COM unregister function, e.g. [System.Runtime.InteropServices.ComUnregisterFunctionAttribute]</remarks>
		[ComUnregisterFunction]
		public static void UnRegisterExtension(Type t) {

			PropertyHandler handler = Activator.CreateInstance(t) as PropertyHandler;
			handler.InitializeProperties();

			string guid = t.GUID.ToString("B");

			foreach (TargetExtensionAttribute target in TargetExtensionAttribute.GetAttributes(t)) {

				// Property Handlers
				using (RegistryKey propertiesRegistryKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\PropertySystem\PropertyHandlers\" + target.fileExtension)) {
					Win32.RestoreRegistryValue(propertiesRegistryKey, string.Empty);
				}

				// The schema file is regenerated because PSUnregisterPropertySchema takes a file
				// path; the file is deleted afterwards.
				if (handler.HasUserDefinedProperties()) {
					using (Stream schemaStream = handler.GetPropertyDescriptionSchema()) {
						schemaStream.Seek(0, SeekOrigin.Begin);
						string schemaFile = Path.Combine(Path.GetDirectoryName(t.Assembly.Location), t.FullName + ".propdesc");

						using (FileStream fileStream = File.Create(schemaFile)) {
							byte[] buffer = new byte[1024];
							int count;
							while ((count = schemaStream.Read(buffer, 0, buffer.Length)) != 0)
								fileStream.Write(buffer, 0, count);
						}

						Win32.PSUnregisterPropertySchema(schemaFile);
						File.Delete(schemaFile);
					}
				}

				string progid = target.ProgID;

				// CreateSubKey also creates the ProgID key if it is missing. All seven values are
				// restored, whether or not registration wrote them.
				using (RegistryKey progidRegistryKey = Registry.ClassesRoot.CreateSubKey(progid)) {

					Win32.RestoreRegistryValue(progidRegistryKey, "FullDetails");
					Win32.RestoreRegistryValue(progidRegistryKey, "PreviewDetails");
					Win32.RestoreRegistryValue(progidRegistryKey, "PreviewTitle");
					Win32.RestoreRegistryValue(progidRegistryKey, "TileInfo");
					Win32.RestoreRegistryValue(progidRegistryKey, "ExtendedTileInfo");
					Win32.RestoreRegistryValue(progidRegistryKey, "InfoTip");
					Win32.RestoreRegistryValue(progidRegistryKey, "QuickTip");
				}

				Win32.ExtensionRemoveApproved(t);
			}
		}

		/// <summary>
		/// Properties without a fixed PID get the handler type's GUID as their format ID and PIDs
		/// numbered from 10 in array order. For example, with the entries [free, fixed, free], the
		/// two free ones get 10 and 11. Reordering GetProperties therefore changes the keys.
		/// </summary>
		void InitializeProperties() {

			properties = GetProperties();
			int pid = 10;

			foreach (Property property in properties)
				if (!property.HasFixedPid) {
					property.formatId = GetType().GUID;
					property.propertyId = pid++;
				}
		}

		/// <summary>
		/// Set once by Initialize and never cleared.
		/// </summary>
		string targetFile;
		internal Property[] properties;

		/// <summary>
		/// Gets the name of the file whose properties are handled.
		/// </summary>
		public string TargetFile {

			get { return targetFile; }
		}

		/// <summary>
		/// Runs after TargetFile is set and before the property list is built; returning false
		/// makes Initialize return E_FAIL.
		/// </summary>
		protected virtual bool OnInitialize() {

			return true;
		}

		int IInitializeWithFile.Initialize(string filePath, uint grfMode) {

			// Any mode with the read-write bit set is refused, because this store is read-only.
			if ((grfMode & Win32.STGM_READWRITE) != 0)
				return Win32.STG_E_ACCESSDENIED;

			// A second Initialize on the same instance is rejected; this also happens after a
			// failed OnInitialize, because the path was already stored.
			if (targetFile != null)
				return Win32.HRESULT_FROM_WIN32(Win32.ERROR_ALREADY_INITIALIZED);

			this.targetFile = filePath;

			// The property list is built only once for each instance.
			if (properties == null) {

				if (!OnInitialize())
					return Win32.E_FAIL;

				InitializeProperties();
			}

			return Win32.S_OK;
		}

		/// <summary>
		/// For example, the names "A.B" and "C.D" build "prop:A.B;C.D;", and trimming the last
		/// character gives "prop:A.B;C.D".
		/// </summary>
		private static string ExtractCanonicalNames(Property[] properties) {

			if (properties == null || properties.Length == 0)
				return null;

			string results = "prop:";

			foreach (Property property in properties)
				results += property.CanonicalName + ";";

			results = results.Substring(0, results.Length - 1);

			return results;
		}

		/// <summary>
		/// Every key, including unknown ones, is reported as not writable.
		/// </summary>
		unsafe int IPropertyStoreCapabilities.IsPropertyWritable(PROPERTYKEY* propertyKey) {

			return Win32.S_FALSE;
		}
	}
}
