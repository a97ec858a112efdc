/*
 * Exercises the product list's filter screen against a search for "a", which lists twelve products
 * before any filter. Each filter is set on the filter screen and applied. The test then reads the
 * count beside the search term to see the list narrow. Clearing must bring the count back to
 * twelve.
 */
using AndroidStandIn;
using IxtaLia.Activities;
using IxtaLia.Activities.ProductListing;
using Xunit;

namespace IxtaLia.Tests
{
    /// <summary>
    /// The product list's filters: stock and online, category, attribute, price range and
    /// stores (chosen or nearby) narrow the list; clearing them brings it back.
    /// </summary>
    public class FilterJobTests
    {
        [Fact]
        public void FiltersNarrowTheListAndClearingRestoresIt()
        {
            TestShop.StartAppToHome();
            ProductListJobTests.SearchFor("a");
            // The heading shows the search term with its number of results, which every later
            // check reads.
            Assert.Contains("a (12)", Phone.Screen());

            Phone.Tap("btnFilter");
            Assert.IsType<ProductListFilterActivity>(Phone.Front);
            // In stock online drops the list from twelve to ten, and one product among those
            // removed is checked to be gone.
            Phone.Tap("inStockOnlineLinearLayout");
            Phone.Tap("btnApply");
            Assert.Contains("a (10)", Phone.Screen());
            Assert.DoesNotContain("Sony PlayStation 5", Phone.Screen());

            Phone.Tap("btnFilter");
            Phone.Tap("btnClear");
            Assert.Contains("a (12)", Phone.Screen());

            // Two categories.
            Phone.Tap("btnFilter");
            Phone.Tap("selectCategoriesLinearLayout");
            Assert.IsType<ProductListFilterValuesActivity>(Phone.Front);
            // Two category rows are ticked. The first apply returns to the filter screen, which
            // shows both names; the second applies the filter to the list.
            Phone.Row("genericListView", 4, "filterAttribueValueCheckBox");
            Phone.Row("genericListView", 6, "filterAttribueValueCheckBox");
            Phone.Tap("btnApply");
            Assert.Contains("\"Smartphones, Tablets\"", Phone.Screen());
            Phone.Tap("btnApply");
            Assert.Contains("a (7)", Phone.Screen());

            // Then the colour black and £200 to £400: the Pixel only.
            Phone.Tap("btnFilter");
            Phone.Tap("selectAttributeLinearLayout");
            Phone.Row("genericListView", 0, "filterAttribueValueCheckBox");
            Phone.Tap("btnApply");
            // The slider takes its lower and upper bounds as typed text separated by a space.
            Phone.Type("priceRangeSlider", "200 400");
            Phone.Tap("btnApply");
            string filtered = Phone.Screen();
            Assert.Contains("a (1)", filtered);
            Assert.Contains("Google Pixel 7a 128GB Charcoal, Unlocked", filtered);

            Phone.Tap("btnFilter");
            Phone.Tap("btnClear");
            Assert.Contains("a (12)", Phone.Screen());
            // After clearing, the filter button's label reads plain Filter again.
            Assert.Contains("btnFilterData TextView \"Filter\"", Phone.Screen());
        }

        [Fact]
        public void ThePriceClearLinkGivesBackTheWholeRange()
        {
            TestShop.StartAppToHome();
            ProductListJobTests.SearchFor("a");
            Phone.Tap("btnFilter");
            Phone.Type("priceRangeSlider", "150 250");
            Phone.Tap("btnApply");
            Assert.Contains("a (3)", Phone.Screen());

            Phone.Tap("btnFilter");
            // The clear link beside the price range resets it, and applying then gives back all
            // twelve.
            Phone.Tap("priceRangeClearTextView");
            Phone.Tap("btnApply");
            Assert.Contains("a (12)", Phone.Screen());
        }

        [Fact]
        public void StoresNarrowTheListByTheirStock()
        {
            TestShop.StartAppToHome();
            ProductListJobTests.SearchFor("a");

            // Manchester holds five of the twelve.
            Phone.Tap("btnFilter");
            Phone.Tap("selectStoresLinearLayout");
            Phone.Row("genericListView", 3, "filterAttribueValueCheckBox");
            Phone.Tap("btnApply");
            // Apply is tapped twice: first to leave the store list, then to leave the filter
            // screen.
            Phone.Tap("btnApply");
            Assert.Contains("a (5)", Phone.Screen());

            // The stores near the phone (the two London ones) hold ten.
            Phone.Tap("btnFilter");
            Phone.Tap("selectStoresLinearLayout");
            Phone.Row("genericListView", 0, "filterAttribueValueCheckBox");
            Phone.Tap("btnApply");
            // The phone's position is set before nearby stores is tapped, because that option
            // picks stores by it; near central London it picks the two London stores.
            Phone.Location(51.50, -0.15);
            Phone.Tap("nearbyStoresLinearLayout");
            Assert.Contains("\"London - Hammersmith, London - Tottenham Court Road\"", Phone.Screen());
            Phone.Tap("btnApply");
            Assert.Contains("a (10)", Phone.Screen());
        }
    }
}
