namespace IxtaLia.Models
{
    /// <summary>
    /// A store near a place as the store lists show it. It is the data layer's nearest store; the
    /// lists copy the fields they show into it.
    /// </summary>
    public class NearestStore : RalriLin.EntitiesV1.Stores.NearestStore
    {
    }

    /// <summary>
    /// A store voucher added at checkout. The dates are the "yyyy/MM/dd" text the voucher screen
    /// sends for validation.
    /// </summary>
    public class Voucher
    {
        public string VoucherNumber { get; set; }
        public decimal VoucherValue { get; set; }
        public string IssueDate { get; set; }
        public string ExpiryDate { get; set; }
    }
}
