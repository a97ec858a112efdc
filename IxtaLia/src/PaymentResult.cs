/*
 * Payment outcome: success flag, web order number, error text, reference and order type.
 */
namespace IxtaLia
{
    public class PaymentResult
    {
        public bool PaymentSuccess { get; set; }
        public int WebOrderNumber { get; set; }
        public string ErrorMessage { get; set; }
        public string PaymentReference { get; set; }
        public int OrderType { get; set; }

    }
}
