/*
 * Whether a thumbnail has alpha; zero means Unknown, so default values report Unknown.
 */
namespace LogicNP.EZShellExtensions
{
	public enum ThumbnailAlphaChannel
	{
		Unknown = 0,
		Absent = 1,
		Present = 2
	}
}
