using System.Collections.Generic;
using SQLite;

namespace RalriLin.Entities
{
    /// <summary>
    /// A top-level group of the catalogue (the side menu's first level), cached in the local database.
    /// </summary>
    public class SuperCategory
    {
        public int SuperCatId { get; set; }
        public string SuperCatFriendlyName { get; set; }
    }

    /// <summary>
    /// A product line of a super-category; its categories are stored in their own table and joined
    /// back by ProductLineId when read.
    /// </summary>
    public class ProductLine
    {
        public int ProductLineId { get; set; }
        public string ProductLineName { get; set; }
        public int SuperCatId { get; set; }

        [Ignore]
        public List<Category> CategoryList { get; set; }
    }

    /// <summary>
    /// A category of a product line; TotalBoxes is the number of boxes it holds.
    /// </summary>
    public class Category
    {
        public int CategoryId { get; set; }
        public string CategoryFriendlyName { get; set; }
        public int ProductLineId { get; set; }
        public int SuperCatId { get; set; }
        public int TotalBoxes { get; set; }
    }

    /// <summary>
    /// One recent search text; the list is stored and replaced as a whole.
    /// </summary>
    public class RecentBox
    {
        public string BoxName { get; set; }
    }

    /// <summary>
    /// The answer of the super-category list: Response.SuperCatData.SuperCategoryList.
    /// </summary>
    public class SuperCategoryListRootResposne
    {
        public SuperCategoryListResponse Response { get; set; }
    }

    public class SuperCategoryListResponse
    {
        public SuperCategoryData SuperCatData { get; set; }
    }

    public class SuperCategoryData
    {
        public List<SuperCategory> SuperCategoryList { get; set; }
    }

    /// <summary>
    /// The answer of the product line list: Response.ProdLineData.ProductLineList.
    /// </summary>
    public class ProductLineRootResposne
    {
        public ProductLineResponse Response { get; set; }
    }

    public class ProductLineResponse
    {
        public ProductLineData ProdLineData { get; set; }
    }

    public class ProductLineData
    {
        public List<ProductLine> ProductLineList { get; set; }
    }

    /// <summary>
    /// The answer of the category list: Response.CatData.CategoryList.
    /// </summary>
    public class CategoryListRootResponse
    {
        public CategoryListResponse Response { get; set; }
    }

    public class CategoryListResponse
    {
        public CategoryData CatData { get; set; }
    }

    public class CategoryData
    {
        public List<Category> CategoryList { get; set; }
    }
}
