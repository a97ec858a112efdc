/*
 * Holds the looked-up child views of two RecyclerView rows on the click and collect store screen,
 * so binding code never searches the layout again. StoreDetailsViewHolder is one basket box, with
 * its select checkbox, availability line and three plain values kept per row.
 * StoreDetailsFooterViewHolder is the store's address, distance, nearest-station and opening-hours
 * block. Both find every view once, in the constructor.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace IxtaLia.Adapters.Checkout
{
    /// <summary>
    /// One basket box on the click and collect store screen (ClicknCollectBasketStoreDetailItem),
    /// with how many the store can hand over and how many are left for delivery.
    /// </summary>
    public class StoreDetailsViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// These are plain per-row values that nothing in this class sets after construction. They
        /// start at 0 and false, and a recycled holder keeps the last values until binding code
        /// sets them again.
        /// </summary>
        public int balanceQuantity { get; set; }
        public int collectionQuantity { get; set; }
        public bool entryMade { get; set; }

        public LinearLayout llMainLayout { get; set; }
        public TextView tvHeader { get; set; }
        public CheckBox chkItemSelect { get; set; }
        public TextView tvBoxName { get; set; }
        public TextView tvBoxCategory { get; set; }
        public TextView tvBoxAvailability { get; set; }
        public View viewShadowLayout { get; set; }

        /// <summary>
        /// FindViewById searches only inside itemView, so every id below must exist in the row
        /// layout this holder is made from; a missing id leaves that property null.
        /// </summary>
        public StoreDetailsViewHolder(View itemView) : base(itemView)
        {
            llMainLayout = itemView.FindViewById<LinearLayout>(Resource.Id.llMainLayout);
            tvHeader = itemView.FindViewById<TextView>(Resource.Id.tvHeader);
            chkItemSelect = itemView.FindViewById<CheckBox>(Resource.Id.chkItemSelect);
            tvBoxName = itemView.FindViewById<TextView>(Resource.Id.tvBoxName);
            tvBoxCategory = itemView.FindViewById<TextView>(Resource.Id.tvBoxCategory);
            tvBoxAvailability = itemView.FindViewById<TextView>(Resource.Id.tvBoxAvailability);
            viewShadowLayout = itemView.FindViewById<View>(Resource.Id.viewShadowLayout);
        }
    }

    /// <summary>
    /// The store's address, distance, nearest station and opening times under the boxes
    /// (ClicknCollectBasketStoreDetailsFooter).
    /// </summary>
    public class StoreDetailsFooterViewHolder : RecyclerView.ViewHolder
    {
        public TextView textAddress1 { get; set; }
        public TextView textAddress2 { get; set; }
        public TextView textCity { get; set; }
        public TextView textCounty { get; set; }
        public TextView textPostCode { get; set; }
        public TextView textDistanceToBranch { get; set; }
        public TextView textNearestStnHeader { get; set; }
        public TextView textNearestStation { get; set; }
        public TextView textStationType { get; set; }
        /// <summary>
        /// These are LinearLayouts rather than TextViews, so the days and times shown are whatever
        /// children other code adds to these two columns.
        /// </summary>
        public LinearLayout DayTextLinearLayout { get; set; }
        public LinearLayout DayTimeLinearLayout { get; set; }

        public StoreDetailsFooterViewHolder(View itemView) : base(itemView)
        {
            textAddress1 = itemView.FindViewById<TextView>(Resource.Id.textAddress1);
            textAddress2 = itemView.FindViewById<TextView>(Resource.Id.textAddress2);
            textCity = itemView.FindViewById<TextView>(Resource.Id.textCity);
            textCounty = itemView.FindViewById<TextView>(Resource.Id.textCounty);
            textPostCode = itemView.FindViewById<TextView>(Resource.Id.textPostCode);
            textDistanceToBranch = itemView.FindViewById<TextView>(Resource.Id.textDistanceToBranch);
            textNearestStnHeader = itemView.FindViewById<TextView>(Resource.Id.textNearestStnHeader);
            textNearestStation = itemView.FindViewById<TextView>(Resource.Id.textNearestStation);
            textStationType = itemView.FindViewById<TextView>(Resource.Id.textStationType);
            DayTextLinearLayout = itemView.FindViewById<LinearLayout>(Resource.Id.DayTextLinearLayout);
            DayTimeLinearLayout = itemView.FindViewById<LinearLayout>(Resource.Id.DayTimeLinearLayout);
        }
    }
}
