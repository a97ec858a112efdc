namespace RalriLin.Repositories
{
    /// <summary>
    /// Which product carousel of the home screen to fetch.
    /// </summary>
    public enum HomeScreenDataType
    {
        Normal,
        HotProducts,
        TopSellers,
        MostWanted
    }
}
