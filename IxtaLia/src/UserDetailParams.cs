/*
 * Wrappers for a member update and for a user's address with its user id.
 */
using RalriLin;
using RalriLin.EntitiesV1;

namespace IxtaLia
{
    public class UpdateMemberParms
    {
        public Member Member { get; set; }   
    }
    public class UserAddressParams
    {
        public Address UserAddress { get; set; }
        public int UserId { get; set; }
    }
}
