namespace LogicNP.EZShellExtensions
{
	/// <summary>
	/// Pre defined event handlers.
	/// </summary>
	public class PreDefinedEventHandlers
	{
		/// <summary>
		/// Generic volume arrival
		/// </summary>
		public const string GenericVolumeArrival = "GenericVolumeArrival";
		/// <summary>
		/// Handle CD burning on arrival
		/// </summary>
		public const string HandleCDBurningOnArrival = "HandleCDBurningOnArrival";
		/// <summary>
		/// Mixed content on arrival
		/// </summary>
		public const string MixedContentOnArrival = "MixedContentOnArrival";
		/// <summary>
		/// Play CD audio on arrival
		/// </summary>
		public const string PlayCDAudioOnArrival = "PlayCDAudioOnArrival";
		/// <summary>
		/// Play DVD movie on arrival
		/// </summary>
		public const string PlayDVDMovieOnArrival = "PlayDVDMovieOnArrival";
		/// <summary>
		/// Play music files on arrival
		/// </summary>
		public const string PlayMusicFilesOnArrival = "PlayMusicFilesOnArrival";
		/// <summary>
		/// Play video files on arrival
		/// </summary>
		public const string PlayVideoFilesOnArrival = "PlayVideoFilesOnArrival";
		/// <summary>
		/// Show pictures on arrival
		/// </summary>
		public const string ShowPicturesOnArrival = "ShowPicturesOnArrival";
		/// <summary>
		/// Video camera arrival
		/// </summary>
		public const string VideoCameraArrival = "VideoCameraArrival";
		/// <summary>
		/// Play SuperVideo CD movie on arrival
		/// </summary>
		public const string PlaySuperVideoCDMovieOnArrival = "PlaySuperVideoCDMovieOnArrival";
		/// <summary>
		/// Play Video CD movie on arrival
		/// </summary>
		public const string PlayVideoCDMovieOnArrival = "PlayVideoCDMovieOnArrival";
	}
}
