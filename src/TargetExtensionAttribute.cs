namespace LogicNP.EZShellExtensions
{
	using System;
	using Microsoft.Win32;

	/// <summary>
	/// Use this attribute to give a file extension that the extension handles.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class TargetExtensionAttribute : Attribute
	{
		internal string fileExtension;
		internal bool createProgID;

		/// <summary>
		/// Initializes a new instance of the <see cref="TargetExtensionAttribute"/> class.
		/// </summary>
		/// <param name="extension">The file extension, with its dot (e.g. ".txt").</param>
		/// <param name="createProgID">Whether a ProgID is created for the extension when it has none.</param>
		public TargetExtensionAttribute(string extension, bool createProgID)
		{
			this.fileExtension = extension;
			this.createProgID = createProgID;
		}

		// The ProgID of the file extension: the (Default) value of HKCR\<extension>; when there
		// is none and createProgID is set, "<extension>file" is written there first.
		internal string ProgID
		{
			get
			{
				RegistryKey key = createProgID ? Registry.ClassesRoot.CreateSubKey(fileExtension) : Registry.ClassesRoot.OpenSubKey(fileExtension);
				if (key == null)
					return fileExtension;

				using (key)
				{
					string progID = key.GetValue(string.Empty) as string;
					if (progID != null && progID != string.Empty)
						return progID;
					if (!createProgID)
						return fileExtension;

					progID = fileExtension.TrimStart('.') + "file";
					key.SetValue(string.Empty, progID);
					return progID;
				}
			}
		}

		internal static TargetExtensionAttribute[] GetAttributes(Type type)
		{
			return (TargetExtensionAttribute[])type.GetCustomAttributes(typeof(TargetExtensionAttribute), false);
		}
	}
}
