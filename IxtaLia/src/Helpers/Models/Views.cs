/*
 * Plain data holders for attribute choices, back-in-stock alerts, favourite boxes,
 * click-and-collect requests, ID types and product recommendations, with no logic of their own.
 * BackInStockData and FavouriteBoxes share one block of fields (BoxId, ToBeSynced, UserId,
 * FirstRecord, position, result, BoxCount), and each has a wrapper class that holds a list of
 * them. ProductRecommendation is the only type here that pins its JSON key names with Newtonsoft
 * attributes. Every other type relies on default property naming.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace IxtaLia.Helpers.Models
{
    public class AttributeValue
    {
        public string AttributeValueName { get; set; }
        public bool IsAttributeChecked { get; set; }
        public int AttributeID { get; set; }
    }

    /// <summary>
    /// BackInStockItems has no initializer, so it stays null until it is assigned or filled by
    /// deserialization. Code that iterates it must handle null.
    /// </summary>
    public class BackInStockBoxesData
    {
        public List<BackInStockData> BackInStockItems { get; set; }
    }




    /// <summary>
    /// BoxId, ToBeSynced, UserId, FirstRecord and BoxCount share names with BackInStockParams, and
    /// stockAlertId matches BackInStockDeleteParams.StockAlertId by name. The rest are display
    /// fields for one alert item.
    /// </summary>
    public class BackInStockData
    {
        public string BoxId { get; set; }
        public int ToBeSynced { get; set; }
        public int UserId { get; set; }
        public int FirstRecord { get; set; }
        public int position { get; set; }
        public int result { get; set; }
        /// <summary>
        /// Image data can sit in three places: the ImageUrls object, the single ImageUrl string and
        /// the ImageNames list, with IsImageTypeInternal beside them. This class contains nothing
        /// that chooses between them.
        /// </summary>
        public ProductImageUrl ImageUrls { get; set; }

        public int BoxCount { get; set; }
        public string ImageUrl { get; set; }
        public int stockAlertId { get; set; }
        public string BoxName { get; set; }
        public string CategoryFriendlyName { get; set; }
        public string CategoryName { get; set; }
        public string SuperCatFriendlyName { get; set; }
        public string SuperCatName { get; set; }
        public bool IsImageTypeInternal { get; set; }
        public List<string> ImageNames { get; set; }
    }



    /// <summary>
    /// WesellPrice is a double, while the price fields of FavouriteBoxes are decimal. Converting
    /// between them can lose exactness.
    /// </summary>
    public class ClicknCollectBeta
    {
        public string ReCaptchaToken { get; set; }
        public int MemberId { get; set; }
        public string Email { get; set; }
        public string Contactno { get; set; }
        public int CollectionBetaStoreId { get; set; }
        public string BoxId { get; set; }
        public string Storename { get; set; }
        public double WesellPrice { get; set; }
    }


    /// <summary>
    /// FavItems has no initializer and is null until it is assigned or deserialized.
    /// </summary>
    public class FavouriteBoxesData
    {
        public List<FavouriteBoxes> FavItems { get; set; }
    }

    /// <summary>
    /// Holds price, stock and permission data for one favourited box. The four allowed flags (web
    /// sale, web buy, sale, buy) are independent booleans, and no rule here ties them together.
    /// </summary>
    public class FavouriteBoxes
    {
        public string BoxId { get; set; }
        public int ToBeSynced { get; set; }
        public int UserId { get; set; }
        public int FirstRecord { get; set; }
        public int position { get; set; }
        public int result { get; set; }
        public int BoxCount { get; set; }
        public string BoxStack { get; set; }
        public string BoxTitle { get; set; }
        public string CategoryName { get; set; }
        public string CategoryFriendlyName { get; set; }
        public string SuperCatName { get; set; }
        public string SuperCatFriendlyName { get; set; }
        public string ImageUrl { get; set; }
        public ProductImageUrl ImageUrls { get; set; }
        public decimal SellPrice { get; set; }
        public decimal CashPrice { get; set; }
        public decimal ExchangePrice { get; set; }
        public int EcomQuantityOnHand { get; set; }
        public int Quantity { get; set; }
        public decimal ItemDeliveryCharge { get; set; }
        public int OutOfStock { get; set; }
        public bool IsMasterBox { get; set; }
        public bool BoxWebSaleAllowed { get; set; }
        public bool BoxWebBuyAllowed { get; set; }
        public bool BoxSaleAllowed { get; set; }
        public bool BoxBuyAllowed { get; set; }
        public int DeliveryMethodId { get; set; }
        public int CollectionQuantity { get; set; }
        public bool IsImageTypeInternal { get; set; }
        public List<string> ImageNames { get; set; }
        public string mediumImageNames { get; set; }

    }

    /// <summary>
    /// No access modifier is given, so IdTypes is internal and cannot be used outside this
    /// assembly.
    /// </summary>
    class IdTypes
    {
        public int IdTypeId { get; set; }
        public string IdType { get; set; }
    }

    public class ProductRecommendation
    {
        /// <summary>
        /// The JsonProperty attributes fix the JSON keys as "id" and "details". Renaming either
        /// property therefore leaves the serialized form unchanged.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string id { get; set; }
        [JsonProperty(PropertyName = "details")]
        public BoxRecommendationData details { get; set; }
    }
}
