/*
 * Tests the app's store screens: the finder opened from the toolbar or side menu, the nearest
 * stores to a typed place or the phone's position, a store's details, and the doorstep service.
 * The tests set the phone's position or refuse it the location permission. They then match map
 * markers, toasts and intents sent outside, all carried in the phone's screen dump. The finder
 * keeps its store list in the local database with a last-synced time. One test rewrites that time
 * to show when the list is fetched again.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Android.Content;
using AndroidStandIn;
using GarvaNo;
using GarvaNo.Entities;
using IxtaLia.Activities;
using IxtaLia.Activities.Checkout;
using Xunit;

namespace IxtaLia.Tests
{
    /// <summary>
    /// The store jobs, from the program's start on the shop's stand-in data: the store finder
    /// (all stores, on the map, nearby), the stores near a typed place (with a box's stock and a
    /// reservation), a store's details, and the doorstep service.
    /// </summary>
    public class StoreJobTests
    {
        [Fact]
        public void TheStoreFinderListsAllStoresOnTheMapAndTheNearestToThePhone()
        {
            TestShop.StartAppToHome();
            // The toolbar's store action opens the finder on all stores grouped by region, and the
            // Madrid store is not among them.
            Phone.Menu("action_store");
            Assert.IsType<AvailableStoresActivity>(Phone.Front);
            string all = Phone.Screen();
            Assert.Contains("\"North West\"", all);
            Assert.Contains("\"Manchester - Market Street\"", all);
            Assert.DoesNotContain("Madrid", all);

            Phone.Tap("llSwitchMapView");
            // Switching to the map gives one marker per store, with its title and coordinates.
            Assert.Contains("\"JalteNor store: London - Hammersmith\" (51.4927,-0.2248)", Phone.Screen());

            // With the phone set near central London, the nearby tab lists the London stores with
            // their distances and leaves Manchester out.
            Phone.Location(51.50, -0.15);
            Phone.Row("activity_stores_tablayout", 1);
            string nearby = Phone.Screen();
            Assert.Matches("\"London - Tottenham Court Road\"\\s+txtStoreDistance TextView \"Distance 1.4 miles\"\\s+txtStoreTimings TextView \"Open today ", nearby);
            Assert.Contains("\"Distance 3.2 miles\"", nearby);
            Assert.DoesNotContain("Manchester", nearby);

            // Row 1 of the nearby list opens that store's details.
            Phone.Row("nearestStoresListView", 1);
            Assert.IsType<StoreDetailsActivity>(Phone.Front);
            Assert.Contains("\"5 King Street\"", Phone.Screen());
        }

        [Fact]
        public void TheStoreListIsKeptADayTheSideMenuOpensItAndARefusedLocationGoesBackToAllStores()
        {
            TestShop.StartAppToHome();
            Phone.Menu("home");
            Phone.Tap("\"Stores\"");
            Assert.IsType<AvailableStoresActivity>(Phone.Front);
            Assert.Contains(App.Database.GetStoresForSearchAndroid(), s => s.StoreName == "London - Hammersmith");

            // Within a day the list comes from the local database; after it, from the shop again.
            App.Database.UpdateStoresForSearchAndroid(new List<RalriLin.EntitiesV1.Store> { new RalriLin.EntitiesV1.Store { StoreId = 9, StoreName = "Kept - Store", RegionName = "Kept", Latitude = "51", Longitude = "-1" } });
            Phone.Back();
            Phone.Menu("action_store");
            Assert.Contains("\"Kept - Store\"", Phone.Screen());
            Assert.DoesNotContain("Hammersmith", Phone.Screen());
            // Setting the last sync 25 hours back puts it past a day, so reopening the finder
            // fetches from the shop and replaces the Kept store.
            App.Database.SaveJalteNorMetaData(new JalteNorMetaData { Key = "StoreListSyncLastUpdated", Value = DateTime.Now.AddHours(-25).ToString() });
            Phone.Back();
            Phone.Menu("action_store");
            Assert.Contains("\"London - Hammersmith\"", Phone.Screen());
            Assert.DoesNotContain(App.Database.GetStoresForSearchAndroid(), s => s.StoreName == "Kept - Store");

            // With the permission refused, the nearby tab shows a toast and the All stores tab is
            // selected again, without any dialog.
            Phone.RefuseLocation();
            Phone.Row("activity_stores_tablayout", 1);
            string refused = Phone.Screen();
            Assert.Contains("toast: \"Allow the app your location to see the stores near you.\"", refused);
            Assert.Contains("[All stores]*", refused);
            Assert.DoesNotContain("dialog:", refused);
        }

        [Fact]
        public void StoresNearATypedPlaceAreListedAndAPlaceWithoutStoresSaysSo()
        {
            TestShop.StartAppToHome();
            Phone.Menu("action_store");
            // A query of only spaces is ignored, and the finder stays in front.
            Phone.Type("searchEditView", "   ");
            Phone.Key("searchEditView", "enter");
            Assert.IsType<AvailableStoresActivity>(Phone.Front);

            Phone.Type("searchEditView", "Hammersmith");
            Phone.Key("searchEditView", "enter");
            Assert.IsType<NearestStoresActivity>(Phone.Front);
            string found = Phone.Screen();
            // The Hammersmith store comes before Tottenham Court Road in the dump, so the results
            // are listed nearest to the place first.
            Assert.True(found.IndexOf("London - Hammersmith") < found.IndexOf("London - Tottenham Court Road"));
            Assert.Contains("\"Distance 0.4 miles\"", found);
            // With no box given, no reserve button is shown.
            Assert.DoesNotContain("btnReserve", found);
            Phone.Row("listViewNestestStores", 1);
            Assert.Contains("\"22 Tottenham Court Road\"", Phone.Screen());

            // A place the phone cannot find, and one with no store within reach of the shop.
            Phone.Back();
            Phone.Back();
            // An unknown place and a place too far from every store end with the same message;
            // Back returns to the finder before the next search.
            foreach (string place in new[] { "Xyzzyville", "Leeds" })
            {
                Phone.Type("searchEditView", place);
                Phone.Key("searchEditView", "enter");
                Assert.Contains("textSearchMessage TextView \"No stores were found near this place.\"", Phone.Screen());
                Phone.Back();
            }
        }

        [Fact]
        public void StoresWithABoxInStockNearAPlaceTakeAReservationForCollection()
        {
            TestShop.StartAppToHome();
            // Nothing in the app opens this screen with a box (the product page opens the stock
            // locator): it is started as its extras ask.
            var intent = new Intent(Phone.Front, typeof(NearestStoresActivity));
            intent.PutExtra("SearchedLocation", "London");
            intent.PutExtra("BoxID", "SGALTABA8");
            intent.PutExtra("BoxName", "Galaxy Tab A8");
            // The activity is started on the UI thread, and Wait lets it come to the front before
            // the dump is read.
            Phone.Front.RunOnUiThread(() => Phone.Front.StartActivity(intent));
            Phone.Wait();
            string stock = Phone.Screen();
            // Exactly two stores must show the box, each with a stock count of at least one.
            Assert.Equal(2, Regex.Matches(stock, "\"Galaxy Tab A8: [1-9][0-9]* in stock\"").Count);
            Assert.DoesNotContain("Manchester", stock);

            Phone.Row("listViewNestestStores", 0, "btnReserve");
            // The store name in the reservation form opens that store's details.
            Phone.Tap("txt_subheader2", "London - Tottenham Court Road");
            Assert.Contains("\"22 Tottenham Court Road\"", Phone.Screen());
            Phone.Back();
            Phone.Type("contactET", "0207");
            Phone.Tap("btnClicknCollect");
            // The four-digit number breaks the ten-digit rule and the form stays open; a full
            // number and an email then make the reservation.
            Assert.Contains("toast: \"A phone number has at least 10 digits.\"", Phone.Screen());
            Assert.IsType<NearestStoresActivity>(Phone.Front);
            Phone.Type("contactET", "07700900123");
            Phone.Type("EmailIdET", "collect@mail.example");
            Phone.Tap("btnClicknCollect");
            Assert.IsType<ClicknCollectBetaThankyouActivity>(Phone.Front);
            Assert.Contains("\"Your product is reserved at London - Tottenham Court Road\"", Phone.Screen());
        }

        [Fact]
        public void AStoresDetailsShowItsAddressHoursMapAnnouncementAndBookingLink()
        {
            TestShop.StartAppToHome();
            Phone.Menu("action_store");
            // Tapping row 0 opens nothing, and the finder stays in front.
            Phone.Row("availableStoresListView", 0);
            Assert.IsType<AvailableStoresActivity>(Phone.Front);

            Phone.Row("availableStoresListView", 2);
            string store = Phone.Screen();
            Assert.Contains("tv_subTitle TextView \"London - Tottenham Court Road\"", store);
            Assert.Contains("text_post_code TextView \"W1T 1BJ\"", store);
            Assert.Matches("tvDayText TextView \"Sunday\"\\s+tvDayTimeText TextView \"11:00    -    17:00\"", store);
            // The distance is given in miles with kilometres in brackets: 0.2 miles beside 0.32
            // km.
            Assert.Contains("\"Distance: 0.2 miles (0.32 km)\"", store);
            Assert.Contains("markers: [0] \"JalteNor store: London - Tottenham Court Road\" (51.5166,-0.1309)", store);
            // This store shows an announcement page; the store opened next has none.
            Assert.Contains("page=\"This store buys and sells phones.\"", store);
            Phone.Tap("btn_BookAppointment");
            Assert.Contains("opened outside: android.intent.action.VIEW https://uk.shop.example/book/1", Phone.Screen());

            Phone.Back();
            Phone.Row("availableStoresListView", 1);
            Assert.DoesNotContain("page=", Phone.Screen());
        }

        [Fact]
        public void TheDoorstepServiceListsItsStoresContactsAndQuestionsAndFindsTheStoresNearAPlace()
        {
            TestShop.StartAppToHome();
            Phone.Menu("home");
            Phone.Tap("\"Doorstep service\"");
            Assert.IsType<DoorstepActivity>(Phone.Front);
            string doorstep = Phone.Screen();
            Assert.Contains("\"We deliver within 10 km of a store.\"", doorstep);
            Assert.Contains("\"Manchester - Market Street\"", doorstep);
            Assert.Contains("\"How long does it take?\"", doorstep);
            // The first question's header opens its answer.
            Phone.Row("faqRecycleView", 0, "headerImage");
            Assert.Contains("row_faqDetailsTV TextView \"Your nearest store.\"", Phone.Screen());

            Phone.Type("search_text", "Salford");
            Phone.Key("search_text", "enter");
            // Searching Salford keeps only the stores near it. On the first row, the phone icon
            // dials the store and the online icon opens a form in a web view.
            Assert.DoesNotContain("London", Phone.Screen());
            Phone.Row("nearest_store_contact_recyclerView", 0, "phoneImage");
            Assert.Contains("opened outside: android.intent.action.DIAL tel:0161 000 0003", Phone.Screen());
            Phone.Row("nearest_store_contact_recyclerView", 0, "onlineLinkImage");
            Assert.IsType<OnlineFormActivity>(Phone.Front);
            Assert.Contains("online_form WebView url=https://docs.google.com/forms/", Phone.Screen());
            Phone.Back();

            // Stores the shop finds near Watford are all further than the service reaches.
            Phone.Type("search_text", "Watford");
            Phone.Key("search_text", "enter");
            string none = Phone.Screen();
            // When no store is within reach, both the note about the service's reach and the store
            // rows are hidden.
            Assert.Contains("\"No store near this place offers doorstep delivery.\"", none);
            Assert.DoesNotContain("We deliver within", none);
            Assert.DoesNotContain("storeNameText", none);

            // The phone's own place: the location button asks once for the permission, then
            // locates.
            Phone.Location(51.51, -0.13);
            Phone.Tap("btn_my_location");
            Phone.Tap("btn_my_location");
            string near = Phone.Screen();
            Assert.Contains("\"London - Tottenham Court Road\"", near);
            Assert.DoesNotContain("Manchester", near);
        }
    }
}
