using System;
using System.Collections;
using System.Collections.Generic;
using Android.Runtime;

namespace ZBar
{
	// Metadata.xml XPath class reference: path="/api/package[@name='net.sourceforge.zbar']/class[@name='SymbolSet']"
	[Register ("net/sourceforge/zbar/SymbolSet", DoNotGenerateAcw=true)]
	public partial class SymbolSet : global::Java.Lang.Object, IEnumerable<Symbol> {
		/// <summary>
		/// This constructor wraps an existing Java object. The transfer value says whether this
		/// wrapper takes ownership of the reference.
		/// </summary>
		protected SymbolSet (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("net/sourceforge/zbar/SymbolSet", ref java_class_handle);
			}
		}

		// The set's Java iterator is only walked here, so its class has no wrapper of its own.
		static IntPtr iterator_class_handle;
		static IntPtr iterator_class_ref {
			get {
				return JNIEnv.FindClass ("net/sourceforge/zbar/SymbolIterator", ref iterator_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (SymbolSet); }
		}

		static IntPtr id_iterator;
		static IntPtr id_hasNext;
		static IntPtr id_next;

		/// <summary>
		/// Walks the Java set with its iterator, so foreach gives the symbols one by one.
		/// </summary>
		public IEnumerator<Symbol> GetEnumerator ()
		{
			if (id_iterator == IntPtr.Zero)
				id_iterator = JNIEnv.GetMethodID (class_ref, "iterator", "()Lnet/sourceforge/zbar/SymbolIterator;");
			if (id_hasNext == IntPtr.Zero)
				id_hasNext = JNIEnv.GetMethodID (iterator_class_ref, "hasNext", "()Z");
			if (id_next == IntPtr.Zero)
				id_next = JNIEnv.GetMethodID (iterator_class_ref, "next", "()Lnet/sourceforge/zbar/Symbol;");
			IntPtr native_iterator = JNIEnv.CallObjectMethod (Handle, id_iterator);
			try {
				// Each symbol comes back as a new local reference, which its wrapper takes over.
				while (JNIEnv.CallBooleanMethod (native_iterator, id_hasNext))
					yield return global::Java.Lang.Object.GetObject<global::ZBar.Symbol> (JNIEnv.CallObjectMethod (native_iterator, id_next), JniHandleOwnership.TransferLocalRef);
			} finally {
				// The iterator's reference is released even when the caller stops early.
				JNIEnv.DeleteLocalRef (native_iterator);
			}
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return GetEnumerator ();
		}
	}
}
