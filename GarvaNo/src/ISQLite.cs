namespace GarvaNo
{
    /// <summary>
    /// Each platform implements this so shared code can open its local SQLite file.
    /// </summary>
    public interface ISQLite
    {
        /// <summary>
        /// Implement this method in a platform specific way
        /// </summary>
        /// <returns>The local database file path string</returns>
        string GetDatabasePath();
    }
}
