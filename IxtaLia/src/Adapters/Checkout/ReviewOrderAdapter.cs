/*
 * Builds the checkout review screen as a single RecyclerView list: a header row, one row per
 * basket line, then nine fixed rows for totals, payment summary, PayPal note, Bitcoin address,
 * bank details, PayPal address, delivery address with ID details, price-variance consent and the
 * click-and-collect store. GetItemViewType turns a position into a view type by offsetting from
 * the basket line count. OnCreateViewHolder inflates the matching layout and shrinks a fixed row
 * to zero size when the current order type or payment choice does not use it. OnBindViewHolder
 * then fills each row from the global checkout data and settings on IxtaLialication.Current.
 * ItemCount, GetItemViewType and OnBindViewHolder share the same position arithmetic, so they must
 * change together. The Context captured at creation is reused by binding and by the store-hours
 * helpers, which build today's opening message from the store's weekly timings.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using IxtaLia.Helpers;
using IxtaLia.Helpers.Models;
using IxtaLia.Models;
using RalriLin.Entities;
using RalriLin.EntitiesV1.Content;
using RalriLin.EntitiesV1.Stores;
using RalriLin.RepositoriesV1.Content;


using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace IxtaLia.Adapters.Checkout
{
    /// <summary>
    /// Only positions 1 to Tempbasket.Count map to basket lines. Every other position is a fixed
    /// row whose content comes from IxtaLialication.Current.CheckoutData and AppSettings at the
    /// moment the row is created or bound, not from a list held by the adapter.
    /// </summary>
    public class ReviewOrderAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Order-level figures for the totals row (SellCost, DeliveryCharge, TotalSellCost) come
        /// from this basket, while the payment row reads the global CheckoutData.Basket.
        /// </summary>
        readonly BasketData basket;
        /// <summary>
        /// Holds the lines shown as item rows. Its Count is the offset that places every fixed row
        /// after the items, so its size must not change without notifying the adapter.
        /// </summary>
        List<BasketItem> Tempbasket;
        /// <summary>
        /// Set from the first parent passed to OnCreateViewHolder and used for string resources,
        /// spans, the clickable store span and the WebView client. It stays null until a view
        /// holder has been created, and the ID notice casts it to an Activity.
        /// </summary>
        Context context;

        /// <summary>
        /// Chooses the row source once, at construction. For WeSell orders with click and collect
        /// enabled and temp items present, it takes a copy of WeSellBasketTempItems, which may
        /// carry marker entries whose BoxId is "-1" or "-2". Otherwise it takes the basket's own
        /// BasketItems. A later change to the order type or the setting does not re-run this
        /// choice.
        /// </summary>
        public ReviewOrderAdapter(BasketData objBasket)
        {
            basket = objBasket;
            if ((basket.WeSellBasketTempItems != null)
                && (IxtaLialication.Current.AppSettings.IsClickandCollectEnabled && IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.WeSell))
            {
                // The copy holds the same item references in a new list, so adding or removing
                // entries in WeSellBasketTempItems afterwards does not shift this adapter's
                // positions.
                Tempbasket = new List<BasketItem>(basket.WeSellBasketTempItems);
            }
            else
            {
                // Here Tempbasket and basket.BasketItems are the same list object, so adding or
                // removing lines there changes ItemCount and every fixed-row offset.
                Tempbasket = basket.BasketItems;
            }
        }

        /// <summary>
        /// Each view type has its own layout. For the fixed rows, whether the row applies is
        /// decided here, once per holder, by setting the row's layout width and height to 0 so it
        /// takes no space. Binding later sets visibilities but never restores that size, so a
        /// collapsed holder stays collapsed for as long as it is reused.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Later calls keep the context from the first parent rather than replacing it.
            if (context == null)
            {
                context = parent.Context;
            }
            View view;
            
            switch (viewType)
            {
                // Type 0 is only ever returned for position 0, and type 1 for every basket line
                // row.
                case 0:
                    {
                        view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_review_order_initial_header, parent, false);
                        return new ReviewOrderHeaderViewHolder(view);
                    }
                case 1:
                    {
                        view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_review_order, parent, false);
                        return new ReviewOrderViewHolder(view);
                    }
                case 2:
                    {
                        view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_review_order_header_total, parent, false);
                        var header = new ReviewOrderHeaderTotalViewHolder(view);
                        // Totals row is collapsed for LanraNia and Drop-n-go, because
                        // OnBindViewHolder fills its values only for WeSell orders.
                        if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.LanraNia
                            || IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.Dropngo)
                        {
                            // The view was inflated against the RecyclerView parent with
                            // attachToRoot false, so its params are RecyclerView.LayoutParams.
                            // Zeroing both sides and assigning the params back makes the row
                            // measure to nothing.
                            var param = (RecyclerView.LayoutParams)view.LayoutParameters;
                            param.Height = 0;
                            param.Width = 0;
                            view.LayoutParameters = param;
                        }
                        return header;
                    }
                case 3:
                    {
                        view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_review_order_payment, parent, false);
                        return new ReviewOrderPaymentViewHolder(view);
                    }
                case 4:
                    {
                        view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_review_order_paypal_notes, parent, false);
                        var notesViewHolder = new ReviewOrderPaypalNoteViewHolder(view);
                        // PayPal note row is collapsed for WeSell orders and for any payment other
                        // than PayPal. PaymentId is compared against PaymentOption here.
                        if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.WeSell
                            || IxtaLialication.Current.CheckoutData.PaymentId != (int)PaymentOption.PAYPAL)
                        {
                            var param = (RecyclerView.LayoutParams)view.LayoutParameters;
                            param.Height = 0;
                            param.Width = 0;
                            view.LayoutParameters = param;
                        }
                        return notesViewHolder;
                    }
                case 5:
                    {
                        view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_review_order_bitcoin, parent, false);
                        var bitCoinViewHolder = new ReviewOrderBitcoinViewHolder(view);
                        // Bitcoin row keeps its size only when PaymentId matches
                        // PaymentOption.BITBUY or PaymentOption.BITCOIN, whatever the order type.
                        if (IxtaLialication.Current.CheckoutData.PaymentId != (int)PaymentOption.BITBUY
                            && IxtaLialication.Current.CheckoutData.PaymentId != (int)PaymentOption.BITCOIN)
                        {
                            var param = (RecyclerView.LayoutParams)view.LayoutParameters;
                            param.Height = 0;
                            param.Width = 0;
                            view.LayoutParameters = param;
                        }
                        
                        return bitCoinViewHolder;
                    }
                case 6:
                    {
                        view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_review_order_bankDetails, parent, false);
                        var bankHolder = new ReviewOrderBankDetailsViewHolder(view);

                        // Bank details row is kept only for non-WeSell orders whose PaymentId is
                        // PaymentOption.Bank.
                        if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.WeSell
                            || IxtaLialication.Current.CheckoutData.PaymentId != (int)PaymentOption.Bank)
                        {
                            var param = (RecyclerView.LayoutParams)view.LayoutParameters;
                            param.Height = 0;
                            param.Width = 0;
                            view.LayoutParameters = param;
                        }

                        return bankHolder;
                    }
                case 7:
                    {
                        view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_review_order_paypal, parent, false);
                        var viewPaypal = new ReviewOrderPaypalViewHolder(view);
                        // PayPal address row uses the same rule as the PayPal note row in case 4.
                        if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.WeSell
                            || IxtaLialication.Current.CheckoutData.PaymentId != (int)PaymentOption.PAYPAL)
                        {
                            var param = (RecyclerView.LayoutParams)view.LayoutParameters;
                            param.Height = 0;
                            param.Width = 0;
                            view.LayoutParameters = param;
                        }
                        return viewPaypal;
                    }
                case 8:
                    {
                        view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_review_order_customer_address, parent, false);
                        var addressViewHolder = new ReviewOrderAddressViewHolder(view);

                        // For LanraNia the address row is collapsed only when LanraNiaData says no
                        // address is needed. If LanraNiaData is null, this line throws.
                        if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.LanraNia && !IxtaLialication.Current.CheckoutData.LanraNiaData.IsAddressRequired)
                        {
                            var param = (RecyclerView.LayoutParams)view.LayoutParameters;
                            param.Height = 0;
                            param.Width = 0;
                            view.LayoutParameters = param;
                        }
                        return addressViewHolder;
                    }
                case 9:
                    {
                        view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_review_pricevarianceconsent, parent, false);
                        // Unlike the other holders, this one is also given the parent's context.
                        var IagreePriceConsentHolder = new ReviewOrderDropNGoOptionHolder(view, parent.Context);
                        // Price-variance consent row keeps its size only for Drop-n-go orders.
                        if (IxtaLialication.Current.CheckoutData.OrderType != EnumOrderType.Dropngo)
                        {
                            var param = (RecyclerView.LayoutParams)view.LayoutParameters;
                            param.Height = 0;
                            param.Width = 0;
                            view.LayoutParameters = param;
                        }
                        return IagreePriceConsentHolder;
                    }
                // Any view type above 9 lands here, and only position Tempbasket.Count + 9
                // produces one. The row is collapsed for LanraNia orders, when click and collect is
                // off, or when no store has been chosen.
                default:
                    {
                        view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_review_order_ClicknCollect, parent, false);
                        var clicknCollectholder = new ClicknCollectStoreDetailViewHolder(view);
                        // Because && binds tighter than ||, this reads as: LanraNia, or the
                        // setting is off, or the setting is on with no store details, or the
                        // setting is on with details but no Store. The null check on
                        // ClicknCollectStoreDetails runs before .Store is read, since || stops at
                        // the first true operand.
                        if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.LanraNia
                            || !IxtaLialication.Current.AppSettings.IsClickandCollectEnabled 
                            || IxtaLialication.Current.AppSettings.IsClickandCollectEnabled && IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails == null
                            || IxtaLialication.Current.AppSettings.IsClickandCollectEnabled && IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store == null)
                        {
                            var param = (RecyclerView.LayoutParams)view.LayoutParameters;
                            param.Height = 0;
                            param.Width = 0;
                            view.LayoutParameters = param;
                        }
                        return clicknCollectholder;
                    }
            }
        }

        /// <summary>
        /// Maps a position to a type by offset from the item count. With 3 basket lines: 0 gives 0
        /// (header), 1 to 3 give 1 (items), 4 gives 2 (totals), 5 gives 3 (payment), 6 to 11 give 4
        /// to 9, and 12 gives 10 (click and collect). With an empty list, position 0 is the header
        /// and position 1 is already the totals row.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (position == 0)
            {
                return 0;
            }
            else if (position <= Tempbasket.Count)
            {
                return 1;
            }
            else if (position == Tempbasket.Count + 1)
            {
                return 2;
            }
            else if (position == Tempbasket.Count + 2)
            {
                return 3;
            }
            else if (position == Tempbasket.Count + 3)
            {
                return 4;
            }
            else if (position == Tempbasket.Count +4)
            {
                return 5;
            }
            else if (position == Tempbasket.Count + 5)
            {
                return 6;
            }
            else if (position == Tempbasket.Count + 6)
            {
                return 7;
            }
            else if (position == Tempbasket.Count + 7)
            {
                return 8;
            }
            else if (position == Tempbasket.Count + 8)
            {
                return 9;
            }
            else
            {
                return 10;
            }
        }

        /// <summary>
        /// Fills a row by comparing position with the same offsets that GetItemViewType uses, and
        /// casts the holder with as. A holder of another type would come out null, and its first
        /// member access would throw. The method is async void, so when the header branch awaits
        /// content, control returns to RecyclerView before the disclaimer is set, and the rest runs
        /// when the fetch completes.
        /// </summary>
        public override async void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (position == 0)
            {

                ReviewOrderHeaderViewHolder orderViewHeaderHolder = holder as ReviewOrderHeaderViewHolder;
                // The disclaimer is fetched only when the disclaimer setting is on and the order
                // is LanraNia. In every other case both the subtitle container and the disclaimer
                // are hidden.
                if (IxtaLialication.Current.AppSettings.IsDisclaimerOn && IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.LanraNia)
                {
                    try
                    {
                        // GetContent takes a list of content keys. A single key is requested, and
                        // only the first returned entry is used.
                        List<string> empty = new List<string>();
                        empty.Add("lanrania/payment/disclaimer");
                        List<Content> data = await ContentRepository.GetContent(empty, 5);
                        // An empty result list makes First() throw, and a null content makes
                        // ToString() throw. Both land in the catch below and hide the disclaimer,
                        // as does any failure of the fetch itself.
                        if (data != null && !string.IsNullOrEmpty(data.First().content.ToString()))
                        {
                            orderViewHeaderHolder.DisclaimerLinearLayout.Visibility = ViewStates.Visible;
                            // Newlines are replaced with spaces and written back into the returned
                            // Content before display, so line breaks in the fetched text do not
                            // break up the disclaimer.
                            data.First().content = data.First().content.ToString().Replace("\n", " ");
                            orderViewHeaderHolder.DisclaimerText.Text = data.First().content.ToString() ?? "";
                        }
                        else
                        {
                            orderViewHeaderHolder.DisclaimerLinearLayout.Visibility = ViewStates.Gone;
                        }
                    }
                    catch (Exception)
                    {
                        orderViewHeaderHolder.DisclaimerLinearLayout.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    orderViewHeaderHolder.llsubTitleContainer.Visibility = ViewStates.Gone;
                    orderViewHeaderHolder.DisclaimerLinearLayout.Visibility = ViewStates.Gone;
                }
            }
            else if (position <= Tempbasket.Count)
            {
                // Item rows are recycled across different lines, so the branches below set the
                // visibility of the header text, item layout, divider and shadow rather than
                // relying on what a previous line left on the holder.
                ReviewOrderViewHolder itemHolder = holder as ReviewOrderViewHolder;

                // Marker entry with BoxId "-1": it can only appear when Tempbasket is the WeSell
                // temp copy. The row shows just the click-and-collect header text, and the product
                // layout, divider and shadow are hidden.
                if (Tempbasket != null && IxtaLialication.Current.AppSettings.IsClickandCollectEnabled
                    && IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.WeSell
                    && Tempbasket[position - 1].BoxId == "-1")
                {
                    itemHolder.txtclicknCollectHeader.Visibility = ViewStates.Visible;
                    itemHolder.llItemLayout.Visibility = ViewStates.Gone;
                    itemHolder.viewDevider.Visibility = ViewStates.Gone;
                    itemHolder.shadowLayout.Visibility = ViewStates.Gone;
                }
                else if (Tempbasket != null && IxtaLialication.Current.AppSettings.IsClickandCollectEnabled
                    && IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.WeSell
                    && Tempbasket[position - 1].BoxId == "-2")
                {
                    // Marker entry "-2": when a store is chosen, the header reads the
                    // ClicknCollectHeader string followed by the store name, and the name is drawn
                    // as a blue span handled by StoreClickableSpan. With no store chosen, this
                    // branch changes nothing on the holder.
                    if (IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails != null
                        && IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store != null)
                    {
                        // The leading space is part of the name string, which is why the span
                        // arithmetic below adds 1 to skip it.
                        string ClicknCollectStoreName = " " + IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store.StoreName;
                        string ClicknCollectMessage = Common.GetStringResource(context, Resource.String.ClicknCollectHeader);
                        string ClicknCollectTotalMessage = ClicknCollectMessage + ClicknCollectStoreName;

                        itemHolder.txtclicknCollectHeader.Visibility = ViewStates.Visible;
                        itemHolder.viewDevider.Visibility = ViewStates.Gone;
                        itemHolder.shadowLayout.Visibility = ViewStates.Visible;
                        itemHolder.llItemLayout.Visibility = ViewStates.Gone;
                        StoreClickableSpan storeClickableSpan = new StoreClickableSpan(context);
                        SpannableString ss1 = new SpannableString(ClicknCollectTotalMessage);
                        // The span covers only the store name. With a 20-character message and a
                        // 5-character name, the name string is 6 characters and the text is 26.
                        // The span runs from 21 to 26, which is exactly the name.
                        ss1.SetSpan(storeClickableSpan, (ClicknCollectMessage.Length + 1), (ClicknCollectMessage.Length + ClicknCollectStoreName.Length), SpanTypes.InclusiveExclusive);
                        ss1.SetSpan(new ForegroundColorSpan(Color.ParseColor("#0080FF")), (ClicknCollectMessage.Length + 1), (ClicknCollectMessage.Length + ClicknCollectStoreName.Length), SpanTypes.InclusiveExclusive);
                        itemHolder.txtclicknCollectHeader.SetText(ss1, TextView.BufferType.Normal);
                        // LinkMovementMethod lets the TextView pass taps on to the clickable span.
                        // Without it the span is drawn but does not react.
                        itemHolder.txtclicknCollectHeader.MovementMethod = LinkMovementMethod.Instance;
                    }
                }
                else
                {
                    itemHolder.txtclicknCollectHeader.Visibility = ViewStates.Gone;
                    itemHolder.llItemLayout.Visibility = ViewStates.Visible;
                    itemHolder.viewDevider.Visibility = ViewStates.Visible;
                    itemHolder.shadowLayout.Visibility = ViewStates.Gone;
                    itemHolder.ProductName.Text = Tempbasket[position - 1].BoxName;
                    // The category is shown as a bold dark super-category, a slash, then the
                    // category. "%20" sequences in both friendly names are turned back into
                    // spaces, so "Mobile%20Phones" becomes "Mobile Phones".
                    itemHolder.txtCatName.SetText(Html.FromHtml("<b> <font color='#333333'>" + Tempbasket[position - 1].SuperCatFriendlyName.Replace("%20", " ") + "</font> </b> / " + Tempbasket[position - 1].CategoryFriendlyName.Replace("%20", " ")), TextView.BufferType.Normal);
                    itemHolder.ProductQuantity.Text = Common.GetStringResource(context, Resource.String.content_quantity) + " : " + Tempbasket[position - 1].Quantity;

                    // A per-line delivery charge appears only on WeSell lines whose charge is
                    // above zero. It is hidden again when click and collect is on and the line's
                    // delivery method is PayOnClickandCollect.
                    if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.WeSell && Tempbasket[position - 1].ItemDeliveryCharge > 0.0M)
                    {
                        if (IxtaLialication.Current.AppSettings.IsClickandCollectEnabled && Tempbasket[position - 1].DeliveryMethodId == (int)EnumCheckoutOption.PayOnClickandCollect)
                        {
                            itemHolder.ItemDeliveryCharge.Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            itemHolder.ItemDeliveryCharge.Visibility = ViewStates.Visible;
                            itemHolder.ItemDeliveryCharge.Text = Common.GetStringResource(context, Resource.String.content_deliverycharge) + (Tempbasket[position - 1].ItemDeliveryCharge).AsString();
                        }
                    }
                    else
                    {
                        itemHolder.ItemDeliveryCharge.Visibility = ViewStates.Gone;
                    }

                    // The unit price depends on order and payment: WeSell uses SellPrice, a
                    // Vouchers payment uses ExchangePrice, and anything else uses CashPrice.
                    var productPrice = IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.WeSell ?
                        Tempbasket[position - 1].SellPrice :
                        (IxtaLialication.Current.CheckoutData.PaymentId
                        ==
                        (int)PaymentOption.Vouchers ?
                        Tempbasket[position - 1].ExchangePrice : basket.BasketItems[position - 1].CashPrice);

                    // The line subtotal is quantity times unit price, so a quantity of 2 at 4.50
                    // gives 9.00.
                    decimal subTotal = Tempbasket[position - 1].Quantity * productPrice;
                    itemHolder.SubTotal.Text = (subTotal).AsString();

                    Uri imageUrl;
                    // Images come from the static image host helper when that setting is on, the
                    // line has ImageNames and its image type is not internal. Otherwise they come
                    // from the line's MediumImageURL. new Uri throws for a null string or one that
                    // is not an absolute URI.
                    if (IxtaLialication.Current.AppSettings.isStaticImageHostEnabled && Tempbasket[position - 1].ImageNames != null && !Tempbasket[position - 1].IsImageTypeInternal)
                    {
                        imageUrl = new Uri(Helpers.ImageLoadHelper.GetInstance().GetWest10ImageURL(Tempbasket[position - 1]));
                    }
                    else
                    {
                        imageUrl = new Uri(Tempbasket[position - 1].ImageUrls.MediumImageURL);
                    }
                    // HttpRequestUrl keeps scheme, host, port, path and query, and drops any user
                    // info and fragment. The escaped result goes to the image loader together with
                    // the two placeholder drawables.
                    string boxImageURL = imageUrl.GetComponents(UriComponents.HttpRequestUrl, UriFormat.UriEscaped);
                    Helpers.ImageLoadHelper.GetInstance().ImageLoad(boxImageURL, Resource.Drawable.ic_altimage_end, Resource.Drawable.ic_altimage_transparent, itemHolder.ProductImage, 2);
                }
            }
            else if (position == Tempbasket.Count + 1)
            {
                ReviewOrderHeaderTotalViewHolder headerHolder = holder as ReviewOrderHeaderTotalViewHolder;
                if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.WeSell)
                {
                    // The totals row is filled only for WeSell orders. For LanraNia and Drop-n-go it
                    // is collapsed at creation and hidden here.
                    headerHolder.TotalValue.Text = Common.GetStringResource(context, Resource.String.content_total) + " " + basket.SellCost.AsString();
                    headerHolder.DeliveryValue.Text = Common.GetStringResource(context, Resource.String.content_delivery) + " " + basket.DeliveryCharge.AsString();
                    headerHolder.GrandTotalValue.Text = Common.GetStringResource(context, Resource.String.content_grandtotal) + " " + basket.TotalSellCost.AsString();
                }
                else
                {
                    headerHolder.ItemView.Visibility = ViewStates.Gone;
                }
            }
            else if (position == Tempbasket.Count + 2)
            {
                ReviewOrderPaymentViewHolder paymentHolder = holder as ReviewOrderPaymentViewHolder;
                // Payment summary: LanraNia and Drop-n-go show the item count, the total and the
                // amount after any donation. WeSell shows the parts of its chosen payment method.
                if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.LanraNia
                    || IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.Dropngo)
                {
                    paymentHolder.llLanraNiaLayout.Visibility = ViewStates.Visible;
                    // The count sums Quantity across basket.BasketItems rather than counting
                    // lines, and a sum of 0 or 1 uses the singular string. Lines with quantities 2
                    // and 1 give 3 and the plural string.
                    paymentHolder.lanraNiaTotal.Text = "Total (" + basket.BasketItems.Sum(item => item.Quantity) +
                        ((basket.BasketItems.Sum(item => item.Quantity) <= 1) ? Common.GetStringResource(context, Resource.String.item) :
                        Common.GetStringResource(context, Resource.String.items));
                    decimal finalPayment = 0.0M;
                    decimal amountToDonate = 0.0M;

                    // Every case sums price times quantity over the global CheckoutData.Basket,
                    // skipping null lines and lines whose CashPrice is 0; only Vouchers uses
                    // ExchangePrice. Take line A with CashPrice 10, ExchangePrice 12 and quantity
                    // 2, and line B with CashPrice 0. A voucher payment gives 24, and any other
                    // payment gives 20.
                    switch (IxtaLialication.Current.CheckoutData.PaymentId)
                    {
                        case (int)PaymentOption.Vouchers:
                            paymentHolder.lanraNiaFinal.Text = "Voucher Value";
                            finalPayment = IxtaLialication.Current.CheckoutData.Basket.BasketItems
                                .Sum(objItem => (objItem == null || objItem.CashPrice == 0) ? 0 : ((objItem.ExchangePrice) * objItem.Quantity));
                            break;
                        case (int)PaymentOption.CASH:
                            finalPayment = IxtaLialication.Current.CheckoutData.Basket.BasketItems
                                .Sum(objItem => (objItem == null || objItem.CashPrice == 0) ? 0 : ((objItem.CashPrice) * objItem.Quantity));
                            break;
                        case (int)PaymentOption.Bank:
                            finalPayment = IxtaLialication.Current.CheckoutData.Basket.BasketItems
                                .Sum(objItem => (objItem == null || objItem.CashPrice == 0) ? 0 : ((objItem.CashPrice) * objItem.Quantity));
                            break;
                        case (int)PaymentOption.BITCOIN:
                            finalPayment = IxtaLialication.Current.CheckoutData.Basket.BasketItems
                                .Sum(objItem => (objItem == null || objItem.CashPrice == 0) ? 0 : ((objItem.CashPrice) * objItem.Quantity));
                            break;
                        case (int)PaymentOption.PAYPAL:
                            finalPayment = IxtaLialication.Current.CheckoutData.Basket.BasketItems
                                .Sum(objItem => (objItem == null || objItem.CashPrice == 0) ? 0 : ((objItem.CashPrice) * objItem.Quantity));
                            break;
                        default:
                            finalPayment = IxtaLialication.Current.CheckoutData.Basket.BasketItems
                                .Sum(objItem => (objItem == null || objItem.CashPrice == 0) ? 0 : ((objItem.CashPrice) * objItem.Quantity));
                            break;
                    }

                    // LanraNiaData must be non-null here. With donation on, the donated amount is
                    // shown and subtracted, so a payment of 20 with DonateAmount 5 gives
                    // amountToDonate 15. With donation off, amountToDonate equals the full
                    // payment.
                    if (IxtaLialication.Current.CheckoutData.LanraNiaData.Donate)
                    {
                        paymentHolder.llDonation.Visibility = ViewStates.Visible;
                        paymentHolder.lanraNiaDonation.Text = IxtaLialication.Current.CheckoutData.LanraNiaData.DonateAmount.AsString();
                        amountToDonate = finalPayment - IxtaLialication.Current.CheckoutData.LanraNiaData.DonateAmount;
                    }
                    else
                    {
                        amountToDonate = finalPayment;
                    }
                    // For Bitcoin, the final figure also shows the BTC equivalent, ExchangeRate
                    // times amountToDonate. A rate of 0.00002 with an amount of 15 gives 0.0003
                    // BTC. BitcoinInfo must be non-null on this path.
                    if (IxtaLialication.Current.CheckoutData.PaymentId == (int)PaymentOption.BITCOIN)
                    {
                        paymentHolder.lanraNiaTotalValue.Text = finalPayment.AsString();
                        paymentHolder.lanraNiaFinal.Text = amountToDonate.AsString() + "(" + (IxtaLialication.Current.CheckoutData.BitcoinInfo.ExchangeRate * amountToDonate).ToString() + " BTC)";
                    }
                    else
                    {
                        paymentHolder.lanraNiaTotalValue.Text = finalPayment.AsString();
                        paymentHolder.lanraNiaFinal.Text = amountToDonate.AsString();
                    }
                }
                else
                {
                    // WeSell payment options are read as WeSellPaymentOption values. The same
                    // PaymentId is read as PaymentOption in the LanraNia branch above.
                    paymentHolder.llWeSellLayout.Visibility = ViewStates.Visible;

                    // Each WeSell case makes visible only its own sub-layouts. The amounts shown
                    // are the global basket's TotalSellCost, the voucher values summed from
                    // WeSellData.Vouchers, or the difference between the two.
                    switch (IxtaLialication.Current.CheckoutData.PaymentId)
                    {
                        case (int)WeSellPaymentOption.PAYPAL:
                            paymentHolder.llPaypal.Visibility = ViewStates.Visible;
                            paymentHolder.weSellPayPal.Text = IxtaLialication.Current.CheckoutData.Basket.TotalSellCost.AsString();
                            break;
                        case (int)WeSellPaymentOption.BITCOIN:
                            paymentHolder.llBitcoin.Visibility = ViewStates.Visible;
                            paymentHolder.weSellBitcoin.Text = IxtaLialication.Current.CheckoutData.WeSellData.BitcoinValue.ToString() + " BTC";
                            break;
                        case (int)WeSellPaymentOption.Vouchers:
                            paymentHolder.llVoucher.Visibility = ViewStates.Visible;
                            paymentHolder.weSellVoucher.Text = IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.Sum(arg => arg.VoucherValue).AsString();
                            // When the vouchers are worth more than the total, the surplus is
                            // shown as owed: a total of 40 with vouchers worth 50 gives 10.
                            if (IxtaLialication.Current.CheckoutData.Basket.TotalSellCost - IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.Sum(arg => arg.VoucherValue) < 0)
                            {
                                paymentHolder.llOverduePayment.Visibility = ViewStates.Visible;
                                paymentHolder.weOweValue.Text = (IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.Sum(arg => arg.VoucherValue) - IxtaLialication.Current.CheckoutData.Basket.TotalSellCost).AsString();
                            }
                            break;
                        case (int)WeSellPaymentOption.PARTIAL:
                            paymentHolder.llVoucher.Visibility = ViewStates.Visible;
                            paymentHolder.weSellVoucher.Text = IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.Sum(arg => arg.VoucherValue).AsString();
                            // Partial payment: vouchers cover part of the order, and the rest
                            // (TotalSellCost minus the voucher sum) goes to the partial method. A
                            // total of 40 with vouchers worth 25 leaves 15 on card or PayPal.
                            switch (IxtaLialication.Current.CheckoutData.WeSellData.PartialPaymentMethod.PaymentId)
                            {
                                case (int)PartialPaymentOption.Card:
                                    // The card label follows SubpaymentId. An id with no case here
                                    // leaves txtCard with whatever text it already had.
                                    switch (IxtaLialication.Current.CheckoutData.WeSellData.SubpaymentId)
                                    {
                                        case (int)SubPaymentOption.Worldpay:
                                            paymentHolder.txtCard.Text = "Card";
                                            break;
                                        case (int)SubPaymentOption.ParamIDeal:
                                            paymentHolder.txtCard.Text = "iDeal";
                                            break;
                                        case (int)SubPaymentOption.ParamDotPay:
                                            paymentHolder.txtCard.Text = "Dotpay";
                                            break;
                                    }
                                    paymentHolder.llCard.Visibility = ViewStates.Visible;
                                    paymentHolder.weSellCard.Text = (IxtaLialication.Current.CheckoutData.Basket.TotalSellCost - IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.Sum(arg => arg.VoucherValue)).AsString();
                                    break;
                                case (int)PartialPaymentOption.PayPal:
                                    paymentHolder.llPaypal.Visibility = ViewStates.Visible;
                                    paymentHolder.weSellPayPal.Text = (IxtaLialication.Current.CheckoutData.Basket.TotalSellCost - IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.Sum(arg => arg.VoucherValue)).AsString();
                                    break;
                                case (int)PartialPaymentOption.Invoice:
                                    // Worldpay has an empty case, so it keeps txtCard's existing
                                    // text, as does any id not listed.
                                    switch (IxtaLialication.Current.CheckoutData.WeSellData.SubpaymentId)
                                    {
                                        case (int)SubPaymentOption.PaymentSense:
                                            paymentHolder.txtCard.Text = "iDeal";
                                            break;
                                        case (int)SubPaymentOption.Przelewy24:
                                            paymentHolder.txtCard.Text = "Przelewy24";
                                            break;
                                        case (int)SubPaymentOption.BillDesk:
                                            paymentHolder.txtCard.Text = "BillDesk";
                                            break;
                                        case (int)SubPaymentOption.Worldpay:
                                            break;
                                    }
                                    paymentHolder.llCard.Visibility = ViewStates.Visible;
                                    paymentHolder.weSellCard.Text = (IxtaLialication.Current.CheckoutData.Basket.TotalSellCost - IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.Sum(arg => arg.VoucherValue)).AsString();
                                    break;
                            }
                            break;
                        // Invoice and ExternalInvoice show the full TotalSellCost in the card
                        // layout, with a label chosen from SubpaymentId in the same way as the
                        // partial-payment cases.
                        case (int)WeSellPaymentOption.Invoice:
                            switch (IxtaLialication.Current.CheckoutData.WeSellData.SubpaymentId)
                            {
                                case (int)SubPaymentOption.Worldpay:
                                    paymentHolder.txtCard.Text = "Card";
                                    break;
                                case (int)SubPaymentOption.ParamIDeal:
                                    paymentHolder.txtCard.Text = "iDeal";
                                    break;
                                case (int)SubPaymentOption.ParamDotPay:
                                    paymentHolder.txtCard.Text = "DotPay";
                                    break;
                            }
                            paymentHolder.llCard.Visibility = ViewStates.Visible;
                            paymentHolder.weSellCard.Text = IxtaLialication.Current.CheckoutData.Basket.TotalSellCost.AsString();
                            break;
                        case (int)WeSellPaymentOption.ExternalInvoice:
                            switch (IxtaLialication.Current.CheckoutData.WeSellData.SubpaymentId)
                            {
                                case (int)SubPaymentOption.PaymentSense:
                                    paymentHolder.txtCard.Text = "iDeal";
                                    break;
                                case (int)SubPaymentOption.Przelewy24:
                                    paymentHolder.txtCard.Text = "Przelewy24";
                                    break;
                                case (int)SubPaymentOption.BillDesk:
                                    paymentHolder.txtCard.Text = "BillDesk";
                                    break;
                                case (int)SubPaymentOption.Worldpay:
                                    break;
                            }
                            paymentHolder.llCard.Visibility = ViewStates.Visible;
                            paymentHolder.weSellCard.Text = IxtaLialication.Current.CheckoutData.Basket.TotalSellCost.AsString();
                            break;
                    }
                }
            }
            else if (position == Tempbasket.Count + 3)
            {
                ReviewOrderPaypalNoteViewHolder notesHolder = holder as ReviewOrderPaypalNoteViewHolder;
                // In the bind step the PayPal note is shown only for LanraNia. Creation has already
                // collapsed it unless the order is not WeSell and PayPal is chosen.
                if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.LanraNia)
                {
                    notesHolder.lanraniaPayPalNote.Visibility = ViewStates.Visible;
                    notesHolder.ItemView.Visibility = ViewStates.Visible;
                }
                else
                {
                    notesHolder.lanraniaPayPalNote.Visibility = ViewStates.Gone;
                    notesHolder.ItemView.Visibility = ViewStates.Gone;
                }
            }
            else if (position == Tempbasket.Count + 4)
            {
                ReviewOrderBitcoinViewHolder bitCoinHolder = holder as ReviewOrderBitcoinViewHolder;
                // Without BitcoinInfo the whole row is hidden. With BitcoinInfo but an empty
                // address, only the address text is hidden.
                if (IxtaLialication.Current.CheckoutData.BitcoinInfo != null)
                {
                    if (!string.IsNullOrEmpty(IxtaLialication.Current.CheckoutData.BitcoinInfo.BitcoinAddress))
                    {
                        bitCoinHolder.BitcoinAddressName.SetText((IxtaLialication.Current.CheckoutData.BitcoinInfo.BitcoinAddress),
                        TextView.BufferType.Normal);
                    }
                    else
                    {
                        bitCoinHolder.BitcoinAddressName.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    bitCoinHolder.ItemView.Visibility = ViewStates.Gone;
                }
            }
            else if (position == Tempbasket.Count + 5)
            {
                ReviewOrderBankDetailsViewHolder bankHolder = holder as ReviewOrderBankDetailsViewHolder;
                // Bank details need both LanraNiaData and its BankDetails, or the row is hidden.
                // Each field is hidden when empty, and its label comes from a string resource or a
                // fixed English prefix.
                if (IxtaLialication.Current.CheckoutData.LanraNiaData != null && IxtaLialication.Current.CheckoutData.LanraNiaData.BankDetails != null)
                {
                    if (!string.IsNullOrEmpty(IxtaLialication.Current.CheckoutData.LanraNiaData.BankDetails.AccountName))
                    {
                        bankHolder.BankAccountHolderName.SetText((Common.GetStringResource(context, Resource.String.content_accountname) + IxtaLialication.Current.CheckoutData.LanraNiaData.BankDetails.AccountName),
                        TextView.BufferType.Normal);
                    }
                    else
                    {
                        bankHolder.BankAccountHolderName.Visibility = ViewStates.Gone;
                    }
                    // Country rules: "IE" and "ES" never show a sort code and label the account
                    // number as an IBAN. "IE" also never shows a roll number, while "ES" still
                    // shows one when it is set.
                    if (!string.IsNullOrEmpty(IxtaLialication.Current.CheckoutData.LanraNiaData.BankDetails.SortCode) && IxtaLialication.Current.CountryCode != "IE" && IxtaLialication.Current.CountryCode != "ES")
                    {
                        bankHolder.BankAccountSortCode.SetText((Common.GetStringResource(context, Resource.String.content_sortcode) + IxtaLialication.Current.CheckoutData.LanraNiaData.BankDetails.SortCode),
                            TextView.BufferType.Normal);
                    }
                    else
                    {
                        bankHolder.BankAccountSortCode.Visibility = ViewStates.Gone;
                    }
                    if (!string.IsNullOrEmpty(IxtaLialication.Current.CheckoutData.LanraNiaData.BankDetails.AccountNumber))
                    {
                        bankHolder.BankAccountAccountNumber.SetText(
                        (IxtaLialication.Current.CountryCode == "IE" || IxtaLialication.Current.CountryCode == "ES" ? "IBAN Number: " : "Account Number: ") + IxtaLialication.Current.CheckoutData.LanraNiaData.BankDetails.AccountNumber, TextView.BufferType.Normal);
                    }
                    else
                    {
                        bankHolder.BankAccountAccountNumber.Visibility = ViewStates.Gone;
                    }
                    if (!string.IsNullOrEmpty(IxtaLialication.Current.CheckoutData.LanraNiaData.BankDetails.RollNumber) && IxtaLialication.Current.CountryCode != "IE")
                    {
                        bankHolder.BankAccountRollNumber.SetText(("Roll Number: " + IxtaLialication.Current.CheckoutData.LanraNiaData.BankDetails.RollNumber),
                        TextView.BufferType.Normal);
                    }
                    else
                    {
                        bankHolder.BankAccountRollNumber.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    bankHolder.ItemView.Visibility = ViewStates.Gone;
                }
            }
            else if (position == Tempbasket.Count + 6)
            {
                ReviewOrderPaypalViewHolder paypalHolder = holder as ReviewOrderPaypalViewHolder;
                // PayPal details from WeSellData take priority. The LanraNia wallet address is used
                // only when there are none, and only if its setting is enabled.
                if ((IxtaLialication.Current.CheckoutData.WeSellData != null) && (IxtaLialication.Current.CheckoutData.WeSellData.PaypalInfo != null))
                {
                    if (!string.IsNullOrEmpty(IxtaLialication.Current.CheckoutData.WeSellData.PaypalInfo.PaypalEmailAddress))
                    {
                        paypalHolder.PaypalAddressName.SetText(("Paypal Address: " + IxtaLialication.Current.CheckoutData.WeSellData.PaypalInfo.PaypalEmailAddress), TextView.BufferType.Normal);
                    }
                    else
                    {
                        paypalHolder.PaypalAddressName.Visibility = ViewStates.Gone;
                    }
                }
                else if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.LanraNia &&
                    IxtaLialication.Current.AppSettings.isPaypalWalletAddressEnabled && 
                    (IxtaLialication.Current.CheckoutData.LanraNiaData.PaypalInfo != null))
                {
                    // This path makes the row visible, but a row zero-sized at creation (for a
                    // non-PayPal payment) stays zero-sized. LanraNiaData must be non-null to reach
                    // this line.
                    paypalHolder.ItemView.Visibility = ViewStates.Visible;
                    paypalHolder.PaypalAddressName.SetText(IxtaLialication.Current.CheckoutData.LanraNiaData.PaypalInfo.PaypalEmailAddress ?? "", TextView.BufferType.Normal);
                    paypalHolder.payPalAddressView.Visibility = ViewStates.Visible;
                }
                else
                {
                    paypalHolder.ItemView.Visibility = ViewStates.Gone;
                    paypalHolder.PaypalAddressName.Visibility = ViewStates.Gone;
                    paypalHolder.PaypalTitleName.Visibility = ViewStates.Gone;
                }
            }
            else if (position == Tempbasket.Count + 7)
            {
                ReviewOrderAddressViewHolder addressHolder = holder as ReviewOrderAddressViewHolder;

                // Because && binds tighter than ||, this means WeSell and either PayPal with the
                // REST-address setting on, or a partial payment with that setting on whose
                // remainder goes to PayPal. In that case no delivery address is listed:
                // AddressCountry carries a coloured notice built from two string resources, and
                // the other address lines are hidden.
                if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.WeSell
                    && (IxtaLialication.Current.CheckoutData.PaymentId == (int)WeSellPaymentOption.PAYPAL
                    && IxtaLialication.Current.AppSettings.IsPaypalRestAddressEnabled
                    ||
                    (IxtaLialication.Current.CheckoutData.PaymentId == (int)WeSellPaymentOption.PARTIAL
                    && IxtaLialication.Current.AppSettings.IsPaypalRestAddressEnabled
                    && (IxtaLialication.Current.CheckoutData.WeSellData.PartialPaymentMethod.PaymentId == (int)PartialPaymentOption.PayPal)
                    )))
                {
                    string PayPalHtmlMessage = "<font color='#f3a633'> " + Common.GetStringResource(context, Resource.String.content_TechnicalIssue) + " <i>" + Common.GetStringResource(context, Resource.String.content_deliveryaddressnotrequired) + "</i></font>";
                    addressHolder.AddressCountry.SetText(Html.FromHtml(PayPalHtmlMessage), TextView.BufferType.Normal);
                    addressHolder.AddressCountry.Visibility = ViewStates.Visible;
                    addressHolder.AddressName.Visibility = ViewStates.Gone;
                    addressHolder.AddressStree1.Visibility = ViewStates.Gone;
                    addressHolder.AddressStree2.Visibility = ViewStates.Gone;
                    addressHolder.AddressTown.Visibility = ViewStates.Gone;
                    addressHolder.AddressCounty.Visibility = ViewStates.Gone;
                    addressHolder.AddressPostCode.Visibility = ViewStates.Gone;
                }
                else
                {
                    // Each address line is hidden when empty, and a null Address hides the whole
                    // row. The ID block below is still evaluated either way.
                    if (IxtaLialication.Current.CheckoutData.Address != null)
                    {
                        if (!string.IsNullOrEmpty(IxtaLialication.Current.CheckoutData.Address.Name))
                        {
                            addressHolder.AddressName.SetText(IxtaLialication.Current.CheckoutData.Address.Name, TextView.BufferType.Normal);
                        }
                        else
                        {
                            addressHolder.AddressName.Visibility = ViewStates.Gone;
                        }
                        if (!string.IsNullOrEmpty(IxtaLialication.Current.CheckoutData.Address.AddressLine1))
                        {
                            addressHolder.AddressStree1.SetText(IxtaLialication.Current.CheckoutData.Address.AddressLine1, TextView.BufferType.Normal);
                        }
                        else
                        {
                            addressHolder.AddressStree1.Visibility = ViewStates.Gone;
                        }
                        if (!string.IsNullOrEmpty(IxtaLialication.Current.CheckoutData.Address.AddressLine2))
                        {
                            addressHolder.AddressStree2.SetText(IxtaLialication.Current.CheckoutData.Address.AddressLine2, TextView.BufferType.Normal);
                        }
                        else
                        {
                            addressHolder.AddressStree2.Visibility = ViewStates.Gone;
                        }
                        if (!string.IsNullOrEmpty(IxtaLialication.Current.CheckoutData.Address.Town))
                        {
                            addressHolder.AddressTown.SetText(IxtaLialication.Current.CheckoutData.Address.Town, TextView.BufferType.Normal);
                        }
                        else
                        {
                            addressHolder.AddressTown.Visibility = ViewStates.Gone;
                        }
                        if (!string.IsNullOrEmpty(IxtaLialication.Current.CheckoutData.Address.County))
                        {
                            addressHolder.AddressCounty.SetText(IxtaLialication.Current.CheckoutData.Address.County, TextView.BufferType.Normal);
                        }
                        else
                        {
                            addressHolder.AddressCounty.Visibility = ViewStates.Gone;
                        }
                        if (!string.IsNullOrEmpty(IxtaLialication.Current.CheckoutData.Address.Postcode))
                        {
                            addressHolder.AddressPostCode.SetText(IxtaLialication.Current.CheckoutData.Address.Postcode, TextView.BufferType.Normal);
                        }
                        else
                        {
                            addressHolder.AddressPostCode.Visibility = ViewStates.Gone;
                        }
                        // Address.Country only decides whether the line appears. The text shown is
                        // the app's CountryCode upper-cased, so "gb" shows as "GB".
                        if (!string.IsNullOrEmpty(IxtaLialication.Current.CheckoutData.Address.Country))
                        {
                            addressHolder.AddressCountry.SetText(IxtaLialication.Current.CountryCode.ToUpper(), TextView.BufferType.Normal);
                        }
                        else
                        {
                            addressHolder.AddressCountry.Visibility = ViewStates.Gone;
                        }
                    }
                    else
                    {
                        addressHolder.ItemView.Visibility = ViewStates.Gone;
                    }

                    // ID details and the ID notice are shown only for LanraNia orders that carry
                    // identity data.
                    if ((IxtaLialication.Current.CheckoutData.IdentityData != null && IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.LanraNia))
                    {
                        addressHolder.llIdcontainer.Visibility = ViewStates.Visible;
                        addressHolder.llTermsnconditioncontainer.Visibility = ViewStates.Visible;

                        // The relative style.css link resolves because the HTML is loaded with the
                        // app's asset folder as its base URL.
                        string IDHtml = "<link rel=\"stylesheet\" type=\"text/css\" href=\"style.css\" />" + Common.GetStringResource(context, Resource.String.content_IDNotice);
                        addressHolder.wvTermsncondition.LoadDataWithBaseURL("file:///android_asset/", IDHtml, "text/html", "utf-8", null);
                        // The client is built from the stored context cast to Activity, so the
                        // adapter must live inside an Activity's views, or this cast throws.
                        addressHolder.wvTermsncondition.SetWebViewClient(new CustomWebViewClient((Android.App.Activity)(context)));
                        // Each ID field appears only when it is non-null. Issuer and ID number are
                        // suffixed with "*".
                        if (IxtaLialication.Current.CheckoutData.IdentityData.IdType != null)
                        {
                            addressHolder.IDTypeTxtView.Visibility = ViewStates.Visible;
                            addressHolder.IDTypeTxtView.SetText(Common.GetStringResource(context, Resource.String.content_ID) + " : " + IxtaLialication.Current.CheckoutData.IdentityData.IdType, TextView.BufferType.Normal);
                        }
                        else
                        {
                            addressHolder.IDTypeTxtView.Visibility = ViewStates.Gone;
                        }
                        if (IxtaLialication.Current.CheckoutData.IdentityData.IdMod != null)
                        {
                            addressHolder.IDGroupTextView.Visibility = ViewStates.Visible;
                            addressHolder.IDGroupTextView.SetText(Common.GetStringResource(context, Resource.String.content_Model) + " : " + IxtaLialication.Current.CheckoutData.IdentityData.IdMod, TextView.BufferType.Normal);
                        }
                        else
                        {
                            addressHolder.IDGroupTextView.Visibility = ViewStates.Gone;
                        }
                        if (IxtaLialication.Current.CheckoutData.IdentityData.IdIssuedBy != null)
                        {
                            addressHolder.IDIssuedByTxtView.Visibility = ViewStates.Visible;
                            addressHolder.IDIssuedByTxtView.SetText(Common.GetStringResource(context, Resource.String.content_issuedby) + " : " + IxtaLialication.Current.CheckoutData.IdentityData.IdIssuedBy + "*", TextView.BufferType.Normal);
                        }
                        else
                        {
                            addressHolder.IDIssuedByTxtView.Visibility = ViewStates.Gone;
                        }
                        if (IxtaLialication.Current.CheckoutData.IdentityData.IdData != null)
                        {
                            addressHolder.IDNumberTxtView.Visibility = ViewStates.Visible;
                            addressHolder.IDNumberTxtView.SetText(Common.GetStringResource(context, Resource.String.content_id_number) + " : " + IxtaLialication.Current.CheckoutData.IdentityData.IdData + "*", TextView.BufferType.Normal);
                        }
                        else
                        {
                            addressHolder.IDNumberTxtView.Visibility = ViewStates.Gone;
                        }
                    }
                    else
                    {
                        addressHolder.llIdcontainer.Visibility = ViewStates.Gone;
                        addressHolder.llTermsnconditioncontainer.Visibility = ViewStates.Gone;
                    }
                }
            }
            else if (position == Tempbasket.Count + 8)
            {
                ReviewOrderDropNGoOptionHolder priceVarianceConsent = holder as ReviewOrderDropNGoOptionHolder;

                // The handler is attached only for Drop-n-go orders that have LanraNiaData. On
                // each change it copies the checkbox state into CheckoutData.PriceVarianceConsent;
                // other orders leave that flag untouched.
                if (IxtaLialication.Current.CheckoutData.LanraNiaData != null
                    && IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.Dropngo)
                {
                    priceVarianceConsent.IagreePriceConcentCheckbox.CheckedChange += (sender, args) =>
                    {
                        if (!args.IsChecked)
                        {
                            IxtaLialication.Current.CheckoutData.PriceVarianceConsent = false;
                        }
                        else
                        {
                            IxtaLialication.Current.CheckoutData.PriceVarianceConsent = true;
                        }
                    };
                }
            }
           else if (position == Tempbasket.Count +9)
            {//ClicknCollect
                ClicknCollectStoreDetailViewHolder clicknholder = holder as ClicknCollectStoreDetailViewHolder;
                // Store details are filled only for WeSell orders with click and collect on and a
                // chosen store. Each field is made visible only when it is non-blank, and this
                // branch never hides a field.
                if (IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails != null
                    && IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.WeSell
                    && IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store != null 
                    && IxtaLialication.Current.AppSettings.IsClickandCollectEnabled
                    )
                {
                    StoreDetail storesData = IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store;

                    if (!string.IsNullOrWhiteSpace(storesData.AddressLine1))
                    {
                        clicknholder.txtAddress1.Visibility = ViewStates.Visible;
                        clicknholder.txtAddress1.SetText((storesData.AddressLine1 ?? ""), TextView.BufferType.Normal);
                    }
                    if (!string.IsNullOrWhiteSpace(storesData.AddressLine2))
                    {
                        clicknholder.txtAddress2.Visibility = ViewStates.Visible;
                        clicknholder.txtAddress2.SetText((storesData.AddressLine2 ?? ""), TextView.BufferType.Normal);
                    }
                    if (!string.IsNullOrWhiteSpace(storesData.City))
                    {
                        clicknholder.txtCity.Visibility = ViewStates.Visible;
                        clicknholder.txtCity.SetText((storesData.City ?? ""), TextView.BufferType.Normal);
                    }
                    if (!string.IsNullOrWhiteSpace(storesData.Country))
                    {
                        clicknholder.txtCountry.Visibility = ViewStates.Visible;
                        clicknholder.txtCountry.SetText((storesData.Country ?? ""), TextView.BufferType.Normal);
                    }

                    if (!string.IsNullOrWhiteSpace(storesData.Postcode))
                    {
                        clicknholder.txtPostCode.Visibility = ViewStates.Visible;
                        clicknholder.txtPostCode.SetText((storesData.Postcode ?? ""), TextView.BufferType.Normal);
                    }

                    // The opening-hours text is built by GetTiming from today's times and the next
                    // day's opening time.
                    if (storesData.Timings != null)
                    {
                        clicknholder.txtStoreTiming.Visibility = ViewStates.Visible;
                        GetTiming(storesData.Timings, clicknholder.txtStoreTiming);
                    }
                }
            }
        }

        /// <summary>
        /// Equals the number of lines plus the header and nine fixed rows. The +10 must match the
        /// last offset (Count + 9) in GetItemViewType and OnBindViewHolder, and an empty basket
        /// still yields 10 rows.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                return Tempbasket.Count + 10;  //Header,Total,Payment,PayPalNotes, Bitcoin, Bank,Paypal,Address, Pricevariance,ClicknCollect
            }
        }

        /// <summary>
        /// Uses the device's current day to pick today's open and close times and the next day's
        /// open time from timings, with Saturday wrapping to Sunday. These go to
        /// GetClicknCollectCompareTime, which writes the text into txtStoreTiming. This method's
        /// own return value is always the empty string; the message returned by the compare call is
        /// not used.
        /// </summary>
        public string GetTiming(Timings timings, TextView txtStoreTiming)
        {
            switch (DateTime.Today.DayOfWeek)
            {
                case DayOfWeek.Sunday:
                    GetClicknCollectCompareTime(timings.Open.Sunday, timings.Close.Sunday, timings.Open.Monday, txtStoreTiming);
                    break;
                case DayOfWeek.Monday:
                    GetClicknCollectCompareTime(timings.Open.Monday, timings.Close.Monday, timings.Open.Tuesday, txtStoreTiming);
                    break;
                case DayOfWeek.Tuesday:
                    GetClicknCollectCompareTime(timings.Open.Tuesday, timings.Close.Tuesday, timings.Open.Wednesday, txtStoreTiming);
                    break;
                case DayOfWeek.Wednesday:
                    GetClicknCollectCompareTime(timings.Open.Wednesday, timings.Close.Wednesday, timings.Open.Thursday, txtStoreTiming);
                    break;
                case DayOfWeek.Thursday:
                    GetClicknCollectCompareTime(timings.Open.Thursday, timings.Close.Thursday, timings.Open.Friday, txtStoreTiming);
                    break;
                case DayOfWeek.Friday:
                    GetClicknCollectCompareTime(timings.Open.Friday, timings.Close.Friday, timings.Open.Saturday, txtStoreTiming);
                    break;
                case DayOfWeek.Saturday:
                    GetClicknCollectCompareTime(timings.Open.Saturday, timings.Close.Saturday, timings.Open.Sunday, txtStoreTiming);
                    break;
            }
            return "";
        }
        /// <summary>
        /// Chooses an opening-hours message by comparing today's open and close times with the
        /// current time of day. It writes the message as coloured text into showTimingText and
        /// returns it. TimeSpan.Compare yields -1, 0 or 1. Any exception thrown while parsing or
        /// building the message is caught, an empty string is returned, and the TextView keeps its
        /// previous text.
        /// </summary>
        public string GetClicknCollectCompareTime(string getTodaysOpenTime, string getTodaysCloseTime, string getTomorrowOpenTime, TextView showTimingText)
        {
            try
            {
                string fullString = "";
                // Times are read as TimeSpan values, so "17:30" means 17 hours 30 minutes, and are
                // compared with the current time of day. A string that does not parse throws into
                // the catch.
                int firstResult = TimeSpan.Compare(TimeSpan.Parse(getTodaysOpenTime), DateTime.Now.TimeOfDay);
                int secondResult = TimeSpan.Compare(TimeSpan.Parse(getTodaysCloseTime), DateTime.Now.TimeOfDay);
                string changedTime;
                SpannableString ss1;
                // Open now: the store opened earlier and closes later. At 14:30 with open "09:00"
                // and close "17:30", first is -1 and second is 1, so the text is the open-until
                // string, then "05:30 PM", then the dayTime string.
                if (firstResult == -1 && secondResult == 1)
                {
                    // ParseExact with a null provider uses the current culture, while the output
                    // is always US-style 12-hour time, so "17:30" becomes "05:30 PM".
                    changedTime = DateTime.ParseExact(getTodaysCloseTime, "HH:mm", null).ToString("hh:mm tt", CultureInfo.GetCultureInfo("en-US"));
                    var message1 = Common.GetStringResource(context, Resource.String.open_untill);
                    var message2 = Common.GetStringResource(context, Resource.String.dayTime);
                    fullString = message1 + " " + changedTime + " " + message2;
                    // startPos counts message1, the space and the time, so it points at the space
                    // before message2. If message1 has 10 characters and the time is "05:30 PM"
                    // (8), startPos is 19, and the span colours " " plus message2.
                    int startPos = message1.Length + changedTime.Length + 1;
                    ss1 = new SpannableString(fullString);
                    ss1.SetSpan(new ForegroundColorSpan(Color.ParseColor("#3bb300")), startPos, fullString.Length, SpanTypes.InclusiveExclusive);
                    showTimingText.SetText(ss1, TextView.BufferType.Normal);
                }
                else if (firstResult == -1 && secondResult == -1)
                {
                    // Already closed today: both times are earlier than now, for example at 20:00
                    // with close "17:30". The message gives tomorrow's opening time, in the second
                    // colour.
                    changedTime = DateTime.ParseExact(getTomorrowOpenTime, "HH:mm", null).ToString("hh:mm tt", CultureInfo.GetCultureInfo("en-US"));
                    var message1 = Common.GetStringResource(context, Resource.String.Open_from);
                    var message2 = Common.GetStringResource(context, Resource.String.dayTimeTomorrow);
                    fullString = message1 + " " + changedTime + " " + message2;

                    int startPos = message1.Length + changedTime.Length + 1;
                    ss1 = new SpannableString(fullString);
                    ss1.SetSpan(new ForegroundColorSpan(Color.ParseColor("#ff7b00")), startPos, fullString.Length, SpanTypes.InclusiveExclusive);
                    showTimingText.SetText(ss1, TextView.BufferType.Normal);
                }
                else if (firstResult == 1 && secondResult == 1)
                {
                    // Not open yet today: both times are later than now, for example at 07:00 with
                    // open "09:00". The message gives today's opening time in the open colour.
                    changedTime = DateTime.ParseExact(getTodaysOpenTime, "HH:mm", null).ToString("hh:mm tt", CultureInfo.GetCultureInfo("en-US"));
                    var message1 = Common.GetStringResource(context, Resource.String.Open_from);
                    var message2 = Common.GetStringResource(context, Resource.String.dayTime);
                    fullString = message1 + " " + changedTime + " " + message2;
                    int startPos = message1.Length + changedTime.Length + 1;
                    ss1 = new SpannableString(fullString);
                    ss1.SetSpan(new ForegroundColorSpan(Color.ParseColor("#3bb300")), startPos, fullString.Length, SpanTypes.InclusiveExclusive);
                    showTimingText.SetText(ss1, TextView.BufferType.Normal);

                }
                else
                {
                    // Every remaining combination lands here and shows tomorrow's opening time.
                    // That covers a compare result of 0, when the current time exactly equals an
                    // open or close time, and an opening time later than now with a closing time
                    // already passed.
                    changedTime = DateTime.ParseExact(getTomorrowOpenTime, "HH:mm", null).ToString("hh:mm tt", CultureInfo.GetCultureInfo("en-US"));
                    var message1 = Common.GetStringResource(context, Resource.String.Open_from);
                    var message2 = Common.GetStringResource(context, Resource.String.dayTimeTomorrow);
                    fullString = message1 + " " + changedTime + " " + message2;

                    int startPos = message1.Length + changedTime.Length + 1;
                    ss1 = new SpannableString(fullString);
                    ss1.SetSpan(new ForegroundColorSpan(Color.ParseColor("#ff7b00")), startPos, fullString.Length, SpanTypes.InclusiveExclusive);
                    showTimingText.SetText(ss1, TextView.BufferType.Normal);

                }
                return fullString;
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
