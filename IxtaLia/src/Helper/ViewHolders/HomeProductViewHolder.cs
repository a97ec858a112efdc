/*
 * Keeps the looked-up views of one home product card, together with the box id, title and position
 * that binding code stores on it. This lets later code read which box a card shows without going
 * back to the list. The constructor finds each view once, and the three prices are separate
 * TextViews, each set on its own.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace IxtaLia.Helper.ViewHolders
{
    /// <summary>
    /// One box card of the home screen's carousels (card_home_product).
    /// </summary>
    public class HomeProductViewHolder : RecyclerView.ViewHolder
    {
        public string BoxId { get; set; }
        public string BoxTitle { get; set; }
        /// <summary>
        /// Set by binding code and not kept current by the RecyclerView, so after items move it can
        /// differ from the holder's LayoutPosition.
        /// </summary>
        public int position { get; set; }

        public LinearLayout MainLinearLayout { get; set; }
        public ImageView ImgBox { get; set; }
        public ProgressBar progressBar { get; set; }
        public ImageView imgHeart { get; set; }
        public TextView txtBoxNameGeneral { get; set; }
        public TextView txtBoxCatGeneral { get; set; }
        public TextView txtBoxSellPrice { get; set; }
        public TextView txtBoxBuyPrice { get; set; }
        public TextView txtBoxExchPrice { get; set; }

        public HomeProductViewHolder(View itemView) : base(itemView)
        {
            MainLinearLayout = itemView.FindViewById<LinearLayout>(Resource.Id.MainLinearLayout);
            ImgBox = itemView.FindViewById<ImageView>(Resource.Id.ImgBox);
            progressBar = itemView.FindViewById<ProgressBar>(Resource.Id.progressBar);
            imgHeart = itemView.FindViewById<ImageView>(Resource.Id.imgHeart);
            txtBoxNameGeneral = itemView.FindViewById<TextView>(Resource.Id.txtBoxNameGeneral);
            txtBoxCatGeneral = itemView.FindViewById<TextView>(Resource.Id.txtBoxCatGeneral);
            txtBoxSellPrice = itemView.FindViewById<TextView>(Resource.Id.txtBoxSellPrice);
            txtBoxBuyPrice = itemView.FindViewById<TextView>(Resource.Id.txtBoxBuyPrice);
            txtBoxExchPrice = itemView.FindViewById<TextView>(Resource.Id.txtBoxExchPrice);
        }
    }
}
