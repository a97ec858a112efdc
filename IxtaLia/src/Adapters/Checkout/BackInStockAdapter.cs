/*
 * Lists BackInStockData items in a RecyclerView, with a spinner row at the end while more pages
 * can be loaded. Callers fill the list with FeedData and edit it with AddItem, RemoveItem and
 * FeedDataAfterRemove. Each of these changes the shared backInStockItems list and then sends the
 * matching notify call. GetItemViewType turns the sentinel item whose BoxId is "PROGRESSBAR" into
 * a progress row. Every other item becomes a BackInStockViewHolder whose name and image open the
 * product page and whose OnClick callback re-raises ItemClick with the row position.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using IxtaLia.Activities.MyAccount;
using IxtaLia.Helpers;
using IxtaLia.Helpers.Models;
using IxtaLia.Helpers.ViewHolders;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxtaLia.Adapters.Checkout
{
    internal class BackInStockAdapter : RecyclerView.Adapter
    {
        #region Content
        /// <summary>
        /// Held by reference, since the constructor keeps the caller's list, so ClearData and the
        /// add and remove methods also change that list.
        /// </summary>
        private List<BackInStockData> backInStockItems;
        /// <summary>
        /// View types returned by GetItemViewType; VIEW_PROG marks the trailing loading row.
        /// </summary>
        public const int VIEW_PROG = 0;
        public const int VIEW_ITEM = 1;

        private readonly Activity context;
        private readonly UserBackInStockActivity activityInstance;
        private RecyclerView stockRecyclerView;
        private Android.Content.Context mContext;
        /// <summary>
        /// Raised through OnClick, which each item holder gets as its callback, with the adapter
        /// position of the tapped row.
        /// </summary>
        public event EventHandler<int> ItemClick;
        /// <summary>
        /// Set at the start of OnBindViewHolder and cleared at its end.
        /// </summary>
        public bool onBind;
        private ProgressDialog progressDialog;
        public int userID;
        #endregion Content

        #region Constructors

        /// <summary>
        /// The activity is used as the Intent context when a row opens the product page.
        /// </summary>
        public BackInStockAdapter(UserBackInStockActivity activityInstance, List<BackInStockData> backInStockItems, RecyclerView stockRecyclerView)
        {
            this.activityInstance = activityInstance;
            this.stockRecyclerView = stockRecyclerView;
            this.backInStockItems = backInStockItems;
        }
        #endregion Constructors

        #region Functions
        /// <summary>
        /// Empties the shared list in place and redraws all rows, which also drops any trailing
        /// progress row.
        /// </summary>
        public void ClearData()
        {
            backInStockItems.Clear();
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Ids are positions, so an item's id changes when rows are inserted or removed above it.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override int ItemCount => backInStockItems.Count();


        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            onBind = true;
            if (holder.GetType() == typeof(BackInStockViewHolder))
            {
                BackInStockViewHolder vh = holder as BackInStockViewHolder;
                vh.boxVh = backInStockItems[position];
                vh.ImgHeart.Visibility = ViewStates.Visible;
                vh.BoxId = backInStockItems[position].BoxId;
                vh.Name.Text = backInStockItems[position].BoxName;
                vh.position = position;
                // Html.FromHtml renders the super category in bold, then " / " and the category
                // name; super category A and category B give a bold "A" followed by " / B".
                vh.Category.SetText(Android.Text.Html.FromHtml("<b>" + backInStockItems[position].SuperCatName + "</b> / " + backInStockItems[position].CategoryFriendlyName), TextView.BufferType.Normal);

                vh.rlImg.Visibility = ViewStates.Visible;
                vh.BoxImage.Visibility = ViewStates.Visible;
                // Image sources are tried in order: the static image host, when it is enabled, the
                // item has ImageNames and is not internal; then SmallImageURL; otherwise the image
                // area is hidden. Any exception, such as a null ImageUrls, hides rlImg.
                try
                {
                    if (IxtaLialication.Current.AppSettings.isStaticImageHostEnabled && backInStockItems[position].ImageNames != null && !backInStockItems[position].IsImageTypeInternal)
                    {
                        // GetComponents(HttpRequestUrl, UriEscaped) keeps the scheme, host, port,
                        // path and query, percent-escaped, and drops any fragment before the URL
                        // goes to the loader.
                        string imageURL = new Uri(ImageLoadHelper.GetInstance().GetWest10ImageURL(backInStockItems[position], 2)).GetComponents(UriComponents.HttpRequestUrl, UriFormat.UriEscaped);
                        ImageLoadHelper.GetInstance().ImageLoad(imageURL, Resource.Drawable.defaultProduct, Resource.Drawable.image_load_faild_placeholder, vh.BoxImage, 2);
                    }
                    else if (backInStockItems[position].ImageUrls.SmallImageURL != null)
                    {
                        string imageURL = new Uri(backInStockItems[position].ImageUrls.SmallImageURL).GetComponents(UriComponents.HttpRequestUrl, UriFormat.UriEscaped);
                        ImageLoadHelper.GetInstance().ImageLoad(imageURL, Resource.Drawable.defaultProduct, Resource.Drawable.image_load_faild_placeholder, vh.BoxImage, 2);
                    }
                    else
                    {
                        vh.rlImg.Visibility = ViewStates.Gone;
                        vh.BoxImage.Visibility = ViewStates.Gone;
                    }
                }
                catch (Exception) { vh.rlImg.Visibility = ViewStates.Gone; }

                // START PRODUCT DETAIL PAGE
                if (!vh.Name.HasOnClickListeners)
                {
                    // Holders are recycled, so the handler is attached once per view. It reads
                    // vh.BoxId and vh.Name.Text at tap time, so it uses the item last bound to
                    // this holder.
                    vh.Name.Click += (sender, e) =>
                    {
                        // Only BoxId and BoxName are sent, as JSON in the "BoxData" extra.
                        string Product = JsonConvert.SerializeObject(new Product
                        {
                            BoxId = vh.BoxId,
                            BoxName = vh.Name.Text
                        });
                        Intent intent = new Intent(activityInstance, typeof(Activities.ProductInfoActivity));
                        intent.PutExtra("BoxData", Product);
                        activityInstance.StartActivity(intent);
                    };
                }

                if (!vh.BoxImage.HasOnClickListeners)
                {
                    // Same navigation as the name, so tapping the picture or the title opens the
                    // same product page.
                    vh.BoxImage.Click += (sender, e) =>
                    {
                        string Product = JsonConvert.SerializeObject(new Product
                        {
                            BoxId = vh.BoxId,
                            BoxName = vh.Name.Text
                        });
                        Intent intent = new Intent(activityInstance, typeof(Activities.ProductInfoActivity));
                        intent.PutExtra("BoxData", Product);
                        activityInstance.StartActivity(intent);
                    };
                }
                vh.ImgHeart.SetImageResource(Resource.Drawable.fav);

            }
            else
            {
                ((ProgressViewHolder)holder).progressBar.Indeterminate = true;
            }
            onBind = false;
        }

        /// <summary>
        /// Any view type other than VIEW_ITEM yields a progress row; item rows inflate
        /// home_recentlyViewed and get OnClick as their tap callback.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            RecyclerView.ViewHolder vh;
            
            if (viewType == VIEW_ITEM)
            {
                vh = new BackInStockViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.home_recentlyViewed, parent, false), OnClick);
            }
            else
            {
                vh = new ProgressViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.progressbar_layout, parent, false));
            }

            return vh;
        }

        /// <summary>
        /// Appends one page. With pageSize 20, a page of 20 and loadMoreBoxes true, the old
        /// progress row is removed, the sentinel is added to the incoming list itself, and 21 rows
        /// are appended. A page of 7 appends 7 rows and no progress row, which ends paging.
        /// </summary>
        public void FeedData(List<BackInStockData> backInStockItem, bool loadMoreBoxes)
        {
            // After RemoveAt, Count equals the index the sentinel had: 21 rows become 20, and row
            // 20 is reported removed.
            if (backInStockItems != null && backInStockItems.Count > 0 && backInStockItems[backInStockItems.Count - 1].BoxId == "PROGRESSBAR")
            {
                backInStockItems.RemoveAt(backInStockItems.Count - 1);
                NotifyItemRemoved(backInStockItems.Count);
            }

            if (backInStockItem != null && backInStockItem.Count >= UserBackInStockActivity.pageSize && loadMoreBoxes)
            {
                var progressBarLoader = new BackInStockData() { BoxId = "PROGRESSBAR" };
                backInStockItem.Add(progressBarLoader);
            }

            // Each row is added and announced one at a time at the new last index; a null page
            // throws at this loop.
            foreach (var data in backInStockItem)
            {
                backInStockItems.Add(data);
                // This notifies with the index just inserted.
                NotifyItemInserted(backInStockItems.Count - 1);

            }
        }

        /// <summary>
        /// Removes by equality rather than by index, then reports pos removed and rebinds rows from
        /// pos onward so their stored positions are refreshed.
        /// </summary>
        public void FeedDataAfterRemove(BackInStockData itemData, int pos)
        {
            this.backInStockItems.Remove(itemData);
            NotifyItemRemoved(pos);
            NotifyItemRangeChanged(pos, ItemCount);
        }

        /// <summary>
        /// Rows after position keep their old vh.position until they are rebound.
        /// </summary>
        public void RemoveItem(int position)
        {
            backInStockItems.RemoveAt(position);
            NotifyItemRemoved(position);
        }
        /// <summary>
        /// pos may range from 0 to Count.
        /// </summary>
        public void AddItem(BackInStockData itemData, int pos)
        {
            backInStockItems.Insert(pos, itemData);
            NotifyItemInserted(pos);
        }

        /// <summary>
        /// Rows are told apart only by the sentinel BoxId, so any item with that id renders as a
        /// spinner.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return (backInStockItems[position].BoxId == "PROGRESSBAR") ? VIEW_PROG : VIEW_ITEM;
        }

        private void OnClick(int position)
        {
            ItemClick?.Invoke(this, position);
        }
        #endregion Functions
    }
}
