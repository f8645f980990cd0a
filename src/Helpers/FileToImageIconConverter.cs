using System.Drawing;
using System.Windows.Media;

namespace MelsaFen.Win.Helpers
{
    /// <summary>
    /// Gives the icon that Windows associates with a file, as a WPF image.
    /// </summary>
    public class FileToImageIconConverter
    {
        private readonly string _filePath;

        public FileToImageIconConverter(string filePath)
        {
            _filePath = filePath;
        }

        /// <summary>
        /// The file's associated icon, turned into a bitmap source through VpnHelper.loadBitmap.
        /// </summary>
        public ImageSource Icon
        {
            get
            {
                using (Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(_filePath))
                using (Bitmap bitmap = icon.ToBitmap())
                {
                    return VpnHelper.loadBitmap(bitmap);
                }
            }
        }
    }
}
