/*
 * Thumbnail extraction request bits matching Win32 IEIFLAG_ values, combined with bitwise OR.
 */
namespace LogicNP.EZShellExtensions
{
	public enum ThumbnailSettings
	{
		UseAspectRatio = 0x00000004,
		Offline = 0x00000008,
		UseSize = 0x00000040,
		HighQuality = 0x00000200,
		Refresh = 0x00000400
	}
}
