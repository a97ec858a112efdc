// Stand-in for android.graphics.Bitmap and BitmapFactory: a picture held as ARGB pixels in memory
// (a barcode made elsewhere, a decoded resource).
using Android.Content.Res;

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object
    {
        public enum Config
        {
            Argb8888 = 5
        }

        readonly int[] pixels;

        Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
            pixels = new int[width * height];
        }

        public int Width { get; }

        public int Height { get; }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            return new Bitmap(width, height);
        }

        public static Bitmap CreateBitmap(Bitmap source)
        {
            var copy = new Bitmap(source.Width, source.Height);
            source.pixels.CopyTo(copy.pixels, 0);
            return copy;
        }

        public int GetPixel(int x, int y)
        {
            // Coordinates are not checked against the size here, so an x past the width reads the
            // next row; Android throws for a pixel outside the bitmap.
            return pixels[y * Width + x];
        }

        public void SetPixels(int[] source, int offset, int stride, int x, int y, int width, int height)
        {
            for (int row = 0; row < height; row++)
            {
                System.Array.Copy(source, offset + row * stride, pixels, (y + row) * Width + x, width);
            }
        }
    }

    public static class BitmapFactory
    {
        // Drawables are blank placeholders: a 1x1 transparent picture.
        public static Bitmap DecodeResource(Resources res, int id)
        {
            return Bitmap.CreateBitmap(1, 1, Bitmap.Config.Argb8888);
        }
    }
}
