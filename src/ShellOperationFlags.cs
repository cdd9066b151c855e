/*
 * File operation options matching Win32 FOF_ bits, for example NoConfirmation with AllowUndo gives
 * 0x50.
 */
namespace LogicNP.EZShellExtensions
{
	public enum ShellOperationFlags
	{
		NoProgressDisplay = 0x4,
		RenameOnCollision = 0x8,
		NoConfirmation = 0x10,
		AllowUndo = 0x40,
		FilesOnly = 0x80,
		SimpleProgress = 0x100,
		NoNewDirectoryConfirmation = 0x200,
		NoErrorUI = 0x400,
		NoCopySecurityAttributes = 0x800,
		NoRecurseSubDirectories = 0x1000,
		WantDeleteConfirmation = 0x4000
	}
}
