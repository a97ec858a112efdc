/*
 * A store for a product listing. Quantity and coordinates are strings, and collection availability
 * is a bool plus a string.
 */
namespace IxtaLia.ProductListing
{
    public class Store
    {
        public string Name { get; set; }
        public string Quantity { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public int StoreId { get; set; }
        public bool IsAvailableForCollection { get; set; }
        public string IsAvailableForCollectionBeta { get; set; }

    }
}
