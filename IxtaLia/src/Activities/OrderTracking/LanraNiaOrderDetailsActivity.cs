/*
 * Shows the details of one order: the user and order numbers come from the launching intent, the
 * order is fetched from the server through UserSession.PerformTask, and the response is mapped
 * into an OrderDetailWrapper that fills a list header, a list of boxes and a list footer. Purchase
 * orders (WeSell) and all other order types take separate paths both when loading and when
 * displaying. The purchase path builds payment, tracking and totals text. The other path builds
 * donation, payout, drop store and bitcoin text. Click handlers live only between OnResume and
 * OnPause, and cancelling an order routes either back to the order list or to the home screen,
 * depending on the shared checkout state.
 */
namespace IxtaLia.Activities.OrderTracking
{
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.Net;
    using Android.OS;
    using Android.Provider;
    using Android.Runtime;
    using Android.Text;
    using Android.Text.Method;
    using Android.Text.Style;
    using Android.Views;
    using Android.Webkit;
    using Android.Widget;
    using IxtaLia.Activities.Content;
    using IxtaLia.Adapters;
    using IxtaLia.Helpers;
    using IxtaLia.Helpers.Models;
    using RalriLin;
    using RalriLin.Entities;
    using RalriLin.EntitiesV1;
    using RalriLin.EntitiesV1.OrderTracking;
    using RalriLin.Messages.OrderTracking;
    using Google.Android.Material.Snackbar;
    using Newtonsoft.Json;
    using System;
    using System.Linq;
    using System.Net;
    using System.Threading.Tasks;

    /// <summary>
    /// Portrait is locked for this screen. With SingleTop, launching it again while it is already
    /// on top of the task reuses the existing instance instead of stacking a second one.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class LanraNiaOrderDetailsActivity : BaseActivity
    {
        /// <summary>
        /// Fallback title view, used only when the layout has no toolbar title view.
        /// </summary>
        TextView subTitleText;
        ProgressBar progressBar;
        ListView orderItemsList;

        TextView textOrderID;
        TextView textOrderDate;
        TextView textPaymentMethod;
        TextView textOrderStatus;
        TextView textVoucherAmount;
        TextView textPaypalAmount;
        TextView textBasketTotal;
        TextView textShippingCost;
        TextView textGrandTotal;
        /// <summary>
        /// Cancel link in the list footer. SetupActivity decides its visibility from the order type
        /// and status, and OnResume attaches its click handler.
        /// </summary>
        TextView textCancelOrder;
        /// <summary>
        /// These three views are recreated by InitializeViews for each payment block added to
        /// payDetailsLinearLayout, so the fields hold only the most recently created set.
        /// </summary>
        TextView textFirstPayDetail;
        TextView textSecondPayDetail;
        TextView textThirdPayDetail;
        TextView textDonationTotal;
        TextView textCharityName;
        /// <summary>
        /// Made visible when the server response fails the load checks in GetOrderDetails.
        /// </summary>
        TextView textOrderDetailsNotFound;
        TextView textBarclaysAmount;
        TextView mainToolbarTitleTextView;
        TextView textTrackingNumber;
        TextView textActualBitcoinAmount;

        LinearLayout orderDescMainLinearLayout;
        LinearLayout paidByLinearLayout;
        LinearLayout totalCostLinearLayout;
        LinearLayout donationDescLinearLayout;
        LinearLayout trackingLinearLayout;
        LinearLayout payDetailsLinearLayout;
        /// <summary>
        /// Address change button in the footer. GetOrderDetails disables it and greys it out when
        /// the server reports that the address cannot be updated.
        /// </summary>
        LinearLayout mLlchangebutton;
        LinearLayout llAddresscontainer;
        LinearLayout paymentMethodTextLinearLayout;
        LinearLayout selectedStoreTextLinearLayout;

        TextView textSelectedStore;
        TextView tv_payment_type;
        TextView tv_payment_value;

        TextView tv_cancleorder_dummy_text;
        TextView tv_order_change_text;
        TextView textsubtotal;
        TextView textdonation;
        TextView tv_address_name;
        TextView tv_town;
        TextView tv_address_line1;
        TextView tv_address_line2;
        TextView tv_country;
        TextView tv_postcode;

        LinearLayout ll_address_details;
        /// <summary>
        /// A single builder is reused. Each cancel click sets the title, message and buttons again
        /// and shows a new dialog from it.
        /// </summary>
        AlertDialog.Builder cancelOrderAlert;
        /// <summary>
        /// Blocking spinner shown while the cancel request runs. It is configured in InitVariables
        /// and hidden at the end of CancelOrder.
        /// </summary>
        ProgressDialog progressDialog;

        #region Variables

        /// <summary>
        /// Static, so every instance of this activity shares one value. Each GetIntentData call
        /// overwrites it, and CancelOrder and OnUpdateAddressClick read it later.
        /// </summary>
        private static int userID;
        private int webOrderNumber;
        /// <summary>
        /// Order type and status both come from intent extras. They drive the visibility rules in
        /// SetupActivity and the test-drop checks during loading and display.
        /// </summary>
        private EnumOrderType enumOrderType;
        private EnumOrderStatus enumOrderStatus;
        private LanraNiaOrderDetailItemAdapter orderDetailItemAdapter;
        /// <summary>
        /// Status text taken from the intent. It is copied into the wrapper as the displayed status
        /// instead of a status from the server response.
        /// </summary>
        string orderStatusPublic;
        /// <summary>
        /// Scratch field reused by the tracking loop in GetOrderDetails. Each entry overwrites it
        /// before the entry is added to the list.
        /// </summary>
        TrackingDetail trackingDetails;
        WebView bitcoinDisclaimerWebView;

        /// <summary>
        /// Drop store fields, set only on the test-drop path of GetOrderDetails. StoreClick reads
        /// them, so they stay 0 and null for other orders.
        /// </summary>
        private int storeId;
        private string storeName;

        /// <summary>
        /// JSON of the current order address. It is set from the server response or from the
        /// address screen's result, and it is handed back to the address screen under "result".
        /// </summary>
        string userOrderAddress;
        /// <summary>
        /// Holds the last wrapper that was built successfully. Item clicks index into its
        /// BoxDetails, and a rejected response leaves it unchanged.
        /// </summary>
        OrderDetailWrapper orderDetailData;
        private bool isFromThankyouPage;

        #endregion

        /// <summary>
        /// The layout depends on whether checkout has just processed an order, and it is read
        /// before base.OnCreate inflates it.
        /// </summary>
        protected override int layoutResource
        {
            get
            {
                // The check uses app-wide checkout data, not the intent, so the same flag also
                // decides in CancelOrder whether to return home or reopen the order list.
                if (IxtaLialication.Current.CheckoutData.OrderProcessed == true)
                {
                    return Resource.Layout.activity_reward_screen;
                }
                else
                {
                    return Resource.Layout.linearlayout_weeorderdetail_combined;
                }
            }
        }
        /// <summary>
        /// Fixed screen name handed to BaseActivity through this override.
        /// </summary>
        protected override string screenName
        {
            get { return "Order Detail Screen"; }
        }

        /// <summary>
        /// Because the method is async void, Android regains control at the first await. OnResume
        /// can therefore run before the order response arrives, and the display is filled in only
        /// after it returns.
        /// </summary>
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            // The theme has to be applied before base.OnCreate so it takes effect for the inflated
            // layout.
            SetTheme();

            base.OnCreate(savedInstanceState);

            // The order matters: FindControls locates the views and the footer and header,
            // InitVariables creates the adapter, and SetupActivity then reads the intent, attaches
            // the adapter and hides views by type and status. GetOrderDetails relies on the intent
            // values read in that last step.
            FindControls();
            InitVariables();
            SetupActivity();

            // The details are loaded only when both IDs from the intent are positive. GetIntExtra
            // defaults them to 0.
            if (userID > 0 && webOrderNumber > 0)
            {
                // Failures inside the load are caught there and shown as a snackbar with a retry
                // action, so nothing escapes to this async void method.
                await GetOrderDetails(userID, webOrderNumber, enumOrderType);
            }
        }

        /// <summary>
        /// The theme depends on the order type stored in the shared checkout data, not on the
        /// intent's type. Any other type keeps the theme the activity already has.
        /// </summary>
        void SetTheme()
        {
            if ((IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.LanraNia) || (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.TestDrop))
            {
                SetTheme(Resource.Style.sweepstake_theme);
            }
        }

        /// <summary>
        /// The exported name lets a layout's onClick attribute call this method by name. It builds
        /// a Store from storeId and storeName and passes it as JSON under "StoreData".
        /// </summary>
        [Java.Interop.Export("StoreClick")]
        public void StoreClick(View view)
        {
            Store store = new Store();
            store.StoreId = storeId;
            store.StoreName = storeName;
            Intent intent = new Intent(this, typeof(StoreDetailsActivity));
            var jsonObj = JsonConvert.SerializeObject(store);
            intent.PutExtra("StoreData", jsonObj);
            StartActivity(intent);
        }

        /// <summary>
        /// Handlers are attached on resume and removed on pause, so each resume attaches only one
        /// subscription.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (textCancelOrder != null)
            {
                // Each subscription added here is matched by a removal in OnPause, so repeated
                // pause and resume cycles do not stack handlers.
                textCancelOrder.Click += OnCancelOrderClick;
            }

            if (orderItemsList != null)
            {
                orderItemsList.ItemClick += OnOrderItemClick;
            }

            // Enabled is read at resume time. If a later load disables the button, the handler
            // attached here stays until OnPause, and it is the disabled state of the view that
            // stops its clicks.
            if ((mLlchangebutton != null) && mLlchangebutton.Enabled)
            {
                mLlchangebutton.Click += OnUpdateAddressClick;
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (textCancelOrder != null)
            {
                textCancelOrder.Click -= OnCancelOrderClick;
            }

            if (orderItemsList != null)
            {
                orderItemsList.ItemClick -= OnOrderItemClick;
            }

            if (mLlchangebutton != null)
            {
                // Removal is not tied to Enabled, so a handler attached while the button was
                // enabled is still detached after it becomes disabled.
                mLlchangebutton.Click -= OnUpdateAddressClick;
            }
        }

        /// <summary>
        /// Looks up the views in the activity layout first, then inflates the footer and header,
        /// adds them to the list and looks up the remaining controls inside them.
        /// </summary>
        private void FindControls()
        {
            subTitleText = FindViewById<TextView>(Resource.Id.tvMainPageTitle);
            mainToolbarTitleTextView = FindViewById<TextView>(Resource.Id.textMainToolbarTitle);
            progressBar = FindViewById<ProgressBar>(Resource.Id.pb_activity);
            textOrderDetailsNotFound = FindViewById<TextView>(Resource.Id.textOrderDetailsNotFound);
            orderDescMainLinearLayout = FindViewById<LinearLayout>(Resource.Id.orderDescMainLinearLayout);
            orderItemsList = FindViewById<ListView>(Resource.Id.orderItemsList);

            // The footer must be added before the adapter is set in SetupActivity, and every
            // footer and header control below is looked up from these inflated views. A null
            // footer or header would throw at the first FindViewById call.
            View footerView = ((LayoutInflater)this.GetSystemService("layout_inflater")).Inflate(Resource.Layout.listview_order_detail_footer, null, false);
            if (footerView != null)
            {
                this.orderItemsList.AddFooterView(footerView);
            }
            View headerView = ((LayoutInflater)this.GetSystemService("layout_inflater")).Inflate(Resource.Layout.layout_weeorderdetail_header, null, false);
            if (headerView != null)
            {
                this.orderItemsList.AddHeaderView(headerView);
            }
            // Every control from here down to the header lookups lives inside the footer, so they
            // exist only after the footer has been inflated above.
            paidByLinearLayout = footerView.FindViewById<LinearLayout>(Resource.Id.paidByLinearLayout);
            textVoucherAmount = footerView.FindViewById<TextView>(Resource.Id.textVoucherAmount);
            textPaypalAmount = footerView.FindViewById<TextView>(Resource.Id.textPaypalAmount);
            textBarclaysAmount = footerView.FindViewById<TextView>(Resource.Id.textBarclaysAmount);
            totalCostLinearLayout = footerView.FindViewById<LinearLayout>(Resource.Id.totalCostLinearLayout);
            textBasketTotal = footerView.FindViewById<TextView>(Resource.Id.textBasketTotal);
            textShippingCost = footerView.FindViewById<TextView>(Resource.Id.textShippingCost);
            donationDescLinearLayout = footerView.FindViewById<LinearLayout>(Resource.Id.donationDescLinearLayout);
            textDonationTotal = footerView.FindViewById<TextView>(Resource.Id.textDonationTotal);
            textCharityName = footerView.FindViewById<TextView>(Resource.Id.textCharityName);
            textGrandTotal = footerView.FindViewById<TextView>(Resource.Id.textGrandTotal);
            textActualBitcoinAmount = footerView.FindViewById<TextView>(Resource.Id.textActualBitcoinAmount);
            bitcoinDisclaimerWebView = footerView.FindViewById<WebView>(Resource.Id.bitcoinDisclaimerWebView); 
            textCancelOrder = footerView.FindViewById<TextView>(Resource.Id.textCancelOrder);
            trackingLinearLayout = footerView.FindViewById<LinearLayout>(Resource.Id.trackingLinearLayout);
            textTrackingNumber = footerView.FindViewById<TextView>(Resource.Id.textTrackingNumber);
            payDetailsLinearLayout = footerView.FindViewById<LinearLayout>(Resource.Id.payDetailsLinearLayout);
            mLlchangebutton = footerView.FindViewById<LinearLayout>(Resource.Id.ll_change_button);
            tv_address_name = footerView.FindViewById<TextView>(Resource.Id.tv_address_name);
            tv_town = footerView.FindViewById<TextView>(Resource.Id.tv_town);
            tv_address_line1 = footerView.FindViewById<TextView>(Resource.Id.tv_address_line1);
            tv_address_line2 = footerView.FindViewById<TextView>(Resource.Id.tv_address_line2);
            tv_country = footerView.FindViewById<TextView>(Resource.Id.tv_country);
            tv_postcode = footerView.FindViewById<TextView>(Resource.Id.tv_postcode);
            tv_payment_type = footerView.FindViewById<TextView>(Resource.Id.tv_payment_type);
            tv_payment_value = footerView.FindViewById<TextView>(Resource.Id.tv_payment_value);
            tv_cancleorder_dummy_text = footerView.FindViewById<TextView>(Resource.Id.tv_cancleorder_dummy_text);
            tv_order_change_text = footerView.FindViewById<TextView>(Resource.Id.tv_order_change_text);
            ll_address_details = footerView.FindViewById<LinearLayout>(Resource.Id.ll_address_details);
            textsubtotal = footerView.FindViewById<TextView>(Resource.Id.textsubtotal);
            textdonation = footerView.FindViewById<TextView>(Resource.Id.textdonation);
            llAddresscontainer = footerView.FindViewById<LinearLayout>(Resource.Id.ll_address_container);

            // Order number, date, payment method, selected store and status live in the header,
            // which is list position 0.
            textOrderID = headerView.FindViewById<TextView>(Resource.Id.textOrderID);
            textOrderDate = headerView.FindViewById<TextView>(Resource.Id.textOrderDate);
            paymentMethodTextLinearLayout = headerView.FindViewById<LinearLayout>(Resource.Id.paymentMethodTextLinearLayout);
            textPaymentMethod = headerView.FindViewById<TextView>(Resource.Id.textPaymentMethod);
            selectedStoreTextLinearLayout = headerView.FindViewById<LinearLayout>(Resource.Id.selectedStoreTextLinearLayout);
            textSelectedStore = headerView.FindViewById<TextView>(Resource.Id.textSelectedStore);
            textOrderStatus = headerView.FindViewById<TextView>(Resource.Id.textOrderStatus);
        }

        /// <summary>
        /// The adapter has to exist before SetupActivity assigns it to the list. The progress
        /// dialog is not cancelable, so the user cannot dismiss it while the cancel request runs.
        /// </summary>
        private void InitVariables()
        {
            orderDetailItemAdapter = new LanraNiaOrderDetailItemAdapter(this);

            cancelOrderAlert = new AlertDialog.Builder(this);
            progressDialog = new ProgressDialog(this);
            progressDialog.Indeterminate = false;
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.Please_Wait));
            progressDialog.SetCancelable(false);
        }

        /// <summary>
        /// Sets the title, reads the intent and attaches the adapter. It then applies visibility
        /// rules that depend on the order type and status read from the intent.
        /// </summary>
        private void SetupActivity()
        {
            if (mainToolbarTitleTextView != null)
            {
                // The toolbar title is used when the layout has one. Otherwise the page subtitle
                // view receives the same string.
                mainToolbarTitleTextView.SetText(Common.GetStringResource(this, Resource.String.Order_Detail_Title), Android.Widget.TextView.BufferType.Normal);
            }
            else
            {
                subTitleText.Text = Common.GetStringResource(this, Resource.String.Order_Detail_Title);
            }

            // Must run before the switch below, because enumOrderType, enumOrderStatus and
            // isFromThankyouPage are all read from the intent here.
            GetIntentData();

            if (orderItemsList != null)
            {
                orderItemsList.Adapter = orderDetailItemAdapter;
            }

            // Purchase orders hide the cancel, donation and address controls. Trade-in orders hide
            // the payment breakdown, and show or hide cancel depending on the status passed in the
            // intent.
            switch (enumOrderType)
            {
                case EnumOrderType.WeSell:
                    donationDescLinearLayout.Visibility = ViewStates.Gone;
                    textCancelOrder.Visibility = ViewStates.Gone;
                    tv_cancleorder_dummy_text.Visibility = ViewStates.Gone;
                    ll_address_details.Visibility = ViewStates.Gone;
                    mLlchangebutton.Visibility = ViewStates.Gone;
                    break;

                default:
                    paidByLinearLayout.Visibility = ViewStates.Gone;
                    payDetailsLinearLayout.Visibility = ViewStates.Gone;
                    // Requested orders show the cancel link. Statuses not handled by these checks
                    // keep whatever visibility the footer layout declares for it.
                    if (enumOrderStatus == EnumOrderStatus.Requested)
                    {
                        textCancelOrder.Visibility = ViewStates.Visible;
                        tv_cancleorder_dummy_text.Visibility = ViewStates.Visible;
                    }

                    // Voided orders also hide the address details and the change button, so
                    // neither cancelling nor an address change is offered.
                    if (enumOrderStatus == EnumOrderStatus.Voided)
                    {
                        textCancelOrder.Visibility = ViewStates.Gone;
                        tv_cancleorder_dummy_text.Visibility = ViewStates.Gone;
                        ll_address_details.Visibility = ViewStates.Gone;
                        mLlchangebutton.Visibility = ViewStates.Gone;
                    }

                    // A new order offers cancel only when the screen was opened from the thank-you
                    // page.
                    if (enumOrderStatus == EnumOrderStatus.NewOrder && !isFromThankyouPage)
                    {
                        tv_cancleorder_dummy_text.Visibility = ViewStates.Gone;
                        textCancelOrder.Visibility = ViewStates.Gone;
                    }
                    break;
            }
        }

        private void GetIntentData()
        {
            // Missing extras fall back to 0, false or null. An absent OrderType or OrderStatus
            // becomes the enum member whose value is 0, whichever member that is.
            userID = Intent.GetIntExtra("UserID", 0);
            webOrderNumber = Intent.GetIntExtra("WebOrderNumber", 0);
            enumOrderType = (EnumOrderType)Intent.GetIntExtra("OrderType", 0);
            enumOrderStatus = (EnumOrderStatus)Intent.GetIntExtra("OrderStatus", 0);
            orderStatusPublic = Intent.GetStringExtra("OrderStatusPublic");
            isFromThankyouPage = Intent.GetBooleanExtra("isFromThankYou", false);
        }

        /// <summary>
        /// The Yes button runs CancelOrder and the Cancel button runs GoBack. Show returns the
        /// dialog, and SetCanceledOnTouchOutside(true) on it lets a tap outside dismiss it without
        /// either handler running.
        /// </summary>
        private void OnCancelOrderClick(object sender, EventArgs e)
        {
            cancelOrderAlert.SetTitle(Common.GetStringResource(this, Resource.String.CancelOrder)).
                SetMessage(Common.GetStringResource(this, Resource.String.Cancel_Order_Description)).
                SetPositiveButton(Common.GetStringResource(this, Resource.String.Yes), CancelOrder).
                SetNegativeButton(Common.GetStringResource(this, Resource.String.Cancel), GoBack).Show().SetCanceledOnTouchOutside(true);
        }

        /// <summary>
        /// Opens the address screen for a result with request code 1. OnActivityResult acts on the
        /// result code alone.
        /// </summary>
        private void OnUpdateAddressClick(object sender, EventArgs e)
        {
            var myResult = 1;
            Intent nextPage = new Intent(ApplicationContext, typeof(CheckoutAddressActivity));
            nextPage.PutExtra("fromorderdetail", true);
            nextPage.PutExtra("ordernumber", webOrderNumber);
            nextPage.PutExtra("UserID", userID);
            // Passes the current address JSON so the address screen can start from it. The value
            // is null until either the server response or a previous result has set it.
            nextPage.PutExtra("result", userOrderAddress);
            StartActivityForResult(nextPage, myResult);
        }

        /// <summary>
        /// Only an OK result carries a new address. The JSON is kept so it can be passed back to
        /// the address screen the next time it is opened.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent intent)
        {
            base.OnActivityResult(requestCode, resultCode, intent);
            if (resultCode == Result.Ok)
            {
                Address address = new Address();
                // The address screen returns the new address as JSON under the same "result" key
                // that this screen uses to send it.
                var newAddress = intent.GetStringExtra("result");
                address = JsonConvert.DeserializeObject<Address>(newAddress);
                userOrderAddress = newAddress;
                updateOrderAddress(address);
            }
        }

        /// <summary>
        /// Shows the address container and fills all six fields. When the address or the container
        /// is null, nothing changes and the earlier text stays.
        /// </summary>
        private void updateOrderAddress(Address address)
        {
            if ((llAddresscontainer != null) && (address != null))
            {
                llAddresscontainer.Visibility = ViewStates.Visible;
                tv_address_name.SetText(address.Name, TextView.BufferType.Normal);
                tv_town.SetText(address.Town, TextView.BufferType.Normal);
                tv_address_line1.SetText(address.AddressLine1, TextView.BufferType.Normal);
                tv_address_line2.SetText(address.AddressLine2, TextView.BufferType.Normal);
                tv_country.SetText(address.Country, TextView.BufferType.Normal);
                tv_postcode.SetText(address.Postcode, TextView.BufferType.Normal);
            }
        }

        protected void OnOrderItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                // Position 0 is the header view added to the list, so the box index is the
                // position minus one. A tap on the footer gives an index past the end of the list,
                // which the catch handles.
                if (e.Position != 0)
                {
                    // With three boxes, the header is at position 0, boxes are at 1 to 3 and the
                    // footer is at 4, which gives index 3, past the end. Before any load succeeds
                    // orderDetailData is null, and that exception also ends in the catch.
                    BoxDetailWrapper clickedOrder = orderDetailData.BoxDetails[e.Position - 1];
                    if (clickedOrder != null)
                    {
                        // Only the box id and name are passed on, serialized as JSON under
                        // "BoxData".
                        Product product = new Product();
                        product.BoxId = clickedOrder.BoxId;
                        product.BoxName = clickedOrder.BoxName;
                        Intent intent = new Intent(this, typeof(ProductInfoActivity));
                        var jsonObj = JsonConvert.SerializeObject(product);
                        intent.PutExtra("BoxData", jsonObj);
                        this.StartActivity(intent);
                    }
                }
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
            }
        }

        /// <summary>
        /// Shows the progress bar, calls the server task for the given order type and builds
        /// orderDetailData only when the response passes that path's checks. It then renders the
        /// data through DisplayOrderInfo and refills the adapter. Any failure ends in a snackbar
        /// whose Retry action calls this method again through RetryGettingOrdersDetails. The userID
        /// parameter hides the static field of the same name inside this method.
        /// </summary>
        public async Task GetOrderDetails(int userID, int orderID, EnumOrderType orderType)
        {
            string errorMessage = "";
            progressBar.Visibility = ViewStates.Visible;
            try
            {
                BoxDetailWrapper boxDetailWrapper;
                if (orderType == EnumOrderType.WeSell)
                {
                    WeSellAndBuyOrderDetailsParams weSellOrderDetailsParams = new WeSellAndBuyOrderDetailsParams
                    {
                        MemberId = userID,
                        WebOrderId = orderID
                    };
                    // Purchase orders use the "GetWeSellOrderDetails" task and a typed response.
                    // The other path uses the same parameter type but a different task name and a
                    // dynamic response.
                    WeSellOrderDetailsData OrderDetailResponse = await UserSession.PerformTask("GetWeSellOrderDetails", weSellOrderDetailsParams, this);

                    // A purchase order is shown only when it has boxes, payments and tracking
                    // entries. If any of these is missing or empty, the not-found message is shown
                    // instead.
                    if ((OrderDetailResponse != null) &&
                        (OrderDetailResponse.WeSellOrderDetails != null) &&
                        (OrderDetailResponse.WeSellOrderDetails.WeSellOrderBoxes != null) &&
                        (OrderDetailResponse.WeSellOrderDetails.WeSellOrderBoxes.Count > 0) &&
                        (OrderDetailResponse.PaymentDetails != null) && (OrderDetailResponse.PaymentDetails.Count > 0)
                        && (OrderDetailResponse.TrackingDetails != null) && (OrderDetailResponse.TrackingDetails.Count > 0))
                    {
                        orderDetailData = new OrderDetailWrapper();
                        orderDetailData.BoxDetails = new System.Collections.Generic.List<BoxDetailWrapper>();
                        foreach (var item in OrderDetailResponse.WeSellOrderDetails.WeSellOrderBoxes)
                        {
                            boxDetailWrapper = new BoxDetailWrapper
                            {
                                BoxId = item.BoxId,
                                BoxName = item.BoxName,
                                SuperCatFriendlyName = item.SuperCatFriendlyName,
                                CategoryFriendlyName = item.CategoryFriendlyName,
                                Quantity = item.Quantity,
                                UnitPrice = item.SellPrice,
                                BoxDeliveryCharge = item.ItemDeliveryCharge
                            };

                            orderDetailData.BoxDetails.Add(boxDetailWrapper);
                        }

                        orderDetailData.TrackingDetails = new System.Collections.Generic.List<TrackingDetail>();
                        foreach (var item in OrderDetailResponse.TrackingDetails)
                        {
                            // Tracking entries with a null number are dropped, so the span loop
                            // only sees entries that have numbers.
                            if (item.TrackingNumber != null)
                            {
                                trackingDetails = new TrackingDetail
                                {
                                    TrackingNumber = item.TrackingNumber,
                                    DeliveryMethod = item.DeliveryMethod,
                                    TrackingLink = item.TrackingLink
                                };
                                orderDetailData.TrackingDetails.Add(trackingDetails);
                            }
                        }

                        // The order number comes from the intent field, not from the response, and
                        // the status comes from orderStatusPublic.
                        orderDetailData.WebOrderNumber = webOrderNumber;
                        // The payment list is read later by DisplayOrderInfo to pick the payment
                        // method text and the amounts.
                        orderDetailData.PaymentDetails = OrderDetailResponse.PaymentDetails;
                        orderDetailData.ShippingCost = OrderDetailResponse.DeliveryCharge;
                        orderDetailData.WebOrderDateTime = OrderDetailResponse.WeSellOrderDetails.OrderDate;
                        orderDetailData.OrderStatus = orderStatusPublic;
                        orderDetailData.PaymentTypeName = OrderDetailResponse.WeSellOrderDetails.PaymentTypeName;
                    }
                    else
                    {
                        // On rejection only the not-found message is shown. orderDetailData keeps
                        // its previous value and the display below still uses it if it is set.
                        textOrderDetailsNotFound.Visibility = ViewStates.Visible;
                    }
                }
                else
                {
                    WeSellAndBuyOrderDetailsParams lanraNiaOrderDetailsParams = new WeSellAndBuyOrderDetailsParams
                    {
                        MemberId = userID,
                        WebOrderId = orderID
                    };

                    // Member access on the dynamic response is bound at run time, so property
                    // names and types here are checked only when the line executes. A binding
                    // failure ends in the general catch below.
                    dynamic OrderDetailResponse = await UserSession.PerformTask("GetLanraNiaOrderDetails", lanraNiaOrderDetailsParams, this);
                    // Address handling runs separately from the box check, so the address can
                    // still be shown when the order has no boxes.
                    if (OrderDetailResponse != null && OrderDetailResponse.CanUpdateAddress != null)
                    {
                        if (OrderDetailResponse.AddressInfo != null)
                        {
                            userOrderAddress = JsonConvert.SerializeObject(OrderDetailResponse.AddressInfo);

                            // The argument is dynamic, so this call is also bound at run time. The
                            // value's runtime type has to convert to Address, otherwise the binder
                            // throws and the general catch shows the service error.
                            updateOrderAddress(OrderDetailResponse.AddressInfo);
                        }
                        // When the server reports the address cannot be changed, the button is
                        // disabled. OnResume then skips attaching its click handler because
                        // Enabled is false.
                        if (OrderDetailResponse.CanUpdateAddress == 0)
                        {
                            tv_order_change_text.SetText(Common.GetStringResource(this, Resource.String.Address_not_changed), TextView.BufferType.Normal);
                            // A grey background and the changed label show the user that the
                            // address can no longer be changed.
                            mLlchangebutton.SetBackgroundColor(Color.LightGray);
                            mLlchangebutton.Enabled = false;
                            mLlchangebutton.Clickable = false;
                        }
                    }

                    // Unlike the purchase path, only boxes are required here. Payments and
                    // tracking are not read for these orders.
                    if ((OrderDetailResponse != null) && (OrderDetailResponse.LanraniaOrderBoxes != null) && (OrderDetailResponse.LanraniaOrderBoxes.Count > 0))
                    {
                        orderDetailData = new OrderDetailWrapper();
                        orderDetailData.BoxDetails = new System.Collections.Generic.List<BoxDetailWrapper>();
                        foreach (var item in OrderDetailResponse.LanraniaOrderBoxes)
                        {
                            boxDetailWrapper = new BoxDetailWrapper();
                            boxDetailWrapper.BoxId = item.BoxId;
                            boxDetailWrapper.BoxName = item.BoxName;
                            // Status, notes, update time and CanShowPrice are carried per box for
                            // this order type only. The purchase path leaves them unset.
                            boxDetailWrapper.BoxStatus = item.Status;
                            boxDetailWrapper.SuperCatFriendlyName = item.SuperCatFriendlyName;
                            boxDetailWrapper.CategoryFriendlyName = item.CategoryFriendlyName;
                            // Each trade-in line is one box, so the quantity is fixed at 1.
                            boxDetailWrapper.Quantity = 1;
                            // When the original and current prices differ, the current Price is
                            // used. When they are equal, either one gives the same value.
                            boxDetailWrapper.UnitPrice = item.OriginalPrice == item.Price ? item.OriginalPrice : item.Price;
                            boxDetailWrapper.Notes = item.Notes;
                            boxDetailWrapper.StatusUpdateTime = item.StatusUpdateTime;
                            boxDetailWrapper.CanShowPrice = item.CanShowPrice;
                            // The test-drop flag applies only when the setting is on and the order
                            // is Voided or of type TestDrop. The same condition controls the drop
                            // store fields and the store label.
                            boxDetailWrapper.isTestDropOrder = IxtaLialication.Current.AppSettings.IsTestDropEnabled && (enumOrderStatus == EnumOrderStatus.Voided || enumOrderType == EnumOrderType.TestDrop);
                            orderDetailData.BoxDetails.Add(boxDetailWrapper);
                        }

                        orderDetailData.WebOrderNumber = webOrderNumber;
                        // Date, payment type, donation, disclaimer flag and charity name come
                        // straight from the dynamic response.
                        orderDetailData.WebOrderDateTime = OrderDetailResponse.Date;
                        orderDetailData.OrderStatus = orderStatusPublic;
                        orderDetailData.PaymentTypeName = OrderDetailResponse.PaymentType;
                        orderDetailData.DonationAmount = OrderDetailResponse.DonationAmount;
                        orderDetailData.ShowBitcoinDisclaimer = OrderDetailResponse.ShowBitcoinDisclaimer;
                        orderDetailData.CharityName = OrderDetailResponse.CharityName;

                        if (IxtaLialication.Current.AppSettings.IsTestDropEnabled)
                        {
                            if (enumOrderStatus == EnumOrderStatus.Voided || enumOrderType == EnumOrderType.TestDrop)
                            {
                                // storeId and storeName are set together with the wrapper's drop
                                // store fields, so StoreClick opens the same store that the header
                                // label names.
                                orderDetailData.DropStoreId = OrderDetailResponse.DropStoreId;
                                orderDetailData.DropStoreName = OrderDetailResponse.DropStoreName;
                                storeId = OrderDetailResponse.DropStoreId;
                                storeName = OrderDetailResponse.DropStoreName;
                            }
                        }
                        if (OrderDetailResponse.BitcoinInfo != null)
                        {
                            // The dynamic bitcoin block is copied into a typed
                            // OrderDetailBitcoinInfo. DisplayOrderInfo reads LastConversionRate
                            // and ExchangeRateDays from it.
                            orderDetailData.BitcoinInfo = new OrderDetailBitcoinInfo()
                            {
                                AmountActual = OrderDetailResponse.BitcoinInfo.AmountActual,
                                CurrentConversionRate = OrderDetailResponse.BitcoinInfo.CurrentConversionRate,
                                ExchangeRateDays = OrderDetailResponse.BitcoinInfo.ExchangeRateDays,
                                LastConversionRate = OrderDetailResponse.BitcoinInfo.LastConversionRate
                            };
                        }
                    }
                    else
                    {
                        textOrderDetailsNotFound.Visibility = ViewStates.Visible;
                    }
                }

                // orderDetailData stays null, or keeps the value from the last successful load,
                // when the current response is rejected.
                if (orderDetailData != null && orderDetailData.BoxDetails != null)
                {
                    DisplayOrderInfo(orderDetailData, orderType);

                    // The adapter is cleared before it is fed, so a retry or a repeated load
                    // replaces the rows instead of appending to them.
                    orderDetailItemAdapter.ClearData();

                    orderDetailItemAdapter.FeedData(orderDetailData.BoxDetails, orderType, true);
                }
            }
            catch (TimeoutException)
            {
                errorMessage = Common.GetStringResource(this, Resource.String.timeout_error_message);
                Snackbar snackbar = Snackbar.Make(progressBar, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.Retry), v =>
                {
                    // Retry reloads using the stored order number and type, together with the user
                    // ID captured here.
                    RetryGettingOrdersDetails(userID);
                });

                snackbar.Show();
            }
            catch (WebException)
            {
                if (await Common.IsConnectedToInternet())
                {
                    errorMessage = Common.GetStringResource(this, Resource.String.Service_Error_Message);
                }
                else
                {
                    errorMessage = Common.GetStringResource(this, Resource.String.Internet_Error_Message);
                }

                Snackbar snackbar = Snackbar.Make(progressBar, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.Retry), v =>
                {
                    RetryGettingOrdersDetails(userID);
                });

                snackbar.Show();
            }
            catch (ApplicationException applicationException)
            {
                errorMessage = applicationException.Message;
                Snackbar snackbar = Snackbar.Make(progressBar, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.Retry), v =>
                      {
                          RetryGettingOrdersDetails(userID);
                      });

                snackbar.Show();
            }
            catch (Exception)
            {
                errorMessage = Common.GetStringResource(this, Resource.String.Serivce_Error);
                Snackbar snackbar = Snackbar.Make(progressBar, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.Retry), v =>
                {
                    RetryGettingOrdersDetails(userID);
                });

                snackbar.Show();
            }

            // Runs after every catch, so the progress bar is hidden on failure as well as on
            // success.
            progressBar.Visibility = ViewStates.Invisible;
        }

        /// <summary>
        /// Sets the status text without the leading space that the purchase path adds.
        /// </summary>
        private void UpdateOrderStatus(OrderDetailWrapper orderDetailData)
        {
            textOrderStatus.Text = orderDetailData.OrderStatus;
        }

        /// <summary>
        /// async void is acceptable here because GetOrderDetails catches its own failures. Each
        /// failed retry shows a new indefinite snackbar.
        /// </summary>
        private async void RetryGettingOrdersDetails(int userID)
        {
            await GetOrderDetails(userID, webOrderNumber, enumOrderType);
        }

        /// <summary>
        /// Truncates toward negative infinity to the given number of decimal places instead of
        /// rounding. Example: 12.349 with 2 places gives 1234.9 floored to 1234, which is 12.34.
        /// </summary>
        public static string FormatNumberNoRounding(double d, int decimalPlaces)
        {
            var power = Math.Pow(10, decimalPlaces);
            // The result is not padded: 12.30 with 2 places gives 1230 floored, divided by 100,
            // shown as "12.3". Negative input moves down, so -1.231 gives -123.1 floored to -124,
            // which is -1.24. The double to decimal cast throws OverflowException for NaN,
            // infinity or values outside decimal's range.
            return (Math.Floor((decimal)d * (decimal)power) / (decimal)power).ToString();
        }

        /// <summary>
        /// Fills the header, footer and payment views from the wrapper. The purchase branch works
        /// out the payment mix from PaymentDetails, builds clickable tracking links, adds
        /// per-payment detail lines and shows basket, delivery and grand totals. The other branch
        /// totals the priced boxes, applies the donation and shows the payout, drop store and
        /// bitcoin information. Both branches end by showing the main description layout.
        /// </summary>
        public void DisplayOrderInfo(OrderDetailWrapper orderDetailWrapper, EnumOrderType orderTyp)
        {
            if (orderTyp == EnumOrderType.WeSell)
            {
                bool getPaidByVoucher = false;
                bool getPaidByPayPal = false;
                bool getPaidByWorldPay = false;
                bool getPaidByNetBanking = false;
                bool getPaidByDotPay = false;
                // Default label only. The payment loop or the single-method path replaces it, and
                // the mapping after the loop then localizes known names.
                var paymentType = Common.GetStringResource(this, Resource.String.payment_method);

                // For purchase orders the basket total is the sum of UnitPrice * Quantity; the
                // grand total below adds ShippingCost to it.
                decimal basketTotal = orderDetailWrapper.BoxDetails.Sum(weSellOrderDetailItem => weSellOrderDetailItem.UnitPrice * weSellOrderDetailItem.Quantity);
                // ToLocalTime treats a value whose Kind is Unspecified as UTC, so the server time
                // is converted to the device's time zone before formatting.
                DateTime weSellOrderDate = orderDetailWrapper.WebOrderDateTime.ToLocalTime();


                textOrderID.Text = (orderDetailWrapper.WebOrderNumber.ToString() ?? "");
                // The fixed "yyyy-MM-dd HH:mm:ss" pattern uses a 24-hour clock. The leading space
                // separates the value from its label.
                textOrderDate.Text = " " + weSellOrderDate.ToString("yyyy-MM-dd HH:mm:ss");
                textOrderStatus.Text = " " + orderDetailWrapper.OrderStatus;

                // Net banking is assumed only when there is more than one payment and one of them
                // is a voucher together with PayPal, Worldpay or Dotpay.
                if (orderDetailWrapper.PaymentDetails != null && orderDetailWrapper.PaymentDetails.Count > 1)
                {
                    // A voucher has to be present first. Only then does a PayPal, Worldpay or
                    // Dotpay payment mark the order as a mixed payment.
                    if (orderDetailWrapper.PaymentDetails.Any(payment => payment.PaymentId == (int)eJaltenorPaymentOption.PaymentTypesId.prepaid))
                    {
                        //The order has multiple payments
                        if (orderDetailWrapper.PaymentDetails.Any(payment => payment.PaymentId == (int)eJaltenorPaymentOption.PaymentTypesId.paypal ||
                                                                            payment.PaymentId == (int)eJaltenorPaymentOption.PaymentTypesId.worldpay ||
                                                                            payment.PaymentId == (int)eJaltenorPaymentOption.PaymentTypesId.dotpay))
                        {
                            getPaidByNetBanking = true;
                        }
                    }
                }

                // A voucher-only order is detected here, so the loop below takes the voucher
                // branch for it as well.
                if (!getPaidByNetBanking)
                {
                    // PaymentDetails is not null here for data built by the purchase load path,
                    // which accepts only responses with at least one payment.
                    if (orderDetailWrapper.PaymentDetails.Any(payment => payment.PaymentId == (int)eJaltenorPaymentOption.PaymentTypesId.prepaid))
                    {
                        getPaidByVoucher = true;
                    }
                }

                string paymentMethod = "";

                // trackingString is indexed the same way as TrackingDetails, so span positions can
                // be matched back to each detail's link and number.
                string[] trackingString = new string[orderDetailWrapper.TrackingDetails.Count()];
                string methodAndNumber = "";
                // Builds the joined text from entries that have a tracking number. Example: "AB1"
                // by "Post" and "CD22" by "Mail" give "AB1(Post) , CD22(Mail)".
                for (int trackingNumberIteration = 0; trackingNumberIteration < orderDetailWrapper.TrackingDetails.Count(); trackingNumberIteration++)
                {
                    // Entries without a tracking number leave a null slot in trackingString. The
                    // tracking row stays visible when any earlier entry had a number.
                    if (!string.IsNullOrEmpty(orderDetailWrapper.TrackingDetails[trackingNumberIteration].TrackingNumber))
                    {
                        methodAndNumber = orderDetailWrapper.TrackingDetails[trackingNumberIteration].TrackingNumber + "(" + orderDetailWrapper.TrackingDetails[trackingNumberIteration].DeliveryMethod + ")";
                        trackingString[trackingNumberIteration] = methodAndNumber;
                        trackingLinearLayout.Visibility = ViewStates.Visible;
                        // The " , " separator is added to every entry except the last one, so the
                        // span offsets below depend on this exact three-character separator.
                        methodAndNumber = trackingNumberIteration + 1 == orderDetailWrapper.TrackingDetails.Count() ? methodAndNumber : methodAndNumber + " , ";
                        paymentMethod = paymentMethod + methodAndNumber;
                    }
                    else
                    {
                        trackingLinearLayout.Visibility = paymentMethod.Length > 0 ? ViewStates.Visible : ViewStates.Gone;
                    }
                }

                // The span loop below adds link and colour spans to this text. An empty text skips
                // the loop and clears the tracking view.
                var spannableString = new SpannableString(paymentMethod);
                int start = 0;
                int end = 0;
                if (spannableString.Count() > 0)
                {
                    // Tracing the two-entry example: "AB1(Post)" gets 0..9. Since end is then 9,
                    // "CD22(Mail)" starts at 12 and ends at 22, which is the full length of the
                    // text.
                    for (int i = 0; i < trackingString.Count(); i++)
                    {
                        if (trackingString[i] == null)
                        {
                            continue;
                        }

                        // Null slots are skipped. TrackingDetails and trackingString have the same
                        // length and order; both are built from the same list above, so they stay
                        // aligned.
                        MyClickableSpan myClickableSpan = new MyClickableSpan(this, orderDetailWrapper.TrackingDetails[i].TrackingLink, orderDetailWrapper.TrackingDetails[i].TrackingNumber);
                        // end is 0 only until the first entry with text has been spanned, so this
                        // test separates the first shown entry from later ones.
                        if (end != 0)
                        {
                            // Entries after the first start 3 characters past the previous end,
                            // which is the length of the " , " separator added between entries.
                            // Example: "AB1(Post)" is 0..9, so the next entry starts at 12.
                            start = end + 3;
                            // Both branches give the same end, because the separator is counted at
                            // the start of the next entry rather than at the end of this one.
                            if (i == trackingString.Count() - 1)
                            {
                                end = start + trackingString[i].Length;
                            }
                            else
                            {
                                end = start + trackingString[i].Length;
                            }
                            // ExclusiveExclusive keeps text inserted at either edge out of the
                            // link. The colour span uses flags 0 over the same range.
                            spannableString.SetSpan(myClickableSpan, start, end, SpanTypes.ExclusiveExclusive);
                            spannableString.SetSpan(new ForegroundColorSpan(Color.Rgb(99, 160, 252)), start, end, 0);
                        }
                        else
                        {
                            start = 0;
                            end = trackingString[i].Length;
                            if (!string.IsNullOrEmpty(orderDetailWrapper.TrackingDetails[i].TrackingNumber))
                            {
                                // The first shown entry is spanned from start, which is 0 here, to
                                // its own length, so it covers "number(method)" exactly.
                                spannableString.SetSpan(myClickableSpan, start, trackingString[i].Length, SpanTypes.ExclusiveExclusive);
                                spannableString.SetSpan(new ForegroundColorSpan(Color.Rgb(99, 160, 252)), start, trackingString[i].Length, 0);
                            }
                        }
                    }
                }

                textTrackingNumber.SetText(spannableString, TextView.BufferType.Normal);
                // LinkMovementMethod is what delivers taps to the ClickableSpan objects. Without
                // it the links are coloured but not clickable.
                textTrackingNumber.MovementMethod = LinkMovementMethod.Instance;
                // Colour of the highlight drawn behind a link while it is pressed.
                textTrackingNumber.SetHighlightColor(Color.Blue);

                // In the single-method path, each payment updates the detail line for its own
                // type. Worldpay, Dotpay and PayPal lines show the sum of all payments of that
                // type, so duplicate entries rewrite the same total.
                foreach (PaymentDetail boxCashPaymentDetail in orderDetailWrapper.PaymentDetails)
                {
                    // In voucher or mixed payments each payment is handled only inside this block.
                    // The continue skips the single-method handling below.
                    if (getPaidByNetBanking || getPaidByVoucher)
                    {
                        // Each voucher adds its own number and amount lines. Several vouchers give
                        // several pairs of lines in payDetailsLinearLayout.
                        if (boxCashPaymentDetail.PaymentId == (int)eJaltenorPaymentOption.PaymentTypesId.prepaid)
                        {
                            getPaidByVoucher = true;
                            // Fresh TextViews are created for each detail block, because a view
                            // that already has a parent cannot be added to the layout again.
                            InitializeViews();
                            textFirstPayDetail.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.Voucher_No) + "<b> <font color='#333333'>" + boxCashPaymentDetail.PaymentReference + "</font> </b>"), TextView.BufferType.Normal);
                            textSecondPayDetail.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.Voucher_Amount) + "<b> <font color='#333333'>" + boxCashPaymentDetail.AmountPaid.AsString(null) + "</font> </b>"), TextView.BufferType.Normal);

                            payDetailsLinearLayout.AddView(textFirstPayDetail);
                            payDetailsLinearLayout.AddView(textSecondPayDetail);
                        }
                        else if (getPaidByNetBanking && boxCashPaymentDetail.PaymentId == (int)eJaltenorPaymentOption.PaymentTypesId.paypal)
                        {
                            paymentType = Common.GetStringResource(this, Resource.String.payment_method_text) + " " + boxCashPaymentDetail.PaymentTypeName;
                            getPaidByPayPal = true;
                        }
                        else if ((getPaidByNetBanking) && (boxCashPaymentDetail.PaymentId == (int)eJaltenorPaymentOption.PaymentTypesId.worldpay))
                        {
                            paymentType = Common.GetStringResource(this, Resource.String.payment_method_text) + " " + Common.GetStringResource(this, Resource.String.Card_Payment);
                            getPaidByWorldPay = true;
                        }

                        else if ((getPaidByNetBanking) && (boxCashPaymentDetail.PaymentId == (int)eJaltenorPaymentOption.PaymentTypesId.dotpay))
                        {
                            getPaidByDotPay = true;
                            // Matching is exact and case-sensitive. Any other name falls to the
                            // card payment label.
                            switch (orderDetailWrapper.PaymentTypeName)
                            {
                                case "Dotpay Payment":
                                    paymentType = Common.GetStringResource(this, Resource.String.payment_method_text) + " " + Common.GetStringResource(this, Resource.String.Dotpay_Payment);
                                    break;
                                case "Przelewy Payment":
                                    paymentType = Common.GetStringResource(this, Resource.String.payment_method_text) + " " + Common.GetStringResource(this, Resource.String.Przelewy_Payment);
                                    break;
                                case "Ideal Payment":
                                    paymentType = Common.GetStringResource(this, Resource.String.payment_method_text) + " " + Common.GetStringResource(this, Resource.String.Ideal_Payment);
                                    break;
                                default:
                                    paymentType = Common.GetStringResource(this, Resource.String.payment_method_text) + " " + Common.GetStringResource(this, Resource.String.Card_Payment);
                                    break;
                            }
                        }

                        continue;
                    }
                    else
                    {
                        // Single-method orders take the server's payment type name. The mapping
                        // after the loop turns known names into localized labels.
                        paymentType = orderDetailWrapper.PaymentTypeName;
                    }

                    if (boxCashPaymentDetail.PaymentId == (int)eJaltenorPaymentOption.PaymentTypesId.bitcoin)
                    {
                        InitializeViews();
                        // LastBitcoinConversionRate is treated as BTC per one unit of currency, so
                        // this product is the paid amount in BTC.
                        var convertedAmt = (boxCashPaymentDetail.LastBitcoinConversionRate * boxCashPaymentDetail.AmountPaid);
                        // The rate shown is AmountPaid / (rate * AmountPaid), which equals 1 /
                        // LastBitcoinConversionRate. Example: a rate of 0.00002 gives 50000
                        // GBP/BTC. A zero rate or a zero amount makes the divisor zero.
                        textFirstPayDetail.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.Exchange_Rate) + "<b> <font color='#333333'>" + "@" + FormatNumberNoRounding((double)(boxCashPaymentDetail.AmountPaid / convertedAmt), 2) + " GBP/BTC</font> </b>"), TextView.BufferType.Normal);
                        // The BTC amount is printed with exactly eight decimals, for example
                        // 0.0004 becomes "0.00040000".
                        textSecondPayDetail.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.Amount_In_GBP) + "<b> <font color='#333333'>" + string.Format("{0:0.00000000}", convertedAmt) + " BTC</font> </b>"), TextView.BufferType.Normal);

                        payDetailsLinearLayout.AddView(textFirstPayDetail);
                        payDetailsLinearLayout.AddView(textSecondPayDetail);

                        // Compares at 8 decimals, the same precision as the BTC text shown above.
                        // The third line appears only when the actual amount is larger than the
                        // converted amount.
                        if (boxCashPaymentDetail.AmountActual > Math.Round(convertedAmt, 8))
                        {
                            // When a third line follows, the second loses its bottom padding and
                            // the third takes the 5dp bottom gap, so the gap appears only after
                            // the last line of the block.
                            textSecondPayDetail.SetPadding(Common.GetPixelValueForDp(this, 16), Common.GetPixelValueForDp(this, 0), Common.GetPixelValueForDp(this, 16), Common.GetPixelValueForDp(this, 0));
                            textThirdPayDetail.SetPadding(Common.GetPixelValueForDp(this, 16), Common.GetPixelValueForDp(this, 0), Common.GetPixelValueForDp(this, 16), Common.GetPixelValueForDp(this, 5));
                            textThirdPayDetail.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.Amount) + "<b> <font color='#333333'>" + string.Format("{0:0.00000000}", boxCashPaymentDetail.AmountActual) + " BTC</font> </b>"), TextView.BufferType.Normal);
                            payDetailsLinearLayout.AddView(textThirdPayDetail);
                        }
                        else
                        {
                            textSecondPayDetail.SetPadding(Common.GetPixelValueForDp(this, 16), Common.GetPixelValueForDp(this, 0), Common.GetPixelValueForDp(this, 16), Common.GetPixelValueForDp(this, 5));
                        }
                    }

                    if (boxCashPaymentDetail.PaymentId == (int)eJaltenorPaymentOption.PaymentTypesId.worldpay)
                    {
                        textBarclaysAmount.Visibility = ViewStates.Visible;
                        // The label resource depends on the order's payment type name. The amount
                        // is the sum of every Worldpay payment.
                        if (orderDetailWrapper.PaymentTypeName == "Dotpay Payment")
                        {
                            textBarclaysAmount.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.BARCLAYS_PAYMENT_TEXT) + "<b> <font color='#333333'>" + orderDetailWrapper.PaymentDetails.Where(x => x.PaymentId == (int)eJaltenorPaymentOption.PaymentTypesId.worldpay).Sum(x => x.AmountPaid).AsString(null) + "</font> </b>"), TextView.BufferType.Normal);
                        }
                        else
                        {
                            textBarclaysAmount.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.BARCLAYS_PAYMENT_TEXT_Card) + "<b> <font color='#333333'>" + orderDetailWrapper.PaymentDetails.Where(x => x.PaymentId == (int)eJaltenorPaymentOption.PaymentTypesId.worldpay).Sum(x => x.AmountPaid).AsString(null) + "</font> </b>"), TextView.BufferType.Normal);
                        }
                    }

                    if (boxCashPaymentDetail.PaymentId == (int)eJaltenorPaymentOption.PaymentTypesId.dotpay)
                    {
                        textBarclaysAmount.Visibility = ViewStates.Visible;
                        // Case labels are compared exactly and case-sensitively. Any unlisted name
                        // gets the card payment label, and each case shows the sum of all Dotpay
                        // payments.
                        switch (orderDetailWrapper.PaymentTypeName)
                        {
                            case "Dotpay Payment":
                                textBarclaysAmount.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.BARCLAYS_PAYMENT_TEXT) + "<b> <font color='#333333'>" + orderDetailWrapper.PaymentDetails.Where(x => x.PaymentId == (int)eJaltenorPaymentOption.PaymentTypesId.dotpay).Sum(x => x.AmountPaid).AsString(null) + "</font> </b>"), TextView.BufferType.Normal);
                                break;
                            case "Przelewy Payment":
                                textBarclaysAmount.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.DOTPAY_PAYMENT_TEXT) + "<b> <font color='#333333'>" + orderDetailWrapper.PaymentDetails.Where(x => x.PaymentId == (int)eJaltenorPaymentOption.PaymentTypesId.dotpay).Sum(x => x.AmountPaid).AsString(null) + "</font> </b>"), TextView.BufferType.Normal);
                                break;
                            case "iDeal Payment":
                                textBarclaysAmount.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.IDEAL_PAYMENT_TEXT) + "<b> <font color='#333333'>" + orderDetailWrapper.PaymentDetails.Where(x => x.PaymentId == (int)eJaltenorPaymentOption.PaymentTypesId.dotpay).Sum(x => x.AmountPaid).AsString(null) + "</font> </b>"), TextView.BufferType.Normal);
                                break;
                            default:
                                textBarclaysAmount.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.BARCLAYS_PAYMENT_TEXT_Card) + "<b> <font color='#333333'>" + orderDetailWrapper.PaymentDetails.Where(x => x.PaymentId == (int)eJaltenorPaymentOption.PaymentTypesId.dotpay).Sum(x => x.AmountPaid).AsString(null) + "</font> </b>"), TextView.BufferType.Normal);
                                break;
                        }
                    }

                    if (boxCashPaymentDetail.PaymentId == (int)eJaltenorPaymentOption.PaymentTypesId.paypal)
                    {
                        textPaypalAmount.Visibility = ViewStates.Visible;
                        // Shows the total of all PayPal payments. In a mixed payment the same text
                        // is written again after the loop when getPaidByPayPal is set.
                        textPaypalAmount.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.PAYPAL_PAYMENT_TEXT) + "<b> <font color='#333333'>" + orderDetailWrapper.PaymentDetails.Where(x => x.PaymentId == (int)eJaltenorPaymentOption.PaymentTypesId.paypal).Sum(x => x.AmountPaid).AsString(null) + "</font> </b>"), TextView.BufferType.Normal);
                    }
                }

                // Raw server payment names are mapped to localized strings. Any name not listed
                // here is shown as received.
                paymentType = paymentType.Equals("Card Payment") || paymentType.Equals("Worldpay") || paymentType.Equals("Barclays") ? Common.GetStringResource(this, Resource.String.Card_Payment) :
                                             paymentType.Equals("Dotpay Payment") ? Common.GetStringResource(this, Resource.String.Dotpay_Payment_Method) : paymentType;
                paymentType = paymentType.Equals("iDeal Payment") ? Common.GetStringResource(this, Resource.String.Ideal_Payment) : paymentType;
                paymentType = paymentType.Equals("Przelewy Payment") ? Common.GetStringResource(this, Resource.String.Przelewy_Payment) : paymentType;
                tv_payment_type.Text = " " + paymentType;


                if (getPaidByVoucher)
                {
                    // The voucher line shows the sum of all prepaid payments. getPaidByVoucher is
                    // set either before the loop or by a voucher found inside it.
                    textVoucherAmount.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.VOUCHER_PAYMENT_TEXT) + "<b> <font color='#333333'>" + orderDetailWrapper.PaymentDetails.Where(paymentDetail => paymentDetail.PaymentId == (int)eJaltenorPaymentOption.PaymentTypesId.prepaid).Sum(paymentDetail => paymentDetail.AmountPaid).AsString(null) + "</font> </b>"), TextView.BufferType.Normal);
                }
                else
                {
                    textVoucherAmount.Visibility = ViewStates.Gone;
                }

                // These flags are set only in the mixed-payment path. They write the amount line
                // for the non-voucher part, which the loop skipped with continue.
                if (getPaidByPayPal)
                {
                    textPaypalAmount.Visibility = ViewStates.Visible;
                    textPaypalAmount.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.PAYPAL_PAYMENT_TEXT) + "<b> <font color='#333333'>" + orderDetailWrapper.PaymentDetails.Where(paymentDetail => paymentDetail.PaymentId == (int)eJaltenorPaymentOption.PaymentTypesId.paypal).Sum(paymentDetail => paymentDetail.AmountPaid).AsString(null) + "</font> </b>"), TextView.BufferType.Normal);
                }

                if (getPaidByWorldPay)
                {
                    textBarclaysAmount.Visibility = ViewStates.Visible;
                    textBarclaysAmount.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.BARCLAYS_PAYMENT_TEXT_Card) + "<b> <font color='#333333'>" + orderDetailWrapper.PaymentDetails.Where(paymentDetail => paymentDetail.PaymentId == (int)eJaltenorPaymentOption.PaymentTypesId.worldpay).Sum(paymentDetail => paymentDetail.AmountPaid).AsString(null) + "</font> </b>"), TextView.BufferType.Normal);
                }

                if (getPaidByDotPay)
                {
                    textBarclaysAmount.Visibility = ViewStates.Visible;
                    textBarclaysAmount.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.BARCLAYS_PAYMENT_TEXT_Card) + "<b> <font color='#333333'>" + orderDetailWrapper.PaymentDetails.Where(paymentDetail => paymentDetail.PaymentId == (int)eJaltenorPaymentOption.PaymentTypesId.dotpay).Sum(paymentDetail => paymentDetail.AmountPaid).AsString(null) + "</font> </b>"), TextView.BufferType.Normal);
                }

                // On this path the textdonation view carries the delivery fee line. The trade-in
                // path uses it for the donation.
                textdonation.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.delivery_fee) + orderDetailWrapper.ShippingCost.AsString(null)), TextView.BufferType.Normal);
                textBasketTotal.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.Basket_Total_Title) + " <font color='#666666'>" + basketTotal.AsString(null) + "</font> "), TextView.BufferType.Normal);
                textShippingCost.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.delivery_fee) + "<font color='#666666'>" + orderDetailWrapper.ShippingCost.AsString(null) + "</font> "), TextView.BufferType.Normal);
                textsubtotal.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.order_inr) + basketTotal.AsString(null)), TextView.BufferType.Normal);
                // Example: boxes of 10.00 x 1 and 5.50 x 2 with shipping 3.99 give a basket of
                // 21.00 and a grand total of 24.99. The same sum is shown as the payment value.
                textGrandTotal.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.Grand_Total_Title) + "<b> <font color='#666666'>" + (basketTotal + orderDetailWrapper.ShippingCost).AsString(null) + "</font> </b>"), TextView.BufferType.Normal);
                tv_payment_value.SetText((basketTotal + orderDetailWrapper.ShippingCost).AsString(null), TextView.BufferType.Normal);
            }
            else
            {
                // Only items with CanShowPrice count towards the trade-in total.
                decimal basketTotal = orderDetailWrapper.BoxDetails.Where(lanraNiaOrderDetail => lanraNiaOrderDetail.CanShowPrice).Sum(lanraNiaOrderDetail => lanraNiaOrderDetail.UnitPrice * lanraNiaOrderDetail.Quantity);

                // Basket and shipping lines start hidden here. The basket line returns only when a
                // donation is shown.
                textBasketTotal.Visibility = ViewStates.Gone;
                textShippingCost.Visibility = ViewStates.Gone;

                // A donation larger than the shown basket total is reset to zero, so the net
                // payout below can never go negative.
                if (basketTotal < orderDetailWrapper.DonationAmount)
                {
                    // This writes to the wrapper passed in, which is the stored orderDetailData,
                    // so any later display of the same data also sees the zeroed donation.
                    orderDetailWrapper.DonationAmount = decimal.Zero;
                }

                DateTime lanraNiaOrderDate = orderDetailWrapper.WebOrderDateTime.ToLocalTime();

                // Two leading spaces here, one on the purchase path. The date uses the same
                // 24-hour pattern.
                textOrderID.Text = "  " + orderDetailWrapper.WebOrderNumber.ToString();
                textOrderDate.Text = "  " + lanraNiaOrderDate.ToString("yyyy-MM-dd HH:mm:ss");
                
                tv_payment_type.Text = orderDetailWrapper.PaymentTypeName;

                // Every branch here shows the intent's status text unchanged, with no leading
                // space, unlike the purchase path.
                if (IxtaLialication.Current.AppSettings.IsTestDropEnabled)
                {
                    if (enumOrderStatus == EnumOrderStatus.Voided || enumOrderType == EnumOrderType.TestDrop)
                    {
                        UpdateOrderStatus(orderDetailWrapper);
                    }
                    else
                        textOrderStatus.Text = orderDetailWrapper.OrderStatus;
                }
                else
                {
                    textOrderStatus.Text = orderDetailWrapper.OrderStatus;
                }

                // Example: a basket of 25 and a donation of 5 show both lines, and the payout
                // below becomes 20. A zero donation hides the whole donation block.
                if (orderDetailWrapper.DonationAmount > 0)
                {
                    textBasketTotal.Visibility = ViewStates.Visible;
                    textBasketTotal.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.Basket_Total_Title) + "<b> <font color='#333333'>" + basketTotal.AsString(null) + "</font> </b>"), TextView.BufferType.Normal);
                    textDonationTotal.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.Donation_Amount) + "<b> <font color='#333333'>" + orderDetailWrapper.DonationAmount.AsString(null) + "</font> </b>"), TextView.BufferType.Normal);

                    if (!string.IsNullOrEmpty(orderDetailWrapper.CharityName))
                    {
                        // The charity name is shown in bold inside parentheses. An empty name
                        // hides only this view and leaves the donation line shown.
                        textCharityName.SetText(Html.FromHtml("<b> <font color='#333333'>(" + orderDetailWrapper.CharityName + ")</font> </b>"), TextView.BufferType.Normal);
                    }
                    else
                    {
                        textCharityName.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    donationDescLinearLayout.Visibility = ViewStates.Gone;
                }


                // For trade-in orders the payout is the basket total minus the donation.
                // ShippingCost is not set on this path, so it adds only its default value to the
                // subtotal.
                tv_payment_value.SetText((basketTotal - orderDetailWrapper.DonationAmount).AsString(null), TextView.BufferType.Normal);
                // On this path textdonation shows the donation, where the purchase path used it
                // for the delivery fee.
                textdonation.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.order_donation) + orderDetailWrapper.DonationAmount.AsString(null)), TextView.BufferType.Normal);
                textsubtotal.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.order_inr) + (basketTotal + orderDetailWrapper.ShippingCost).AsString(null)), TextView.BufferType.Normal);
                textGrandTotal.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.Grand_Total_Title) + "<b> <font color='#333333'>" + (basketTotal - orderDetailWrapper.DonationAmount).AsString(null) + "</font> </b>"), TextView.BufferType.Normal);

                // The same test-drop condition as in GetOrderDetails, so the store label appears
                // only when the drop store fields were filled.
                if (IxtaLialication.Current.AppSettings.IsTestDropEnabled)
                {
                    if (enumOrderStatus == EnumOrderStatus.Voided || enumOrderType == EnumOrderType.TestDrop)
                    {
                        selectedStoreTextLinearLayout.Visibility = ViewStates.Visible;
                        textSelectedStore.Text = orderDetailWrapper.DropStoreName;
                    }
                }

                // The payment type has to match "Bitcoin" exactly, and bitcoin info has to be
                // present. Otherwise the actual bitcoin amount is hidden.
                if (orderDetailWrapper.PaymentTypeName == "Bitcoin" && orderDetailWrapper.BitcoinInfo !=null)
                {
                    textActualBitcoinAmount.Visibility = ViewStates.Visible;

                    // The BTC amount is based on the net payout, which is the basket total minus
                    // the donation.
                    var amountInBitcoin = orderDetailWrapper.BitcoinInfo.LastConversionRate * (basketTotal - orderDetailWrapper.DonationAmount);
                    // Example: a rate of 0.00002 and a payout of 20 give 0.0004. The decimal is
                    // printed without a format string, so its own scale decides the digits shown.
                    textActualBitcoinAmount.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.ACTUAL_Bitcoin_Amount) + "<b> <font color='#333333'>" + amountInBitcoin.ToString() + "</font> </b>"), TextView.BufferType.Normal);

                    if (orderDetailWrapper.ShowBitcoinDisclaimer)
                    {
                        // The stylesheet link is relative. It resolves against the base URL passed
                        // to LoadDataWithBaseURL, so style.css is loaded from the app's assets.
                        string html = @"<link rel=""stylesheet"" type=""text/css"" href=""style.css"" />" + Common.GetStringResource(this, Resource.String.BitCoinDisclaimerText);
                        // The resource text holds placeholder tokens that are replaced by plain
                        // string substitution, first the days and then the rate.
                        html = html.Replace("BITCOIN_EXCH_DAYS", orderDetailWrapper.BitcoinInfo.ExchangeRateDays.ToString());
                        // The disclaimer shows currency per BTC, which is the inverse of the
                        // stored BTC per currency rate, truncated to 2 decimals. A zero rate would
                        // throw a DivideByZeroException here.
                        Decimal bitcoinRate = 1 / orderDetailWrapper.BitcoinInfo.LastConversionRate;
                        // Example: a rate of 0.00002 gives 50000, shown as the currency symbol
                        // followed by "50000" with no padding of decimals.
                        var stringFormattingReadyToInsert = IxtaLialication.Current.CurrencySymbol + FormatNumberNoRounding((double)bitcoinRate, 2);
                        var html2 = html.Replace("BITCOIN_EXCH_RATE", stringFormattingReadyToInsert);
                        bitcoinDisclaimerWebView.LoadDataWithBaseURL("file:///android_asset/", html2, "text/html", "utf-8", null);
                        bitcoinDisclaimerWebView.SetWebViewClient(new Helpers.CustomWebViewClient(this));
                        bitcoinDisclaimerWebView.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        bitcoinDisclaimerWebView.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    textActualBitcoinAmount.Visibility = ViewStates.Gone;
                }
            }
            // Reached by both branches, so the description block appears only after a display has
            // run. It stays as the layout declares it while loading or when loading fails.
            orderDescMainLinearLayout.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Creates three fresh detail views with matching text style. The first gets 5dp top
        /// padding and the second 5dp bottom padding. The third gets its padding only when the
        /// bitcoin branch uses it.
        /// </summary>
        private void InitializeViews()
        {
            textFirstPayDetail = new TextView(this);
            textFirstPayDetail.Gravity = GravityFlags.Left;
            textFirstPayDetail.SetTextColor(Color.Rgb(51, 51, 51));
            textFirstPayDetail.TextSize = 15;
            textFirstPayDetail.SetPadding(Common.GetPixelValueForDp(this, 16), Common.GetPixelValueForDp(this, 5), Common.GetPixelValueForDp(this, 16), Common.GetPixelValueForDp(this, 0));

            textSecondPayDetail = new TextView(this);
            textSecondPayDetail.Gravity = GravityFlags.Left;
            textSecondPayDetail.SetTextColor(Color.Rgb(51, 51, 51));
            textSecondPayDetail.TextSize = 15;
            textSecondPayDetail.SetPadding(Common.GetPixelValueForDp(this, 16), Common.GetPixelValueForDp(this, 0), Common.GetPixelValueForDp(this, 16), Common.GetPixelValueForDp(this, 5));

            textThirdPayDetail = new TextView(this);
            textThirdPayDetail.Gravity = GravityFlags.Left;
            textThirdPayDetail.SetTextColor(Color.Rgb(51, 51, 51));
            textThirdPayDetail.TextSize = 15;
        }

        /// <summary>
        /// Dialog handler for the Yes button. It shows the blocking spinner, sends the cancel
        /// request for the stored user and order, reports the outcome with a toast, and routes away
        /// on success. Failures show a dismiss-only snackbar instead of a retry.
        /// </summary>
        private async void CancelOrder(object sender, EventArgs e)
        {
            var errorMessage = "";
            try
            {
                progressDialog.Show();

                WeSellAndBuyOrderDetailsParams WeSellAndBuyOrderDetailsParams = new WeSellAndBuyOrderDetailsParams
                {
                    MemberId = userID,
                    WebOrderId = webOrderNumber
                };

                // Uses the same parameter type as the order detail requests, with the static
                // userID and the stored order number.
                dynamic cancelOrderResponse = await UserSession.PerformTask("CancelOrder", WeSellAndBuyOrderDetailsParams, this);

                // The dynamic response is treated as a boolean. A false result shows the delayed
                // cancellation message.
                if (cancelOrderResponse)
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.CANCELORDER_SUCCESS), ToastLength.Long);
                    // After checkout, the stored checkout data for the order type is cleared and
                    // the app returns home. Otherwise the order list is reopened and this screen
                    // is finished.
                    if (!IxtaLialication.Current.CheckoutData.OrderProcessed)
                    {
                        // The order list receives the user id under the lowercase "userID" key.
                        // ClearTop with NewTask clears activities above an existing order list in
                        // the task.
                        var intent = new Intent(this, typeof(OrderTrackingActivity));
                        intent.PutExtra("userID", userID);
                        intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                        StartActivity(intent);
                        Finish();
                    }
                    else
                    {
                        // Resetting the flag lets later screens use the normal order detail
                        // layout. Only the data for the processed order type is cleared, and any
                        // type other than LanraNia clears WeSellData.
                        IxtaLialication.Current.CheckoutData.OrderProcessed = false;
                        if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.LanraNia)
                        {
                            IxtaLialication.Current.CheckoutData.LanraNiaData = null;
                        }
                        else
                        {
                            IxtaLialication.Current.CheckoutData.WeSellData = null;
                        }

                        // The home screen is started from the application context, so NewTask is
                        // needed for the start to succeed outside an activity context.
                        Intent homeActivityIntent = new Intent(Android.App.Application.Context, typeof(HomeActivity));
                        homeActivityIntent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                        StartActivity(homeActivityIntent);
                    }
                }
                else
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.DelayedCancelationemailAlerttext), ToastLength.Long);
                }
            }
            catch (TimeoutException)
            {
                errorMessage = Common.GetStringResource(this, Resource.String.timeout_error_message);
                // The action only hides the snackbar through Common.HideSnackBar. A cancel failure
                // offers no retry, unlike a load failure.
                var snackBar = Snackbar.Make(progressBar, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.notificationDismiss), v =>
                {
                    Common.HideSnackBar();
                });

                snackBar.Show();
            }
            catch (WebException)
            {
                // The same connectivity check as in GetOrderDetails picks between the service
                // message and the internet message.
                if (await Common.IsConnectedToInternet())
                {
                    errorMessage = Common.GetStringResource(this, Resource.String.Service_Error_Message);
                }
                else
                {
                    errorMessage = Common.GetStringResource(this, Resource.String.Internet_Error_Message);
                }

                var snackBar = Snackbar.Make(progressBar, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.notificationDismiss), v =>
                {
                    Common.HideSnackBar();
                });

                snackBar.Show();
            }
            catch (ApplicationException applicationException)
            {
                errorMessage = applicationException.Message;
                var snackBar = Snackbar.Make(progressBar, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.notificationDismiss), v =>
                      {
                          Common.HideSnackBar();
                      });

                snackBar.Show();
            }
            catch (Exception)
            {
                errorMessage = Common.GetStringResource(this, Resource.String.Serivce_Error);
                var snackBar = Snackbar.Make(progressBar, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.notificationDismiss), v =>
                {
                    Common.HideSnackBar();
                });

                snackBar.Show();
            }

            // Runs after every catch, so the blocking dialog is dismissed on failure as well as on
            // success.
            progressDialog.Hide();
        }

        /// <summary>
        /// The dialog dismisses itself when a button is pressed, so no work is needed here.
        /// </summary>
        private void GoBack(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Clickable span that opens a support destination chosen from app settings and the country
        /// code.
        /// </summary>
        private class OrderStatusClickableSpan : ClickableSpan
        {
            private Activity activityInstance;

            public OrderStatusClickableSpan(Activity activityInstance)
            {
                this.activityInstance = activityInstance;
            }

            /// <summary>
            /// Any failure here, including a null CountryCode or no app able to open the link, is
            /// swallowed by the empty catch, so the tap simply does nothing.
            /// </summary>
            public override void OnClick(View widget)
            {
                try
                {
                    Intent intent;
                    // The support destination is chosen in this order: the FreshDesk setting
                    // first, then the country code, then the general support screen.
                    if (IxtaLialication.Current.AppSettings.isFreshDeskSupportEnabled)
                    {
                        intent = new Intent(Android.App.Application.Context, typeof(SupportFreshDeskActivity));
                    }
                    else if (IxtaLialication.Current.CountryCode.Equals("IC"))
                    {
                        // Each listed country code opens its own support page in an external
                        // viewer through ActionView. Codes are compared exactly and
                        // case-sensitively.
                        Android.Net.Uri uri = Android.Net.Uri.Parse("https://ic.shop.example/soporte");
                        intent = new Intent(Intent.ActionView, uri);
                    }
                    else if (IxtaLialication.Current.CountryCode.Equals("ES"))
                    {
                        Android.Net.Uri uri = Android.Net.Uri.Parse("https://es.shop.example/soporte");
                        intent = new Intent(Intent.ActionView, uri);
                    }
                    else if (IxtaLialication.Current.CountryCode.Equals("MX"))
                    {
                        Android.Net.Uri uri = Android.Net.Uri.Parse("https://mx.shop.example/soporte");
                        intent = new Intent(Intent.ActionView, uri);
                    }
                    else if (IxtaLialication.Current.CountryCode.Equals("NL"))
                    {
                        Android.Net.Uri uri = Android.Net.Uri.Parse("https://nl.shop.example/soporte");
                        intent = new Intent(Intent.ActionView, uri);
                    }
                    else if (IxtaLialication.Current.CountryCode.Equals("PL"))
                    {
                        Android.Net.Uri uri = Android.Net.Uri.Parse("https://pl.shop.example/site/support");
                        intent = new Intent(Intent.ActionView, uri);
                    }
                    else
                    {
                        // Countries without their own page fall back to the in-app general support
                        // screen.
                        intent = new Intent(Android.App.Application.Context, typeof(SupportMainActivity));
                    }
                    activityInstance.StartActivity(intent);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Span placed over one "number(method)" entry in the tracking text. It keeps the activity
        /// used to launch the URL, the link template and the tracking number.
        /// </summary>
        private class MyClickableSpan : ClickableSpan
        {
            private Activity activityInstance;
            private string trackingMethodLink;
            private string trackingNumber;


            public MyClickableSpan(Activity activityInstance, string trackingMethodLink, string trackingNumber)
            {
                this.activityInstance = activityInstance;
                this.trackingMethodLink = trackingMethodLink;
                this.trackingNumber = trackingNumber;
            }

            public override void OnClick(View widget)
            {
                try
                {
                    // "{}" in the link is replaced by the tracking number before the URL is
                    // opened. The field itself is overwritten, so later clicks use the already
                    // substituted link.
                    trackingMethodLink = trackingMethodLink.Replace("{}", trackingNumber);
                    // ActionView lets the system pick an app able to open the tracking URL,
                    // usually a browser.
                    Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(trackingMethodLink));
                    activityInstance.StartActivity(intent);
                }
                catch (Exception)
                {
                    // Any failure, such as a null link or no app able to open the URL, is shown as
                    // a short service error toast instead of crashing.
                    Toast.MakeText(Android.App.Application.Context, Common.GetStringResource(Android.App.Application.Context, Resource.String.Service_Error_Message), ToastLength.Short).Show();
                }
            }
        }
    }
}
