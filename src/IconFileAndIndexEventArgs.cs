namespace LogicNP.EZShellExtensions
{
	/// <summary>
	/// Arguments for the extracting icons asynchronously.  Set IconFile to the icon file and
	/// IconIndex to the corresponding index.  For example: "c:\system32\shell32.dll" and
	/// 2 for the favorites icon.
	/// </summary>
	public class IconFileAndIndexEventArgs
	{
		/// <summary>
		/// Starts as an empty string, so reading it before assignment never returns null. The
		/// setter does no check, so null can still be stored.
		/// </summary>
		private string iconFile = string.Empty;
		private int iconIndex;

		/// <summary>
		/// Initializes a new instance of the <see cref="IconFileAndIndexEventArgs"/> class.
		/// </summary>
		public IconFileAndIndexEventArgs()
		{
		}

		/// <summary>
		/// Icon file containing the icon to draw.
		/// </summary>
		public string IconFile
		{
			get
			{
				return this.iconFile;
			}
			set
			{
				this.iconFile = value;
			}
		}

		/// <summary>
		/// Icon index of the icon to draw within the icon file.
		/// </summary>
		public int IconIndex
		{
			get
			{
				return this.iconIndex;
			}
			set
			{
				this.iconIndex = value;
			}
		}

	}
}
