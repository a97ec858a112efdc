using System.Collections.Generic;
using RalriLin.EntitiesV1.Vouchers;

namespace IxtaLia.Helpers.OAuth.OAuthMessages
{
    /// <summary>
    /// Asks the server to check vouchers for one member before they pay towards an order.
    /// </summary>
    public class ValidateVoucherParms
    {
        public int MemberId { get; set; }
        public List<VoucherValidate> Vouchers { get; set; }
    }
}
