/*
 * A plain data holder with no logic. It pairs the newer and older basket models with vouchers,
 * payment choices, amounts, order and PayPal details, and donation options. Nothing here keeps the
 * values consistent, so whichever step sets the totals, the balance or the ids must keep them in
 * agreement.
 */
using System;
using System.Collections.Generic;
using RalriLin;
using RalriLin.EntitiesV1;
using RalriLin.Entities;

namespace IxtaLia.Helpers.Checkout
{
    /// <summary>
    /// Checkout state carried between payment steps; several members are plain fields instead of
    /// properties, which matters to any serializer that reads properties only.
    /// </summary>
    public class BasketData
    {
        /// <summary>
        /// Written with its full name because, inside this class, BasketData alone would mean this
        /// class itself.
        /// </summary>
        public IxtaLia.Helpers.Models.BasketData Basket { get; set; }
        public List<Voucher> VoucherList;
        public RalriLin.BasketResponse BasketOld { get; set; }
        public List<PaymentType> RequiredPaymentMethodList;
        public PaymentType PartialPaymentMethod;
        public decimal BalanceAmount;
        public int UserId { get; set; }
        public decimal TotalCashAmount;
        public decimal TotalVoucherAmount;
        public EnumOrderType OrderType { get; set; }
        public Address Address;
        public int RecycleId;
        public int PaymentId { get; set; }
        public int CartId { get; set; }
        public RalriLin.EntitiesV1.Checkout.PaypalData PaypalData { get; set; }
        public int WebOrderNumber { get; set; }
        public DateTime WebOrderExpiry { get; set; }
        public string PaymentTypeName { get; set; }
        public bool Donate { get; set; }
        public decimal DonateAmount { get; set; }
        public int CharityId { get; set; }
        public decimal BitcoinExchangeRate { get; set; }
        public bool GiftAid { get; set; }
    }
}
