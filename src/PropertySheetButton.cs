/*
 * Property sheet buttons, numbered to match Win32 PSBTN_ values for OK through Help.
 */
namespace LogicNP.EZShellExtensions
{
	public enum PropertySheetButton
	{
		OK = 3,
		Apply = 4,
		Cancel = 5,
		Help = 6
	}
}
