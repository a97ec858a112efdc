// Stand-in for java.util.Locale: a language and country. Setting Locale.Default sets the process's
// culture too, as the default locale of a phone's Java side governs its formatting.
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
            set
            {
                current = value ?? throw new System.NullReferenceException("Can't set default locale to NULL");
                var culture = value.Culture;
                if (culture != null)
                {
                    CultureInfo.DefaultThreadCurrentCulture = culture;
                    CultureInfo.CurrentCulture = culture;
                }
            }
        }

        // The .NET culture of this locale (es-IC, which .NET has, included); null when it has none.
        internal CultureInfo Culture
        {
            get
            {
                if (Language.Length == 0)
                {
                    return null;
                }
                try
                {
                    return CultureInfo.GetCultureInfo(Country.Length == 0 ? Language : Language + "-" + Country);
                }
                catch (CultureNotFoundException)
                {
                    return null;
                }
            }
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
