using System;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using IxtaLia.Helpers.Models;

namespace IxtaLia.Helpers.ViewHolders
{
    /// <summary>
    /// Row holder for the stock-alert list. Views are looked up once here so that binding a
    /// recycled row does not search the layout again.
    /// </summary>
    internal class BackInStockViewHolder : RecyclerView.ViewHolder
    {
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
        /// When the heart image is tapped, listener receives the row's current layout position.
        /// </summary>
        public BackInStockViewHolder(View itemView, Action<int> listener) : base(itemView)
        {
            // FindViewById returns null when the inflated layout lacks an id, so each property
            // below may be null for a different layout.
            Name = itemView.FindViewById<TextView>(2131296493);
            Category = itemView.FindViewById<TextView>(2131296485);
            BoxImage = itemView.FindViewById<ImageView>(2131296487);
            ImgHeart = itemView.FindViewById<ImageView>(2131296838);
            progressBar = itemView.FindViewById<ProgressBar>(2131297191);
            rlImg = itemView.FindViewById<RelativeLayout>(2131297246);

            // A layout without the heart image gets no click handler rather than throwing.
            if (ImgHeart != null)
            {
                // LayoutPosition is read at tap time, so the index follows the row after recycling
                // or reordering. The handler is attached once per holder, so rebinding does not
                // stack handlers.
                ImgHeart.Click += (sender, e) => listener(LayoutPosition);
            }
        }
    }

    /// <summary>
    /// Row holder for the favourites list. No click handlers are attached here, and every lookup
    /// can yield null.
    /// </summary>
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
        /// tempFavBox and boxVh share a type, and nothing in this class sets either one.
        /// </summary>
        public FavouriteBoxes tempFavBox { get; set; }
        public Button BoxFlagSellButton { get; set; }
        public Button BoxFlagBuyButton { get; set; }
        public RelativeLayout rlSellBtns { get; set; }
        public RelativeLayout rlBuyBtns { get; set; }
        public FavouriteBoxes boxVh { get; set; }
        public int CollectionQuantity { get; set; }

        /// <summary>
        /// Name, Category, BoxImage, ImgHeart and progressBar use the same ids as
        /// BackInStockViewHolder, so both row layouts must define them.
        /// </summary>
        public FavListViewHolder(View itemView) : base(itemView)
        {
            BuyPriceLayout = itemView.FindViewById<LinearLayout>(2131296902);
            ExchangePriceLayout = itemView.FindViewById<LinearLayout>(2131296910);
            RequestPriceLayout = itemView.FindViewById<LinearLayout>(2131296933);
            Name = itemView.FindViewById<TextView>(2131296493);
            SellPrice = itemView.FindViewById<TextView>(2131297324);
            SellPriceValue = itemView.FindViewById<TextView>(2131297326);
            Category = itemView.FindViewById<TextView>(2131296485);
            BuyPrice = itemView.FindViewById<TextView>(2131296572);
            BuyPriceValue = itemView.FindViewById<TextView>(2131296574);
            ExchangePrice = itemView.FindViewById<TextView>(2131296732);
            ExchangePriceValue = itemView.FindViewById<TextView>(2131296734);
            BoxImage = itemView.FindViewById<ImageView>(2131296487);
            TxtOutOfStock = itemView.FindViewById<TextView>(2131297816);
            RlOutOfStock = itemView.FindViewById<RelativeLayout>(2131297254);
            ImgHeart = itemView.FindViewById<ImageView>(2131296838);
            buyPriceBtn = itemView.FindViewById<Button>(2131297323);
            sellPriceBtn = itemView.FindViewById<Button>(2131296570);
            progressBar = itemView.FindViewById<ProgressBar>(2131297191);
            BoxFlagSellButton = itemView.FindViewById<Button>(2131296509);
            BoxFlagBuyButton = itemView.FindViewById<Button>(2131296508);
            rlSellBtns = itemView.FindViewById<RelativeLayout>(2131297260);
            rlBuyBtns = itemView.FindViewById<RelativeLayout>(2131297243);
        }
    }
}
