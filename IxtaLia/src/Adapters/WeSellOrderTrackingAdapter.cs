/*
 * Shows a paged list of orders in a RecyclerView, where each order row lists up to three order
 * lines with image, price, quantity and a delivery or collection status. Rows are MemberOrder
 * objects in one shared list, and some rows are markers rather than orders, told apart by an
 * OrderStatus string. GetItemViewType maps each row to a view type, and OnCreateViewHolder
 * inflates a layout for that type. FeedData appends each page on the UI thread: it first drops the
 * trailing progress marker, then adds a new one when a full page arrived and more may follow.
 * Tapping an order's details button opens the order details screen, and tapping a collection store
 * name opens store details through a clickable span.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using IxtaLia.Activities;
using IxtaLia.Activities.OrderTracking;
using IxtaLia.Helpers;
using RalriLin.Entities;
using RalriLin.EntitiesV1;
using RalriLin.EntitiesV1.Checkout.OrderTracking;
using Newtonsoft.Json;
using Square.Picasso;
using SearchView = AndroidX.AppCompat.Widget.SearchView;

namespace IxtaLia.Adapters
{
     /// <summary>
     /// Adapter over a single MemberOrder list that holds both real orders and marker rows. Every
     /// change to the list goes through FeedData or ClearData so that RecyclerView is notified of
     /// it.
     /// </summary>
     class WeSellOrderTrackingAdapter : RecyclerView.Adapter
    {
        RecyclerView searchRecyclerView;
        /// <summary>
        /// Activity used to resolve string resources, start other screens and post FeedData work to
        /// the UI thread.
        /// </summary>
        private readonly WeSellOrderTrackingActivity activityInstance;
        /// <summary>
        /// Backing list for every row, markers included. It is shared with the caller that passed
        /// it in, and FeedData and ClearData change it in place.
        /// </summary>
        private List<MemberOrder> memberOrderList;
        private List<OrderInfo> orderInfoList;
        /// <summary>
        /// View type codes returned by GetItemViewType. Each distinct value gets its own recycled
        /// holder pool in RecyclerView.
        /// </summary>
        public const int VIEW_PROG = 0;
        public const int VIEW_ITEM = 1;
        public const int VIEW_MESSAGE = 2;
        /// <summary>
        /// Header and footer codes are returned by GetItemViewType but have no branch of their own
        /// in OnCreateViewHolder, so those rows get the progress layout.
        /// </summary>
        private static int TYPE_HEADER = 3;
        private static int TYPE_FOOTER = 4;
        /// <summary>
        /// Member ID stored by FeedData and sent with the details intent. It stays 0 until FeedData
        /// has run once.
        /// </summary>
        private int userID;

        /// <summary>
        /// Raised with the adapter position when an item or message row is tapped; the holders
        /// report taps through OnClick.
        /// </summary>
        public event EventHandler<int> ItemClick;

        /// <summary>
        /// The given list becomes the backing list as is, so rows already in it are shown before
        /// any FeedData call.
        /// </summary>
        public WeSellOrderTrackingAdapter(WeSellOrderTrackingActivity activityInstance, List<MemberOrder> memberOrderList)
        {
            this.activityInstance = activityInstance;
            this.memberOrderList = memberOrderList;
            orderInfoList = new List<OrderInfo>();

        }
        /// <summary>
        /// Chooses the row layout from the OrderStatus marker strings. Any other status, meaning a
        /// real order, maps to VIEW_ITEM. For example, a row whose status is "PROGRESSBAR" yields 0
        /// and gets the progress spinner.
        /// </summary>
        public override int GetItemViewType(int position)
        {

            if (memberOrderList[position].OrderStatus == "FOOTER")
            {
                return TYPE_FOOTER;
            }
            else if (memberOrderList[position].OrderStatus == "HEADER")
            {
                return TYPE_HEADER;
            }
            else if (memberOrderList[position].OrderStatus == "PROGRESSBAR")
            {
                return VIEW_PROG;
            }
            else if (memberOrderList[position].OrderStatus == "MESSAGE")
            {
                return VIEW_MESSAGE;
            }
            return VIEW_ITEM;
        }

        /// <summary>
        /// Counts marker rows too, so a full page plus its progress marker counts one more than the
        /// number of orders.
        /// </summary>
        public override int ItemCount => memberOrderList.Count;

        /// <summary>
        /// Fills only order holders; message and progress holders are left as inflated. The order
        /// holder has three fixed line slots, and the branches below show one, two or three of them
        /// according to OrderInfo.Count.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            OrderTrackingItemViewHolder vh;
            if (memberOrderList != null)
            {
                MemberOrder item = memberOrderList[position];

                // Exact type match, so only OrderTrackingItemViewHolder rows are bound here.
                if (holder.GetType() == typeof(OrderTrackingItemViewHolder))
                {
                    vh = holder as OrderTrackingItemViewHolder;
                    if (item != null)
                    {
                        // The label text comes from resources, and the value is appended after a
                        // space.
                        vh.OrderId.Text = Common.GetStringResource(activityInstance, Resource.String.Web_Order_Id) + " " + item.WebOrderNumber.ToString();
                        // In this custom format "/" is replaced by the current culture's date
                        // separator.
                        vh.OrderDate.Text = Common.GetStringResource(activityInstance, Resource.String.Order_Date) + " " + item.Date.ToString("dd/MM/yyyy");
                        // The total is wrapped in bold, dark grey markup and parsed by
                        // Html.FromHtml, so only the amount is styled and the label keeps its
                        // normal look.
                        vh.OrderTotal.SetText(Html.FromHtml(Common.GetStringResource(activityInstance, Resource.String.Order_Total) + " <b> <font color='#333333'>" + item.TotalOrderAmount.AsString() + "</font> </b>"), TextView.BufferType.Normal);
                        // The holder stores itself in the button's Tag so the click handler can
                        // find it again when the tap happens.
                        vh.OrderDetailsButton.Tag = vh;
                        // Holders are recycled and bound many times. The handler is attached only
                        // on the first bind, so one tap never starts the details screen more than
                        // once.
                        if (!vh.OrderDetailsButton.HasOnClickListeners)
                        {
                            vh.OrderDetailsButton.Click += (sender, e) =>
                            {
                                // Reads the holder back from the Tag at click time instead of
                                // relying on values captured at bind time.
                                vh = (OrderTrackingItemViewHolder)vh.OrderDetailsButton.Tag;
                                // Sets the shared checkout data's order type before the details
                                // screen starts, in addition to passing it as an extra.
                                IxtaLialication.Current.CheckoutData.OrderType = EnumOrderType.WeSell;
                                var intent = new Intent(Application.Context, typeof(WeSellOrderDetailsActivity));
                                // The order is looked up by the holder's current position when the
                                // tap happens, so a recycled holder opens the order it shows now
                                // and not the one it showed when the handler was attached.
                                intent.PutExtra("WebOrderNumber", memberOrderList[vh.Position].WebOrderNumber);
                                intent.PutExtra("UserID", userID);
                                // The enum is sent as an int extra.
                                intent.PutExtra("OrderType", System.Convert.ToInt32(EnumOrderType.WeSell));
                                activityInstance.StartActivity(intent);
                            };
                        }
                        // Recycled holders may still show rows two and three from an earlier
                        // order, so the visibility of each slot is set explicitly on every bind.
                        if (item.OrderInfo != null && item.OrderInfo.Count == 1)
                        {
                            vh.LinearLayout2.Visibility = ViewStates.Gone;
                            vh.View2.Visibility = ViewStates.Gone;
                            vh.LinearLayout3.Visibility = ViewStates.Gone;
                            vh.View3.Visibility = ViewStates.Gone;

                            vh.BoxName1.Text = item.OrderInfo[0].BoxName;
                            vh.BoxPrice1.Text = item.OrderInfo[0].SellPrice.AsString();
                            vh.Tv_deleteQuantity1.Text = Common.GetStringResource(activityInstance, Resource.String.Quantity) + ": " + item.OrderInfo[0].Quantity.ToString();
                            vh.BoxCatSuperCat1.Text = item.OrderInfo[0].SuperCatFriendlyName;
                            // The static image host URL is used only when the setting is on, the
                            // line has image names and its image is not internal. In every other
                            // case the line's own large image URL is loaded.
                            if (IxtaLialication.Current.AppSettings.isStaticImageHostEnabled && item.OrderInfo[0].ImageNames != null && !item.OrderInfo[0].IsImageTypeInternal)
                            {
                                // GetComponents keeps only the scheme, host, port and path in
                                // escaped form, so any query string or fragment from the built URL
                                // is dropped before loading.
                                string imageURL1 = new Uri(ImageLoadHelper.GetInstance().GetWest10ImageURL(item.OrderInfo[0], 0)).GetComponents(UriComponents.SchemeAndServer | UriComponents.Path, UriFormat.UriEscaped);
                                // Loads the image into the first slot at medium size, with
                                // separate drawables passed for loading and failure.
                                ImageLoadHelper.GetInstance().ImageLoad(imageURL1, Resource.Drawable.orderTracking_image1, Resource.Drawable.placeholder, vh.BoxImage1, ImageLoadSize.Medium);
                            }
                            else
                            {
                                ImageLoadHelper.GetInstance().ImageLoad(item.OrderInfo[0].Image.large, Resource.Drawable.orderTracking_image1, Resource.Drawable.placeholder, vh.BoxImage1, ImageLoadSize.Medium);
                            }

                            // Delivery lines show plain "Delivery" text. Any other delivery method
                            // is treated as collection and shows a tappable store name instead.
                            if (item.OrderInfo[0].DeliveryMethodId == (int)EnumDeliveryMethod.Delivery)
                                vh.BoxStatus1.Text = Common.GetStringResource(activityInstance, Resource.String.Delivery);
                            else
                            {
                                if (item.OrderInfo[0].CollectionStoreName != null)
                                {
                                    // Builds "status, newline, store name, space, in-store text".
                                    // The span below covers everything from the store name to the
                                    // end of this string.
                                    var collectionSource = Common.GetStringResource(activityInstance, Resource.String.Collection_subOrderStatus) + "\n" + item.OrderInfo[0].CollectionStoreName + " " + Common.GetStringResource(activityInstance, Resource.String.in_store);
                                    // The span carries the store ID and name so a tap can open
                                    // that store's details.
                                    ClickableSpanText spanText1 = new ClickableSpanText(activityInstance, item.OrderInfo[0].CollectionStoreId, item.OrderInfo[0].CollectionStoreName);
                                    SpannableString spannableString1 = new SpannableString(collectionSource);
                                    // Span end is name start plus name length plus in-store length
                                    // plus 1 for the space. For example, a 7-character status, a
                                    // newline and "Leeds" put the name at index 8; with an
                                    // 8-character in-store text the end is 8+5+8+1 = 22, which is
                                    // the full length. IndexOf finds the first match, so the range
                                    // assumes the status text does not contain the store name.
                                    spannableString1.SetSpan(spanText1, collectionSource.IndexOf(item.OrderInfo[0].CollectionStoreName), collectionSource.IndexOf(item.OrderInfo[0].CollectionStoreName) + item.OrderInfo[0].CollectionStoreName.Length + Common.GetStringResource(activityInstance, Resource.String.in_store).Length + 1, SpanTypes.ExclusiveInclusive);
                                    // Colors the same range as the clickable span so the link text
                                    // stands out from the status line.
                                    spannableString1.SetSpan(new ForegroundColorSpan(Color.Rgb(64, 131, 169)), collectionSource.IndexOf(item.OrderInfo[0].CollectionStoreName), collectionSource.IndexOf(item.OrderInfo[0].CollectionStoreName) + item.OrderInfo[0].CollectionStoreName.Length + Common.GetStringResource(activityInstance, Resource.String.in_store).Length + 1, SpanTypes.ExclusiveInclusive);
                                    vh.BoxStatus1.SetText(spannableString1, TextView.BufferType.Normal);
                                    // LinkMovementMethod lets the TextView pass touches to
                                    // ClickableSpan; without it the store name would not react to
                                    // taps.
                                    vh.BoxStatus1.MovementMethod = LinkMovementMethod.Instance;

                                }
                            }
                        }
                        else if (item.OrderInfo != null && item.OrderInfo.Count == 2)
                        {
                            vh.LinearLayout3.Visibility = ViewStates.Gone;
                            vh.View3.Visibility = ViewStates.Gone;
                            vh.LinearLayout2.Visibility = ViewStates.Visible;
                            vh.View2.Visibility = ViewStates.Visible;
                            vh.BoxName1.Text = item.OrderInfo[0].BoxName;
                            vh.BoxPrice1.Text = item.OrderInfo[0].SellPrice.AsString();
                            vh.Tv_deleteQuantity1.Text = Common.GetStringResource(activityInstance, Resource.String.Quantity) + ": " + item.OrderInfo[0].Quantity.ToString();
                            vh.BoxCatSuperCat1.Text = item.OrderInfo[0].SuperCatFriendlyName;
                            if (IxtaLialication.Current.AppSettings.isStaticImageHostEnabled && item.OrderInfo[0].ImageNames != null && !item.OrderInfo[0].IsImageTypeInternal)
                            {
                                string imageURL1 = new Uri(ImageLoadHelper.GetInstance().GetWest10ImageURL(item.OrderInfo[0], 0)).GetComponents(UriComponents.SchemeAndServer | UriComponents.Path, UriFormat.UriEscaped);
                                ImageLoadHelper.GetInstance().ImageLoad(imageURL1, Resource.Drawable.orderTracking_image1, Resource.Drawable.placeholder, vh.BoxImage1, ImageLoadSize.Medium);
                            }
                            else
                            {
                                ImageLoadHelper.GetInstance().ImageLoad(item.OrderInfo[0].Image.large, Resource.Drawable.orderTracking_image1, Resource.Drawable.placeholder, vh.BoxImage1, ImageLoadSize.Medium);
                            }

                            if (item.OrderInfo[0].DeliveryMethodId == (int)EnumDeliveryMethod.Delivery)
                                vh.BoxStatus1.Text = Common.GetStringResource(activityInstance, Resource.String.Delivery);
                            else if (item.OrderInfo[0].CollectionStoreName != null)
                            {
                                // A null store name is skipped here as in the one-item branch. The IndexOf and
                                // Length calls below need a non-null name for collection items.
                                var collectionSource = Common.GetStringResource(activityInstance, Resource.String.Collection_subOrderStatus) + "\n" + item.OrderInfo[0].CollectionStoreName + " " + Common.GetStringResource(activityInstance, Resource.String.in_store);
                                ClickableSpanText spanText1 = new ClickableSpanText(activityInstance, item.OrderInfo[0].CollectionStoreId, item.OrderInfo[0].CollectionStoreName);
                                SpannableString spannableString1 = new SpannableString(collectionSource);
                                spannableString1.SetSpan(spanText1, collectionSource.IndexOf(item.OrderInfo[0].CollectionStoreName), collectionSource.IndexOf(item.OrderInfo[0].CollectionStoreName) + item.OrderInfo[0].CollectionStoreName.Length + Common.GetStringResource(activityInstance, Resource.String.in_store).Length + 1, SpanTypes.ExclusiveInclusive);
                                spannableString1.SetSpan(new ForegroundColorSpan(Color.Rgb(64, 131, 169)), collectionSource.IndexOf(item.OrderInfo[0].CollectionStoreName), collectionSource.IndexOf(item.OrderInfo[0].CollectionStoreName) + item.OrderInfo[0].CollectionStoreName.Length + Common.GetStringResource(activityInstance, Resource.String.in_store).Length + 1, SpanTypes.ExclusiveInclusive);
                                vh.BoxStatus1.SetText(spannableString1, TextView.BufferType.Normal);
                                vh.BoxStatus1.MovementMethod = LinkMovementMethod.Instance;

                            }

                            // The second slot repeats the first slot's steps using entry 1 and the
                            // views with a 2 suffix.
                            vh.BoxName2.Text = item.OrderInfo[1].BoxName;
                            vh.BoxPrice2.Text = item.OrderInfo[1].SellPrice.AsString();
                            vh.Tv_deleteQuantity2.Text = Common.GetStringResource(activityInstance, Resource.String.Quantity) + ": " + item.OrderInfo[1].Quantity.ToString();
                            vh.BoxCatSuperCat2.Text = item.OrderInfo[1].SuperCatFriendlyName;
                            if (IxtaLialication.Current.AppSettings.isStaticImageHostEnabled && item.OrderInfo[1].ImageNames != null && !item.OrderInfo[1].IsImageTypeInternal)
                            {
                                string imageURL2 = new Uri(ImageLoadHelper.GetInstance().GetWest10ImageURL(item.OrderInfo[1], 0)).GetComponents(UriComponents.SchemeAndServer | UriComponents.Path, UriFormat.UriEscaped);
                                ImageLoadHelper.GetInstance().ImageLoad(imageURL2, Resource.Drawable.orderTracking_image1, Resource.Drawable.placeholder, vh.BoxImage2, ImageLoadSize.Medium);
                            }
                            else
                            {
                                ImageLoadHelper.GetInstance().ImageLoad(item.OrderInfo[1].Image.large, Resource.Drawable.orderTracking_image1, Resource.Drawable.placeholder, vh.BoxImage2, ImageLoadSize.Medium);
                            }

                            // The second slot's status follows the same rule: plain delivery text,
                            // or a tappable store link when a collection store name is present.
                            if (item.OrderInfo[1].DeliveryMethodId == (int)EnumDeliveryMethod.Delivery)
                                vh.BoxStatus2.Text = Common.GetStringResource(activityInstance, Resource.String.Delivery);
                            else if (item.OrderInfo[1].CollectionStoreName != null)
                            {
                                var collectionSource = Common.GetStringResource(activityInstance, Resource.String.Collection_subOrderStatus) + "\n" + item.OrderInfo[1].CollectionStoreName + " " + Common.GetStringResource(activityInstance, Resource.String.in_store);
                                ClickableSpanText spanText2 = new ClickableSpanText(activityInstance, item.OrderInfo[1].CollectionStoreId, item.OrderInfo[1].CollectionStoreName);
                                SpannableString spannableString2 = new SpannableString(collectionSource);
                                spannableString2.SetSpan(spanText2, collectionSource.IndexOf(item.OrderInfo[1].CollectionStoreName), collectionSource.IndexOf(item.OrderInfo[1].CollectionStoreName) + item.OrderInfo[1].CollectionStoreName.Length + Common.GetStringResource(activityInstance, Resource.String.in_store).Length + 1, SpanTypes.ExclusiveInclusive);
                                spannableString2.SetSpan(new ForegroundColorSpan(Color.Rgb(64, 131, 169)), collectionSource.IndexOf(item.OrderInfo[1].CollectionStoreName), collectionSource.IndexOf(item.OrderInfo[1].CollectionStoreName) + item.OrderInfo[1].CollectionStoreName.Length + Common.GetStringResource(activityInstance, Resource.String.in_store).Length + 1, SpanTypes.ExclusiveInclusive);
                                vh.BoxStatus2.SetText(spannableString2, TextView.BufferType.Normal);
                                vh.BoxStatus2.MovementMethod = LinkMovementMethod.Instance;

                            }
                        }
                        else
                        {
                            // This branch covers every count other than one or two. All slots are
                            // made visible again after an earlier bind may have hidden them.
                            vh.LinearLayout3.Visibility = ViewStates.Visible;
                            vh.View3.Visibility = ViewStates.Visible;
                            vh.LinearLayout2.Visibility = ViewStates.Visible;
                            vh.View2.Visibility = ViewStates.Visible;
                            // Entries 0, 1 and 2 are read, so this relies on at least three lines.
                            // Any lines past the third are not shown.
                            if (item.OrderInfo != null)
                            {
                                vh.BoxName1.Text = item.OrderInfo[0].BoxName;
                                vh.BoxPrice1.Text = item.OrderInfo[0].SellPrice.AsString();
                                vh.Tv_deleteQuantity1.Text = Common.GetStringResource(activityInstance, Resource.String.Quantity) + ": " + item.OrderInfo[0].Quantity.ToString();
                                vh.BoxCatSuperCat1.Text = item.OrderInfo[0].SuperCatFriendlyName;
                                if (IxtaLialication.Current.AppSettings.isStaticImageHostEnabled && item.OrderInfo[0].ImageNames != null && !item.OrderInfo[0].IsImageTypeInternal)
                                {
                                    string imageURL1 = new Uri(ImageLoadHelper.GetInstance().GetWest10ImageURL(item.OrderInfo[0], 0)).GetComponents(UriComponents.SchemeAndServer | UriComponents.Path, UriFormat.UriEscaped);
                                    ImageLoadHelper.GetInstance().ImageLoad(imageURL1, Resource.Drawable.orderTracking_image1, Resource.Drawable.placeholder, vh.BoxImage1, ImageLoadSize.Medium);
                                }
                                else
                                {
                                    ImageLoadHelper.GetInstance().ImageLoad(item.OrderInfo[0].Image.large, Resource.Drawable.orderTracking_image1, Resource.Drawable.placeholder, vh.BoxImage1, ImageLoadSize.Medium);
                                }
                                if (item.OrderInfo[0].DeliveryMethodId == (int)EnumDeliveryMethod.Delivery)
                                    vh.BoxStatus1.Text = Common.GetStringResource(activityInstance, Resource.String.Delivery);
                                else if (item.OrderInfo[0].CollectionStoreName != null)
                                {
                                    var collectionSource = Common.GetStringResource(activityInstance, Resource.String.Collection_subOrderStatus) + "\n" + item.OrderInfo[0].CollectionStoreName + " " + Common.GetStringResource(activityInstance, Resource.String.in_store);
                                    ClickableSpanText spanText1 = new ClickableSpanText(activityInstance, item.OrderInfo[0].CollectionStoreId, item.OrderInfo[0].CollectionStoreName);
                                    SpannableString spannableString1 = new SpannableString(collectionSource);
                                    spannableString1.SetSpan(spanText1, collectionSource.IndexOf(item.OrderInfo[0].CollectionStoreName), collectionSource.IndexOf(item.OrderInfo[0].CollectionStoreName) + item.OrderInfo[0].CollectionStoreName.Length + Common.GetStringResource(activityInstance, Resource.String.in_store).Length + 1, SpanTypes.ExclusiveInclusive);
                                    spannableString1.SetSpan(new ForegroundColorSpan(Color.Rgb(64, 131, 169)), collectionSource.IndexOf(item.OrderInfo[0].CollectionStoreName), collectionSource.IndexOf(item.OrderInfo[0].CollectionStoreName) + item.OrderInfo[0].CollectionStoreName.Length + Common.GetStringResource(activityInstance, Resource.String.in_store).Length + 1, SpanTypes.ExclusiveInclusive);
                                    vh.BoxStatus1.SetText(spannableString1, TextView.BufferType.Normal);
                                    vh.BoxStatus1.MovementMethod = LinkMovementMethod.Instance;

                                }

                                vh.BoxName2.Text = item.OrderInfo[1].BoxName;
                                vh.BoxPrice2.Text = item.OrderInfo[1].SellPrice.AsString();
                                vh.Tv_deleteQuantity2.Text = Common.GetStringResource(activityInstance, Resource.String.Quantity) + ": " + item.OrderInfo[1].Quantity.ToString();
                                vh.BoxCatSuperCat2.Text = item.OrderInfo[1].SuperCatFriendlyName;
                                if (IxtaLialication.Current.AppSettings.isStaticImageHostEnabled && item.OrderInfo[1].ImageNames != null && !item.OrderInfo[1].IsImageTypeInternal)
                                {
                                    string imageURL2 = new Uri(ImageLoadHelper.GetInstance().GetWest10ImageURL(item.OrderInfo[1], 0)).GetComponents(UriComponents.SchemeAndServer | UriComponents.Path, UriFormat.UriEscaped);
                                    ImageLoadHelper.GetInstance().ImageLoad(imageURL2, Resource.Drawable.orderTracking_image1, Resource.Drawable.placeholder, vh.BoxImage2, ImageLoadSize.Medium);
                                }
                                else
                                {
                                    ImageLoadHelper.GetInstance().ImageLoad(item.OrderInfo[1].Image.large, Resource.Drawable.orderTracking_image1, Resource.Drawable.placeholder, vh.BoxImage2, ImageLoadSize.Medium);
                                }
                                if (item.OrderInfo[1].DeliveryMethodId == (int)EnumDeliveryMethod.Delivery)
                                    vh.BoxStatus2.Text = Common.GetStringResource(activityInstance, Resource.String.Delivery);
                                else if (item.OrderInfo[1].CollectionStoreName != null)
                                {
                                    var collectionSource = Common.GetStringResource(activityInstance, Resource.String.Collection_subOrderStatus) + "\n" + item.OrderInfo[1].CollectionStoreName + " " + Common.GetStringResource(activityInstance, Resource.String.in_store);
                                    ClickableSpanText spanText2 = new ClickableSpanText(activityInstance, item.OrderInfo[1].CollectionStoreId, item.OrderInfo[1].CollectionStoreName);
                                    SpannableString spannableString2 = new SpannableString(collectionSource);
                                    spannableString2.SetSpan(spanText2, collectionSource.IndexOf(item.OrderInfo[1].CollectionStoreName), collectionSource.IndexOf(item.OrderInfo[1].CollectionStoreName) + item.OrderInfo[1].CollectionStoreName.Length + Common.GetStringResource(activityInstance, Resource.String.in_store).Length + 1, SpanTypes.ExclusiveInclusive);
                                    spannableString2.SetSpan(new ForegroundColorSpan(Color.Rgb(64, 131, 169)), collectionSource.IndexOf(item.OrderInfo[1].CollectionStoreName), collectionSource.IndexOf(item.OrderInfo[1].CollectionStoreName) + item.OrderInfo[1].CollectionStoreName.Length + Common.GetStringResource(activityInstance, Resource.String.in_store).Length + 1, SpanTypes.ExclusiveInclusive);
                                    vh.BoxStatus2.SetText(spannableString2, TextView.BufferType.Normal);
                                    vh.BoxStatus2.MovementMethod = LinkMovementMethod.Instance;

                                }

                                // The third slot repeats the same steps using entry 2 and the
                                // views with a 3 suffix.
                                vh.BoxName3.Text = item.OrderInfo[2].BoxName;
                                vh.BoxPrice3.Text = item.OrderInfo[2].SellPrice.AsString();
                                vh.Tv_deleteQuantity3.Text = Common.GetStringResource(activityInstance, Resource.String.Quantity) + ": " + item.OrderInfo[2].Quantity.ToString();
                                vh.BoxCatSuperCat3.Text = item.OrderInfo[2].SuperCatFriendlyName;
                                if (IxtaLialication.Current.AppSettings.isStaticImageHostEnabled && item.OrderInfo[2].ImageNames != null && !item.OrderInfo[2].IsImageTypeInternal)
                                {
                                    string imageURL2 = new Uri(ImageLoadHelper.GetInstance().GetWest10ImageURL(item.OrderInfo[2], 0)).GetComponents(UriComponents.SchemeAndServer | UriComponents.Path, UriFormat.UriEscaped);
                                    ImageLoadHelper.GetInstance().ImageLoad(imageURL2, Resource.Drawable.orderTracking_image1, Resource.Drawable.placeholder, vh.BoxImage3, ImageLoadSize.Medium);
                                }
                                else
                                {
                                    ImageLoadHelper.GetInstance().ImageLoad(item.OrderInfo[2].Image.large, Resource.Drawable.orderTracking_image1, Resource.Drawable.placeholder, vh.BoxImage3, ImageLoadSize.Medium);
                                }
                                // Same delivery or collection status rule as the other slots,
                                // using entry 2.
                                if (item.OrderInfo[2].DeliveryMethodId == (int)EnumDeliveryMethod.Delivery)
                                    vh.BoxStatus3.Text = Common.GetStringResource(activityInstance, Resource.String.Delivery);
                                else if (item.OrderInfo[2].CollectionStoreName != null)
                                {
                                    var collectionSource = Common.GetStringResource(activityInstance, Resource.String.Collection_subOrderStatus) + "\n" + item.OrderInfo[2].CollectionStoreName + " " + Common.GetStringResource(activityInstance, Resource.String.in_store);
                                    ClickableSpanText spanText3 = new ClickableSpanText(activityInstance, item.OrderInfo[2].CollectionStoreId, item.OrderInfo[2].CollectionStoreName);
                                    SpannableString spannableString3 = new SpannableString(collectionSource);
                                    spannableString3.SetSpan(spanText3, collectionSource.IndexOf(item.OrderInfo[2].CollectionStoreName), collectionSource.IndexOf(item.OrderInfo[2].CollectionStoreName) + item.OrderInfo[2].CollectionStoreName.Length + Common.GetStringResource(activityInstance, Resource.String.in_store).Length + 1, SpanTypes.ExclusiveInclusive);
                                    spannableString3.SetSpan(new ForegroundColorSpan(Color.Rgb(64, 131, 169)), collectionSource.IndexOf(item.OrderInfo[2].CollectionStoreName), collectionSource.IndexOf(item.OrderInfo[2].CollectionStoreName) + item.OrderInfo[2].CollectionStoreName.Length + Common.GetStringResource(activityInstance, Resource.String.in_store).Length + 1, SpanTypes.ExclusiveInclusive);
                                    vh.BoxStatus3.SetText(spannableString3, TextView.BufferType.Normal);
                                    vh.BoxStatus3.MovementMethod = LinkMovementMethod.Instance;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Picks a layout by view type. Items and messages get holders wired to OnClick; every
        /// other type, including the header and footer codes, falls through to the progress layout.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            RecyclerView.ViewHolder vh;
            if (viewType == VIEW_ITEM)
            {
                View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.OrderTrackingItem_list_layout, parent, false);

                // The holder is given OnClick so that its taps surface through the adapter's
                // ItemClick event.
                vh = new OrderTrackingItemViewHolder(v, OnClick);
            }
            else if (viewType == VIEW_MESSAGE)
            {
                View v = LayoutInflater.From(parent.Context)
                    .Inflate(Resource.Layout.ProductListMessage_layout, parent, false);
                vh = new ProductListMessageViewHolder(v, OnClick);
            }
            else
            {
                View v = LayoutInflater.From(parent.Context)
                    .Inflate(Resource.Layout.progress_layout, parent, false);
                vh = new ProgressViewHolder(v);
            }
            return vh;
        }

        /// <summary>
        /// Forwards a holder's tapped position to ItemClick subscribers; does nothing when there
        /// are none.
        /// </summary>
        void OnClick(int position) => ItemClick?.Invoke(this, position);

        /// <summary>
        /// Appends one page of orders and records the member ID. All list changes run inside
        /// RunOnUiThread so they happen on the thread RecyclerView reads from.
        /// </summary>
        public void FeedData(List<MemberOrder> newData, Boolean loadMoreBoxes, int memberId)
        {
            // The catch covers posting the action. The body itself runs later on the UI thread,
            // outside this try.
            try
            {
                activityInstance.RunOnUiThread(
                    () =>
                    {
                        // Removes the progress marker left by the previous page before appending,
                        // so the spinner only ever sits at the end of the list.
                        if (memberOrderList != null && memberOrderList.Count > 0 &&
                            memberOrderList[memberOrderList.Count - 1].OrderStatus == "PROGRESSBAR")
                        {
                            memberOrderList.RemoveAt(memberOrderList.Count - 1);
                            // After RemoveAt, Count equals the removed row's old index. For
                            // example, 11 rows become 10 and row 10 is reported removed.
                            NotifyItemRemoved(memberOrderList.Count);
                        }

                        // A new progress marker is added only when a full page arrived and the
                        // caller allows more loading. For example, with a page size of 10, a
                        // 10-order page adds 11 rows, while a 7-order page adds 7 and no spinner.
                        if (newData != null && (newData.Count >= WeSellOrderTrackingActivity.pageSize) &&
                            loadMoreBoxes)
                        {
                            MemberOrder progressBar = new MemberOrder
                            {
                                OrderStatus = "PROGRESSBAR"
                            };

                            // The marker is added to the caller's newData list itself, so that
                            // list is one longer after this call.
                            newData.Add(progressBar);
                        }

                        foreach (MemberOrder boxDetail in newData)
                        {
                            memberOrderList.Add(boxDetail);
                            // Each row is reported at its own new index as it is added, so
                            // RecyclerView can animate the inserts one by one.
                            NotifyItemInserted(memberOrderList.Count - 1);
                        }
                        // Stored after the rows are added and read later by the details button
                        // handler.
                        userID = memberId;
                    });

            }
            catch (System.Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Empties the shared list, markers included, and redraws everything at once. The next
        /// FeedData then starts from an empty list with no progress marker to remove.
        /// </summary>
        public void ClearData()
        {
            memberOrderList.Clear();
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Clickable span for a collection store name that opens store details for the store it was
        /// built with.
        /// </summary>
        private class ClickableSpanText : ClickableSpan
        {
            private Activity activity;
            private int storeId;
            private string storeName;

            public ClickableSpanText(Activity activity, int storeId, string storeName)
            {
                this.activity = activity;
                this.storeId = storeId;
                this.storeName = storeName;
            }

            /// <summary>
            /// Sends only the ID and name, packed into a new Store object and passed as a JSON
            /// string under the "StoreData" extra for the store details screen to read.
            /// </summary>
            public override void OnClick(View widget)
            {
                Store storeData = new Store();
                storeData.StoreId = storeId;
                storeData.StoreName = storeName;
                Intent storeDetailsIntent = new Intent(activity, typeof(StoreDetailsActivity));
                var intentData = JsonConvert.SerializeObject(storeData);
                storeDetailsIntent.PutExtra("StoreData", intentData);
                activity.StartActivity(storeDetailsIntent);
            }

            /// <summary>
            /// Keeps the base link styling but turns the underline off. The color comes from the
            /// separate ForegroundColorSpan set in OnBindViewHolder.
            /// </summary>
            public override void UpdateDrawState(TextPaint ds)
            {
                base.UpdateDrawState(ds);
                ds.UnderlineText = false;
            }
        }
    }

    /// <summary>
    /// Plain Java object with an empty constructor and no fields or behavior of its own.
    /// </summary>
    class WeSellOrderTrackingAdapterViewHolder : Java.Lang.Object
    {

        public WeSellOrderTrackingAdapterViewHolder()
        {
        }
    }

    /// <summary>
    /// Holder for message rows, created for the VIEW_MESSAGE type; OnBindViewHolder does not fill
    /// it.
    /// </summary>
    public class ProductListMessageViewHolder : RecyclerView.ViewHolder
    {
        public TextView Message { get; set; }

        public ProductListMessageViewHolder(View itemView, Action<int> listener) : base(itemView)
        {
            // Finds the message text view once, when the holder is created, so it is not looked up
            // again on each bind.
            Message = itemView.FindViewById<TextView>(Resource.Id.msgTxt);

            // Reports LayoutPosition when tapped, the position as currently laid out, to the
            // adapter's OnClick, which raises ItemClick.
            itemView.Click += (sender, e) => listener(base.LayoutPosition);
        }


    }

}
