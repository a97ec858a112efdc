/*
 * Shows one store's details for a drop order and lets the user continue to payment with that
 * store. OnCreateView finds the views, reads the store JSON from the fragment arguments, starts
 * fetching the full details from StoreRepository without awaiting it, and starts the map. The
 * fetched result fills in the address, weekly hours, break hours, holiday hours, nearest station,
 * photo and map marker. A failed fetch shows a Snackbar whose Retry action runs the fetch again.
 * The map callback and the fetch race each other, and the shared isMapDisplayed flag lets
 * whichever path first has both the map and coordinates place the single marker.
 */
#region Usings
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

using Android.Graphics;
using Android.OS;
using AndroidX.Fragment.App;
using AndroidX.DrawerLayout.Widget;
using Android.Widget;
using Newtonsoft.Json;

using ActionBar = AndroidX.AppCompat.App.ActionBar;
using Android.Views;
using Android.Webkit;
using Android.Content;
using Android.Content.PM;
using Android.Text;

using Google.Android.Material;
using Google.Android.Material.Snackbar;

using Square.Picasso;
using Common = IxtaLia.Helpers.Common;

using RalriLin.Entities;
using RalriLin.EntitiesV1.Stores;
using RalriLin.RepositoriesV1;

using IxtaLia.Activities.Checkout;
using IxtaLia.Helpers;
using IxtaLia.Activities;
using RalriLin.EntitiesV1;
using RalriLin.Messages.Stores;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Android.Gms.Common;
using Newtonsoft.Json.Linq;
#endregion

namespace IxtaLia.Fragments
{
    /// <summary>
    /// Fragment that is also the ready callback for its own MapView. objActvity is assigned from
    /// outside: OnResume checks it for null, while SetupActivityAsync calls Finish on it when no
    /// store data arrives.
    /// </summary>
    class DropngoStoreDetailsFragment : AndroidX.Fragment.App.Fragment, IOnMapReadyCallback
    {
#region Private Properties
        /// <summary>
        /// Root view inflated in OnCreateView. Every FindViewById in FindControls searches under
        /// it, so it must be set before FindControls runs.
        /// </summary>
        private View fragmentView;
        /// <summary>
        /// Sub-title text, filled with the store name that comes from the arguments rather than
        /// from the fetched details.
        /// </summary>
        private TextView subTitileTextView;
        /// <summary>
        /// Heading of the weekly hours block, made visible only when the fetched store has Timings.
        /// </summary>
        private TextView textOpeningHours;

        /// <summary>
        /// Address views. Each is made visible and filled only when its matching field in the
        /// fetched store is not null or blank after trimming.
        /// </summary>
        private TextView textAddress1;
        private TextView textAddress2;
        private TextView textCity;
        private TextView textCounty;
        private TextView textPostCode;
        
        /// <summary>
        /// Weekday labels of the regular table. The label for today and its from and to cells are
        /// recoloured green in DisplayStoreDetails.
        /// </summary>
        private TextView textMon;
        private TextView textTue;
        private TextView textWed;
        private TextView textThu;
        private TextView textFri;
        private TextView textSat;
        private TextView textSun;

        /// <summary>
        /// Break row labels, made visible day by day only when that day has both a break start and
        /// a break end.
        /// </summary>
        private TextView textMonBreakTime;
        private TextView textTueBreakTime;
        private TextView textWedBreakTime;
        private TextView textThuBreakTime;
        private TextView textFriBreakTime;
        private TextView textSatBreakTime;
        private TextView textSunBreakTime;


        /// <summary>
        /// Holiday-table labels and holiday break labels. They are touched only when the fetched
        /// store has HolidayTimings.
        /// </summary>
        private TextView textHolidayMon;
        private TextView textHolidayTue;
        private TextView textHolidayWed;
        private TextView textHolidayThu;
        private TextView textHolidayFri;
        private TextView textHolidaySat;
        private TextView textHolidaySun;
        private TextView textHolidayMonBreakTime;
        private TextView textHolidayTueBreakTime;
        private TextView textHolidayWedBreakTime;
        private TextView textHolidayThuBreakTime;
        private TextView textHolidayFriBreakTime;
        private TextView textHolidaySatBreakTime;
        private TextView textHolidaySunBreakTime;

        /// <summary>
        /// Opening-time cells. Each holds the open time followed by a dash separator, a closed
        /// text, or a single space when the value is null.
        /// </summary>
        private TextView textMonFromHours;
        private TextView textTueFromHours;
        private TextView textWedFromHours;
        private TextView textThuFromHours;
        private TextView textFriFromHours;
        private TextView textSatFromHours;
        private TextView textSunFromHours;

        /// <summary>
        /// Closing-time cells. Each holds the close time, an empty string for a closed day, or a
        /// single space when the value is null.
        /// </summary>
        private TextView textMonToHours;
        private TextView textTueToHours;
        private TextView textWedToHours;
        private TextView textThuToHours;
        private TextView textFriToHours;
        private TextView textSatToHours;
        private TextView textSunToHours;

        /// <summary>
        /// Holiday opening-time cells, filled by the same rules as the regular cells but from
        /// HolidayTimings.
        /// </summary>
        private TextView textHolidayMonFromHours;
        private TextView textHolidayTueFromHours;
        private TextView textHolidayWedFromHours;
        private TextView textHolidayThuFromHours;
        private TextView textHolidayFriFromHours;
        private TextView textHolidaySatFromHours;
        private TextView textHolidaySunFromHours;

        /// <summary>
        /// Holiday closing-time cells, filled by the same rules as the regular closing cells.
        /// </summary>
        private TextView textHolidayMonToHours;
        private TextView textHolidayTueToHours;
        private TextView textHolidayWedToHours;
        private TextView textHolidayThuToHours;
        private TextView textHolidayFriToHours;
        private TextView textHolidaySatToHours;
        private TextView textHolidaySunToHours;

        /// <summary>
        /// Break start cells, written as a leading space, the start time and the dash separator.
        /// </summary>
        private TextView textMonFromHoursBreakTime;
        private TextView textTueFromHoursBreakTime;
        private TextView textWedFromHoursBreakTime;
        private TextView textThuFromHoursBreakTime;
        private TextView textFriFromHoursBreakTime;
        private TextView textSatFromHoursBreakTime;
        private TextView textSunFromHoursBreakTime;

        /// <summary>
        /// Break end cells, which hold the end time exactly as received.
        /// </summary>
        private TextView textMonToHoursBreakTime;
        private TextView textTueToHoursBreakTime;
        private TextView textWedToHoursBreakTime;
        private TextView textThuToHoursBreakTime;
        private TextView textFriToHoursBreakTime;
        private TextView textSatToHoursBreakTime;
        private TextView textSunToHoursBreakTime;

        /// <summary>
        /// Holiday break start cells, written only when HolidayBreakTimings has both ends for the
        /// day.
        /// </summary>
        private TextView textHolidayMonFromHoursBreakTime;
        private TextView textHolidayTueFromHoursBreakTime;
        private TextView textHolidayWedFromHoursBreakTime;
        private TextView textHolidayThuFromHoursBreakTime;
        private TextView textHolidayFriFromHoursBreakTime;
        private TextView textHolidaySatFromHoursBreakTime;
        private TextView textHolidaySunFromHoursBreakTime;

        /// <summary>
        /// Holiday break end cells.
        /// </summary>
        private TextView textHolidayMonToHoursBreakTime;
        private TextView textHolidayTueToHoursBreakTime;
        private TextView textHolidayWedToHoursBreakTime;
        private TextView textHolidayThuToHoursBreakTime;
        private TextView textHolidayFriToHoursBreakTime;
        private TextView textHolidaySatToHoursBreakTime;
        private TextView textHolidaySunToHoursBreakTime;

        /// <summary>
        /// Station name, station type and distance lines. They live in nearestStationLinearLayout,
        /// which is removed from the layout when the store gives no station.
        /// </summary>
        private TextView textNearestStation;
        private TextView textStationType;
        private TextView textDistanceToBranch;
        /// <summary>
        /// Shown when the repository raises ApplicationException. This class never sets its text,
        /// so the layout's text is what appears.
        /// </summary>
        private TextView textSearchMessage;
        /// <summary>
        /// Shown in place of the weekly table when every regular opening and closing value equals
        /// the closed resource text.
        /// </summary>
        private TextView tvOpeningHoursCommingSoon;
        private TextView textHolidayOpeningHours;

        /// <summary>
        /// Store photo. It is hidden at setup and receives the image load after the details arrive.
        /// </summary>
        private ImageView textStoreImage;

        /// <summary>
        /// Main container, made visible as soon as the repository call returns. Every Snackbar in
        /// this class is anchored to it.
        /// </summary>
        private LinearLayout mainLinearLayout;
        private LinearLayout nearestStationLinearLayout;
        private LinearLayout openingHoursLinearLayout;
        private LinearLayout holidayOpeningHoursLinearLayout;
        private LinearLayout subTitleBar;

        /// <summary>
        /// Made visible by RetrySearch and hidden at the end of every GetStoreDetails call, whether
        /// the fetch succeeded or failed.
        /// </summary>
        private ProgressBar progressBar;

        /// <summary>
        /// Continue button, made visible as the last step of DisplayStoreDetails. Its click handler
        /// is attached only while the fragment is resumed.
        /// </summary>
        private Button ContinueBtn;

        /// <summary>
        /// en-GB culture. Its number format parses the coordinate strings with a point as the
        /// decimal separator, whatever the device locale.
        /// </summary>
        private CultureInfo ukCulture;
        /// <summary>
        /// Wraps the Store deserialized from the StoreData argument. Its StoreId drives every fetch
        /// and retry, and its coordinates feed the marker placed in OnMapReady.
        /// </summary>
        private StoreDetails storeInfo;
        /// <summary>
        /// Full details returned by the repository, kept so the Continue click can hand them to
        /// checkout. It stays null until DisplayStoreDetails runs.
        /// </summary>
        private StoreDetailsData saveStoreDetails;

        /// <summary>
        /// Set only in OnMapReady. Until then AddMarker and DisplayStoreOnMap do nothing.
        /// </summary>
        private GoogleMap googleMap;
        private MapView mapView;
        /// <summary>
        /// Becomes true once a marker is added. Both marker paths check it, so the store gets at
        /// most one marker and one camera move.
        /// </summary>
        bool isMapDisplayed = false;
        /// <summary>
        /// Localized closed text, read in FindControls. Closed days show it outside the ES, IC and
        /// MX country codes.
        /// </summary>
        string redClosedText;
        ImageView subTitleBackImage;

        /// <summary>
        /// Host activity, used to set the toolbar title on resume and to close the screen when no
        /// store data is passed.
        /// </summary>
        public DropngoActivity objActvity;

#endregion

#region Lifecycle methods
        /// <summary>
        /// Base creation only. Views, data and map are all set up in OnCreateView.
        /// </summary>
        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);

            if (savedInstanceState == null)
            {
                savedInstanceState = Arguments;
            }
        }

        /// <summary>
        /// Builds the screen in a fixed order. Views come first because InitVariables and
        /// SetupActivityAsync use them, then the data fetch starts, then the map.
        /// SetupActivityAsync is not awaited, so it runs synchronously up to its first incomplete
        /// await, by which point storeInfo already holds the argument store. LoadMap then starts
        /// while the fetch is still pending, and the view is returned before any details arrive.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated without a parent view group. The fragment framework attaches the view this
            // method returns.
            fragmentView = inflater.Inflate(Resource.Layout.DropngoStoreDetailsLayout, null);

            // Must run before InitVariables and SetupActivityAsync, because SetupActivityAsync
            // immediately changes the visibility of textStoreImage and subTitleBackImage.
            FindControls();
            InitVariables();

            SetupActivityAsync();
            // Receives the same bundle that OnSaveInstanceState fills through mapView, so the map
            // can restore its own state.
            LoadMap(savedInstanceState);

            return fragmentView;

        }

        /// <summary>
        /// Sets the toolbar title through the host, forwards the resume to the MapView as the Maps
        /// API requires, and attaches the Continue handler. OnPause detaches that handler, so each
        /// resume leaves exactly one subscription.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            if (objActvity != null)
            {
                objActvity.setToolBarTitle(2);
            }
            // MapView needs each host lifecycle call forwarded to it. This is the resume half of
            // the pairs that follow.
            mapView.OnResume();

            if (ContinueBtn != null)
            {
                // Attached here rather than in FindControls so that OnPause can remove it again.
                // Adding it in both places would run the click twice.
                ContinueBtn.Click += OnContinueBtnClick;
            }
        }

        /// <summary>
        /// Mirror of OnResume. It pauses the map and detaches the Continue handler so the next
        /// resume does not add a second subscription.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
            mapView.OnPause();

            if (ContinueBtn != null)
            {
                ContinueBtn.Click -= OnContinueBtnClick;
            }
        }

        /// <summary>
        /// Opens the payment activity, then records in the shared checkout data the drop order
        /// type, the chosen store id and the fetched details. The store id comes from the argument
        /// store. saveStoreDetails is set by DisplayStoreDetails, which is also the step that makes
        /// this button visible.
        /// </summary>
        private void OnContinueBtnClick(object sender, EventArgs e)
        {
            var intent = new Intent(Activity.ApplicationContext, typeof(PaymentDetailsActivity));

            StartActivity(intent);

            // These writes happen after StartActivity has been called, all within the same click
            // handler on the UI thread.
            IxtaLialication.Current.CheckoutData.OrderType = EnumOrderType.Drop;
            IxtaLialication.Current.CheckoutData.DropStoreId = storeInfo.StoreInfo.StoreId;
            IxtaLialication.Current.CheckoutData.storeDetails = saveStoreDetails;
        }

        /// <summary>
        /// Forwards destruction to the MapView so it can release its map resources.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            mapView.OnDestroy();
        }

        /// <summary>
        /// Forwards the low-memory signal to the MapView.
        /// </summary>
        public override void OnLowMemory()
        {
            base.OnLowMemory();
            mapView.OnLowMemory();
        }

        /// <summary>
        /// Saves the map's state into the bundle that a later OnCreateView passes back to
        /// mapView.OnCreate through LoadMap.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            mapView.OnSaveInstanceState(outState);
        }
#endregion

#region my private methods
        /// <summary>
        /// Looks up every view once under fragmentView. Each id must exist in the layout, because
        /// FindViewById returns null for a missing id and that field would then fail on first use.
        /// </summary>
        private void FindControls()
        {
            // Sub-title bar, made visible only when the argument store has a name.
            subTitleBar = fragmentView.FindViewById<LinearLayout>(Resource.Id.sub_title_bar);
            mainLinearLayout = fragmentView.FindViewById<LinearLayout>(Resource.Id.liner_layout_store_detail);
            nearestStationLinearLayout = fragmentView.FindViewById<LinearLayout>(Resource.Id.nearest_station_linear_layout);
            // Container of the weekly hours table. It is hidden when the store is treated as
            // having no open days.
            openingHoursLinearLayout = fragmentView.FindViewById<LinearLayout>(Resource.Id.store_details_open_hours_linear_layout);
            // Container of the holiday table. It is hidden when the store has no HolidayTimings.
            holidayOpeningHoursLinearLayout = fragmentView.FindViewById<LinearLayout>(Resource.Id.store_details_holiday_hours_linear_layout);
            tvOpeningHoursCommingSoon = fragmentView.FindViewById<TextView>(Resource.Id.tvOpeningHoursCommingSoon);
            subTitleBackImage = fragmentView.FindViewById<ImageView>(Resource.Id.sub_title_back_imag);
            progressBar = fragmentView.FindViewById<ProgressBar>(Resource.Id.storeDetailsProgressBar);

            subTitileTextView = fragmentView.FindViewById<TextView>(Resource.Id.sub_title_textview);
            textSearchMessage = fragmentView.FindViewById<TextView>(Resource.Id.text_search_message);
            textAddress1 = fragmentView.FindViewById<TextView>(Resource.Id.address_line1);
            textAddress2 = fragmentView.FindViewById<TextView>(Resource.Id.address_line2);
            textCity = fragmentView.FindViewById<TextView>(Resource.Id.city);
            textCounty = fragmentView.FindViewById<TextView>(Resource.Id.county);
            textPostCode = fragmentView.FindViewById<TextView>(Resource.Id.text_post_code);
            textOpeningHours = fragmentView.FindViewById<TextView>(Resource.Id.store_details_open_hours_text);
            textHolidayOpeningHours = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_hours_text);

            textMon = fragmentView.FindViewById<TextView>(Resource.Id.store_details_mon_text);
            textTue = fragmentView.FindViewById<TextView>(Resource.Id.store_details_tue_text);
            textWed = fragmentView.FindViewById<TextView>(Resource.Id.store_details_wed_text);
            textThu = fragmentView.FindViewById<TextView>(Resource.Id.store_details_thu_text);
            textFri = fragmentView.FindViewById<TextView>(Resource.Id.store_details_fri_text);
            textSat = fragmentView.FindViewById<TextView>(Resource.Id.store_details_sat_text);
            textSun = fragmentView.FindViewById<TextView>(Resource.Id.store_details_sun_text);

            textHolidayMon = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_mon_text);
            textHolidayTue = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_tue_text);
            textHolidayWed = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_wed_text);
            textHolidayThu = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_thu_text);
            textHolidayFri = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_fri_text);
            textHolidaySat = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_sat_text);
            textHolidaySun = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_sun_text);

            textMonFromHours = fragmentView.FindViewById<TextView>(Resource.Id.store_details_mon_from_hours_text);
            textTueFromHours = fragmentView.FindViewById<TextView>(Resource.Id.store_details_tue_from_hours_text);
            textWedFromHours = fragmentView.FindViewById<TextView>(Resource.Id.store_details_wed_from_hours_text);
            textThuFromHours = fragmentView.FindViewById<TextView>(Resource.Id.store_details_thu_from_hours_text);
            textFriFromHours = fragmentView.FindViewById<TextView>(Resource.Id.store_details_fri_from_hours_text);
            textSatFromHours = fragmentView.FindViewById<TextView>(Resource.Id.store_details_sat_from_hours_text);
            textSunFromHours = fragmentView.FindViewById<TextView>(Resource.Id.store_details_sun_from_hours_text);

            textMonToHours = fragmentView.FindViewById<TextView>(Resource.Id.store_details_mon_to_hours_text);
            textTueToHours = fragmentView.FindViewById<TextView>(Resource.Id.store_details_tue_to_hours_text);
            textWedToHours = fragmentView.FindViewById<TextView>(Resource.Id.store_details_wed_to_hours_text);
            textThuToHours = fragmentView.FindViewById<TextView>(Resource.Id.store_details_thu_to_hours_text);
            textFriToHours = fragmentView.FindViewById<TextView>(Resource.Id.store_details_fri_to_hours_text);
            textSatToHours = fragmentView.FindViewById<TextView>(Resource.Id.store_details_sat_to_hours_text);
            textSunToHours = fragmentView.FindViewById<TextView>(Resource.Id.store_details_sun_to_hours_text);

            textHolidayMonFromHours = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_mon_from_hours_text);
            textHolidayTueFromHours = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_tue_from_hours_text);
            textHolidayWedFromHours = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_wed_from_hours_text);
            textHolidayThuFromHours = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_thu_from_hours_text);
            textHolidayFriFromHours = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_fri_from_hours_text);
            textHolidaySatFromHours = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_sat_from_hours_text);
            textHolidaySunFromHours = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_sun_from_hours_text);

            textHolidayMonToHours = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_mon_to_hours_text);
            textHolidayTueToHours = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_tue_to_hours_text);
            textHolidayWedToHours = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_wed_to_hours_text);
            textHolidayThuToHours = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_thu_to_hours_text);
            textHolidayFriToHours = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_fri_to_hours_text);
            textHolidaySatToHours = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_sat_to_hours_text);
            textHolidaySunToHours = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_sun_to_hours_text);

            textMonBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_mon_break_time);
            textTueBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_tue_break_time);
            textWedBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_wed_break_time);
            textThuBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_thu_break_time);
            textFriBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_fri_break_time);
            textSatBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_sat_break_time);
            textSunBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_sun_break_time);

            textHolidayMonBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_mon_break_time);
            textHolidayTueBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_tue_break_time);
            textHolidayWedBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_wed_break_time);
            textHolidayThuBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_thu_break_time);
            textHolidayFriBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_fri_break_time);
            textHolidaySatBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_sat_break_time);
            textHolidaySunBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_sun_break_time);

            textMonFromHoursBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_mon_from_hours_break_time);
            textTueFromHoursBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_tue_from_hours_break_time);
            textWedFromHoursBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_wed_from_hours_break_time);
            textThuFromHoursBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_thu_from_hours_break_time);
            textFriFromHoursBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_fri_from_hours_break_time);
            textSatFromHoursBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_sat_from_hours_break_time);
            textSunFromHoursBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_sun_from_hours_break_time);

            textMonToHoursBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_mon_to_hours_break_time);
            textTueToHoursBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_tue_to_hours_break_time);
            textWedToHoursBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_wed_to_hours_break_time);
            textThuToHoursBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_thu_to_hours_break_time);
            textFriToHoursBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_fri_to_hours_break_time);
            textSatToHoursBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_sat_to_hours_break_time);
            textSunToHoursBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_sun_to_hours_break_time);

            textHolidayMonFromHoursBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_mon_from_hours_break_time);
            textHolidayTueFromHoursBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_tue_from_hours_break_time);
            textHolidayWedFromHoursBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_wed_from_hours_break_time);
            textHolidayThuFromHoursBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_thu_from_hours_break_time);
            textHolidayFriFromHoursBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_fri_from_hours_break_time);
            textHolidaySatFromHoursBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_sat_from_hours_break_time);
            textHolidaySunFromHoursBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_sun_from_hours_break_time);

            textHolidayMonToHoursBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_mon_to_hours_break_time);
            textHolidayTueToHoursBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_tue_to_hours_break_time);
            textHolidayWedToHoursBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_wed_to_hours_break_time);
            textHolidayThuToHoursBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_thu_to_hours_break_time);
            textHolidayFriToHoursBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_fri_to_hours_break_time);
            textHolidaySatToHoursBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_sat_to_hours_break_time);
            textHolidaySunToHoursBreakTime = fragmentView.FindViewById<TextView>(Resource.Id.store_details_holiday_sun_to_hours_break_time);

            textNearestStation = fragmentView.FindViewById<TextView>(Resource.Id.store_details_nearest_station_text);
            textStationType = fragmentView.FindViewById<TextView>(Resource.Id.store_details_station_type_text);
            textDistanceToBranch = fragmentView.FindViewById<TextView>(Resource.Id.store_details_distance_to_branch_text);

            textStoreImage = fragmentView.FindViewById<ImageView>(Resource.Id.store_details_image);

            // Needs the attached Activity to resolve the resource, so it is read here rather than
            // in a field initializer.
            redClosedText = Common.GetStringResource(Activity, Resource.String.text_closed);

            // Map view. Its lifecycle calls are forwarded in the overrides above, and LoadMap asks
            // it for the map.
            mapView = fragmentView.FindViewById<MapView>(Resource.Id.map);
            ContinueBtn = fragmentView.FindViewById<Button>(Resource.Id.continueStoreBtn);
           
        }

        /// <summary>
        /// Sets the parsing culture and a placeholder store. Both are replaced or used before any
        /// fetch result is handled.
        /// </summary>
        private void InitVariables()
        {
            // A point is the decimal separator here, so "51.5074" parses to 51.5074 even on
            // devices whose locale writes decimals with a comma.
            ukCulture = new System.Globalization.CultureInfo("en-GB");
            // Placeholder only. SetupActivityAsync replaces it with the store described by the
            // arguments.
            storeInfo = new StoreDetails();
        }

        /// <summary>
        /// Reads the StoreData JSON argument, keeps the store it describes, and fetches the full
        /// details for that store's id. The fragment is expected to be created with an arguments
        /// bundle. When the StoreData text is missing or empty, the host activity is finished and
        /// nothing is fetched.
        /// </summary>
        private async Task SetupActivityAsync()
        {
            //Solve image recovery issue after change multime orientation
            textStoreImage.Visibility = ViewStates.Gone;
            // Set to invisible rather than gone, so the back image keeps its space in the
            // sub-title bar.
            subTitleBackImage.Visibility = ViewStates.Invisible;

            // A missing key yields null, which the ?? turns into an empty string, so the single
            // check below covers both cases.
            var data = Arguments.GetString("StoreData") ?? "";

            if (string.IsNullOrEmpty(data))
            {
                // Closes the whole host screen, because there is no store to show. The return
                // stops any fetch from starting.
                objActvity.Finish();
                return;
            }
            // The argument JSON must deserialize into Store. Its StoreId, name and coordinates are
            // used by the fetch, the title and OnMapReady.
            Store m = JsonConvert.DeserializeObject<Store>(data);
            storeInfo = new StoreDetails() { StoreInfo = m };

            if (storeInfo != null)
            {
                // Awaited here but not by the caller, so OnCreateView has already returned when
                // the details arrive.
                await GetStoreDetails(storeInfo.StoreInfo.StoreId);
            }
        }

        /// <summary>
        /// Passes the saved state to the MapView and requests the map. OnMapReady is called back
        /// later, so googleMap stays null until then. An exception here is only tracked, which
        /// leaves the screen without a map while the details still load.
        /// </summary>
        private void LoadMap(Bundle savedInstanceState)
        {
            try
            {
                mapView.OnCreate(savedInstanceState);
                mapView.GetMapAsync(this);
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
            }
        }

        /// <summary>
        /// Retry action behind every Snackbar in this class. It shows the progress bar and
        /// refetches the same store id. GetStoreDetails catches its own failures and hides the bar;
        /// this outer catch swallows anything else, because an async void method has no caller to
        /// report to.
        /// </summary>
        private async void RetrySearch()
        {
            try
            {
                // Made visible before the fetch. GetStoreDetails hides it again on every path.
                progressBar.Visibility = ViewStates.Visible;
                await GetStoreDetails(storeInfo.StoreInfo.StoreId);
            } catch (Exception)
            {
                //Nothing happen
            }
        }

#region Communicate method from services
        /// <summary>
        /// Fetches the details and displays them. The catch blocks cover exceptions from the fetch
        /// and from DisplayStoreDetails alike. The specific exception types must stay ahead of the
        /// general Exception, or they would never be reached.
        /// </summary>
        private async Task GetStoreDetails(int storeId)
        {
            var error = "";
            try
            {
                // storeId comes from the argument store, both on the first load and on each retry.
                var storeDetails = await StoreRepository.GetStoreDetails(storeId);
                // Revealed before displaying, so the container is visible even if
                // DisplayStoreDetails fails part way, and so a Snackbar has a shown anchor.
                mainLinearLayout.Visibility = ViewStates.Visible;
                await DisplayStoreDetails(storeDetails, storeId);   
            }
            catch (TimeoutException ex)
            {
                // A timeout shows the resource text for a 503 error. The indefinite Snackbar stays
                // until it is dismissed or its Retry is used.
                Common.TrackError(ex);
                error = Common.GetStringResource(Activity, Resource.String.http_503);
                Snackbar.Make(mainLinearLayout, error, Snackbar.LengthIndefinite)
                    .SetAction(Common.GetStringResource(Activity, Resource.String.text_retry), v => { RetrySearch(); })
                    .Show();
            }
            catch (WebException wex)
            {
                // When the device is offline, CheckNetworkConnection has already shown its own
                // no-internet Snackbar with a Retry action. In that case this branch adds nothing;
                // only the online case tracks the error and shows the not-found message.
                if (await CheckNetworkConnection())
                {
                    Common.TrackError(wex);
                    error = Common.GetStringResource(Activity, Resource.String.http_err_404);
                    Snackbar.Make(mainLinearLayout, error, Snackbar.LengthIndefinite)
                        .SetAction(Common.GetStringResource(Activity, Resource.String.text_retry), v => { RetrySearch(); })
                        .Show();
                }
            }
            catch (ApplicationException ex)
            {
                // Handled without a Snackbar or a retry: the search message view is shown instead,
                // and the exception message is kept only in the local variable.
                Common.TrackError(ex);
                error = ex.Message;
                textSearchMessage.Visibility = ViewStates.Visible;
            }
            catch (Exception ex)
            {
                // Any other failure, including one thrown while DisplayStoreDetails fills the
                // views, shows the generic fetch-failed message with a Retry action.
                Common.TrackError(ex);
                error = Common.GetStringResource(Activity, Resource.String.err_fetch_fail);
                Snackbar.Make(mainLinearLayout, error, Snackbar.LengthIndefinite)
                    .SetAction(Common.GetStringResource(Activity, Resource.String.text_retry), v => { RetrySearch(); })
                    .Show();
            }
            // Runs after every path above, because none of the catches rethrows. This hides the
            // bar that RetrySearch showed.
            progressBar.Visibility = ViewStates.Invisible;
        }

        /// <summary>
        /// Fills the screen from one fetched result in this order: photo URL, saved copy, title,
        /// address, today's highlight, weekly hours, break hours, holiday hours, station, marker,
        /// photo load and the Continue button. storeDetails and its Store must be non-null. An
        /// exception at any step stops the later steps and lands in the catches of GetStoreDetails,
        /// which leaves the Continue button in whatever state it was.
        /// </summary>
        private async Task DisplayStoreDetails(StoreDetailsData storeDetails, int branchID)
#endregion
        {
            // Fallback photo, used when the store lists no usable image URL.
            string imageUrl = "https://m.shop.example/images/DefaultPress.jpg";
            // Resource text that marks a day as closed. The timing values are lowercased before
            // being compared with it, while this text is compared exactly as read.
            string strClose = Common.GetStringResource(Activity, Resource.String.open_hours_closed);

            // Only the first URL is used. An empty list keeps the fallback photo.
            if (storeDetails.Store.StoreImageUrls != null && storeDetails.Store.StoreImageUrls.Any() && !string.IsNullOrEmpty(storeDetails.Store.StoreImageUrls[0]))
            {
                // For example, with the list ["a.jpg", "b.jpg"] only a.jpg is loaded. A list whose
                // first entry is empty keeps the fallback photo, even if later entries are set.
                imageUrl = storeDetails.Store.StoreImageUrls[0];
            }

            // Kept for the Continue click, which copies it into the checkout data. It is
            // overwritten on every successful retry.
            saveStoreDetails = storeDetails;

            // The title uses the argument store's name, not the fetched one. An empty name leaves
            // the sub-title bar in its layout state.
            if (!string.IsNullOrEmpty(storeInfo.StoreInfo.StoreName))
            {
                subTitleBar.Visibility = ViewStates.Visible;
                // Html.FromHtml renders the name's entities and tags, so a name containing &amp;
                // shows as an ampersand.
                subTitileTextView.SetText(Html.FromHtml(storeInfo.StoreInfo.StoreName), TextView.BufferType.Normal);
            }
            // A null or blank AddressLine1, AddressLine2, City, County or Postcode is skipped,
            // and its view keeps the layout default.
            if (!string.IsNullOrEmpty(storeDetails.Store.AddressLine1?.Trim()))
            {
                textAddress1.Visibility = ViewStates.Visible;
                textAddress1.SetText(Html.FromHtml(storeDetails.Store.AddressLine1), TextView.BufferType.Normal);
            }
            if (!string.IsNullOrEmpty(storeDetails.Store.AddressLine2?.Trim()))
            {
                textAddress2.Visibility = ViewStates.Visible;
                textAddress2.SetText(Html.FromHtml(storeDetails.Store.AddressLine2), TextView.BufferType.Normal);
            }
            if (!string.IsNullOrEmpty(storeDetails.Store.City?.Trim()))
            {
                textCity.Visibility = ViewStates.Visible;
                textCity.SetText(Html.FromHtml(storeDetails.Store.City), TextView.BufferType.Normal);
            }
            if (!string.IsNullOrEmpty(storeDetails.Store.County?.Trim()))
            {
                textCounty.Visibility = ViewStates.Visible;
                textCounty.SetText(Html.FromHtml(storeDetails.Store.County), TextView.BufferType.Normal);
            }
            if (!string.IsNullOrEmpty(storeDetails.Store.Postcode?.Trim()))
            {
                textPostCode.Visibility = ViewStates.Visible;
                textPostCode.SetText(Html.FromHtml(storeDetails.Store.Postcode), TextView.BufferType.Normal);
            }
            // DateTime.Today is the device's local date. The switch lists six days, so the default
            // branch is reached only on Sunday. For example, on a Wednesday the Wed label and its
            // from and to cells turn green, RGB 64,176,0, and the other days keep their layout
            // colour.
            switch (System.DateTime.Today.DayOfWeek)
            {
                case System.DayOfWeek.Monday:
                    textMon.SetTextColor(Color.Rgb(64, 176, 0));//green
                    textMonFromHours.SetTextColor(Color.Rgb(64, 176, 0));
                    textMonToHours.SetTextColor(Color.Rgb(64, 176, 0));
                    break;
                case System.DayOfWeek.Tuesday:
                    textTue.SetTextColor(Color.Rgb(64, 176, 0));
                    textTueFromHours.SetTextColor(Color.Rgb(64, 176, 0));
                    textTueToHours.SetTextColor(Color.Rgb(64, 176, 0));
                    break;
                case System.DayOfWeek.Wednesday:
                    textWed.SetTextColor(Color.Rgb(64, 176, 0));
                    textWedFromHours.SetTextColor(Color.Rgb(64, 176, 0));
                    textWedToHours.SetTextColor(Color.Rgb(64, 176, 0));
                    break;
                case System.DayOfWeek.Thursday:
                    textThu.SetTextColor(Color.Rgb(64, 176, 0));
                    textThuFromHours.SetTextColor(Color.Rgb(64, 176, 0));
                    textThuToHours.SetTextColor(Color.Rgb(64, 176, 0));
                    break;
                case System.DayOfWeek.Friday:
                    textFri.SetTextColor(Color.Rgb(64, 176, 0));
                    textFriFromHours.SetTextColor(Color.Rgb(64, 176, 0));
                    textFriToHours.SetTextColor(Color.Rgb(64, 176, 0));
                    break;
                case System.DayOfWeek.Saturday:
                    textSat.SetTextColor(Color.Rgb(64, 176, 0));
                    textSatFromHours.SetTextColor(Color.Rgb(64, 176, 0));
                    textSatToHours.SetTextColor(Color.Rgb(64, 176, 0));
                    break;
                default:
                    textSun.SetTextColor(Color.Rgb(64, 176, 0));
                    textSunFromHours.SetTextColor(Color.Rgb(64, 176, 0));
                    textSunToHours.SetTextColor(Color.Rgb(64, 176, 0));
                    break;
            }


            // The store counts as having no open days only when all fourteen regular values equal
            // the closed text; see isStoreOpen. In that case the coming-soon text replaces the
            // weekly table. Because the break and holiday sections sit inside the else branch,
            // they are skipped as well.
            if (storeDetails.Store.Timings != null && !isStoreOpen(storeDetails))
            {
                tvOpeningHoursCommingSoon.Visibility = ViewStates.Visible;
                openingHoursLinearLayout.Visibility = ViewStates.Gone;
            }
            else
            {
                // isStoreOpen above is only called when Timings is set, so a null Timings
                // reaches this check and skips the weekly hours.
                if (storeDetails.Store.Timings != null)
                {
                    openingHoursLinearLayout.Visibility = ViewStates.Visible;

                    textOpeningHours.Visibility = ViewStates.Visible;

                    // For the ES, IC and MX country codes a closed day shows the fixed uppercase
                    // text CERRADO. Every other country shows the resource text in redClosedText.
                    if (IxtaLialication.Current.CountryCode == "ES" || IxtaLialication.Current.CountryCode == "IC" || IxtaLialication.Current.CountryCode == "MX")
                    {
                        // Worked example: Open.Monday "09:00" gives " 09:00    -    ", so the from
                        // cell ends with the dash and the to cell completes the range. A null
                        // value gives a single space. A value whose lowercase form equals strClose
                        // gives the closed text instead. Open must be non-null, because its fields
                        // are read directly.
                        textMonFromHours.Text = storeDetails.Store.Timings.Open.Monday == null ? " " : (storeDetails.Store.Timings.Open.Monday.ToLower() != strClose ? " " + storeDetails.Store.Timings.Open.Monday + "    -    " : " CERRADO");
                        textTueFromHours.Text = storeDetails.Store.Timings.Open.Tuesday == null ? " " : (storeDetails.Store.Timings.Open.Tuesday.ToLower() != strClose ? " " + storeDetails.Store.Timings.Open.Tuesday + "    -    " : " CERRADO");
                        textWedFromHours.Text = storeDetails.Store.Timings.Open.Wednesday == null ? " " : (storeDetails.Store.Timings.Open.Wednesday.ToLower() != strClose ? " " + storeDetails.Store.Timings.Open.Wednesday + "    -    " : " CERRADO");
                        textThuFromHours.Text = storeDetails.Store.Timings.Open.Thursday == null ? " " : (storeDetails.Store.Timings.Open.Thursday.ToLower() != strClose ? " " + storeDetails.Store.Timings.Open.Thursday + "    -    " : " CERRADO");
                        textFriFromHours.Text = storeDetails.Store.Timings.Open.Friday == null ? " " : (storeDetails.Store.Timings.Open.Friday.ToLower() != strClose ? " " + storeDetails.Store.Timings.Open.Friday + "    -    " : " CERRADO");
                        textSatFromHours.Text = storeDetails.Store.Timings.Open.Saturday == null ? " " : (storeDetails.Store.Timings.Open.Saturday.ToLower() != strClose ? " " + storeDetails.Store.Timings.Open.Saturday + "    -    " : " CERRADO");
                        textSunFromHours.Text = storeDetails.Store.Timings.Open.Sunday == null ? " " : (storeDetails.Store.Timings.Open.Sunday.ToLower() != strClose ? " " + storeDetails.Store.Timings.Open.Sunday + "    -    " : " CERRADO");
                    }
                    else
                    {
                        // The same three outcomes as the branch above, with redClosedText as the
                        // closed text.
                        textMonFromHours.Text = storeDetails.Store.Timings.Open.Monday == null ? " " : (storeDetails.Store.Timings.Open.Monday.ToLower() != strClose ? " " + storeDetails.Store.Timings.Open.Monday + "    -    " : " " + redClosedText);
                        textTueFromHours.Text = storeDetails.Store.Timings.Open.Tuesday == null ? " " : (storeDetails.Store.Timings.Open.Tuesday.ToLower() != strClose ? " " + storeDetails.Store.Timings.Open.Tuesday + "    -    " : " " + redClosedText);
                        textWedFromHours.Text = storeDetails.Store.Timings.Open.Wednesday == null ? " " : (storeDetails.Store.Timings.Open.Wednesday.ToLower() != strClose ? " " + storeDetails.Store.Timings.Open.Wednesday + "    -    " : " " + redClosedText);
                        textThuFromHours.Text = storeDetails.Store.Timings.Open.Thursday == null ? " " : (storeDetails.Store.Timings.Open.Thursday.ToLower() != strClose ? " " + storeDetails.Store.Timings.Open.Thursday + "    -    " : " " + redClosedText);
                        textFriFromHours.Text = storeDetails.Store.Timings.Open.Friday == null ? " " : (storeDetails.Store.Timings.Open.Friday.ToLower() != strClose ? " " + storeDetails.Store.Timings.Open.Friday + "    -    " : " " + redClosedText);
                        textSatFromHours.Text = storeDetails.Store.Timings.Open.Saturday == null ? " " : (storeDetails.Store.Timings.Open.Saturday.ToLower() != strClose ? " " + storeDetails.Store.Timings.Open.Saturday + "    -    " : " " + redClosedText);
                        textSunFromHours.Text = storeDetails.Store.Timings.Open.Sunday == null ? " " : (storeDetails.Store.Timings.Open.Sunday.ToLower() != strClose ? " " + storeDetails.Store.Timings.Open.Sunday + "    -    " : " " + redClosedText);
                    }
                    // Close values are shown as received, an empty string for a closed day so the
                    // closed text in the from cell stands alone, or a space when null. For
                    // example, Close.Monday "17:30" with Open.Monday "09:00" reads " 09:00    -
                    // 17:30" across the two cells.
                    textMonToHours.Text = storeDetails.Store.Timings.Close.Monday == null ? " " : (storeDetails.Store.Timings.Close.Monday.ToLower() != strClose ? storeDetails.Store.Timings.Close.Monday : "");
                    textTueToHours.Text = storeDetails.Store.Timings.Close.Tuesday == null ? " " : (storeDetails.Store.Timings.Close.Tuesday.ToLower() != strClose ? storeDetails.Store.Timings.Close.Tuesday : "");
                    textWedToHours.Text = storeDetails.Store.Timings.Close.Wednesday == null ? " " : (storeDetails.Store.Timings.Close.Wednesday.ToLower() != strClose ? storeDetails.Store.Timings.Close.Wednesday : "");
                    textThuToHours.Text = storeDetails.Store.Timings.Close.Thursday == null ? " " : (storeDetails.Store.Timings.Close.Thursday.ToLower() != strClose ? storeDetails.Store.Timings.Close.Thursday : "");
                    textFriToHours.Text = storeDetails.Store.Timings.Close.Friday == null ? " " : (storeDetails.Store.Timings.Close.Friday.ToLower() != strClose ? storeDetails.Store.Timings.Close.Friday : "");
                    textSatToHours.Text = storeDetails.Store.Timings.Close.Saturday == null ? " " : (storeDetails.Store.Timings.Close.Saturday.ToLower() != strClose ? storeDetails.Store.Timings.Close.Saturday : "");
                    textSunToHours.Text = storeDetails.Store.Timings.Close.Sunday == null ? " " : (storeDetails.Store.Timings.Close.Sunday.ToLower() != strClose ? storeDetails.Store.Timings.Close.Sunday : "");
                }

                // Break rows are handled only when BreakTimings is set. Starts and Ends must then
                // be non-null, because their day fields are read directly.
                if (storeDetails.Store.BreakTimings != null)
                {
                    // A day's break row appears only when both its start and its end are
                    // non-empty. For example, Starts.Monday "13:00" with Ends.Monday "14:00" shows
                    // " 13:00    -    " and "14:00". When either side is missing, all three views
                    // keep their layout visibility.
                    if ((!string.IsNullOrEmpty(storeDetails.Store.BreakTimings.Starts.Monday)) && (!string.IsNullOrEmpty(storeDetails.Store.BreakTimings.Ends.Monday)))
                    {
                        textMonBreakTime.Visibility = ViewStates.Visible;
                        textMonFromHoursBreakTime.Visibility = ViewStates.Visible;
                        textMonToHoursBreakTime.Visibility = ViewStates.Visible;
                        textMonToHoursBreakTime.Text = storeDetails.Store.BreakTimings.Ends.Monday;
                        textMonFromHoursBreakTime.Text = " " + storeDetails.Store.BreakTimings.Starts.Monday + "    -    ";
                    }
                    if ((!string.IsNullOrEmpty(storeDetails.Store.BreakTimings.Starts.Tuesday)) && (!string.IsNullOrEmpty(storeDetails.Store.BreakTimings.Ends.Tuesday)))
                    {
                        textTueBreakTime.Visibility = ViewStates.Visible;
                        textTueFromHoursBreakTime.Visibility = ViewStates.Visible;
                        textTueToHoursBreakTime.Visibility = ViewStates.Visible;
                        textTueToHoursBreakTime.Text = storeDetails.Store.BreakTimings.Ends.Tuesday;
                        textTueFromHoursBreakTime.Text = " " + storeDetails.Store.BreakTimings.Starts.Tuesday + "    -    ";
                    }

                    if ((!string.IsNullOrEmpty(storeDetails.Store.BreakTimings.Starts.Wednesday)) && (!string.IsNullOrEmpty(storeDetails.Store.BreakTimings.Ends.Wednesday)))
                    {
                        textWedBreakTime.Visibility = ViewStates.Visible;
                        textWedFromHoursBreakTime.Visibility = ViewStates.Visible;
                        textWedToHoursBreakTime.Visibility = ViewStates.Visible;
                        textWedToHoursBreakTime.Text = storeDetails.Store.BreakTimings.Ends.Wednesday;
                        textWedFromHoursBreakTime.Text = " " + storeDetails.Store.BreakTimings.Starts.Wednesday + "    -    ";
                    }

                    if ((!string.IsNullOrEmpty(storeDetails.Store.BreakTimings.Starts.Thursday)) && (!string.IsNullOrEmpty(storeDetails.Store.BreakTimings.Ends.Thursday)))
                    {
                        textThuBreakTime.Visibility = ViewStates.Visible;
                        textThuFromHoursBreakTime.Visibility = ViewStates.Visible;
                        textThuToHoursBreakTime.Visibility = ViewStates.Visible;
                        textThuToHoursBreakTime.Text = storeDetails.Store.BreakTimings.Ends.Thursday;
                        textThuFromHoursBreakTime.Text = " " + storeDetails.Store.BreakTimings.Starts.Thursday + "    -    ";

                    }
                    if ((!string.IsNullOrEmpty(storeDetails.Store.BreakTimings.Starts.Friday)) && (!string.IsNullOrEmpty(storeDetails.Store.BreakTimings.Ends.Friday)))
                    {
                        textFriBreakTime.Visibility = ViewStates.Visible;
                        textFriFromHoursBreakTime.Visibility = ViewStates.Visible;
                        textFriToHoursBreakTime.Visibility = ViewStates.Visible;
                        textFriToHoursBreakTime.Text = storeDetails.Store.BreakTimings.Ends.Friday;
                        textFriFromHoursBreakTime.Text = " " + storeDetails.Store.BreakTimings.Starts.Friday + "    -    ";

                    }
                    if ((!string.IsNullOrEmpty(storeDetails.Store.BreakTimings.Starts.Saturday)) && (!string.IsNullOrEmpty(storeDetails.Store.BreakTimings.Ends.Saturday)))
                    {
                        textSatBreakTime.Visibility = ViewStates.Visible;
                        textSatFromHoursBreakTime.Visibility = ViewStates.Visible;
                        textSatToHoursBreakTime.Visibility = ViewStates.Visible;
                        textSatToHoursBreakTime.Text = storeDetails.Store.BreakTimings.Ends.Saturday;
                        textSatFromHoursBreakTime.Text = " " + storeDetails.Store.BreakTimings.Starts.Saturday + "    -    ";
                    }

                    if ((!string.IsNullOrEmpty(storeDetails.Store.BreakTimings.Starts.Sunday)) && (!string.IsNullOrEmpty(storeDetails.Store.BreakTimings.Ends.Sunday)))
                    {
                        textSunBreakTime.Visibility = ViewStates.Visible;
                        textSunFromHoursBreakTime.Visibility = ViewStates.Visible;
                        textSunToHoursBreakTime.Visibility = ViewStates.Visible;
                        textSunToHoursBreakTime.Text = storeDetails.Store.BreakTimings.Ends.Sunday;
                        textSunFromHoursBreakTime.Text = " " + storeDetails.Store.BreakTimings.Starts.Sunday + "    -    ";
                    }
                }

                // The holiday block runs only when HolidayTimings exists. Today's row in the
                // holiday table is highlighted by the same day switch used for the regular table.
                if (storeDetails.Store.HolidayTimings != null)
                {
                    switch (System.DateTime.Today.DayOfWeek)
                    {
                        case System.DayOfWeek.Monday:

                            textHolidayMon.SetTextColor(Color.Rgb(64, 176, 0));//green
                            textHolidayMonFromHours.SetTextColor(Color.Rgb(64, 176, 0));
                            textHolidayMonToHours.SetTextColor(Color.Rgb(64, 176, 0));
                            break;
                        case System.DayOfWeek.Tuesday:
                            textHolidayTue.SetTextColor(Color.Rgb(64, 176, 0));
                            textHolidayTueFromHours.SetTextColor(Color.Rgb(64, 176, 0));
                            textHolidayTueToHours.SetTextColor(Color.Rgb(64, 176, 0));
                            break;
                        case System.DayOfWeek.Wednesday:
                            textHolidayWed.SetTextColor(Color.Rgb(64, 176, 0));
                            textHolidayWedFromHours.SetTextColor(Color.Rgb(64, 176, 0));
                            textHolidayWedToHours.SetTextColor(Color.Rgb(64, 176, 0));
                            break;
                        case System.DayOfWeek.Thursday:
                            textHolidayThu.SetTextColor(Color.Rgb(64, 176, 0));
                            textHolidayThuFromHours.SetTextColor(Color.Rgb(64, 176, 0));
                            textHolidayThuToHours.SetTextColor(Color.Rgb(64, 176, 0));
                            break;
                        case System.DayOfWeek.Friday:
                            textHolidayFri.SetTextColor(Color.Rgb(64, 176, 0));
                            textHolidayFriFromHours.SetTextColor(Color.Rgb(64, 176, 0));
                            textHolidayFriToHours.SetTextColor(Color.Rgb(64, 176, 0));
                            break;
                        case System.DayOfWeek.Saturday:
                            textHolidaySat.SetTextColor(Color.Rgb(64, 176, 0));
                            textHolidaySatFromHours.SetTextColor(Color.Rgb(64, 176, 0));
                            textHolidaySatToHours.SetTextColor(Color.Rgb(64, 176, 0));
                            break;
                        default:
                            textHolidaySun.SetTextColor(Color.Rgb(64, 176, 0));
                            textHolidaySunFromHours.SetTextColor(Color.Rgb(64, 176, 0));
                            textHolidaySunToHours.SetTextColor(Color.Rgb(64, 176, 0));
                            break;
                    }

                    // Both the container and its heading are made visible, because the else branch
                    // below removes both of them.
                    holidayOpeningHoursLinearLayout.Visibility = ViewStates.Visible;

                    textHolidayOpeningHours.Visibility = ViewStates.Visible;

                    // With HolidayName "Easter" the heading reads "Easter " followed by the
                    // holiday-hours resource text. Without a name, only the resource text is
                    // shown.
                    if (!string.IsNullOrEmpty(storeDetails.Store.HolidayName))
                    {
                        textHolidayOpeningHours.Text = storeDetails.Store.HolidayName + " " + Common.GetStringResource(Activity, Resource.String.text_holiday_hours);
                    }
                    else
                    {
                        textHolidayOpeningHours.Text = Common.GetStringResource(Activity, Resource.String.text_holiday_hours);
                    }

                    // Same three country codes as in the regular table, but the holiday table
                    // writes the fixed lowercase text " cerrado" for closed days.
                    if (IxtaLialication.Current.CountryCode == "ES" || IxtaLialication.Current.CountryCode == "IC" || IxtaLialication.Current.CountryCode == "MX")
                    {
                        textHolidayMonFromHours.Text = storeDetails.Store.HolidayTimings.Open.Monday == null ? " " : (storeDetails.Store.HolidayTimings.Open.Monday.ToLower() != strClose ? " " + storeDetails.Store.HolidayTimings.Open.Monday + "    -    " : " cerrado");
                        textHolidayTueFromHours.Text = storeDetails.Store.HolidayTimings.Open.Tuesday == null ? " " : (storeDetails.Store.HolidayTimings.Open.Tuesday.ToLower() != strClose ? " " + storeDetails.Store.HolidayTimings.Open.Tuesday + "    -    " : " cerrado");
                        textHolidayWedFromHours.Text = storeDetails.Store.HolidayTimings.Open.Wednesday == null ? " " : (storeDetails.Store.HolidayTimings.Open.Wednesday.ToLower() != strClose ? " " + storeDetails.Store.HolidayTimings.Open.Wednesday + "    -    " : " cerrado");
                        textHolidayThuFromHours.Text = storeDetails.Store.HolidayTimings.Open.Thursday == null ? " " : (storeDetails.Store.HolidayTimings.Open.Thursday.ToLower() != strClose ? " " + storeDetails.Store.HolidayTimings.Open.Thursday + "    -    " : " cerrado");
                        textHolidayFriFromHours.Text = storeDetails.Store.HolidayTimings.Open.Friday == null ? " " : (storeDetails.Store.HolidayTimings.Open.Friday.ToLower() != strClose ? " " + storeDetails.Store.HolidayTimings.Open.Friday + "    -    " : " cerrado");
                        textHolidaySatFromHours.Text = storeDetails.Store.HolidayTimings.Open.Saturday == null ? " " : (storeDetails.Store.HolidayTimings.Open.Saturday.ToLower() != strClose ? " " + storeDetails.Store.HolidayTimings.Open.Saturday + "    -    " : " cerrado");
                        textHolidaySunFromHours.Text = storeDetails.Store.HolidayTimings.Open.Sunday == null ? " " : (storeDetails.Store.HolidayTimings.Open.Sunday.ToLower() != strClose ? " " + storeDetails.Store.HolidayTimings.Open.Sunday + "    -    " : " cerrado");
                    }
                    else
                    {
                        // Other countries use redClosedText, exactly as in the regular table.
                        textHolidayMonFromHours.Text = storeDetails.Store.HolidayTimings.Open.Monday == null ? " " : (storeDetails.Store.HolidayTimings.Open.Monday.ToLower() != strClose ? " " + storeDetails.Store.HolidayTimings.Open.Monday + "    -    " : " " + redClosedText);
                        textHolidayTueFromHours.Text = storeDetails.Store.HolidayTimings.Open.Tuesday == null ? " " : (storeDetails.Store.HolidayTimings.Open.Tuesday.ToLower() != strClose ? " " + storeDetails.Store.HolidayTimings.Open.Tuesday + "    -    " : " " + redClosedText);
                        textHolidayWedFromHours.Text = storeDetails.Store.HolidayTimings.Open.Wednesday == null ? " " : (storeDetails.Store.HolidayTimings.Open.Wednesday.ToLower() != strClose ? " " + storeDetails.Store.HolidayTimings.Open.Wednesday + "    -    " : " " + redClosedText);
                        textHolidayThuFromHours.Text = storeDetails.Store.HolidayTimings.Open.Thursday == null ? " " : (storeDetails.Store.HolidayTimings.Open.Thursday.ToLower() != strClose ? " " + storeDetails.Store.HolidayTimings.Open.Thursday + "    -    " : " " + redClosedText);
                        textHolidayFriFromHours.Text = storeDetails.Store.HolidayTimings.Open.Friday == null ? " " : (storeDetails.Store.HolidayTimings.Open.Friday.ToLower() != strClose ? " " + storeDetails.Store.HolidayTimings.Open.Friday + "    -    " : " " + redClosedText);
                        textHolidaySatFromHours.Text = storeDetails.Store.HolidayTimings.Open.Saturday == null ? " " : (storeDetails.Store.HolidayTimings.Open.Saturday.ToLower() != strClose ? " " + storeDetails.Store.HolidayTimings.Open.Saturday + "    -    " : " " + redClosedText);
                        textHolidaySunFromHours.Text = storeDetails.Store.HolidayTimings.Open.Sunday == null ? " " : (storeDetails.Store.HolidayTimings.Open.Sunday.ToLower() != strClose ? " " + storeDetails.Store.HolidayTimings.Open.Sunday + "    -    " : " " + redClosedText);
                    }

                    // Holiday close values follow the same rules as the regular close values: the
                    // time, an empty string when closed, or a space when null.
                    textHolidayMonToHours.Text = storeDetails.Store.HolidayTimings.Close.Monday == null ? " " : (storeDetails.Store.HolidayTimings.Close.Monday.ToLower() != strClose ? storeDetails.Store.HolidayTimings.Close.Monday : "");
                    textHolidayTueToHours.Text = storeDetails.Store.HolidayTimings.Close.Tuesday == null ? " " : (storeDetails.Store.HolidayTimings.Close.Tuesday.ToLower() != strClose ? storeDetails.Store.HolidayTimings.Close.Tuesday : "");
                    textHolidayWedToHours.Text = storeDetails.Store.HolidayTimings.Close.Wednesday == null ? " " : (storeDetails.Store.HolidayTimings.Close.Wednesday.ToLower() != strClose ? storeDetails.Store.HolidayTimings.Close.Wednesday : "");
                    textHolidayThuToHours.Text = storeDetails.Store.HolidayTimings.Close.Thursday == null ? " " : (storeDetails.Store.HolidayTimings.Close.Thursday.ToLower() != strClose ? storeDetails.Store.HolidayTimings.Close.Thursday : "");
                    textHolidayFriToHours.Text = storeDetails.Store.HolidayTimings.Close.Friday == null ? " " : (storeDetails.Store.HolidayTimings.Close.Friday.ToLower() != strClose ? storeDetails.Store.HolidayTimings.Close.Friday : "");
                    textHolidaySatToHours.Text = storeDetails.Store.HolidayTimings.Close.Saturday == null ? " " : (storeDetails.Store.HolidayTimings.Close.Saturday.ToLower() != strClose ? storeDetails.Store.HolidayTimings.Close.Saturday : "");
                    textHolidaySunToHours.Text = storeDetails.Store.HolidayTimings.Close.Sunday == null ? " " : (storeDetails.Store.HolidayTimings.Close.Sunday.ToLower() != strClose ? storeDetails.Store.HolidayTimings.Close.Sunday : "");


                    // Holiday breaks are nested inside the holiday block, so they appear only when
                    // HolidayTimings is also set. Starts and Ends must be non-null here.
                    if (storeDetails.Store.HolidayBreakTimings != null)
                    {
                        // Each holiday break row needs both a non-empty start and a non-empty end,
                        // the same rule as the regular break rows.
                        if ((!string.IsNullOrEmpty(storeDetails.Store.HolidayBreakTimings.Starts.Monday)) && (!string.IsNullOrEmpty(storeDetails.Store.HolidayBreakTimings.Ends.Monday)))
                        {
                            textHolidayMonBreakTime.Visibility = ViewStates.Visible;
                            textHolidayMonFromHoursBreakTime.Visibility = ViewStates.Visible;
                            textHolidayMonToHoursBreakTime.Visibility = ViewStates.Visible;
                            textHolidayMonToHoursBreakTime.Text = storeDetails.Store.HolidayBreakTimings.Ends.Monday;
                            textHolidayMonFromHoursBreakTime.Text = " " + storeDetails.Store.HolidayBreakTimings.Starts.Monday + "    -    ";
                        }
                        if ((!string.IsNullOrEmpty(storeDetails.Store.HolidayBreakTimings.Starts.Tuesday)) && (!string.IsNullOrEmpty(storeDetails.Store.HolidayBreakTimings.Ends.Tuesday)))
                        {
                            textHolidayTueBreakTime.Visibility = ViewStates.Visible;
                            textHolidayTueFromHoursBreakTime.Visibility = ViewStates.Visible;
                            textHolidayTueToHoursBreakTime.Visibility = ViewStates.Visible;
                            textHolidayTueToHoursBreakTime.Text = storeDetails.Store.HolidayBreakTimings.Ends.Tuesday;
                            textHolidayTueFromHoursBreakTime.Text = " " + storeDetails.Store.HolidayBreakTimings.Starts.Tuesday + "    -    ";
                        }

                        if ((!string.IsNullOrEmpty(storeDetails.Store.HolidayBreakTimings.Starts.Wednesday)) && (!string.IsNullOrEmpty(storeDetails.Store.HolidayBreakTimings.Ends.Wednesday)))
                        {
                            textHolidayWedBreakTime.Visibility = ViewStates.Visible;
                            textHolidayWedFromHoursBreakTime.Visibility = ViewStates.Visible;
                            textHolidayWedToHoursBreakTime.Visibility = ViewStates.Visible;
                            textHolidayWedToHoursBreakTime.Text = storeDetails.Store.HolidayBreakTimings.Ends.Wednesday;
                            textHolidayWedFromHoursBreakTime.Text = " " + storeDetails.Store.HolidayBreakTimings.Starts.Wednesday + "    -    ";
                        }

                        if ((!string.IsNullOrEmpty(storeDetails.Store.HolidayBreakTimings.Starts.Thursday)) && (!string.IsNullOrEmpty(storeDetails.Store.HolidayBreakTimings.Ends.Thursday)))
                        {
                            textHolidayThuBreakTime.Visibility = ViewStates.Visible;
                            textHolidayThuFromHoursBreakTime.Visibility = ViewStates.Visible;
                            textHolidayThuToHoursBreakTime.Visibility = ViewStates.Visible;
                            textHolidayThuToHoursBreakTime.Text = storeDetails.Store.HolidayBreakTimings.Ends.Thursday;
                            textHolidayThuFromHoursBreakTime.Text = " " + storeDetails.Store.HolidayBreakTimings.Starts.Thursday + "    -    ";
                        }
                        if ((!string.IsNullOrEmpty(storeDetails.Store.HolidayBreakTimings.Starts.Friday)) && (!string.IsNullOrEmpty(storeDetails.Store.HolidayBreakTimings.Ends.Friday)))
                        {
                            textHolidayFriBreakTime.Visibility = ViewStates.Visible;
                            textHolidayFriFromHoursBreakTime.Visibility = ViewStates.Visible;
                            textHolidayFriToHoursBreakTime.Visibility = ViewStates.Visible;
                            textHolidayFriToHoursBreakTime.Text = storeDetails.Store.HolidayBreakTimings.Ends.Friday;
                            textHolidayFriFromHoursBreakTime.Text = " " + storeDetails.Store.HolidayBreakTimings.Starts.Friday + "    -    ";
                        }
                        if ((!string.IsNullOrEmpty(storeDetails.Store.HolidayBreakTimings.Starts.Saturday)) && (!string.IsNullOrEmpty(storeDetails.Store.HolidayBreakTimings.Ends.Saturday)))
                        {
                            textHolidaySatBreakTime.Visibility = ViewStates.Visible;
                            textHolidaySatFromHoursBreakTime.Visibility = ViewStates.Visible;
                            textHolidaySatToHoursBreakTime.Visibility = ViewStates.Visible;
                            textHolidaySatToHoursBreakTime.Text = storeDetails.Store.HolidayBreakTimings.Ends.Saturday;
                            textHolidaySatFromHoursBreakTime.Text = " " + storeDetails.Store.HolidayBreakTimings.Starts.Saturday + "    -    ";

                        }
                        if ((!string.IsNullOrEmpty(storeDetails.Store.HolidayBreakTimings.Starts.Sunday)) && (!string.IsNullOrEmpty(storeDetails.Store.HolidayBreakTimings.Ends.Sunday)))
                        {
                            textHolidaySunBreakTime.Visibility = ViewStates.Visible;
                            textHolidaySunFromHoursBreakTime.Visibility = ViewStates.Visible;
                            textHolidaySunToHoursBreakTime.Visibility = ViewStates.Visible;
                            textHolidaySunToHoursBreakTime.Text = storeDetails.Store.HolidayBreakTimings.Ends.Sunday;
                            textHolidaySunFromHoursBreakTime.Text = " " + storeDetails.Store.HolidayBreakTimings.Starts.Sunday + "    -    ";
                        }
                    }
                }
                else
                {
                    // Without holiday timings, both the holiday table and its heading are removed
                    // from the layout, so they take no space.
                    holidayOpeningHoursLinearLayout.Visibility = ViewStates.Gone;
                    textHolidayOpeningHours.Visibility = ViewStates.Gone;
                }


            }
            // An empty station name removes the whole station block, including the type and
            // distance lines.
            if (string.IsNullOrEmpty(storeDetails.Store.NearestStation))
            {
                nearestStationLinearLayout.Visibility = ViewStates.Gone;
            }
            else
            {
                // Joining the parsed HTML with strings keeps only its text, so entities are
                // decoded but no styling is carried into the view.
                textNearestStation.Text = Common.GetStringResource(Activity, Resource.String.nearest_station) + " " + Html.FromHtml(storeDetails.Store.NearestStation) + "";
                if (!string.IsNullOrEmpty(storeDetails.Store.StationType))
                {
                    textStationType.Text = Common.GetStringResource(Activity, Resource.String.nearestStationType) + " " + Html.FromHtml(storeDetails.Store.StationType) + "";
                }
                else
                {
                    // A station with no type still gets a type line, built from the no-type-found
                    // resource text.
                    textStationType.Text = Common.GetStringResource(Activity, Resource.String.nearestStationType) + " " + Common.GetStringResource(Activity, Resource.String.no_type_found);
                }
                

                // The distance is shown in miles and in kilometres, using 1.60934 km per mile. For
                // example, 2.5 miles becomes 4.02335 before AsDistance formats both numbers.
                textDistanceToBranch.Text = Common.GetStringResource(Activity, Resource.String.List_Departure) + " " + storeDetails.Store.Distance.AsDistance() + " " + Common.GetStringResource(Activity, Resource.String.text_miles) + " (" + (storeDetails.Store.Distance * 1.60934).AsDistance() + " " + Common.GetStringResource(Activity, Resource.String.text_kilometers) + ")";
            }
            // Places the marker from the fetched coordinates only if OnMapReady has not already
            // done so. AddMarker also requires googleMap, so a fetch that finishes before the map
            // is ready adds nothing here, and OnMapReady later places the marker from the argument
            // coordinates.
            if (!isMapDisplayed)
            {
                AddMarker(storeDetails);
            }

            // The callback is given textStoreImage, the view that was hidden during setup.
            PicassoCallback calback = new PicassoCallback();
            calback.imageView = textStoreImage;
            // Loads either the first listed image URL or the fallback photo. default_store_image
            // is passed for both drawable arguments.
            ImageLoadHelper.GetInstance().ImageLoad(imageUrl, Resource.Drawable.default_store_image, Resource.Drawable.default_store_image, textStoreImage, calback, 2);

            // Reached only when every step above has completed, so the button never appears on a
            // half-filled screen.
            ContinueBtn.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Returns false only when all fourteen regular open and close values equal the closed text
        /// exactly: case-sensitive and without trimming. A single differing or null value makes it
        /// return true. Timings, Open and Close are read directly, so all three must be non-null;
        /// the caller checks Timings.
        /// </summary>
        private bool isStoreOpen(StoreDetailsData storeDetails)
        {
            // The same resource that DisplayStoreDetails reads into strClose.
            string closingText = Common.GetStringResource(Activity, Resource.String.open_hours_closed);
            if ((storeDetails.Store.Timings.Open.Monday == closingText) && 
                (storeDetails.Store.Timings.Close.Monday == closingText) && 
                (storeDetails.Store.Timings.Open.Tuesday == closingText) &&
                (storeDetails.Store.Timings.Close.Tuesday == closingText) &&
                (storeDetails.Store.Timings.Open.Wednesday == closingText) &&
                (storeDetails.Store.Timings.Close.Wednesday == closingText) &&
                (storeDetails.Store.Timings.Open.Thursday == closingText) &&
                (storeDetails.Store.Timings.Close.Thursday == closingText) &&
                (storeDetails.Store.Timings.Open.Friday == closingText) &&
                (storeDetails.Store.Timings.Close.Friday == closingText) &&
                (storeDetails.Store.Timings.Open.Saturday == closingText) &&
                (storeDetails.Store.Timings.Close.Saturday == closingText) &&
                (storeDetails.Store.Timings.Open.Sunday == closingText) &&
                (storeDetails.Store.Timings.Close.Sunday == closingText))
            {
                return false;
            }
            return true;
        }

        // Google Map and location methods
        private async Task<bool> CheckNetworkConnection()
        {
            // Returns true when the device is online. Otherwise it shows an indefinite no-internet
            // Snackbar whose Retry action refetches, and returns false so the caller adds no
            // second message.
            if (await Common.IsConnectedToInternet())
                return true;

            Snackbar.Make(mainLinearLayout, Common.GetStringResource(Activity, Resource.String.err_no_internet), Snackbar.LengthIndefinite)
                .SetAction(Common.GetStringResource(Activity, Resource.String.text_retry), action => { RetrySearch(); })
                .Show();

            return false;
        }

        /// <summary>
        /// Stores the map, sets up its controls, and places a marker from the argument store's
        /// coordinates and name without waiting for the fetch. If the arguments carry no
        /// coordinates, AddMarker does nothing, and the later DisplayStoreDetails call can place
        /// the marker from the fetched data.
        /// </summary>
        public void OnMapReady(GoogleMap googleMap)
        {
            this.googleMap = googleMap;
            // Every map tap is routed to HandleMapClick.
            this.googleMap.MapClick += HandleMapClick;

            // Configure map
            this.googleMap.UiSettings.CompassEnabled = false;
            this.googleMap.UiSettings.MyLocationButtonEnabled = false;
            this.googleMap.UiSettings.MapToolbarEnabled = true;
            this.googleMap.UiSettings.ZoomGesturesEnabled = true;

            // Built only to carry the latitude, longitude and name into AddMarker, which reads
            // nothing else from Store.
            StoreDetailsData stores = new StoreDetailsData
            {
                Store = new RalriLin.EntitiesV1.Stores.StoreDetail { Latitude = storeInfo.StoreInfo.Latitude, Longitude = storeInfo.StoreInfo.Longitude, StoreName = storeInfo.StoreInfo.StoreName }
            };
            AddMarker(stores);
        }

        /// <summary>
        /// Adds at most one marker for the lifetime of the fragment. It needs the map, a false
        /// isMapDisplayed, and both coordinate strings non-empty. The flag is set before parsing,
        /// so once parsing is attempted no later call tries again.
        /// </summary>
        private void AddMarker(StoreDetailsData storeDetails)
        {
            if ((googleMap != null) && (!isMapDisplayed) && (!string.IsNullOrEmpty(storeDetails.Store.Latitude)) && (!string.IsNullOrEmpty(storeDetails.Store.Longitude)))
            {
                isMapDisplayed = true;
                // double.Parse with the en-GB format turns "-0.1276" into -0.1276. Text that is
                // not a number in that format throws FormatException; when this is reached from
                // DisplayStoreDetails, the exception lands in the catches of GetStoreDetails.
                LatLng latLngDetails = new LatLng(double.Parse(storeDetails.Store.Latitude, ukCulture.NumberFormat), double.Parse(storeDetails.Store.Longitude, ukCulture.NumberFormat));
                // The marker title is the map-store resource text, then ": ", then the store name.
                googleMap.AddMarker(new MarkerOptions().SetPosition(latLngDetails).SetTitle(String.Format(Common.GetStringResource(Activity, Resource.String.google_map_store) + ": " + storeDetails.Store.StoreName)));
                DisplayStoreOnMap(storeDetails);
            }
        }

        /// <summary>
        /// Centres the camera on the store at zoom level 15 in one jump, without animation. It
        /// repeats the map and coordinate checks that AddMarker has already made.
        /// </summary>
        private void DisplayStoreOnMap(StoreDetailsData storeDetails)
        {
            if (googleMap == null)
                return;

            if ((!string.IsNullOrEmpty(storeDetails.Store.Latitude)) && (!string.IsNullOrEmpty(storeDetails.Store.Longitude)))
            {
                LatLng latLngDetails = new LatLng(double.Parse(storeDetails.Store.Latitude, ukCulture.NumberFormat), double.Parse(storeDetails.Store.Longitude, ukCulture.NumberFormat));
                // Zoom 15 is passed as a float, as NewLatLngZoom expects. Larger values show a
                // closer view.
                googleMap.MoveCamera(CameraUpdateFactory.NewLatLngZoom(latLngDetails, 15f));
                
            }
        }

        /// <summary>
        /// The map-tap handler has an empty body, so a tap has no effect here beyond the map's own
        /// gestures.
        /// </summary>
        private void HandleMapClick(object sender, GoogleMap.MapClickEventArgs e)
        {
        }
    }
#endregion
}
