/*
 * Holds a box identifier, a settable quantity and a read-only mode.
 */
using SQLite;

namespace GarvaNo {
    public class Basket {
        public string BoxId { get; }

        public int Quantity { get; set; }

        public int Mode { get; }
    }
}
