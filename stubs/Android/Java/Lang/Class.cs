// Stand-in for java.lang.Class (Object.Class) and java.lang.System: the class of a peer, by its
// managed type; the clock.
using System;

namespace Java.Lang
{
    public sealed class Class : Object
    {
        readonly Type type;

        internal Class(Type type)
        {
            this.type = type;
        }

        public string SimpleName
        {
            get { return type.Name; }
        }

        public string Name
        {
            get { return type.FullName; }
        }
    }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
