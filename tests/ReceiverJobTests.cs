using System;
using System.Net;
using System.Net.Sockets;
using AndroidStandIn;
using IxtaLia.Activities;
using IxtaLia.Activities.OnBoarding;
using IxtaLia.Api;
using RalriLin;
using RalriLin.Common;
using RalriLin.RepositoriesV1;
using Xunit;

namespace IxtaLia.Tests
{
    /// <summary>
    /// The broadcasts the screens hear: settings loaded after the start rebuild the menus, and the
    /// basket loaded at sign-in shows on the basket's badge.
    /// </summary>
    public class ReceiverJobTests
    {
        /// <summary>
        /// Starts the app on a fresh phone while its shop server is not up yet (nothing answers at
        /// its address), to the home screen; the server it comes up with later, started by Up().
        /// </summary>
        public sealed class ShopLater
        {
            readonly int port;

            public ShopLater()
            {
                _ = TestShop.Url;
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                Environment.SetEnvironmentVariable(Constants.ServiceAddressVariable, "http://127.0.0.1:" + port + "/");
                try
                {
                    TestShop.StartApp();
                }
                finally
                {
                    Environment.SetEnvironmentVariable(Constants.ServiceAddressVariable, TestShop.Url);
                }
                while (Phone.Front is OnBoardingActivity)
                {
                    Phone.Tap("onBoardingNextBtn");
                }
            }

            public void Up()
            {
                ApiServer.Start(port).GetAwaiter().GetResult();
            }
        }

        [Fact]
        public void SettingsLoadedAfterTheStartRebuildTheMenus()
        {
            var shop = new ShopLater();
            Assert.IsType<HomeActivity>(Phone.Front);
            string start = Phone.Screen();
            Assert.Contains("btnRefresh Button \"Retry\"", start);
            Assert.DoesNotContain("action_user", start);

            // Retry while the server is still down changes nothing.
            Phone.Tap("btnRefresh");
            Assert.Contains("btnRefresh Button \"Retry\"", Phone.Screen());

            shop.Up();
            Phone.Tap("btnRefresh");
            Assert.Contains("action_user \"My account\"", Phone.Screen());
            Phone.Menu("home");
            string menu = Phone.Screen();
            Assert.Contains("lbListHeader TextView \"Phones & Tablets\"", menu);
            Assert.Contains("tvFooterTextView TextView \"My account\"", menu);
        }

        [Fact]
        public void ABasketLoadedAtSignInShowsOnTheBadge()
        {
            string email = "badge-" + Guid.NewGuid().ToString("N") + "@mail.example";
            TestShop.StartAppToHome();
            UserRepository.RegisterNewUser(new Member { Email = email, FirstName = "Bea", AcceptAgreement = 1 }, "secret9").GetAwaiter().GetResult();
            Account.SignIn(email);
            ProductListJobTests.SearchFor("smartphones");
            Phone.Row("SearchRecyclerView", 0, "btn_prices_buy_button");
            Phone.Menu("action_user");
            Phone.Tap("myAccount_logoutButton");
            Assert.Contains("action_basket \"Basket\"\n", Phone.Screen().Replace("\r", ""));

            // Signed in again on the phone, the member's basket on the server is loaded.
            Account.SignIn(email);
            Assert.IsType<MyAccountActivity>(Phone.Front);
            Assert.Contains("action_basket \"Basket\" @drawable/ic_basket_orange", Phone.Screen());
        }
    }
}
