/*
 * Shows a member's orders in tabs for LanraNia and WeSell, each split into active and completed
 * groups, with an extra drop-off group on the LanraNia tab when IsTestDropEnabled is set. OnCreate
 * resolves the member ID, builds both fragments around wrapper lists that the activity owns, wires
 * the tabs and pager, and then loads orders. GetMemberOrders builds request parameters from the
 * fragments' static page numbers, calls UserSession for each list, appends placeholder orders, and
 * hands the results to FillAndNotifyOrderStatusAdapter. That method refills the shared wrapper
 * lists in place and tells each fragment to refresh. A failed load shows a snackbar whose retry
 * button reruns the whole load.
 */
using System;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Android.Graphics;
using Android.App;
using Google.Android.Material.Tabs;
using AndroidX.ViewPager.Widget;
using IxtaLia.Activities.MyAccount;
using IxtaLia.Helpers;
using Google.Android.Material.Snackbar;
using RalriLin.Entities;
using RalriLin.EntitiesV1;
using RalriLin.Messages.OrderTracking;
using IxtaLia.Fragments;
using IxtaLia.Listeners;
using RalriLin.Helpers.Models;
using System.Collections.Generic;
using Android.Content;
using IxtaLia.Helpers.Wrappers;
using Newtonsoft.Json;
using AndroidX.AppCompat.Widget;
using AndroidX.CoordinatorLayout.Widget;

namespace IxtaLia.Activities.OrderTracking
{
    /// <summary>
    /// SingleTop means that launching this activity while it is already on top calls OnNewIntent on
    /// the existing instance instead of creating a new one.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait ,Theme = "@style/MyTheme.Basket", LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]

    public class OrderTrackingActivity : BaseActivity
    {
        private ProgressDialog progressDialog;
        private TabLayout tabLayout;
        private ViewPager viewPager;
        private Toolbar toolbar;
        private int userID;
        /// <summary>
        /// These two counts drive the nested loops in GetMemberOrdersParams, GetDummyOrders and
        /// FillAndNotifyOrderStatusAdapter. The fixed list indexes read in GetMemberOrders assume
        /// both stay at 2.
        /// </summary>
        private int availOrderTypes = 2;
        private int availOrderStatuses = 2;
        private WeSellOrderTrackingFragment weSellOrderTrackingFragment;
        private LanraNiaOrderTrackingFragment lanraNiaOrderTrackingFragment;
        /// <summary>
        /// This is the index of the group that FillAndNotifyOrderStatusAdapter expands after each
        /// refresh. It is static, so it is shared by all instances, and InitVariables resets it to
        /// 0.
        /// </summary>
        public static int previousGroup = 0;
        /// <summary>
        /// This is a working reference: during FillAndNotifyOrderStatusAdapter it points at
        /// whichever tab's list is being filled.
        /// </summary>
        private List<MemberOrderWrapper> memberOrderWrapperList;
        /// <summary>
        /// InitVariables passes this list object, and the WeSell one below, to the fragment
        /// constructors. Later refreshes clear and refill these same objects and never assign new
        /// lists.
        /// </summary>
        private List<MemberOrderWrapper> lanraNiaMemberOrderWrapperList;
        private List<MemberOrderWrapper> weSellMemberOrderWrapperList;
        private CoordinatorLayout main_content;

        /// <summary>
        /// This is -1 when the intent has no extra. A value of 1 makes GetIntentData check the
        /// login state.
        /// </summary>
        public int NavigateFromShortcuts;
        public PreferenceHelper preferenceHelper;
        /// <summary>
        /// This holds the "Open" intent extra and is read once in OnCreate to choose the starting
        /// tab.
        /// </summary>
        private int open;

        protected override int layoutResource { get => Resource.Layout.activityOrderTracking; }

        protected override string screenName { get => "Order Tracking Screen"; }

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // GetIntentData reads the stored member through this helper, so it must exist before
            // that call.
            if (preferenceHelper == null)
            {
                preferenceHelper = PreferenceHelper.With(this);
            }

            // The order of these calls matters. FindControls locates tabLayout before
            // SetupActivity uses it. GetIntentData sets userID before InitVariables passes it to
            // the fragments. InitVariables creates the fragments before SetupViewPager adds them.
            // Because OnCreate is async void, it returns to Android at the first await, and the
            // tab selection below runs only after the orders have loaded.
            FindControls();
            GetIntentData();
            InitVariables();
            SetupActivity();
            await GetMemberOrders();

            try
            {
                // With the "Open" extra set to 1, the first tab is selected. Any other value,
                // including the default 0, selects the second tab. When LanraNia is disabled there is
                // only one tab, GetTabAt(1) returns null, and the exception is swallowed by the
                // catch below.
                if (open == 1)
                {
                    if (tabLayout != null)
                        tabLayout.GetTabAt(0).Select();
                }
                else
                {
                    if (tabLayout != null)
                        tabLayout.GetTabAt(1).Select();
                }
            }
            catch (Exception e)
            {

            }
        }
        protected override async void OnResume()
        {
            base.OnResume();
        }
        private void GetIntentData()
        {
            // If the intent carries no userID, the ID falls back to the serialized member stored
            // in preferences. If neither source has one, userID stays 0.
            userID = Intent.GetIntExtra("userID", 0);
            if (userID == 0)
            {
                // The empty default means no member is stored. The value is parsed as Member JSON.
                var encryptedMember = preferenceHelper.GetDecryptedString("userDataSerialized", "");
                if (!string.IsNullOrEmpty(encryptedMember))
                {
                    Member member = JsonConvert.DeserializeObject<Member>(encryptedMember);
                    if (member != null)
                    {
                        userID = member.MemberId;
                    }
                }
            }

            NavigateFromShortcuts = Intent.GetIntExtra("NavigateFromShortcuts", -1);
            if (NavigateFromShortcuts == 1)
            {
                // If the user is not logged in, sign-in starts and Finish is called. Finish does
                // not end OnCreate, so InitVariables, SetupActivity and GetMemberOrders still run
                // afterwards.
                bool isUserLoggedIn = Helpers.PreferenceHelper.With(this).GetDecryptedBoolean("isLoggedIn", defaultValue: false);

                if (!isUserLoggedIn)
                {
                    var nextIntent = new Intent(this, typeof(UserSignInSignUpActivity));
                    nextIntent.PutExtra("MethodName", "NavigateFromOrderTracking");
                    StartActivity(nextIntent);
                    Finish();
                }
            }

            open = Intent.GetIntExtra("Open", 0);
        }
        /// <summary>
        /// GetIntentData is not called here, so userID and open keep the values set in OnCreate.
        /// All page numbers go back to 1 so that the reload requests the first-page count of 10 for
        /// each list.
        /// </summary>
        protected override async void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            LanraNiaOrderTrackingFragment.lanraNiaActivePageNumber = 1;
            LanraNiaOrderTrackingFragment.lanraNiaCompletedPageNumber = 1;

            WeSellOrderTrackingFragment.weSellActivePageNumber = 1;
            WeSellOrderTrackingFragment.weSellCompletedPageNumber = 1;

            // The drop-off page number is reset only when that list is being fetched.
            if (IxtaLialication.Current.AppSettings.IsTestDropEnabled)
                LanraNiaOrderTrackingFragment.lanraNiaDropAndGoActivePageNumber = 1;

            await GetMemberOrders();
        }
        private void FindControls()
        {
            toolbar = FindViewById<Toolbar>(Resource.Id.toolbarBasic);
            tabLayout = FindViewById<TabLayout>(Resource.Id.tabs);
            // Fill gravity with fixed mode makes the tabs share the width equally, with no
            // scrolling.
            tabLayout.TabGravity = TabLayout.GravityFill;
            tabLayout.TabMode = TabLayout.ModeFixed;
            main_content = FindViewById<CoordinatorLayout>(Resource.Id.main_content);
            viewPager = FindViewById<ViewPager>(Resource.Id.viewpager);
        }

        private void InitVariables()
        {
            memberOrderWrapperList = new List<MemberOrderWrapper>();
            lanraNiaMemberOrderWrapperList = new List<MemberOrderWrapper>();
            weSellMemberOrderWrapperList = new List<MemberOrderWrapper>();

            // Both fragments receive the userID resolved in GetIntentData and the wrapper lists
            // created just above.
            lanraNiaOrderTrackingFragment = new LanraNiaOrderTrackingFragment(userID, lanraNiaMemberOrderWrapperList, 10);
            weSellOrderTrackingFragment = new WeSellOrderTrackingFragment(userID, weSellMemberOrderWrapperList, 10);

            // This is a non-cancelable spinner that blocks input while GetMemberOrders runs. The
            // same message is used for every load, including retries.
            progressDialog = new ProgressDialog(this) { Indeterminate = true };
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.fetching_completed_orders));
            progressDialog.SetCancelable(false);

            // Resetting to 0 means the first group, active orders, is expanded after the first
            // load.
            previousGroup = 0;
        }

        private void SetupActivity()
        {
            // These page numbers are static fields shared across instances. Resetting them stops a
            // new activity from inheriting the larger request sizes left by an earlier one.
            LanraNiaOrderTrackingFragment.lanraNiaActivePageNumber = 1;
            LanraNiaOrderTrackingFragment.lanraNiaCompletedPageNumber = 1;

            WeSellOrderTrackingFragment.weSellActivePageNumber = 1;
            WeSellOrderTrackingFragment.weSellCompletedPageNumber = 1;

            if (viewPager != null)
            {
                SetupViewPager(viewPager);
                viewPager.AddOnPageChangeListener(new ViewPagerTwoTabOnChangeListener(this, tabLayout, toolbar));
            }

            // SetupWithViewPager creates the tab views from the adapter's titles, so the
            // GetChildAt reads below work only after this call. Child 0 of the TabLayout is the
            // strip that holds the tab views, in the order set in SetupViewPager.
            tabLayout.SetupWithViewPager(viewPager);

            if (IxtaLialication.Current.AppSettings.IsLanraniaEnabled)
            {
                View TabLanraNia = ((ViewGroup)tabLayout.GetChildAt(0)).GetChildAt(0);
                View TabWeSell = ((ViewGroup)tabLayout.GetChildAt(0)).GetChildAt(1);

                TabLanraNia.SetBackgroundResource(Resource.Drawable.TabLanraNia);
                TabWeSell.SetBackgroundResource(Resource.Drawable.TabWeSell);

                // The first color is for unselected tabs and the second is for the selected tab.
                tabLayout.SetTabTextColors(Color.ParseColor("#689F38"), Color.ParseColor("#ffffff"));
            }
            else
            {
                View TabWeSell = ((ViewGroup)tabLayout.GetChildAt(0)).GetChildAt(0);
                TabWeSell.SetBackgroundResource(Resource.Drawable.TabLanraNiaTab);
                tabLayout.SetTabTextColors(Color.ParseColor("#000000"), Color.ParseColor("#000000"));
                // SetStatusBarColor is only available from API level 21.
                if ((int)Build.VERSION.SdkInt >= 21)
                {
                    var window = this.Window;
                    window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                    window.SetStatusBarColor(Color.ParseColor("#700E0C"));
                }
                if (toolbar != null)
                {
                    toolbar.SetBackgroundColor(Color.ParseColor("#9A1111"));
                }
            }
        }

        private void SetupViewPager(ViewPager viewPgr)
        {
            // When LanraNia is enabled it is added first, so LanraNia is tab 0 and WeSell is tab 1. When
            // it is disabled, WeSell is the only tab.
            Adapter adapter = new Adapter(SupportFragmentManager);
            if (IxtaLialication.Current.AppSettings.IsLanraniaEnabled)
                adapter.AddFragment(lanraNiaOrderTrackingFragment, Resources.GetString(Resource.String.LANRANIA));
            adapter.AddFragment(weSellOrderTrackingFragment, Resources.GetString(Resource.String.WE_Sell));

            viewPgr.Adapter = adapter;
        }

        /// <summary>
        /// The dialog is shown first, and the four requests are then awaited one after another.
        /// Their dynamic results reach FillAndNotifyOrderStatusAdapter, where they are bound at run
        /// time to its MemberOrderData parameters. The handlers below do not rethrow, so the
        /// dismiss block at the end runs after any handled failure.
        /// </summary>
        public async Task GetMemberOrders()
        {
            string message = "";

            try
            {
                RunOnUiThread(() =>
                {
                    if (progressDialog != null)
                    {
                        progressDialog.Show();
                    }
                });

                // The index of each entry is fixed by the nested loop in GetMemberOrdersParams.
                // Index 0 is LanraNia active, 1 is LanraNia completed, 2 is WeSell active, 3 is WeSell
                // completed, and 4 is the drop-off list. Index 4 exists only when
                // IsTestDropEnabled is set.
                var memberOrderParamsList = GetMemberOrdersParams();

                dynamic lanraNiaActiveOrderData = await UserSession.PerformTask("GetMemberOrders", memberOrderParamsList[0], this);
                dynamic lanraNiaCompletedOrderData = await UserSession.PerformTask("GetMemberOrders", memberOrderParamsList[1], this);

                dynamic weSellActiveOrderData = await UserSession.PerformTask("GetMemberOrders", memberOrderParamsList[2], this);
                dynamic weSellCompletedOrderData = await UserSession.PerformTask("GetMemberOrders", memberOrderParamsList[3], this);

                // GetDummyOrders returns four placeholders with WebOrderNumber -1, one for each
                // tab and status pair. Each one is appended to the end of its matching fetched
                // list, and only when that list is non-null. For example, LanraNia active data
                // with 3 orders ends up with 4 items, the last being the placeholder.
                List<MemberOrder> generalLanraNiaWeSellOrderList = GetDummyOrders();

                foreach (var order in generalLanraNiaWeSellOrderList)
                {
                    if (order.OrderType == EnumOrderType.LanraNiaOrder)
                    {
                        if (order.TrackingStatus == "active")
                        {
                            if (lanraNiaActiveOrderData.LanraniaOrders != null)
                                lanraNiaActiveOrderData.LanraniaOrders.Add(order);
                        }
                        else if (order.TrackingStatus == "completed")
                        {
                            if (lanraNiaCompletedOrderData.LanraniaOrders != null)
                                lanraNiaCompletedOrderData.LanraniaOrders.Add(order);
                        }
                    }
                    else
                    {
                        // GetDummyOrders tags WeSell placeholders with EnumOrderType.None, not
                        // WeSellOrder. Any type other than LanraNiaOrder therefore lands in this
                        // branch.
                        if (order.TrackingStatus == "active")
                        {
                            if (weSellActiveOrderData.WesellOrders != null)
                                weSellActiveOrderData.WesellOrders.Add(order);
                        }
                        else
                        {
                            if (weSellCompletedOrderData.WesellOrders != null)
                                weSellCompletedOrderData.WesellOrders.Add(order);
                        }
                    }
                }

                if (IxtaLialication.Current.AppSettings.IsTestDropEnabled)
                {
                    // The drop-off placeholder also uses WebOrderNumber -1, but it is typed
                    // WeSellOrder and has the "dropOrders" status.
                    MemberOrder MemberOrder = new MemberOrder
                    {
                        WebOrderNumber = -1,
                        TrackingStatus = "dropOrders",
                        OrderType = EnumOrderType.WeSellOrder,
                    };

                    // Index 4 exists only because GetMemberOrdersParams appends it under the same
                    // flag that guards this block.
                    dynamic memberOrders = await UserSession.PerformTask("GetMemberOrders", memberOrderParamsList[4], this);

                    if (memberOrders.DropOrders != null)
                    {
                        memberOrders.DropOrders.Add(MemberOrder);
                    }

                    FillAndNotifyOrderStatusAdapter(lanraNiaActiveOrderData, lanraNiaCompletedOrderData, weSellActiveOrderData, weSellCompletedOrderData, memberOrders);

                }
                else
                {
                    FillAndNotifyOrderStatusAdapter(lanraNiaActiveOrderData, lanraNiaCompletedOrderData, weSellActiveOrderData, weSellCompletedOrderData);
                }
            }
            catch (TimeoutException timeoutEx)
            {
                Common.TrackError(timeoutEx);
                message = Common.GetStringResource(this, Resource.String.message_internet_issue);

                // A timeout shows the internet-issue message, anchored to the main content layout.
                Snackbar.Make(main_content, message, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.btn_retry), v => { RetryGettingOrders(); }).Show();
            }
            catch (System.Net.WebException webEx)
            {
                Common.TrackError(webEx);

                // A web exception checks connectivity to decide which message to show. Here the
                // snackbar is anchored to the toolbar instead of the content layout.
                if (await Common.IsConnectedToInternet())
                {
                    message = Common.GetStringResource(this, Resource.String.Please_try_again_later);
                }
                else
                {
                    message = Common.GetStringResource(this, Resource.String.error_NoNetwork);
                }

                Snackbar.Make(toolbar, message, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.btn_retry), view => { RetryGettingOrders(); }).Show();
            }
            catch (ApplicationException appEx)
            {
                Common.TrackError(appEx);

                // The exception's own message is shown to the user unchanged.
                message = appEx.Message;

                Snackbar.Make(main_content, message, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.btn_retry), v => { RetryGettingOrders(); }).Show();
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);

                message = Common.GetStringResource(this, Resource.String.error_generalMessage);

                Snackbar.Make(main_content, message, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.btn_retry), v => { RetryGettingOrders(); }).Show();
            }

            try
            {
                RunOnUiThread(() =>
                {
                    // IsShowing and IsFinishing are checked because the activity may have been
                    // finished during the awaits, for example by the sign-in redirect in
                    // GetIntentData.
                    if (progressDialog != null && progressDialog.IsShowing && !IsFinishing)
                    {
                        progressDialog.Dismiss();
                    }
                });
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
            }
        }

        /// <summary>
        /// Each count is the page number times 10, and page 1 is written out as 10. For example,
        /// page 3 requests 30 orders. FirstRecord is always 0, so every request starts from the
        /// first record and grows by 10 per page, instead of asking only for the new page.
        /// </summary>
        private List<MemberOrderParams> GetMemberOrdersParams()
        {
            List<MemberOrderParams> memberOrderParamsList = new List<MemberOrderParams>();

            int df = 10;

            int activeLanraNiaOrdersCount = LanraNiaOrderTrackingFragment.lanraNiaActivePageNumber == 1 ?
                10 : LanraNiaOrderTrackingFragment.lanraNiaActivePageNumber * df;

            int completedLanraNiaOrdersCount = LanraNiaOrderTrackingFragment.lanraNiaCompletedPageNumber == 1 ?
                10 : LanraNiaOrderTrackingFragment.lanraNiaCompletedPageNumber * df;

            int dropActiveLanraNiaOrdersCount = LanraNiaOrderTrackingFragment.lanraNiaDropAndGoActivePageNumber == 1 ?
                10 : LanraNiaOrderTrackingFragment.lanraNiaDropAndGoActivePageNumber * df;

            int activeSellOrdersCount = WeSellOrderTrackingFragment.weSellActivePageNumber == 1 ?
                10 : WeSellOrderTrackingFragment.weSellActivePageNumber * df;

            int completedSellOrdersCount = WeSellOrderTrackingFragment.weSellCompletedPageNumber == 1 ?
                10 : WeSellOrderTrackingFragment.weSellCompletedPageNumber * df;

            // j selects the mode: 1 for LanraNia and 2 for WeSell. k selects the status: 1 for active
            // and 2 for completed. The resulting order is 0 LanraNia active, 1 LanraNia completed, 2
            // WeSell active, and 3 WeSell completed. GetMemberOrders indexes the list by this
            // order.
            for (int j = 1; j <= availOrderTypes; j++)
            {
                for (int k = 1; k <= availOrderStatuses; k++)
                {
                    var memberOrderParam = new MemberOrderParams
                    {
                        MemberId = userID,
                        FirstRecord = 0,
                        OrderCount = j == 1 ? (k == 1) ? activeLanraNiaOrdersCount : completedLanraNiaOrdersCount : (k == 1) ? activeSellOrdersCount : completedSellOrdersCount,
                        Mode = j,
                        TrackingStatus = k == 1 ? "active" : "completed",
                        SortBy = "",
                        SortOrder = ""
                    };

                    memberOrderParamsList.Add(memberOrderParam);
                }
            }

            // The drop-off request is added last, at index 4, with Mode 4 and a count taken from
            // the LanraNia drop-off page number.
            if (IxtaLialication.Current.AppSettings.IsTestDropEnabled)
            {
                var memberOrderParam = new MemberOrderParams
                {
                    MemberId = userID,
                    FirstRecord = 0,
                    OrderCount = dropActiveLanraNiaOrdersCount,
                    TrackingStatus = "dropOrders",
                    Mode = 4,
                    SortBy = "",
                    SortOrder = ""
                };

                memberOrderParamsList.Add(memberOrderParam);
            }

            return memberOrderParamsList;
        }

        private List<MemberOrder> GetDummyOrders()
        {
            // The loop order yields LanraNia active, LanraNia completed, None active and None
            // completed. The routing loop in GetMemberOrders relies on the OrderType and
            // TrackingStatus values, not on this order.
            List<MemberOrder> generalLanraNiaWeSellOrderList = new List<MemberOrder>();

            for (int j = 1; j <= availOrderTypes; j++)
            {
                for (int k = 1; k <= availOrderStatuses; k++)
                {
                    MemberOrder order = new MemberOrder
                    {
                        WebOrderNumber = -1,
                        TrackingStatus = k == 1 ? "active" : "completed",
                        OrderType = j == 1 ? EnumOrderType.LanraNiaOrder : EnumOrderType.None
                    };

                    if (k == 3)
                    {
                        order.TrackingStatus = "dropOrders";
                    }

                    generalLanraNiaWeSellOrderList.Add(order);
                }
            }

            return generalLanraNiaWeSellOrderList;
        }


        /// <summary>
        /// For each tab, this method picks that tab's fragment and wrapper list, wraps the active
        /// and completed orders in MemberOrderWrapper entries, and replaces the list's contents. It
        /// then calls the fragment's UpdateAdapterData and expands previousGroup on the UI thread.
        /// orderTrackingFragment is dynamic, so UpdateAdapterData and menuList are resolved at run
        /// time on either fragment type. dropOrderData must be non-null when IsTestDropEnabled is
        /// set.
        /// </summary>
        private void FillAndNotifyOrderStatusAdapter(MemberOrderData lanraNiaActiveOrderData, MemberOrderData lanraNiaCompletedOrderData, MemberOrderData weSellActiveOrderData, MemberOrderData weSellCompletedOrderData, MemberOrderData dropOrderData = null)
        {
            dynamic orderTrackingFragment = null;

            List<MemberOrder> activeOrdersList = new List<MemberOrder>();
            List<MemberOrder> completedOrdersList = new List<MemberOrder>();
            List<MemberOrder> dropOrdersList = new List<MemberOrder>();

            // A single dummy instance, with WebOrderNumber 0 unlike the -1 placeholders, is shared
            // by every list that arrives empty.
            MemberOrder dummyOrder = new MemberOrder
            {
                WebOrderNumber = 0,
                OrderStatus = "Dummy Order"
            };

            // Both tabs are filled each time, LanraNia first and then WeSell, even when the
            // LanraNia tab was not added to the pager.
            for (int i = 1; i <= availOrderTypes; i++)
            {
                if (i == 1)
                {
                    orderTrackingFragment = lanraNiaOrderTrackingFragment;
                    memberOrderWrapperList = lanraNiaMemberOrderWrapperList;
                    activeOrdersList = lanraNiaActiveOrderData.LanraniaOrders;
                    completedOrdersList = lanraNiaCompletedOrderData.LanraniaOrders;
                }
                else
                {
                    orderTrackingFragment = weSellOrderTrackingFragment;
                    memberOrderWrapperList = weSellMemberOrderWrapperList;
                    activeOrdersList = weSellActiveOrderData.WesellOrders;
                    completedOrdersList = weSellCompletedOrderData.WesellOrders;
                }

                // A null list is passed through unchanged and becomes a wrapper with null
                // MemberOrders.
                if (activeOrdersList != null && activeOrdersList.Count == 0)
                {
                    activeOrdersList.Add(dummyOrder);
                }

                if (completedOrdersList != null && completedOrdersList.Count == 0)
                {
                    completedOrdersList.Add(dummyOrder);
                }

                MemberOrderWrapper memberOrderWrapperOfActivityOrders =
                    new MemberOrderWrapper { TrackingStatus = "active", MemberOrders = activeOrdersList };

                MemberOrderWrapper memberOrderWrapperOfCompletedOrders =
                    new MemberOrderWrapper { TrackingStatus = "completed", MemberOrders = completedOrdersList };

                // The list is cleared and refilled, not replaced, so it stays the same object that
                // was handed to the fragment's constructor.
                memberOrderWrapperList.Clear();

                memberOrderWrapperList.Add(memberOrderWrapperOfActivityOrders);
                memberOrderWrapperList.Add(memberOrderWrapperOfCompletedOrders);

                // Drop-off orders appear only on the LanraNia tab (i == 1), as a third group.
                if (i == 1 && IxtaLialication.Current.AppSettings.IsTestDropEnabled)
                {
                    dropOrdersList = dropOrderData.DropOrders;

                    if (dropOrdersList != null && dropOrdersList.Count == 0)
                    {
                        dropOrdersList.Add(dummyOrder);
                    }

                    MemberOrderWrapper memberOrderWrapperOfdropOrders =
                        new MemberOrderWrapper { TrackingStatus = "dropOrders", MemberOrders = dropOrdersList };
                    memberOrderWrapperList.Add(memberOrderWrapperOfdropOrders);
                }

                // UpdateAdapterData is called directly on the current thread. Only the group
                // expansion is posted through RunOnUiThread.
                orderTrackingFragment.UpdateAdapterData();

                RunOnUiThread(() =>
                {
                    if (orderTrackingFragment != null && orderTrackingFragment.menuList != null)
                    {
                        orderTrackingFragment.menuList.ExpandGroup(previousGroup);
                    }
                });
            }
        }

        /// <summary>
        /// This is async void so it can be called from the snackbar action lambdas. It reruns the
        /// full load with the page numbers as they stand, without resetting them.
        /// </summary>
        private async void RetryGettingOrders()
        {
            await GetMemberOrders();
        }

        /// <summary>
        /// Returns true when connected. Otherwise it shows the no-network snackbar, whose retry
        /// button reruns the load, and returns false.
        /// </summary>
        private async Task<bool> CheckNetworkConnection()
        {
            if (await Common.IsConnectedToInternet())
            {
                return true;
            }
            else
            {
                Snackbar.Make(toolbar, Common.GetStringResource(this, Resource.String.error_NoNetwork), Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.btn_retry), action => { RetryGettingOrders(); }).Show();

                return false;
            }
        }
    }
}
