/*
 * These xUnit tests drive the checkout screens through the Phone, Shopper and TestShop helpers,
 * from a filled basket to a placed order. Each test signs in a fresh member, taps and types on
 * views by id, and checks the result in the front activity's type and in the text that
 * Phone.Screen returns. Where the payment page's answer matters, the test reads the order number
 * from the app's CheckoutData and posts it to the shop's test endpoint before tapping Pay. Every
 * test ends in a finally block that calls Shopper.Leave, even when an assertion fails partway
 * through.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using AndroidStandIn;
using IxtaLia.Activities;
using IxtaLia.Activities.Checkout;
using Xunit;

namespace IxtaLia.Tests
{
    /// <summary>
    /// Checkout to a placed order: the payment or payout chosen, vouchers checked, the address
    /// and details checked, the order reviewed; then the payment page's answer (unpaid unless the
    /// test says it is paid), the order processed, the basket emptied, a sell order's label.
    /// </summary>
    public class CheckoutJobTests
    {
        /// <summary>
        /// These are full product titles rather than search words. The review test matches them
        /// exactly inside the quoted TextView text.
        /// </summary>
        const string Mario = "Super Mario Odyssey (Switch)", Tablet = "Samsung Galaxy Tab A8 32GB Grey, WiFi";

        // A new member's buy basket (£126) at its payment details.
        static void ToPaymentDetails()
        {
            TestShop.StartAppToHome();
            Shopper.SignIn(Shopper.NewMember());
            Shopper.Add("switch", Mario, buy: true);
            Shopper.Add("galaxy", Tablet, buy: true);
            Shopper.OpenBasket(Shopper.BuyTab);
            Phone.Tap("btnCheckoutNow");
            Assert.IsType<PaymentDetailsActivity>(Phone.Front);
        }

        /// <summary>
        /// The request has no body and blocks until the response arrives. EnsureSuccessStatusCode
        /// throws on any status outside 2xx, which fails the calling test. TestShop.Url is joined
        /// to "uk/" and the path by plain concatenation, so no separator is added between them.
        /// </summary>
        static void Post(string path)
        {
            using (var client = new HttpClient())
            {
                client.PostAsync(TestShop.Url + "uk/" + path, null).GetAwaiter().GetResult().EnsureSuccessStatusCode();
            }
        }

        [Fact]
        public void ABuyBasketIsPaidPartlyByVoucherAndReviewed()
        {
            try
            {
                ToPaymentDetails();
                Assert.Contains("postCodeTxtView TextView \"W1T 1AA\"", Phone.Screen());
                Assert.Contains("amountValueTxtView TextView \"£126.00\"", Phone.Screen());

                // The first voucher number is rejected. For the retry, only the number is retyped,
                // so the test relies on the value and expiry fields keeping what was typed before.
                Phone.Tap("addNewVoucher1TxtView");
                Phone.Type("editTextVoucherNumber", "JV999999");
                Phone.Type("editTextVoucherValue", "20");
                Phone.Type("editTextVoucherExpiryDateDD", "31");
                Phone.Type("editTextVoucherExpiryDateMM", "12");
                Phone.Type("editTextVoucherExpiryDateYYYY", "2030");
                Phone.Tap("buttonAddVoucher");
                // Only the start of the snackbar text is matched, because the message goes on past
                // the closing quote.
                Assert.Contains("snackbar: \"Voucher JV999999 is not valid.", Phone.Screen());
                Phone.Type("editTextVoucherNumber", "JV100200");
                Phone.Tap("buttonAddVoucher");
                Assert.IsType<PaymentDetailsActivity>(Phone.Front);
                // The accepted £20 voucher takes the £126 total down to 126 − 20 = 106.
                Assert.Contains("amountValueTxtView TextView \"£106.00\"", Phone.Screen());

                Phone.Row("paymentMethodGridView", 0, "mainitem");
                Phone.Tap("btn_continue");
                Assert.IsType<OrderReviewActivity>(Phone.Front);
                string review = Phone.Screen();
                Assert.Contains("ReviewOrderItemProductName TextView \"" + Tablet + "\"", review);
                // The review splits the £126 into the £20 voucher and £106 on the chosen method.
                Assert.Contains("weSellVoucher TextView \"£20.00\"", review);
                Assert.Contains("weSellCard TextView \"£106.00\"", review);
            }
            finally
            {
                Shopper.Leave();
            }
        }

        [Fact]
        public void CheckoutRefusesAMissingChoiceAndABadAddress()
        {
            try
            {
                ToPaymentDetails();
                // No payment method has been chosen at this point, so Continue has to show the
                // select_paymentMethod string. Comparing against the resource keeps the check
                // valid if the wording changes.
                Phone.Tap("btn_continue");
                Assert.Contains(Phone.Front.GetString(Resource.String.select_paymentMethod), Phone.Screen());

                // The order's address: a postcode the shop cannot read is refused; one from the
                // lookup is kept on the member.
                Phone.Tap("changeAddressTxtView");
                // The '#' makes the postcode unreadable. The test knows it was refused because the
                // address screen stays in front after Next.
                Phone.Type("postcodeEditText", "W1T#1AA");
                Phone.Tap("nextButton");
                Assert.IsType<CheckoutAddressActivity>(Phone.Front);
                Phone.Type("pcaEditText", "W1T");
                Phone.Row("SuggestListView", 1);
                Phone.Tap("nextButton");
                Assert.IsType<PaymentDetailsActivity>(Phone.Front);
                Assert.Contains("streetOneTxtView TextView \"2 High Street\"", Phone.Screen());
                // The kept postcode is read back from the server with GetMemberDetails, not only
                // from the screen.
                Assert.Equal("W1T 1AB", ((RalriLin.Member)Shopper.Server("GetMemberDetails", new { })).Address.Postcode);
            }
            finally
            {
                Shopper.Leave();
            }
        }

        [Fact]
        public void ACardPaymentUnpaidPlacesNoOrderAndOnePaidIsProcessed()
        {
            try
            {
                ToPaymentDetails();
                Phone.Row("paymentMethodGridView", 0, "mainitem");
                Phone.Tap("btn_continue");
                // This first run never marks the order paid, so the payment page is expected to
                // say "Unpaid" and Pay leads to the failure heading.
                Phone.Tap("button_checkoutnow");
                Assert.IsType<WorldpayActivity>(Phone.Front);
                Assert.Contains("Unpaid", Phone.Screen());
                Phone.Tap("worldpayWebview", "Pay");
                Assert.Contains("paymentresult_errorheading TextView \"" + Phone.Front.GetString(Resource.String.paymentresultfailed) + "\"", Phone.Screen());

                // Paid again: the card page answers paid once the test says so.
                Phone.Tap("paymentresult_continueshoppingbutton");
                // The basket is expected to still hold the items after the failed payment. The buy
                // tab is chosen again before checking out a second time.
                Assert.IsType<BasketActivity>(Phone.Front);
                Phone.Row("tabLayoutNormal", Shopper.BuyTab);
                Phone.Tap("btnCheckoutNow");
                Phone.Row("paymentMethodGridView", 0, "mainitem");
                Phone.Tap("btn_continue");
                Phone.Tap("button_checkoutnow");
                // The order number is known only after checkout now is tapped. It has to be posted
                // as paid before Pay is tapped, or the page answers unpaid as in the first run.
                int order = IxtaLialication.Current.CheckoutData.WeSellData.WebOrderNumber;
                Post("test/orders/" + order + "/paid");
                Phone.Tap("worldpayWebview", "Pay");
                Assert.Contains("paymentresult_ordernumber TextView \"Order number: " + order + "\"", Phone.Screen());
                // The basket is fetched from the server after payment, and its buy item list must
                // now be empty.
                var basket = (RalriLin.Messages.Checkout.Basket.BasketData)Shopper.Server("GetBasketItems", new { Mode = 2 });
                Assert.Empty(basket.WeSellItems.BasketItems);
            }
            finally
            {
                Shopper.Leave();
            }
        }

        [Fact]
        public void PayPalAndBarclaysAnswerAsTheirPagesAreSetPaid()
        {
            try
            {
                ToPaymentDetails();
                // Row 1 is the second payment method, and its page is expected to answer unpaid on
                // this first attempt.
                Phone.Row("paymentMethodGridView", 1, "mainitem");
                Phone.Tap("btn_continue");
                Phone.Tap("button_checkoutnow");
                Assert.IsType<PaypalCheckoutActivity>(Phone.Front);
                Phone.Tap("paypalWebView", "Pay");
                Assert.Contains("has not been paid", Phone.Screen());

                Phone.Tap("paymentresult_retrybutton");
                Phone.Row("tabLayoutNormal", Shopper.BuyTab);
                Phone.Tap("btnCheckoutNow");
                // Row 2 is the third method. Its order is set paid before Pay, so only the start
                // of the order number line is checked, since the number itself is not kept.
                Phone.Row("paymentMethodGridView", 2, "mainitem");
                Phone.Tap("btn_continue");
                Phone.Tap("button_checkoutnow");
                Assert.Contains("Barclaycard", Phone.Screen());
                Post("test/orders/" + IxtaLialication.Current.CheckoutData.WeSellData.WebOrderNumber + "/paid");
                Phone.Tap("worldpayWebview", "Pay");
                Assert.Contains("paymentresult_ordernumber TextView \"Order number: ", Phone.Screen());
            }
            finally
            {
                Shopper.Leave();
            }
        }

        [Fact]
        public void ASellBasketIsPostedWithADonationAndItsShippingLabel()
        {
            try
            {
                TestShop.StartAppToHome();
                Shopper.SignIn(Shopper.NewMember());
                // Both items go into the sell side this time, and btnPacknShipUs chooses to post
                // them.
                Shopper.Add("switch", Mario, buy: false);
                Shopper.Add("galaxy", Tablet, buy: false);
                Shopper.OpenBasket(Shopper.SellTab);
                Phone.Tap("btnCheckoutNow");
                Phone.Tap("btnPacknShipUs");

                // A posted sell order needs the choice of what happens to what the shop does not buy.
                Phone.Row("paymentMethodGridView", 0, "mainitem");
                Phone.Tap("btn_continue");
                // The return choice is passed as its visible text in quotes, unlike the view ids
                // used elsewhere in these tests.
                Assert.Contains(Phone.Front.GetString(Resource.String.select_returndeliverytype), Phone.Screen());
                Phone.Tap("\"Send back the items we do not buy\"");
                Phone.Tap("btn_continue");
                Assert.IsType<DonationActivity>(Phone.Front);

                // No more than the order is worth may be given.
                Phone.Type("txtDonateAmount", "500");
                Phone.Tap("btnNext");
                Assert.Contains(Phone.Front.GetString(Resource.String.noqa_donation_over_balance_error), Phone.Screen());
                Phone.Type("txtDonateAmount", "10");
                Phone.Tap("chkGiftAid");
                Phone.Tap("chkAgree");
                Phone.Tap("btnNext");
                Assert.Contains("lanraNiaDonation TextView \"£10.00\"", Phone.Screen());
                Assert.Contains("lanraNiaFinal TextView \"£59.00\"", Phone.Screen());

                // A sell order goes from checkout now straight to PaymentResultActivity, with no
                // payment page in between.
                Phone.Tap("button_checkoutnow");
                Assert.IsType<PaymentResultActivity>(Phone.Front);
                Phone.Tap("btnRoyalmailSelect");
                // Both instruction boxes are ticked before the label is generated.
                Phone.Tap("cbFirstInstruction");
                Phone.Tap("cbSecondInstruction");
                Phone.Tap("btnGenerateLable");
                Assert.Contains("whatTodoWebView WebView page=\"What to do next?", Phone.Screen());
                // The label is searched for under HOME's sdcard/Download folder. Single() throws
                // if there is no match or more than one, so a label left over from an earlier run
                // makes this fail.
                string label = Directory.GetFiles(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "sdcard", "Download"), "Tracked_Returns_label_*.pdf").Single();
                // The check only requires the file's text to begin with the PDF header.
                Assert.StartsWith("%PDF", File.ReadAllText(label));
            }
            finally
            {
                Shopper.Leave();
            }
        }
    }
}
