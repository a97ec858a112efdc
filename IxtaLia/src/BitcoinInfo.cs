/*
 * Plain data holder for a Bitcoin payment's address, payment and payer ids, and exchange rate.
 */
namespace IxtaLia
{
    public class BitcoinInfo
    {
        public string BitcoinAddress { get; set; }

        public string PaymentId { get; set; }

        public string PayerId { get; set; }

        public decimal ExchangeRate { get; set; }
    }
}
