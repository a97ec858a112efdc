using System;
using AndroidStandIn;
using GarvaNo;
using GarvaNo.Entities;
using IxtaLia.Activities;
using Xunit;

namespace IxtaLia.Tests
{
    /// <summary>
    /// The side menu: the server's super-categories (kept 24 hours in the local database), then a
    /// super-category's product lines and categories; a category opens its product list.
    /// </summary>
    public class MenuJobTests
    {
        [Fact]
        public void ACategoryOfTheMenuOpensItsProducts()
        {
            TestShop.StartAppToHome();
            Phone.Menu("home");
            Assert.Contains("\"Cameras\"", Phone.Screen());

            Phone.Row("menuList", 1);
            Phone.Row("list", 0);
            Assert.Contains("\"PS5 Games\"", Phone.Screen());
            Phone.Row("list", 2);

            Assert.IsType<ProductListActivity>(Phone.Front);
            string list = Phone.Screen();
            Assert.Contains("PS5 Games (1)", list);
            Assert.Contains("Gran Turismo 7 (PS5)", list);
        }

        [Fact]
        public void TheSuperCategoriesAreTakenFromThePhoneForADay()
        {
            string phone = TestShop.StartAppToHome();
            var stored = App.Database.GetSuperCategories();
            stored[0].SuperCatFriendlyName = "Phones (kept)";
            App.Database.UpdateSuperCategories(stored);

            // Within 24 hours of the last sync the menu is built from the phone's copy...
            TestShop.StartApp(phone);
            Phone.Menu("home");
            Assert.Contains("\"Phones (kept)\"", Phone.Screen());

            // ...after that, from the server again.
            App.Database.SaveJalteNorMetaData(new JalteNorMetaData { Key = "SuperCatLastSynced", Value = DateTime.Now.AddHours(-25).ToString() });
            TestShop.StartApp(phone);
            Phone.Menu("home");
            string menu = Phone.Screen();
            Assert.DoesNotContain("Phones (kept)", menu);
            Assert.Contains("\"Phones & Tablets\"", menu);
        }

        [Fact]
        public void TheRateEntryOfTheMenuOpensADialogWhoseChoicesShowTheirWords()
        {
            TestShop.StartAppToHome();
            Phone.Menu("home");
            Phone.Tap("\"Rate JalteNor\"");

            string dialog = Phone.Screen();
            Assert.Contains("link_not_rate TextView \"Not now\"", dialog);
            Assert.Contains("link_happy_about_app TextView \"I am not happy with the app\"", dialog);
            Assert.Contains("link_be_rated TextView \"I love the app\"", dialog);
        }
    }
}
