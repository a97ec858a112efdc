/*
 * Plain data class holding a member's account and contact details, read and written with Json.NET.
 * By default each public property maps to a JSON field of the same name; the one exception is
 * Password.
 */
using RalriLin.EntitiesV1;
using RalriLin.EntitiesV1.Members;
using Newtonsoft.Json;

namespace RalriLin.Helpers.Models
{
    public class Member
    {
        public int MemberId { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }
        public string BranchKey { get; set; }
        public string SignUpDate { get; set; }
        public string ContactNumber { get; set; }
        public bool SubscribeEmail { get; set; }
        public bool SubscribeMobile { get; set; }
        public bool Suspended { get; set; }
        public bool Cancelled { get; set; }
        public bool Banned { get; set; }
        public string RememberMeId { get; set; }
        public string TimezoneName { get; set; }
        /// <summary>
        /// Address and IdentityData are nested objects and serialize as nested JSON objects.
        /// </summary>
        public Address Address { get; set; }
        /// <summary>
        /// JsonIgnore keeps Password out of both serialized output and deserialized input, so it
        /// can only be set in code.
        /// </summary>
        [JsonIgnore]
        public string Password { get; set; }
        public int MemberTitleId { get; set; }
        public string MemberTitle { get; set; }
        public string MemberTaxId { get; set; }
        public string NewEmail { get; set; }
        public MembersIdentityData IdentityData { get; set; }
        public string MemberContactNo { get; set; }
    }
}
