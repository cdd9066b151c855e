/*
 * Window show states matching Win32 SW_ values, used as ShellExecuteInfo's show mode for launched
 * programs.
 */
namespace LogicNP.EZShellExtensions
{
	public enum ShowWindowStyle
	{
		Hidden = 0,
		Normal = 1,
		ShowMinimized = 2,
		ShowMaximized = 3,
		ShowNoActivate = 4,
		Show = 5,
		Minimize = 6,
		ShowMinimizedNoActivate = 7,
		Restore = 9,
		ShowDefault = 10,
		ForceMinimize = 11
	}
}
