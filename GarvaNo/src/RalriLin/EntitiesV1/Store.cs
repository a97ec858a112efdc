using System.Collections.Generic;
using SQLite;

namespace RalriLin.EntitiesV1
{
    /// <summary>
    /// A shop as the store list gives it; the list is cached in the local database (table
    /// Store, one column a property; the region's pictures are not kept).
    /// </summary>
    public class Store
    {
        public int StoreId { get; set; }
        public string StoreName { get; set; }
        public string RegionName { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string PhoneNumber { get; set; }
        [Ignore]
        public List<string> RegionImageUrls { get; set; }
        public bool SearchClicknCollectByLatlong { get; set; }
    }
}
