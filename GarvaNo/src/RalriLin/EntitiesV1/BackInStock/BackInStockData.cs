namespace RalriLin.EntitiesV1.BackInStock
{
    /// <summary>
    /// The local table of back-in-stock alerts; the database only clears it.
    /// </summary>
    public class BackInStockData
    {
    }
}
