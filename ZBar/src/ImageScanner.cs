/*
 * Exposes a Java image scanner class to .NET through JNI, so managed code can configure it, scan
 * an image and read the symbols found. Each Java method gets a managed wrapper that looks up its
 * method ID once, caches it in a static field and then makes the call. The call is virtual when
 * the object is exactly ImageScanner and nonvirtual on ThresholdClass when it is a managed
 * subclass. Each method also has a cached delegate and a static n_ handler, which let calls coming
 * from Java reach managed overrides. EnableSymbols and DisableSymbols are helpers that issue one
 * SetConfig call per symbol type.
 */
using System;
using Android.Runtime;

namespace ZBar
{
	// Metadata.xml XPath class reference: path="/api/package[@name='net.sourceforge.zbar']/class[@name='ImageScanner']"
	[Register ("net/sourceforge/zbar/ImageScanner", DoNotGenerateAcw=true)]
	public partial class ImageScanner : global::Java.Lang.Object {
		/// <summary>
		/// Used by the runtime to wrap a Java object that already exists; transfer tells whether
		/// this wrapper takes ownership of the given reference.
		/// </summary>
		protected ImageScanner (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='net.sourceforge.zbar']/class[@name='ImageScanner']/constructor[@name='ImageScanner' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public ImageScanner ()
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero handle means a Java object is already bound to this wrapper, so no second
			// one is created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// A managed subclass is created from its own Java class, found from GetType(), so
				// that calls made on the Java side can reach its overrides. The plain class uses
				// the cached constructor ID on class_ref instead.
				if (GetType () != typeof (ImageScanner)) {
					SetHandle (
							Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "()V"),
							JniHandleOwnership.TransferLocalRef);
					Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "()V");
					return;
				}

				// The constructor ID is resolved on the first construction only and kept in a
				// static field for all later ones.
				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				SetHandle (
						Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
			} finally {
			}
		}

		/// <summary>
		/// Calls SetConfig once for each given type with Config.Enable and 1, so EnableSymbols(a,
		/// b) makes two calls. A null array returns without a call, and an empty one makes none.
		/// </summary>
		public void EnableSymbols(params SymbolType[] symbols)
		{
			if (symbols == null)
				return;
			foreach(var symbol in symbols)
			{
				this.SetConfig(symbol, Config.Enable, 1);
			}
		}
		/// <summary>
		/// Works like EnableSymbols but passes 0 as the value, one SetConfig call per type. A null
		/// array returns without a call.
		/// </summary>
		public void DisableSymbols(params SymbolType[] symbols)
		{
			if (symbols == null)
				return;
			foreach(var symbol in symbols)
			{
				this.SetConfig(symbol, Config.Enable, 0);
			}
		}
		/// <summary>
		/// Holds the class reference that FindClass fills in through the ref argument, so the
		/// lookup by name is not repeated on every read of class_ref.
		/// </summary>
		internal static new IntPtr java_class_handle;
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("net/sourceforge/zbar/ImageScanner", ref java_class_handle);
			}
		}

		/// <summary>
		/// Methods compare GetType() with ThresholdType and, for a subclass, call this class
		/// nonvirtually so that the Java implementation runs.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (ImageScanner); }
		}

		static IntPtr id_ctor;

		/// <summary>
		/// The delegate is created once, on the first request, and is named in the Register
		/// attribute on the Results getter. That is how a Java call to getResults on a subclass
		/// object is routed to the managed getter.
		/// </summary>
		static Delegate cb_getResults;
#pragma warning disable 0169
		static Delegate GetGetResultsHandler ()
		{
			if (cb_getResults == null)
				cb_getResults = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetResults);
			return cb_getResults;
		}

		/// <summary>
		/// Finds the managed wrapper for the Java object without taking its reference, then reads
		/// Results, which a subclass may override. The result is handed back to Java as a local
		/// reference.
		/// </summary>
		static IntPtr n_GetResults (IntPtr jnienv, IntPtr native__this)
		{
			ImageScanner __this = global::Java.Lang.Object.GetObject<ImageScanner> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Results);
		}
#pragma warning restore 0169

		static IntPtr id_getResults;
		// Metadata.xml XPath method reference: path="/api/package[@name='net.sourceforge.zbar']/class[@name='ImageScanner']/method[@name='getResults' and count(parameter)=0]"
		public virtual unsafe global::ZBar.SymbolSet Results {
			[Register ("getResults", "()Lnet/sourceforge/zbar/SymbolSet;", "GetGetResultsHandler")]
			get {
				// Looked up once and cached, like every method ID in this class.
				if (id_getResults == IntPtr.Zero)
					id_getResults = JNIEnv.GetMethodID (class_ref, "getResults", "()Lnet/sourceforge/zbar/SymbolSet;");
				try {
					// For a managed subclass, a virtual call would be dispatched back through
					// n_GetResults to the override, which may call this base getter again and loop
					// without end. The nonvirtual call on ThresholdClass runs the Java method
					// itself; in that branch the method ID is looked up again on each call. The
					// returned local reference is given to the new wrapper.
					if (GetType () == ThresholdType)
						return global::Java.Lang.Object.GetObject<global::ZBar.SymbolSet> (JNIEnv.CallObjectMethod  (Handle, id_getResults), JniHandleOwnership.TransferLocalRef);
					else
						return global::Java.Lang.Object.GetObject<global::ZBar.SymbolSet> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getResults", "()Lnet/sourceforge/zbar/SymbolSet;")), JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		static Delegate cb_destroy;
#pragma warning disable 0169
		/// <summary>
		/// Built on first use and reused afterwards; Java uses it to call Destroy overrides in
		/// managed subclasses.
		/// </summary>
		static Delegate GetDestroyHandler ()
		{
			if (cb_destroy == null)
				cb_destroy = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Destroy);
			return cb_destroy;
		}

		/// <summary>
		/// The wrapper is fetched without taking ownership of the Java reference, which stays with
		/// the caller.
		/// </summary>
		static void n_Destroy (IntPtr jnienv, IntPtr native__this)
		{
			ImageScanner __this = global::Java.Lang.Object.GetObject<ImageScanner> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Destroy ();
		}
#pragma warning restore 0169

		static IntPtr id_destroy;
		// Metadata.xml XPath method reference: path="/api/package[@name='net.sourceforge.zbar']/class[@name='ImageScanner']/method[@name='destroy' and count(parameter)=0]"
		[Register ("destroy", "()V", "GetDestroyHandler")]
		public virtual unsafe void Destroy ()
		{
			// Only forwards to the Java destroy method; no managed field of this class is changed
			// here.
			if (id_destroy == IntPtr.Zero)
				id_destroy = JNIEnv.GetMethodID (class_ref, "destroy", "()V");
			try {

				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_destroy);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "destroy", "()V"));
			} finally {
			}
		}

		static Delegate cb_enableCache_Z;
#pragma warning disable 0169
		/// <summary>
		/// Built once and cached, like the other handler delegates.
		/// </summary>
		static Delegate GetEnableCache_ZHandler ()
		{
			if (cb_enableCache_Z == null)
				cb_enableCache_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_EnableCache_Z);
			return cb_enableCache_Z;
		}

		/// <summary>
		/// The Java boolean arrives as a bool and is passed on unchanged to the possibly overridden
		/// EnableCache.
		/// </summary>
		static void n_EnableCache_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			ImageScanner __this = global::Java.Lang.Object.GetObject<ImageScanner> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.EnableCache (p0);
		}
#pragma warning restore 0169

		static IntPtr id_enableCache_Z;
		// Metadata.xml XPath method reference: path="/api/package[@name='net.sourceforge.zbar']/class[@name='ImageScanner']/method[@name='enableCache' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("enableCache", "(Z)V", "GetEnableCache_ZHandler")]
		public virtual unsafe void EnableCache (bool p0)
		{
			if (id_enableCache_Z == IntPtr.Zero)
				id_enableCache_Z = JNIEnv.GetMethodID (class_ref, "enableCache", "(Z)V");
			try {
				// The arguments of a call are passed to JNI in a block on the stack, one JValue each.
				JValue* __args = stackalloc JValue [1];
				// The flag goes to Java as is; its meaning is defined by the Java method.
				__args [0] = new JValue (p0);

				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_enableCache_Z, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "enableCache", "(Z)V"), __args);
			} finally {
			}
		}

		static Delegate cb_parseConfig_Ljava_lang_String_;
#pragma warning disable 0169
		/// <summary>
		/// Registered with parseConfig so Java can call a managed override of ParseConfig.
		/// </summary>
		static Delegate GetParseConfig_Ljava_lang_String_Handler ()
		{
			if (cb_parseConfig_Ljava_lang_String_ == null)
				cb_parseConfig_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_ParseConfig_Ljava_lang_String_);
			return cb_parseConfig_Ljava_lang_String_;
		}

		/// <summary>
		/// The Java string is read into a .NET string without releasing the caller's reference,
		/// since the caller still owns it.
		/// </summary>
		static void n_ParseConfig_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_config)
		{
			ImageScanner __this = global::Java.Lang.Object.GetObject<ImageScanner> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string config = JNIEnv.GetString (native_config, JniHandleOwnership.DoNotTransfer);
			__this.ParseConfig (config);
		}
#pragma warning restore 0169

		static IntPtr id_parseConfig_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='net.sourceforge.zbar']/class[@name='ImageScanner']/method[@name='parseConfig' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("parseConfig", "(Ljava/lang/String;)V", "GetParseConfig_Ljava_lang_String_Handler")]
		public virtual unsafe void ParseConfig (string config)
		{
			// The method ID is cached on the first call; the string conversion below is done on
			// every call.
			if (id_parseConfig_Ljava_lang_String_ == IntPtr.Zero)
				id_parseConfig_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "parseConfig", "(Ljava/lang/String;)V");
			// The string is copied into a new Java string for the call. Its local reference is released
			// afterwards, whatever the call does.
			IntPtr native_config = JNIEnv.NewString (config);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_config);

				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_parseConfig_Ljava_lang_String_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "parseConfig", "(Ljava/lang/String;)V"), __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_config);
			}
		}

		static Delegate cb_scanImage_Lnet_sourceforge_zbar_Image_;
#pragma warning disable 0169
		/// <summary>
		/// Created once and reused; routes Java calls to scanImage into a managed ScanImage
		/// override.
		/// </summary>
		static Delegate GetScanImage_Lnet_sourceforge_zbar_Image_Handler ()
		{
			if (cb_scanImage_Lnet_sourceforge_zbar_Image_ == null)
				cb_scanImage_Lnet_sourceforge_zbar_Image_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, int>) n_ScanImage_Lnet_sourceforge_zbar_Image_);
			return cb_scanImage_Lnet_sourceforge_zbar_Image_;
		}

		/// <summary>
		/// Both handles are wrapped without taking ownership, and the int from the override is
		/// returned to Java unchanged.
		/// </summary>
		static int n_ScanImage_Lnet_sourceforge_zbar_Image_ (IntPtr jnienv, IntPtr native__this, IntPtr native_image)
		{
			ImageScanner __this = global::Java.Lang.Object.GetObject<ImageScanner> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::ZBar.Image image = global::Java.Lang.Object.GetObject<global::ZBar.Image> (native_image, JniHandleOwnership.DoNotTransfer);
			int __ret = __this.ScanImage (image);
			return __ret;
		}
#pragma warning restore 0169

		static IntPtr id_scanImage_Lnet_sourceforge_zbar_Image_;
		// Metadata.xml XPath method reference: path="/api/package[@name='net.sourceforge.zbar']/class[@name='ImageScanner']/method[@name='scanImage' and count(parameter)=1 and parameter[1][@type='net.sourceforge.zbar.Image']]"
		[Register ("scanImage", "(Lnet/sourceforge/zbar/Image;)I", "GetScanImage_Lnet_sourceforge_zbar_Image_Handler")]
		public virtual unsafe int ScanImage (global::ZBar.Image image)
		{
			// Cached on the first call, like the other method IDs.
			if (id_scanImage_Lnet_sourceforge_zbar_Image_ == IntPtr.Zero)
				id_scanImage_Lnet_sourceforge_zbar_Image_ = JNIEnv.GetMethodID (class_ref, "scanImage", "(Lnet/sourceforge/zbar/Image;)I");
			try {
				// The image goes by its handle, which stays owned by the Image wrapper. The result is
				// the number of symbols found, 0 when there is none; the symbols are read from Results.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (image);

				int __ret;
				// Uses the same dispatch as the other methods, and returns the int from whichever
				// branch ran.
				if (GetType () == ThresholdType)
					__ret = JNIEnv.CallIntMethod  (Handle, id_scanImage_Lnet_sourceforge_zbar_Image_, __args);
				else
					__ret = JNIEnv.CallNonvirtualIntMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "scanImage", "(Lnet/sourceforge/zbar/Image;)I"), __args);
				return __ret;
			} finally {
			}
		}

		static Delegate cb_setConfig_III;
#pragma warning disable 0169
		/// <summary>
		/// Returned through the Register attribute so Java calls to setConfig reach managed
		/// overrides.
		/// </summary>
		static Delegate GetSetConfig_IIIHandler ()
		{
			if (cb_setConfig_III == null)
				cb_setConfig_III = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, int, int>) n_SetConfig_III);
			return cb_setConfig_III;
		}

		/// <summary>
		/// The ints are cast to the enums without checking, so a number with no named member is
		/// still passed on to SetConfig as that value.
		/// </summary>
		static void n_SetConfig_III (IntPtr jnienv, IntPtr native__this, int native_symbol, int native_config, int value)
		{
			ImageScanner __this = global::Java.Lang.Object.GetObject<ImageScanner> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::ZBar.SymbolType symbol = (global::ZBar.SymbolType) native_symbol;
			global::ZBar.Config config = (global::ZBar.Config) native_config;
			__this.SetConfig (symbol, config, value);
		}
#pragma warning restore 0169

		static IntPtr id_setConfig_III;
		// Metadata.xml XPath method reference: path="/api/package[@name='net.sourceforge.zbar']/class[@name='ImageScanner']/method[@name='setConfig' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[Register ("setConfig", "(III)V", "GetSetConfig_IIIHandler")]
		public virtual unsafe void SetConfig (global::ZBar.SymbolType symbol, global::ZBar.Config config, int value)
		{
			// Resolved once; both enum-helper methods reach Java through this same cached ID.
			if (id_setConfig_III == IntPtr.Zero)
				id_setConfig_III = JNIEnv.GetMethodID (class_ref, "setConfig", "(III)V");
			try {
				// Java takes both enums as their plain int values.
				JValue* __args = stackalloc JValue [3];
				__args [0] = new JValue ((int) symbol);
				__args [1] = new JValue ((int) config);
				__args [2] = new JValue (value);

				// A subclass is routed nonvirtually so that EnableSymbols, which calls SetConfig,
				// still reaches the Java method when SetConfig is overridden and calls base.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setConfig_III, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setConfig", "(III)V"), __args);
			} finally {
			}
		}
	}
}
