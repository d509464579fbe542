using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GalbeLix.DNC.UI
{
    public static class ImageUtilities
    {
        /// <summary>
        /// Loads an image built as a WPF resource of the named assembly, e.g. "Resources/info.png".
        /// </summary>
        public static ImageSource GetImageSourceFromResource(string assemblyName, string path)
        {
            return new BitmapImage(new Uri("pack://application:,,,/" + assemblyName + ";component/" + path));
        }
    }
}
