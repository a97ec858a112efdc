// Stand-in for Mono.Android's java.lang.Object peer: the base of every Java-side object the code
// subclasses or holds. Here a "Java object" is a plain managed object; its Handle is a key that the
// stand-in's JNI (Android.Runtime) maps back to it.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public partial class Object : IDisposable
    {
        public Object()
        {
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; protected set; }

        // java.lang.Object.getClass(): the class of the managed type.
        public Class Class
        {
            get { return new Class(GetType()); }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        // Plain values handed to Java where an object is asked for (an adapter's item).
        public static implicit operator Object(int value)
        {
            return new Integer(value);
        }

        public static implicit operator Object(string value)
        {
            return value == null ? null : new String(value);
        }

        // An array handed to Java where an object is asked for (a file chooser's answer).
        public static implicit operator Object(Object[] value)
        {
            return value == null ? null : new JavaArray(value);
        }

        sealed class JavaArray : Object
        {
            internal JavaArray(Object[] items)
            {
                Items = items;
            }

            internal Object[] Items { get; }
        }
    }
}
