/*
 * Runs a doorstep-delivery screen with four parts: a full store list loaded at start, a
 * nearest-store list, a FAQ list built from content keys, and a banner image. The nearest-store
 * list comes either from a typed place or postcode or from the device location. OnCreate prepares
 * views, adapters and location objects in InitVariables, checks Play Services in SetupActivity,
 * then awaits the full store list and the FAQ content. A location search runs from
 * MyLocationClicked to the settings check, then to the success listener that requests updates,
 * then to LocationCallbackClass storing the fix, and then UpdateLocationUi passes a "lat,long"
 * string to GetNearestStoresByNameOrPostcode. That method filters the stores by DoorstepDistance
 * and switches which list is visible. The nested listener classes share identifyLocationCalled,
 * the timeout timer and searchedByLatLong with the activity, and event handlers are attached in
 * OnResume and removed in OnPause.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Android.Gms.Tasks;
using Android.Graphics;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;
using IxtaLia.Adapters;
using IxtaLia.Helpers;
using IxtaLia.Models;
using RalriLin.Entities;
using RalriLin.EntitiesV1.Content;
using RalriLin.EntitiesV1.Stores;
using RalriLin.RepositoriesV1;
using RalriLin.RepositoriesV1.Content;
using Google.Android.Material.Snackbar;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Activity = Android.App.Activity;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Timer = System.Timers.Timer;
using Task = System.Threading.Tasks.Task;
using NearestStore = IxtaLia.Models.NearestStore;
using Store = RalriLin.EntitiesV1.Store;

namespace IxtaLia.Activities
{
    [Activity(Label = "DoorstepActivity")]
    public class DoorstepActivity : BaseActivity
    {
        /* On xml */
        TextView extraText;
        TextView faqText;
        TextView faqInfoText;
        TextView headerText;
        TextView doorstepText;
        TextView subTitleText;
        NestedScrollView scrollView;
        /// <summary>
        /// Collects question and answer pairs in displayCMSData. The FAQ adapter receives a copy of
        /// this list through FeedData rather than this list itself.
        /// </summary>
        List<FAQData> faqDataList;
        RecyclerView faqRecycleView;
        RecyclerView storecontact_RecyclerView;
        RecyclerView nearestStorecontact_RecyclerView;
        RecyclerView.LayoutManager layoutManagerRecycleView;
        RecyclerView.LayoutManager nearestlayoutManagerRecycleView;
        ImageView bannerImage;
        ImageView closeImageNoStore;
        ImageView closeImageNote;
        /// <summary>
        /// Created in OnCreate with WorkerSupportsCancellation set to false, so calling CancelAsync
        /// on it would throw InvalidOperationException.
        /// </summary>
        BackgroundWorker loadStoreDataWorker;
        /// <summary>
        /// Holds the last full store list returned by StoreRepository.GetAllStores.
        /// OnSearchCancelImageClick shows it again without a new fetch when it is non-empty.
        /// </summary>
        List<Store> storesData;
        /// <summary>
        /// The empty list the nearest-store adapter is built with. Later results reach the adapter
        /// through FeedData, not through this field.
        /// </summary>
        List<NearestStore> nearestStoresData;
        StoreContactAdapter storeadapter;
        NearestStoreContactAdapter nearestStoreAdapter;
        FAQAdapter faqAdapter;
        EditText searchEditView;
        ImageView searchCancelImage;
        ImageView btnMyLocation;
        LinearLayout ll_NoStores, ll_DoorStepNote;
        TextView tv_nostore_text, tv_doorstepnote_text;

        /// <summary>
        /// Set once in SetupActivity. IdentifyLocation uses it to choose between starting updates
        /// and showing the failure snackbar, and MyLocationClicked rebuilds the settings request
        /// only when it is true.
        /// </summary>
        bool isGooglePlayServicesInstalled;

        /// <summary>
        /// High-accuracy request built by CreateLocationRequest. The success listener passes it to
        /// RequestLocationUpdates, and BuildLocationSettingsRequest wraps it for the settings
        /// check.
        /// </summary>
        public LocationRequest locRequest;
        /// <summary>
        /// Wraps locRequest for SettingsClient.CheckLocationSettings. It keeps the locRequest it
        /// was built from until BuildLocationSettingsRequest runs again.
        /// </summary>
        LocationSettingsRequest mLocationSettingsRequest;

        /// <summary>
        /// Requested interval between location updates: 10000 ms.
        /// </summary>
        const long UPDATE_INTERVAL_IN_MILLISECONDS = 10000;
        /// <summary>
        /// Half the normal interval, so 5000 ms. Updates may arrive this often when other apps
        /// request location.
        /// </summary>
        const long FASTEST_UPDATE_INTERVAL_IN_MILLISECONDS = UPDATE_INTERVAL_IN_MILLISECONDS / 2;

        /// <summary>
        /// Request code passed to StartResolutionForResult when the settings check fails with a
        /// resolvable status.
        /// </summary>
        public int REQUEST_CHECK_SETTINGS = 1;
        /// <summary>
        /// Request code for the runtime location permission request. The success listener uses the
        /// same value, 0, in a local variable.
        /// </summary>
        public readonly int RequestLocationId = 0;
        /// <summary>
        /// Keeps a second location search from starting while one is pending. MyLocationClicked
        /// sets it. UpdateLocationUi, DisplayLocationSnackbar, OnPause, the stop-updates listener,
        /// the SettingsChangeUnavailable case and the error paths of MyLocationClicked clear it.
        /// </summary>
        public bool identifyLocationCalled = false;
        public SettingsClient mSettingsClient;
        /// <summary>
        /// Updates are registered on this client by the success listener and removed by
        /// StopLocationUpdates. Both use mLocationCallback, so the removal matches the
        /// registration.
        /// </summary>
        public FusedLocationProviderClient mFusedLocationClient;
        public LocationCallback mLocationCallback;
        /// <summary>
        /// Written by LocationCallbackClass with the result's last location just before
        /// UpdateLocationUi reads it.
        /// </summary>
        public Android.Locations.Location mCurrentLocation;
        int intervalTime = 25000;
        /// <summary>
        /// Timeout for a location search. IdentifyLocation starts it, and a fix (through
        /// UpdateLocationUi), the timeout itself or OnPause stops it.
        /// </summary>
        Timer timer;
        string boxID;
        /// <summary>
        /// Decides how GetNearestStoresByNameOrPostcode reads its query: true means a "lat,long"
        /// string from UpdateLocationUi, false means typed text to geocode. Each caller sets it
        /// just before the call.
        /// </summary>
        bool searchedByLatLong;

        /// <summary>
        /// Layout resource id handed to BaseActivity through this override. The ids looked up in
        /// InitVariables belong to this layout.
        /// </summary>
        protected override int layoutResource => Resource.Layout.database_doorstep_stores;

        protected override string screenName => "Product Detail Screen";

        /// <summary>
        /// Because this method is async void, the lifecycle moves on to OnResume while the awaits
        /// below are pending. The FAQ request starts only after GetAndDisplayAllStores returns, and
        /// the banner load starts only after both.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // InitVariables creates the timer, the location clients and the adapters that the
            // later steps and OnResume use, so it runs before them.
            InitVariables();
            SetupActivity();
            loadStoreDataWorker = new BackgroundWorker { WorkerSupportsCancellation = false };
            
            await GetAndDisplayAllStores();
            await GetFAQData();
            string URL = "https://static.shop.example/region_images/doorstepdelivery/doorstep-im.png";
            PicassoCallback callback = new PicassoCallback();
            callback.imageView = bannerImage;
            // The same placeholder drawable is passed in both resource positions of the image load
            // call.
            ImageLoadHelper.GetInstance().ImageLoad(URL, Resource.Drawable.placeholder_jaltenor_email_logo_android, Resource.Drawable.placeholder_jaltenor_email_logo_android, bannerImage, callback, 2);
        }

        /// <summary>
        /// Looks up every view and builds the FAQ adapter and the two store adapters over empty
        /// lists. It then fills the static texts from string resources and prepares the location
        /// client, settings client, callback, request and settings request that a later location
        /// search uses.
        /// </summary>
        private void InitVariables()
        {
            faqText = FindViewById<TextView>(Resource.Id.faqText);
            faqInfoText = FindViewById<TextView>(Resource.Id.faqInfoText);
            headerText = FindViewById<TextView>(Resource.Id.headerText);
            subTitleText = FindViewById<TextView>(Resource.Id.subTitleText);
            doorstepText = FindViewById<TextView>(Resource.Id.doorstepText);
            scrollView = FindViewById<NestedScrollView>(Resource.Id.scrollView);
            extraText = FindViewById<TextView>(Resource.Id.extraText);
            bannerImage = FindViewById<ImageView>(Resource.Id.banner_image);
            closeImageNote = FindViewById<ImageView>(Resource.Id.close_image_Note);
            closeImageNoStore = FindViewById<ImageView>(Resource.Id.close_image_storelocator);
            btnMyLocation = FindViewById<ImageView>(Resource.Id.btn_my_location);
            ll_NoStores = FindViewById<LinearLayout>(Resource.Id.ll_data_NoStore);
            // The no-stores panel starts hidden and the doorstep note starts visible. A
            // nearest-store search with no result reverses both.
            ll_NoStores.Visibility = ViewStates.Gone;
            ll_DoorStepNote = FindViewById<LinearLayout>(Resource.Id.ll_doorstep_note);
            ll_DoorStepNote.Visibility = ViewStates.Visible;
            faqRecycleView = FindViewById<RecyclerView>(Resource.Id.faqRecycleView);
            tv_nostore_text = FindViewById<TextView>(Resource.Id.tv_no_stores_text);
            tv_doorstepnote_text = FindViewById<TextView>(Resource.Id.tv_doorstep_note_text);
            storecontact_RecyclerView = FindViewById<RecyclerView>(Resource.Id.store_contact_recyclerView);
            nearestStorecontact_RecyclerView = FindViewById<RecyclerView>(Resource.Id.nearest_store_contact_recyclerView);
            searchEditView = FindViewById<EditText>(Resource.Id.search_text);
            searchCancelImage = FindViewById<ImageView>(Resource.Id.search_cancel_image);
            /* code for FAQs */
            faqDataList = new List<FAQData>();
            // The adapter is created over the same list object that displayCMSData later appends
            // to.
            faqAdapter = new FAQAdapter(this, faqDataList);
            faqRecycleView.SetLayoutManager(new LinearLayoutManager(this));
            faqRecycleView.SetAdapter(faqAdapter);
            /* code for FAQ ends */
            /* code for Stores */
            storesData = new List<Store>();
            nearestStoresData = new List<NearestStore>();
            storeadapter = new StoreContactAdapter(this, storesData);
            nearestStoreAdapter = new NearestStoreContactAdapter(this, nearestStoresData);
            // Each RecyclerView gets its own layout manager, because a LayoutManager instance can
            // be attached to only one RecyclerView at a time.
            layoutManagerRecycleView = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
            nearestlayoutManagerRecycleView = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
            storecontact_RecyclerView.SetLayoutManager(layoutManagerRecycleView);
            nearestStorecontact_RecyclerView.SetLayoutManager(nearestlayoutManagerRecycleView);
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                storecontact_RecyclerView.NestedScrollingEnabled = true;
                nearestStorecontact_RecyclerView.NestedScrollingEnabled = true;
            }
            storecontact_RecyclerView.SetAdapter(storeadapter);
            nearestStorecontact_RecyclerView.SetAdapter(nearestStoreAdapter);
            /* code for stores end */
            string doorStepsNote = Common.GetStringResource(this, Resource.String.doorsteps_note);
            // "@X" in the note text is replaced with the delivery radius from settings.
            doorStepsNote = doorStepsNote.Replace("@X", IxtaLialication.Current.AppSettings.DoorstepDistance.ToString());
            // The note is parsed as HTML after the substitution, so markup in the string resource
            // shows as styled text.
            tv_doorstepnote_text.SetText(Html.FromHtml(doorStepsNote), TextView.BufferType.Normal);
            tv_nostore_text.Text = Common.GetStringResource(this, Resource.String.no_store_content);
            // If no location fix arrives within intervalTime (25000 ms) after IdentifyLocation
            // starts the timer, OnTimedEvent shows the retry snackbar.
            timer = new Timer { Interval = intervalTime };
            // The clients and the callback are created here so StartLocationUpdates,
            // StopLocationUpdates and MyLocationClicked can use them later without creating them
            // again.
            mFusedLocationClient = LocationServices.GetFusedLocationProviderClient(this);
            mSettingsClient = LocationServices.GetSettingsClient(this);
            CreateLocationCallback();
            CreateLocationRequest();
            // Wraps the locRequest built on the line above, so CreateLocationRequest has to come
            // first.
            BuildLocationSettingsRequest();
            headerText.Text = Common.GetStringResource(this, Resource.String.doorstep_header);
            doorstepText.Text = Common.GetStringResource(this, Resource.String.buy_with_doorstep_text);
            // faqText and extraText show the same string. Tapping faqText scrolls down to
            // extraText through ExtraText_Click.
            faqText.Text = Common.GetStringResource(this, Resource.String.doorsteps_delivery);
            extraText.Text = Common.GetStringResource(this, Resource.String.doorsteps_delivery);
            subTitleText.Text = Common.GetStringResource(this, Resource.String.active_nearest_doorsteps);
        }

        void SetupActivity()
        {
            // Location features depend on Play Services. Without it, IdentifyLocation shows the
            // failure snackbar instead.
            isGooglePlayServicesInstalled = Common.IsPlayServicesAvailable(this);
            if (isGooglePlayServicesInstalled)
                CreateLocationRequest();
        }

        /// <summary>
        /// LocationCallbackClass calls this each time a location result arrives. The existing
        /// search, list and panel logic then runs with the device's coordinates.
        /// </summary>
        void UpdateLocationUi()
        {
            // The flag is cleared, the timer stopped and updates removed first. One fix is enough
            // for a search, and stopping the timer keeps the "unable to identify location"
            // snackbar from firing after a fix has already arrived.
            identifyLocationCalled = false;
            timer.Stop();
            StopLocationUpdates();

            // A latitude or longitude of exactly 0 is treated as "no fix", and the search is not
            // run.
            if (mCurrentLocation.Latitude != 0 && mCurrentLocation.Longitude != 0)
            {
                // The en-US culture forces a '.' decimal separator. That way the only comma in
                // "lat,long" is the separator that the Split(',') further down relies on. For
                // example, "51.5,-0.12" splits into "51.5" and "-0.12".
                string queryLocationStr = mCurrentLocation.Latitude.ToString(new CultureInfo("en-US")) + "," + mCurrentLocation.Longitude.ToString(new CultureInfo("en-US"));
                searchedByLatLong = true;
                // The returned task is not awaited. Errors are handled inside the catch blocks of
                // GetNearestStoresByNameOrPostcode.
                GetNearestStoresByNameOrPostcode(queryLocationStr);
            }
        }

        /// <summary>
        /// Asks for high-accuracy updates every 10000 ms and accepts them as often as every 5000
        /// ms.
        /// </summary>
        protected void CreateLocationRequest()
        {

            locRequest = new LocationRequest();
            locRequest.SetInterval(UPDATE_INTERVAL_IN_MILLISECONDS);
            locRequest.SetFastestInterval(FASTEST_UPDATE_INTERVAL_IN_MILLISECONDS);
            locRequest.SetPriority(LocationRequest.PriorityHighAccuracy);
        }

        /// <summary>
        /// The callback keeps a reference to this activity so it can store the fix and run
        /// UpdateLocationUi.
        /// </summary>
        public void CreateLocationCallback()
        {
            mLocationCallback = new LocationCallbackClass
            {
                Activity = this
            };
        }

        /// <summary>
        /// Looks up stores near a "lat,long" query and refills the nearest-store adapter. Unlike
        /// GetNearestStoresByNameOrPostcode, it has no geocoding, no decimal-comma replacement, no
        /// DoorstepDistance filter and no visibility changes.
        /// </summary>
        private async Task GetNearestStores(string query)
        {
            string errorMessage = "";
            try
            {
                // The query must be "lat,long". Fewer than two parts throws IndexOutOfRange, which
                // the general catch below handles.
                string[] myQueryParams = query.Split(',');
                // The coordinates stay strings and go to the repository exactly as they appear in
                // the query.
                StoreDetail storeLatLong = new StoreDetail
                {
                    Latitude = myQueryParams[0],
                    Longitude = myQueryParams[1]
                };

                if (!string.IsNullOrEmpty(storeLatLong.Latitude.ToString()) && !string.IsNullOrEmpty(storeLatLong.Longitude.ToString()))
                {
                    List<NearestStore> storesList = new List<NearestStore>();

                    var nearestStorelist = await StoreRepository.GetNearestStores(storeLatLong.Latitude, storeLatLong.Longitude);

                    foreach (var item in nearestStorelist)
                    {
                        // Html.FromHtml(...).ToString() turns HTML in the store name into plain
                        // text, so an entity such as "&amp;" is shown as "&".
                        NearestStore nearestStorePlace = new NearestStore
                        {
                            StoreName = Html.FromHtml(item.StoreName).ToString(),
                            StoreId = item.StoreId,
                            Distance = item.Distance,
                            StoreImageUrls = item.StoreImageUrls,
                            Latitude = item.Latitude,
                            Longitude = item.Longitude,
                            Timings = item.Timings,
                            RegionImageUrls = item.RegionImageUrls,
                            PhoneNumber = item.PhoneNumber
                        };

                        storesList.Add(nearestStorePlace);
                    }

                    // An empty result leaves the current list untouched.
                    if (storesList.Count > 0)
                    {
                        nearestStoreAdapter.ClearData();
                            // The adapter is notified after clearing and again after feeding, on
                            // the UI thread.
                            RunOnUiThread(() => nearestStoreAdapter.NotifyDataSetChanged());
                            nearestStoreAdapter.FeedData(storesList);
                            RunOnUiThread(() => nearestStoreAdapter.NotifyDataSetChanged());
                    }
                }
            }
            catch (TimeoutException ex)
            {
                // Each failure type is tracked and gets an indefinite snackbar whose retry action
                // calls RetrySearch. The catch blocks differ in the message: a timeout uses the
                // failed-to-load text.
                Common.TrackError(ex);
                errorMessage = Common.GetStringResource(this, Resource.String.failed_to_load_items_message);
                Snackbar snackbar = Snackbar.Make(scrollView, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.doorstep_snackbar_retry), v => RetrySearch());
                snackbar.Show();
            }
            catch (WebException ex)
            {
                Common.TrackError(ex);
                // For a WebException the snackbar appears only when CheckNetworkConnection returns
                // true. Otherwise the error is only tracked.
                bool networkCheckResult = await CheckNetworkConnection();
                if (networkCheckResult)
                {
                    errorMessage = Common.GetStringResource(this, Resource.String.doorstep_snackbar_oops_something);
                    Snackbar snackbar = Snackbar.Make(scrollView, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.doorstep_snackbar_retry), v => RetrySearch());
                    snackbar.Show();
                }
            }
            catch (ApplicationException ex)
            {
                Common.TrackError(ex);
                // For an ApplicationException, the exception's own message becomes the snackbar
                // text.
                errorMessage = ex.Message;
                Snackbar snackbar = Snackbar.Make(scrollView, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.doorstep_snackbar_retry), v => RetrySearch());
                snackbar.Show();
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
                // Any other exception uses the internet-unavailable text.
                errorMessage = Common.GetStringResource(this, Resource.String.problem_loading_item_message_internet_unavailable);
                Snackbar snackbar = Snackbar.Make(scrollView, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.doorstep_snackbar_retry), v => RetrySearch());
                snackbar.Show();
            };
        }

        /// <summary>
        /// Builds the list of content keys, fetches them in one ContentRepository call and passes
        /// the result to displayCMSData. With a DoorstepFaqCount of 0, only the heading key is
        /// requested.
        /// </summary>
        public async Task GetFAQData()
        {
            List<string> faqKeys = new List<string>();
            faqKeys.Add("doorstepdelivery/faqs/heading");
            // One heading key plus a question and an answer key for each index. For example, a
            // DoorstepFaqCount of 2 gives 5 keys: heading, question-1, answer-1, question-2,
            // answer-2.
            for (int i = 1; i <= IxtaLialication.Current.AppSettings.DoorstepFaqCount; i++)
            {
                faqKeys.Add("doorstepdelivery/faqs/question-" + i.ToString());
                faqKeys.Add("doorstepdelivery/faqs/answer-" + i.ToString());

            }
            // A null result leaves the FAQ heading and the FAQ list as they were.
            List<RalriLin.EntitiesV1.Content.Content> contentData = await ContentRepository.GetContent(faqKeys, 5);
            if (contentData != null)
            {
                displayCMSData(contentData);
            }
        }

        /// <summary>
        /// Matches the content items to their keys by exact string comparison. Each key is searched
        /// for separately, so the order of items in contentData does not matter.
        /// </summary>
        public void displayCMSData(List<RalriLin.EntitiesV1.Content.Content> contentData)
        {
            // Only the first entry for the heading key is used.
            List<RalriLin.EntitiesV1.Content.Content> headingData = contentData.FindAll(p => p.contentKey == ("doorstepdelivery/faqs/heading"));
            if (headingData != null && headingData.Count > 0)
            {
                faqInfoText.Text = headingData[0].content.ToString();
            }
            for (int i = 1; i <= IxtaLialication.Current.AppSettings.DoorstepFaqCount; i++)
            {
                List<RalriLin.EntitiesV1.Content.Content> questionData = contentData.FindAll(p => p.contentKey == ("doorstepdelivery/faqs/question-" + i.ToString()));
                List<RalriLin.EntitiesV1.Content.Content> answerData = contentData.FindAll(p => p.contentKey == ("doorstepdelivery/faqs/answer-" + i.ToString()));
                // A pair is added only when both the question and the answer came back. An index
                // that is missing either one is skipped.
                if (answerData != null && questionData != null && answerData.Count > 0 && questionData.Count > 0)
                {
                    // When a key appears more than once, only its first match is used.
                    FAQData faqDataInfoText = new FAQData(questionData[0].content, answerData[0].content);
                    // Pairs are appended in index order, 1 to DoorstepFaqCount, with skipped
                    // indexes left out. For example, with a count of 3 and answer-2 missing, the
                    // list holds pairs 1 and 3.
                    faqDataList.Add(faqDataInfoText);
                }
            }
            if (faqDataList != null)
            {
                // ToList gives the adapter a copy, so later appends to faqDataList do not reach
                // the adapter until FeedData is called again.
                faqAdapter.FeedData(faqDataList.ToList());
                faqAdapter.NotifyDataSetChanged();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Handlers are attached in OnResume and detached in OnPause. The two lists must stay
            // in step, or a handler would run twice after a resume.
            timer.Elapsed += OnTimedEvent;
            if (faqText != null)
            {
                // The FAQ heading text is the tap target that scrolls to extraText.
                faqText.Click += ExtraText_Click;
            }
            if (searchEditView != null)
            {
                searchEditView.EditorAction += HandleEditorAction;
                searchEditView.TextChanged += OnSearchEditViewTextChange;
            }
            if (searchCancelImage != null)
            {
                searchCancelImage.Click += OnSearchCancelImageClick;
            }
            if (btnMyLocation != null)
            {
                btnMyLocation.Click += MyLocationClicked;
            }
            if (closeImageNoStore != null)
            {
                closeImageNoStore.Click += CloseImageNoStore_Click;
            }
            if (closeImageNote != null)
            {
                closeImageNote.Click += CloseImageNote_Click;
            }
        }

        /// <summary>
        /// Hides the doorstep note when its close icon is tapped. A note that is already hidden is
        /// left alone.
        /// </summary>
        private void CloseImageNote_Click(object sender, EventArgs e)
        {
            if (ll_DoorStepNote != null && ll_DoorStepNote.Visibility == ViewStates.Visible)
            {
                ll_DoorStepNote.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Hides the no-stores panel when its close icon is tapped. Nothing changes if the panel is
        /// already hidden.
        /// </summary>
        private void CloseImageNoStore_Click(object sender, EventArgs e)
        {
            if (ll_NoStores != null && ll_NoStores.Visibility == ViewStates.Visible)
            {
                ll_NoStores.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Fires when intervalTime passes after IdentifyLocation started the timer and no fix has
        /// stopped it.
        /// </summary>
        void OnTimedEvent(object sender, System.Timers.ElapsedEventArgs e)
        {
            DisplayLocationSnackbar();
        }

        /// <summary>
        /// The timer is stopped first so the snackbar appears once per IdentifyLocation run, even
        /// though a System.Timers.Timer repeats by default. Clearing the flag lets the location
        /// button start a new search.
        /// </summary>
        void DisplayLocationSnackbar()
        {
            timer.Stop();
            identifyLocationCalled = false;
            // The snackbar's retry action goes to RetryLocationSearch, which starts the timer and
            // the location updates again.
            Snackbar snackbar = Snackbar.Make(scrollView, Common.GetStringResource(this, Resource.String.unable_to_identify_location_feature_text), Snackbar.LengthIndefinite)
                .SetAction(Common.GetStringResource(this, Resource.String.doorstep_snackbar_retry), v => RetryLocationSearch());
            snackbar.Show();
        }

        /// <summary>
        /// Stopping the timer before IdentifyLocation starts it again makes the 25000 ms window
        /// count from the retry, not from the first start.
        /// </summary>
        void RetryLocationSearch()
        {
            timer.Stop();
            IdentifyLocation();
        }

        /// <summary>
        /// Starts a timed location search when Play Services is present, and otherwise shows the
        /// failure snackbar at once. The timer starts before the settings check, so the timeout
        /// also covers the time that check takes.
        /// </summary>
        public async void IdentifyLocation()
        {
            if (isGooglePlayServicesInstalled)
            {
                timer.Start();
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.identify_location_notification), ToastLength.Long);
                StartLocationUpdates();
            }
            else
            {
                DisplayLocationSnackbar();
                StopLocationUpdates();
            }
        }

        /// <summary>
        /// Checks the device's location settings against mLocationSettingsRequest. On success the
        /// listener requests updates or asks for permission; on failure the other listener can open
        /// the settings dialog.
        /// </summary>
        public void StartLocationUpdates()
        {
            Android.Gms.Tasks.Task localizedTask = mSettingsClient.CheckLocationSettings(mLocationSettingsRequest);
            // Copies the activity's flag as it is now. A later change to the activity's flag does
            // not reach this listener.
            localizedTask.AddOnSuccessListener(this, new StartLocationUpdatesOnSuccessListener { identifyLocationCalled = identifyLocationCalled, Activity = this });
            // Passing the activity scopes both listeners to it, so Play Services removes them when
            // the activity stops.
            localizedTask.AddOnFailureListener(this, new StartLocationUpdatesOnFailureListener
            {
                Activity = this
            });
        }

        /// <summary>
        /// Removes the updates registered with mLocationCallback. The complete listener then clears
        /// identifyLocationCalled.
        /// </summary>
        public void StopLocationUpdates()
        {
            mFusedLocationClient.RemoveLocationUpdates(mLocationCallback).AddOnCompleteListener(this, new StopLocationUpdatesOnCompleteListener
            {
                Activity = this
            });
        }

        /// <summary>
        /// Has the shape of a DoWork handler. Because it is async void, it returns to its caller at
        /// the first await, before the stores arrive.
        /// </summary>
        private async void LoadStoreData(object sender, DoWorkEventArgs e)
        {
            await GetAndDisplayAllStores();
        }

        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Resets storesData and starts loading the full store list. The fetch and its error
        /// snackbars run inside UpdateStoresData.
        /// </summary>
        public async Task GetAndDisplayAllStores()
        {
            string errorMessage = "";
            // storesData becomes an empty list before loading. While the request is pending,
            // OnSearchCancelImageClick sees no cached stores and fetches again.
            storesData = new List<Store>();
            if (storesData.Count == 0)
            {
                try
                {
                    // GetStoreData is started without await, so this method returns before the
                    // list arrives.
                    GetStoreData();
                }
                catch (TimeoutException ex)
                {
                    Common.TrackError(ex);
                    errorMessage = Common.GetStringResource(this, Resource.String.failed_to_load_items_message);
                    Snackbar snackbar = Snackbar.Make(scrollView, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.doorstep_snackbar_retry), v => RetrySearch());
                    snackbar.Show();
                }
                catch (WebException ex)
                {
                    Common.TrackError(ex);
                    bool networkCheckResult = await CheckNetworkConnection();
                    if (networkCheckResult)
                    {
                        errorMessage = Common.GetStringResource(this, Resource.String.doorstep_snackbar_oops_something);
                        Snackbar snackbar = Snackbar.Make(scrollView, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.doorstep_snackbar_retry), v => RetrySearch());
                        snackbar.Show();
                    }
                }
                catch (ApplicationException ex)
                {
                    Common.TrackError(ex);
                    errorMessage = ex.Message;
                    Snackbar snackbar = Snackbar.Make(scrollView, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.doorstep_snackbar_retry), v => RetrySearch());
                    snackbar.Show();
                }
                catch (Exception ex)
                {
                    Common.TrackError(ex);
                    errorMessage = Common.GetStringResource(this, Resource.String.problem_loading_item_message_internet_unavailable);
                    Snackbar snackbar = Snackbar.Make(scrollView, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.doorstep_snackbar_retry), v => RetrySearch());
                    snackbar.Show();
                }
            }
        }

        /// <summary>
        /// Calls UpdateStoresData a second time when the first call throws. An exception from the
        /// second call faults the returned task.
        /// </summary>
        async Task GetStoreData()
        {
            try
            {
                await UpdateStoresData();
            }
            catch (Exception)
            {
                await UpdateStoresData();
            }
        }

        /// <summary>
        /// Fetches all stores, keeps them in storesData and shows them through StoreListOperation.
        /// </summary>
        async Task UpdateStoresData()
        {
            string errorMessage = "";
            try
            {
                storesData = await StoreRepository.GetAllStores();
                // A null or empty result skips StoreListOperation, so the views keep what they
                // showed before, while storesData still takes that result.
                if (storesData != null && storesData.Count > 0)
                {
                    StoreListOperation(storesData);
                }
            }
            catch (TimeoutException ex)
            {
                // Error handling matches GetNearestStores: the error is tracked and an indefinite
                // snackbar is shown with a retry through RetrySearch. For a WebException the
                // snackbar appears only when CheckNetworkConnection returns true.
                Common.TrackError(ex);
                errorMessage = Common.GetStringResource(this, Resource.String.failed_to_load_items_message);
                Snackbar snackbar = Snackbar.Make(scrollView, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.doorstep_snackbar_retry), v => RetrySearch());
                snackbar.Show();
            }
            catch (WebException ex)
            {
                Common.TrackError(ex);
                bool networkCheckResult = await CheckNetworkConnection();
                if (networkCheckResult)
                {
                    errorMessage = Common.GetStringResource(this, Resource.String.doorstep_snackbar_oops_something);
                    Snackbar snackbar = Snackbar.Make(scrollView, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.doorstep_snackbar_retry), v => RetrySearch());
                    snackbar.Show();
                }
            }
            catch (ApplicationException ex)
            {
                Common.TrackError(ex);
                errorMessage = ex.Message;
                Snackbar snackbar = Snackbar.Make(scrollView, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.doorstep_snackbar_retry), v => RetrySearch());
                snackbar.Show();
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
                errorMessage = Common.GetStringResource(this, Resource.String.problem_loading_item_message_internet_unavailable);
                Snackbar snackbar = Snackbar.Make(scrollView, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.doorstep_snackbar_retry), v => RetrySearch());
                snackbar.Show();
            }
        }

        /// <summary>
        /// Switches the screen to the full store list: shows its RecyclerView, hides the
        /// nearest-store list and the no-stores panel, and replaces the adapter contents.
        /// Exceptions here are tracked but not shown to the user.
        /// </summary>
        public void StoreListOperation(List<Store> storesData)
        {
            try
            {
                if (storesData.Count > 0)
                {
                    if (storesData.Count > 0)
                    {
                        storecontact_RecyclerView.Visibility = ViewStates.Visible;
                        if (nearestStorecontact_RecyclerView.Visibility == ViewStates.Visible)
                        {
                            nearestStorecontact_RecyclerView.Visibility = ViewStates.Gone;
                        }
                        // Any no-stores panel left from a previous search is hidden.
                        if (ll_NoStores.Visibility == ViewStates.Visible)
                        {
                            ll_NoStores.Visibility = ViewStates.Gone;
                        }
                        // Clearing before feeding makes the adapter hold exactly this list instead
                        // of the earlier list with this one added.
                        storeadapter.ClearData();
                        storeadapter.FeedData(storesData);
                        storeadapter.NotifyDataSetChanged();
                    }
                    else
                    {
                        storecontact_RecyclerView.Visibility = ViewStates.Gone;
                        nearestStorecontact_RecyclerView.Visibility = ViewStates.Gone;
                        ll_NoStores.Visibility = ViewStates.Visible;
                        ll_DoorStepNote.Visibility = ViewStates.Gone;
                    }
                }
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
            }
        }

        /// <summary>
        /// The retry actions from both the full-list load and the nearest-store searches come here,
        /// and they all reload the full store list.
        /// </summary>
        private async void RetrySearch()
        {
            await GetAndDisplayAllStores();
        }

        private void ExtraText_Click(object sender, EventArgs e)
        {
            // Scrolls so that extraText is at the top, then focuses it.
            scrollView.ScrollTo(0, (int)extraText.GetY());
            extraText.RequestFocus();
        }

        /// <summary>
        /// Runs a typed search when the keyboard's Done action or Enter is pressed.
        /// </summary>
        private async void HandleEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            // Other keys pass through unhandled. Only Done or Enter starts a search.
            e.Handled = false;

            if (e.ActionId == ImeAction.Done || (e.Event != null && e.Event.KeyCode == Keycode.Enter))
            {
                // Blank or whitespace-only input does not start a search, but the key is still
                // consumed.
                if (!string.IsNullOrEmpty(searchEditView.Text.Trim()))
                {
                    try
                    {
                        // Clearing this flag makes the search geocode the typed text instead of
                        // splitting it as "lat,long".
                        searchedByLatLong = false;
                        // The text is passed untrimmed; the trim is used only for the emptiness
                        // check. Exceptions are dropped by the empty catch so that this async void
                        // handler does not rethrow them on the UI thread.
                        await GetNearestStoresByNameOrPostcode(searchEditView.Text);
                    }
                    catch (Exception)
                    {
                    }
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Starts a location search from the location button by running the settings check, after
        /// which the success listener requests updates. Unlike IdentifyLocation, this path does not
        /// start the timeout timer.
        /// </summary>
        private async void MyLocationClicked(object sender, EventArgs e)
        {
            if (isGooglePlayServicesInstalled)
            {
                // The settings request is rebuilt on each tap from the current locRequest.
                BuildLocationSettingsRequest();
            }

            // The flag stops repeated taps from starting several settings checks and location
            // requests at once. Every failure path below clears it again.
            if (!identifyLocationCalled)
            {
                try
                {
                    identifyLocationCalled = true;
                    if (mLocationSettingsRequest != null)
                    {
                        Android.Gms.Tasks.Task localizedTask = mSettingsClient.CheckLocationSettings(mLocationSettingsRequest);
                        // This listener's own identifyLocationCalled stays false. On API 23 and
                        // above with permission granted, it therefore requests updates.
                        localizedTask.AddOnSuccessListener(this, new StartLocationUpdatesOnSuccessListener
                        {
                            Activity = this
                        });
                        localizedTask.AddOnFailureListener(this, new StartLocationUpdatesOnFailureListener
                        {
                            Activity = this
                        });
                    }
                    else
                    {
                        // The action on this snackbar only hides the snackbar and does not retry
                        // the search.
                        identifyLocationCalled = false;
                        Snackbar snackbar = Snackbar.Make(scrollView, Common.GetStringResource(this, Resource.String.unable_to_identify_location_feature_text), Snackbar.LengthIndefinite)
                            .SetAction(Common.GetStringResource(this, Resource.String.retry_button_text), v => Common.HideSnackBar());
                        snackbar.Show();
                    }
                }
                catch (Exception ex)
                {
                    identifyLocationCalled = false;
                    Snackbar snackbar = Snackbar.Make(scrollView, Common.GetStringResource(this, Resource.String.unable_to_identify_location_feature_text), Snackbar.LengthIndefinite)
                            .SetAction(Common.GetStringResource(this, Resource.String.retry_button_text), v => Common.HideSnackBar());
                    snackbar.Show();
                }
            }
        }

        /// <summary>
        /// Wraps the current locRequest. Call it again after locRequest is replaced so the settings
        /// check uses the new request.
        /// </summary>
        protected void BuildLocationSettingsRequest()
        {
            LocationSettingsRequest.Builder builder = new LocationSettingsRequest.Builder();
            builder.AddLocationRequest(locRequest);
            mLocationSettingsRequest = builder.Build();
        }

        /// <summary>
        /// Turns the query into coordinates, either by geocoding typed text or by splitting a
        /// "lat,long" string as searchedByLatLong says. It then asks the store service for nearby
        /// stores, keeps those within DoorstepDistance kilometres, and shows them or the no-stores
        /// panel.
        /// </summary>
        private async Task GetNearestStoresByNameOrPostcode(string query)
        {
            string errorMessage = "";
            try
            {
                StoreDetail storeLatLong;
                if (!searchedByLatLong)
                {
                    Geocoder geocoder = new Geocoder(this);
                    if (Common.IsConnectedToInternetConnectiveManager())
                    {
                        // The country name is appended to the typed text so the geocoder resolves
                        // the postcode or place within the app's country. Only the first match is
                        // used.
                        IList<Address> addresses = await geocoder.GetFromLocationNameAsync(query + "," + Common.GetFullCountryName(IxtaLialication.Current.CountryCode), 1);
                        storeLatLong = new StoreDetail
                        {
                            Latitude = addresses.Count > 0 ? addresses[0].Latitude.ToString() : "",
                            Longitude = addresses.Count > 0 ? addresses[0].Longitude.ToString() : ""
                        };
                    }
                    else
                    {
                        // With no connection the geocoder is not tried. The WebException sends the
                        // flow to the network-check branch below.
                        throw new WebException(Common.GetStringResource(this, Resource.String.doorstep_error_check_network_settings));
                    }
                }
                else
                {
                    // This branch expects the en-US "lat,long" string built by UpdateLocationUi,
                    // whose coordinates already use '.' as the decimal mark.
                    string[] myQueryParams = query.Split(',');
                    storeLatLong = new StoreDetail
                    {
                        Latitude = myQueryParams[0],
                        Longitude = myQueryParams[1]
                    };
                }

                // If the geocoder found no address, both coordinates are empty strings. In that
                // case the whole lookup is skipped and the lists and panels are left as they were.
                if (!string.IsNullOrEmpty(storeLatLong.Latitude.ToString()) && !string.IsNullOrEmpty(storeLatLong.Longitude.ToString()))
                {
                    // Geocoder coordinates were turned into text with the current culture, so in
                    // comma-decimal locales they read like "51,5". The comma is swapped for a dot
                    // before the coordinates are sent to the store service.
                    if (storeLatLong.Latitude.Contains(","))
                    {
                        storeLatLong.Latitude = storeLatLong.Latitude.Replace(",", ".");
                    }
                    if (storeLatLong.Longitude.Contains(","))
                    {
                        storeLatLong.Longitude = storeLatLong.Longitude.Replace(",", ".");
                    }

                    // storesList receives every store the service returns, while nearestStoreList
                    // receives only those that pass the distance check below.
                    List<NearestStore> storesList = new List<NearestStore>();
                    List<NearestStore> nearestStoreList = new List<NearestStore>();

                    var nearestStorelist = await StoreRepository.GetNearestStores(storeLatLong.Latitude, storeLatLong.Longitude);

                    foreach (var item in nearestStorelist)
                    {
                        // IsAvailableForCollectionBeta is copied here but not in GetNearestStores.
                        NearestStore nearestStorePlace = new NearestStore
                        {
                            StoreName = Html.FromHtml(item.StoreName).ToString(),
                            StoreId = item.StoreId,
                            Distance = item.Distance,
                            StoreImageUrls = item.StoreImageUrls,
                            Latitude = item.Latitude,
                            Longitude = item.Longitude,
                            Timings = item.Timings,
                            IsAvailableForCollectionBeta = item.IsAvailableForCollectionBeta,
                            RegionImageUrls = item.RegionImageUrls,
                            PhoneNumber = item.PhoneNumber
                        };

                        storesList.Add(nearestStorePlace);
                    }

                    // Only stores within DoorstepDistance kilometres of the searched point are
                    // shown. The distance is worked out on the device from each store's
                    // coordinates.
                    foreach (var store in storesList)
                    {
                        Location fromLocation = new Location("");
                        Location toLocation = new Location("");
                        // The invariant culture expects '.' decimals, and the comma replacement
                        // above ensures that for the searched point. A store coordinate that does
                        // not parse throws FormatException, which the general catch handles.
                        fromLocation.Latitude = Convert.ToDouble(storeLatLong.Latitude, CultureInfo.InvariantCulture);
                        fromLocation.Longitude = Convert.ToDouble(storeLatLong.Longitude, CultureInfo.InvariantCulture);
                        toLocation.Latitude = Convert.ToDouble(store.Latitude, CultureInfo.InvariantCulture);
                        toLocation.Longitude = Convert.ToDouble(store.Longitude, CultureInfo.InvariantCulture);

                        // Location.DistanceTo returns metres, so dividing by 1000 gives
                        // kilometres, the unit DoorstepDistance is compared in. For example, 4250
                        // m becomes 4.25 km, and that store is kept when DoorstepDistance is 5.
                        float distance = fromLocation.DistanceTo(toLocation) / 1000;
                        if (distance <= IxtaLialication.Current.AppSettings.DoorstepDistance)
                        {
                            nearestStoreList.Add(store);
                        }
                    }

                    // A non-empty result shows the nearest-store list in place of the full list.
                    // An empty result shows the no-stores panel, hides the note and empties both
                    // adapters.
                    if (nearestStoreList.Count > 0)
                    {
                        nearestStorecontact_RecyclerView.Visibility = ViewStates.Visible;
                        if (storecontact_RecyclerView.Visibility == ViewStates.Visible)
                        {
                            storecontact_RecyclerView.Visibility = ViewStates.Gone;
                        }
                        if (ll_NoStores.Visibility == ViewStates.Visible)
                        {
                            ll_NoStores.Visibility = ViewStates.Gone;
                        }
                        nearestStoreAdapter.ClearData();
                        RunOnUiThread(() => nearestStoreAdapter.NotifyDataSetChanged());
                        nearestStoreAdapter.FeedData(nearestStoreList);
                        RunOnUiThread(() => nearestStoreAdapter.NotifyDataSetChanged());
                    }
                    else
                    {
                        nearestStorecontact_RecyclerView.Visibility = ViewStates.Gone;
                        ll_NoStores.Visibility = ViewStates.Visible;
                        ll_DoorStepNote.Visibility = ViewStates.Gone;
                        nearestStoreAdapter.ClearData();
                        storeadapter.ClearData();
                        RunOnUiThread(() =>
                        {
                            nearestStoreAdapter.NotifyDataSetChanged();
                            storeadapter.NotifyDataSetChanged();
                        });
                    }
                }
            }
            catch (TimeoutException ex)
            {
                Common.TrackError(ex);
                errorMessage = Common.GetStringResource(this, Resource.String.failed_to_load_items_message);
                // The catch blocks follow GetNearestStores, except that the WebException case uses
                // the check-network-settings text.
                Snackbar snackbar = Snackbar.Make(scrollView, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.doorstep_snackbar_retry), v => RetrySearch());
                snackbar.Show();
            }
            catch (WebException ex)
            {
                Common.TrackError(ex);
                bool networkCheckResult = await CheckNetworkConnection();
                if (networkCheckResult)
                {
                    errorMessage = Common.GetStringResource(this, Resource.String.doorstep_error_check_network_settings);
                    Snackbar snackbar = Snackbar.Make(scrollView, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.doorstep_snackbar_retry), v => RetrySearch());
                    snackbar.Show();
                }
            }
            catch (ApplicationException ex)
            {
                Common.TrackError(ex);
                errorMessage = ex.Message;
                // ApplicationException messages containing "1005" are still tracked, but no
                // snackbar is shown for them.
                if (!errorMessage.Contains("1005"))
                {
                    Snackbar snackbar = Snackbar.Make(scrollView, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.doorstep_snackbar_retry), v => RetrySearch());
                    snackbar.Show();
                }
            }
            catch (Exception ex)
            {
                // The general case chooses its message from Common.IsConnectedToInternet: the
                // check-network-settings text when it returns true, and the internet-unavailable
                // text otherwise. Both branches track the error.
                var networkCheckResult = await Common.IsConnectedToInternet();
                if (networkCheckResult)
                {
                    Common.TrackError(ex);
                    errorMessage = Common.GetStringResource(this, Resource.String.doorstep_error_check_network_settings);
                    Snackbar snackbar = Snackbar.Make(scrollView, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.doorstep_snackbar_retry), v => RetrySearch());
                    snackbar.Show();
                }
                else
                {
                    Common.TrackError(ex);
                    errorMessage = Common.GetStringResource(this, Resource.String.problem_loading_item_message_internet_unavailable);
                    Snackbar snackbar = Snackbar.Make(scrollView, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.doorstep_snackbar_retry), v => RetrySearch());
                    snackbar.Show();
                }
            }
            ;
        }

        private void OnSearchEditViewTextChange(object sender, Android.Text.TextChangedEventArgs args)
        {
            // Grey text when the field is empty, darker text while typing. The clear icon shows
            // only when there is text.
            if (string.IsNullOrEmpty(searchEditView.Text))
            {
                searchEditView.SetTextColor(Color.Rgb(102, 102, 102));
                searchCancelImage.Visibility = ViewStates.Gone;
            }
            else
            {
                searchEditView.SetTextColor(Color.Rgb(51, 51, 51));
                searchCancelImage.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Clears the search field and returns the screen to the full store list.
        /// </summary>
        private async void OnSearchCancelImageClick(object sender, EventArgs e)
        {
            // SetText also raises TextChanged, whose handler sets the same colour and hides the
            // same icon. The explicit lines below give the same result whether or not that handler
            // is attached.
            searchEditView.SetText("", TextView.BufferType.Normal);
            searchEditView.SetTextColor(Color.Rgb(102, 102, 102));
            searchCancelImage.Visibility = ViewStates.Gone;
            // Clearing the search shows the already loaded full list again. The stores are fetched
            // only when nothing is cached.
            if (storesData != null && storesData.Count > 0)
            {
                StoreListOperation(storesData);
            }
            else
            {
                await GetAndDisplayAllStores();
            }
        }

        /// <summary>
        /// Removes each handler that OnResume attached, using the same method groups so every -=
        /// matches its +=.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            timer.Elapsed -= OnTimedEvent;
            if (faqText != null)
            {
                faqText.Click -= ExtraText_Click;
            }
            if (searchEditView != null)
            {
                searchEditView.EditorAction -= HandleEditorAction;
                searchEditView.TextChanged -= OnSearchEditViewTextChange;
            }
            if (searchCancelImage != null)
            {
                searchCancelImage.Click -= OnSearchCancelImageClick;
            }
            if (btnMyLocation != null)
            {
                btnMyLocation.Click -= MyLocationClicked;
            }
            if (closeImageNoStore != null)
            {
                closeImageNoStore.Click -= CloseImageNoStore_Click;
            }
            if (closeImageNote != null)
            {
                closeImageNote.Click -= CloseImageNote_Click;
            }
            // Clearing the flag and stopping the timer on pause means a search cut short by
            // leaving the screen does not block the location button or raise the timeout snackbar
            // later.
            identifyLocationCalled = false;
            timer.Stop();
        }

        /// <summary>
        /// Receives location results and hands the last location of each one to the activity.
        /// UpdateLocationUi then removes the updates, so a search normally uses a single fix.
        /// </summary>
        public class LocationCallbackClass : LocationCallback
        {
            public DoorstepActivity Activity { get; set; }
            public override void OnLocationResult(LocationResult locationResult)
            {
                base.OnLocationResult(locationResult);
                Activity.mCurrentLocation = locationResult.LastLocation;
                Activity.UpdateLocationUi();
            }
        }

        /// <summary>
        /// Runs after the settings check succeeds. It requests updates directly below API 23, and
        /// on API 23 and above when fine-location permission is granted and its own
        /// identifyLocationCalled is false. Without that permission it asks for both location
        /// permissions instead.
        /// </summary>
        public class StartLocationUpdatesOnSuccessListener : Java.Lang.Object, IOnSuccessListener
        {
            public DoorstepActivity Activity { get; set; }
            /// <summary>
            /// A copy that StartLocationUpdates sets from the activity's flag. MyLocationClicked
            /// leaves it at false.
            /// </summary>
            public bool identifyLocationCalled { get; set; } = false;
            public void OnSuccess(Java.Lang.Object result)
            {
                // Below API 23, location permission is granted at install time, so updates are
                // requested with no runtime check.
                if ((int)Build.VERSION.SdkInt < 23)
                {
                    //Request
                    Activity.mFusedLocationClient.RequestLocationUpdates(Activity.locRequest, Activity.mLocationCallback, Android.OS.Looper.MyLooper());
                }
                else
                {
                    if (Activity.CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) == Permission.Granted)
                    {
                        //Request
                        if (!identifyLocationCalled)
                        {
                            // Looper.MyLooper() returns the looper of the thread running this
                            // listener, and the location callbacks are delivered on that looper.
                            Activity.mFusedLocationClient.RequestLocationUpdates(Activity.locRequest, Activity.mLocationCallback, Android.OS.Looper.MyLooper());
                        }
                    }
                    else
                    {
                        string[] PermissionsLocation =
                        {
                            Android.Manifest.Permission.AccessFineLocation,
                            Android.Manifest.Permission.AccessCoarseLocation,
                        };
                        // The request code 0 matches RequestLocationId on the activity.
                        int RequestLocationId = 0;
                        // In this branch no updates are requested. The permission dialog is shown
                        // with request code 0.
                        Activity.RequestPermissions(PermissionsLocation, RequestLocationId);
                    }
                }
            }
        }

        /// <summary>
        /// Runs when the settings check fails and acts on the Play Services status code.
        /// </summary>
        public class StartLocationUpdatesOnFailureListener : Java.Lang.Object, IOnFailureListener
        {
            public DoorstepActivity Activity { get; set; }
            public void OnFailure(Java.Lang.Exception e)
            {
                // The failure is assumed to be an ApiException so that its status code can be
                // read.
                var apiException = (ApiException)e;
                // Status codes other than the two cases below are ignored, and
                // identifyLocationCalled keeps its value.
                switch (apiException.StatusCode)
                {
                    case CommonStatusCodes.ResolutionRequired:

                        // If the resolution dialog cannot be started, the SendIntentException is
                        // dropped and nothing is shown.
                        try
                        {
                            var resolvableApiException = (ResolvableApiException)e;
                            // Opens the system dialog to turn on location. The outcome comes back
                            // to the activity under REQUEST_CHECK_SETTINGS.
                            resolvableApiException.StartResolutionForResult(Activity, Activity.REQUEST_CHECK_SETTINGS);
                        }
                        catch (IntentSender.SendIntentException)
                        {
                        }
                        break;
                    case LocationSettingsStatusCodes.SettingsChangeUnavailable:
                        // This case clears the activity's flag so the location button can be used
                        // again.
                        string errorMessage = "Location settings are inadequate, and cannot be " + "fixed here. Fix in Settings.";
                        Toast.MakeText(Activity, errorMessage, ToastLength.Long).Show();
                        Activity.identifyLocationCalled = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Runs when the RemoveLocationUpdates call started by StopLocationUpdates finishes.
        /// </summary>
        public class StopLocationUpdatesOnCompleteListener : Java.Lang.Object, IOnCompleteListener
        {
            public DoorstepActivity Activity { get; set; }
            public void OnComplete(Android.Gms.Tasks.Task task)
            {
                // The flag is cleared once removal completes, whether it succeeded or not.
                Activity.identifyLocationCalled = false;
            }
        }
    }
}
