namespace LogicNP.EZShellExtensions
{
	using System;

	/// <summary>
	/// Arguments for the GetIcons() event.
	/// </summary>
	public class GetIconsEventArgs
	{
		/// <summary>
		/// Both handles default to IntPtr.Zero and keep that value unless an event handler assigns
		/// them.
		/// </summary>
		private IntPtr hsmallIcon;
		private IntPtr hlargeIcon;
		private int smallIconSize;
		private int largeIconSize;

		/// <summary>
		/// Icon sizes are fixed at construction and exposed read-only; handlers supply only the
		/// handles.
		/// </summary>
		internal GetIconsEventArgs(int smallIconSize, int largeIconSize)
		{
			this.smallIconSize = smallIconSize;
			this.largeIconSize = largeIconSize;
		}

		/// <summary>
		/// The size of the small icon, in pixels.
		/// </summary>
		public int SmallIconSize
		{
			get
			{
				return this.smallIconSize;
			}
		}

		/// <summary>
		/// The size of the large icon, in pixels
		/// </summary>
		public int LargeIconSize
		{
			get
			{
				return this.largeIconSize;
			}
		}

		/// <summary>
		/// The handle of the small icon for this file
		/// </summary>
		public IntPtr HSmallIcon
		{
			get
			{
				return this.hsmallIcon;
			}
			set
			{
				this.hsmallIcon = value;
			}
		}

		/// <summary>
		/// The handle of the large icon for this file
		/// </summary>
		public IntPtr HLargeIcon
		{
			get
			{
				return this.hlargeIcon;
			}
			set
			{
				this.hlargeIcon = value;
			}
		}
	}
}
