using System;
using Xamarin.Forms;

using SQLite;

namespace GarvaNo.Data
{
    /// <summary>
    /// Wrapper for SQLite object for interactions with SQLite DB
    /// </summary>
    public class SaveForLater
    {
        #region Private Fields
        /// <summary>
        /// Is this a master box?
        /// </summary>
        private bool isMasterBox;

        #endregion
        #region Public Properties

        /// <summary>
        /// Unique ID for each box
        /// </summary>
        [PrimaryKey]
        public string BoxId { get; set; }

        /// <summary>
        /// Whether to be synced with the server
        /// </summary>
        public int ToBeSynced { get; set; }

        /// <summary>
        /// The box title
        /// </summary>
        public string BoxTitle { get; set; }

        /// <summary>
        /// Category like DVD, books
        /// </summary>
        public string CategoryName { get; set; }

        /// <summary>
        /// Friendly category name like Electronics
        /// </summary>
        public string CategoryFriendlyName { get; set; }

        /// <summary>
        /// Super category like Entertainment or Lifestyle
        /// </summary>
        public string SuperCatName { get; set; }

        /// <summary>
        /// Friendly super category name like Entertainment
        /// </summary>
        public string SuperCatFriendlyName { get; set; }

        /// <summary>
        /// Image url for the box
        /// </summary>
        public string ImageUrl { get; set; }

        /// <summary>
        /// The new cash price
        /// </summary>
        public decimal SellPrice { get; set; }

        /// <summary>
        /// The second-hand cash price
        /// </summary>
        public decimal CashPrice { get; set; }

        /// <summary>
        /// How much the box is worth when being traded in for another box
        /// </summary>
        public decimal ExchangePrice { get; set; }

        /// <summary>
        /// Whether the box is out of stock
        /// </summary>
        public int OutOfStock { get; set; }

        /// <summary>
        /// How many are on hand
        /// </summary>
        public int EcomQuantityOnHand { get; set; }

        /// <summary>
        /// set whether this is a master box or not
        /// </summary>
        public bool IsMasterBox { set { isMasterBox = value; } }

        /// <summary>
        /// When this box was added to the DB
        /// </summary>
        public DateTime DateTimeAdded { get; set; }

        /// <summary>
        /// Whether this box is available for sale on the ecom site
        /// </summary>
        public bool BoxWebSaleAllowed { get; set; }

        /// <summary>
        /// Whether this box is open for exchange
        /// </summary>
        public bool BoxWebBuyAllowed { get; set; }

        /// <summary>
        /// Whether this box can be sold at a JALTENOR shop
        /// </summary>
        public bool BoxSaleAllowed { get; set; }

        /// <summary>
        /// Whether the box can be put behind the counter and sold by a JALTENOR shop
        /// </summary>
        public bool BoxBuyAllowed { get; set; }

        /// <summary>
        /// Collect quantity limit
        /// </summary>
        public int CollectionQuantity { get; set; }

        /// <summary>
        /// The delivery method - choose between collection, delivery
        /// </summary>
        public int DeliveryMethodId { get; set; }

        /// <summary>
        /// Is this an internal JALTENOR image?
        /// </summary>
        public bool IsImageTypeInternal { get; set; }

        /// <summary>
        /// image names
        /// </summary>
        public string mediumImageNames { get; set; }

        #endregion
    }
}
