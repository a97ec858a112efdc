// Stand-in for Mono.Android's Android.Runtime.IJavaObject (a managed object with a Java side) and the
// JavaCast<T>() extension of Android.Runtime.Extensions.
using System;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    public static class Extensions
    {
        /// <summary>
        /// Views the object as another Java type it implements. In the stand-in the Java object and its
        /// managed object are one, so this is a checked cast; null stays null.
        /// </summary>
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class
        {
            if (instance == null)
                return null;
            TResult result = instance as TResult;
            if (result == null)
                throw new InvalidCastException("Unable to convert instance of type '" + instance.GetType().FullName + "' to type '" + typeof(TResult).FullName + "'.");
            return result;
        }
    }
}
