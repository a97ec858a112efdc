// Stand-in for java.util.regex's Pattern and Matcher (Xamarin names the flags RegexOptions): a
// compiled pattern handed on to .NET's Regex, whose syntax covers the patterns the app writes.
namespace Java.Util.Regex
{
    [System.Flags]
    public enum RegexOptions
    {
        CaseInsensitive = 2
    }

    public sealed class Pattern : Java.Lang.Object
    {
        readonly System.Text.RegularExpressions.Regex regex;

        Pattern(string pattern, RegexOptions flags)
        {
            var options = (flags & RegexOptions.CaseInsensitive) != 0 ? System.Text.RegularExpressions.RegexOptions.IgnoreCase : System.Text.RegularExpressions.RegexOptions.None;
            // Matcher.matches() asks for the whole input.
            regex = new System.Text.RegularExpressions.Regex("^(?:" + pattern + ")$", options);
        }

        public static Pattern Compile(string regex, RegexOptions flags)
        {
            return new Pattern(regex, flags);
        }

        public Matcher Matcher(string input)
        {
            return new Matcher(regex, input);
        }
    }

    public sealed class Matcher : Java.Lang.Object
    {
        readonly System.Text.RegularExpressions.Regex regex;
        readonly string input;
        System.Text.RegularExpressions.Match match;

        internal Matcher(System.Text.RegularExpressions.Regex regex, string input)
        {
            this.regex = regex;
            this.input = input;
        }

        public bool Matches()
        {
            match = regex.Match(input);
            return match.Success;
        }

        // Group n of the last match; null if it took no part.
        public string Group(int group)
        {
            if (match == null || !match.Success)
            {
                throw new Java.Lang.RuntimeException("No match found");
            }
            var g = match.Groups[group];
            return g.Success ? g.Value : null;
        }
    }
}
