/*
 * Groups the inputs for generating an order. These are the cart, customer, payment and platform
 * ids, the cart total and client IP, the applied vouchers, PayPal or bitcoin details and
 * collection choices, plus whatever BaseParams holds.
 */
using IxtaLia.Models;
using System.Collections.Generic;

namespace IxtaLia.Wrappers
{
    public class GenerateOrderParams : BaseParams
    {
        public int CartId { get; set; }
        public int CustomerId { get; set; }
        public int PaymentId { get; set; }
        public int PlatformId { get; set; }
        public decimal TotalCartValue { get; set; }
        public string ClientIPAddress { get; set; }
        /// <summary>
        /// Holds the list reference it is given, so later changes to that list show through here.
        /// </summary>
        public List<Voucher> VoucherData { get; set; }

        public RalriLin.EntitiesV1.Checkout.PaypalData PaypalData { get; set; }

        public RalriLin.EntitiesV1.Checkout.WesellOrders.BitcoinData BitcoinData { get; set; }

        public int PartialPaymentId { get; set; }

        public int WorldpayPaymentId { get; set; }
        public int CollectionFallbackOption { get; set; }
        public int CollectionStoreId { get; set; }
    }
}
