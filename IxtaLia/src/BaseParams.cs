/*
 * Base request parameters that carry an access token for subclasses.
 */
namespace IxtaLia
{
    public class BaseParams
    {
        public string AccessToken { get; set; }
    }
}
