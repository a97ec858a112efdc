namespace RalriLin.EntitiesV1
{
    /// <summary>
    /// A shop as the store list gives it; the list is cached in the local database.
    /// </summary>
    public class Store
    {
        public int StoreId { get; set; }
        public string StoreName { get; set; }
    }
}
