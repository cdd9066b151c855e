/*
 * Thumbnail frame styles; Default is 10, apart from the style numbers 0 to 3.
 */
namespace LogicNP.EZShellExtensions
{
	public enum ThumbnailAdornment
	{
		Default = 10,
		None = 0,
		DropShadow = 1,
		PhotoBorder = 2,
		VideoSprockets = 3
	}
}
