// Stand-in for ZXing.Net's Android BarcodeWriter (the non-generic one, next to the served package's
// generic BarcodeWriter<T>): ZXing.Net encodes the text, and the picture comes out as an
// Android.Graphics.Bitmap (black modules on white).
using Android.Graphics;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing
{
    public class BarcodeWriter : BarcodeWriter<Bitmap>
    {
        public BarcodeWriter()
        {
            Renderer = new BitmapRenderer();
        }

        sealed class BitmapRenderer : IBarcodeRenderer<Bitmap>
        {
            public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content)
            {
                return Render(matrix, format, content, null);
            }

            public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
            {
                var pixels = new PixelDataRenderer().Render(matrix, format, content, options);
                var argb = new int[pixels.Width * pixels.Height];
                for (int i = 0; i < argb.Length; i++)
                {
                    // PixelData is BGRA.
                    argb[i] = pixels.Pixels[4 * i + 3] << 24 | pixels.Pixels[4 * i + 2] << 16 | pixels.Pixels[4 * i + 1] << 8 | pixels.Pixels[4 * i];
                }
                var bitmap = Bitmap.CreateBitmap(pixels.Width, pixels.Height, Bitmap.Config.Argb8888);
                bitmap.SetPixels(argb, 0, pixels.Width, 0, 0, pixels.Width, pixels.Height);
                return bitmap;
            }
        }
    }
}
