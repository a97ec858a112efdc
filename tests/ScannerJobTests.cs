using AndroidStandIn;
using IxtaLia.Activities;
using IxtaLia.Activities.ProductListing;
using IxtaLia.Activities.Zbar;
using Xunit;

namespace IxtaLia.Tests
{
    /// <summary>
    /// The barcode scanner: from the toolbar (after the camera permission), the camera sees a
    /// barcode and the search runs for it; help opens from the scanner.
    /// </summary>
    public class ScannerJobTests
    {
        [Fact]
        public void AScannedBarcodeIsSearchedFor()
        {
            TestShop.StartAppToHome();
            // The first tap asks for the camera; the scanner opens from the next.
            Phone.Menu("action_barcode");
            Assert.IsType<HomeActivity>(Phone.Front);
            Phone.Menu("action_barcode");
            Assert.IsType<ScannerActivity>(Phone.Front);

            Phone.Scan("045496420277");
            Assert.IsType<ProductInfoActivity>(Phone.Front);
            Assert.Contains("The Legend of Zelda: Breath of the Wild (Switch)", Phone.Screen());

            // A barcode the shop does not know finds nothing.
            Phone.Back();
            Phone.Menu("action_barcode");
            Phone.Scan("5012345678900");
            Assert.IsType<ProductListActivity>(Phone.Front);
            Assert.Contains("5012345678900 (0)", Phone.Screen());
        }

        [Fact]
        public void HelpOpensFromTheScannerWithItsTwoTabs()
        {
            TestShop.StartAppToHome();
            Phone.Menu("action_barcode");
            Phone.Menu("action_barcode");
            Phone.Tap("scannerHelpBtn");
            Assert.IsType<BarcodeScannerHelpActivity>(Phone.Front);
            Assert.Contains("barcodeScanner_1_2x.png", Phone.Screen());
            Phone.Row("tabLayout", 1);
            Assert.Contains("page 1 of 2", Phone.Screen());
            Phone.Back();
            Assert.IsType<ScannerActivity>(Phone.Front);
        }
    }
}
