using System;
using System.Timers;
using System.Collections.Generic;
using Android.Runtime;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using IxtaLia.Helpers;
using RalriLin;
using Newtonsoft.Json;
using Android.Gms.Common;
using Android.Gms.Location;
using Android.Gms.Tasks;
using Android.Graphics;
using Android.Text.Style;
using IxtaLia.Activities.Checkout;
using System.Globalization;
using RalriLin.EntitiesV1.Boxes;
using static Android.App.ActionBar;
using IxtaLia.Helpers.Models;
using RalriLin.EntitiesV1.Content;
using RalriLin.RepositoriesV1.Content;
using System.ComponentModel;
using IxtaLia.Helpers.AppAnalytics;
using AndroidX.Core.Text;
using Square.Picasso;
using RalriLin.EntitiesV1;
using Android.Util;
using System.Linq;
using TomerGoldst.TooltipsLib;
using Address = Android.Locations.Address;

namespace IxtaLia.ProductListing
{
    /// <summary>
    /// Portrait only; SingleTop means a launch aimed at an instance already on top of the task
    /// reuses it instead of stacking a second copy.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]

    public class ProductStockActivity : Activities.BaseActivity
    {
        ProgressBar progressBar;
        /// <summary>
        /// Built by CreateLocationRequest with a 10-second interval, a 5-second fastest interval
        /// and high accuracy. BuildLocationSettingsRequest and the success listener both read it,
        /// so it must exist before either runs.
        /// </summary>
        public LocationRequest locRequest;
        /// <summary>
        /// Timer period in milliseconds. IdentifyLocation starts the timer, and if no fix has
        /// stopped it 25 seconds later, OnTimedEvent shows the "location not found" snackbar with a
        /// retry action.
        /// </summary>
        private int intervalTime = 25000;
        ListView storesDataListView;
        ImageView myLocationImage;
        TextView textNoDataFoundDesc;
        TextView subTitleText;
        TextView txtClicknCollectBetaHeader;
        TextView txtCollection;
        RalriLin.Member memberDetails;
        /// <summary>
        /// Box key from the intent. It drives the stock fetch, the nearest-store search and the
        /// reservation request, and it is passed to the adapter.
        /// </summary>
        string boxID;
        string errorSubtitle;
        string boxName;
        /// <summary>
        /// Its Elapsed handler is attached in OnResume and detached in OnPause. It is started only
        /// by IdentifyLocation and stopped by a fix, a snackbar, a retry or a pause.
        /// </summary>
        Timer timer;
        /// <summary>
        /// Becomes true once the first stock load ends, whether it succeeded or failed. The
        /// location paths hide the progress bar only when it is true, so they never hide the
        /// spinner of a stock load that is still running.
        /// </summary>
        bool isDataDisplayed;
        bool ShowCollectionFlag;
        /// <summary>
        /// Raw stock rows from the repository. PopulateModel sorts them and copies them into
        /// storeList, and the load sets this back to null when it finishes.
        /// </summary>
        List<RalriLin.EntitiesV1.StockDetailEntities> storeResultList;
        ProductStockAdapter stockLocatorAdapter;
        /// <summary>
        /// Rows of the initial stock load. A tap on the "show all" icon restores this list, and
        /// OnStockLocatorStoreListItemNewClick indexes it when not in search mode.
        /// </summary>
        List<Store> storeList;
        /// <summary>
        /// Rows of the latest nearest-store search, replaced on each search that gets coordinates.
        /// </summary>
        List<Store> searchByLatLongstoreList;

        View searchEditViewVerticalDivider;
        EditText searchEditView;
        const long UPDATE_INTERVAL_IN_MILLISECONDS = 10000;
        const long FASTEST_UPDATE_INTERVAL_IN_MILLISECONDS = 5000;
        /// <summary>
        /// Request code for the runtime permission dialog; OnRequestPermissionsResult matches it
        /// with its literal case 0.
        /// </summary>
        public readonly int RequestLocationId = 0;
        /// <summary>
        /// True while a location lookup is running, so MyLocationClicked ignores further taps. A
        /// fix, a settings or permission refusal, a pause, the snackbar and the stop-updates
        /// completion all clear it.
        /// </summary>
        public bool identifyLocationCalled = false;
        /// <summary>
        /// Tracks whether the collection tooltip is shown, so a second tap on the label dismisses
        /// it instead of stacking another.
        /// </summary>
        public bool isToolTipVisible = false;
        /// <summary>
        /// Price from the "BoxWeSellPrice" extra, 0 when absent, sent as WesellPrice with a
        /// reservation.
        /// </summary>
        double getWeSellValue;
        bool isGooglePlayServicesInstalled;
        public FusedLocationProviderClient mFusedLocationClient;
        public SettingsClient mSettingsClient;
        public LocationCallback mLocationCallback;
        public Android.Locations.Location mCurrentLocation;
        /// <summary>
        /// Request code for the location-settings resolution dialog; OnActivityResult matches it
        /// with its literal case 1.
        /// </summary>
        public int REQUEST_CHECK_SETTINGS = 1;
        private LocationSettingsRequest mLocationSettingsRequest;

        private WebView invisibleRecaptcha;
        private RecaptchaWebViewClient recaptchaWebViewClient;
        private ProgressDialog progressDialog;
        private BackgroundWorker backgroundWorker;
        /// <summary>
        /// Reservation waiting for its reCAPTCHA token. SubmitClickAndCollectRequestAsync sets it,
        /// and ReservedItem attaches the token to it and sends it from the background worker.
        /// </summary>
        private ClicknCollectBeta clicknCollectGlobalBeta;
        /// <summary>
        /// CMS content of the last reservation popup, kept only when a fetch returns a list. It is
        /// sent to the thank-you screen as JSON.
        /// </summary>
        List<RalriLin.EntitiesV1.Content.Content> globalContentData;
        /// <summary>
        /// Receives fused location results, stores the latest fix on the activity and calls
        /// UpdateLocationUi. That method stops updates, so in practice only the first fix of a
        /// lookup starts a search.
        /// </summary>
        public class LocationCallbackClass : LocationCallback
        {
            public ProductStockActivity Activity { get; set; }
            public override void OnLocationResult(LocationResult locationResult)
            {
                base.OnLocationResult(locationResult);
                Activity.mCurrentLocation = locationResult.LastLocation;
                Activity.UpdateLocationUi();
            }
        }
        /// <summary>
        /// List mode passed to the adapter: 1 when click and collect is on, 2 when only click and
        /// reserve is on, 0 when neither is on.
        /// </summary>
        int getListType = 0;
        protected override int layoutResource
        {
            get { return Resource.Layout.StockLocatorList; }
        }

        protected override string screenName
        {
            get { return "Stock Locator Screen"; }
        }

        /// <summary>
        /// Tells GetNearestStoresByNameOrPostcode whether its query is typed text to geocode or a
        /// "lat,long" pair to split. RetrySearch reads it to rebuild the same kind of query.
        /// </summary>
        bool searchedByLatLong = false;

        /// <summary>
        /// The order matters: the adapter in InitVariables needs boxName and boxID from the intent,
        /// and both InitVariables and SetupActivity touch views bound by FindControls. The stock
        /// load waits for the tooltip fetch, which catches every exception, so a failed tooltip
        /// fetch never blocks the list.
        /// </summary>
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            GetIntentData();

            FindControls();

            InitVariables();

            SetupActivity();

            await GetTooltipContent();

            await GetStoreStockDetailsByBoxID(boxID);
        }


        protected override void OnResume()
        {
            base.OnResume();
            // Every handler attached here is detached in OnPause, so each resume adds exactly one
            // subscription and repeated pause and resume cycles never fire a handler twice.
            timer.Elapsed += OnTimedEvent;
            searchEditView.EditorAction += HandleEditorAction;

            if (myLocationImage != null)
            {
                myLocationImage.Click += MyLocationClicked;
            }

            if (storesDataListView != null)
            {
                storesDataListView.ItemClick += OnStockLocatorStoreListItemClick;
            }
            if (txtCollection != null)
            {
                txtCollection.Click += TxtCollection_Click;
            }
        }

        TomerGoldst.TooltipsLib.ToolTipsManager mToolTipsManager;
        String tooltipText;
        Android.Widget.FrameLayout FrameLayout;
        /// <summary>
        /// Toggles a black, bold tooltip with an arrow above the collection label, drawn inside
        /// FrameLayout. Until GetTooltipContent has stored text, a tap does nothing; a second tap
        /// dismisses every tooltip the manager shows.
        /// </summary>
        private void TxtCollection_Click(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(tooltipText))
                {
                    Java.Lang.ICharSequence msg = new Java.Lang.String(tooltipText);
                    TomerGoldst.TooltipsLib.ToolTip.Builder builder = new TomerGoldst.TooltipsLib.ToolTip.Builder(this, txtCollection, FrameLayout, msg, TomerGoldst.TooltipsLib.ToolTipPosition.Above);

                    if (!isToolTipVisible)
                    {
                        builder.WithArrow(true);
                        builder.SetTypeface(Android.Graphics.Typeface.DefaultBold);
                        builder.SetBackgroundColor(Android.Graphics.Color.Black);
                        builder.SetPosition(TomerGoldst.TooltipsLib.ToolTipPosition.Above);
                        builder.SetAlign(TomerGoldst.TooltipsLib.ToolTipAlign.ArrowCenter);
                        builder.SetGravity(TomerGoldst.TooltipsLib.ToolTipGravity.Center);
                        mToolTipsManager.Show(builder.Build());
                        isToolTipVisible = true;
                    }
                    else
                    {
                        mToolTipsManager.DismissAll();
                        isToolTipVisible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
            }
        }

        /// <summary>
        /// Fetches one CMS key and keeps its text only when the first returned item has that key
        /// and non-empty content. A WebException is dropped without tracking and other failures are
        /// tracked; in both cases tooltipText stays null, so the label tap does nothing.
        /// </summary>
        async System.Threading.Tasks.Task GetTooltipContent()
        {
            List<Content> contentData;
            List<string> Cmskeys = new List<string>();
            Cmskeys.Add("pdp/cnc/tooltip");

            try
            {
                contentData = await ContentRepository.GetContent(Cmskeys, 5);
                if (contentData != null && contentData.Count > 0)
                {
                    // The field is written on the UI thread, the same thread that reads it in
                    // TxtCollection_Click.
                    RunOnUiThread(() =>
                    {
                        if (!string.IsNullOrEmpty(contentData.First().content?.ToString()) && contentData[0].contentKey.Equals("pdp/cnc/tooltip"))
                        {
                            tooltipText = contentData.First().content.ToString();
                        }
                    });
                }
            }
            catch (TimeoutException ex)
            {
                Common.TrackError(ex);
            }
            catch (System.Net.WebException)
            {
            }
            catch (ApplicationException ex)
            {
                Common.TrackError(ex);
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
            }
        }

        protected override void OnRestart()
        {
            base.OnRestart();
        }

        protected override void OnStop()
        {
            base.OnStop();
        }

        // A lookup still running when the screen closes stops its location updates here.
        protected override void OnDestroy()
        {
            base.OnDestroy();
            mFusedLocationClient.RemoveLocationUpdates(mLocationCallback);
        }
        /// <summary>
        /// Mirrors OnResume by detaching each handler. It also stops the timer, so no snackbar
        /// appears while the screen is hidden, and clears identifyLocationCalled, so a lookup cut
        /// short by leaving does not block the next tap.
        /// </summary>
        protected async override void OnPause()
        {
            base.OnPause();
            timer.Elapsed -= OnTimedEvent;
            searchEditView.EditorAction -= HandleEditorAction;
            if (myLocationImage != null)
            {
                myLocationImage.Click -= MyLocationClicked;
            }

            if (storesDataListView != null)
            {
                storesDataListView.ItemClick -= OnStockLocatorStoreListItemClick;
            }

            timer.Stop();
            if (isDataDisplayed)
            {
                progressBar.Visibility = ViewStates.Invisible;
            }
            identifyLocationCalled = false;

            if (txtCollection != null)
            {
                txtCollection.Click -= TxtCollection_Click;
            }
        }

        /// <summary>
        /// Missing extras leave boxID and boxName null, the price 0 and the collection flag false.
        /// A null boxName picks the stock-locator subtitle in SetupActivity, and a null or empty
        /// boxID makes the nearest-store search skip the repository.
        /// </summary>
        private void GetIntentData()

        {
            boxID = Intent.GetStringExtra("BoxID");
            boxName = Intent.GetStringExtra("BoxName");
            getWeSellValue = Intent.GetDoubleExtra("BoxWeSellPrice", 0);
            ShowCollectionFlag = Intent.GetBooleanExtra("ShowCollection", false);
        }

        private void FindControls()
        {
            subTitleText = FindViewById<TextView>(Resource.Id.subTitleText);
            progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
            searchEditView = FindViewById<EditText>(Resource.Id.searchEditView);
            myLocationImage = FindViewById<ImageView>(Resource.Id.myLocationImage);
            storesDataListView = FindViewById<ListView>(Resource.Id.storesDataListView);
            textNoDataFoundDesc = FindViewById<TextView>(Resource.Id.textNoDataFoundDesc);
            searchEditViewVerticalDivider = FindViewById<View>(Resource.Id.searchEditViewVerticalDivider);
            invisibleRecaptcha = FindViewById<WebView>(Resource.Id.invisibleRecaptcha);
            txtClicknCollectBetaHeader = FindViewById<TextView>(Resource.Id.txtClicknCollectBetaHeader);
            txtCollection = FindViewById<TextView>(Resource.Id.txtCollection);
            FrameLayout = FindViewById<Android.Widget.FrameLayout>(Resource.Id.frameLayoutTemp);
        }

        private void InitVariables()
        {

            // Created stopped. System.Timers.Timer repeats by default, which is why
            // DisplayLocationSnackbar stops it on the first elapse.
            timer = new System.Timers.Timer() { Interval = intervalTime };
            // Click and collect takes priority: when both settings are on, the collection label
            // shows, the beta header hides and the list type is 1.
            if (IxtaLialication.Current.AppSettings.IsClickandCollectEnabled)
            {
                txtClicknCollectBetaHeader.Visibility = ViewStates.Gone;
                txtCollection.Visibility = ViewStates.Visible;
                getListType = 1;

            }
            else if (IxtaLialication.Current.AppSettings.IsClickAndReserveEnabled)
            {
                txtClicknCollectBetaHeader.Visibility = ViewStates.Visible;
                txtCollection.Visibility = ViewStates.Gone;
                getListType = 2;
            }
            else
            {
                txtClicknCollectBetaHeader.Visibility = ViewStates.Gone;
                txtCollection.Visibility = ViewStates.Gone;
                getListType = 0;
            }

            storeResultList = new List<StockDetailEntities>();

            // One adapter serves the screen for its whole life. Every refresh, whether the initial
            // list, a search result or "show all", goes through ClearData and FeedData on this
            // instance, followed by NotifyDataSetChanged.
            stockLocatorAdapter = new ProductStockAdapter(this, this, boxName, boxID, getListType);
            storesDataListView.Adapter = stockLocatorAdapter;

            // CreateLocationRequest must run before BuildLocationSettingsRequest, because the
            // builder adds locRequest to the settings request.
            mFusedLocationClient = LocationServices.GetFusedLocationProviderClient(this);
            mSettingsClient = LocationServices.GetSettingsClient(this);
            CreateLocationCallback();
            CreateLocationRequest();
            BuildLocationSettingsRequest();

            // Shared by the reservation dialog, the reCAPTCHA client and the send. It is not
            // cancelable, so the user cannot close it while a request is in flight; each path
            // dismisses it explicitly.
            progressDialog = new ProgressDialog(this);
            progressDialog.Indeterminate = false;
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressDialog.SetCancelable(false);
            progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.please_wait));

            // DoWork runs ReservedItem with the reCAPTCHA token as its argument. The WebView
            // client starts the worker only when it is not busy, so only one send runs at a time.
            backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = false };
            backgroundWorker.DoWork += ReservedItem;
            backgroundWorker.RunWorkerCompleted += RunWorkerCompleted;
            mToolTipsManager = new ToolTipsManager();
        }
        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            System.Console.WriteLine("Completed");
        }
        /// <summary>
        /// Receives the token that RecaptchaWebViewClient passes to RunWorkerAsync, stores it on
        /// the pending reservation and sends that reservation with the stored CMS content.
        /// </summary>
        private async void ReservedItem(object sender, DoWorkEventArgs e)
        {
            string token = (string)e.Argument;
            clicknCollectGlobalBeta.ReCaptchaToken = token;
            await sendClicknCollectDetails(clicknCollectGlobalBeta, globalContentData);

        }

        public void CreateLocationCallback()
        {
            mLocationCallback = new LocationCallbackClass
            {
                Activity = this
            };
        }

        /// <summary>
        /// Runs on each fix. It clears the lookup flag, stops the timer so the snackbar cannot
        /// appear, and stops updates. Then, when neither coordinate is exactly zero, it searches by
        /// location. The en-US culture keeps "." as the decimal mark, so the comma only separates
        /// the pair: 51.5074 and -0.1278 become "51.5074,-0.1278", which the search splits at the
        /// comma.
        /// </summary>
        void UpdateLocationUi()
        {
            identifyLocationCalled = false;
            timer.Stop();
            if (isDataDisplayed)
            {
                progressBar.Visibility = ViewStates.Invisible;
            }
            StopLocationUpdates();
            if (mCurrentLocation.Latitude != 0 && mCurrentLocation.Longitude != 0)
            {
                string latlong = mCurrentLocation.Latitude.ToString(new CultureInfo("en-US")) + "," + mCurrentLocation.Longitude.ToString(new CultureInfo("en-US"));
                searchedByLatLong = true;
                // Not awaited; the search handles its own errors and progress bar.
                GetNearestStoresByNameOrPostcode(latlong, boxID);
            }
        }

        /// <summary>
        /// The reserve-list subtitle needs both click and reserve enabled and a box name; otherwise
        /// the stock-locator title shows. The last saved search keyword is put back in the box but
        /// not searched, and the keyboard starts hidden.
        /// </summary>
        private void SetupActivity()
        {
            subTitleText.Text = (IxtaLialication.Current.AppSettings.IsClickAndReserveEnabled && (boxName != null)) ? Common.GetStringResource(this, Resource.String.BoxDeatils_ReserveList) : Common.GetStringResource(this, Resource.String.StockLocatorTitle);

            this.Window.SetSoftInputMode(SoftInput.StateHidden);

            searchEditView.AddTextChangedListener(new OnEditTextChangeListener(searchEditView, myLocationImage, searchEditViewVerticalDivider));

            if (!string.IsNullOrEmpty(Common.GetStoreSearchedKeywordInPreferences(this)))
            {
                searchEditView.SetText(Common.GetStoreSearchedKeywordInPreferences(this), TextView.BufferType.Normal);
            }

            // Cached for the location paths: without Play services IdentifyLocation goes straight
            // to the snackbar, and MyLocationClicked skips rebuilding the settings request.
            isGooglePlayServicesInstalled = Common.IsPlayServicesAvailable(this);
            if (isGooglePlayServicesInstalled)
            {
                CreateLocationRequest();
            }
        }

        /// <summary>
        /// False means the icon finds the user's location; true means a tap restores storeList. The
        /// stop-updates completion listener sets it true, which normally lands after the location
        /// search has swapped the icon, so the next tap shows every store again.
        /// </summary>
        bool showAllStores = false;
        /// <summary>
        /// Either starts a location lookup or, in "show all" mode, puts the original stock list
        /// back and resets the icon. Taps during a running lookup do nothing.
        /// </summary>
        private async void MyLocationClicked(object sender, EventArgs e)
        {
            if (!showAllStores)
            {
                if (isGooglePlayServicesInstalled)
                {
                    // The settings request is rebuilt from locRequest on each tap while Play
                    // services are present.
                    BuildLocationSettingsRequest();
                }
                if (!identifyLocationCalled)
                {
                    try
                    {
                        // Set before the asynchronous settings check so that a second tap while it
                        // runs is ignored.
                        identifyLocationCalled = true;
                        if (mLocationSettingsRequest != null)
                        {
                            progressBar.Visibility = ViewStates.Visible;
                            // The settings check runs asynchronously. On success the listener,
                            // created without a copied flag, asks for updates at once when fine
                            // location is granted or requests the permission otherwise. On failure
                            // the listener may show the system dialog, whose answer comes back
                            // through OnActivityResult.
                            var task = mSettingsClient.CheckLocationSettings(mLocationSettingsRequest);
                            task.AddOnSuccessListener(this, new StartLocationUpdatesOnSuccessListener
                            {
                                Activity = this,
                            });
                            task.AddOnFailureListener(this, new StartLocationUpdatesOnFailureListener
                            {
                                Activity = this
                            });
                        }
                        else
                        {
                            // A null settings request cannot be checked, so the lookup ends at
                            // once with the "location not found" snackbar.
                            identifyLocationCalled = false;
                            if (isDataDisplayed)
                            {
                                progressBar.Visibility = ViewStates.Invisible;
                            }
                            Google.Android.Material.Snackbar.Snackbar.Make(storesDataListView, Common.GetStringResource(this, Resource.String.UnidentifiedLocationMessage), Google.Android.Material.Snackbar.Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.commonErrorDismiss), v => { Common.HideSnackBar(); }).Show();
                        }

                    }
                    catch (Exception)
                    {
                        identifyLocationCalled = false;
                        if (isDataDisplayed)
                        {
                            progressBar.Visibility = ViewStates.Invisible;
                        }
                        Google.Android.Material.Snackbar.Snackbar.Make(storesDataListView, Common.GetStringResource(this, Resource.String.UnidentifiedLocationMessage), Google.Android.Material.Snackbar.Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.commonErrorDismiss), v => { Common.HideSnackBar(); }).Show();
                    }
                }
            }
            else
            {
                try
                {
                    // With no stored stock list the tap leaves the icon and mode unchanged.
                    if ((storeList != null) && (storeList.Count > 0))
                    {
                        stockLocatorAdapter.ClearData();
                        stockLocatorAdapter.FeedData(storeList, false);

                        RunOnUiThread(() =>
                        {
                            stockLocatorAdapter.NotifyDataSetChanged();
                            HideKeyboard(storesDataListView);
                        });
                        myLocationImage.SetImageResource(Resource.Drawable.findMyLocation);
                        showAllStores = false;
                    }
                }
                catch (Exception ex)
                {
                    Common.TrackError(ex);
                }
            }
        }
        /// <summary>
        /// Removes the callback registered for updates. Once removal completes, whether it
        /// succeeded or not, the listener clears the lookup flag and switches the icon tap to "show
        /// all".
        /// </summary>
        public void StopLocationUpdates()
        {
            mFusedLocationClient.RemoveLocationUpdates(mLocationCallback)
                .AddOnCompleteListener(this, new StopLocationUpdatesOnCompleteListener
                {
                    Activity = this
                });
        }

        /// <summary>
        /// Clears the error text and hides both the list and the no-data text, then fetches. A
        /// non-empty result is sorted into storeList and shown; an empty one shows the no-data
        /// text. Any non-null result is fed to the adapter. The parameter hides the field of the
        /// same name, and reloadStock captures the parameter.
        /// </summary>
        private async System.Threading.Tasks.Task GetStoreStockDetailsByBoxID(string boxID)
        {
            errorSubtitle = "";
            textNoDataFoundDesc.Visibility = ViewStates.Gone;
            storesDataListView.Visibility = ViewStates.Gone;

            storeResultList = new List<StockDetailEntities>();
            // Every failure's "try again" loads the stock again.
            Action reloadStock = async () => { progressBar.Visibility = ViewStates.Visible; await GetStoreStockDetailsByBoxID(boxID); };
            try
            {
                storeResultList = await RalriLin.RepositoriesV1.StoreStockRepository.GetProductStockInStore(boxID);
                if (storeResultList != null && storeResultList.Count > 0)
                {
                    storesDataListView.Visibility = ViewStates.Visible;
                    PopulateModel();
                }
                else
                {
                    // display no results found
                    textNoDataFoundDesc.Visibility = ViewStates.Visible;
                }

                // Runs for an empty list too, so the adapter is refreshed from storeList in both
                // cases.
                if (storeResultList != null)
                {
                    DisplayStoreDetails();
                }
            }
            catch (TimeoutException ex)
            {
                Common.TrackError(ex);
                errorSubtitle = Common.GetStringResource(this, Resource.String.loadingError);
                Google.Android.Material.Snackbar.Snackbar.Make(storesDataListView, errorSubtitle, Google.Android.Material.Snackbar.Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.try_again), v => reloadStock()).Show();
            }
            catch (System.Net.WebException wex)
            {
                // When offline, CheckNetworkConnection shows its own retry snackbar and hides the
                // progress bar, so the web-error snackbar appears only when the device is online.
                bool connection = await CheckNetworkConnection(reloadStock);
                if (connection)
                {
                    Common.TrackError(wex);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.WebExceptionMessage);;
                    Google.Android.Material.Snackbar.Snackbar.Make(storesDataListView, errorSubtitle, Google.Android.Material.Snackbar.Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.try_again), v => reloadStock()).Show();
                }
            }
            catch (ApplicationException ex)
            {
                Common.TrackError(ex);
                errorSubtitle = ex.Message;
                Google.Android.Material.Snackbar.Snackbar.Make(storesDataListView, errorSubtitle, Google.Android.Material.Snackbar.Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.try_again), v => reloadStock()).Show();
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
                errorSubtitle = Common.GetStringResource(this, Resource.String.commonErrorMessage);
                Google.Android.Material.Snackbar.Snackbar.Make(storesDataListView, errorSubtitle, Google.Android.Material.Snackbar.Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.try_again), v => reloadStock()).Show();
            }
            // Set after every outcome, including failures, so the location paths may hide the
            // progress bar from now on. The stock load leaves the bar up only while a location
            // lookup is running.
            isDataDisplayed = true;
            if (!identifyLocationCalled)
            {
                progressBar.Visibility = ViewStates.Invisible;
            }
            // The raw rows are dropped; storeList keeps the converted copy the screen uses.
            storeResultList = null;
        }

        /// <summary>
        /// Returns true when online. When offline it shows an indefinite snackbar whose action runs
        /// retry, hides the progress bar and returns false.
        /// </summary>
        async System.Threading.Tasks.Task<bool> CheckNetworkConnection(Action retry)
        {
            bool networkConnection = await Common.IsConnectedToInternet();
            if (!networkConnection)
            {
                Google.Android.Material.Snackbar.Snackbar.Make(storesDataListView, Common.GetStringResource(this, Resource.String.NetworkConnectionProblemMessage), Google.Android.Material.Snackbar.Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.try_again), action => { retry(); }).Show();
                progressBar.Visibility = ViewStates.Invisible;
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Shows the reservation dialog for one store. It fetches the popup's CMS text, fills the
        /// dialog according to whether a member is stored, and wires close and submit. A valid
        /// submit goes through SubmitClickAndCollectRequestAsync. A failure before the dialog shows
        /// ends in the finally block with a toast and the progress dialog closed.
        /// </summary>
        public async System.Threading.Tasks.Task ShowClicknCollectDialogAsync(string storename, int storeId)
        {
            // A local variable, separate from the field of the same name, so errors here do not
            // touch the stock screen's error text.
            string errorSubtitle = "";

            if (progressDialog != null && !progressDialog.IsShowing)
            {
                progressDialog.Show();
            }

            try
            {
                // Sixteen keys: five guest and five member headings read by displayCMSData, and
                // six info headings read nowhere in this class. All of them go into the list later
                // serialized for the thank-you screen.
                List<string> CMSkeys = new List<string>
                {
                    "pdp/clickandcollectbeta/popup/guest/heading-1-1",
                    "pdp/clickandcollectbeta/popup/guest/heading-1-1-1",
                    "pdp/clickandcollectbeta/popup/guest/heading-1-1-2",
                    "pdp/clickandcollectbeta/popup/guest/heading-1-2",
                    "pdp/clickandcollectbeta/popup/guest/heading-2-1",

                    "pdp/clickandcollectbeta/popup/auth/heading-1-1",
                    "pdp/clickandcollectbeta/popup/auth/heading-1-1-1",
                    "pdp/clickandcollectbeta/popup/auth/heading-1-1-2",
                    "pdp/clickandcollectbeta/popup/auth/heading-1-2",
                    "pdp/clickandcollectbeta/popup/auth/heading-2-1",

                    "pdp/clickandcollectbeta/popup/info/heading-3-1",
                    "pdp/clickandcollectbeta/popup/info/heading-3-2",
                    "pdp/clickandcollectbeta/popup/info/heading-3-3",
                    "pdp/clickandcollectbeta/popup/info/heading-3-4",
                    "pdp/clickandcollectbeta/popup/info/heading-3-5",
                    "pdp/clickandcollectbeta/popup/info/heading-3-6"
                };

                List<RalriLin.EntitiesV1.Content.Content>
                    contentData = await ContentRepository.GetContent(CMSkeys, 5);

                // A null fetch keeps any content stored by an earlier popup, so the thank-you
                // screen can still receive text.
                if (contentData != null)
                {
                    globalContentData = contentData;
                }
                View alertDialogLayout = LayoutInflater.Inflate(Resource.Layout.ClicknCollectBetaUI, null);
                Android.App.AlertDialog alert = new Android.App.AlertDialog.Builder(this).Create();

                TextView txtstorename = alertDialogLayout.FindViewById<TextView>(Resource.Id.txtstorename);
                TextView btnHeader = alertDialogLayout.FindViewById<TextView>(Resource.Id.btnHeader);
                TextView txtEmailText = alertDialogLayout.FindViewById<TextView>(Resource.Id.txtEmailText);
                EditText edContactNo = alertDialogLayout.FindViewById<EditText>(Resource.Id.edContactNo);
                EditText edEmailId = alertDialogLayout.FindViewById<EditText>(Resource.Id.edEmailId);
                Button btnSubmit = alertDialogLayout.FindViewById<Button>(Resource.Id.btnSubmit);
                ImageView imgClose = alertDialogLayout.FindViewById<ImageView>(Resource.Id.imgClose);
                TextView txtHeader1 = alertDialogLayout.FindViewById<TextView>(Resource.Id.txtHeader1);
                TextView txtHeader2 = alertDialogLayout.FindViewById<TextView>(Resource.Id.txtHeader2);
              
                // These settings hold while the dialog is built; the outside-touch setting is
                // switched on again just before the dialog is shown.
                alert.SetCancelable(false);
                alert.SetCanceledOnTouchOutside(false);
                btnHeader.Text = boxName;
                // The span covers only the store name. With a 10-character prefix including " - "
                // and a 5-character name, the full text is 15 characters and the span runs from 10
                // to 15.
                var contentBeforeStoreName = Common.GetStringResource(this, Resource.String.cc_popup_heading_1_5) + " - ";
                string storeNameText = storename;
                string fullText = contentBeforeStoreName + storeNameText;
                try
                {
                    // The clickable span opens the store's details. LinkMovementMethod lets the
                    // view pass taps to the span. If building the span throws, the same text is
                    // shown without a link.
                    var storeNameClickableSpan = new StoreNameClickableSpan(this, storeId, storename);
                    SpannableString spannableText = new SpannableString(fullText);
                    spannableText.SetSpan(storeNameClickableSpan, contentBeforeStoreName.Length, fullText.Length, SpanTypes.ExclusiveExclusive);
                    spannableText.SetSpan(new ForegroundColorSpan(Color.ParseColor("#ffffff")), contentBeforeStoreName.Length, fullText.Length, SpanTypes.ExclusiveExclusive);

                    txtstorename.SetText(spannableText, TextView.BufferType.Normal);
                    txtstorename.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
                }
                catch(Exception ex)
                {
                    txtstorename.SetText(fullText, TextView.BufferType.Normal);
                }


                // An empty preference value, the default, means a guest. A stored member is turned
                // back into a model only to get its MemberId for the details lookup.
                var getUserDetails = preferenceHelper.GetDecryptedString("userDataSerialized", "");
                int userId = 0;
                string Uemail = "";
                if (!string.IsNullOrEmpty(getUserDetails))
                {
                    var getmemberData = JsonConvert.DeserializeObject<RalriLin.Helpers.Models.Member>(getUserDetails);
                    if (getmemberData != null)
                    {
                        // The lookup returns an object cast to a member. When it is null, both
                        // fields become editable, but the member variant of the CMS text is still
                        // used because a stored member exists.
                        memberDetails = (RalriLin.Member)(await UserSession.PerformTask("GetMemberDetails", getmemberData.MemberId, this));
                        if (memberDetails != null)
                        {
                            txtEmailText.Visibility = ViewStates.Visible;
                            edEmailId.Visibility = ViewStates.Gone;
                            txtEmailText.Text = memberDetails.Email;
                            Uemail = memberDetails.Email;
                            userId = memberDetails.MemberId;

                            edContactNo.Visibility = ViewStates.Visible;
                            // The contact number is prefilled only when the member has one; the
                            // field stays visible and editable in both cases.
                            if (!string.IsNullOrEmpty(memberDetails.ContactNumber))
                            {
                                edContactNo.Visibility = ViewStates.Visible;
                                edContactNo.Text = memberDetails.ContactNumber ?? "";
                            }
                        }
                        else
                        {
                            edContactNo.Visibility = ViewStates.Visible;
                            edEmailId.Visibility = ViewStates.Visible;
                            txtEmailText.Visibility = ViewStates.Gone;
                        }
                        displayCMSData(contentData, true, txtHeader1, txtHeader2);
                    }
                    else
                    {
                        //guest login
                        displayCMSData(contentData, false, txtHeader1, txtHeader2);
                        edContactNo.Visibility = ViewStates.Visible;
                        edEmailId.Visibility = ViewStates.Visible;
                        txtEmailText.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    displayCMSData(contentData, false, txtHeader1, txtHeader2);
                    edContactNo.Visibility = ViewStates.Visible;
                    edEmailId.Visibility = ViewStates.Visible;
                    txtEmailText.Visibility = ViewStates.Gone;
                }

                if (!imgClose.HasOnClickListeners)
                {
                    imgClose.Click += (senderr, er) =>
                    {
                        alert.Dismiss();
                        AnalyticsHelper.GetInstance(this).LogEventClicknCollectBetaPopupClose(boxID, storeId);
                        HideKeyboard(edContactNo);
                    };
                }

                if (!btnSubmit.HasOnClickListeners)
                {
                    btnSubmit.Click += async (senderr, er) =>
                    {
                        // Checks run in order and the first failure shows a toast and stops:
                        // contact empty, contact shorter than 10 characters, email empty, email
                        // badly formed. Hidden fields are skipped, so for a known member only the
                        // contact is checked; "123456789" has 9 characters and fails the length
                        // check.
                        if (edContactNo.Visibility == ViewStates.Visible && String.IsNullOrEmpty(edContactNo.Text))
                        {
                            Common.ShowToast(this, Common.GetStringResource(this, Resource.String.contactNullMessage), ToastLength.Short);
                        }
                        else if (edContactNo.Visibility == ViewStates.Visible && edContactNo.Text.Length < 10)
                        {
                            Common.ShowToast(this, Common.GetStringResource(this, Resource.String.contactTypeError), ToastLength.Short);
                        }
                        else if (edEmailId.Visibility == ViewStates.Visible && String.IsNullOrEmpty(edEmailId.Text))
                        {
                            Common.ShowToast(this, Common.GetStringResource(this, Resource.String.EmailIDNullMessage), ToastLength.Short);
                        }
                        else if (edEmailId.Visibility == ViewStates.Visible && !Common.isValidEmail(edEmailId.Text.Trim()))
                        {
                            Common.ShowToast(this, Common.GetStringResource(this, Resource.String.emailFormatError), ToastLength.Short);
                        }

                        else
                        {
                            // A known member's email is used as-is; a guest's typed email is used
                            // untrimmed. MemberId stays 0 for guests and for members whose details
                            // lookup returned nothing.
                            var clicknCollectBeta = new ClicknCollectBeta
                            {
                                Email = string.IsNullOrEmpty(Uemail) ? edEmailId.Text : Uemail,
                                Contactno = edContactNo.Text,
                                MemberId = userId,
                                CollectionBetaStoreId = storeId,
                                BoxId = boxID,
                                Storename = storename,
                                WesellPrice = getWeSellValue
                            };

                            HideKeyboard(edContactNo);

                            var networkConnection = await Common.IsConnectedToInternet();

                            if (networkConnection)
                            {
                                // Not awaited, and the dialog is left open. With reCAPTCHA the
                                // WebView client closes it; in the direct path it stays until a
                                // successful send finishes the activity.
                                SubmitClickAndCollectRequestAsync(alert, clicknCollectBeta, contentData);
                            }
                            else
                            {
                                errorSubtitle = Common.GetStringResource(this, Resource.String.NetworkConnectionProblemMessage);
                                Common.ShowToast(this, errorSubtitle, ToastLength.Long);
                            }
                        }
                    };
                }

                // The progress dialog shown at the start closes just before the reservation dialog
                // appears.
                RunOnUiThread(() =>
                {
                    progressDialog.Dismiss();
                });
                alert.SetCanceledOnTouchOutside(true);
                alert.SetView(alertDialogLayout);
                alert.Show();

                // An analytics failure is swallowed so it cannot reach the outer handlers, which
                // would toast an error for a dialog that did show.
                try
                {
                    AnalyticsHelper.GetInstance(this).LogEventClicknCollectBetaCTA_StoreList(boxID, storeId);
                }
                catch (Exception)
                {
                }
            }
            catch (TimeoutException ex)
            {
                errorSubtitle = Common.GetStringResource(this, Resource.String.loadingError);
            }
            catch (System.Net.WebException wex)
            {
                bool connection = await Common.IsConnectedToInternet();
                if (!connection)
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.NetworkConnectionProblemMessage);
                }
                else
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.WebExceptionMessage);
                }
            }
            catch (ApplicationException ex)
            {
                errorSubtitle = ex.Message;
            }
            catch (Exception ex)
            {
                Android.Util.Log.Debug("Error", ex.Message);
                errorSubtitle = Common.GetStringResource(this, Resource.String.commonErrorMessage);
            }
            finally
            {
                // A message is set only by the handlers above. After success the progress dialog
                // has already been dismissed, so nothing runs here.
                if (!string.IsNullOrEmpty(errorSubtitle))
                {
                    RunOnUiThread(() =>
                    {
                        Common.ShowToast(this, errorSubtitle, ToastLength.Long);

                    });

                    RunOnUiThread(() =>
                    {
                        progressDialog.Dismiss();
                    });
                }
            }
        }

        /// <summary>
        /// Builds two texts from the content list, using either the guest keys or the member keys.
        /// The first heading is the key ending heading-1-1, then "\n • " before each of the two
        /// sub-bullets, then "\n" before heading-1-2, appended in list order, not key order. The
        /// second is heading-2-1, parsed as HTML. A null list leaves both views untouched.
        /// </summary>
        public void displayCMSData(List<Content> contentData, bool isLoginUser, TextView txtHeader1, TextView txtHeader2)
        {
            string constcommontext1 = "";
            string constcommontext2 = "";
            string constcommontext3 = "";
            string constcommontext4 = "";
            if (contentData != null)
            {
                for (int i = 0; i < contentData.Count(); i++)
                {
                    // Contains narrows to the guest or member group, and Equals picks the exact
                    // piece. Keys outside the five listed, such as the info keys, add nothing.
                    if (contentData[i].contentKey.Contains("pdp/clickandcollectbeta/popup/guest") && !isLoginUser)
                    {
                        if (contentData[i].contentKey.Equals("pdp/clickandcollectbeta/popup/guest/heading-1-1"))
                        {
                            constcommontext1 += (contentData[i].content.ToString());
                        }
                        else if (contentData[i].contentKey.Equals("pdp/clickandcollectbeta/popup/guest/heading-1-1-1"))
                        {
                            constcommontext1 += "\n • " + (contentData[i].content.ToString());
                        }
                        else if (contentData[i].contentKey.Equals("pdp/clickandcollectbeta/popup/guest/heading-1-1-2"))
                        {
                            constcommontext1 += "\n • " + (contentData[i].content.ToString());
                        }
                        else if (contentData[i].contentKey.Equals("pdp/clickandcollectbeta/popup/guest/heading-1-2"))
                        {
                            constcommontext1 += "\n" + (contentData[i].content.ToString());
                        }
                        else if (contentData[i].contentKey.Equals("pdp/clickandcollectbeta/popup/guest/heading-2-1"))
                        {
                            constcommontext2 += (contentData[i].content.ToString());
                        }
                    }
                    if (contentData[i].contentKey.Contains("pdp/clickandcollectbeta/popup/auth") && (isLoginUser))
                    {
                        if (contentData[i].contentKey.Equals("pdp/clickandcollectbeta/popup/auth/heading-1-1"))
                        {
                            constcommontext3 += (contentData[i].content.ToString());
                        }
                        else if (contentData[i].contentKey.Equals("pdp/clickandcollectbeta/popup/auth/heading-1-1-1"))
                        {
                            constcommontext3 += "\n • " + (contentData[i].content.ToString());
                        }
                        else if (contentData[i].contentKey.Equals("pdp/clickandcollectbeta/popup/auth/heading-1-1-2"))
                        {
                            constcommontext3 += "\n • " + (contentData[i].content.ToString());
                        }
                        else if (contentData[i].contentKey.Equals("pdp/clickandcollectbeta/popup/auth/heading-1-2"))
                        {
                            constcommontext3 += "\n" + (contentData[i].content.ToString());
                        }
                        else if (contentData[i].contentKey.Equals("pdp/clickandcollectbeta/popup/auth/heading-2-1"))
                        {
                            constcommontext4 += (contentData[i].content.ToString());
                        }
                    }
                }

                txtHeader1.Visibility = ViewStates.Visible;
                txtHeader2.Visibility = ViewStates.Visible;
                txtHeader1.Text = !isLoginUser ? constcommontext1 : constcommontext3 ?? "";

                // Legacy HTML parsing turns markup and entities into plain text; converting the
                // result to a string drops any spans it produced, so the support span below is the
                // only link.
                string htmlStr = HtmlCompat.FromHtml((isLoginUser ? constcommontext4 : constcommontext2), HtmlCompat.FromHtmlModeLegacy)?.ToString() ?? "";

                // Only the first "Support Team" gets the blue clickable span. In "Contact our
                // Support Team today" it starts at index 12 and ends at 24. If building it throws,
                // the plain text is shown instead.
                if (htmlStr.Contains("Support Team"))
                {
                    try
                    {
                        var supportClickableSpan = new SupportClickableSpan(this);
                        SpannableString spannableString = new SpannableString(htmlStr);
                        spannableString.SetSpan(supportClickableSpan, htmlStr.IndexOf("Support Team"),
                                htmlStr.IndexOf("Support Team") + "Support Team".Length, SpanTypes.ExclusiveExclusive);

                        spannableString.SetSpan(new ForegroundColorSpan(Color.Rgb(0, 0, 255)),
                            htmlStr.IndexOf("Support Team"), htmlStr.IndexOf("Support Team") + "Support Team".Length,
                            SpanTypes.ExclusiveExclusive);

                        txtHeader2.SetText(spannableString, TextView.BufferType.Normal);
                        txtHeader2.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
                    }
                    catch (Exception ex)
                    {
                        txtHeader2.SetText(htmlStr, TextView.BufferType.Normal);
                    }
                }
                else
                {
                    txtHeader2.SetText(htmlStr, TextView.BufferType.Normal);
                }
            }
        }

        /// <summary>
        /// Stores the request, then either loads a page into the hidden WebView that renders an
        /// invisible reCAPTCHA and runs it, or sends at once when reCAPTCHA is off. The token
        /// travels from the page's callback, through a navigation that the WebView client
        /// intercepts, to the background worker and on to ReservedItem.
        /// </summary>
        public async System.Threading.Tasks.Task SubmitClickAndCollectRequestAsync(Android.App.AlertDialog alert, ClicknCollectBeta clicknCollectBeta, List<RalriLin.EntitiesV1.Content.Content> contentData)
        {

            if (progressDialog != null && !progressDialog.IsShowing)
            {
                progressDialog.Show();
            }


            // Kept in a field because the token arrives later on the background worker, which
            // reads the reservation from here.
            clicknCollectGlobalBeta = clicknCollectBeta;


            if (IxtaLialication.Current.AppSettings.IsReCaptchaOnClickAndCollectBetaEnabled)
            {
                string errorSubtitle = "";

                try
                {
                    // The reCAPTCHA script needs JavaScript and DOM storage, and the extra window
                    // settings let its challenge open. Third-party cookies are accepted on API 21
                    // and later, where that call exists.
                    invisibleRecaptcha.Settings.JavaScriptEnabled = true;
                    invisibleRecaptcha.Settings.JavaScriptCanOpenWindowsAutomatically = true;
                    invisibleRecaptcha.Settings.DomStorageEnabled = true;
                    invisibleRecaptcha.Settings.SetSupportMultipleWindows(true);
                    invisibleRecaptcha.Settings.JavaScriptCanOpenWindowsAutomatically = true;
                    invisibleRecaptcha.NestedScrollingEnabled = true;
                    invisibleRecaptcha.VerticalScrollBarEnabled = true;
                    if ((int)Build.VERSION.SdkInt >= 21)
                    {
                        Android.Webkit.CookieManager.Instance.SetAcceptThirdPartyCookies(invisibleRecaptcha, true);
                    }
                    string data = @"<html> <head> 
                        <script src = ""https://www.google.com/recaptcha/api.js?onload=onLoad&render=explicit "" async defer></script>
                                <script>
                                var widgetId
                                function clicktoShowCaptcha()
                                 {  
 
                                   grecaptcha.execute(widgetId);
                                 }
                                function onSubmit(response)
                                 {
                               window.location =""https://gotrecaptchatoken?token=""+response;
 
                               grecaptcha.reset(widgetId);
                                 } 
                            var onLoad = function() { 
                            widgetId = grecaptcha.render({ 
                           'sitekey' : '$SITEKEY$',
                           'callback' : onSubmit,
                           'badge': 'bottomleft',
                            'size': 'invisible'
                           });
                           grecaptcha.execute(widgetId);
                            
                            }
                        function onClose() {
    if(!grecaptcha.getResponse()) {
        console.log('recaptcha window has been closed')
    }
}
                       </script>
                                
                                
                       </head>
                       </html> ";
                    // The page carries a placeholder that is swapped for the configured site key
                    // before loading.
                    data = data.Replace("$SITEKEY$", IxtaLialication.Current.AppSettings.ReCaptchaSiteKey);
                    invisibleRecaptcha.SetBackgroundColor(Color.Transparent);
                    recaptchaWebViewClient = new RecaptchaWebViewClient(this, backgroundWorker, progressDialog, null, invisibleRecaptcha, clicknCollectBeta, contentData, alert);
                    invisibleRecaptcha.SetWebViewClient(recaptchaWebViewClient);
                    // The base URL gives the page an origin built from the country code, which
                    // reCAPTCHA checks the site key against. The WebView is then made visible so a
                    // challenge can show.
                    invisibleRecaptcha.LoadDataWithBaseURL(GetBaseURL(), data, "text/html", "utf-8", "");
                    invisibleRecaptcha.Visibility = ViewStates.Visible;
                }
                catch (TimeoutException ex)
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.loadingError);
                }
                catch (System.Net.WebException wex)
                {
                    bool connection = await Common.IsConnectedToInternet();
                    if (!connection)
                    {
                        errorSubtitle = Common.GetStringResource(this, Resource.String.NetworkConnectionProblemMessage);
                    }
                    else
                    {
                        errorSubtitle = Common.GetStringResource(this, Resource.String.WebExceptionMessage);
                    }
                }
                catch (ApplicationException ex)
                {
                    errorSubtitle = ex.Message;
                }
                catch (Exception ex)
                {

                    errorSubtitle = Common.GetStringResource(this, Resource.String.commonErrorMessage);
                }
                finally
                {
                    // Only a failure while setting up the WebView shows a toast here. On success
                    // the progress dialog stays up until the WebView client or the send closes it.
                    if (!string.IsNullOrEmpty(errorSubtitle))
                    {
                        Common.ShowToast(this, errorSubtitle, ToastLength.Long);

                        RunOnUiThread(() =>
                        {
                            progressDialog.Dismiss();
                        });
                    }
                }
            }
            else
            {
                await sendClicknCollectDetails(clicknCollectGlobalBeta, globalContentData);
            }

        }



        /// <summary>
        /// Sends the token, member id, contact, email, store id and box id. A non-zero returned id
        /// opens the thank-you screen with the content JSON, store name, returned id and store id,
        /// then finishes this screen. A zero id shows nothing. The progress dialog is closed in
        /// every case.
        /// </summary>
        private async System.Threading.Tasks.Task sendClicknCollectDetails(ClicknCollectBeta clicknCollectBeta, List<Content> contentData)
        {
            string errorSubtitle = "";
            try
            {
                int serverCollectionID = await RalriLin.RepositoriesV1.Stock.StockRepository.sendClicknCollectDetails(clicknCollectBeta.ReCaptchaToken, clicknCollectBeta.MemberId, clicknCollectBeta.Contactno, clicknCollectBeta.Email, clicknCollectBeta.CollectionBetaStoreId, clicknCollectBeta.BoxId);

                RunOnUiThread(() =>
                {
                    if (serverCollectionID != 0)
                    {
                        Intent intent = new Intent(this, typeof(ClicknCollectBetaThankyouActivity));
                        intent.PutExtra("PassContent", JsonConvert.SerializeObject(contentData));
                        intent.PutExtra("StoreName", clicknCollectBeta.Storename);
                        intent.PutExtra("ServerCollectionId", serverCollectionID);
                        intent.PutExtra("StoreId", clicknCollectBeta.CollectionBetaStoreId);
                        StartActivity(intent);
                        // Finishing removes this screen from the back stack, so back from the
                        // thank-you screen does not return to the list.
                        this.Finish();
                        AnalyticsHelper.GetInstance(this).LogEventClicknCollectBetaRequest(clicknCollectBeta);
                    }
                });
            }
            catch (TimeoutException ex)
            {
                errorSubtitle = Common.GetStringResource(this, Resource.String.loadingError);
            }
            catch (System.Net.WebException wex)
            {
                bool connection = await Common.IsConnectedToInternet();
                if (!connection)
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.NetworkConnectionProblemMessage);
                }
                else
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.WebExceptionMessage);
                }
            }
            catch (ApplicationException ex)
            {
                errorSubtitle = ex.Message;
            }
            catch (Exception ex)
            {
                Android.Util.Log.Debug("Error", ex.Message);
                errorSubtitle = Common.GetStringResource(this, Resource.String.commonErrorMessage);
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorSubtitle))
                {
                    RunOnUiThread(() =>
                    {
                        Common.ShowToast(this, errorSubtitle, ToastLength.Long);

                    });

                }
                RunOnUiThread(() =>
                {
                    progressDialog.Dismiss();
                });
            }
        }
        /// <summary>
        /// Builds the page origin for the reCAPTCHA WebView from the current country code.
        /// </summary>
        private string GetBaseURL()
        {
            string BaseURL = "https://" + IxtaLialication.Current.CountryCode + ".shop.example";
            return BaseURL;
        }

        /// <summary>
        /// Feeds the initial stock rows to the adapter. The list refresh and keyboard hiding are
        /// posted to the UI thread.
        /// </summary>
        private void DisplayStoreDetails()
        {
            stockLocatorAdapter.ClearData();
            stockLocatorAdapter.FeedData(storeList, false);

            RunOnUiThread(() =>
            {
                stockLocatorAdapter.NotifyDataSetChanged();
                HideKeyboard(storesDataListView);
            });
        }

        /// <summary>
        /// Sorts the stock rows by store name with the default string comparer, then copies each
        /// into a Store with its quantity, coordinates, id and both collection flags. An empty list
        /// leaves storeList as it was.
        /// </summary>
        private void PopulateModel()
        {
            if (storeResultList.Count > 0)
            {
                storeResultList = storeResultList.OrderBy(i => i.StoreName).ToList();
                storeList = new List<Store>();
                foreach (var stockDetail in storeResultList)
                {
                    Store store = new Store
                    {
                        Name = stockDetail.StoreName,
                        Quantity = stockDetail.QuantityOnHand,
                        Latitude = stockDetail.Latitude,
                        Longitude = stockDetail.Longitude,
                        StoreId = stockDetail.StoreId,
                        IsAvailableForCollectionBeta = stockDetail.IsAvailableForCollectionBeta,
                        IsAvailableForCollection = stockDetail.IsAvailableForCollection
                    };
                    storeList.Add(store);
                }
            }
        }


        /// <summary>
        /// Watches the hidden reCAPTCHA page. It pulls the token out of the page's callback
        /// navigation, starts the send on the background worker and manages the progress and
        /// reservation dialogs as the page loads resources.
        /// </summary>
        public class RecaptchaWebViewClient : WebViewClient
        {
            Android.App.Activity activity;
            BackgroundWorker backgroundWorker;
            ProgressDialog progressDialog;
            View backgroundView;
            WebView webview;
            ClicknCollectBeta clicknCollectBeta;
            List<RalriLin.EntitiesV1.Content.Content> ContentData;
            Android.App.AlertDialog alert;
            public RecaptchaWebViewClient(Activity act, BackgroundWorker backgroundWorker, ProgressDialog progressDialog, View backgroundView, WebView webview, ClicknCollectBeta clicknCollectBeta, List<RalriLin.EntitiesV1.Content.Content> ContentData, Android.App.AlertDialog alert)
            {

                this.activity = act;
                this.backgroundWorker = backgroundWorker;
                this.progressDialog = progressDialog;
                this.backgroundView = backgroundView;
                this.webview = webview;
                this.clicknCollectBeta = clicknCollectBeta;
                this.ContentData = ContentData;
                this.alert = alert;
            }
            public override bool ShouldOverrideKeyEvent(Android.Webkit.WebView view, Android.Views.KeyEvent e)
            {
                return base.ShouldOverrideKeyEvent(view, e);
            }

            /// <summary>
            /// The page signals success by navigating to a URL that contains the token marker. The
            /// token is everything after the first "=", so "...?token=abc123" yields "abc123".
            /// Returning true keeps the WebView from loading that address. Any other navigation
            /// loads normally and closes the progress dialog.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, string url)
            {
                if (url.Contains("gotrecaptchatoken"))
                {
                    string taken = url.ToString().Substring(url.ToString().IndexOf("=", StringComparison.InvariantCultureIgnoreCase) + 1);

                    // A second token that arrives while a send is running is dropped.
                    if (!backgroundWorker.IsBusy)
                    {
                        backgroundWorker.RunWorkerAsync(taken);
                    }
                    return true;
                }
                else
                {
                    if ((progressDialog != null) && (progressDialog.IsShowing))
                    {
                        progressDialog.Dismiss();
                    }
                    return false;
                }

            }

            /// <summary>
            /// A resource URL containing "payload" closes the progress and reservation dialogs and
            /// the keyboard. One containing "userverify" shows the progress dialog again. Errors
            /// are tracked, not thrown.
            /// </summary>
            public async override void OnLoadResource(Android.Webkit.WebView view, string url)
            {
                try
                {
                    if (url.Contains("payload"))
                    {
                        if ((progressDialog != null) && (progressDialog.IsShowing))
                        {
                            progressDialog.Dismiss();
                        }

                        alert.Dismiss();
                        HideKeyboard();
                    }
                    if (url.Contains("userverify"))
                    {
                        if (progressDialog != null && !progressDialog.IsShowing)
                        {
                            progressDialog.Show();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Common.TrackError(ex);
                }
            }

            /// <summary>
            /// Hides the keyboard using the window of whichever view of the activity has focus.
            /// </summary>
            public void HideKeyboard()
            {
                Android.Views.InputMethods.InputMethodManager imm = this.activity.GetSystemService(Android.App.Activity.InputMethodService) as Android.Views.InputMethods.InputMethodManager;
                imm.HideSoftInputFromWindow(this.activity.CurrentFocus.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);

            }

            public override void OnPageStarted(Android.Webkit.WebView view, string url, Android.Graphics.Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);
            }

            public override void OnPageFinished(Android.Webkit.WebView view, string url)
            {
                base.OnPageFinished(view, url);
            }

            public override void OnReceivedHttpError(Android.Webkit.WebView view, Android.Webkit.IWebResourceRequest request, Android.Webkit.WebResourceResponse errorResponse)
            {
                base.OnReceivedHttpError(view, request, errorResponse);
            }

            /// <summary>
            /// Load errors are ignored, so a failed page shows no message here.
            /// </summary>
            public async override void OnReceivedError(Android.Webkit.WebView view, Android.Webkit.ClientError errorCode, string description, string failingUrl)
            {

            }

        }

        /// <summary>
        /// In text mode it geocodes the query with the full country name added and takes the first
        /// match, throwing a WebException when offline. In location mode it splits the "lat,long"
        /// query and resets the icon. With coordinates and a box id it fetches the nearest stores
        /// and shows them; otherwise it toasts that no results exist. Every failure clears the list
        /// and, except for messages containing "1005", offers a retry.
        /// </summary>
        public async System.Threading.Tasks.Task GetNearestStoresByNameOrPostcode(string query, string boxId)
        {
            try
            {
                RalriLin.EntitiesV1.Stores.StoreDetail storeDetailNew;
                if (!searchedByLatLong)
                {

                    Geocoder geocoder = new Geocoder(this);
                    if (Common.IsConnectedToInternetConnectiveManager())
                    {
                        // Formatting the coordinates with the current culture can yield a comma
                        // decimal mark, which the replacements below undo.
                        IList<Address> addresses = await geocoder.GetFromLocationNameAsync(query + "," + Common.GetFullCountryName(IxtaLialication.Current.CountryCode), 1);
                        // No address gives empty strings, which lead to the "no results" toast.
                        storeDetailNew = new RalriLin.EntitiesV1.Stores.StoreDetail { Latitude = addresses.Count > 0 ? addresses[0].Latitude.ToString() : "", Longitude = addresses.Count > 0 ? addresses[0].Longitude.ToString() : "" };
                    }
                    else
                    {
                        throw new System.Net.WebException(Common.GetStringResource(this, Resource.String.WebExceptionMessage));
                    }
                }
                else
                {
                    // Expects exactly the "lat,long" form built by UpdateLocationUi and
                    // RetrySearch; a query without a comma would fail the index below.
                    var splitItem = query.Split(',');
                    storeDetailNew = new RalriLin.EntitiesV1.Stores.StoreDetail()
                    {
                        Latitude = splitItem[0],
                        Longitude = splitItem[1],
                    };
                    myLocationImage.SetImageResource(Resource.Drawable.myLocation);
                    showAllStores = false;
                }

                if (!string.IsNullOrEmpty(storeDetailNew.Latitude) && !string.IsNullOrEmpty(storeDetailNew.Longitude))
                {
                    // Turns a comma decimal mark into a point: "52,37" becomes "52.37". A
                    // "lat,long" pair never reaches here, since it was already split.
                    if (storeDetailNew.Latitude.Contains(","))
                    {
                        storeDetailNew.Latitude = storeDetailNew.Latitude.Replace(",", ".");
                    }
                    if (storeDetailNew.Longitude.Contains(","))
                    {
                        storeDetailNew.Longitude = storeDetailNew.Longitude.Replace(",", ".");
                    }
                    searchByLatLongstoreList = new List<Store>();
                    // An empty box id skips the request, leaving the list empty, which ends in the
                    // "no results" toast.
                    if (!string.IsNullOrEmpty(boxId))
                    {
                        List<RalriLin.EntitiesV1.Boxes.NearestStoresByBoxId> response = await RalriLin.RepositoriesV1.Stock.StockRepository.GetNearestStoresByBoxID(storeDetailNew.Latitude, storeDetailNew.Longitude, boxId);

                        searchByLatLongstoreList.Clear();
                        // A null response iterates as empty. Store names pass through HTML
                        // parsing, so an entity such as "&amp;" shows as "&". These rows carry no
                        // coordinates, so the details screen gets only an id and a name for them.
                        foreach (dynamic item in response ?? Enumerable.Empty<object>())
                        {
                            Store store1 = new Store();
                            store1.Name = Html.FromHtml(item.StoreName).ToString();
                            store1.StoreId = item.StoreId;
                            // The entity's count and flag are a number and a yes/no, while the
                            // row takes text: the count, and the count that may be reserved.
                            store1.Quantity = item.QuantityOnHand.ToString();
                            store1.IsAvailableForCollectionBeta = (item.IsAvailableForCollectionBeta ? item.QuantityOnHand : 0).ToString();
                            store1.IsAvailableForCollection = item.IsAvailableForCollection;

                            searchByLatLongstoreList.Add(store1);
                        }
                    }
                    if (searchByLatLongstoreList.Count > 0)
                    {
                        stockLocatorAdapter.ClearData();
                        // The true flag matches OnStockLocatorStoreListItemNewClick, which picks
                        // searchByLatLongstoreList when called with true.
                        stockLocatorAdapter.FeedData(searchByLatLongstoreList, true);

                        RunOnUiThread(() =>
                        {
                            stockLocatorAdapter.NotifyDataSetChanged();
                            HideKeyboard(storesDataListView);
                        });
                    }
                    else
                    {
                        Common.ShowToast(this, Common.GetStringResource(this, Resource.String.SearchResultsNotAvailable), ToastLength.Long);
                    }
                }
                else
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.SearchResultsNotAvailable), ToastLength.Long);
                }
            }
            catch (TimeoutException ex)
            {
                Common.TrackError(ex);
                stockLocatorAdapter.ClearData();
                var errorSubtitle = Common.GetStringResource(this, Resource.String.loadingError);
                Google.Android.Material.Snackbar.Snackbar.Make(storesDataListView, errorSubtitle, Google.Android.Material.Snackbar.Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.try_again), v => { RetrySearch(); }).Show();
            }
            catch (System.Net.WebException wex)
            {
                Common.TrackError(wex);
                stockLocatorAdapter.ClearData();
                bool connection = await CheckNetworkConnection(() => RetrySearch());
                if (connection)
                {
                    var errorSubtitle = Common.GetStringResource(this, Resource.String.WebExceptionMessage);
                    Google.Android.Material.Snackbar.Snackbar.Make(storesDataListView, errorSubtitle, Google.Android.Material.Snackbar.Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.try_again), v => { RetrySearch(); }).Show();
                }
            }
            catch (ApplicationException ex)
            {
                Common.TrackError(ex);
                string errorSubtitle = ex.Message;
                stockLocatorAdapter.ClearData();
                if (!errorSubtitle.Contains("1005"))
                {
                    Google.Android.Material.Snackbar.Snackbar.Make(storesDataListView, errorSubtitle, Google.Android.Material.Snackbar.Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.try_again), v => { RetrySearch(); }).Show();
                }
            }
            catch (Exception ex)
            {
                stockLocatorAdapter.ClearData();
                var connection = await Common.IsConnectedToInternet();
                if (connection)
                {
                    Common.TrackError(ex);
                    var errorSubtitle = Common.GetStringResource(this, Resource.String.WebExceptionMessage);
                    Google.Android.Material.Snackbar.Snackbar.Make(storesDataListView, errorSubtitle, Google.Android.Material.Snackbar.Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.try_again), v => { RetrySearch(); }).Show();
                }
                else
                {
                    Common.TrackError(ex);
                    var errorSubtitle = Common.GetStringResource(this, Resource.String.commonErrorMessage);
                    Google.Android.Material.Snackbar.Snackbar.Make(storesDataListView, errorSubtitle, Google.Android.Material.Snackbar.Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.try_again), v => { RetrySearch(); }).Show();
                }
            }
            finally
            {
                // The keyboard is hidden after every outcome, including failures.
                HideKeyboard(storesDataListView);
            }
            // Runs after every outcome, since each exception is handled above.
            progressBar.Visibility = ViewStates.Invisible;
        }

        /// <summary>
        /// Rebuilds the last query, either the trimmed box text or the last fix in en-US format,
        /// and runs the search again without awaiting it.
        /// </summary>
        private async System.Threading.Tasks.Task RetrySearch()
        {
            progressBar.Visibility = ViewStates.Visible;
            string query = searchEditView.Text.Trim();
            if (searchedByLatLong)
            {
                query = mCurrentLocation.Latitude.ToString(new CultureInfo("en-US")) + "," + mCurrentLocation.Longitude.ToString(new CultureInfo("en-US"));
            }
            GetNearestStoresByNameOrPostcode(query, boxID);
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so DisplayLocationSnackbar
        /// is posted to the UI thread.
        /// </summary>
        private void OnTimedEvent(Object sender, ElapsedEventArgs e)
        {
            RunOnUiThread(() => DisplayLocationSnackbar());
        }

        /// <summary>
        /// Opens store details for the tapped row. Rows with an id of 0 or less do nothing. The
        /// details screen receives the store as JSON under "StoreData".
        /// </summary>
        public void OnStockLocatorStoreListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Reads the tapped row from the adapter, so it is the store shown whichever list fed it.
            Store Store = stockLocatorAdapter[e.Position];
            if (Store.StoreId > 0)
            {
                var storeDetails = new RalriLin.EntitiesV1.Store();
                storeDetails.StoreId = Store.StoreId;
                storeDetails.StoreName = Store.Name;
                storeDetails.Latitude = Store.Latitude;
                storeDetails.Longitude = Store.Longitude;

                Intent intent = new Intent(this, typeof(Activities.StoreDetailsActivity));
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(storeDetails);
                intent.PutExtra("StoreData", json);
                this.StartActivity(intent);
            }
        }

        /// <summary>
        /// Opens store details by position, from the search list when the flag is true and from the
        /// stock list otherwise. The position must be valid in the list the flag selects; ids of 0
        /// or less do nothing.
        /// </summary>
        public void OnStockLocatorStoreListItemNewClick(int pos, bool searchByLatlongOrText = false)
        {
            if (searchByLatlongOrText)
            {
                Store Store = searchByLatLongstoreList[pos];
                if (Store.StoreId > 0)
                {
                    var storeDetails = new RalriLin.EntitiesV1.Store();
                    storeDetails.StoreId = Store.StoreId;
                    storeDetails.StoreName = Store.Name;
                    storeDetails.Latitude = Store.Latitude;
                    storeDetails.Longitude = Store.Longitude;

                    Intent intent = new Intent(this, typeof(Activities.StoreDetailsActivity));
                    var json = Newtonsoft.Json.JsonConvert.SerializeObject(storeDetails);
                    intent.PutExtra("StoreData", json);
                    this.StartActivity(intent);
                }
            }
            else
            {
                Store Store = storeList[pos];
                if (Store.StoreId > 0)
                {
                    var storeDetails = new RalriLin.EntitiesV1.Store();
                    storeDetails.StoreId = Store.StoreId;
                    storeDetails.StoreName = Store.Name;
                    storeDetails.Latitude = Store.Latitude;
                    storeDetails.Longitude = Store.Longitude;

                    Intent intent = new Intent(this, typeof(Activities.StoreDetailsActivity));
                    var json = Newtonsoft.Json.JsonConvert.SerializeObject(storeDetails);
                    intent.PutExtra("StoreData", json);
                    this.StartActivity(intent);
                }
            }
        }

        /// <summary>
        /// Acts on the Done action or the Enter key. Non-blank text is trimmed, saved as the last
        /// keyword, switches the search to text mode and runs the search. The event counts as
        /// handled even for blank text, while other keys pass through.
        /// </summary>
        private async void HandleEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            e.Handled = false;
            if (e.ActionId == Android.Views.InputMethods.ImeAction.Done || (e.Event != null && e.Event.KeyCode == Keycode.Enter))
            {
                if (!string.IsNullOrEmpty(searchEditView.Text.Trim()))
                {
                    Common.SetStoreSearchedKeywordInPreferences(this, searchEditView.Text.Trim());
                    searchedByLatLong = false;
                    await GetNearestStoresByNameOrPostcode(searchEditView.Text.Trim(), boxID);
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Updates every 10 seconds, no faster than every 5, at high accuracy.
        /// </summary>
        protected void CreateLocationRequest()
        {
            locRequest = new LocationRequest();
            locRequest.SetInterval(UPDATE_INTERVAL_IN_MILLISECONDS);
            locRequest.SetFastestInterval(FASTEST_UPDATE_INTERVAL_IN_MILLISECONDS);
            locRequest.SetPriority(LocationRequest.PriorityHighAccuracy);
        }

        /// <summary>
        /// Wraps locRequest so the settings client can check whether the device settings can
        /// satisfy it.
        /// </summary>
        protected void BuildLocationSettingsRequest()
        {
            var builder = new LocationSettingsRequest.Builder();
            builder.AddLocationRequest(locRequest);
            mLocationSettingsRequest = builder.Build();
        }

        /// <summary>
        /// Success goes on to the permission check and lookup. A resolvable problem shows the
        /// system dialog; if that cannot be sent, the snackbar shows. An unfixable problem ends the
        /// lookup with a toast.
        /// </summary>
        public void HandleResult(LocationSettingsResult locationSettingsResult)
        {
            var status = locationSettingsResult.Status;
            switch (status.StatusCode)
            {
                case LocationSettingsStatusCodes.Success:
                    SetupLocationIdentification();
                    break;
                case LocationSettingsStatusCodes.ResolutionRequired:
                    try
                    {
                        // Show the dialog by calling startResolutionForResult(), and check the result
                        // in onActivityResult().
                        status.StartResolutionForResult(this, REQUEST_CHECK_SETTINGS);
                    }
                    catch (IntentSender.SendIntentException)
                    {
                        DisplayLocationSnackbar();
                        if (isDataDisplayed)
                        {
                            progressBar.Visibility = ViewStates.Invisible;
                        }
                    }
                    break;
                case LocationSettingsStatusCodes.SettingsChangeUnavailable:
                    // Location settings are inadequate, and cannot be fixed here. Dialog not created.
                    identifyLocationCalled = false;
                    if (isDataDisplayed)
                    {
                        progressBar.Visibility = ViewStates.Invisible;
                    }
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.LocationSettingsUnavailable), ToastLength.Long);
                    break;
            }
        }

        /// <summary>
        /// Stops the repeating timer so the snackbar shows once, ends the lookup so a new tap is
        /// accepted, and shows an indefinite snackbar whose action starts the lookup again.
        /// </summary>
        private void DisplayLocationSnackbar()
        {
            timer.Stop();
            identifyLocationCalled = false;
            Google.Android.Material.Snackbar.Snackbar.Make(storesDataListView, Common.GetStringResource(this, Resource.String.UnidentifiedLocationMessage), Google.Android.Material.Snackbar.Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.try_again), v => { RetryLocationSearch(); }).Show();
            if (isDataDisplayed)
            {
                progressBar.Visibility = ViewStates.Invisible;
            }
        }

        /// <summary>
        /// Shows the progress bar and restarts the lookup; IdentifyLocation starts the timer again.
        /// </summary>
        private void RetryLocationSearch()
        {
            progressBar.Visibility = ViewStates.Visible;
            timer.Stop();
            this.IdentifyLocation();
        }

        /// <summary>
        /// Case 1 is the settings resolution dialog. Accepting goes on to the permission check and
        /// lookup; cancelling ends the lookup and, once stock is shown, hides the progress bar.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            switch (requestCode)
            {
                case 1:
                    {
                        switch (resultCode)
                        {
                            case Result.Ok:
                                {
                                    SetupLocationIdentification();
                                    break;
                                }
                            case Result.Canceled:
                                {
                                    identifyLocationCalled = false;
                                    if (isDataDisplayed)
                                    {
                                        progressBar.Visibility = ViewStates.Invisible;
                                    }
                                    break;
                                }
                        }
                        break;
                    }

            }
        }

        /// <summary>
        /// Before API 23, permissions are granted at install, so the lookup starts at once. From
        /// API 23 on, only fine location is checked, and both fine and coarse are requested when it
        /// is missing; the answer arrives in OnRequestPermissionsResult.
        /// </summary>
        private void SetupLocationIdentification()
        {
            progressBar.Visibility = ViewStates.Visible;
            if ((int)Build.VERSION.SdkInt < 23)
            {
                this.IdentifyLocation();
                return;
            }
            else
            {
                string[] PERMISSIONS_LOCATION = { Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessCoarseLocation };
                if (this.CheckSelfPermission(PERMISSIONS_LOCATION[0]) == Android.Content.PM.Permission.Granted)
                {
                    this.IdentifyLocation();
                }
                else
                {
                    RequestPermissions(PERMISSIONS_LOCATION, RequestLocationId);
                }
            }
        }

        /// <summary>
        /// Case 0 is the location permission request. Only the first result, fine location,
        /// decides: granted starts the lookup, anything else ends it with a toast.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            switch (requestCode)
            {
                case 0:
                    {
                        if (grantResults.Length > 0 && grantResults[0] == Android.Content.PM.Permission.Granted)
                        {
                            this.IdentifyLocation();
                        }
                        else
                        {
                            identifyLocationCalled = false;
                            if (isDataDisplayed)
                            {
                                progressBar.Visibility = ViewStates.Invisible;
                            }
                            Common.ShowToast(this, Common.GetStringResource(this, Resource.String.LocationPermissionAccess), ToastLength.Long);
                        }
                        break;
                    }

            }
        }

        /// <summary>
        /// With Play services it shows progress, starts the 25-second timer, shows a toast and asks
        /// for updates. Without them it shows the snackbar and removes any update callback.
        /// </summary>
        public async void IdentifyLocation()
        {
            if (isGooglePlayServicesInstalled)
            {
                progressBar.Visibility = ViewStates.Visible;
                timer.Start();
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.LocationStockMessage), ToastLength.Long);

                StartLocationUpdates();
            }
            else
            {
                DisplayLocationSnackbar();
                if (isDataDisplayed)
                {
                    progressBar.Visibility = ViewStates.Invisible;
                }
                StopLocationUpdates();
            }
        }

        /// <summary>
        /// Checks the settings again before updates are requested. The success listener gets a copy
        /// of the lookup flag as it is now and requests updates only if that copy is false.
        /// </summary>
        public void StartLocationUpdates()
        {
            var task = mSettingsClient.CheckLocationSettings(mLocationSettingsRequest);
            task.AddOnSuccessListener(this, new StartLocationUpdatesOnSuccessListener
            {
                Activity = this,
                identifyLocationCalled = identifyLocationCalled
            });
            task.AddOnFailureListener(this, new StartLocationUpdatesOnFailureListener
            {
                Activity = this
            });
        }

        /// <summary>
        /// Requests fused updates on the current thread's looper once the settings check passes.
        /// Below API 23 it requests at once. From API 23 on it requests only with fine location
        /// granted and a false copied flag; without the permission it asks for it.
        /// </summary>
        public class StartLocationUpdatesOnSuccessListener : Java.Lang.Object, IOnSuccessListener
        {
            public ProductStockActivity Activity { get; set; }
            public bool identifyLocationCalled { get; set; }
            public void OnSuccess(Java.Lang.Object result)
            {
                if ((int)Build.VERSION.SdkInt < 23)
                {
                    Activity.mFusedLocationClient.RequestLocationUpdates(Activity.locRequest, Activity.mLocationCallback, Looper.MyLooper());
                    return;
                }
                else if (Activity.CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) == Android.Content.PM.Permission.Granted)
                {
                    if (!identifyLocationCalled)
                    {
                        Activity.mFusedLocationClient.RequestLocationUpdates(Activity.locRequest, Activity.mLocationCallback, Looper.MyLooper());
                    }

                }
                else
                {
                    string[] PERMISSIONS_LOCATION = { Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessCoarseLocation };
                    // Same value as RequestLocationId, so the answer reaches case 0 of
                    // OnRequestPermissionsResult.
                    int RequestLocationId = 0;
                    Activity.RequestPermissions(PERMISSIONS_LOCATION, RequestLocationId);
                }
            }
        }
        /// <summary>
        /// Handles a failed settings check. A resolvable failure shows the system dialog, answered
        /// through OnActivityResult. An unfixable one shows a fixed English toast and ends the
        /// lookup. Other status codes do nothing.
        /// </summary>
        public class StartLocationUpdatesOnFailureListener : Java.Lang.Object, IOnFailureListener
        {
            public ProductStockActivity Activity { get; set; }
            public void OnFailure(Java.Lang.Exception e)
            {
                var apiException = e as Android.Gms.Common.Apis.ApiException;
                switch (apiException.StatusCode)
                {
                    case LocationSettingsStatusCodes.ResolutionRequired:
                        try
                        {
                            // Show the dialog by calling startResolutionForResult(), and check the result
                            // in onActivityResult().
                            var resolvableApiException = (Android.Gms.Common.Apis.ResolvableApiException)e;
                            resolvableApiException.StartResolutionForResult(Activity, Activity.REQUEST_CHECK_SETTINGS);
                        }
                        catch (IntentSender.SendIntentException ex)
                        {
                        }
                        break;
                    case LocationSettingsStatusCodes.SettingsChangeUnavailable:
                        string errorMessage = "Location settings are inadequate, and cannot be fixed here. Fix in Settings.";
                        Toast.MakeText(Activity, errorMessage, ToastLength.Long).Show();
                        Activity.identifyLocationCalled = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Runs when removing the update callback completes, successful or not. It ends the lookup
        /// and puts the icon tap into "show all" mode.
        /// </summary>
        public class StopLocationUpdatesOnCompleteListener : Java.Lang.Object, IOnCompleteListener
        {
            public ProductStockActivity Activity { get; set; }
            public void OnComplete(Task task)
            {
                Activity.identifyLocationCalled = false;
                Activity.showAllStores = true;
            }
        }

        /// <summary>
        /// Requests only fine location, under RequestLocationId, so the answer reaches case 0 of
        /// OnRequestPermissionsResult.
        /// </summary>
        public class RequestPermissionsOnClickListener : Java.Lang.Object, View.IOnClickListener
        {
            public ProductStockActivity Activity { get; set; }
            public void OnClick(View v)
            {
                AndroidX.Core.App.ActivityCompat.RequestPermissions(Activity, new string[] { Android.Manifest.Permission.AccessFineLocation }, Activity.RequestLocationId);
            }
        }




        /// <summary>
        /// Makes the store name in the reservation dialog a link that opens that store's details
        /// with only its id and name.
        /// </summary>
        class StoreNameClickableSpan : Android.Text.Style.ClickableSpan
        {
            private Activity activityInstance;
            private int storeId;
            private string storeName;


            public StoreNameClickableSpan(Activity activityInstance, int storeId, string storeName)
            {
                this.activityInstance = activityInstance;
                this.storeId = storeId;
                this.storeName = storeName;
            }

            public override void OnClick(Android.Views.View widget)
            {
                var intent = new Intent(activityInstance, typeof(Activities.StoreDetailsActivity));
                string json = JsonConvert
                    .SerializeObject(new RalriLin.EntitiesV1.Store
                    {
                        StoreId = storeId,
                        StoreName = storeName
                    });
                intent.PutExtra("StoreData", json);
                activityInstance.StartActivity(intent);
            }

            /// <summary>
            /// Draws the link white and underlined instead of in the default link color.
            /// </summary>
            public override void UpdateDrawState(TextPaint ds)
            {
                base.UpdateDrawState(ds);
                ds.Color = Color.ParseColor("#ffffff");
                ds.UnderlineText = true;
            }
        }


        /// <summary>
        /// Makes "Support Team" in the dialog text open a support screen; an app setting chooses
        /// which of the two screens.
        /// </summary>
        class SupportClickableSpan : Android.Text.Style.ClickableSpan
        {
            private Activity activityInstance;

            public SupportClickableSpan(Activity activityInstance)
            {
                this.activityInstance = activityInstance;
            }

            public override void OnClick(Android.Views.View widget)
            {
                if (IxtaLialication.Current.AppSettings.isFreshDeskSupportEnabled)
                {
                    var intent = new Intent(Application.Context, typeof(Activities.Content.SupportFreshDeskActivity));
                    activityInstance.StartActivity(intent);
                }
                else
                {
                    Intent supportIntent = new Intent(Application.Context, typeof(Activities.SupportMainActivity));
                    activityInstance.StartActivity(supportIntent);
                }

            }

            /// <summary>
            /// Draws the link white without an underline.
            /// </summary>
            public override void UpdateDrawState(TextPaint ds)
            {
                base.UpdateDrawState(ds);
                ds.Color = Color.ParseColor("#ffffff");
                ds.UnderlineText = false;
            }
        }
    }
}
