using System;
using System.Linq;
using AndroidStandIn;
using GarvaNo;
using IxtaLia.Activities;
using IxtaLia.Activities.MyAccount;
using IxtaLia.Helpers;
using RalriLin.Entities;
using RalriLin.EntitiesV1;
using RalriLin.RepositoriesV1;
using Xunit;

namespace IxtaLia.Tests
{
    /// <summary>
    /// The baskets: a box bought (delivered or collected, quantities within the settings'
    /// limits, the delivery charge under the threshold), a box sold (cash or voucher values,
    /// the minimum amount), and saved for later; as a guest on the phone and as a member on the
    /// server.
    /// </summary>
    public class BasketJobTests
    {
        [Fact]
        public void AGuestsBuyBasketListsItsBoxesWithTotalsAndAsksToSignInAtCheckout()
        {
            try
            {
                TestShop.StartAppToHome();
                Shopper.Add("switch", "Super Mario Odyssey (Switch)", buy: true);
                Shopper.Add("galaxy", "Samsung Galaxy Tab A8 32GB Grey, WiFi", buy: true);
                Shopper.OpenBasket(Shopper.BuyTab);
                string basket = Phone.Screen();
                Assert.Contains("Buy (2)", basket);
                Assert.Contains("\"Super Mario Odyssey (Switch)\"", basket);
                Assert.Contains("txtViewGrandTotal TextView \"£126.00\"", basket);

                Phone.Tap("btnCheckoutNow");
                Assert.IsType<UserSignInSignUpActivity>(Phone.Front);
            }
            finally
            {
                Shopper.Leave();
            }
        }

        [Fact]
        public void TheBuyBasketKeepsQuantitiesInTheLimitsAndChargesDeliveryUnderTheThreshold()
        {
            try
            {
                TestShop.StartAppToHome();
                Shopper.Add("switch", "Super Mario Odyssey (Switch)", buy: true);
                Shopper.OpenBasket(Shopper.BuyTab);
                Assert.Contains("txtViewShipping TextView \"£3.99\"", Phone.Screen());

                // Two copies pass the £50 threshold: delivery is free.
                Phone.Row("weSellRecyclerView", 1, "tvAddQuantity");
                Assert.Contains("BoxQuantity EditText \"2\"", Phone.Screen());
                Assert.Contains("txtViewShipping TextView \"£0.00\"", Phone.Screen());
                Assert.Contains("txtViewGrandTotal TextView \"£54.00\"", Phone.Screen());

                // Nine is over the settings' five a box: refused, the quantity stays.
                Phone.Type("BoxQuantity", "9");
                Phone.Key("BoxQuantity", "enter");
                Assert.Contains("BoxQuantity EditText \"2\"", Phone.Screen());
                Assert.Equal(2, App.Database.GetBasketObjects((int)Mode.WeSell).Single().Quantity);

                // A number too big for a quantity is refused the same way.
                Phone.Type("BoxQuantity", "40000");
                Phone.Key("BoxQuantity", "enter");
                Assert.Contains("BoxQuantity EditText \"2\"", Phone.Screen());

                // Removed after the question.
                Phone.Row("weSellRecyclerView", 1, "tvDeleteQuantity");
                Phone.Row("weSellRecyclerView", 1, "BoxImgDelete");
                Phone.Dialog("Yes");
                Assert.Empty(App.Database.GetBasketObjects((int)Mode.WeSell));
                Assert.Contains("Buy (0)", Phone.Screen());
            }
            finally
            {
                Shopper.Leave();
            }
        }

        [Fact]
        public void TheSellBasketShowsCashAndVoucherValuesAndKeepsItsRules()
        {
            try
            {
                TestShop.StartAppToHome();
                Shopper.Add("phone", "Apple iPhone 13 128GB Black, Unlocked", buy: false);
                Shopper.Add("phone", "Samsung Galaxy S21 128GB Grey, Unlocked", buy: false);
                Shopper.OpenBasket(Shopper.SellTab);
                Assert.Contains("row_sellcartfooter_txtCashTotal TextView \"£460.00\"", Phone.Screen());
                Assert.Contains("row_sellcartfooter_txtVoucherTotal TextView \"£530.00\"", Phone.Screen());

                Phone.Row("lanraNiaRecyclerView", 0, "addquantity");
                Assert.Contains("row_sellcartfooter_txtCashTotal TextView \"£760.00\"", Phone.Screen());
                Phone.Type("box_quantity_textview", "7");
                Phone.Key("box_quantity_textview", "enter");
                Assert.Equal(2, App.Database.GetBasketObjects((int)Mode.LanraNia).Single(b => b.BoxId == "SAPL13X128B").Quantity);

                // A number too big for a quantity goes back to the box's quantity.
                Phone.Type("box_quantity_textview", "40000");
                Phone.Key("box_quantity_textview", "enter");
                Assert.Contains("box_quantity_textview EditText \"2\"", Phone.Screen());

                Phone.Row("lanraNiaRecyclerView", 1, "boximgdelete_view");
                Phone.Dialog("OK");
                Assert.Contains("Sell (2)", Phone.Screen());

                // Below the shop's minimum cash amount, checkout is refused.
                IxtaLialication.Current.AppSettings.LanraniaMinimumBasketCashAmount = 1000;
                Phone.Tap("btnCheckoutNow");
                Assert.Contains("£1000", Phone.Screen());
                Phone.Dialog("OK");
                IxtaLialication.Current.AppSettings.LanraniaMinimumBasketCashAmount = 0;
                Phone.Tap("btnCheckoutNow");
                Assert.IsType<UserSignInSignUpActivity>(Phone.Front);
            }
            finally
            {
                Shopper.Leave();
            }
        }

        [Fact]
        public void AMembersBasketThatCannotBeLoadedShowsTheErrorWithRetry()
        {
            try
            {
                TestShop.StartAppToHome();
                string email = Shopper.NewMember();
                Shopper.SignIn(email);

                // The account closed elsewhere, the server refuses the member's basket: the error shows with Retry.
                Shopper.Server("CancelAccount", new { });
                Shopper.OpenBasket(Shopper.SellTab);
                string basket = Phone.Screen();
                Assert.Contains("txtErrorTitle TextView \"" + Phone.Front.GetString(Resource.String.BoxesNotAvailableErrorHeading) + "\"", basket);
                Assert.Contains("btnRetry Button \"Retry\"", basket);
                Assert.DoesNotContain("dialog: ProgressDialog", basket);
            }
            finally
            {
                Shopper.Leave();
            }
        }

        [Fact]
        public void AGuestsSavedBoxesMoveOnceToEitherBasket()
        {
            try
            {
                TestShop.StartAppToHome();
                ProductListJobTests.SearchFor("co");
                Phone.Row("SearchRecyclerView", Shopper.RowOf("SearchRecyclerView", "txt_name", "Nintendo Switch OLED Console, White"), "img_heart");
                Phone.Row("SearchRecyclerView", Shopper.RowOf("SearchRecyclerView", "txt_name", "Google Pixel 7a 128GB Charcoal, Unlocked"), "img_heart");
                Shopper.OpenBasket(Shopper.SavedTab);
                Phone.Row("itemRecycleView", Shopper.RowOf("itemRecycleView", "box_name", "Nintendo Switch OLED Console, White"), "sell_buy_price_button");
                Assert.Contains("toast: \"" + Phone.Front.GetString(Resource.String.addToWeSell_success) + "\"", Phone.Screen());
                Phone.Row("itemRecycleView", Shopper.RowOf("itemRecycleView", "box_name", "Google Pixel 7a 128GB Charcoal, Unlocked"), "buy_sell_price_button");
                Phone.Row("tabLayoutNormal", Shopper.BuyTab);
                Assert.Contains("BoxQuantity EditText \"1\"", Phone.Screen());

                // Opened again, the basket reads the boxes from the phone.
                Phone.Back();
                Shopper.OpenBasket(Shopper.SellTab);
                string sell = Phone.Screen();
                Assert.Contains("[Sell (1)]* [] [Buy (1)]", sell);
                Assert.Contains("box_quantity_textview EditText \"1\"", sell);
                Assert.DoesNotContain(Phone.Front.GetString(Resource.String.lanrania_btn_res), sell);
            }
            finally
            {
                Shopper.Leave();
            }
        }

        [Fact]
        public void AMembersBoxesGoToSaveForLaterAndBackToEitherBasket()
        {
            try
            {
                TestShop.StartAppToHome();
                string email = Shopper.NewMember();
                Shopper.SignIn(email);
                Shopper.Add("phone", "Apple iPhone 13 128GB Black, Unlocked", buy: true);
                Shopper.Add("phone", "Samsung Galaxy S21 128GB Grey, Unlocked", buy: false);
                Shopper.Server("AddToFavouriteBoxes", new { BoxId = "[\"SPS5DISC825\"]" });
                Shopper.OpenBasket(Shopper.BuyTab);
                Phone.Row("weSellRecyclerView", 1, "rlSaveforlaterLayout");
                Phone.Row("tabLayoutNormal", Shopper.SellTab);
                Phone.Row("lanraNiaRecyclerView", 0, "saveforlaterlayout");
                Assert.Contains("[Sell (0)]", Phone.Screen());

                Phone.Row("tabLayoutNormal", Shopper.SavedTab);
                string saved = Phone.Screen();
                Assert.Contains("\"Apple iPhone 13 128GB Black, Unlocked\"", saved);
                Assert.Contains("\"Samsung Galaxy S21 128GB Grey, Unlocked\"", saved);

                // The console is out of stock: it cannot be bought, and that does not stop the next move.
                Phone.Row("itemRecycleView", Shopper.RowOf("itemRecycleView", "box_name", "Sony PlayStation 5 Console, 825GB, Disc"), "sell_buy_price_button");
                Assert.Contains("toast: \"" + Phone.Front.GetString(Resource.String.itemOutofStock) + "\"", Phone.Screen());

                // The Samsung back to the sell basket, the iPhone taken off the list.
                Phone.Row("itemRecycleView", Shopper.RowOf("itemRecycleView", "box_name", "Samsung Galaxy S21 128GB Grey, Unlocked"), "buy_sell_price_button");
                Phone.Row("itemRecycleView", Shopper.RowOf("itemRecycleView", "box_name", "Apple iPhone 13 128GB Black, Unlocked"), "img_heart");
                Assert.DoesNotContain("\"Apple iPhone 13 128GB Black, Unlocked\"", Phone.Screen());
                Assert.Contains("[Sell (1)]", Phone.Screen());
                var basket = (RalriLin.Messages.Checkout.Basket.BasketData)Shopper.Server("GetBasketItems", new { Mode = 0 });
                Assert.Equal("SSAMS21X128G", basket.LanraNiaItems.BasketItems.Single().BoxId);
                Assert.Empty(basket.WeSellItems.BasketItems);
            }
            finally
            {
                Shopper.Leave();
            }
        }
    }

    /// <summary>
    /// A shopper's part in the basket and checkout tests: members of the test's own (their
    /// baskets change on the server), with an address, registered through the data layer and
    /// signed in through the screens; boxes added from the search results; the basket's tabs;
    /// and, at the end, the phone's preferences, local basket and saved boxes cleared (the app
    /// keeps them in singletons that outlive the test's phone).
    /// </summary>
    static class Shopper
    {
        public const int SellTab = 0, SavedTab = 1, BuyTab = 2;
        static string signedIn;

        public static string NewMember()
        {
            string email = "s" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@mail.example";
            var address = new Address { Name = "Sam Shopper", AddressLine1 = "1 High Street", Town = "London", County = "London", Postcode = "W1T 1AA", Country = "UK" };
            UserRepository.RegisterNewUser(new RalriLin.Member { FirstName = "Sam", Surname = "Shopper", Email = email, TitleId = 2, AcceptAgreement = 1, Address = address }, Account.Password).GetAwaiter().GetResult();
            return email;
        }

        public static void SignIn(string email)
        {
            Account.SignIn(email);
            signedIn = email;
        }

        // A task of the signed-in member on the server, to read what the screens left there.
        public static object Server(string task, object param)
        {
            return Account.Server(signedIn, task, Newtonsoft.Json.Linq.JObject.FromObject(param));
        }

        // Searches and adds the box of that name to the buy basket (its row's sell button: the
        // shop sells) or to the sell basket.
        public static void Add(string query, string box, bool buy)
        {
            Phone.Menu("action_search");
            Phone.Type("SearchText", query);
            Phone.Key("SearchText", "enter");
            if (Phone.Screen().Contains("rlOverlay"))
            {
                Phone.Tap("rlOverlay");
            }
            Phone.Row("SearchRecyclerView", RowOf("SearchRecyclerView", "txt_name", box), buy ? "btn_prices_sell_button" : "btn_prices_buy_button");
        }

        // The row of a list whose view shows that text.
        public static int RowOf(string list, string view, string text)
        {
            string shown = Phone.Screen().Split(" " + list + " ")[1];
            string before = shown.Substring(0, shown.IndexOf(view + " TextView \"" + text + "\"", StringComparison.Ordinal));
            return int.Parse(before.Substring(before.LastIndexOf('[') + 1).Split(']')[0]);
        }

        public static void OpenBasket(int tab)
        {
            Phone.Menu("action_basket");
            if (Phone.Front is Activities.OnBoarding.BasketSaveforlaterOnboardingActivity)
            {
                Phone.Tap("onBoardingNextBtn");
            }
            Assert.IsType<BasketActivity>(Phone.Front);
            Phone.Row("tabLayoutNormal", tab);
        }

        public static void Leave()
        {
            signedIn = null;
            PreferenceHelper.With(Phone.Front).Clear();
            App.Database.ClearBasketItem();
            App.Database.DeleteAllSaveForLaterItem();
        }
    }
}
