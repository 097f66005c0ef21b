// Stand-in for OpenCvSharp.Extensions.BitmapConverter: converts a Mat's pixels to a
// System.Drawing.Bitmap by way of a BMP image that OpenCV encodes.
using System.Drawing;
using System.IO;

namespace OpenCvSharp.Extensions
{
    public static class BitmapConverter
    {
        /// <summary>
        /// The Bitmap is copied out of the stream, because GDI+ needs a stream it was loaded from
        /// for as long as the Bitmap lives.
        /// </summary>
        public static Bitmap ToBitmap(Mat src)
        {
            using (var stream = new MemoryStream(src.ToBytes(".bmp")))
            using (var decoded = new Bitmap(stream))
                return new Bitmap(decoded);
        }
    }
}
