/*
 * Shows stores near the device in a list and on a Google map. A location search starts when the
 * fragment becomes visible with no results yet, or from the permission flow. The search checks the
 * location settings, asks for permission when it is missing, and requests one high-accuracy fused
 * location update. Meanwhile a 25-second timer offers a retry if no fix arrives. The fix becomes a
 * "lat,long" string that is sent to the store repository, and the results feed the list adapter
 * and the map markers, whose bounds frame the camera. Tapping a row or an info window opens that
 * store's details, passed as JSON.
 */
using System;
using Android.OS;
using Android.Locations;
using Android.Views;
using Android.Views.InputMethods;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Gms.Location;
using Android.Gms.Tasks;
using System.Timers;
using Android.Widget;
using System.Collections.Generic;
using IxtaLia.Activities;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Xamarin.Essentials;
using Android.Content;
using System.Threading.Tasks;
using Google.Android.Material.Snackbar;
using System.Linq;
using Android.App;
using AndroidX.Fragment.App;
using IxtaLia.Adapters;
using IxtaLia.Models;
using XamarinForms = Xamarin.Forms;
using IxtaLia.Helpers;
using Newtonsoft.Json;
using AndroidX.Core.App;
using Android.Text;
using Android.Util;
using Java.Interop;
using Android.Content.PM;
using Android.Runtime;
using System.Globalization;
using System.Net;
using RalriLin.RepositoriesV1;
using RalriLin.Entities;
using StoreDetail = RalriLin.EntitiesV1.Stores.StoreDetail;

namespace IxtaLia.Fragments
{
    public class NearByFragment : AndroidX.Fragment.App.Fragment, IOnMapReadyCallback, GoogleMap.IOnInfoWindowClickListener
    {
        View fragmentView;
        /// <summary>
        /// Timeout in milliseconds for the location timer; after 25000 ms without a fix,
        /// DisplayLocationSnackbar offers a retry.
        /// </summary>
        private int intervalTime = 25000;

        private Bundle bundle;
        /// <summary>
        /// Tracks the last visibility reported through UserVisibleHint; OnCreateView reads it to
        /// decide whether to search right away.
        /// </summary>
        private bool isFragmentVisible;

        private ProgressDialog progressNearestDialog;
        private AvailableStoresAdapter availableStoresAdapter;
        /// <summary>
        /// Only gates dismissing the progress dialog on some failure paths; nothing shown here sets
        /// it to true.
        /// </summary>
        private bool isDataDisplayed;
        private ListView nearestStoresListView;
        /// <summary>
        /// Timer started by IdentifyLocation and stopped when a fix arrives, when it fires, or on
        /// retry. Its Elapsed event runs on a thread-pool thread.
        /// </summary>
        private System.Timers.Timer timer;
        private System.Timers.Timer tempTimer;

        /// <summary>
        /// Request code passed to Activity.requestPermissionsRequest(...) during a location request.
        /// </summary>
        private const int RequestLocationId = 0;
        /// <summary>
        /// Store rows by position: both the list click handler and the info-window lookup index or
        /// search this list, and SetupActivity hands it to the adapter.
        /// </summary>
        private List<NearestStore> nearestStoresResult;
        private NearestStoresAdapter nearestStoresAdapter;
        private TextView textSearchMessage;

        /// <summary>
        /// Latitude and longitude joined by a comma, always formatted with en-US so the decimal
        /// separator is a dot and the comma split in GetNearestStores yields exactly two parts.
        /// </summary>
        private string currentLatLong;

        private LinearLayout linearLayoutMapView;

        /// <summary>
        /// Both intervals are tiny because SetNumUpdates(1) makes the request deliver a single fix;
        /// they only ask for that fix as soon as possible.
        /// </summary>
        private const long UPDATE_INTERVAL_IN_MILLISECONDS = 100;
        private const long FASTEST_UPDATE_INTERVAL_IN_MILLISECONDS = 10;
        private bool isGooglePlayServicesInstalled;
        /// <summary>
        /// Request code passed to StartResolutionForResult when the location settings dialog is
        /// shown.
        /// </summary>
        public int REQUEST_CHECK_SETTINGS = 1;
        private LocationRequest locRequest;
        private LocationSettingsRequest mLocationSettingsRequest;
        private string mapLat = "";
        private string mapLong = "";
        private string issue;
        /// <summary>
        /// Set while a location search is in progress and cleared once it finishes or fails.
        /// </summary>
        private bool identifyLocationCalled;
        public Android.Locations.Location mCurrentLocation;
        public FusedLocationProviderClient mFusedLocationClient;
        public SettingsClient mSettingsClient;
        public LocationCallback mLocationCallback;

        private GoogleMap googleMap;
        private MapView mapView;
        private bool isMapDisplayed;
        /// <summary>
        /// Number format used to parse store coordinates in AddMarker; it is only set in LoadMap,
        /// so markers can't be parsed before the map is loaded.
        /// </summary>
        private CultureInfo ukCulture;
        private Bundle localSaveInstance;
        /// <summary>
        /// Created once in SetupActivity and only ever extended, so the camera bounds cover every
        /// marker included since the fragment's view was set up.
        /// </summary>
        private LatLngBounds.Builder builderMap;
        private List<LatLng> markerData;

        /// <summary>
        /// Receives fused location results; it stores the newest fix on the fragment and hands off
        /// to UpdateLocationUi, which stops further updates.
        /// </summary>
        public class LocationCallbackClass : LocationCallback
        {
            public NearByFragment nearByFragment { get; set; }
            public override void OnLocationResult(LocationResult locationResult)
            {
                base.OnLocationResult(locationResult);

                nearByFragment.mCurrentLocation = locationResult.LastLocation;
                nearByFragment.UpdateLocationUi();
            }
        }

        /// <summary>
        /// Runs after CheckLocationSettings succeeds, when the device settings already allow the
        /// request, and starts the actual location updates if permission allows.
        /// </summary>
        public class StartLocationUpdatesOnSuccessListener : Java.Lang.Object, IOnSuccessListener
        {
            public NearByFragment nearByFragment { get; set; }
            /// <summary>
            /// Holds a copy of the fragment's flag taken when the listener is built, so assigning
            /// it here does not change the fragment's field.
            /// </summary>
            public bool identifyLocationCalled { get; set; }

            public void OnSuccess(Java.Lang.Object result)
            {
                // Before API 23 permissions are granted at install time, so updates can start at
                // once on the calling thread's looper.
                if ((int)Android.OS.Build.VERSION.SdkInt < 23)
                {
                    nearByFragment.mFusedLocationClient.RequestLocationUpdates(nearByFragment.locRequest, nearByFragment.mLocationCallback, Looper.MyLooper());
                }
                else if (nearByFragment.Activity.CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) != Permission.Granted)
                {
                    // Missing permission: the runtime request goes out instead, and
                    // OnRequestPermissionsResult continues with IdentifyLocation if it is granted.
                    var permissionsLocation = new string[] { Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessCoarseLocation };
                    var requestPermissionFlag = RequestLocationId;
                    nearByFragment.RequestPermissions(permissionsLocation, requestPermissionFlag);
                }
                else
                {
                    nearByFragment.mFusedLocationClient.RequestLocationUpdates(nearByFragment.locRequest, nearByFragment.mLocationCallback, Looper.MyLooper());
                }
            }
        }

        public class StartLocationUpdatesOnFailureListener : Java.Lang.Object, IOnFailureListener
        {
            public NearByFragment nearByFragment { get; set; }
            public bool identifyLocationCalled { get; set; }

            /// <summary>
            /// Handles the settings check failing; only the two status codes below are acted on,
            /// and any other code is ignored.
            /// </summary>
            public void OnFailure(Java.Lang.Exception e)
            {
                // Failures from the settings client arrive as ApiException, whose StatusCode
                // selects the branch.
                var apiException = (ApiException)e;
                switch (apiException.StatusCode)
                {
                    case CommonStatusCodes.ResolutionRequired:
                        // Location settings are not satisfied. But could be fixed by showing the
                        // user a dialog.
                        try
                        {
                            // Show the dialog by calling startResolutionForResult(), and check the
                            // result in onActivityResult().
                            var resolvable = (ResolvableApiException)e;
                            resolvable.StartResolutionForResult(nearByFragment.Activity, nearByFragment.REQUEST_CHECK_SETTINGS);
                        }
                        catch (IntentSender.SendIntentException)
                        {
                        }
                        break;
                    // The settings can't be changed from a dialog, so the user is told to fix them
                    // in system settings.
                    case LocationSettingsStatusCodes.SettingsChangeUnavailable:
                        const string errorMessage = "Location settings are inadequate, and cannot be fixed here. Fix in Settings.";
                        Toast.MakeText(nearByFragment.Activity, errorMessage, ToastLength.Long).Show();
                        identifyLocationCalled = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Empty completion handler; removing updates needs no follow-up here.
        /// </summary>
        public class StopLocationUpdatesOnCompleteListener : Java.Lang.Object, IOnCompleteListener
        {
            public NearByFragment nearByFragment { get; set; }

            public void OnComplete(Android.Gms.Tasks.Task task)
            {
            }
        }

        /// <summary>
        /// Click handler meant for a rationale prompt, which asks the hosting
        /// AvailableStoresActivity for fine location using that activity's own request code.
        /// </summary>
        public class RequestPermissionsOnClickListener : Java.Lang.Object, View.IOnClickListener
        {
            public AvailableStoresActivity Activity { get; set; }

            public void OnClick(View v)
            {
                //We request permission here, as the user has already given a reason that our app should have the permission
                //The trigger point is located inside of the onclick listener
                //After receiving the callback, a separate function is triggered to handle a user's response
                ActivityCompat.RequestPermissions(Activity, new String[] { Android.Manifest.Permission.AccessFineLocation }, Activity.RequestLocationId);
            }
        }

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Arguments are copied only the first time, so a bundle already held is kept.
            if (bundle == null)
            {
                bundle = Arguments;
            }
        }
        public override bool UserVisibleHint
        {
            get
            {
                // Reading the hint also refreshes isFragmentVisible so the two stay in step.
                isFragmentVisible = base.UserVisibleHint;
                return base.UserVisibleHint;
            }
            set
            {
                base.UserVisibleHint = value;
                // mapView is null until OnCreateView has run, so the keyboard is only hidden once
                // the view exists.
                if (mapView != null)
                {
                    //Dismiss keyboard
                    HideKeyboard(mapView);
                }

                isFragmentVisible = value;
                if (base.UserVisibleHint == true)
                {
                    // A search starts only when the fragment turns visible with an empty but
                    // initialised result list. Once stores are loaded, switching back to the tab
                    // keeps them.
                    if (nearestStoresResult != null)
                    {
                        if (nearestStoresResult.Count <= 0)
                        {
                            // Dismisses any earlier dialog instance that is still showing before
                            // replacing it.
                            Activity.RunOnUiThread(() =>
                            {
                                if (progressNearestDialog != null && progressNearestDialog.IsShowing)
                                {
                                    progressNearestDialog.Dismiss();
                                }
                                progressNearestDialog = new ProgressDialog(Activity);
                                progressNearestDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
                                progressNearestDialog.SetMessage(IxtaLia.Helpers.Common.GetStringResource(Activity, Resource.String.tryingToIdentifyYourLocation));
                                progressNearestDialog.SetCancelable(false);
                                if (progressNearestDialog != null && !progressNearestDialog.IsShowing)
                                {
                                    progressNearestDialog.Show();
                                }
                            });
                            // Runs on the calling thread, while the dialog work above is queued
                            // for the UI thread.
                            getCurrentLocation();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hides the soft keyboard attached to the given view's window; it uses the hosting
        /// Activity, so it needs the fragment to be attached.
        /// </summary>
        public void HideKeyboard(View pView)
        {
            var inputMethodManager = Activity.GetSystemService(Context.InputMethodService) as InputMethodManager;
            inputMethodManager.HideSoftInputFromWindow(pView.WindowToken, HideSoftInputFlags.None);
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            // FindControls must run before SetupActivity, which attaches the adapter to the list
            // view found here.
            fragmentView = inflater.Inflate(Resource.Layout.nearByFragment, null);
            FindControls();
            // InitVariables creates locRequest before SetupActivity runs, so the
            // CreateLocationRequest call inside SetupActivity keeps that same request.
            InitVariables();
            SetupActivity();

            // When the fragment was already marked visible before its view existed, the setter
            // could not search, so the search starts here.
            if (isFragmentVisible == true)
            {
                InitVariables();
                getCurrentLocation();
            }
            //Load map
            localSaveInstance = savedInstanceState;
            // The MapView must receive the create lifecycle call with the saved state before
            // GetMapAsync and OnResume are used on it.
            LoadMap(savedInstanceState);

            return fragmentView;
        }

        /// <summary>
        /// Builds the progress dialog and the location clients. The order matters:
        /// CreateLocationRequest must precede BuildLocationSettingsRequest, which adds locRequest
        /// to the settings request.
        /// </summary>
        private void InitVariables()
        {
            progressNearestDialog = new ProgressDialog(Activity);
            progressNearestDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressNearestDialog.SetMessage(IxtaLia.Helpers.Common.GetStringResource(Activity, Resource.String.tryingToIdentifyYourLocation));
            progressNearestDialog.SetCancelable(false);
            mFusedLocationClient = LocationServices.GetFusedLocationProviderClient(Activity);
            mSettingsClient = LocationServices.GetSettingsClient(Activity);
            CreateLocationCallback();
            CreateLocationRequest();
            BuildLocationSettingsRequest();
        }

        public void CreateLocationCallback()
        {
            mLocationCallback = new LocationCallbackClass
            {
                nearByFragment = this
            };
        }

        /** Update UI when first data collected*/
        private void UpdateLocationUi()
        {
            // Any fix ends the attempt: the flag is cleared and the timeout timer is stopped
            // before the result is used.
            identifyLocationCalled = false;
            timer.Stop();
            // A fix with either coordinate exactly zero is treated as unusable and no store search
            // runs. For example, (51.5074, -0.1278) becomes "51.5074,-0.1278", while (0, 12.3) is
            // skipped.
            if ((mCurrentLocation.Latitude != 0) && (mCurrentLocation.Longitude != 0))
            {
                currentLatLong = mCurrentLocation.Latitude.ToString(new CultureInfo("en-US")) + "," + mCurrentLocation.Longitude.ToString(new CultureInfo("en-US"));
                setNearestStoreList();
            }
            // Updates are removed after each fix, matching the single-update request.
            StopLocationUpdates();
        }

        private void FindControls()
        {
            mapView = fragmentView.FindViewById<MapView>(Resource.Id.mapView_nearestStores);
            nearestStoresListView = (ListView)fragmentView.FindViewById(Resource.Id.nearestStoresListView);
            textSearchMessage = (TextView)fragmentView.FindViewById(Resource.Id.textSearchMessage);
            linearLayoutMapView = fragmentView.FindViewById<LinearLayout>(Resource.Id.linearLayoutMapView);
        }

        private void LoadMap(Bundle savedInstanceState)
        {
            try
            {
                // Forwards the create lifecycle to the MapView. Errors are tracked rather than
                // thrown, which leaves ukCulture unset if this call fails.
                mapView.OnCreate(savedInstanceState);
                ukCulture = new CultureInfo("en-GB");
            }
            catch (Java.Lang.Exception exception)
            {
                IxtaLia.Helpers.Common.TrackError(exception);
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            mapView.OnResume();

            // Each resume adds the timeout handler to the timer, which SetupActivity created
            // earlier in OnCreateView.
            timer.Elapsed += OnTimedEvent;
            if (nearestStoresListView != null)
            {
                if (!nearestStoresListView.HasOnClickListeners)
                {
                    nearestStoresListView.ItemClick += OnNearestStoreListItemClick;
                }
            }

        }

        /// <summary>
        /// Detaches the item click handler that OnResume attached, so clicks are only handled while
        /// the fragment is resumed.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
            if (nearestStoresListView != null)
            {
                nearestStoresListView.ItemClick -= OnNearestStoreListItemClick;
            }
        }

        public override async void OnStop()
        {
            base.OnStop();

            // Removing updates on stop keeps the fused client from calling back into a stopped
            // fragment.
            StopLocationUpdates();

        }

        /// <summary>
        /// The timer raises Elapsed off the UI thread, so the snackbar is marshalled to the UI
        /// thread.
        /// </summary>
        private void OnTimedEvent(object sender, ElapsedEventArgs e)
        {
            Activity.RunOnUiThread(() => DisplayLocationSnackbar());
        }

        /// <summary>
        /// Timeout path: stops the timer, clears the in-progress flag, offers Retry and removes the
        /// progress dialog.
        /// </summary>
        private void DisplayLocationSnackbar()
        {
            timer.Stop();
            identifyLocationCalled = false;
            Snackbar.Make(nearestStoresListView, Common.GetStringResource(Activity, Resource.String.locatingError),
                Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(Activity, Resource.String.retry), v =>
                {
                    RetryLocationSearch();
                })
                .Show();

            Activity.RunOnUiThread(() => {
                if (progressNearestDialog != null && progressNearestDialog.IsShowing)
                {
                    progressNearestDialog.Dismiss();
                }
            });
        }

        protected void OnNearestStoreListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The click position indexes nearestStoresResult directly, so this assumes that list
            // has the same order as the adapter's rows.
            var nearestStore = nearestStoresResult[e.Position];
            if (nearestStore.StoreId > 0)
            {
                nearestStore.StoreName = nearestStore.StoreName;
                //Pass Selected Store Id with Intent
                Intent intent = new Intent(Activity, typeof(StoreDetailsActivity));

                // The whole store is serialized to JSON and sent under the "StoreData" extra for
                // StoreDetailsActivity to read.
                string nearestStoresData = JsonConvert.SerializeObject(nearestStore);
                intent.PutExtra("StoreData", nearestStoresData);
                this.StartActivity(intent);
            }
        }

        /// <summary>
        /// Stops the timer and restarts the settings check; the timer itself is only restarted by
        /// IdentifyLocation.
        /// </summary>
        private void RetryLocationSearch()
        {
            timer.Stop();
            getCurrentLocation();
        }
        private void SetupActivity()
        {
            // The timer is created with a 25000 ms interval but is not started here;
            // IdentifyLocation starts it.
            timer = new System.Timers.Timer();
            timer.Interval = intervalTime;

            tempTimer = new System.Timers.Timer();

            builderMap = new LatLngBounds.Builder();
            markerData = new List<LatLng>();
            nearestStoresResult = new List<NearestStore>();
            // The adapter is given nearestStoresResult, the same list instance the click and
            // marker code read.
            nearestStoresAdapter = new NearestStoresAdapter(base.Activity, this.nearestStoresResult, base.Activity, IxtaLialication.Current.CountryCode, comingFromHomePage: false);
            nearestStoresListView.Adapter = this.nearestStoresAdapter;

            isGooglePlayServicesInstalled = IxtaLia.Helpers.Common.IsPlayServicesAvailable(Activity);
            // locRequest already exists from InitVariables, so this call only matters if
            // SetupActivity ever runs first.
            if (isGooglePlayServicesInstalled)
            {
                CreateLocationRequest();
            }
            issue = "LocationIssue OnSetupActivity Ended: " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Entry point of a search. It rebuilds the settings request and starts the asynchronous
        /// settings check. If no request could be built, it shows a locating error with a Hide
        /// action.
        /// </summary>
        private async void getCurrentLocation()
        {
            issue = "LocationIssue OnMyLocationImageClick Called: " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

            if (isGooglePlayServicesInstalled)
            {
                // Without Play services the request isn't rebuilt, and the one built in
                // InitVariables is reused.
                BuildLocationSettingsRequest();
            }

            try
            {
                identifyLocationCalled = true;
                // mLocationSettingsRequest is null only if no settings request was ever built.
                if (mLocationSettingsRequest != null)
                {
                    StartLocationUpdates();
                }
                else
                {
                    identifyLocationCalled = false;
                    if (isDataDisplayed == true)
                    {
                        Activity.RunOnUiThread(() =>
                        {
                            if (progressNearestDialog != null && progressNearestDialog.IsShowing)
                            {
                                progressNearestDialog.Dismiss();
                            }
                        });
                    }
                    Snackbar.Make(nearestStoresListView, Common.GetStringResource(Activity, Resource.String.locatingError),
                        Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(Activity, Resource.String.hideText), v =>
                        {
                            IxtaLia.Helpers.Common.HideSnackBar();
                        })
                        .Show();
                }
                issue = "LocationIssue OnMyLocationImageClick Ended: " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                identifyLocationCalled = false;
                if (isDataDisplayed == true)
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
        }
        /// <summary>
        /// Handles a LocationSettingsResult by status: Success continues to the permission check,
        /// ResolutionRequired shows the system dialog, and SettingsChangeUnavailable ends the
        /// search with a toast. Other codes do nothing.
        /// </summary>
        public void HandleResult(LocationSettingsResult locationSettingsResult)
        {
            issue = "LocationIssue OnHandleResult Called: " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            Android.Gms.Common.Apis.Statuses status = locationSettingsResult.Status;
            switch (status.StatusCode)
            {
                case LocationSettingsStatusCodes.Success:
                    SetupLocationIdentification();
                    break;
                case LocationSettingsStatusCodes.ResolutionRequired:
                    // Show the dialog by calling startResolutionForResult(), and check the
                    // result in onActivityResult().
                    try
                    {
                        status.StartResolutionForResult(Activity, REQUEST_CHECK_SETTINGS);
                    }
                    catch (IntentSender.SendIntentException)
                    {
                        DisplayLocationSnackbar();
                        if (isDataDisplayed == true)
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
                case LocationSettingsStatusCodes.SettingsChangeUnavailable:
                    identifyLocationCalled = false;
                    if (isDataDisplayed == true)
                    {
                        Activity.RunOnUiThread(() =>
                        {
                            if (progressNearestDialog != null && progressNearestDialog.IsShowing)
                            {
                                progressNearestDialog.Dismiss();
                            }
                        });
                    }

                    Common.ShowToast(base.Activity, Common.GetStringResource(base.Activity, Resource.String.providerDisabled), ToastLength.Short);
                    break;
            }
            issue = "LocationIssue OnHandleResult Ended: " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Dismisses the progress dialog on the UI thread; it is safe to call from any thread and
        /// when nothing is showing.
        /// </summary>
        public void hideProgressDialog()
        {
            Activity.RunOnUiThread(() => {
                if (progressNearestDialog != null && progressNearestDialog.IsShowing)
                {
                    progressNearestDialog.Dismiss();
                }
            });
        }
        /// <summary>
        /// Continues to IdentifyLocation once fine location is available, otherwise requests it;
        /// only the first array entry, fine location, is checked.
        /// </summary>
        public void SetupLocationIdentification()
        {
            //Check if we are on API level 23 or higher. Required for run-time permissions
            if ((int)Android.OS.Build.VERSION.SdkInt < 23)
            {
                IdentifyLocation();
                return;
            }

            var requiredPermissions = new string[] { Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessCoarseLocation };

            // Coarse location alone doesn't count; fine location must be granted.
            if (Activity.CheckSelfPermission(requiredPermissions[0]) == Permission.Granted)
            {
                IdentifyLocation();
                return;
            }
            else
            {
                requestForPermission(requiredPermissions);
            }
        }

        /// <summary>
        /// Fragment.RequestPermissions routes the answer to this fragment's
        /// OnRequestPermissionsResult with RequestLocationId.
        /// </summary>
        public void requestForPermission(string[] permissionsLocation)
        {
            var requestLocationId = RequestLocationId;
            RequestPermissions(permissionsLocation, requestLocationId);
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Only the first grant result is checked, which is fine location as requested above.
            if (requestCode == RequestLocationId)
            {
                if ((grantResults.Length > 0) && (grantResults[0] == Permission.Granted))
                {
                    IdentifyLocation();
                }
                else
                {
                    // On denial the search ends, the dialog closes, and the hosting
                    // AvailableStoresActivity is switched to its all-stores tabs.
                    identifyLocationCalled = false;
                    Activity.RunOnUiThread(() =>
                    {
                        if (progressNearestDialog != null && progressNearestDialog.IsShowing)
                        {
                            progressNearestDialog.Dismiss();
                        }
                    });

                    Common.ShowToast(base.Activity, Common.GetStringResource(base.Activity, Resource.String.locationPermissionCity), ToastLength.Long);
                    ((AvailableStoresActivity)this.Activity).SelectAllStoresTabs();
                }
            }
        }
        /// <summary>
        /// Shows the dialog, arms the 25-second timer and runs the settings check again, whose
        /// success listener requests the location update. Without Play services it goes straight to
        /// the error snackbar.
        /// </summary>
        public async void IdentifyLocation()
        {
            Activity.RunOnUiThread(() => {
                if (progressNearestDialog != null && !progressNearestDialog.IsShowing)
                {
                    progressNearestDialog.Show();
                }
            });

            if (isGooglePlayServicesInstalled)
            {
                // The timer starts before the request, so a fix that never arrives ends in
                // DisplayLocationSnackbar.
                timer.Start();
                CreateLocationRequest();
                StartLocationUpdates();
            }
            else
            {
                DisplayLocationSnackbar();

                if (isDataDisplayed == true)
                {
                    Activity.RunOnUiThread(() =>
                    {
                        if (progressNearestDialog != null && progressNearestDialog.IsShowing)
                        {
                            progressNearestDialog.Dismiss();
                        }
                    });
                }

                StopLocationUpdates();
            }
            issue = "LocationIssue OnIdentifyLocation Ended: " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Both listeners are bound to the Activity, so the Task API drops their callbacks once
        /// that activity is stopped.
        /// </summary>
        private void StartLocationUpdates()
        {
            Android.Gms.Tasks.Task task = mSettingsClient.CheckLocationSettings(mLocationSettingsRequest);
            task.AddOnSuccessListener(Activity, new StartLocationUpdatesOnSuccessListener
            {
                nearByFragment = this,
                identifyLocationCalled = identifyLocationCalled
            });
            task.AddOnFailureListener(Activity, new StartLocationUpdatesOnFailureListener
            {
                nearByFragment = this,
                identifyLocationCalled = identifyLocationCalled
            });
        }
        public void StopLocationUpdates()
        {
            // Removes the callback created in CreateLocationCallback; updates only stop if
            // mLocationCallback is the same instance that was registered.
            mFusedLocationClient.RemoveLocationUpdates(mLocationCallback).AddOnCompleteListener(Activity, new StopLocationUpdatesOnCompleteListener
            {
                nearByFragment = this,
            });
        }
        protected void BuildLocationSettingsRequest()
        {
            issue = "LocationIssue OnBuildLocationSettingsRequest Called: " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            // The settings request wraps locRequest, so locRequest must exist before this runs.
            LocationSettingsRequest.Builder builder = new LocationSettingsRequest.Builder();
            builder.AddLocationRequest(locRequest);
            mLocationSettingsRequest = builder.Build();
            issue = "LocationIssue OnBuildLocationSettingsRequest Ended: " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }
        protected void CreateLocationRequest()
        {
            // The request is built only once, so later calls keep the first configuration.
            if (locRequest == null)
            {
                locRequest = new LocationRequest();

                /* 
                 * Sets the desired interval for active location updates. This interval is
                 * inexact. You may not receive updates at all if no location sources are available, or
                 * you may receive them slower than requested. You may also receive them faster than
                 * requested if other applications are requesting location at a faster interval.
                 */
                locRequest.SetInterval(UPDATE_INTERVAL_IN_MILLISECONDS);

                /* 
                 * Sets the fastest rate for active location updates. This interval is exact, and your
                 * application will never receive updates faster than this value.
                 */
                locRequest.SetFastestInterval(FASTEST_UPDATE_INTERVAL_IN_MILLISECONDS);

                // Asks for a single fix; together with StopLocationUpdates after each result, one
                // search yields at most one location.
                locRequest.SetNumUpdates(1);
                locRequest.SetPriority(LocationRequest.PriorityHighAccuracy);
            }
        }

        /// <summary>
        /// Looks up stores near a "lat,long" string. It fills the adapter and adds markers, then
        /// asks for the map. Errors show a snackbar with Retry, and the progress dialog is
        /// dismissed on each outcome.
        /// </summary>
        private async System.Threading.Tasks.Task GetNearestStores(string query)
        {
            string validationMessage = "";
            try
            {
                StoreDetail storeDetail;
                string[] latLong;
                // "51.5074,-0.1278" splits into "51.5074" and "-0.1278". A string without a comma
                // makes latLong[1] throw, which ends in the general error branch.
                latLong = query.Split(',');
                storeDetail = new StoreDetail
                {
                    Latitude = latLong[0],
                    Longitude = latLong[1]
                };
                if (!string.IsNullOrEmpty(storeDetail.Latitude) && !string.IsNullOrEmpty(storeDetail.Longitude))
                {
                    List<NearestStore> storesList = new List<NearestStore>();
                    var response = await StoreRepository.GetNearestStores(storeDetail.Latitude, storeDetail.Longitude);
                    foreach (var item in response)
                    {
                        var show = new NearestStore
                        {
                            StoreName = Html.FromHtml(item.StoreName).ToString(),
                            StoreId = item.StoreId,
                            Distance = item.Distance,
                            StoreImageUrls = item.StoreImageUrls,
                            Latitude = item.Latitude,
                            Longitude = item.Longitude,
                            Timings = item.Timings
                        };

                        storesList.Add(show);

                        // AddMarker does nothing until googleMap has been set, so markers only
                        // appear here once an earlier OnMapReady has run.
                        AddMarker(show);
                    }
                    // OnMapReady runs when the map is available, and it adds markers and moves the
                    // camera to them.
                    mapView.GetMapAsync(this);
                    if (storesList.Count > 0)
                    {
                        //Clear previous data
                        nearestStoresAdapter.ClearData();
                        Activity.RunOnUiThread(() =>
                        {
                            nearestStoresAdapter.NotifyDataSetChanged();
                        });
                        nearestStoresAdapter.FeedData(storesList);
                        Activity.RunOnUiThread(() =>
                        {
                            nearestStoresAdapter.NotifyDataSetChanged();
                        });
                    }
                    else
                    {
                        // No stores found: the message view is shown in place of the list content.
                        textSearchMessage.Visibility = ViewStates.Visible;
                        textSearchMessage.Text = Common.GetStringResource(Activity, Resource.String.nearbyStoreNotFound);
                    }
                }
                else
                {
                    textSearchMessage.Visibility = ViewStates.Visible;
                    textSearchMessage.Text = Common.GetStringResource(Activity, Resource.String.nearbyStoreNotFound);
                }
            }
            catch (TimeoutException ex)
            {
                Common.TrackError(ex);
                //we should raise error for timeout
                validationMessage = Common.GetStringResource(Activity, Resource.String.timeoutRequestException);
                Snackbar.Make(nearestStoresListView, validationMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(Activity, Resource.String.retry), v =>
                {
                    RetrySearch();
                }).Show();
            }
            catch (WebException ex)
            {
                Common.TrackError(ex);
                // With a connection, the error is reported as unexpected; without one,
                // CheckNetworkConnection has already shown its own network snackbar.
                if (await CheckNetworkConnection())
                {
                    validationMessage = Common.GetStringResource(Activity, Resource.String.unExpected);
                    Snackbar.Make(nearestStoresListView, validationMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(Activity, Resource.String.retry), v =>
                    {
                        RetrySearch();
                    }).Show();
                }
            }
            catch (ApplicationException ex)
            {
                Common.TrackError(ex);
                // The exception's own message is shown directly to the user.
                validationMessage = ex.Message;
                Snackbar.Make(nearestStoresListView, validationMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(Activity, Resource.String.retry), v =>
                {
                    RetrySearch();
                }).Show();
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
                validationMessage = Common.GetStringResource(Activity, Resource.String.generalDeviceIssue);
                Snackbar.Make(nearestStoresListView, validationMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(Activity, Resource.String.retry), v =>
                {
                    RetrySearch();
                }).Show();
            }
            // Runs after every branch, including the catches, so the dialog never stays up once
            // the lookup ends.
            Activity.RunOnUiThread(() =>
            {
                if (progressNearestDialog != null && progressNearestDialog.IsShowing)
                {
                    progressNearestDialog.Dismiss();
                }
            });
        }

        /// <summary>
        /// Retries the lookup with the last known coordinates without asking for a new location.
        /// </summary>
        private async void RetrySearch()
        {
            await GetNearestStores(currentLatLong);
        } 
        private async void setNearestStoreList()
        {
            // No lookup runs until a usable fix has set currentLatLong.
            if (!string.IsNullOrEmpty(currentLatLong))
            {
                await GetNearestStores(currentLatLong);
            }
        }

        /// <summary>
        /// Returns true when connected. Otherwise it shows a network error snackbar with Retry and
        /// returns false.
        /// </summary>
        private async Task<bool> CheckNetworkConnection()
        {
            if (await Common.IsConnectedToInternet())
            {
                return true;
            }
            Snackbar.Make(nearestStoresListView, Common.GetStringResource(Activity, Resource.String.networkAvailabilityError), Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(Activity, Resource.String.retry), action =>
            {
                RetrySearch();
            }).Show();
            return false;
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            // The map area is hidden until the map is ready to show markers.
            linearLayoutMapView.Visibility = ViewStates.Visible;
            this.googleMap = googleMap;

            this.googleMap.UiSettings.CompassEnabled = false;
            this.googleMap.UiSettings.MyLocationButtonEnabled = false;
            this.googleMap.UiSettings.MapToolbarEnabled = true;

            // Adds a marker for each row in nearestStoresResult, using only coordinates and name;
            // AddMarker skips rows without coordinates.
            for (int x = 0; x < nearestStoresResult.Count; x++)
            {
                var markStoreDetails = new NearestStore
                {

                    Latitude = nearestStoresResult[x].Latitude.ToString(),
                    Longitude = nearestStoresResult[x].Longitude.ToString(),
                    StoreName =  Html.FromHtml(nearestStoresResult[x].StoreName).ToString()
                };

                AddMarker(markStoreDetails);
            }

           
            // Info-window taps go to OnInfoWindowClick(Marker) below, which this fragment
            // implements.
            this.googleMap.SetOnInfoWindowClickListener(this);

            DisplayStoreBounds();
        }

        private void OnInfoWindowClick(object sender, GoogleMap.MarkerClickEventArgs e)
        {

        }
        /// <summary>
        /// Finds the store whose name equals the marker title.
        /// </summary>
        private void OnPinClicked(object sender, GoogleMap.MarkerClickEventArgs e)
        {
            var storeDetails = nearestStoresResult.FirstOrDefault(i => i.StoreName.Equals(e.Marker.Title));
        }

        /// <summary>
        /// Adds one pin for a store with both coordinates, extends the camera bounds and records
        /// its position in mapLat and mapLong.
        /// </summary>
        private void AddMarker(NearestStore storeDetails)
        {
            if (googleMap != null && !string.IsNullOrEmpty(storeDetails.Latitude) && !string.IsNullOrEmpty(storeDetails.Longitude))
            {
                isMapDisplayed = true;
                // Coordinates are parsed with en-GB, so "51.5074" reads as 51.5074 whatever the
                // device culture is.
                var lat = new LatLng(Double.Parse(storeDetails.Latitude, ukCulture.NumberFormat), Double.Parse(storeDetails.Longitude, ukCulture.NumberFormat));
                // The title is "storeNumberTitle: name", and OnInfoWindowClick rebuilds the same
                // string to find the store.
                googleMap.AddMarker(new MarkerOptions().SetPosition(lat).SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.pin_small_2)).SetTitle(string.Format(Common.GetStringResource(base.Activity, Resource.String.storeNumberTitle) + ": "+ Html.FromHtml(storeDetails.StoreName).ToString())));
                //bounds
                builderMap.Include(lat);
                mapLat = storeDetails.Latitude;
                mapLong = storeDetails.Longitude;
            }
        }

        /// <summary>
        /// Moves the camera to fit all included markers, with padding chosen by screen density.
        /// </summary>
        private void DisplayStoreBounds()
        {
            if (googleMap == null)
                return;

            var metrics = Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            DisplayMetrics displaymetrics = new DisplayMetrics();
            metrics.DefaultDisplay.GetMetrics(displaymetrics);
            int width = 0;
            // Low and medium density screens get no padding; all others get 150 pixels around the
            // bounds.
            switch (displaymetrics.DensityDpi)
            {
                //ldpi
                case DisplayMetricsDensity.Low:
                    width = 0;
                    break;
                //mdpi
                case DisplayMetricsDensity.Medium:
                    width = 0;
                    break;
                default:
                    width = 150;
                    break;
            }
            try
            { 
            // Build throws when no point was included, and the empty catch then leaves the camera
            // where it is.
            CameraUpdate cu = CameraUpdateFactory.NewLatLngBounds(builderMap.Build(), width);
            googleMap.MoveCamera(cu);
            googleMap.AnimateCamera(cu);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Opens StoreDetailsActivity for the store whose rebuilt title matches the tapped marker.
        /// </summary>
        public void OnInfoWindowClick(Marker marker)
        {
            // The title is rebuilt exactly as AddMarker wrote it, so a change to either format
            // breaks this lookup.
            var storeDetails = nearestStoresResult.FirstOrDefault(i => (Common.GetStringResource(Activity, Resource.String.storeNumberTitle) +": "+ i.StoreName).Equals(marker.Title));
            // FirstOrDefault returns null when no title matches, and then nothing is opened.
            if (storeDetails != null && storeDetails.StoreId > 0)
            {
                storeDetails.StoreName = storeDetails.StoreName;
                //Pass Selected Store Id with Intent
                Intent intent = new Intent(Activity, typeof(StoreDetailsActivity));

                // Same JSON hand-off as the list click, under the "StoreData" extra.
                string nearestStoresData = JsonConvert.SerializeObject(storeDetails);
                intent.PutExtra("StoreData", nearestStoresData);
                this.StartActivity(intent);
            }
        }
    }
}
