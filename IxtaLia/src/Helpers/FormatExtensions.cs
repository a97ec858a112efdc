using System.Globalization;
using IxtaLia.Helpers;

namespace IxtaLia
{
    /// <summary>
    /// Numbers as the screens show them.
    /// </summary>
    public static class FormatExtensions
    {
        /// <summary>
        /// A price in the country's price format, with the currency symbol before the amount, or
        /// after it where the settings say postfix. A null symbol is the one from the settings.
        /// </summary>
        public static string AsString(this decimal price, string currencySymbol = null)
        {
            string amount = price.ToString(Common.GetPriceFormat(IxtaLialication.Current.CountryCode), CultureInfo.CurrentCulture);
            string symbol = currencySymbol ?? IxtaLialication.Current.CurrencySymbol;
            if (IxtaLialication.Current.AppSettings.postfixCurrencySymbol)
            {
                return amount + " " + symbol;
            }
            return symbol + amount;
        }

        /// <summary>
        /// A price the server left out shows as nothing rather than as zero.
        /// </summary>
        public static string AsString(this decimal? price, string currencySymbol = null)
        {
            return price.HasValue ? price.Value.AsString(currencySymbol) : string.Empty;
        }

        /// <summary>
        /// A distance to a store, to at most two decimals; the caller adds the unit.
        /// </summary>
        public static string AsDistance(this double distance)
        {
            return distance.ToString("0.##", CultureInfo.CurrentCulture);
        }
    }
}
