/*
 * Converts between .NET images and COM IPictureDisp objects by subclassing AxHost only to reach
 * its protected static conversion helpers. The private constructor means no instance is made, and
 * icons are converted through a bitmap first.
 */
using System.Windows.Forms;
using stdole;
using System.Drawing;

namespace BrareMex.Client.OutlookAddin
{
    internal class PictureConverter : AxHost
    {
        private PictureConverter() : base(string.Empty)
        {
        }

        public static stdole.IPictureDisp ImageToPictureDisp(Image image)
        {
            return (stdole.IPictureDisp)GetIPictureDispFromPicture(image);
        }

        public static stdole.IPictureDisp IconToPictureDisp(Icon icon)
        {
            return ImageToPictureDisp(icon.ToBitmap());
        }

        public static Image PictureDispToImage(IPictureDisp picture)
        {
            return GetPictureFromIPicture(picture);
        }
    }
}
