/*
 * Maps one recommendation record from JSON through Newtonsoft, with each JsonProperty naming its
 * JSON key; every key here matches its property name exactly, so a property renamed in C# still
 * binds to the same key only as long as its attribute is kept.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace IxtaLia.Helpers.Models
{
    public class BoxRecommendationData
    {

        [JsonProperty(PropertyName = "id")]
        public string id { get; set; }

        [JsonProperty(PropertyName = "views")]
        public int views { get; set; }

        [JsonProperty(PropertyName = "views_ip")]
        public int views_ip { get; set; }

        [JsonProperty(PropertyName = "currency")]
        public string currency { get; set; }


        [JsonProperty(PropertyName = "product_id")]
        public string product_id { get; set; }
     
        [JsonProperty(PropertyName = "name")]
        public string name { get; set; }
        
        [JsonProperty(PropertyName = "stock")]
        public int stock { get; set; }
        
        /// <summary>
        /// This and unit_price are nullable, so a missing or null JSON value stays null instead of
        /// becoming 0; the non-nullable numbers such as stock, rating and trade_value_value read 0
        /// when their key is absent.
        /// </summary>
        [JsonProperty(PropertyName = "unit_sale_price")]
        public decimal? unit_sale_price { get; set; }
        
        [JsonProperty(PropertyName = "unit_price")]
        public decimal? unit_price { get; set; }
        
        [JsonProperty(PropertyName = "url")]
        public string url { get; set; }
        
        [JsonProperty(PropertyName = "description")]
        public string description { get; set; }
        
        /// <summary>
        /// Has no initializer, so when the key is missing this list stays null, as does categories,
        /// and readers must check before iterating.
        /// </summary>
        [JsonProperty(PropertyName = "images")]
        public List<string> images { get; set; }
        
        [JsonProperty(PropertyName = "rating")]
        public double rating { get; set; }
        
        [JsonProperty(PropertyName = "trade_value_value")]
        public double trade_value_value { get; set; }
        
        [JsonProperty(PropertyName = "trade_voucher_value_value")]
        public double trade_voucher_value_value { get; set; }
        
        /// <summary>
        /// Reads false when the key is missing.
        /// </summary>
        [JsonProperty(PropertyName = "image_exists")]
        public bool image_exists { get; set; }
        
        [JsonProperty(PropertyName = "categories")]
        public List<string> categories { get; set; }
        
        [JsonProperty(PropertyName = "product_stock")]
        public int product_stock { get; set; }
        

        [JsonProperty(PropertyName = "image_url")]
        public string image_url { get; set; }
        
        [JsonProperty(PropertyName = "category")]
        public string category { get; set; }

        [JsonProperty(PropertyName = "subcategory")]
        public string subcategory { get; set; }

        [JsonProperty(PropertyName = "locale")]
        public string locale { get; set; }
    }
}
