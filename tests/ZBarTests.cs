using System.Linq;
using Xunit;
using ZBar;
using ZXing;
using ZXing.Common;

namespace IxtaLia.Tests
{
    /// <summary>
    /// The barcode binding's library call, as the scanner screen makes it with a camera frame: the
    /// scanner finds the barcodes of the symbologies that are enabled.
    /// </summary>
    public class ZBarTests
    {
        [Fact]
        public void ScannerReadsTheEnabledBarcodesOfAPicture()
        {
            var scanner = new ImageScanner();

            Image ean = Picture(BarcodeFormat.EAN_13, "5012345678900");
            Assert.Equal(1, scanner.ScanImage(ean));
            Symbol symbol = Assert.Single(scanner.Results);
            Assert.Equal("5012345678900", symbol.Data);
            Assert.Equal(SymbolType.Ean13, symbol.Type);

            Image qr = Picture(BarcodeFormat.QR_CODE, "SBOX123");
            Assert.Equal(1, scanner.ScanImage(qr));
            Assert.Equal("SBOX123", scanner.Results.Single().Data);

            // A symbology that was disabled is no longer found, the others still are.
            scanner.DisableSymbols(SymbolType.Qrcode);
            Assert.Equal(0, scanner.ScanImage(qr));
            Assert.Empty(scanner.Results);
            Assert.Equal(1, scanner.ScanImage(ean));

            // A picture without a barcode gives no result.
            Image blank = new Image(200, 200, "Y800");
            blank.SetData(Enumerable.Repeat((byte) 255, 200 * 200).ToArray());
            Assert.Equal(0, scanner.ScanImage(blank));
            Assert.Empty(scanner.Results);
        }

        /// <summary>
        /// A greyscale ("Y800", one byte a pixel) picture of the barcode, as a camera frame gives it.
        /// </summary>
        static Image Picture(BarcodeFormat format, string text)
        {
            var writer = new BarcodeWriterPixelData {
                Format = format,
                Options = new EncodingOptions { Width = 300, Height = 200, Margin = 10 }
            };
            var pixels = writer.Write(text);
            // The writer gives 4 bytes (BGRA) a pixel; black or white, so any colour byte is the grey.
            byte[] grey = new byte[pixels.Width * pixels.Height];
            for (int i = 0; i < grey.Length; i++)
                grey[i] = pixels.Pixels[i * 4];
            var image = new Image(pixels.Width, pixels.Height, "Y800");
            image.SetData(grey);
            return image;
        }
    }
}
