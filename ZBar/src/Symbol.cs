/*
 * Wraps a Java net/sourceforge/zbar/Symbol object so managed code can read its decoded data (as a
 * string or as bytes), type, quality, count, orientation, masks, bounds, location points and
 * component set, and can call its destroy method. Every member follows the same pattern. It looks
 * up the JNI method ID on first use and caches it in a static field. It then calls the Java method
 * virtually when the runtime type is exactly Symbol, and non-virtually against the Java class when
 * the object is a managed subclass. Each member also has a static handler getter, named in its
 * Register attribute. The getter builds and caches a delegate to an n_ method, which turns the
 * Java this pointer back into the managed Symbol, forwards to the managed member and converts the
 * result into a JNI value. All static caches are shared by every instance.
 */
using System;
using Android.Runtime;

namespace ZBar
{
    [Register ("net/sourceforge/zbar/Symbol", DoNotGenerateAcw = true)]
    public partial class Symbol : Java.Lang.Object
    {
        /// <summary>
        /// JNI class reference for net/sourceforge/zbar/Symbol, filled through the ref argument of
        /// FindClass in class_ref; while it is still IntPtr.Zero, the next class_ref access looks
        /// the class up.
        /// </summary>
        internal static IntPtr java_class_handle;

        /// <summary>
        /// Each cb_ field holds the delegate that its handler getter creates once and reuses. Each
        /// id_ field holds a JNI method ID that stays IntPtr.Zero until the matching member first
        /// runs.
        /// </summary>
        static Delegate cb_getComponents;
        static IntPtr id_getComponents;
        static Delegate cb_getConfigMask;
        static IntPtr id_getConfigMask;
        static Delegate cb_getCount;
        static IntPtr id_getCount;
        static Delegate cb_getData;
        static IntPtr id_getData;
        static Delegate cb_getModifierMask;
        static IntPtr id_getModifierMask;
        static Delegate cb_getOrientation;
        static IntPtr id_getOrientation;
        static Delegate cb_getQuality;
        static IntPtr id_getQuality;
        static Delegate cb_getType;
        static IntPtr id_getType;
        static Delegate cb_destroy;
        static IntPtr id_destroy;
        static Delegate cb_getBounds;
        static IntPtr id_getBounds;
        static Delegate cb_getDataBytes;
        static IntPtr id_getDataBytes;
        static Delegate cb_getLocationPoint_I;
        static IntPtr id_getLocationPoint_I;

        /// <summary>
        /// Wraps an existing Java reference; the transfer mode tells the base class whether it
        /// takes over that reference. No Java object is created here.
        /// </summary>
        protected Symbol (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
        {
        }

        /// <summary>
        /// Converts the raw int array from GetBounds into a Rect, in left, top, right, bottom
        /// order. For example, {10, 20, 110, 70} gives a Rect 100 wide and 50 high. A null array,
        /// or one whose length is not exactly 4, yields null instead of a Rect.
        /// </summary>
        public Android.Graphics.Rect Bounds {
            get {
                int[] coords = GetBounds ();
                if (coords == null || coords.Length != 4) {
                    return null;
                }
                return new Android.Graphics.Rect (coords [0], coords [1], coords [2], coords [3]);
            }
        }

        /// <summary>
        /// Resolves the Java class only while java_class_handle is still zero; after that,
        /// FindClass returns the cached handle.
        /// </summary>
        internal static IntPtr class_ref {
            get {
                return JNIEnv.FindClass ("net/sourceforge/zbar/Symbol", ref java_class_handle);
            }
        }

        /// <summary>
        /// Every member compares against ThresholdClass and ThresholdType to choose between a
        /// virtual and a non-virtual Java call.
        /// </summary>
        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        protected override Type ThresholdType {
            get { return typeof (Symbol); }
        }

        /// <summary>
        /// Creates the callback delegate only on the first call; later calls return the same
        /// instance, so the delegate stays referenced for as long as Java may invoke it.
        /// </summary>
        static Delegate GetGetComponentsHandler ()
        {
            if (cb_getComponents == null)
                cb_getComponents = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetComponents);
            return cb_getComponents;
        }

        /// <summary>
        /// Entry point for calls from Java. The handle is borrowed (DoNotTransfer), so the wrapper
        /// lookup does not release it. The returned set is handed back as a new local reference.
        /// </summary>
        static IntPtr n_GetComponents (IntPtr jnienv, IntPtr native__this)
        {
            Symbol symbol = Java.Lang.Object.GetObject<Symbol> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle (symbol.Components);
        }

        public virtual SymbolSet Components {
            [Register ("getComponents", "()Lnet/sourceforge/zbar/SymbolSet;", "GetGetComponentsHandler")]
            get {
                // The method ID is resolved against class_ref once, then reused by every instance.
                if (id_getComponents == IntPtr.Zero)
                    id_getComponents = JNIEnv.GetMethodID (class_ref, "getComponents", "()Lnet/sourceforge/zbar/SymbolSet;");
                // An exact Symbol uses the cached ID and a virtual call. A subclass takes the
                // non-virtual path, so a managed override that calls base reaches the Java
                // implementation instead of dispatching back into itself.
                if (GetType () == ThresholdType)
                    return Java.Lang.Object.GetObject<SymbolSet> (JNIEnv.CallObjectMethod (Handle, id_getComponents), JniHandleOwnership.TransferLocalRef);
                // On the subclass path, the method ID is looked up on each call rather than taken
                // from the cache. TransferLocalRef lets the wrapper take over and release the
                // local reference that the call returned.
                return Java.Lang.Object.GetObject<SymbolSet> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getComponents", "()Lnet/sourceforge/zbar/SymbolSet;")), JniHandleOwnership.TransferLocalRef);
            }
        }

        static Delegate GetGetConfigMaskHandler ()
        {
            if (cb_getConfigMask == null)
                cb_getConfigMask = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetConfigMask);
            return cb_getConfigMask;
        }

        /// <summary>
        /// Returns the managed ConfigMask value unchanged, as a Java int.
        /// </summary>
        static int n_GetConfigMask (IntPtr jnienv, IntPtr native__this)
        {
            Symbol symbol = Java.Lang.Object.GetObject<Symbol> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return symbol.ConfigMask;
        }

        /// <summary>
        /// Passes through the int from the Java getConfigMask method without interpreting any of
        /// its bits.
        /// </summary>
        public virtual int ConfigMask {
            [Register ("getConfigMask", "()I", "GetGetConfigMaskHandler")]
            get {
                if (id_getConfigMask == IntPtr.Zero)
                    id_getConfigMask = JNIEnv.GetMethodID (class_ref, "getConfigMask", "()I");
                if (GetType () == ThresholdType)
                    return JNIEnv.CallIntMethod (Handle, id_getConfigMask);
                return JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getConfigMask", "()I"));
            }
        }

        static Delegate GetGetCountHandler ()
        {
            if (cb_getCount == null)
                cb_getCount = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetCount);
            return cb_getCount;
        }

        /// <summary>
        /// Returns the managed Count value unchanged, as a Java int.
        /// </summary>
        static int n_GetCount (IntPtr jnienv, IntPtr native__this)
        {
            Symbol symbol = Java.Lang.Object.GetObject<Symbol> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return symbol.Count;
        }

        /// <summary>
        /// Passes through the Java getCount result unchanged, using the same virtual or non-virtual
        /// choice as the other members.
        /// </summary>
        public virtual int Count {
            [Register ("getCount", "()I", "GetGetCountHandler")]
            get {
                if (id_getCount == IntPtr.Zero)
                    id_getCount = JNIEnv.GetMethodID (class_ref, "getCount", "()I");
                if (GetType () == ThresholdType)
                    return JNIEnv.CallIntMethod (Handle, id_getCount);
                return JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getCount", "()I"));
            }
        }

        static Delegate GetGetDataHandler ()
        {
            if (cb_getData == null)
                cb_getData = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetData);
            return cb_getData;
        }

        /// <summary>
        /// A managed override's string goes back to Java as a newly created Java string handle.
        /// </summary>
        static IntPtr n_GetData (IntPtr jnienv, IntPtr native__this)
        {
            Symbol symbol = Java.Lang.Object.GetObject<Symbol> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString (symbol.Data);
        }

        public virtual string Data {
            [Register ("getData", "()Ljava/lang/String;", "GetGetDataHandler")]
            get {
                if (id_getData == IntPtr.Zero)
                    id_getData = JNIEnv.GetMethodID (class_ref, "getData", "()Ljava/lang/String;");
                // GetString copies the Java string into a managed string and releases the local
                // reference, so no JNI reference outlives the call.
                if (GetType () == ThresholdType)
                    return JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle, id_getData), JniHandleOwnership.TransferLocalRef);
                return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getData", "()Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef);
            }
        }

        static Delegate GetGetModifierMaskHandler ()
        {
            if (cb_getModifierMask == null)
                cb_getModifierMask = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetModifierMask);
            return cb_getModifierMask;
        }

        /// <summary>
        /// Returns the managed ModifierMask value unchanged, as a Java int.
        /// </summary>
        static int n_GetModifierMask (IntPtr jnienv, IntPtr native__this)
        {
            Symbol symbol = Java.Lang.Object.GetObject<Symbol> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return symbol.ModifierMask;
        }

        /// <summary>
        /// Passes through the Java int unchanged; this getter neither splits nor checks its bits.
        /// </summary>
        public virtual int ModifierMask {
            [Register ("getModifierMask", "()I", "GetGetModifierMaskHandler")]
            get {
                if (id_getModifierMask == IntPtr.Zero)
                    id_getModifierMask = JNIEnv.GetMethodID (class_ref, "getModifierMask", "()I");
                if (GetType () == ThresholdType)
                    return JNIEnv.CallIntMethod (Handle, id_getModifierMask);
                return JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getModifierMask", "()I"));
            }
        }

        static Delegate GetGetOrientationHandler ()
        {
            if (cb_getOrientation == null)
                cb_getOrientation = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetOrientation);
            return cb_getOrientation;
        }

        static int n_GetOrientation (IntPtr jnienv, IntPtr native__this)
        {
            Symbol symbol = Java.Lang.Object.GetObject<Symbol> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return (int) symbol.Orientation;
        }

        public virtual Orientation Orientation {
            [Register ("getOrientation", "()I", "GetGetOrientationHandler")]
            get {
                if (id_getOrientation == IntPtr.Zero)
                    id_getOrientation = JNIEnv.GetMethodID (class_ref, "getOrientation", "()I");
                if (GetType () == ThresholdType)
                    return (Orientation) JNIEnv.CallIntMethod (Handle, id_getOrientation);
                return (Orientation) JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getOrientation", "()I"));
            }
        }

        static Delegate GetGetQualityHandler ()
        {
            if (cb_getQuality == null)
                cb_getQuality = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetQuality);
            return cb_getQuality;
        }

        /// <summary>
        /// Returns the managed Quality value unchanged, as a Java int.
        /// </summary>
        static int n_GetQuality (IntPtr jnienv, IntPtr native__this)
        {
            Symbol symbol = Java.Lang.Object.GetObject<Symbol> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return symbol.Quality;
        }

        /// <summary>
        /// Quality is the Java getQuality int with no scaling or range check.
        /// </summary>
        public virtual int Quality {
            [Register ("getQuality", "()I", "GetGetQualityHandler")]
            get {
                if (id_getQuality == IntPtr.Zero)
                    id_getQuality = JNIEnv.GetMethodID (class_ref, "getQuality", "()I");
                if (GetType () == ThresholdType)
                    return JNIEnv.CallIntMethod (Handle, id_getQuality);
                return JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getQuality", "()I"));
            }
        }

        static Delegate GetGetTypeHandler ()
        {
            if (cb_getType == null)
                cb_getType = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetType);
            return cb_getType;
        }

        static int n_GetType (IntPtr jnienv, IntPtr native__this)
        {
            Symbol symbol = Java.Lang.Object.GetObject<Symbol> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Java sees the SymbolType as its underlying int.
            return (int) symbol.Type;
        }

        public virtual SymbolType Type {
            [Register ("getType", "()I", "GetGetTypeHandler")]
            get {
                if (id_getType == IntPtr.Zero)
                    id_getType = JNIEnv.GetMethodID (class_ref, "getType", "()I");
                if (GetType () == ThresholdType)
                    return (SymbolType) JNIEnv.CallIntMethod (Handle, id_getType);
                return (SymbolType) JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getType", "()I"));
            }
        }

        static Delegate GetDestroyHandler ()
        {
            if (cb_destroy == null)
                cb_destroy = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Destroy);
            return cb_destroy;
        }

        /// <summary>
        /// Forwards a Java call to destroy to the managed Destroy, which may be overridden.
        /// </summary>
        static void n_Destroy (IntPtr jnienv, IntPtr native__this)
        {
            Symbol symbol = Java.Lang.Object.GetObject<Symbol> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            symbol.Destroy ();
        }

        /// <summary>
        /// Calls the Java destroy method only. The managed wrapper and its Handle are left as they
        /// are, and this method releases nothing itself.
        /// </summary>
        [Register ("destroy", "()V", "GetDestroyHandler")]
        public virtual void Destroy ()
        {
            if (id_destroy == IntPtr.Zero)
                id_destroy = JNIEnv.GetMethodID (class_ref, "destroy", "()V");
            if (GetType () == ThresholdType)
                JNIEnv.CallVoidMethod (Handle, id_destroy);
            else
                JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "destroy", "()V"));
        }

        static Delegate GetGetBoundsHandler ()
        {
            if (cb_getBounds == null)
                cb_getBounds = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetBounds);
            return cb_getBounds;
        }

        /// <summary>
        /// The managed array from GetBounds, possibly overridden, is copied into a new Java int
        /// array for the caller.
        /// </summary>
        static IntPtr n_GetBounds (IntPtr jnienv, IntPtr native__this)
        {
            Symbol symbol = Java.Lang.Object.GetObject<Symbol> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewArray (symbol.GetBounds ());
        }

        /// <summary>
        /// Internal, because the public Bounds property wraps it and checks the array length.
        /// </summary>
        [Register ("getBounds", "()[I", "GetGetBoundsHandler")]
        internal virtual int[] GetBounds ()
        {
            if (id_getBounds == IntPtr.Zero)
                id_getBounds = JNIEnv.GetMethodID (class_ref, "getBounds", "()[I");
            if (GetType () == ThresholdType)
                return (int[]) JNIEnv.GetArray (JNIEnv.CallObjectMethod (Handle, id_getBounds), JniHandleOwnership.TransferLocalRef, typeof (int));
            return (int[]) JNIEnv.GetArray (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getBounds", "()[I")), JniHandleOwnership.TransferLocalRef, typeof (int));
        }

        static Delegate GetGetDataBytesHandler ()
        {
            if (cb_getDataBytes == null)
                cb_getDataBytes = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetDataBytes);
            return cb_getDataBytes;
        }

        /// <summary>
        /// Copies the managed byte array into a new Java byte array to return to the Java caller.
        /// </summary>
        static IntPtr n_GetDataBytes (IntPtr jnienv, IntPtr native__this)
        {
            Symbol symbol = Java.Lang.Object.GetObject<Symbol> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewArray (symbol.GetDataBytes ());
        }

        /// <summary>
        /// Gives the symbol's data as raw bytes, the counterpart of the Data string.
        /// </summary>
        [Register ("getDataBytes", "()[B", "GetGetDataBytesHandler")]
        public virtual byte[] GetDataBytes ()
        {
            if (id_getDataBytes == IntPtr.Zero)
                id_getDataBytes = JNIEnv.GetMethodID (class_ref, "getDataBytes", "()[B");
            if (GetType () == ThresholdType)
                return (byte[]) JNIEnv.GetArray (JNIEnv.CallObjectMethod (Handle, id_getDataBytes), JniHandleOwnership.TransferLocalRef, typeof (byte));
            return (byte[]) JNIEnv.GetArray (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getDataBytes", "()[B")), JniHandleOwnership.TransferLocalRef, typeof (byte));
        }

        static Delegate GetGetLocationPoint_IHandler ()
        {
            if (cb_getLocationPoint_I == null)
                cb_getLocationPoint_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_GetLocationPoint_I);
            return cb_getLocationPoint_I;
        }

        /// <summary>
        /// The Java int argument is passed straight through as the point index, and the resulting
        /// int array is copied back into a new Java array.
        /// </summary>
        static IntPtr n_GetLocationPoint_I (IntPtr jnienv, IntPtr native__this, int p0)
        {
            Symbol symbol = Java.Lang.Object.GetObject<Symbol> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewArray (symbol.GetLocationPoint (p0));
        }

        [Register ("getLocationPoint", "(I)[I", "GetGetLocationPoint_IHandler")]
        public virtual unsafe int[] GetLocationPoint (int p0)
        {
            if (id_getLocationPoint_I == IntPtr.Zero)
                id_getLocationPoint_I = JNIEnv.GetMethodID (class_ref, "getLocationPoint", "(I)[I");
            // The point's index is the one argument, passed to JNI in a JValue on the stack.
            JValue* __args = stackalloc JValue [1];
            // The JValue buffer lives only in this stack frame, which is enough because both JNI
            // calls below complete before the method returns.
            __args [0] = new JValue (p0);
            // Both the virtual and the non-virtual calls pass the same one-element argument
            // buffer.
            if (GetType () == ThresholdType)
                return (int[]) JNIEnv.GetArray (JNIEnv.CallObjectMethod (Handle, id_getLocationPoint_I, __args), JniHandleOwnership.TransferLocalRef, typeof (int));
            // On the subclass path, the method ID is looked up again against ThresholdClass on
            // each call, as for the other members.
            return (int[]) JNIEnv.GetArray (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getLocationPoint", "(I)[I"), __args), JniHandleOwnership.TransferLocalRef, typeof (int));
        }
    }
}
