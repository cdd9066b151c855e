namespace LogicNP.EZShellExtensions
{
	/// <summary>
	/// Arguments for the drag and drop events of a drop extension.
	/// </summary>
	public class DragDropEventArgs
	{
		private string[] files;
		private KeyStates keyStates;

		/// <summary>
		/// The array is stored as given, not copied, so later changes to it show through Files.
		/// </summary>
		internal DragDropEventArgs(string[] files, KeyStates keyStates)
		{
			this.files = files;
			this.keyStates = keyStates;
		}

		/// <summary>
		/// The files being dragged.
		/// </summary>
		public string[] Files
		{
			get { return files; }
		}

		/// <summary>
		/// The state of the keyboard keys and mouse buttons.
		/// </summary>
		public KeyStates KeyStates
		{
			get { return keyStates; }
		}
	}
}
