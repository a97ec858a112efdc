// Stand-in for java.util's Hashtable and Date: a map of Java objects (keys equal as Java's
// equals() says) and a point in time to the millisecond.
using System;
using System.Collections.Generic;

namespace Java.Util
{
    public class Hashtable : Java.Lang.Object
    {
        readonly Dictionary<Java.Lang.Object, Java.Lang.Object> map = new Dictionary<Java.Lang.Object, Java.Lang.Object>();

        public bool ContainsKey(Java.Lang.Object key)
        {
            return map.ContainsKey(key ?? throw new NullReferenceException("key"));
        }

        // The value that was under the key before (null if none).
        public Java.Lang.Object Put(Java.Lang.Object key, Java.Lang.Object value)
        {
            if (key == null || value == null)
            {
                throw new NullReferenceException();
            }
            map.TryGetValue(key, out var old);
            map[key] = value;
            return old;
        }
    }

    public class Date : Java.Lang.Object
    {
        // Now.
        public Date() : this(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds())
        {
        }

        internal Date(long millis)
        {
            Time = millis;
        }

        // Milliseconds since 1970-01-01 UTC.
        internal long Time { get; }

        public bool Before(Date when)
        {
            return Time < when.Time;
        }
    }
}
