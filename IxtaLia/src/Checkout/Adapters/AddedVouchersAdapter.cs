/*
 * Binds a caller-supplied list of vouchers to list rows, one row per voucher showing its number
 * and value with a delete icon. The adapter keeps the list reference it was given rather than a
 * copy, so ClearData and FeedData also change the caller's list. Each of them calls
 * NotifyDataSetChanged so the list view rebinds. Rows are recycled through a holder kept in the
 * view's Tag, and a tap on the delete icon calls the activity's RemoveVoucher with the row's
 * index.
 */
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using IxtaLia.Activities.Checkout;
using IxtaLia.Helpers;
using IxtaLia.Helpers.Wrappers;
using IxtaLia.ViewHolders;
using IxtaLia.Models;
using System.Collections.Generic;

namespace IxtaLia.Checkout.Adapters
{
    public class AddedVouchersAdapter : BaseAdapter<Voucher>
    {
        private readonly List<Voucher> voucherData;
        private readonly PaymentDetailsActivity context;

        public AddedVouchersAdapter(PaymentDetailsActivity context, List<Voucher> voucherData) : base()
        {
            this.context = context;
            this.voucherData = voucherData;
        }



        /// <summary>
        /// Ids are just positions, so an id no longer points to the same voucher after ClearData or
        /// FeedData.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }


        public override Voucher this[int position] => voucherData[position];


        public override int Count => voucherData.Count;

        public void ClearData()
        {
            voucherData.Clear();
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Appends in the given order and keeps duplicates; an empty list still triggers a rebind.
        /// </summary>
        public void FeedData(List<Voucher> newData)
        {
            foreach (var voucher in newData)
                voucherData.Add(voucher);

            NotifyDataSetChanged();
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            AddedVouchersViewHolder holder = null;
            var itemView = convertView;
            var item = voucherData[position];

            // A null convertView, or one whose Tag is not an AddedVouchersViewHolder, leaves
            // holder null and leads to a fresh inflate below.
            if (itemView != null)
                holder = itemView.Tag as AddedVouchersViewHolder;

            if (holder == null)
            {
                holder = new AddedVouchersViewHolder();
                itemView =
                    context.LayoutInflater.Inflate(Resource.Layout.layout_added_voucher_number_list_item, null);
                holder.VoucherNo = itemView.FindViewById<TextView>(Resource.Id.txt_applied_voucheritem_number);
                holder.VoucherValue = itemView.FindViewById<TextView>(Resource.Id.txt_applied_voucheritem_value);
                holder.DeleteVoucherImageView =
                    itemView.FindViewById<ImageView>(Resource.Id.img_applied_voucheritem_delete);
                // Storing the holder in Tag is what lets a later GetView for this view skip the
                // FindViewById lookups.
                itemView.Tag = holder;
            }

            holder.VoucherNo.SetText(item.VoucherNumber, TextView.BufferType.Normal);
            holder.VoucherValue.SetText(item.VoucherValue.AsString(), TextView.BufferType.Normal);

            // The delete handler is attached once and reads the position stored on the icon at
            // each bind, so a recycled view removes the index it currently shows.
            holder.DeleteVoucherImageView.Tag = new Java.Lang.Integer(position);
            if (!holder.DeleteVoucherImageView.HasOnClickListeners)
                holder.DeleteVoucherImageView.Click += (s, e) => context.RemoveVoucher(((Java.Lang.Integer)((View)s).Tag).IntValue());

            return itemView;
        }
    }
}
