/*
 * Request parameters carrying bank details, a user id and a duplicate-allowed flag.
 */
using RalriLin.EntitiesV1.BankDetail;

namespace IxtaLia
{
    public class BankDetailParams : BaseParams
    {
        public BankDetails BankDetails { get; set; }
        public int UserId { get; set; }
        public bool IsDuplicateAllowed { get; set; }
    }
}
