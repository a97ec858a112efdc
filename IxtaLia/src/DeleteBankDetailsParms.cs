/*
 * Request to delete a user's bank account, identified by account number.
 */
namespace IxtaLia
{
    public class DeleteBankDetailsParms : BaseParams
    {
        public int UserId { get; set; }
        public string BankAccountNumber { get; set; }
    }
}
