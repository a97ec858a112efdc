/*
 * Describes one basket line: box identity, category names, image URLs and names, prices, stock,
 * allowed sale and buy channels, quantities, delivery method and several delivery or collection
 * flags. Two properties carry both Newtonsoft's JsonIgnore and SQLite's Ignore, so they are left
 * out of JSON serialization and out of the SQLite table mapping and live only in memory.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

namespace IxtaLia.Helpers.Models
{
    public class BasketItem
    {
        public BasketItem()
        {
            addedIncollectionQuantity = false;
        }

        public string BoxId { get; set; }
        public string BoxName { get; set; }
        public string CategoryName { get; set; }
        public string CategoryFriendlyName { get; set; }
        public string SuperCatName { get; set; }
        public string SuperCatFriendlyName { get; set; }
        public ProductImageUrl ImageUrls { get; set; }
        public decimal SellPrice { get; set; }
        public decimal CashPrice { get; set; }
        public decimal ExchangePrice { get; set; }
        public int EcomQuantityOnHand { get; set; }
        public int Quantity { get; set; }
        /// <summary>
        /// Neither serialized nor stored, so after a JSON round trip or a database load this reads
        /// 0.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public decimal ItemDeliveryCharge { get; set; }
        public int OutOfStock { get; set; }

        public bool BoxWebSaleAllowed { get; set; }
        public bool BoxWebBuyAllowed { get; set; }

        public bool BoxSaleAllowed { get; set; }
        public bool BoxBuyAllowed { get; set; }
        public int DeliveryMethodId { get; set; }

        public int CollectionQuantity { get; set; }

        /// <summary>
        /// Also neither serialized nor stored; an instance read from JSON or the database gets
        /// false from the constructor.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool addedIncollectionQuantity { get; set; }

        public bool deliveryNotPresent { get; set; } = false;

        public bool collectionItemMovetoDelivery { get; set; } = false;

        public bool collectionItemNeedToDelete { get; set; } = false;

        public int mode { get; set; }

        public bool IsImageTypeInternal { get; set; } = false;

        public List<string> ImageNames { get; set; }

        public string mediumImageNames { get; set; }
    }
}
