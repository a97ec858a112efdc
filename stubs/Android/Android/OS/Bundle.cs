// Stand-in for android.os.Bundle and Parcelable: a map of typed values handed between screens
// (intent extras, fragment arguments, saved state, analytics parameters).
using System.Collections.Generic;

namespace Android.OS
{
    /// <summary>
    /// Each Put overwrites the key's single dictionary entry whatever its type, and each typed
    /// getter gives the stored value only when it has that type, otherwise null, 0 or false.
    /// </summary>
    public interface IParcelable
    {
    }

    public sealed class Bundle : Java.Lang.Object, IParcelable
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Bundle()
        {
        }

        internal bool ContainsKey(string key)
        {
            return values.ContainsKey(key);
        }

        internal ICollection<string> KeySet()
        {
            return values.Keys;
        }

        // The value under key, untyped (the stand-in's own reads: screen dump, intent copies).
        internal object Get(string key)
        {
            values.TryGetValue(key, out object value);
            return value;
        }

        internal void Put(string key, object value)
        {
            values[key] = value;
        }

        T Read<T>(string key, T defaultValue)
        {
            return values.TryGetValue(key, out object value) && value is T typed ? typed : defaultValue;
        }

        public void PutString(string key, string value)
        {
            values[key] = value;
        }

        public string GetString(string key)
        {
            return Read<string>(key, null);
        }

        public void PutInt(string key, int value)
        {
            values[key] = value;
        }

        public int GetInt(string key)
        {
            return Read(key, 0);
        }

        public void PutBoolean(string key, bool value)
        {
            values[key] = value;
        }

        public bool GetBoolean(string key)
        {
            return Read(key, false);
        }

        public void PutLong(string key, long value)
        {
            values[key] = value;
        }

        public void PutDouble(string key, double value)
        {
            values[key] = value;
        }

        public void PutParcelableArrayList(string key, IList<IParcelable> value)
        {
            values[key] = value;
        }
    }
}
