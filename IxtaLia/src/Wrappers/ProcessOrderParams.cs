/*
 * Groups the inputs for processing an order. These are the access token, web order number, cart
 * and customer ids, payment reference, the payment, platform and partial-payment ids and the cart
 * total. It also holds the client IP, the vouchers, and the PayPal, Barclays and Worldpay data.
 */
using IxtaLia.Models;
using RalriLin.EntitiesV1.Checkout;
using System.Collections.Generic;

namespace IxtaLia.Wrappers
{
    public class ProcessOrderParams
    {
        public string AccessToken { get; set; }
        public int WebOrderNumber { get; set; }
        public int CartId { get; set; }
        public int CustomerId { get; set; }
        public string PaymentReference { get; set; }
        public int PaymentId { get; set; }
        public int PlatformId { get; set; }
        public decimal TotalCartValue { get; set; }
        public string ClientIPAddress { get; set; }
        public int PartialPaymentId { get; set; }
        public List<Voucher> VoucherData { get; set; }
        public PaypalData PaypalInfo { get; set; }
        public string BarclaysData { get; set; }

        public string worldpayData { get; set; }
        public int worldpayPaymentId { get; set; }
    }
}
