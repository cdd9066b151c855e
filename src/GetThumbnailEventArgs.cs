/*
 * Gives handler code a width fixed at construction and takes back its alpha-channel choice through
 * AlphaChannel.
 */
namespace LogicNP.EZShellExtensions
{
    public class GetThumbnailEventArgs
    {
        private int          width;
        /// <summary>
        /// Holds its type's default value until a handler assigns it.
        /// </summary>
        private ThumbnailAlphaChannel alpha;

        internal GetThumbnailEventArgs(int width)
        {
            this.width = width;
        }

        public int Width
        {
            get { return width; }
        }

        public ThumbnailAlphaChannel AlphaChannel
        {
            get { return alpha; }
            set { alpha = value; }
        }
    }
}
