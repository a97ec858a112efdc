/*
 * Shows favourite boxes in a RecyclerView and sends each row's taps back to SaveForLaterFragment.
 * FeedData appends a batch, ClearData empties the list, and both redraw every row.
 * OnCreateViewHolder attaches the price buttons, heart and row handlers once per holder. Each
 * handler looks up its box by the holder's LayoutPosition at tap time, so favouriteBoxes must
 * still match the rows on screen. OnBindViewHolder fills texts, prices and the image, and resets
 * controls a recycled holder may carry over.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using IxtaLia.Activities;
using IxtaLia.Fragments;
using IxtaLia.Helpers;
using IxtaLia.Helpers.Commons;
using IxtaLia.Helpers.Models;
using IxtaLia.Helpers.ViewHolders;
using Newtonsoft.Json;
using RalriLin.Entities;

namespace IxtaLia.Adapters.Checkout
{
    /// <summary>
    /// The saved-for-later boxes. Each row can go to the buy basket ("buy") or the sell basket
    /// ("sell") through SaveForLaterFragment, and its heart takes it off the list.
    /// </summary>
    public class FavouriteListAdapter : RecyclerView.Adapter
    {
        readonly Activity activity;
        readonly SaveForLaterFragment fragment;
        readonly List<FavouriteBoxes> favouriteBoxes = new List<FavouriteBoxes>();

        public FavouriteListAdapter(Activity activity, SaveForLaterFragment fragment)
        {
            this.activity = activity;
            this.fragment = fragment;
        }

        public void FeedData(List<FavouriteBoxes> boxes)
        {
            // Appends rather than replaces, so a caller wanting a fresh list calls ClearData
            // first; otherwise the earlier boxes stay and the new ones follow.
            favouriteBoxes.AddRange(boxes);
            NotifyDataSetChanged();
        }

        public void ClearData()
        {
            favouriteBoxes.Clear();
            NotifyDataSetChanged();
        }

        public override int ItemCount => favouriteBoxes.Count;

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// The handlers are attached once per holder and read the row's position when tapped.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var vh = new FavListViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.favourite_list_row, parent, false));
            // The box and index are read when tapped, not when bound, so a row that moved since
            // binding still passes its current box and position.
            vh.buyPriceBtn.Click += async (sender, e) => await fragment.addLanraNiaWeSellItemAsync(Mode.Sell, favouriteBoxes[vh.LayoutPosition], vh.LayoutPosition);
            vh.sellPriceBtn.Click += async (sender, e) => await fragment.addLanraNiaWeSellItemAsync(Mode.Buy, favouriteBoxes[vh.LayoutPosition], vh.LayoutPosition);
            vh.ImgHeart.Click += async (sender, e) =>
            {
                var item = favouriteBoxes[vh.LayoutPosition];
                // The spinner is shown only for the await and hidden once a result comes back.
                vh.progressBar.Visibility = ViewStates.Visible;
                // 0 means the favourite was removed; the other results leave the row as it is.
                int result = await FavouritesHelper.AddOrDeleteFavouritesAsync(activity, item.BoxId, item);
                vh.progressBar.Visibility = ViewStates.Gone;
                if (result == 0)
                {
                    // This handler leaves favouriteBoxes as it is and hands the box id and row
                    // position to the fragment.
                    await fragment.RemoveData(item.BoxId, vh.LayoutPosition);
                }
            };
            vh.ItemView.Click += (sender, e) => OpenProductInfo(favouriteBoxes[vh.LayoutPosition]);
            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as FavListViewHolder;
            var item = favouriteBoxes[position];
            vh.BoxId = item.BoxId;
            vh.boxVh = item;
            vh.position = position;

            vh.Name.Text = item.BoxTitle;
            // Shows the super category name in bold, then a slash and the friendly category name.
            // For example, Games and Xbox render as a bold Games followed by / Xbox.
            vh.Category.SetText(Html.FromHtml("<b>" + item.SuperCatName + "</b> / " + item.CategoryFriendlyName), TextView.BufferType.Normal);
            vh.SellPrice.Text = Common.GetStringResource(activity, Resource.String.sellPrice);
            vh.SellPriceValue.Text = item.SellPrice.AsString();
            vh.BuyPrice.Text = Common.GetStringResource(activity, Resource.String.productBoxCashPrice);
            vh.BuyPriceValue.Text = item.CashPrice.AsString();
            vh.ExchangePrice.Text = Common.GetStringResource(activity, Resource.String.productBoxExchPrice);
            vh.ExchangePriceValue.Text = item.ExchangePrice.AsString();
            // Only an OutOfStock value of 1 shows the banner; any other value hides it, so a
            // recycled row does not keep an earlier banner.
            vh.RlOutOfStock.Visibility = item.OutOfStock == 1 ? ViewStates.Visible : ViewStates.Gone;
            // Both button bars and the spinner start hidden on every bind, and the heart is reset
            // to the fav drawable, so a holder's earlier box leaves no state behind.
            vh.rlSellBtns.Visibility = ViewStates.Gone;
            vh.rlBuyBtns.Visibility = ViewStates.Gone;
            vh.progressBar.Visibility = ViewStates.Gone;
            vh.ImgHeart.SetImageResource(Resource.Drawable.fav);

            // Uses the medium URL when ImageUrls is present, otherwise ImageUrl. GetWest10ImageURL
            // replaces either when the static image host setting is on, the box has ImageNames or
            // mediumImageNames, and it is not an internal image type.
            string imageUrl = item.ImageUrls != null ? item.ImageUrls.MediumImageURL : item.ImageUrl;
            if (IxtaLialication.Current.AppSettings.isStaticImageHostEnabled && (item.ImageNames != null || item.mediumImageNames != null) && !item.IsImageTypeInternal)
            {
                imageUrl = ImageLoadHelper.GetInstance().GetWest10ImageURL(item);
            }
            if (!string.IsNullOrEmpty(imageUrl))
            {
                ImageLoadHelper.GetInstance().ImageLoad(imageUrl, Resource.Drawable.defaultProduct, Resource.Drawable.defaultProduct, vh.BoxImage, 2);
            }
        }

        void OpenProductInfo(FavouriteBoxes item)
        {
            var intent = new Intent(activity, typeof(ProductInfoActivity));
            // ProductInfoActivity receives only the box id and title, serialized as JSON under the
            // BoxData extra, not the whole favourite.
            intent.PutExtra("BoxData", JsonConvert.SerializeObject(new Product { BoxId = item.BoxId, BoxName = item.BoxTitle }));
            activity.StartActivity(intent);
        }
    }
}
