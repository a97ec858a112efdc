/*
 * Keeps references to one stock-locator row's views, along with the store name, store id and
 * position that row shows. It derives from Java.Lang.Object so an instance can be stored in a
 * View's Tag.
 */
using Android.Views;
using Android.Widget;

namespace IxtaLia.ViewHolders
{
    public class StockLocatorViewHolder : Java.Lang.Object
    {
        public TextView StoreName { get; set; }

        public TextView ItemQuantity { get; set; }

        public TextView HipenText { get; set; }

        public ImageView AvailableForCollection { get; set; }

        public TextView txtClicknReserveUnavailable { get; set; }

        public Button btnClicknReserve { get; set; }

        public LinearLayout llLayoutMain { get; set; }

        public string StoreNameLabel { get; set; }

        public int StoreId { get; set; }
        public int Position { get; set; }

        public RelativeLayout rlClicknCollectBetaLayout { get; set; }

        public RelativeLayout rlClicknCollectLayout { get; set; }
    }
}
