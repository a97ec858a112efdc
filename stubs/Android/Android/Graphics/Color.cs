// Stand-in for Xamarin.Android's Android.Graphics.Color: an ARGB colour value.
using System;
using System.Globalization;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;

        Color(int argb)
        {
            this.argb = argb;
        }

        Color(int r, int g, int b)
        {
            argb = unchecked((int)0xff000000) | (r & 0xff) << 16 | (g & 0xff) << 8 | (b & 0xff);
        }

        public int ToArgb()
        {
            return argb;
        }

        public static implicit operator int(Color color)
        {
            return color.argb;
        }

        public static Color Black => new Color(0, 0, 0);
        public static Color White => new Color(255, 255, 255);
        public static Color Red => new Color(255, 0, 0);
        public static Color Blue => new Color(0, 0, 255);
        public static Color Gray => new Color(128, 128, 128);
        public static Color LightGray => new Color(211, 211, 211);
        public static Color Transparent => new Color(0);

        public static Color Rgb(int red, int green, int blue)
        {
            return new Color(red, green, blue);
        }

        // "#RGB", "#ARGB", "#RRGGBB" or "#AARRGGBB", or a colour name Android knows.
        public static Color ParseColor(string colorString)
        {
            if (colorString != null && colorString.StartsWith("#", StringComparison.Ordinal))
            {
                string hex = colorString.Substring(1);
                // Android's ParseColor rejects the short #RGB and #ARGB forms, which this stub
                // widens digit by digit.
                if (hex.Length == 3 || hex.Length == 4)
                {
                    hex = string.Concat(Array.ConvertAll(hex.ToCharArray(), c => new string(c, 2)));
                }
                if ((hex.Length == 6 || hex.Length == 8) && uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint value))
                {
                    return new Color(unchecked((int)(hex.Length == 6 ? value | 0xff000000 : value)));
                }
            }
            switch (colorString?.ToLowerInvariant())
            {
                case "black":
                    return Black;
                case "white":
                    return White;
                case "red":
                    return Red;
                case "blue":
                    return Blue;
                // Android parses gray as 0xFF888888 and lightgray as 0xFFCCCCCC, not the values of
                // Gray and LightGray here, and it knows more names than this list.
                case "gray":
                case "grey":
                    return Gray;
                case "lightgray":
                case "lightgrey":
                    return LightGray;
                case "transparent":
                    return Transparent;
            }
            throw new ArgumentException("Unknown color");
        }
    }
}
