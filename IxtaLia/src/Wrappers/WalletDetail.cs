/*
 * Groups an access token, a wallet address, a user id, the creating IP address and a payment type
 * id.
 */
using System;

namespace IxtaLia.Wrappers
{
    public class WalletDetail
    {
        public String AccessToken { get; set; }
        public String WalletAddress { get; set; }
        public int UserId { get; set; }
        public String CreatedIPAddress { get; set; }
        public int PaymentTypeId { get; set; }
    }
}
