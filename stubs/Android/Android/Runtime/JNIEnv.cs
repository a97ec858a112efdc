// Stand-in for Mono.Android's Android.Runtime.JNIEnv and JValue: the JNI calls that a Java binding
// (ZBar) makes. The Java side is managed code of this assembly: a Java class is the C# class named
// after it (net/sourceforge/zbar/ImageScanner is Net.Sourceforge.Zbar.ImageScanner), its methods and
// constructors are the members marked [Register (name, signature, connector)], and handles are those of
// Java.Lang.Object's handle table. Java strings are .NET strings; Java arrays are copies of .NET arrays.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Android.Runtime
{
    /// <summary>
    /// One argument of a JNI call: an int, a boolean or a handle.
    /// </summary>
    public struct JValue
    {
        readonly long value;

        public JValue(bool value)
        {
            this.value = value ? 1 : 0;
        }

        public JValue(int value)
        {
            this.value = value;
        }

        public JValue(IntPtr value)
        {
            this.value = (long) value;
        }

        public JValue(IJavaObject value)
        {
            this.value = value == null ? 0 : (long) value.Handle;
        }

        internal object As(Type type)
        {
            if (type == typeof(int))
                return (int) value;
            if (type == typeof(bool))
                return value != 0;
            return Java.Lang.Object.GetJavaObject(new IntPtr(value));
        }
    }

    public static class JNIEnv
    {
        static readonly object methodLock = new object();
        static readonly List<MethodBase> methods = new List<MethodBase>();
        static readonly Dictionary<MethodBase, IntPtr> methodIds = new Dictionary<MethodBase, IntPtr>();

        /// <summary>
        /// The class's handle, looked up once and kept in the caller's field. A class reference is global:
        /// it is never deleted.
        /// </summary>
        public static IntPtr FindClass(string classname, ref IntPtr cachedJniClassHandle)
        {
            if (cachedJniClassHandle != IntPtr.Zero)
                return cachedJniClassHandle;
            string[] parts = classname.Split('/');
            for (int i = 0; i < parts.Length - 1; i++)
                parts[i] = char.ToUpperInvariant(parts[i][0]) + parts[i].Substring(1);
            Type type = typeof(JNIEnv).Assembly.GetType(string.Join(".", parts).Replace('$', '+'));
            if (type == null)
                throw new TypeLoadException("The Java class " + classname + " has no stand-in.");
            cachedJniClassHandle = Java.Lang.Object.NewRef(type);
            return cachedJniClassHandle;
        }

        /// <summary>
        /// The id of the class's method (or constructor, "&lt;init&gt;") with this name and JNI signature.
        /// </summary>
        public static IntPtr GetMethodID(IntPtr kls, string name, string signature)
        {
            MethodBase method = FindMethod((Type) Java.Lang.Object.GetJavaObject(kls), name, signature);
            lock (methodLock)
            {
                if (!methodIds.TryGetValue(method, out IntPtr id))
                {
                    methods.Add(method);
                    id = new IntPtr(methods.Count);
                    methodIds.Add(method, id);
                }
                return id;
            }
        }

        static MethodBase FindMethod(Type type, string name, string signature)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
            IEnumerable<MethodBase> members = name == "<init>" ? type.GetConstructors(flags) : type.GetMethods(flags);
            foreach (MethodBase member in members)
            {
                RegisterAttribute register = member.GetCustomAttribute<RegisterAttribute>();
                if (register != null && register.Name == name && register.Signature == signature)
                    return member;
            }
            throw new MissingMethodException(type.FullName, name + signature);
        }

        static MethodBase MethodOf(IntPtr jmethod)
        {
            lock (methodLock)
                return methods[(int) jmethod - 1];
        }

        static unsafe object Call(object target, MethodBase method, JValue* parms)
        {
            ParameterInfo[] parameters = method.GetParameters();
            object[] args = new object[parameters.Length];
            for (int i = 0; i < args.Length; i++)
                args[i] = parms[i].As(parameters[i].ParameterType);
            return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        static unsafe object Call(IntPtr jobject, IntPtr jmethod, JValue* parms)
        {
            return Call(Java.Lang.Object.GetJavaObject(jobject), MethodOf(jmethod), parms);
        }

        // The stand-in's Java classes are not subclassed on the Java side, so a nonvirtual call reaches
        // the same method as a virtual one.

        public static unsafe void CallVoidMethod(IntPtr jobject, IntPtr jmethod)
        {
            Call(jobject, jmethod, null);
        }

        public static unsafe void CallVoidMethod(IntPtr jobject, IntPtr jmethod, JValue* parms)
        {
            Call(jobject, jmethod, parms);
        }

        public static unsafe void CallNonvirtualVoidMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod)
        {
            Call(jobject, jmethod, null);
        }

        public static unsafe void CallNonvirtualVoidMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, JValue* parms)
        {
            Call(jobject, jmethod, parms);
        }

        public static unsafe int CallIntMethod(IntPtr jobject, IntPtr jmethod)
        {
            return (int) Call(jobject, jmethod, null);
        }

        public static unsafe int CallIntMethod(IntPtr jobject, IntPtr jmethod, JValue* parms)
        {
            return (int) Call(jobject, jmethod, parms);
        }

        public static unsafe int CallNonvirtualIntMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod)
        {
            return (int) Call(jobject, jmethod, null);
        }

        public static unsafe int CallNonvirtualIntMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, JValue* parms)
        {
            return (int) Call(jobject, jmethod, parms);
        }

        public static unsafe bool CallBooleanMethod(IntPtr jobject, IntPtr jmethod)
        {
            return (bool) Call(jobject, jmethod, null);
        }

        /// <summary>
        /// The returned object comes back as a new local reference, which the caller owns.
        /// </summary>
        public static unsafe IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod)
        {
            return Java.Lang.Object.NewRef(Call(jobject, jmethod, null));
        }

        public static unsafe IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod, JValue* parms)
        {
            return Java.Lang.Object.NewRef(Call(jobject, jmethod, parms));
        }

        public static unsafe IntPtr CallNonvirtualObjectMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod)
        {
            return Java.Lang.Object.NewRef(Call(jobject, jmethod, null));
        }

        public static unsafe IntPtr CallNonvirtualObjectMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, JValue* parms)
        {
            return Java.Lang.Object.NewRef(Call(jobject, jmethod, parms));
        }

        /// <summary>
        /// Creating a Java object takes two steps, as in Mono.Android: Start allocates it, so that the
        /// managed peer can take its handle, and Finish runs the Java constructor on it.
        /// </summary>
        public static unsafe IntPtr StartCreateInstance(IntPtr jclass, IntPtr constructorId)
        {
            return StartCreateInstance(jclass, constructorId, null);
        }

        public static unsafe IntPtr StartCreateInstance(IntPtr jclass, IntPtr constructorId, JValue* constructorParameters)
        {
            Type type = (Type) Java.Lang.Object.GetJavaObject(jclass);
            return Java.Lang.Object.NewRef(RuntimeHelpers.GetUninitializedObject(type));
        }

        public static unsafe void FinishCreateInstance(IntPtr instance, IntPtr jclass, IntPtr constructorId)
        {
            FinishCreateInstance(instance, jclass, constructorId, null);
        }

        public static unsafe void FinishCreateInstance(IntPtr instance, IntPtr jclass, IntPtr constructorId, JValue* constructorParameters)
        {
            Call(instance, constructorId, constructorParameters);
        }

        /// <summary>
        /// For a managed subclass of a bound class: the Java object is made from the Java class that the
        /// nearest bound base type names.
        /// </summary>
        public static unsafe IntPtr StartCreateInstance(Type type, string jniCtorSignature)
        {
            return StartCreateInstance(type, jniCtorSignature, null);
        }

        public static unsafe IntPtr StartCreateInstance(Type type, string jniCtorSignature, JValue* constructorParameters)
        {
            RegisterAttribute register = null;
            for (Type t = type; register == null && t != null; t = t.BaseType)
                register = t.GetCustomAttribute<RegisterAttribute>(false);
            if (register == null)
                throw new TypeLoadException(type.FullName + " is bound to no Java class.");
            IntPtr jclass = IntPtr.Zero;
            FindClass(register.Name, ref jclass);
            return StartCreateInstance(jclass, GetMethodID(jclass, "<init>", jniCtorSignature), constructorParameters);
        }

        public static unsafe void FinishCreateInstance(IntPtr instance, string jniCtorSignature)
        {
            FinishCreateInstance(instance, jniCtorSignature, null);
        }

        public static unsafe void FinishCreateInstance(IntPtr instance, string jniCtorSignature, JValue* constructorParameters)
        {
            object javaObject = Java.Lang.Object.GetJavaObject(instance);
            Call(javaObject, FindMethod(javaObject.GetType(), "<init>", jniCtorSignature), constructorParameters);
        }

        public static void DeleteLocalRef(IntPtr jobject)
        {
            Java.Lang.Object.DeleteRef(jobject);
        }

        public static IntPtr NewString(string text)
        {
            return Java.Lang.Object.NewRef(text);
        }

        public static string GetString(IntPtr value, JniHandleOwnership transfer)
        {
            string text = (string) Java.Lang.Object.GetJavaObject(value);
            if (transfer != JniHandleOwnership.DoNotTransfer)
                DeleteLocalRef(value);
            return text;
        }

        public static IntPtr NewArray(Array array)
        {
            return Java.Lang.Object.NewRef(array?.Clone());
        }

        public static Array GetArray(IntPtr array_ptr, JniHandleOwnership transfer, Type element_type)
        {
            Array javaArray = (Array) Java.Lang.Object.GetJavaObject(array_ptr);
            if (javaArray == null)
                return null;
            Array array = Array.CreateInstance(element_type, javaArray.Length);
            Array.Copy(javaArray, array, javaArray.Length);
            if (transfer != JniHandleOwnership.DoNotTransfer)
                DeleteLocalRef(array_ptr);
            return array;
        }

        /// <summary>
        /// A new local reference to the object's Java side; a managed object without one stands for its
        /// own Java side.
        /// </summary>
        public static IntPtr ToLocalJniHandle(IJavaObject value)
        {
            if (value == null)
                return IntPtr.Zero;
            return Java.Lang.Object.NewRef(value.Handle == IntPtr.Zero ? value : Java.Lang.Object.GetJavaObject(value.Handle));
        }
    }
}
