using System.Collections.Generic;
using RalriLin.EntitiesV1;
using RalriLin.EntitiesV1.Members;

namespace RalriLin
{
    /// <summary>
    /// A member as the server gives and takes it: registration, details and their updates. Only
    /// the fields an update sets are sent (the others are left out when null); the password is
    /// sent only when set (registration, e-mail change).
    /// </summary>
    public class Member
    {
        public int MemberId { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }
        public string NewEmail { get; set; }
        public string Password { get; set; }
        public string BranchKey { get; set; }
        public string ContactNumber { get; set; }
        public bool SubscribeEmail { get; set; }
        public bool SubscribeMobile { get; set; }
        public bool Suspended { get; set; }
        public bool Cancelled { get; set; }
        public bool Banned { get; set; }
        public int TitleId { get; set; }
        public string Title { get; set; }
        public string MemberTaxId { get; set; }
        public int TimezoneId { get; set; }
        public string Timezone { get; set; }
        public int AcceptAgreement { get; set; }
        public Address Address { get; set; }
        public MembersIdentityData IdentityData { get; set; }
    }

    /// <summary>
    /// An address choice of the address finder: Next is "Find" (a list to open further, by Id)
    /// or "Retrieve" (an address).
    /// </summary>
    public class PCAAddressChoice
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string Next { get; set; }
        public string Description { get; set; }
    }
}

namespace RalriLin.EntitiesV1
{
    /// <summary>
    /// A postal address of a member or of an order (AddressId is then the order number).
    /// </summary>
    public class Address
    {
        public int AddressId { get; set; }
        public string Name { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string Town { get; set; }
        public string County { get; set; }
        public string Postcode { get; set; }
        public string Country { get; set; }
    }

    /// <summary>
    /// The address finder's choices for a text.
    /// </summary>
    public class PCAAddressChoiceRootResponse
    {
        public List<PCAAddressChoice> PCAAddressChoiceList { get; set; }
    }

    /// <summary>
    /// The address finder's address for a chosen id.
    /// </summary>
    public class PCAAddressRootResponse
    {
        public List<PCAAddress> PCAAddressList { get; set; }
    }

    public class PCAAddress
    {
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string City { get; set; }
        public string County { get; set; }
        public string PostalCode { get; set; }
    }
}

namespace RalriLin.EntitiesV1.Members
{
    /// <summary>
    /// A member's proofs of identity (a first and a second): type, kind, number, issuer; dates as
    /// yyyy-MM-dd.
    /// </summary>
    public class MembersIdentityData
    {
        public int IdTypeId { get; set; }
        public int IdModId { get; set; }
        public string IdType { get; set; }
        public string IdMod { get; set; }
        public string IdData { get; set; }
        public string IdIssuedBy { get; set; }
        public string IdExpiryDate { get; set; }
        public string DateOfBirth { get; set; }
        public int Id2TypeId { get; set; }
        public int Id2ModId { get; set; }
        public string Id2Type { get; set; }
        public string Id2Mod { get; set; }
        public string Id2Data { get; set; }
        public string Id2IssuedBy { get; set; }
    }

    /// <summary>
    /// The kinds of proof of identity: response.data, one Datum a kind.
    /// </summary>
    public class MemberIdTypesRootResponse
    {
        public MemberIdTypesResponse response { get; set; }
    }

    public class MemberIdTypesResponse
    {
        public List<Datum> data { get; set; }
    }

    public class Datum
    {
        public int idTypeId { get; set; }
        public string idType { get; set; }
        public bool displayExpiryDate { get; set; }
    }

    /// <summary>
    /// The documents of a kind of proof: response.data.idModData, with what each one shows
    /// (1 or 0).
    /// </summary>
    public class MemberIdentityDetailsRootReponse
    {
        public MemberIdentityDetailsResponse response { get; set; }
    }

    public class MemberIdentityDetailsResponse
    {
        public MemberIdentityDetailsData data { get; set; }
    }

    public class MemberIdentityDetailsData
    {
        public List<IdModData> idModData { get; set; }
    }

    public class IdModData
    {
        public int idModId { get; set; }
        public string idMod { get; set; }
        public int isAddressPresent { get; set; }
        public int isNamePresent { get; set; }
        public int isSignPresent { get; set; }
        public int isPhotoPresent { get; set; }
        public int isGovernmentIssued { get; set; }
    }

    /// <summary>
    /// A time zone a member can choose.
    /// </summary>
    public class Timezone
    {
        public int TimezoneId { get; set; }
        public string TimezoneName { get; set; }
    }
}

namespace RalriLin.Entities.iOS
{
    /// <summary>
    /// A title (Mr, Ms...) a member can choose.
    /// </summary>
    public class UserTitle
    {
        public int TitleId { get; set; }
        public string TitleName { get; set; }
    }
}

namespace RalriLin.Entities
{
    /// <summary>
    /// An access token of the shop's sign-in service and the token that renews it.
    /// </summary>
    public class TokenDetails
    {
        public string TokenType { get; set; }
        public string AccessToken { get; set; }
        public int ExpiresIn { get; set; }
        public string RefreshToken { get; set; }
        public string Scope { get; set; }
    }

    /// <summary>
    /// A renewed token.
    /// </summary>
    public class RefreshTokenDetails
    {
        public TokenDetails TokenDetails { get; set; }
    }

    /// <summary>
    /// The member and wallet kind whose wallet address is asked.
    /// </summary>
    public class GetWalletAddressParams
    {
        public int UserId { get; set; }
        public EnumWalletPaymentTypes PaymentType { get; set; }
    }
}
