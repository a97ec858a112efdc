/*
 * Caches the views of a search-result row and connects its taps to three callbacks supplied by the
 * adapter. The constructor looks up each view once. It then connects the row itself to listener,
 * and the sell and buy buttons to WeSellListener and LanraNiaListener. Each callback receives the
 * holder's LayoutPosition at the moment of the tap. The remaining properties hold per-row state
 * such as the box id, permission flags, quantities and the bound NewBox, which the constructor
 * leaves unset.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using RalriLin.Entities;
using System;

namespace IxtaLia.ViewHolders
{
    public class SearchResultRecyclerViewAdapterViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Not set by the constructor; it starts null, as boxVh does, while the bool properties
        /// start false and the int properties start 0.
        /// </summary>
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
        public LinearLayout EComLinearLayout { get; set; }
        public Button SellButton { get; set; }
        public Button BuyButton { get; set; }
        /// <summary>
        /// Looked up in the constructor, but neither this nor BoxFlagBuyButton gets a click handler
        /// there.
        /// </summary>
        public Button BoxFlagSellButton { get; set; }
        public Button BoxFlagBuyButton { get; set; }
        public RelativeLayout rlSellBtns { get; set; }
        public RelativeLayout rlBuyBtns { get; set; }
        public ProgressBar ProgressBar { get; set; }

        public RatingBar RatingBar { get; set; }

        public bool BoxWebSaleAllowed { get; set; }
        public bool BoxWebBuyAllowed { get; set; }
        public bool BoxSaleAllowed { get; set; }
        public bool BoxBuyAllowed { get; set; }
        public int CollectionQuantity { get; set; }
        public int DeliveryMethodId { get; set; }
        public NewBox boxVh { get; set; }

        /// <summary>
        /// Every callback receives a layout position rather than an item id, so callers look the
        /// item up in their current data.
        /// </summary>
        public SearchResultRecyclerViewAdapterViewHolder(View itemView, Action<int> listener, Action<int> WeSellListener, Action<int> LanraNiaListener)
            : base(itemView)
        {
            // Locate and cache view references:
            BuyPriceLayout = itemView.FindViewById<LinearLayout>(Resource.Id.linear_prices_buy_price);
            ExchangePriceLayout = itemView.FindViewById<LinearLayout>(Resource.Id.linear_prices_exchange_price);
            RequestPriceLayout = itemView.FindViewById<LinearLayout>(Resource.Id.linear_prices_request_price);
            Name = itemView.FindViewById<TextView>(Resource.Id.txt_name);
            SellPrice = itemView.FindViewById<TextView>(Resource.Id.txt_prices_sell_price);
            SellPriceValue = itemView.FindViewById<TextView>(Resource.Id.txt_prices_sell_price_value);
            Category = itemView.FindViewById<TextView>(Resource.Id.txtCategory);
            BuyPrice = itemView.FindViewById<TextView>(Resource.Id.txt_prices_buy_price);
            BuyPriceValue = itemView.FindViewById<TextView>(Resource.Id.txt_prices_buy_price_value);
            ExchangePrice = itemView.FindViewById<TextView>(Resource.Id.txt_prices_exchange_price);
            ExchangePriceValue = itemView.FindViewById<TextView>(Resource.Id.txt_prices_exchange_price_value);
            BoxImage = itemView.FindViewById<ImageView>(Resource.Id.img_box);
            RlOutOfStock = itemView.FindViewById<RelativeLayout>(Resource.Id.relative_out_of_stock);
            ImgHeart = itemView.FindViewById<ImageView>(Resource.Id.img_heart);
            TxtOutOfStock = itemView.FindViewById<TextView>(Resource.Id.txt_status_container);
            EComLinearLayout = itemView.FindViewById<LinearLayout>(Resource.Id.linear_eCom);
            SellButton = itemView.FindViewById<Button>(Resource.Id.btn_prices_sell_button);
            BuyButton = itemView.FindViewById<Button>(Resource.Id.btn_prices_buy_button);
            // Uses the same progress_box id as ProgressViewHolder.
            ProgressBar = itemView.FindViewById<ProgressBar>(Resource.Id.progress_box);
            RatingBar = itemView.FindViewById<RatingBar>(Resource.Id.Ratingstars);
            BoxFlagSellButton = itemView.FindViewById<Button>(Resource.Id.btn_sell_buy_box_flag_wesell);
            BoxFlagBuyButton = itemView.FindViewById<Button>(Resource.Id.btn_sell_buy_box_flag_lanrania);
            rlSellBtns = itemView.FindViewById<RelativeLayout>(Resource.Id.rl_sell_buy_buttons_Box_Flag_wesell);
            rlBuyBtns = itemView.FindViewById<RelativeLayout>(Resource.Id.rl_sell_buy_buttons_Box_Flag_lanrania);


            // FindViewById returns null when the layout lacks an id, so handlers go only on
            // buttons that are present; the other fields may be null for the same reason.
            if (SellButton != null)
            {
                SellButton.Click += (sender, e) => WeSellListener(base.LayoutPosition);
            }
            if (BuyButton != null)
            {
                BuyButton.Click += (sender, e) => LanraNiaListener(base.LayoutPosition);
            }

            // A clickable button handles its own tap, so this row callback fires for taps
            // elsewhere on the row.
            itemView.Click += (sender, e) => listener(base.LayoutPosition);


        }
    }
}
