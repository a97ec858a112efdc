/*
 * Runs the box search screen, where a query can come from typing, voice recognition, a barcode
 * scanner or an incoming intent extra. Typing three or more non-space characters fetches
 * predictive suggestions, and clearing the text shows recent searches read from App.Database.
 * Submitting a query runs SearchBoxes on a background task. That opens ProductInfoActivity when
 * exactly one box comes back and ProductListActivity otherwise, then stores the query at the
 * newest end of the recent list. View handlers are attached in OnResume and detached in OnPause,
 * and the fields searchKey, suggestBoxesOn and errorSubtitle carry state between the handlers.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using IxtaLia.Activities.Zbar;
using System;
using System.Collections.Generic;
using Android.Speech;
using Android.Net;
using Android.Content.PM;
using Android;
using System.Collections.ObjectModel;
using IxtaLia.Adapters;
using RalriLin.Messages;
using RalriLin.Entities;
using GarvaNo;
using System.Threading.Tasks;
using System.Linq;
using RalriLin.EntitiesV1;
using Newtonsoft.Json;
using Google.Android.Material.Snackbar;
using IxtaLia.Helpers;
using IxtaLia.Helpers.Commons;
using IxtaLia.Helpers.AppAnalytics;
using System.Net;

namespace IxtaLia.Activities
{
    /// <summary>
    /// SingleTask means a running instance is reused and gets later launches through OnNewIntent
    /// instead of OnCreate.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask)]
    public class SearchActivity : BaseActivity
    {
        /// <summary>
        /// Request code passed to StartActivityForResult for speech recognition; OnActivityResult
        /// only acts on results carrying this code.
        /// </summary>
        public static int voiceRecognizerRequestCode = 1234;
        /// <summary>
        /// Request code passed to StartActivityForResult when OpenScanner launches ScannerActivity.
        /// </summary>
        public static int zbarResultRequestCode = 1000;

        /// <summary>
        /// Spinner dialog shown while SearchBoxes runs; built in InitVariables and built again in
        /// OnRestart with the same settings.
        /// </summary>
        ProgressDialog progressDialog;
        protected override int layoutResource => Resource.Layout.ActivitySearch;
        protected override string screenName => "Search Screen";

        #region Views

        ImageView searchCancelImage;
        ImageView voiceButton;
        ImageView barCodeScanButton;
        ListView suggestListView;
        ListView recentBoxSearchListView;
        LinearLayout voiceAndScanLayout;
        LinearLayout errorLayout;
        Button errorRefreshButton;
        EditText searchTextView;
        TextView subTitleText, clearAll;
        View footerView;

        #endregion

        #region Constants

        /// <summary>
        /// Request code for the camera permission prompt, compared in OnRequestPermissionsResult.
        /// </summary>
        public const int RequestCameraPermissionResultCode = 50;

        #endregion

        #region Private Fields

        /// <summary>
        /// Last query submitted by keyboard or voice. The refresh button and RetrySearch run it
        /// again, and OnResume writes it back into the text box.
        /// </summary>
        string searchKey;
        /// <summary>
        /// True while the text is long enough for suggestions. SuggestBoxes checks it on the UI
        /// thread so that a response arriving after the user cleared or submitted the text does not
        /// show the list.
        /// </summary>
        bool suggestBoxesOn;
        SuggestAdapter suggestAdapter;
        RecentBoxSearchAdapter recentBoxSearchAdapter;
        /// <summary>
        /// Backing list shared with suggestAdapter; OnSuggestItemClick indexes it by the clicked
        /// row position.
        /// </summary>
        ObservableCollection<PredictiveSearchItem> suggestResult;
        /// <summary>
        /// Backing list shared with recentBoxSearchAdapter; OnRecentBoxItemClick indexes it by
        /// position.
        /// </summary>
        ObservableCollection<RecentBox> recentBoxSearchResult;

        private InputMethodManager imm;
        /// <summary>
        /// Query handed in through the "SearchQueryFromBase" extra; when present, OnCreate searches
        /// it straight away.
        /// </summary>
        private string getSearchQuery;
        /// <summary>
        /// Set by the catch blocks to the message for the last failure, and tested after each
        /// database or suggestion call.
        /// </summary>
        private string errorSubtitle = "";
        /// <summary>
        /// Read from the "openScanner" extra, which defaults to -1 when absent; only the value 1
        /// opens the scanner on create.
        /// </summary>
        public int openScanner;
        #endregion

        #region Lifecycle
        /// <summary>
        /// The order matters: InitVariables attaches adapters to list views that FindControls must
        /// already have found, and SetupActivity reads the intent extras that the checks below use.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            FindControls();
            InitVariables();
            SetupActivity();

            // LoadProductListActivity awaits the whole background search, so Finish runs only
            // after the next screen has been started.
            if (getSearchQuery != null)
            {
                await LoadProductListActivity(getSearchQuery);
                this.Finish();
            }

            GetRecentBoxSearches();

            // Goes through the permission check, so the camera prompt may appear before the
            // scanner opens.
            if (openScanner == 1)
            {
                CheckForPermission();
            }
        }

        /// <summary>
        /// With SingleTask, a repeated launch lands here; the screen returns to its idle state and
        /// the recent list is reloaded from the database.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            ResetData();
            GetRecentBoxSearches();
        }

        /// <summary>
        /// Handlers are added here and removed in OnPause. Each += adds another subscription, so
        /// without the matching -= a handler would run several times after repeated resumes.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            searchCancelImage.Click += OnSearchCancelImageClick;
            clearAll.Click += ClearAll_Click;
            searchTextView.TextChanged += OnSearchTextChanged;
            searchTextView.EditorAction += HandleEditorAction;
            barCodeScanButton.Click += OnBarCodeScanButtonClick;
            errorRefreshButton.Click += OnErrorRefreshButtonClick;
            suggestListView.ItemClick += OnSuggestItemClick;
            voiceButton.Click += OnVoiceButtonClick;

            // Puts the last submitted query back into the box after returning from a result
            // screen.
            if (!string.IsNullOrEmpty(searchKey))
            {
                searchTextView.Text = searchKey;
            }

            // Moves the cursor to the end of any existing text and brings the keyboard up.
            if (searchTextView.Text.Length > 0)
            {
                searchTextView.SetSelection(searchTextView.Text.Length);
                imm.ShowSoftInput(searchTextView, ShowFlags.Implicit);
                imm.ToggleSoftInput(ShowFlags.Implicit, HideSoftInputFlags.ImplicitOnly);
            }

            searchTextView.RequestFocus();

        }

        /// <summary>
        /// Empties the visible list and the stored recent searches together, then hides the footer
        /// that holds this button.
        /// </summary>
        private void ClearAll_Click(object sender, EventArgs e)
        {
            recentBoxSearchAdapter.ClearData();
            App.Database.DeleteRecentBoxSearch();
            footerView.Visibility = ViewStates.Gone;
        }

        protected override void OnPause()
        {
            base.OnPause();

            searchCancelImage.Click -= OnSearchCancelImageClick;
            clearAll.Click -= ClearAll_Click;
            searchTextView.TextChanged -= OnSearchTextChanged;
            searchTextView.EditorAction -= HandleEditorAction;
            barCodeScanButton.Click -= OnBarCodeScanButtonClick;
            errorRefreshButton.Click -= OnErrorRefreshButtonClick;
            suggestListView.ItemClick -= OnSuggestItemClick;
            voiceButton.Click -= OnVoiceButtonClick;
        }

        /// <summary>
        /// Builds a fresh progress dialog whenever the activity comes back from being stopped, with
        /// the same settings as InitVariables.
        /// </summary>
        protected override void OnRestart()
        {
            base.OnRestart();

            progressDialog = new ProgressDialog(this)
            {
                Indeterminate = false
            };
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.loading_overlay_message));
            progressDialog.SetCancelable(false);
        }
        #endregion

        #region Setup
        /// <summary>
        /// Looks up the views in the inflated layout. clearAll is not found here because it lives
        /// in the footer, which InitVariables inflates separately.
        /// </summary>
        void FindControls()
        {
            subTitleText = FindViewById<TextView>(Resource.Id.SearchSubtitleText);

            searchCancelImage = FindViewById<ImageView>(Resource.Id.SearchCancelImage);
            searchTextView = FindViewById<EditText>(Resource.Id.SearchText);
            voiceAndScanLayout = FindViewById<LinearLayout>(Resource.Id.VoiceAndScanLayout);
            voiceButton = FindViewById<ImageView>(Resource.Id.VoiceSearch);
            barCodeScanButton = FindViewById<ImageView>(Resource.Id.BarcodeSearch);
            suggestListView = FindViewById<ListView>(Resource.Id.SearchSuggestListView);
            recentBoxSearchListView = FindViewById<ListView>(Resource.Id.RecentSearchListView);
            errorLayout = FindViewById<LinearLayout>(Resource.Id.ErrorLayout);
            errorRefreshButton = FindViewById<Button>(Resource.Id.ErrorRefreshButton);
        }

        /// <summary>
        /// Creates the progress dialog and binds each list view to an adapter over its own
        /// observable collection.
        /// </summary>
        void InitVariables()
        {
            progressDialog = new ProgressDialog(this)
            {
                Indeterminate = false
            };
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.loading_overlay_message));
            progressDialog.SetCancelable(false);

            suggestResult = new ObservableCollection<PredictiveSearchItem>();
            suggestAdapter = new SuggestAdapter(this, suggestResult);
            suggestListView.Adapter = suggestAdapter;

            recentBoxSearchResult = new ObservableCollection<RecentBox>();
            recentBoxSearchAdapter = new RecentBoxSearchAdapter(this, recentBoxSearchResult);
            recentBoxSearchListView.Adapter = recentBoxSearchAdapter;

            // The footer is inflated with no parent and stays hidden until recent searches exist.
            // clearAll must be looked up in the footer, not in the activity layout.
            footerView = ((LayoutInflater)GetSystemService(LayoutInflaterService)).Inflate(Resource.Layout.footer, null, false);
            footerView.Visibility = ViewStates.Gone;
            clearAll = footerView.FindViewById<TextView>(Resource.Id.ClearAll);

            recentBoxSearchListView.AddFooterView(footerView);
            recentBoxSearchListView.SetFooterDividersEnabled(false);
        }

        /// <summary>
        /// Reads the intent extras and gets the input method manager; imm must be set here because
        /// later handlers call it without checks.
        /// </summary>
        void SetupActivity()
        {
            subTitleText.Text = GetResource(Resource.String.search_subtitle);

            getSearchQuery = Intent.GetStringExtra("SearchQueryFromBase");

            imm = GetSystemService(Context.InputMethodService) as InputMethodManager;
            imm.ShowSoftInput(searchTextView, ShowFlags.Implicit);

            openScanner = Intent.GetIntExtra("openScanner", -1);
        }

        #endregion

        #region Event Handlers

        public void OnSearchCancelImageClick(object sender, EventArgs e)
        {
            ResetData();
        }

        /// <summary>
        /// Returns the screen to idle: grey empty text, voice and scan buttons shown, recent
        /// searches shown, suggestions hidden. While handlers are attached, setting the empty text
        /// also fires OnSearchTextChanged, which takes its empty-text branch.
        /// </summary>
        void ResetData()
        {
            searchTextView.SetText(String.Empty, TextView.BufferType.Normal);
            searchTextView.SetTextColor(Color.Rgb(102, 102, 102));
            suggestBoxesOn = false;

            searchCancelImage.Visibility = Android.Views.ViewStates.Gone;
            voiceAndScanLayout.Visibility = Android.Views.ViewStates.Visible;
            recentBoxSearchListView.Visibility = ViewStates.Visible;
            footerView.Visibility = ViewStates.Visible;
            suggestListView.Visibility = Android.Views.ViewStates.Gone;

            imm.ShowSoftInput(searchTextView, ShowFlags.Implicit);

        }

        /// <summary>
        /// Three cases on the text. Empty shows recents. More than two characters after trimming
        /// fetches suggestions: "abc" and "  abc " both qualify. Anything else, such as "ab" or
        /// whitespace only, just clears and hides suggestions.
        /// </summary>
        public async void OnSearchTextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            if (searchTextView.Text.Trim().Length > 2 || string.IsNullOrEmpty(searchTextView.Text))
            {
                if (string.IsNullOrEmpty(searchTextView.Text))
                {
                    // The empty case also reloads recent searches, so entries added by an earlier
                    // search show up here.
                    RunOnUiThread(() =>
                    {
                        searchTextView.SetTextColor(Color.Rgb(102, 102, 102));
                        suggestBoxesOn = false;

                        voiceAndScanLayout.Visibility = Android.Views.ViewStates.Visible;
                        searchCancelImage.Visibility = Android.Views.ViewStates.Gone;
                        recentBoxSearchListView.Visibility = ViewStates.Visible;
                        footerView.Visibility = ViewStates.Visible;
                        suggestListView.Visibility = Android.Views.ViewStates.Gone;
                        errorLayout.Visibility = ViewStates.Gone;
                        GetRecentBoxSearches();

                        imm.ShowSoftInput(searchTextView, ShowFlags.Implicit);
                    });
                }
                else
                {
                    // The darker colour marks active input; the grey set on reset marks the idle
                    // state.
                    searchTextView.SetTextColor(Color.Rgb(51, 51, 51));
                    suggestBoxesOn = true;

                    recentBoxSearchListView.Visibility = ViewStates.Gone;
                    footerView.Visibility = ViewStates.Gone;
                    voiceAndScanLayout.Visibility = Android.Views.ViewStates.Gone;
                    searchCancelImage.Visibility = Android.Views.ViewStates.Visible;

                    // Visibility of the suggestion list itself is decided inside SuggestBoxes
                    // after the response arrives.
                    await SuggestBoxes(searchTextView.Text);
                }
            }
            else
            {
                suggestAdapter.ClearData();
                suggestListView.Visibility = Android.Views.ViewStates.Gone;
            }
        }

        /// <summary>
        /// Passes only the id and name of the chosen suggestion to ProductInfoActivity, as a
        /// Product serialized to JSON under "BoxData".
        /// </summary>
        protected void OnSuggestItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var item = suggestResult[e.Position];
            var boxData = new Product
            {
                BoxId = item.BoxId,
                BoxName = item.Name
            };


            HideKeyboard(suggestListView);
            var intent = new Intent(this, typeof(ProductInfoActivity));
            var boxJsonString = JsonConvert.SerializeObject(boxData);
            intent.PutExtra("BoxData", boxJsonString);
            StartActivity(intent);
        }

        /// <summary>
        /// Fills the search box with the chosen recent query without searching. Setting the text
        /// fires OnSearchTextChanged, so a name of three or more characters then fetches
        /// suggestions.
        /// </summary>
        public void OnRecentBoxItemClick(int position)
        {
            var item = recentBoxSearchResult[position];

            recentBoxSearchListView.Visibility = ViewStates.Gone;
            footerView.Visibility = ViewStates.Gone;

            searchTextView.SetText(item.BoxName, TextView.BufferType.Normal);
            searchTextView.SetSelection(searchTextView.Text.Length);
            imm.ShowSoftInput(searchTextView, ShowFlags.Implicit);
        }

        /// <summary>
        /// The database keeps entries oldest first, but the list shows them newest first, so the
        /// display position refers to the reversed list. Example: stored [A,B,C] is shown as
        /// [C,B,A]; position 0 reverses to [C,B,A], removes C, reverses back to [A,B] for saving,
        /// then reverses again to [B,A] for display.
        /// </summary>
        public void OnRemoveBoxItemClick(int position)
        {
            List<RecentBox> recentBoxSearches = new List<RecentBox>();
            try
            {
                recentBoxSearches = App.Database.GetRecentBoxSearches();

                recentBoxSearches.Reverse();
                recentBoxSearches.RemoveAt(position);
                recentBoxSearches.Reverse();

                App.Database.UpdateRecentBoxSearch(recentBoxSearches);
                recentBoxSearches.Reverse();

                // When the last entry is removed, the footer with the clear-all button is hidden
                // as well.
                if (recentBoxSearches == null || recentBoxSearches.Count == 0)
                {
                    recentBoxSearchAdapter.ClearData();
                    footerView.Visibility = ViewStates.Gone;

                }
                else
                {
                    recentBoxSearchAdapter.ClearData();
                    recentBoxSearchAdapter.FeedData(recentBoxSearches);

                    RunOnUiThread(() =>
                    {
                        recentBoxSearchAdapter.NotifyDataSetChanged();
                    });
                }
            }
            catch (System.Exception ex)
            {
                Common.TrackError(ex);
                errorSubtitle = GetResource(Resource.String.generic_subtitle);
            }
            if (!string.IsNullOrEmpty(errorSubtitle))
            {
                RunOnUiThread(() =>
                {
                });
            }

        }

        public void OnVoiceButtonClick(object sender, EventArgs e)
        {
            StartVoiceRecognitionActivity();
        }

        public void OnBarCodeScanButtonClick(object sender, EventArgs e)
        {
            CheckForPermission();
        }

        /// <summary>
        /// From API 23 the camera permission is requested at run time. When it is not yet granted,
        /// the scanner opens later from OnRequestPermissionsResult; on older versions the
        /// permission is granted at install.
        /// </summary>
        public void CheckForPermission()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                var requestedPermissions = new string[] { Manifest.Permission.Camera };
                if (this.CheckSelfPermission(requestedPermissions[0]) == Permission.Granted)
                {
                    OpenScanner();
                }
                else
                    RequestPermissions(requestedPermissions, RequestCameraPermissionResultCode);
            }
            else
                OpenScanner();
        }

        /// <summary>
        /// Hides the error panel and repeats the search for searchKey.
        /// </summary>
        public async void OnErrorRefreshButtonClick(object sender, EventArgs e)
        {
            errorLayout.Visibility = ViewStates.Gone;
            await LoadProductListActivity(searchKey);
        }

        /// <summary>
        /// Replaces both lists with the error panel, filled with the given title and subtitle; the
        /// refresh button appears only when requested.
        /// </summary>
        public void HandlePostErrorState(string title, string subTitle, bool showRefreshButton)
        {
            recentBoxSearchListView.Visibility = ViewStates.Gone;
            footerView.Visibility = ViewStates.Gone;
            suggestListView.Visibility = ViewStates.Gone;
            if (showRefreshButton)
                errorRefreshButton.Visibility = ViewStates.Visible;
            else
                errorRefreshButton.Visibility = ViewStates.Gone;

            TextView errorTitleTextView = FindViewById<TextView>(Resource.Id.ErrorTitleText);
            TextView errorSubtitleTextView = FindViewById<TextView>(Resource.Id.ErrorSubtitleText);

            errorTitleTextView.Text = title;
            errorSubtitleTextView.Text = subTitle;

            errorLayout.Visibility = ViewStates.Visible;
        }

        #endregion

        #region Scanner
        /// <summary>
        /// Only the camera permission is requested, so only the first result is checked. An empty
        /// result array, as when the prompt is interrupted, is treated the same as a refusal.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            if (requestCode == RequestCameraPermissionResultCode)
            {
                if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                {
                    OpenScanner();
                }
                else
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.CameraRejected), ToastLength.Long);
            }
        }

        /// <summary>
        /// The result comes back to OnActivityResult under zbarResultRequestCode.
        /// </summary>
        public void OpenScanner()
        {
            Intent intent = new Intent(this, typeof(ScannerActivity));
            StartActivityForResult(intent, zbarResultRequestCode);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Acts on the Done action or on an Enter key event. Handled stays false for other actions
        /// so the default editor behaviour still applies. Whitespace-only text is consumed without
        /// searching.
        /// </summary>
        private async void HandleEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            e.Handled = false;
            if (e.ActionId == ImeAction.Done || (e.Event != null && e.Event.KeyCode == Keycode.Enter))
            {
                if (!string.IsNullOrEmpty(searchTextView.Text.Trim()))
                {
                    // Clearing the flag stops any suggestion response still in flight from
                    // reopening the list.
                    suggestBoxesOn = false;
                    searchKey = searchTextView.Text.Trim();
                    await LoadProductListActivity(searchKey);
                    // Writes the trimmed query back, which fires OnSearchTextChanged again with
                    // the submitted text.
                    searchTextView.Text = searchKey;
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Loads the stored recent searches and reverses them so the newest appears first. The
        /// footer is shown when there are entries, and only the clear-all text is hidden when there
        /// are none.
        /// </summary>
        void GetRecentBoxSearches()
        {
            try
            {
                List<RecentBox> recentBoxes = App.Database.GetRecentBoxSearches();
                recentBoxes.Reverse();
                if (recentBoxes == null || recentBoxes.Count == 0)
                {
                    recentBoxSearchAdapter.ClearData();
                    clearAll.Visibility = ViewStates.Gone;
                }

                else
                {
                    recentBoxSearchAdapter.ClearData();
                    recentBoxSearchAdapter.FeedData(recentBoxes);
                    footerView.Visibility = ViewStates.Visible;
                    RunOnUiThread(() =>
                    {
                        recentBoxSearchAdapter.NotifyDataSetChanged();
                    });
                }
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
                errorSubtitle = GetResource(Resource.String.generic_subtitle);
            }
            if (!string.IsNullOrEmpty(errorSubtitle))
            {
                RunOnUiThread(() =>
                {
                });
            }
        }

        /// <summary>
        /// Fetches suggestions for the query and maps each repository item into the adapter's
        /// PredictiveSearchItem. The mapping renames BoxName to Name, CategoryFriendlyName to
        /// CategoryName, and maps SellPrice, CashPrice and ExchangePrice to BoxSellPrice,
        /// BoxCashPrice and BoxVoucherPrice.
        /// </summary>
        protected async Task SuggestBoxes(string query)
        {
            try
            {
                errorLayout.Visibility = ViewStates.Gone;
                List<RalriLin.EntitiesV1.PredictiveSearchItem> recentBoxResponse = await RalriLin.RepositoriesV1.SearchRepository.SuggestBoxes(query);
                // Old suggestions are dropped before the new response is examined, so an empty
                // response leaves nothing from the previous query.
                suggestAdapter.ClearData();

                if (recentBoxResponse == null || recentBoxResponse.Count == 0)
                {
                    RunOnUiThread(() =>
                    {
                        suggestAdapter.ClearData();
                        suggestListView.Visibility = ViewStates.Gone;
                    });
                }
                else
                {
                    List<PredictiveSearchItem> items = new List<PredictiveSearchItem>();
                    foreach (RalriLin.EntitiesV1.PredictiveSearchItem item in recentBoxResponse)
                    {

                        PredictiveSearchItem searchResultItem = new PredictiveSearchItem
                        {
                            BoxId = item.BoxId,
                            Name = item.BoxName,
                            CategoryName = item.CategoryFriendlyName,
                            BoxSellPrice = item.SellPrice,
                            BoxCashPrice = item.CashPrice,
                            BoxVoucherPrice = item.ExchangePrice,
                        };
                        items.Add(searchResultItem);
                    }

                    // The list is shown only if suggestBoxesOn is still true when this runs on the
                    // UI thread.
                    RunOnUiThread(() =>
                    {
                        if (suggestBoxesOn)
                        {
                            voiceAndScanLayout.Visibility = ViewStates.Gone;
                            recentBoxSearchListView.Visibility = ViewStates.Gone;
                            footerView.Visibility = ViewStates.Gone;
                            suggestListView.Visibility = ViewStates.Visible;

                            suggestAdapter.FeedData(items);
                            suggestAdapter.NotifyDataSetChanged();
                        }
                    });
                }
            }
            catch (System.Threading.Tasks.TaskCanceledException)
            {
                suggestBoxesOn = false;
            }
            catch (System.TimeoutException ex)
            {
                Common.TrackError(ex);
                errorSubtitle = GetResource(Resource.String.box_search_timeout);
            }
            catch (System.Net.WebException ex)
            {
                Common.TrackError(ex);
                errorSubtitle = GetResource(Resource.String.connection_disabled_desc);
            }
            catch (System.ApplicationException ex)
            {
                Common.TrackError(ex);
                errorSubtitle = ex.Message;
            }
            catch (System.Exception ex)
            {
                Common.TrackError(ex);
                errorSubtitle = GetResource(Resource.String.generic_subtitle);
            }
            if (!string.IsNullOrEmpty(errorSubtitle))
            {
                RunOnUiThread(() =>
                {
                });
            }
        }

        /// <summary>
        /// Hides the keyboard and runs SearchBoxes on the thread pool. Task.Run with an async
        /// lambda returns a task that completes only when SearchBoxes has finished, so callers that
        /// await it wait for the whole search. Null or empty queries do nothing.
        /// </summary>
        public async Task LoadProductListActivity(string searchQuery)
        {
            HideKeyboard(suggestListView);
            if (!string.IsNullOrEmpty(searchQuery))
                await Task.Run(() => this.SearchBoxes(searchQuery));
        }

        /// <summary>
        /// Runs off the UI thread, so every dialog change goes through RunOnUiThread. The search is
        /// logged to analytics, then pre-login settings are loaded before the settings flag is
        /// read. The category list [1] and store list [-1] are passed as they stand, with
        /// "popularity" and "desc" added only when relevance search is enabled.
        /// </summary>
        private async Task SearchBoxes(string searchQuery, int pNum = 1, int pSize = 10)
        {
            SearchResultData searchResponse = null;



            List<int> cats = new List<int>();
            List<int> stores = new List<int>();

            try
            {

                RunOnUiThread(() =>
                {
                    try
                    {
                        if (null != progressDialog && !progressDialog.IsShowing)
                        {
                            progressDialog.Show();
                        }
                    }
                    catch (Exception ex)
                    {
                        Common.TrackError(ex);
                    }
                });
                AnalyticsHelper.GetInstance(this).LogEventSearch(searchQuery);
                await Settings.LoadPreloginSettings(this);
                cats.Add(1);
                stores.Add(-1);
                if (IxtaLialication.Current.AppSettings.isBoxesRelevanceSearchEnabled)
                {
                    searchResponse = await RalriLin.RepositoriesV1.SearchRepository.SearchBoxes(searchQuery, cats, 0, false, false, stores, 0, 0, pNum, pSize, "popularity", "desc");
                }
                else
                {
                    searchResponse = await RalriLin.RepositoriesV1.SearchRepository.SearchBoxes(searchQuery, cats, 0, false, false, stores, 0, 0, pNum, pSize);
                }

                // Exactly one box opens its detail page directly. Zero or several boxes, or a null
                // response, open the product list, which receives the response through the static
                // previousSearchResultData field.
                if (searchResponse != null && searchResponse.BoxList.Count() == 1)
                {
                    LoadProductInfoPage(searchResponse.BoxList[0]);
                }
                else
                {
                    var intent = new Intent(this, typeof(ProductListActivity));
                    intent.PutExtra("SearchQuery", searchQuery);
                    ProductListActivity.previousSearchResultData = searchResponse;
                    this.StartActivity(intent);
                }
                // Recorded only when no exception was thrown earlier in the try block, after
                // navigation has started.
                InsertRecentBoxSearch(searchQuery);
            }
            catch (System.TimeoutException ex)
            {
                Common.TrackError(ex);
                errorSubtitle = Common.GetStringResource(this, Resource.String.box_search_timeout);
                Snackbar.Make(searchTextView, errorSubtitle, Snackbar.LengthIndefinite).
                    SetAction(Common.GetStringResource(this, Resource.String.button_text_retry), new Action<View>((View v) =>
                    {
                        RetrySearch();
                    })).Show();
            }
            catch (System.Net.WebException)
            {
                // A snackbar with a retry action appears only when CheckNetworkConnection reports
                // true; otherwise this catch shows nothing.
                var isNetworkAvaliable = await CheckNetworkConnection();
                if (isNetworkAvaliable)
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.connection_error_subtitle);
                    Snackbar.Make(searchTextView, errorSubtitle, Snackbar.LengthIndefinite).
                        SetAction(Common.GetStringResource(this, Resource.String.button_text_retry), new Action<View>((View v) =>
                        {
                            RetrySearch();
                        })).Show();
                }
            }
            catch (System.ApplicationException ex)
            {
                Common.TrackError(ex);
                errorSubtitle = ex.Message;
                // When the error message contains either of these codes, the product list opens
                // anyway and the method returns without a snackbar; the finally block still
                // dismisses the dialog.
                if (errorSubtitle.Contains("1043") || errorSubtitle.Contains("1017"))
                {
                    var intent = new Intent(this, typeof(ProductListActivity));
                    intent.PutExtra("SearchQuery", searchQuery);
                    ProductListActivity.previousSearchResultData = searchResponse;
                    this.StartActivity(intent);
                    return;
                }

                Snackbar.Make(searchTextView, errorSubtitle, Snackbar.LengthIndefinite).
                    SetAction(Common.GetStringResource(this, Resource.String.button_text_close), new Action<View>((View v) =>
                    {
                        Common.HideSnackBar();
                    })).Show();
            }
            catch (System.Exception ex)
            {
                Common.TrackError(ex);
                errorSubtitle = Common.GetStringResource(this, Resource.String.generic_subtitle);
                Snackbar.Make(searchTextView, errorSubtitle, Snackbar.LengthIndefinite).
                    SetAction(Common.GetStringResource(this, Resource.String.button_text_retry), new Action<View>((View v) =>
                    {
                        RetrySearch();
                    })).Show();
            }
            finally
            {
                // Runs on every exit path, including the early return above, so the spinner does
                // not stay on screen.
                RunOnUiThread(() =>
                {
                    try
                    {
                        if (null != progressDialog && progressDialog.IsShowing)
                        {
                            progressDialog.Dismiss();
                        }
                    }
                    catch (Exception ex)
                    {
                        Common.TrackError(ex);
                    }
                });
            }
        }

        /// <summary>
        /// Adds the query as the newest stored entry. A case-insensitive duplicate is removed
        /// first, so "Phone" after "phone" leaves one entry spelt "Phone" at the newest end. If the
        /// list then exceeds five, one entry is dropped from the oldest end: [a,b,c,d,e] plus "f"
        /// becomes [b,c,d,e,f].
        /// </summary>
        protected void InsertRecentBoxSearch(string searchQuery)
        {
            // The recent list is hidden at once because the screen is moving on to results.
            RunOnUiThread(() =>
            {
                recentBoxSearchListView.Visibility = ViewStates.Gone;
                footerView.Visibility = ViewStates.Gone;
            });
            RecentBox recentBox = new RecentBox();
            List<RecentBox> recentRecentBoxes = new List<RecentBox>();
            try
            {
                recentRecentBoxes = App.Database.GetRecentBoxSearches();
                if (recentRecentBoxes.Count > 0)
                {
                    if (recentRecentBoxes.Any(box => string.Equals(box.BoxName, searchQuery, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        var index = recentRecentBoxes.FindIndex(box => string.Equals(box.BoxName, searchQuery, StringComparison.InvariantCultureIgnoreCase));
                        recentRecentBoxes.RemoveAt(index);
                        recentBox.BoxName = searchQuery;
                        recentRecentBoxes.Add(recentBox);
                    }
                    else
                    {
                        recentBox.BoxName = searchQuery;
                        recentRecentBoxes.Add(recentBox);
                    }
                }
                else
                {
                    recentBox.BoxName = searchQuery;
                    recentRecentBoxes.Add(recentBox);
                }

                if (recentRecentBoxes.Count > 5)
                {
                    recentRecentBoxes.RemoveAt(0);
                }

                // Writes the complete list back, not just the new entry.
                App.Database.InsertRecentBoxSearch(recentRecentBoxes);
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
                errorSubtitle = GetResource(Resource.String.generic_subtitle);
            }

            if (!string.IsNullOrEmpty(errorSubtitle))
            {
                RunOnUiThread(() =>
                {
                });
            }
        }

        /// <summary>
        /// Repeats the search for searchKey on a background task; the snackbar actions use this for
        /// retry.
        /// </summary>
        async Task RetrySearch()
        {
            await Task.Run(() => this.SearchBoxes(searchKey));
        }

        /// <summary>
        /// Maps a single search hit to the Product model that ProductInfoActivity reads from
        /// "BoxData". Each .Value throws InvalidOperationException if that nullable field is null;
        /// because this is called inside SearchBoxes' try block, that lands in its generic catch.
        /// </summary>
        public void LoadProductInfoPage(NewBox boxData)
        {
            Product soldBox = new Product
            {
                CashPrice = boxData.CashPrice.Value,
                CategoryFriendlyName = boxData.CategoryFriendlyName,
                CategoryId = boxData.CategoryId.Value,
                EcomQuantityOnHand = boxData.EcomQuantityOnHand.ToString(),
                ExchangePrice = boxData.ExchPrice.Value,
                BoxId = boxData.BoxId,
                ImageUrls = new Helpers.Models.ProductImageUrl
                {
                    LargeImageURL = boxData.ImageURLs.LargeImageURL,
                    MasterBoxLarge = boxData.ImageURLs.MasterBoxLarge
                },
                CannotBuy = boxData.IsDiscontinued,
                IsNewBox = boxData.IsNew,
                BoxName = boxData.BoxName,
                SellPrice = boxData.SellPrice.Value,
                SuperCatFriendlyName = boxData.SuperCatName
            };

            var intent = new Intent(this.ApplicationContext, typeof(ProductInfoActivity));
            var boxJsonString = JsonConvert.SerializeObject(soldBox);
            intent.PutExtra("BoxData", boxJsonString);
            this.StartActivity(intent);
        }

        /// <summary>
        /// Only a successful speech result is acted on. The first recognised phrase becomes
        /// searchKey, is logged as a voice search and is searched like a typed query.
        /// </summary>
        protected override async void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (requestCode == voiceRecognizerRequestCode && resultCode == Result.Ok)
            {
                var matches = data.GetStringArrayListExtra(RecognizerIntent.ExtraResults).ToList();
                searchKey = matches.FirstOrDefault();

                if (!string.IsNullOrEmpty(searchKey))
                {
                    AnalyticsHelper.GetInstance(this).LogEventSearchByVoice(searchKey);
                    await LoadProductListActivity(searchKey);
                }
            }
        }

        /// <summary>
        /// Asks the package manager whether any activity handles speech recognition before
        /// launching it. With none found, a toast appears and the app details settings page for the
        /// Google search app opens. If that page cannot be resolved, the general app details
        /// settings screen without a package opens instead.
        /// </summary>
        public void StartVoiceRecognitionActivity()
        {
            var speechIntent = new Intent(RecognizerIntent.ActionRecognizeSpeech);
            var activities = PackageManager.QueryIntentActivities(speechIntent, 0).ToList();

            if (activities.Any())
            {
                voiceButton.Enabled = true;
                Intent intent = new Intent(RecognizerIntent.ActionRecognizeSpeech);
                intent.PutExtra(RecognizerIntent.ExtraLanguageModel, RecognizerIntent.LanguageModelFreeForm);
                intent.PutExtra(RecognizerIntent.ExtraPrompt, GetResource(Resource.String.voiceSearchPrompt));
                StartActivityForResult(intent, voiceRecognizerRequestCode);
            }
            else
            {
                Common.ShowToast(this, "Please enable Google app from your Device.", ToastLength.Long);
                try
                {
                    var uri = Android.Net.Uri.Parse("package:com.google.android.googlequicksearchbox");
                    var intent = new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings, uri);
                    this.StartActivity(intent);
                }
                catch (ActivityNotFoundException)
                {
                    var intent = new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings);
                    this.StartActivity(intent);
                }
            }



        }
        #endregion
    }

}
