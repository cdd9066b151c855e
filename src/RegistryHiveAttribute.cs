namespace LogicNP.EZShellExtensions
{
	using System;
	using Microsoft.Win32;

	/// <summary>
	/// Use this attribute to choose the registry hive in which the extension is
	/// approved. Without it, HKEY_LOCAL_MACHINE is used.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class RegistryHiveAttribute : Attribute
	{
		internal RegistryHive hive;

		/// <summary>
		/// Initializes a new instance of the <see cref="RegistryHiveAttribute"/> class.
		/// </summary>
		/// <param name="hive">The registry hive.</param>
		public RegistryHiveAttribute(RegistryHive hive)
		{
			this.hive = hive;
		}

		internal static RegistryKey RegistryKeyFromType(Type type)
		{
			object[] customAttributes = type.GetCustomAttributes(typeof(RegistryHiveAttribute), false);
			if (customAttributes.Length != 0 && ((RegistryHiveAttribute)customAttributes[0]).hive == RegistryHive.CurrentUser)
				return Registry.CurrentUser;
			return Registry.LocalMachine;
		}
	}
}
