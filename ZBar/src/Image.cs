using System;
using Android.Runtime;

namespace ZBar
{
	// Metadata.xml XPath class reference: path="/api/package[@name='net.sourceforge.zbar']/class[@name='Image']"
	[Register ("net/sourceforge/zbar/Image", DoNotGenerateAcw=true)]
	public partial class Image : global::Java.Lang.Object {
		/// <summary>
		/// This constructor wraps an existing Java object. The transfer value says whether this
		/// wrapper takes ownership of the reference.
		/// </summary>
		protected Image (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		static IntPtr id_ctor_IILjava_lang_String_;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='net.sourceforge.zbar']/class[@name='Image']/constructor[@name='Image' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='java.lang.String']]"
		[Register (".ctor", "(IILjava/lang/String;)V", "")]
		public unsafe Image (int width, int height, string format)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// As in ImageScanner, a handle set here already means the peer exists.
			if (Handle != IntPtr.Zero)
				return;

			// The format name (such as "Y800", one grey byte a pixel) is copied into a new Java string,
			// whose local reference is released once the constructor has run.
			IntPtr native_format = JNIEnv.NewString (format);
			try {
				JValue* __args = stackalloc JValue [3];
				__args [0] = new JValue (width);
				__args [1] = new JValue (height);
				__args [2] = new JValue (native_format);
				if (GetType () != typeof (Image)) {
					SetHandle (
							Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "(IILjava/lang/String;)V", __args),
							JniHandleOwnership.TransferLocalRef);
					Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "(IILjava/lang/String;)V", __args);
					return;
				}

				if (id_ctor_IILjava_lang_String_ == IntPtr.Zero)
					id_ctor_IILjava_lang_String_ = JNIEnv.GetMethodID (class_ref, "<init>", "(IILjava/lang/String;)V");
				SetHandle (
						Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor_IILjava_lang_String_, __args),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_IILjava_lang_String_, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_format);
			}
		}

		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("net/sourceforge/zbar/Image", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (Image); }
		}

		static Delegate cb_setData_arrayB;
#pragma warning disable 0169
		static Delegate GetSetData_arrayBHandler ()
		{
			if (cb_setData_arrayB == null)
				cb_setData_arrayB = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetData_arrayB);
			return cb_setData_arrayB;
		}

		static void n_SetData_arrayB (IntPtr jnienv, IntPtr native__this, IntPtr native_data)
		{
			Image __this = global::Java.Lang.Object.GetObject<Image> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The Java array is copied into a managed one. Its reference is left with the caller.
			byte[] data = (byte[]) JNIEnv.GetArray (native_data, JniHandleOwnership.DoNotTransfer, typeof (byte));
			__this.SetData (data);
		}
#pragma warning restore 0169

		static IntPtr id_setData_arrayB;
		// Metadata.xml XPath method reference: path="/api/package[@name='net.sourceforge.zbar']/class[@name='Image']/method[@name='setData' and count(parameter)=1 and parameter[1][@type='byte[]']]"
		[Register ("setData", "([B)V", "GetSetData_arrayBHandler")]
		public virtual unsafe void SetData (byte[] data)
		{
			if (id_setData_arrayB == IntPtr.Zero)
				id_setData_arrayB = JNIEnv.GetMethodID (class_ref, "setData", "([B)V");
			// The bytes are copied into a new Java array, so a camera buffer can be reused for the
			// next frame once this returns.
			IntPtr native_data = JNIEnv.NewArray (data);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_data);

				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setData_arrayB, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setData", "([B)V"), __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_data);
			}
		}
	}
}
