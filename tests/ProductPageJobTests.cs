using System;
using System.Collections.Generic;
using AndroidStandIn;
using IxtaLia.Activities;
using IxtaLia.Activities.Checkout;
using IxtaLia.ProductListing;
using RalriLin;
using RalriLin.RepositoriesV1;
using Xunit;

namespace IxtaLia.Tests
{
    /// <summary>
    /// The product page (from the list, a suggestion, a notification) and the stock locator it
    /// opens: the stores with the box, those near the phone, and a box reserved for collection
    /// (guest or member) up to the thank-you page.
    /// </summary>
    public class ProductPageJobTests
    {
        [Fact]
        public void TheProductPageShowsTheBoxAndItsStockInStores()
        {
            TestShop.StartAppToHome();
            ProductListJobTests.SearchFor("smartphones");
            Phone.Row("SearchRecyclerView", 3);
            Assert.IsType<ProductInfoActivity>(Phone.Front);
            Assert.Contains("Buy for £239.00", Phone.Screen());

            Phone.Tap("checkStockBtn");
            Assert.IsType<ProductStockActivity>(Phone.Front);
            string stock = Phone.Screen();
            Assert.Contains("\"London - Hammersmith\"", stock);
            Assert.Contains("\"Manchester - Market Street\"", stock);

            // Near the phone in London, only the store holding the Pixel is left.
            Phone.Location(51.50, -0.15);
            Phone.Tap("myLocationImage");
            string near = Phone.Screen();
            Assert.Contains("\"London - Hammersmith\"", near);
            Assert.DoesNotContain("Tottenham Court Road", near);
            Phone.Row("storesDataListView", 0, "pLayoutMain");
            Assert.IsType<StoreDetailsActivity>(Phone.Front);
        }

        [Fact]
        public void ABoxNamedOnlyByIdGetsItsDetails()
        {
            TestShop.StartAppToHome();
            Phone.Push(new Dictionary<string, string> { ["notification_group"] = "product_detail", ["box_id"] = "SCANEOS2000D", ["title"] = "Deal", ["message"] = "A camera" });
            Phone.Notification(2000);
            Assert.IsType<ProductInfoActivity>(Phone.Front);
            string page = Phone.Screen();
            Assert.Contains("Canon EOS 2000D + 18-55mm Lens", page);
            Assert.Contains("Buy for £189.00", page);

            // Back from a notification's page goes to a fresh home screen.
            Phone.Back();
            Assert.IsType<HomeActivity>(Phone.Front);
        }

        // The region becomes Spain, where single boxes are reserved for collection.
        static void MoveToSpain()
        {
            Phone.Menu("home");
            Phone.Tap("\"Settings\"");
            Phone.Tap("txtvwSelectCountry");
            Phone.Row("countryListView", 9);
        }

        static void OpenStockOf(string text)
        {
            Phone.Menu("action_search");
            Phone.Type("SearchText", text);
            Phone.Key("SearchText", "enter");
            Phone.Tap("checkStockBtn");
        }

        [Fact]
        public void AStoreListedNearATypedPlaceOpensFromItsRow()
        {
            TestShop.StartAppToHome();
            OpenStockOf("Galaxy S21");
            Assert.IsType<ProductStockActivity>(Phone.Front);

            // The tapped row of the place's results opens that store, not a store of the first list.
            Phone.Type("searchEditView", "Salford");
            Phone.Key("searchEditView", "enter");
            Phone.Row("storesDataListView", 0);
            Assert.IsType<StoreDetailsActivity>(Phone.Front);
            Assert.Contains("tv_subTitle TextView \"Manchester - Market Street\"", Phone.Screen());
        }

        [Fact]
        public void AGuestReservesABoxForCollection()
        {
            TestShop.StartAppToHome();
            MoveToSpain();
            OpenStockOf("Tab A8");
            Assert.Contains("\"Madrid - Gran Via\"", Phone.Screen());
            Phone.Row("storesDataListView", 0, "btnClicknReserve");

            // A phone number shorter than ten digits is refused.
            Phone.Type("edContactNo", "12345");
            Phone.Tap("btnSubmit");
            Assert.Contains(Phone.Front.GetString(Resource.String.contactTypeError), Phone.Screen());
            Assert.IsType<ProductStockActivity>(Phone.Front);

            Phone.Type("edContactNo", "0612345678");
            Phone.Type("edEmailId", "eve@mail.example");
            Phone.Tap("btnSubmit");
            Assert.IsType<ClicknCollectBetaThankyouActivity>(Phone.Front);
            Assert.Contains("Madrid - Gran Via", Phone.Screen());
        }

        [Fact]
        public void AMemberReservesWithTheirDetails()
        {
            string email = "reserve-" + Guid.NewGuid().ToString("N") + "@mail.example";
            TestShop.StartAppToHome();
            UserRepository.RegisterNewUser(new Member { Email = email, FirstName = "Res", ContactNumber = "0698765432", AcceptAgreement = 1 }, "secret9").GetAwaiter().GetResult();
            MoveToSpain();
            Phone.Menu("action_user");
            Phone.Type("text_email_id", email);
            Phone.Type("text_password", "secret9");
            Phone.Tap("sign_in_button");
            Phone.Back();

            OpenStockOf("Tab A8");
            Phone.Row("storesDataListView", 0, "btnClicknReserve");
            string dialog = Phone.Screen();
            Assert.Contains("txtEmailText TextView \"" + email + "\"", dialog);
            Assert.Contains("edContactNo EditText \"0698765432\"", dialog);
            Phone.Tap("btnSubmit");
            Assert.IsType<ClicknCollectBetaThankyouActivity>(Phone.Front);
        }
    }
}
