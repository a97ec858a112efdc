/*
 * Runs the home screen: a rotating banner pager, three horizontal product lists and a row of blog
 * cells. Each section is filled from a JSON copy kept in preferences, or from a fresh request when
 * that copy is missing, more than an hour off or caching is disabled. Loading is a chain: the
 * banner fetch calls SetBannerData, which starts hot products, and each section then starts top
 * sellers, most wanted and blogs in turn. Every step turns failures into a title and subtitle, and
 * a non-empty subtitle swaps the content for an error panel whose refresh button restarts the
 * chain. A background worker may refresh all caches at start, a timer advances the banner every
 * 3.5 seconds while resumed, and static fields let the static announcement methods reach the
 * latest instance's views.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Preferences;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager.Widget;
using IxtaLia.Activities.Content;
using IxtaLia.Helpers;
using IxtaLia.Helpers.PageIndicator;
using IxtaLia.Receiver;
using RalriLin.Common;
using RalriLin.Entities;
using RalriLin.EntitiesV1.Boxes.BoxLists;
using RalriLin.EntitiesV1.Content;
using RalriLin.Messages;
using RalriLin.Messages.Content;
using RalriLin.RepositoriesV1.Content;
using GarvaNo;
using GarvaNo.Entities;
using Newtonsoft.Json;
using Xamarin.Forms.Internals;
using RalriLin.Repositories;

namespace IxtaLia.Activities
{
    /// <summary>
    /// Portrait only. SingleTask keeps one instance in its task, so coming back to home reuses that
    /// instance through OnResume, and the static fields below keep pointing at it.
    /// </summary>
    [Activity(Label = "",
        ScreenOrientation = ScreenOrientation.Portrait,
        WindowSoftInputMode = SoftInput.AdjustPan, LaunchMode = LaunchMode.SingleTask)]
    public class HomeActivity : BaseActivity, ViewTreeObserver.IOnScrollChangedListener, View.IOnTouchListener, ViewPager.IOnPageChangeListener
    {
        private ProgressBar progressBar;
        private TableRow blogTableRow;
        /// <summary>
        /// One horizontal RecyclerView per product section, each given its own layout manager in
        /// SetupActivity and its adapter in DisplayProductData.
        /// </summary>
        private RecyclerView recyclerViewHotProduct;
        private RecyclerView recyclerViewTopSeller;
        private RecyclerView recyclerViewMostWanted;
        private RecyclerView.LayoutManager layoutManagerHotProduct;
        private RecyclerView.LayoutManager layoutManagerTopSeller;
        private RecyclerView.LayoutManager layoutManagerMostwanted;
        /// <summary>
        /// Per-section no-data views, made visible when a network fetch returns no box list for
        /// that section.
        /// </summary>
        private LinearLayout lltxtNoDataHotProduct;
        private LinearLayout lltxtNoDataTopSeller;
        private LinearLayout lltxtNoDataMostWanted;
        /// <summary>
        /// Every DisplayProductData call reassigns it, so after loading it refers to whichever
        /// section's adapter was built last. OnResume notifies it, and then each RecyclerView's own
        /// adapter.
        /// </summary>
        private HomeScreenAdapter homeScreenAdapter;
        private bool verticalLeftDividerAdded;
        /// <summary>
        /// Created only when caching is enabled and at least one section already has a cached copy.
        /// It runs GetNetworkData to refresh those copies without touching any view.
        /// </summary>
        private BackgroundWorker BannerDataWorker;
        /// <summary>
        /// OnBannerTimerExpired reads this field for its wrap check. Inside SetBannerData a
        /// parameter with the same name hides this field, so that method works only on the list it
        /// is given.
        /// </summary>
        private List<HomeScreenBanner> homeScreenBannerList;
        private FragStateSupport adapter;
        private ViewPager pager;
        /// <summary>
        /// A System.Timers.Timer, so Elapsed fires on a pool thread. OnPause stops and discards it,
        /// and OnResume builds a new one through SetupBannerTimer.
        /// </summary>
        private Timer bannerTimer;
        private RelativeLayout searchLayout;
        /// <summary>
        /// Resource id of the theme's selectable-item background, resolved once in SetupActivity.
        /// </summary>
        private int backGroundResource;
        private LinearLayout errorLayout;
        private Button btnRefresh;
        /// <summary>
        /// Static gate checked on every timer tick. While it is false the banner stays on its page,
        /// but the timer keeps ticking.
        /// </summary>
        public static bool continueBannerLoading = true;
        /// <summary>
        /// Index of the banner page last selected. OnPageSelected writes it and InitVariables
        /// resets it to 0; being static, it is shared by all instances.
        /// </summary>
        public static int pos = 0;
        private ScrollView mainScrollBar;
        /// <summary>
        /// Last blog feed fetched or read from cache; its Posts list feeds the blog row.
        /// </summary>
        private BlogFeedData blogFeedData;
        private List<BlogFeed> blogFeeds;
        private TextView viewAllBlogTxt;
        private LinearLayout mainLinearLayout;
        private LinearLayout mostWantedLinearLayout;
        private LinearLayout hotProductsLinearLayout;
        private LinearLayout topSellersLinearLayout;
        private LinearLayout blogsLinearLayout;
        private FrameLayout bannerFrameLayout;
        /// <summary>
        /// Created in InitVariables with this activity, and registered only between OnStart and
        /// OnStop.
        /// </summary>
        private PreLoginSettingsReceiver PreLoginSettingsReceiver;
        /// <summary>
        /// Maximum age in hours of a cached section. checkExpiration also counts a stamp more than
        /// this far in the future as expired.
        /// </summary>
        private const int HOURS_TO_CACHE = 1;
        /// <summary>
        /// These three lists hold the boxes last shown in each section, from cache or network, so
        /// notifyItem can turn a box id into an adapter position.
        /// </summary>
        private List<NewBox> HotProductboxes;
        private List<NewBox> topSellerboxes;
        private List<NewBox> mostWantedBoxes;
        /// <summary>
        /// Taken from the launching intent's ShowMemberEmailAlert extra. It is cleared once the
        /// alert has been shown, so the alert appears at most once per instance.
        /// </summary>
        private bool ShowMemberEmailAlert;
        /// <summary>
        /// Static so the static GetAnnouncementData and showAnnouncementDialog can reach these
        /// views. FindControls overwrites them on every OnCreate, so they refer to the most
        /// recently created instance.
        /// </summary>
        private static TextView txtAnnouncement;
        private ImageView imgAnnouncementCross;
        private static RelativeLayout announcementRelativeLayout;
        private static HomeActivity context;
        private Bundle savedInstanceState;
        /// <summary>
        /// Number of CMS banner slots to request, read from app settings on the CMS path of
        /// GetBannerDataFromCms.
        /// </summary>
        private int bannerCount;

        protected override int layoutResource => Resource.Layout.activity_home;
        protected override string screenName => "Home Screen";

        /// <summary>
        /// Order matters here. Country and culture are restored before InitVariables starts the
        /// first requests. FindControls must run before InitVariables and SetupActivity, because
        /// the loading chain and the refresh-button and RecyclerView setup read the view fields it
        /// fills.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.savedInstanceState = savedInstanceState;
            CheckCultureAndCountry();
            FindControls();
            InitVariables(this);
            SetupActivity();
            // The announcement needs the static context that FindControls set.
            if (IxtaLialication.Current.AppSettings.IsAnnouncementToBeShown)
            {
                GetAnnouncementData();
            }
            CheckOnBoardingRequired(this);
        }

        /// <summary>
        /// Restores country and culture from the stored CountryCode metadata when either the
        /// culture or the service address constant is empty; both setters get the same value. If no
        /// CountryCode row exists, countryData is null and reading Value throws, and OnCreate does
        /// not catch it.
        /// </summary>
        private void CheckCultureAndCountry()
        {
            if (string.IsNullOrEmpty(Constants.Culture) || string.IsNullOrEmpty(Constants.WSS2V3IPAddress))
            {
                var countryData = App.Database.GetJalteNorMetaData("CountryCode");
                CountryInformation.SetCountry(countryData.Value);
                CultureInformation.SetCulture(countryData.Value);
            }
        }

        /// <summary>
        /// Registered here and unregistered in OnStop, so the receiver gets broadcasts only while
        /// the screen is visible. The filter's action is the receiver type's full name, so only
        /// intents sent with that exact action string reach it.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            RegisterReceiver(PreLoginSettingsReceiver, new IntentFilter(typeof(PreLoginSettingsReceiver).FullName));
        }

        /// <summary>
        /// Handlers are attached here and detached in OnPause, so each pause and resume cycle
        /// leaves one subscription instead of adding another on every resume. Everything sits in
        /// one try, so an exception part way through skips the remaining steps and is only tracked.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            try
            {
                // The wishlist is refreshed before any adapter is notified, so the rebinding below
                // happens after the refresh.
                Helpers.Common.RefreshWishList();
                if (homeScreenAdapter != null)
                {
                    homeScreenAdapter.NotifyDataSetChanged();
                    InvalidateOptionsMenu();
                }
                // OnPause discards the timer, so a new one is made here before it is started and
                // its Elapsed handler is attached.
                SetupBannerTimer();
                if (bannerTimer != null)
                {
                    bannerTimer.Start();
                }

                if (searchLayout != null)
                {
                    searchLayout.Click += OnSearchBarClick;
                }

                if (btnRefresh != null)
                {
                    btnRefresh.Click += OnRefreshButtonClick;
                }

                if (bannerTimer != null)
                {
                    bannerTimer.Elapsed += OnBannerTimerExpired;
                }

                if (viewAllBlogTxt != null)
                {
                    viewAllBlogTxt.Click += OntxtMoreClick;
                }

                if (mainScrollBar != null)
                {
                    // Routes touches on the scroll view to OnTouch, which hooks up the scroll
                    // listener.
                    mainScrollBar.SetOnTouchListener(this);
                }
                // A list whose data has not loaded yet has no adapter and is skipped. These
                // lookups expect FindControls to have found all three RecyclerViews.
                if (recyclerViewHotProduct.GetAdapter() != null)
                    recyclerViewHotProduct.GetAdapter().NotifyDataSetChanged();

                if (recyclerViewMostWanted.GetAdapter() != null)
                    recyclerViewMostWanted.GetAdapter().NotifyDataSetChanged();

                if (recyclerViewTopSeller.GetAdapter() != null)
                    recyclerViewTopSeller.GetAdapter().NotifyDataSetChanged();

                if (ShowMemberEmailAlert)
                {
                    // Worked case: with minVersion stored as 120 and this build at 118, the alert
                    // is skipped and the flag stays set, so it is tried again on the next resume.
                    // A versionCode of 0 always shows it, and a missing minVersion reads as 0, so
                    // any build passes.
                    var minVersionCode = PreferenceHelper.With(this).GetInt("minVersion", 0);
                    int versionCode = this.PackageManager.GetPackageInfo(this.PackageName, 0).VersionCode;
                    if (versionCode == 0 || versionCode >= minVersionCode)
                    {

                        Common.MemberEmailAlert(this);

                        ShowMemberEmailAlert = false;
                    }

                }

                if (imgAnnouncementCross != null)
                {
                    imgAnnouncementCross.Click += OnAnnouncementCrossClick;

                }

                if (announcementRelativeLayout != null)
                {
                    announcementRelativeLayout.Click += null;
                }

            }
            catch (Exception e)
            {
                Common.TrackError(e);
            }
        }

        /// <summary>
        /// Rebinds a box in the sections other than the one named by actionType. The named section
        /// is skipped, and each other list that has loaded is searched for the first BoxId equal to
        /// boxId, compared through ToLower. Example: actionType is the HotProduct string and boxId
        /// "AB1" sits at index 3 of the top sellers, so the top sellers adapter gets
        /// NotifyItemChanged(3). A null actionType, boxId or stored BoxId throws
        /// NullReferenceException.
        /// </summary>
        public void notifyItem(string actionType, string boxId)
        {
            int topSellerIndex = -1;
            int hotProductIndex = -1;
            int mostWantedIndex = -1;

            if (!actionType.Equals(Common.GetStringResource(this, Resource.String.HotProduct)) && HotProductboxes != null)
            {
                for (int i = 0; i < HotProductboxes.Count; i++)
                {
                    if ((boxId.ToLower()).Equals(HotProductboxes[i].BoxId.ToLower()))
                    {
                        hotProductIndex = i;
                        break;
                    }
                }
            }
            if (!actionType.Equals(Common.GetStringResource(this, Resource.String.TopSellers)) && topSellerboxes != null)
            {
                for (int i = 0; i < topSellerboxes.Count; i++)
                {
                    if ((boxId.ToLower()).Equals(topSellerboxes[i].BoxId.ToLower()))
                    {
                        topSellerIndex = i;
                        break;
                    }
                }
            }
            if (!actionType.Equals(Common.GetStringResource(this, Resource.String.MostWantedBoxes)) && mostWantedBoxes != null)
            {
                for (int i = 0; i < mostWantedBoxes.Count; i++)
                {
                    if ((boxId.ToLower()).Equals(mostWantedBoxes[i].BoxId.ToLower()))
                    {
                        mostWantedIndex = i;
                        break;
                    }
                }
            }


            // The wishlist and menu are refreshed even when no list contains the box, and always
            // before any item is rebound.
            Helpers.Common.RefreshWishList();
            InvalidateOptionsMenu();

            // Each notification goes to the RecyclerView's current adapter, which
            // DisplayProductData built from the same list the index was found in.
            if (topSellerIndex != -1)
            {
                recyclerViewTopSeller.GetAdapter().NotifyItemChanged(topSellerIndex);
            }
            if (hotProductIndex != -1)
            {
                recyclerViewHotProduct.GetAdapter().NotifyItemChanged(hotProductIndex);
            }
            if (mostWantedIndex != -1)
            {
                recyclerViewMostWanted.GetAdapter().NotifyItemChanged(mostWantedIndex);
            }
        }

        /// <summary>
        /// Creates a timer with a 3500 ms interval only when none exists. It does not start the
        /// timer or attach a handler; OnResume does both.
        /// </summary>
        private void SetupBannerTimer()
        {
            if (bannerTimer == null)
            {
                bannerTimer = new Timer();
                bannerTimer.Interval = 3500;
            }
        }

        /// <summary>
        /// Mirrors OnResume: it stops the banner rotation and detaches the click and timer
        /// handlers. The timer is set to null after its handler is removed, so the next OnResume
        /// builds a fresh one.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            this.bannerTimer.Stop();

            if (searchLayout != null)
            {
                searchLayout.Click -= OnSearchBarClick;
            }

            if (btnRefresh != null)
            {
                btnRefresh.Click -= OnRefreshButtonClick;
            }

            if (viewAllBlogTxt != null)
            {
                viewAllBlogTxt.Click -= OntxtMoreClick;
            }

            if (bannerTimer != null)
            {
                bannerTimer.Elapsed -= OnBannerTimerExpired;
                bannerTimer = null;
            }
        }

        /// <summary>
        /// Pairs with the registration in OnStart.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();

            if (PreLoginSettingsReceiver != null)
            {
                UnregisterReceiver(PreLoginSettingsReceiver);
            }
        }

        /// <summary>
        /// Each touch on the scroll view adds this activity as a scroll-change listener. Returning
        /// false leaves the touch unconsumed, so the ScrollView still scrolls.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            mainScrollBar.ViewTreeObserver.AddOnScrollChangedListener(this);
            return false;
        }

        /// <summary>
        /// Sets isSearchVisibilityRequired once the content has scrolled 100 pixels or more and
        /// clears it above that: ScrollY 99 gives false, 100 gives true. The options menu is
        /// invalidated on every scroll event so it is rebuilt with the current flag.
        /// </summary>
        public void OnScrollChanged()
        {
            if (mainScrollBar.ScrollY >= 100)
            {
                isSearchVisibilityRequired = true;
                InvalidateOptionsMenu();
            }
            else
            {
                isSearchVisibilityRequired = false;
                InvalidateOptionsMenu();
            }
        }

        /// <summary>
        /// Looks up every view this screen uses, once, so later methods reach them through fields.
        /// It must run before anything reads those fields.
        /// </summary>
        private void FindControls()
        {
            searchLayout = FindViewById<RelativeLayout>(Resource.Id.search_layout);
            btnRefresh = FindViewById<Button>(Resource.Id.btnRefresh);
            progressBar = FindViewById<ProgressBar>(Resource.Id.progressBarLoading);
            errorLayout = FindViewById<LinearLayout>(Resource.Id.ll_error_layout);
            recyclerViewHotProduct = FindViewById<RecyclerView>(Resource.Id.rv_detail_hot_product);
            recyclerViewTopSeller = FindViewById<RecyclerView>(Resource.Id.rv_detail_top_seller);
            recyclerViewMostWanted = FindViewById<RecyclerView>(Resource.Id.rv_detail_most_wanted);
            lltxtNoDataTopSeller = FindViewById<LinearLayout>(Resource.Id.ll_txtNoData_top_seller);
            lltxtNoDataHotProduct = FindViewById<LinearLayout>(Resource.Id.ll_txtNoData_hot_product);
            lltxtNoDataMostWanted = FindViewById<LinearLayout>(Resource.Id.ll_txtNoData_most_wanted);
            mainScrollBar = FindViewById<ScrollView>(Resource.Id.svMain);
            blogTableRow = FindViewById<TableRow>(Resource.Id.sb_blog_TableRow);
            viewAllBlogTxt = FindViewById<TextView>(Resource.Id.sb_txt_all_blog);
            mainLinearLayout = FindViewById<LinearLayout>(Resource.Id.mainLinearLayout);
            mostWantedLinearLayout = FindViewById<LinearLayout>(Resource.Id.mostWantedLinearLayout);
            hotProductsLinearLayout = FindViewById<LinearLayout>(Resource.Id.llHotProducts);
            topSellersLinearLayout = FindViewById<LinearLayout>(Resource.Id.topSellersLinearLayout);
            blogsLinearLayout = FindViewById<LinearLayout>(Resource.Id.blogsLinearLayout);
            bannerFrameLayout = FindViewById<FrameLayout>(Resource.Id.framelayout_pager_main);
            txtAnnouncement = FindViewById<TextView>(Resource.Id.txt_Announcement);
            imgAnnouncementCross = FindViewById<ImageView>(Resource.Id.im_announcementCross);
            announcementRelativeLayout = FindViewById<RelativeLayout>(Resource.Id.action_announcement);
            // Assigned last, so the static announcement methods see this instance only after its
            // announcement views are in place.
            context = this;
        }

        /// <summary>
        /// Prepares state and starts loading. The banner fetch begins at once, and its continuation
        /// drives the rest of the section chain. A background worker refreshes cached sections when
        /// caching is enabled and any of the five caches has content.
        /// </summary>
        private void InitVariables(Activity activity)
        {
            PreLoginSettingsReceiver = new PreLoginSettingsReceiver(activity);
            homeScreenBannerList = new List<HomeScreenBanner>();
            // Started without awaiting (it is async void), so InitVariables carries on as soon as
            // the fetch yields.
            GetBannerDataFromCms();
            if (!IxtaLialication.Current.AppSettings.isCacheDisabled)
            {
                // Example: with only topSellersCache stored, the condition is true and all caches
                // are refreshed in the background. With none stored, no worker is created, and the
                // chain's own fetches fill the caches.
                if ((!string.IsNullOrEmpty(PreferenceHelper.With(this).GetString("homeScreenBannerCache", null)))
                || (!string.IsNullOrEmpty(PreferenceHelper.With(this).GetString("hotProductsCache", null)))
                || (!string.IsNullOrEmpty(PreferenceHelper.With(this).GetString("topSellersCache", null)))
                || (!string.IsNullOrEmpty(PreferenceHelper.With(this).GetString("mostWantedCache", null)))
                || (!string.IsNullOrEmpty(PreferenceHelper.With(this).GetString("blogFeedDataCache", null))))
                {
                    BannerDataWorker = new BackgroundWorker();
                    BannerDataWorker.WorkerSupportsCancellation = false;
                    BannerDataWorker.DoWork += GetNetworkData;
                    BannerDataWorker.RunWorkerCompleted += BannerDataWorkerCompleted;
                    BannerDataWorker.RunWorkerAsync();
                }
            }
            SetupBannerTimer();

            // Resets the shared banner index for this new instance.
            pos = 0;
            this.ShowMemberEmailAlert = this.Intent.GetBooleanExtra("ShowMemberEmailAlert", false);
        }

        /// <summary>
        /// Fetches the banner list from one of two sources, caches it as JSON with a timestamp, and
        /// passes it to SetBannerData, which continues with the product sections. Failures become a
        /// title and subtitle, and only a non-empty subtitle shows the error panel, so an
        /// ApplicationException with an empty message leaves the screen unchanged. When the source
        /// returns null, nothing is cached, SetBannerData is not called, and this call loads no
        /// further sections.
        /// </summary>
        private async void GetBannerDataFromCms()
        {
            var errorTitle = "";
            var errorSubtitle = "";
            try
            {
                // With the CMS flag off, banners come from the repository's "banner" task in a
                // single call.
                if (!IxtaLialication.Current.AppSettings.HomeBannerCMSEnabled)
                {
                    // The task's result is taken as the banner list directly; a null result skips
                    // both caching and display.
                    var data = await RepositoryHelper.PerformTask("banner", this);
                    homeScreenBannerList = data;
                    if (homeScreenBannerList != null)
                    {
                        // Cached as JSON, with the current local time stored as text;
                        // SetBannerData and checkExpiration read these two keys.
                        var jsonResponse = JsonConvert.SerializeObject(homeScreenBannerList);
                        PreferenceHelper.With(this).PutString("homeScreenBannerCache", jsonResponse);
                        PreferenceHelper.With(this).PutString("homeScreenBannerCacheExpirationTime", DateTime.Now.ToString());
                        SetBannerData(homeScreenBannerList);
                    }
                }
                else
                {
                    // CMS path: three content keys per slot are requested in one batch. Example:
                    // with a display count of 2 the keys are homepage/banner/1-file-name,
                    // 1-cta-url and 1-banner-type, plus the same three for slot 2, six keys in
                    // all.
                    bannerCount = IxtaLialication.Current.AppSettings.HomeBannerDisplayCount;
                    var homeCmsScreenBannerList = new List<HomeScreenBanner>();
                    var contentKeys = new List<string>();
                    for (int i = 1; i <= bannerCount; i++)
                    {
                        contentKeys.Add("homepage/banner/" + i + "-file-name");
                        contentKeys.Add("homepage/banner/" + i + "-cta-url");
                        contentKeys.Add("homepage/banner/" + i + "-banner-type");
                    }
                    var bannerData = await ContentRepository.GetContent(contentKeys, 5);
                    if (bannerData != null)
                    {
                        var contentUrl = IxtaLialication.Current.AppSettings.HomeBannerBaseUrl;
                        // Indexes the response by content key. A key returned twice makes
                        // Dictionary.Add throw ArgumentException, which the general catch turns
                        // into the error panel.
                        var contentDictionary = new Dictionary<string, string>();
                        contentDictionary.Clear();
                        foreach (var content in bannerData)
                        {
                            contentDictionary.Add(content.contentKey, content.content);
                        }
                        // One banner is built per slot even when none of its keys came back, with
                        // those properties left unset. The list therefore holds exactly
                        // bannerCount entries, and the Count check below fails only when that
                        // count is zero or less.
                        for (int i = 1; i <= bannerCount; i++)
                        {
                            var imageUrlKey = "homepage/banner/" + i + "-file-name";
                            var ctaUrlKey = "homepage/banner/" + i + "-cta-url";
                            var bannerTypeKey = "homepage/banner/" + i + "-banner-type";
                            var homeCmsScreenBanner = new HomeScreenBanner();
                            if (contentDictionary.ContainsKey(imageUrlKey))
                            {
                                // The image address is the configured base URL with the stored
                                // file name appended as it is.
                                homeCmsScreenBanner.ImageUrl = contentUrl + contentDictionary[imageUrlKey];
                            }
                            if (contentDictionary.ContainsKey(ctaUrlKey))
                            {
                                homeCmsScreenBanner.BannerData = contentDictionary[ctaUrlKey];
                            }
                            if (contentDictionary.ContainsKey(bannerTypeKey))
                            {
                                homeCmsScreenBanner.BannerType = contentDictionary[bannerTypeKey];
                            }
                            homeCmsScreenBannerList.Add(homeCmsScreenBanner);
                        }
                        if (homeCmsScreenBannerList.Count > 0)
                        {
                            var jsonResponse = JsonConvert.SerializeObject(homeCmsScreenBannerList);
                            PreferenceHelper.With(this).PutString("homeScreenBannerCache", jsonResponse);
                            PreferenceHelper.With(this).PutString("homeScreenBannerCacheExpirationTime", DateTime.Now.ToString());
                            SetBannerData(homeCmsScreenBannerList);
                        }
                    }
                }
            }
            catch (TimeoutException e)
            {
                var FlurryEventName = new Dictionary<string, string>();
                FlurryEventName.Add("Category", "Music");
                FlurryEventName.Add("Wifi", "On");
                Common.TrackError(e);
                errorTitle = Common.GetStringResource(this, Resource.String.error_timeout_title);
                errorSubtitle = Common.GetStringResource(this, Resource.String.error_timeout_subtitle_message);
            }
            catch (WebException wex)
            {
                // For a WebException the subtitle depends on connectivity when the failure is
                // handled. Offline shows the connection-failure text under the common error title;
                // online replaces the title with the timeout title and shows the generic
                // network-failure text.
                errorTitle = Common.GetStringResource(this, Resource.String.commonErrorMessage);
                if (!await Common.IsConnectedToInternet())
                {
                    Common.TrackError(wex);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.commonNetworkConnectionFailureMessage);
                }
                else
                {
                    Common.TrackError(wex);
                    errorTitle = Common.GetStringResource(this, Resource.String.error_timeout_title);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.common_network_fail);
                }
            }
            catch (ApplicationException e)
            {
                Common.TrackError(e);
                errorTitle = Common.GetStringResource(this, Resource.String.error_timeout_title);
                // The exception's own message becomes the subtitle, so its text is what the user
                // reads under the timeout title.
                errorSubtitle = e.Message;
            }
            catch (Exception e)
            {
                Common.TrackError(e);
                errorTitle = Common.GetStringResource(this, Resource.String.error_timeout_title);
                errorSubtitle = Common.GetStringResource(this, Resource.String.commonSomethingWentWrongErrorMessage);
            }
            // Posted with RunOnUiThread because HandlePostErrorState changes views.
            if (!string.IsNullOrEmpty(errorSubtitle))
            {
                RunOnUiThread(() =>
                {
                    HandlePostErrorState(errorTitle, errorSubtitle);

                });
            }

        }

        /// <summary>
        /// One-time view setup: resolves the selectable-item background, tints the refresh button,
        /// loads manifest metadata, and gives each product list its own horizontal LayoutManager.
        /// </summary>
        private void SetupActivity()
        {
            int[] attrs = new int[] { Android.Resource.Attribute.SelectableItemBackground };
            // The TypedArray must be recycled after reading. Index 0 refers to the single
            // attribute requested, and 0 comes back when the theme does not define it.
            TypedArray ta = this.ObtainStyledAttributes(attrs);
            backGroundResource = ta.GetResourceId(0, 0);
            ta.Recycle();

            // The refresh-button tint is applied only on API level 21 and above.
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                btnRefresh.Background.SetColorFilter(Color.ParseColor("#63A0FC"), PorterDuff.Mode.SrcIn);
            }

            // Manifest metadata is loaded into the inherited bundle field only when it is still
            // empty.
            if (bundle == null)
            {
                bundle = this.PackageManager.GetApplicationInfo(this.PackageName, PackageInfoFlags.MetaData).MetaData;
            }

            PreferenceManager.GetDefaultSharedPreferences(this);
            // Three separate managers are needed because a LayoutManager can be attached to only
            // one RecyclerView. Each scrolls horizontally and is not reversed.
            layoutManagerHotProduct = new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false);
            layoutManagerTopSeller = new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false);
            layoutManagerMostwanted = new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false);
            recyclerViewHotProduct.SetLayoutManager(layoutManagerHotProduct);
            recyclerViewTopSeller.SetLayoutManager(layoutManagerTopSeller);
            recyclerViewMostWanted.SetLayoutManager(layoutManagerMostwanted);
        }

        public void OnSearchBarClick(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(SearchActivity));
            this.StartActivity(intent);
        }

        /// <summary>
        /// Hides the error panel, shows the spinner and restarts the whole chain from the banners.
        /// If loading fails again, HandlePostErrorState brings the panel back.
        /// </summary>
        public async void OnRefreshButtonClick(object sender, EventArgs e)
        {
            errorLayout.Visibility = ViewStates.Gone;
            progressBar.Visibility = ViewStates.Visible;
            GetBannerDataFromCms();
        }

        public void OntxtMoreClick(object sender, EventArgs e)
        {
            Intent intent = new Intent(Application.Context, typeof(BlogActivity));
            this.StartActivity(intent);
        }

        /// <summary>
        /// Closing the announcement hides it, marks it completed for the current country in
        /// preferences, and stamps AnnouncementHoursShown. GetAnnouncementData clears the completed
        /// flag again once that stamp is older than AnnouncementFrequency hours.
        /// </summary>
        public void OnAnnouncementCrossClick(object sender, EventArgs e)
        {
            announcementRelativeLayout.Visibility = ViewStates.Gone;
            PreferenceHelper.With(this).PutBoolean(IxtaLialication.Current.CountryCode + "isAnnouncementCompleted", true);
            var newMetaData = new JalteNorMetaData() { Key = "AnnouncementHoursShown", Value = DateTime.Now.ToString() };
            App.Database.SaveJalteNorMetaData(newMetaData);
        }
        /// <summary>
        /// Runs on the timer's pool thread, so page changes are posted to the UI thread. Example
        /// with 4 banners: from page 2 it moves to 3, and from page 3 (3 &gt;= 4 - 1) it wraps to
        /// 0, animating both moves.
        /// </summary>
        public void OnBannerTimerExpired(object sender, ElapsedEventArgs e)
        {
            if (continueBannerLoading)
            {
                if (pager.CurrentItem >= homeScreenBannerList.Count() - 1)
                {
                    // Wraps to the first page. This branch is also taken when the list is empty,
                    // since Count() - 1 is then -1 and any position is at or above it.
                    RunOnUiThread(() => { pager.SetCurrentItem(0, true); });
                }
                else
                {
                    RunOnUiThread(() => {
                        pager.SetCurrentItem(pager.CurrentItem + 1, true);
                    });

                }
            }
        }

        public void OnPageScrollStateChanged(int state)
        {
        }

        /// <summary>
        /// The only page callback that does work. It keeps pos in step with the page on screen,
        /// whether the user swiped or the timer moved it.
        /// </summary>
        public void OnPageSelected(int position)
        {
            pos = position;
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
        }


        /// <summary>
        /// Takes a just-fetched banner list or null, swaps in the cached copy or starts a fetch as
        /// the existing comment describes, and drops the excluded entries. It then wires a fresh
        /// adapter, touch listener, page listener and indicator to the pager and starts the product
        /// chain. isHomeScreenLoadedCompletely is cleared at the start; only GetBlogsData sets it
        /// true again, at the end of the chain.
        /// </summary>
        private async void SetBannerData(List<HomeScreenBanner> homeScreenBannerList)
        {
            var errorTitle = "";
            var errorSubtitle = "";
            // Assigns the inherited preferenceHelper, which this method and GetNetworkData use to
            // read the banner cache.
            preferenceHelper = PreferenceHelper.With(this);
            try
            {
                PreferenceHelper.With(this).PutBoolean("isHomeScreenLoadedCompletely", false);
                // Only when no list is passed in does a missing cache, an expired stamp or a
                // disabled cache trigger a fresh CMS fetch. The callers pass the list they have just
                // fetched and cached, so it is read back from the cache and no fetch starts again.
                if (homeScreenBannerList == null && (PreferenceHelper.With(this).GetString("homeScreenBannerCache", null) == null || checkExpiration("homeScreenBannerCacheExpirationTime") || IxtaLialication.Current.AppSettings.isCacheDisabled))
                {
                    // The fetch is not awaited. This call carries on with the list still null,
                    // while the fetch, if it succeeds, calls back in with its own list.
                    GetBannerDataFromCms();
                }
                else
                {
                    homeScreenBannerList = JsonConvert.DeserializeObject<List<HomeScreenBanner>>(preferenceHelper.GetString("homeScreenBannerCache", null));
                }

                // A null or empty list skips the filter and goes to the adapter as it is.
                if(homeScreenBannerList != null && homeScreenBannerList.Count > 0)
                {
                    // These two entries are dropped by exact BannerData match, ignoring case,
                    // whatever source the list came from. A banner whose BannerData is null is
                    // kept.
                    homeScreenBannerList.RemoveAll(x => string.Equals(x.BannerData, "tag:blogger.com,1999:blog-1918688228918285001.post-6031929745670318148", StringComparison.OrdinalIgnoreCase) || string.Equals(x.BannerData, "tag:blogger.com,1999:blog-1918688228918285001.post-612660473180577884", StringComparison.OrdinalIgnoreCase));
                }
                // A new adapter and new listeners are attached on every call. The pager field is
                // assigned only inside the UI-thread block below.
                adapter = new FragStateSupport(this.SupportFragmentManager, homeScreenBannerList);
                RunOnUiThread(() =>
                {
                    pager = FindViewById<ViewPager>(Resource.Id.viewpager_main);
                    pager.Adapter = adapter;
                    // The touch listener receives the timer instance current at this moment,
                    // together with the filtered banner list.
                    pager.SetOnTouchListener(new BannerPagerOnTouchListener(bannerTimer, this, homeScreenBannerList));
                    pager.AddOnPageChangeListener(this);
                    // Binds the page dots to this pager with snapping turned on.
                    CirclePageIndicator titlePageIndicator = FindViewById<CirclePageIndicator>(Resource.Id.pageIndicatorView);
                    titlePageIndicator.SetViewPager(pager);
                    titlePageIndicator.SetSnap(true);
                });

                Common.RefreshWishList();
                // Starts the section chain: hot products, then top sellers, most wanted and blogs,
                // each started by the one before.
                GetHotProductData();
            }
            catch (TimeoutException e)
            {
                var FlurryEventName = new Dictionary<string, string>();
                FlurryEventName.Add("Category", "Music");
                FlurryEventName.Add("Wifi", "On");
                Common.TrackError(e);
                errorTitle = Common.GetStringResource(this, Resource.String.error_timeout_title);
                errorSubtitle = Common.GetStringResource(this, Resource.String.error_timeout_subtitle_message);
            }
            catch (WebException wex)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.commonErrorMessage);
                if (!await Common.IsConnectedToInternet())
                {
                    Common.TrackError(wex);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.commonNetworkConnectionFailureMessage);
                }
                else
                {
                    Common.TrackError(wex);
                    errorTitle = Common.GetStringResource(this, Resource.String.error_timeout_title);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.common_network_fail);
                }
            }
            catch (ApplicationException e)
            {
                Common.TrackError(e);
                errorTitle = Common.GetStringResource(this, Resource.String.error_timeout_title);
                errorSubtitle = e.Message;
            }
            catch (Exception e)
            {
                Common.TrackError(e);
                errorTitle = Common.GetStringResource(this, Resource.String.error_timeout_title);
                errorSubtitle = Common.GetStringResource(this, Resource.String.commonSomethingWentWrongErrorMessage);
            }
            if (!string.IsNullOrEmpty(errorSubtitle))
            {
                RunOnUiThread(() =>
                {
                    HandlePostErrorState(errorTitle, errorSubtitle);
                });
            }
        }

        private void BannerDataWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Background refresh of every cache. It reads the banner cache (calling
        /// GetBannerDataFromCms when that yields null), then fetches hot products, top sellers,
        /// most wanted and the blog feed in turn, writing each JSON copy with a fresh timestamp. It
        /// updates no views; the sections pick up these copies the next time they read from cache.
        /// The first exception ends the remaining fetches and is only tracked.
        /// </summary>
        private async void GetNetworkData(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Overwrites the homeScreenBannerList field, which the banner timer uses for its
                // wrap check.
                homeScreenBannerList = JsonConvert.DeserializeObject<List<HomeScreenBanner>>(preferenceHelper.GetString("homeScreenBannerCache", null));
                if (homeScreenBannerList == null)
                {
                    GetBannerDataFromCms();
                }
                // Same request as the network path of GetHotProductData: HomeRepository with the
                // Normal data type.
                var hotProducts = await HomeRepository.GetHomeScreenData(HomeScreenDataType.Normal);
                if (hotProducts != null)
                {
                    var HotResponse = JsonConvert.SerializeObject(hotProducts.Response.HomeData.BoxList);
                    PreferenceHelper.With(this).PutString("hotProductsCache", HotResponse);
                    PreferenceHelper.With(this).PutString("hotProductsCacheExpirationTime", DateTime.Now.ToString());
                }
                var topSellers = await RepositoryHelper.PerformTask("topSellers", this);
                if (topSellers != null)
                {
                    var jsonResponse = JsonConvert.SerializeObject(topSellers.Response.HomeData.BoxList);
                    PreferenceHelper.With(this).PutString("topSellersCache", jsonResponse);
                    PreferenceHelper.With(this).PutString("topSellersCacheExpirationTime", DateTime.Now.ToString());
                }
                var mostWanted = await RepositoryHelper.PerformTask("mostWanted", this);
                if (mostWanted != null)
                {
                    var jsonResponse = JsonConvert.SerializeObject(mostWanted.Response.HomeData.BoxList);
                    PreferenceHelper.With(this).PutString("mostWantedCache", jsonResponse);
                    PreferenceHelper.With(this).PutString("mostWantedCacheExpirationTime", DateTime.Now.ToString());
                }
                // Requested with the same arguments, 0 and 3, as GetBlogsData.
                blogFeedData = await ContentRepository.GetBlogFeeds(0, 3);
                if (blogFeedData != null)
                {
                    var blogResponse = JsonConvert.SerializeObject(blogFeedData.Posts);
                    PreferenceHelper.With(this).PutString("blogFeedDataCache", blogResponse);
                    PreferenceHelper.With(this).PutString("blogFeedDataCacheExpirationTime", DateTime.Now.ToString());
                }
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
            }
        }

        /// <summary>
        /// Decides whether to show the announcement from two stamps in local metadata and a
        /// per-country preference flag. The flag is cleared when the last close
        /// (AnnouncementHoursShown) is older than AnnouncementFrequency hours. If the last display
        /// (AnnouncementShown) is older than that, the announcement is shown regardless of the
        /// flag; otherwise, or when it was never displayed, it is shown only while the flag is
        /// unset. Example with a frequency of 24: closed 30 hours ago and displayed 2 hours ago,
        /// the flag is cleared and the dialog is requested.
        /// </summary>
        public static async void GetAnnouncementData()
        {
            try
            {
                var newMetaData = App.Database.GetJalteNorMetaData("AnnouncementHoursShown");
                if (newMetaData != null)
                {
                    // Static, so it relies on the static context that FindControls set in some
                    // instance.
                    if ((DateTime.Now - Convert.ToDateTime(newMetaData.Value)).TotalHours > IxtaLialication.Current.AppSettings.AnnouncementFrequency)
                    {
                        PreferenceHelper.With(context).PutBoolean(IxtaLialication.Current.CountryCode + "isAnnouncementCompleted", false);
                    }
                }

                // AnnouncementShown holds the last time content was actually displayed;
                // showAnnouncementDialog writes it.
                var isShown = App.Database.GetJalteNorMetaData("AnnouncementShown");
                if (isShown != null)
                {
                    if ((DateTime.Now - Convert.ToDateTime(isShown.Value)).TotalHours > IxtaLialication.Current.AppSettings.AnnouncementFrequency)
                    {
                        showAnnouncementDialog(context);
                    }
                    else if (PreferenceHelper.With(context).GetBoolean(IxtaLialication.Current.CountryCode + "isAnnouncementCompleted", false) == false)
                    {
                        showAnnouncementDialog(context);
                    }
                }
                else if (PreferenceHelper.With(context).GetBoolean(IxtaLialication.Current.CountryCode + "isAnnouncementCompleted", false) == false)
                {
                    showAnnouncementDialog(context);
                }

            }
            catch (TimeoutException e)
            {
                Common.TrackError(e);
            }
            catch (WebException)
            {
                //ignored 
            }
            catch (ApplicationException e)
            {
                Common.TrackError(e);
            }
            catch (Exception e)
            {
                Common.TrackError(e);
            }
        }

        /// <summary>
        /// Fetches the site/announcement content and, on the UI thread, shows the announcement bar
        /// only when the first returned item has non-empty content. The text is set only if that
        /// item's key matches, and empty or missing content hides the bar. A WebException is
        /// dropped without tracking; other failures are only tracked, leaving the bar as it was.
        /// </summary>
        public static async void showAnnouncementDialog(HomeActivity context)
        {
            var keys = new List<string>();
            keys.Add("site/announcement");

            try
            {
                var contentData = await ContentRepository.GetContent(keys, 5);
                // A null context, meaning no instance has run FindControls yet, skips the display
                // entirely.
                if (contentData != null && context != null)
                {
                    context.RunOnUiThread(() =>
                    {
                        if (contentData.Any() && !string.IsNullOrEmpty(contentData.First().content?.ToString()))
                        {
                            announcementRelativeLayout.Visibility = ViewStates.Visible;

                            if (contentData[0].contentKey.Equals("site/announcement"))
                            {
                                txtAnnouncement.Text = contentData.First().content.ToString() ?? "";
                            }
                            // Written only when content was shown, so an empty announcement does
                            // not restart the frequency window.
                            var isShown = new JalteNorMetaData() { Key = "AnnouncementShown", Value = DateTime.Now.ToString() };
                            App.Database.SaveJalteNorMetaData(isShown);
                        }
                        else
                        {
                            announcementRelativeLayout.Visibility = ViewStates.Gone;
                        }
                    });
                }
            }
            catch (TimeoutException e)
            {
                Common.TrackError(e);
            }
            catch (WebException)
            {
                //ignored 
            }
            catch (ApplicationException e)
            {
                Common.TrackError(e);
            }
            catch (Exception e)
            {
                Common.TrackError(e);
            }
        }

        /// <summary>
        /// Loads the hot products section from cache or network, records the list for notifyItem,
        /// then starts GetTopSellerData. Both paths reveal the banner frame and hide the spinner.
        /// The network path leaves its cache untouched when any part of the response is null and
        /// shows the no-data view instead. The cache path rebuilds the same nested response shape
        /// from the stored JSON so both paths share the display code. An exception before
        /// GetTopSellerData stops the chain and shows the error panel.
        /// </summary>
        private async void GetHotProductData()
        {
            var errorTitle = "";
            var errorSubtitle = "";
            try
            {
                // The network is used when there is no cached copy, when its stamp is over an hour
                // old or more than an hour in the future, or when caching is disabled. Otherwise
                // the cached JSON is used.
                if (PreferenceHelper.With(this).GetString("hotProductsCache", null) == null || checkExpiration("hotProductsCacheExpirationTime") || IxtaLialication.Current.AppSettings.isCacheDisabled)
                {
                    var hotProducts = await HomeRepository.GetHomeScreenData(HomeScreenDataType.Normal);
                    RunOnUiThread(() =>
                        {
                            bannerFrameLayout.Visibility = ViewStates.Visible;
                            progressBar.Visibility = ViewStates.Gone;
                            if (hotProducts != null &&
                                hotProducts.Response != null &&
                                hotProducts.Response.HomeData != null &&
                                hotProducts.Response.HomeData.BoxList != null)
                            {
                                var hotProductsCacheResponse = JsonConvert.SerializeObject(hotProducts.Response.HomeData.BoxList);
                                lltxtNoDataHotProduct.Visibility = ViewStates.Gone;
                                DisplayProductData(Common.GetStringResource(this, Resource.String.HotProduct), hotProducts.Response.HomeData.BoxList);
                                PreferenceHelper.With(this).PutString("hotProductsCache", hotProductsCacheResponse);
                                PreferenceHelper.With(this).PutString("hotProductsCacheExpirationTime", DateTime.Now.ToString());
                                // Assigned only when data arrived; without data, notifyItem keeps
                                // searching the previous list.
                                HotProductboxes = hotProducts.Response.HomeData.BoxList;
                            }
                            else
                            {
                                // A missing hot products payload leaves
                                // isHomeScreenLoadedCompletely false. The section still shows,
                                // with its no-data view visible.
                                PreferenceHelper.With(this).PutBoolean("isHomeScreenLoadedCompletely", false);
                                lltxtNoDataHotProduct.Visibility = ViewStates.Visible;
                                hotProductsLinearLayout.Visibility = ViewStates.Visible;
                                mainLinearLayout.Visibility = ViewStates.Visible;
                            }
                        });

                        // The chain moves on to top sellers whether or not this section had data;
                        // only an exception stops it.
                        GetTopSellerData();
                }
                else
                {
                    var hotProducts = new HomeScreenRootResposne();
                    hotProducts.Response = new HomeScreenData();
                    var cacheResponse = PreferenceHelper.With(this).GetString("hotProductsCache", null);
                    hotProducts.Response.HomeData = new HomeScreenDataResponse();
                    // The outer check already ensured this cached string is not null. A BoxList
                    // that deserializes to null displays nothing, and the no-data view stays
                    // hidden.
                    hotProducts.Response.HomeData.BoxList = JsonConvert.DeserializeObject<List<NewBox>>(cacheResponse);
                    HotProductboxes = hotProducts.Response.HomeData.BoxList;

                    RunOnUiThread(() =>
                        {
                            bannerFrameLayout.Visibility = ViewStates.Visible;
                            progressBar.Visibility = ViewStates.Gone;

                            if (hotProducts.Response.HomeData != null)
                            {
                                lltxtNoDataHotProduct.Visibility = ViewStates.Gone;
                                if (hotProducts.Response.HomeData.BoxList != null)
                                    DisplayProductData(Common.GetStringResource(this, Resource.String.HotProduct),
                                        hotProducts.Response.HomeData.BoxList);
                            }
                            else
                            {
                                PreferenceHelper.With(this).PutBoolean("isHomeScreenLoadedCompletely", true);
                                lltxtNoDataHotProduct.Visibility = ViewStates.Visible;
                            }
                        });

                    GetTopSellerData();
                }
            }
            catch (TimeoutException e)
            {
                Common.TrackError(e);
                errorTitle = Common.GetStringResource(this, Resource.String.error_timeout_title);
                errorSubtitle = Common.GetStringResource(this, Resource.String.error_timeout_subtitle_message);
            }
            catch (WebException wex)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.commonErrorMessage);
                if (!await Common.IsConnectedToInternet())
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.commonNetworkConnectionFailureMessage);
                }
                else
                {
                    Common.TrackError(wex);
                    errorTitle = Common.GetStringResource(this, Resource.String.error_timeout_title);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.common_network_fail);
                }
            }
            catch (ApplicationException e)
            {
                Common.TrackError(e);
                errorTitle = Common.GetStringResource(this, Resource.String.error_timeout_title);
                errorSubtitle = e.Message;
            }
            catch (Exception e)
            {
                Common.TrackError(e);
                errorTitle = Common.GetStringResource(this, Resource.String.error_timeout_title);
                errorSubtitle = Common.GetStringResource(this, Resource.String.commonSomethingWentWrongErrorMessage);
            }
            if (!string.IsNullOrEmpty(errorSubtitle))
            {
                RunOnUiThread(() =>
                {
                    HandlePostErrorState(errorTitle, errorSubtitle);
                });
            }
        }

        /// <summary>
        /// Same pattern as GetHotProductData for the top sellers list, with the double-product cell
        /// layout, and it continues with GetMostWantedData. Unlike the hot products network path,
        /// this network path neither reveals the banner frame nor hides the spinner, and it writes
        /// the cache before displaying the list.
        /// </summary>
        private async void GetTopSellerData()
        {
            var errorTitle = "";
            var errorSubtitle = "";
            try
            {
                if (PreferenceHelper.With(this).GetString("topSellersCache", null) == null || checkExpiration("topSellersCacheExpirationTime") || IxtaLialication.Current.AppSettings.isCacheDisabled)
                {
                    var topSellers = await RepositoryHelper.PerformTask("topSellers", this);

                    RunOnUiThread(() =>
                    {
                        if (topSellers != null &&
                            topSellers.Response != null &&
                            topSellers.Response.HomeData != null &&
                            topSellers.Response.HomeData.BoxList != null)
                        {
                            var topSellersCacheResponse = JsonConvert.SerializeObject(topSellers.Response.HomeData.BoxList);
                            PreferenceHelper.With(this).PutString("topSellersCache", topSellersCacheResponse);
                            PreferenceHelper.With(this).PutString("topSellersCacheExpirationTime", DateTime.Now.ToString());
                            lltxtNoDataTopSeller.Visibility = ViewStates.Gone;
                            DisplayProductData(Common.GetStringResource(this, Resource.String.TopSellers), topSellers.Response.HomeData.BoxList);
                            topSellerboxes = topSellers.Response.HomeData.BoxList;
                        }
                        else
                        {
                            // With no data the section container is still shown, so its no-data
                            // view is visible.
                            topSellersLinearLayout.Visibility = ViewStates.Visible;
                            lltxtNoDataTopSeller.Visibility = ViewStates.Visible;
                        }
                    });
                    GetMostWantedData();
                }
                else
                {
                    var topSellers = new HomeScreenRootResposne();
                    topSellers.Response = new HomeScreenData();
                    var cacheResponse = PreferenceHelper.With(this).GetString("topSellersCache", null);
                    topSellers.Response.HomeData = new HomeScreenDataResponse();
                    topSellers.Response.HomeData.BoxList = JsonConvert.DeserializeObject<List<NewBox>>(cacheResponse);
                    topSellerboxes = topSellers.Response.HomeData.BoxList;

                    RunOnUiThread(() =>
                    {
                        bannerFrameLayout.Visibility = ViewStates.Visible;
                        progressBar.Visibility = ViewStates.Gone;

                        if (topSellers.Response.HomeData != null)
                        {
                            lltxtNoDataTopSeller.Visibility = ViewStates.Gone;
                            if (topSellers.Response.HomeData.BoxList != null)
                                DisplayProductData(Common.GetStringResource(this, Resource.String.TopSellers), topSellers.Response.HomeData.BoxList);
                        }
                        else
                        {
                            lltxtNoDataTopSeller.Visibility = ViewStates.Visible;
                        }
                    });
                    GetMostWantedData();
                }
            }
            catch (TimeoutException e)
            {
                Common.TrackError(e);
                errorTitle = Common.GetStringResource(this, Resource.String.error_timeout_title);
                errorSubtitle = Common.GetStringResource(this, Resource.String.error_timeout_subtitle_message);
            }
            catch (WebException wex)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.commonErrorMessage);
                if (!await Common.IsConnectedToInternet())
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.commonNetworkConnectionFailureMessage);
                }
                else
                {
                    Common.TrackError(wex);
                    errorTitle = Common.GetStringResource(this, Resource.String.error_timeout_title);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.common_network_fail);
                }
            }
            catch (ApplicationException e)
            {
                Common.TrackError(e);
                errorTitle = Common.GetStringResource(this, Resource.String.error_timeout_title);
                errorSubtitle = e.Message;
            }
            catch (Exception e)
            {
                Common.TrackError(e);
                errorTitle = Common.GetStringResource(this, Resource.String.error_timeout_title);
                errorSubtitle = Common.GetStringResource(this, Resource.String.commonSomethingWentWrongErrorMessage);
            }
            if (!string.IsNullOrEmpty(errorSubtitle))
            {
                RunOnUiThread(() =>
                {
                    HandlePostErrorState(errorTitle, errorSubtitle);
                });
            }
        }

        /// <summary>
        /// The last of the three lists. Its check also counts an expired top sellers stamp as a
        /// reason to refetch, so most wanted is requested again whenever that stamp is over an hour
        /// off. GetBlogsData is called after both branches, so the blogs load whether this section
        /// came from cache or network.
        /// </summary>
        private async void GetMostWantedData()
        {
            var errorTitle = "";
            var errorSubtitle = "";
            try
            {
                if (PreferenceHelper.With(this).GetString("mostWantedCache", null) == null || checkExpiration("mostWantedCacheExpirationTime") || checkExpiration("topSellersCacheExpirationTime") || IxtaLialication.Current.AppSettings.isCacheDisabled)
                {
                    var mostWanted = await RepositoryHelper.PerformTask("mostWanted", this);
                    RunOnUiThread(() =>
                    {
                        if (mostWanted != null &&
                            mostWanted.Response != null &&
                            mostWanted.Response.HomeData != null &&
                            mostWanted.Response.HomeData.BoxList != null)
                        {
                            var jsonResponse = JsonConvert.SerializeObject(mostWanted.Response.HomeData.BoxList);
                            PreferenceHelper.With(this).PutString("mostWantedCache", jsonResponse);
                            PreferenceHelper.With(this).PutString("mostWantedCacheExpirationTime", DateTime.Now.ToString());
                            lltxtNoDataMostWanted.Visibility = ViewStates.Gone;
                            DisplayProductData(Common.GetStringResource(this, Resource.String.MostWantedBoxes), mostWanted.Response.HomeData.BoxList);
                            mostWantedBoxes = mostWanted.Response.HomeData.BoxList;
                        }
                        else
                        {
                            mostWantedLinearLayout.Visibility = ViewStates.Visible;
                            lltxtNoDataMostWanted.Visibility = ViewStates.Visible;
                        }
                    });
                }
                else
                {
                    var mostWanted = new HomeScreenRootResposne();
                    mostWanted.Response = new HomeScreenData();
                    var cacheResponse = PreferenceHelper.With(this).GetString("mostWantedCache", null);
                    mostWanted.Response.HomeData = new HomeScreenDataResponse();
                    mostWanted.Response.HomeData.BoxList = JsonConvert.DeserializeObject<List<NewBox>>(cacheResponse);
                    mostWantedBoxes = mostWanted.Response.HomeData.BoxList;

                    RunOnUiThread(() =>
                    {
                        bannerFrameLayout.Visibility = ViewStates.Visible;
                        progressBar.Visibility = ViewStates.Gone;

                        if (mostWanted.Response.HomeData != null)
                        {
                            lltxtNoDataMostWanted.Visibility = ViewStates.Gone;
                            if (mostWanted.Response.HomeData.BoxList != null)
                                DisplayProductData(Common.GetStringResource(this, Resource.String.MostWantedBoxes), mostWanted.Response.HomeData.BoxList);
                        }
                        else
                        {
                            lltxtNoDataMostWanted.Visibility = ViewStates.Visible;
                        }

                    });
                }
                GetBlogsData();
            }
            catch (TimeoutException e)
            {
                Common.TrackError(e);
                errorTitle = Common.GetStringResource(this, Resource.String.error_timeout_title);
                errorSubtitle = Common.GetStringResource(this, Resource.String.error_timeout_subtitle_message);
            }
            catch (WebException wex)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.commonErrorMessage);
                if (!await Common.IsConnectedToInternet())
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.commonNetworkConnectionFailureMessage);
                }
                else
                {
                    Common.TrackError(wex);
                    errorTitle = Common.GetStringResource(this, Resource.String.error_timeout_title);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.common_network_fail);
                }
            }
            catch (ApplicationException e)
            {
                Common.TrackError(e);
                errorTitle = Common.GetStringResource(this, Resource.String.error_timeout_title);
                errorSubtitle = e.Message;
            }
            catch (Exception e)
            {
                Common.TrackError(e);
                errorTitle = Common.GetStringResource(this, Resource.String.error_timeout_title);
                errorSubtitle = Common.GetStringResource(this, Resource.String.commonSomethingWentWrongErrorMessage);
            }
            if (!string.IsNullOrEmpty(errorSubtitle))
            {
                RunOnUiThread(() =>
                {
                    HandlePostErrorState(errorTitle, errorSubtitle);
                });
            }
        }

        /// <summary>
        /// Blogs section: fetches the feed or reads the cached posts, hands the posts to
        /// DisplayBlogLayoutData and shows the blog container. As in most wanted, an expired top
        /// sellers stamp also forces a fetch. It marks isHomeScreenLoadedCompletely true at the end
        /// even when the fetch returned null, since only an exception skips that line.
        /// </summary>
        private async void GetBlogsData()
        {
            var errorTitle = "";
            var errorSubtitle = "";
            try
            {
                if (PreferenceHelper.With(this).GetString("blogFeedDataCache", null) == null || checkExpiration("blogFeedDataCacheExpirationTime") || checkExpiration("topSellersCacheExpirationTime") || IxtaLialication.Current.AppSettings.isCacheDisabled)
                {
                    blogFeedData = await ContentRepository.GetBlogFeeds(0, 3);
                    if (blogFeedData != null)
                    {
                        var blogResponse = JsonConvert.SerializeObject(blogFeedData.Posts);
                        // This write goes through the inherited prefs editor, and Commit writes
                        // synchronously before returning.
                        var editor = prefs.Edit();
                        editor.PutString("blogFeedDataCache", blogResponse);
                        editor.PutString("blogFeedDataCacheExpirationTime", DateTime.Now.ToString());
                        editor.Commit();
                    }
                }
                else
                {
                    // The cache holds only the Posts list, so a new BlogFeedData is built around
                    // it.
                    blogFeedData = new BlogFeedData();
                    var blogCacheResponse = PreferenceHelper.With(this).GetString("blogFeedDataCache", null);
                    blogFeedData.Posts = JsonConvert.DeserializeObject<List<BlogFeed>>(blogCacheResponse);
                }

                if (blogFeedData != null)
                {
                    blogFeeds = blogFeedData.Posts;
                    // DisplayBlogLayoutData posts its own UI work, so it is called here without
                    // RunOnUiThread. A null Posts list makes its foreach throw, which reaches the
                    // general catch.
                    DisplayBlogLayoutData(Common.GetStringResource(this, Resource.String.txtBlog), blogFeeds);
                    LinearLayout blogsLinearLayout = FindViewById<LinearLayout>(Resource.Id.blogsLinearLayout);
                    RunOnUiThread(() =>
                    {
                        blogsLinearLayout.Visibility = ViewStates.Visible;
                        progressBar.Visibility = ViewStates.Gone;
                    });
                }
                PreferenceHelper.With(this).PutBoolean("isHomeScreenLoadedCompletely", true);
            }
            catch (TimeoutException e)
            {
                Common.TrackError(e);
                errorTitle = Common.GetStringResource(this, Resource.String.error_timeout_title);
                errorSubtitle = Common.GetStringResource(this, Resource.String.error_timeout_subtitle_message);
            }
            catch (WebException wex)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.commonErrorMessage);
                if (!await Common.IsConnectedToInternet())
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.commonNetworkConnectionFailureMessage);
                }
                else
                {
                    Common.TrackError(wex);
                    errorTitle = Common.GetStringResource(this, Resource.String.error_timeout_title);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.common_network_fail);
                }
            }
            catch (ApplicationException e)
            {
                Common.TrackError(e);
                errorTitle = Common.GetStringResource(this, Resource.String.error_timeout_title);
                errorSubtitle = e.Message;
            }
            catch (Exception e)
            {
                Common.TrackError(e);
                errorTitle = Common.GetStringResource(this, Resource.String.error_timeout_title);
                errorSubtitle = Common.GetStringResource(this, Resource.String.commonSomethingWentWrongErrorMessage);
            }
            if (!string.IsNullOrEmpty(errorSubtitle))
            {
                RunOnUiThread(() =>
                {
                    HandlePostErrorState(errorTitle, errorSubtitle);
                });
            }
        }

        /// <summary>
        /// Returns true (expired) when the named stamp is missing, unknown, more than
        /// HOURS_TO_CACHE hours old, or more than that far in the future. Example: stamp 10:00 with
        /// the time now 10:45 gives 0.75 hours, still fresh; at 11:30 it gives 1.5, expired; a
        /// stamp of 13:00 read at 11:00 is 2 hours ahead, expired.
        /// </summary>
        private bool checkExpiration(string Key)
        {
            var expiryTimeDifference = true;
            string cachedTime = null;
            // Only these five keys are looked up. Any other key leaves cachedTime null and so
            // counts as expired.
            switch (Key)
            {
                case "blogFeedDataCacheExpirationTime":
                    cachedTime = PreferenceHelper.With(this).GetString("blogFeedDataCacheExpirationTime", null);
                    break;
                case "homeScreenBannerCacheExpirationTime":
                    cachedTime = PreferenceHelper.With(this).GetString("homeScreenBannerCacheExpirationTime", null);
                    break;
                case "hotProductsCacheExpirationTime":
                    cachedTime = PreferenceHelper.With(this).GetString("hotProductsCacheExpirationTime", null);
                    break;
                case "topSellersCacheExpirationTime":
                    cachedTime = PreferenceHelper.With(this).GetString("topSellersCacheExpirationTime", null);
                    break;
                case "mostWantedCacheExpirationTime":
                    cachedTime = PreferenceHelper.With(this).GetString("mostWantedCacheExpirationTime", null);
                    break;
            }
            // The stamp is parsed with Convert.ToDateTime in the current culture, matching
            // DateTime.Now.ToString at write time. Text that does not parse throws FormatException
            // back to the caller.
            if (string.IsNullOrEmpty(cachedTime))
            {
                expiryTimeDifference = true;
            }
            else if ((DateTime.Now - (Convert.ToDateTime(cachedTime))).TotalHours > HOURS_TO_CACHE || (((Convert.ToDateTime(cachedTime)) - DateTime.Now).TotalHours > HOURS_TO_CACHE))
            {
                expiryTimeDifference = true;
            }
            else
            {
                expiryTimeDifference = false;
            }
            return expiryTimeDifference;
        }

        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Builds a new adapter for the section named by title and attaches it. The title picks the
        /// RecyclerView and the cell layout: single for hot products, double for top sellers,
        /// triple for anything else, which is the most wanted section. Each list keeps five
        /// off-screen item views cached, and its container is made visible. The adapter is also
        /// stored in homeScreenAdapter, replacing the previous section's.
        /// </summary>
        private void DisplayProductData(string title, List<NewBox> boxes)
        {
            if (title == Common.GetStringResource(this, Resource.String.HotProduct))
            {
                RunOnUiThread(() =>
                   {
                        homeScreenAdapter = new HomeScreenAdapter(this, this, boxes, Resource.Layout.horizontal_single_products, recyclerViewHotProduct, Common.GetStringResource(this, Resource.String.HotProduct));
                        recyclerViewHotProduct.SetAdapter(homeScreenAdapter);
                        recyclerViewHotProduct.SetItemViewCacheSize(5);
                        recyclerViewHotProduct.DrawingCacheEnabled = true;
                        LinearLayout hotProductsLinearLayout = FindViewById<LinearLayout>(Resource.Id.llHotProducts);
                        LinearLayout mainLinearLayout = FindViewById<LinearLayout>(Resource.Id.mainLinearLayout);
                        homeScreenAdapter.NotifyDataSetChanged();
                        RunOnUiThread(() =>
                        {
                            hotProductsLinearLayout.Visibility = ViewStates.Visible;
                            mainLinearLayout.Visibility = ViewStates.Visible;
                        });
                   }
                );
            }
            else if (title == Common.GetStringResource(this, Resource.String.TopSellers))
            {
                RunOnUiThread(() =>
                {
                    homeScreenAdapter = new HomeScreenAdapter(this, this, boxes, Resource.Layout.horizontal_double_products, recyclerViewTopSeller, Common.GetStringResource(this, Resource.String.TopSellers));
                    recyclerViewTopSeller.SetAdapter(homeScreenAdapter);
                    recyclerViewTopSeller.SetItemViewCacheSize(5);
                    recyclerViewTopSeller.DrawingCacheEnabled = true;
                    LinearLayout topSellersLinearLayout = FindViewById<LinearLayout>(Resource.Id.topSellersLinearLayout);
                    homeScreenAdapter.NotifyDataSetChanged();
                    RunOnUiThread(() =>
                    {
                        topSellersLinearLayout.Visibility = ViewStates.Visible;
                    });
                });
            }
            else
            {
                RunOnUiThread(() =>
               {
                   homeScreenAdapter = new HomeScreenAdapter(this, this, boxes, Resource.Layout.horizontal_triple_products, recyclerViewMostWanted, Common.GetStringResource(this, Resource.String.MostWantedBoxes));
                   recyclerViewMostWanted.SetAdapter(homeScreenAdapter);
                   recyclerViewMostWanted.SetItemViewCacheSize(5);
                   recyclerViewMostWanted.DrawingCacheEnabled = true;
                   homeScreenAdapter.NotifyDataSetChanged();
                   LinearLayout mostWantedLinearLayout = FindViewById<LinearLayout>(Resource.Id.mostWantedLinearLayout);
                   RunOnUiThread(() =>
                   {
                       mostWantedLinearLayout.Visibility = ViewStates.Visible;
                   });
               });
            }
        }

        /// <summary>
        /// Resets the divider flag and adds one cell per blog post to blogTableRow. Cells are only
        /// ever appended; nothing here removes earlier ones, so a second call adds a second set
        /// beside the first.
        /// </summary>
        private void DisplayBlogLayoutData(string title, List<BlogFeed> Blogboxes)
        {
            RunOnUiThread(() =>
            {
                // Posted before any cell update, so the flag is reset before the first cell is
                // added.
                verticalLeftDividerAdded = false;
            });
            foreach (var boxe in Blogboxes)
            {
                UpdateBlogHomeScreenUI(title, boxe);
            }
        }

        /// <summary>
        /// Inflates one blog cell, sets its title and image, attaches its click listener and adds
        /// it to the shared row between two 6 dp grey dividers, so neighbouring cells end up 12 dp
        /// apart. All the work is posted to the UI thread because the row is a live view.
        /// </summary>
        private void UpdateBlogHomeScreenUI(string title, BlogFeed blogData)
        {
            RunOnUiThread(() =>
            {
                var homeBlogRow = new TableRow(Application.Context);
                // Inflated without a parent, so the cell's layout parameters come from the row it
                // is later added to.
                View blogLayout = LayoutInflater.Inflate(Resource.Layout.home_blog_cell, null, false);
                LinearLayout llBlog = blogLayout.FindViewById<LinearLayout>(Resource.Id.ll_home_blog);
                ImageView blogImage = blogLayout.FindViewById<ImageView>(Resource.Id.blogImageView);
                TextView blogDesc = blogLayout.FindViewById<TextView>(Resource.Id.txtImageDescription);
                blogDesc.Text = blogData.Title;

                if (!string.IsNullOrEmpty(blogData.LargeImage))
                {
                    var image = blogData.LargeImage;
                    // Swaps size tokens in the image address. For example, .../s72-c/pic.jpg
                    // becomes .../s200-c/pic.jpg, and .../s320/pic.jpg becomes .../s400/pic.jpg;
                    // an address with neither token is used unchanged.
                    if (image.Contains("s72-c"))
                    {
                        image = image.Replace("s72-c", "s200-c");
                    }
                    if (image.Contains("s320"))
                    {
                        image = image.Replace("s320", "s400");
                    }

                    ImageLoadHelper.GetInstance().ImageLoad(image, Resource.Drawable.image_load_faild_placeholder, Resource.Drawable.loading_placeholder, blogImage, 2);
                }
                else
                {
                    // Without an image address a fixed default image is loaded, with the same
                    // placeholders.
                    var image = "https://images.shop.example/images/DefaultPress.jpg";
                    ImageLoadHelper.GetInstance().ImageLoad(image, Resource.Drawable.image_load_faild_placeholder, Resource.Drawable.loading_placeholder, blogImage, 2);
                }

                // Each cell gets its own click listener, holding its BlogFeed and this activity.
                llBlog.SetOnClickListener(new HomeBlogCustomClickListener(blogData, this));
                View dividerLeft = new View(Application.Context);
                // The width is 6 dp converted to pixels for this screen, and the height matches
                // the row.
                dividerLeft.LayoutParameters = new TableRow.LayoutParams(Common.GetPixelValueForDp(this, 6f), ViewGroup.LayoutParams.MatchParent);
                dividerLeft.SetBackgroundColor(Color.ParseColor("#ededed"));

                View dividerRight = new View(Application.Context);
                dividerRight.LayoutParameters = new TableRow.LayoutParams(Common.GetPixelValueForDp(this, 6f), ViewGroup.LayoutParams.MatchParent);
                dividerRight.SetBackgroundColor(Color.ParseColor("#ededed"));

                blogTableRow.AddView(dividerLeft);
                blogTableRow.AddView(blogLayout);
                blogTableRow.AddView(dividerRight);
            });
        }

        /// <summary>
        /// Shows the error panel with the given texts and hides the banner and every content
        /// section; the refresh button on that panel restarts loading. Callers post it to the UI
        /// thread. It looks up the views it hides again rather than relying on the fields.
        /// </summary>
        private void HandlePostErrorState(string title, string subTitle)
        {
            progressBar.Visibility = ViewStates.Gone;
            errorLayout = FindViewById<LinearLayout>(Resource.Id.ll_error_layout);
            TextView txtError = FindViewById<TextView>(Resource.Id.txtError);
            TextView txtErrorContent = FindViewById<TextView>(Resource.Id.txtErrorContent);
            txtError.Text = title;
            txtErrorContent.Text = subTitle;
            errorLayout.Visibility = ViewStates.Visible;
            LinearLayout mainLinearLayout = FindViewById<LinearLayout>(Resource.Id.mainLinearLayout);
            LinearLayout mostWantedLinearLayout = FindViewById<LinearLayout>(Resource.Id.mostWantedLinearLayout);
            LinearLayout hotProductsLinearLayout = FindViewById<LinearLayout>(Resource.Id.llHotProducts);
            LinearLayout topSellersLinearLayout = FindViewById<LinearLayout>(Resource.Id.topSellersLinearLayout);
            LinearLayout blogsLinearLayout = FindViewById<LinearLayout>(Resource.Id.blogsLinearLayout);
            FrameLayout bannerFrameLayout = FindViewById<FrameLayout>(Resource.Id.framelayout_pager_main);
            RunOnUiThread(() =>
            {
                mainLinearLayout.Visibility = ViewStates.Gone;
                mostWantedLinearLayout.Visibility = ViewStates.Gone;
                bannerFrameLayout.Visibility = ViewStates.Gone;
                hotProductsLinearLayout.Visibility = ViewStates.Gone;
                topSellersLinearLayout.Visibility = ViewStates.Gone;
                blogsLinearLayout.Visibility = ViewStates.Gone;
            });
        }
    }
}
