namespace IxtaLia.Activities
{
    /// <summary>
    /// Carries one topic, serialized to JSON between screens. URL may hold the "AboutJalteNor"
    /// marker, and ResourceId is 0 when unused.
    /// </summary>
    public class SupportData
    {
        public string Title;

        public string URL;

        public int ResourceId;
    }
}
