// Stand-in for java.lang.Integer: an int handed to Java as an object.
namespace Java.Lang
{
    public sealed class Integer : Object
    {
        readonly int value;

        /// <summary>
        /// Handle stays IntPtr.Zero, unlike Mono.Android's Integer, which holds a JNI handle.
        /// </summary>
        public Integer(int value)
        {
            this.value = value;
        }

        public int IntValue()
        {
            return value;
        }

        public override string ToString()
        {
            return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public override bool Equals(object obj)
        {
            return obj is Integer other && other.value == value;
        }

        public override int GetHashCode()
        {
            return value;
        }
    }
}
