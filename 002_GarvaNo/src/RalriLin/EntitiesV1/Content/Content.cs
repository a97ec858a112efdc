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
}
