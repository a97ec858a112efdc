/*
 * Lets the user choose a click-and-collect search origin and passes it to the hosting
 * ClicknCollectBasketStoreSelection as serialized Store JSON through openStoreListFragment. The
 * origin can be the device's current position, a typed place name or a saved recent search. A
 * location-icon tap checks the device's location settings, and the nested listeners then request
 * fused updates, ask for runtime permission or start a settings resolution. The first fix sent to
 * LocationCallbackClass stops updates and opens the store list, while text searches go through the
 * Android Geocoder. The identifyLocationCalled flag, progress bar, timer and one shared progress
 * dialog are set and cleared across these paths.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Android.Gms.Tasks;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Fragment.App;
using IxtaLia.Activities.Checkout;
using IxtaLia.Adapters;
using IxtaLia.Adapters.Checkout;
using IxtaLia.Helpers;
using RalriLin.EntitiesV1.Stores;
using GarvaNo;
using Google.Android.Material.Snackbar;
using Java.Lang;
using Java.Util;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using static Android.Views.View;
using static Android.Widget.TextView;
using Task = Android.Gms.Tasks.Task;
using Path = System.IO.Path;
using RalriLin.Entities;
using System.Threading;
using static Android.Widget.AdapterView;
using System.Timers;
using Store = RalriLin.EntitiesV1.Store;

namespace IxtaLia.Fragments
{
    internal class ClicknCollectSelectStoreFragment : AndroidX.Fragment.App.Fragment
    {
        View fragmentView;
        Bundle bundle;
        /// <summary>
        /// Must be assigned by the host before OnCreateView runs, because InitVariables passes it
        /// to the recent-search adapter and every search path calls openStoreListFragment on it.
        /// </summary>
        public ClicknCollectBasketStoreSelection objActvity;
        private ProgressBar progressBar;
        private ImageView imgLocationIcon;
        TextView textNoDataFoundDesc;
        View searchEditViewVerticalDivider;
        EditText edSearchView;
        string boxID;
        string errorSubtitle;
        /// <summary>
        /// Started when a location lookup begins and stopped when a fix arrives, a retry starts or
        /// the failure snackbar is shown; its interval is intervalTime, 25000 ms.
        /// </summary>
        private System.Timers.Timer timer;
        bool isDataDisplayed;
        ProductStockAdapter stockLocatorAdapter;
        int intervalTime = 25000;
        /// <summary>
        /// Request code for the runtime location prompt; OnRequestPermissionsResult acts only on
        /// this code, and the literal 0 used by the success listener matches it.
        /// </summary>
        const int RequestLocationId = 0;
        public LocationRequest locRequest;
        LocationSettingsRequest mLocationSettingsRequest;
        /// <summary>
        /// Location request timing in milliseconds: updates are preferred every 10 s and accepted
        /// no faster than every 5 s.
        /// </summary>
        const long UPDATE_INTERVAL_IN_MILLISECONDS = 10000;
        const long FASTEST_UPDATE_INTERVAL_IN_MILLISECONDS = 5000;
        /// <summary>
        /// Raised while a current-location lookup is in flight so repeated icon taps are ignored; a
        /// fix, a denied permission, an unfixable setting or the failure snackbar sets it back to
        /// false.
        /// </summary>
        public bool identifyLocationCalled;
        bool isGooglePlayServicesInstalled;
        /// <summary>
        /// Passed to StartResolutionForResult with the activity, so the settings dialog's outcome
        /// is delivered to the hosting activity under this code, not to this fragment.
        /// </summary>
        public int REQUEST_CHECK_SETTINGS = 1;
        public SettingsClient mSettingsClient;
        public LocationCallback mLocationCallback;
        public Location mCurrentLocation;
        string currentLatLong;
        /// <summary>
        /// One dialog shared by all lookups; the UserVisibleHint setter creates it, and whichever
        /// path finishes dismisses the instance the field holds at that moment.
        /// </summary>
        ProgressDialog progressNearestDialog;
        RecentStoreSearchAdapter recentStoreSearchAdapter;
        private ObservableCollection<RecentStore> recentStoreSearchResult;
        ListView lvSuggestList;
        public FusedLocationProviderClient mFusedLocationClient;
        ImageView imgHome;
        /// <summary>
        /// Receives fused location results; the fragment keeps the newest fix and calls
        /// UpdateLocationUi, which removes the updates again, so each lookup uses the first fix
        /// delivered.
        /// </summary>
        public class LocationCallbackClass : LocationCallback
        {
            public ClicknCollectSelectStoreFragment clicknCollectFragment { get; set; }
            public override void OnLocationResult(LocationResult locationResult)
            {
                base.OnLocationResult(locationResult);
                clicknCollectFragment.mCurrentLocation = locationResult.LastLocation;
                clicknCollectFragment.UpdateLocationUi();
            }
        }
        /// <summary>
        /// Completion listener for RemoveLocationUpdates; OnComplete takes no action on the result.
        /// </summary>
        public class StopLocationUpdatesOnCompleteListener : Java.Lang.Object, IOnCompleteListener
        {
            public ClicknCollectSelectStoreFragment clicknCollectFragment { get; set; }
            public void OnComplete(Task task)
            {

            }
        }
        /// <summary>
        /// Runs when the location settings check succeeds and decides whether updates can be
        /// requested now or permission must be asked for first.
        /// </summary>
        public class StartLocationUpdatesOnSuccessListener : Java.Lang.Object, IOnSuccessListener
        {
            public ClicknCollectSelectStoreFragment clicknCollectFragment { get; set; }
            /// <summary>
            /// This listener's own flag, separate from the fragment's field; it defaults to false,
            /// and when true it suppresses the request on API 23 and above even with permission
            /// granted.
            /// </summary>
            public bool identifyLocationCalled { get; set; }
            public void OnSuccess(Java.Lang.Object result)
            {
                // Below API 23 location permission is granted at install time, so updates are
                // requested with no runtime check.
                if ((int)Build.VERSION.SdkInt < 23)
                {
                    clicknCollectFragment.mFusedLocationClient.RequestLocationUpdates(clicknCollectFragment.locRequest, clicknCollectFragment.mLocationCallback, Looper.MyLooper());
                }
                else
                {
                    // Only fine location is checked; if it is missing, both fine and coarse are
                    // requested, and the answer reaches OnRequestPermissionsResult because request
                    // code 0 equals RequestLocationId.
                    if (clicknCollectFragment.Activity.CheckSelfPermission(Manifest.Permission.AccessFineLocation) == Permission.Granted)
                    {
                        if (!identifyLocationCalled)
                        {
                            clicknCollectFragment.mFusedLocationClient.RequestLocationUpdates(clicknCollectFragment.locRequest, clicknCollectFragment.mLocationCallback, Looper.MyLooper());
                        }
                    }
                    else
                    {
                        string[] permissionsLocation = { Manifest.Permission.AccessFineLocation, Manifest.Permission.AccessCoarseLocation };
                        int requestLocationId = 0;
                        clicknCollectFragment.RequestPermissions(permissionsLocation, requestLocationId);
                    }
                }
            }
        }
        /// <summary>
        /// Runs when the location settings check fails; e is cast to ApiException and branched on
        /// its status code, and codes other than the two below take no action.
        /// </summary>
        public class StartLocationUpdatesOnFailureListener : Java.Lang.Object, IOnFailureListener
        {
            public ClicknCollectSelectStoreFragment clicknCollectFragment { get; set; }
            public void OnFailure(Java.Lang.Exception e)
            {
                ApiException apiException = (ApiException)e;
                switch (apiException.StatusCode)
                {
                    // The user can fix the settings: the system dialog is launched against the
                    // activity with REQUEST_CHECK_SETTINGS, and a failure to send its intent is
                    // swallowed.
                    case CommonStatusCodes.ResolutionRequired:
                        try
                        {
                            var resolvableApiException = (ResolvableApiException)e;
                            resolvableApiException.StartResolutionForResult(clicknCollectFragment.Activity, clicknCollectFragment.REQUEST_CHECK_SETTINGS);
                        }
                        catch (IntentSender.SendIntentException)
                        {
                        }
                        break;

                    // Settings cannot be changed from here, so a toast points the user to Settings
                    // and the fragment's in-flight flag is cleared so the icon can be tapped
                    // again.
                    case LocationSettingsStatusCodes.SettingsChangeUnavailable:
                        string errorMessage = "Location settings are inadequate, and cannot be fixed here. Fix in Settings.";
                        Toast.MakeText(clicknCollectFragment.Activity, errorMessage, ToastLength.Long).Show();
                        clicknCollectFragment.identifyLocationCalled = false;
                        break;
                }
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Arguments is adopted only when no bundle is held yet.
            if (bundle == null)
            {
                bundle = Arguments;
            }
        }

        public override bool UserVisibleHint
        {
            get
            {
                return base.UserVisibleHint;
            }
            set
            {
                // Every set, visible or not, builds a new spinner dialog on the UI thread and
                // shows it; Activity must be attached at that moment because RunOnUiThread is
                // called on it.
                base.UserVisibleHint = value;
                Activity.RunOnUiThread(() =>
                {
                    progressNearestDialog = new ProgressDialog(Activity);
                    progressNearestDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
                    progressNearestDialog.SetMessage(Common.GetStringResource(Activity, Resource.String.ProgressDialogTextLoading));
                    // Not cancellable, so the dialog stays until one of the lookup paths dismisses
                    // it.
                    progressNearestDialog.SetCancelable(false);
                    if (progressNearestDialog != null && !progressNearestDialog.IsShowing)
                    {
                        progressNearestDialog.Show();
                    }
                });
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            fragmentView = inflater.Inflate(Resource.Layout.container_clicknCollect_select_store, null);
            // FindControls must run first, because InitVariables sets the adapter on lvSuggestList
            // and GetRecentSearches toggles imgHome and lvSuggestList.
            FindControls();
            InitVariables();
            SetupActivity();
            GetRecentSearches();
            return fragmentView;
        }

        void SetupActivity()
        {
            // The result gates IdentifyLocation and the settings rebuild in MyLocationClicked;
            // locRequest is recreated here only when services are available.
            isGooglePlayServicesInstalled = Common.IsPlayServicesAvailable(Activity);
            if (isGooglePlayServicesInstalled)
            {
                CreateLocationRequest();
            }
        }

        private void FindControls()
        {
            edSearchView = fragmentView.FindViewById<EditText>(Resource.Id.edSearchView);
            imgLocationIcon = fragmentView.FindViewById<ImageView>(Resource.Id.imgLocationIcon);
            lvSuggestList = fragmentView.FindViewById<ListView>(Resource.Id.lvSuggestList);
            textNoDataFoundDesc = fragmentView.FindViewById<TextView>(Resource.Id.textNoDataFoundDesc);
            searchEditViewVerticalDivider = fragmentView.FindViewById<View>(Resource.Id.searchEditViewVerticalDivider);
            progressBar = fragmentView.FindViewById<ProgressBar>(Resource.Id.progressBar);
            imgHome = fragmentView.FindViewById<ImageView>(Resource.Id.imgHome);
        }

        private void InitVariables()
        {
            // Only the interval is set here; IdentifyLocation starts the timer.
            timer = new System.Timers.Timer { Interval = intervalTime };
            recentStoreSearchResult = new ObservableCollection<RecentStore>();
            recentStoreSearchAdapter = new RecentStoreSearchAdapter(objActvity, this, recentStoreSearchResult);
            lvSuggestList.Adapter = recentStoreSearchAdapter;
            mFusedLocationClient = LocationServices.GetFusedLocationProviderClient(Activity);
            mSettingsClient = LocationServices.GetSettingsClient(Activity);
            // CreateLocationRequest must run before BuildLocationSettingsRequest, since the
            // settings request is built from locRequest; the callback created here is what the
            // success listener and StopLocationUpdates pass to the fused client.
            CreateLocationCallback();
            CreateLocationRequest();
            BuildLocationSettingsRequest();
        }

        /// <summary>
        /// Wraps the current locRequest in the settings request used by the CheckLocationSettings
        /// calls; it has to be rebuilt after locRequest is replaced for the check to see the new
        /// instance.
        /// </summary>
        protected void BuildLocationSettingsRequest()
        {
            LocationSettingsRequest.Builder builder = new LocationSettingsRequest.Builder();
            builder.AddLocationRequest(locRequest);
            mLocationSettingsRequest = builder.Build();
        }

        public void CreateLocationCallback()
        {
            mLocationCallback = new LocationCallbackClass { clicknCollectFragment = this, };
        }
        /// <summary>
        /// Replaces locRequest with a high-accuracy request using the 10 s and 5 s intervals; a
        /// settings request built earlier keeps the old instance until BuildLocationSettingsRequest
        /// runs again.
        /// </summary>
        protected void CreateLocationRequest()
        {
            locRequest = new LocationRequest();
            locRequest.SetInterval(UPDATE_INTERVAL_IN_MILLISECONDS);
            locRequest.SetFastestInterval(FASTEST_UPDATE_INTERVAL_IN_MILLISECONDS);
            locRequest.SetPriority(LocationRequest.PriorityHighAccuracy);
        }
        /// <summary>
        /// Maps a LocationSettingsResult to the next step: success goes on to the permission check,
        /// a resolvable problem launches the system dialog, and an unfixable one clears the
        /// in-flight flag and shows a toast.
        /// </summary>
        public void HandleResult(LocationSettingsResult locationSettingsResult)
        {
            Statuses status = locationSettingsResult.Status;
            switch (status.StatusCode)
            {
                case CommonStatusCodes.Success:
                    {
                        SetupLocationIdentification();
                        break;
                    }

                case CommonStatusCodes.ResolutionRequired:
                    {
                        try
                        {
                            status.StartResolutionForResult(Activity, REQUEST_CHECK_SETTINGS);
                        }
                        catch (IntentSender.SendIntentException)
                        {
                            // If the resolution intent cannot be sent, the lookup ends with the
                            // retry snackbar, and the dialog is dismissed here only when
                            // isDataDisplayed is true.
                            DisplayLocationSnackbar();
                            if (isDataDisplayed)
                            {
                                Activity.RunOnUiThread(() =>
                                {
                                    if (progressNearestDialog != null && progressNearestDialog.IsShowing)
                                    {
                                        progressNearestDialog.Dismiss();
                                    }
                                });
                            }
                        }
                        break;
                    }

                case LocationSettingsStatusCodes.SettingsChangeUnavailable:
                    {
                        identifyLocationCalled = false;
                        if (isDataDisplayed)
                        {
                            Activity.RunOnUiThread(() =>
                            {
                                if (progressNearestDialog != null && progressNearestDialog.IsShowing)
                                {
                                    progressNearestDialog.Dismiss();
                                }
                            });
                        }

                        Common.ShowToast(Activity, Common.GetStringResource(Activity, Resource.String.LocationSettingsUnsuccessfull), ToastLength.Short);

                        break;
                    }
            }
        }

        /// <summary>
        /// Snackbar retry action: shows the progress bar and stops the timer before
        /// IdentifyLocation starts it again for the new lookup.
        /// </summary>
        void RetryLocationSearch()
        {
            progressBar.Visibility = ViewStates.Visible;
            timer.Stop();
            IdentifyLocation();
        }

        /// <summary>
        /// Ends a lookup as failed: stops the timer, clears the in-flight flag, shows an indefinite
        /// snackbar whose retry action calls RetryLocationSearch, and dismisses the progress dialog
        /// on the UI thread.
        /// </summary>
        void DisplayLocationSnackbar()
        {
            timer.Stop();
            identifyLocationCalled = false;
            Snackbar.Make(lvSuggestList, Common.GetStringResource(Activity, Resource.String.InvalidLocation), Snackbar.LengthIndefinite)
                .SetAction(Common.GetStringResource(Activity, Resource.String.btnRetry), v => { RetryLocationSearch(); })
                    .Show();
            Activity.RunOnUiThread(() =>
            {
                if (progressNearestDialog != null && progressNearestDialog.IsShowing)
                {
                    progressNearestDialog.Dismiss();
                }
            });
        }

        /// <summary>
        /// Goes straight to IdentifyLocation below API 23 or when fine location is already granted;
        /// otherwise it asks for fine and coarse location, and OnRequestPermissionsResult resumes
        /// the flow.
        /// </summary>
        public void SetupLocationIdentification()
        {
            if ((int)Build.VERSION.SdkInt < 23)
            {
                IdentifyLocation();
            }
            else
            {
                string[] permissionsLocation = { Manifest.Permission.AccessFineLocation, Manifest.Permission.AccessCoarseLocation };
                if (Activity.CheckSelfPermission(permissionsLocation[0]) == Permission.Granted)
                {
                    IdentifyLocation();
                }
                else
                {
                    requestForPermission(permissionsLocation);
                }
            }
        }

        public void requestForPermission(string[] permissionsLocation)
        {
            RequestPermissions(permissionsLocation, RequestLocationId);
        }

        /// <summary>
        /// Starts a lookup only when Play services were found at setup: it shows the progress bar
        /// and a toast, starts the timer and checks settings through StartLocationUpdates. Without
        /// Play services it ends with the retry snackbar and removes any updates.
        /// </summary>
        public async void IdentifyLocation()
        {
            if (isGooglePlayServicesInstalled)
            {
                progressBar.Visibility = ViewStates.Visible;
                timer.Start();
                Common.ShowToast(Activity, Common.GetStringResource(Activity, Resource.String.LocationIdentificationMessage), ToastLength.Long);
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
        /// Checks location settings asynchronously; the listeners are activity-scoped and carry
        /// this fragment so they can request updates or start a resolution.
        /// </summary>
        public void StartLocationUpdates()
        {
            Task task = mSettingsClient.CheckLocationSettings(mLocationSettingsRequest);
            // The listener is told no request is pending, so the success path requests updates
            // once permission allows it.
            task.AddOnSuccessListener(Activity, new StartLocationUpdatesOnSuccessListener { clicknCollectFragment = this, identifyLocationCalled = false });
            task.AddOnFailureListener(Activity, new StartLocationUpdatesOnFailureListener { clicknCollectFragment = this });
        }

        /// <summary>
        /// Acts only on RequestLocationId: a first result of Granted resumes the lookup, while a
        /// denial or an empty result clears the in-flight flag, dismisses the dialog and shows a
        /// toast.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            if (requestCode == RequestLocationId)
            {
                if (grantResults.Length != 0 && grantResults[0] == Permission.Granted)
                {
                    IdentifyLocation();
                }
                else
                {
                    identifyLocationCalled = false;
                    Activity.RunOnUiThread(() =>
                    {
                        if (progressNearestDialog != null && progressNearestDialog.IsShowing)
                        {
                            progressNearestDialog.Dismiss();
                        }
                    });
                    Common.ShowToast(Activity, Common.GetStringResource(Activity, Resource.String.UnableToRetrieveCurrentPosition), ToastLength.Long);
                }
            }

        }

        /// <summary>
        /// Handles the first fix: clears the flag, stops the timer and the updates, and opens the
        /// store list only when both coordinates are non-zero, so a fix with latitude or longitude
        /// exactly 0 leaves the screen unchanged.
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
                progressBar.Visibility = ViewStates.Gone;
                // Coordinates use the invariant culture so the JSON always has a dot, e.g. 51.5
                // rather than 51,5 on a German-locale device; SearchClicknCollectByLatlong true
                // marks a position search, while the text searches set it false.
                Store storeLocation = new Store()
                {
                    Latitude = mCurrentLocation.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    Longitude = mCurrentLocation.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    SearchClicknCollectByLatlong = true
                };
                string jsonStoreDetails = JsonConvert.SerializeObject(storeLocation);
                objActvity.openStoreListFragment(jsonStoreDetails);
            }
        }

        public void StopLocationUpdates()
        {
            // Removes the fused updates only while attached, because Activity, which the
            // completion listener is registered with, is null once the fragment is detached.
            if (IsAdded)
            {
                mFusedLocationClient.RemoveLocationUpdates(mLocationCallback).AddOnCompleteListener(Activity, new StopLocationUpdatesOnCompleteListener { clicknCollectFragment = this });
            }
        }
        public override void OnResume()
        {
            base.OnResume();
            if (edSearchView != null)
            {
                // Handlers are added on resume and removed on pause, so each is attached at most
                // once while the fragment is in the foreground and not at all while it is paused.
                edSearchView.EditorAction += HandleEditorAction;
            }
            if (imgLocationIcon != null)
            {
                imgLocationIcon.Click += MyLocationClicked;
            }
        }
        public override void OnPause()
        {
            base.OnPause();
            if (edSearchView != null)
            {
                edSearchView.EditorAction -= HandleEditorAction;
            }
            if (imgLocationIcon != null)
            {
                imgLocationIcon.Click -= MyLocationClicked;
            }
        }

        /// <summary>
        /// Settings are rebuilt from the current locRequest when Play services are present. The
        /// flag is raised before the asynchronous check so taps made meanwhile are ignored; without
        /// a settings request, or if starting the check throws, the flag is cleared and a snackbar
        /// appears whose action only hides it.
        /// </summary>
        async void MyLocationClicked(object sender, EventArgs e)
        {
            if (isGooglePlayServicesInstalled)
            {
                BuildLocationSettingsRequest();
            }
            if (!identifyLocationCalled)
            {
                try
                {
                    identifyLocationCalled = true;
                    if (mLocationSettingsRequest != null)
                    {
                        progressBar.Visibility = ViewStates.Visible;
                        Task task = mSettingsClient.CheckLocationSettings(mLocationSettingsRequest);
                        // Unlike StartLocationUpdates, the listener's own flag is left at its
                        // default false, which has the same effect: with permission granted it
                        // requests updates.
                        task.AddOnSuccessListener(Activity, new StartLocationUpdatesOnSuccessListener { clicknCollectFragment = this });
                        task.AddOnFailureListener(Activity, new StartLocationUpdatesOnFailureListener { clicknCollectFragment = this });
                    }
                    else
                    {
                        identifyLocationCalled = false;
                        if (isDataDisplayed) { progressBar.Visibility = ViewStates.Invisible; }
                        Snackbar.Make(lvSuggestList, Common.GetStringResource(Activity, Resource.String.InvalidLocation), Snackbar.LengthIndefinite)
                            .SetAction(Common.GetStringResource(Activity, Resource.String.btnRetry), v =>
                            {
                                Common.HideSnackBar();
                            }).Show();
                    }
                }
                catch (System.Exception)
                {
                    identifyLocationCalled = false;
                    if (isDataDisplayed) { progressBar.Visibility = ViewStates.Invisible; }
                    Snackbar.Make(lvSuggestList, Common.GetStringResource(Activity, Resource.String.InvalidLocation), Snackbar.LengthIndefinite)
                    .SetAction(Common.GetStringResource(Activity, Resource.String.btnRetry), v =>
                    {
                        Common.HideSnackBar();
                    }).Show();
                }
            }
        }

        /// <summary>
        /// Acts only on the Done action or an Enter key with non-empty text, and marks only that
        /// case handled; other input goes on to default handling.
        /// </summary>
        async void HandleEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            e.Handled = false;
            if ((e.ActionId == ImeAction.Done) || ((e.Event != null) && (e.Event.KeyCode == Keycode.Enter)))
            {
                if (!string.IsNullOrEmpty(edSearchView.Text))
                {
                    e.Handled = true;
                    // When offline the try block is skipped and the failure toast after it is
                    // shown.
                    if (Common.IsConnectedToInternetConnectiveManager())
                    {
                        try
                        {
                            if (progressNearestDialog != null && !progressNearestDialog.IsShowing)
                            {
                                progressNearestDialog.Show();
                            }
                            Geocoder geocoder = new Geocoder(objActvity);
                            // The country name is appended to narrow the geocoder's results, and
                            // only the best single match is used. The network call is awaited.
                            IList<Address> addressList = await geocoder.GetFromLocationNameAsync(edSearchView.Text.Trim() + "," + Common.GetFullCountryName(IxtaLialication.Current.CountryCode), 1);
                            StoreDetail storeLocation = new StoreDetail()
                            {
                                Latitude = addressList.Count > 0 ? addressList[0].Latitude.ToString() : "",
                                Longitude = addressList.Count > 0 ? addressList[0].Longitude.ToString() : ""
                            };
                            Store storeLocationObj = new Store()
                            {
                                StoreName = edSearchView.Text.Trim(),
                                Latitude = Convert.ToDouble(storeLocation.Latitude).ToString(System.Globalization.CultureInfo.InvariantCulture),
                                Longitude = Convert.ToDouble(storeLocation.Longitude).ToString(System.Globalization.CultureInfo.InvariantCulture),
                                SearchClicknCollectByLatlong = false
                            };
                            string jsonStoreDetails = JsonConvert.SerializeObject(storeLocationObj);
                            objActvity.openStoreListFragment(jsonStoreDetails);
                            return;
                        }
                        catch (System.Exception)
                        {
                            Common.ShowToastNew(objActvity, Common.GetStringResource(objActvity, Resource.String.LocationIdentificationFailure), ToastLength.Long);
                            return;
                        }
                        finally
                        {
                            // Runs after either return, so the dialog is dismissed whether the
                            // geocode succeeded or threw.
                            Activity.RunOnUiThread(() =>
                            {
                                if (progressNearestDialog != null && progressNearestDialog.IsShowing)
                                {
                                    progressNearestDialog.Dismiss();
                                }
                            });
                        }
                    }
                    Common.ShowToastNew(objActvity, Common.GetStringResource(objActvity, Resource.String.LocationIdentificationFailure), ToastLength.Long);
                }
            }
        }

        /// <summary>
        /// Searches for a tapped recent suggestion: the text is copied into the search box and
        /// geocoded as in HandleEditorAction, with the same behaviour on an empty result.
        /// </summary>
        public async void OpenStoreListFromSuggestionList(string getText)
        {
            try
            {
                if (progressNearestDialog != null && !progressNearestDialog.IsShowing)
                {
                    progressNearestDialog.Show();
                }
                edSearchView.Text = getText;
                Geocoder geocoder = new Geocoder(objActvity);
                if (Common.IsConnectedToInternetConnectiveManager())
                {
                    IList<Address> addressList = await geocoder.GetFromLocationNameAsync(getText + "," + Common.GetFullCountryName(IxtaLialication.Current.CountryCode), 1);
                    StoreDetail storeLocation = new StoreDetail()
                    {
                        Latitude = addressList.Count > 0 ? addressList[0].Latitude.ToString() : "",
                        Longitude = addressList.Count > 0 ? addressList[0].Longitude.ToString() : ""
                    };
                    Store storeLocationObj = new Store()
                    {
                        StoreName = getText,
                        Latitude = Convert.ToDouble(storeLocation.Latitude).ToString(System.Globalization.CultureInfo.InvariantCulture),
                        Longitude = Convert.ToDouble(storeLocation.Longitude).ToString(System.Globalization.CultureInfo.InvariantCulture),
                        SearchClicknCollectByLatlong = false
                    };
                    string jsonStoreDetails = JsonConvert.SerializeObject(storeLocationObj);
                    objActvity.openStoreListFragment(jsonStoreDetails);
                }
                else
                {
                    // Being offline is raised as an exception so it shares the catch block's
                    // failure toast, and the finally block still dismisses the dialog.
                    throw new WebException(Common.GetStringResource(objActvity, Resource.String.LocationIdentificationFailure));
                }
            }
            catch (System.Exception)
            {
                Toast.MakeText(objActvity, Common.GetStringResource(objActvity, Resource.String.LocationIdentificationFailure), ToastLength.Long).Show();
                return;
            }
            finally
            {
                Activity.RunOnUiThread(() =>
                {
                    if (progressNearestDialog != null && progressNearestDialog.IsShowing)
                    {
                        progressNearestDialog.Dismiss();
                    }
                });
            }
        }

        /// <summary>
        /// Loads the saved recent searches and shows them in the reverse of the order the database
        /// returns. An empty list only clears the adapter, leaving imgHome and lvSuggestList as
        /// they were; a non-empty one hides imgHome, shows the list and feeds the adapter again. A
        /// failure is reported through Common.TrackError and sets errorSubtitle.
        /// </summary>
        private void GetRecentSearches()
        {
            try
            {
                List<RecentStore> lstRecentSearchList = App.Database.GetRecentStoreSearches();
                lstRecentSearchList.Reverse();

                if (lstRecentSearchList is null || lstRecentSearchList.Count == 0)
                {
                    recentStoreSearchAdapter.ClearData();
                }
                else
                {
                    imgHome.Visibility = ViewStates.Gone;
                    lvSuggestList.Visibility = ViewStates.Visible;
                    recentStoreSearchAdapter.ClearData();
                    recentStoreSearchAdapter.FeedData(lstRecentSearchList);
                    lvSuggestList.Adapter = recentStoreSearchAdapter;
                }
            }
            catch (System.Exception ex)
            {
                Common.TrackError(ex);
                errorSubtitle = Common.GetStringResource(Activity, Resource.String.RecentSearchErrorSubtext);
            }
            if (!string.IsNullOrEmpty(errorSubtitle))
            {
                objActvity.RunOnUiThread(() =>
                {
                });
            }
        }
    }
}
