/*
 * One predictive-search suggestion: box id, name, category, and sell, cash and voucher prices as
 * doubles.
 */
namespace IxtaLia
{
    public class PredictiveSearchItem
    {
        public string BoxId { get; set; }
        public string Name { get; set; }
        public string CategoryName { get; set; }
        public double BoxSellPrice { get; set; }
        public double BoxCashPrice { get; set; }
        public double BoxVoucherPrice { get; set; }
    }
}
