// Stand-in for the JNI part of Mono.Android's java.lang.Object peer: SetHandle, GetObject<T> and the
// Threshold members that bindings (ZBar) call, and the handle table behind the stand-in's JNIEnv.
// A handle names one Java-side object: an object of a Java library's stand-in (net.sourceforge.zbar),
// a Java string or array, a class, or a managed Java.Lang.Object.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Android.Runtime;

namespace Java.Lang
{
    public partial class Object : IJavaObject
    {
        /// <summary>
        /// One entry per Java-side object. As in JNI, the object lives while a reference to it is open
        /// (Refs) or a peer wraps it; otherwise it may go, and its handle with it.
        /// </summary>
        sealed class JavaRef
        {
            public IntPtr Handle;
            public WeakReference Target;
            public object Held;
            public int Refs;
            public WeakReference<Object> Peer;
        }

        static readonly object handleLock = new object();
        static readonly Dictionary<IntPtr, JavaRef> handleTable = new Dictionary<IntPtr, JavaRef>();
        static readonly ConditionalWeakTable<object, JavaRef> refOfObject = new ConditionalWeakTable<object, JavaRef>();
        // A peer keeps the Java-side object it wraps alive, as its global reference does in Mono.Android.
        static readonly ConditionalWeakTable<Object, object> wrapped = new ConditionalWeakTable<Object, object>();
        static long lastHandle;

        /// <summary>
        /// Opens a reference to the object and gives its handle; an object has the same handle for as long
        /// as it lives. Null gives IntPtr.Zero.
        /// </summary>
        internal static IntPtr NewRef(object value)
        {
            if (value == null)
                return IntPtr.Zero;
            lock (handleLock)
            {
                if (!refOfObject.TryGetValue(value, out JavaRef entry))
                {
                    // Now and then the handles of objects that are gone are dropped.
                    if (++lastHandle % 256 == 0)
                        DropDeadHandles();
                    entry = new JavaRef { Handle = new IntPtr(lastHandle), Target = new WeakReference(value) };
                    refOfObject.Add(value, entry);
                    handleTable.Add(entry.Handle, entry);
                }
                entry.Refs++;
                entry.Held = value;
                return entry.Handle;
            }
        }

        /// <summary>
        /// Closes one reference opened by NewRef.
        /// </summary>
        internal static void DeleteRef(IntPtr handle)
        {
            lock (handleLock)
            {
                if (handleTable.TryGetValue(handle, out JavaRef entry) && entry.Refs > 0 && --entry.Refs == 0)
                    entry.Held = null;
            }
        }

        /// <summary>
        /// The Java-side object a handle names; IntPtr.Zero is null.
        /// </summary>
        internal static object GetJavaObject(IntPtr handle)
        {
            if (handle == IntPtr.Zero)
                return null;
            lock (handleLock)
            {
                object value = handleTable.TryGetValue(handle, out JavaRef entry) ? entry.Target.Target : null;
                if (value == null)
                    throw new ArgumentException("The JNI handle 0x" + handle.ToString("x") + " is not valid.", nameof(handle));
                return value;
            }
        }

        static void DropDeadHandles()
        {
            var dead = new List<IntPtr>();
            foreach (var pair in handleTable)
                if (!pair.Value.Target.IsAlive)
                    dead.Add(pair.Key);
            foreach (IntPtr handle in dead)
                handleTable.Remove(handle);
        }

        /// <summary>
        /// Makes this object the peer of the Java-side object that the handle names. With a transferred
        /// reference, the peer takes it over and closes it: from then on the peer keeps the object.
        /// </summary>
        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            Handle = value;
            if (value == IntPtr.Zero)
                return;
            Wrap(this, value);
            if (transfer != JniHandleOwnership.DoNotTransfer)
                DeleteRef(value);
        }

        static void Wrap(Object peer, IntPtr handle)
        {
            object target = GetJavaObject(handle);
            if (!ReferenceEquals(target, peer))
                wrapped.AddOrUpdate(peer, target);
            lock (handleLock)
                handleTable[handle].Peer = new WeakReference<Object>(peer);
        }

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class
        {
            return GetObject<T>(handle, transfer);
        }

        /// <summary>
        /// The managed object for a handle: the peer that already wraps it, the object itself when it is a
        /// managed one, or else a new T made with its (IntPtr, JniHandleOwnership) constructor.
        /// </summary>
        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class
        {
            if (handle == IntPtr.Zero)
                return null;
            object target = GetJavaObject(handle);
            Object peer = null;
            lock (handleLock)
                handleTable[handle].Peer?.TryGetTarget(out peer);
            object result = (object) peer ?? (target as T);
            if (result == null)
            {
                result = Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                        null, new object[] { handle, transfer }, null);
                Wrap((Object) result, handle);
            }
            if (transfer != JniHandleOwnership.DoNotTransfer)
                DeleteRef(handle);
            return (T) result;
        }

        /// <summary>
        /// The Java class and the managed type that a binding's members are bound to; a binding overrides
        /// both. java.lang.Object itself has no class in the stand-in.
        /// </summary>
        protected virtual IntPtr ThresholdClass
        {
            get { return IntPtr.Zero; }
        }

        protected virtual Type ThresholdType
        {
            get { return typeof(Object); }
        }
    }
}
