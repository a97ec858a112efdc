/*
 * Plain data classes for order and product calls: request parameters for a PayPal token, for
 * generating an order, for listing a member's orders and for fetching one order's details, along
 * with response shapes for an order's details and boxes, master product pricing and product
 * guides. The only logic is the OrderDetailWrapper constructor, which creates two of its lists.
 */
using System;
using System.Collections.Generic;
using RalriLin.EntitiesV1;
using RalriLin.EntitiesV1.Checkout.OrderTracking;
using IxtaLia.Helpers.Models;
using RalriLin.EntitiesV1.OrderTracking;
using RalriLin.EntitiesV1.Boxes;
using System.Xml.Serialization;

namespace IxtaLia
{
    /// <summary>
    /// Carries the cart, customer, store and total needed to request a PayPal token, and PaypalData
    /// holds any token data attached to the request.
    /// </summary>
    public class GeneratePaypalTokenParams
    {
        public int CartId { get; set; }
        public int CustomerId { get; set; }
        public int PlatformId { get; set; }
        public decimal TotalCartValue { get; set; }
        public string ClientIpAddress { get; set; }
        public int PaymentId { get; set; }
        public int StoreId { get; set; }
        public PaypalTokenData PaypalData { get; set; }
    }

    /// <summary>
    /// Carries everything needed to place an order: the cart, member and payment, the cash value,
    /// plus donation, gift aid, bitcoin rate, consent flags and drop store choices.
    /// </summary>
    public class LanraNiaGenerateOrderParams
    {
        public string AccessToken { get; set; }
        public int CartId { get; set; }
        public int MemberId { get; set; }
        public int PaymentId { get; set; }
        public decimal CashValue { get; set; }
        public int RecycleId { get; set; }
        public string MemberIpAddress { get; set; }
        public int PlatformId { get; set; }
        public bool Donate { get; set; }
        public decimal DonateAmount { get; set; }
        public int CharityId { get; set; }
        public decimal BitcoinExchangeRate { get; set; }
        public bool GiftAid { get; set; }
        public bool LanraNiaDeclarationConfirmed { get; set; }
        public bool PriceVarianceConsent { get; set; }
        public int DropStoreId { get; set; }
        public int mode { get; set; }

    }

    /// <summary>
    /// Pages through a member's orders using FirstRecord as the offset and OrderCount as the page
    /// size, optionally filtered by TrackingStatus and sorted by SortBy and SortOrder.
    /// </summary>
    public class MemberOrderParams
    {
        public string AccessToken { get; set; }
        public int MemberId { get; set; }
        public int FirstRecord { get; set; }
        public int OrderCount { get; set; }
        public int Mode { get; set; }
        public string TrackingStatus { get; set; }
        public string SortBy { get; set; }
        public string SortOrder { get; set; }
    }

    /// <summary>
    /// Holds one order's details along with lists of its payments, tracking events and boxes, and
    /// optional bitcoin, collection store and address data.
    /// </summary>
    public class OrderDetailWrapper
    {
        public int WebOrderNumber { get; set; }
        public DateTime WebOrderDateTime { get; set; }
        public string PaymentTypeName { get; set; }
        public int PaymentId { get; set; }
        public string OrderStatus { get; set; } 
        public decimal DonationAmount { get; set; }
        public string CharityName { get; set; }
        public bool ShowBitcoinDisclaimer { get; set; }
        public decimal TotalCost { get; set; }
        public decimal ShippingCost { get; set; }
        public int DropStoreId { get; set; }
        public string DropStoreName { get; set; }
        public List<PaymentDetail> PaymentDetails { get; set; }
        public List<TrackingDetail> TrackingDetails { get; set; }
        public List<BoxDetailWrapper> BoxDetails { get; set; }
        public OrderDetailBitcoinInfo BitcoinInfo { get; set; }
        public CollectionStoreInfo CollectionStoreInfo { get; set; }
        public WeSellAddressInfo WesellAddressInfo { get; set; }


        /// <summary>
        /// Boxes and tracking start as empty lists so callers can iterate them right away;
        /// PaymentDetails and the nested info objects stay null until assigned.
        /// </summary>
        public OrderDetailWrapper()
        {
            BoxDetails = new List<BoxDetailWrapper>();
            TrackingDetails = new List<TrackingDetail>();
        }
    }


    /// <summary>
    /// Describes one box within an order, covering its quantity, unit price, delivery method and
    /// charge, status texts, timestamps and image data.
    /// </summary>
    public class BoxDetailWrapper
    {
        public string BoxId { get; set; }
        public string BoxName { get; set; }
        public ImageUrls ImageUrl { get; set; }
        public string CollectionStatus { get; set; }
        public string CategoryFriendlyName { get; set; }
        public string CategoryName { get; set; }
        public string SuperCatFriendlyName { get; set; }
        public string SuperCatName { get; set; }
        public int Quantity { get; set; }
        public int DeliveryMethod { get; set; }
        public decimal UnitPrice { get; set; }
        public string BoxStatus { get; set; }
        public decimal BoxDeliveryCharge { get; set; }
        public string Notes { get; set; }
        public DateTime StatusUpdateTime { get; set; }
        public DateTime CollectionExpiryTime { get; set; }

        public bool CanShowPrice { get; set; }
        public List<string> ImageNames { get; set; }
        public bool isTestDropOrder { get; set; }
        public bool IsImageTypeInternal { get; set; }
    }

    /// <summary>
    /// Picks one order by member and web order id.
    /// </summary>
    public class WeSellAndBuyOrderDetailsParams
    {
        public int MemberId { get; set; }
        public int WebOrderId { get; set; }
    }

    /// <summary>
    /// Gives a master product's minimum sell price, its maximum cash and exchange prices, and its
    /// available operators and grades.
    /// </summary>
    public class MasterProduct
    {
        public decimal MinSellPrice { get; set; }
        public decimal MaxCashPrice { get; set; }
        public decimal MaxExchangePrice { get; set; }
        public List<ProductNetwork> Operators { get; set; }
        public List<ProductGrade> PhoneGrades { get; set; }
        public string MasterBoxName { get; set; }
    }

    /// <summary>
    /// Links guide text to a product line by ProductLineId.
    /// </summary>
    public class ProductGuide
    {
        public int ProductLineId { get; set; }
        public string ProductGuideDescription { get; set; }
        public string GlobalGuide { get; set; }
    }

}
