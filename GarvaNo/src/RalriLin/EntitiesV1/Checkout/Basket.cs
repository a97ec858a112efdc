using System.Collections.Generic;
using SQLite;

namespace RalriLin.EntitiesV1.Checkout.Basket
{
    /// <summary>
    /// One basket line as stored on the device (guest basket) and sent by the server; mode is the
    /// basket (buy or sell) it belongs to.
    /// </summary>
    public class BasketItem
    {
        public string BoxId { get; set; }
        public string BoxName { get; set; }
        public string CategoryName { get; set; }
        public string CategoryFriendlyName { get; set; }
        public string SuperCatName { get; set; }
        public string SuperCatFriendlyName { get; set; }
        public string mediumImageUrl { get; set; }
        public string mediumImageNames { get; set; }
        public bool IsImageTypeInternal { get; set; }
        public decimal SellPrice { get; set; }
        public decimal CashPrice { get; set; }
        public decimal ExchangePrice { get; set; }
        public int EcomQuantityOnHand { get; set; }
        public int CollectionQuantity { get; set; }
        public int Quantity { get; set; }
        public int mode { get; set; }
        public int DeliveryMethodId { get; set; }
        public bool BoxWebSaleAllowed { get; set; }
        public bool BoxWebBuyAllowed { get; set; }
        public bool BoxSaleAllowed { get; set; }
        public bool BoxBuyAllowed { get; set; }

        [Ignore]
        public decimal ItemDeliveryCharge { get; set; }
        [Ignore]
        public RalriLin.EntitiesV1.Boxes.ImageUrls ImageUrls { get; set; }
        [Ignore]
        public List<string> ImageNames { get; set; }
    }

    /// <summary>
    /// The short catalogue details of a box, used to refresh the stored basket lines.
    /// </summary>
    public class BasketShortItem
    {
        public string BoxId { get; set; }
        public string BoxName { get; set; }
        public string CategoryName { get; set; }
        public string CategoryFriendlyName { get; set; }
        public string SuperCatName { get; set; }
        public decimal SellPrice { get; set; }
        public decimal CashPrice { get; set; }
        public decimal ExchangePrice { get; set; }
        public int EcomQuantityOnHand { get; set; }
        public int CollectionQuantity { get; set; }
        public bool BoxSaleAllowed { get; set; }
        public bool BoxBuyAllowed { get; set; }
        public bool BoxWebSaleAllowed { get; set; }
        public bool BoxWebBuyAllowed { get; set; }
    }

    /// <summary>
    /// A box of the sale basket whose delivery mode is changed.
    /// </summary>
    public class WesellItem
    {
        public string boxId { get; set; }
        public int Mode { get; set; }
    }

    /// <summary>
    /// A box of the trade-in basket.
    /// </summary>
    public class LanraniaItem
    {
        public string boxId { get; set; }
        public int Mode { get; set; }
    }
}

namespace RalriLin.Messages.Checkout.Basket
{
    /// <summary>
    /// A member's baskets as the server keeps them: the trade-in basket and the sale basket with
    /// its totals.
    /// </summary>
    public class BasketData
    {
        public LanraNiaBasketItems LanraNiaItems { get; set; }
        public WeSellBasketItems WeSellItems { get; set; }
    }

    public class LanraNiaBasketItems
    {
        public List<RalriLin.EntitiesV1.Checkout.Basket.BasketItem> BasketItems { get; set; }
    }

    public class WeSellBasketItems
    {
        public List<RalriLin.EntitiesV1.Checkout.Basket.BasketItem> BasketItems { get; set; }
        public decimal SellCost { get; set; }
        public decimal DeliveryCharge { get; set; }
        public decimal TotalSellCost { get; set; }
    }
}
