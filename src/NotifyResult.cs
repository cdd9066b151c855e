/*
 * Results a property page returns from notifications, matching Win32 PSNRET_ values.
 */
namespace LogicNP.EZShellExtensions
{
	public enum NotifyResult
	{
		NoError = 0,
		Invalid = 1,
		InvalidNoChangePage = 2,
	}
}
