/*
 * Bundles a width, height and color depth, all fixed at construction, with a ThumbnailSettings
 * object that handler code may read or replace.
 */
namespace LogicNP.EZShellExtensions
{
	public class ThumbnailEventArgs
	{
		private int  width;
		private int  height;
		private int  colorDepth;
		private ThumbnailSettings thumbnailSettings;

		internal ThumbnailEventArgs(int width, int height, int colorDepth, ThumbnailSettings thumbnailSettings)
		{
			this.width = width;
			this.height = height;
			this.colorDepth = colorDepth;
			this.thumbnailSettings = thumbnailSettings;
		}

		public int Width
		{
			get { return width; }
		}

		public int Height
		{
			get { return height; }
		}

		public int ColorDepth
		{
			get { return colorDepth; }
		}

		public ThumbnailSettings ThumbnailSettings
		{
			get { return thumbnailSettings; }
			// Assigning here swaps only the reference this instance holds, while width, height and
			// color depth stay read-only.
			set { thumbnailSettings = value; }
		}
	}
}
