/*
 * Holds the product-list filter state as plain data classes, plus the RecyclerView helpers for
 * that list. FilterData carries the query, toggle flags, the category, store and attribute facets
 * (each wrapped with its own IsSelected flag), the chosen category, sort fields and two pairs of
 * price bounds. The scroll listener raises LoadMoreEvent once the list is scrolled to its last
 * item. The decoration pads every item equally, and the span lookup sizes grid cells by the
 * adapter's view type.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using IxtaLia.Adapters.ProductListing;
using IxtaLia.Models;

namespace IxtaLia.Activities
{
    #region FilterData

    public class FilterData
    {
        public string Query { get; set; }
        public bool IsFilterApplied { get; set; }
        public bool IsInStockSelected { get; set; }
        public bool IsAvailableOnlineSelected { get; set; }
        public bool IsNearByStoresSelected { get; set; }
        public bool IsPriceModified { get; set; }
        public int SelectedCategoryID { get; set; }
        public List<FilterCategoryData> FilterCategoryList { get; set; }
        public List<FilterStoreData> FilterStoreList { get; set; }
        public List<FilterAttributeData> FilterAttributeList { get; set; }
        public decimal FilteredMinPrice { get; set; }
        public decimal FilteredMaxPrice { get; set; }
        public decimal OriginalMinPrice { get; set; }
        public decimal OriginalMaxPrice { get; set; }
        public string CategoryName { get; set; }
        public string SortBy { get; set; }
        public string MostPopular { get; set; }
        public string OrderBy { get; set; }
    }

    public class FilterCategoryData
    {
        public RalriLin.Entities.Category FacetCategory { get; set; }
        public bool IsSelected { get; set; }
    }

    public class FilterStoreData
    {
        public NearestStore FacetStore { get; set; }
        public bool IsSelected { get; set; }
        public bool IsNearbyStore { get; set; }
    }

    public class FilterAttributeData
    {
        public AttributeInfoModel FacetAttributeInfo { get; set; }
        public bool IsSelected { get; set; }
    }

    #endregion FilterData

    #region AttributeInfoModel

    /// <summary>
    /// Groups one attribute's values, each of which has its own selection flag and count.
    /// </summary>
    public class AttributeInfoModel
    {
        public int AttributeId { get; set; }
        public string AttributeFriendlyName { get; set; }
        public List<AttributeValuesInfoModel> AttributeValuesInfo { get; set; }
        public List<string> AttributeValue { get; set; }
    }

    public class AttributeValuesInfoModel
    {
        public bool IsSelected { get; set; }
        public int AttributeValueID { get; set; }
        public string AttributeValue { get; set; }
        public int Count { get; set; }
    }

    #endregion AttributeInfoModel

    public class ProductListRecyclerViewOnScrollListener : RecyclerView.OnScrollListener
    {
        RecyclerView recyclerView;
        int pastVisiblesItems;
        public RecyclerView.LayoutManager lytManager;

        public event LoadMoreEventHandler LoadMoreEvent;

        public ProductListRecyclerViewOnScrollListener(RecyclerView recyclerView)
        {
            this.recyclerView = recyclerView;
        }

        /// <summary>
        /// Runs on every scroll callback, so while the end stays in view each further scroll,
        /// including an upward one, raises LoadMoreEvent again; handlers must tolerate repeated
        /// calls.
        /// </summary>
        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            base.OnScrolled(recyclerView, dx, dy);

            // ChildCount counts the item views currently laid out, including ones that are only
            // partly on screen.
            var visibleItemCount = recyclerView.ChildCount;
            var totalItemCount = recyclerView.GetAdapter().ItemCount;

            // The exact-type comparison sends a GridLayoutManager, a LinearLayoutManager subclass,
            // to the else branch, so the list's layout manager must be one of these two types.
            if (recyclerView.GetLayoutManager().GetType() == typeof(LinearLayoutManager))
            {
                var linearLayoutManager = (LinearLayoutManager)recyclerView.GetLayoutManager();
                this.pastVisiblesItems = linearLayoutManager.FindFirstVisibleItemPosition();
            }
            else
            {
                //gridlayout
                var gridLayoutManager = (GridLayoutManager)recyclerView.GetLayoutManager();
                this.pastVisiblesItems = gridLayoutManager.FindFirstVisibleItemPosition();
            }

            // For example, with 6 laid-out children, the first visible item at position 14 and 20
            // items in the adapter, 6 + 14 = 20 >= 20, so the event is raised.
            if (visibleItemCount + pastVisiblesItems >= totalItemCount)
            {
                // Raised with null event arguments, so handlers should rely only on the sender.
                LoadMoreEvent?.Invoke(this, null);
            }
        }

        public delegate void LoadMoreEventHandler(object sender, EventArgs e);
    }

    public class SpacesItemDecoration : RecyclerView.ItemDecoration
    {
        private int space;

        public SpacesItemDecoration(int space)
        {
            this.space = space;
        }

        /// <summary>
        /// Every side gets the same space, so neighbouring items end up 2 × space apart while the
        /// outer edges get a single space.
        /// </summary>
        public override void GetItemOffsets(Android.Graphics.Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            base.GetItemOffsets(outRect, view, parent, state);
            outRect.Left = space;
            outRect.Right = space;
            outRect.Bottom = space;
            outRect.Top = space;
        }
    }

    public class RecyclerSpanSizeLookup : GridLayoutManager.SpanSizeLookup
    {
        SearchResultRecyclerViewAdapter adapter;

        public RecyclerSpanSizeLookup(SearchResultRecyclerViewAdapter adapter)
        {
            this.adapter = adapter;
        }

        /// <summary>
        /// View type 0 takes 2 spans, which fills a whole row in a two-span grid, and view type 1
        /// takes a single span.
        /// </summary>
        public override int GetSpanSize(int position)
        {
            var type = adapter.GetItemViewType(position);
            switch (type)
            {
                case 0:
                    return 2;
                case 1:
                    return 1;
                default:
                    return -1;
            }
        }
    }
}
