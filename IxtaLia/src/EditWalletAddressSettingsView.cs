/*
 * Two parameter types for wallet addresses. One carries an insert flag, user, address, payment
 * type id and creating IP. The other looks up a user's address by payment-type enum.
 */
namespace IxtaLia
{
    public class ChangeWalletAddressParams
    {
        public bool InsertWalletAddress { get; set; }
        public int UserId { get; set; }
        public string WalletAddress { get; set; }
        public int PaymentTypeId { get; set; }
        public string CreatedIPAddress { get; set; }        
    }

    public class GetWalletAddressParams
    {
        public int UserId { get; set; }
        public EnumWalletPaymentTypes PaymentType { get; set; }
    }
}
