using Android.Text;
using Java.Lang;
using String = Java.Lang.String;

namespace IxtaLia.Helpers
{
    /// <summary>
    /// Blocks a second decimal separator, accepting '.' or ',', and limits how many digits can
    /// follow it.
    /// </summary>
    public class InputFilter : Java.Lang.Object, IInputFilter
    {
        private readonly int decimalDigits;

        public InputFilter(int digitsAfterZero)
        {
            decimalDigits = digitsAfterZero;
        }

        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest,
            int dstart, int dend)
        {
            // find index of '.' or ','
            var dot = -1;
            var len = dest.Length();
            for (var i = 0; i < len; i++)
            {
                var c = dest.CharAt(i);
                if (c != '.' && c != ',') continue;
                dot = i;
                break;
            }

            // if found the +ve index of '.'
            if (dot >= 0)
            {
                // if we enter a '.' or ',' than return an empty string as we can't have more than 1 '.' or ','
                if (source.ToString() == "." || source.ToString() == ",")
                    return new String(string.Empty);

                // if ('dot' is '.' or ',') and ('position') is > index of '.' or ','
                if (dend <= dot) return null;

                // strip after '.' or ',' if 'decimalDigits' = 0
                if (len - dot > decimalDigits)
                    return new String(string.Empty);
            }

            return null;
        }
    }
}
