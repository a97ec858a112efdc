/*
 * Maps a JSON object keyed large, medium, small, masterBoxLarge, masterBoxMedium and
 * masterBoxSmall onto six string properties, and BasketItem.ImageUrls holds one; the C# names
 * differ from the keys, so the JsonProperty attributes carry the mapping.
 */
using Newtonsoft.Json;

namespace IxtaLia.Helpers.Models
{
    public class ProductImageUrl
    {
        [JsonProperty(PropertyName = "large")]
        public string LargeImageURL { get; set; }

        [JsonProperty(PropertyName = "medium")]
        public string MediumImageURL { get; set; }

        [JsonProperty(PropertyName = "small")]
        public string SmallImageURL { get; set; }

        [JsonProperty(PropertyName = "masterBoxLarge")]
        public string MasterBoxLarge { get; set; }

        [JsonProperty(PropertyName = "masterBoxMedium")]
        public string MasterBoxMedium { get; set; }

        [JsonProperty(PropertyName = "masterBoxSmall")]
        public string MasterBoxSmall { get; set; }
    }
}
