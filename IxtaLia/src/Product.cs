/*
 * Data shapes for product listings. Product holds one box's identity, its category and
 * super-category, its prices, its stock and its sale and buy permission flags, along with image,
 * guide and attribute data. ProductData pairs a list of products with one MasterProduct.
 * ProductNetwork and ProductGrade are plain id-and-name pairs. All types here are property bags
 * with no logic.
 */
using System.Collections.Generic;
using IxtaLia.Helpers.Models;
using RalriLin.Messages;

namespace IxtaLia
{
    public class Product
    {
        public string BoxId { get; set; }
        public string BoxName { get; set; }
        public int CategoryId { get; set; }
        public string CategoryName { get; set; }
        public string CategoryFriendlyName { get; set; }
        public int SuperCatId { get; set; }
        public string SuperCatName { get; set; }
        public string SuperCatFriendlyName { get; set; }
        public bool CannotBuy { get; set; }
        public bool IsNewBox { get; set; }
        /// <summary>
        /// Cash, exchange and sell prices and the rating are decimals, unlike the double prices in
        /// PredictiveSearchItem.
        /// </summary>
        public decimal CashPrice { get; set; }
        public decimal ExchangePrice { get; set; }
        public decimal SellPrice { get; set; }
        public decimal BoxRating { get; set; }
        /// <summary>
        /// Stock appears twice: OutOfStock as an int and EcomQuantityOnHand as a string.
        /// </summary>
        public int OutOfStock { get; set; }
        public string EcomQuantityOnHand { get; set; }
        /// <summary>
        /// Two sets of permission flags exist, Web* and Box*. Nothing here relates them, so each
        /// must be read on its own.
        /// </summary>
        public bool WebSellAllowed { get; set; }
        public bool WebBuyAllowed { get; set; }
        public bool WebShowSellPrice { get; set; }
        public bool WebShowBuyPrice { get; set; }        
        public ProductImageUrl ImageUrls { get; set; }
        public bool IsMasterBox { get; set; }
        public string BoxDescription { get; set; }
        public int OperatorId { get; set; }
        public int GradeId { get; set; }
        public ProductGuide ProductGuide { get; set; }
        public bool BoxWebSaleAllowed { get; set; }
        public bool BoxWebBuyAllowed { get; set; }
        public bool BoxSaleAllowed { get; set; }
        public bool BoxBuyAllowed { get; set; }
        public int CollectionQuantity { get; set; }
        public int DeliveryMethodId { get; set; }

        /// <summary>
        /// Images come from ImageUrls, ImageNames and mediumImageNames. The last is a single string
        /// despite its plural name.
        /// </summary>
        public bool IsImageTypeInternal { get; set; }

        public List<string> ImageNames { get; set; }

        public string mediumImageNames { get; set; }

        public List<RalriLin.Messages.AttributeInfo> AttributeInfo { get; set; }
    }

    public class ProductData
    {
        public List<Product> Products { get; set; }
        public MasterProduct MasterProduct { get; set; }
    }

    public class ProductNetwork
    {
        public int NetworkId { get; set; }
        public string NetworkName { get; set; }
    }

    public class ProductGrade
    {
        public int GradeId { get; set; }
        public string GradeName { get; set; }
    }
}
