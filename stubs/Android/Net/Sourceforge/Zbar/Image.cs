// Stand-in for the Java class net.sourceforge.zbar.Image of the ZBar library: a picture's size, pixel
// format name and bytes, as the binding (ZBar) hands them over through the stand-in's JNI.
using Android.Runtime;

namespace Net.Sourceforge.Zbar
{
    public class Image
    {
        [Register("<init>", "(IILjava/lang/String;)V", "")]
        public Image(int width, int height, string format)
        {
            Width = width;
            Height = height;
            Format = format;
        }

        internal int Width { get; }

        internal int Height { get; }

        internal string Format { get; }

        internal byte[] Data { get; private set; }

        [Register("setData", "([B)V", "")]
        public void SetData(byte[] data)
        {
            Data = data;
        }
    }
}
