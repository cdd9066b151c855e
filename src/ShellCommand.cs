/*
 * Shell verbs numbered implicitly from 0 (Open) to 11 (Default); reordering changes values.
 */
namespace LogicNP.EZShellExtensions
{
	public enum ShellCommand
	{
		Open,
		Explore,
		Properties,
		Cut,
		Copy,
		Paste,
		Delete,
		Link,
		Find,
		Print,
		Rename,
		Default
	}
}
