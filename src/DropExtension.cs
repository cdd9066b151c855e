using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Interop;
using IDropTarget = Interop.IDropTarget;

namespace LogicNP.EZShellExtensions
{
	/// <summary>
	/// Base class for shell extensions on which files are dropped.
	/// </summary>
	public class DropExtension : IDropTarget
	{
		internal DragDropEventArgs dragArgs;
		/// <summary>
		/// The effect chosen in DragEnter is repeated by every DragOver, so an extension decides
		/// once per drag.
		/// </summary>
		internal DragDropEffects dragEffect;

		/// <summary>
		/// Constructor
		/// </summary>
		public DropExtension()
		{
		}

		/// <summary>
		/// Override to accept the files dragged over the extension.
		/// </summary>
		/// <param name="e">The files dragged and the key states.</param>
		/// <returns>The effect that a drop would have.</returns>
		protected virtual DragDropEffects OnDragEnter(DragDropEventArgs e)
		{
			// None refuses the drag, so a derived class must override this to accept files.
			return DragDropEffects.None;
		}

		/// <summary>
		/// Override to receive the files dropped on the extension.
		/// </summary>
		/// <param name="e">The files dropped and the key states.</param>
		/// <returns>The effect of the drop.</returns>
		protected virtual DragDropEffects OnDrop(DragDropEventArgs e)
		{
			return DragDropEffects.None;
		}

		internal static DragDropEventArgs ArgsFromDataObject(IntPtr dataObject, KeyStates keyState)
		{
			// The file list is read from the data object through IOleDataObject.
			Interop.IOleDataObject data = (Interop.IOleDataObject)Marshal.GetObjectForIUnknown(dataObject);
			return new DragDropEventArgs(Win32.FileListFromIDataObject(data), keyState);
		}

		unsafe int IDropTarget.DragEnter(IntPtr dataObject, KeyStates keyState, Coordinate point, int* effect)
		{
			dragArgs = ArgsFromDataObject(dataObject, keyState);
			dragEffect = OnDragEnter(dragArgs);
			*effect = (int)dragEffect;
			return Win32.S_OK;
		}

		/// <summary>
		/// Key state changes during the drag do not change the effect.
		/// </summary>
		unsafe int IDropTarget.DragOver(KeyStates keyState, Coordinate point, int* effect)
		{
			*effect = (int)dragEffect;
			return Win32.S_OK;
		}

		int IDropTarget.DragLeave()
		{
			dragArgs = null;
			return Win32.S_OK;
		}

		unsafe int IDropTarget.Drop(IntPtr dataObject, KeyStates keyState, Coordinate point, int* effect)
		{
			// The files are read again from the data object given to Drop, not taken from
			// DragEnter.
			dragArgs = null;
			*effect = (int)OnDrop(ArgsFromDataObject(dataObject, keyState));
			return Win32.S_OK;
		}
	}
}
