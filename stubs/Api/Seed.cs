using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using RalriLin.Entities;
using RalriLin.Entities.iOS;
using RalriLin.EntitiesV1;
using RalriLin.EntitiesV1.Add;
using RalriLin.EntitiesV1.BankDetail;
using RalriLin.EntitiesV1.Boxes.BoxLists;
using RalriLin.EntitiesV1.Content;
using RalriLin.EntitiesV1.Members;
using RalriLin.EntitiesV1.Settings;
using RalriLin.EntitiesV1.Stores;

namespace IxtaLia.Api
{
    /// <summary>
    /// The stand-in's own data, read from seed.json: the catalogue, the stores, the content, the
    /// lists the app offers, the settings (and a country's own), and the members with their
    /// orders.
    /// </summary>
    public class Seed
    {
        public PreLoginSettings PreLoginSettings { get; set; }
        public PostLoginSettings PostLoginSettings { get; set; }
        public Dictionary<string, Newtonsoft.Json.Linq.JObject> CountrySettings { get; set; }
        public Dictionary<string, string> CurrencySymbols { get; set; }
        public List<SuperCategory> SuperCategories { get; set; }
        public List<ProductLine> ProductLines { get; set; }
        public List<Category> Categories { get; set; }
        public List<SeedBox> Boxes { get; set; }
        public List<SeedStore> Stores { get; set; }
        public List<HomeScreenBanner> Banners { get; set; }
        public Dictionary<string, string> Content { get; set; }
        public List<BlogFeed> Blog { get; set; }
        public List<PressFeed> Press { get; set; }
        public List<Charity> Charities { get; set; }
        public List<RecycleOption> RecycleOptions { get; set; }
        public Dictionary<string, List<PaymentMethod>> PaymentMethods { get; set; }
        public decimal BitcoinRate { get; set; }
        public List<SeedIdType> IdTypes { get; set; }
        public List<UserTitle> Titles { get; set; }
        public List<Timezone> Timezones { get; set; }
        public List<HearFrom> HearFrom { get; set; }
        public List<StoresCount> StoresCount { get; set; }
        public List<SeedAddress> Addresses { get; set; }
        public List<SeedMember> Members { get; set; }
        public List<SeedOrder> Orders { get; set; }
        public List<Voucher> Vouchers { get; set; }
        // The pages of the help centre (FreshDesk's portal), by their path under /{country}/helpdesk/.
        public Dictionary<string, string> HelpDesk { get; set; }
        // The pages of the shop's mobile web site ({cc}.m.lanrania.com, {cc}.m.shop.example), served
        // under /m/{country}/: by country, then path, their text.
        public Dictionary<string, Dictionary<string, string>> MobileSite { get; set; }

        public static Seed Load()
        {
            using (var stream = typeof(Seed).Assembly.GetManifestResourceStream("seed.json"))
            using (var reader = new StreamReader(stream))
            {
                return JsonConvert.DeserializeObject<Seed>(reader.ReadToEnd());
            }
        }
    }

    /// <summary>
    /// A box of the catalogue: prices, rating, units sold, attributes, and stock by store id.
    /// </summary>
    public class SeedBox
    {
        public string BoxId { get; set; }
        public string BoxName { get; set; }
        public int CategoryId { get; set; }
        public decimal SellPrice { get; set; }
        public decimal CashPrice { get; set; }
        public decimal ExchangePrice { get; set; }
        public decimal Rating { get; set; }
        public bool IsNew { get; set; }
        public bool Hot { get; set; }
        public int Sold { get; set; }
        public int EcomStock { get; set; }
        public string ImageUrl { get; set; }
        public Dictionary<string, string> Attributes { get; set; }
        public Dictionary<int, int> Stock { get; set; }
    }

    /// <summary>
    /// A store of a country with its place, phone, opening hours and whether it takes drop-offs.
    /// </summary>
    public class SeedStore : StoreDetail
    {
        public string RegionName { get; set; }
        public string PhoneNumber { get; set; }
        public bool DropNGo { get; set; }
    }

    public class SeedIdType : Datum
    {
        public List<IdModData> Documents { get; set; }
    }

    public class SeedAddress
    {
        public string Id { get; set; }
        public string Country { get; set; }
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string City { get; set; }
        public string County { get; set; }
        public string PostalCode { get; set; }
    }

    /// <summary>
    /// A member with what is kept of them: whether their e-mail is verified, saved boxes,
    /// back-in-stock alerts, bank account, membership card and wallet addresses by kind.
    /// </summary>
    public class SeedMember : RalriLin.Member
    {
        public bool Verified { get; set; }
        public List<string> Favourites { get; set; } = new List<string>();
        public List<string> Alerts { get; set; } = new List<string>();
        public BankDetails BankDetails { get; set; }
        public string MembershipCardNumber { get; set; }
        public Dictionary<int, string> Wallets { get; set; } = new Dictionary<int, string>();
    }

    /// <summary>
    /// An order: its kind (0 sale, 1 trade-in, 4 drop), member, lines, payment and state; a
    /// dispatched sale has its parcels' tracking.
    /// </summary>
    public class SeedOrder
    {
        public int WebOrderNumber { get; set; }
        public int MemberId { get; set; }
        public EnumOrderType Kind { get; set; }
        public System.DateTime Date { get; set; }
        public string Status { get; set; }
        public int PaymentId { get; set; }
        public bool Paid { get; set; }
        public bool Cancelled { get; set; }
        public decimal DeliveryCharge { get; set; }
        public int CollectionStoreId { get; set; }
        public Address Address { get; set; }
        public List<SeedOrderLine> Lines { get; set; }
        public List<Voucher> Vouchers { get; set; }
        public List<RalriLin.EntitiesV1.OrderTracking.TrackingDetail> Tracking { get; set; }
    }

    public class SeedOrderLine
    {
        public string BoxId { get; set; }
        public int Quantity { get; set; }
        public decimal Price { get; set; }
        public int DeliveryMethodId { get; set; }
    }
}
