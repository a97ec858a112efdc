/*
 * Shapes for JSON payloads: PaypalInfo carries PayPal payment details, and FcmMessage with its
 * nested Data describes a Firebase Cloud Messaging push message whose lowercase property names
 * match the wire field names.
 */
namespace IxtaLia
{
    public class PaypalInfo
    {
        public string PaypalEmailAddress { get; set; }

        
        /// <summary>
        /// With NullValueHandling.Ignore, Newtonsoft.Json leaves this property out of the output
        /// when it is null instead of writing null; PaypalEmailAddress has no such attribute and
        /// follows the serializer's own settings.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]

        public string PaymentId { get; set; }


        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string PayerId { get; set; }


        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string PaypalToken { get; set; }
    }

    public class Data
    {
        public int action_id { get; set; }
        public string action_group { get; set; }
        public string message { get; set; }
        public string title { get; set; }
        public string image { get; set; }
    }

    public class FcmMessage
    {
        public string to { get; set; }
        public Data data { get; set; }
        public string priority { get; set; }
        public string collapse_key { get; set; }
        public bool delay_while_idle { get; set; }
        public int time_to_live { get; set; }
    }
}
