/*
 * Password-change request with user id, old and new password, plus token.
 */
namespace IxtaLia
{
    public class ChangePasswordParams : BaseParams
    {
        public int UserId { get; set; }
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
    }
}
