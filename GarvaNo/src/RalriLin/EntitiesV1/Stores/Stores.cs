using System.Collections.Generic;

namespace RalriLin.EntitiesV1.Stores
{
    /// <summary>
    /// A store near a point, nearest first; Distance is in the country's unit.
    /// </summary>
    public class NearestStore
    {
        public int StoreId { get; set; }
        public string StoreName { get; set; }
        public double Distance { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string PhoneNumber { get; set; }
        public List<string> StoreImageUrls { get; set; }
        public List<string> RegionImageUrls { get; set; }
        public Timings Timings { get; set; }
        public int QuantityOnHand { get; set; }
        public bool IsAvailableForCollectionBeta { get; set; }
        public CollectionStock[] CollectionStock { get; set; }
    }

    /// <summary>
    /// How many of a basket's box a store can hand over.
    /// </summary>
    public class CollectionStock
    {
        public string BoxId { get; set; }
        public int CollectionQuantity { get; set; }
    }

    /// <summary>
    /// A store's full details: its address, place, pictures, nearest station and its opening
    /// hours (usual and holiday, each with its break).
    /// </summary>
    public class StoreDetail
    {
        public int StoreId { get; set; }
        public string StoreName { get; set; }
        public string AddressLine { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public string County { get; set; }
        public string Postcode { get; set; }
        public string Country { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public double Distance { get; set; }
        public List<string> StoreImageUrls { get; set; }
        public string NearestStation { get; set; }
        public string StationType { get; set; }
        public string HolidayName { get; set; }
        public Timings Timings { get; set; }
        public Timings HolidayTimings { get; set; }
        public BreakTimings BreakTimings { get; set; }
        public BreakTimings HolidayBreakTimings { get; set; }
    }

    /// <summary>
    /// Opening and closing time of each day.
    /// </summary>
    public class Timings
    {
        public WeekDays Open { get; set; }
        public WeekDays Close { get; set; }
    }

    /// <summary>
    /// Start and end of each day's break.
    /// </summary>
    public class BreakTimings
    {
        public WeekDays Starts { get; set; }
        public WeekDays Ends { get; set; }
    }

    /// <summary>
    /// A time (text) for each day of the week; empty on a closed day.
    /// </summary>
    public class WeekDays
    {
        public string Monday { get; set; }
        public string Tuesday { get; set; }
        public string Wednesday { get; set; }
        public string Thursday { get; set; }
        public string Friday { get; set; }
        public string Saturday { get; set; }
        public string Sunday { get; set; }
    }

    /// <summary>
    /// A chosen store, as the store screens pass it on.
    /// </summary>
    public class StoreDetails
    {
        public Store StoreInfo { get; set; }
    }
}

namespace RalriLin.Messages.Stores
{
    /// <summary>
    /// The answer of the store details: the store.
    /// </summary>
    public class StoreDetailsData
    {
        public RalriLin.EntitiesV1.Stores.StoreDetail Store { get; set; }
    }
}

namespace RalriLin.EntitiesV1
{
    /// <summary>
    /// A store's stock of one box, for the product's stock page.
    /// </summary>
    public class StockDetailEntities
    {
        public int StoreId { get; set; }
        public string StoreName { get; set; }
        public string QuantityOnHand { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public bool IsAvailableForCollection { get; set; }
        public string IsAvailableForCollectionBeta { get; set; }
    }
}
