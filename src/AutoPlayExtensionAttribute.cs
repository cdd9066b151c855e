namespace LogicNP.EZShellExtensions
{
	using System;

	/// <summary>
	/// Use this attribute to expose a class as an extension for the AutoPlay
	/// dialog box.
	/// </summary>
	public class AutoPlayExtensionAttribute : Attribute
	{
		internal string action;
		internal string provider;
		internal string eventHandler;
		internal string defaultIcon;

		/// <summary>
		/// Initializes a new instance of the <see cref="AutoPlayExtensionAttribute"/> class.
		/// </summary>
		/// <param name="action">Action.</param>
		/// <param name="provider">Provider.</param>
		/// <param name="eventHandler">Event handler.  If passing a custom event handler, it needs to be a COM visible class</param>
		/// <param name="defaultIcon">Default icon file. (format: iconfile.ext,index)</param>
		public AutoPlayExtensionAttribute(string action, string provider, string eventHandler, string defaultIcon)
		{
			this.action = action;
			this.provider = provider;
			this.eventHandler = eventHandler;
			this.defaultIcon = defaultIcon;
		}

		internal static AutoPlayExtensionAttribute[] GetAutoPlayAttributes(Type type)
		{
			// Only attributes declared directly on this type are returned, because inherit is
			// false. The cast holds since this overload yields an array of the requested attribute
			// type, empty rather than null when none apply.
			return (AutoPlayExtensionAttribute[])type.GetCustomAttributes(typeof(AutoPlayExtensionAttribute), false);
		}
	}
}
