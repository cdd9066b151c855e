namespace LogicNP.EZShellExtensions
{
	using System;

	/// <summary>
	/// Use this attribute to give the name of the registry key under which the
	/// extension is registered. Without it, the full name of the class is used.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class RegistryKeyNameAttribute : Attribute
	{
		internal string keyName;

		/// <summary>
		/// Initializes a new instance of the <see cref="RegistryKeyNameAttribute"/> class.
		/// </summary>
		/// <param name="keyName">Name of the registry key.</param>
		public RegistryKeyNameAttribute(string keyName)
		{
			this.keyName = keyName;
		}

		internal static string GetRegistryKeyName(Type type)
		{
			object[] customAttributes = type.GetCustomAttributes(typeof(RegistryKeyNameAttribute), false);
			if (customAttributes.Length == 0)
				return type.FullName;
			return ((RegistryKeyNameAttribute)customAttributes[0]).keyName;
		}
	}
}
