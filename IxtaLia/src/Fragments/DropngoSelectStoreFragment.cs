/*
 * Shows the drop-off stores in a list grouped under region headers and as markers on a map, lets
 * the user filter them by text, and opens a store's details. OnCreateView finds the views, creates
 * the adapter, dialog and background worker, and starts loading the map. OnResume subscribes the
 * handlers and, when no rows are held, starts the worker, whose thread blocks on
 * GetAndDisplayAllStores. The fetched list goes through StoreListOperation, which fills the
 * adapter and availableStoresResult in step on the UI thread and then plots markers. storesData
 * keeps the full fetched list, so the search handler can filter it and an emptied search can
 * rebuild from it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Locations;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using AndroidX.Core.Content;
using AndroidX.Fragment.App;

using IxtaLia.Activities;
using IxtaLia.Adapters;
using IxtaLia.Helpers;

using RalriLin.EntitiesV1.Stores;
using RalriLin.Messages.Stores;
using RalriLin.RepositoriesV1;

using GarvaNo;
using GarvaNo.Entities;

using Google.Android.Material.Snackbar;

using Newtonsoft.Json;
using Store = RalriLin.EntitiesV1.Store;

namespace IxtaLia.Fragments
{
    /// <summary>
    /// Receives map readiness through IOnMapReadyCallback, and taps on a marker's info window
    /// through the listener that OnMapReady registers.
    /// </summary>
    internal class DropngoSelectStoreFragment : AndroidX.Fragment.App.Fragment, IOnMapReadyCallback, GoogleMap.IOnInfoWindowClickListener
    {
        View fragmentView;
        Bundle bundle;
        /// <summary>
        /// Refreshed from the base visibility hint each time the UserVisibleHint getter runs.
        /// </summary>
        bool isFragmentVisible = false;
        bool identifyLocationCalled = false;
        private bool isMapVisible = false;
        ProgressDialog progressDialog;

        /// <summary>
        /// Host activity that sets the toolbar title and receives the serialized store when a row
        /// or an info window is picked; OnResume assigns it when it is null.
        /// </summary>
        public DropngoActivity objActvity;
        /// <summary>
        /// Runs parallel to the adapter's rows: entry N is the store shown at row N, with
        /// tempStoreDetail at each region header row, so a click position can index it directly.
        /// </summary>
        List<Store> availableStoresResult;
        AvailableStoresAdapter availableStoresAdapter;
        EditText searchEditView;
        ListView availableStoresListView;
        TextView textSearchMessage, txtMapView;
        ImageView searchCancelImage, myLocationImage;
        LinearLayout llSwitchMapView, llMapViewLayout;
        /// <summary>
        /// Runs the store fetch off the UI thread; OnResume checks its IsBusy flag so a second load
        /// does not start while one is running.
        /// </summary>
        BackgroundWorker loadStoreDataWorker;

        GoogleMap googleMap;
        MapView mapView;
        /// <summary>
        /// Number format for parsing the coordinate strings, so a period is read as the decimal
        /// separator whatever the device locale is.
        /// </summary>
        CultureInfo ukCulture;
        /// <summary>
        /// Collects the marker positions that the camera is fitted to.
        /// </summary>
        LatLngBounds.Builder builderMap;
        List<LatLng> markerData;
        /// <summary>
        /// The full fetched list; search filters it and an empty search rebuilds from it.
        /// </summary>
        List<Store> storesData;
        List<Store> storesFilterData;
        /// <summary>
        /// Shared placeholder added to availableStoresResult for every region header row.
        /// </summary>
        Store tempStoreDetail;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Arguments are read only when no bundle is held yet.
            if (bundle == null)
            {
                bundle = Arguments;
            }
        }

        /// <summary>
        /// Each set of the hint also hides the soft keyboard, using the map view only for its
        /// window token; the null check covers calls made before OnCreateView has found the map
        /// view.
        /// </summary>
        public override bool UserVisibleHint
        {
            set
            {
                if (mapView != null)
                {
                    HideKeyboard(mapView);
                }
                base.UserVisibleHint = value;
            }

            get
            {
                // The getter also copies the current hint into isFragmentVisible.
                isFragmentVisible = base.UserVisibleHint;
                return base.UserVisibleHint;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Order matters: FindControls must run before InitVariables attaches the adapter to
            // the list view and before LoadMap uses the map view.
            fragmentView = inflater.Inflate(Resource.Layout.fragment_dropngo_selectstore, null);
            FindControls();
            InitVariables();
            LoadMap(savedInstanceState);
            // The screen opens in list mode; OnSwitchMapViewClick toggles to the map.
            llMapViewLayout.Visibility = ViewStates.Gone;
            return fragmentView;
        }

        /// <summary>
        /// Creates the state that a load needs; it must run before OnResume, which reads
        /// loadStoreDataWorker and availableStoresResult and dismisses progressDialog.
        /// </summary>
        private void InitVariables()
        {
            availableStoresResult = new List<Store>();
            storesFilterData = new List<Store>();
            availableStoresAdapter = new AvailableStoresAdapter(this.Activity);
            availableStoresListView.Adapter = availableStoresAdapter;

            progressDialog = new ProgressDialog(Activity);
            progressDialog.Indeterminate = true;
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressDialog.SetMessage(Common.GetStringResource(this.Activity, Resource.String.LoadingText));
            // The spinner cannot be cancelled by the user; it is shown during a fetch and
            // dismissed by the list build or by UpdateStoresData.
            progressDialog.SetCancelable(false);

            loadStoreDataWorker = new BackgroundWorker();
            loadStoreDataWorker.WorkerSupportsCancellation = false;
            builderMap = new LatLngBounds.Builder();
            markerData = new List<LatLng>();

            // Only DoWork has work to do; the completion handler is empty, so all result handling
            // happens inside the load itself.
            loadStoreDataWorker.DoWork += LoadStoreData;
            loadStoreDataWorker.RunWorkerCompleted += RunWorkerCompleted;
        }


        /// <summary>
        /// Waits for the loader, so the worker stays busy until the load ends.
        /// </summary>
        private void LoadStoreData(object sender, DoWorkEventArgs e)
        {
            this.GetAndDisplayAllStores().Wait();
        }

        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        private void LoadMap(Bundle savedInstanceState)
        {
            try
            {
                // The map view receives the saved state before GetMapAsync, whose callback
                // OnMapReady comes later. Java exceptions here are tracked and swallowed, and
                // googleMap then stays null, which every map helper checks for.
                mapView.OnCreate(savedInstanceState);
                ukCulture = new CultureInfo("en-GB");
                mapView.GetMapAsync(this);
            }
            catch (Java.Lang.Exception ex)
            {
                Common.TrackError(ex);
            }
        }

        private void FindControls()
        {
            searchEditView = fragmentView.FindViewById<EditText>(Resource.Id.searchEditTextView);
            availableStoresListView = fragmentView.FindViewById<ListView>(Resource.Id.availableStoresListView);
            textSearchMessage = fragmentView.FindViewById<TextView>(Resource.Id.textSearchMessage);
            txtMapView = fragmentView.FindViewById<TextView>(Resource.Id.txtMapView);
            searchCancelImage = fragmentView.FindViewById<ImageView>(Resource.Id.search_clear_button);
            llSwitchMapView = fragmentView.FindViewById<LinearLayout>(Resource.Id.llMapView);
            llMapViewLayout = fragmentView.FindViewById<LinearLayout>(Resource.Id.maplayout);
            myLocationImage = fragmentView.FindViewById<ImageView>(Resource.Id.myLocationImage);
            mapView = fragmentView.FindViewById<MapView>(Resource.Id.mapView);
        }

        public override void OnResume()
        {
            base.OnResume();
            if (objActvity != null)
            {
                objActvity.setToolBarTitle(1);
            }
            else
            {
                objActvity = new DropngoActivity();
                objActvity.setToolBarTitle(1);
            }

            // Each handler added here is removed in OnPause; the pairs must stay matched or every
            // resume would add another subscription and one tap would fire several times.
            if (availableStoresListView != null)
            {
                availableStoresListView.ItemClick += OnStoreListItemClick;
            }

            if (searchCancelImage != null)
            {
                searchCancelImage.Click += OnSearchCancelImageClick;
            }

            if (llSwitchMapView != null)
            {
                llSwitchMapView.Click += OnSwitchMapViewClick;
            }

            if (searchEditView != null)
            {
                searchEditView.TextChanged += OnSearchEditViewTextChange;
            }

            if (mapView != null)
            {
                mapView.OnResume();
            }

            // A dialog left showing from an earlier pass is dismissed before the load decision.
            this.Activity.RunOnUiThread(() =>
            {
                progressDialog.Dismiss();
            });

            // A load starts only when no rows are held and no load is running, so returning after
            // a successful load keeps the existing list instead of fetching again.
            if (!loadStoreDataWorker.IsBusy && availableStoresResult.Count() == 0)
            {
                loadStoreDataWorker.RunWorkerAsync();
            }

        }

        public override void OnPause()
        {
            base.OnPause();
            if (availableStoresListView != null)
            {
                availableStoresListView.ItemClick -= OnStoreListItemClick;
            }

            if (searchCancelImage != null)
            {
                searchCancelImage.Click -= OnSearchCancelImageClick;
            }

            if (llSwitchMapView != null)
            {
                llSwitchMapView.Click -= OnSwitchMapViewClick;
            }

            if (searchEditView != null)
            {
                searchEditView.TextChanged -= OnSearchEditViewTextChange;
            }

            if (mapView != null)
            {
                mapView.OnPause();
            }
        }

        /// <summary>
        /// Emptying the text raises TextChanged, and the empty-text branch of
        /// OnSearchEditViewTextChange rebuilds the full list.
        /// </summary>
        private void OnSearchCancelImageClick(object sender, EventArgs e)
        {
            searchEditView.SetText("", TextView.BufferType.Normal);
            searchEditView.SetTextColor(Color.Rgb(102, 102, 102));
            searchCancelImage.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Toggles between list and map; the label and icon show the mode the next tap switches to,
        /// so in map mode they read ListView and show the list icon.
        /// </summary>
        private void OnSwitchMapViewClick(object sender, EventArgs e)
        {
            if (isMapVisible == false)
            {
                txtMapView.Text = Common.GetStringResource(this.Activity, Resource.String.ListView) ?? "";
                myLocationImage.SetImageResource(Resource.Drawable.list_icon);
                isMapVisible = true;
                llMapViewLayout.Visibility = ViewStates.Visible;
                availableStoresListView.Visibility = ViewStates.Gone;
            }
            else
            {
                txtMapView.Text = Common.GetStringResource(this.Activity, Resource.String.MapView) ?? "";
                myLocationImage.SetImageResource(Resource.Drawable.map_icon);
                isMapVisible = false;
                llMapViewLayout.Visibility = ViewStates.Gone;
                availableStoresListView.Visibility = ViewStates.Visible;
            }
        }

        private void OnSearchEditViewTextChange(object sender, TextChangedEventArgs args)
        {
            // Empty text restores the full list from storesData, and StoreListOperation also plots
            // the markers again.
            if (string.IsNullOrEmpty(searchEditView.Text))
            {
                searchEditView.SetTextColor(Color.Rgb(102, 102, 102));
                searchCancelImage.Visibility = ViewStates.Gone;
                this.availableStoresAdapter.ClearData();
                this.availableStoresResult.Clear();
                this.StoreListOperation(storesData);
            }
            else
            {
                searchEditView.SetTextColor(Color.Rgb(51, 51, 51));
                searchCancelImage.Visibility = ViewStates.Visible;
                if (searchEditView.Text.Length > 0)
                {
                    if (storesData != null)
                    {
                        // A store matches when its StoreName or RegionName contains the typed
                        // text, ignoring case; typing "west" keeps every store in a region named
                        // "North West" plus any store whose own name contains "West".
                        storesFilterData = storesData.FindAll(strdtl => (!string.IsNullOrEmpty(strdtl.StoreName) && strdtl.StoreName.ToLower().Contains(searchEditView.Text.ToLower())) || (!string.IsNullOrEmpty(strdtl.RegionName) && strdtl.RegionName.ToLower().Contains(searchEditView.Text.ToLower())));
                        // When nothing matches, the list and the map are left empty.
                        // textSearchMessage is not set on this path.
                        if (storesFilterData != null && storesFilterData.Count > 0)
                        {
                            // Adapter and row list are cleared together so positions stay aligned
                            // before the filtered rows are appended.
                            this.availableStoresAdapter.ClearData();
                            this.availableStoresResult.Clear();
                            this.StoreListOperation(storesFilterData);
                        }
                        else
                        {
                            this.availableStoresAdapter.ClearData();
                            this.availableStoresResult.Clear();
                            googleMap?.Clear();
                            return;
                        }
                    }

                }
                
            }
        }

        /// <summary>
        /// Shows the spinner, resets storesData, tempStoreDetail and availableStoresResult to fresh
        /// empty objects, then calls UpdateStoresData, which does the fetch and the list build. The
        /// catch blocks here mirror those in UpdateStoresData but show an indefinite Snackbar.
        /// </summary>
        public async Task GetAndDisplayAllStores()
        {
            if (!this.Activity.IsFinishing)
            {
                this.Activity.RunOnUiThread(() =>
                {
                    // The IsShowing check keeps a retry from showing the dialog a second time.
                    if (progressDialog != null && !progressDialog.IsShowing)
                    {
                        progressDialog.Show();
                    }
                });
            }

            string message = "";
            // storesData was just replaced with an empty list, so the Count check below always
            // passes.
            this.storesData = new List<Store>();
            this.tempStoreDetail = new Store();
            // Replacing availableStoresResult drops the rows of an earlier load.
            this.availableStoresResult = new List<Store>();

            if (this.storesData.Count == 0)
            {
                try
                {
                    this.UpdateStoresData();
                }
                catch (TimeoutException ex)
                {
                    if (IsAdded)
                    {
                        Common.TrackError(ex);
                        message = Common.GetStringResource(this.Activity, Resource.String.OfflineMessage);
                        Snackbar.Make(availableStoresListView, message, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this.Activity, Resource.String.RetryText), (v) =>
                        {
                            RetrySearch();
                        }).Show();
                    }
                }
                catch (WebException ex)
                {
                    if (IsAdded)
                    {
                        Common.TrackError(ex);
                        // The server message appears only when the device is online; offline,
                        // CheckNetworkConnection shows its own no-internet bar instead.
                        if (await CheckNetworkConnection())
                        {
                            message = Common.GetStringResource(this.Activity, Resource.String.ServerNotReachedMessage);
                            Snackbar.Make(availableStoresListView, message, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this.Activity, Resource.String.RetryText), (v) =>
                            {
                                RetrySearch();
                            }).Show();
                        }
                    }
                }
                catch (ApplicationException ex)
                {
                    if (IsAdded)
                    {
                        Common.TrackError(ex);
                        message = ex.Message;
                        Snackbar.Make(availableStoresListView, message, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this.Activity, Resource.String.RetryText), (v) =>
                        {
                            RetrySearch();
                        }).Show();
                    }
                }
                catch (Exception ex)
                {
                    if (IsAdded)
                    {
                        Common.TrackError(ex);
                        message = Common.GetStringResource(this.Activity, Resource.String.ResponseFailMessage);
                        Snackbar.Make(availableStoresListView, message, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this.Activity, Resource.String.RetryText), (v) =>
                        {
                            RetrySearch();
                        }).Show();
                    }
                }
                finally
                {
                    this.Activity.RunOnUiThread(() =>
                    {
                        
                    });
                }
            }
        }

        /// <summary>
        /// Sorts by RegionName then StoreName and appends rows, with a header before the first
        /// store and before each store whose region differs from the one before it. For regions
        /// North, North, South the rows are header, store, store, header, store, and
        /// availableStoresResult gets tempStoreDetail, two stores, tempStoreDetail, one store. Rows
        /// are only appended here, so the search handler clears both collections first. Markers are
        /// plotted after the rows, and an empty list shows the no-stores text instead.
        /// </summary>
        public void StoreListOperation(List<Store> storesData)
        {
            try
            {
                if (storesData.Count > 0)
                {
                    // Sorting is what makes the grouping work, because a header is added wherever
                    // neighbouring regions differ; unsorted input would split one region under
                    // several headers. The sorted copy replaces only the parameter, not the
                    // caller's list.
                    storesData = storesData.OrderBy(store => store.RegionName).ThenBy(store => store.StoreName).ToList();

                    if (storesData.Count > 0)
                    {
                        // Rows go into the adapter and availableStoresResult in the same UI-thread
                        // action, so both collections grow in step.
                        this.Activity.RunOnUiThread(() =>
                        {
                            this.availableStoresAdapter.addSectionHeaderItem(storesData[0]);
                            this.availableStoresResult.Add(this.tempStoreDetail);

                            this.availableStoresAdapter.addItem(storesData[0]);
                            this.availableStoresResult.Add(storesData[0]);

                            for (int index = 1; index < storesData.Count; index++)
                            {
                                if (storesData[index - 1].RegionName != storesData[index].RegionName)
                                {
                                    this.availableStoresAdapter.addSectionHeaderItem(storesData[index]);
                                    this.availableStoresResult.Add(this.tempStoreDetail);
                                }
                                this.availableStoresAdapter.addItem(storesData[index]);
                                this.availableStoresResult.Add(storesData[index]);
                            }

                            // Plotting runs after the rows exist because plotMarkerOnMap reads
                            // availableStoresResult.
                            this.plotMarkerOnMap();
                        });

                        // Runs after the build action, so the dialog is dismissed once the rows
                        // are added.
                        this.Activity.RunOnUiThread(() =>
                        {
                            progressDialog.Dismiss();
                        });
                    }
                    else
                    {
                        this.Activity.RunOnUiThread(() =>
                        {
                            this.Activity.RunOnUiThread(() =>
                            {
                                progressDialog.Dismiss();
                            });
                            textSearchMessage.Visibility = ViewStates.Visible;
                            textSearchMessage.Text = Common.GetStringResource(this.Activity, Resource.String.NoStoresText);
                        });
                    }
                }
                else
                {
                    // Empty input shows the no-stores text, and the dialog dismissal is posted
                    // from inside this UI-thread action.
                    this.Activity.RunOnUiThread(() =>
                    {
                        this.Activity.RunOnUiThread(() =>
                        {
                            progressDialog.Dismiss();
                        });
                        textSearchMessage.Visibility = ViewStates.Visible;
                        textSearchMessage.Text = Common.GetStringResource(this.Activity, Resource.String.NoStoresText);
                    });
                }
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
            }
        }

        /// <summary>
        /// Fetches all drop-off stores from the repository and builds the list when any are
        /// returned. Failures are tracked and reported in a long Snackbar with a retry action, and
        /// the message depends on the exception type: timeout, web error, an application error's
        /// own message, or a general failure. The dialog is dismissed after the try and its
        /// handlers finish.
        /// </summary>
        private async Task UpdateStoresData()
        {
            string message = "";

            // Builds a metadata entry that holds the current local time under the sync key.
            JalteNorMetaData objData = new JalteNorMetaData();
            objData.Key = "StoreListSyncLastUpdated";
            objData.Value = System.DateTime.Now.ToString();

            try
            {
                // From here on storesData holds the fetched list, which the search and info-window
                // handlers read.
                this.storesData = await StoreRepository.GetAllDropnGoStores();
                if (this.storesData != null && this.storesData.Count > 0)
                {
                    this.StoreListOperation(this.storesData);
                }
            }
            catch (TimeoutException ex)
            {
                // IsAdded guards each report, since building the message needs Activity and its
                // resources.
                if (IsAdded)
                {
                    Common.TrackError(ex);
                    message = Common.GetStringResource(this.Activity, Resource.String.OfflineMessage);
                    this.Activity.RunOnUiThread(() => Snackbar.Make(availableStoresListView, message, Snackbar.LengthLong).SetAction(Common.GetStringResource(this.Activity, Resource.String.RetryText), (v) =>
                    {
                        RetrySearch();
                    }).Show());
                }
            }
            catch (WebException ex)
            {
                if (IsAdded)
                {
                    Common.TrackError(ex);
                    if (await CheckNetworkConnection())
                    {
                        message = Common.GetStringResource(this.Activity, Resource.String.ServerNotReachedMessage);
                        this.Activity.RunOnUiThread(() => Snackbar.Make(availableStoresListView, message, Snackbar.LengthLong).SetAction(Common.GetStringResource(this.Activity, Resource.String.RetryText), (v) =>
                        {
                            RetrySearch();
                        }).Show());
                    }
                }
            }
            catch (ApplicationException ex)
            {
                if (IsAdded)
                {
                    Common.TrackError(ex);
                    message = ex.Message;
                    this.Activity.RunOnUiThread(() => Snackbar.Make(availableStoresListView, message, Snackbar.LengthLong).SetAction(Common.GetStringResource(this.Activity, Resource.String.RetryText), (v) =>
                    {
                        RetrySearch();
                    }).Show());
                }
            }
            catch (Exception ex)
            {
                if (IsAdded)
                {
                    Common.TrackError(ex);
                    message = Common.GetStringResource(this.Activity, Resource.String.ResponseFailMessage);
                    this.Activity.RunOnUiThread(() => Snackbar.Make(availableStoresListView, message, Snackbar.LengthLong).SetAction(Common.GetStringResource(this.Activity, Resource.String.RetryText), (v) =>
                    {
                        RetrySearch();
                    }).Show());
                }
            }

            this.Activity.RunOnUiThread(() =>
            {
                progressDialog.Dismiss();
            });
        }

        /// <summary>
        /// Async void so a Snackbar action can call it without a task; the empty catch keeps
        /// exceptions from escaping, because an async void method has no task to carry them.
        /// </summary>
        private async void RetrySearch()
        {
            try
            {
                await this.GetAndDisplayAllStores();                
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Returns true when online; otherwise shows a no-internet Snackbar with a retry action and
        /// returns false, so callers skip their server-not-reached message.
        /// </summary>
        private async Task<bool> CheckNetworkConnection()
        {
            if (await Common.IsConnectedToInternet())
            {
                return true;
            }
            else
            {
                this.Activity.RunOnUiThread(() => Snackbar.Make(availableStoresListView, Common.GetStringResource(this.Activity, Resource.String.NoInternetConnection), Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this.Activity, Resource.String.RetryText), (action) =>
                {
                    RetrySearch();
                }).Show());
                return false;
            }
        }

        /// <summary>
        /// e.Position indexes availableStoresResult, which matches the adapter row for row. Only a
        /// row whose StoreId is positive opens details, and header rows point at tempStoreDetail.
        /// The store is passed as JSON, and emptying the search text then rebuilds the full list
        /// while the text handler is attached.
        /// </summary>
        protected void OnStoreListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            Store storesResult = availableStoresResult[e.Position];
            if (storesResult.StoreId > 0)
            {
                var storesResultJson = JsonConvert.SerializeObject(storesResult);
                this.objActvity.openStoreDetailFragment(storesResultJson);
                this.searchEditView.Text = "";
            }
        }

        /// <summary>
        /// Configures the map controls. If the list loaded before the map was ready, it plots the
        /// existing rows now; otherwise StoreListOperation plots them later. Registering the
        /// listener lets OnInfoWindowClick receive info-window taps.
        /// </summary>
        public void OnMapReady(GoogleMap googleMap)
        {
            this.googleMap = googleMap;
            this.googleMap.UiSettings.CompassEnabled = false;
            this.googleMap.UiSettings.MyLocationButtonEnabled = false;
            this.googleMap.UiSettings.MapToolbarEnabled = true;
            this.googleMap.UiSettings.ZoomGesturesEnabled = true;

            if (this.availableStoresResult.Count > 0)
            {
                this.plotMarkerOnMap();
            }
            this.googleMap.SetOnInfoWindowClickListener(this);
        }

        /// <summary>
        /// Rebuilds every marker from availableStoresResult, then fits the camera to them.
        /// </summary>
        private void plotMarkerOnMap()
        {
            // The map and its bounds start again from the list now shown, so a search or reload
            // leaves no markers of the list before it.
            googleMap?.Clear();
            builderMap = new LatLngBounds.Builder();
            for (var i = 0; i < this.availableStoresResult.Count; i++)
            {
                // The coordinates are copied into a StoreDetail as the text they are, because
                // AddMarker parses strings (a region header's placeholder has none: AddMarker
                // skips it).
                StoreDetailsData storeDetails = new StoreDetailsData
                {
                    Store = new StoreDetail
                    {
                        Latitude = this.availableStoresResult[i].Latitude,
                        Longitude = this.availableStoresResult[i].Longitude,
                        StoreName = this.availableStoresResult[i].StoreName,
                    }
                };
                // Only coordinate text that is exactly "0" is excluded here, so a value such as
                // "0.0" is still passed on to AddMarker.
                if (storeDetails.Store.Latitude != "0" && storeDetails.Store.Longitude != "0")
                {
                    AddMarker(storeDetails);
                }
            }
            this.DisplayStoreBounds();
        }

        public void HideKeyboard(View pView)
        {
            // Looks up the manager by the input-method service name and hides the keyboard with no
            // flags.
            InputMethodManager view = Activity.GetSystemService("input_method") as InputMethodManager;
            view.HideSoftInputFromWindow(pView.WindowToken, 0);
        }

        /// <summary>
        /// Parses the coordinate strings with the en-GB number format, so "51.5" reads as 51.5. The
        /// marker title is the pin label, a colon and a space, then the store name;
        /// OnInfoWindowClick finds the store by rebuilding this exact title, so the two formats
        /// must stay the same.
        /// </summary>
        private void AddMarker(StoreDetailsData storeDetails)
        {
            if (googleMap != null && !string.IsNullOrEmpty(storeDetails.Store.Latitude) && !string.IsNullOrEmpty(storeDetails.Store.Longitude))
            {
                var latLong1 = new LatLng(double.Parse(storeDetails.Store.Latitude, ukCulture.NumberFormat), double.Parse(storeDetails.Store.Longitude, ukCulture.NumberFormat));
                googleMap.AddMarker(new MarkerOptions().SetPosition(latLong1).SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.map_completed_icon)).SetTitle(string.Format(Common.GetStringResource(this.Activity, Resource.String.StorePinLabel) + ": " + storeDetails.Store.StoreName)));
                if (storeDetails.Store.Latitude != "0" && storeDetails.Store.Longitude != "0")
                {
                    // plotMarkerOnMap starts builderMap again for each list, so the bounds cover
                    // the stores listed now.
                    builderMap.Include(latLong1);
                }
            }
        }

        /// <summary>
        /// Fits the camera to builderMap's bounds in a viewport the size of the screen, with
        /// padding pixels kept clear on each side. Padding is 15% of the screen width when the
        /// country code is UK and 30% otherwise, so a 1080-pixel-wide screen gets 162 or 324
        /// pixels. googleMap stays null until OnMapReady, hence the early return.
        /// </summary>
        private void DisplayStoreBounds()
        {
            if (IsAdded)
            {
                if (googleMap == null)
                {
                    return;
                }
                int width = Resources.DisplayMetrics.WidthPixels;
                int height = Resources.DisplayMetrics.HeightPixels;

                int padding;
                if (IxtaLialication.Current.CountryCode == "UK")
                {
                    padding = (int)(width * 0.15);
                }
                else
                {
                    padding = (int)(width * 0.3);
                }
                CameraUpdate cameraUpdate = CameraUpdateFactory.NewLatLngBounds(builderMap.Build(), width, height, padding);
                googleMap.MoveCamera(cameraUpdate);
                googleMap.AnimateCamera(cameraUpdate);
            }
        }

        /// <summary>
        /// Centres the camera on the parsed coordinates at zoom level 4, with no animation, once
        /// the map exists.
        /// </summary>
        private void DisplayStoreOnMapNew(string mapLat, string mapLong)
        {
            if (googleMap == null)
            {
                return;
            }
            LatLng storeLocation = new LatLng(double.Parse(mapLat, ukCulture.NumberFormat), double.Parse(mapLong, ukCulture.NumberFormat));

            var cameraPosition = new CameraPosition.Builder()
                .Target(storeLocation)
                .Zoom(4)
                .Build();
            googleMap.MoveCamera(CameraUpdateFactory.NewCameraPosition(cameraPosition));
        }

        public void OnCameraChange(CameraPosition position)
        {
        }

        /// <summary>
        /// Finds the store in the full storesData list by comparing each store's rebuilt pin title
        /// with the tapped marker's title, so if two stores share a name the first match opens.
        /// Only a match with a positive StoreId is passed to the host activity, as JSON.
        /// </summary>
        public void OnInfoWindowClick(Marker marker)
        {
            Store storesResult = storesData.FirstOrDefault(i => (Common.GetStringResource(this.Activity, Resource.String.StorePinLabel) + ": " + i.StoreName).Equals(marker.Title));
            if (storesResult != null && storesResult.StoreId > 0)
            {
                storesResult.StoreName = storesResult.StoreName;
                var storesResultJson = JsonConvert.SerializeObject(storesResult);
                this.objActvity.openStoreDetailFragment(storesResultJson);
            }
        }
    }
}
