using System;
using System.Linq;
using AndroidStandIn;
using GarvaNo;
using IxtaLia.Activities;
using IxtaLia.Helpers;
using IxtaLia.Helpers.OAuth.OAuthMessages;
using RalriLin;
using RalriLin.Entities;
using RalriLin.RepositoriesV1;
using Xunit;

namespace IxtaLia.Tests
{
    /// <summary>
    /// The product list: results with prices, sorted, paged on scroll; a box added to the buy or
    /// sell basket (a guest's on the phone, a member's on the server); a price asked for by
    /// e-mail for a box the shop does not buy.
    /// </summary>
    public class ProductListJobTests
    {
        // Searches for text from the home screen and closes the first run's hint over the list.
        internal static void SearchFor(string text)
        {
            Phone.Menu("action_search");
            Phone.Type("SearchText", text);
            Phone.Key("SearchText", "enter");
            if (Phone.Screen().Contains("rlOverlay"))
            {
                Phone.Tap("rlOverlay");
            }
        }

        [Fact]
        public void ResultsAreSortedAndAddedToTheGuestsBaskets()
        {
            TestShop.StartAppToHome();
            SearchFor("smartphones");
            Assert.IsType<ProductListActivity>(Phone.Front);
            string list = Phone.Screen();
            Assert.Contains("smartphones (5)", list);
            Assert.True(list.Contains("£429.00"), list);

            // Price low to high: the Nokia (£35) comes first.
            Phone.Tap("sortLinearLayout");
            Phone.Row("", 2);
            Assert.Contains("Nokia 3310 (2017) Dual SIM, Charcoal", Phone.Screen().Split("[1]")[0]);

            // The Pixel (row 1) to the buy basket, the Samsung (row 2) to the sell basket.
            Phone.Row("SearchRecyclerView", 1, "btn_prices_sell_button");
            Assert.Contains("shoppingalertframelayout", Phone.Screen());
            Phone.Tap("continueshoppingLayout");
            Phone.Row("SearchRecyclerView", 2, "btn_prices_buy_button");
            Assert.Equal("SPIX7A128B", App.Database.GetBasketObjects((int)Mode.WESELL).Single().BoxId);
            Assert.Equal("SSAMS21X128G", App.Database.GetBasketObjects((int)Mode.LANRANIA).Single().BoxId);
        }

        [Fact]
        public void AScrollLoadsTheNextPage()
        {
            TestShop.StartAppToHome();
            SearchFor("a");
            Assert.Contains("a (12)", Phone.Screen());
            Assert.DoesNotContain("[11]", Phone.Screen());
            Phone.Scroll("SearchRecyclerView");
            Assert.Contains("[11]", Phone.Screen());
        }

        [Fact]
        public void OutOfStockButtonsAndThePriceRequestFollowTheBox()
        {
            TestShop.StartAppToHome();
            SearchFor("smartphones");
            string nokia = Phone.Screen().Split("[4]")[1];
            Assert.Contains("txt_status_container", nokia);
            Assert.DoesNotContain("btn_prices_sell_button", nokia);
            Assert.DoesNotContain("btn_prices_buy_button", nokia);

            // The white iPhone has no online stock: it can be sold to the shop, not bought.
            string white = Phone.Screen().Split("[1]")[1].Split("[2]")[0];
            Assert.DoesNotContain("btn_prices_sell_button", white);
            Assert.Contains("btn_prices_buy_button", white);

            Phone.Row("SearchRecyclerView", 4, "linear_prices_request_price");
            Phone.Type("etEmail", "bob-at-mail");
            Phone.Tap("btnSend");
            Assert.Contains(Phone.Front.GetString(Resource.String.emailformaterr), Phone.Screen());
            Phone.Type("etEmail", "bob@mail.example");
            Phone.Tap("btnSend");
            Assert.Contains(Phone.Front.GetString(Resource.String.submitARequestSuccess), Phone.Screen());
        }

        [Fact]
        public void AMembersBoxGoesToTheServerBasket()
        {
            string email = "list-" + Guid.NewGuid().ToString("N") + "@mail.example";
            TestShop.StartAppToHome();
            UserRepository.RegisterNewUser(new Member { Email = email, FirstName = "Lis", AcceptAgreement = 1 }, "secret9").GetAwaiter().GetResult();
            Phone.Menu("action_user");
            Phone.Type("text_email_id", email);
            Phone.Type("text_password", "secret9");
            Phone.Tap("sign_in_button");
            Phone.Back();

            SearchFor("smartphones");
            Phone.Row("SearchRecyclerView", 2, "btn_prices_sell_button");
            Assert.Empty(App.Database.GetBasketObjects((int)Mode.WESELL));
            var member = PreferenceHelper.With(Phone.Front).GetDecryptedString("userDataSerialized", "");
            int memberId = Newtonsoft.Json.JsonConvert.DeserializeObject<Member>(member).MemberId;
            var basket = (RalriLin.Messages.Checkout.Basket.BasketData)UserSession.PerformTask("GetAllBasketItems", new GetBasketParms { MemberId = memberId }, Phone.Front).GetAwaiter().GetResult();
            Assert.Equal("SSAMS21X128G", basket.WeSellItems.BasketItems.Single().BoxId);
        }
    }
}
