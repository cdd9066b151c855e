/*
 * Operation kinds matching Win32 FO_ codes; values are not bits, Delete equals Move|Copy.
 */
namespace LogicNP.EZShellExtensions
{
	public enum ShellOperations
	{
		Move = 0x0001,
		Copy = 0x0002,
		Delete = 0x0003,
		Rename = 0x0004
	}
}
