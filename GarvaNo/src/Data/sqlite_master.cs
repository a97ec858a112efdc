/*
 * Declares an empty class with no members in the data namespace.
 */
namespace GarvaNo.Data {
    public class sqlite_master {
    }
}
