/*
 * Holds the message TextView of a product-list separator row and reports a tap on the row with its
 * position.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using System;

namespace IxtaLia.ViewHolders
{
    public class ProductListMessageViewHolder : RecyclerView.ViewHolder
    {
        public TextView Message { get; set; }

        public ProductListMessageViewHolder(View itemView, Action<int> listener)
            : base(itemView)
        {
            // Locate and cache view references:
            Message = itemView.FindViewById<TextView>(Resource.Id.txt_sell_list_page_separator_message);

            // LayoutPosition is read at tap time, so it reflects where the row sits at that
            // moment.
            itemView.Click += (sender, e) => listener(base.LayoutPosition);
        }
    }
}
