/*
 * Key-value record of strings; Key is the SQLite primary key, so unique.
 */
namespace GarvaNo.Entities {
    public class JalteNorMetaData {
        [SQLite.PrimaryKey]
        public string Key {
            get; set;
        }
        public string Value {
            get; set;
        }
    }
}
