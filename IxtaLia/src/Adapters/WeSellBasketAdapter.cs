/*
 * Drives a RecyclerView of basket items for the sell basket, plus rows that are not real items: a
 * remove-all header, delivery and collection text headers, and one trailing totals footer. The row
 * type comes from each item's BoxId. FeedData appends the items to the caller's list, copies the
 * basket totals into static fields and rebuilds two JSON arrays of box ids (all boxes and
 * collection boxes). OnBindViewHolder fills each holder and attaches click handlers once per view.
 * Quantity changes, delivery-method changes, removals and save-for-later taps are passed to the
 * owning WeSellFragment, with a progress dialog shown while each call is awaited. The
 * store-selection buttons copy the box arrays and items into the shared checkout data before they
 * start the store-selection activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using IxtaLia.Activities;
using IxtaLia.Activities.Checkout;
using IxtaLia.Activities.MyAccount;
using IxtaLia.Adapters.Checkout;
using IxtaLia.Fragments;
using IxtaLia.Helpers;
using IxtaLia.Helpers.Commons;
using IxtaLia.Helpers.Models;
using RalriLin.Entities;
using RalriLin.EntitiesV1;
using GarvaNo.Data;
using Newtonsoft.Json;
using Org.Json;

namespace IxtaLia.Adapters
{
    /// <summary>
    /// The adapter keeps the list reference it is given and changes it in place with Clear and Add.
    /// The caller's list and the adapter's rows are therefore the same data.
    /// </summary>
    public class WeSellBasketAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Rows are BasketItem objects. BoxId "HEADER", "-1" and "-2" mark rows that are not items.
        /// Items with BoxId "-3" are shown as items but are left out of the box id arrays and the
        /// store-selection data.
        /// </summary>
        private readonly List<BasketItem> weSellBasketItems;
        private readonly Activity activity;
        private readonly string currencySymbol;
        private readonly WeSellFragment weSellFragment;
        private readonly string countryCode;
        /// <summary>
        /// This dialog is created once by InitializeProgressDialog and shared by typed quantity
        /// edits, the plus and minus controls and delivery-method updates. It stays null until the
        /// first of these runs.
        /// </summary>
        private ProgressDialog progressDialog;
        /// <summary>
        /// A new dialog is built each time the remove-all confirmation is accepted; it is separate
        /// from progressDialog.
        /// </summary>
        private ProgressDialog progressBoxflagRemoveAllDialog;
        /// <summary>
        /// This flag picks how item rows compute the per-item delivery charge, and whether the
        /// footer shows live totals or the static copies. FeedData overwrites the constructor
        /// value.
        /// </summary>
        bool isLocalBasket;
        /// <summary>
        /// FeedData resets this to 0; nothing else in this class changes it.
        /// </summary>
        public decimal localTotalItemDeliveryCharge;
        PreferenceHelper preferenceHelper;
        /// <summary>
        /// These five values must stay distinct, because OnCreateViewHolder picks a layout by
        /// matching them. They are static and not readonly, so they are shared by every instance.
        /// </summary>
        private static int TYPE_FOOTER = 1, TYPE_ITEM = 2, TYPE_HEADER = 3, TYPE_DELIVERYTEXT_HEADER = 4, TYPE_COLLECTIONTEXT_HEADER = 5;

        /// <summary>
        /// This field is static, so the most recent FeedData call on any instance decides what
        /// every footer shows. It stays null until FeedData runs, and the footer draws nothing
        /// while it is null.
        /// </summary>
        private static BasketData weSellBasketData;
        public static string prevWeSellEditorValue;
        private static decimal SellCost, ShippingCharge, TotalSellCost;
        /// <summary>
        /// FeedData sets this flag. When it is true, position 0 is bound as the remove-all /
        /// save-for-later header, and items with BoxId "HEADER" get TYPE_HEADER.
        /// </summary>
        bool _boxflagPressent;
        /// <summary>
        /// Holds the ids of items whose DeliveryMethodId is collection, excluding "-3". FeedData
        /// fills it, binding may add to it, and the store-selection buttons hand it to checkout
        /// data.
        /// </summary>
        JSONArray collectionboxList;
        /// <summary>
        /// Holds the ids of all real items except "-3", gathered the same way as collectionboxList.
        /// </summary>
        JSONArray allBoxlist;

        /// <summary>
        /// The constructor stores the fragment and activity and reads the country code from the
        /// application singleton. It starts with empty box id arrays, so they stay empty until
        /// FeedData runs or an item row is bound.
        /// </summary>
        public WeSellBasketAdapter(Activity activityContext, WeSellFragment weSellFrag, List<BasketItem> weSellBasketItems, bool isLocalBasket)
        {
            this.weSellBasketItems = weSellBasketItems;
            currencySymbol = IxtaLialication.Current.CurrencySymbol;
            activity = activityContext;
            weSellFragment = weSellFrag;
            if(preferenceHelper == null)
            {
                // A PreferenceHelper is created for the application's current context.
                preferenceHelper = PreferenceHelper.With(IxtaLialication.Current.CurrentContext);
            }
            this.isLocalBasket = isLocalBasket;
            countryCode = IxtaLialication.Current.CountryCode;
            allBoxlist = new JSONArray();
            collectionboxList = new JSONArray();
        }

        /// <summary>
        /// The checks run in this order: footer, "HEADER", "-1", "-2". A "HEADER" item seen while
        /// box flags are off falls through to TYPE_ITEM and is bound as a normal item row.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            // Order matters: the footer check must come first because position == Count would
            // index past the end of the list. Example: 3 items give positions 0..2 as rows and
            // position 3 as the footer.
            if (position == weSellBasketItems.Count)
                return TYPE_FOOTER;
            else
            if (_boxflagPressent && weSellBasketItems[position].BoxId == "HEADER")
                return TYPE_HEADER;
            else
            if ((weSellBasketItems[position].BoxId == "-1"))
                return TYPE_DELIVERYTEXT_HEADER;
            else
            if ((weSellBasketItems[position].BoxId == "-2"))
                return TYPE_COLLECTIONTEXT_HEADER;
            return TYPE_ITEM;
        }

        /// <summary>
        /// Each view type gets its own layout and holder class, except the delivery and collection
        /// text headers. Those two share one layout and DeliveryTextViewHolder, and
        /// OnBindViewHolder sets their text by BoxId.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == TYPE_HEADER)
            {
                View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.boxflags_header_layout, parent, false);
                // The box-flag header uses WeSellItemsNotAvailbaleViewHolder. OnBindViewHolder
                // reads its RemoveAllTxt and SflTxt views.
                return new WeSellItemsNotAvailbaleViewHolder(itemView);
            }
            if (viewType == TYPE_ITEM)
            {
                View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.preorder_view_layout, parent, false);
                return new WeSellBasketViewHolder(itemView);
            }
            if (viewType == TYPE_FOOTER)
            {
                View footerView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.preorder_basket_footer_layout, parent, false);
                return new FooterViewHolder(footerView);
            }
            if ((viewType == TYPE_DELIVERYTEXT_HEADER) || (viewType == TYPE_COLLECTIONTEXT_HEADER))
            {
                View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.delivery_collection_header_layout, parent, false);
                return new DeliveryTextViewHolder(itemView);
            }
            // Returning null here leaves RecyclerView without a holder, so every value
            // GetItemViewType can return must have a branch above.
            return null;
        }

        /// <summary>
        /// This span is the clickable store name in the collection header. It reads the chosen
        /// click-and-collect store from the application's checkout data when tapped, not when the
        /// row is bound, so it always opens the store selected at that moment.
        /// </summary>
        private class ClickableSpanText : ClickableSpan
        {
            private Activity activityInstance;
            public ClickableSpanText(Activity activityInstance)
            {
                this.activityInstance = activityInstance;
            }
            public override void OnClick(View widget)
            {
                Intent intentstore = new Intent(activityInstance, typeof(StoreDetailsActivity));

                // Only StoreId and StoreName are serialised. StoreDetailsActivity receives them as
                // JSON in the "StoreData" extra.
                string storedata = JsonConvert.SerializeObject(new Store() { StoreId = IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store.StoreId, StoreName = IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store.StoreName});
                intentstore.PutExtra("StoreData", storedata);
                activityInstance.StartActivity(intentstore);
            }

            /// <summary>
            /// The default link drawing is kept apart from the underline. The blue colour comes
            /// from the separate ForegroundColorSpan added in OnBindViewHolder.
            /// </summary>
            public override void UpdateDrawState(TextPaint ds)
            {
                base.UpdateDrawState(ds);
                ds.UnderlineText = false;
            }
        }

        /// <summary>
        /// This span is the inline remove link built by showClickableText. It keeps the box id and
        /// delivery method given when the row was bound and removes that box through the adapter's
        /// fragment.
        /// </summary>
        public class ClickableDeleteText : ClickableSpan
        {
            private WeSellBasketAdapter context;
            private Context activityInstance;
            private string boxId;
            private int deliveryMethod;
            public ClickableDeleteText(WeSellBasketAdapter context, Context activityInstance, string boxId, int deliveryMethod)
            {
                this.activityInstance = activityInstance;
                this.boxId = boxId;
                this.deliveryMethod = deliveryMethod;
                this.context = context;
            }
            /// <summary>
            /// Each tap creates its own non-cancellable spinner, separate from the adapter's shared
            /// progressDialog. The spinner is shown before RemoveData is awaited and hidden after
            /// it completes.
            /// </summary>
            public override async void OnClick(View widget)
            {
                ProgressDialog progressDialog = new ProgressDialog(activityInstance);
                progressDialog.Indeterminate = true;
                progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
                progressDialog.SetMessage(Common.GetStringResource(activityInstance, Resource.String.progress_message));
                progressDialog.SetCancelable(false);
                progressDialog.Show();
                await context.weSellFragment.RemoveData(boxId, deliveryMethod);
                progressDialog.Hide();
            }
        }

        /// <summary>
        /// Call this before any use of progressDialog, since the field starts null. Later calls
        /// return without change, so every caller shares the one dialog.
        /// </summary>
        private void InitializeProgressDialog()
        {
            if (progressDialog == null)
            {
                progressDialog = new ProgressDialog(activity);
                progressDialog.Indeterminate = true;
                progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
                progressDialog.SetMessage(Common.GetStringResource(activity, Resource.String.progress_message));
                progressDialog.SetCancelable(false);
            }
        }

        /// <summary>
        /// Unlike InitializeProgressDialog, this builds a new dialog on every call and replaces the
        /// field.
        /// </summary>
        private void InitializeBoxFlagRemoveAllDialog()
        {
            progressBoxflagRemoveAllDialog = new ProgressDialog(activity);
            progressBoxflagRemoveAllDialog.Indeterminate = true;
            progressBoxflagRemoveAllDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressBoxflagRemoveAllDialog.SetMessage(Common.GetStringResource(activity, Resource.String.progress_message));
            progressBoxflagRemoveAllDialog.SetCancelable(false);
        }
        /// <summary>
        /// The id is the position, so an item's id changes whenever rows before it are added or
        /// removed.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Only the list is emptied. The box id arrays, the static totals and weSellBasketData
        /// remain as they were until the next FeedData. After this call ItemCount is 1, so only the
        /// footer is drawn.
        /// </summary>
        public void ClearData()
        {
            weSellBasketItems.Clear();
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Appends to the existing list rather than replacing it; callers that want a fresh list
        /// call ClearData first, otherwise rows are duplicated. When box flags are present, the
        /// synthetic "HEADER" item is added first so it sits at position 0, which OnBindViewHolder
        /// relies on.
        /// </summary>
        public void FeedData(IEnumerable<BasketItem> weSellBsktItems, BasketData getWeSellBasketData, bool isLocalbasket, bool isBoxFlagPresent = false)
        {
            // The flag is stored before the items are added, so GetItemViewType already sees it on
            // the next layout pass.
            _boxflagPressent = isBoxFlagPresent;
            if (isBoxFlagPresent)
            {
                // The synthetic header item has only BoxId set; all its other fields keep their
                // defaults.
                BasketItem item = new BasketItem();
                item.BoxId = "HEADER";
                weSellBasketItems.Add(item);
            }
            // Items are appended in the order given, after any rows already in the list.
            foreach (var getItem in weSellBsktItems)
            {
                weSellBasketItems.Add(getItem);
            }


            // getWeSellBasketData must not be null, because the totals below are read from it
            // directly. Since the field is static, this replaces the data for every instance.
            weSellBasketData = getWeSellBasketData;
            // This call's value replaces the one given to the constructor.
            isLocalBasket = isLocalbasket;

            // The totals are copied into static fields, so they are shared by every instance of
            // this adapter and survive past this one; the footer reads them for non-local baskets.
            SellCost = weSellBasketData.SellCost;
            ShippingCharge = weSellBasketData.DeliveryCharge;
            TotalSellCost = weSellBasketData.TotalSellCost;
            // The box lists are rebuilt from scratch from every item, and each item is marked
            // addedIncollectionQuantity so OnBindViewHolder does not add it again.
            localTotalItemDeliveryCharge = 0;
            collectionboxList = new JSONArray();
            allBoxlist = new JSONArray();
            // Marker rows are skipped. "-3" items are still marked as added so that binding does
            // not process them again, but their ids are not stored.
            foreach (var boxItem in weSellBasketItems.Where(p => p.BoxId != "HEADER" && p.BoxId != "-1" && p.BoxId != "-2"))
            {
                // Example: items A (delivery), B (collection) and a "-3" collection row give
                // allBoxlist [A, B] and collectionboxList [B].
                if (boxItem.BoxId != "-3")
                    allBoxlist.Put(boxItem.BoxId);

                if (boxItem.DeliveryMethodId == (int)EnumDeliveryMethod.Collection && boxItem.BoxId != "-3")
                    collectionboxList.Put(boxItem.BoxId);

                boxItem.addedIncollectionQuantity = true;
            }
            // A full data-set change rebinds every row, including the footer, so the new totals
            // appear.
            NotifyDataSetChanged();
        }

        public override int ItemCount
        {
            get
            {
                // The extra position past the last basket item is always the footer;
                // GetItemViewType maps index Count to TYPE_FOOTER and OnBindViewHolder treats it
                // as the totals row. An empty basket still yields one row, the footer.
                return weSellBasketItems.Count() + 1;
            }
        }
        
        /// <summary>
        /// Rows are routed by position: position 0 is the header when box flags are on, the
        /// positions before Count are marker or item rows, and Count is the footer. The whole body
        /// sits in one try, so an exception at any step is passed to Common.TrackError and the
        /// holder is left partly bound.
        /// </summary>
        [Obsolete]
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                // Position 0 is assumed to be the "HEADER" item whenever box flags are present,
                // matching the order FeedData inserts it.
                if (_boxflagPressent && position == 0)
                {
                    WeSellItemsNotAvailbaleViewHolder vh1 = holder as WeSellItemsNotAvailbaleViewHolder;

                    // The HasOnClickListeners guard stops a recycled holder from stacking a second
                    // handler on every bind.
                    if (!vh1.RemoveAllTxt.HasOnClickListeners)
                        vh1.RemoveAllTxt.Click += async delegate
                        {
                            try
                            {
                                // Removal does not happen here; the dialog only runs it if the
                                // user confirms.
                                showDeleteAllBoxflagAlertDialog(activity);
                            }
                            catch (Exception ex)
                            {
                                Common.TrackError(ex);
                            }
                        };

                    if (!vh1.SflTxt.HasOnClickListeners)
                        vh1.SflTxt.Click += async delegate
                        {
                            // The click-and-collect setting is read at tap time, so it picks the
                            // save-for-later route that matches the current settings, not the ones
                            // at bind time.
                            if (IxtaLialication.Current.AppSettings.IsClickandCollectEnabled)
                            {
                                await weSellFragment.AddCnCItemsToSfl();
                            }
                            else
                            {
                                await weSellFragment.AddBoxflagItemsToSfl();
                            }
                        };
                }
                else
                if (position != weSellBasketItems.Count)
                {
                    // Any position before the footer reaches this branch. "-1" and "-2" are the
                    // text header rows, and all other ids are item rows.
                    if (weSellBasketItems[position].BoxId == "-1")
                    {
                        DeliveryTextViewHolder vh = holder as DeliveryTextViewHolder;
                        vh.tvDeliveryHeader.Text = Common.GetStringResource(activity, Resource.String.weSell_deliveryOR);
                        // The delivery header never offers a store change, so its button is hidden
                        // on every bind.
                        vh.btnChangeStore.Visibility = ViewStates.Gone;
                    }
                    else
                    if (weSellBasketItems[position].BoxId == "-2")
                    {
                        // The store link and the change-store button are shown only when a store
                        // is chosen and its StoreId is not 0. Otherwise the plain
                        // collection-enabled text is shown.
                        DeliveryTextViewHolder vh = holder as DeliveryTextViewHolder;
                        if (IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails != null && IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store != null && IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store.StoreId != 0)
                        {
                            // Counts real items chosen for collection (method 2), excluding "-3"
                            // rows; with zero such items the header switches to the plain
                            // collection-enabled text and the change-store button is hidden.
                            int collectionTextSelectedCount = (weSellBasketItems.FindAll(p => p.BoxId != "-3" && p.DeliveryMethodId == (int)EnumDeliveryMethod.Collection)).Count();
                            // The button is made visible first; it is hidden again below if no
                            // item is chosen for collection.
                            vh.btnChangeStore.Visibility = ViewStates.Visible;
                            string text = Common.GetStringResource(activity, Resource.String.collection_from_text);
                            // When the store has no name, clickableText stays empty and the span
                            // covers zero characters, so only the prefix is shown.
                            string clickableText = "";
                            if (IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store.StoreName != null)
                            {
                                clickableText = IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store.StoreName;
                            }
                            var completeText = text + clickableText;
                            ClickableSpanText clickableSpanText = new ClickableSpanText(activity);
                            SpannableString spannableString = new SpannableString(completeText);
                            // The span covers only the store name, from the end of the prefix text
                            // to the end of the whole string. Example: a prefix of 16 characters
                            // and the name "Leeds" give the span [16, 21).
                            spannableString.SetSpan(clickableSpanText, text.Length, (text.Length + clickableText.Length), SpanTypes.InclusiveExclusive);
                            spannableString.SetSpan(new ForegroundColorSpan(Color.ParseColor("#3399ff")), text.Length, (text.Length + clickableText.Length), SpanTypes.InclusiveExclusive);
                            vh.tvDeliveryHeader.SetText(spannableString, TextView.BufferType.Normal);
                            // LinkMovementMethod is required for a ClickableSpan to receive taps;
                            // without it the store name is drawn as a link but does nothing.
                            vh.tvDeliveryHeader.MovementMethod = LinkMovementMethod.Instance;
                            // The handler is attached once per holder. It copies the box id arrays
                            // and the real items into checkout data at tap time, so the
                            // store-selection screen gets the current lists, not the ones from
                            // bind time.
                            if (!vh.btnChangeStore.HasOnClickListeners)
                                vh.btnChangeStore.Click += delegate
                                {
                                    if (collectionboxList != null)
                                        IxtaLialication.Current.CheckoutData.WeSellData.ClicknCollectCollectionboxList = collectionboxList;
                                    if (allBoxlist != null)
                                        IxtaLialication.Current.CheckoutData.WeSellData.ClicknCollectAllboxList = allBoxlist;
                                    if (weSellBasketItems != null)
                                        IxtaLialication.Current.CheckoutData.WeSellData.weSellBasketItems = weSellBasketItems.Where(p => p.BoxId != "-3").ToList();
                                    Intent clicknCollectIntent = new Intent(activity, typeof(ClicknCollectBasketStoreSelection));
                                    activity.StartActivity(clicknCollectIntent);
                                };
                            if (collectionTextSelectedCount == 0)
                            {
                                vh.btnChangeStore.Visibility = ViewStates.Gone;
                                vh.tvDeliveryHeader.Text = Common.GetStringResource(activity, Resource.String.store_collection_enabled_text);
                                return;
                            }
                        }
                        else
                        {
                            // No store is chosen, or the store id is 0, so the header only states
                            // that collection is available.
                            vh.btnChangeStore.Visibility = ViewStates.Gone;
                            vh.tvDeliveryHeader.Text = Common.GetStringResource(activity, Resource.String.store_collection_enabled_text);
                        }
                    }
                    else
                    {
                        // This branch covers real item rows. Every visibility and label is set on
                        // each bind because the holder may be reused for another item.
                        WeSellBasketViewHolder vh = holder as WeSellBasketViewHolder;
                        // Item rows are marked non-recyclable. Their listeners capture this holder
                        // and item through HasOnClickListeners guards, so reusing the holder would
                        // keep handlers bound to an earlier item.
                        vh.IsRecyclable = false;
                        var item = weSellBasketItems[position];
                        // An item moved from collection to delivery shows only a notice with its
                        // box name, and the main layout is hidden. The rest of this bind still
                        // runs on the hidden views.
                        if (item.collectionItemMovetoDelivery)
                        {
                            vh.txtItemMoveTocollection.Visibility = ViewStates.Visible;
                            vh.txtItemMoveTocollection.SetText(Html.FromHtml("<span style=\"font-size:21px; color:#63A0FC;\">" + item.BoxName + "</span></br> " + Common.GetStringResource(activity, Resource.String.collection_move_delivery_tag)), TextView.BufferType.Normal);
                            vh.llMainParentLayout.Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            vh.txtItemMoveTocollection.Visibility = ViewStates.Gone;
                            vh.llMainParentLayout.Visibility = ViewStates.Visible;
                        }
                        // Save fro later hide and show settings
                        if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled)
                            vh.ImgHeart.Visibility = ViewStates.Visible;
                        else
                            vh.ImgHeart.Visibility = ViewStates.Gone;

                        // The outer layout is shown again on every bind, whatever state the holder
                        // had before.
                        vh.llMainLayout.Visibility = ViewStates.Visible;
                        // The box id and delivery method are kept on the holder because the delete
                        // icon, product links and save-for-later handlers read them from vh at tap
                        // time.
                        vh.BoxId = item.BoxId;
                        vh.deliveryMethod = item.DeliveryMethodId;
                        // Each item is added to the box id lists at most once, even though binding
                        // repeats on scroll. The flag is stored on the item itself, so it persists
                        // until FeedData replaces the lists.
                        if (!item.addedIncollectionQuantity)
                        {
                            if (item.BoxId != "-3")
                                allBoxlist.Put(item.BoxId);

                            if (item.DeliveryMethodId == (int)EnumDeliveryMethod.Collection && item.BoxId != "-3")
                                collectionboxList.Put(item.BoxId);

                            item.addedIncollectionQuantity = true;
                        }

                        vh.BoxName.Text = item.BoxName;
                        // The delivery radio handlers and the save-for-later call read
                        // basketVhItem. They act on the item bound most recently, not the one
                        // present when the handler was attached.
                        vh.basketVhItem = item;
                        vh.BoxCatSuperCat.SetText(Html.FromHtml("<b>" + item.SuperCatFriendlyName + "</b>" + " / " + item.CategoryFriendlyName), TextView.BufferType.Normal);
                        vh.BoxQuantity.Text = item.Quantity.ToString();
                        // The price text is produced by the AsString extension on the decimal
                        // SellPrice.
                        vh.BoxPrice.SetText(item.SellPrice.AsString(), TextView.BufferType.Normal);
                        // A quantity of 1 shows the delete icon in place of the minus control, so
                        // stepping below one goes through the delete confirmation instead of a
                        // quantity update.
                        if (vh.BoxQuantity.Text == "1")
                        {
                            vh.BoxImgDelete.Visibility = ViewStates.Visible;
                            vh.tvDeleteQuantity.Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            vh.BoxImgDelete.Visibility = ViewStates.Gone;
                            vh.tvDeleteQuantity.Visibility = ViewStates.Visible;
                        }

                        // Local baskets compute the per-item delivery charge here and write it
                        // back into the item. Server baskets use the ItemDeliveryCharge already on
                        // the item.
                        if (isLocalBasket)
                        {
                            // A per-item delivery charge applies only when the sell price is under
                            // the exemption and the configured charge is positive. Example:
                            // quantity 3 with a 1.50 charge gives 4.50.
                            if (item.SellPrice < IxtaLialication.Current.AppSettings.ItemDeliveryExemption && IxtaLialication.Current.AppSettings.ItemDeliveryChargeIncurred > 0)
                            {
                                vh.llItemDeliveryCharge.Visibility = ViewStates.Visible;
                                // The quantity is read back from the text just set from
                                // item.Quantity; Convert.ToInt16 limits it to 32767.
                                item.ItemDeliveryCharge = (Convert.ToInt16(vh.BoxQuantity.Text) * IxtaLialication.Current.AppSettings.ItemDeliveryChargeIncurred);
                                vh.rbDeliveryCharges.SetText(Common.GetStringResource(activity, Resource.String.localbasket_withdelivery_label) + item.ItemDeliveryCharge.AsString(), TextView.BufferType.Normal);
                                vh.BoxDeliveryCharge.SetText(Common.GetStringResource(activity, Resource.String.example_delivery_header) + Html.FromHtml("<b> <font color='#333333'>" + item.ItemDeliveryCharge.AsString() + "</font> </b>"), TextView.BufferType.Normal);
                            }
                            else
                            {
                                // The label depends only on whether a charge is configured: the
                                // pickup option text when the charge is positive, the collection
                                // text when it is 0 or less.
                                string stringValue = (IxtaLialication.Current.AppSettings.ItemDeliveryChargeIncurred > 0 ? Common.GetStringResource(activity, Resource.String.pickup_basket_button_option) : Common.GetStringResource(activity, Resource.String.rb_collection_basket));
                                vh.llItemDeliveryCharge.Visibility = ViewStates.Visible;
                                vh.rbDeliveryCharges.SetText(stringValue, TextView.BufferType.Normal);
                            }
                        }
                        else if (item.ItemDeliveryCharge > 0)
                        {
                            // A server basket item with a positive stored charge shows that amount
                            // on both the radio label and the summary line.
                            vh.llItemDeliveryCharge.Visibility = ViewStates.Visible;
                            vh.rbDeliveryCharges.SetText(Common.GetStringResource(activity, Resource.String.localbasket_withdelivery_label) + item.ItemDeliveryCharge.AsString(), TextView.BufferType.Normal);
                            vh.BoxDeliveryCharge.SetText(Common.GetStringResource(activity, Resource.String.example_delivery_header) + Html.FromHtml("<b> <font color='#333333'>" + item.ItemDeliveryCharge.AsString() + "</font> </b>"), TextView.BufferType.Normal);
                        }
                        else
                        {
                            // A server item with no stored charge shows a computed charge only
                            // when it is set for collection and priced under the exemption. All
                            // other items get the pickup or collection label.
                            if (item.DeliveryMethodId == (int)EnumDeliveryMethod.Collection)
                            {
                                if (item.SellPrice < IxtaLialication.Current.AppSettings.ItemDeliveryExemption && IxtaLialication.Current.AppSettings.ItemDeliveryChargeIncurred > 0)
                                {
                                    vh.llItemDeliveryCharge.Visibility = ViewStates.Visible;
                                    // This amount is only shown on the radio button. The summary
                                    // line below still shows item.ItemDeliveryCharge, which this
                                    // branch leaves unchanged.
                                    decimal valueRepresent = (Convert.ToInt16(vh.BoxQuantity.Text) * IxtaLialication.Current.AppSettings.ItemDeliveryChargeIncurred);
                                    vh.rbDeliveryCharges.SetText(Common.GetStringResource(activity, Resource.String.localbasket_withdelivery_label) + valueRepresent.AsString(), TextView.BufferType.Normal);
                                    vh.BoxDeliveryCharge.SetText(Common.GetStringResource(activity, Resource.String.example_delivery_header) + Html.FromHtml("<b> <font color='#333333'>" + item.ItemDeliveryCharge.AsString() + "</font> </b>"), TextView.BufferType.Normal);
                                }
                                else
                                {
                                    string stringValue = (IxtaLialication.Current.AppSettings.ItemDeliveryChargeIncurred > 0 ? Common.GetStringResource(activity, Resource.String.pickup_basket_button_option) : Common.GetStringResource(activity, Resource.String.rb_collection_basket));
                                    vh.llItemDeliveryCharge.Visibility = ViewStates.Visible;
                                    vh.rbDeliveryCharges.SetText(stringValue, TextView.BufferType.Normal);
                                }
                            }
                            else
                            {
                                // Delivery items without a stored charge get the same label choice
                                // as the local basket's exempt case.
                                string stringValue = (IxtaLialication.Current.AppSettings.ItemDeliveryChargeIncurred > 0 ? Common.GetStringResource(activity, Resource.String.pickup_basket_button_option) : Common.GetStringResource(activity, Resource.String.rb_collection_basket));
                                vh.llItemDeliveryCharge.Visibility = ViewStates.Visible;
                                vh.rbDeliveryCharges.SetText(stringValue, TextView.BufferType.Normal);
                            }
                        }
                        // When the static image host is on, the URL comes from ImageLoadHelper or
                        // from the item's medium image URL. When it is off, the medium image URL
                        // is always used.
                        if (IxtaLialication.Current.AppSettings.isStaticImageHostEnabled)
                        {
                            // The internal flag chooses between the generated image host URL and
                            // the item's own medium image URL. Both paths are normalised through
                            // Uri before loading, with basket_preorder_product as placeholder and
                            // error image.
                            if (item.ImageNames != null || item.mediumImageNames != null)
                            {
                                var imgURl = string.Empty;
                                // An item whose image type is not internal gets a URL built by
                                // ImageLoadHelper from the item, with size argument 1.
                                if (item.IsImageTypeInternal == false)
                                {
                                    imgURl = new Uri(ImageLoadHelper.GetInstance().GetWest10ImageURL(item, 1)).ToString();
                                }
                                else
                                {
                                    imgURl = item.ImageUrls.MediumImageURL;
                                }
                                var mImage = new Uri(imgURl);
                                // GetComponents with HttpRequestUrl keeps the scheme, host, port,
                                // path and query and drops any fragment and user info. UriEscaped
                                // percent-encodes characters that need it.
                                var getMImageAbsoluteUrl = mImage.GetComponents(UriComponents.HttpRequestUrl, UriFormat.UriEscaped);
                                ImageLoadHelper.GetInstance().ImageLoad(getMImageAbsoluteUrl, Resource.Drawable.basket_preorder_product, Resource.Drawable.basket_preorder_product, vh.BoxImage, 2);
                            }
                            else
                            {
                                // Uri's constructor throws on a null or relative string. The outer
                                // catch then reports the exception, and the rest of this row's
                                // binding is skipped.
                                var mImage = new Uri(item.ImageUrls.MediumImageURL);
                                var getMImageAbsoluteUrl = mImage.GetComponents(UriComponents.HttpRequestUrl, UriFormat.UriEscaped);
                                ImageLoadHelper.GetInstance().ImageLoad(getMImageAbsoluteUrl, Resource.Drawable.basket_preorder_product, Resource.Drawable.basket_preorder_product, vh.BoxImage, 2);
                            }
                        }
                        else
                        {
                            var mImage = new Uri(item.ImageUrls.MediumImageURL);
                            var getMImageAbsoluteUrl = mImage.GetComponents(UriComponents.HttpRequestUrl, UriFormat.UriEscaped);
                            ImageLoadHelper.GetInstance().ImageLoad(getMImageAbsoluteUrl, Resource.Drawable.basket_preorder_product, Resource.Drawable.basket_preorder_product, vh.BoxImage, 2);
                        }

                        // The "not available" notice appears only when box flags are on and
                        // click-and-collect is off. The not-for-sale case is checked before the
                        // not-for-web-sale case.
                        if (!item.BoxSaleAllowed && IxtaLialication.Current.AppSettings.IsBoxesFlagsEnabled && !IxtaLialication.Current.AppSettings.IsClickandCollectEnabled)
                        {
                            // The notice area and its text are set together, and the not-for-sale
                            // text takes precedence.
                            vh.rlBuyBtns.Visibility = ViewStates.Visible;
                            vh.boxflagsBuyBtn.Text = Common.GetStringResource(activity, Resource.String.basket_item_notavailableinbasket_delivery);
                        }
                        else
                    if (!item.BoxWebSaleAllowed && IxtaLialication.Current.AppSettings.IsBoxesFlagsEnabled && !IxtaLialication.Current.AppSettings.IsClickandCollectEnabled)
                        {
                            vh.rlBuyBtns.Visibility = ViewStates.Visible;
                            vh.boxflagsBuyBtn.Text = Common.GetStringResource(activity, Resource.String.basket_item_notavailableinbasket_weSell);
                        }
                        else
                        {
                            vh.rlBuyBtns.Visibility = ViewStates.Gone;
                        }
                        // With click-and-collect on, each item shows delivery and collection radio
                        // buttons, or the inline remove link.
                        if (IxtaLialication.Current.AppSettings.IsClickandCollectEnabled)
                        {
                            // An item that has no delivery and no collection stock, or that is
                            // flagged for deletion, shows the inline remove link in place of the
                            // delivery options.
                            if ((item.deliveryNotPresent && item.CollectionQuantity <= 0) || item.collectionItemNeedToDelete)
                            {
                                vh.txtDeliveryNotAvailble.Visibility = ViewStates.Visible;
                                vh.llItemDeliveryCharge.Visibility = ViewStates.Gone;
                                showClickableText(this, vh.txtDeliveryNotAvailble, vh.BoxId, item.DeliveryMethodId);
                            }
                            else
                            {
                                vh.txtDeliveryNotAvailble.Visibility = ViewStates.Gone;
                                // In click-and-collect mode the delivery charge summary line is
                                // hidden; only the radio buttons carry the charge text.
                                vh.BoxDeliveryCharge.Visibility = ViewStates.Gone;
                                // Delivery methods 0 and 1 both count as delivery; 2 is
                                // collection.
                                if (item.DeliveryMethodId == (int)EnumDeliveryMethod.Delivery || item.DeliveryMethodId == 0)
                                {
                                    // A DeliveryMethodId of 0 is treated as delivery, so an item
                                    // with no method set starts with the delivery option checked.
                                    vh.rbDeliveryCharges.Checked = true;
                                }
                                else
                                {
                                    vh.rbCollectionBtn.Checked = true;
                                }

                                // When an item cannot be sold on the web or has no e-commerce
                                // stock, the delivery button is disabled and greyed while the
                                // current choice stays checked.
                                if ((item.BoxSaleAllowed && !item.BoxWebSaleAllowed) || item.EcomQuantityOnHand <= 0)
                                {
                                    if (item.DeliveryMethodId == (int)EnumDeliveryMethod.Collection)
                                    {
                                        vh.rbCollectionBtn.Checked = true;
                                        vh.rbDeliveryCharges.SetText(Common.GetStringResource(activity, Resource.String.notavailable_cexsite_text), TextView.BufferType.Normal);
                                        vh.rbDeliveryCharges.Enabled = false;
                                        vh.rbDeliveryCharges.ButtonTintList = Android.Content.Res.ColorStateList.ValueOf(Color.ParseColor("#EBEBEB"));
                                    }
                                    else
                                    {
                                        vh.rbDeliveryCharges.Checked = true;
                                        vh.rbDeliveryCharges.SetText(Common.GetStringResource(activity, Resource.String.notavailable_cexsite_text), TextView.BufferType.Normal);
                                        vh.rbDeliveryCharges.Enabled = false;
                                        vh.rbDeliveryCharges.ButtonTintList = Android.Content.Res.ColorStateList.ValueOf(Color.ParseColor("#EBEBEB"));
                                    }
                                }
                                // With no collection stock, the collection button is disabled.
                                // Either way, a recycled state cannot re-enable it, because this
                                // holder is not recyclable.
                                if (item.CollectionQuantity <= 0)
                                {
                                    if (item.DeliveryMethodId == 0 || item.DeliveryMethodId == (int)EnumDeliveryMethod.Delivery)
                                    {
                                        vh.rbDeliveryCharges.Checked = true;
                                        vh.rbCollectionBtn.Enabled = false;
                                        vh.rbCollectionBtn.ButtonTintList = Android.Content.Res.ColorStateList.ValueOf(Color.ParseColor("#EBEBEB"));
                                    }
                                    else
                                    {
                                        vh.rbCollectionBtn.Checked = true;
                                        vh.rbCollectionBtn.Enabled = false;
                                        vh.rbCollectionBtn.ButtonTintList = Android.Content.Res.ColorStateList.ValueOf(Color.ParseColor("#EBEBEB"));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // With click-and-collect off, the delivery summary line is shown and
                            // the radio group is hidden.
                            vh.BoxDeliveryCharge.Visibility = ViewStates.Visible;
                            vh.rgDeliveryGroup.Visibility = ViewStates.Gone;
                        }
                        // Tapping the name or the image opens ProductInfoActivity. It passes the
                        // id and name read from vh at tap time, serialised as JSON in the
                        // "BoxData" extra.
                        if (!vh.BoxName.HasOnClickListeners)
                        {
                            vh.BoxName.Click += delegate
                            {
                                string boxData = JsonConvert.SerializeObject(new Product() { BoxId = vh.BoxId, BoxName = vh.BoxName.Text });
                                Intent intent = new Intent(activity, typeof(ProductInfoActivity));
                                intent.PutExtra("BoxData", boxData);
                                activity.StartActivity(intent);
                            };
                        }
                        if (!vh.BoxImage.HasOnClickListeners)
                        {
                            vh.BoxImage.Click += delegate
                            {
                                string boxData = JsonConvert.SerializeObject(new Product() { BoxId = vh.BoxId, BoxName = vh.BoxName.Text });
                                Intent intent = new Intent(activity, typeof(ProductInfoActivity));
                                intent.PutExtra("BoxData", boxData);
                                activity.StartActivity(intent);
                            };
                        }
                        

                        // BQuantity records the bound quantity. It is the base for the plus and
                        // minus controls and the value restored when a typed quantity overflows.
                        vh.BQuantity = item.Quantity;

                        //Focus Change on Quantity Box
                        vh.BoxQuantity.ClearFocus();
                        // This subscribes once per holder. The handler only acts when e.Handled is
                        // already true on arrival and the action is Done or Enter; an empty field
                        // is sent as quantity 0.
                        if (!vh.QuantityEditorActionAttached)
                        {
                        // The flag is set before subscribing, so a rebind of this holder never
                        // adds a second EditorAction handler.
                        vh.QuantityEditorActionAttached = true;
                        vh.BoxQuantity.EditorAction += async delegate (object sender, TextView.EditorActionEventArgs e)
                        {
                            if (e.Handled)
                            {
                                e.Handled = false;
                                if (e.ActionId == ImeAction.Done || (e.Event != null && e.Event.KeyCode == Keycode.Enter))
                                {
                                    // The shared dialog is shown through RunOnUiThread because
                                    // this handler continues after awaits.
                                    InitializeProgressDialog();
                                    activity.RunOnUiThread(() => progressDialog.Show());
                                    string boxId = vh.BoxId;
                                    if (!string.IsNullOrEmpty(vh.BoxQuantity.Text))
                                    {
                                        try
                                        {
                                            // The typed text goes through Convert.ToInt16, and the
                                            // update is tagged with action 2. Example: typing
                                            // 40000 overflows Int16, so the text is reset to the
                                            // previous quantity and no update is sent.
                                            await weSellFragment.UpdateData(boxId, Convert.ToInt16(vh.BoxQuantity.Text), vh.BoxQuantity, vh.BQuantity, vh, 2);
                                        }
                                        catch (OverflowException)
                                        {
                                            vh.BoxQuantity.Text = vh.BQuantity.ToString();
                                        }
                                    }
                                    else
                                    {
                                        // An empty field is sent as quantity 0, with the previous
                                        // quantity still passed for the fragment to use.
                                        await weSellFragment.UpdateData(boxId, 0, vh.BoxQuantity, vh.BQuantity, vh, 2);
                                    }
                                    HideKeyboard(vh.BoxQuantity);
                                    vh.BoxQuantity.ClearFocus();
                                    // The event is marked handled after the update, the keyboard
                                    // hide and the focus clear.
                                    e.Handled = true;
                                    if (progressDialog != null && progressDialog.IsShowing)
                                        activity.RunOnUiThread(() => progressDialog.Dismiss());
                                }
                            }
                        };
                        }

                        //Remove Item from Basket
                        if (!vh.BoxImgDelete.HasOnClickListeners)
                        {
                            // AlertDialog Show returns at once, so the spinner is hidden as soon
                            // as the confirmation appears. The removal itself runs from the
                            // dialog's Yes button.
                            vh.BoxImgDelete.Click += delegate
                            {
                                string boxId = vh.BoxId;
                                InitializeProgressDialog();
                                progressDialog.Show();
                                showDeleteAlertDialog(boxId, vh.deliveryMethod, activity);
                                progressDialog.Hide();
                            };
                        }

                        // BoxId is set again after the handlers are attached, so click handlers
                        // read the id of the item currently bound through vh, not a captured copy.
                        vh.BoxId = weSellBasketItems[position].BoxId;
                        // The heart icon shows whether the bound item is already in the global
                        // save-for-later list.
                        if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled)
                        {
                            vh.ImgHeart.Visibility = ViewStates.Visible;

                            if (IxtaLialication.Current.GlobalSaveForLaterItems != null)
                            {
                                // The comparison ignores case, so ids differing only in letter
                                // case count as the same saved item.
                                var saveForLaterItem = IxtaLialication.Current.GlobalSaveForLaterItems.FirstOrDefault(saveForLaterItem => saveForLaterItem.BoxId.Equals(vh.BoxId, StringComparison.OrdinalIgnoreCase));
                                if (saveForLaterItem != null && saveForLaterItem.BoxId.Equals(vh.BoxId, StringComparison.OrdinalIgnoreCase))
                                {
                                    // If the id is found in the saved list, the outlined heart is
                                    // shown; if it is not found, or the list is null, the filled
                                    // heart is shown.
                                    vh.ImgHeart.SetImageResource(Resource.Drawable.red_outlined_heart);
                                }
                                else
                                {
                                    vh.ImgHeart.SetImageResource(Resource.Drawable.red_heart);
                                }
                            }
                            else
                            {
                                vh.ImgHeart.SetImageResource(Resource.Drawable.red_heart);
                            }

                            if (!vh.rlSaveforlaterLayout.HasOnClickListeners)
                            {
                                // Save for later operation
                                vh.rlSaveforlaterLayout.Click += async delegate
                                {
                                    // The layout stays disabled until the UI callback or an error
                                    // path turns it back on, so repeated taps cannot start
                                    // overlapping favourites calls.
                                    vh.rlSaveforlaterLayout.Enabled = false;
                                    // This reassigns the captured holder parameter from the view's
                                    // Tag; the handler then keeps working through vh.
                                    holder = (WeSellBasketViewHolder)vh.rlSaveforlaterLayout.Tag;
                                    if (Common.IsConnectedToInternetConnectiveManager())
                                    {
                                        try
                                        {
                                            vh.progressBar.Visibility = ViewStates.Visible;
                                            vh.ImgHeart.Visibility = ViewStates.Gone;
                                            // The favourites call runs off the UI thread; every
                                            // view change afterwards is marshalled back through
                                            // RunOnUiThread. Result codes: 1 added (the item is
                                            // then removed from the basket), 0 removed, 2 and 4
                                            // only show a message.
                                            await Task.Run(async () =>
                                            {
                                                // The helper receives the activity, the current box
                                                // id and the bound item. Its integer result decides
                                                // the UI update below.
                                                int result = await FavouritesHelper.AddOrDeleteFavouritesAsync(
                                                        activity, vh.BoxId, vh.basketVhItem);
                                                if (activity != null)
                                                {
                                                    activity.RunOnUiThread(async () =>
                                                    {
                                                        if (result == 1)
                                                        {
                                                            // For an added favourite, the save-for-later data is
                                                            // refreshed before the item is removed from the
                                                            // basket, and then the toast is shown.
                                                            await weSellFragment.refreshSaveForLaterData(vh.BoxId, result);
                                                            await weSellFragment.RemoveData(vh.BoxId, vh.deliveryMethod);
                                                            Common.ShowToastNew(activity, Common.GetStringResource(activity, Resource.String.favourite_added_message), ToastLength.Short);
                                                        }
                                                        else if (result == 0)
                                                        {
                                                            vh.ImgHeart.SetImageResource(Resource.Drawable.red_heart);
                                                            await weSellFragment.refreshSaveForLaterData(vh.BoxId, result);
                                                            Common.ShowToastNew(activity, Common.GetStringResource(activity, Resource.String.favourite_removed_message), ToastLength.Short);
                                                        }
                                                        else if (result == 2)
                                                        {
                                                            Common.ShowToastNew(activity, Common.GetStringResource(activity, Resource.String.pull_to_refresh), ToastLength.Short);
                                                        }
                                                        else if (result == 4)
                                                        {
                                                            // The login-limit message uses Common.ShowToast,
                                                            // while the other results use ShowToastNew.
                                                            Common.ShowToast(activity, Common.GetStringResource(activity, Resource.String.login_limit_reached), ToastLength.Short);
                                                        }
                                                        vh.ImgHeart.Visibility = ViewStates.Visible;
                                                        vh.rlSaveforlaterLayout.Enabled = true;
                                                    });
                                                }
                                            });
                                            // This can run before the posted UI callback, so the
                                            // spinner hides while the heart may still be hidden;
                                            // the callback restores it and re-enables the layout.
                                            vh.progressBar.Visibility = ViewStates.Gone;
                                        }
                                        catch (Exception)
                                        {
                                            // If anything in the call throws, the spinner is
                                            // hidden and the heart and the layout are restored, so
                                            // the user can try again.
                                            vh.progressBar.Visibility = ViewStates.Gone;
                                            vh.ImgHeart.Visibility = ViewStates.Visible;
                                            vh.rlSaveforlaterLayout.Enabled = true;
                                        }
                                    }
                                    else
                                    {
                                        // When there is no connection, no request is made. A
                                        // message is shown and the layout is re-enabled at once.
                                        Common.ShowToastNew(activity, Common.GetStringResource(activity, Resource.String.pull_to_refresh), ToastLength.Short);
                                        vh.rlSaveforlaterLayout.Enabled = true;
                                    }
                                };
                            }
                        }
                        else
                        {
                            vh.ImgHeart.Visibility = ViewStates.Gone;
                        }
                        if (!vh.rbCollectionBtn.HasOnClickListeners)
                        {
                            // Tapping collection sends an update only when the item is not already
                            // set for collection.
                            vh.rbCollectionBtn.Click += async delegate
                            {

                                // A request is sent only when the method actually changes, so
                                // tapping the already-selected option does nothing.
                                if (vh.basketVhItem.DeliveryMethodId != (int)EnumDeliveryMethod.Collection)
                                {
                                    await updateItemDeliveryStatusAsync(vh.basketVhItem, (int)EnumDeliveryMethod.Collection, vh.rbDeliveryCharges, vh.rbCollectionBtn);
                                }


                            };
                        }
                        if (!vh.rbDeliveryCharges.HasOnClickListeners)
                        {
                            vh.rbDeliveryCharges.Click += async delegate
                            {
                                // The check compares with the Delivery value, so an item whose
                                // method is 0 still sends an update when delivery is tapped.
                                if (vh.basketVhItem.DeliveryMethodId != (int)EnumDeliveryMethod.Delivery)
                                {
                                    await updateItemDeliveryStatusAsync(vh.basketVhItem, (int)EnumDeliveryMethod.Delivery,vh.rbDeliveryCharges,vh.rbCollectionBtn);
                                }
                            };
                        }

                        // The minus control passes action 0 and the plus control passes action 1,
                        // both based on BQuantity. The returned task is not awaited, so the
                        // handler returns while the update runs.
                        if (!vh.tvDeleteQuantity.HasOnClickListeners)
                            vh.tvDeleteQuantity.Click += delegate
                             {
                                 addDeleteQuantityAsync(vh, 0, vh.BQuantity);
                             };

                        if (!vh.tvAddQuantity.HasOnClickListeners)
                            vh.tvAddQuantity.Click += delegate
                            {
                                addDeleteQuantityAsync(vh, 1, vh.BQuantity);
                            };
                    }
                }
                else
                {
                    // The footer shows totals and the store buttons. Nothing is bound until
                    // FeedData has set weSellBasketData.
                    FooterViewHolder fH = holder as FooterViewHolder;
                    if (weSellBasketData != null)
                    {
                        // Find returns the first real collection item that is not flagged for
                        // deletion. A non-null result means at least one item is for store
                        // collection, which drives the store buttons.
                        var deliveryBasketItems = weSellBasketData.BasketItems.Find(x => x.DeliveryMethodId == (int)EnumDeliveryMethod.Collection && x.BoxId != "-3" && !x.collectionItemNeedToDelete);
                        if (fH != null)
                        {
                            // The change-store area appears only when a delivery fallback is
                            // selected in checkout data and at least one item is still for
                            // collection.
                            if (IxtaLialication.Current.CheckoutData.ClicknCollectDeliveryFallbackSelected && deliveryBasketItems != null)
                            {
                                fH.llChangeStoreBtn.Visibility = ViewStates.Visible;
                                // The fallback text is replaced only when the fallback method id
                                // is 0; for other ids the layout's own text stays.
                                if (IxtaLialication.Current.CheckoutData.ClicknCollectDeliveryFallbackMethodId == 0)
                                    fH.txtFallBackText.Text = Common.GetStringResource(activity, Resource.String.delivery_fallback_changestorebtn_text);
                                if (!fH.btnChangeSelectedStore.HasOnClickListeners)
                                    fH.btnChangeSelectedStore.Click += delegate
                                    {
                                        // The fragment shows the click-and-collect confirmation;
                                        // the adapter does not change the store itself.
                                        weSellFragment.showClicknCollectConfirmationDialog();
                                    };
                            }
                            else
                            {
                                fH.llChangeStoreBtn.Visibility = ViewStates.Gone;
                            }
                            fH.txtViewTotal.Text = string.Empty;
                            // Local baskets read live totals from the basket data; server baskets
                            // use the static copies taken in FeedData.
                            fH.txtViewTotal.SetText(isLocalBasket ? weSellBasketData.SellCost.AsString() : SellCost.AsString(), TextView.BufferType.Normal);
                            fH.txtViewShipping.Text = string.Empty;
                            // Shipping is always read from the live basket data, even for server
                            // baskets, whose other totals come from the static copies.
                            fH.txtViewShipping.SetText(weSellBasketData.DeliveryCharge.AsString() ?? "", TextView.BufferType.Normal);
                            fH.txtViewGrandTotal.Text = string.Empty;
                            fH.txtViewGrandTotal.SetText(isLocalBasket ? weSellBasketData.TotalSellCost.AsString() : TotalSellCost.AsString(), TextView.BufferType.Normal);
                            // Select-store is offered when a collection item exists,
                            // click-and-collect is on, and store details exist but have no store
                            // or a StoreId of 0.
                            if (deliveryBasketItems != null && IxtaLialication.Current.AppSettings.IsClickandCollectEnabled && IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails != null && (IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store == null || IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store.StoreId == 0))
                            {
                                fH.btnSelectStore.Visibility = ViewStates.Visible;
                            }
                            else
                            {
                                fH.btnSelectStore.Visibility = ViewStates.Gone;
                            }
                            if (!fH.btnSelectStore.HasOnClickListeners)
                                fH.btnSelectStore.Click += delegate
                                {
                                    // Store selection requires a signed-in user; otherwise the
                                    // user is sent to sign in with a flag marking that the request
                                    // came from the basket.
                                    if (PreferenceHelper.With(IxtaLialication.Current.CurrentContext).GetDecryptedBoolean("isLoggedIn", false))
                                    {
                                        IxtaLialication.Current.CheckoutData.WeSellData.ClicknCollectCollectionboxList = collectionboxList;
                                        IxtaLialication.Current.CheckoutData.WeSellData.ClicknCollectAllboxList = allBoxlist;
                                        // This path also leaves out items flagged for deletion,
                                        // while the header's change-store path only leaves out
                                        // "-3" rows.
                                        IxtaLialication.Current.CheckoutData.WeSellData.weSellBasketItems = weSellBasketItems.Where(p => p.BoxId != "-3" && p.collectionItemNeedToDelete == false).ToList();
                                    Intent clicknCollectIntent = new Intent(activity, typeof(ClicknCollectBasketStoreSelection));
                                        activity.StartActivity(clicknCollectIntent);
                                    }
                                    else
                                    {
                                        Intent userSignInSignUpIntent = new Intent(activity, typeof(UserSignInSignUpActivity));
                                        userSignInSignUpIntent.PutExtra("reqFromBasketActivity", true);
                                        activity.StartActivity(userSignInSignUpIntent);
                                    }
                                };
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
            }
        }

        /// <summary>
        /// Builds the not-available text with a trailing remove link. The span keeps the box id and
        /// delivery method, so a tap removes exactly this item.
        /// </summary>
        private void showClickableText(WeSellBasketAdapter wesellbasketAdapter, TextView txtDeliveryNotAvailble, string boxId, int deliverymethod)
        {
            // The prompt text depends on whether a store is already chosen.
            // Missing ClicknCollectStoreDetails counts as no store chosen.
            string text = IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails?.Store != null ? Common.GetStringResource(activity, Resource.String.cnc_removestore_clickindication_text) : Common.GetStringResource(activity, Resource.String.cnc_noselectedstore_text);
            string clickableText = Common.GetStringResource(activity, Resource.String.basket_item_notavailableinbasket_deliveryandcollection);
            var completeText = text + clickableText;
            // The adapter is passed in so that the span can reach the fragment's RemoveData.
            ClickableDeleteText clickableDeleteText = new ClickableDeleteText(wesellbasketAdapter, activity, boxId, deliverymethod);
            SpannableString spannableString = new SpannableString(completeText);
            // As with the store link, only the trailing part is clickable; it triggers removal of
            // this box for the given delivery method.
            spannableString.SetSpan(clickableDeleteText, text.Length, (text.Length + clickableText.Length), SpanTypes.InclusiveExclusive);
            // The link part is drawn in black, unlike the blue store link in the collection
            // header.
            spannableString.SetSpan(new ForegroundColorSpan(Color.ParseColor("#000000")), text.Length, (text.Length + clickableText.Length), SpanTypes.InclusiveExclusive);
            txtDeliveryNotAvailble.SetText(spannableString, TextView.BufferType.Normal);
            txtDeliveryNotAvailble.MovementMethod = LinkMovementMethod.Instance;
        }

        /// <summary>
        /// Switches an item between delivery and collection through the fragment. The fragment
        /// receives both radio buttons along with the item and the new method id.
        /// </summary>
        public async Task updateItemDeliveryStatusAsync(BasketItem item, int deliveryMethodId, RadioButton rbDelivery, RadioButton rbCollection)
        {
            try
            {
                // Both radio buttons are disabled during the update so that a second tap cannot
                // send a competing request; finally re-enables them even if the update throws.
                rbDelivery.Enabled = false;
                rbCollection.Enabled = false;
                InitializeProgressDialog();
                activity.RunOnUiThread(() => progressDialog.Show());
                // The method id is passed as the enum's integer value; the fragment performs the
                // request and any changes to the item.
                await weSellFragment.UpdateDeliveryData(deliveryMethodId, item, rbDelivery, rbCollection);
                if (progressDialog != null && progressDialog.IsShowing)
                {
                    // The dialog is dismissed only after the fragment call returns without
                    // throwing.
                    activity.RunOnUiThread(() => progressDialog.Dismiss());
                }
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
            }
            finally
            {
                rbDelivery.Enabled = true;
                rbCollection.Enabled = true;
            }

        }
        /// <summary>
        /// Changes an item's quantity by one through the fragment. getAction is 1 for plus and 0
        /// for minus and is forwarded unchanged, while typed edits use 2.
        /// </summary>
        public async Task addDeleteQuantityAsync(WeSellBasketViewHolder vh, int getAction, int getPreviousQuantity)
        {
            // Action 1 adds one and any other value subtracts one. Example: previous 2 gives 3 on
            // add and 1 on subtract. The result is not floored here.
            int currentBoxQuantity = (getAction == 1) ? (getPreviousQuantity + 1) : (getPreviousQuantity - 1);
            InitializeProgressDialog();
            activity.RunOnUiThread(() =>
            {
                // The IsShowing check avoids calling Show twice when taps arrive quickly on the
                // shared dialog.
                if (!progressDialog.IsShowing)
                    progressDialog.Show();
            });
            string boxId = vh.BoxId;
            // When the field has text, the computed quantity and BQuantity are sent. When it is
            // empty, 0 and the caller's previous quantity are sent.
            if (!string.IsNullOrEmpty(vh.BoxQuantity.Text))
            {
                await weSellFragment.UpdateData(boxId, currentBoxQuantity, vh.BoxQuantity, vh.BQuantity, vh, getAction);
            }                
            else
            {
                await weSellFragment.UpdateData(boxId, 0, vh.BoxQuantity, getPreviousQuantity, vh, getAction);
            }
            // The keyboard is hidden and focus cleared after every step, so a half-typed value
            // does not stay in the field.
            HideKeyboard(vh.BoxQuantity);
            vh.BoxQuantity.ClearFocus();
            if (progressDialog != null && progressDialog.IsShowing)
                activity.RunOnUiThread(() => progressDialog.Dismiss());
        }

        /// <summary>
        /// Asks for confirmation before removing one box. The finishing check uses the adapter's
        /// activity, while the dialog is built with the given context.
        /// </summary>
        public void showDeleteAlertDialog(string boxId, int deliveryMethod, Context context)
        {
            if (activity != null && !activity.IsFinishing)
            {
                AlertDialog.Builder lBuilder = new AlertDialog.Builder(context);
                lBuilder.SetTitle(Common.GetStringResource(context, Resource.String.BasketDeleteTitle));
                lBuilder.SetMessage(Common.GetStringResource(context, Resource.String.BasketDeleteMessage));
                // Only Yes removes the box, by awaiting the fragment's RemoveData; No closes the
                // dialog without any action.
                lBuilder.SetPositiveButton(Common.GetStringResource(context, Resource.String.BasketDeleteYes), async (senderAlert, args) =>
                {
                    await weSellFragment.RemoveData(boxId, deliveryMethod);
                });
                lBuilder.SetNegativeButton(Common.GetStringResource(context, Resource.String.btnNo), (senderAlert, args) =>
                {
                });
                Dialog lDialog = lBuilder.Create();
                // Dialog creation is guarded twice against a finishing activity, because showing a
                // dialog on a finished activity throws.
                if (!lDialog.IsShowing)
                {
                    if (activity != null && !activity.IsFinishing)
                    {
                        lDialog.Show();
                    }
                }
            }
        }

        /// <summary>
        /// Removes every not-available item in one step. The click-and-collect setting chooses
        /// between the collection-aware removal and the box-flag removal.
        /// </summary>
        public void showDeleteAllBoxflagAlertDialog(Context context)
        {
            // Unlike showDeleteAlertDialog, this builds and shows the dialog without checking
            // whether the activity is finishing.
            AlertDialog.Builder lBuilder = new AlertDialog.Builder(context);
            lBuilder.SetTitle(Common.GetStringResource(context, Resource.String.BasketDeleteTitle));
            lBuilder.SetMessage(Common.GetStringResource(context, Resource.String.BasketDeleteMessage));
            lBuilder.SetPositiveButton(Common.GetStringResource(context, Resource.String.BasketDeleteYes), async (senderAlert, args) =>
            {
                // The spinner is created and shown only after confirmation, and hidden once the
                // chosen removal finishes.
                InitializeBoxFlagRemoveAllDialog();
                progressBoxflagRemoveAllDialog.Show();
                if (IxtaLialication.Current.AppSettings.IsClickandCollectEnabled)
                {
                    await weSellFragment.RemoveAllNotAvailableItems();
                }
                else
                {
                    await weSellFragment.RemoveBoxflagItems();
                }                
                progressBoxflagRemoveAllDialog.Hide();
            });
            lBuilder.SetNegativeButton(Common.GetStringResource(context, Resource.String.btnNo), (senderAlert, args) =>
            {
            });
            lBuilder.Create().Show();
        }
        /// <summary>
        /// Hides the soft keyboard using the window token of the given view, through the activity's
        /// InputMethodManager.
        /// </summary>
        private void HideKeyboard(View pView)
        {
            var inputMethodManager = this.activity.GetSystemService(Context.InputMethodService) as InputMethodManager;

            inputMethodManager.HideSoftInputFromWindow(pView.WindowToken, HideSoftInputFlags.None);
        }
    }
}
