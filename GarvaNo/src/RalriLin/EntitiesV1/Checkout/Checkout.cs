using System.Collections.Generic;

namespace RalriLin.EntitiesV1.Checkout
{
    /// <summary>
    /// The PayPal part of an order: the payer and the approved payment (or token, with PayPal's
    /// second API).
    /// </summary>
    public class PaypalData
    {
        public string PayerId { get; set; }
        public string PaymentId { get; set; }
        public string PaypalToken { get; set; }
    }

    /// <summary>
    /// An order generated for payment: its number, how long it is held, and the card payment page.
    /// </summary>
    public class GenerateOrderData
    {
        public int WebOrderNumber { get; set; }
        public string WebOrderExpiry { get; set; }
        public WorldpayInfo worldpayInfo { get; set; }
    }

    public class WorldpayInfo
    {
        public string checkoutUrl { get; set; }
    }

    /// <summary>
    /// The answer of a trade-in order: Response.Data.WebOrderNumber.
    /// </summary>
    public class LanraNiaCheckoutRootResponse
    {
        public LanraNiaCheckoutResponse Response { get; set; }
    }

    public class LanraNiaCheckoutResponse
    {
        public LanraNiaCheckoutData Data { get; set; }
    }

    public class LanraNiaCheckoutData
    {
        public string WebOrderNumber { get; set; }
    }

    /// <summary>
    /// The form the card page of Barclays is opened with.
    /// </summary>
    public class BarclayFormData
    {
    }
}

namespace RalriLin.EntitiesV1.Checkout.WesellOrders
{
    /// <summary>
    /// Where the bitcoin payment page returns to.
    /// </summary>
    public class BitcoinData
    {
        public string CancelUrl { get; set; }
        public string ReturnUrl { get; set; }
    }
}

namespace RalriLin.EntitiesV1
{
    /// <summary>
    /// The PayPal token request's page addresses and the discount vouchers give.
    /// </summary>
    public class PaypalTokenData
    {
        public decimal ShippingDiscount { get; set; }
        public string ReturnUrl { get; set; }
        public string CancelUrl { get; set; }
    }

    /// <summary>
    /// A voucher used to pay an order.
    /// </summary>
    public class Voucher
    {
        public string VoucherNumber { get; set; }
        public decimal VoucherValue { get; set; }
    }
}

namespace RalriLin.EntitiesV1.Vouchers
{
    /// <summary>
    /// A voucher to check before it pays an order.
    /// </summary>
    public class VoucherValidate
    {
        public string VoucherNumber { get; set; }
        public decimal VoucherValue { get; set; }
        public string VoucherIssueDate { get; set; }
        public string VoucherExpiryDate { get; set; }
    }
}

namespace RalriLin.EntitiesV1.BankDetail
{
    /// <summary>
    /// A payment method of an order kind; card methods list their card pages (Barclays or
    /// Worldpay) as sub types.
    /// </summary>
    public class PaymentMethod
    {
        public int PaymentId { get; set; }
        public string PaymentTypeName { get; set; }
        public int IsAddressRequired { get; set; }
        public List<PaymentSubType> BarclaysPaymentTypes { get; set; }
        public List<PaymentSubType> WorldpayPaymentTypes { get; set; }
    }

    public class PaymentSubType
    {
        public int PaymentId { get; set; }
        public string PaymentTypeName { get; set; }
        public string SkinCode { get; set; }
    }

    /// <summary>
    /// What the member wants done with goods the shop does not buy.
    /// </summary>
    public class RecycleOption
    {
        public int RecycleId { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// The bank account a trade-in is paid to.
    /// </summary>
    public class BankDetails
    {
        public string AccountName { get; set; }
        public string AccountNumber { get; set; }
        public string SortCode { get; set; }
        public string RollNumber { get; set; }
        public string BankName { get; set; }
    }

    /// <summary>
    /// The answer of the member's bank details: Response.BankDetails.
    /// </summary>
    public class BankDetailRootResponse
    {
        public BankDetailResponse Response { get; set; }
    }

    public class BankDetailResponse
    {
        public BankDetails BankDetails { get; set; }
    }
}

namespace RalriLin.EntitiesV1.Add
{
    /// <summary>
    /// A charity a trade-in's money can be given to.
    /// </summary>
    public class Charity
    {
        public int charityId { get; set; }
        public string charityName { get; set; }
        public string logoUrl { get; set; }
        public string url { get; set; }
    }
}

namespace RalriLin.Messages.Checkout.LanraniaOrders
{
    /// <summary>
    /// A trade-in's postage label: Ack "Success" and the label (a PDF, base64 text).
    /// </summary>
    public class LanraniaGenerateShippingLableResponse
    {
        public string Ack { get; set; }
        public ShippingLabel Data { get; set; }
    }

    public class ShippingLabel
    {
        public string PdfBytes { get; set; }
    }
}
