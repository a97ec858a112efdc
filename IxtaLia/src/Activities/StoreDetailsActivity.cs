/*
 * Shows one store's details screen. The store arrives as JSON in the launching intent and its name
 * and map marker appear at once; the full record is then fetched by store id and fills the
 * address, opening hours, nearest station, image, announcement and appointment sections. OnCreate
 * runs FindControls, InitVariables, SetupActivity and LoadMap in that order before the fetch,
 * because each later step reads fields the earlier ones set. The map marker can come from either
 * OnMapReady or the fetched details, and isMapDisplayed lets only the first of them place it.
 * Failures in the main fetch show a snackbar whose retry action reruns the fetch, while
 * announcement and appointment failures are only tracked.
 */
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Net;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using IxtaLia.Adapters;
using IxtaLia.Helpers;
using RalriLin.EntitiesV1;
using RalriLin.EntitiesV1.Content;
using RalriLin.EntitiesV1.Stores;
using RalriLin.Messages.Stores;
using RalriLin.RepositoriesV1;
using RalriLin.RepositoriesV1.Content;
using Google.Android.Material.Snackbar;
using Newtonsoft.Json;
using Square.Picasso;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using static Android.Webkit.WebSettings;
using static Android.Widget.ImageView;

namespace IxtaLia.Activities
{
    /// <summary>
    /// Portrait only; with SingleTop, launching this activity while it is already on top of the
    /// stack reuses that instance instead of creating another.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class StoreDetailsActivity : BaseActivity, IOnMapReadyCallback
    {
        private TextView subTitileTextView;
        private TextView textAnnouncement;
        private TextView appointmentDesciption;
        private TextView appointmentTitle;
        private TextView textAddress1;
        private TextView textAddress2;
        private TextView textCity;
        private TextView textCounty;
        private TextView textPostCode;
        private TextView textNearestStation;
        private TextView textStationType;
        private TextView textDistanceToBranch;
        private TextView textSearchMessage;
        private ImageView textStoreImage;

        private LinearLayout mainLinearLayout;
        private LinearLayout nearestStationLinearLayout;
        private LinearLayout ll_OpeningHoursStoreDetailsLayout;
        private LinearLayout appointmentlinearLayout;


        private ProgressBar progressBar;
        private TextView tvOpeningHoursCommingSoon;
        private LinearLayout DayTextLinearLayout;
        private LinearLayout DayTimeLinearLayout;
        private StoreDetailsTimingsAdapter storeDetailsTimingsAdapter;
        private RecyclerView recyclerViewStoreTimings;
        private RecyclerView.LayoutManager layoutManagerStoreTimings;
        private CultureInfo ukCulture;
        /// <summary>
        /// Holds the store parsed from the intent; InitVariables first sets it to an empty
        /// StoreDetails, so when the intent has no store data the null checks in OnCreate,
        /// GetAnnouncement and GetAppointment find a null StoreInfo rather than a null object.
        /// </summary>
        private StoreDetails storeInfo;

        private GoogleMap googleMap;
        private MapView mapView;
        /// <summary>
        /// Set once a marker has been placed; AddMarker checks it, so at most one marker is added
        /// and the camera is centred once, by whichever of OnMapReady or DisplayStoreDetails gets
        /// there first with a ready map.
        /// </summary>
        private bool isMapDisplayed;
        private WebView StoreAnnouncementText;
        protected override int layoutResource => Resource.Layout.activity_store_details;

        protected override string screenName => "Stock Details Screen";
        private Button btn_BookAppointment;
        /// <summary>
        /// Set by GetAppointment from the store's appointment-link content; the button click opens
        /// it, and does nothing while it is null or empty.
        /// </summary>
        private String appointmentLink;

        /// <summary>
        /// Static, so the value read from the latest launching intent is shared by every instance;
        /// when true, back goes to a fresh HomeActivity task instead of the previous screen.
        /// </summary>
        public static bool handleOnBackClick;
        /// <summary>
        /// Being async void, the method returns to Android at the await, so the screen is drawn
        /// with the intent data while the full store details load.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            FindControls();
            InitVariables();
            SetupActivity();
            LoadMap(savedInstanceState);
            // SetupActivity finishes the activity and leaves StoreInfo null when the intent
            // carries no store data; this check then skips the fetch.
            if (storeInfo != null && storeInfo.StoreInfo != null)
            {
                await GetStoreDetails(storeInfo.StoreInfo.StoreId);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The handler is attached here and detached in OnPause, so each resume attaches it
            // once and repeated resumes do not stack duplicate handlers.
            if(btn_BookAppointment != null)
            {
                btn_BookAppointment.Click += OnbtnBookAppointmentClick;
            }
           
            // MapView needs the host's lifecycle calls forwarded to it; OnPause, OnDestroy,
            // OnLowMemory and OnSaveInstanceState below forward theirs the same way.
            mapView.OnResume();
        }

        protected override void OnPause()
        {
            base.OnPause();
            if(btn_BookAppointment != null)
            {
                btn_BookAppointment.Click -= OnbtnBookAppointmentClick;
            }
           
            mapView.OnPause();
        }

        /// <summary>
        /// Opens the appointment link with ACTION_VIEW so whichever app handles that URI takes it;
        /// any failure, such as no app able to handle it, is tracked and shown as a long toast.
        /// </summary>
        private void OnbtnBookAppointmentClick(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(appointmentLink))
                {
                    var uri = Android.Net.Uri.Parse(appointmentLink);
                    var intent = new Intent(Intent.ActionView, uri);
                    StartActivity(intent);
                }
            }
            catch (Exception ex)
            {

                Common.TrackError(ex);
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.error_messageTwo), ToastLength.Long);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            mapView.OnDestroy();
        }

        public override void OnLowMemory()
        {
            base.OnLowMemory();
            mapView.OnLowMemory();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            mapView.OnSaveInstanceState(outState);
        }
        /// <summary>
        /// Looks up every view in the layout; it must run before any other method here, as they all
        /// use these fields.
        /// </summary>
        private void FindControls()
        {
            mainLinearLayout = FindViewById<LinearLayout>(Resource.Id.Store_Main_Content);
            nearestStationLinearLayout = FindViewById<LinearLayout>(Resource.Id.nearestStationLinearLayout);
            ll_OpeningHoursStoreDetailsLayout = FindViewById<LinearLayout>(Resource.Id.ll_OpeningHoursStoreDetailsLayout);
            tvOpeningHoursCommingSoon = FindViewById<TextView>(Resource.Id.tvOpeningHoursCommingSoon);
            DayTextLinearLayout = FindViewById<LinearLayout>(Resource.Id.DayTextLinearLayout);
            DayTimeLinearLayout = FindViewById<LinearLayout>(Resource.Id.DayTimeLinearLayout);
            recyclerViewStoreTimings = FindViewById<RecyclerView>(Resource.Id.recyclerViewStoreTimings);
            progressBar = FindViewById<ProgressBar>(Resource.Id.progress_bar);
            subTitileTextView = FindViewById<TextView>(Resource.Id.tv_subTitle);
            textSearchMessage = FindViewById<TextView>(Resource.Id.text_Message);
            textAddress1 = FindViewById<TextView>(Resource.Id.text_address_one);
            textAddress2 = FindViewById<TextView>(Resource.Id.text_address_two);
            textCity = FindViewById<TextView>(Resource.Id.text_city);
            textCounty = FindViewById<TextView>(Resource.Id.text_county);
            textPostCode = FindViewById<TextView>(Resource.Id.text_post_code);
            textAnnouncement = FindViewById<TextView>(Resource.Id.text_announcement);
            textNearestStation = FindViewById<TextView>(Resource.Id.text_nearestStation);
            textStationType = FindViewById<TextView>(Resource.Id.text_stationType);
            textDistanceToBranch = FindViewById<TextView>(Resource.Id.text_distance_to_branch);
            textStoreImage = FindViewById<ImageView>(Resource.Id.img_for_store);
            mapView = FindViewById<MapView>(Resource.Id.mapView);
            StoreAnnouncementText = FindViewById<WebView>(Resource.Id.webStoreDetailAnnouncementText);
            appointmentDesciption = FindViewById<TextView>(Resource.Id.appointmentDesciption);
            appointmentlinearLayout = FindViewById<LinearLayout>(Resource.Id.appointmentlinearLayout);
            appointmentTitle = FindViewById<TextView>(Resource.Id.appointmentTitle);
            btn_BookAppointment = FindViewById<Button>(Resource.Id.btn_BookAppointment);
        }

        /// <summary>
        /// Fetches the store's announcement under a key built from its store id and shows it as
        /// HTML in the WebView; does nothing when there is no store.
        /// </summary>
        private async Task GetAnnouncement()
        {

            List<string> contentKeyList = new List<string>();
            List<RalriLin.EntitiesV1.Content.Content> contentData;
            if (storeInfo != null && storeInfo.StoreInfo != null)
            {
                int storeId = storeInfo.StoreInfo.StoreId;
                contentKeyList.Add("site/store/announcement/" +storeInfo.StoreInfo.StoreId);

               
                try
                {
                    contentData = await ContentRepository.GetContent(contentKeyList, 5);

                    if (contentData != null)
                    {
                        RunOnUiThread(() =>
            {
                // Only the first returned item decides visibility: non-empty content shows both
                // the header text and the WebView, otherwise both are hidden.
                if (!string.IsNullOrEmpty(contentData.First().content?.ToString()))
                {
                    StoreAnnouncementText.Visibility = ViewStates.Visible;

                    textAnnouncement.Visibility = ViewStates.Visible;
                    // The key is checked again so that content returned for another key is never
                    // loaded as this store's announcement; if it differs, the views are visible
                    // but nothing is loaded into the WebView.
                    if (contentData[0].contentKey.Equals("site/store/announcement/" + storeInfo.StoreInfo.StoreId))
                    {
                        // Wraps the content in a minimal HTML page with grey text on white; the
                        // asset base URL lets relative references in the content resolve against
                        // the app's assets folder.
                        StoreAnnouncementText.LoadDataWithBaseURL("file:///android_asset/",
                        "<html><head>" +

                           "<style type=\"text/css\">" +
                           "body{color: #666; background-color: #fff;}" +
                           "</style></head>" +
                           "<body>" +
                                contentData.First().content +"</body></html>",
                                     "text/html",
                                     "utf-8",
                                     null);
                  }


                }
                else
                {
                    StoreAnnouncementText.Visibility = ViewStates.Gone;
                    textAnnouncement.Visibility = ViewStates.Gone;
                }
            });

                    }
                }
                catch (TimeoutException tex)
                {
                    Common.TrackError(tex);
                   
                }
                catch (ApplicationException aex)
                {
                    Common.TrackError(aex);
                }
                catch (Exception ex)
                {
                    Common.TrackError(ex);
                    
                }
            }
        }

        /// <summary>
        /// Requests four content items, shared title, description and button-text keys plus a
        /// per-store link key, then fills the appointment section from whichever of them come back
        /// non-empty.
        /// </summary>
        private async Task GetAppointment() 
        {
            
            List<string> contentKeyList = new List<string>();
            List<RalriLin.EntitiesV1.Content.Content> contentData;
            if (storeInfo != null && storeInfo.StoreInfo != null)
            {
                int storeId = storeInfo.StoreInfo.StoreId;
                contentKeyList.Add("site/store/appointment/title");
                contentKeyList.Add("site/store/appointment/description");
                contentKeyList.Add("site/store/appointment/CTAText");
                contentKeyList.Add("site/store/appointment-link/" + storeInfo.StoreInfo.StoreId);


                try
                {
                    contentData = await ContentRepository.GetContent(contentKeyList, 5);

                    if (contentData != null)
                    {
                        RunOnUiThread(() =>
                        {
                            // The whole section is shown or hidden on the strength of the first
                            // returned item alone; the loop then matches each item by its key, so
                            // the order of the items doesn't matter.
                            if (!string.IsNullOrEmpty(contentData.First().content?.ToString()))
                            {
                                appointmentlinearLayout.Visibility = ViewStates.Visible;
                                for (int i = 0; i < contentData.Count; i++)
                                {
                                    if(contentData[i].contentKey.Equals("site/store/appointment/title") && !string.IsNullOrEmpty(contentData[i].content))
                                    {
                                        appointmentTitle.Visibility = ViewStates.Visible;
                                        appointmentTitle.Text = contentData[i].content.ToString();
                                    } else if (contentData[i].contentKey.Equals("site/store/appointment/description") && !string.IsNullOrEmpty(contentData[i].content))
                                    {
                                        appointmentDesciption.Visibility = ViewStates.Visible;
                                        appointmentDesciption.Text = contentData[i].content.ToString();
                                    } else if (contentData[i].contentKey.Equals("site/store/appointment/CTAText") && !string.IsNullOrEmpty(contentData[i].content))
                                    {
                                        // Button text or a link each makes the button visible on
                                        // its own; with only the text present, a click finds
                                        // appointmentLink empty and does nothing.
                                        btn_BookAppointment.Visibility = ViewStates.Visible;
                                        btn_BookAppointment.Text = contentData[i].content.ToString();
                                    }
                                    else if (contentData[i].contentKey.Equals("site/store/appointment-link/" + storeInfo.StoreInfo.StoreId) && !string.IsNullOrEmpty(contentData[i].content))
                                    {
                                        btn_BookAppointment.Visibility = ViewStates.Visible;
                                        appointmentLink = contentData[i].content.ToString();
                                    }
                                }

                            }
                            else
                            {
                                // Each part is hidden explicitly so the section collapses
                                // completely when the first item is empty.
                                appointmentlinearLayout.Visibility = ViewStates.Gone;
                                appointmentDesciption.Visibility = ViewStates.Gone;
                                appointmentTitle.Visibility = ViewStates.Gone;
                                btn_BookAppointment.Visibility = ViewStates.Gone;
                            }
                        });

                    }
                }
                catch (TimeoutException tex)
                {
                    Common.TrackError(tex);

                }
                catch (ApplicationException aex)
                {
                    Common.TrackError(aex);
                }
                catch (Exception ex)
                {
                    Common.TrackError(ex);

                }
            }
        }

        /// <summary>
        /// en-GB uses '.' as the decimal separator, so AddMarker and DisplayStoreOnMap parse a
        /// coordinate such as "52.25" as 52.25 whatever the device locale is.
        /// </summary>
        private void InitVariables()
        {
            ukCulture = new CultureInfo("en-GB");
            storeInfo = new StoreDetails();
        }

        /// <summary>
        /// Reads the store JSON and the back-handling flag from the intent. With no JSON the
        /// activity is finished and the method returns early, leaving storeInfo as the empty object
        /// from InitVariables. The name from the intent is shown right away; DisplayStoreDetails
        /// later overwrites it with the fetched name. The store image starts hidden, and only
        /// PicassoCallback.OnSuccess shows it.
        /// </summary>
        private void SetupActivity()
        {
            textStoreImage.Visibility = ViewStates.Gone;
            var data = Intent.GetStringExtra("StoreData");
            handleOnBackClick = Intent.GetBooleanExtra("HandleOnBackClick", false);

            if (string.IsNullOrEmpty(data))
            {
                Finish();
                return;
            }
            var branchData = JsonConvert.DeserializeObject<RalriLin.EntitiesV1.Store>(data);
            storeInfo = new StoreDetails
            {
                StoreInfo = branchData

            };

            if (!string.IsNullOrEmpty(storeInfo.StoreInfo.StoreName))
            {
                subTitileTextView.SetText(Html.FromHtml(storeInfo.StoreInfo.StoreName), TextView.BufferType.Normal);
            }

            // The timings RecyclerView needs a layout manager before DisplayStoreDetails gives it
            // an adapter.
            layoutManagerStoreTimings = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
            recyclerViewStoreTimings.SetLayoutManager(layoutManagerStoreTimings);

        }

        /// <summary>
        /// MapView.OnCreate must receive the saved state before GetMapAsync; OnMapReady is called
        /// back later, once the map is ready.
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
        /// Called by every retry snackbar action: shows the progress bar again and reruns the full
        /// fetch, which hides it when done.
        /// </summary>
        private async void RetrySearch()
        {
            progressBar.Visibility = ViewStates.Visible;
            await GetStoreDetails(storeInfo.StoreInfo.StoreId);
        }

        /// <summary>
        /// Loads the store record, then awaits DisplayStoreDetails, GetAnnouncement and
        /// GetAppointment in turn, so the announcement and appointment requests start only after
        /// the details are shown. The main layout becomes visible only once the record has arrived.
        /// Each exception type leads to its own message, and the progress bar is hidden after any
        /// of the handled outcomes.
        /// </summary>
        private async Task GetStoreDetails(int storeId)
        {
            string messageText = "";
            try
            {   
                StoreDetailsData storeDetails = await StoreRepository.GetStoreDetails(storeId);
                mainLinearLayout.Visibility = ViewStates.Visible;
              
                await DisplayStoreDetails(storeDetails, storeId);
                await GetAnnouncement();
                await GetAppointment();
            }
            catch (TimeoutException tex)
            {
                Common.TrackError(tex);
                messageText = Common.GetStringResource(this, Resource.String.search_Message);
                Snackbar.Make(mainLinearLayout, messageText, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.retry), v =>
                {
                    RetrySearch();
                }).Show();
            }
            catch (WebException wex)
            {
                bool isNetworkConnected = await CheckNetworkConnection();
                if (isNetworkConnected)
                {
                    Common.TrackError(wex);
                    messageText = Common.GetStringResource(this, Resource.String.search_Message);
                    Snackbar.Make(mainLinearLayout, messageText, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.retry), v =>
                    {
                        RetrySearch();
                    }).Show();
                }
            }
            catch (ApplicationException aex)
            {
                Common.TrackError(aex);
                messageText = aex.Message;
                textSearchMessage.Visibility = ViewStates.Visible;

            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
                messageText = Common.GetStringResource(this, Resource.String.issue_loading_search_results);
                Snackbar.Make(mainLinearLayout, messageText, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.retry), v =>
                {
                    RetrySearch();
                }).Show();
            }
            progressBar.Visibility = ViewStates.Invisible;

        }

        /// <summary>
        /// Fills the screen from the fetched record. Each text field is shown only when it has a
        /// value, with any HTML in it rendered through Html.FromHtml; views hidden by default stay
        /// as the layout set them when their field is empty.
        /// </summary>
        private async Task DisplayStoreDetails(StoreDetailsData storeDetails, int branchID)
        {
            //default image
            string imageUrl = "https://images.example/images/DefaultPress.jpg";
            //image from api
            if (storeDetails.Store.StoreImageUrls != null && storeDetails.Store.StoreImageUrls.Any() && !(string.IsNullOrEmpty(storeDetails.Store.StoreImageUrls[0])))
            {
                imageUrl = storeDetails.Store.StoreImageUrls[0];
            }

            if (!string.IsNullOrEmpty(storeDetails.Store.StoreName))
            {
                subTitileTextView.SetText(Html.FromHtml(storeDetails.Store.StoreName), TextView.BufferType.Normal);
            }
            // Trim is called on each address field before the empty check, so a field made only of
            // whitespace stays hidden, as does a null one.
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

            try
            {
                // Three cases: timings present but every day marked closed shows the coming-soon
                // text; timings present otherwise get the timings adapter; no timings hides the
                // opening-hours section. Errors here are tracked without stopping the rest of the
                // method.
                if (storeDetails.Store.Timings != null && isStoreOpen(storeDetails) == false)
                {
                    tvOpeningHoursCommingSoon.Visibility = ViewStates.Visible;
                }
                else if (storeDetails != null && storeDetails.Store.Timings != null)
                {
                    storeDetailsTimingsAdapter = new StoreDetailsTimingsAdapter(this, storeDetails);
                    recyclerViewStoreTimings.SetAdapter(storeDetailsTimingsAdapter);
                }
                else
                {
                    ll_OpeningHoursStoreDetailsLayout.Visibility = ViewStates.Gone;
                }

            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
            }

            // Without a nearest station the whole station block is hidden, so the station type and
            // distance are not shown either.
            if (string.IsNullOrEmpty(storeDetails.Store.NearestStation))
            {
                nearestStationLinearLayout.Visibility = ViewStates.Gone;
            }
            else
            {
                textNearestStation.Text = Common.GetStringResource(this, Resource.String.nearest_station) + " " + Html.FromHtml(storeDetails.Store.NearestStation)?.ToString();
                if (!string.IsNullOrEmpty(storeDetails.Store.StationType))
                {
                    textStationType.Text = Common.GetStringResource(this, Resource.String.station_type) + " " + Html.FromHtml(storeDetails.Store.StationType)?.ToString();
                }
                else
                {
                    // A missing station type shows the station-type label followed by the
                    // localized not-available text.
                    textStationType.Text = Common.GetStringResource(this, Resource.String.station_type) + " " + Common.GetStringResource(this, Resource.String.na);
                }
                // Distance is shown in miles with the km value in brackets, at 1.60934 km per
                // mile: 2 miles gives 3.21868 km before AsDistance formats it.
                textDistanceToBranch.Text = Common.GetStringResource(this, Resource.String.distance_to_branch) + " " + storeDetails.Store.Distance.AsDistance() + " " + Common.GetStringResource(this, Resource.String.miles) +
                   " (" + (storeDetails.Store.Distance * 1.60934).AsDistance() + " " + Common.GetStringResource(this, Resource.String.km) + ")";
            }

            // If OnMapReady has already placed the marker from the intent data, the fetched
            // coordinates are not used. If the map isn't ready yet, AddMarker does nothing here
            // and OnMapReady adds the marker later from the intent data.
            if (!isMapDisplayed)
            {
                AddMarker(storeDetails);
            }
            // The callback reveals and stretches the image on success; on failure the image view
            // keeps the hidden state set in SetupActivity.
            PicassoCallback _picassoCallback = new PicassoCallback();
            _picassoCallback.imageView = textStoreImage;

            ImageLoadHelper.GetInstance().ImageLoad(imageUrl, Resource.Drawable.placeholder_product, Resource.Drawable.placeholder_product, textStoreImage, _picassoCallback, 2);


        }

        /// <summary>
        /// With the flag set, HomeActivity starts in a new task and ClearTask removes the existing
        /// activities, so this screen and everything under it are gone; otherwise back behaves
        /// normally.
        /// </summary>
        public override void OnBackPressed()
        {
            if (handleOnBackClick)
            {
                var intent = new Intent(Android.App.Application.Context, typeof(HomeActivity));
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                StartActivity(intent);
            }
            else
            {
                base.OnBackPressed();
            }


        }

        /// <summary>
        /// Returns false only when all seven days have both the opening and closing values equal to
        /// the localized closed string; any day with a different value in either field makes it
        /// true. The comparison is exact and case-sensitive.
        /// </summary>
        private bool isStoreOpen(StoreDetailsData storeDetails)
        {
            string closed = Common.GetStringResource(this,Resource.String.store_details_storeClosed);
            if ((storeDetails.Store.Timings.Open.Monday == closed && storeDetails.Store.Timings.Close.Monday == closed) &&
                (storeDetails.Store.Timings.Open.Tuesday == closed && storeDetails.Store.Timings.Close.Tuesday == closed) &&
                 (storeDetails.Store.Timings.Open.Wednesday == closed && storeDetails.Store.Timings.Close.Wednesday == closed) &&
                 (storeDetails.Store.Timings.Open.Thursday == closed && storeDetails.Store.Timings.Close.Thursday == closed) &&
                 (storeDetails.Store.Timings.Open.Friday == closed && storeDetails.Store.Timings.Close.Friday == closed) &&
                 (storeDetails.Store.Timings.Open.Saturday == closed && storeDetails.Store.Timings.Close.Saturday == closed) &&
                (storeDetails.Store.Timings.Open.Sunday == closed && storeDetails.Store.Timings.Close.Sunday == closed))
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Returns whether the device is online; when it isn't, it also shows an indefinite
        /// no-internet snackbar whose action calls RetrySearch.
        /// </summary>
        private async Task<bool> CheckNetworkConnection()
        {
            bool isConnected = await IxtaLia.Helpers.Common.IsConnectedToInternet();

            if (!isConnected)
            {
                Snackbar.Make(mainLinearLayout, IxtaLia.Helpers.Common.GetStringResource(this, Resource.String.no_internet_connection), Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.retry), action =>
                {
                    RetrySearch();
                }).Show();
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Keeps the map, sets its UI options and places a marker straight away from the intent's
        /// coordinates and name, without waiting for the network fetch.
        /// </summary>
        public void OnMapReady(GoogleMap googleMap)
        {
            this.googleMap = googleMap;
            this.googleMap.MapClick += HandleMapClick;
            this.googleMap.UiSettings.CompassEnabled = false;
            this.googleMap.UiSettings.MyLocationButtonEnabled = false;
            this.googleMap.UiSettings.MapToolbarEnabled = true;
            this.googleMap.UiSettings.ZoomGesturesEnabled = true;
            StoreDetailsData storeDetailsData = new StoreDetailsData
            {
                Store = new StoreDetail
                {
                    Latitude = storeInfo.StoreInfo.Latitude,
                    Longitude = storeInfo.StoreInfo.Longitude,
                    StoreName = storeInfo.StoreInfo.StoreName
                }
            };
            AddMarker(storeDetailsData);
        }

        /// <summary>
        /// Adds the store marker and centres the camera, only when the map exists, no marker has
        /// been placed yet and both coordinates are non-empty.
        /// </summary>
        private void AddMarker(StoreDetailsData storeDetails)
        {
            if (googleMap != null && !isMapDisplayed && !string.IsNullOrEmpty(storeDetails.Store.Latitude) && !string.IsNullOrEmpty(storeDetails.Store.Longitude))
            {
                isMapDisplayed = true;
                LatLng position = new LatLng(double.Parse(storeDetails.Store.Latitude, ukCulture.NumberFormat), double.Parse(storeDetails.Store.Longitude, ukCulture.NumberFormat));
                // The marker title is the localized store label, then ": " and the store name.
                googleMap.AddMarker(new MarkerOptions().SetPosition(position).SetTitle(string.Format(IxtaLia.Helpers.Common.GetStringResource(this, Resource.String.webu_store) + ": " + storeDetails.Store.StoreName)));
                DisplayStoreOnMap(storeDetails);
            }
        }

        /// <summary>
        /// Moves the camera without animation to the store at zoom 15; returns early when there is
        /// no map yet.
        /// </summary>
        private void DisplayStoreOnMap(StoreDetailsData storeDetails)
        {
            if (googleMap == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(storeDetails.Store.Latitude) && !string.IsNullOrEmpty(storeDetails.Store.Longitude))
            {
                LatLng position = new LatLng(double.Parse(storeDetails.Store.Latitude, ukCulture.NumberFormat), double.Parse(storeDetails.Store.Longitude, ukCulture.NumberFormat));
                googleMap.MoveCamera(CameraUpdateFactory.NewLatLngZoom(position, 15));
            }
        }

        private void HandleMapClick(object sender, GoogleMap.MapClickEventArgs e)
        {
        }
    }
    /// <summary>
    /// Picasso load callback that adjusts how the target view scales the image and shows it only
    /// after a successful load.
    /// </summary>
    class PicassoCallback : Java.Lang.Object, ICallback
    {
        public ImageView imageView;
        // When set, the loaded image is also put at the start of this text.
        public TextView textView;
        /// <summary>
        /// FitXy stretches the image to fill the whole view, ignoring its aspect ratio.
        /// </summary>
        public void OnSuccess()
        {
            imageView.SetScaleType(ScaleType.FitXy);
            imageView.Visibility = ViewStates.Visible;
            textView?.SetCompoundDrawablesWithIntrinsicBounds(imageView.Drawable, null, null, null);
        }

        /// <summary>
        /// Both OnError overloads only switch to FitCenter and leave visibility unchanged, so a
        /// view hidden in SetupActivity stays hidden after a failed load.
        /// </summary>
        public void OnError()
        {
            imageView.SetScaleType(ScaleType.FitCenter);

        }

        public void OnError(Java.Lang.Exception p0)
        {
            imageView.SetScaleType(ScaleType.FitCenter);
        }
    }

}
