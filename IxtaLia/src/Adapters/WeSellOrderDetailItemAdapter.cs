/*
 * Fills a RecyclerView for one order's detail screen from a list of BoxDetailWrapper rows.
 * Sentinel BoxId values mark the order header ("HEADER"), a delivery section header ("-1") and a
 * collect-in-store section header ("-2"); every other row is a box item, and one extra footer row
 * follows the list. GetItemViewType maps each position to a view type, OnCreateViewHolder inflates
 * the matching layout, and OnBindViewHolder fills it from the row and from the shared
 * OrderDetailsData. FeedData appends rows and replaces the order details and order type, which the
 * section headers, item rows and footer read on every bind. The footer shows store hours through
 * GetTiming, which picks today's and tomorrow's hours and passes them to
 * GetClicknCollectCompareTime to build a coloured open-or-closed line.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using IxtaLia.Activities.OrderTracking;
using IxtaLia.Helpers;
using RalriLin.Entities;
using RalriLin.EntitiesV1.OrderTracking;
using RalriLin.EntitiesV1.Stores;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace IxtaLia.Adapters
{
    /// <summary>
    /// Positions run from 0 to items.Count, and the last position is always the footer. Row content
    /// comes from the caller's list, while order-level content comes from OrderDetailsData and
    /// orderTyp.
    /// </summary>
    public class WeSellOrderDetailItemAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Holds the caller's list object itself, not a copy. ClearData and FeedData therefore
        /// change the list the caller passed in, and changes the caller makes show up on the next
        /// bind.
        /// </summary>
        private readonly List<BoxDetailWrapper> items;
        private readonly string countryCode;
        private readonly string currencySymbol;
        private readonly Activity context;
        private ProgressDialog progressDialog;
        private EnumOrderType enumOrderType;
        private bool displayOrderDetail;

        /// <summary>
        /// Order-level data read on every bind: the order date and number for the header row,
        /// tracking details and the collection store for the section headers, the order status for
        /// delivery rows, and addresses, totals and payments for the footer.
        /// </summary>
        private OrderDetailWrapper OrderDetailsData;
        /// <summary>
        /// Order type that gates the Web-only sections. It is assigned only in FeedData, so until
        /// FeedData runs it holds the enum's default value.
        /// </summary>
        private EnumOrderType orderTyp;

        /// <summary>
        /// View type ids returned by GetItemViewType and matched in OnCreateViewHolder; they only
        /// need to be distinct from one another.
        /// </summary>
        private static int TYPE_FOOTER = 1;
        private static int TYPE_ITEM = 2;
        private static int TYPE_HEADER = 3;
        private static int TYPE_DELIVERYTEXT_HEADER = 4;
        private static int TYPE_COLLECTIONTEXT_HEADER = 5;

        private WeSellOrderDetailsActivity orderDetailsActivity;

        /// <summary>
        /// Stores the row list and order details as given and reads the currency symbol and country
        /// code once from the current application object. The order type is not set here; a
        /// FeedData call supplies it.
        /// </summary>
        public WeSellOrderDetailItemAdapter(Activity activityContext,
            List<BoxDetailWrapper> orderDetailItems,
            OrderDetailWrapper weSellOrderDetailsData)
        {
            this.items = orderDetailItems;
            currencySymbol = IxtaLialication.Current.CurrencySymbol;
            this.OrderDetailsData = weSellOrderDetailsData;
            this.context = activityContext;
            this.countryCode = IxtaLialication.Current.CountryCode;
        }

        /// <summary>
        /// Position items.Count is the footer, sentinel BoxIds pick the three header types, and
        /// anything else is an item. For example, with rows whose BoxIds are "HEADER", "-1" and
        /// "A7", positions 0, 1 and 2 give 3, 4 and 2, and position 3 gives the footer type 1. The
        /// footer check must come first because items[position] would be out of range there.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (position == items.Count)
            {
                return TYPE_FOOTER;
            }

            if (items[position].BoxId == "HEADER")
            {
                return TYPE_HEADER;
            }

            if (items[position].BoxId == "-1")
            {
                return TYPE_DELIVERYTEXT_HEADER;
            }

            if (items[position].BoxId == "-2")
            {
                return TYPE_COLLECTIONTEXT_HEADER;
            }

            return TYPE_ITEM;
        }

        /// <summary>
        /// Inflates with attachToRoot false because the RecyclerView adds the view itself. The
        /// delivery and collection headers share one layout and holder class, and OnBindViewHolder
        /// sets the text and visibility that differ between them. Any type not listed here returns
        /// null.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == TYPE_HEADER)
            {
                return new OrderDetailsHeaderViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.CustomOrderDetailsHeader, parent, false));
            }

            if (viewType == TYPE_ITEM)
            {
                return new OrderDetailsItemViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.CustomOrderDetailsItems, parent, false));
            }

            if (viewType == TYPE_FOOTER)
            {
                return new OrderDetailFooterViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.BasketSummary, parent, false));
            }

            if (viewType == TYPE_DELIVERYTEXT_HEADER || viewType == TYPE_COLLECTIONTEXT_HEADER)
            {
                return new OrderDetailMethodHeaderViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.CustomMehthodHeaders, parent, false));
            }
            return null;
        }

        private void InitializeProgressDialog()
        {
            progressDialog = new ProgressDialog(context);
            progressDialog.Indeterminate = true;
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressDialog.SetMessage(Common.GetStringResource(context, Resource.String.TxtPleaseWait));
            progressDialog.SetCancelable(false);
        }

        /// <summary>
        /// Uses the position as the id, so ids follow positions rather than particular rows when
        /// rows are added or removed.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Empties the shared row list and redraws; ItemCount then becomes 1, so only the footer
        /// position remains.
        /// </summary>
        public void ClearData()
        {
            items.Clear();
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Appends the new rows after the existing ones, then makes the given order details and
        /// order type the ones every later bind reads. NotifyDataSetChanged rebinds all positions,
        /// including the footer, whose totals and payments come from the new order details.
        /// </summary>
        public void FeedData(IEnumerable<BoxDetailWrapper> weSellBsktItems,
            EnumOrderType orderType, OrderDetailWrapper weSellOrderDetailsData)
        {
            foreach (var b in weSellBsktItems)
            {
                items.Add(b);
            }

            foreach (var item in weSellOrderDetailsData.TrackingDetails)
            {
                OrderDetailsData.TrackingDetails.Add(item);
            }
            OrderDetailsData = weSellOrderDetailsData;
            orderTyp = orderType;

            NotifyDataSetChanged();
        }

        /// <summary>
        /// One more than the row count, to leave room for the footer at position items.Count; an
        /// empty list still shows the footer.
        /// </summary>
        public override int ItemCount => items.Count() + 1;

        /// <summary>
        /// Positions below items.Count are rows, dispatched on the same BoxId sentinels as
        /// GetItemViewType so that each holder cast matches the layout that was inflated. Position
        /// items.Count is the footer.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (position != items.Count)
            {
                if (items[position].BoxId == "HEADER")
                {
                    OrderDetailsHeaderViewHolder headerOrderDetailsHolder = holder as OrderDetailsHeaderViewHolder;
                    // Converts the stored order time with ToLocalTime and prints only its date as
                    // day/month/year. The order number follows its label after a single space.
                    var orderDatetime = OrderDetailsData.WebOrderDateTime.ToLocalTime();
                    headerOrderDetailsHolder.OrderDate.Text = Common.GetStringResource(context, Resource.String.WeSellConfirmOrderDetailsItemsDate) + " " + orderDatetime.ToString("dd/MM/yyyy");
                    headerOrderDetailsHolder.OrderId.Text = Common.GetStringResource(context, Resource.String.WeSellConfirmOrderDetailsItemsOrderId) + " " + OrderDetailsData.WebOrderNumber.ToString();
                }
                else if (items[position].BoxId == "-1")
                {
                    // Delivery header content is set only for Web orders; for other order types
                    // nothing in this branch runs.
                    if (orderTyp == EnumOrderType.Web)
                    {
                        OrderDetailMethodHeaderViewHolder deliveryholder = holder as OrderDetailMethodHeaderViewHolder;
                        deliveryholder.View2.Visibility = ViewStates.Gone;

                        string trackingNumbers = string.Empty;
                        var length = OrderDetailsData.TrackingDetails.Count();
                        var trackingNumber = new string[length];
                        // With at least one tracking entry the tracking line is built. With none,
                        // the tracking number, status and expiry views are hidden instead.
                        if (OrderDetailsData.TrackingDetails.Count() != 0)
                        {
                            for (int i = 0; i < OrderDetailsData.TrackingDetails.Count(); i++)
                            {
                                if (!string.IsNullOrEmpty(OrderDetailsData.TrackingDetails[i].TrackingNumber))
                                {
                                    var item = OrderDetailsData.TrackingDetails[i].TrackingNumber + "(" + OrderDetailsData.TrackingDetails[i].DeliveryMethod + ")";
                                    trackingNumber[i] = item;
                                    // Entries are joined as number(method), with " , " after each
                                    // one except the entry at the last index, and entries with an
                                    // empty number are skipped. For example, ("TN1", "Courier")
                                    // and ("TN2", "Post") give "TN1(Courier) , TN2(Post)".
                                    item = i + 1 == OrderDetailsData.TrackingDetails.Count() ? item : item + " , ";
                                    trackingNumbers = trackingNumbers + item;
                                }
                            }
                            // The status in brackets is the order-level OrderStatus, not a
                            // per-parcel status. The expiry line belongs to collection and stays
                            // hidden in the delivery header.
                            deliveryholder.ForDeliveryText.Text = Common.GetStringResource(context, Resource.String.Delivery);
                            deliveryholder.TrackingNumberText.Text = Common.GetStringResource(context, Resource.String.TrackingNumber) + " " + trackingNumbers;
                            deliveryholder.TrackingStatus.Text = "(" + OrderDetailsData.OrderStatus + ")";
                            deliveryholder.ExpiresOnText.Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            deliveryholder.TrackingNumberText.Visibility = ViewStates.Gone;
                            deliveryholder.TrackingStatus.Visibility = ViewStates.Gone;
                            deliveryholder.ExpiresOnText.Visibility = ViewStates.Gone;
                        }
                    }
                }
                else if (items[position].BoxId == "-2")
                {
                    // The collection header is also filled only for Web orders. It shows a
                    // sentence naming the collection store, makes the store name a tappable
                    // coloured span, and shows an expiry date when one is found.
                    if (orderTyp == EnumOrderType.Web)
                    {
                        OrderDetailMethodHeaderViewHolder storeNameholder = holder as OrderDetailMethodHeaderViewHolder;
                        if (OrderDetailsData != null && OrderDetailsData.CollectionStoreInfo != null)
                        {
                            var Text = Common.GetStringResource(context, Resource.String.WeSellCollectInStore) + " " + OrderDetailsData.CollectionStoreInfo.StoreName + " " + Common.GetStringResource(context, Resource.String.WesellCollectStoreOrderDetailsItemsExpire);

                            // The expiry comes from the third entry of BoxDetails; with fewer
                            // entries no expiry is set.
                            var ExpiryTiming = OrderDetailsData.BoxDetails.Count > 2 ? OrderDetailsData.BoxDetails[2].CollectionExpiryTime : default(DateTime);
                            if (ExpiryTiming != default(DateTime))
                            {
                                storeNameholder.ExpiresOnText.Visibility = ViewStates.Visible;
                                storeNameholder.ExpiresOnText.Text = Common.GetStringResource(context, Resource.String.StoreCollectionExpires) + " " + ExpiryTiming.ToString("dd/MM/yyyy");
                            }
                            else
                            {
                                storeNameholder.ExpiresOnText.Visibility = ViewStates.Gone;
                            }
                            // ClickableSpanText receives the store id and name so that a tap can
                            // act on that store. Both spans start where the store name first
                            // occurs in Text.
                            var ClickSpan = new ClickableSpanText(context, OrderDetailsData.CollectionStoreInfo.StoreId, OrderDetailsData.CollectionStoreInfo.StoreName);
                            var spannableString = new SpannableString(Text);
                            spannableString.SetSpan(ClickSpan, Text.IndexOf(OrderDetailsData.CollectionStoreInfo.StoreName), Text.IndexOf(OrderDetailsData.CollectionStoreInfo.StoreName) + OrderDetailsData.CollectionStoreInfo.StoreName.Length + Common.GetStringResource(context, Resource.String.WesellCollectStoreOrderDetailsItemsExpire).Length + 1, SpanTypes.ExclusiveExclusive);
                            spannableString.SetSpan(new ForegroundColorSpan(Color.Rgb(64, 131, 169)), Text.IndexOf(OrderDetailsData.CollectionStoreInfo.StoreName), Text.IndexOf(OrderDetailsData.CollectionStoreInfo.StoreName) + OrderDetailsData.CollectionStoreInfo.StoreName.Length + Common.GetStringResource(context, Resource.String.WesellCollectStoreOrderDetailsItemsExpire).Length + 1, SpanTypes.ExclusiveExclusive);
                            storeNameholder.ForDeliveryText.SetText(spannableString, TextView.BufferType.Normal);
                            // LinkMovementMethod is what lets a TextView pass taps to
                            // ClickableSpan objects; without it the coloured store name would not
                            // respond.
                            storeNameholder.ForDeliveryText.MovementMethod = LinkMovementMethod.Instance;
                        }
                        // Tracking number and status lines belong to delivery and are always
                        // hidden in the collection header.
                        storeNameholder.TrackingNumberText.Visibility = ViewStates.Gone;
                        storeNameholder.TrackingStatus.Visibility = ViewStates.Gone;
                        // At position 1 the collection header comes right after the first row, and
                        // its View2 divider is hidden; at any later position the divider is shown.
                        if (position == 1)
                        {
                            storeNameholder.View2.Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            storeNameholder.View2.Visibility = ViewStates.Visible;
                        }
                    }

                }
                else
                {
                    var borderDetailsHolder = holder as OrderDetailsItemViewHolder;
                    var item = items[position];

                    // Hides the status line when the row has no BoxStatus. For Web orders the line
                    // is made visible again further down with either a status or a no-details
                    // text.
                    if (item.BoxStatus == null)
                    {
                        borderDetailsHolder.BoxStatus.Visibility = ViewStates.Gone;
                    }

                    borderDetailsHolder.BoxName.Text = item.BoxName;
                    // Html.FromHtml renders the super category in bold, then " / ", then the plain
                    // category name.
                    borderDetailsHolder.BoxCatSuperCat.SetText(Html.FromHtml("<b>" + item.SuperCatFriendlyName + "</b> / " + item.CategoryFriendlyName), TextView.BufferType.Normal);
                    borderDetailsHolder.BoxPrice.SetText(item.UnitPrice.AsString(), TextView.BufferType.Normal);

                    // When the static image host setting is on and the row has image names that
                    // are not internal, ImageLoadHelper builds the URL. Otherwise the row's own
                    // Large image URL is used if present, and with neither nothing is loaded. Both
                    // paths use the basket default image as the placeholder and the error image.
                    if (IxtaLialication.Current.AppSettings.isStaticImageHostEnabled && item.ImageNames != null && !item.IsImageTypeInternal)
                    {
                        // Passing the string through Uri keeps scheme, host, port, path and query
                        // in escaped form and drops user info and fragment. A malformed URL throws
                        // at this point.
                        string imageurl = new Uri(ImageLoadHelper.GetInstance().GetWest10ImageURL(item)).GetComponents(UriComponents.Scheme | UriComponents.Host | UriComponents.Port | UriComponents.Path | UriComponents.Query, UriFormat.UriEscaped);
                        ImageLoadHelper.GetInstance().ImageLoad(imageurl, Resource.Drawable.BasketDefaultImage, Resource.Drawable.BasketDefaultImage, borderDetailsHolder.BoxImage, (int)EnumImageType.BasketImage);
                    }
                    else if (item.ImageUrl != null)
                    {
                        ImageLoadHelper.GetInstance().ImageLoad(item.ImageUrl.Large, Resource.Drawable.BasketDefaultImage, Resource.Drawable.BasketDefaultImage, borderDetailsHolder.BoxImage, (int)EnumImageType.BasketImage);

                    }

                    // Delivery charge, status and quantity are filled only for Web orders.
                    // Collect-in-store rows and delivery rows take their status from different
                    // sources.
                    if (orderTyp == EnumOrderType.Web)
                    {
                        // Collect-in-store rows never show a delivery charge. They use the row's
                        // own CollectionStatus and fall back to the no-details text when it is
                        // null.
                        if (items[position].DeliveryMethod == (int)EnumDeliveryMethod.CollectInStore)
                        {
                            borderDetailsHolder.Delivery.Visibility = ViewStates.Gone;
                            if (item.CollectionStatus != null)
                            {
                                borderDetailsHolder.BoxStatus.Visibility = ViewStates.Visible;
                                // Label and value are coloured by character range: the label from
                                // 0 to its length in #333333, and the value from there to the end
                                // in #696969. For example, an 8-character label followed by
                                // "Ready" gives the ranges 0–8 and 8–13.
                                var Text = Common.GetStringResource(context, Resource.String.WeSellOrderDetailsStatus) + item.CollectionStatus;
                                var spannableString = new SpannableString(Text);
                                spannableString.SetSpan(new ForegroundColorSpan(Color.ParseColor("#333333")), 0, Common.GetStringResource(context, Resource.String.WeSellOrderDetailsStatus).Length, SpanTypes.ExclusiveExclusive);
                                spannableString.SetSpan(new ForegroundColorSpan(Color.ParseColor("#696969")), Common.GetStringResource(context, Resource.String.WeSellOrderDetailsStatus).Length, Text.Length, SpanTypes.ExclusiveExclusive);
                                borderDetailsHolder.BoxStatus.SetText(spannableString, TextView.BufferType.Normal);
                            }
                            else
                            {
                                borderDetailsHolder.BoxStatus.Visibility = ViewStates.Visible;
                                var Text = Common.GetStringResource(context, Resource.String.WeSellOrderDetailsStatus) + Common.GetStringResource(context, Resource.String.WeSellNoDetailsAvailable);
                                var spannableString = new SpannableString(Text);
                                spannableString.SetSpan(new ForegroundColorSpan(Color.ParseColor("#333333")), 0, Common.GetStringResource(context, Resource.String.WeSellOrderDetailsStatus).Length, SpanTypes.ExclusiveExclusive);
                                spannableString.SetSpan(new ForegroundColorSpan(Color.ParseColor("#696969")), Common.GetStringResource(context, Resource.String.WeSellOrderDetailsStatus).Length, Text.Length, SpanTypes.ExclusiveExclusive);
                                borderDetailsHolder.BoxStatus.SetText(spannableString, TextView.BufferType.Normal);
                            }
                        }
                        else
                        {
                            // Delivery rows show their charge only when it is not zero. They take
                            // the status from the order-level OrderStatus rather than from the
                            // row.
                            if (item.BoxDeliveryCharge != decimal.Zero)
                            {
                                borderDetailsHolder.Delivery.Visibility = ViewStates.Visible;
                                borderDetailsHolder.Delivery.Text = Common.GetStringResource(context, Resource.String.WeSellDelivery) + " " + item.BoxDeliveryCharge.AsString();
                            }
                            else
                            {
                                borderDetailsHolder.Delivery.Visibility = ViewStates.Gone;
                            }
                            if (OrderDetailsData.OrderStatus != null)
                            {
                                borderDetailsHolder.BoxStatus.Visibility = ViewStates.Visible;
                                var Text = Common.GetStringResource(context, Resource.String.WeSellOrderDetailsStatus) + OrderDetailsData.OrderStatus;
                                var spannableString = new SpannableString(Text);
                                spannableString.SetSpan(new ForegroundColorSpan(Color.ParseColor("#333333")), 0, Common.GetStringResource(context, Resource.String.WeSellOrderDetailsStatus).Length, SpanTypes.ExclusiveExclusive);
                                spannableString.SetSpan(new ForegroundColorSpan(Color.ParseColor("#696969")), Common.GetStringResource(context, Resource.String.WeSellOrderDetailsStatus).Length, Text.Length, SpanTypes.ExclusiveExclusive);
                                borderDetailsHolder.BoxStatus.SetText(spannableString, TextView.BufferType.Normal);
                            }
                            else
                            {
                                borderDetailsHolder.BoxStatus.Visibility = ViewStates.Visible;
                                var Text = Common.GetStringResource(context, Resource.String.WeSellOrderDetailsStatus) + Common.GetStringResource(context, Resource.String.WeSellNoDetailsAvailable);
                                var spannableString = new SpannableString(Text);
                                spannableString.SetSpan(new ForegroundColorSpan(Color.ParseColor("#333333")), 0, Common.GetStringResource(context, Resource.String.WeSellOrderDetailsStatus).Length, SpanTypes.ExclusiveExclusive);
                                spannableString.SetSpan(new ForegroundColorSpan(Color.ParseColor("#696969")), Common.GetStringResource(context, Resource.String.WeSellOrderDetailsStatus).Length, Text.Length, SpanTypes.ExclusiveExclusive);
                                borderDetailsHolder.BoxStatus.SetText(spannableString, TextView.BufferType.Normal);
                            }

                        }

                        // The quantity follows the Delete string and a colon; for example, a
                        // quantity of 2 ends in ": 2".
                        borderDetailsHolder.Tv_deleteQuantity.Text = Common.GetStringResource(context, Resource.String.Delete) + ": " + item.Quantity.ToString();

                        // The View1 divider is hidden on the last row, so no line sits directly
                        // above the footer.
                        if (position == items.Count - 1)
                        {
                            borderDetailsHolder.View1.Visibility = ViewStates.Gone;
                        }
                    }
                }
            }
            else
            {
                // Everything in the footer reads OrderDetailsData, not the row list. Nothing is
                // filled unless the details exist, carry at least one box and the order is Web.
                var basketSummaryHolder = holder as OrderDetailFooterViewHolder;

                var data = OrderDetailsData; // getting the recently added order details
                if (OrderDetailsData != null && data.BoxDetails.Count > 0)
                {
                    if (orderTyp == EnumOrderType.Web)
                    {
                        // The customer address block shows when address info exists with a
                        // non-null CustomerName. Each field is then shown or hidden on its own, so
                        // a name that is empty but not null keeps the block visible with the name
                        // line hidden.
                        if (data.WesellAddressInfo != null && data.WesellAddressInfo.CustomerName != null)
                        {
                            basketSummaryHolder.WeSellAddressLL.Visibility = ViewStates.Visible;
                            if (!String.IsNullOrEmpty(data.WesellAddressInfo.CustomerName))
                            {
                                basketSummaryHolder.CustomerName.Text = data.WesellAddressInfo.CustomerName;
                            }
                            else
                            {
                                basketSummaryHolder.CustomerName.Visibility = ViewStates.Gone;
                            }

                            if (!String.IsNullOrEmpty(data.WesellAddressInfo.AddressLine1))
                            {
                                basketSummaryHolder.AddressLine1.Text = data.WesellAddressInfo.AddressLine1;
                            }
                            else
                            {
                                basketSummaryHolder.AddressLine1.Visibility = ViewStates.Gone;
                            }

                            if (!String.IsNullOrEmpty(data.WesellAddressInfo.AddressLine2))
                            {
                                basketSummaryHolder.AddressLine2.Text = data.WesellAddressInfo.AddressLine2;
                            }
                            else
                            {
                                basketSummaryHolder.AddressLine2.Visibility = ViewStates.Gone;
                            }

                            if (!String.IsNullOrEmpty(data.WesellAddressInfo.Town))
                            {
                                basketSummaryHolder.Town.Text = data.WesellAddressInfo.Town;
                            }
                            else
                            {
                                basketSummaryHolder.Town.Visibility = ViewStates.Gone;
                            }

                            if (!String.IsNullOrEmpty(data.WesellAddressInfo.County))
                            {
                                basketSummaryHolder.County.Text = data.WesellAddressInfo.County;
                            }
                            else
                            {
                                basketSummaryHolder.County.Visibility = ViewStates.Gone;
                            }

                            if (!String.IsNullOrEmpty(data.WesellAddressInfo.Postcode))
                            {
                                basketSummaryHolder.PostCode.Text = data.WesellAddressInfo.Postcode;
                            }
                            else
                            {
                                basketSummaryHolder.PostCode.Visibility = ViewStates.Gone;
                            }

                            if (!String.IsNullOrEmpty(data.WesellAddressInfo.Country))
                            {
                                basketSummaryHolder.Country.Text = data.WesellAddressInfo.Country;
                            }
                            else
                            {
                                basketSummaryHolder.Country.Visibility = ViewStates.Gone;
                            }
                        }
                        else
                        {
                            basketSummaryHolder.WeSellAddressLL.Visibility = ViewStates.Gone;
                        }
                        // The collection store block follows the same pattern as the address
                        // block. The store's AddressLine2 goes into AddressLine1Store and City
                        // into AddressLine2Store.
                        if (data.CollectionStoreInfo != null)
                        {
                            basketSummaryHolder.CollectionStoreAddressLL.Visibility = ViewStates.Visible;
                            if (!String.IsNullOrEmpty(data.CollectionStoreInfo.StoreName))
                            {
                                basketSummaryHolder.StroreName.Text = data.CollectionStoreInfo.StoreName;
                            }
                            else
                            {
                                basketSummaryHolder.StroreName.Visibility = ViewStates.Gone;
                            }

                            if (!String.IsNullOrEmpty(data.CollectionStoreInfo.AddressLine1))
                            {
                                basketSummaryHolder.StreetName.Text = data.CollectionStoreInfo.AddressLine1;
                            }
                            else
                            {
                                basketSummaryHolder.StreetName.Visibility = ViewStates.Gone;
                            }

                            if (!String.IsNullOrEmpty(data.CollectionStoreInfo.AddressLine2))
                            {
                                basketSummaryHolder.AddressLine1Store.Text = data.CollectionStoreInfo.AddressLine2;
                            }
                            else
                            {
                                basketSummaryHolder.AddressLine1Store.Visibility = ViewStates.Gone;
                            }

                            if (!String.IsNullOrEmpty(data.CollectionStoreInfo.City))
                            {
                                basketSummaryHolder.AddressLine2Store.Text = data.CollectionStoreInfo.City;
                            }
                            else
                            {
                                basketSummaryHolder.AddressLine2Store.Visibility = ViewStates.Gone;
                            }

                            if (!String.IsNullOrEmpty(data.CollectionStoreInfo.Postcode))
                            {
                                basketSummaryHolder.PostCodeText.Text = data.CollectionStoreInfo.Postcode;
                            }
                            else
                            {
                                basketSummaryHolder.PostCodeText.Visibility = ViewStates.Gone;
                            }

                            // GetTiming writes into OpenUntilText directly; its string result is
                            // not used here.
                            if (data.CollectionStoreInfo.StoreTiming != null)
                            {
                                GetTiming(data.CollectionStoreInfo.StoreTiming, basketSummaryHolder.OpenUntilText);
                            }
                            else
                            {
                                basketSummaryHolder.OpenUntilText.Visibility = ViewStates.Gone;
                            }
                        }

                        else
                        {
                            basketSummaryHolder.CollectionStoreAddressLL.Visibility = ViewStates.Gone;
                        }

                        var price = Common.GetStringResource(context, Resource.String.ItemPrice);


                        var TotalAmount = data.BoxDetails.Sum(weSellOrderDetailItem => weSellOrderDetailItem.UnitPrice * weSellOrderDetailItem.Quantity);



                        // Totals come from TotalCost and ShippingCost, and the grand total is
                        // their sum; for example, 12.50 and 3.99 give 16.49, each formatted
                        // through AsString.
                        basketSummaryHolder.TxtTotalValue.SetText(Html.FromHtml(" <font color='#666666'>  " + data.TotalCost.AsString() + "</font> "), TextView.BufferType.Normal);
                        basketSummaryHolder.TxtShippingChargeValue.SetText(Html.FromHtml("<font color='#666666'>  " + data.ShippingCost.AsString() + "</font> "), TextView.BufferType.Normal);
                        basketSummaryHolder.TxtGrandTotalValue.SetText("  "+Html.FromHtml("<b> <font color='#666666'>  " + (data.TotalCost + data.ShippingCost).AsString() + "</font> </b>").ToString(), TextView.BufferType.Normal);

                        // Payment rows are rebuilt in paymentLL each time the footer is bound,
                        // clearing the previous rows first.
                        basketSummaryHolder.paymentLL.RemoveAllViews();
                        // Each payment becomes a vertical LineLayout holding a horizontal
                        // PaymentLayout, with the name and amount each at weight 0.5 so they split
                        // the width. Every payment except the last also gets a 10-pixel separator
                        // line, so three payments give three rows and two separators.
                        for (int i = 0; i < data.PaymentDetails.Count; i++)
                        {
                            LinearLayout.LayoutParams textLeft_lp = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 0.5f);
                            LinearLayout.LayoutParams textRight_lp = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 0.5f);
                            LinearLayout.LayoutParams separatorlp = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 10);

                            textRight_lp.SetMargins(0, 7, 0, 0);
                            textLeft_lp.SetMargins(0, 7, 0, 0);

                            TextView tvPaymentMedium = new TextView(context);
                            tvPaymentMedium.LayoutParameters = textRight_lp;
                            tvPaymentMedium.TextSize = 16;
                            tvPaymentMedium.SetPadding(48, 0, 0, 0);
                            tvPaymentMedium.SetTextColor(Color.ParseColor("#eeeeee"));
                            tvPaymentMedium.Gravity = GravityFlags.Left;

                            TextView TvPaidAmount = new TextView(context);
                            TvPaidAmount.Gravity = GravityFlags.Right;
                            TvPaidAmount.TextSize = 16;
                            TvPaidAmount.LayoutParameters = textLeft_lp;
                            TvPaidAmount.SetTextColor(Color.ParseColor("#666666"));
                            TvPaidAmount.TextAlignment = TextAlignment.TextEnd;

                            String PaymentType = data.PaymentDetails[i].PaymentTypeName;
                            // Two known payment type names are replaced with localised resource
                            // strings; any other name is shown as received.
                            if (PaymentType.Equals("JalteNor Voucher"))
                            {
                                PaymentType = Common.GetStringResource(context, Resource.String.PaymentJaltenorVoucher);
                            }
                            if (PaymentType.Equals("Worldpay"))
                            {
                                PaymentType = Common.GetStringResource(context, Resource.String.PaymentJaltenorWorldpay);
                            }
                            tvPaymentMedium.SetText(Html.FromHtml("<br /><b> <font color='#333333'>" + PaymentType + "</font> </b>"), TextView.BufferType.Normal);
                            // Math.Abs makes the amount positive for display, so a payment stored
                            // as -5.00 shows the same text as 5.00.
                            TvPaidAmount.SetText(Html.FromHtml("<br /><b> <font color='#333333'>" + Math.Abs(data.PaymentDetails[i].AmountPaid).AsString() + "</font> </b>"), TextView.BufferType.Normal);


                            LinearLayout PaymentLayout = new LinearLayout(context);
                            LinearLayout LineLayout = new LinearLayout(context);
                            View lineView = new View(context);
                            lineView.SetBackgroundColor(Color.ParseColor("#eeeeee"));
                            lineView.LayoutParameters = separatorlp;
                            lineView.SetPadding(0, 48, 0, 0);
                            PaymentLayout.AddView(tvPaymentMedium);
                            PaymentLayout.AddView(TvPaidAmount);
                            LineLayout.Orientation = Orientation.Vertical;
                            LineLayout.AddView(PaymentLayout);
                            if (i != data.PaymentDetails.Count - 1)
                            {
                                LineLayout.AddView(lineView);
                            }
                            
                            basketSummaryHolder.paymentLL.AddView(LineLayout);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Looks up today's open and close times and the next day's open time from the store
        /// timings by today's day of week, with Saturday wrapping to Sunday. It passes them to
        /// GetClicknCollectCompareTime, which writes the text view. This method returns an empty
        /// string whatever that call produced.
        /// </summary>
        public string GetTiming(Timings timings, TextView txtStoreTiming)
        {
            DayOfWeek day = DateTime.Today.DayOfWeek;
            switch (day)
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
        /// Compares the current time of day with today's open and close times and writes an
        /// open-until text, a text with the next day's opening, or a text with today's later
        /// opening. Times are expected as HH:mm. Any parse failure, including a null time, lands in
        /// the catch before SetText, so the view is left unchanged and an empty string is returned.
        /// </summary>
        public string GetClicknCollectCompareTime(string getTodaysOpenTime, string getTodaysCloseTime, string getTomorrowOpenTime, TextView showTimingText)
        {
            try
            {
                string ShowTimeFormatString = "";
                // TimeSpan.Compare gives -1, 0 or 1, so resultOpen is -1 once the opening time has
                // passed and resultClose is 1 while the closing time is still ahead. For example,
                // at 14:30 with hours 09:00–17:30 the results are -1 and 1, which is the
                // open-until case.
                int resultOpen = TimeSpan.Compare(TimeSpan.Parse(getTodaysOpenTime), DateTime.Now.TimeOfDay);
                int resultClose = TimeSpan.Compare(TimeSpan.Parse(getTodaysCloseTime), DateTime.Now.TimeOfDay);
                if (resultOpen == -1 && resultClose == 1)
                {

                    // Reformats the HH:mm input as a 12-hour time with an en-US AM/PM marker, so
                    // "17:30" becomes "05:30 PM".
                    var todayCloseTimeEcom = DateTime.ParseExact(getTodaysCloseTime, "HH:mm", null).ToString("hh:mm tt", CultureInfo.GetCultureInfo("en-US"));
                    var open = Common.GetStringResource(context, Resource.String.WeSellOpenUntil);
                    var start = Common.GetStringResource(context, Resource.String.WeSellomorrowStart);
                    ShowTimeFormatString = open + " " + todayCloseTimeEcom + " " + start;
                    // charIndex is the second space, the one before the trailing text, so the
                    // green span covers that space and everything after it. For example, with a
                    // 10-character label and "05:30 PM", charIndex is 10 + 8 + 1 = 19.
                    var charIndex = open.Length + todayCloseTimeEcom.Length + 1;
                    var index = ShowTimeFormatString.IndexOf(" ");

                    var spannableString = new SpannableString(ShowTimeFormatString);
                    spannableString.SetSpan(new ForegroundColorSpan(Color.ParseColor("#3bb300")), charIndex, ShowTimeFormatString.Length, SpanTypes.ExclusiveExclusive);
                    showTimingText.SetText(spannableString, TextView.BufferType.Normal);
                }
                else if (resultOpen == -1 && resultClose == -1)
                {
                    // After closing time both comparisons are -1, and the next day's opening time
                    // is shown with the closed and opens-at strings, the trailing part in orange.
                    var TomorrowOpenTimeEcom = DateTime.ParseExact(getTomorrowOpenTime, "HH:mm", null).ToString("hh:mm tt", CultureInfo.GetCultureInfo("en-US"));
                    var closed = Common.GetStringResource(context, Resource.String.WesellClosed);
                    var opensAt = Common.GetStringResource(context, Resource.String.WesellOpensAt);
                    ShowTimeFormatString = closed + " " + TomorrowOpenTimeEcom + " " + opensAt;
                    ShowTimeFormatString = closed + " " + TomorrowOpenTimeEcom + " " + opensAt;

                    var charIndex = closed.Length + TomorrowOpenTimeEcom.Length + 1;
                    var spannableString = new SpannableString(ShowTimeFormatString);

                    spannableString.SetSpan(new ForegroundColorSpan(Color.ParseColor("#ff7b00")), charIndex, ShowTimeFormatString.Length, SpanTypes.ExclusiveExclusive);
                    showTimingText.SetText(spannableString, TextView.BufferType.Normal);
                }

                else if (resultOpen == 1 && resultClose == 1)
                {
                    // Before today's opening time both comparisons are 1, and today's own opening
                    // time is shown with the trailing part in green.
                    var todayCloseTimeEcom = DateTime.ParseExact(getTodaysOpenTime, "HH:mm", null).ToString("hh:mm tt", CultureInfo.GetCultureInfo("en-US"));
                    var closed = Common.GetStringResource(context, Resource.String.WesellClosed);
                    var opensAt = Common.GetStringResource(context, Resource.String.WeSellomorrowStart);
                    ShowTimeFormatString = closed + " " + todayCloseTimeEcom + " " + opensAt;
                    ShowTimeFormatString = closed + " " + todayCloseTimeEcom + " " + opensAt;
                    var charIndex = closed.Length + todayCloseTimeEcom.Length + 1;

                    var spannableString = new SpannableString(ShowTimeFormatString);
                    spannableString.SetSpan(new ForegroundColorSpan(Color.ParseColor("#3bb300")), charIndex, ShowTimeFormatString.Length, SpanTypes.ExclusiveExclusive);
                    showTimingText.SetText(spannableString, TextView.BufferType.Normal);
                }
                else
                {
                    // Every other combination falls back to the next day's opening time in orange.
                    // That includes a comparison of 0 at exactly the open or close minute, and an
                    // open time after now with a close time before now.
                    var tomorowOpenTimeEcom = DateTime.ParseExact(getTomorrowOpenTime, "HH:mm", null).ToString("hh:mm tt", CultureInfo.GetCultureInfo("en-US"));
                    var closed = Common.GetStringResource(context, Resource.String.WesellClosed);
                    var opensAt = Common.GetStringResource(context, Resource.String.WesellOpensAt);
                    ShowTimeFormatString = closed + " " + tomorowOpenTimeEcom + " " + opensAt;
                    ShowTimeFormatString = closed + " " + tomorowOpenTimeEcom + " " + opensAt;
                    var charIndex = closed.Length + tomorowOpenTimeEcom.Length + 1;
                    var spannableString = new SpannableString(ShowTimeFormatString);
                    spannableString.SetSpan(new ForegroundColorSpan(Color.ParseColor("#ff7b00")), charIndex, ShowTimeFormatString.Length, SpanTypes.ExclusiveExclusive);
                    showTimingText.SetText(spannableString, TextView.BufferType.Normal);

                }
                // The composed text is also returned, though GetTiming does not use it.
                return ShowTimeFormatString;
            }
            catch (Exception)
            {
                // A parse or format failure returns an empty string and leaves the text view as it
                // was.
                return "";
            }
        }
    }
}
