/*
 * Binds a list of Store entries to Android list rows showing each store's name and stock quantity,
 * plus a collection or reserve area chosen by a mode fixed at construction. FeedData appends
 * stores and ClearData empties the list, and each triggers a refresh. GetView reuses row views
 * through a StockLocatorViewHolder kept in the view's Tag, then fills in text and switches
 * visibility across three layouts. Row taps and reserve-button taps go back to the hosting
 * ProductStockActivity, with the tap carrying the row position and the flag set by the latest
 * FeedData call.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using IxtaLia.Helpers;
using IxtaLia.ProductListing;
using IxtaLia.ViewHolders;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace IxtaLia
{
    public class ProductStockAdapter : Android.Widget.BaseAdapter<Store>
    {

        Activity activity;

        List<Store> items = new List<Store>();

        string boxName;
        public PreferenceHelper preferenceHelper;
        readonly ProductStockActivity context;
        private string boxId;
        /// <summary>
        /// Chooses the GetView branch: mode 1 also needs IsClickandCollectEnabled, mode 2 also
        /// needs IsClickAndReserveEnabled and a non-null boxName, and any other combination falls
        /// through to the plain layout.
        /// </summary>
        int showClicknCollectAction;
        //0 - default, 1 - clicknCollect from new stockAPI, 2 - clicknCollectBeta
        bool searchByTextOrLatlong;
        public ProductStockAdapter(Activity activity, ProductStockActivity context, string boxName, string boxId, int showClicknCollectaction)
        {
            this.activity = activity;
            this.boxName = boxName;
            this.context = context;
            this.boxId = boxId;
            this.showClicknCollectAction = showClicknCollectaction;

            if (preferenceHelper == null)
            {
                preferenceHelper = PreferenceHelper.With(this.activity);
            }
        }

        /// <summary>
        /// The row position doubles as the id, so ids describe the current list order rather than a
        /// fixed store.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override Store this[int position]
        {
            get { return items[position];  }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// Together with FeedData this gives the way to replace results: clear first, then feed.
        /// </summary>
        public void ClearData() {
            items.Clear();
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Appends rather than replaces, so calling it twice without ClearData shows both batches.
        /// The flag is overwritten on each call and then applies to every row, including rows from
        /// earlier batches.
        /// </summary>
        public void FeedData(IEnumerable<Store> newData, bool searchByTextOrLatlong = false) {
            foreach (var item in newData)
            {
                items.Add(item);
            }
            this.searchByTextOrLatlong = searchByTextOrLatlong;
            this.NotifyDataSetChanged();
        }

        /// <summary>
        /// Returns a row view for one store, reusing convertView when its Tag already holds a
        /// holder, otherwise inflating ProductStore and caching its child views in a new holder.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            StockLocatorViewHolder holder = null;
            var item = items[position];
            if (view != null)
                holder = view.Tag as StockLocatorViewHolder;

            if (holder == null)
            {
                holder = new StockLocatorViewHolder();
                // Inflated without a parent, so the row gets no layout params from the list and
                // keeps whatever the item layout itself defines.
                view = activity.LayoutInflater.Inflate(Resource.Layout.ProductStore, null);

                holder.StoreName = view.FindViewById<TextView>(Resource.Id.tvStoreName);
                holder.ItemQuantity = view.FindViewById<TextView>(Resource.Id.tvItemQuantity);
                holder.HipenText = view.FindViewById<TextView>(Resource.Id.tvAvailableForCollectionAsText);
                holder.AvailableForCollection = view.FindViewById<ImageView>(Resource.Id.ivAvailableForCollectionAsImage);
                holder.btnClicknReserve = view.FindViewById<Button>(Resource.Id.btnClicknReserve);
                holder.txtClicknReserveUnavailable = view.FindViewById<TextView>(Resource.Id.txtClicknReserveUnavailable);
                holder.llLayoutMain = view.FindViewById<LinearLayout>(Resource.Id.pLayoutMain);
                holder.rlClicknCollectBetaLayout = view.FindViewById<RelativeLayout>(Resource.Id.rlClicknCollectBetaLayout);
                //Clickncollect layout
                holder.rlClicknCollectLayout = view.FindViewById<RelativeLayout>(Resource.Id.rlClicknCollect);

                view.Tag = holder;
            }

            holder.StoreName.Text = item.Name;
            // StoreNameLabel, StoreId and Position are refreshed on every bind because the click
            // handlers, attached once per view, read them from the holder when tapped and not when
            // attached.
            holder.StoreNameLabel = item.Name;
            holder.StoreId = item.StoreId;
            holder.Position = position;
                       
            // A null or empty quantity shows as "0".
            if (item.Quantity != null && !item.Quantity.Equals(""))
            {
                holder.ItemQuantity.Text = item.Quantity;
            }
            else
            {
                holder.ItemQuantity.Text = "0";
            }

            // The guard keeps a recycled view from gaining one extra handler per bind. The lambda
            // captures the holder rather than position, so a view reused for row 7 reports 7 and
            // not the row it was first made for.
            if (!holder.llLayoutMain.HasOnClickListeners)
               holder.llLayoutMain.Click += (sender, e) => OnClickMainLayout(sender, e, holder.Position);

            #region ClicknCollect
            if (IxtaLialication.Current.AppSettings.IsClickandCollectEnabled && this.showClicknCollectAction == 1)
            {
                holder.rlClicknCollectLayout.Visibility = ViewStates.Visible;
                if (item.IsAvailableForCollection)
                {
                    holder.AvailableForCollection.Visibility = ViewStates.Visible;
                    holder.HipenText.Visibility = ViewStates.Gone;
                }
                else
                {
                    holder.AvailableForCollection.Visibility = ViewStates.Gone;
                    holder.HipenText.Visibility = ViewStates.Visible;
                }

                // The other branch's widgets are hidden here because a recycled view may still
                // show them from an earlier binding.
                holder.rlClicknCollectBetaLayout.Visibility = ViewStates.Gone;
                holder.btnClicknReserve.Visibility = ViewStates.Gone;
                holder.txtClicknReserveUnavailable.Visibility = ViewStates.Gone;
            }
            else if(IxtaLialication.Current.AppSettings.IsClickAndReserveEnabled && boxName != null && this.showClicknCollectAction == 2)
            {
                #region For ClicknCollectBeta API
                holder.rlClicknCollectBetaLayout.Visibility = ViewStates.Visible;
                holder.AvailableForCollection.Visibility = ViewStates.Gone;
                holder.HipenText.Visibility = ViewStates.Gone;


                if (!string.IsNullOrEmpty(item.IsAvailableForCollectionBeta))
                {
                    // The beta availability text is read as an integer: "3" shows the reserve
                    // button, while "0" or a negative number shows the unavailable text.
                    if (int.Parse(item.IsAvailableForCollectionBeta) > 0)
                    {
                        holder.btnClicknReserve.Visibility = ViewStates.Visible;
                        holder.txtClicknReserveUnavailable.Visibility = ViewStates.Gone;
                        // Attached once per view like the row click, and it passes the holder's
                        // current name and id so a recycled view reserves at the store it now
                        // displays.
                        if (!holder.btnClicknReserve.HasOnClickListeners)
                            holder.btnClicknReserve.Click += (sender, e) => OnClicknReserveClick(sender, e, holder.StoreNameLabel, holder.StoreId);
                    }
                    else
                    {
                        holder.btnClicknReserve.Visibility = ViewStates.Gone;
                        holder.txtClicknReserveUnavailable.Visibility = ViewStates.Visible;
                    }

                }
                else
                {
                    // With no availability value, neither the button nor the unavailable text is
                    // shown.
                    holder.btnClicknReserve.Visibility = ViewStates.Gone;
                    holder.txtClicknReserveUnavailable.Visibility = ViewStates.Gone;
                }

                #endregion
            }
            else
            {
                holder.rlClicknCollectBetaLayout.Visibility = ViewStates.Gone;
                holder.AvailableForCollection.Visibility = ViewStates.Gone;

                // The store name gets weight 1.3 and a 50-unit left margin against weight 1 for
                // the quantity, giving the name the larger share of the row.
                LinearLayout.LayoutParams paramsForStoreName = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                paramsForStoreName.Weight = 1.3f;
                paramsForStoreName.LeftMargin = 50;

                LinearLayout.LayoutParams paramsForQuantity = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                paramsForQuantity.Weight = 1f;

                holder.StoreName.LayoutParameters = paramsForStoreName;
                holder.ItemQuantity.LayoutParameters = paramsForQuantity;
            }
            #endregion
            return view;
        }

        /// <summary>
        /// Both branches make the same call and differ only in the bool, which passes on the flag
        /// from the last FeedData.
        /// </summary>
        private void OnClickMainLayout(object sender, EventArgs e, int pos)
        {
            if (searchByTextOrLatlong)
            {
                ((ProductStockActivity)activity).OnStockLocatorStoreListItemNewClick(pos, true);

            }
            else
            {
                ((ProductStockActivity)activity).OnStockLocatorStoreListItemNewClick(pos, false);

            }
        }

        /// <summary>
        /// Skips the call when there is no activity, and any exception thrown while starting the
        /// dialog is sent to Common.TrackError instead of propagating into the click event.
        /// </summary>
        private void OnClicknReserveClick(object sender, EventArgs e, string storeName, int storeId)
        {
            try
            {
                if (activity != null)
                {
                    ((ProductStockActivity)activity).ShowClicknCollectDialogAsync(storeName, storeId);
                }
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
            }
        }
    }
}
