using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarvaNo;
using GarvaNo.Data;
using GarvaNo.Entities;
using RalriLin.Entities;
using SQLite;
using Xamarin.Forms;
using Xunit;

namespace IxtaLia.Tests
{
    /// <summary>
    /// The app's local database (GarvaNo.App.Database): what is stored comes back.
    /// </summary>
    public class LocalDatabaseTests
    {
        public LocalDatabaseTests()
        {
            TestDatabase.Use();
        }

        [Fact]
        public void StoredValuesComeBack()
        {
            var db = App.Database;

            // A metadata value is read back by its key, and saving the key again replaces it.
            Assert.Null(db.GetJalteNorMetaData("CountryCode"));
            db.SaveJalteNorMetaData(new JalteNorMetaData { Key = "CountryCode", Value = "UK" });
            db.SaveJalteNorMetaData(new JalteNorMetaData { Key = "CountryCode", Value = "ES" });
            Assert.Equal("ES", db.GetJalteNorMetaData("CountryCode").Value);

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

    /// <summary>
    /// Points the database at a fresh file holding the seed tables, through the same
    /// DependencyService lookup the app uses.
    /// </summary>
    class TestDatabase : ISQLite
    {
        static readonly string path = Path.Combine(Path.GetTempPath(), "garvano-test-" + Guid.NewGuid() + ".sqlite");

        public string GetDatabasePath() => path;

        static bool registered;

        public static void Use()
        {
            lock (path)
            {
                if (!registered)
                {
                    Device.PlatformServices = new NoPlatform();
                    DependencyService.Register<ISQLite, TestDatabase>();
                    registered = true;
                }
                File.Delete(path);
                using (var db = new SQLiteConnection(path))
                {
                    db.CreateTable<RecentBox>();
                    db.CreateTable<SaveForLater>();
                }
            }
        }
    }
}
