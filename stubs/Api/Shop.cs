/*
 * Holds shop state built from a Seed. That state is access tokens, basket lines and back-in-stock
 * alerts per member, e-mail tokens and the order list, and Locked runs a caller's work under the
 * single gate. The constructor numbers the seeded alerts from 1 across all members, in seed order.
 * It sets the next order number one past the highest seeded WebOrderNumber, or 100001 when there
 * are no orders. The catalogue helpers build response entities from a SeedBox, summing stock over
 * the given country's stores. Nearest keeps the country's stores within 50 km by great-circle
 * distance and converts kilometres to miles for UK and IE.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using RalriLin.Constants;
using RalriLin.Entities;
using RalriLin.EntitiesV1;
using RalriLin.EntitiesV1.Checkout.Basket;
using RalriLin.EntitiesV1.Stores;

namespace IxtaLia.Api
{
    /// <summary>
    /// The shop's state: the seed, and what members do to it (accounts, tokens, baskets, saved
    /// boxes, alerts, orders). One lock guards it all.
    /// </summary>
    public partial class Shop
    {
        readonly Seed seed;
        readonly object gate = new object();
        readonly Dictionary<string, Token> tokens = new Dictionary<string, Token>();
        readonly Dictionary<int, List<BasketLine>> baskets = new Dictionary<int, List<BasketLine>>();
        readonly Dictionary<int, List<Alert>> alerts = new Dictionary<int, List<Alert>>();
        readonly Dictionary<string, SeedMember> emailTokens = new Dictionary<string, SeedMember>();
        readonly List<SeedOrder> orders;
        int nextOrderNumber;
        int nextCollectionId = 1;

        class Token
        {
            public SeedMember Member;
            public string Refresh;
            public bool Expired;
        }

        class BasketLine
        {
            public string BoxId;
            public int Mode;
            public int Quantity;
            public int DeliveryMethodId;
        }

        class Alert
        {
            public int Id;
            public string BoxId;
            public bool Deleted;
        }

        public Shop(Seed seed)
        {
            this.seed = seed;
            orders = seed.Orders ?? new List<SeedOrder>();
            nextOrderNumber = orders.Count == 0 ? 100001 : orders.Max(o => o.WebOrderNumber) + 1;
            int alertId = 1;
            foreach (var member in seed.Members)
            {
                alerts[member.MemberId] = member.Alerts.Select(boxId => new Alert { Id = alertId++, BoxId = boxId }).ToList();
            }
        }

        public T Locked<T>(Func<T> work)
        {
            lock (gate)
            {
                return work();
            }
        }

        // ---- catalogue ----

        SeedBox Box(string boxId)
        {
            return seed.Boxes.FirstOrDefault(b => string.Equals(b.BoxId, boxId, StringComparison.OrdinalIgnoreCase))
                ?? throw new ApiError(ErrorReasonCodes.NotFound, "There is no box " + boxId + ".", 404);
        }

        Category CategoryOf(SeedBox box) => seed.Categories.First(c => c.CategoryId == box.CategoryId);

        SuperCategory SuperCategoryOf(SeedBox box) => seed.SuperCategories.First(s => s.SuperCatId == CategoryOf(box).SuperCatId);

        int StoreStock(SeedBox box, string country) => Stores(country).Sum(s => box.Stock != null && box.Stock.TryGetValue(s.StoreId, out int n) ? n : 0);

        static string Size(string url, string size) => url?.Replace("{size}", size);

        public NewBox NewBox(SeedBox box, string country)
        {
            var category = CategoryOf(box);
            var superCategory = SuperCategoryOf(box);
            return new NewBox
            {
                BoxId = box.BoxId,
                BoxName = box.BoxName,
                CategoryId = box.CategoryId,
                CategoryName = category.CategoryFriendlyName,
                CategoryFriendlyName = category.CategoryFriendlyName,
                SuperCatName = superCategory.SuperCatFriendlyName,
                SuperCatFriendlyName = superCategory.SuperCatFriendlyName,
                SellPrice = box.SellPrice,
                CashPrice = box.CashPrice,
                ExchPrice = box.ExchangePrice,
                Rating = box.Rating,
                IsNew = box.IsNew,
                OutOfStock = StoreStock(box, country) + box.EcomStock == 0 ? 1 : 0,
                OutOfEcomStock = box.EcomStock == 0 ? 1 : 0,
                EcomQuantityOnHand = box.EcomStock,
                CollectionQuantity = StoreStock(box, country),
                DeliveryMethodId = (int)EnumDeliveryMethod.Delivery,
                BoxBuyAllowed = box.CashPrice > 0,
                BoxSaleAllowed = box.SellPrice > 0,
                BoxWebBuyAllowed = box.CashPrice > 0,
                BoxWebSaleAllowed = box.SellPrice > 0,
                ImageURLs = new BoxImageUrls
                {
                    SmallImageURL = Size(box.ImageUrl, "s"),
                    MediumImageURL = Size(box.ImageUrl, "m"),
                    LargeImageURL = Size(box.ImageUrl, "l")
                },
                ImageNames = new List<string>()
            };
        }

        BasketItem BasketItem(SeedBox box, BasketLine line, string country)
        {
            var newBox = NewBox(box, country);
            return new BasketItem
            {
                BoxId = box.BoxId,
                BoxName = box.BoxName,
                CategoryName = newBox.CategoryName,
                CategoryFriendlyName = newBox.CategoryFriendlyName,
                SuperCatName = newBox.SuperCatName,
                SuperCatFriendlyName = newBox.SuperCatFriendlyName,
                SellPrice = box.SellPrice,
                CashPrice = box.CashPrice,
                ExchangePrice = box.ExchangePrice,
                EcomQuantityOnHand = box.EcomStock,
                CollectionQuantity = newBox.CollectionQuantity,
                Quantity = line.Quantity,
                mode = line.Mode,
                DeliveryMethodId = line.DeliveryMethodId,
                ItemDeliveryCharge = line.Mode == (int)Mode.WeSell && line.DeliveryMethodId == (int)EnumDeliveryMethod.Delivery ? seed.PreLoginSettings.itemDeliveryCharge : 0,
                BoxBuyAllowed = newBox.BoxBuyAllowed,
                BoxSaleAllowed = newBox.BoxSaleAllowed,
                BoxWebBuyAllowed = newBox.BoxWebBuyAllowed,
                BoxWebSaleAllowed = newBox.BoxWebSaleAllowed,
                ImageUrls = new RalriLin.EntitiesV1.Boxes.ImageUrls { Small = Size(box.ImageUrl, "s"), Medium = Size(box.ImageUrl, "m"), Large = Size(box.ImageUrl, "l") },
                ImageNames = new List<string>()
            };
        }

        public BasketShortItem ShortItem(SeedBox box, string country)
        {
            var newBox = NewBox(box, country);
            return new BasketShortItem
            {
                BoxId = box.BoxId,
                BoxName = box.BoxName,
                CategoryName = newBox.CategoryName,
                CategoryFriendlyName = newBox.CategoryFriendlyName,
                SuperCatName = newBox.SuperCatName,
                SellPrice = box.SellPrice,
                CashPrice = box.CashPrice,
                ExchangePrice = box.ExchangePrice,
                EcomQuantityOnHand = box.EcomStock,
                CollectionQuantity = newBox.CollectionQuantity,
                BoxSaleAllowed = newBox.BoxSaleAllowed,
                BoxBuyAllowed = newBox.BoxBuyAllowed,
                BoxWebSaleAllowed = newBox.BoxWebSaleAllowed,
                BoxWebBuyAllowed = newBox.BoxWebBuyAllowed
            };
        }

        // ---- stores ----

        public IEnumerable<SeedStore> Stores(string country) => seed.Stores.Where(s => string.Equals(s.Country, country, StringComparison.OrdinalIgnoreCase));

        SeedStore Store(int storeId) => seed.Stores.FirstOrDefault(s => s.StoreId == storeId)
            ?? throw new ApiError(ErrorReasonCodes.NotFound, "There is no store " + storeId + ".", 404);

        static double Number(string text) => double.Parse(text, CultureInfo.InvariantCulture);

        /// <summary>
        /// The great-circle distance in km between a point and a store.
        /// </summary>
        static double Distance(string latitude, string longitude, StoreDetail store)
        {
            double rad = Math.PI / 180, lat1 = Number(latitude) * rad, lat2 = Number(store.Latitude) * rad;
            double dLat = lat2 - lat1, dLng = (Number(store.Longitude) - Number(longitude)) * rad;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            return Math.Round(6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a)), 1);
        }

        /// <summary>
        /// The country's stores within 50 km of the point, nearest first, with their distance in
        /// the country's unit (miles in the UK and Ireland, km elsewhere); none is error 1005.
        /// </summary>
        public List<(SeedStore Store, double Distance)> Nearest(string country, string latitude, string longitude, Func<SeedStore, bool> keep = null)
        {
            bool miles = string.Equals(country, "UK", StringComparison.OrdinalIgnoreCase) || string.Equals(country, "IE", StringComparison.OrdinalIgnoreCase);
            var found = Stores(country).Where(s => keep == null || keep(s))
                .Select(s => (Store: s, Distance: Distance(latitude, longitude, s)))
                .Where(x => x.Distance <= 50).OrderBy(x => x.Distance)
                .Select(x => (x.Store, Distance: miles ? Math.Round(x.Distance / 1.60934, 1) : x.Distance)).ToList();
            if (found.Count == 0)
            {
                throw new ApiError(ErrorReasonCodes.NoStores, "No stores were found near this place.");
            }
            return found;
        }

        public NearestStore NearestStore(SeedStore store, double distance) => new NearestStore
        {
            StoreId = store.StoreId,
            StoreName = store.StoreName,
            Distance = distance,
            Latitude = store.Latitude,
            Longitude = store.Longitude,
            PhoneNumber = store.PhoneNumber,
            StoreImageUrls = store.StoreImageUrls,
            RegionImageUrls = store.StoreImageUrls,
            Timings = store.Timings,
            IsAvailableForCollectionBeta = true
        };

        public Store ListedStore(SeedStore store) => new Store
        {
            StoreId = store.StoreId,
            StoreName = store.StoreName,
            RegionName = store.RegionName,
            Latitude = store.Latitude,
            Longitude = store.Longitude,
            PhoneNumber = store.PhoneNumber,
            RegionImageUrls = store.StoreImageUrls,
            SearchClicknCollectByLatlong = true
        };
    }
}

namespace IxtaLia.Api
{
    public partial class Shop
    {
        public Seed Seed => seed;

        public SeedBox BoxOf(string boxId) => Box(boxId);

        public StoreDetail StoreOf(int storeId) => Store(storeId);

        public int StockOf(string boxId, int storeId) => Box(boxId).Stock != null && Box(boxId).Stock.TryGetValue(storeId, out int n) ? n : 0;

        /// <summary>
        /// The settings of a country: the shared ones with the country's currency and the
        /// country's own settings over them.
        /// </summary>
        public RalriLin.EntitiesV1.Settings.PreLoginSettings PreLoginSettings(string country)
        {
            var settings = Newtonsoft.Json.JsonConvert.DeserializeObject<RalriLin.EntitiesV1.Settings.PreLoginSettings>(Newtonsoft.Json.JsonConvert.SerializeObject(seed.PreLoginSettings));
            settings.CurrencySymbol = seed.CurrencySymbols.TryGetValue(country, out string symbol) ? symbol : settings.CurrencySymbol;
            if (seed.CountrySettings != null && seed.CountrySettings.TryGetValue(country, out var own))
            {
                Newtonsoft.Json.JsonConvert.PopulateObject(own.ToString(), settings);
            }
            return settings;
        }
    }
}
