using System.Collections.Generic;

namespace RalriLin.EntitiesV1.Content
{
    /// <summary>
    /// One CMS text: its key and its content (HTML or plain text).
    /// </summary>
    public class Content
    {
        public string contentKey { get; set; }
        public string content { get; set; }
    }

    /// <summary>
    /// A blog post: the list gives its picture and date, the post page its content (HTML).
    /// </summary>
    public class BlogFeed
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string LargeImage { get; set; }
        public string PublishedDate { get; set; }
        public string Content { get; set; }
    }

    /// <summary>
    /// A page of blog posts; HasMore is 0 on the last page.
    /// </summary>
    public class BlogFeedData
    {
        public List<BlogFeed> Posts { get; set; }
        public int HasMore { get; set; }
    }

    /// <summary>
    /// A press clipping: title, thumbnails, date and content (HTML).
    /// </summary>
    public class PressFeed
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public List<string> Thumbnail { get; set; }
        public string PublishedDate { get; set; }
        public string Content { get; set; }
    }

    /// <summary>
    /// The number of company and franchise stores of a country (its code in lower case).
    /// </summary>
    public class StoresCount
    {
        public string Country { get; set; }
        public int CompanyStoreCount { get; set; }
        public int FranchiseStoreCount { get; set; }
    }

    /// <summary>
    /// An answer to "how did you hear of us".
    /// </summary>
    public class HearFrom
    {
        public int Id { get; set; }
        public string Value { get; set; }
    }
}

namespace RalriLin.Messages.Content.Franchises
{
    /// <summary>
    /// A franchise enquiry as the franchise form sends it.
    /// </summary>
    public class FranchiseFormRequest
    {
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string AgeGroup { get; set; }
        public string Email { get; set; }
        public string RetypeEmail { get; set; }
        public string PhoneFixed { get; set; }
        public string PhoneMobile { get; set; }
        public string PhoneWork { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string HearFrom { get; set; }
        public int HearFromID { get; set; }
        public string HearFromOther { get; set; }
        public string CityChoise1 { get; set; }
        public string CityChoise2 { get; set; }
        public string CityChoise3 { get; set; }
        public string AvailableBudget { get; set; }
        public string CurrentEmployment { get; set; }
        public string SpecificSkills { get; set; }
        public string Attract { get; set; }
        public bool AcceptGDPR { get; set; }
    }
}
