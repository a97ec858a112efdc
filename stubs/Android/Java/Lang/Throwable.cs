// Stand-in for java.lang.Throwable and the exceptions of java.lang as Mono.Android surfaces them:
// .NET exceptions that the code catches and throws.
namespace Java.Lang
{
    /// <summary>
    /// A plain .NET exception here with no Handle, unlike Mono.Android's Throwable, which also
    /// wraps a Java-side throwable through a JNI handle.
    /// </summary>
    public class Throwable : System.Exception
    {
        public Throwable()
        {
        }

        public Throwable(string message) : base(message)
        {
        }

        internal Throwable(string message, System.Exception inner) : base(message, inner)
        {
        }

    }

    public class Exception : Throwable
    {
        public Exception()
        {
        }

        public Exception(string message) : base(message)
        {
        }

        internal Exception(string message, System.Exception inner) : base(message, inner)
        {
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message)
        {
        }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message)
        {
        }
    }

    public class ClassCastException : RuntimeException
    {
        public ClassCastException(string message) : base(message)
        {
        }
    }

    public class IndexOutOfBoundsException : RuntimeException
    {
        public IndexOutOfBoundsException(string message) : base(message)
        {
        }
    }

    public class UnsupportedOperationException : RuntimeException
    {
        public UnsupportedOperationException(string message) : base(message)
        {
        }
    }

    public class SecurityException : RuntimeException
    {
        public SecurityException(string message) : base(message)
        {
        }
    }
}
