/*
 * Declares an empty repository class with no members in the RepositoriesV1 namespace.
 */
using GarvaNo.Entities;
using SQLite;

namespace GarvaNo.RepositoriesV1 {
    public class SplashScreenRepository {
    }
}
