/*
 * Checks the member's order screens reached from My account, signing in either a member already in
 * the shop's data or one registered within the test. Each test calls SignIn, which clears the
 * preferences left by the last test before starting the app. Dispose clears them again once the
 * test is done. xUnit makes a new instance for each test and disposes it afterwards, so every test
 * begins signed out. Sell orders sit on the LanraNia screens and buy orders on the WeSell screens.
 * The tests match the screen dump with plain text or regular expressions.
 */
using System;
using AndroidStandIn;
using IxtaLia.Activities;
using IxtaLia.Activities.OrderTracking;
using IxtaLia.Helpers;
using RalriLin;
using RalriLin.RepositoriesV1;
using Xunit;

namespace IxtaLia.Tests
{
    /// <summary>
    /// The order jobs, from the program's start on the shop's stand-in data: the member's orders
    /// from My account (sell and buy, by status, with their next page), a buy order's details,
    /// and a sell order's details with its address changed, a product opened and the order
    /// cancelled.
    /// </summary>
    public class OrderJobTests : IDisposable
    {
        // Starts the app and signs the member in on the sign-in screen: My account is in front.
        // The app keeps its preferences in a singleton that outlives a test's phone: the member
        // signed in before is signed out first.
        static void SignIn(string email, string password)
        {
            LeaveAccount();
            TestShop.StartAppToHome();
            Account.SignIn(email, password);
            Assert.IsType<MyAccountActivity>(Phone.Front);
        }

        static void LeaveAccount()
        {
            // With no activity in front yet, as before the first test, there is no context to
            // reach the preferences, so nothing is cleared.
            if (Phone.Front != null)
            {
                PreferenceHelper.With(Phone.Front).Clear();
            }
        }

        /// <summary>
        /// xUnit calls this after each test, so the preferences are cleared even when an assertion
        /// failed partway through.
        /// </summary>
        public void Dispose()
        {
            LeaveAccount();
        }

        [Fact]
        public void TheMembersSellAndBuyOrdersAreListedByStatusWithTheirNextPage()
        {
            SignIn("carol@mail.example", "secret3");
            Phone.Tap("rlManageLanraniaOrderLayout");
            Assert.IsType<LanraNiaOrderTrackingActivity>(Phone.Front);
            string sell = Phone.Screen();
            // The regular expression checks that order 100213 is the first child under the Active
            // heading, with nothing but the heading's own lines before it.
            Assert.Matches("\"Active\"[^\\[]+\\s+\\[1\\] child 0.0\\s+completedOrders LinearLayout\\s+webOrderNumber TextView \"100213\"", sell);
            Assert.Contains("\"100204\"", sell);
            // Order 100203 is not on the first page; it appears once the load-more row is tapped.
            Assert.DoesNotContain("\"100203\"", sell);
            Assert.Contains("[12] group 1\n        trackingStatusText TextView \"Completed\"", sell);
            // The load-more row is the twelfth entry; tapping it fetches the next page, and its
            // label then says all orders are shown.
            Phone.Row("menu_list", 11, "loadMore");
            string more = Phone.Screen();
            Assert.Contains("webOrderNumber TextView \"100203\"", more);
            Assert.Contains("loadMore TextView \"All your orders are shown\"", more);

            Phone.Back();
            Phone.Tap("rlManageWesellOrderLayout");
            Assert.IsType<WeSellOrderTrackingActivity>(Phone.Front);
            string buy = Phone.Screen();
            Assert.Contains("\"Order number 100112\"", buy);
            Assert.Contains("\"Order number 100103\"", buy);
            // The buy list is paged as well: 100102 is absent at first, and scrolling the recycler
            // brings in older orders such as 100101.
            Assert.DoesNotContain("100102", buy);
            Phone.Scroll("rvWeSellOrdersTracking");
            Assert.Contains("\"Order number 100101\"", Phone.Screen());
        }

        [Fact]
        public void ABuyOrdersDetailsShowItsItemsPaymentsDeliveryAndTracking()
        {
            SignIn("carol@mail.example", "secret3");
            Phone.Tap("rlManageWesellOrderLayout");
            Phone.Row("rvWeSellOrdersTracking", 1, "orderDetailsButton");
            Assert.IsType<WeSellOrderDetailsActivity>(Phone.Front);
            string order = Phone.Screen();
            Assert.Contains("\"Order number 100111\"", order);
            Assert.Contains("tracking_number_text TextView \"Tracking number: RM100111GB(1)\"", order);
            Assert.Contains("item_name TextView \"Apple iPhone 13 128GB Black, Unlocked\"", order);
            // The payment lines are matched in order, the voucher's share before the card's:
            // £50.00 and £379.00 for this order.
            Assert.Matches("\"JalteNor voucher \"\\s+- TextView \"£50.00 \"\\s+- TextView \"Card \"\\s+- TextView \"£379.00 \"", order);
            Assert.Matches("\"Delivery address\"\\s+custmoer_name TextView \"Carol Clark\"\\s+addressLine1 TextView \"22 Oxford Road\"", order);
        }

        [Fact]
        public void ABuyOrdersTotalCountsDeliveryOnceAndANewOrderHasNoTrackingYet()
        {
            SignIn("carol@mail.example", "secret3");
            Phone.Tap("rlManageWesellOrderLayout");
            Phone.Row("rvWeSellOrdersTracking", 3, "orderDetailsButton");
            string delivered = Phone.Screen();
            // The £24.00 sub-total plus £3.99 shipping gives the £27.99 total, so shipping is
            // added once for the order.
            Assert.Matches("tv_sub_total_value TextView \"£24.00 \"[\\s\\S]+tv_shipping_value TextView \"£3.99 \"[\\s\\S]+txt_total_value TextView \"  £27.99 \"", delivered);

            // Ordered, not dispatched: the delivery has no number yet; the collection names its store.
            Phone.Back();
            Phone.Row("rvWeSellOrdersTracking", 0, "orderDetailsButton");
            string ordered = Phone.Screen();
            Assert.Contains("\"Order number 100112\"", ordered);
            Assert.DoesNotContain("Tracking number:", ordered);
            Assert.Contains("for_delivery_text TextView \"Collect from Manchester - Market Street store\"", ordered);
            Assert.Contains("item_quantity TextView \"Status: Ready to collect\"", ordered);

            // A member without buy orders is offered to go shopping.
            SignIn("ben@mail.example", "secret2");
            Phone.Tap("rlManageWesellOrderLayout");
            Phone.Tap("btnStartShopping");
            Assert.IsType<HomeActivity>(Phone.Front);
        }

        [Fact]
        public void ASellOrderIsReaddressedItsProductOpenedAndTheOrderCancelled()
        {
            // A fresh email each run registers a new member, so the order this test places and
            // cancels never mixes with other orders.
            string email = "seller-" + Guid.NewGuid().ToString("N") + "@mail.example";
            var member = new Member { FirstName = "Sam", Surname = "Seller", Email = email, AcceptAgreement = 1, Address = new RalriLin.EntitiesV1.Address { Name = "Sam Seller", AddressLine1 = "1 High Street", Town = "London", Postcode = "W1T 1AA", Country = "UK" } };
            UserRepository.RegisterNewUser(member, "secret9").GetAwaiter().GetResult();
            SignIn(email, "secret9");
            // The basket and the checkout go straight through the session's tasks rather than the
            // screens, so the test begins with an order already placed.
            UserSession.PerformTask("AddBasketItems", new[] { new { BoxId = "SGALTABA8", Mode = 1, Quantity = 1 } }, Phone.Front).GetAwaiter().GetResult();
            UserSession.PerformTask("CheckoutLanraniaOrder", new { PaymentId = 6 }, Phone.Front).GetAwaiter().GetResult();

            Phone.Tap("rlManageLanraniaOrderLayout");
            Phone.Row("menu_list", 1);
            Assert.IsType<LanraNiaOrderDetailsActivity>(Phone.Front);
            Assert.Contains("lanraNiaBoxAndCategoryName TextView \"Samsung Galaxy Tab A8 32GB Grey, WiFi \"", Phone.Screen());

            Phone.Tap("ll_change_button");
            // A postcode with a hyphen is refused with a toast; the address is then chosen through
            // the lookup box, whose first suggestion for M3 becomes the new address.
            Phone.Type("postcodeEditText", "W1T-1AA");
            Phone.Tap("nextButton");
            Assert.Contains("toast: \"Please enter a valid postcode\"", Phone.Screen());
            Phone.Type("pcaEditText", "M3");
            Phone.Row("SuggestListView", 0);
            Phone.Tap("nextButton");
            Assert.IsType<LanraNiaOrderDetailsActivity>(Phone.Front);
            Assert.Matches("tv_address_line1 TextView \"10 Deansgate\"[\\s\\S]+tv_postcode TextView \"M3 2BW\"", Phone.Screen());

            // Tapping the item opens its product page, and going back returns to the order to
            // cancel it.
            Phone.Row("orderItemsList", 0);
            Assert.IsType<ProductInfoActivity>(Phone.Front);
            Assert.Contains("\"Samsung Galaxy Tab A8 32GB Grey, WiFi\"", Phone.Screen());

            Phone.Back();
            Phone.Tap("textCancelOrder");
            Phone.Dialog("Yes");
            // After cancelling, the app lands on the order tracking screen with a toast, and the
            // first tab's list then shows the order as Cancelled.
            Assert.IsType<OrderTrackingActivity>(Phone.Front);
            Assert.Contains("toast: \"Your order is cancelled.\"", Phone.Screen());
            Phone.Row("tabs", 0);
            Phone.Row("menu_list", 2);
            Assert.Contains("webOrderStatus TextView \"Cancelled\"", Phone.Screen());
        }

        [Fact]
        public void AnOrderPastItsRequestKeepsItsAddressAndIsNotCancelledAndADropOffShowsItsStore()
        {
            SignIn("carol@mail.example", "secret3");
            // The shop's drop-off at a store: its orders are a third group.
            IxtaLialication.Current.AppSettings.IsTestDropEnabled = true;
            Phone.Tap("rlManageLanraniaOrderLayout");
            Phone.Row("menu_list", 9);
            string testing = Phone.Screen();
            Assert.Contains("textOrderStatus TextView \"Testing\"", testing);
            // At the Testing status the change button is disabled with a note, and the server
            // refuses the cancel with its message and code in a snackbar while the details stay
            // open.
            Assert.Contains("ll_change_button LinearLayout disabled\n          tv_order_change_text TextView \"The address can no longer be changed\"", testing);
            Phone.Tap("textCancelOrder");
            Phone.Dialog("Yes");
            Assert.Contains("snackbar: \"Order 100205 can no longer be cancelled. (1001)\"", Phone.Screen());
            Assert.IsType<LanraNiaOrderDetailsActivity>(Phone.Front);

            Phone.Back();
            // Row 13 expands the third group and its row 3 opens an order from it: a drop-off
            // order names its store and offers neither cancelling nor a change of address.
            Phone.Row("menu_list", 13);
            Phone.Row("menu_list", 3);
            string drop = Phone.Screen();
            Assert.Contains("textSelectedStore TextView \"London - Tottenham Court Road\"", drop);
            Assert.DoesNotContain("textCancelOrder", drop);
            Assert.DoesNotContain("ll_change_button", drop);
            // The store name opens that store's details.
            Phone.Tap("textSelectedStore");
            Assert.IsType<StoreDetailsActivity>(Phone.Front);
        }
    }
}
