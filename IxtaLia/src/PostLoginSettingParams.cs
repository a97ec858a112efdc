/*
 * Post-login settings request: user, platform, integer app version and environment name, plus
 * access token.
 */
namespace IxtaLia
{
    public class PostLoginSettingParams :BaseParams
    {
        public int UserId { get; set; }
        public int PlatformId { get; set; }
        public int AppVersion { get; set; }
        public string AppEnvironment { get; set; }

    }


}
