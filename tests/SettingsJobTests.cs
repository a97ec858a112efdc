/*
 * Tests the settings screen, a change of region and the side menu's links out, reading both the
 * screen dump and the app's local database. The region test first puts a saved item and a basket
 * line into the database. It then shows that picking a new region empties both and loads the
 * catalogue again. Links out are not followed: the phone records the intent the app sent, and the
 * tests read it from the dump.
 */
using System;
using AndroidStandIn;
using GarvaNo;
using IxtaLia.Activities;
using RalriLin.EntitiesV1.Checkout.Basket;
using Xunit;

namespace IxtaLia.Tests
{
    /// <summary>
    /// The settings and a change of region; the side menu's rating, sharing and links out.
    /// </summary>
    public class SettingsJobTests
    {
        [Fact]
        public void ANewRegionWipesTheOldOnesDataAndTheAppStartsAgainInIt()
        {
            // The phone returned here is kept so the app can be started again on the same phone at
            // the end, showing the new region survives a restart.
            string phone = TestShop.StartAppToHome();
            App.Database.AddToSaveForLater("SAPL13X128B");
            App.Database.InsertBasketObject(new BasketItem { BoxId = "SPS5DISC825", mode = 1, Quantity = 1 });

            Steps.MenuEntry("Settings");
            Assert.IsType<SettingsActivity>(Phone.Front);
            Assert.Contains("txtvwVersion TextView \"1.0\"", Phone.Screen());
            Phone.Tap("txtvwNotification");
            Assert.Equal("\"This feature is not available yet\"", Steps.Toast());
            // The region already chosen only closes the list.
            Phone.Tap("txtvwSelectCountry");
            Phone.Row("countryListView", 10);
            Assert.IsType<SettingsActivity>(Phone.Front);
            Assert.Equal("UK", App.Database.GetJalteNorMetaData("CountryCode").Value);

            Phone.Tap("txtvwSelectCountry");
            // Choosing Spain restarts the app at home, with ES stored both in the database and on
            // the running application.
            Phone.Row("countryListView", 9);
            // Started again in Spain, without the tutorials again, its saved items and basket gone.
            Assert.IsType<HomeActivity>(Phone.Front);
            Assert.Equal("ES", App.Database.GetJalteNorMetaData("CountryCode").Value);
            Assert.Equal("ES", IxtaLialication.Current.CountryCode);
            Assert.Empty(App.Database.GetAllWishListItems());
            Assert.Empty(App.Database.GetBasketObjects(1));
            // The catalogue was loaded again for it (its menu, with Spain's flag), and the stores
            // will be.
            Phone.Menu("home");
            string menu = Phone.Screen();
            Assert.Contains("lbListHeader TextView \"Phones & Tablets\"", menu);
            Assert.Contains("imgCountry ImageView @drawable/flag_es", menu);
            // The minimum date marks a list never synced: the catalogue's time has moved past it,
            // while the store list's time was set back to it.
            Assert.NotEqual(DateTime.MinValue.ToString(), App.Database.GetJalteNorMetaData("SuperCatLastSynced").Value);
            Assert.Equal(DateTime.MinValue.ToString(), App.Database.GetJalteNorMetaData("StoreListSyncLastUpdated").Value);

            TestShop.StartApp(phone);
            Assert.IsType<HomeActivity>(Phone.Front);
            Assert.Equal("ES", IxtaLialication.Current.CountryCode);
        }

        [Fact]
        public void TheSideMenuRatesTheAppSharesItAndLinksOut()
        {
            TestShop.StartAppToHome();
            Steps.MenuEntry("Rate JalteNor");
            Phone.Tap("link_be_rated");
            Assert.IsType<RatingLoveItActivity>(Phone.Front);
            Phone.Tap("ratingActionBtn");
            Assert.IsType<HomeActivity>(Phone.Front);
            // Rating on the love-it page opens the app's store listing outside the app and returns
            // home.
            Assert.Contains("opened outside: android.intent.action.VIEW market://details?id=com.ixtalia.app", Phone.Screen());

            Steps.MenuEntry("Rate JalteNor");
            Phone.Tap("link_happy_about_app");
            Assert.IsType<RatingNotHappyActivity>(Phone.Front);
            Phone.Tap("ratingLaterBtn");
            Assert.IsType<HomeActivity>(Phone.Front);

            Steps.MenuEntry("Share the app");
            string shared = Phone.Screen();
            Assert.Contains("opened outside: android.intent.action.SEND type=text/plain", shared);
            Assert.Contains("https://play.google.com/store/apps/details?id=com.ixtalia.app", shared);
            Steps.MenuEntry("Careers");
            // The careers and cookie links are built on the region's code, UK here.
            Assert.Contains("opened outside: android.intent.action.VIEW https://UK.shop.example/career", Phone.Screen());
            Steps.MenuEntry("Cookie policy");
            Assert.Contains("opened outside: android.intent.action.VIEW https://UK.shop.example/policy/cookies", Phone.Screen());
        }
    }
}
