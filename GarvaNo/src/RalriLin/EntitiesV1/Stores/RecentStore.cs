namespace RalriLin.EntitiesV1.Stores
{
    /// <summary>
    /// A place typed in the click &amp; collect store search.
    /// </summary>
    public class RecentStore
    {
        public string StoreName { get; set; }
    }
}
