/*
 * Drives a copy hook through both its Unicode and Ansi shell callbacks. The tests check that raw
 * operation codes, flags and attributes reach OnShellOperation, and that its result comes back as
 * a dialog answer. The Ansi path first shows a blocking message box, which a timer finds and
 * closes.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Interop;
using Xunit;

namespace LogicNP.EZShellExtensions.Tests
{
	public class KeepCopyHook : CopyHookExtension
	{
		internal ShellOperationEventArgs last;

		/// <summary>
		/// Stores each event so the test can inspect it, and refuses only deletes of files ending
		/// in .keep.
		/// </summary>
		protected override ShellOperationResult OnShellOperation(ShellOperationEventArgs e)
		{
			last = e;
			if (e.Operation == ShellOperations.Delete && e.SourceFile.EndsWith(".keep"))
				return ShellOperationResult.DisallowCurrent;
			return ShellOperationResult.AllowAll;
		}
	}

	public class CopyHookTests
	{
		[Fact]
		public void UnicodeCallbackAnswersFromOnShellOperation()
		{
			KeepCopyHook hook = new KeepCopyHook();
			ICopyHookW shell = hook;

			// Operation 3 with flag 0x40 arrives as Delete with AllowUndo, and DisallowCurrent
			// comes back as 7, the IDNO answer.
			Assert.Equal(7, shell.CopyCallback(IntPtr.Zero, 3, 0x40, "/tmp/x.keep", (int)FileAttributes.ReadOnly, null, 0));
			Assert.Equal(ShellOperations.Delete, hook.last.Operation);
			Assert.Equal(ShellOperationFlags.AllowUndo, hook.last.Flags);
			Assert.Equal("/tmp/x.keep", hook.last.SourceFile);
			Assert.Equal(FileAttributes.ReadOnly, hook.last.SourceFileAttributes);

			// Operation 2 with flag 0x10 arrives as Copy with NoConfirmation, and AllowAll comes
			// back as 6, the IDYES answer.
			Assert.Equal(6, shell.CopyCallback(IntPtr.Zero, 2, 0x10, "/tmp/a", 0, "/tmp/b", (int)FileAttributes.Directory));
			Assert.Equal(ShellOperations.Copy, hook.last.Operation);
			Assert.Equal(ShellOperationFlags.NoConfirmation, hook.last.Flags);
			Assert.Equal("/tmp/b", hook.last.DestinationFile);
			Assert.Equal(FileAttributes.Directory, hook.last.DestinationFileAttributes);
		}

		[Fact]
		public void AnsiCallbackShowsTheNagThenAnswers()
		{
			ICopyHookA shell = new KeepCopyHook();
			string shown = null;
			// The timer must start before the call, because CopyCallback blocks until the message
			// box closes. Each tick closes the first open form and stops the timer.
			Timer timer = new Timer { Interval = 200 };
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					// Mono's message box keeps its text in this field
					shown = (string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
					form.Close();
					timer.Stop();
					break;
				}
			};
			timer.Start();

			Assert.Equal(7, shell.CopyCallback(IntPtr.Zero, 3, 0, "/tmp/x.keep", 0, null, 0));
			Assert.Equal(EZSE_Resources.MSG_NAG, shown);
		}
	}
}
