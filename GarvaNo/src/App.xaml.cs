using RalriLin.Repositories;
using GarvaNo.Data;
using Xamarin.Forms;

namespace GarvaNo {
    public class App : Application {
        // Static database field
        private static JalteNorEcomAppDb database;

        // Public property to access the database
        public static JalteNorEcomAppDb Database {
            // Created on first access inside the lock, so threads that race on first use all get
            // the same instance.
            get {
                lock ( dblock ) {
                    if ( database == null ) {
                        // Initialize the database if it's null
                        database = new JalteNorEcomAppDb();
                    }
                    return database;
                }
            }
            // Replacing the instance affects every later caller, since all share this one static
            // field.
            set => database = value; // Allow setting the database
        }

        // Lock object
        private static readonly object dblock = new object();
    }
}
