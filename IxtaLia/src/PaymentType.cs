/*
 * Describes a selectable payment option: ids, whether an address is needed, display name, skin
 * code, image resource and info flag.
 */
namespace IxtaLia
{
    public class PaymentType
    {
        public int PaymentId { get; set; }
        public int SubPaymentId { get; set; }
        public bool NeedAddress { get; set; }
        public string PaymentTypeName { get; set; }
        public string SkinCode { get; set; }
        public int ImageResourceId { get; set; }
        public bool DisplayInfo { get; set; }
    }

}
