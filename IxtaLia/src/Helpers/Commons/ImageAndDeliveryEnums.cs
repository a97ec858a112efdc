namespace IxtaLia.Helpers.Commons
{
    /// <summary>
    /// The delivery method ids a saved box is stored with: the same ids the search results write
    /// in the same cases (1 by default, 2 for a box only sold in store or out of stock).
    /// </summary>
    public enum DeliveryMethodEnum
    {
        Collect_from_Store = 1,
        EPOS_Terminal = 2
    }

    /// <summary>
    /// Constants for loading pictures.
    /// </summary>
    public static class ConstantsHelper
    {
        public enum ImageLoadPictureType
        {
            BoxDetailsPicture = 1
        }
    }
}
