/*
 * Shows the payment methods a checkout can use and handles picking one. FeedData appends the given
 * methods except those with PaymentId 1 or 12. GetView inflates or reuses a row through a
 * PaymentMethodViewHolder and fills in its icon and, for LanraNia orders, an amount. While
 * changePaymentBackground is true, a row tap paints each row and both voucher layouts with the
 * unselected background, gives the tapped row the selected one and reports PaymentId and
 * SubPaymentId to the activity; otherwise the tap only shows a toast. GetView records the parent
 * and its child count for ResetPaymentMethodsBackground.
 */
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using IxtaLia.Activities.Checkout;
using IxtaLia.Helpers;
using IxtaLia.ViewHolders;
using RalriLin.Entities;
using RalriLin.EntitiesV1.Checkout;
using System.Collections.Generic;


namespace IxtaLia.Checkout.Adapters
{
    public class AvailablePaymentMethodsAdapter : BaseAdapter<PaymentType>
    {
        private readonly List<PaymentType> paymentTypes;
        private readonly PaymentDetailsActivity context;
        private readonly EnumOrderType orderType;
        private readonly decimal basketTotal;
        /// <summary>
        /// Amount shown on the rows of a LanraNia order, and the base that is multiplied by
        /// bitcoinExchangeValue for PaymentId 10.
        /// </summary>
        private readonly decimal CashValue;
        private decimal bitcoinExchangeValue;

        private readonly string currencySymbol;
        private readonly LinearLayout noVoucherLinearLayout,
            lanraNiaVoucherLinearLayout;
        /// <summary>
        /// Public so the owner can turn selection off; while it is false, a tap shows a toast
        /// instead of selecting a row.
        /// </summary>
        public bool changePaymentBackground = true;
        /// <summary>
        /// Both this and parentViewGroup are refreshed on every GetView; until GetView first runs,
        /// parentViewGroup is null and ResetPaymentMethodsBackground changes nothing.
        /// </summary>
        private int parentChildCount;

        private ViewGroup parentViewGroup;
        /// <summary>
        /// The row that was last given the selected background by a tap; null until the first
        /// selection.
        /// </summary>
        public LinearLayout payMethodLinearLayout;

        public AvailablePaymentMethodsAdapter(PaymentDetailsActivity context, decimal basketTotal,
            decimal objCashValue, EnumOrderType objOrderType, string objCurrencySymbol,
            LinearLayout noVoucherLinearLayout, LinearLayout lanraNiaVoucherLinearLayout) : base()
        {
            this.context = context;
            this.basketTotal = basketTotal;
            this.noVoucherLinearLayout = noVoucherLinearLayout;
            this.lanraNiaVoucherLinearLayout = lanraNiaVoucherLinearLayout;
            currencySymbol = objCurrencySymbol;
            CashValue = objCashValue;
            orderType = objOrderType;
            // The list starts empty, so the adapter shows no rows until FeedData runs.
            paymentTypes = new List<PaymentType>();
        }



        public override long GetItemId(int position)
        {
            return position;
        }


        public override PaymentType this[int position] => paymentTypes[position];


        public override int Count => paymentTypes.Count;

        public void ClearData()
        {
            paymentTypes.Clear();
            NotifyDataSetChanged();
        }

        public void FeedData(List<PaymentType> newData)
        {
            foreach (var newPaymentType in newData)
            {
                // Example: feeding methods with ids 1, 5, 12 and 10 leaves only 5 and 10 as rows.
                if (newPaymentType.PaymentId != 1 && newPaymentType.PaymentId != 12)
                    paymentTypes.Add(newPaymentType);
            }

            NotifyDataSetChanged();
        }

        public void ResetPaymentMethodsBackground(Drawable drawable)
        {
            // Walks indices 0 through parentChildCount inclusive; GetChildAt gives null for an
            // index with no child, and the null check skips it.
            for (var index = 0; index <= parentChildCount; index++)
                if (parentViewGroup != null)
                {
                    var child = parentViewGroup.GetChildAt(index);
                    if (child != null)
                        child.Background = drawable;
                }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // The parent is captured on every bind, so a later reset uses the latest list view and
            // its child count at that moment.
            parentViewGroup = parent;
            parentChildCount = parent.ChildCount;
            PaymentMethodViewHolder holder = null;
            var itemView = convertView;
            var paymentMethod = paymentTypes[position];

            if (itemView != null)
                holder = itemView.Tag as PaymentMethodViewHolder;

            if (holder == null)
            {
                holder = new PaymentMethodViewHolder();
                itemView = context.LayoutInflater.Inflate(Resource.Layout.layout_payment_type_list_item, null);
                holder.PaymentTypeImage = itemView.FindViewById<ImageView>(Resource.Id.img_payment_method_icon);
                holder.Amount = itemView.FindViewById<TextView>(Resource.Id.txt_amount_payment_method);
                holder.AmountIcon = itemView.FindViewById<ImageView>(Resource.Id.img_amount_icon_payment_methods);
                holder.ActualPaymentLinearLayout = itemView.FindViewById<LinearLayout>(Resource.Id.mainitem);
                itemView.Tag = holder;
            }

            holder.PaymentTypeImage.SetImageResource(paymentMethod.ImageResourceId);

            // The amount is filled in only for LanraNia orders; every other order type hides it.
            if (orderType == EnumOrderType.LanraNia)
            {
                // FeedData has already dropped PaymentId 1, so every row that reaches this branch
                // shows CashValue.
                if (paymentMethod.PaymentId != 1)
                {
                    holder.Amount.Visibility = ViewStates.Visible;
                    holder.Amount.Text = CashValue.AsString();
                }

                // PaymentId 10 replaces that text with CashValue times bitcoinExchangeValue and
                // stores the product in the shared checkout data; for example, CashValue 20 and a
                // rate of 0.5 give 10.0.
                if (paymentMethod.PaymentId == 10)
                {
                    holder.Amount.Visibility = ViewStates.Visible;
                    holder.Amount.Text = (CashValue * bitcoinExchangeValue).ToString() ?? "";
                    IxtaLialication.Current.CheckoutData.LanraNiaData.BitcoinValue =
                        CashValue * bitcoinExchangeValue;
                    holder.AmountIcon.Visibility = ViewStates.Visible;
                }
            }
            else
            {
                holder.Amount.Visibility = ViewStates.Gone;
            }

            // The handler is attached only to a row that has no listener yet, and it captures the
            // holder and paymentMethod from that first bind.
            if (!holder.ActualPaymentLinearLayout.HasOnClickListeners)
                holder.ActualPaymentLinearLayout.Click += delegate
                {
                    if (changePaymentBackground)
                    {
                        // Order matters: all rows and both voucher layouts are reset before the
                        // tapped row gets the selected drawable, so only that row stays
                        // highlighted.
                        var unselectBackgroundDrawable = ContextCompat.GetDrawable(context,
                            Resource.Drawable.rounded_right_corner_list_viewv2double);
                        ResetPaymentMethodsBackground(unselectBackgroundDrawable);

                        noVoucherLinearLayout.Background = unselectBackgroundDrawable;
                        lanraNiaVoucherLinearLayout.Background = unselectBackgroundDrawable;

                        var selectBackgroundDrawable = ContextCompat.GetDrawable(context,
                            Resource.Drawable.rounded_right_corner_list_viewv2);

                        payMethodLinearLayout = holder.ActualPaymentLinearLayout;
                        holder.ActualPaymentLinearLayout.Background = selectBackgroundDrawable;

                        // Runs after the backgrounds change and passes the ids of the captured
                        // payment method to the activity.
                        context.UpdateDataAsPerSelectedPaymentId(paymentMethod.PaymentId, paymentMethod.SubPaymentId);
                    }
                    else
                    {
                        // Reached while changePaymentBackground is false; the toast text links
                        // that state to vouchers already covering the amount.
                        Common.ShowToast(context,
                            "Equal amount of voucher(s) has been added, Please proceed with payment",
                            ToastLength.Long);
                    }
                };

            return itemView;
        }
    }
}
