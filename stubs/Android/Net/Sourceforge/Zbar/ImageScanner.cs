// Stand-in for the Java classes net.sourceforge.zbar.ImageScanner and Config of the ZBar library, as
// the binding (ZBar) calls them through the stand-in's JNI. ZXing.Net reads the barcodes in the
// image's grey pixels (the Y800 plane, which is also the first plane of a camera's NV21 frame), for the
// symbologies that are enabled only.
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;
using ZXing;

namespace Net.Sourceforge.Zbar
{
    public static class Config
    {
        public const int Enable = 0;
    }

    public class ImageScanner
    {
        // The ZXing format that reads each ZBar symbology. An ISBN is an EAN-13 that starts with 978 or 979.
        static readonly Dictionary<int, BarcodeFormat> formats = new Dictionary<int, BarcodeFormat>
        {
            { Symbol.Ean8, BarcodeFormat.EAN_8 },
            { Symbol.Upce, BarcodeFormat.UPC_E },
            { Symbol.Isbn10, BarcodeFormat.EAN_13 },
            { Symbol.Upca, BarcodeFormat.UPC_A },
            { Symbol.Ean13, BarcodeFormat.EAN_13 },
            { Symbol.Isbn13, BarcodeFormat.EAN_13 },
            { Symbol.I25, BarcodeFormat.ITF },
            { Symbol.Databar, BarcodeFormat.RSS_14 },
            { Symbol.Code39, BarcodeFormat.CODE_39 },
            { Symbol.Qrcode, BarcodeFormat.QR_CODE },
            { Symbol.Code128, BarcodeFormat.CODE_128 },
        };

        // Every symbology starts enabled but the ISBNs: until they are enabled, an ISBN is read as the
        // EAN-13 it is, as ZBar does.
        readonly HashSet<int> enabled = new HashSet<int>(formats.Keys.Where(type => type != Symbol.Isbn10 && type != Symbol.Isbn13));
        SymbolSet results = new SymbolSet();

        [Register("<init>", "()V", "")]
        public ImageScanner()
        {
        }

        /// <summary>
        /// Switches a symbology on (value 1) or off (0); symbology 0 (None) stands for all of them. Of
        /// ZBar's settings only Enable has an effect here.
        /// </summary>
        [Register("setConfig", "(III)V", "")]
        public void SetConfig(int symbology, int config, int value)
        {
            if (config != Config.Enable)
                return;
            foreach (int type in formats.Keys.Where(type => symbology == Symbol.None || type == symbology))
            {
                if (value != 0)
                    enabled.Add(type);
                else
                    enabled.Remove(type);
            }
        }

        /// <summary>
        /// Reads the image and keeps what it found as the results; gives the number of symbols found.
        /// </summary>
        [Register("scanImage", "(Lnet/sourceforge/zbar/Image;)I", "")]
        public int ScanImage(Image image)
        {
            results = new SymbolSet();
            List<BarcodeFormat> possible = enabled.Select(type => formats[type]).Distinct().ToList();
            // ZXing would read every format when it is given none.
            if (possible.Count == 0)
                return 0;
            var reader = new BarcodeReaderGeneric();
            reader.Options.PossibleFormats = possible;
            reader.Options.TryHarder = true;
            Result[] found = reader.DecodeMultiple(new PlanarYUVLuminanceSource(image.Data, image.Width, image.Height, 0, 0, image.Width, image.Height, false));
            foreach (Result result in found ?? new Result[0])
            {
                Symbol symbol = SymbolOf(result);
                if (symbol != null)
                    results.Add(symbol);
            }
            return results.Count;
        }

        Symbol SymbolOf(Result result)
        {
            string text = result.Text;
            if (result.BarcodeFormat == BarcodeFormat.EAN_13)
            {
                bool isbn = text.StartsWith("978") || text.StartsWith("979");
                if (isbn && enabled.Contains(Symbol.Isbn13))
                    return new Symbol(Symbol.Isbn13, text);
                if (isbn && text.StartsWith("978") && enabled.Contains(Symbol.Isbn10))
                    return new Symbol(Symbol.Isbn10, Isbn10(text));
                return enabled.Contains(Symbol.Ean13) ? new Symbol(Symbol.Ean13, text) : null;
            }
            foreach (int type in enabled)
                if (formats[type] == result.BarcodeFormat)
                    return new Symbol(type, text);
            return null;
        }

        /// <summary>
        /// The ten-digit ISBN of a 978 EAN-13: its nine digits after 978 and their mod-11 check digit.
        /// </summary>
        static string Isbn10(string ean13)
        {
            string digits = ean13.Substring(3, 9);
            int sum = 0;
            for (int i = 0; i < 9; i++)
                sum += (digits[i] - '0') * (10 - i);
            int check = (11 - sum % 11) % 11;
            return digits + (check == 10 ? "X" : check.ToString());
        }

        [Register("getResults", "()Lnet/sourceforge/zbar/SymbolSet;", "")]
        public SymbolSet GetResults()
        {
            return results;
        }
    }
}
