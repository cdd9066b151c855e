/*
 * Defines five single-bit integer constants that can be combined with bitwise OR without
 * overlapping.
 */
namespace Interop
{
	internal class ShellFlags2
	{
		public const int FlagOne = 1;
		public const int FlagTwo = 2;
		public const int FlagFour = 4;
		public const int FlagEight = 8;
		public const int FlagSixteen = 16;
	}
}
