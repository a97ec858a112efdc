/*
 * Shows the details of one order. The activity reads the user, order number and order type from
 * its launch intent, fetches the order from the server through UserSession.PerformTask, and turns
 * the returned boxes into a flat list of rows for a RecyclerView adapter. OnCreate has to run
 * FindControls, InitVariables and SetupActivity in that order, because the adapter needs the
 * RecyclerView already found and the fetch needs the intent extras already read. GetOrderDetails
 * builds an OrderDetailWrapper of header rows, box rows, tracking entries and payment data, then
 * hands it to the adapter. An exception thrown during the fetch or build shows a Snackbar whose
 * Retry action runs the same fetch again.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Google.Android.Material.Snackbar;
using Microsoft.AppCenter.Crashes;
using IxtaLia.Helpers;
using IxtaLia.Adapters;
using RalriLin.Entities;
using RalriLin.Messages.OrderTracking;
using Android.Graphics;
using Android.Widget;
using Android.Views.Animations;
using AndroidX.RecyclerView.Widget;
using RalriLin.EntitiesV1.OrderTracking;

namespace IxtaLia.Activities.OrderTracking
{
    /// <summary>
    /// Portrait-only screen that opens in SingleTop launch mode. Which layout it inflates depends
    /// on the current checkout state, so the set of views found later can differ between the two
    /// layouts.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class WeSellOrderDetailsActivity : BaseActivity
    {
        #region Variables

        /// <summary>
        /// Only one of mainToolbarTitleTextView and subTitleText may exist in the inflated layout;
        /// FindViewById returns null for an id the layout lacks, and SetupActivity relies on that.
        /// </summary>
        TextView subTitleText, textOrderDetailsNotFound, mainToolbarTitleTextView;
        ProgressBar progressBar;
        ProgressDialog progressDialog;

        #region OrderDetail Screen
        
        /// <summary>
        /// Static, so one value is shared by every instance of this activity; each launch
        /// overwrites it in GetIntentData.
        /// </summary>
        private static int userID;
        /// <summary>
        /// Zero means no order number was passed; OnCreate then skips the fetch.
        /// </summary>
        int webOrderNumber;
        EnumOrderType enumOrderType;
        EnumOrderStatus enumOrderStatus;
        WeSellOrderDetailItemAdapter orderDetailItemAdapter;
        /// <summary>
        /// Empty wrapper handed to the adapter at construction time, before any server data exists.
        /// </summary>
        OrderDetailWrapper OrderDetailsdata;
        string orderStatusPublic;
        TrackingDetail trackingDetails;
        /// <summary>
        /// Built by GetOrderDetails on a successful We-Sell response. Because it is a field, it
        /// keeps the data of an earlier successful call until the next successful build replaces
        /// it.
        /// </summary>
        OrderDetailWrapper orderDetailData;
        List<BoxDetailWrapper> orderDetailItemList;
        List<BoxDetailWrapper> tempOrderDetailWrapper;
        /// <summary>
        /// Reused for every synthetic header row (HEADER, Delivery, Collection); each use assigns a
        /// fresh instance before it is added to the list.
        /// </summary>
        BoxDetailWrapper tempItem;
        RecyclerView orderDetailsRecyclerView;
        RecyclerView.LayoutManager layoutManager;

        #endregion
        /// <summary>
        /// Chooses the layout to inflate from the checkout state: CheckoutOrderDetail when the
        /// current checkout order is marked processed, otherwise WeSellOrderDetail.
        /// </summary>
        protected override int layoutResource
        {
            get
            {
                if (IxtaLialication.Current.CheckoutData.OrderProcessed)
                {
                    return Resource.Layout.CheckoutOrderDetail;
                }
                else
                {
                    return Resource.Layout.WeSellOrderDetail;
                }
            }
        }

        protected override string screenName => "Order Detail Screen";

        #endregion

        #region Events

        /// <summary>
        /// The order of the three setup calls matters: InitVariables dereferences
        /// orderDetailsRecyclerView found by FindControls, and the fetch guard below reads userID
        /// and webOrderNumber, which SetupActivity fills through GetIntentData.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            FindControls();

            InitVariables();

            SetupActivity();

            // Get Details For Scan & Ship
            if (userID > 0 && webOrderNumber > 0)
                await GetOrderDetails(userID, webOrderNumber, enumOrderType);
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnPause()
        {
            base.OnPause();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Find Controls for the view 
        /// </summary>
        void FindControls()
        {
            // Any of these may be null if the chosen layout lacks the id; only the title views are
            // null-checked, in SetupActivity.
            subTitleText = FindViewById<TextView>(Resource.Id.subTitleText);
            mainToolbarTitleTextView = FindViewById<TextView>(Resource.Id.mainToolbarTitleTextView);
            progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
            textOrderDetailsNotFound = FindViewById<TextView>(Resource.Id.textOrderDetailsNotFound);

            #region OrderDetail Screen
           
            orderDetailsRecyclerView = FindViewById<RecyclerView>(Resource.Id.orderDetailsRecyclerView);

            #endregion
        }

        /// <summary>
        /// Initialise variablles used throughout the activity
        /// </summary>
        void InitVariables()
        {
            // This list starts empty and is passed to the adapter below; real rows arrive later
            // through FeedData, not through this list.
            orderDetailItemList = new List<BoxDetailWrapper>();
            tempOrderDetailWrapper = new List<BoxDetailWrapper>();

            OrderDetailsdata = new OrderDetailWrapper();
            // Nested scrolling is enabled only on Lollipop (API 21) and later; on older releases
            // the call is skipped.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                orderDetailsRecyclerView.NestedScrollingEnabled = true;
            }
            // Vertical, non-reversed linear layout, so rows appear top to bottom in the order they
            // were added to BoxDetails.
            layoutManager = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
            orderDetailsRecyclerView.SetLayoutManager(layoutManager);
            orderDetailItemAdapter = new WeSellOrderDetailItemAdapter(this, orderDetailItemList, OrderDetailsdata);
            orderDetailsRecyclerView.SetAdapter(orderDetailItemAdapter);

            // Configured as a non-cancelable spinner with a fixed message; it is not shown
            // anywhere in this activity's own code.
            progressDialog = new ProgressDialog(this);
            progressDialog.Indeterminate = false;
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.cancel_subscription_progress));
            progressDialog.SetCancelable(false);
        }

        /// <summary>
        /// Initiate Setup for activity
        /// </summary>
        void SetupActivity()
        {
            // Prefers the toolbar title when the layout has one; otherwise the title text goes to
            // subTitleText, which is then assumed to exist.
            if (mainToolbarTitleTextView != null)
            {
                mainToolbarTitleTextView.SetText(Common.GetStringResource(this, Resource.String.order_detail_txt), TextView.BufferType.Normal);
            }
            else
            {
                subTitleText.Text = Common.GetStringResource(this, Resource.String.order_detail_txt);
            }
            // Reads the launch extras last, after the title is set, so OnCreate sees the order
            // identifiers before deciding whether to fetch.
            GetIntentData();
        }

        /// <summary>
        /// Get Data Sent From PreviousScreen To This Current Screen
        /// </summary>
        void GetIntentData()
        {
            // Each missing int extra falls back to 0. A zero user ID or order number stops
            // OnCreate from fetching, and a zero order type is the value GetOrderDetails treats as
            // We-Sell.
            userID = Intent.GetIntExtra("UserID", 0);
            webOrderNumber = Intent.GetIntExtra("WebOrderNumber", 0);
            enumOrderType = (EnumOrderType)Intent.GetIntExtra("OrderType", 0);
            enumOrderStatus = (EnumOrderStatus)Intent.GetIntExtra("OrderStatus", 0);
            // GetStringExtra returns null when the extra is absent.
            orderStatusPublic = Intent.GetStringExtra("OrderStatusPublic");
        }

        /// <summary>
        /// Get Order Details 
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="orderID"></param>
        public async Task GetOrderDetails(int userID, int orderID, EnumOrderType orderType)
        {
            // Filled by whichever catch clause runs, then shown in a Snackbar.
            string message = "";

            // Shown for the whole request and hidden after the try/catch. Because the final catch
            // takes every Exception, the hide runs on success and on every handled failure.
            progressBar.Visibility = ViewStates.Visible;
            try
            {
                // Only order type 0 triggers the We-Sell request. For any other type no request is
                // made, and the block below only re-feeds data kept from an earlier successful
                // call, if any.
                if (orderType == 0)
                {
                    #region We-Sell
                    var result = (WeSellOrderDetailsData)await UserSession.PerformTask("GetWeSellOrderDetails", new WeSellAndBuyOrderDetailsParams
                    {
                        MemberId = userID,
                        WebOrderId = orderID
                    }, this);

                    // The order is accepted only if it has at least one box, one payment detail
                    // and one tracking detail. Any null or empty part shows the not-found text
                    // instead.
                    if (result != null && result.WeSellOrderDetails != null && result.WeSellOrderDetails.WeSellOrderBoxes != null && result.WeSellOrderDetails.WeSellOrderBoxes.Count > 0 && result.PaymentDetails != null && result.PaymentDetails.Count > 0 && result.TrackingDetails != null &&  result.TrackingDetails.Count>0)
                    {
                        // A new wrapper on every successful fetch, so rows from a previous fetch
                        // are never merged into this one.
                        orderDetailData = new OrderDetailWrapper();
                        orderDetailData.BoxDetails = new List<BoxDetailWrapper>();

                            if (webOrderNumber != 0)
                            {
                                // The list was just created, so the Find never matches here; with
                                // a nonzero order number the first row is always the HEADER row.
                                if (orderDetailData.BoxDetails.Find(x => x.BoxName == "HEADER") == null)
                                {
                                    tempItem = new BoxDetailWrapper();
                                    tempItem.BoxName = "HEADER";
                                    tempItem.BoxId = "HEADER";
                                    orderDetailData.BoxDetails.Add(tempItem);
                                }

                            }

                            // Rows follow the server's box order. A section row (Delivery with
                            // BoxId -1, Collection with BoxId -2) is inserted just before the
                            // first box of that method. For example, boxes [Delivery A, Collection
                            // B, Delivery C] give HEADER, Delivery, A, Collection, B, C. Boxes
                            // whose DeliveryMethod is neither Delivery nor Collection match no
                            // branch and are left out.
                            for (int i = 0; i < result.WeSellOrderDetails.WeSellOrderBoxes.Count; i++)
                            {
                                //Check for Delivery
                                if (result.WeSellOrderDetails.WeSellOrderBoxes[i].DeliveryMethod == (int)EnumDeliveryMethod.Delivery)    // 1 For Delivery
                                {
                                    // The section row is found by BoxName, so it is added once, on
                                    // the first Delivery box; later Delivery boxes take the else
                                    // branch and only add their own row.
                                    if (orderDetailData.BoxDetails.Find(x => x.BoxName == "Delivery") == null)
                                    {
                                        //Add Header
                                        tempItem = new BoxDetailWrapper();
                                        tempItem.BoxName = "Delivery";
                                        tempItem.BoxId = "-1";
                                        orderDetailData.BoxDetails.Add(tempItem);

                                        //Add Items
                                        var tempBoxItem = new BoxDetailWrapper
                                        {
                                            BoxId = result.WeSellOrderDetails.WeSellOrderBoxes[i].BoxId,
                                            BoxName = result.WeSellOrderDetails.WeSellOrderBoxes[i].BoxName,
                                            SuperCatName = result.WeSellOrderDetails.WeSellOrderBoxes[i].SuperCatName,
                                            SuperCatFriendlyName = result.WeSellOrderDetails.WeSellOrderBoxes[i].SuperCatFriendlyName,
                                            CategoryName = result.WeSellOrderDetails.WeSellOrderBoxes[i].CategoryName,
                                            CategoryFriendlyName = result.WeSellOrderDetails.WeSellOrderBoxes[i].CategoryFriendlyName,
                                            Quantity = result.WeSellOrderDetails.WeSellOrderBoxes[i].Quantity,
                                            UnitPrice = result.WeSellOrderDetails.WeSellOrderBoxes[i].SellPrice,
                                            BoxDeliveryCharge = result.WeSellOrderDetails.WeSellOrderBoxes[i].ItemDeliveryCharge,
                                            DeliveryMethod = result.WeSellOrderDetails.WeSellOrderBoxes[i].DeliveryMethod,
                                            ImageUrl=result.WeSellOrderDetails.WeSellOrderBoxes[i].ImageUrl,
                                            IsImageTypeInternal=result.WeSellOrderDetails.WeSellOrderBoxes[i].IsImageTypeInternal,
                                            ImageNames=result.WeSellOrderDetails.WeSellOrderBoxes[i].ImageNames
                                        };
                                        orderDetailData.BoxDetails.Add(tempBoxItem);
                                    }
                                    else
                                    {
                                        // Same copy as above without the section row; SellPrice is
                                        // stored as UnitPrice and ItemDeliveryCharge as
                                        // BoxDeliveryCharge.
                                        var tempBoxItem = new BoxDetailWrapper
                                        {
                                            BoxId = result.WeSellOrderDetails.WeSellOrderBoxes[i].BoxId,
                                            BoxName = result.WeSellOrderDetails.WeSellOrderBoxes[i].BoxName,
                                            SuperCatName = result.WeSellOrderDetails.WeSellOrderBoxes[i].SuperCatName,
                                            SuperCatFriendlyName = result.WeSellOrderDetails.WeSellOrderBoxes[i].SuperCatFriendlyName,
                                            CategoryName = result.WeSellOrderDetails.WeSellOrderBoxes[i].CategoryName,
                                            CategoryFriendlyName = result.WeSellOrderDetails.WeSellOrderBoxes[i].CategoryFriendlyName,
                                            Quantity = result.WeSellOrderDetails.WeSellOrderBoxes[i].Quantity,
                                            UnitPrice = result.WeSellOrderDetails.WeSellOrderBoxes[i].SellPrice,
                                            BoxDeliveryCharge = result.WeSellOrderDetails.WeSellOrderBoxes[i].ItemDeliveryCharge,
                                            DeliveryMethod = result.WeSellOrderDetails.WeSellOrderBoxes[i].DeliveryMethod,
                                            ImageUrl = result.WeSellOrderDetails.WeSellOrderBoxes[i].ImageUrl,
                                            IsImageTypeInternal = result.WeSellOrderDetails.WeSellOrderBoxes[i].IsImageTypeInternal,
                                            ImageNames = result.WeSellOrderDetails.WeSellOrderBoxes[i].ImageNames
                                        };
                                        orderDetailData.BoxDetails.Add(tempBoxItem);
                                    }
                                }

                                //Check for Collection
                                if (result.WeSellOrderDetails.WeSellOrderBoxes[i].DeliveryMethod == (int)EnumDeliveryMethod.Collection)    // 2 For COllection
                                {
                                    // Collection boxes get their own section row, added on the
                                    // first Collection box found.
                                    if (orderDetailData.BoxDetails.Find(x => x.BoxName == "Collection") == null)
                                    {
                                        //Add Header
                                        tempItem = new BoxDetailWrapper();
                                        tempItem.BoxName = "Collection";
                                        tempItem.BoxId = "-2";
                                        orderDetailData.BoxDetails.Add(tempItem);

                                        //Add Items
                                        var tempBoxItem = new BoxDetailWrapper
                                        {
                                            BoxId = result.WeSellOrderDetails.WeSellOrderBoxes[i].BoxId,
                                            BoxName = result.WeSellOrderDetails.WeSellOrderBoxes[i].BoxName,
                                            SuperCatName = result.WeSellOrderDetails.WeSellOrderBoxes[i].SuperCatName,
                                            SuperCatFriendlyName = result.WeSellOrderDetails.WeSellOrderBoxes[i].SuperCatFriendlyName,
                                            CategoryName = result.WeSellOrderDetails.WeSellOrderBoxes[i].CategoryName,
                                            CategoryFriendlyName = result.WeSellOrderDetails.WeSellOrderBoxes[i].CategoryFriendlyName,
                                            Quantity = result.WeSellOrderDetails.WeSellOrderBoxes[i].Quantity,
                                            UnitPrice = result.WeSellOrderDetails.WeSellOrderBoxes[i].SellPrice,
                                            BoxDeliveryCharge = result.WeSellOrderDetails.WeSellOrderBoxes[i].ItemDeliveryCharge,
                                            DeliveryMethod = result.WeSellOrderDetails.WeSellOrderBoxes[i].DeliveryMethod,
                                            ImageUrl = result.WeSellOrderDetails.WeSellOrderBoxes[i].ImageUrl,
                                            CollectionStatus = result.WeSellOrderDetails.WeSellOrderBoxes[i].CollectionStatus,
                                            CollectionExpiryTime = result.WeSellOrderDetails.WeSellOrderBoxes[i].CollectionExpiryTime,
                                            IsImageTypeInternal = result.WeSellOrderDetails.WeSellOrderBoxes[i].IsImageTypeInternal,
                                            ImageNames = result.WeSellOrderDetails.WeSellOrderBoxes[i].ImageNames
                                        };
                                        // Unlike delivery rows, collection rows also carry
                                        // CollectionStatus and CollectionExpiryTime.
                                        orderDetailData.BoxDetails.Add(tempBoxItem);
                                    }
                                    else
                                    {
                                        //Add Items
                                        var tempBoxItem = new BoxDetailWrapper
                                        {
                                            BoxId = result.WeSellOrderDetails.WeSellOrderBoxes[i].BoxId,
                                            BoxName = result.WeSellOrderDetails.WeSellOrderBoxes[i].BoxName,
                                            SuperCatName = result.WeSellOrderDetails.WeSellOrderBoxes[i].SuperCatName,
                                            SuperCatFriendlyName = result.WeSellOrderDetails.WeSellOrderBoxes[i].SuperCatFriendlyName,
                                            CategoryName = result.WeSellOrderDetails.WeSellOrderBoxes[i].CategoryName,
                                            CategoryFriendlyName = result.WeSellOrderDetails.WeSellOrderBoxes[i].CategoryFriendlyName,
                                            Quantity = result.WeSellOrderDetails.WeSellOrderBoxes[i].Quantity,
                                            UnitPrice = result.WeSellOrderDetails.WeSellOrderBoxes[i].SellPrice,
                                            BoxDeliveryCharge = result.WeSellOrderDetails.WeSellOrderBoxes[i].ItemDeliveryCharge,
                                            DeliveryMethod = result.WeSellOrderDetails.WeSellOrderBoxes[i].DeliveryMethod,
                                            ImageUrl = result.WeSellOrderDetails.WeSellOrderBoxes[i].ImageUrl,
                                            CollectionStatus = result.WeSellOrderDetails.WeSellOrderBoxes[i].CollectionStatus,
                                            CollectionExpiryTime = result.WeSellOrderDetails.WeSellOrderBoxes[i].CollectionExpiryTime,
                                            IsImageTypeInternal = result.WeSellOrderDetails.WeSellOrderBoxes[i].IsImageTypeInternal,
                                            ImageNames = result.WeSellOrderDetails.WeSellOrderBoxes[i].ImageNames
                                        };
                                        orderDetailData.BoxDetails.Add(tempBoxItem);
                                    }
                                }
                            }

                            // Entries with a null tracking number are dropped. Each kept entry is
                            // copied into a new TrackingDetail holding only the number, delivery
                            // method and link.
                            orderDetailData.TrackingDetails = new List<TrackingDetail>();

                            foreach (TrackingDetail trackingNum in result.TrackingDetails)
                            {
                                if(trackingNum.TrackingNumber!=null)
                                {
                                    trackingDetails = new TrackingDetail();
                                    trackingDetails.TrackingNumber = trackingNum.TrackingNumber;
                                    trackingDetails.DeliveryMethod = trackingNum.DeliveryMethod;
                                    trackingDetails.TrackingLink = trackingNum.TrackingLink;
                                    orderDetailData.TrackingDetails.Add(trackingDetails);
                                }
                            }
                            // Order-level fields come from several parts of the response: store
                            // and address from the order details, payments and delivery charge
                            // from the top-level result, and the order number from the intent
                            // rather than the server.
                            orderDetailData.CollectionStoreInfo = result.WeSellOrderDetails.CollectionStoreInfo;
                            orderDetailData.WesellAddressInfo = result.WeSellOrderDetails.WesellAddressInfo;
                            orderDetailData.WebOrderNumber = webOrderNumber;
                            orderDetailData.PaymentDetails = result.PaymentDetails;
                            orderDetailData.ShippingCost = result.DeliveryCharge;
                            orderDetailData.WebOrderDateTime = result.WeSellOrderDetails.OrderDate;
                            orderDetailData.OrderStatus = result.WeSellOrderDetails.OrderStatus;
                            orderDetailData.PaymentTypeName = result.WeSellOrderDetails.PaymentTypeName;
                            orderDetailData.TotalCost = result.WeSellOrderDetails.Amount;
                    }
                    else
                    {
                        // Only this text is shown; orderDetailData keeps whatever an earlier call
                        // built, and the check below decides whether the adapter is refilled.
                        textOrderDetailsNotFound.Visibility = ViewStates.Visible;
                    }
                    #endregion
                }

                // Clears the adapter, feeds it the flattened rows together with the order type and
                // the whole wrapper, then tells the RecyclerView to redraw every row.
                if (orderDetailData != null && orderDetailData.BoxDetails != null)
                {
                    orderDetailItemAdapter.ClearData();

                    orderDetailItemAdapter.FeedData(orderDetailData.BoxDetails, orderType, orderDetailData);

                    orderDetailItemAdapter.NotifyDataSetChanged();
                }
            }
            catch (TimeoutException)
            {
                // Each catch shows an indefinite Snackbar anchored on the progress bar. Its Retry
                // action re-runs the fetch through RetryGettingOrdersDetails, which reuses the
                // stored order number and type.
                message = Common.GetStringResource(this, Resource.String.server_timeout_text);

                var snack = Snackbar
                .Make(progressBar, message, Snackbar.LengthIndefinite)
                .SetAction(Common.GetStringResource(this, Resource.String.retry_button_text), (v) =>
                {
                    RetryGettingOrdersDetails(userID);
                });
                snack.Show();
            }
            catch (System.Net.WebException)
            {
                // A web failure picks its message from a connectivity check: one message when the
                // device is still connected, and a no-network message when it is not.
                if (await Common.IsConnectedToInternet())
                {
                    message = Common.GetStringResource(this, Resource.String.internet_error);
                }
                else
                {
                    message = Common.GetStringResource(this, Resource.String.no_network_message);
                }

                var snack = Snackbar
               .Make(progressBar, message, Snackbar.LengthIndefinite)
               .SetAction(Common.GetStringResource(this, Resource.String.retry_button_text), (v) =>
               {
                   RetryGettingOrdersDetails(userID);
               });
                snack.Show();
            }
            catch (ApplicationException ex)
            {
                // The exception's own message is shown to the user as is.
                message = ex.Message;

                var snack = Snackbar
               .Make(progressBar, message, Snackbar.LengthIndefinite)
               .SetAction(Common.GetStringResource(this, Resource.String.retry_button_text), (v) =>
               {
                   RetryGettingOrdersDetails(userID);
               });
                snack.Show();
            }
            catch (Exception)
            {
                // The catch for Exception has to stay last; C# rejects a catch clause placed after
                // one that already catches its base type.
                message = Common.GetStringResource(this, Resource.String.general_error_text);

                var snack = Snackbar
               .Make(progressBar, message, Snackbar.LengthIndefinite)
               .SetAction(Common.GetStringResource(this, Resource.String.retry_button_text), (v) =>
               {
                   RetryGettingOrdersDetails(userID);
               });
                snack.Show();
            }
            progressBar.Visibility = ViewStates.Invisible;
        }

        /// <summary>
        /// Retry Getting Orders
        /// </summary>
        /// <param name="userID"></param>
        async void RetryGettingOrdersDetails(int userID)
        {
            // Passes the stored webOrderNumber and enumOrderType, so a retry always requests the
            // order this activity was opened for.
            await GetOrderDetails(userID, webOrderNumber, enumOrderType);
        }

        /// <summary>
        /// Truncates toward negative infinity rather than rounding. For example, d = 3.14159 with 2
        /// places: factor 100, 314.159 floors to 314, and 314 / 100 gives "3.14". For d = -1.231
        /// with 2 places: -123.1 floors to -124, giving "-1.24". Converting a double outside the
        /// decimal range, or NaN, to decimal throws OverflowException. ToString uses the current
        /// culture's decimal separator.
        /// </summary>
        public static string FormatNumberNoRounding(double d, int decimalPlaces)
        {
            double factor = Math.Pow(10, decimalPlaces);
            return (Math.Floor((decimal)d * (decimal)factor) / (decimal)factor).ToString();
        }

        #endregion
    }
}
