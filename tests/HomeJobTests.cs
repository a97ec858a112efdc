using AndroidStandIn;
using GarvaNo;
using IxtaLia.Activities;
using IxtaLia.Activities.Content;
using Xunit;

namespace IxtaLia.Tests
{
    /// <summary>
    /// The home screen: the shop's banners, carousels, blog teasers and announcement; a product
    /// opens its page, the heart saves it for later and takes it off again, "view all" opens the
    /// blog.
    /// </summary>
    public class HomeJobTests
    {
        [Fact]
        public void HomeShowsTheShopAndItsProductsOpenAndAreSavedForLater()
        {
            TestShop.StartAppToHome();
            string home = Phone.Screen();
            Assert.Contains("banners/phones.jpg", home);
            Assert.Contains("Apple iPhone 13 128GB Black, Unlocked", home);
            Assert.Contains("Five games to play this winter", home);
            Assert.Contains("Stores open late on Thursdays.", home);

            // The heart of the first hot product saves it (as a guest, on the phone), and again
            // takes it off.
            Phone.Row("rv_detail_hot_product", 0, "imgHeart");
            Assert.NotNull(App.Database.GetWishListItems("SAPL13X128B"));
            Assert.Contains("heart_filled", Phone.Screen());
            Phone.Row("rv_detail_hot_product", 0, "imgHeart");
            Assert.Null(App.Database.GetWishListItems("SAPL13X128B"));

            Phone.Row("rv_detail_top_seller", 1);
            Assert.IsType<ProductInfoActivity>(Phone.Front);
            Assert.Contains("The Legend of Zelda: Breath of the Wild (Switch)", Phone.Screen());

            Phone.Back();
            Phone.Tap("sb_txt_all_blog");
            Assert.IsType<BlogActivity>(Phone.Front);
        }

        [Fact]
        public void ADismissedAnnouncementStaysAwayForItsHours()
        {
            string phone = TestShop.StartAppToHome();
            Phone.Tap("im_announcementCross");
            Assert.DoesNotContain("Stores open late on Thursdays.", Phone.Screen());

            // Started again within the settings' frequency (an hour), the announcement is not
            // shown; once the dismissal is older than that, it is.
            TestShop.StartApp(phone);
            Assert.DoesNotContain("Stores open late on Thursdays.", Phone.Screen());
            App.Database.SaveJalteNorMetaData(new GarvaNo.Entities.JalteNorMetaData { Key = "AnnouncementHoursShown", Value = System.DateTime.Now.AddHours(-2).ToString() });
            App.Database.SaveJalteNorMetaData(new GarvaNo.Entities.JalteNorMetaData { Key = "AnnouncementShown", Value = System.DateTime.Now.AddHours(-2).ToString() });
            TestShop.StartApp(phone);
            Assert.Contains("Stores open late on Thursdays.", Phone.Screen());
        }
    }
}
