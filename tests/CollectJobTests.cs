/*
 * Drives the app through the checkout collection screens and checks both the screen text and the
 * server's records. The first test marks buy-basket items for collection at a store found by a
 * place search. The second covers a place that cannot be found, the earlier search offered again,
 * and stores found by the phone's location. The third drops the sell basket at a store and places
 * the order. Every test signs in a fresh member and adds boxes first, and ends in a finally block
 * that calls Shopper.Leave even when an assertion fails.
 */
using System.Linq;
using AndroidStandIn;
using IxtaLia.Activities;
using IxtaLia.Activities.Checkout;
using Xunit;

namespace IxtaLia.Tests
{
    /// <summary>
    /// Click &amp; collect of the buy basket's boxes at a store found by place, and drop-off of the
    /// sell basket's boxes at a store, as the shop's settings offer them.
    /// </summary>
    public class CollectJobTests
    {
        /// <summary>
        /// These exact names are used both to add the boxes and to find their rows; in the store
        /// details list the Samsung's row reads "1 x " plus its name.
        /// </summary>
        const string IPhone = "Apple iPhone 13 128GB Black, Unlocked", Samsung = "Samsung Galaxy S21 128GB Grey, Unlocked";

        [Fact]
        public void BasketBoxesAreMovedToCollectionAtAStoreFoundByPlace()
        {
            try
            {
                TestShop.StartAppToHome();
                Shopper.SignIn(Shopper.NewMember());
                Shopper.Add("phone", IPhone, buy: true);
                Shopper.Add("phone", Samsung, buy: true);
                Shopper.OpenBasket(Shopper.BuyTab);
                // Rows are found by their text through Shopper.RowOf, so the test does not rest on
                // where each box sits in the list.
                Phone.Row("weSellRecyclerView", Shopper.RowOf("weSellRecyclerView", "BoxName", IPhone), "rbCollectionBtn");
                // The store button is taken from the row whose total reads £678.00, not from a box
                // row.
                Phone.Row("weSellRecyclerView", Shopper.RowOf("weSellRecyclerView", "txtViewTotal", "£678.00"), "btnSelectStore");

                Phone.Type("edSearchView", "Camden");
                Phone.Key("edSearchView", "enter");
                Assert.Contains("tvStoreName TextView \"London - Tottenham Court Road\"", Phone.Screen());
                Assert.Contains("tvStoreName TextView \"London - Hammersmith\"", Phone.Screen());

                // Row 0 must be Tottenham Court Road, since the collection text checked after
                // submitting names that store.
                Phone.Row("storeRecycleView", 0, "store_parent_layout");
                Assert.Equal("ClicknCollectBasketStoreDetails", Phone.Front.GetType().Name);
                // Only the Samsung is ticked here; the iPhone was set to collection on its own
                // row, so both boxes are expected on the server with method 2.
                Phone.Row("deliveryCollectionRecycler", Shopper.RowOf("deliveryCollectionRecycler", "tvBoxName", "1 x " + Samsung), "chkItemSelect");
                Phone.Tap("btnSubmit");
                Assert.IsType<BasketActivity>(Phone.Front);
                Assert.Contains("Collection from London - Tottenham Court Road", Phone.Screen());
                // The server's basket is read back rather than trusted from the screen; the test
                // expects every item's DeliveryMethodId to be 2.
                var basket = (RalriLin.Messages.Checkout.Basket.BasketData)Shopper.Server("GetBasketItems", new { Mode = 2 });
                Assert.All(basket.WeSellItems.BasketItems, item => Assert.Equal(2, item.DeliveryMethodId));
            }
            finally
            {
                Shopper.Leave();
            }
        }

        [Fact]
        public void APlaceNotFoundIsSaidAndAPlaceSearchedIsOfferedAgain()
        {
            try
            {
                TestShop.StartAppToHome();
                Shopper.SignIn(Shopper.NewMember());
                Shopper.Add("switch", "Super Mario Odyssey (Switch)", buy: true);
                Shopper.OpenBasket(Shopper.BuyTab);
                // With one box the rows are taken by index: row 1 holds the collection button, row
                // 2 the store button.
                Phone.Row("weSellRecyclerView", 1, "rbCollectionBtn");
                Phone.Row("weSellRecyclerView", 2, "btnSelectStore");

                Phone.Type("edSearchView", "Atlantis");
                Phone.Key("edSearchView", "enter");
                // The failure text is read from the app's own resources, so the check holds
                // whatever the wording.
                Assert.Contains(Phone.Front.GetString(Resource.String.LocationIdentificationFailure), Phone.Screen());

                Phone.Type("edSearchView", "Salford");
                Phone.Key("edSearchView", "enter");
                Assert.Contains("\"Manchester - Market Street\"", Phone.Screen());
                Phone.Back();
                Phone.Back();
                Phone.Row("weSellRecyclerView", 2, "btnSelectStore");
                // After leaving and reopening the store search, the first suggestion is Salford,
                // the place searched before.
                Phone.Row("lvSuggestList", 0);
                Assert.Contains("txtSearchText TextView \"Salford\"", Phone.Screen());

                // The location icon, once the permission is granted, lists the stores near the phone.
                Phone.Back();
                // The location is set just before the icon is tapped, so the stores listed come
                // from these coordinates and not from a place typed earlier.
                Phone.Location(53.48, -2.24);
                Phone.Tap("imgLocationIcon");
                Assert.Contains("tvStoreName TextView \"Manchester - Market Street\"", Phone.Screen());
            }
            finally
            {
                Shopper.Leave();
            }
        }

        [Fact]
        public void TheSellBasketIsDroppedAtAStoreAndTheOrderPlaced()
        {
            try
            {
                TestShop.StartAppToHome();
                Shopper.SignIn(Shopper.NewMember());
                Shopper.Add("phone", IPhone, buy: false);
                Shopper.Add("phone", Samsung, buy: false);
                Shopper.OpenBasket(Shopper.SellTab);
                Phone.Tap("btnCheckoutNow");
                Assert.IsType<DropngoActivity>(Phone.Front);

                Phone.Tap("btnDropToStore");
                // The screen is read once and kept, because the following taps change it.
                string stores = Phone.Screen();
                Assert.Contains("txtRegionName TextView \"North West\"", stores);
                Phone.Tap("llMapView");
                Assert.Contains("\"Store: Manchester - Market Street\" (53.4831,-2.2386)", Phone.Screen());
                // The map shows the stores that a search leaves, once each.
                Phone.Type("searchEditTextView", "Manchester");
                // The trailing newline after marker [0] fails the check if a second marker follows
                // on the same line.
                Assert.Contains("markers: [0] \"Store: Manchester - Market Street\" (53.4831,-2.2386)\n", Phone.Screen());
                Phone.Tap("search_clear_button");
                Phone.Tap("llMapView");
                // After the search is cleared and llMapView is tapped again, row 3 is chosen; its
                // address line is the one the payment result shows.
                Phone.Row("availableStoresListView", 3);
                Assert.Contains("address_line1 TextView \"40 Market Street\"", Phone.Screen());
                Phone.Tap("continueStoreBtn");
                Assert.IsType<PaymentDetailsActivity>(Phone.Front);

                // A payout by bank transfer needs the member's bank details, which they have not given.
                Phone.Row("paymentMethodGridView", 2, "mainitem");
                // Continuing with payment method row 2 keeps the member on this screen with the
                // bank details message.
                Phone.Tap("btn_continue");
                Assert.Contains(Phone.Front.GetString(Resource.String.enter_bankdetails), Phone.Screen());

                Phone.Tap("lanraNiaVoucherLinearLayout");
                Phone.Tap("btn_continue");
                Phone.Tap("button_checkoutnow");
                Assert.IsType<PaymentResultActivity>(Phone.Front);
                Assert.Contains("paymentresult_weBuyaddress TextView \"Manchester - Market Street\\n40 Market Street", Phone.Screen());
                var orders = (RalriLin.Messages.OrderTracking.MemberOrderData)Shopper.Server("GetMemberOrders", new { FirstRecord = 1, OrderCount = 10, Mode = 4, TrackingStatus = "" });
                // Single fails unless there is exactly one drop order, and it must hold two lines,
                // one for each phone added.
                Assert.Equal(2, orders.DropOrders.Single().OrderInfo.Count);
            }
            finally
            {
                Shopper.Leave();
            }
        }
    }
}
