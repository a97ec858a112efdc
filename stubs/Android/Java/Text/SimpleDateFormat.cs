// Stand-in for java.text.SimpleDateFormat: parses a date in a Java pattern, turned into the .NET
// custom format it stands for (the letters the app's patterns use: y M d H m s S and quoted text).
// Parsing is strict, and a text that doesn't fit throws ParseException, as Java's does.
using System;
using System.Globalization;
using System.Text;
using Java.Util;

namespace Java.Text
{
    public class SimpleDateFormat : Java.Lang.Object
    {
        readonly string format;

        public SimpleDateFormat(string pattern)
        {
            format = ToNet(pattern);
        }

        public Date Parse(string source)
        {
            if (!DateTime.TryParseExact(source, format, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var when))
            {
                throw new ParseException("Unparseable date: \"" + source + "\"", 0);
            }
            return new Date(new DateTimeOffset(when).ToUnixTimeMilliseconds());
        }

        static string ToNet(string pattern)
        {
            var net = new StringBuilder();
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                if (c == '\'')
                {
                    int end = pattern.IndexOf('\'', i + 1);
                    if (end < 0)
                    {
                        throw new Java.Lang.IllegalArgumentException("Unterminated quote");
                    }
                    net.Append('\'').Append(pattern, i + 1, end - i - 1).Append('\'');
                    i = end;
                }
                else if (c == 'S')
                {
                    net.Append('f');
                }
                else if ("yMdHms".IndexOf(c) >= 0 || !char.IsLetter(c))
                {
                    net.Append(char.IsLetter(c) ? c.ToString() : "\\" + c);
                }
                else
                {
                    throw new Java.Lang.IllegalArgumentException("Illegal pattern character '" + c + "'");
                }
            }
            return net.ToString();
        }
    }

    public class ParseException : Java.Lang.Exception
    {
        public ParseException(string message, int errorOffset) : base(message)
        {
        }
    }
}
