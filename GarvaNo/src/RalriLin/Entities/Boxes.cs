using System.Collections.Generic;

namespace RalriLin.Entities
{
    /// <summary>
    /// A box (a product) as the catalogue lists it: in search results and the home carousels.
    /// Prices and the category id may be missing (null); OutOfStock and OutOfEcomStock are 1 when
    /// no stock is left.
    /// </summary>
    public class NewBox
    {
        public string BoxId { get; set; }
        public string BoxName { get; set; }
        public int? CategoryId { get; set; }
        public string CategoryName { get; set; }
        public string CategoryFriendlyName { get; set; }
        public string SuperCatName { get; set; }
        public string SuperCatFriendlyName { get; set; }
        public decimal? SellPrice { get; set; }
        public decimal? CashPrice { get; set; }
        public decimal? ExchPrice { get; set; }
        public decimal Rating { get; set; }
        public bool IsNew { get; set; }
        public bool IsDiscontinued { get; set; }
        public bool IsMasterBox { get; set; }
        public int OutOfStock { get; set; }
        public int OutOfEcomStock { get; set; }
        public int EcomQuantityOnHand { get; set; }
        public int CollectionQuantity { get; set; }
        public int DeliveryMethodId { get; set; }
        public bool BoxBuyAllowed { get; set; }
        public bool BoxSaleAllowed { get; set; }
        public bool BoxWebBuyAllowed { get; set; }
        public bool BoxWebSaleAllowed { get; set; }
        public BoxImageUrls ImageURLs { get; set; }
        public List<string> ImageNames { get; set; }
        public string mediumImageNames { get; set; }
        public bool IsImageTypeInternal { get; set; }
    }

    /// <summary>
    /// The picture addresses of a box in its three sizes, and those of its master box.
    /// </summary>
    public class BoxImageUrls
    {
        public string SmallImageURL { get; set; }
        public string MediumImageURL { get; set; }
        public string LargeImageURL { get; set; }
        public string MasterBoxSmall { get; set; }
        public string MasterBoxMedium { get; set; }
        public string MasterBoxLarge { get; set; }
    }

    /// <summary>
    /// One page of a box search: the boxes (BoxesList when the search is within a
    /// super-category), the number found, the price range and the facets to filter by.
    /// </summary>
    public class SearchResultData
    {
        public List<NewBox> BoxList { get; set; }
        public List<NewBox> BoxesList { get; set; }
        public int TotalRecords { get; set; }
        public decimal MinPrice { get; set; }
        public decimal MaxPrice { get; set; }
        public SearchFacets Facets { get; set; }
    }

    /// <summary>
    /// What the found boxes can be filtered by: their attributes and categories, with counts.
    /// </summary>
    public class SearchFacets
    {
        public List<RalriLin.Messages.AttributeInfo> AttributeInfo { get; set; }
        public List<FacetCategory> CategoryList { get; set; }
    }

    public class FacetCategory
    {
        public int CategoryId { get; set; }
        public string CategoryName { get; set; }
        public int Count { get; set; }
    }
}

namespace RalriLin.Messages
{
    /// <summary>
    /// A filterable attribute of the found boxes and its values with their counts.
    /// </summary>
    public class AttributeInfo
    {
        public int AttributeId { get; set; }
        public string AttributeFriendlyName { get; set; }
        public List<string> AttributeValue { get; set; }
        public List<AttributeValueInfo> AttributeValuesInfo { get; set; }
    }

    public class AttributeValueInfo
    {
        public string AttributeValue { get; set; }
        public int Count { get; set; }
    }
}

namespace RalriLin.EntitiesV1
{
    /// <summary>
    /// One suggestion of the predictive search.
    /// </summary>
    public class PredictiveSearchItem
    {
        public string BoxId { get; set; }
        public string BoxName { get; set; }
        public string CategoryFriendlyName { get; set; }
        public double SellPrice { get; set; }
        public double CashPrice { get; set; }
        public double ExchangePrice { get; set; }
    }
}

namespace RalriLin.EntitiesV1.Boxes
{
    /// <summary>
    /// The picture addresses of a box in its three sizes, as basket lines and alerts carry them.
    /// </summary>
    public class ImageUrls
    {
        public string Small { get; set; }
        public string Medium { get; set; }
        public string Large { get; set; }
    }

    /// <summary>
    /// A store near a point that has the box in stock.
    /// </summary>
    public class NearestStoresByBoxId
    {
        public int StoreId { get; set; }
        public string StoreName { get; set; }
        public double Distance { get; set; }
        public List<string> StoreImageUrls { get; set; }
        public int QuantityOnHand { get; set; }
        public bool IsAvailableForCollection { get; set; }
        public bool IsAvailableForCollectionBeta { get; set; }
    }
}

namespace RalriLin.EntitiesV1.Boxes.BoxLists
{
    /// <summary>
    /// A banner of the home screen: its picture, and what a tap opens (BannerData, by
    /// BannerType).
    /// </summary>
    public class HomeScreenBanner
    {
        public string ImageUrl { get; set; }
        public string BannerData { get; set; }
        public string BannerType { get; set; }
    }

    /// <summary>
    /// The answer of a home screen carousel: Response.HomeData.BoxList.
    /// </summary>
    public class HomeScreenRootResposne
    {
        public HomeScreenData Response { get; set; }
    }

    public class HomeScreenData
    {
        public HomeScreenDataResponse HomeData { get; set; }
    }

    public class HomeScreenDataResponse
    {
        public List<RalriLin.Entities.NewBox> BoxList { get; set; }
    }
}
