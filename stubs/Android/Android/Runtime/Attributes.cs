// Stand-in for the attributes of Mono.Android's Android.Runtime (Register, GeneratedEnum) and of
// Java.Interop (Export). Here they only carry their values: RegisterAttribute's name and signature are
// what the stand-in's JNI (JNIEnv) matches a Java class's methods by; the others mark code for a
// build step that does not exist here.
using System;

namespace Android.Runtime
{
    /// <summary>
    /// Names the Java class, method or constructor that a member stands for: name, JNI signature and
    /// the connector (the handler Java would call when the member is overridden).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public RegisterAttribute(string name, string signature, string connector)
            : this(name)
        {
            Signature = signature;
            Connector = connector;
        }

        public string Name { get; }

        public string Signature { get; set; }

        public string Connector { get; set; }

        public bool DoNotGenerateAcw { get; set; }
    }

    /// <summary>
    /// Marks a parameter or return value whose int constants were turned into a C# enum.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Java.Interop
{
    /// <summary>
    /// Marks a method that Java code (a layout's onClick, a web page's script) calls by name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute()
        {
        }

        public ExportAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
