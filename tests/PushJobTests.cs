using System;
using System.Linq;
using AndroidStandIn;
using IxtaLia.Activities;
using IxtaLia.Activities.Content;
using IxtaLia.Activities.MyAccount;
using IxtaLia.Helpers;
using RalriLin;
using RalriLin.RepositoriesV1;
using Xunit;

namespace IxtaLia.Tests
{
    /// <summary>
    /// Push messages as the app's messaging service gets them: the notifications they post and the
    /// screens a tap opens, the silent ones (caches cleared, sign-out, settings fetched again), and
    /// a minimum version above the app's that locks it behind the update dialog.
    /// </summary>
    public class PushJobTests
    {
        // A push message of KEY=VALUE pairs.
        public static void Push(params string[] pairs)
        {
            Phone.Push(pairs.Select(p => p.Split('=', 2)).ToDictionary(kv => kv[0], kv => kv[1]));
        }

        [Fact]
        public void ANotificationTappedOpensTheListTheArticleOrTheApp()
        {
            TestShop.StartAppToHome();
            // The shop sends to a country's topic; the app hears its own country's.
            Push("from=/topics/ES", "notification_group=product_listing", "title=Ofertas", "message=Solo en España", "search=ps5");
            Assert.DoesNotContain("notification 3000", Phone.Screen());
            Push("from=/topics/UK", "notification_group=product_listing", "title=PS5 games", "message=New this week", "search=ps5");
            Push("notification_group=blog_detail", "title=On the blog", "message=Games for winter", "blog_id=b2");
            string tray = Phone.Screen();
            Assert.Contains("notification 3000: \"PS5 games\" \"New this week\"", tray);
            Assert.Contains("notification 4000: \"On the blog\" \"Games for winter\"", tray);

            Phone.Notification(3000);
            Assert.IsType<ProductListActivity>(Phone.Front);
            Assert.Contains("\"Gran Turismo 7 (PS5)\"", Phone.Screen());
            Phone.Back();
            Phone.Notification(4000);
            Assert.IsType<BlogDetailActivity>(Phone.Front);
            Assert.Contains("Five games to play this winter", Phone.Screen());

            // A plain notification opens the app from its start, which shows the home screen.
            Phone.Back();
            Phone.Menu("action_search");
            Push("title=Hello", "body=Come back soon");
            Phone.Notification(10);
            Assert.IsType<HomeActivity>(Phone.Front);
        }

        [Fact]
        public void TheServiceDropsIncompleteMessagesAndRunsTheSilentOnes()
        {
            TestShop.StartAppToHome();
            // A product without its box, a message without a title, a group it does not know.
            Push("notification_group=product_detail", "title=A deal", "message=No box named");
            Push("notification_group=product_listing", "message=No title", "search=ps5");
            Push("notification_group=weekly_offer", "title=Offer", "message=Unknown group");
            Assert.DoesNotContain("notification ", Phone.Screen());

            var preferences = PreferenceHelper.With(Phone.Front);
            Assert.NotNull(preferences.GetString("hotProductsCache", null));
            Assert.NotNull(preferences.GetString("blogFeedDataCache", null));
            Push("notification_group=cache_clear");
            Assert.Null(preferences.GetString("hotProductsCache", null));
            Assert.Null(preferences.GetString("blogFeedDataCache", null));

            string email = "push-" + Guid.NewGuid().ToString("N") + "@mail.example";
            UserRepository.RegisterNewUser(new Member { Email = email, FirstName = "Pat", AcceptAgreement = 1 }, "secret9").GetAwaiter().GetResult();
            Phone.Menu("action_user");
            Phone.Type("text_email_id", email);
            Phone.Type("text_password", "secret9");
            Phone.Tap("sign_in_button");
            Assert.IsType<MyAccountActivity>(Phone.Front);
            Push("notification_group=logout");
            Phone.Back();
            Phone.Menu("action_user");
            Assert.IsType<UserSignInSignUpActivity>(Phone.Front);
        }

        [Fact]
        public void AConfigMessageFetchesTheSettingsTheAppStartedWithout()
        {
            var shop = new ReceiverJobTests.ShopLater();
            shop.Up();
            // The app's settings are the one configuration it runs.
            Push("notification_group=config_fetchg", "config_to_run=homeBanners");
            Phone.Menu("action_search");
            Assert.DoesNotContain("action_user", Phone.Screen());
            Phone.Back();
            Push("notification_group=config_fetchg", "config_to_run=appSettings");
            Phone.Menu("action_search");
            Assert.Contains("action_user \"My account\"", Phone.Screen());
        }

        [Fact]
        public void AMinimumVersionAboveTheAppsLocksItBehindTheUpdateDialog()
        {
            TestShop.StartAppToHome();
            // Version 1 is the app's own: the message is an ordinary notification to the store.
            Push("notification_group=app_update", "title=Update ready", "message=Version 1 is out", "minVersion=1");
            Phone.Notification(1000);
            Assert.Contains("opened outside: android.intent.action.VIEW market://details?id=com.ixtalia.app", Phone.Screen());
            // A version that is no number drops the message.
            Push("notification_group=app_update", "title=Update", "message=Please update", "minVersion=two");
            Assert.DoesNotContain("dialog:", Phone.Screen());

            Push("notification_group=app_update", "title=Update", "message=Please update", "minVersion=2");
            Assert.IsType<HomeActivity>(Phone.Front);
            string locked = Phone.Screen();
            Assert.Contains("dialog: AlertDialog title=\"Update needed\" buttons: [Update]", locked);
            Assert.DoesNotContain("notification 1000", locked);
            Phone.Back();
            Assert.Contains("title=\"Update needed\"", Phone.Screen());
            Phone.Dialog("Update");
            Assert.Contains("opened outside: android.intent.action.VIEW market://details?id=com.ixtalia.app", Phone.Screen());
        }

        [Fact]
        public void TheShopsSettingsCanAskForTheUpdateToo()
        {
            TestShop.StartAppToHome();
            // Mexico's settings ask for version 2.
            Steps.Region(5);
            Assert.IsType<HomeActivity>(Phone.Front);
            Assert.Contains("dialog: AlertDialog title=\"Update needed\" buttons: [Update]", Phone.Screen());
        }
    }
}
