/*
 * Shows every store in a list grouped under region headers, with a toggle to a Google map that
 * carries markers for stores with coordinates; tapping a store row or a marker's info window opens
 * a store details screen. OnResume starts a BackgroundWorker that runs GetAndDisplayAllStores.
 * That goes through GetStoreData, which reads the local database copy when the last sync is under
 * 24 hours old, and otherwise calls UpdateStoresData to fetch from StoreRepository and save the
 * result. Both paths end in StoreListOperation, which fills the adapter and availableStoresResult
 * in step on the UI thread and then plots markers. Failures show an indefinite Snackbar whose
 * Retry action reruns the load, and a confirmed search entry hands off to NearestStoresActivity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Fragment.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Media;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Gms.Maps;
using Android.Text;
using Android.Util;
using IxtaLia.Adapters;
using RalriLin.EntitiesV1;
using RalriLin.EntitiesV1.Stores;
using RalriLin.Messages;
using RalriLin.Messages.Stores;
using RalriLin.RepositoriesV1;
using GarvaNo;
using GarvaNo.Entities;
using Java.Util;
using Newtonsoft.Json;
using Square.Picasso;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Google.Android.Material.Snackbar;
using Google.Android.Material.Tabs;
using Android.Gms.Maps.Model;
using static System.Net.Mime.MediaTypeNames;
using System.ComponentModel;
using IxtaLia.Activities;
using Xamarin.Essentials;
using static Android.Widget.TextView;
using IxtaLia.Helpers;

namespace IxtaLia.Fragments
{
	public class AllStoreFragment : AndroidX.Fragment.App.Fragment, IOnMapReadyCallback, GoogleMap.IOnInfoWindowClickListener
	{
		View fragmentView;
		Bundle bundle;
		bool isFragmentVisible;
		bool identifyLocationCalled;
		bool isMapVisible;
		ProgressDialog progressDialog;
		/// <summary>
		/// Mirrors the adapter's rows one for one: each region header row gets the shared
		/// tempStoreDetail placeholder and each store row gets its Store, so an adapter position
		/// indexes straight into this list. While it is empty, OnResume starts a load.
		/// </summary>
		List<Store> availableStoresResult;
		AvailableStoresAdapter availableStoresAdapter;
		EditText searchEditView;
		ListView availableStoresListView;
		TextView textSearchMessage;
		TextView txtMapView;
		ImageView searchCancelImage, myLocationImage;
		LinearLayout llSwitchMapView, llMapViewLayout;
		/// <summary>
		/// Runs the load off the UI thread; OnResume checks IsBusy so a second run is not started
		/// while one is going.
		/// </summary>
		BackgroundWorker loadStoreDataWorker;
		GoogleMap googleMap;
		MapView mapView;
		/// <summary>
		/// en-GB number format used to parse coordinate strings, so a dot is read as the decimal
		/// separator whatever the device culture is.
		/// </summary>
		CultureInfo ukCulture;
		/// <summary>
		/// Collects every point that got a marker, and DisplayStoreBounds builds the camera bounds
		/// from it. It is created once in InitVariables and keeps its points across reloads.
		/// </summary>
		LatLngBounds.Builder builderMap;
		List<LatLng> markerData;
		List<Store> storesData;
		/// <summary>
		/// Placeholder Store added to availableStoresResult for each header row; one instance is
		/// shared by all headers of a load.
		/// </summary>
		Store tempStoreDetail;
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// Arguments are read only the first time, while bundle is still null.
			if (bundle == null)
			{
				bundle = this.Arguments;
			}
		}

		public override bool UserVisibleHint
		{
			get
			{
				// Each read also records the current hint in isFragmentVisible.
				isFragmentVisible = base.UserVisibleHint;
				return base.UserVisibleHint;
			}
			set
			{
				// Hides the soft keyboard through the map view's window token whenever the hint is
				// set.
				if (mapView != null)
					HideKeyboard(mapView);
				base.UserVisibleHint = value;
			}
		}

		public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			fragmentView = inflater.Inflate(Resource.Layout.frag_AllStore, null);
			// FindControls must run first, because InitVariables attaches the adapter to the list
			// view and LoadMap uses the map view.
			FindControls();
			InitVariables();
			LoadMap(savedInstanceState);
			// The list is shown first; OnSwitchMapViewClick swaps the map in.
			llMapViewLayout.Visibility = ViewStates.Gone;
			return fragmentView;
		}

		void InitVariables()
		{
			availableStoresResult = new List<Store>();
			availableStoresAdapter = new AvailableStoresAdapter(Activity);
			availableStoresListView.Adapter = availableStoresAdapter;
			progressDialog = new ProgressDialog(Activity) { Indeterminate = true };
			progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
			progressDialog.SetMessage(Common.GetStringResource(Activity, Resource.String.Loading));
			progressDialog.SetCancelable(false);
			loadStoreDataWorker = new BackgroundWorker();
			loadStoreDataWorker.WorkerSupportsCancellation = false;
			builderMap = new LatLngBounds.Builder();
			markerData = new List<LatLng>();
			// DoWork runs on a thread-pool thread, so every view change made during the load is
			// posted back with RunOnUiThread.
			loadStoreDataWorker.DoWork += LoadStoreData;
			loadStoreDataWorker.RunWorkerCompleted += RunWorkerCompleted;
		}

		/// <summary>
		/// Runs the load on the worker thread and waits for it, so the worker stays busy until the
		/// load ends. UI changes inside it are posted through RunOnUiThread.
		/// </summary>
		void LoadStoreData(object sender, DoWorkEventArgs e)
		{
			GetAndDisplayAllStores().Wait();
		}

		void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
		}

		void LoadMap(Bundle savedInstanceState)
		{
			try
			{
				// MapView needs the fragment's lifecycle forwarded to it, and OnCreate has to
				// reach it before GetMapAsync, which later calls OnMapReady on this fragment.
				mapView.OnCreate(savedInstanceState);
				ukCulture = new CultureInfo("en-GB");
				mapView.GetMapAsync(this);
			}
			catch(Java.Lang.Exception ex)
			{
				Common.TrackError(ex);
			}
		}

		void FindControls()
		{
			searchEditView = fragmentView.FindViewById<EditText>(Resource.Id.searchEditView);
			availableStoresListView = fragmentView.FindViewById<ListView>(Resource.Id.availableStoresListView);
			textSearchMessage = fragmentView.FindViewById<TextView>(Resource.Id.textSearchMessage);
			txtMapView = fragmentView.FindViewById<TextView>(Resource.Id.txtMapView);
			searchCancelImage = fragmentView.FindViewById<ImageView>(Resource.Id.searchCloseImage);
			llSwitchMapView = fragmentView.FindViewById<LinearLayout>(Resource.Id.llSwitchMapView);
			llMapViewLayout = fragmentView.FindViewById<LinearLayout>(Resource.Id.llMapViewLayout);
			myLocationImage = fragmentView.FindViewById<ImageView>(Resource.Id.myLocationImage);
			mapView = fragmentView.FindViewById<MapView>(Resource.Id.mapView);
		}

		public override void OnResume()
		{
			base.OnResume();
			// Handlers are attached here and detached in OnPause, so repeated pause and resume
			// cycles don't stack subscriptions.
			if (availableStoresListView != null)
				availableStoresListView.ItemClick += OnStoreListItemClick;
			if (searchCancelImage != null)
				searchCancelImage.Click += OnSearchCancelImageClick;
			if (llSwitchMapView != null)
				llSwitchMapView.Click += OnSwitchMapViewClick;
			if (searchEditView != null)
			{
				searchEditView.EditorAction += HandleEditorAction;
				searchEditView.TextChanged += OnSearchEditViewTextChange;
			}
			if (mapView != null)
				mapView.OnResume();
			// Closes any dialog left from an earlier load before deciding whether to load again.
			Activity.RunOnUiThread(() =>
			{
				progressDialog.Dismiss();
			});
			// Loads only when no rows are held: after a successful load, availableStoresResult has
			// entries, so coming back to the fragment does not fetch again.
			if (!loadStoreDataWorker.IsBusy && availableStoresResult.Count() == 0)
			{
				loadStoreDataWorker.RunWorkerAsync();
			}
		}

		public override void OnPause()
		{
			base.OnPause();
			// Mirror of OnResume's subscriptions; the map view receives its pause here as well.
			if (availableStoresListView != null)
				availableStoresListView.ItemClick -= OnStoreListItemClick;
			if (searchCancelImage != null)
				searchCancelImage.Click -= OnSearchCancelImageClick;
			if (llSwitchMapView != null)
				llSwitchMapView.Click -= OnSwitchMapViewClick;
			if (searchEditView != null)
			{
				searchEditView.EditorAction -= HandleEditorAction;
				searchEditView.TextChanged -= OnSearchEditViewTextChange;
			}
			if (mapView != null)
				mapView.OnPause();

		}

		private void HandleEditorAction(object sender, TextView.EditorActionEventArgs e)
		{
			// Other IME actions stay unhandled so the system processes them.
			e.Handled = false;
			// Reacts to the Done action or a hardware Enter key; e.Event is null for plain IME
			// actions, which is why it is checked before KeyCode is read.
			if (e.ActionId == Android.Views.InputMethods.ImeAction.Done || e.Event != null && e.Event.KeyCode == Keycode.Enter)
			{
				// Blank or whitespace-only text starts nothing, though the key is still marked
				// handled below; the text passed on is the untrimmed one.
				if (string.IsNullOrEmpty(searchEditView.Text.Trim()) == false)
				{
					try
					{
						// Keeps the launch from running while the fragment is detached and has no
						// Activity.
						if (IsAdded)
						{                           
							Intent intent = new Intent(Activity, typeof(NearestStoresActivity));                          
							intent.PutExtra("SearchedLocation", searchEditView.Text);
							StartActivity(intent);
						}
					}
					catch (Exception ex)
					{

					}
				}
				e.Handled = true;
			}

		}

		void OnSearchCancelImageClick(object sender, System.EventArgs e)
		{
			// Clearing the text also fires OnSearchEditViewTextChange, which applies the same
			// colour and visibility.
			searchEditView.SetText("", TextView.BufferType.Normal);
			searchEditView.SetTextColor(Android.Graphics.Color.Rgb(102, 102, 102));
			searchCancelImage.Visibility = ViewStates.Gone;
		}

		void OnSwitchMapViewClick(object sender, System.EventArgs e)
		{
			// The label and icon name the mode the button will switch to: opening the map sets the
			// list label, and closing it sets the map label.
			if (isMapVisible == false)
			{
				txtMapView.Text = Common.GetStringResource(Activity, Resource.String.txtListView) ?? "";
				myLocationImage.SetImageResource(Resource.Drawable.map_list);
				isMapVisible = true;
				llMapViewLayout.Visibility = ViewStates.Visible;
				availableStoresListView.Visibility = ViewStates.Gone;
			}
			else
			{
				txtMapView.Text = Common.GetStringResource(Activity, Resource.String.txtMapView) ?? "";
				myLocationImage.SetImageResource(Resource.Drawable.map_view);
				isMapVisible = false;
				llMapViewLayout.Visibility = ViewStates.Gone;
				availableStoresListView.Visibility = ViewStates.Visible;
			}
		}

		void OnSearchEditViewTextChange(object sender, Android.Text.TextChangedEventArgs args)
		{
			// The cancel icon shows only while there is text; grey 102,102,102 marks the empty
			// state and the darker 51,51,51 marks typed text.
			if (string.IsNullOrEmpty(searchEditView.Text))
			{
				searchEditView.SetTextColor(Android.Graphics.Color.Rgb(102, 102, 102));
				searchCancelImage.Visibility = ViewStates.Gone;
			}
			else
			{
				searchEditView.SetTextColor(Android.Graphics.Color.Rgb(51, 51, 51));
				searchCancelImage.Visibility = ViewStates.Visible;
			}
		}
		public async Task GetAndDisplayAllStores()
		{
			string errorMessage = "";
			// Fresh lists and a fresh header placeholder for this load; StoreListOperation fills
			// availableStoresResult again.
			storesData = new List<Store>();
			tempStoreDetail = new Store();
			availableStoresResult = new List<Store>();
			if (storesData.Count == 0)
			{
				try
				{
					await GetStoreData();
				}
				catch (TimeoutException ex)
				{
					if (IsAdded)
					{
						Common.TrackError(ex);
						errorMessage = Common.GetStringResource(Activity, Resource.String.TimeOutError);
						Snackbar.Make(availableStoresListView, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(Activity, Resource.String.Retry), v => RetrySearch()).Show();
					}
				}
				catch (WebException ex)
				{
					if (IsAdded)
					{
						Common.TrackError(ex);
						// When the device is offline, CheckNetworkConnection shows its own
						// internet Snackbar and returns false, so only one message appears.
						if (await CheckNetworkConnection())
						{
							errorMessage = Common.GetStringResource(Activity, Resource.String.WebServiceNotFoundError);
							Snackbar.Make(availableStoresListView, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(Activity, Resource.String.Retry), v => RetrySearch()).Show();
						}
					}
				}
				catch (ApplicationException ex)
				{
					if (IsAdded)
					{
						Common.TrackError(ex);
						// An ApplicationException's own message is shown as it is.
						errorMessage = ex.Message;
						Snackbar.Make(availableStoresListView, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(Activity, Resource.String.Retry), v => RetrySearch()).Show();
					}
				}
				catch (Exception ex)
				{
					if (IsAdded)
					{
						Common.TrackError(ex);
						errorMessage = Common.GetStringResource(Activity, Resource.String.CollectStoreListApplicationExceptionError);
						Snackbar.Make(availableStoresListView, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(Activity, Resource.String.Retry), v => RetrySearch()).Show();
					}
				}
			}
		}

		async Task GetStoreData()
		{
			// Posted to the UI thread because this runs on the worker thread; it is skipped when
			// the activity is finishing or the dialog is already up.
			Activity.RunOnUiThread(() =>
			{
				if (!Activity.IsFinishing)
				{
					if (progressDialog != null && !progressDialog.IsShowing)
					{
						progressDialog.Show();
					}
				}
			});
			// The value is the time of the last saved server sync, written by UpdateStoresData.
			JalteNorMetaData mdetails = App.Database.GetJalteNorMetaData("StoreListSyncLastUpdated");
			if (mdetails != null && !string.IsNullOrEmpty(mdetails.Value))
			{
				try
				{
					// For example, a sync at 09:00 yesterday read at 10:00 today gives 25 hours,
					// so the server is asked again; read at 08:00 it gives 23 hours, so the local
					// copy is used.
					if ((DateTime.Now - Convert.ToDateTime(mdetails.Value)).TotalHours > 24)
					{
						await UpdateStoresData();
					}
					else
					{
						storesData = App.Database.GetStoresForSearchAndroid();
						StoreListOperation(storesData);
					}
				}
				catch (Exception ex)
				{
					// A value that Convert.ToDateTime can't parse, or any other failure in the
					// branch above, falls back to a fresh fetch.
					await UpdateStoresData();
				}
			}
			else
			{
				// No sync has been recorded yet, so the list comes from the server.
				await UpdateStoresData();
			}
		}


		/// <summary>
		/// Sorts by region then name and builds the grouped list, adding a header row each time the
		/// region changes. For example, stores A and B in region R1 and C in R2 give rows header,
		/// A, B, header, C, while availableStoresResult holds placeholder, A, B, placeholder, C.
		/// </summary>
		public void StoreListOperation(List<Store> storesData)
		{
			try
			{
				if (storesData.Count > 0)
				{
					storesData = storesData.OrderBy(store => store.RegionName).ThenBy(store => store.StoreName).ToList();
					if (storesData.Count > 0)
					{
						Activity.RunOnUiThread(() =>
						{
							// The first store opens a section because nothing precedes it.
							availableStoresAdapter.addSectionHeaderItem(storesData[0]);
							availableStoresResult.Add(tempStoreDetail);
							availableStoresAdapter.addItem(storesData[0]);
							availableStoresResult.Add(storesData[0]);
							for (int i = 1; i < storesData.Count; i++)
							{
								// Sorting puts equal regions next to each other, so comparing with
								// the previous store is enough to spot a new region.
								if (storesData[i - 1].RegionName != storesData[i].RegionName)
								{
									availableStoresAdapter.addSectionHeaderItem(storesData[i]);
									// The placeholder keeps availableStoresResult aligned with the
									// header row just added to the adapter.
									availableStoresResult.Add(tempStoreDetail);
								}
								availableStoresAdapter.addItem(storesData[i]);
								availableStoresResult.Add(storesData[i]);
							}
							// Plots once the rows exist; if the map isn't ready yet, AddMarker
							// skips every store and OnMapReady plots them later.
							plotMarkerOnMap();
						});

						// Posted after the list-building action, so the dialog closes once the
						// rows are added.
						Activity.RunOnUiThread(() =>
						{
							if (progressDialog != null)
							{
								if (progressDialog.IsShowing)
								{
									progressDialog.Dismiss();
								}
							}
						});
					}
					else
					{
						Activity.RunOnUiThread(() =>
						{
							if (progressDialog != null)
							{
								if (progressDialog.IsShowing)
								{
									progressDialog.Dismiss();
								}
							}
							textSearchMessage.Visibility = ViewStates.Visible;
							textSearchMessage.Text = Common.GetStringResource(Activity, Resource.String.SearchResultNoMatchError);
						});
					}
				}
				else
				{
					// An empty list shows the no-match message instead of rows.
					Activity.RunOnUiThread(() =>
					{
						if (progressDialog != null)
						{
							if (progressDialog.IsShowing)
							{
								progressDialog.Dismiss();
							}
						}
						textSearchMessage.Visibility = ViewStates.Visible;
						textSearchMessage.Text = Common.GetStringResource(Activity, Resource.String.SearchResultNoMatchError);
					});
				}
			}
			catch (Exception ex)
			{
				Common.TrackError(ex);
			}
		}

		async Task UpdateStoresData()
		{
			String errorMessage = "";
			// The timestamp is taken before the fetch in the device culture's format, which
			// GetStoreData later reads back with Convert.ToDateTime.
			JalteNorMetaData mdata = new JalteNorMetaData()
			{
				Key = "StoreListSyncLastUpdated",
				Value = DateTime.Now.ToString()
			};
			try
			{
				 storesData = await StoreRepository.GetAllStores();
				List<Store> listStore = new List<Store>();
				// Copies only the listed fields into new Store objects, and these copies are what
				// get saved and shown.
				for (int i = 0; i < storesData.Count; i++)
				{
					listStore.Add(new Store()
					{					
						StoreId = storesData[i].StoreId,
						StoreName = storesData[i].StoreName,
						RegionName = storesData[i].RegionName,
						Latitude = storesData[i].Latitude,
						Longitude = storesData[i].Longitude,
						PhoneNumber = storesData[i].PhoneNumber,
						SearchClicknCollectByLatlong = storesData[i].SearchClicknCollectByLatlong
					});
				}

				// Only a non-empty result is saved, time-stamped and displayed; an empty one
				// leaves the stored list and its timestamp as they were, so the next load asks the
				// server again.
				if (listStore != null && listStore.Count > 0)
				{
					// The list is saved before the timestamp that marks it fresh.
					App.Database.UpdateStoresForSearchAndroid(listStore);
					App.Database.SaveJalteNorMetaData(mdata);
					StoreListOperation(listStore);
				}
			}
			catch (TimeoutException ex)
			{
				if (IsAdded)
				{
					Common.TrackError(ex);
					errorMessage = Common.GetStringResource(Activity, Resource.String.TimeOutError);
					Activity.RunOnUiThread(() => Snackbar.Make(availableStoresListView, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(Activity, Resource.String.Retry), v => RetrySearch()).Show());
				}
			}
			catch (WebException ex)
			{
				if (IsAdded)
				{
					Common.TrackError(ex);
					if (await CheckNetworkConnection())
					{
						errorMessage = Common.GetStringResource(Activity, Resource.String.WebServiceNotFoundError);
						Activity.RunOnUiThread(() => Snackbar.Make(availableStoresListView, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(Activity, Resource.String.Retry), v => RetrySearch()).Show());
					}
				}
			}
			catch (ApplicationException ex)
			{
				if (IsAdded)
				{
					Common.TrackError(ex);
					errorMessage = ex.Message;
					Activity.RunOnUiThread(() => Snackbar.Make(availableStoresListView, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(Activity, Resource.String.Retry), v => RetrySearch()).Show());
				}
			}
			catch (Exception ex)
			{
				if (IsAdded)
				{
					Common.TrackError(ex);
					errorMessage = Common.GetStringResource(Activity, Resource.String.CollectStoreListApplicationExceptionError);
					Activity.RunOnUiThread(() => Snackbar.Make(availableStoresListView, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(Activity, Resource.String.Retry), v => RetrySearch()).Show());
				}
			}

			// Closes the dialog whether the fetch succeeded or ended in a handled failure.
			Activity.RunOnUiThread(() =>
			{
				if (progressDialog != null)
				{
					if (progressDialog.IsShowing)
					{
						progressDialog.Dismiss();
					}
				}
			});
		}

		/// <summary>
		/// async void because it is the target of the Snackbar action; it reruns the load straight
		/// from the click on the UI thread instead of through the worker.
		/// </summary>
		async void RetrySearch()
		{
			await GetAndDisplayAllStores();
		}

		/// <summary>
		/// Returns true when online; when offline it shows the internet-error Snackbar with Retry
		/// itself and returns false.
		/// </summary>
		async Task<bool> CheckNetworkConnection()
		{
			bool isSuccess = false;
			isSuccess = await Common.IsConnectedToInternet();
			if (isSuccess == false)
			{
				Activity.RunOnUiThread(() => Snackbar.Make(availableStoresListView, Common.GetStringResource(Activity, Resource.String.InternetConnectionError), Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(Activity, Resource.String.Retry), action => RetrySearch()).Show());
				return false;
			}
			return true;
		}

		protected void OnStoreListItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			// e.Position indexes availableStoresResult because that list is filled in step with
			// the adapter; header rows hold the placeholder, and only a row whose StoreId is
			// positive opens the details screen.
			Store clickedStore = availableStoresResult[e.Position];
			if (clickedStore.StoreId > 0)
			{
				Intent intent = new Intent(Activity, typeof(StoreDetailsActivity));
				// The store travels to StoreDetailsActivity as JSON under the StoreData extra.
				string tempStoreDetail = JsonConvert.SerializeObject(clickedStore);
				intent.PutExtra("StoreData", tempStoreDetail);
				StartActivity(intent);
			}
		}

		public void OnMapReady(GoogleMap googleMap)
		{
			// The load may already have finished when the map becomes ready, so markers are
			// plotted here whenever rows exist.
			this.googleMap = googleMap;
			this.googleMap.UiSettings.CompassEnabled = false;
			this.googleMap.UiSettings.MyLocationButtonEnabled = false;
			this.googleMap.UiSettings.MapToolbarEnabled = true;
			this.googleMap.UiSettings.ZoomGesturesEnabled = true;
			if (availableStoresResult.Count > 0)
			{
				plotMarkerOnMap();
			}
			this.googleMap.SetOnInfoWindowClickListener(this);
		}

		void plotMarkerOnMap()
		{
			// Walks every row, header placeholders included.
			for (int i = 0; i < availableStoresResult.Count; i++)
			{
				StoreDetailsData tempStorePlotter = new StoreDetailsData();
				StoreDetail tempStore = new StoreDetail();
				tempStore.Latitude = availableStoresResult[i].Latitude;
				tempStore.Longitude = availableStoresResult[i].Longitude;
				tempStore.StoreName = availableStoresResult[i].StoreName;
				tempStorePlotter.Store = tempStore;

				// Coordinates that are "0" are treated as missing, and no marker is added for
				// them (nor for a header row's placeholder, which has none: AddMarker skips it).
				if (tempStorePlotter.Store.Latitude != "0" && tempStorePlotter.Store.Longitude != "0")
				{
					this.AddMarker(tempStorePlotter);
				}
			}
			// Fits the camera to the points gathered in builderMap.
			DisplayStoreBounds();
		}

		public void HideKeyboard(View pView)
		{
			var imm = Activity.GetSystemService(Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager;
			imm.HideSoftInputFromWindow(pView.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
		}

		void AddMarker(StoreDetailsData storeDetails)
		{
			try
			{
				// Skipped while the map isn't ready or a coordinate is null or empty.
				if (googleMap != null && !string.IsNullOrEmpty(storeDetails.Store.Latitude) && !string.IsNullOrEmpty(storeDetails.Store.Longitude))
				{
					// For example, "52.5" parses to 52.5 under en-GB; a value that fails to parse
					// throws, adds no marker, and is reported by the catch below with the raw
					// coordinates.
					var latLng = new LatLng(double.Parse(storeDetails.Store.Latitude, ukCulture.NumberFormat), double.Parse(storeDetails.Store.Longitude, ukCulture.NumberFormat));
					// The title is the store label, a colon and the HTML-decoded store name;
					// OnInfoWindowClick rebuilds the same text to find the store, so both must
					// change together.
					googleMap.AddMarker(new MarkerOptions()
						.SetPosition(latLng)
						.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.marker_new))
						.SetTitle(string.Format(Common.GetStringResource(Activity, Resource.String.txtJalteNorStore) + ": " + Android.Text.Html.FromHtml(storeDetails.Store.StoreName), "")));
					if (storeDetails.Store.Latitude != "0" && storeDetails.Store.Longitude != "0")
					{
						builderMap.Include(latLng);
					}
				}
			}
			catch (Exception ex)
			{
				Dictionary<string, string> meta = new Dictionary<string, string>
				{
					{"Latitude", storeDetails.Store.Latitude},
					{"Longitude", storeDetails.Store.Longitude}
				};
				Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, meta);
			}
		}

		void DisplayStoreBounds()
		{
			if (IsAdded)
			{
				if (googleMap == null)
				{
					return;
				}
				// Bounds are fitted to the full display size rather than to the map view's size.
				DisplayMetrics displayMetrics = Resources.DisplayMetrics;
				int width = displayMetrics.WidthPixels;
				int height = displayMetrics.HeightPixels;
				int padding;
				// For example, a 1080-pixel-wide screen gives a padding of 162 pixels for UK and
				// 324 pixels otherwise.
				if (IxtaLialication.Current.CountryCode == "UK")
				{
					padding = (int)((width) * 0.15);
				}
				else
				{
					padding = (int)((width) * 0.30);
				}
				var cu = CameraUpdateFactory.NewLatLngBounds(builderMap.Build(), width, height, padding);
				// Moves the camera at once, then runs the same update animated.
				googleMap.MoveCamera(cu);
				googleMap.AnimateCamera(cu);
			}
		}

		/// <summary>
		/// Centres the map on one coordinate pair at zoom level 4 without animation, parsing the
		/// strings with the same en-GB format as the markers.
		/// </summary>
		void DisplayStoreOnMapNew(String mapLat, String mapLong)
		{
			if (googleMap == null)
			{
				return;
			}
			var latLng = new LatLng(double.Parse(mapLat, ukCulture.NumberFormat), double.Parse(mapLong, ukCulture.NumberFormat));
			var cameraPosition = new CameraPosition.Builder().Target(latLng).Zoom(4).Build();

			googleMap.MoveCamera(CameraUpdateFactory.NewCameraPosition(cameraPosition));
		}

		public void OnCameraChange(CameraPosition position)
		{
		}

		public void OnInfoWindowClick(Marker marker)
		{
			// Matches the marker back to a store by rebuilding AddMarker's title for each row, and
			// stores that share a name resolve to the first one in list order. A null StoreName is
			// concatenated as it is, without HTML decoding.
			Store storeDetails = availableStoresResult.FirstOrDefault(i => (i.StoreName != null) ? (Common.GetStringResource(Activity, Resource.String.txtJalteNorStore) + ": " + Android.Text.Html.FromHtml(i.StoreName)).Equals(marker.Title) : (Common.GetStringResource(Activity, Resource.String.txtJalteNorStore) + ": " + i.StoreName).Equals(marker.Title));
			
			// Placeholders and stores without a positive StoreId don't open details.
			if (storeDetails.StoreId > 0)
			{
				storeDetails.StoreName = storeDetails.StoreName;				
				Intent intent = new Intent(Activity, typeof(StoreDetailsActivity));
				string tempStoreDetail = JsonConvert.SerializeObject(storeDetails);
				intent.PutExtra("StoreData", tempStoreDetail);
				StartActivity(intent);
			}
		}
	}
}
