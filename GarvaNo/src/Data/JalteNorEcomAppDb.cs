/*
 * Keeps the app's local data in one SQLite file whose path comes from the platform's ISQLite
 * service, found through the Xamarin.Forms DependencyService. The data covers metadata entries,
 * recent box and store searches, the super category, product line and category menu, stores, the
 * wish list, membership cards, basket rows and content. Every method opens its own
 * SQLiteConnection in a using block and disposes it before returning, so no connection outlives a
 * call. Every method except the Create...Table helpers holds one static lock while it works.
 * Tables for metadata, the wish list, membership cards, basket items and recent stores are created
 * on demand by those helpers, which readers call before querying. Replacement methods clear a
 * table and then insert the new rows.
 */
using RalriLin.Entities;
using GarvaNo.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Xamarin.Forms;
using RalriLin.EntitiesV1.Stores;
using RalriLin.EntitiesV1.Content;
using RalriLin.EntitiesV1.Checkout.Basket;
using RalriLin.EntitiesV1.Members;
using System.Linq.Expressions;
using RalriLin.EntitiesV1;
using RalriLin.EntitiesV1.BackInStock;

/// <summary>
/// This file is used to write all DB interaction logic. Please add all the new db interaction methods here.
/// </summary>

namespace GarvaNo.Data
{
    /// <summary>
    /// Instances hold no state of their own, and the lock is static, so any number of instances
    /// share one lock over the same database file.
    /// </summary>
    public class JalteNorEcomAppDb
    {
        /// <summary>
        /// Shared by every instance and taken by every public method except the Create...Table
        /// helpers. C# locks are re-entrant for the owning thread, so a locked method can call
        /// another locked method here without deadlocking.
        /// </summary>
        static object locker = new object();

        /// <summary>
        /// Does nothing; each method opens its own connection, so there is nothing to set up.
        /// </summary>
        public JalteNorEcomAppDb()
        {
        }

        /// <summary>
        ///  Gets the MetaData data for latest update.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>JalteNorMetaData.</returns>
        public JalteNorMetaData GetJalteNorMetaData(string key)
        {
            lock (locker)
            {
                // The using block disposes the connection when the block exits, including when the
                // return inside it leaves early.
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    // Runs before the query so that on first use the table exists and the select
                    // has something to read.
                    CreateJalteNorMetaDataTable();
                    // The Where filter runs in SQL and ToList loads the matches; FirstOrDefault
                    // then gives the first one, or null when no row has this key.
                    return (from i in database.Table<JalteNorMetaData>().Where(i => i.Key == key).ToList() select i).FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Returns the number of rows InsertOrReplace reports as written.
        /// </summary>
        public int SaveJalteNorMetaData(JalteNorMetaData jaltenorMetaData)
        {
            lock (locker)
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    // InsertOrReplace keys on the entity's primary key, so saving an existing key
                    // overwrites that row. This method does not create the table, so a save before
                    // any GetJalteNorMetaData call relies on the table already existing.
                    return database.InsertOrReplace(jaltenorMetaData);
                }
            }
        }

        /// <summary>
        /// Returns every stored recent box search in storage order. The table is not created here,
        /// so it must already exist.
        /// </summary>
        public List<RecentBox> GetRecentBoxSearches()
        {
            lock (locker)
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    return (from i in database.Table<RecentBox>()
                            select i).ToList();
                }
            }
        }

        /// <summary>
        ///  deletes the recentsearch This will delete all the recentsearch.
        /// </summary>
        public void DeleteRecentBoxSearch()
        {
            lock (locker)
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    // Query is used only to run the DELETE; the empty result it returns is
                    // discarded, and every row is removed.
                    database.Query<RecentBox>("DELETE FROM [RecentBox]");
                }
            }
        }

        /// <summary>
        /// Inserts the recentsearch into the database
        /// </summary>
        /// <param name="recentBoxSearchList">The recent box search list.</param>
        /// <returns>System.Int32.</returns>
        public int InsertRecentBoxSearch(List<RecentBox> recentBoxSearchList)
        {
            lock (locker)
            {
                // Calls the locked delete while this thread already holds the lock, which the
                // re-entrant lock allows. The delete runs and commits on its own connection before
                // any insert, so the old searches are gone even if an insert later fails.
                DeleteRecentBoxSearch();
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    // Rows are inserted one at a time with no transaction, so each insert is
                    // written on its own.
                    foreach (RecentBox recentBox in recentBoxSearchList)
                    {
                        database.Insert(recentBox);
                    }
                }
            }
            // Always returns 0, whatever the number of rows inserted.
            return 0;
        }

        /// <summary>
        /// updates the recentsearch
        /// </summary>
        /// <param name="recentBoxSearchList">The recent box search list.</param>
        public void UpdateRecentBoxSearch(List<RecentBox> recentBoxSearchList)
        {
            lock (locker)
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    // The delete and all inserts are committed together. Example: passing three
                    // searches leaves exactly those three rows; an empty list leaves the table
                    // empty.
                    database.BeginTransaction();
                    database.DeleteAll<RecentBox>();
                    foreach (RecentBox recentBox in recentBoxSearchList)
                    {
                        database.Insert(recentBox);
                    }
                    database.Commit();
                }
            }
        }

        public List<SuperCategory> GetSuperCategories()
        {
            lock (locker)
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    // Returns every super category row in storage order, with no filter and no
                    // sort.
                    return (from i in database.Table<SuperCategory>()
                            select i).ToList();
                }
            }
        }

        /// <summary>
        /// updates supercategories
        /// </summary>
        /// <param name="superCategories">The super categories.</param>
        public void UpdateSuperCategories(List<SuperCategory> superCategories)
        {
            lock (locker)
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    // Replaces the whole table in one transaction: all old rows are deleted, then
                    // each given super category is inserted.
                    database.BeginTransaction();
                    database.DeleteAll<SuperCategory>();
                    foreach (SuperCategory superCategory in superCategories)
                    {
                        database.Insert(superCategory);
                    }
                    database.Commit();
                }
            }
        }

        /// <summary>
        /// Gets product lines
        /// </summary>
        /// <param name="scid">The super category identifier.</param>
        /// <returns></returns>
        public List<ProductLine> GetProductLine(int scid)
        {
            lock (locker)
            {
                List<ProductLine> productLineData;
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    // Any scid of 0 or below means no filter, so all product lines are loaded.
                    // Both branches load rows with ToList first and then sort them by
                    // ProductLineName in memory.
                    if (scid > 0)
                        productLineData = (from i in database.Table<ProductLine>().Where(i => i.SuperCatId == scid).ToList()
                                           orderby i.ProductLineName
                                           select i).ToList();
                    else
                        productLineData = (from i in database.Table<ProductLine>().Select(i => i).ToList()
                                           orderby i.ProductLineName
                                           select i).ToList();

                    // Runs one extra query per product line to fill its CategoryList with the
                    // categories whose ProductLineId matches, sorted by CategoryFriendlyName.
                    // Example: scid 3 with two lines returns those two lines, each carrying its
                    // own sorted categories, after three queries in all.
                    foreach (ProductLine item in productLineData)
                    {
                        item.CategoryList = (from i in database.Table<Category>().Where(i => i.ProductLineId == item.ProductLineId).ToList()
                                             orderby i.CategoryFriendlyName
                                             select i).ToList();
                    }
                }
                // The list is returned after the connection is disposed; its objects are already
                // loaded in memory, so they need no open connection.
                return productLineData;
            }
        }

        /// <summary>
        /// updates productlines
        /// </summary>
        /// <param name="productLines">The product lines.</param>
        public void UpdateProductLines(List<ProductLine> productLines)
        {
            lock (locker)
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    // Replaces every product line in one transaction. Categories are stored
                    // separately and are not touched here.
                    database.BeginTransaction();
                    database.DeleteAll<ProductLine>();
                    foreach (ProductLine productLine in productLines)
                    {
                        database.Insert(productLine);
                    }
                    database.Commit();
                }
            }
        }

        /// <summary>
        /// updates product categories
        /// </summary>
        /// <param name="categories">The categories.</param>
        public void UpdateCategories(List<Category> categories)
        {
            lock (locker)
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    // Replaces every category in one transaction. GetProductLine attaches these
                    // rows to product lines by ProductLineId.
                    database.BeginTransaction();
                    database.DeleteAll<Category>();
                    foreach (Category category in categories)
                    {
                        database.Insert(category);
                    }
                    database.Commit();
                }
            }
        }

        /// <summary>
        /// Deletes all menu.
        /// </summary>
        public void DeleteAllMenu()
        {
            lock (locker)
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    // Clears the category, product line and super category tables with no
                    // transaction. Afterwards GetProductLine and GetSuperCategories return empty
                    // lists until the tables are filled again.
                    database.DeleteAll<Category>();
                    database.DeleteAll<ProductLine>();
                    database.DeleteAll<SuperCategory>();
                }
            }
        }

        /// <summary>
        /// Updates the stores for search.
        /// </summary>
        /// <param name="storeDetailList">The store detail list.</param>
        public void UpdateStoresForSearchAndroid(List<Store> storeDetailList)
        {
            lock (locker)
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    // The delete runs before BeginTransaction, so it is written on its own; only
                    // the inserts that follow are grouped in the transaction.
                    database.DeleteAll<Store>();
                    database.BeginTransaction();
                    foreach (Store store in storeDetailList)
                    {
                        database.Insert(store);
                    }
                    database.Commit();
                }
            }
        }

        /// <summary>
        /// Gets the stores for search.
        /// </summary>
        /// <returns>List&lt;Store&gt;.</returns>
        public List<Store> GetStoresForSearchAndroid()
        {
            lock (locker)
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    // Raw SQL select of all stores; SQLite matches table names without regard to
                    // case, so "store" reaches the Store table.
                    String query = "select * from store";
                    return database.Query<Store>(query).ToList();
                }
            }
        }

        public List<FavouriteBoxes> GetWishListItems()
        {
            lock (locker)
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    var favouriteList = new List<FavouriteBoxes>();
                    // Makes sure the SaveForLater table exists before it is read. The helper opens
                    // a second connection to the same file while this one is still open.
                    CreateSaveForLater();
                    var savedBoxsList = (from i in database.Table<SaveForLater>() select i).ToList();
                    // An empty table skips the loop, so the method returns an empty list and never
                    // null.
                    if (savedBoxsList.Count > 0)
                    {
                        for (var i = 0; i < savedBoxsList.Count; i++)
                        {
                            // Only the box id, sync flag and time added are copied; every other
                            // FavouriteBoxes field keeps its default. GetMemberFavouritesObject is
                            // the variant that copies the full details.
                            var box = new FavouriteBoxes()
                            {
                                BoxId = savedBoxsList[i].BoxId,
                                ToBeSynced = savedBoxsList[i].ToBeSynced,
                                DateTimeAddedTime = savedBoxsList[i].DateTimeAdded
                            };
                            favouriteList.Add(box);
                        }
                    }
                    return favouriteList;
                }
            }
        }
        public List<SaveForLater> GetAllWishListItems()
        {
            lock (locker)
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    // Creates the table if it is missing, then returns the stored SaveForLater
                    // rows unchanged.
                    CreateSaveForLater();
                    return (from i in database.Table<SaveForLater>() select i).ToList();

                }
            }
        }

        public SaveForLater GetWishListItems(string BoxId)
        {
            lock (locker)
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    // Both sides are lowercased, so the lookup ignores case. Returns null when no
                    // row matches. The table is not created here.
                    return database.Table<SaveForLater>().Where(i => i.BoxId.ToLower().Equals(BoxId.ToLower())).FirstOrDefault();
                }
            }
        }
        public void CreateSaveForLater()
        {
            try
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    // GetTableInfo returns the table's columns, so a count of 0 means the table
                    // does not exist yet.
                    if (database.GetTableInfo("SaveForLater").Count == 0)
                    {
                        // The table is created only when it is absent, so columns later added to
                        // SaveForLater are not added to an existing table here;
                        // DropSaveForLaterTable rebuilds the table with the current columns. This
                        // helper takes no lock, and any exception is caught here and not passed on
                        // to the caller.
                        database.CreateTable<SaveForLater>();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        public void CreateMemberShipCardTable()
        {
            try
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    // Same create-if-missing check as for SaveForLater, applied to the membership
                    // card table; it takes no lock and keeps any exception from the caller.
                    if (database.GetTableInfo("MemberShipCard").Count == 0)
                    {
                        database.CreateTable<MemberShipCard>();
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        public void CreateJalteNorMetaDataTable()
        {
            try
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    // Same create-if-missing check, for the metadata table that
                    // GetJalteNorMetaData reads.
                    if (database.GetTableInfo("JalteNorMetaData").Count == 0)
                    {
                        database.CreateTable<JalteNorMetaData>();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        public void DeleteAllSaveForLaterItem()
        {
            lock (locker)
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    // Removes every wish-list row but keeps the table and its columns.
                    string query = "Delete from SaveForLater";
                    database.Query<SaveForLater>(query);
                }
            }
        }

        public void DropSaveForLaterTable()
        {
            lock (locker)
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    // IF EXISTS makes the drop do nothing when the table is missing. The recreate
                    // that follows builds the table from the current SaveForLater columns, so the
                    // wish list is empty afterwards.
                    string query = "Drop table if EXISTS SaveForLater";
                    database.Query<SaveForLater>(query);
                    CreateSaveForLater();
                }
            }
        }


        public void DeleteSaveForLaterItem(string boxId)
        {
            lock (locker)
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    // Deletes only when a matching row exists, compared without regard to case.
                    if (database.Table<SaveForLater>().Where(i => i.BoxId.ToLower().Equals(boxId.ToLower())).FirstOrDefault() != null)
                    {
                        // The delete compares against the lowercased id. That matches rows written
                        // by the add methods in this class, which all store ids in lower case.
                        var query = "Delete from SaveForLater where boxid= ?";
                        database.Query<SaveForLater>(query, boxId.ToLower());
                        database.Commit();
                    }
                }
            }
        }
        public void AddToSaveForLater(string boxId, int toBeSynced = 0)
        {
            lock (locker)
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    database.BeginTransaction();
                    // The id is lowercased so that later lookups by lowercased id find it. The
                    // time added is reset to now on every call, and toBeSynced defaults to 0.
                    var savedBoxObj = new SaveForLater() { BoxId = boxId.ToLower(), ToBeSynced = toBeSynced, DateTimeAdded = DateTime.Now };
                    // INSERT OR REPLACE writes a whole row, so replacing an entry with the same
                    // primary key resets its price and detail columns to this object's defaults.
                    database.InsertOrReplace(savedBoxObj);
                    database.Commit();
                }
            }
        }

        /// <summary>
        /// Inserts the save for later.
        /// </summary>
        /// <param name="favObj">The favobj.</param>
        public void InsertSaveForLaterObject(FavouriteBoxes favObj)
        {
            lock (locker)
            {
                try
                {
                    // TryParse leaves 0 when the text is null or cannot be parsed, and it uses the
                    // current culture. Example: "12.50" gives 12.50, while "" gives 0.
                    decimal cashPrice; decimal.TryParse(favObj.CashPrice, out cashPrice);
                    decimal exchangePrice; decimal.TryParse(favObj.ExchangePrice, out exchangePrice);
                    decimal sellPrice; decimal.TryParse(favObj.SellPrice, out sellPrice);
                    // OutOfEcomStock arrives as text and is stored as an int; text that cannot be
                    // parsed is stored as 0.
                    int outOfEcomStock = 0; int.TryParse(favObj.OutOfEcomStock, out outOfEcomStock);

                    // Maps the FavouriteBoxes fields onto a SaveForLater row. BoxName goes into
                    // BoxTitle and OutOfEcomStock into OutOfStock, and the id is lowercased to
                    // match the other wish-list writers.
                    var updateFavObj = new SaveForLater()
                    {
                        BoxId = favObj.BoxId.ToLower(),
                        BoxTitle = favObj.BoxName,
                        CategoryName = favObj.CategoryName,
                        CategoryFriendlyName = favObj.CategoryFriendlyName,
                        SuperCatName = favObj.SuperCatName,
                        SuperCatFriendlyName = favObj.SuperCatFriendlyName,
                        CashPrice = cashPrice,
                        ExchangePrice = exchangePrice,
                        SellPrice = sellPrice,
                        OutOfStock = outOfEcomStock,
                        IsMasterBox = favObj.IsMasterBox,
                        EcomQuantityOnHand = favObj.EcomQuantityOnHand,
                        ImageUrl = favObj.ImageUrl,
                        ToBeSynced = favObj.ToBeSynced,
                        DateTimeAdded = System.DateTime.Now,
                        BoxBuyAllowed = favObj.BoxBuyAllowed,
                        BoxSaleAllowed = favObj.BoxSaleAllowed,
                        BoxWebBuyAllowed = favObj.BoxWebBuyAllowed,
                        BoxWebSaleAllowed = favObj.BoxWebSaleAllowed,
                        DeliveryMethodId = favObj.DeliveryMethodId,
                        CollectionQuantity = favObj.CollectionQuantity,
                        IsImageTypeInternal = favObj.IsImageTypeInternal,
                        mediumImageNames = favObj.ImageNames != null ? favObj.ImageNames.FirstOrDefault(s => s.IndexOf("_m", 0, StringComparison.OrdinalIgnoreCase) >= 0) : favObj.mediumImageNames
                    };

                    using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                    {
                        // Replaces any row with the same primary key, so a repeated save updates
                        // the entry's details and resets its time added.
                        database.InsertOrReplace(updateFavObj);
                    }
                }
                catch (Exception e)
                {

                }
            }
        }


        /// <summary>
        /// Builds full FavouriteBoxes objects from the stored rows; it is the reverse of
        /// InsertSaveForLaterObject. The table is not created here.
        /// </summary>
        public List<FavouriteBoxes> GetMemberFavouritesObject()
        {
            lock (locker)
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    var favouriteList = new List<FavouriteBoxes>();
                    var savedBoxsList = (from i in database.Table<SaveForLater>() select i).ToList();
                    if (savedBoxsList.Count > 0)
                    {
                        for (var i = 0; i < savedBoxsList.Count; i++)
                        {
                            // The decimal prices and OutOfStock are turned back into strings with
                            // ToString, which uses the current culture. DateTimeAdded is not
                            // copied.
                            var box = new FavouriteBoxes()
                            {
                                BoxId = savedBoxsList[i].BoxId,
                                BoxName = savedBoxsList[i].BoxTitle,
                                CategoryName = savedBoxsList[i].CategoryName,
                                CashPrice = savedBoxsList[i].CashPrice.ToString(),
                                CategoryFriendlyName = savedBoxsList[i].CategoryFriendlyName,
                                ExchangePrice = savedBoxsList[i].ExchangePrice.ToString(),
                                ImageUrl = savedBoxsList[i].ImageUrl,
                                OutOfEcomStock = savedBoxsList[i].OutOfStock.ToString(),
                                SellPrice = savedBoxsList[i].SellPrice.ToString(),
                                SuperCatName = savedBoxsList[i].SuperCatName,
                                SuperCatFriendlyName = savedBoxsList[i].SuperCatFriendlyName,
                                EcomQuantityOnHand = savedBoxsList[i].EcomQuantityOnHand,
                                ToBeSynced = savedBoxsList[i].ToBeSynced,
                                BoxBuyAllowed = savedBoxsList[i].BoxBuyAllowed,
                                BoxSaleAllowed = savedBoxsList[i].BoxSaleAllowed,
                                BoxWebBuyAllowed = savedBoxsList[i].BoxWebBuyAllowed,
                                BoxWebSaleAllowed = savedBoxsList[i].BoxWebSaleAllowed,
                                DeliveryMethodId = savedBoxsList[i].DeliveryMethodId,
                                CollectionQuantity = savedBoxsList[i].CollectionQuantity,
                                IsImageTypeInternal = savedBoxsList[i].IsImageTypeInternal,
                                mediumImageNames = savedBoxsList[i].mediumImageNames
                            };
                            favouriteList.Add(box);
                        }
                    }
                    // An empty table returns an empty list, not null.
                    return favouriteList;
                }
            }
        }

        public void AddBulkSaveForLater(List<FavouriteBoxes> favouriteList)
        {
            try
            {
                // The lock sits inside the try, so it is already released when the catch runs; any
                // exception ends the method with nothing returned to the caller.
                lock (locker)
                {
                    using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                    {
                        // All replacements share one transaction. Each entry keeps only its id,
                        // sync flag and the current time, so any details stored earlier for the
                        // same key are reset.
                        database.BeginTransaction();
                        foreach (FavouriteBoxes fav in favouriteList)
                        {
                            var savedBoxObj = new SaveForLater() { BoxId = fav.BoxId.ToLower(), ToBeSynced = fav.ToBeSynced, DateTimeAdded = DateTime.Now };
                            database.InsertOrReplace(savedBoxObj);
                        }
                        database.Commit();
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        public void AddAllSaveForLaterID(List<string> favouriteList)
        {
            try
            {
                lock (locker)
                {
                    using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                    {
                        // Stores bare ids in one transaction. ToBeSynced is not set, so it keeps
                        // the SaveForLater default, and stored details for the same key are reset.
                        database.BeginTransaction();
                        foreach (string fav in favouriteList)
                        {
                            var savedBoxObj = new SaveForLater() { BoxId = fav.ToLower(), DateTimeAdded = DateTime.Now };
                            database.InsertOrReplace(savedBoxObj);
                        }
                        database.Commit();
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        public void SaveMemberShipCardDetails(string cardKey,string cardText)
        {
            try
            {
                // Ensures the table exists before the lock is taken, since the helper does not
                // lock.
                CreateMemberShipCardTable();
                lock (locker)
                {
                    using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                    {
                        database.BeginTransaction();
                        // InsertOrReplace overwrites any card row with the same primary key.
                        var memberShipCard = new MemberShipCard() { CardKey = cardKey , CardValue = cardText};
                        database.InsertOrReplace(memberShipCard);
                        database.Commit();
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        public void RemoveMemberShipDard(string cardKey)
        {
            lock (locker)
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    // Deletes by CardKey using a bound parameter. Basket only names the result
                    // type for Query, and a DELETE returns no rows. The table is not created here.
                    var query = "Delete from MemberShipCard where CardKey = ?";
                    database.Query<Basket>(query, cardKey);
                }
            }
        }

        public MemberShipCard GetMemberShipDard(string cardKey)
        {
            try
            {
                lock (locker)
                {
                    using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                    {
                        CreateMemberShipCardTable();
                        // Creates the table if missing, then returns the first row whose CardKey
                        // matches. Returns null when none matches, and also when any exception
                        // occurs.
                        return database.Table<MemberShipCard>().Where(i => i.CardKey == cardKey).FirstOrDefault();
                    }
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        public void ClearBackInStockData()
        {
            try
            {
                lock (locker)
                {
                    using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                    {
                        // Removes every back-in-stock row but keeps the table.
                        string query = "Delete from BackInStockData";
                        database.Query<BackInStockData>(query);
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Bulk update basket quantities update in SQLlite DB
        /// </summary>
        /// <param name="insertWesellList">The insert wesell list.</param>
        /// <param name="insertLanraniaList">The insert lanrania list.</param>
        /// <param name="updateWesellList">The update wesell list.</param>
        /// <param name="updateLanraniaList">The update lanrania list.</param>
        /// <param name="quantity">The quantity.</param>
        public void BulkUpdateBasket(List<WesellItem> insertWesellList, List<LanraniaItem> insertLanraniaList,
            List<WesellItem> updateWesellList, List<LanraniaItem> updateLanraniaList, int quantity)
        {
            lock (locker)
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    string cmd;
                    try
                    {
                        // All four lists are handled the same way: null or empty lists are
                        // skipped, and each item only changes a Basket row that already exists
                        // with the same box id and mode. Items with no matching row are ignored.
                        if (insertWesellList != null && insertWesellList.Count > 0)
                        {
                            foreach (var basketItem in insertWesellList)
                            {
                                // Unlike the BasketItem methods, this lookup compares the box id
                                // exactly, not case-insensitively.
                                Basket item = database.Table<Basket>().Where(i => i.BoxId == basketItem.boxId && i.Mode == basketItem.Mode).FirstOrDefault();
                                if (item != null)
                                {
                                    // The one quantity argument applies to every item in all four
                                    // lists. Example: quantity 2 sets each matched row to 2, while
                                    // 0 deletes each matched row.
                                    if (quantity == 0)
                                    {
                                        cmd = "Delete from Basket where boxid= ? and mode = " + basketItem.Mode;
                                    }
                                    else
                                    {
                                        item.Quantity = quantity;
                                        cmd = "Update Basket Set quantity = " + item.Quantity + " where boxid = ? and mode = " + basketItem.Mode;
                                    }
                                    // The box id is passed as a bound parameter; the mode and the
                                    // quantity are written straight into the SQL text.
                                    database.Query<Basket>(cmd, basketItem.boxId);
                                }
                            }
                        }
                        if (insertLanraniaList != null && insertLanraniaList.Count > 0)
                        {
                            foreach (var basketItem in insertLanraniaList)
                            {
                                Basket item = database.Table<Basket>().Where(i => i.BoxId == basketItem.boxId && i.Mode == basketItem.Mode).FirstOrDefault();
                                if (item != null)
                                {
                                    if (quantity == 0)
                                    {
                                        cmd = "Delete from Basket where boxid= ? and mode = " + basketItem.Mode;
                                    }
                                    else
                                    {
                                        item.Quantity = quantity;
                                        cmd = "Update Basket Set quantity = " + item.Quantity + " where boxid = ? and mode = " + basketItem.Mode;
                                    }
                                    database.Query<Basket>(cmd, basketItem.boxId);
                                }
                            }
                        }

                        // Update lists go through the same lookup, delete or update as the insert
                        // lists above.
                        if (updateWesellList != null && updateWesellList.Count > 0)
                        {
                            foreach (var basketItem in updateWesellList)
                            {
                                Basket item = database.Table<Basket>().Where(i => i.BoxId == basketItem.boxId && i.Mode == basketItem.Mode).FirstOrDefault();
                                if (item != null)
                                {
                                    if (quantity == 0)
                                    {
                                        cmd = "Delete from Basket where boxid= ? and mode = " + basketItem.Mode;
                                    }
                                    else
                                    {
                                        item.Quantity = quantity;
                                        cmd = "Update Basket Set quantity = " + item.Quantity + " where boxid = ? and mode = " + basketItem.Mode;
                                    }
                                    database.Query<Basket>(cmd, basketItem.boxId);
                                }
                            }
                        }

                        if (updateLanraniaList != null && updateLanraniaList.Count > 0)
                        {
                            foreach (var basketItem in updateLanraniaList)
                            {
                                Basket item = database.Table<Basket>().Where(i => i.BoxId == basketItem.boxId && i.Mode == basketItem.Mode).FirstOrDefault();
                                if (item != null)
                                {
                                    if (quantity == 0)
                                    {
                                        cmd = "Delete from Basket where boxid= ? and mode = " + basketItem.Mode;
                                    }
                                    else
                                    {
                                        item.Quantity = quantity;
                                        cmd = "Update Basket Set quantity = " + item.Quantity + " where boxid = ? and mode = " + basketItem.Mode;
                                    }
                                    database.Query<Basket>(cmd, basketItem.boxId);
                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
        }

        public void ClearBasket()
        {
            lock (locker)
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    // Empties the Basket table for every mode; BasketItem rows are cleared
                    // separately by ClearBasketItem.
                    string query = "Delete from Basket";
                    database.Query<Basket>(query);
                }
            }
        }

        public void ClearPerticularBasket(int mode)
        {
            lock (locker)
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    // Removes only the Basket rows of the given mode.
                    string query = "Delete from Basket where mode = " + mode;
                    database.Query<Basket>(query);
                }
            }
        }

        public void InsertContentData(List<Content> contentData)
        {
            lock (locker)
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    foreach (Content content in contentData)
                    {
                        // The sqlite_master select runs once per item and its result is discarded;
                        // only the insert after it changes data.
                        string cmd = "SELECT * FROM sqlite_master";
                        database.Query<sqlite_master>(cmd);
                        // Stores contentKey in ContentKey and content in ContentValue, with both
                        // bound as parameters.
                        cmd = "Insert into Content(ContentKey, ContentValue)values(?, ?)";
                        database.Query<Content>(cmd, content.contentKey, content.content);
                    }
                }
            }
        }

        public void CreateBasketTable()
        {
            try
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    // Same create-if-missing check, for the BasketItem table that every
                    // basket-item method reads.
                    if (database.GetTableInfo("BasketItem").Count == 0)
                    {
                        database.CreateTable<BasketItem>();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        public void InsertBasketObject(BasketItem basketObj)
        {
            lock (locker)
            {
                try
                {
                    CreateBasketTable();
                    using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                    {
                        // Finds an existing row for the same box, ignoring case, in the same mode.
                        var item = database.Table<BasketItem>().Where(i => i.BoxId.ToLower().Equals(basketObj.BoxId.ToLower()) && i.mode == basketObj.mode).FirstOrDefault();
                        if (item == null)
                        {
                            // No row yet for this box and mode, so the whole object is written.
                            database.InsertOrReplace(basketObj);
                        }
                        else if (basketObj.DeliveryMethodId != item.DeliveryMethodId)
                        {
                            // A different delivery method means the whole object is written. Any
                            // row that shares its primary key is replaced, quantity included.
                            database.InsertOrReplace(basketObj);
                        }
                        else
                        {
                            // The same box, mode and delivery method adds one to the stored
                            // quantity, whatever quantity the caller's object holds. Example: a
                            // stored 2 becomes 3.
                            item.Quantity += 1;
                            var cmd = "Update BasketItem Set quantity = " + item.Quantity + " where boxid = ? COLLATE NOCASE and mode = " + basketObj.mode;
                            database.Query<Basket>(cmd, item.BoxId);
                        }
                    }
                }
                catch (Exception ex)
                {

                }
            }
        }

        public void UpdateLocalBasketItems(BasketShortItem item)
        {
            lock (locker)
            {
                try
                {
                    CreateBasketTable();
                    using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                    {
                        // Refreshes the product details of every BasketItem row for this box, in
                        // any mode, ignoring case on the id. Quantity, mode and delivery method
                        // are left alone.
                        var cmd = "Update BasketItem Set boxName = ? , categoryName = ? , superCatName = ? , sellPrice = ? , cashPrice = ? , exchangePrice = ? ,categoryFriendlyName = ? ," +
                            "ecomQuantityOnHand = ? , collectionQuantity = ? ,boxSaleAllowed = ? ," +
                            "boxBuyAllowed = ? ,boxWebSaleAllowed = ? ,boxWebBuyAllowed = ? where boxid = ? COLLATE NOCASE";
                        // The arguments follow the fourteen placeholders in order, with the box id
                        // last for the WHERE clause, so any change to the SQL text must keep this
                        // order in step.
                        database.Query<Basket>(cmd, item.BoxName, item.CategoryName, item.SuperCatName, item.SellPrice, item.CashPrice, item.ExchangePrice, item.CategoryFriendlyName,
                            item.EcomQuantityOnHand, item.CollectionQuantity, item.BoxSaleAllowed,
                            item.BoxBuyAllowed, item.BoxWebSaleAllowed, item.BoxWebBuyAllowed, item.BoxId);
                    }
                }
                catch (Exception ex)
                {
                    // Failures are only written to the console; the caller is not told.
                    Console.WriteLine("Exception::>>{0}", ex.Message);
                }
            }
        }

        public List<BasketItem> GetBasketObjects(int mode)
        {
            lock (locker)
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    var basket = new List<BasketItem>();

                    try
                    {
                        // The table is created if missing before the read, so a fresh database
                        // gives an empty basket.
                        CreateBasketTable();
                        var items = database.Table<BasketItem>().Where(i => i.mode == mode).ToList();

                        if (items.Count > 0)
                        {
                            for (var i = 0; i < items.Count; i++)
                            {
                                // Each stored row is copied into a new BasketItem with the listed
                                // fields; any field not listed keeps its default in the copy.
                                var item = new BasketItem()
                                {
                                    BoxId = items[i].BoxId,
                                    BoxName = items[i].BoxName,
                                    CategoryName = items[i].CategoryName,
                                    CategoryFriendlyName = items[i].CategoryFriendlyName,
                                    SuperCatName = items[i].SuperCatName,
                                    SuperCatFriendlyName = items[i].SuperCatFriendlyName,
                                    mediumImageUrl = items[i].mediumImageUrl,
                                    SellPrice = items[i].SellPrice,
                                    CashPrice = items[i].CashPrice,
                                    ExchangePrice = items[i].ExchangePrice,
                                    EcomQuantityOnHand = items[i].EcomQuantityOnHand,
                                    BoxWebSaleAllowed = items[i].BoxWebSaleAllowed,
                                    BoxWebBuyAllowed = items[i].BoxWebBuyAllowed,
                                    BoxSaleAllowed = items[i].BoxSaleAllowed,
                                    BoxBuyAllowed = items[i].BoxBuyAllowed,
                                    Quantity = items[i].Quantity,
                                    mode = mode,
                                    DeliveryMethodId = items[i].DeliveryMethodId,
                                    CollectionQuantity = items[i].CollectionQuantity,
                                    IsImageTypeInternal = items[i].IsImageTypeInternal,
                                    mediumImageNames = items[i].mediumImageNames
                                };
                                basket.Add(item);
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                    }

                    // Returns the rows copied so far, so after an exception the list may be
                    // partial or empty.
                    return basket;
                }
            }
        }

        /// <summary>
        /// Update basket quantity update in SQLlite DB
        /// </summary>
        /// <param name="boxId">The box identifier.</param>
        /// <param name="mode">The mode.</param>
        /// <param name="quantity">The quantity.</param>
        public void UpdateBasketItem(string boxId, int mode, int quantity)
        {
            lock (locker)
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    // Finds the row for this box and mode, ignoring case; when there is none,
                    // nothing changes.
                    var basketItem = database.Table<BasketItem>().Where(i => i.BoxId.ToLower().Equals(boxId.ToLower()) && i.mode == mode).FirstOrDefault();
                    if (basketItem != null)
                    {
                        var cmd = "";
                        string boxIdParameter;
                        // Only 0 deletes the row. Any other value, including a negative one, is
                        // written as the new quantity. Example: 3 sets the stored quantity to 3.
                        if (quantity == 0)
                        {
                            cmd = "Delete from BasketItem where boxid= ? COLLATE NOCASE and mode = " + mode;
                            // COLLATE NOCASE makes the caller's casing of the id match the stored
                            // row.
                            boxIdParameter = boxId;
                        }
                        else
                        {
                            basketItem.Quantity = quantity;
                            cmd = "Update BasketItem Set quantity = " + basketItem.Quantity + " where boxid = ? COLLATE NOCASE and mode = " + mode;
                            boxIdParameter = basketItem.BoxId;
                        }
                        database.Query<Basket>(cmd, boxIdParameter);
                    }
                }
            }
        }

        public void UpdateCnCBasketItem(string boxId, int mode, int quantity, int deliveryMethodId)
        {
            lock (locker)
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    var basketItem = database.Table<BasketItem>().Where(i => i.BoxId.ToLower().Equals(boxId.ToLower()) && i.mode == mode).FirstOrDefault();
                    if (basketItem != null)
                    {
                        var cmd = "";
                        if (quantity == 0)
                        {
                            // A delete also requires the delivery method to match, so a row for
                            // this box and mode with another delivery method stays.
                            cmd = "Delete from BasketItem where boxid= ? COLLATE NOCASE and mode = " + mode + " and DeliveryMethodId='"+ deliveryMethodId +"'";
                            database.Query<Basket>(cmd, boxId);
                        } 
                        else
                        {
                            // A non-zero quantity is written without checking the delivery method,
                            // to every row for this box and mode.
                            basketItem.Quantity = quantity;
                            cmd = "Update BasketItem Set quantity = " + basketItem.Quantity + " where boxid = ? COLLATE NOCASE and mode = " + mode;
                            database.Query<Basket>(cmd, basketItem.BoxId);
                        }
                    }
                }
            }
        }

        public Boolean UpdateBasketItemDelivery(string boxId, int mode, int deliveryMethodId, int quantity)
        {
            try
            {
                lock (locker)
                {
                    using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                    {
                        var basketItem = database.Table<BasketItem>().Where(i => i.BoxId.ToLower().Equals(boxId.ToLower()) && i.mode == mode).FirstOrDefault();
                        if (basketItem != null)
                        {
                            // Sets the delivery method and quantity together. A quantity of 0 is
                            // stored as 0; this method never deletes.
                            var cmd = "Update BasketItem Set DeliveryMethodId = " + deliveryMethodId + " , Quantity =" + quantity + " where boxid = ? COLLATE NOCASE and mode = " + mode;
                            database.Query<Basket>(cmd, basketItem.BoxId);
                            // Returns true when a matching row was found and updated, and false
                            // when none was found or any exception occurred.
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public List<BasketItem> GetBasketItem(int mode)
        {
            lock (locker)
            {
                try
                {
                    using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                    {
                        CreateBasketTable();
                        // Returns the stored rows themselves rather than copies. The result is an
                        // empty list when the mode has no rows, and null only after an exception,
                        // so callers should handle both.
                        return database.Table<BasketItem>().Where(i => i.mode == mode).ToList();
                    }
                }
                catch (Exception ex)
                {
                    return null;
                }
            }
        }

        public void ClearBasketItem()
        {
            try
            {
                lock (locker)
                {
                    using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                    {
                        // Removes basket items of every mode.
                        string query = "Delete from BasketItem";
                        database.Query<BasketItem>(query);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Creates the recent store table.
        /// </summary>
        public void CreateRecentStoreTable()
        {
            try
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    // Same create-if-missing check, for the recent store searches.
                    if (database.GetTableInfo("RecentStore").Count == 0)
                    {
                        database.CreateTable<RecentStore>();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// Gets the recent store searches.
        /// </summary>
        /// <returns></returns>
        public List<RecentStore> GetRecentStoreSearches()
        {
            lock (locker)
            {
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    // The table is created on the first read, so the first call returns an empty
                    // list instead of failing.
                    CreateRecentStoreTable();
                    return (from i in database.Table<RecentStore>()
                            select i).ToList();
                }
            }
        }

        /// <summary>
        /// Inserts the recent store search.
        /// </summary>
        /// <param name="recentStoreSearchText">The recent store search text.</param>
        /// <returns></returns>
        public int InsertRecentStoreSearch(string recentStoreSearchText)
        {
            lock (locker)
            {
                CreateRecentStoreTable();
                using (var database = new SQLiteConnection(DependencyService.Get<ISQLite>().GetDatabasePath()))
                {
                    // Adds a name only if no row already has exactly that text. The SQL =
                    // comparison is case-sensitive by default, so "Central" twice gives one row,
                    // while "Central" and "central" give two.
                    var RecentStoreObj = database.Table<RecentStore>().Where(i => i.StoreName == recentStoreSearchText).FirstOrDefault();
                    if (RecentStoreObj == null)
                    {
                        RecentStoreObj = new RecentStore();
                        RecentStoreObj.StoreName = recentStoreSearchText;
                        database.Insert(RecentStoreObj);
                    }
                }
            }
            // Always returns 0, whether or not a row was added.
            return 0;
        }
        
    }
}
