// Stand-in for Mono.Android's Android.Runtime.JNINativeWrapper: wraps the n_ callbacks that Java calls
// when a Java method is overridden in C#.
using System;

namespace Android.Runtime
{
    public static class JNINativeWrapper
    {
        /// <summary>
        /// Mono.Android wraps the callback so that a managed exception reaches Java. The stand-in's Java
        /// side is managed code, where exceptions pass on by themselves, so the callback is handed back
        /// as it is.
        /// </summary>
        public static Delegate CreateDelegate(Delegate dlg)
        {
            return dlg;
        }
    }
}
