/*
 * Declares two member records: a saved box whose prices and stock are held as text, and a card
 * entry that sqlite-net stores under a unique key.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace RalriLin.EntitiesV1.Members
{
    /// <summary>
    /// A saved (save for later) box; prices and stock come as text from the server.
    /// </summary>
    public class FavouriteBoxes
    {
        /// <summary>
        /// BoxId carries no [PrimaryKey], so if this type is stored, sqlite-net puts no key or
        /// unique constraint on BoxId.
        /// </summary>
        public string BoxId { get; set; }
        public string BoxName { get; set; }
        public string CategoryName { get; set; }
        public string CategoryFriendlyName { get; set; }
        public string SuperCatName { get; set; }
        public string SuperCatFriendlyName { get; set; }
        public string CashPrice { get; set; }
        public string ExchangePrice { get; set; }
        public string SellPrice { get; set; }
        public string OutOfEcomStock { get; set; }
        public bool IsMasterBox { get; set; }
        public int EcomQuantityOnHand { get; set; }
        public string ImageUrl { get; set; }
        public List<string> ImageNames { get; set; }
        public string mediumImageNames { get; set; }
        public bool IsImageTypeInternal { get; set; }
        public int ToBeSynced { get; set; }
        public DateTime DateTimeAddedTime { get; set; }
        public bool BoxBuyAllowed { get; set; }
        public bool BoxSaleAllowed { get; set; }
        public bool BoxWebBuyAllowed { get; set; }
        public bool BoxWebSaleAllowed { get; set; }
        public int DeliveryMethodId { get; set; }
        public int CollectionQuantity { get; set; }
    }

    /// <summary>
    /// The member's in-store card number, kept on the device under a key.
    /// </summary>
    public class MemberShipCard
    {
        /// <summary>
        /// As the primary key, CardKey allows one row per key: a plain insert of an existing key
        /// fails on the constraint, while an insert-or-replace overwrites that row's CardValue.
        /// </summary>
        [PrimaryKey]
        public string CardKey { get; set; }
        public string CardValue { get; set; }
    }
}
