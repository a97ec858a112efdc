/*
 * Shows the vouchers added at checkout as a list, each row with the voucher number, its value and
 * a delete control. CheckoutDisplayVoucherAdapter reads the caller's voucher list directly and
 * reuses row views through a WeSellDisplayVoucherViewHolder kept in each view's Tag. Each bind
 * attaches a new DisplayVoucherCustomClickListener holding that row's position. A click passes the
 * position and the application's checkout voucher list to the static
 * CheckoutDisplayVoucherActivity.RefreshAddedVouchers.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using IxtaLia.Activities;
using IxtaLia.Models;
using System.Collections.Generic;

namespace IxtaLia.Adapters
{
    public class CheckoutDisplayVoucherAdapter : BaseAdapter<Voucher>
    {
        /// <summary>
        /// The adapter keeps a reference to the caller's list rather than a copy, so ClearData and
        /// FeedData also change the caller's list.
        /// </summary>
        private readonly List<Voucher> voucherList;
        private readonly Activity activity;
        private readonly string countryCode;
        private readonly string currencySymbol;
        /// <summary>
        /// The activity must be a CheckoutDisplayVoucherActivity, because each row's click listener
        /// casts it to that type when the row is bound; any other activity makes GetView throw
        /// InvalidCastException.
        /// </summary>
        public CheckoutDisplayVoucherAdapter(Activity activity, List<Voucher> vouchers, string objCountryCode, string objCurrencySymbol)
        {
            this.activity = activity;
            this.voucherList = vouchers;
            this.countryCode = objCountryCode;
            this.currencySymbol = objCurrencySymbol;
        }
        public override long GetItemId(int position)
        {
            return position;

        }
        public override Voucher this[int position]
        {
            get { return this.voucherList[position]; }
        }
        public override int Count
        {
            get { return voucherList.Count; }
        }



        public void ClearData()
        {
            voucherList.Clear();
            NotifyDataSetChanged();
        }

        /// <summary>
        /// This appends without clearing first, so feeding [A, B] into a list that holds [C] gives
        /// [C, A, B]; call ClearData first to replace the list.
        /// </summary>
        public void FeedData(List<Voucher> newData)
        {
            foreach (Voucher voucher in newData)
            {
                voucherList.Add(voucher);
            }

            NotifyDataSetChanged();
        }

        public override View GetView(int position, View convertView,
       ViewGroup parent)
        {
            WeSellDisplayVoucherViewHolder displayVoucherViewHolder = null;
            View view = convertView;

            var voucherObj = voucherList[position];

            // A recycled row is reused only if its Tag holds this holder type; otherwise a fresh
            // row is inflated below.
            if (view != null)
            {
                displayVoucherViewHolder = view.Tag as WeSellDisplayVoucherViewHolder;
            }

            if (displayVoucherViewHolder == null)
            {
                displayVoucherViewHolder = new WeSellDisplayVoucherViewHolder();

                view = activity.LayoutInflater.Inflate(Resource.Layout.checkout_display_vouchers_viewholder, null);

                displayVoucherViewHolder.VoucherNumber = view.FindViewById<TextView>(Resource.Id.VoucherNumberTextView);

                displayVoucherViewHolder.Amount = view.FindViewById<TextView>(Resource.Id.AmountTextView);

                displayVoucherViewHolder.deleteAddedVoucher = view.FindViewById<LinearLayout>(Resource.Id.deleteAndAddVoucherLayout);

                view.Tag = displayVoucherViewHolder;
            }

            displayVoucherViewHolder.VoucherNumber.Text = voucherObj.VoucherNumber;
            displayVoucherViewHolder.Amount.Text = voucherObj.VoucherValue.AsString();

            // A new listener is attached on every bind, so a recycled row acts on its current
            // position and not on the position it was first created for.
            displayVoucherViewHolder.deleteAddedVoucher.SetOnClickListener(new DisplayVoucherCustomClickListener(position, voucherList, activity)); //here add the on click listener

            return view;
        }
    }
    public class DisplayVoucherCustomClickListener : Activity, View.IOnClickListener
    {
        private readonly int position;
        private readonly List<Voucher> voucherListData;
        private CheckoutDisplayVoucherActivity  tempActivity;
        public DisplayVoucherCustomClickListener(int position, List<Voucher> voucherListData, Activity objActivity)
        {
            this.position = position;
            this.tempActivity = (CheckoutDisplayVoucherActivity)objActivity;
            this.voucherListData = voucherListData;
        }

        public void OnClick(View view)
        {
            CheckoutDisplayVoucherActivity.RefreshAddedVouchers(position, IxtaLialication.Current.CheckoutData.WeSellData.Vouchers);
        }
    }
    public class WeSellDisplayVoucherViewHolder : Java.Lang.Object
    {
        public TextView VoucherNumber { get; set; }
        public TextView Amount { get; set; }
        public LinearLayout deleteAddedVoucher { get; set; }
    }
}
