/*
 * Holds a basket as four lists of BasketItem plus decimal cost and payment totals and an
 * out-of-box flag; nothing here computes the totals, so they stay consistent only if the code that
 * fills them keeps them so.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

namespace IxtaLia.Helpers.Models
{
    public class BasketData
    {
        public List<BasketItem> BasketItems { get; set; }
        public List<BasketItem> LanraNiaBasketItems { get; set; }
        public List<BasketItem> WeSellBasketItems { get; set; }
        public List<BasketItem> WeSellBasketTempItems { get; set; }
        public decimal SellCost { get; set; }
        public decimal DeliveryCharge { get; set; }
        public decimal TotalSellCost { get; set; }
        public decimal TotalCashAmount { get; set; }
        public decimal TotalVoucherAmount { get; set; }

        /// <summary>
        /// Starts false; no code in this class derives it from the item lists.
        /// </summary>
        public bool IsOutOfBoxItemPresent { get; set; } = false;

    }
}
