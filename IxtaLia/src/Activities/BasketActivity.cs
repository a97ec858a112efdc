/*
 * Hosts the basket screen: a ViewPager of basket fragments (LanraNia, save-for-later, WeSell)
 * whose tab count, order and styling depend on the AppSettings flags. OnCreate builds the
 * fragments and tabs. Each OnResume shows a blocking spinner and loads data: guests (userId 0)
 * read the local database per mode, while members fetch from the server through
 * UserSession.PerformTask, after pushing pending changes when Common.SyncBasket is set.
 * PerformOperationsPostGettingBasketData pushes results into the fragments, the tab titles and the
 * app basket count, and the spinner closes only once the three loading-complete flags are all
 * true. For guests, a BackgroundWorker compares local basket rows with short box details from the
 * server at an interval and refreshes a fragment when anything differs. The shared errorSubtitle
 * field carries error text from each loader into the fragments' error state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.ViewPager.Widget;
using IxtaLia.Activities.MyAccount;
using IxtaLia.Fragments;
using IxtaLia.Helpers;
using IxtaLia.Helpers.Listeners;
using IxtaLia.Helpers.Models;
using IxtaLia.Helpers.OAuth.OAuthMessages;
using IxtaLia.Listeners;
using RalriLin;
using RalriLin.Entities;
using RalriLin.EntitiesV1.Checkout.Basket;
using RalriLin.RepositoriesV1;
using GarvaNo;
using GarvaNo.Entities;
using Google.Android.Material.Tabs;
using Newtonsoft.Json;
using BasketData = IxtaLia.Helpers.Models.BasketData;
using BasketItem = IxtaLia.Helpers.Models.BasketItem;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using Console = System.Console;
using Dialog = Android.App.Dialog;
using String = System.String;

namespace IxtaLia.Activities
{
    /// <summary>
    /// SingleTop means launching the basket while it is already on top delivers the new extras to
    /// OnNewIntent instead of creating a second instance. The screen is locked to portrait, so the
    /// width-based tab weights in setUpBasketLayout are computed for portrait only.
    /// </summary>
    [Activity(Label = "", LaunchMode = LaunchMode.SingleTop, Theme = "@style/MyTheme.Basket", WindowSoftInputMode = SoftInput.AdjustPan,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class BasketActivity : BaseActivity
    {
        public ProgressDialog progressDialog;
        TabLayout tabLayoutNormal;
        TabLayout tabLayoutMx;
        /// <summary>
        /// Points at whichever of tabLayoutNormal or tabLayoutMx is visible; every tab index used
        /// in this class refers to this one.
        /// </summary>
        TabLayout tabLayout;
        public ViewPager viewPager;
        Toolbar toolbar;
        public WeSellFragment weSellFragment;
        public LanraniaFragment lanraNiaFragment;
        SaveForLaterFragment saveForLaterFragment;
        BasketData[] basketResponseArray;

        /// <summary>
        /// Zero means guest: data then comes from the local database instead of the server.
        /// </summary>
        int userId;
        /// <summary>
        /// Tab index to select on open, read from the "basketType" extra; -1 means leave the
        /// default tab selected.
        /// </summary>
        public int basketType;
        UserSession userSession;
        List<FavouriteBoxes> favouriteResponseArray;
        public int favouriteLocalSize;
        View mainTabSaveForLater;
        /// <summary>
        /// Static, so the latest favourite state outlives this instance; it picks the "enabled" or
        /// plain background for the save-for-later middle tab.
        /// </summary>
        public static bool isFavouriteAvailable;
        View mainTabWeSell;
        /// <summary>
        /// Static application context assigned in OnCreate; CheckForOnboarding reads it, so it must
        /// be set before that call.
        /// </summary>
        private static Context context;
        /// <summary>
        /// Cancelled in OnPause when it has been set.
        /// </summary>
        CancellationTokenSource source;
        /// <summary>
        /// Together with isSaveForLaterLoadingCompleted, these gate dismissal of the progress
        /// dialog: it closes only when all three are true, and all three are then reset.
        /// </summary>
        public bool isWellLoadingComplete = false, isLanraNiaLoadingComplete = false;
        int basketCount;
        /// <summary>
        /// Shared error text. Each loader writes to it, and the save-for-later loader clears it in
        /// its finally block.
        /// </summary>
        string errorSubtitle = "";
        /// <summary>
        /// Starts true so that a configuration without save-for-later never blocks the dialog.
        /// </summary>
        public bool isSaveForLaterLoadingCompleted = true;
        /// <summary>
        /// Last server basket per mode. On a server error, GetItemsFromServerBasket re-renders from
        /// these two fields, so a failed refresh keeps the previous data on screen.
        /// </summary>
        BasketData weSellGlobalBasketData;
        BasketData lanraNiaGlobalBasketData;
        public static int marginSpace = -2;
        /// <summary>
        /// Collects every local basket row that PopulateModel maps. Rows are appended on each local
        /// load and never cleared, so the guest sync compares against and looks modes up in this
        /// list.
        /// </summary>
        BasketData globalBasketData;
        public BackgroundWorker LocalBasketSyncbackgroundWorker;
        /// <summary>
        /// Box ids of both baskets (WeSell first, then LanraNia), built by SyncShortBoxDetails and
        /// read by the background sync.
        /// </summary>
        List<string> weSellBoxList;
        protected override int layoutResource => Resource.Layout.activity_basket;
        protected override string screenName
        {
            get { return "Basket Screen"; }
        }
        /// <summary>
        /// Order matters. FindControls assigns tabLayout before SetTabLayout reads its layout
        /// parameters. InitVariables creates the fragments before SetupActivity adds them to the
        /// pager. The onboarding check is skipped for three country codes, and any exception it
        /// throws is swallowed so it cannot stop the screen from opening.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            FindControls();
            SetTabLayout();
            InitVariables();
            SetupActivity();
            context = ApplicationContext;

            try
            {
                if (!(IxtaLialication.Current.CountryCode == "MX" || IxtaLialication.Current.CountryCode == "IC" || IxtaLialication.Current.CountryCode == "IN"))
                {
                    CheckForOnboarding(this);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows the save-for-later onboarding only until its preference flag is stored as true,
        /// and only when both e-commerce and save-for-later are enabled. It reads the static
        /// context, so OnCreate must assign that field first. NewTask is set because the activity
        /// is started from the application context rather than from this activity.
        /// </summary>
        protected static void CheckForOnboarding(Activity activity)
        {
                if (!PreferenceHelper.With(context).GetBoolean("isSaveforlaterBasketOnBoardingCompleted", false) &&
               IxtaLialication.Current.AppSettings.IsEcomEnabled &&
                IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled)
                {
                activity.InvalidateOptionsMenu();
                    var intent = new Intent(context, typeof(Activities.OnBoarding.BasketSaveforlaterOnboardingActivity));
                    intent.SetFlags(ActivityFlags.NewTask);
                    context.StartActivity(intent);
                }
        }

        /// <summary>
        /// A guest who signed in elsewhere is picked up here. While userId is still 0, the member
        /// stored as encrypted JSON in preferences supplies the id, so the load below takes the
        /// server path.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (userId == 0)
            {
                var userDataSerialized = preferenceHelper.GetDecryptedString("userDataSerialized", "");
                if (!string.IsNullOrEmpty(userDataSerialized))
                {
                    var userData = JsonConvert.DeserializeObject<RalriLin.Helpers.Models.Member>(userDataSerialized);
                    if (userData != null)
                        userId = userData.MemberId;
                }
            }

            // Tab titles are reset to text without counts first; the loaders append the counts
            // once the data arrives.
            ResetTabHeader();
            InitializenStartProgressDialog();
            // When a sync is pending the adapters are emptied first so stale rows are not shown
            // while the server copy loads. This branch returns early, so save-for-later is
            // reloaded inside GetLanraNiaWeSellBasket and the basket count reset below is skipped.
            if (Common.SyncBasket)
            {
                if (lanraNiaFragment != null && lanraNiaFragment.lanraNiaAdapter != null)
                    lanraNiaFragment.lanraNiaAdapter.ClearData();
                if (weSellFragment != null && weSellFragment.weSellAdapter != null)
                    weSellFragment.weSellAdapter.ClearData();
                GetLanraNiaWeSellBasket(EnumBasketType.Both);
                return;
            }
            else
            {
                // GetLanraNiaWeSellBasket is async void and returns at its first await, so the
                // favourites load below runs alongside the basket load rather than after it.
                GetLanraNiaWeSellBasket(EnumBasketType.Both);
                if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled)
                {
                    // Set after GetLanraNiaWeSellBasket returns. For guests that method sets this
                    // flag to true before its first await, so clearing it here makes the dialog
                    // wait for GetFavouriteData again.
                    isSaveForLaterLoadingCompleted = false;
                    // Adding Data to SFL Adapter Here.
                    if (saveForLaterFragment != null)
                        saveForLaterFragment.ClearAdapter();
                    GetFavouriteData();
                }
                else isSaveForLaterLoadingCompleted = true;
            }

            // Checked right after the loads start, so this reads the server data left by earlier
            // loads; a member with no server basket on record gets a count of 0.
            if (userId != 0 && weSellGlobalBasketData == null && lanraNiaGlobalBasketData == null)
                IxtaLialication.Current.basketCount = 0;
        }

        /// <summary>
        /// Tab layout assumed here: with LanraNia off and WeSell on there are two tabs,
        /// [save-for-later, WeSell]; otherwise the tabs are [LanraNia, save-for-later if enabled,
        /// WeSell]. The save-for-later tab in the three-tab layout gets no text and is styled
        /// through its background. This runs on the UI thread because loaders call it from async
        /// continuations.
        /// </summary>
        public void ResetTabHeader()
        {
            RunOnUiThread(() =>
            {
                if (tabLayout == null) SetTablayoutView();
                if (!IxtaLialication.Current.AppSettings.IsLanraniaEnabled && IxtaLialication.Current.AppSettings.IsWeSellEnabled)
                {
                    if (Common.FavouriteCount > 0)
                    {
                        tabLayout.GetTabAt(0).SetText(Common.GetStringResource(this, Resource.String.basket_tabHeaderSaveForLater) + " (" + Common.FavouriteCount + ")");
                    }
                    else
                        tabLayout.GetTabAt(0).SetText(Common.GetStringResource(this, Resource.String.basket_tabHeaderSaveForLater));

                    tabLayout.GetTabAt(1).SetText(Common.GetStringResource(this, Resource.String.basket_tabHeaderWeSell));
                }
                else
                {
                    tabLayout.GetTabAt(0).SetText(Common.GetStringResource(this, Resource.String.basket_tabHeaderLanraNia));

                    if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled)
                        tabLayout.GetTabAt(2).SetText(Common.GetStringResource(this, Resource.String.basket_tabHeaderWeSell));
                    else tabLayout.GetTabAt(1).SetText(Common.GetStringResource(this, Resource.String.basket_tabHeaderWeSell));
                }
            });
        }

        /// <summary>
        /// The loading flags are cleared so that a load interrupted by leaving the screen cannot
        /// satisfy the dismissal check on the next resume.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            if (source != null)
                source.Cancel();
            DismissProgressDialog();
            isWellLoadingComplete = false;
            isLanraNiaLoadingComplete = false;
        }

        void FindControls()
        {
            viewPager = FindViewById<ViewPager>(Resource.Id.viewpager);
            toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetTablayoutView();
        }

        /// <summary>
        /// The layout holds two TabLayouts. The one not used for the current LanraNia setting is
        /// hidden, and tabLayout is re-pointed at the other. Callers use this to recover when
        /// tabLayout is still null.
        /// </summary>
        public void SetTablayoutView()
        {
            tabLayoutMx = FindViewById<TabLayout>(Resource.Id.tabLayoutMX);
            tabLayoutNormal = FindViewById<TabLayout>(Resource.Id.tabLayoutNormal);

            if (IxtaLialication.Current.AppSettings.IsLanraniaEnabled)
            {
                tabLayoutMx.Visibility = ViewStates.Gone;
                tabLayout = tabLayoutNormal;
            }
            else
            {
                tabLayoutNormal.Visibility = ViewStates.Gone;
                tabLayout = tabLayoutMx;
            }
        }

        /// <summary>
        /// Only two requests are honoured, and both need save-for-later enabled: 1 selects the
        /// second tab, and 0 selects the first tab only when LanraNia is disabled. Any other value
        /// leaves the selection alone, although basketType is still updated.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            basketType = intent.GetIntExtra("basketType", -1);
            if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled && basketType == 1)
            {
                tabLayout.GetTabAt(1).Select();
            }
            else if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled && basketType == 0 && !IxtaLialication.Current.AppSettings.IsLanraniaEnabled)
            {
                tabLayout.GetTabAt(0).Select();
            }
        }

        /// <summary>
        /// Each fragment gets a back reference through objActvity so it can call the count and
        /// header methods here. A save-for-later fragment is also created when both save-for-later
        /// and LanraNia are off, because SetupViewPager then builds the [save-for-later, WeSell]
        /// pager and needs it. With LanraNia on and save-for-later off the field stays null, and
        /// OnResume does not call GetFavouriteData in that case.
        /// </summary>
        void InitVariables()
        {
            weSellFragment = new WeSellFragment();
            lanraNiaFragment = new LanraniaFragment();
            globalBasketData = new BasketData() { BasketItems = new List<BasketItem>() };

            lanraNiaFragment.objActvity = this;
            weSellFragment.objActvity = this;

            if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled)
            {
                saveForLaterFragment = new SaveForLaterFragment();
                saveForLaterFragment.objActvity = this;
            }

            if (!IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled && !IxtaLialication.Current.AppSettings.IsLanraniaEnabled)
            {
                saveForLaterFragment = new SaveForLaterFragment();
                saveForLaterFragment.objActvity = this;
            }

            progressDialog = new ProgressDialog(this);
            progressDialog.Indeterminate = true;
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.app_base_loader));
            progressDialog.SetCancelable(false);
            userSession = new UserSession(this, toolbar);
            favouriteResponseArray = new List<FavouriteBoxes>();
            // Cancellation is disabled, so a started sync runs to its end. DoWork executes
            // SyncLocalBasketDB on a pool thread.
            LocalBasketSyncbackgroundWorker = new BackgroundWorker();
            LocalBasketSyncbackgroundWorker.WorkerSupportsCancellation = false;
            LocalBasketSyncbackgroundWorker.DoWork += SyncLocalBasketDB;
            LocalBasketSyncbackgroundWorker.RunWorkerCompleted += RunWorkerCompleted;
        }

        /// <summary>
        /// The page-change listener depends on the layout. OffscreenPageLimit is the number of
        /// pages kept alive on each side of the current one; setting it to the page count minus one
        /// keeps every fragment created, so data can be pushed into any tab at any time.
        /// </summary>
        void SetupActivity()
        {
            userId = Intent.GetIntExtra("userId", 0);
            basketType = Intent.GetIntExtra("basketType", -1);
            if (viewPager != null)
            {
                SetupViewPager(viewPager);
                if (IxtaLialication.Current.AppSettings.IsEcomEnabled && !IxtaLialication.Current.AppSettings.IsLanraniaEnabled)
                {
                    viewPager.AddOnPageChangeListener(new ViewPagerOnChangeListnerMx(this, tabLayout, toolbar, this));
                    viewPager.OffscreenPageLimit = 2;
                }
                else if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled)
                {
                    viewPager.AddOnPageChangeListener(new ViewPagerOnChangeListener(this, tabLayout, toolbar, this));
                    viewPager.OffscreenPageLimit = 3;
                }
                else
                {
                    viewPager.AddOnPageChangeListener(new ViewPagerTwoTabOnChangeListener(this, tabLayout, toolbar, this));
                    viewPager.OffscreenPageLimit = 2;
                }
            }
            try
            {
                // Exceptions from tab setup are swallowed so the screen still opens without tabs.
                tabLayout.SetupWithViewPager(viewPager);
            }
            catch (Exception e)
            {

            }

            // Both layout setups finish with redirectBasket, so the requested tab is selected only
            // after SetupWithViewPager has created the tabs.
            if (IxtaLialication.Current.AppSettings.IsEcomEnabled && !IxtaLialication.Current.AppSettings.IsLanraniaEnabled)
            {
                setUpBasketLayoutForMx();
            }
            else
                setUpBasketLayout();

        }

        /// <summary>
        /// Because this handler is async void, DoWork returns at its first await; from then on the
        /// worker no longer reports IsBusy while the comparison continues on the continuation.
        /// </summary>
        async void SyncLocalBasketDB(object sender, DoWorkEventArgs e)
        {
            //Worker started
            try
            {
                bool isLanraNiaUpdateNeeded = false;
                bool isWeSellUpdateNeeded = false;

                // A snapshot of the local rows, reduced to the fields the server short-details
                // call returns, so each pair can be compared field for field.
                var localBasketShortItems = fetchShortBasketItems(this.globalBasketData.BasketItems);
                // Box ids are sent in one request when they fit under
                // shortBoxDetailsBoxIdsMaxLimit, and in batches otherwise.
                if (weSellBoxList.Count <= IxtaLialication.Current.AppSettings.shortBoxDetailsBoxIdsMaxLimit)
                {
                    var basketShortItems = await UserRepository.getBoxesShortDetails(weSellBoxList);
                    foreach (var shortItem in basketShortItems)
                    {
                        // Each pair is compared as serialized JSON. When the box has no local row,
                        // Find returns null and serializes as "null", which always differs from
                        // the server item, so that item is also treated as changed.
                        if (string.Compare(JsonConvert.SerializeObject(localBasketShortItems.Find(x => x.BoxId == shortItem.BoxId)), JsonConvert.SerializeObject(shortItem)) != 0)
                        {
                            // Writes the server copy into the local database and returns the mode
                            // of the local row, which decides which tab needs refreshing.
                            var CurrentLocalItemMode = await getDiffrenceMode(shortItem);

                            if (CurrentLocalItemMode == (int)Mode.LanraNia)
                                isLanraNiaUpdateNeeded = true;
                            else
                                isWeSellUpdateNeeded = true;
                        }
                    }
                }
                else
                {

                    // Batching example: with a limit of 50 and 120 ids, the loop requests ranges
                    // 0–49, 50–99 and then the remaining 20 ids (100–119). processedBoxList
                    // reaches 120 and the loop exits.
                    List<string> processedBoxList = new List<string>();
                    List<string> temp;
                    int i = 0;
                    while (true)
                    {
                        if (i + IxtaLialication.Current.AppSettings.shortBoxDetailsBoxIdsMaxLimit > weSellBoxList.Count)
                            temp = weSellBoxList.GetRange(i, weSellBoxList.Count - i); // from i to count, here
                        else
                            temp = weSellBoxList.GetRange(i, IxtaLialication.Current.AppSettings.shortBoxDetailsBoxIdsMaxLimit);
                        var basketShortItems = await UserRepository.getBoxesShortDetails(temp);

                        foreach (var shortItem in basketShortItems)
                        {
                            if (string.Compare(JsonConvert.SerializeObject(localBasketShortItems.Find(x => x.BoxId == shortItem.BoxId)),
                                JsonConvert.SerializeObject(shortItem)) != 0)
                            {
                                var CurrentLocalItemMode = await getDiffrenceMode(shortItem);
                                if (CurrentLocalItemMode == (int)Mode.LanraNia)
                                    isLanraNiaUpdateNeeded = true;
                                else
                                    isWeSellUpdateNeeded = true;
                            }
                        }
                        processedBoxList.AddRange(temp);

                        i = i + temp.Count;
                        // The loop ends when the processed count equals the full list length; the
                        // last batch takes exactly the remaining ids, so the counts meet.
                        if (processedBoxList.Count == this.weSellBoxList.Count)
                        {
                            temp = null;
                            processedBoxList = null;
                            break;
                        }
                    }
                }


                // Each mode is refreshed at most once per run, however many of its boxes changed.
                // These calls are not awaited; each rereads the local basket for its mode and
                // rebuilds the fragment on the UI thread.
                if (isLanraNiaUpdateNeeded) updateFragmentDataAsync(Mode.LanraNia);
                if (isWeSellUpdateNeeded) updateFragmentDataAsync(Mode.WeSell);


                //Worker finished
                JalteNorMetaData data = new JalteNorMetaData();
                // The timestamp saved here is what GetLanraNiaWeSellBasket compares with
                // basketSyncInterval to decide whether the next guest load triggers another sync.
                data.Key = "LocalBasketLastSynced";
                // Written with the current culture and read back with Convert.ToDateTime, which
                // also uses the current culture.
                data.Value = DateTime.Now.ToString();
                App.Database.SaveJalteNorMetaData(data);
                localBasketShortItems = null;

            }
            catch (Exception ex)
            {
                // Errors are only logged. Because the timestamp above is then not saved, the next
                // guest load retries the sync.
                Console.WriteLine("EXCEPTION::>>{0}", ex.Message);
            }
        }

        /// <summary>
        /// Runs synchronously despite the Task signature. It saves the server item locally, then
        /// looks up the mode in globalBasketData. If that list holds no row for the box, Find
        /// returns null and the property access throws, and the caller's catch ends the whole sync
        /// run.
        /// </summary>
        public async Task<int> getDiffrenceMode(BasketShortItem shortItem)
        {
            App.Database.UpdateLocalBasketItems(shortItem);
            return this.globalBasketData.BasketItems.Find(x => x.BoxId == shortItem.BoxId).mode;
        }

        /// <summary>
        /// GetItemsFromLocalBasket maps the rows through PopulateModel, which appends them to
        /// globalBasketData again. The fragment is given userId 0, because this path serves guests
        /// only.
        /// </summary>
        public async Task updateFragmentDataAsync(Mode getMode)
        {
            var basketData = await GetItemsFromLocalBasket(getMode);
            this.RunOnUiThread(() =>
            {
                if (getMode == Mode.LanraNia)
                    lanraNiaFragment.UpdateFragmentData(basketData, 0);
                else
                    weSellFragment.UpdateFragmentData(basketData, 0);
            });
        }

        /// <summary>
        /// Only these fields take part in the change check, so a difference in any other field
        /// (images, quantity) does not trigger a refresh.
        /// </summary>
        public List<BasketShortItem> fetchShortBasketItems(List<BasketItem> basketItems)
        {
            List<BasketShortItem> items = new List<BasketShortItem>();

            foreach (var item in basketItems)
            {
                BasketShortItem shortItem = new BasketShortItem()
                {
                    BoxId = item.BoxId,
                    BoxName = item.BoxName,
                    CategoryName = item.CategoryName,
                    SuperCatName = item.SuperCatName,
                    SellPrice = item.SellPrice,
                    CashPrice = item.CashPrice,
                    ExchangePrice = item.ExchangePrice,
                    CategoryFriendlyName = item.CategoryFriendlyName,
                    EcomQuantityOnHand = item.EcomQuantityOnHand,
                    CollectionQuantity = item.CollectionQuantity,
                    BoxSaleAllowed = item.BoxSaleAllowed,
                    BoxBuyAllowed = item.BoxBuyAllowed,
                    BoxWebBuyAllowed = item.BoxWebBuyAllowed,
                    BoxWebSaleAllowed = item.BoxWebSaleAllowed,
                };
                items.Add(shortItem);
            }
            return items;
        }

        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Tab views are the children of the TabLayout's first child, the tab strip. In the
        /// three-tab layout, the middle tab's weight comes from the smallest screen width: at least
        /// 600dp gives 0.18, at least 400dp gives 0.25, anything smaller gives 0.30; a 411dp phone
        /// therefore gets 0.25. The outer tabs get -50px inner margins so they tuck under the
        /// middle tab, which is raised by elevation.
        /// </summary>
        public void setUpBasketLayout()
        {
            View firstChild = ((ViewGroup)tabLayout.GetChildAt(0)).GetChildAt(0);

            if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled)
            {
                mainTabSaveForLater = ((ViewGroup)tabLayout.GetChildAt(0)).GetChildAt(1);
                mainTabWeSell = ((ViewGroup)tabLayout.GetChildAt(0)).GetChildAt(2);
                View midChild = ((LinearLayout)tabLayout.GetChildAt(0)).GetChildAt(1);

                LinearLayout.LayoutParams layoutParams = (LinearLayout.LayoutParams)midChild.LayoutParameters;
                Configuration config = Resources.Configuration;
                //* The smallest screen size expressed in dips that the current screen is associated with. This represent the smallest screen dimension (either width or height) available in the current orientation. 
                if (config.SmallestScreenWidthDp >= 600)
                {
                    layoutParams.Weight = 0.18f;
                }
                else if (config.SmallestScreenWidthDp >= 400)
                {
                    layoutParams.Weight = 0.25f;
                }
                else
                {
                    layoutParams.Weight = 0.30f;
                }
                midChild.LayoutParameters = layoutParams;


                for (int i = 0; i < tabLayout.TabCount; i++)
                {
                    View tabView = ((ViewGroup)tabLayout.GetChildAt(0)).GetChildAt(i);
                    var p = (ViewGroup.MarginLayoutParams)tabView.LayoutParameters;

                    if (i == 0)
                    {
                        p.SetMargins(0, Resources.GetDimensionPixelSize(Resource.Dimension.tabHeight), -50, Resources.GetDimensionPixelSize(Resource.Dimension.tabHeight));

                    }
                    else if (i == 1)
                    {
                        tabView.Elevation = Resource.Dimension.tabHeight;
                    }
                    else if (i == 2)
                    {
                        p.SetMargins(-50, Resources.GetDimensionPixelSize(Resource.Dimension.tabHeight), 0, Resources.GetDimensionPixelSize(Resource.Dimension.tabHeight));
                    }
                    tabView.RequestLayout();
                }

                mainTabSaveForLater.SetBackgroundResource(Resource.Drawable.basket_tab1_save_for_later_selector_middle);
            }
            else
            {
                mainTabWeSell = ((ViewGroup)tabLayout.GetChildAt(0)).GetChildAt(1);
            }
            tabLayout.SetTabTextColors(Color.ParseColor("#689F38"), Color.ParseColor("#ffffff"));
            firstChild.SetBackgroundResource(Resource.Drawable.basket_tab1_lanrania_selector);
            mainTabWeSell.SetBackgroundResource(Resource.Drawable.basket_tab1_we_sell_selector);
            redirectBasket();
        }

        /// <summary>
        /// Two-tab layout: child 0 is save-for-later and child 1 is WeSell. The WeSell tab's -3px
        /// left margin overlaps the first tab slightly, and the first tab's elevation keeps it
        /// drawn on top. Status bar colour is set only on API 21 and up, where
        /// Window.SetStatusBarColor exists.
        /// </summary>
        public void setUpBasketLayoutForMx()
        {
            mainTabSaveForLater = ((ViewGroup)tabLayout.GetChildAt(0)).GetChildAt(0);
            mainTabWeSell = ((ViewGroup)tabLayout.GetChildAt(0)).GetChildAt(1);

            mainTabSaveForLater.SetBackgroundResource(Resource.Drawable.app_common_tab_selector_buy);
            mainTabSaveForLater.Elevation = 10f;
            tabLayout.SetTabTextColors(Color.ParseColor("#575757"), Color.ParseColor("#ffffff"));
            mainTabWeSell.SetBackgroundResource(Resource.Drawable.app_common_tab_selector_sell);

            ((ViewGroup.MarginLayoutParams)mainTabWeSell.LayoutParameters).SetMargins(-3, 0, 0, 0);
            mainTabWeSell.RequestLayout();
            redirectBasket();

            // Changing status bar color for Mexico
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                Android.Views.Window window = this.Window;
                window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                window.SetStatusBarColor(Color.ParseColor("#700E0C"));

            }
            if (toolbar != null)
                toolbar.SetBackgroundColor(Color.ParseColor("#9A1111"));
        }

        /// <summary>
        /// Both branches give the tab bar a height of 30dp with 10dp top and bottom margins,
        /// converted to pixels with the display density; at density 2.0 that is a 60px height and
        /// 20px margins. Other configurations keep the layout's own values.
        /// </summary>
        void SetTabLayout()
        {
            if (!IxtaLialication.Current.AppSettings.IsLanraniaEnabled && IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled && IxtaLialication.Current.AppSettings.IsWeSellEnabled)
            {
                LinearLayout.LayoutParams layoutParams = (LinearLayout.LayoutParams)tabLayout.LayoutParameters;
                layoutParams.Height = (int)TypedValue.ApplyDimension(
                        ComplexUnitType.Dip, 30, Resources.DisplayMetrics);
                layoutParams.TopMargin = (int)TypedValue.ApplyDimension(
                        ComplexUnitType.Dip, 10, Resources.DisplayMetrics);
                layoutParams.BottomMargin = (int)TypedValue.ApplyDimension(
                        ComplexUnitType.Dip, 10, Resources.DisplayMetrics);
                tabLayout.LayoutParameters = layoutParams;
                return;
            }
            else if (!IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled)
            {
                LinearLayout.LayoutParams layoutParams = (LinearLayout.LayoutParams)tabLayout.LayoutParameters;
                layoutParams.Height = (int)TypedValue.ApplyDimension(
                        ComplexUnitType.Dip, 30, Resources.DisplayMetrics);
                layoutParams.TopMargin = (int)TypedValue.ApplyDimension(
                        ComplexUnitType.Dip, 10, Resources.DisplayMetrics);
                layoutParams.BottomMargin = (int)TypedValue.ApplyDimension(
                        ComplexUnitType.Dip, 10, Resources.DisplayMetrics);
                tabLayout.LayoutParameters = layoutParams;
            }
        }
        /// <summary>
        /// Page order here defines every tab index used in the class: [save-for-later, WeSell], or
        /// [LanraNia, save-for-later if enabled, WeSell]. The save-for-later page in the three-page
        /// case gets an empty title because its tab is styled by background only.
        /// </summary>
        void SetupViewPager(ViewPager viewPgr)
        {
            if (!IxtaLialication.Current.AppSettings.IsLanraniaEnabled && IxtaLialication.Current.AppSettings.IsWeSellEnabled)
            {
                var fragmentStateAdapter = new Adapter(SupportFragmentManager);
                saveForLaterFragment.Arguments = weSellFragment.Arguments = bundle;

                fragmentStateAdapter.AddFragment(saveForLaterFragment, Resources.GetString(Resource.String.basket_tabHeaderSaveForLater));
                fragmentStateAdapter.AddFragment(weSellFragment, Resources.GetString(Resource.String.basket_tabHeaderWeSell));
                viewPgr.Adapter = fragmentStateAdapter;
            }
            else
            {
                var fragmentStateAdapter = new Adapter(SupportFragmentManager);
                lanraNiaFragment.Arguments = bundle;
                weSellFragment.Arguments = bundle;

                fragmentStateAdapter.AddFragment(lanraNiaFragment, Resources.GetString(Resource.String.basket_tabHeaderLanraNia));
                if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled)
                {
                    saveForLaterFragment.Arguments = bundle;
                    fragmentStateAdapter.AddFragment(saveForLaterFragment, "");
                }
                fragmentStateAdapter.AddFragment(weSellFragment, Resources.GetString(Resource.String.basket_tabHeaderWeSell));

                viewPgr.Adapter = fragmentStateAdapter;
            }
        }

        /// <summary>
        /// Pushes the pending basket and stores the returned count. Errors are tracked and not
        /// rethrown, so the server fetch that follows still runs.
        /// </summary>
        async Task SyncBasketData()
        {
            try
            {
                Common.SetBasketCount(this, await userSession.SyncBasketData());
            }
            catch (Exception e)
            {
                Common.TrackError(e);
            }
        }

        async Task SyncSaveForLaterData()
        {
            try
            {
                await userSession.SyncFavouriteData();
            }
            catch (Exception e)
            {
                Common.TrackError(e);
            }
        }

        /// <summary>
        /// There are three paths. Guests read the local database for the requested modes and may
        /// trigger a background sync. Members with a pending sync push basket and favourites first,
        /// then fetch. Other members only fetch from the server.
        /// </summary>
        public async void GetLanraNiaWeSellBasket(EnumBasketType getBasketType)
        {
            errorSubtitle = "";
            BasketData weSellBasketData = null;
            BasketData lanraNiaBasketData = null;

            if (userId == 0)
            {
                if (getBasketType == EnumBasketType.Lanrania)
                {
                    lanraNiaBasketData = await GetItemsFromLocalBasket(Mode.LanraNia);
                }
                else if (getBasketType == EnumBasketType.WeSell)
                {
                    weSellBasketData = await GetItemsFromLocalBasket(Mode.WeSell);
                }
                else
                {
                    // No Login Any Mode
                    ResetTabHeader();
                    isSaveForLaterLoadingCompleted = true;
                    lanraNiaBasketData = await GetItemsFromLocalBasket(Mode.LanraNia);
                    weSellBasketData = await GetItemsFromLocalBasket(Mode.WeSell);
                }

                await PerformOperationsPostGettingBasketData(weSellBasketData, lanraNiaBasketData);
                // A sync runs when no timestamp is stored, or when the last one is older than
                // basketSyncInterval minutes. For example, with an interval of 30, a sync stamped
                // 45 minutes ago triggers another run, while one stamped 10 minutes ago does not.
                var meta = GarvaNo.App.Database.GetJalteNorMetaData("LocalBasketLastSynced");
                if (meta == null)
                {
                    SyncShortBoxDetails(lanraNiaBasketData, weSellBasketData);
                }
                else if ((DateTime.Now - Convert.ToDateTime(meta.Value)).TotalMinutes > IxtaLialication.Current.AppSettings.basketSyncInterval)
                {
                    SyncShortBoxDetails(lanraNiaBasketData, weSellBasketData);
                }

                if (weSellBasketData == null && lanraNiaBasketData == null)
                    IxtaLialication.Current.basketCount = 0;
            }
            else if (Common.SyncBasket)
            {
                ResetTabHeader();
                // Cleared before any await, so a resume that happens during the sync does not
                // start a second one.
                Common.SyncBasket = false;
                if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled)
                    saveForLaterFragment.ClearAdapter();
                else
                    isSaveForLaterLoadingCompleted = true;

                // Order matters: local changes are pushed before the server basket and favourites
                // are read back, so the fetch returns the merged state.
                await SyncBasketData();
                if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled)
                    await SyncSaveForLaterData();
                await GetItemsFromServerBasket();

                if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled)
                    await GetFavouriteData();
            }
            else
            {
                await GetItemsFromServerBasket();
            }

            // Rebuilds the options menu, which can reflect the basket counts just set.
            InvalidateOptionsMenu();
        }

        /// <summary>
        /// Creates a new non-cancelable spinner on each call and shows it. It closes when the three
        /// loading flags are complete, on OnPause, or when CheckNetworkConnection finds no
        /// connection.
        /// </summary>
        public void InitializenStartProgressDialog()
        {
            try
            {
                RunOnUiThread(() =>
                {
                    progressDialog = new ProgressDialog(this);
                    progressDialog.Indeterminate = true;
                    progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
                    progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.app_base_loader));
                    progressDialog.SetCancelable(false);
                    if (progressDialog != null && !progressDialog.IsShowing)
                        progressDialog.Show();
                });
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Merges both baskets' box ids into weSellBoxList and starts the background sync only when
        /// there is at least one id and no run is in progress. A request that arrives while the
        /// worker is busy is dropped rather than queued.
        /// </summary>
        public void SyncShortBoxDetails(BasketData lanraNiaBasketData, BasketData weSellBasketData)
        {
            List<string> lanraNiaBoxList = new List<string>();
            weSellBoxList = new List<string>();
            if (lanraNiaBasketData != null && lanraNiaBasketData.BasketItems != null && lanraNiaBasketData.BasketItems.Count > 0)
                lanraNiaBoxList = lanraNiaBasketData.BasketItems.Select(c => c.BoxId).ToList();

            if (weSellBasketData != null && weSellBasketData.BasketItems != null && weSellBasketData.BasketItems.Count > 0)
                weSellBoxList = weSellBasketData.BasketItems.Select(c => c.BoxId).ToList();

            weSellBoxList.AddRange(lanraNiaBoxList);

            if (weSellBoxList.Count > 0 && !(LocalBasketSyncbackgroundWorker.IsBusy))
            {
                LocalBasketSyncbackgroundWorker.RunWorkerAsync();
            }
        }

        public void DismissProgressDialog()
        {
            RunOnUiThread(() =>
            {
                try
                {
                    if (progressDialog != null && progressDialog.IsShowing)
                        progressDialog.Dismiss();
                }
                catch (Exception e)
                {
                }
            });
        }

        /// <summary>
        /// Guests read favourites from the local database; members fetch them from the server. Both
        /// fill favouriteResponseArray, which is what the method returns on success. After an
        /// exception, it returns the empty list created above.
        /// </summary>
        public async Task<List<FavouriteBoxes>> GetFavouriteData()
        {
            FavouriteBoxesData favouritesData = new FavouriteBoxesData();
            favouritesData.FavItems = new List<FavouriteBoxes>();
            try
            {
                if (userId == 0)
                {
                    await loadDBFavouriteAsync();
                    return favouriteResponseArray;
                }
                else
                {
                    await LoadFavouriteServerDataAsync();
                    return favouriteResponseArray;
                }
            }
            catch (TimeoutException e)
            {
                Common.TrackError(e);
                errorSubtitle = Common.GetStringResource(this, Resource.String.app_error_subtitle_timeout_error);
                await Task.Delay(500);
            }
            catch (WebException e)
            {
                // When the device is offline, CheckNetworkConnection has already put the
                // no-network text into errorSubtitle, so the finally block still shows an error.
                if (await CheckNetworkConnection())
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.app_error_subtitle_network_availble);
                    await Task.Delay(500);
                }
            }
            catch (ApplicationException e)
            {
                Common.TrackError(e);
                errorSubtitle = e.Message;
                await Task.Delay(500);

            }
            catch (Exception e)
            {
                Common.TrackError(e);
                errorSubtitle = Common.GetStringResource(this, Resource.String.app_error_subtitle_generic_error);
                await Task.Delay(500);
            }
            finally
            {
                // Runs on every outcome. It marks save-for-later as loaded, shows any error in
                // that fragment with a timeout-specific title when the text matches, and clears
                // the shared errorSubtitle. It then closes the dialog if both basket loads have
                // also finished.
                isSaveForLaterLoadingCompleted = true;
                if (!string.IsNullOrEmpty(errorSubtitle))
                {
                    saveForLaterFragment.isInErrorState = true;
                    saveForLaterFragment.errorSubtitle = errorSubtitle;
                    if (errorSubtitle.Equals(Common.GetStringResource(this, Resource.String.app_error_subtitle_timeout_error)))
                        saveForLaterFragment.ShowError(Common.GetStringResource(this, Resource.String.app_base_retrieveData_error_title), errorSubtitle);
                    else
                        saveForLaterFragment.ShowError(Common.GetStringResource(this, Resource.String.basket_activity_error_title), errorSubtitle);
                }
                else
                {
                    saveForLaterFragment.isInErrorState = false;
                }
                errorSubtitle = "";

                if (isLanraNiaLoadingComplete && isWellLoadingComplete && isSaveForLaterLoadingCompleted == true)
                {
                    DismissProgressDialog();
                    isWellLoadingComplete = false;
                    isLanraNiaLoadingComplete = false;
                    isSaveForLaterLoadingCompleted = false;
                }
            }
            return favouritesData.FavItems;
        }

        /// <summary>
        /// Requests favourites starting at record 1, up to Common.FavouriteLimit boxes. A null
        /// response empties the list and the fragment. Otherwise, the counts take the server's
        /// totalRecords, which can be larger than the number of rows returned, and the rows are
        /// also saved to the local database.
        /// </summary>
        async Task LoadFavouriteServerDataAsync()
        {
            try
            {
                var oAuthMessageParms = new FavouriteBoxesParams()
                {
                    UserId = userId,
                    FirstRecord = 1,
                    BoxCount = Common.FavouriteLimit
                };

                var favouritesData = await UserSession.PerformTask("GetFavouriteBoxes", oAuthMessageParms, this);

                if (favouritesData == null)
                {
                    try
                    {
                        favouriteResponseArray.Clear();
                        saveForLaterFragment.UpdateFragmentData(favouriteResponseArray);
                        isFavouriteAvailable = favouriteResponseArray.Count > 0;
                        return;
                    }
                    catch (Exception e)
                    {
                        return;
                    }

                }
                else
                {
                    Common.FavouriteCount = favouritesData.totalRecords;
                    favouriteLocalSize = favouritesData.totalRecords;
                    try
                    {
                        favouriteResponseArray.Clear();
                    }
                    catch (Exception e)
                    {
                    }
                    var favouriteRecord = favouritesData.FavouriteBoxesData;
                    List<RalriLin.EntitiesV1.Members.FavouriteBoxes> favouriteBoxList = favouriteRecord;

                    if (favouriteRecord.Count > 0)
                    {
                        GarvaNo.App.Database.AddBulkSaveForLater(favouriteBoxList);
                    }

                    foreach (var item in favouriteRecord)
                    {
                        decimal parsedNum = 0;
                        int parsedResult = 0;
                        decimal exchnagePN = 0;
                        decimal sellPN = 0;
                        // Prices are parsed with the invariant culture, so "12.50" becomes 12.50
                        // on any device locale. A value that does not parse leaves 0.
                        decimal.TryParse(item.CashPrice, NumberStyles.Any, CultureInfo.InvariantCulture, out parsedNum);
                        decimal.TryParse(item.ExchangePrice, NumberStyles.Any, CultureInfo.InvariantCulture, out exchnagePN);
                        decimal.TryParse(item.SellPrice, NumberStyles.Any, CultureInfo.InvariantCulture, out sellPN);
                        int.TryParse(item.OutOfEcomStock, out parsedResult);

                        var sfObj = new FavouriteBoxes()
                        {
                            BoxId = item.BoxId,
                            BoxTitle = item.BoxName,
                            CategoryName = item.CategoryName,
                            CategoryFriendlyName = item.CategoryFriendlyName,
                            SuperCatName = item.SuperCatName,
                            SuperCatFriendlyName = item.SuperCatFriendlyName,
                            CashPrice = parsedNum,
                            ExchangePrice = exchnagePN,
                            SellPrice = sellPN,
                            OutOfStock = parsedResult,
                            IsMasterBox = item.IsMasterBox,
                            EcomQuantityOnHand = item.EcomQuantityOnHand,
                            ImageUrl = item.ImageUrl,
                            BoxBuyAllowed = item.BoxBuyAllowed,
                            BoxSaleAllowed = item.BoxSaleAllowed,
                            BoxWebBuyAllowed = item.BoxWebBuyAllowed,
                            BoxWebSaleAllowed = item.BoxWebSaleAllowed,
                            CollectionQuantity = item.CollectionQuantity,
                            DeliveryMethodId = item.DeliveryMethodId,
                            IsImageTypeInternal = item.IsImageTypeInternal,
                            ImageNames = item.ImageNames
                        };
                        favouriteResponseArray.Add(sfObj);
                    }

                    isFavouriteAvailable = favouriteResponseArray.Count() > 0;

                    // The middle tab's background depends on which neighbour is selected: page 0
                    // uses the save-for-later variant and page 2 the LanraNia variant, each with
                    // an "enabled" form when favourites exist. This applies only with LanraNia
                    // enabled.
                    if (viewPager.CurrentItem == 0)
                    {
                        int favImg = isFavouriteAvailable ? Resource.Drawable.basket_tab1_save_for_later_enabled_selector_middle : Resource.Drawable.basket_tab1_save_for_later_selector_middle;
                        if (IxtaLialication.Current.AppSettings.IsLanraniaEnabled)
                            mainTabSaveForLater.SetBackgroundResource(favImg);
                    }
                    else if (viewPager.CurrentItem == 2)
                    {
                        int favImg = isFavouriteAvailable ? Resource.Drawable.basket_tab1_lanrania_enabled_selector_middle : Resource.Drawable.basket_tab1_lanrania_selector_middle;
                        if (IxtaLialication.Current.AppSettings.IsLanraniaEnabled)
                            mainTabSaveForLater.SetBackgroundResource(favImg);
                    }

                    if (!IxtaLialication.Current.AppSettings.IsLanraniaEnabled && IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled && IxtaLialication.Current.AppSettings.IsWeSellEnabled)
                    {
                        tabLayout.GetTabAt(0).SetText(Common.GetStringResource(this, Resource.String.basket_tabHeaderSaveForLater) + " (" + Common.FavouriteCount + ")");
                    }

                    saveForLaterFragment.UpdateFragmentData(favouriteResponseArray);
                }
            }
            catch (TimeoutException e)
            {
                Common.TrackError(e);
                errorSubtitle = Common.GetStringResource(this, Resource.String.app_error_subtitle_timeout_error);
                await Task.Delay(500);
            }
            catch (WebException e)
            {
                await Task.Delay(1000);
                if ((await CheckNetworkConnection()))
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.app_error_subtitle_network_availble);
                }
                throw new WebException(errorSubtitle);
            }
            catch (Exception e)
            {
                Common.TrackError(e);
            }

        }

        /// <summary>
        /// Contains no await, so it runs synchronously. The count fields come from the number of
        /// local rows. The middle tab background is updated only when all three tab features are
        /// enabled.
        /// </summary>
        public async Task loadDBFavouriteAsync()
        {
            FavouriteBoxesData favouritesData = new FavouriteBoxesData();
            favouritesData.FavItems = new List<FavouriteBoxes>();

            favouriteResponseArray.Clear();

            var favouriteRecord = GarvaNo.App.Database.GetMemberFavouritesObject();

            favouriteLocalSize = favouriteRecord.Count;
            Common.FavouriteCount = favouriteRecord.Count;
            if (IxtaLialication.Current.AppSettings.IsLanraniaEnabled && IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled && IxtaLialication.Current.AppSettings.IsWeSellEnabled)
            {
                isFavouriteAvailable = favouriteRecord.Count > 0;
                if (viewPager.CurrentItem == 0)
                {
                    int favImg = isFavouriteAvailable ? Resource.Drawable.basket_tab1_save_for_later_enabled_selector_middle : Resource.Drawable.basket_tab1_save_for_later_selector_middle;
                    mainTabSaveForLater.SetBackgroundResource(favImg);
                }
                else if (viewPager.CurrentItem == 2)
                {
                    int favImg = isFavouriteAvailable ? Resource.Drawable.basket_tab1_lanrania_enabled_selector_middle : Resource.Drawable.basket_tab1_lanrania_selector_middle;
                    mainTabSaveForLater.SetBackgroundResource(favImg);
                }
            }
            if (userId == 0)
            {
                // Sorting ascending and then reversing puts the newest favourite first; rows added
                // at times 1, 3 and 2 end up in the order 3, 2, 1.
                favouriteRecord = favouriteRecord.OrderBy(d => d.DateTimeAddedTime).ToList();
                favouriteRecord.Reverse();
            }

            for (int i = 0; i < favouriteRecord.Count; i++)
            {
                decimal parsedNum;
                int parsedResult;
                decimal exchnagePN;
                decimal sellPN;
                // Unlike the server path, these parses use the device's current culture.
                decimal.TryParse(favouriteRecord[i].CashPrice, out parsedNum);
                decimal.TryParse(favouriteRecord[i].ExchangePrice, out exchnagePN);
                decimal.TryParse(favouriteRecord[i].SellPrice, out sellPN);
                int.TryParse(favouriteRecord[i].OutOfEcomStock, out parsedResult);

                var sfObj = new FavouriteBoxes()
                {
                    BoxId = favouriteRecord[i].BoxId,
                    BoxTitle = favouriteRecord[i].BoxName,
                    CategoryName = favouriteRecord[i].CategoryName,
                    CategoryFriendlyName = favouriteRecord[i].CategoryFriendlyName,
                    SuperCatName = favouriteRecord[i].SuperCatName,
                    SuperCatFriendlyName = favouriteRecord[i].SuperCatFriendlyName,
                    CashPrice = parsedNum,
                    ExchangePrice = exchnagePN,
                    SellPrice = sellPN,
                    OutOfStock = parsedResult,
                    IsMasterBox = favouriteRecord[i].IsMasterBox,
                    EcomQuantityOnHand = Convert.ToInt32(favouriteRecord[i].EcomQuantityOnHand),
                    ImageUrl = favouriteRecord[i].ImageUrl,
                    BoxBuyAllowed = favouriteRecord[i].BoxBuyAllowed,
                    BoxSaleAllowed = favouriteRecord[i].BoxSaleAllowed,
                    BoxWebBuyAllowed = favouriteRecord[i].BoxWebBuyAllowed,
                    BoxWebSaleAllowed = favouriteRecord[i].BoxWebSaleAllowed,
                    CollectionQuantity = favouriteRecord[i].CollectionQuantity,
                    DeliveryMethodId = favouriteRecord[i].DeliveryMethodId,
                    IsImageTypeInternal = favouriteRecord[i].IsImageTypeInternal,
                    ImageNames = favouriteRecord[i].ImageNames,
                    mediumImageNames = favouriteRecord[i].mediumImageNames,
                };
                favouritesData.FavItems.Add(sfObj);
            }

            // The field is replaced by the newly built list, so a list returned earlier by
            // GetFavouriteData is not affected.
            favouriteResponseArray = favouritesData.FavItems;

            saveForLaterFragment.UpdateFragmentData(favouriteResponseArray);
            if (!IxtaLialication.Current.AppSettings.IsLanraniaEnabled && IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled && IxtaLialication.Current.AppSettings.IsWeSellEnabled)
            {
                tabLayout.GetTabAt(0).SetText(Common.GetStringResource(this, Resource.String.basket_tabHeaderSaveForLater) + " (" + favouritesData.FavItems.Count + ")");
            }
            isSaveForLaterLoadingCompleted = true;
        }

        /// <summary>
        /// Stores the tab index and passes the current page to setLoadedBasket.
        /// </summary>
        public void updateBasketType(int setBasketType)
        {
            basketType = setBasketType;
            setLoadedBasket(viewPager.CurrentItem);
        }

        /// <summary>
        /// basketType is used directly as a tab index. GetTabAt returns null for an index outside
        /// the tabs, and the resulting exception is tracked instead of being thrown.
        /// </summary>
        public void redirectBasket()
        {
            try
            {
                if (tabLayout == null) SetTablayoutView();
                if (basketType != -1)
                {
                    tabLayout.GetTabAt(basketType).Select();
                }
            }
            catch (Exception e)
            {
                Common.TrackError(e);
            }
        }

        /// <summary>
        /// Called when a basket tab's contents change. It redraws the middle tab for the current
        /// page: page 0 with LanraNia, page 2 with WeSell. Other combinations only refresh the
        /// menu.
        /// </summary>
        public void refreshSaveForLaterBackground(EnumBasketType getBasket)
        {
            if (getBasket == EnumBasketType.Lanrania && viewPager.CurrentItem == 0)
            {
                int favImg = isFavouriteAvailable ? Resource.Drawable.basket_tab1_save_for_later_enabled_selector_middle : Resource.Drawable.basket_tab1_save_for_later_selector_middle;
                mainTabSaveForLater.SetBackgroundResource(favImg);
            }
            else if (getBasket == EnumBasketType.WeSell && viewPager.CurrentItem == 2)
            {
                int favImg = isFavouriteAvailable ? Resource.Drawable.basket_tab1_lanrania_enabled_selector_middle : Resource.Drawable.basket_tab1_lanrania_selector_middle;
                mainTabSaveForLater.SetBackgroundResource(favImg);
            }
            InvalidateOptionsMenu();
        }

        /// <summary>
        /// In the first branch save-for-later is already known to be enabled, so the index is 1.
        /// Otherwise it is 2 with save-for-later enabled and 1 without; for example, LanraNia on
        /// and save-for-later off gives tabs [LanraNia, WeSell], so index 1.
        /// </summary>
        public void updateTabHeaderText(int count, Mode mode)
        {
            int weSellTabIndex;
            if (!IxtaLialication.Current.AppSettings.IsLanraniaEnabled && IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled && IxtaLialication.Current.AppSettings.IsWeSellEnabled)
            {
                weSellTabIndex = IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled ? 1 : 0;
            }
            else
            {
                weSellTabIndex = IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled ? 2 : 1;
            }

            if (mode == Mode.LanraNia)
                tabLayout.GetTabAt(0).SetText(Common.GetStringResource(this, Resource.String.basket_tabHeaderLanraNia) + " (" + count + ")");
            else
                tabLayout.GetTabAt(weSellTabIndex).SetText(Common.GetStringResource(this, Resource.String.basket_tabHeaderWeSell) + " (" + count + ")");
        }

        /// <summary>
        /// Only the two-tab save-for-later layout shows a count in this title. Negative counts are
        /// shown as 0.
        /// </summary>
        public void updateSFlTabHeaderText(int count)
        {
            if (!IxtaLialication.Current.AppSettings.IsLanraniaEnabled && IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled && IxtaLialication.Current.AppSettings.IsWeSellEnabled)
            {
                if (count < 0)
                {
                    count = 0;
                }
                if (tabLayout == null) SetTablayoutView();
                tabLayout.GetTabAt(0).SetText(Common.GetStringResource(this, Resource.String.basket_tabHeaderSaveForLater) + " (" + count + ")");
                InvalidateOptionsMenu();
            }
        }

        /// <summary>
        /// Selects the WeSell tab (index 1 in the two-tab save-for-later layout, otherwise index 2)
        /// and applies that tab's text colours.
        /// </summary>
        public void setWeSellTabTextColor()
        {
            if (!IxtaLialication.Current.AppSettings.IsLanraniaEnabled && IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled && IxtaLialication.Current.AppSettings.IsWeSellEnabled)
            {
                tabLayout.GetTabAt(1).Select();
                tabLayout.SetTabTextColors(Color.ParseColor("#9A1111"), Color.ParseColor("#ffffff"));
            }
            else
            {
                tabLayout.GetTabAt(2).Select();
                tabLayout.SetTabTextColors(Color.ParseColor("#9A1111"), Color.ParseColor("#ffffff"));
            }
        }

        public void setLanraNiaTabTextColor()
        {
            tabLayout.GetTabAt(0).Select();
            tabLayout.SetTabTextColors(Color.ParseColor("#689F38"), Color.ParseColor("#ffffff"));
        }

        /// <summary>
        /// Null item lists become empty ones so the quantity sums below cannot fail. Counts are
        /// sums of quantities, not of rows: two rows with quantities 1 and 3 count as 4. The app
        /// basket count covers WeSell alone unless LanraNia is enabled, in which case both are
        /// added.
        /// </summary>
        async Task PerformOperationsPostGettingBasketData(BasketData weSellBasketData, BasketData lanraNiaBasketData)
        {
            if (weSellBasketData != null && weSellBasketData.BasketItems == null)
                weSellBasketData.BasketItems = new List<BasketItem>();

            if (lanraNiaBasketData != null && lanraNiaBasketData.BasketItems == null)
                lanraNiaBasketData.BasketItems = new List<BasketItem>();

            int weSellItemsCount = 0;
            int lanraNiaItemsCount = 0;

            // RunOnUiThread runs the block at once on the UI thread and otherwise posts it. When
            // called from another thread, the flag check below can run before this block sets the
            // flags, and dismissal then happens in a later check.
            RunOnUiThread(() =>
            {
                int weSellTabIndex;
                if (!IxtaLialication.Current.AppSettings.IsLanraniaEnabled && IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled && IxtaLialication.Current.AppSettings.IsWeSellEnabled)
                {
                    weSellTabIndex = IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled ? 1 : 0;
                }
                else
                {
                    weSellTabIndex = IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled ? 2 : 1;
                }

                if (weSellBasketData != null)
                {
                    weSellItemsCount = weSellBasketData.BasketItems.Sum(item => item.Quantity);
                }
                else
                    weSellItemsCount = 0;

                basketCount = weSellItemsCount;


                tabLayout.GetTabAt(weSellTabIndex).SetText(Common.GetStringResource(this, Resource.String.basket_tabHeaderWeSell) + " (" + weSellItemsCount + ")");
                weSellFragment.UpdateFragmentData(weSellBasketData, userId);
                isWellLoadingComplete = true;
                if (IxtaLialication.Current.AppSettings.IsLanraniaEnabled)
                {
                    if (lanraNiaBasketData != null)
                    {
                        lanraNiaItemsCount = lanraNiaBasketData.BasketItems.Sum(item => item.Quantity);
                    }
                    else
                        lanraNiaItemsCount = 0;

                    basketCount = weSellItemsCount + lanraNiaItemsCount;

                    tabLayout.GetTabAt(0).SetText(Common.GetStringResource(this, Resource.String.basket_tabHeaderLanraNia) + " (" + lanraNiaItemsCount + ")");
                    lanraNiaFragment.UpdateFragmentData(lanraNiaBasketData, userId);
                }
                // Set even when LanraNia is disabled, so that configuration can still satisfy the
                // dismissal check.
                isLanraNiaLoadingComplete = true;

                Common.SetBasketCount(this, basketCount);
                if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled && IxtaLialication.Current.AppSettings.IsLanraniaEnabled)
                {
                    // In the three-tab layout the save-for-later tab has no title; it is marked by
                    // its background instead.
                    tabLayout.GetTabAt(1).SetText("");
                }
            });

            // The flags are reset after dismissal so the next load has to complete all three
            // again.
            if (isLanraNiaLoadingComplete && isWellLoadingComplete && isSaveForLaterLoadingCompleted)
            {
                DismissProgressDialog();
                isWellLoadingComplete = false;
                isLanraNiaLoadingComplete = false;
                isSaveForLaterLoadingCompleted = false;
            }

        }
        /// <summary>
        /// Each mode's basket expires after a period. The last-modified ticks stored under
        /// "SAVE_MODIFIED_DATE" plus the mode number are compared with now in whole days. For
        /// example, with ClearBasketIterval set to 30, 31.5 days truncates to 31, which is greater
        /// than 30, so the basket is cleared; 30.9 days truncates to 30 and the basket is kept. An
        /// empty basket returns an empty BasketData.
        /// </summary>
        public async Task<BasketData> GetItemsFromLocalBasket(Mode mode)
        {
            BasketData basketData = new BasketData() { BasketItems = new List<BasketItem>() };

            try
            {
                long lastModifiedTicks = Common.getCommonLongPreference(this, "SAVE_MODIFIED_DATE" + ((int)mode).ToString());
                DateTime lastModifiedDate = new DateTime(lastModifiedTicks);
                TimeSpan elapsedTime = DateTime.Now.Subtract(lastModifiedDate);
                if ((int)elapsedTime.TotalDays > IxtaLialication.Current.AppSettings.ClearBasketIterval)
                    GarvaNo.App.Database.ClearPerticularBasket((int)mode);

                var localBasketItems = GarvaNo.App.Database.GetBasketObjects((int)mode);

                if (localBasketItems != null && localBasketItems.Count > 0)
                {
                    basketData = await this.PopulateModel(localBasketItems, null);
                }
                else
                {
                    await Task.Delay(500);
                }
            }
            catch (TimeoutException e)
            {
                Common.TrackError(e);
                errorSubtitle = Common.GetStringResource(this, Resource.String.app_error_subtitle_timeout_error);
                await Task.Delay(1000);
            }
            catch (WebException e)
            {
                await Task.Delay(1000);
                if (await CheckNetworkConnection())
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.app_error_subtitle_network_availble);
                }
            }
            catch (ApplicationException e) // Specific Exception mainly from Server
            {
                Common.TrackError(e);
                errorSubtitle = e.Message;
                await Task.Delay(1000);
            }
            catch (Exception e)
            {
                Common.TrackError(e);
                errorSubtitle = Common.GetStringResource(this, Resource.String.app_error_subtitle_generic_error);
                await Task.Delay(1000);
            }
            finally
            {
                // The error state is applied to both basket fragments whichever mode failed.
                // errorSubtitle is not cleared here.
                if (!string.IsNullOrEmpty(errorSubtitle))
                {
                    lanraNiaFragment.isInErrorState = true;
                    lanraNiaFragment.errorSubtitle = errorSubtitle;
                    weSellFragment.isInErrorState = true;
                    weSellFragment.errorSubtitle = errorSubtitle;
                }
                else
                {
                    lanraNiaFragment.isInErrorState = false;
                    weSellFragment.isInErrorState = false;
                }
            }
            return basketData;
        }

        /// <summary>
        /// The chosen click-and-collect store id is sent only when a store with a nonzero id is
        /// set. PopulateModel's server branch updates the global data and the fragments itself, so
        /// the BasketData returned here is the empty container.
        /// </summary>
        async Task<BasketData> GetItemsFromServerBasket()
        {
            BasketData basketData = new BasketData() { BasketItems = new List<BasketItem>() };
            // The save-for-later load shares errorSubtitle and clears it when it ends, so this
            // load keeps its own copy of its error.
            string basketError = "";

            try
            {
                GetBasketParms basketParms;
                RalriLin.Messages.Checkout.Basket.BasketData basketResponse;


                if (IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails != null && IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store != null && IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store.StoreId != 0)
                {
                    basketParms = new GetBasketParms()
                    {
                        MemberId = userId,
                        StoreId = IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store.StoreId
                    };
                }
                else
                {
                    basketParms = new GetBasketParms()
                    {
                        MemberId = userId,
                    };
                }

                var response = await UserSession.PerformTask("GetAllBasketItems", basketParms, this);


                basketResponse = response;
                basketData = await PopulateModel(null, basketResponse);
            }
            catch (TimeoutException e)
            {
                Common.TrackError(e);
                errorSubtitle = Common.GetStringResource(this, Resource.String.app_error_subtitle_timeout_error);
                basketError = errorSubtitle;
                await Task.Delay(500);
            }
            catch (WebException e)
            {
                if (await CheckNetworkConnection())
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.app_error_subtitle_network_availble);
                    basketError = errorSubtitle;
                    await Task.Delay(500);
                }
                else
                {
                    // Offline case: CheckNetworkConnection has already written the no-network text
                    // into errorSubtitle.
                    basketError = errorSubtitle;
                }
            }
            catch (ApplicationException e) // Specific Exception mainly from Server
            {
                Common.TrackError(e);
                errorSubtitle = e.Message;
                basketError = errorSubtitle;
                await Task.Delay(500);
            }
            catch (Exception e)
            {
                Common.TrackError(e);
                errorSubtitle = Common.GetStringResource(this, Resource.String.app_error_subtitle_generic_error);
                basketError = errorSubtitle;
                await Task.Delay(500);
            }

            finally
            {
                if (!string.IsNullOrEmpty(basketError))
                {
                    lanraNiaFragment.isInErrorState = true;
                    lanraNiaFragment.errorSubtitle = basketError;
                    weSellFragment.isInErrorState = true;
                    weSellFragment.errorSubtitle = basketError;
                    // Re-renders the last server data held in the global fields. On a first load
                    // these are null, so the tabs show 0 and the fragments receive null together
                    // with the error state.
                    await PerformOperationsPostGettingBasketData(weSellGlobalBasketData, lanraNiaGlobalBasketData);
                }
                else
                {
                    lanraNiaFragment.isInErrorState = false;
                    weSellFragment.isInErrorState = false;
                }
            }
            return basketData;
        }

        /// <summary>
        /// Local rows take precedence: when they are present, they are mapped with their mode kept
        /// and appended to globalBasketData. Otherwise the server response replaces each global
        /// basket whose section is present, and a missing section keeps its previous value. With
        /// neither source, the dialog closes and both fragments are cleared.
        /// </summary>
        async Task<BasketData> PopulateModel(List<RalriLin.EntitiesV1.Checkout.Basket.BasketItem> localBasketItems, RalriLin.Messages.Checkout.Basket.BasketData serverBasketData)
        {
            BasketData basketData = new BasketData() { BasketItems = new List<BasketItem>(), LanraNiaBasketItems = new List<BasketItem>(), WeSellBasketItems = new List<BasketItem>() };

            if (localBasketItems != null && localBasketItems.Count > 0)
            {
                foreach (var item in localBasketItems)
                {
                    if (item != null)
                    {
                        var basketItemToAdd = new BasketItem()
                        {
                            BoxId = item.BoxId,
                            BoxName = item.BoxName,
                            CategoryName = item.CategoryName,
                            CategoryFriendlyName = item.CategoryFriendlyName,
                            SuperCatFriendlyName = item.SuperCatFriendlyName,
                            SuperCatName = item.SuperCatName,
                            CashPrice = item.CashPrice,
                            ExchangePrice = item.ExchangePrice,
                            SellPrice = item.SellPrice,
                            EcomQuantityOnHand = Convert.ToInt32(item.EcomQuantityOnHand),
                            ImageUrls = new ProductImageUrl()
                            {
                                MediumImageURL = item.mediumImageUrl
                            },
                            Quantity = item.Quantity,
                            BoxBuyAllowed = item.BoxBuyAllowed,
                            BoxSaleAllowed = item.BoxSaleAllowed,
                            BoxWebBuyAllowed = item.BoxWebBuyAllowed,
                            BoxWebSaleAllowed = item.BoxWebSaleAllowed,
                            DeliveryMethodId = item.DeliveryMethodId,
                            CollectionQuantity = item.CollectionQuantity,
                            mode = item.mode,
                            IsImageTypeInternal = item.IsImageTypeInternal,
                            ImageNames = item.ImageNames,
                            mediumImageNames = item.mediumImageNames
                        };

                        basketData.BasketItems.Add(basketItemToAdd);
                    }
                }
                globalBasketData.BasketItems.AddRange(basketData.BasketItems);
            }
            else if (serverBasketData != null)
            {
                if (serverBasketData.LanraNiaItems != null && serverBasketData.LanraNiaItems.BasketItems != null)
                {
                    lanraNiaGlobalBasketData = getFetchBasketItems(serverBasketData.LanraNiaItems.BasketItems);
                }

                if (serverBasketData.WeSellItems != null && serverBasketData.WeSellItems.BasketItems != null)
                {
                    weSellGlobalBasketData = getFetchBasketItems(serverBasketData.WeSellItems.BasketItems);
                    // Only the WeSell section carries delivery and sell totals.
                    weSellGlobalBasketData.DeliveryCharge = serverBasketData.WeSellItems.DeliveryCharge;
                    weSellGlobalBasketData.SellCost = serverBasketData.WeSellItems.SellCost;
                    weSellGlobalBasketData.TotalSellCost = serverBasketData.WeSellItems.TotalSellCost;
                }

                await PerformOperationsPostGettingBasketData(weSellGlobalBasketData, lanraNiaGlobalBasketData);
            }
            else
            {
                DismissProgressDialog();
                weSellFragment.UpdateFragmentData(null, userId);
                lanraNiaFragment.UpdateFragmentData(null, userId);
            }
            return basketData;
        }

        /// <summary>
        /// Maps server basket rows to the view model. Each row's ImageUrls must be non-null. The
        /// mode is not set, because server rows are already split by mode.
        /// </summary>
        public BasketData getFetchBasketItems(List<RalriLin.EntitiesV1.Checkout.Basket.BasketItem> basketItems)
        {
            var basketData = new BasketData() { BasketItems = new List<BasketItem>() };


            foreach (var item in basketItems)
            {
                var basketItemToAdd = new BasketItem()
                {
                    BoxId = item.BoxId,
                    ExchangePrice = item.ExchangePrice,
                    ImageUrls = new ProductImageUrl()
                    {
                        LargeImageURL = item.ImageUrls.Large,
                        MediumImageURL = item.ImageUrls.Medium,
                        SmallImageURL = item.ImageUrls.Small
                    },
                    BoxName = item.BoxName,
                    CashPrice = item.CashPrice,
                    CategoryFriendlyName = item.CategoryFriendlyName,
                    CategoryName = item.CategoryName,
                    EcomQuantityOnHand = item.EcomQuantityOnHand,
                    ItemDeliveryCharge = item.ItemDeliveryCharge,
                    Quantity = item.Quantity,
                    SellPrice = item.SellPrice,
                    SuperCatFriendlyName = item.SuperCatFriendlyName,
                    SuperCatName = item.SuperCatName,
                    BoxBuyAllowed = item.BoxBuyAllowed,
                    BoxSaleAllowed = item.BoxSaleAllowed,
                    BoxWebBuyAllowed = item.BoxWebBuyAllowed,
                    BoxWebSaleAllowed = item.BoxWebSaleAllowed,
                    DeliveryMethodId = item.DeliveryMethodId,
                    CollectionQuantity = item.CollectionQuantity,
                    IsImageTypeInternal = item.IsImageTypeInternal,
                    ImageNames = item.ImageNames
                };

                basketData.BasketItems.Add(basketItemToAdd);
            }
            return basketData;
        }

        public void UpdateLanraNiaBasket(List<BasketItem> baskets)
        {
            tabLayout.GetTabAt(0).SetText(Common.GetStringResource(this, Resource.String.basket_tabHeaderLanraNia) + " (" + GetQuantity(baskets) + ")");
        }

        public void UpdateWeSellBasket(List<BasketItem> baskets)
        {
            int weSellTabIndex;
            if (!IxtaLialication.Current.AppSettings.IsLanraniaEnabled && IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled && IxtaLialication.Current.AppSettings.IsWeSellEnabled)
            {
                weSellTabIndex = IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled ? 1 : 0;
            }
            else
            {
                weSellTabIndex = IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled ? 2 : 1;
            }
            tabLayout.GetTabAt(weSellTabIndex).SetText(Common.GetStringResource(this, Resource.String.basket_tabHeaderWeSell) + " (" + GetQuantity(baskets) + ")");
        }

        /// <summary>
        /// Sums quantities; an empty list gives 0.
        /// </summary>
        public int GetQuantity(List<BasketItem> baskets)
        {
            int count = 0;
            foreach (var item in baskets)
            {
                count = count + item.Quantity;
            }
            return count;
        }
        /// <summary>
        /// When offline, it closes the spinner and writes the no-network text into errorSubtitle
        /// before returning false. Callers rely on that text being set when they receive false.
        /// </summary>
        public async Task<bool> CheckNetworkConnection()
        {
            if (await Common.IsConnectedToInternet())
            {
                return true;
            }
            else
            {
                RunOnUiThread(() =>
                {
                    try
                    {
                        if (progressDialog != null && progressDialog.IsShowing)
                            progressDialog.Dismiss();
                    }
                    catch (Exception e)
                    {
                    }
                });
                errorSubtitle = Common.GetStringResource(this, Resource.String.app_error_subtitle_no_network);
                return false;
            }
        }
        /// <summary>
        /// Callback contract with three notifications: a box id, a favourite item, and a basket
        /// item together with a flag saying whether an update is required.
        /// </summary>
        public interface sendBoxIdInterFace
        {
            void sendBoxId(string bId);
            void sendItem(FavouriteBoxes item);
            void sendBasketItem(BasketItem item, bool isUpdateRequired);
        }
    }
}
