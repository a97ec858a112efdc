// Stand-in for java.util.Locale: a language and country, and the Java side's default locale. As on
// Xamarin.Android, setting the Java default leaves .NET's culture as it is.
using System.Globalization;

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        static Locale current = FromCulture(CultureInfo.CurrentCulture);

        public Locale(string language) : this(language, "")
        {
        }

        public Locale(string language, string country)
        {
            Language = (language ?? "").ToLowerInvariant();
            Country = (country ?? "").ToUpperInvariant();
        }

        internal string Language { get; }

        internal string Country { get; }

        public static Locale Default
        {
            get { return current; }
            set { current = value ?? throw new System.NullReferenceException("Can't set default locale to NULL"); }
        }

        static Locale FromCulture(CultureInfo culture)
        {
            string[] parts = culture.Name.Split('-');
            return new Locale(parts[0], parts.Length > 1 ? parts[parts.Length - 1] : "");
        }

        public override string ToString()
        {
            return Country.Length == 0 ? Language : Language + "_" + Country;
        }
    }
}
