/*
 * Holds conversion-rate figures and an amount for an order; it converts nothing itself.
 */
namespace IxtaLia.Helpers.Models
{
    public class OrderDetailBitcoinInfo
    {
        public decimal LastConversionRate { get; set; }
        public decimal AmountActual { get; set; }
        public int ExchangeRateDays { get; set; }
        public decimal CurrentConversionRate { get; set; }
    }
}
