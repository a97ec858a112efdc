using System.Collections.Generic;
using System.Linq;
using GarvaNo;
using GarvaNo.Entities;
using RalriLin.Entities;
using Xunit;

namespace IxtaLia.Tests
{
    /// <summary>
    /// The app's local database (GarvaNo.App.Database, on the seed copied at first run): what is
    /// stored comes back.
    /// </summary>
    public class LocalDatabaseTests
    {
        [Fact]
        public void StoredValuesComeBack()
        {
            TestShop.StartApp();
            var db = App.Database;

            // A metadata value is read back by its key, and saving the key again replaces it.
            Assert.Null(db.GetJalteNorMetaData("LastSeen"));
            db.SaveJalteNorMetaData(new JalteNorMetaData { Key = "LastSeen", Value = "1" });
            db.SaveJalteNorMetaData(new JalteNorMetaData { Key = "LastSeen", Value = "2" });
            Assert.Equal("2", db.GetJalteNorMetaData("LastSeen").Value);

            // Recent searches are replaced as a whole.
            db.InsertRecentBoxSearch(new List<RecentBox> { new RecentBox { BoxName = "phone" }, new RecentBox { BoxName = "game" } });
            db.InsertRecentBoxSearch(new List<RecentBox> { new RecentBox { BoxName = "camera" } });
            Assert.Equal(new[] { "camera" }, db.GetRecentBoxSearches().Select(b => b.BoxName));

            // A save-for-later item is found whatever the case of its id, once only, and is gone
            // after it is deleted.
            db.AddToSaveForLater("SBOX1");
            db.AddToSaveForLater("sbox1");
            Assert.Single(db.GetAllWishListItems());
            Assert.NotNull(db.GetWishListItems("Sbox1"));
            db.DeleteSaveForLaterItem("SBOX1");
            Assert.Null(db.GetWishListItems("sbox1"));
        }
    }
}
