using System.Linq;
using AndroidStandIn;
using GarvaNo;
using IxtaLia.Activities;
using Xunit;

namespace IxtaLia.Tests
{
    /// <summary>
    /// The search: suggestions while typing, results of a text, the recent searches kept and
    /// cleared; an empty query does nothing.
    /// </summary>
    public class SearchJobTests
    {
        [Fact]
        public void TypingSuggestsAndSearchingShowsTheResults()
        {
            TestShop.StartAppToHome();
            Phone.Menu("action_search");
            Assert.IsType<SearchActivity>(Phone.Front);

            Phone.Type("SearchText", "iph");
            string suggestions = Phone.Screen();
            Assert.Contains("Apple iPhone 13 128GB Black, Unlocked", suggestions);
            Assert.Contains("Apple iPhone 13 128GB White, Unlocked", suggestions);

            // Deleting the text brings back the voice and scan buttons and the recent searches.
            Phone.Type("SearchText", "");
            string cleared = Phone.Screen();
            Assert.Contains("VoiceSearch ImageView", cleared);
            Assert.Contains("RecentSearchListView ListView", cleared);

            Phone.Type("SearchText", "apple");
            Phone.Key("SearchText", "enter");
            Assert.IsType<ProductListActivity>(Phone.Front);
            string results = Phone.Screen();
            Assert.Contains("apple (3)", results);
            Assert.Contains("Apple iPad Air 4th Gen 64GB Silver, WiFi", results);
        }

        [Fact]
        public void RecentSearchesAreKeptAndClearedAndAnEmptyQueryIsRefused()
        {
            TestShop.StartAppToHome();
            Phone.Menu("action_search");

            // Nothing typed: the key does nothing.
            Phone.Key("SearchText", "enter");
            Assert.IsType<SearchActivity>(Phone.Front);

            // A search with exactly one result opens that product's page.
            Phone.Type("SearchText", "zelda");
            Phone.Key("SearchText", "enter");
            Assert.IsType<ProductInfoActivity>(Phone.Front);
            Phone.Back();
            Phone.Type("SearchText", "Canon");
            Phone.Key("SearchText", "enter");
            Phone.Back();
            Phone.Type("SearchText", "ZELDA");
            Phone.Key("SearchText", "enter");
            Phone.Back();

            // The same search in another case is kept once, newest first.
            Assert.Equal(new[] { "Canon", "ZELDA" }, App.Database.GetRecentBoxSearches().Select(b => b.BoxName));
            Phone.Back();
            Phone.Menu("action_search");
            string recent = Phone.Screen();
            Assert.True(recent.IndexOf("\"ZELDA\"") < recent.IndexOf("\"Canon\""));

            // A recent search goes back into the box; "clear all" forgets them all.
            Phone.Row("RecentSearchListView", 1, "txtRecentSearch");
            Assert.Contains("SearchText EditText \"Canon\"", Phone.Screen());
            Phone.Tap("SearchCancelImage");
            Phone.Tap("ClearAll");
            Assert.Empty(App.Database.GetRecentBoxSearches());
        }
    }
}
