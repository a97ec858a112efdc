/*
 * Creates its own SplashScreenRepository when constructed and keeps it in a read-only field.
 */
using GarvaNo.Entities;
using GarvaNo.RepositoriesV1;

namespace GarvaNo.ManagersV1 {
    public class SplashScreenManager {
        private readonly SplashScreenRepository repository;

        public SplashScreenManager() {
            repository = new SplashScreenRepository();
        }
    }
}
