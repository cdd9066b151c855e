namespace LogicNP.EZShellExtensions
{
	using System;

	/// <summary>
	/// Use this attribute to give the text under which a SendTo extension
	/// appears in the SendTo menu.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class SendToDescriptionAttribute : Attribute
	{
		internal string description;

		/// <summary>
		/// Initializes a new instance of the <see cref="SendToDescriptionAttribute"/> class.
		/// </summary>
		/// <param name="description">Text shown in the SendTo menu.</param>
		public SendToDescriptionAttribute(string description)
		{
			this.description = description;
		}

		internal static string GetSendToDescription(Type type)
		{
			object[] customAttributes = type.GetCustomAttributes(typeof(SendToDescriptionAttribute), false);
			if (customAttributes.Length == 0)
				return null;
			return ((SendToDescriptionAttribute)customAttributes[0]).description;
		}
	}
}
