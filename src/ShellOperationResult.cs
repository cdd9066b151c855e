/*
 * Copy-hook answers, equal to the Win32 dialog codes yes, no and cancel.
 */
namespace LogicNP.EZShellExtensions
{
	public enum ShellOperationResult
	{
		AllowAll = 6,
		DisallowCurrent = 7,
		CancelAll = 2
	}
}
