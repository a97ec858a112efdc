// Stand-in for android.net.Uri: an address handed between the app and the phone (a web page, a
// store listing, a settings page, a file of the phone). It keeps the text it was made from.
using System;

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString)
        {
            if (uriString == null)
            {
                throw new NullReferenceException("uriString");
            }
            return new Uri(uriString);
        }

        // A file of the phone as a file: address.
        public static Uri FromFile(Java.IO.File file)
        {
            if (file == null)
            {
                throw new NullReferenceException("file");
            }
            return new Uri(new System.Uri(file.AbsolutePath).AbsoluteUri);
        }

        public override string ToString()
        {
            return text;
        }
    }
}
