// Stand-in for the ToBitmap extension of Magick.NET.SystemDrawing, a package the registry here
// does not serve: the image is written in the given format to a memory stream and the Bitmap is
// read back from it.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace ImageMagick
{
    public static class MagickImageExtensions
    {
        public static Bitmap ToBitmap(this IMagickImage<byte> image, ImageFormat imageFormat)
        {
            var format = (MagickFormat)Enum.Parse(typeof(MagickFormat), imageFormat.ToString(), true);
            var stream = new MemoryStream();
            image.Write(stream, format);
            stream.Position = 0;
            // GDI+ reads from the stream for as long as the bitmap lives, so it stays open.
            return new Bitmap(stream);
        }
    }
}
