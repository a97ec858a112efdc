/*
 * Holds the footer row's text views for a RecyclerView adapter, looking up the cash and voucher
 * total fields once when the row view is created so binding can set them directly.
 */
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;

namespace IxtaLia.Adapters
{
    public class FooterViewLanraNiaHolder : RecyclerView.ViewHolder
    {
        public TextView txtViewCashTotal { get; set; }
        public TextView txtViewVoucherTotal { get; set; }
        public TextView txtViewGrandTotal { get; set; }

        public FooterViewLanraNiaHolder(View itemView) : base(itemView)
        {
            // FindViewById yields null when the inflated layout lacks this id.
            txtViewCashTotal = itemView.FindViewById<TextView>(Resource.Id.row_sellcartfooter_txtCashTotal);
            txtViewVoucherTotal = itemView.FindViewById<TextView>(Resource.Id.row_sellcartfooter_txtVoucherTotal);
        }
    }
}
