/*
 * Runs the product-list filter screen. It copies the list screen's current filter into the static
 * intermediateFilterData and lets the user edit price, stock, online buying, stores, nearby
 * stores, categories and attributes. On Apply or Clear it hands the edited copy back as JSON to
 * ProductListActivity. Tile handlers flip flags on that shared copy, then the
 * Update...TileBackground methods redraw the tiles and keep online buying and store selection
 * mutually exclusive, while ToogleButtonState enables Clear by comparing the copy with the
 * original. Nearby stores come from a location chain (settings check, permission, fused updates,
 * nearest-store lookup) guarded by identifyLocationCalled and a 25-second timeout timer.
 */
using Android.App;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;
using IxtaLia.Adapters.ProductListing;
using IxtaLia.Helpers;
using IxtaLia.Models;
using RalriLin.Entities;
using RalriLin.EntitiesV1.Stores;
using GarvaNo.Entities;
using Google.Android.Material.Snackbar;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Timers;
using NearestStore = IxtaLia.Models.NearestStore;
using Store = RalriLin.EntitiesV1.Store;

namespace IxtaLia.Activities.ProductListing
{
    /// <summary>
    /// SingleTop means a new start while this screen is already on top reuses the existing instance
    /// instead of stacking another one. Orientation is locked to portrait.
    /// </summary>
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Label = "", LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class ProductListFilterActivity : BaseActivity, Android.Views.View.IOnTouchListener
	{
        private ProgressBar progressBar;

        private LinearLayout inStockOnlineLinearLayout;
        private LinearLayout availableToBuyOnlineLinearLayout;
        private LinearLayout nearbyStoresLinearLayout;
        private LinearLayout selectStoresLinearLayout;
        private LinearLayout selectCategoriesLinearLayout;
        /// <summary>
        /// Overlay drawn over both store tiles. It is visible while online buying is chosen or a
        /// location lookup is running, and its click explains the block.
        /// </summary>
        private LinearLayout storesTileOverLayLayout;
        private LinearLayout mainLinearLayout;
        private LinearLayout attributesMainLinearLayout;

        private RelativeLayout mainRelativeLayout;
        private TextView mainToolbarTitleTextView;
        private TextView priceRangeClearTextView;
        private TextView priceRangeMinTextView;
        private TextView priceRangeMaxTextView;
        private TextView inStockOnlineTextView;
        private TextView availableToBuyOnlineTextView;
        private TextView selectStoresTextView;
        private TextView selectedCategoriesTitleTextView;
        private TextView selectedCategoriesTextView;
        private TextView storeTilesTextView;
        private TextView selectedStoresTextView;
        private TextView nearestStoresInfoTextView;

        private ImageView inStockOnlineIcon;
        private ImageView availableToBuyOnlineIcon;
        private ImageView nearbyStoresIcon;
        private ImageView selectStoresIcon;
        private ImageView selectedCategoriesRightArrowImageView;

        private CheckBox inStockOnlineLinearLayoutTick;
        private CheckBox availableToBuyOnlineLinearLayoutTick;

        /// <summary>
        /// Overlay over the online-buying tile. It is visible while that option is blocked or a
        /// lookup is running, and its click shows a toast with the reason.
        /// </summary>
        private View availableToBuyOnlineOverLayLayout;
        /// <summary>
        /// Shown over Apply or Clear while that button is disabled. Clear's overlay is always set
        /// from btnClear.Enabled right after that flag changes.
        /// </summary>
        private View applyBtnOverLayLayout;
        private View clearBtnOverLayLayout;

        private Button btnApply;
        private Button btnClear;

        private RangeSlider.RangeSliderView priceRangeSlider;

        /// <summary>
        /// Working copy of the filter that every handler edits. It is static and public, so it
        /// outlives this instance and can be replaced from outside; UpdateFilterData swaps it
        /// wholesale for deserialized data. It must not share objects with
        /// ProductListActivity.intentFilterData, which is why GetIntentData builds it through a
        /// JSON round trip.
        /// </summary>
        public static FilterData intermediateFilterData;

        /// <summary>
        /// Explicitly chosen stores only. RefreshSelectedStoreList fills it with the selected
        /// entries of FilterStoreList minus the -1 "all stores" entry, so an empty list means no
        /// store restriction.
        /// </summary>
        private List<FilterStoreData> selectedStoreList;

        private ExpandableHeightGridView selectedNearbyStoresGridView;
        private ProductListNearbyStoresAdapter productListNearbyStoresAdapter;
        /// <summary>
        /// Stores shown in the nearby grid. It is filled either from the location lookup or from
        /// FilterStoreList entries marked IsNearbyStore, and UpdateSelectedStoresData re-feeds it
        /// to the adapter.
        /// </summary>
        private List<NearestStore> nearestStoreList;

        /// <summary>
        /// JSON snapshot of ProductListActivity.intentFilterData, taken when the screen opens.
        /// </summary>
        private string intentFilterDataSerialized;

        /// <summary>
        /// Location timeout. InitVariables sets its Interval to intervalTime, 25,000 ms or 25
        /// seconds. If it elapses before a usable fix, OnTimedEvent shows the retry snackbar.
        /// GetLocation and IdentifyLocation start it, and it is stopped once a fix arrives or the
        /// lookup is abandoned.
        /// </summary>
        private Timer timer;
        private int intervalTime = 25000;
		  /// <summary>
		  /// Request code for the location-settings resolution dialog; OnActivityResult matches on
		  /// it.
		  /// </summary>
		  public int REQUEST_CHECK_SETTINGS = 1;

		  private LocationRequest locRequest;
		  private LocationSettingsRequest mLocationSettingsRequest;
		  private Android.Gms.Common.Apis.GoogleApiClient apiClient;
		  /// <summary>
		  /// Fused location cadence applied in CreateLocationRequest: an update every 10 s, never
		  /// faster than one every 5 s.
		  /// </summary>
		  private const long UPDATE_INTERVAL_IN_MILLISECONDS = 10000;
		  private const long FASTEST_UPDATE_INTERVAL_IN_MILLISECONDS = 5000;
		  /// <summary>
		  /// Guard against starting a second location lookup while one runs. GetLocation sets it
		  /// and does nothing when it is already true. The failure paths, the StopLocationUpdates
		  /// completion listener and OnPause reset it to false.
		  /// </summary>
		  private bool identifyLocationCalled = false;
		  /// <summary>
		  /// Set in SetupActivity. When it is false, IdentifyLocation goes straight to the error
		  /// snackbar instead of requesting fused updates.
		  /// </summary>
		  private bool isGooglePlayServicesInstalled = false;

		  /// <summary>
		  /// Last usable fix as "lat,long". It is kept so RetrySearch can repeat the store lookup
		  /// without waiting for a new fix.
		  /// </summary>
		  private string currentLatLong = "";

		  /// <summary>
		  /// Non-cancelable spinner for the location lookup, so the user cannot dismiss it. The
		  /// lookup's end and failure paths dismiss it explicitly.
		  /// </summary>
		  private ProgressDialog progressDialog;

		  /// <summary>
		  /// Static handle to the live instance, assigned in InitVariables.
		  /// </summary>
		  public static ProductListFilterActivity productListFilterActivity;

        
        // Variables for nearby stores GPS
        public Android.Gms.Location.FusedLocationProviderClient mFusedLocationClient;
        public Android.Gms.Location.SettingsClient mSettingsClient;
        public Android.Gms.Location.LocationCallback mLocationCallback;
        private Android.Locations.Location mCurrentLocation;
        /// <summary>
        /// Permission request code. OnRequestPermissionsResult compares against the literal 0,
        /// which equals this value.
        /// </summary>
        public readonly int RequestLocationId = 0;
		  protected override int layoutResource
		  {
			  get { return Resource.Layout.activity_product_list_filter; }
		  }

		  protected override string screenName
		  {
			  get { return "Product List Filter Screen"; }
		  }
		  /// <summary>
		  /// The order matters. FindControls must come first because every later step touches
		  /// views, and SetupActivity needs the copy made by GetIntentData. If GetIntentData
		  /// requests Finish, the remaining calls still run in this pass, and SetupActivity's catch
		  /// turns a failure there into the error snackbar.
		  /// </summary>
		  protected override void OnCreate(Bundle savedInstanceState)
        {
			  base.OnCreate(savedInstanceState);

			  FindControls();
			  GetIntentData();
			  InitVariables();
			  SetupActivity();
		  }

        /// <summary>
        /// Handlers are attached here and removed in OnPause. Each resume therefore adds exactly
        /// one subscription per event, and a paused screen gets no clicks or timer ticks.
        /// RefreshSelectedStoreList re-reads the selections, since intermediateFilterData may have
        /// been replaced while this screen was in the background.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

			  if (timer != null)
			  {
				  timer.Elapsed += OnTimedEvent;
			  }

        if (priceRangeClearTextView != null) 
          priceRangeClearTextView.Click += OnPriceRangeClearClicked;
        
        if (priceRangeSlider != null) 
        {
          priceRangeSlider.LeftValueChanged += OnPriceRangeSliderLeftValueChange;
          priceRangeSlider.RightValueChanged += OnPriceRangeSliderRightValueChange;
        }
        
        if (inStockOnlineLinearLayout != null) 
          inStockOnlineLinearLayout.Click += OnInStockOnlineClicked;

        if (inStockOnlineLinearLayoutTick != null) 
          inStockOnlineLinearLayoutTick.Click += OnInStockOnlineClicked;
        
        if (availableToBuyOnlineLinearLayout != null) 
          availableToBuyOnlineLinearLayout.Click += OnAvailableToBuyOnlineClicked;
        
        if (availableToBuyOnlineLinearLayoutTick != null) 
          availableToBuyOnlineLinearLayoutTick.Click += OnAvailableToBuyOnlineClicked;

        if (availableToBuyOnlineOverLayLayout != null)
          availableToBuyOnlineOverLayLayout.Click += OnAvailableToBuyOnlineOverLayLayoutClicked;

        if (nearbyStoresLinearLayout != null) 
          nearbyStoresLinearLayout.Click += OnNearbyStoresClicked;

        if (selectStoresLinearLayout != null) 
          selectStoresLinearLayout.Click += OnSelectStoresClicked;

        if (storesTileOverLayLayout != null) 
          storesTileOverLayLayout.Click += OnStoresTileOverLayLayoutClick;

        if (selectCategoriesLinearLayout != null) 
          selectCategoriesLinearLayout.Click += OnSelectCategoriesClicked;
                
        if (btnApply != null) 
          btnApply.Click += OnApplyFilterClicked;
        
        if (btnClear != null) 
          btnClear.Click += OnClearFilterClicked;
				  
			  RefreshSelectedStoreList();
        }
        
        protected override void OnRestart()
        {
			  base.OnRestart();
        }

        protected override void OnStop()
        {
			  base.OnStop();
        }

        /// <summary>
        /// Mirror of OnResume. It detaches the same handlers, stops the timeout timer and location
        /// updates, and clears identifyLocationCalled so a later tap can start a fresh lookup.
        /// </summary>
        protected override async void OnPause()
        {
            base.OnPause();

			  if (timer != null)
			  {
				  timer.Elapsed -= OnTimedEvent;
			  }

            if (priceRangeClearTextView != null) 
              priceRangeClearTextView.Click -= OnPriceRangeClearClicked;

            if (priceRangeSlider != null) 
            {
                priceRangeSlider.LeftValueChanged -= OnPriceRangeSliderLeftValueChange;
                priceRangeSlider.RightValueChanged -= OnPriceRangeSliderRightValueChange;
            }

            if (inStockOnlineLinearLayout != null) 
              inStockOnlineLinearLayout.Click -= OnInStockOnlineClicked;

            if (inStockOnlineLinearLayoutTick != null) 
              inStockOnlineLinearLayoutTick.Click -= OnInStockOnlineClicked;

            if (availableToBuyOnlineLinearLayout != null) 
              availableToBuyOnlineLinearLayout.Click -= OnAvailableToBuyOnlineClicked;

            if (availableToBuyOnlineLinearLayoutTick != null) 
              availableToBuyOnlineLinearLayoutTick.Click -= OnAvailableToBuyOnlineClicked;

            if (availableToBuyOnlineOverLayLayout != null)
                availableToBuyOnlineOverLayLayout.Click -= OnAvailableToBuyOnlineOverLayLayoutClicked;

            if (nearbyStoresLinearLayout != null) 
              nearbyStoresLinearLayout.Click -= OnNearbyStoresClicked;

            if (selectStoresLinearLayout != null) 
              selectStoresLinearLayout.Click -= OnSelectStoresClicked;

            if (storesTileOverLayLayout != null) 
              storesTileOverLayLayout.Click -= OnStoresTileOverLayLayoutClick;

            if (selectCategoriesLinearLayout != null) 
              selectCategoriesLinearLayout.Click -= OnSelectCategoriesClicked;
          
            if (btnApply != null) 
              btnApply.Click -= OnApplyFilterClicked;
          
            if (btnClear != null) 
              btnClear.Click -= OnClearFilterClicked;


			  timer.Stop();
			  identifyLocationCalled = false;
			  StopLocationUpdates();

			  // A showing spinner means the pause cut a lookup short. The lookup's visible state
			  // is undone by dismissing the spinner, removing the stores overlay and re-enabling
			  // both store tiles. The online overlay is hidden only when no explicit store is
			  // chosen, because chosen stores keep online buying blocked.
			  if (progressDialog != null && progressDialog.IsShowing)
			  {
				  RunOnUiThread(() =>
				  {
					  progressDialog.Dismiss();
				  });
				  
				  storesTileOverLayLayout.Visibility = ViewStates.Gone;
				  selectStoresLinearLayout.Enabled = true;
				  nearbyStoresLinearLayout.Enabled = true;

				  if (selectedStoreList == null || selectedStoreList.Count == 0)
                  {
                        availableToBuyOnlineOverLayLayout.Visibility = ViewStates.Gone;
				  }
			  }
		  }

		  /// <summary>
		  /// Caches every view once. A few handlers null-check these fields, but most methods
		  /// assume the lookups succeeded against the layout named by layoutResource.
		  /// </summary>
		  private void FindControls()
		  {
			  progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);

			  priceRangeSlider = FindViewById<RangeSlider.RangeSliderView>(Resource.Id.priceRangeSlider);
			  priceRangeClearTextView = FindViewById<TextView>(Resource.Id.priceRangeClearTextView);
			  priceRangeMinTextView = FindViewById<TextView>(Resource.Id.priceRangeMinTextView);
			  priceRangeMaxTextView = FindViewById<TextView>(Resource.Id.priceRangeMaxTextView);

			  inStockOnlineLinearLayout = FindViewById<LinearLayout>(Resource.Id.inStockOnlineLinearLayout);
			  availableToBuyOnlineLinearLayout = FindViewById<LinearLayout>(Resource.Id.availableToBuyOnlineLinearLayout);
			  nearbyStoresLinearLayout = FindViewById<LinearLayout>(Resource.Id.nearbyStoresLinearLayout);
			  selectStoresLinearLayout = FindViewById<LinearLayout>(Resource.Id.selectStoresLinearLayout);
			  selectCategoriesLinearLayout = FindViewById<LinearLayout>(Resource.Id.selectCategoriesLinearLayout);
			  storesTileOverLayLayout = FindViewById<LinearLayout>(Resource.Id.storesTileOverLayLayout);
			  mainLinearLayout = FindViewById<LinearLayout>(Resource.Id.mainLinearLayout);
			  attributesMainLinearLayout = FindViewById<LinearLayout>(Resource.Id.attributesMainLinearLayout);

			  mainToolbarTitleTextView = FindViewById<TextView>(Resource.Id.mainToolbarTitleTextView);
			  nearestStoresInfoTextView = FindViewById<TextView>(Resource.Id.nearestStoresInfoTextView);

			  mainRelativeLayout = FindViewById<RelativeLayout>(Resource.Id.mainRelativeLayout);

			  selectedNearbyStoresGridView = FindViewById<ExpandableHeightGridView>(Resource.Id.selectedNearbyStoresGridView);

			  inStockOnlineTextView = FindViewById<TextView>(Resource.Id.inStockOnlineTextView);
			  availableToBuyOnlineTextView = FindViewById<TextView>(Resource.Id.availableToBuyOnlineTextView);
			  selectStoresTextView = FindViewById<TextView>(Resource.Id.selectStoresTextView);
			  selectedCategoriesTitleTextView = FindViewById<TextView>(Resource.Id.selectedCategoriesTitleTextView);
			  selectedStoresTextView = FindViewById<TextView>(Resource.Id.selectedStoresTextView);
			  selectedCategoriesTextView = FindViewById<TextView>(Resource.Id.selectedCategoriesTextView);
			  storeTilesTextView = FindViewById<TextView>(Resource.Id.storeTilesTextView);

			  inStockOnlineIcon = FindViewById<ImageView>(Resource.Id.inStockOnlineIcon);
			  inStockOnlineLinearLayoutTick = FindViewById<CheckBox>(Resource.Id.inStockOnlineLinearLayoutTick);
			  availableToBuyOnlineIcon = FindViewById<ImageView>(Resource.Id.availableToBuyOnlineIcon);
			  availableToBuyOnlineLinearLayoutTick = FindViewById<CheckBox>(Resource.Id.availableToBuyOnlineLinearLayoutTick);
			  nearbyStoresIcon = FindViewById<ImageView>(Resource.Id.nearbyStoresIcon);
			  selectStoresIcon = FindViewById<ImageView>(Resource.Id.selectStoresIcon);
			  selectedCategoriesRightArrowImageView = FindViewById<ImageView>(Resource.Id.selectedCategoriesRightArrowImageView);

            availableToBuyOnlineOverLayLayout = FindViewById<View>(Resource.Id.availableToBuyOnlineOverLayLayout);

			  btnApply = FindViewById<Button>(Resource.Id.btnApply);
			  btnClear = FindViewById<Button>(Resource.Id.btnClear);
              
			  applyBtnOverLayLayout = FindViewById<View>(Resource.Id.applyBtnOverLayLayout);
			  clearBtnOverLayLayout = FindViewById<View>(Resource.Id.clearBtnOverLayLayout);
		  }

		  /// <summary>
		  /// Builds intermediateFilterData as a deep copy of ProductListActivity.intentFilterData
		  /// by serializing and then deserializing it. Edits made here therefore never touch the
		  /// original, which ToogleButtonState and OnApplyFilterClicked compare against. A missing
		  /// source or empty JSON shows a toast and requests Finish.
		  /// </summary>
		  private void GetIntentData()
		  {
			  bool hasAnyError = false;

			  if (ProductListActivity.intentFilterData != null)
			  {
				  intentFilterDataSerialized = JsonConvert.SerializeObject(ProductListActivity.intentFilterData);

				  if (!string.IsNullOrEmpty(intentFilterDataSerialized))
				  {
					  intermediateFilterData = JsonConvert.DeserializeObject<FilterData>(intentFilterDataSerialized);
				  }
				  else
				  {
					  hasAnyError = true;
				  }
			  }
			  else
			  {
				  hasAnyError = true;
			  }

			  if (hasAnyError)
			  {
				  Common.ShowToast(this, Common.GetStringResource(this, Resource.String.prom_error_load_data_msg), ToastLength.Long);
				  Finish();
			  }
		  }

		  private void InitVariables()
        {
			  productListFilterActivity = this;
			  
			  progressDialog = new ProgressDialog(this);
			  progressDialog.Indeterminate = false;
			  progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
			  progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.progress_bar_detecting_location_msg));
			  progressDialog.SetCancelable(false);

			  // Elapsed is attached in OnResume, which runs after OnCreate, so the timer exists
			  // before anything subscribes to it.
			  timer = new Timer();
			  timer.Interval = intervalTime;

			  selectedStoreList = new List<FilterStoreData>();
			  nearestStoreList = new List<NearestStore>();

			  productListNearbyStoresAdapter = new ProductListNearbyStoresAdapter(this);
			  selectedNearbyStoresGridView.Adapter = productListNearbyStoresAdapter;
			  selectedNearbyStoresGridView.SetExpanded(true);

                // For nearby store GPS
                mFusedLocationClient = Android.Gms.Location.LocationServices.GetFusedLocationProviderClient(this);
                mSettingsClient = Android.Gms.Location.LocationServices.GetSettingsClient(this);
                // CreateLocationRequest must come before BuildLocationSettingsRequest, which wraps
                // the current locRequest into mLocationSettingsRequest. GetLocation treats a null
                // settings request as a failure.
                CreateLocationCallback();
                CreateLocationRequest();
                BuildLocationSettingsRequest();
        }

        /// <summary>
        /// The callback holds a back-reference to this activity, so OnLocationResult can store the
        /// fix on it and call UpdateLocationUi.
        /// </summary>
        public void CreateLocationCallback()
        {
            mLocationCallback = new LocationCallbackClass()
            {
                Activity = this
            };
        }

        /// <summary>
        /// Runs for each fused location result, and dismisses the spinner on every one. Only a fix
        /// whose latitude and longitude are both non-zero ends the lookup: the timer and updates
        /// stop and the coordinates go to GetNearbyStoresAndUpdateTile. A fix with either
        /// coordinate exactly 0 is ignored, and updates keep coming until a usable one arrives or
        /// the 25 s timeout fires.
        /// </summary>
        private void UpdateLocationUi()
        {
            if (progressDialog != null && progressDialog.IsShowing)
            {
                progressDialog.Dismiss();
            }

            if (mCurrentLocation.Latitude != 0d && mCurrentLocation.Longitude != 0d)
            {
                timer.Stop();

                StopLocationUpdates();

                // en-US formatting gives a dot as decimal separator, so the comma joining the two
                // values is the only comma. For example, 51.5 and -0.12 give "51.5,-0.12", which
                // GetNearbyStoresAndUpdateTile splits back into two parts. A comma-decimal culture
                // would add extra commas.
                var ci = new CultureInfo("en-US");
                currentLatLong = mCurrentLocation.Latitude.ToString(ci) + "," + mCurrentLocation.Longitude.ToString(ci);

                GetNearbyStoresAndUpdateTile(currentLatLong);
            }
        }

        /// <summary>
        /// Fills the screen from intermediateFilterData. Clear starts enabled only for a filter
        /// that was already applied, while Apply is always enabled, and each button's overlay is
        /// shown exactly when the button is disabled. Any exception replaces the screen with an
        /// indefinite snackbar whose OK closes the activity.
        /// </summary>
        private void SetupActivity()
        {
			  try
			  {
				  // Header
				  mainToolbarTitleTextView.SetText(Common.GetStringResource(this, Resource.String.title_filters), TextView.BufferType.Normal);

					  btnClear.Enabled = intermediateFilterData.IsFilterApplied == true;
					  clearBtnOverLayLayout.Visibility = btnClear.Enabled == true ? ViewStates.Gone : ViewStates.Visible;

					  btnApply.Enabled = true;
					  applyBtnOverLayLayout.Visibility = ViewStates.Gone;

				  // Prices are truncated to int for the slider. For example, an original range of
				  // 4.99 to 120.50 becomes 4 to 120.
				  priceRangeSlider.MinValue = (int)intermediateFilterData.OriginalMinPrice;
				  priceRangeSlider.MaxValue = (int)intermediateFilterData.OriginalMaxPrice;

				  // Shows the full range unless an applied filter stored a range. Both filtered
				  // prices being 0 counts as no stored range, so IsFilterApplied true with
				  // filtered 0 and 0 still shows the original bounds.
				  if (intermediateFilterData.IsFilterApplied != true || ((int)intermediateFilterData.FilteredMinPrice == 0 && (int)intermediateFilterData.FilteredMaxPrice == 0))
				  {
					  priceRangeSlider.LeftValue = (int)intermediateFilterData.OriginalMinPrice;
					  priceRangeSlider.RightValue = (int)intermediateFilterData.OriginalMaxPrice;
				  }
				  else
				  {
					  priceRangeSlider.LeftValue = (int)intermediateFilterData.FilteredMinPrice;
					  priceRangeSlider.RightValue = (int)intermediateFilterData.FilteredMaxPrice;
				  }

				  // Price labels depend on the country. ES and IC put the symbol right after the
				  // number, PL puts a space between number and symbol, and other countries put the
				  // symbol before the number. A left value of 10 gives label + " 10" + symbol,
				  // label + " 10 " + symbol, or label + " " + symbol + "10". The slider handlers
				  // and OnPriceRangeClearClicked repeat the same three formats.
				  if (IxtaLialication.Current.CountryCode == "ES" || IxtaLialication.Current.CountryCode == "IC")
				  {
					  priceRangeMinTextView.SetText(Common.GetStringResource(this, Resource.String.label_min_price) + " " + ((int)priceRangeSlider.LeftValue).ToString() + IxtaLialication.Current.CurrencySymbol, TextView.BufferType.Normal);
					  priceRangeMaxTextView.SetText(Common.GetStringResource(this, Resource.String.label_max_price) + " " + ((int)priceRangeSlider.RightValue).ToString() + IxtaLialication.Current.CurrencySymbol, TextView.BufferType.Normal);
				  }
				  else if (IxtaLialication.Current.CountryCode == "PL")
				  {
					  priceRangeMinTextView.SetText(Common.GetStringResource(this, Resource.String.label_min_price) + " " + ((int)priceRangeSlider.LeftValue).ToString() + " " + IxtaLialication.Current.CurrencySymbol, TextView.BufferType.Normal);
					  priceRangeMaxTextView.SetText(Common.GetStringResource(this, Resource.String.label_max_price) + " " + ((int)priceRangeSlider.RightValue).ToString() + " " + IxtaLialication.Current.CurrencySymbol, TextView.BufferType.Normal);
				  }
				  else
				  {
					  priceRangeMinTextView.SetText(Common.GetStringResource(this, Resource.String.label_min_price) + " " + IxtaLialication.Current.CurrencySymbol + ((int)priceRangeSlider.LeftValue).ToString(), TextView.BufferType.Normal);
					  priceRangeMaxTextView.SetText(Common.GetStringResource(this, Resource.String.label_max_price) + " " + IxtaLialication.Current.CurrencySymbol + ((int)priceRangeSlider.RightValue).ToString(), TextView.BufferType.Normal);
				  }

				  // The price clear link appears only when either thumb differs from the truncated
				  // original bounds.
				  if ((int)priceRangeSlider.LeftValue != (int)intermediateFilterData.OriginalMinPrice || (int)priceRangeSlider.RightValue != (int)intermediateFilterData.OriginalMaxPrice)
				  {
					  priceRangeClearTextView.Visibility = ViewStates.Visible;
				  }
				  else
				  {
					  priceRangeClearTextView.Visibility = ViewStates.Gone;
				  }

				  // Selected stores must be refreshed before the tile updates, because the online
				  // and stores tiles read selectedStoreList.
				  RefreshSelectedStoreList();

				  UpdateInStockOnlyTileBackground();
				  UpdateAvailableToBuyOnlineTileBackground();
				  UpdateSelectedStoresTileBackground();
				  // Passing false means that on setup, a nearby flag without matching nearby
				  // stores is switched off instead of starting a location lookup.
				  UpdateNearByStoresTileBackground(false);
				  UpdateSelectedCategoriesTileBackground();
				  AddAndUpdateSelectedAttributesTileBackground();

              priceRangeSlider.SetOnTouchListener(new RangeSliderOnTouchListener());

              mainRelativeLayout.Visibility = ViewStates.Visible;
              progressBar.Visibility = ViewStates.Gone;

				  // Play Services availability decides whether IdentifyLocation can request fused
				  // updates later on.
				  isGooglePlayServicesInstalled = Common.IsPlayServicesAvailable(this);
				  if (isGooglePlayServicesInstalled)
				  {
					  CreateLocationRequest();
				  }
			  }
			  catch (Exception)
			  {
				  string message = Common.GetStringResource(this, Resource.String.prom_error_load_data_msg);
				  progressBar.Visibility = ViewStates.Gone;
				  Snackbar.Make(mainRelativeLayout, message, Snackbar.LengthIndefinite)
						  .SetAction(Common.GetStringResource(this, Resource.String.ok), (v) =>
						  {
							  OnSnackbarOkClick();
						  }).Show();
			  }
		  }
        
        // IOnTouchListener
        public bool OnTouch(View v, MotionEvent e)
        {
			  return false;
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the snackbar work is
        /// marshalled to the UI thread. Reaching this means no usable fix arrived within
        /// intervalTime.
        /// </summary>
        private void OnTimedEvent(Object sender, ElapsedEventArgs e)
        {
			  RunOnUiThread(() =>
			  {
                  DisplayLocationSnackbar();
			  });
        }

        private void OnPriceRangeValueClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Left thumb moved. IsPriceModified is set to true here and never back to false by the
        /// slider, so after the first change ToogleButtonState compares the filtered values. Both
        /// filtered bounds are rewritten from the thumbs on every change; left 20 with right 80
        /// stores 20 and 80.
        /// </summary>
        private void OnPriceRangeSliderLeftValueChange(float value)
        {
            if ((int)value != (int)intermediateFilterData.OriginalMinPrice || (int)priceRangeSlider.RightValue != (int)intermediateFilterData.OriginalMaxPrice)
            {
					  intermediateFilterData.IsPriceModified = true;
					  priceRangeClearTextView.Visibility = ViewStates.Visible;
            }
            else
            {
					  priceRangeClearTextView.Visibility = ViewStates.Gone;
				  }

            intermediateFilterData.FilteredMinPrice = (int)value;
            intermediateFilterData.FilteredMaxPrice = (int)priceRangeSlider.RightValue;

            if (IxtaLialication.Current.CountryCode == "ES" || IxtaLialication.Current.CountryCode == "IC")
            {
                priceRangeMinTextView.Text = Common.GetStringResource(this, Resource.String.label_min_price) + " " + ((int)value).ToString() + IxtaLialication.Current.CurrencySymbol;
                priceRangeMaxTextView.Text = Common.GetStringResource(this, Resource.String.label_max_price) + " " + ((int)priceRangeSlider.RightValue).ToString() + IxtaLialication.Current.CurrencySymbol;
            }
            else if (IxtaLialication.Current.CountryCode == "PL")
            {
                priceRangeMinTextView.Text = Common.GetStringResource(this, Resource.String.label_min_price) + " " + ((int)value).ToString() + " " + IxtaLialication.Current.CurrencySymbol;
                priceRangeMaxTextView.Text = Common.GetStringResource(this, Resource.String.label_max_price) + " " + ((int)priceRangeSlider.RightValue).ToString() + " " + IxtaLialication.Current.CurrencySymbol;
            }
            else
            {
                priceRangeMinTextView.Text = Common.GetStringResource(this, Resource.String.label_min_price) + " " + IxtaLialication.Current.CurrencySymbol + ((int)value).ToString();
                priceRangeMaxTextView.Text = Common.GetStringResource(this, Resource.String.label_max_price) + " " + IxtaLialication.Current.CurrencySymbol + ((int)priceRangeSlider.RightValue).ToString();
            }

            ToogleButtonState();
        }

        /// <summary>
        /// Same as the left-thumb handler, with the roles of the two thumbs swapped.
        /// </summary>
        private void OnPriceRangeSliderRightValueChange(float value)
        {
            if ((int)value != (int)intermediateFilterData.OriginalMaxPrice || (int)priceRangeSlider.LeftValue != (int)intermediateFilterData.OriginalMinPrice)
            {
					  intermediateFilterData.IsPriceModified = true;
					  priceRangeClearTextView.Visibility = ViewStates.Visible;
            }
            else
            {
					  priceRangeClearTextView.Visibility = ViewStates.Gone;
				  }

            intermediateFilterData.FilteredMinPrice = (int)priceRangeSlider.LeftValue;
            intermediateFilterData.FilteredMaxPrice = (int)value;

            if (IxtaLialication.Current.CountryCode == "ES" || IxtaLialication.Current.CountryCode == "IC")
            {
                priceRangeMinTextView.Text = Common.GetStringResource(this, Resource.String.label_min_price) + " " + ((int)priceRangeSlider.LeftValue).ToString() + IxtaLialication.Current.CurrencySymbol;
                priceRangeMaxTextView.Text = Common.GetStringResource(this, Resource.String.label_max_price) + " " + ((int)value).ToString() + IxtaLialication.Current.CurrencySymbol;
            }
            else if (IxtaLialication.Current.CountryCode == "PL")
            {
                priceRangeMinTextView.Text = Common.GetStringResource(this, Resource.String.label_min_price) + " " + ((int)priceRangeSlider.LeftValue).ToString() + " " + IxtaLialication.Current.CurrencySymbol;
                priceRangeMaxTextView.Text = Common.GetStringResource(this, Resource.String.label_max_price) + " " + ((int)value).ToString() + " " + IxtaLialication.Current.CurrencySymbol;
            }
            else
            {
                priceRangeMinTextView.Text = Common.GetStringResource(this, Resource.String.label_min_price) + " " + IxtaLialication.Current.CurrencySymbol + ((int)priceRangeSlider.LeftValue).ToString();
                priceRangeMaxTextView.Text = Common.GetStringResource(this, Resource.String.label_max_price) + " " + IxtaLialication.Current.CurrencySymbol + ((int)value).ToString();
            }

            ToogleButtonState();
        }
        
        /// <summary>
        /// Moves both thumbs back to the original bounds and rewrites the labels. IsPriceModified
        /// stays true, so from then on the button-state check uses FilteredMinPrice and
        /// FilteredMaxPrice.
        /// </summary>
        private void OnPriceRangeClearClicked(object sender, EventArgs e)
        {
            priceRangeSlider.LeftValue = (int)intermediateFilterData.OriginalMinPrice;
            priceRangeSlider.RightValue = (int)intermediateFilterData.OriginalMaxPrice;

				intermediateFilterData.IsPriceModified = true;

            if (IxtaLialication.Current.CountryCode == "ES" || IxtaLialication.Current.CountryCode == "IC")
            {
                priceRangeMinTextView.SetText(Common.GetStringResource(this, Resource.String.label_min_price) + " " + ((int)priceRangeSlider.LeftValue).ToString() + IxtaLialication.Current.CurrencySymbol, TextView.BufferType.Normal);
                priceRangeMaxTextView.SetText(Common.GetStringResource(this, Resource.String.label_max_price) + " " + ((int)priceRangeSlider.RightValue).ToString() + IxtaLialication.Current.CurrencySymbol, TextView.BufferType.Normal);
            }
            else if (IxtaLialication.Current.CountryCode == "PL")
            {
                priceRangeMinTextView.SetText(Common.GetStringResource(this, Resource.String.label_min_price) + " " + ((int)priceRangeSlider.LeftValue).ToString() + " " + IxtaLialication.Current.CurrencySymbol, TextView.BufferType.Normal);
                priceRangeMaxTextView.SetText(Common.GetStringResource(this, Resource.String.label_max_price) + " " + ((int)priceRangeSlider.RightValue).ToString() + " " + IxtaLialication.Current.CurrencySymbol, TextView.BufferType.Normal);
            }
            else
            {
                priceRangeMinTextView.SetText(Common.GetStringResource(this, Resource.String.label_min_price) + " " + IxtaLialication.Current.CurrencySymbol + ((int)priceRangeSlider.LeftValue).ToString(), TextView.BufferType.Normal);
                priceRangeMaxTextView.SetText(Common.GetStringResource(this, Resource.String.label_max_price) + " " + IxtaLialication.Current.CurrencySymbol + ((int)priceRangeSlider.RightValue).ToString(), TextView.BufferType.Normal);
            }

            ToogleButtonState();
        }
        
        /// <summary>
        /// Shared by the tile and its checkbox. A tap on either toggles the flag once, and both are
        /// redrawn from that flag.
        /// </summary>
        private void OnInStockOnlineClicked(object sender, EventArgs e)
        {
            intermediateFilterData.IsInStockSelected = !intermediateFilterData.IsInStockSelected;

            UpdateInStockOnlyTileBackground();
            ToogleButtonState();
        }

        /// <summary>
        /// Explains why the online tile is blocked, checked in order. E-commerce being off gives
        /// its own toast. Having no chosen stores shows the progress_bar_detecting_location_msg
        /// text also used by the lookup spinner. Otherwise chosen stores are the cause.
        /// </summary>
        private void OnAvailableToBuyOnlineOverLayLayoutClicked(object sender, EventArgs e)
        {
            if (!IxtaLialication.Current.AppSettings.IsEcomEnabled)
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.toast_fast_delivery_disabled_msg), ToastLength.Long);
            }
            else if (selectedStoreList == null || selectedStoreList.Count == 0)
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.progress_bar_detecting_location_msg), ToastLength.Long);
            }
			   else
				{
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.toast_available_to_buy_disabled_msg), ToastLength.Long);
            }
        }

        /// <summary>
        /// Toggling online buying also redraws the store and nearby tiles. Turning it on clears
        /// store and nearby selections in ToogleStoresTileState, and turning it off re-enables
        /// those tiles.
        /// </summary>
        private void OnAvailableToBuyOnlineClicked(object sender, EventArgs e)
        {
            intermediateFilterData.IsAvailableOnlineSelected = !intermediateFilterData.IsAvailableOnlineSelected;

            UpdateAvailableToBuyOnlineTileBackground();
            UpdateSelectedStoresTileBackground();
            UpdateNearByStoresTileBackground(false);
            ToogleButtonState();
        }
        
        /// <summary>
        /// The stores overlay is also up during a location lookup; in that case the click does
        /// nothing.
        /// </summary>
        private void OnStoresTileOverLayLayoutClick(object sender, EventArgs e)
        {
            if (intermediateFilterData.IsAvailableOnlineSelected)
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.toast_filter_store_disabled_click), ToastLength.Long);
            }
        }

        /// <summary>
        /// Passing true lets turning the flag on start a location lookup when no nearby stores are
        /// marked yet.
        /// </summary>
        private void OnNearbyStoresClicked(object sender, EventArgs e)
        {
            intermediateFilterData.IsNearByStoresSelected = !intermediateFilterData.IsNearByStoresSelected;

            UpdateNearByStoresTileBackground(true);
        }
        
        /// <summary>
        /// The values screen learns which list to show from the FILTER_VALUES_ACTIVITY_TYPE extra.
        /// UpdateFilterData later branches on the same type value.
        /// </summary>
        private void OnSelectStoresClicked(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(ProductListFilterValuesActivity));

            intent.PutExtra("FILTER_VALUES_ACTIVITY_TYPE", (int)FilterValuesActivityType.LOAD_COMING_FROM_STORES);

            StartActivity(intent);
        }

        private void OnSelectCategoriesClicked(object sender, EventArgs e)
        {
            // A SelectedCategoryID above 1 means the listing is already tied to one category; 1 is
            // the "all" entry built in ResetFilterData. Category choice is then locked, and
            // UpdateSelectedCategoriesTileBackground hides the arrow to match.
            if (intermediateFilterData.SelectedCategoryID > 1)
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.toast_filter_category_disabled_info), ToastLength.Long);
                return;
            }

            Intent intent = new Intent(this, typeof(ProductListFilterValuesActivity));

            intent.PutExtra("FILTER_VALUES_ACTIVITY_TYPE", (int)FilterValuesActivityType.LOAD_COMING_FROM_CATEGORIES);

            StartActivity(intent);
        }

        /// <summary>
        /// Each attribute row passes its own AttributeId, so the values screen opens that
        /// attribute's list.
        /// </summary>
        private void OnSelectAttributesClicked(object sender, EventArgs e, int attributeInfoID)
        {
            Intent intent = new Intent(this, typeof(ProductListFilterValuesActivity));

            intent.PutExtra("FILTER_VALUES_ACTIVITY_TYPE", (int)FilterValuesActivityType.LOAD_COMING_FROM_ATTRIBUTES);
            intent.PutExtra("SELECTED_ATTRIBUTE_INFO_ID", attributeInfoID);

            StartActivity(intent);
        }

        /// <summary>
        /// Decides only whether Clear is enabled. Prices compare effective values: the original
        /// uses its filtered prices when its filter was applied, and the copy uses its filtered
        /// prices when applied or price-modified. For example, an unapplied original of 0 to 100
        /// against a price-modified copy of 20 to 100 differs. Stores compare as sets of selected
        /// StoreIds, so order does not matter. An applied filter on the copy keeps Clear enabled
        /// even with no edits.
        /// </summary>
        public void ToogleButtonState()
        {
            // StoreIds of the selected entries in the original and in the copy. The -1 "all
            // stores" entry counts on both sides like any other id.
            var selectedIntentStoreIDs = new HashSet<int>(ProductListActivity.intentFilterData.FilterStoreList.Where(intentStore => intentStore.IsSelected).Select(intentStore => intentStore.FacetStore.StoreId));

            var selectedIntermediateStoreIDs = new HashSet<int>(intermediateFilterData.FilterStoreList.Where(intermediateStore => intermediateStore.IsSelected).Select(intermediateStore => intermediateStore.FacetStore.StoreId));

            // Categories and attributes compare as whole JSON strings, so any difference counts,
            // including list order and fields other than IsSelected.
            string intentFilterCategorySerialized = JsonConvert.SerializeObject(ProductListActivity.intentFilterData.FilterCategoryList);
            string intentFilterAttributSerialized = JsonConvert.SerializeObject(ProductListActivity.intentFilterData.FilterAttributeList);

            string intermediateFilterCategorySerialized = JsonConvert.SerializeObject(intermediateFilterData.FilterCategoryList);
            string intermediateFilterAttributeSerialized = JsonConvert.SerializeObject(intermediateFilterData.FilterAttributeList);


            if ((ProductListActivity.intentFilterData.IsFilterApplied ? ProductListActivity.intentFilterData.FilteredMinPrice : ProductListActivity.intentFilterData.OriginalMinPrice) != (intermediateFilterData.IsFilterApplied || intermediateFilterData.IsPriceModified ? intermediateFilterData.FilteredMinPrice : intermediateFilterData.OriginalMinPrice)
                || (ProductListActivity.intentFilterData.IsFilterApplied ? ProductListActivity.intentFilterData.FilteredMaxPrice : ProductListActivity.intentFilterData.OriginalMaxPrice) != (intermediateFilterData.IsFilterApplied || intermediateFilterData.IsPriceModified ? intermediateFilterData.FilteredMaxPrice : intermediateFilterData.OriginalMaxPrice)
                || ProductListActivity.intentFilterData.IsInStockSelected != intermediateFilterData.IsInStockSelected
                || ProductListActivity.intentFilterData.IsAvailableOnlineSelected != intermediateFilterData.IsAvailableOnlineSelected
                || !selectedIntentStoreIDs.SetEquals(selectedIntermediateStoreIDs)
                || intentFilterCategorySerialized != intermediateFilterCategorySerialized
                || intentFilterAttributSerialized != intermediateFilterAttributeSerialized
                || intermediateFilterData.IsFilterApplied == true)
            {
                btnClear.Enabled = true;
            }
            else
            {
                btnClear.Enabled = false;
            }
            clearBtnOverLayLayout.Visibility = btnClear.Enabled == true ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>
        /// Applies only when the copy differs from the original by the same test as
        /// ToogleButtonState, without the IsFilterApplied term; otherwise it just closes. On a
        /// change, the copy is marked applied and sent as JSON to the list screen. Finish only
        /// schedules the close, so the call after it still runs. Exceptions are caught and tracked.
        /// </summary>
        private void OnApplyFilterClicked(object sender, EventArgs e)
        {
            var selectedIntentStoreIDs = new HashSet<int>(ProductListActivity.intentFilterData.FilterStoreList.Where(intentStore => intentStore.IsSelected).Select(intentStore => intentStore.FacetStore.StoreId));

            var selectedIntermediateStoreIDs = new HashSet<int>(intermediateFilterData.FilterStoreList.Where(intermediateStore => intermediateStore.IsSelected).Select(intermediateStore => intermediateStore.FacetStore.StoreId));

            string intentFilterCategorySerialized = JsonConvert.SerializeObject(ProductListActivity.intentFilterData.FilterCategoryList);
            string intentFilterAttributSerialized = JsonConvert.SerializeObject(ProductListActivity.intentFilterData.FilterAttributeList);

            string intermediateFilterCategorySerialized = JsonConvert.SerializeObject(intermediateFilterData.FilterCategoryList);
            string intermediateFilterAttributeSerialized = JsonConvert.SerializeObject(intermediateFilterData.FilterAttributeList);

            try
            {
                    if ((ProductListActivity.intentFilterData.IsFilterApplied ? ProductListActivity.intentFilterData.FilteredMinPrice : ProductListActivity.intentFilterData.OriginalMinPrice) != (intermediateFilterData.IsFilterApplied || intermediateFilterData.IsPriceModified ? intermediateFilterData.FilteredMinPrice : intermediateFilterData.OriginalMinPrice)
                        || (ProductListActivity.intentFilterData.IsFilterApplied ? ProductListActivity.intentFilterData.FilteredMaxPrice : ProductListActivity.intentFilterData.OriginalMaxPrice) != (intermediateFilterData.IsFilterApplied || intermediateFilterData.IsPriceModified ? intermediateFilterData.FilteredMaxPrice : intermediateFilterData.OriginalMaxPrice)
                        || ProductListActivity.intentFilterData.IsInStockSelected != intermediateFilterData.IsInStockSelected
                        || ProductListActivity.intentFilterData.IsAvailableOnlineSelected != intermediateFilterData.IsAvailableOnlineSelected
                        || !selectedIntentStoreIDs.SetEquals(selectedIntermediateStoreIDs)
                        || intentFilterCategorySerialized != intermediateFilterCategorySerialized
                        || intentFilterAttributSerialized != intermediateFilterAttributeSerialized)
                    {
                        intermediateFilterData.IsFilterApplied = true;

                        bool isInStockSelected = intermediateFilterData.IsInStockSelected;
                        bool isIntentInStockSelected = ProductListActivity.intentFilterData.IsInStockSelected;
                        bool isAvailableOnlineSelected = intermediateFilterData.IsAvailableOnlineSelected;
                        bool isintentAvailableOnlineSelected = ProductListActivity.intentFilterData.IsAvailableOnlineSelected;
                        bool isInternalFilterStoresSelected = intermediateFilterData.FilterStoreList != null ? intermediateFilterData.FilterStoreList[0].IsSelected : false;
                        bool isInternalFilterCategorySelected = intermediateFilterData.FilterCategoryList != null ? intermediateFilterData.FilterCategoryList[0].IsSelected : false;
                        bool isInternalFilterAttributesSelected = intermediateFilterData.FilterAttributeList != null ? intermediateFilterData.FilterAttributeList.Any(attr => attr.IsSelected) : false;
                        bool isInternalFilterNearbySelected = intermediateFilterData.FilterStoreList != null ? intermediateFilterData.FilterStoreList.Any(attr => attr.IsSelected && attr.IsNearbyStore) : false;
                        bool isInternalFilterPriceModified = intermediateFilterData.IsPriceModified;

                        Finish();
                        ProductListActivity.productListActivity.ApplyOrRemoveFilter(JsonConvert.SerializeObject(intermediateFilterData));
                    }
                    else
                    {
                        Finish();
                    }
                }
                catch (Exception ex)
            {
                Common.TrackError(ex);
            }
        }
        
        /// <summary>
        /// Resets the copy to its unfiltered shape and hands it back with IsFilterApplied false, so
        /// the list screen drops the filter.
        /// </summary>
        private void OnClearFilterClicked(object sender, EventArgs e)
        {
		    intermediateFilterData.IsFilterApplied = false;

		    ResetFilterData();
		    Finish();
		    ProductListActivity.productListActivity.ApplyOrRemoveFilter(JsonConvert.SerializeObject(intermediateFilterData));
        }

        /// <summary>
        /// Receives edits from outside. A non-empty serializedData replaces intermediateFilterData
        /// wholesale, and filterValuesActivityType picks which tiles to redraw using the
        /// FILTER_VALUES_ACTIVITY_TYPE values the tile handlers send. Any type other than stores or
        /// categories is treated as attributes. The content is hidden behind the progress bar while
        /// this runs.
        /// </summary>
        public void UpdateFilterData(int filterValuesActivityType, string serializedData)
        {
			  try
			  {
					mainRelativeLayout.Visibility = ViewStates.Gone;
					progressBar.Visibility = ViewStates.Visible;
				  

				  if (!string.IsNullOrEmpty(serializedData))
				  {
					  intermediateFilterData = JsonConvert.DeserializeObject<FilterData>(serializedData);
				  }

				  if (filterValuesActivityType == (int)FilterValuesActivityType.LOAD_COMING_FROM_STORES)
				  {
                    RefreshSelectedStoreList();

                    // Explicit stores and online buying exclude each other, so chosen stores
                    // switch online buying off. With no chosen stores, a nearby selection cannot
                    // exist either.
                    if (selectedStoreList != null && selectedStoreList.Count > 0)
                    {
						  intermediateFilterData.IsAvailableOnlineSelected = false;
						 
                    }
                    else
                    {
                        intermediateFilterData.IsNearByStoresSelected = false;
                    }

                    UpdateAvailableToBuyOnlineTileBackground();
                    UpdateSelectedStoresTileBackground();
					  UpdateNearByStoresTileBackground(false);
				  }
				  else if (filterValuesActivityType == (int)FilterValuesActivityType.LOAD_COMING_FROM_CATEGORIES)
				  {
					  UpdateSelectedCategoriesTileBackground();
				  }
				  else
				  {
					  AddAndUpdateSelectedAttributesTileBackground();
				  }

				  ToogleButtonState();
				  
				  mainRelativeLayout.Visibility = ViewStates.Visible;
				  progressBar.Visibility = ViewStates.Gone;
			  }
			  catch (Exception)
			  {
				  string message = Common.GetStringResource(this, Resource.String.prom_error_load_data_msg);
				  progressBar.Visibility = ViewStates.Gone;
				  Snackbar.Make(mainRelativeLayout, message, Snackbar.LengthIndefinite)
						  .SetAction(Common.GetStringResource(this, Resource.String.ok), (v) =>
						  {
							  OnSnackbarOkClick();
						  }).Show();
			  }
        }

        private void UpdateInStockOnlyTileBackground()
        {
			  if (intermediateFilterData.IsInStockSelected == true)
			  {
				  inStockOnlineIcon.SetImageResource(Resource.Drawable.ic_tick_circle_grey_24dp);
				  inStockOnlineLinearLayoutTick.Checked = true;
			  }
			  else
			  {
				  inStockOnlineIcon.SetImageResource(Resource.Drawable.ic_tick_circle_outline_grey_24dp);
				  inStockOnlineLinearLayoutTick.Checked = false;
			  }
		  }
        
        /// <summary>
        /// Redraws the online tile and enforces its exclusion with stores. When online buying is
        /// off or unavailable, the overlay blocks the tile if e-commerce is disabled, explicit
        /// stores are chosen or nearby is on, and the flag is forced false in that case; otherwise
        /// the tile stays tappable. It ends in ToogleStoresTileState, which enforces the other
        /// direction.
        /// </summary>
        public void UpdateAvailableToBuyOnlineTileBackground()
        {
			  if (IxtaLialication.Current.AppSettings.IsEcomEnabled != true || intermediateFilterData.IsAvailableOnlineSelected != true)
			  {
				  availableToBuyOnlineIcon.SetImageResource(Resource.Drawable.ic_tick_circle_outline_green_24dp);
				  availableToBuyOnlineLinearLayoutTick.Checked = false;

                if (IxtaLialication.Current.AppSettings.IsEcomEnabled != true || ((selectedStoreList != null && selectedStoreList.Count > 0) || intermediateFilterData.IsNearByStoresSelected))
                {
						  intermediateFilterData.IsAvailableOnlineSelected = false;

                    availableToBuyOnlineOverLayLayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    availableToBuyOnlineOverLayLayout.Visibility = ViewStates.Gone;
                }
            }
			  else
			  {
				  availableToBuyOnlineIcon.SetImageResource(Resource.Drawable.ic_tick_circle_green_24dp);
				  availableToBuyOnlineLinearLayoutTick.Checked = true;
			  }

			  ToogleStoresTileState();
        }

        /// <summary>
        /// With online buying on, store selection collapses to the single selected "all stores"
        /// entry (StoreId -1). Nearby is cleared, selectedStoreList becomes empty, and both store
        /// tiles are disabled under the overlay. With it off, the overlay is removed, the tiles are
        /// re-enabled and any showing spinner is dismissed.
        /// </summary>
        private void ToogleStoresTileState()
        {
            if (intermediateFilterData.IsAvailableOnlineSelected)
            {
                intermediateFilterData.IsNearByStoresSelected = false;

					intermediateFilterData.FilterStoreList = new List<FilterStoreData> {new FilterStoreData() {FacetStore = new NearestStore() { StoreName = Common.GetStringResource(this, Resource.String.title_filter_all_craftyou_stores), StoreId = -1}, IsSelected = true}};

                RefreshSelectedStoreList();

                selectStoresLinearLayout.Enabled = false;
                nearbyStoresLinearLayout.Enabled = false;
                storesTileOverLayLayout.Visibility = ViewStates.Visible;
            }
            else
            {
				  RunOnUiThread(() =>
				  {
					  if (progressDialog != null && progressDialog.IsShowing)
					  {
						  progressDialog.Dismiss();
					  }
				  });

				  storesTileOverLayLayout.Visibility = ViewStates.Gone;
				  selectStoresLinearLayout.Enabled = true;
				  nearbyStoresLinearLayout.Enabled = true;
			  }
        }

        /// <summary>
        /// Joins the names with ", " and trims the trailing separator. For example, stores A and B
        /// give "A, B, " and then "A, B", with the title label + " (2)".
        /// </summary>
        public void UpdateSelectedStoresTileBackground()
        {
            if (selectedStoreList != null && selectedStoreList.Count > 0)
            {
                selectStoresIcon.SetImageResource(Resource.Drawable.ic_tab_store_black_24dp);

                string selectedStoreName = "";
                foreach (FilterStoreData store in selectedStoreList)
                {
                    selectedStoreName += store.FacetStore.StoreName + ", ";
                }
                selectedStoreName = selectedStoreName.Substring(0, selectedStoreName.Length - 2);

                selectedStoresTextView.Text = selectedStoreName;

                selectedStoresTextView.Visibility = ViewStates.Visible;
                selectStoresTextView.Text = Common.GetStringResource(this, Resource.String.label_stores) + " (" + selectedStoreList.Count.ToString() + ")";
            }
            else
            {
					selectStoresIcon.SetImageResource(Resource.Drawable.ic_tab_store_grey_24dp);

					selectStoresTextView.Text = Common.GetStringResource(this, Resource.String.label_stores);

					selectedStoresTextView.Visibility = ViewStates.Gone;
				  }
			  }

		  /// <summary>
		  /// async void, so callers do not wait for a lookup. With nearby on and nearby stores
		  /// already marked in FilterStoreList, it rebuilds nearestStoreList from them and shows
		  /// the grid. With nearby on and none marked, a user tap (makeLocationReq true) starts
		  /// GetLocation, while other callers switch nearby off. With nearby off, the nearby marks
		  /// are removed and the online and stores tiles are redrawn, since both depend on it.
		  /// </summary>
		  private async void UpdateNearByStoresTileBackground(bool makeLocationReq)
        {
            if (intermediateFilterData.IsNearByStoresSelected)
            {
                if (intermediateFilterData.FilterStoreList.FirstOrDefault(store => store.IsSelected && store.IsNearbyStore) != null)
                {                    
                    nearestStoreList.Clear();
                    
                    foreach (var store in intermediateFilterData.FilterStoreList)
                    {
                        if (store.IsSelected && store.IsNearbyStore)
                        {
                            nearestStoreList.Add(new NearestStore() { StoreId = store.FacetStore.StoreId, StoreName = store.FacetStore.StoreName, Distance = store.FacetStore.Distance});
                        }
                    }

                    // Ascending distance, so the nearest store comes first in the grid.
                    nearestStoreList = nearestStoreList.OrderBy(nearByStore => nearByStore.Distance).ToList();

                    UpdateSelectedStoresData(true, -1);
                    EnableNearByStoresTile();
                    ToogleButtonState();
                }
                else
                {
					  if (!makeLocationReq)
					  {
						  UpdateSelectedStoresData(false, -1);
						  intermediateFilterData.IsNearByStoresSelected = false;
						  DisableNearByStoresTile();
						  ToogleButtonState();
					  }
					  else
					  {
						  await GetLocation();
					  }
				  }
            }
            else
            {
                // Clears the marks of every store in nearestStoreList and empties that list; this
                // does nothing when the list is already empty.
                UpdateSelectedStoresData(false, -1);
                intermediateFilterData.IsNearByStoresSelected = false;
                DisableNearByStoresTile();

					 UpdateAvailableToBuyOnlineTileBackground();
					 UpdateSelectedStoresTileBackground();

					 ToogleButtonState();
            }
        }

        /// <summary>
        /// Syncs nearestStoreList into FilterStoreList and does nothing when nearestStoreList is
        /// empty. A storeIDToRemove above -1 drops that one store from both. A value of -1 instead
        /// sets the selected and nearby marks of each listed store to isSelected and copies its
        /// distance. The -1 "all stores" entry is then selected exactly when no explicit store
        /// remains, so FilterStoreList must contain it or First throws. Nearby switches off once no
        /// mark is left.
        /// </summary>
        public void UpdateSelectedStoresData(bool isSelected, int storeIDToRemove)
        {
            if (nearestStoreList != null && nearestStoreList.Count > 0)
            {
					if (storeIDToRemove > -1)
					{
						nearestStoreList.Remove(nearestStoreList.FirstOrDefault(store => store.StoreId == storeIDToRemove));

                    var findStore = intermediateFilterData.FilterStoreList.FirstOrDefault(store => store.FacetStore.StoreId == storeIDToRemove);
                    if (findStore != null)
                    {
							findStore.IsSelected = false;
							findStore.IsNearbyStore = false;
						  }
					  }
					  else
					  {
						  foreach (var nearByStore in nearestStoreList)
						  {
							  foreach (var store in intermediateFilterData.FilterStoreList)
							  {
								  if (store.FacetStore.StoreId == nearByStore.StoreId)
								  {
									  store.IsSelected = isSelected;
									  store.IsNearbyStore = isSelected;
									  store.FacetStore.Distance = nearByStore.Distance;
								  }
							  }
						  }
					  }

                RefreshSelectedStoreList();

                if (selectedStoreList != null && selectedStoreList.Count > 0)
                {
                    intermediateFilterData.FilterStoreList.First(store => store.FacetStore.StoreId == -1).IsSelected = false;
                }
                else
                {
                    intermediateFilterData.FilterStoreList.First(store => store.FacetStore.StoreId == -1).IsSelected = true;
                }

                if (intermediateFilterData.FilterStoreList.FirstOrDefault(store => store.IsSelected && store.IsNearbyStore) == null)
                {
                    intermediateFilterData.IsNearByStoresSelected = false;
                    DisableNearByStoresTile();
                }

					// On deselection the list is emptied after the marks are cleared, so the grid
					// is fed an empty list.
					if (!isSelected)
					{
						nearestStoreList.Clear();
					}

                productListNearbyStoresAdapter.ClearData();
                productListNearbyStoresAdapter.FeedData(nearestStoreList);
            }
        }

        private void EnableNearByStoresTile()
        {
            nearestStoresInfoTextView.Visibility = ViewStates.Visible;
            nearbyStoresIcon.SetImageResource(Resource.Drawable.ic_location_marker_yellow_24dp);

            selectedNearbyStoresGridView.Visibility = ViewStates.Visible;
        }

        private void DisableNearByStoresTile()
        {
            nearestStoresInfoTextView.Visibility = ViewStates.Gone;
            selectedNearbyStoresGridView.Visibility = ViewStates.Gone;
            nearbyStoresIcon.SetImageResource(Resource.Drawable.ic_location_marker_grey_24dp);
        }
        
        /// <summary>
        /// CategoryId 1 is the "all" entry added by ResetFilterData and never counts as a
        /// selection. The names and the count in the title are joined the same way as on the stores
        /// tile.
        /// </summary>
        private void UpdateSelectedCategoriesTileBackground()
        {
            List<FilterCategoryData> selectedCategoryList = new List<FilterCategoryData>();

            if (intermediateFilterData.FilterCategoryList != null && intermediateFilterData.FilterCategoryList.Count > 0)
            {
                selectedCategoryList = intermediateFilterData.FilterCategoryList.Where(cat => cat.IsSelected && cat.FacetCategory != null && cat.FacetCategory.CategoryId != 1).ToList();
            }

            if (selectedCategoryList != null && selectedCategoryList.Count > 0)
            {
                string selectedCategoryName = "";

                foreach (FilterCategoryData category in selectedCategoryList)
                {
                    selectedCategoryName += category.FacetCategory.CategoryFriendlyName + ", ";
                }
                selectedCategoryName = selectedCategoryName.Substring(0, selectedCategoryName.Length - 2);
 
                selectedCategoriesTextView.Text = selectedCategoryName;

                selectedCategoriesTextView.Visibility = ViewStates.Visible;
                selectedCategoriesTitleTextView.Text = Common.GetStringResource(this, Resource.String.label_category) + " (" + selectedCategoryList.Count.ToString() + ")";
            }
            else
            {
                selectedCategoriesTitleTextView.Text = Common.GetStringResource(this, Resource.String.label_category);
                selectedCategoriesTextView.Visibility = ViewStates.Gone;
            }
            
            if (intermediateFilterData.SelectedCategoryID > 1)
            {
                selectedCategoriesRightArrowImageView.Visibility = ViewStates.Gone;
            }
            else
            {
                selectedCategoriesRightArrowImageView.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Rebuilds the copy in its unfiltered shape, keeping only Query, CategoryName and
        /// SelectedCategoryID; price fields are not carried over. Stores become just the selected
        /// "all stores" entry (-1). Categories become the "all" entry (id 1) at index 0, selected
        /// only when SelectedCategoryID is 0, followed by the listing's own category when its id is
        /// positive. For example, id 5 gives [All unselected, 5 selected].
        /// </summary>
        private void ResetFilterData()
        {
            try
            {
					intermediateFilterData = new FilterData
					{
						Query = intermediateFilterData.Query,
						CategoryName = intermediateFilterData.CategoryName,
						SelectedCategoryID = intermediateFilterData.SelectedCategoryID,
						IsAvailableOnlineSelected = false,
						IsInStockSelected = false,
						IsFilterApplied = false,
						IsNearByStoresSelected = false,
						FilterCategoryList = new List<FilterCategoryData>(),
						FilterStoreList = new List<FilterStoreData>(),
						FilterAttributeList = new List<FilterAttributeData>()
					};

					intermediateFilterData.FilterStoreList.Add(new FilterStoreData() { FacetStore = new NearestStore() { StoreName = Common.GetStringResource(this, Resource.String.title_filter_all_craftyou_stores), StoreId = -1 }, IsSelected = true});

					if (intermediateFilterData.SelectedCategoryID > 0)
					{
						intermediateFilterData.FilterCategoryList.Add(new FilterCategoryData() { FacetCategory = new Category() { CategoryFriendlyName = intermediateFilterData.CategoryName, CategoryId = intermediateFilterData.SelectedCategoryID }, IsSelected = true});
					}

					// After a blog click on the list screen, the category is dropped and the list
					// screen's categoryID is set to 1, so only the selected "all" entry remains.
					if (ProductListActivity.productListActivity.isBlogClick)
					{
						intermediateFilterData.FilterCategoryList.Clear();
						intermediateFilterData.SelectedCategoryID = 0;
						ProductListActivity.productListActivity.categoryID = 1;
					}

                intermediateFilterData.FilterCategoryList.Insert(0, new FilterCategoryData() { FacetCategory = new Category() { CategoryFriendlyName = Common.GetStringResource(this, Resource.String.title_filter_all), CategoryId = 1 }, IsSelected = intermediateFilterData.SelectedCategoryID == 0});
			  }
			  catch (Exception ex)
			  {
				  Common.TrackError(ex);
			  }
        }

        /// <summary>
        /// Rebuilds one inflated row per attribute in attributesMainLinearLayout after removing the
        /// earlier rows. With a null or empty attribute list nothing is removed or added. A row
        /// shows the friendly name; a selected attribute with selected values also shows the joined
        /// values and a count, so two values give "Name (2)".
        /// </summary>
        private void AddAndUpdateSelectedAttributesTileBackground()
        {
			  if (intermediateFilterData.FilterAttributeList != null && intermediateFilterData.FilterAttributeList.Count > 0)
			  {
					attributesMainLinearLayout.RemoveAllViews();

					foreach (FilterAttributeData attributeInfo in intermediateFilterData.FilterAttributeList)
					{
						View selectAttributeView = LayoutInflater.Inflate(Resource.Layout.required_component_product_list_filter_attribute_info, null);

						if (selectAttributeView != null)
						{
							LinearLayout selectAttributeLinearLayout = selectAttributeView.FindViewById<LinearLayout>(Resource.Id.selectAttributeLinearLayout);
							TextView selectedAttributesTextView = selectAttributeView.FindViewById<TextView>(Resource.Id.selectedAttributesTextView);
							TextView selectAttributeTitleTextView = selectAttributeView.FindViewById<TextView>(Resource.Id.selectAttributeTitleTextView);
	   
							if (attributeInfo != null && attributeInfo.FacetAttributeInfo != null)
							{
								selectAttributeTitleTextView.Text = attributeInfo.FacetAttributeInfo.AttributeFriendlyName;

								if (attributeInfo.IsSelected && attributeInfo.FacetAttributeInfo.AttributeValuesInfo != null && attributeInfo.FacetAttributeInfo.AttributeValuesInfo.Count > 0)
								{
									List<AttributeValuesInfoModel> selectedAttributeValues = attributeInfo.FacetAttributeInfo.AttributeValuesInfo.Where(attributeValue => attributeValue.IsSelected == true).ToList();
									if (selectedAttributeValues != null && selectedAttributeValues.Count > 0)
									{
										string selectedAttributeName = "";

										foreach (AttributeValuesInfoModel attributeValue in selectedAttributeValues)
										{
											selectedAttributeName += attributeValue.AttributeValue + ", ";
										}
										selectedAttributeName = selectedAttributeName.Substring(0, selectedAttributeName.Length - 2);

										selectedAttributesTextView.Text = selectedAttributeName;
										selectedAttributesTextView.Visibility = ViewStates.Visible;

										selectAttributeTitleTextView.Text = attributeInfo.FacetAttributeInfo.AttributeFriendlyName + " (" + selectedAttributeValues.Count.ToString() + ")";
									}
									else
									{
										selectedAttributesTextView.Visibility = ViewStates.Gone;
									}
								}

								// The lambda captures the foreach variable, which C# gives a fresh
								// copy on each iteration, so each row opens its own attribute.
								if (!selectAttributeLinearLayout.HasOnClickListeners)
								{
									selectAttributeLinearLayout.Click += (object sender, EventArgs e) =>
									{
										OnSelectAttributesClicked(sender, e, attributeInfo.FacetAttributeInfo.AttributeId);
									};
								}

								attributesMainLinearLayout.AddView(selectAttributeLinearLayout);
							}
						}
					}
				}
        }
        
        private void OnSnackbarOkClick()
        {
            Finish();
        }

        /// <summary>
        /// Keeps the previous selectedStoreList when FilterStoreList is null or empty. Otherwise it
        /// holds the selected stores that have a FacetStore, skipping the -1 "all stores" entry.
        /// </summary>
        private void RefreshSelectedStoreList()
        {
            if (intermediateFilterData.FilterStoreList != null && intermediateFilterData.FilterStoreList.Count > 0)
            {
				  selectedStoreList = intermediateFilterData.FilterStoreList.Where(store => store.IsSelected && store.FacetStore != null && store.FacetStore.StoreId != -1).ToList();
			  }
        }

        /// <summary>
        /// Turns a "lat,long" fix into nearby-store selections. If FilterStoreList holds at most
        /// one entry, it is rebuilt from the cached or fetched catalogue: all stores unselected
        /// with HTML-decoded names, plus the selected "all stores" entry at index 0. This lets
        /// later id lookups find every store. The nearest stores are then fetched and marked
        /// selected and nearby. Each failure clears the nearby flag and offers a retry snackbar.
        /// </summary>
        private async void GetNearbyStoresAndUpdateTile(string latLong)
        {
			  String errorMessage = "";

			  try
			  {
                    #region Get Stores
                    if (intermediateFilterData.FilterStoreList == null || intermediateFilterData.FilterStoreList.Count <= 1)
						  {
						List<Store> jaltenorStores = new List<Store>();
						intermediateFilterData.FilterStoreList = new List<FilterStoreData>();

						jaltenorStores = await GetStoreData();

						if (jaltenorStores != null && jaltenorStores.Count > 0)
						{
						  foreach (Store store in jaltenorStores)
						  {
								FilterStoreData filterStore = new FilterStoreData() { FacetStore = new NearestStore() {StoreName = Html.FromHtml(store.StoreName).ToString(), StoreId = store.StoreId }, IsSelected = false };
								intermediateFilterData.FilterStoreList.Add(filterStore);
								  }
							  }

						  FilterStoreData allStore = new FilterStoreData() {FacetStore = new NearestStore() {StoreName = Common.GetStringResource(this, Resource.String.title_filter_all_craftyou_stores), StoreId = -1 }, IsSelected = true };

						  intermediateFilterData.FilterStoreList.Insert(0, allStore);
					  }
					  #endregion

					  
					  #region Get Nearest Jaltenor Stores
					  // currentLatLong is built with en-US formatting, so splitting on the comma
					  // yields exactly the latitude followed by the longitude.
					  string[] separated = latLong.Split(',');

					  var currentLocation = new StoreDetail()
					  {
						  Latitude = separated[0],
						  Longitude = separated[1]
					  };



				if (!string.IsNullOrEmpty(currentLocation.Latitude) && !string.IsNullOrEmpty(currentLocation.Longitude))
				{
					nearestStoreList.Clear();

					List<RalriLin.EntitiesV1.Stores.NearestStore> nearestJaltenorStores = await RalriLin.RepositoriesV1.StoreRepository.GetNearestStores(currentLocation.Latitude, currentLocation.Longitude);

							  // An empty result changes no selection. Only the cleanup after the
							  // catch blocks touches the screen.
							  if (nearestJaltenorStores != null && nearestJaltenorStores.Count > 0)
							  {
								  foreach (RalriLin.EntitiesV1.Stores.NearestStore store in nearestJaltenorStores)
								  {
									 NearestStore nearestStore = new NearestStore()
									 {
										 StoreName = Html.FromHtml(store.StoreName).ToString(),
										 StoreId = store.StoreId,
										 Distance = store.Distance,
										 StoreImageUrls = store.StoreImageUrls,
										 Latitude = store.Latitude,
										 Longitude = store.Longitude,
										 Timings = store.Timings
									 };

									 nearestStoreList.Add(nearestStore);
								 }

								 // Marks the nearest stores as selected and nearby in the full
								 // list. Online buying is then switched off because it excludes
								 // store selection.
								 UpdateSelectedStoresData(true, -1);
								 EnableNearByStoresTile();
								 intermediateFilterData.IsAvailableOnlineSelected = false;
								 UpdateAvailableToBuyOnlineTileBackground();
								 UpdateSelectedStoresTileBackground();
								 ToogleButtonState();
							 }
							 #endregion
						 }
				  }
            catch (TimeoutException ex)
				{
                 Common.TrackError(ex);

					  intermediateFilterData.IsNearByStoresSelected = false;

					  errorMessage = Common.GetStringResource(this, Resource.String.prom_error_server_issue_msg);

					  Snackbar.Make(inStockOnlineLinearLayout, errorMessage, Snackbar.LengthIndefinite)
						  .SetAction(Common.GetStringResource(this, Resource.String.retry), (v) =>
						  {
							  RetrySearch();
						  }).Show();
			  }
			  catch (WebException)
			  {
				  intermediateFilterData.IsNearByStoresSelected = false;

				  // A WebException shows the retry snackbar only when CheckNetworkConnection
				  // returns true; otherwise nothing is shown here.
				  if (await CheckNetworkConnection())
				  {
					  errorMessage = Common.GetStringResource(this, Resource.String.prom_error_network_response);

				     Snackbar.Make(inStockOnlineLinearLayout, errorMessage, Snackbar.LengthIndefinite)
						    .SetAction(Common.GetStringResource(this, Resource.String.retry), (v) =>
						    {
							    RetrySearch();
						    }).Show();
			     }
			  }
            catch (ApplicationException appEx)
            {
                Common.TrackError(appEx);

                intermediateFilterData.IsNearByStoresSelected = false;

					 // This branch shows the exception's own message, while the other branches use
					 // string resources.
					 errorMessage = appEx.Message;

					 Snackbar.Make(inStockOnlineLinearLayout, errorMessage, Snackbar.LengthIndefinite)
						 .SetAction(Common.GetStringResource(this, Resource.String.retry), (v) =>
						 {
							 RetrySearch();
						 }).Show();
			  }
			  catch (Exception ex)
			  {
                Common.TrackError(ex);

					  intermediateFilterData.IsNearByStoresSelected = false;

					  errorMessage = Common.GetStringResource(this, Resource.String.prom_error_load_data_msg);

					  Snackbar.Make(inStockOnlineLinearLayout, errorMessage, Snackbar.LengthIndefinite)
						  .SetAction(Common.GetStringResource(this, Resource.String.retry), (v) =>
						  {
							  RetrySearch();
						  }).Show();
			  }

			  // Runs after success or any caught failure. It frees the guard so a new lookup may
			  // start and lifts the spinner and the stores overlay. The online overlay stays up
			  // while explicit stores are chosen, since they keep online buying blocked.
			  identifyLocationCalled = false;

				RunOnUiThread(() =>
				{
					if (progressDialog != null && progressDialog.IsShowing)
					{
						progressDialog.Dismiss();
					}
				});

				storesTileOverLayLayout.Visibility = ViewStates.Gone;

				if (selectedStoreList == null || selectedStoreList.Count == 0)
				{
					availableToBuyOnlineOverLayLayout.Visibility = ViewStates.Gone;
				}
			}

        /// <summary>
        /// Repeats the store lookup with the last stored fix instead of asking for a new location.
        /// It restores the nearby flag that the failure cleared and shows the same busy state as a
        /// fresh lookup.
        /// </summary>
        private async void RetrySearch()
        {
            intermediateFilterData.IsNearByStoresSelected = true;

			  RunOnUiThread(() =>
			  {
				  if (progressDialog != null && !progressDialog.IsShowing)
				  {
					  progressDialog.Show();
				  }
			  });
			  
			  storesTileOverLayLayout.Visibility = ViewStates.Visible;
              availableToBuyOnlineOverLayLayout.Visibility = ViewStates.Visible;

			  GetNearbyStoresAndUpdateTile(currentLatLong);
        }

		  /// <summary>
		  /// Serves the store catalogue from the local database when the last sync is at most 24
		  /// hours old, and otherwise refetches through UpdateStoresData. For example, a sync 30
		  /// hours ago refetches, while one 5 hours ago reads the cache. A missing or empty
		  /// timestamp also refetches. The list is sorted by name only when no entry has StoreId
		  /// -1.
		  /// </summary>
		  public async Task<List<Store>> GetStoreData()
		  {
			  List<Store> jaltenorStores = new List<Store>();
			  var storeDuration = GarvaNo.App.Database.GetJalteNorMetaData("StoreListSyncLastUpdated");

			  if (storeDuration != null && !string.IsNullOrEmpty(storeDuration.Value))
			  {
				  // The timestamp is written with DateTime.Now.ToString() and read back with
				  // Convert.ToDateTime, both using the current culture.
				  var checkLastSyncedTime = (DateTime.Now - Convert.ToDateTime(storeDuration.Value)).TotalHours;
				  if (checkLastSyncedTime > 24)
				  {
					  jaltenorStores = await UpdateStoresData();
				  }
				  else
				  {
					  jaltenorStores = GarvaNo.App.Database.GetStoresForSearchAndroid();
				  }

			  }
			  else
			  {
				  jaltenorStores = await UpdateStoresData();
			  }

			  if (jaltenorStores != null)
			  {
				  if (jaltenorStores.All(store => store.StoreId != -1))
				  {
					  jaltenorStores = jaltenorStores.OrderBy(i => i.StoreName).ToList();
				  }

			  }

			  return jaltenorStores;
		  }

		  /// <summary>
		  /// Fetches all stores, copies the needed fields into new Store objects, replaces the
		  /// cached stores and then records the sync time. The timestamp is taken before the
		  /// network call, so the cache age counts from when the fetch started.
		  /// </summary>
		  private async Task<List<Store>> UpdateStoresData()
		  {
			  List<Store> jaltenorStores = new List<Store>();
			  JalteNorMetaData mdata = new JalteNorMetaData()
			  {
				  Key = "StoreListSyncLastUpdated",
				  Value = DateTime.Now.ToString()
			  };

			  jaltenorStores = await RalriLin.RepositoriesV1.StoreRepository.GetAllStores();

			  List<Store> storeList = new List<Store>();
			  for (int i = 0; i < jaltenorStores.Count; i++)
			  {
				  storeList.Add(new Store()
				  {
					  StoreId = jaltenorStores[i].StoreId,
					  StoreName = jaltenorStores[i].StoreName,
					  RegionName = jaltenorStores[i].RegionName,
					  Latitude = jaltenorStores[i].Latitude,
					  Longitude = jaltenorStores[i].Longitude,
					  PhoneNumber = jaltenorStores[i].PhoneNumber,
					  SearchClicknCollectByLatlong = jaltenorStores[i].SearchClicknCollectByLatlong,
				  });
			  }

			  GarvaNo.App.Database.UpdateStoresForSearchAndroid(storeList);

			  GarvaNo.App.Database.SaveJalteNorMetaData(mdata);
			  return storeList;
		  }

		  /// <summary>
		  /// High-accuracy request. BuildLocationSettingsRequest wraps whatever locRequest holds at
		  /// the moment it runs.
		  /// </summary>
		  protected void CreateLocationRequest()
		  {
			  locRequest = new LocationRequest();
			  locRequest.SetInterval(UPDATE_INTERVAL_IN_MILLISECONDS);
			  locRequest.SetFastestInterval(FASTEST_UPDATE_INTERVAL_IN_MILLISECONDS);
			  locRequest.SetPriority(LocationRequest.PriorityHighAccuracy);
		  }

		  /// <summary>
		  /// Starts a lookup unless one is already running. It shows the spinner and both overlays,
		  /// starts the timeout timer and asks Play Services whether device settings allow
		  /// locating. The success listener requests updates, and the failure listener may open the
		  /// settings dialog. Without a settings request, or on any exception, it rolls back the
		  /// guard, nearby flag, spinner and overlays and shows the Play Services error snackbar.
		  /// </summary>
		  private async Task GetLocation()
		  {
			  if (identifyLocationCalled == false)
			  {
				  try
				  {
					  identifyLocationCalled = true;

					  RunOnUiThread(() =>
					  {
						  if (progressDialog != null && !progressDialog.IsShowing)
						  {
							  progressDialog.Show();
						  }
					  });

					  storesTileOverLayLayout.Visibility = ViewStates.Visible;
					  availableToBuyOnlineOverLayLayout.Visibility = ViewStates.Visible;

					  if (mLocationSettingsRequest != null)
					  {
							timer.Start();
							var task = mSettingsClient.CheckLocationSettings(mLocationSettingsRequest);
							task.AddOnSuccessListener(this, new StartLocationUpdatesOnSuccessListener()
							{
								 Activity = this
							});
							task.AddOnFailureListener(this, new StartLocationUpdatesOnFailureListener()
							{
								Activity = this
							});
						}
					  else
					  {
						  intermediateFilterData.IsNearByStoresSelected = false;
						  identifyLocationCalled = false;

						  RunOnUiThread(() =>
						  {
							  if (progressDialog != null && progressDialog.IsShowing)
							  {
								  progressDialog.Dismiss();
							  }
						  });

						  storesTileOverLayLayout.Visibility = ViewStates.Gone;
						  availableToBuyOnlineOverLayLayout.Visibility = ViewStates.Gone;

						  Snackbar.Make(inStockOnlineLinearLayout, Common.GetStringResource(this, Resource.String.prom_error_location_play_services_msg), Snackbar.LengthIndefinite)
							  .SetAction(Common.GetStringResource(this, Resource.String.ok), (v) =>
							  {
								  Common.HideSnackBar();
							  }).Show();
					  }
					}
				  
				  catch (Exception ex)
				  {
                        Common.TrackError(ex);

					  intermediateFilterData.IsNearByStoresSelected = false;
					  identifyLocationCalled = false;
	
					  RunOnUiThread(() =>
					  {
						  if (progressDialog != null && progressDialog.IsShowing)
						  {
							  progressDialog.Dismiss();
						  }
					  });

					  storesTileOverLayLayout.Visibility = ViewStates.Gone;
					  availableToBuyOnlineOverLayLayout.Visibility = ViewStates.Gone;

					  Snackbar.Make(inStockOnlineLinearLayout, Common.GetStringResource(this, Resource.String.prom_error_location_play_services_msg), Snackbar.LengthIndefinite)
						  .SetAction(Common.GetStringResource(this, Resource.String.ok), (v) =>
						  {
							  Common.HideSnackBar();
						  }).Show();
				  }
			  }
		  }

        /// <summary>
        /// Must run after CreateLocationRequest, because it reads locRequest.
        /// </summary>
        protected void BuildLocationSettingsRequest()
        {
            LocationSettingsRequest.Builder builder = new LocationSettingsRequest.Builder();
            builder.AddLocationRequest(locRequest);
            mLocationSettingsRequest = builder.Build();
        }

        /// <summary>
        /// Maps a settings-check status. Success moves on to the permission step.
        /// ResolutionRequired opens the system dialog, whose answer returns in OnActivityResult
        /// with REQUEST_CHECK_SETTINGS, and a failure to launch that dialog falls back to the retry
        /// snackbar. SettingsChangeUnavailable rolls the lookup back with a toast. Other codes do
        /// nothing.
        /// </summary>
        public void HandleResult(LocationSettingsResult locationSettingsResult)
        {          
            Android.Gms.Common.Apis.Statuses status = locationSettingsResult.Status;
            switch (status.StatusCode)
            {
                case LocationSettingsStatusCodes.Success:
						  SetupLocationIdentification();
                    break;
                case LocationSettingsStatusCodes.ResolutionRequired:
                    try
                    {
								status.StartResolutionForResult(this, REQUEST_CHECK_SETTINGS);
                    }
                    catch (IntentSender.SendIntentException)
                    {
                        DisplayLocationSnackbar();
                    }
                    break;
                case LocationSettingsStatusCodes.SettingsChangeUnavailable:
                    intermediateFilterData.IsNearByStoresSelected = false;
						  identifyLocationCalled = false;

						  RunOnUiThread(() =>
						  {
							  if (progressDialog != null && progressDialog.IsShowing)
							  {
								  progressDialog.Dismiss();
							  }
						  });

						  storesTileOverLayLayout.Visibility = ViewStates.Gone;
						  availableToBuyOnlineOverLayLayout.Visibility = ViewStates.Gone;

						  Common.ShowToast(this, Common.GetStringResource(this, Resource.String.gps_location_inadequate_msg), ToastLength.Long);
					  
						  break;
            }
        }

        /// <summary>
        /// Retry from the location snackbar. It restores the nearby flag cleared by
        /// DisplayLocationSnackbar and stops the timer, which IdentifyLocation then restarts.
        /// </summary>
        private void RetryLocationSearch()
        {
			   intermediateFilterData.IsNearByStoresSelected = true;
			   timer.Stop();

            IdentifyLocation();
        }

        /// <summary>
        /// Answer from the settings dialog. Ok continues to the permission step, and Canceled rolls
        /// the lookup back without a message. Other result codes and request codes are ignored.
        /// </summary>
        protected async override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
		  if (requestCode == REQUEST_CHECK_SETTINGS)
			  {
			   switch (resultCode)
			   {
				   case Result.Ok:
						SetupLocationIdentification();

					break;
				case Result.Canceled:
					intermediateFilterData.IsNearByStoresSelected = false;
					identifyLocationCalled = false;

					RunOnUiThread(() =>
					{
						if (progressDialog != null && progressDialog.IsShowing)
						{
							progressDialog.Dismiss();
						}
					});

					storesTileOverLayLayout.Visibility = ViewStates.Gone;
					availableToBuyOnlineOverLayLayout.Visibility = ViewStates.Gone;
					break;
			   }
		  }
        }

		  /// <summary>
		  /// Below API 23, location permissions are granted at install time, so it goes straight to
		  /// IdentifyLocation. From 23 on only the fine-location grant is checked, and the answer
		  /// to a request arrives in OnRequestPermissionsResult.
		  /// </summary>
		  private void SetupLocationIdentification()
		  {
			  if ((int)Build.VERSION.SdkInt < 23)
			  {
				  IdentifyLocation();
			  }
			  else
			  {
				  string[] permissions = { Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessCoarseLocation };

				  if (CheckSelfPermission(permissions[0]) == Android.Content.PM.Permission.Granted)
				  {
					  IdentifyLocation();
				  }
				  else
				  {
					  RequestPermissions(permissions, RequestLocationId);
				  }
			  }
		  }

		  /// <summary>
		  /// Only the first result is checked, which is fine location because it comes first in the
		  /// requested array. An empty result counts as a denial and rolls the lookup back with a
		  /// toast.
		  /// </summary>
		  public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
		  {
			  if (requestCode == 0)
			  {
				  if (grantResults.Length != 0 && grantResults[0] == Android.Content.PM.Permission.Granted)
				  {
					  IdentifyLocation();
				  }
				  else
				  {
					  intermediateFilterData.IsNearByStoresSelected = false;
					  identifyLocationCalled = false;

					  RunOnUiThread(() =>
					  {
						  if (progressDialog != null && progressDialog.IsShowing)
						  {
							  progressDialog.Dismiss();
						  }
					  });

					  storesTileOverLayLayout.Visibility = ViewStates.Gone;
					  availableToBuyOnlineOverLayLayout.Visibility = ViewStates.Gone;

					  Common.ShowToast(this, Common.GetStringResource(this, Resource.String.gps_location_permission_msg), ToastLength.Long);
				  }
			  }
		  }

		  /// <summary>
		  /// When Play Services are available, it shows the busy state, restarts the timeout timer,
		  /// shows an info toast and starts fused updates. Otherwise it goes straight to the retry
		  /// snackbar.
		  /// </summary>
		  public async void IdentifyLocation()
		  {
				if (isGooglePlayServicesInstalled)
				{
                RunOnUiThread(() =>
				    {
					    if (progressDialog != null && !progressDialog.IsShowing)
					    {
						    progressDialog.Show();
					    }
				    });

				storesTileOverLayLayout.Visibility = ViewStates.Visible;
                availableToBuyOnlineOverLayLayout.Visibility = ViewStates.Visible;

                    timer.Start();

					 Common.ShowToast(this, Common.GetStringResource(this, Resource.String.location_identification_msg), ToastLength.Long);

					 StartLocationUpdates();
				  }
				  else
				  {
					 DisplayLocationSnackbar();
				  }
		  }

		  /// <summary>
		  /// Runs the settings check again before requesting updates. The success listener gets a
		  /// copy of identifyLocationCalled as it stands now, and on API 23 and later it requests
		  /// updates only when that copy is false.
		  /// </summary>
		  public void StartLocationUpdates()
		  {
				// Begin by checking if the device has the necessary location settings.
				var task = mSettingsClient.CheckLocationSettings(mLocationSettingsRequest);
								task.AddOnSuccessListener(this, new StartLocationUpdatesOnSuccessListener()
								{
									 Activity = this,
									 identifyLocationCalled = identifyLocationCalled
								});
								task.AddOnFailureListener(this, new StartLocationUpdatesOnFailureListener()
								{
									Activity = this
								});
		  }

		  /// <summary>
		  /// Common end for a failed or timed-out lookup. It stops the timer and updates, clears
		  /// the nearby flag and the guard, lifts the spinner and overlays, and offers Retry
		  /// through RetryLocationSearch.
		  /// </summary>
		  private void DisplayLocationSnackbar()
        {
            timer.Stop();

            intermediateFilterData.IsNearByStoresSelected = false;

				identifyLocationCalled = false;

            Snackbar.Make(inStockOnlineLinearLayout, Common.GetStringResource(this, Resource.String.prom_error_location_play_services_msg), Snackbar.LengthIndefinite)
                .SetAction(Common.GetStringResource(this, Resource.String.retry), (v) =>
                {
                    RetryLocationSearch();
                }).Show();

				RunOnUiThread(() =>
				{
					if (progressDialog != null && progressDialog.IsShowing)
					{
						progressDialog.Dismiss();
					}
				});

				storesTileOverLayLayout.Visibility = ViewStates.Gone;
				availableToBuyOnlineOverLayLayout.Visibility = ViewStates.Gone;

				StopLocationUpdates();
        }

		  /// <summary>
		  /// Removal of updates is requested even when none were started. When the removal task
		  /// completes, the listener clears identifyLocationCalled.
		  /// </summary>
		  public void StopLocationUpdates()
		  {
				mFusedLocationClient.RemoveLocationUpdates(mLocationCallback)
												.AddOnCompleteListener(this, new StopLocationUpdatesOnCompleteListener()
												{
													 Activity = this
												});
		  }

		  /// <summary>
		  /// Stores the latest fix on the activity and leaves it to UpdateLocationUi to decide
		  /// whether that fix is usable.
		  /// </summary>
		  public class LocationCallbackClass : Android.Gms.Location.LocationCallback
		  {
              public ProductListFilterActivity Activity { get; set; }
            public override void OnLocationResult(LocationResult locationResult)
			 {
				 base.OnLocationResult(locationResult);
                 Activity.mCurrentLocation = locationResult.LastLocation;
                 Activity.UpdateLocationUi();
			 }
       }

		  /// <summary>
		  /// Runs after a passing settings check. Below API 23 it requests updates on the calling
		  /// looper directly. From 23 on it needs the fine-location grant; without it, it asks for
		  /// fine and coarse location with request code 0, so OnRequestPermissionsResult carries on
		  /// the flow.
		  /// </summary>
		  public class StartLocationUpdatesOnSuccessListener : Java.Lang.Object, Android.Gms.Tasks.IOnSuccessListener
		  {
              public ProductListFilterActivity Activity { get; set; }

              /// <summary>
              /// Copied in when the listener is built and not kept in sync with the activity's
              /// field afterwards. GetLocation never sets it, so there it stays false.
              /// </summary>
              public bool identifyLocationCalled { get; set; }
              public void OnSuccess(Java.Lang.Object result)
			  {
				  if ((int)Build.VERSION.SdkInt < 23)
				  {
					  Activity.mFusedLocationClient.RequestLocationUpdates(Activity.locRequest, Activity.mLocationCallback, Looper.MyLooper());
				  }
				  else
				  {
                      if (Activity.CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) == Android.Content.PM.Permission.Granted)
					  {
						  if (!identifyLocationCalled)
						  {
							  Activity.mFusedLocationClient.RequestLocationUpdates(Activity.locRequest, Activity.mLocationCallback, Looper.MyLooper());
						  }
					  }
					  else
					  {
						  string[] permissions = { Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessCoarseLocation };

						  int requestCode = 0;

						  Activity.RequestPermissions(permissions, requestCode);
					  }
				  }
			  }
       }

		  /// <summary>
		  /// Handles a failed settings check by casting the exception to ApiException.
		  /// ResolutionRequired opens the system settings dialog, whose answer reaches
		  /// OnActivityResult, and a failure to launch it is swallowed. Codes other than the two
		  /// handled ones do nothing.
		  /// </summary>
		  public class StartLocationUpdatesOnFailureListener : Java.Lang.Object, Android.Gms.Tasks.IOnFailureListener
		  {
              public ProductListFilterActivity Activity { get; set; }
            public void OnFailure(Java.Lang.Exception e)
			  {
				  int statusCode = ((ApiException)e).StatusCode;
				  switch (statusCode)
				  {
					  case LocationSettingsStatusCodes.ResolutionRequired:
						  try
						  {
							  ResolvableApiException resolvable = (ResolvableApiException)e;
								resolvable.StartResolutionForResult(Activity, Activity.REQUEST_CHECK_SETTINGS);
						  }
						  catch (IntentSender.SendIntentException)
						  {
						  }
						  break;
						  
						// Like HandleResult, this path hides the spinner and the overlays and
						// clears the nearby flag.
						case LocationSettingsStatusCodes.SettingsChangeUnavailable:
						  // This message is a literal rather than a string resource, so it is not
						  // localized like the other messages on this screen.
						  string errorMessage = "Location settings are inadequate, and cannot be fixed here. Fix in Settings.";
						  Toast.MakeText(Activity, errorMessage, ToastLength.Long).Show();
						  Activity.identifyLocationCalled = false;
						  Activity.timer.Stop();
						  ProductListFilterActivity.intermediateFilterData.IsNearByStoresSelected = false;
						  if (Activity.progressDialog != null && Activity.progressDialog.IsShowing)
						  {
							  Activity.progressDialog.Dismiss();
						  }
						  Activity.storesTileOverLayLayout.Visibility = ViewStates.Gone;
						  Activity.availableToBuyOnlineOverLayLayout.Visibility = ViewStates.Gone;
						  break;
				  }
			  }
       }

		  /// <summary>
		  /// Frees the lookup guard once the removal task finishes, whether it succeeded or failed.
		  /// </summary>
		  public class StopLocationUpdatesOnCompleteListener : Java.Lang.Object, Android.Gms.Tasks.IOnCompleteListener
		  {
              public ProductListFilterActivity Activity { get; set; }
            public void OnComplete(Android.Gms.Tasks.Task task)
			  {
                  Activity.identifyLocationCalled = false;
			  }
       }

		  /// <summary>
		  /// Click listener that asks for fine location only, with RequestLocationId, so the answer
		  /// reaches OnRequestPermissionsResult.
		  /// </summary>
		  public class RequestPermissionsOnClickListener : Java.Lang.Object, View.IOnClickListener
        {
              public ProductListFilterActivity Activity { get; set; }

            public void OnClick(View v)
            {
				  string[] permissions = { Android.Manifest.Permission.AccessFineLocation };

				  AndroidX.Core.App.ActivityCompat.RequestPermissions(Activity, permissions, Activity.RequestLocationId);
			  }
       }
    }
}
