/*
 * RecyclerView view holders that look up their child views once by resource ID, so an adapter can
 * fill them without searching the layout again. BackInStockViewHolder connects its heart icon to a
 * callback that receives the row position. FavListViewHolder attaches no handlers at all. Data
 * properties such as BoxId, boxVh and position are never set in either constructor and are left to
 * whatever binds the holder. FindViewById returns null for an ID that is absent from the inflated
 * layout.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using IxtaLia.Helpers.Models;

namespace IxtaLia.Helpers.ViewHolders
{
    internal class BackInStockViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// BoxId, boxVh and position are not set by the constructor. They stay at their defaults
        /// (null or 0) until binding code assigns them.
        /// </summary>
        public string BoxId { get; set; }
        public TextView Name { get; set; }
        public TextView Category { get; set; }
        public ImageView BoxImage { get; set; }
        public BackInStockData boxVh { get; set; }
        public ImageView ImgHeart { get; set; }
        public int position { get; set; }
        public ProgressBar progressBar { get; set; }
        public RelativeLayout rlImg { get; set; }

        /// <summary>
        /// The constructor runs once per holder, so the click handler is added only once, even when
        /// the holder is reused for other rows. LayoutPosition is read when the click happens, not
        /// at construction, so after recycling the listener gets the row currently shown. For
        /// example, a holder built at row 2 and rebound to row 7 reports 7.
        /// </summary>
        public BackInStockViewHolder(View itemView, Action<int> listener) : base(itemView)
        {
            Name = itemView.FindViewById<TextView>(Resource.Id.box_name);
            Category = itemView.FindViewById<TextView>(Resource.Id.box_category);
            BoxImage = itemView.FindViewById<ImageView>(Resource.Id.box_image);
            ImgHeart = itemView.FindViewById<ImageView>(Resource.Id.img_heart);
            progressBar = itemView.FindViewById<ProgressBar>(Resource.Id.progress_box);
            rlImg = itemView.FindViewById<RelativeLayout>(Resource.Id.rl_img);

            // Only ImgHeart is null-checked, so a layout without img_heart still works. The other
            // views may simply be null.
            if (ImgHeart != null)
            {
                ImgHeart.Click += (sender, e) => listener(LayoutPosition);
            }
        }
    }

    internal class FavListViewHolder : RecyclerView.ViewHolder
    {
        public string BoxId { get; set; }
        public LinearLayout BuyPriceLayout { get; set; }
        public LinearLayout ExchangePriceLayout { get; set; }
        public LinearLayout RequestPriceLayout { get; set; }
        public TextView Name { get; set; }
        public TextView SellPrice { get; set; }
        public TextView SellPriceValue { get; set; }
        public TextView Category { get; set; }
        public TextView BuyPrice { get; set; }
        public TextView BuyPriceValue { get; set; }
        public TextView ExchangePrice { get; set; }
        public TextView ExchangePriceValue { get; set; }
        public ImageView BoxImage { get; set; }
        public RelativeLayout RlOutOfStock { get; set; }
        public TextView TxtOutOfStock { get; set; }
        public ImageView ImgHeart { get; set; }
        public Button buyPriceBtn { get; set; }
        public Button sellPriceBtn { get; set; }
        public ProgressBar progressBar { get; set; }
        public int position { get; set; }
        /// <summary>
        /// tempFavBox and boxVh are both FavouriteBoxes and are not set here, so both are null
        /// until assigned.
        /// </summary>
        public FavouriteBoxes tempFavBox { get; set; }
        public Button BoxFlagSellButton { get; set; }
        public Button BoxFlagBuyButton { get; set; }
        public RelativeLayout rlSellBtns { get; set; }
        public RelativeLayout rlBuyBtns { get; set; }
        public FavouriteBoxes boxVh { get; set; }
        /// <summary>
        /// CollectionQuantity is a plain int that starts at 0 and is separate from
        /// FavouriteBoxes.CollectionQuantity.
        /// </summary>
        public int CollectionQuantity { get; set; }

        /// <summary>
        /// This constructor takes no listener and attaches no click handlers, so callers must wire
        /// the heart icon and the buttons themselves.
        /// </summary>
        public FavListViewHolder(View itemView) : base(itemView)
        {
            BuyPriceLayout = itemView.FindViewById<LinearLayout>(Resource.Id.linear_prices_buy_price);
            ExchangePriceLayout = itemView.FindViewById<LinearLayout>(Resource.Id.linear_prices_exchange_price);
            RequestPriceLayout = itemView.FindViewById<LinearLayout>(Resource.Id.linear_prices_request_price);
            Name = itemView.FindViewById<TextView>(Resource.Id.box_name);
            SellPrice = itemView.FindViewById<TextView>(Resource.Id.sell_price);
            SellPriceValue = itemView.FindViewById<TextView>(Resource.Id.sell_price_value);
            Category = itemView.FindViewById<TextView>(Resource.Id.box_category);
            BuyPrice = itemView.FindViewById<TextView>(Resource.Id.buy_price);
            BuyPriceValue = itemView.FindViewById<TextView>(Resource.Id.buy_price_value);
            ExchangePrice = itemView.FindViewById<TextView>(Resource.Id.exchange_price);
            ExchangePriceValue = itemView.FindViewById<TextView>(Resource.Id.exchange_price_value);
            BoxImage = itemView.FindViewById<ImageView>(Resource.Id.box_image);
            TxtOutOfStock = itemView.FindViewById<TextView>(Resource.Id.txt_out_of_stock);
            RlOutOfStock = itemView.FindViewById<RelativeLayout>(Resource.Id.rl_out_of_stock);
            ImgHeart = itemView.FindViewById<ImageView>(Resource.Id.img_heart);
            // buyPriceBtn is bound to sell_buy_price_button and sellPriceBtn to
            // buy_sell_price_button. Code that reaches these views by ID must follow this mapping.
            buyPriceBtn = itemView.FindViewById<Button>(Resource.Id.sell_buy_price_button);
            sellPriceBtn = itemView.FindViewById<Button>(Resource.Id.buy_sell_price_button);
            progressBar = itemView.FindViewById<ProgressBar>(Resource.Id.progress_box);
            BoxFlagSellButton = itemView.FindViewById<Button>(Resource.Id.box_flag_sell_button);
            BoxFlagBuyButton = itemView.FindViewById<Button>(Resource.Id.box_flag_buy_button);
            rlSellBtns = itemView.FindViewById<RelativeLayout>(Resource.Id.rl_sellbtns);
            rlBuyBtns = itemView.FindViewById<RelativeLayout>(Resource.Id.rl_buybtns);
        }
    }
}
