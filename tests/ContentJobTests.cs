using AndroidStandIn;
using IxtaLia.Activities;
using IxtaLia.Activities.Content;
using Xunit;

namespace IxtaLia.Tests
{
    /// <summary>
    /// The content pages: the blog, about us with the press clippings and logos, and the CMS
    /// pages (terms, product grading, privacy, repairs, ratings), on the API stand-in's data.
    /// </summary>
    public class ContentJobTests
    {
        [Fact]
        public void TheBlogFeedHasANextPageAndOpensAnArticle()
        {
            TestShop.StartAppToHome();
            Phone.Tap("sb_txt_all_blog");
            Assert.IsType<BlogActivity>(Phone.Front);
            string feed = Phone.Screen();
            Assert.Contains("Retro consoles worth keeping", feed);
            Assert.DoesNotContain("Looking after a camera lens", feed);

            // Scrolled to its end, the feed asks for the next ten (two are left); a second scroll
            // asks for nothing more, so no empty page shows "no data".
            Phone.Scroll("id_list_view");
            Assert.Contains("Smartwatches, second time round", Phone.Screen());
            Phone.Scroll("id_list_view");
            Assert.DoesNotContain("id_nodata_text", Phone.Screen());

            Phone.Row("id_list_view", 10);
            Assert.IsType<BlogDetailActivity>(Phone.Front);
            Assert.Contains("page=\"Looking after a camera lens\\nTuesday, 10 November 2026", Phone.Screen());
        }

        [Fact]
        public void AboutUsOpensItsPagesThePressAndTheLogos()
        {
            TestShop.StartAppToHome();
            // The side menu's entry of the string "blog" opens About us, as the menu wires it.
            Steps.MenuEntry("Who we are");
            Assert.IsType<AboutUsActivity>(Phone.Front);
            string about = Phone.Screen();
            Assert.Contains("We buy and sell second-hand technology.", about);
            // The counterfeit policy is linked in the UK.
            Assert.Contains("txtCounterfeit TextView \"Counterfeit product policy\"", about);

            Phone.Tap("txtJaltenorHistory");
            Assert.IsType<AboutUsCommonActivity>(Phone.Front);
            Assert.Contains("The first store opened in London in 1992", Phone.Screen());
            Phone.Back();

            Phone.Tap("txtPressClippings");
            Assert.IsType<PressFeedActivity>(Phone.Front);
            Assert.Contains("Recycling old phones", Phone.Screen());
            Phone.Row("lvPressClippings", 1);
            Assert.IsType<PressClippingDetailActivity>(Phone.Front);
            Assert.Contains("A new store opens in Madrid\\nSunday, 01 February 2026", Phone.Screen());
            Phone.Back();
            Phone.Back();

            Phone.Tap("txtJalteNorLogos");
            Phone.Tap("id_tvWeb");
            Assert.Contains("opened outside: android.intent.action.VIEW https://uk.static.shop.example/images/logos/JalteNor_Logo_Rich_black_RGB-01.png", Phone.Screen());
        }

        [Fact]
        public void ContentPagesShowTheirCmsTextAndFollowTheirLinks()
        {
            TestShop.StartAppToHome();
            Steps.MenuEntry("Terms and conditions");
            Assert.IsType<TermsAndConditionsActivity>(Phone.Front);
            Assert.Contains("These terms cover buying from us and selling to us.", Phone.Screen());
            // A link of a CMS page to /support/productgrading opens the grading page.
            Phone.Tap("wbJalteNorAboutData", "product grade");
            Assert.IsType<ProductGradingActivity>(Phone.Front);
            Assert.Contains("Grade A: as new.", Phone.Screen());
            Phone.Back();
            Phone.Back();

            Steps.MenuEntry("Privacy policy");
            Assert.Contains("We keep your details safe", Phone.Screen());
            Phone.Back();

            // Repairs puts two CMS texts together: its title, then its body.
            Steps.MenuEntry("Repairs");
            Assert.Contains("page=\"Repairs\\nAsk in store about repairs.\"", Phone.Screen());
            Phone.Back();
            Phone.Back();

            // A blog post's link to a box's reviews opens the ratings page under the box's name.
            Phone.Tap("sb_txt_all_blog");
            Phone.Row("id_list_view", 0);
            Phone.Tap("id_blog_details", "Read the reviews");
            Assert.IsType<BazaarVoiceData>(Phone.Front);
            Assert.Contains("tvSubtitle TextView \"Apple iPhone 13 128GB Black\"", Phone.Screen());

            // Gift aid, as a trade-in's donation screen opens it.
            var front = Phone.Front;
            var giftAid = new Android.Content.Intent(front, typeof(GiftAidActivity));
            giftAid.PutExtra("dataContent", ".m.store.example/Buy/giftaid");
            giftAid.PutExtra("contentKey", "donation/giftaid/body");
            giftAid.PutExtra("Title", "Gift Aid");
            front.RunOnUiThread(() => front.StartActivity(giftAid));
            Phone.Wait();
            Assert.IsType<GiftAidActivity>(Phone.Front);
            Assert.Contains("Gift Aid adds 25p to every pound you give", Phone.Screen());
        }
    }

    /// <summary>
    /// What a person does often in these tests: a side menu entry, the last toast, a region.
    /// </summary>
    static class Steps
    {
        // Taps the side menu's entry of this text on the home screen (opening the menu first if
        // it is closed: it stays open under a screen opened from it).
        public static void MenuEntry(string text)
        {
            if (!Phone.Screen().Contains("menuList ListView"))
            {
                Phone.Menu("home");
            }
            Phone.Tap("\"" + text + "\"");
        }

        public static string Toast()
        {
            var match = System.Text.RegularExpressions.Regex.Match(Phone.Screen(), "toast: (\".*\")");
            return match.Success ? match.Groups[1].Value : null;
        }

        // Chooses the region of row n of the settings' list (alphabetical: 4 Italy, 6
        // Netherlands, 9 Spain, 10 UK); the app starts again in it.
        public static void Region(int n)
        {
            MenuEntry("Settings");
            Phone.Tap("txtvwSelectCountry");
            Phone.Row("countryListView", n);
        }
    }
}
