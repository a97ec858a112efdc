/*
 * Shows a paged list of products for a search query, a category, a banner or a blog entry, and
 * lets the shopper sort, filter, switch between list and grid, open a product or add it to a
 * basket. Intent extras are read by GetIntentData, InitVariables builds the shared
 * intentFilterData from them, and SearchBoxes sends that filter to SearchRepository on a worker
 * thread. Each result passes through LoadFacetsAndPriceData, which rebuilds the facet lists, price
 * bounds and record count, and then through UpdateUIElements on the UI thread, which feeds the
 * adapter and decides whether more pages exist. Click, scroll and sort handlers are attached and
 * detached together by EnableDisableClick and stay off while the one-time hint overlay is up. Page
 * number, page size, the grid flag and the filter data are static, so a new instance starts from
 * whatever the last one left there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using IxtaLia.Adapters.ProductListing;
using IxtaLia.Helpers;
using IxtaLia.Models;
using IxtaLia.Helpers.Models;
using RalriLin.Entities;
using RalriLin.Messages;
using RalriLin.RepositoriesV1;
using Google.Android.Material.Snackbar;
using Newtonsoft.Json;
using RalriLin.Helpers.Models;

namespace IxtaLia.Activities
{
    /// <summary>
    /// SingleTop means that a new intent for this activity, while it is already on top, reaches the
    /// same instance through OnNewIntent instead of creating another one. That is why OnCreate and
    /// OnNewIntent run the same loading path, with OnNewIntent skipping the one-time setup.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class ProductListActivity : BaseActivity, AdapterView.IOnItemClickListener
    {
        #region FACTOR UI

        ProgressBar progressBar;
        ProgressDialog progressDialog;
        TextView subTitleText;
        TextView textSearchMessage;
        RecyclerView searchRecyclerView;
        ImageView switchToGrid;
        TextView txtOnbordingMsgNote;
        TextView sortByTextViewOverlay;
        /// <summary>
        /// rlOverlay is the hint overlay that ShowOnBoardingLayout shows once. While it is visible,
        /// the click, scroll and sort handlers stay detached, and OnResume and OnPause leave them
        /// alone.
        /// </summary>
        RelativeLayout llOnboardingTitleLayout, rlOverlay;
        #endregion FACTOR UI

        #region Private Variables

        /// <summary>
        /// A categoryID above 1 makes the listing category based. A non-zero superCatId is sent
        /// with every search and makes UpdateUIElements read its rows from BoxesList.
        /// </summary>
        public int categoryID, superCatId;
        /// <summary>
        /// The intent's attributesData string replaces this initial value in GetIntentData and is
        /// null when the extra is missing. It is passed unchanged to every search, next to the
        /// attribute map built from the filter.
        /// </summary>
        string attributesData = "";
        string categoryName;
        string query;
        Intent boxDetailIntent;
        List<AttributeInfoModel> attributeInfoModelList;
        /// <summary>
        /// Click handlers index this list with adapter positions. RetrySearch and
        /// AppendRecyclerViewMessage add or remove its trailing row directly and then notify the
        /// adapter.
        /// </summary>
        List<NewBox> recyclerSearchResult;
        RecyclerView.LayoutManager layoutManager;
        SearchResultRecyclerViewAdapter searchRecyclerViewAdapter;
        #endregion Private Variables
        #region Public Variables

        /// <summary>
        /// This is static and is read by every OnCreate and OnNewIntent. No member of this class
        /// ever assigns it, so whatever result was last stored here is shown again until it is
        /// replaced.
        /// </summary>
        public static SearchResultData previousSearchResultData = null;
        public static int pageSize = 10;
        /// <summary>
        /// pageNumber is reset to 1 by InitVariables, a new sort and a filter change, and
        /// LoadMoreItems advances it by one for each page. pageSize is only read, and it is passed
        /// with RetrySearch and paged loads.
        /// </summary>
        public static int pageNumber = 1;
        /// <summary>
        /// This is the request code that OpenScanner uses to start the scanner for a result.
        /// </summary>
        public static int zbarResultRequestCode = 1000;
        ProductListRecyclerViewOnScrollListener onScrollListener;
        /// <summary>
        /// totalRecords holds the total match count from the last result, not the number of rows
        /// loaded. It drives the paging test in UpdateUIElements and the count in the subtitle.
        /// </summary>
        int totalRecords;
        public static bool isGridView;
        bool isBannerClick;
        public bool isBlogClick;
        int inStockOnline;
        /// <summary>
        /// loadMoreBoxes records whether the last page suggested more pages. loadingMoreBoxes is
        /// true from the moment a scroll starts a page load until UpdateUIElements shows that page.
        /// </summary>
        bool loadMoreBoxes;
        bool loadingMoreBoxes;
        /// <summary>
        /// The timer stays null until the overlay is first shown on this instance. OnResume and
        /// OnPause only switch handlers when the timer exists and the overlay is hidden.
        /// </summary>
        System.Timers.Timer onBoardingTimer;
        protected override int layoutResource => Resource.Layout.activity_product_list;
        protected override string screenName => "Product List Screen";

        /// <summary>
        /// This static reference is set to the most recently created instance in InitVariables.
        /// </summary>
        public static ProductListActivity productListActivity;
        private ImageView imgfilter;
        #endregion Public Variables

        #region SORT N FILTER

        TextView emptyTextView;
        LinearLayout btnSortLinearLayout, filterLinearLayout, sortLinearLayout;
        TextView sortByTextView;
        TextView btnfilterDataTextView;
        /// <summary>
        /// This static object holds the full search state: query, category, store and attribute
        /// facets, prices and sort. InitVariables and ApplyOrRemoveFilter replace it, SearchBoxes
        /// reads it, and LoadFacetsAndPriceData writes facets and price bounds back into it.
        /// </summary>
        public static FilterData intentFilterData;
        List<Category> facetCategories;
        List<string> sortByPopupList;
        List<string> sortByHeaderList;
        /// <summary>
        /// sortByValue keeps the popup text of the active sort, which is compared with the tapped
        /// text so that picking the same sort again does nothing. selectedSortBy keeps its popup
        /// position, which marks the current choice when the dialog opens.
        /// </summary>
        string sortByValue;
        int selectedSortBy;
        FrameLayout alertlayout;
        /// <summary>
        /// The mode of the last item added to a basket, set by ShowShoppingAlert. OnGotoBasketClick
        /// uses it to choose which basket opens.
        /// </summary>
        Mode ShoppingBasketMode;
        RelativeLayout gotobasketRelativeLayout;
        LinearLayout continueshoppingLayout;
        FrameLayout shoppingAlertFramelayout;
        public static bool handleOnBackClick;

        #endregion SORT N FILTER

        public const int RequestCameraPermissionResultCode = 50;
        bool isUserSessionValid;
        Member userInformation;

        #region Events

        /// <summary>
        /// The order of the setup calls matters. Views must be found before anything touches them,
        /// the intent must be read before InitVariables builds the filter from it, and
        /// SetupActivity reads intentFilterData.Query and attaches the adapter that InitVariables
        /// created. The four calls before the try are not covered by its catch.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            FindControls();
            GetIntentData(Intent);
            InitVariables(initSpecificVariables: true);
            SetupActivity(refreshData: true);
            try
            {
                // A non-null previousSearchResultData is a result handed over by another screen.
                // It is shown directly, and a search only runs when it has no rows.
                if (previousSearchResultData != null)
                {
                    if (previousSearchResultData.BoxList.Count() == 0)
                    {
                        // Task.Run with an async lambda returns a task that finishes only when
                        // SearchBoxes has finished, so SetSubTitleText below sees the totalRecords
                        // the search set. SearchBoxes hands its view changes to the UI thread
                        // itself.
                        await Task.Run(() => SearchBoxes());
                    }
                    else
                    {
                        // The stored result is shown without a request, so the page count and
                        // facets come from it as if it had just arrived.
                        totalRecords = previousSearchResultData.TotalRecords;
                        LoadFacetsAndPriceData(searchResultData: previousSearchResultData);
                        RunOnUiThread(() => UpdateUIElements(previousSearchResult: previousSearchResultData));

                        if (PreferenceHelper.With(this).GetBoolean("isFilterScreenOnBoardingCompleted", true))
                        {
                            ShowOnBoardingLayout(previousSearchResultData);
                        }
                        else
                        {
                            // With the hint already shown once, no overlay blocks the screen, so
                            // handlers are attached straight away.
                            EnableDisableClick(isEnabled: true);
                        }
                    }
                }
                else if (categoryID > 1 || isBannerClick || isBlogClick)
                {
                    await Task.Run(() => SearchBoxes());
                }
                else
                {
                    // With a null result, UpdateUIElements shows the no-results message and
                    // enables only the filter button.
                    totalRecords = 0;
                    RunOnUiThread(() => UpdateUIElements(previousSearchResult: null));
                }
                SetSubTitleText();
            }
            catch (Exception e)
            {
                Common.TrackError(e);
            }
        }

        /// <summary>
        /// This follows the OnCreate path. InitVariables(false) keeps the adapter, scroll listener,
        /// dialog and detail intent, and SetupActivity(false) does not add another item decoration
        /// or scroll listener. The new intent is read from the parameter rather than the Intent
        /// property.
        /// </summary>
        protected override async void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            GetIntentData(intentData: intent);
            InitVariables(initSpecificVariables: false);
            SetupActivity(refreshData: false);
            // A new intent reuses this single-top activity, so rows from the previous listing are
            // cleared before the new one loads.
            searchRecyclerViewAdapter.ClearData();
            searchRecyclerViewAdapter.NotifyDataSetChanged();
            try
            {
                if (previousSearchResultData != null)
                {
                    if (previousSearchResultData.BoxList.Count() == 0)
                    {
                        await Task.Run(() => SearchBoxes());
                    }
                    else
                    {
                        totalRecords = previousSearchResultData.TotalRecords;
                        LoadFacetsAndPriceData(searchResultData: previousSearchResultData);
                        RunOnUiThread(() => UpdateUIElements(previousSearchResult: previousSearchResultData));

                        if (PreferenceHelper.With(this).GetBoolean("isFilterScreenOnBoardingCompleted", true))
                        {
                            ShowOnBoardingLayout(previousSearchResultData);
                        }
                        else
                        {
                            EnableDisableClick(isEnabled: true);
                        }
                    }
                }
                else if (categoryID > 1 || isBannerClick || isBlogClick)
                {
                    await Task.Run(() => SearchBoxes());
                }
                else
                {
                    totalRecords = 0;
                    RunOnUiThread(() => UpdateUIElements(previousSearchResult: null));
                }
                SetSubTitleText();
            }
            catch (Exception e)
            {
                Common.TrackError(e);
            }
        }

        /// <summary>
        /// Login state is read again on every resume, so a basket add uses the current session. The
        /// wishlist refresh and redraw let rows reflect changes made on other screens.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            // A live timer with the overlay gone means the hint has been dismissed, so clicks are
            // turned back on. While the overlay is still up, they stay off.
            if (onBoardingTimer != null && rlOverlay.Visibility != ViewStates.Visible)
            {
                EnableDisableClick(isEnabled: true);
            }

            SetPreferences();
            if (searchRecyclerViewAdapter != null)
            {
                Common.RefreshWishList();
                searchRecyclerViewAdapter.NotifyDataSetChanged();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Handlers are detached while paused so that scroll and click events cannot act on the
            // screen in the background. This only happens once the hint has been dismissed.
            if (onBoardingTimer != null && rlOverlay.Visibility != ViewStates.Visible)
            {
                EnableDisableClick(isEnabled: false);
            }
        }
        
        /// <summary>
        /// alertlayout and shoppingAlertFramelayout are found by the same view id, so both refer to
        /// the same basket alert. Hiding it does not consume the press: the back navigation below
        /// still runs.
        /// </summary>
        public override void OnBackPressed()
        {
            
            // alertlayout stays null until ShowShoppingAlert has run at least once.
            if (alertlayout != null)
            {
                if (alertlayout.Visibility == ViewStates.Visible)
                {

                    alertlayout.Visibility = ViewStates.Gone;
                    shoppingAlertFramelayout.Visibility = ViewStates.Gone;
                }
            }

            // A listing opened with HandleOnBackClick returns to a fresh home task instead of the
            // previous screen.
            if (handleOnBackClick == true)
            {
                Intent intent = new Intent(Application.Context, typeof(HomeActivity));
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                this.StartActivity(intent);
            }
            else
                base.OnBackPressed();

            
        }

        #endregion Events

        #region Initializations

        /// <summary>
        /// Views the layout does not contain come back null. EnableDisableClick checks its views
        /// for null, but most other members use these fields without a check.
        /// </summary>
        void FindControls()
        {
            progressBar = FindViewById<ProgressBar>(Resource.Id.ProgressBar);
            subTitleText = FindViewById<TextView>(Resource.Id.SubTitleText);
            switchToGrid = FindViewById<ImageView>(Resource.Id.SwitchImageView);
            searchRecyclerView = FindViewById<RecyclerView>(Resource.Id.SearchRecyclerView);

            textSearchMessage = FindViewById<TextView>(Resource.Id.TxtSearchMessage);
            txtOnbordingMsgNote = FindViewById<TextView>(id: Resource.Id.txtOnbordingMsgNote);
            rlOverlay = FindViewById<RelativeLayout>(Resource.Id.rlOverlay);
            llOnboardingTitleLayout = FindViewById<RelativeLayout>(Resource.Id.LLOnboardingTitleLayout);

            btnSortLinearLayout = FindViewById<LinearLayout>(Resource.Id.btnSortLinearLayout);
            filterLinearLayout = FindViewById<LinearLayout>(Resource.Id.btnFilter);
            sortLinearLayout = FindViewById<LinearLayout>(Resource.Id.sortLinearLayout);
            sortByTextView = FindViewById<TextView>(Resource.Id.sortByTextView);
            sortByTextViewOverlay = FindViewById<TextView>(Resource.Id.sortByTextViewOverlay);
            btnfilterDataTextView = FindViewById<TextView>(Resource.Id.btnFilterData);
            emptyTextView = FindViewById<TextView>(Resource.Id.empty_view);
            imgfilter = FindViewById<ImageView>(Resource.Id.imgfilter);
            gotobasketRelativeLayout = FindViewById<RelativeLayout>(Resource.Id.gotobasketRelativeLayout);
            continueshoppingLayout = FindViewById<LinearLayout>(Resource.Id.continueshoppingLayout);
            shoppingAlertFramelayout = FindViewById<FrameLayout>(Resource.Id.shoppingalertframelayout);

        }

        /// <summary>
        /// Each missing extra falls back to a default: strings become null, the flags become false,
        /// and inStockOnline and superCatId become 0. handleOnBackClick is static, so every new
        /// intent sets it again.
        /// </summary>
        void GetIntentData(Intent intentData)
        {
            // Category 1 is the default and is treated throughout as "all categories"; only ids
            // above 1 count as a chosen category.
            categoryID = intentData.GetIntExtra("CategoryID", 1);
            categoryName = intentData.GetStringExtra("CategoryName");
            query = intentData.GetStringExtra("SearchQuery");
            isBannerClick = intentData.GetBooleanExtra("BannerClick", false);
            isBlogClick = intentData.GetBooleanExtra("isBlogClick", false);
            inStockOnline = intentData.GetIntExtra("isInStock", 0);
            handleOnBackClick =  intentData.GetBooleanExtra("HandleOnBackClick", false);
            superCatId = intentData.GetIntExtra("superCatId", 0);
            attributesData = intentData.GetStringExtra("attributesData");
        }
        
        /// <summary>
        /// The adapter, scroll listener, dialog and detail intent are created only on first
        /// creation. Filters, page number and layout are reset on every call, including when a new
        /// intent arrives.
        /// </summary>
        void InitVariables(bool initSpecificVariables)
        {
            if (initSpecificVariables)
            {
                // The static reference now points to this instance until another one is created.
                productListActivity = this;
                // Initialize boxdetail Intent
                boxDetailIntent = new Intent(ApplicationContext, typeof(ProductInfoActivity));

                // The dialog cannot be cancelled, so while AddItemToBasket shows it, the shopper
                // waits until it is hidden.
                progressDialog = new ProgressDialog(this)
                {
                    Indeterminate = false
                };
                progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
                progressDialog.SetCancelable(false);

                // The listener raises LoadMoreEvent, which only reaches LoadMoreItems while
                // EnableDisableClick has it attached.
                onScrollListener = new ProductListRecyclerViewOnScrollListener(searchRecyclerView);

                recyclerSearchResult = new List<NewBox>();
                searchRecyclerViewAdapter = new SearchResultRecyclerViewAdapter(this, recyclerSearchResult, searchRecyclerView);

            }
            // A fresh linear manager is built on every call, and SetupActivity attaches it, which
            // puts the list back into list mode after a new intent.
            layoutManager = new LinearLayoutManager(this);

            // The view always starts as a list. The static grid flag is reset so it matches the
            // new linear layout manager.
            if (isGridView == true)
            {
                isGridView = false;
                switchToGrid.SetImageResource(Resource.Drawable.grid);
            }

            // Initialize Search Filters
            pageNumber = 1;
            // SortBy is left null, so the first search uses the default sort that SearchBoxes
            // picks. Prices and flags start at their defaults, with no filter applied.
            intentFilterData = new FilterData()
            {
                Query = query,
                SelectedCategoryID = categoryID,
                CategoryName = categoryName,
                FilterCategoryList = new List<FilterCategoryData>(),
                FilterStoreList = new List<FilterStoreData>(),
                FilterAttributeList = new List<FilterAttributeData>()
            };
            // With no facets yet, this gives category 5, for example, as [all categories (not
            // selected), category 5 (selected)], and category 1 as [all categories (selected)].
            InitializeCategoryList(categories: null);

            // The filter always begins with the "all stores" entry selected. Its store id of -1 is
            // what gets passed through as the selected store.
            intentFilterData.FilterStoreList.Add(new FilterStoreData()
            {
                FacetStore = new NearestStore()
                {
                    StoreName = Common.GetStringResource(this, Resource.String.text_all_stores),
                    StoreId = -1
                },
                IsSelected = true
            });

        }
        
        /// <summary>
        /// This shows the spinner, sets the toolbar title, builds the sort lists once, and disables
        /// sort, filter and grid until a result re-enables them. It must run after InitVariables,
        /// and the refreshData false path relies on the sort lists an earlier call built.
        /// </summary>
        void SetupActivity(bool refreshData)
        {
            // Set Loading Animation
            RunOnUiThread(() => progressBar.Visibility = ViewStates.Visible);


            // Set Toolbar Itle Text
            if (categoryID > 1)
            {
                subTitleText.SetText(categoryName, TextView.BufferType.Normal);
            }
            else
            {
                subTitleText.SetText(intentFilterData.Query, TextView.BufferType.Normal);
            }
            // Set Blog header title
            if(isBlogClick)
            {
                subTitleText.SetText(query, TextView.BufferType.Normal);
            }
            // Initialize Sort by Popup List
            if (refreshData)
            {
                // The popup list changes length with the relevance and rating settings, while the
                // header list always has seven entries. The choice is therefore matched by its
                // text rather than by its position.
                ArrayList sortyByItems = new ArrayList();
                sortyByItems.Add(Common.GetStringResource(this, Resource.String.text_sort_popularity));
                if (IxtaLialication.Current.AppSettings.isBoxesRelevanceSearchEnabled)
                {
                    sortyByItems.Add(Common.GetStringResource(this, Resource.String.text_sort_relevance));
                }
                sortyByItems.Add(Common.GetStringResource(this, Resource.String.text_sort_price_low_to_high));
                sortyByItems.Add(Common.GetStringResource(this, Resource.String.text_sort_price_high_to_low));
                sortyByItems.Add(Common.GetStringResource(this, Resource.String.text_sort_by_a_z));
                sortyByItems.Add(Common.GetStringResource(this, Resource.String.text_sort_by_z_a));
                if (IxtaLialication.Current.AppSettings.isBazaarvoiceEnabled)
                {
                    sortyByItems.Add(Common.GetStringResource(this, Resource.String.text_sort_rating));
                }

                //Text shown on the sorting drop down
                ArrayList sortByToLabels = new ArrayList();
                sortByToLabels.Add(Common.GetStringResource(this, Resource.String.text_sort_by_most_popular_to_header));
                sortByToLabels.Add(Common.GetStringResource(this, Resource.String.text_sort_by_relevance_to_header));
                sortByToLabels.Add(Common.GetStringResource(this, Resource.String.text_sort_to_price_low_sell_header));
                sortByToLabels.Add(Common.GetStringResource(this, Resource.String.text_sort_to_max_price_sell_header));
                sortByToLabels.Add(Common.GetStringResource(this, Resource.String.text_sort_box_name_to_header));
                sortByToLabels.Add(Common.GetStringResource(this, Resource.String.text_sort_box_name_reverse_to_header));
                sortByToLabels.Add(Common.GetStringResource(this, Resource.String.text_sort_box_rating_reverse_to_header));

                sortByPopupList = sortyByItems.Cast<String>().ToList();

                sortByHeaderList = sortByToLabels.Cast<String>().ToList();

                // Setup Recyclerview
                int spacing = 3; //pixels
                searchRecyclerView.AddItemDecoration(new SpacesItemDecoration(spacing));
                searchRecyclerView.HasFixedSize = true;
                searchRecyclerView.SetItemAnimator(new DefaultItemAnimator());
                searchRecyclerView.AddOnScrollListener(onScrollListener);
            }
            else
            {
                // A new intent starts with an empty filter, so the filter button goes back to its
                // default icon and imgfilter is hidden.
                btnfilterDataTextView.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.defaultFilterIcon, 0, 0, 0);
                imgfilter.Visibility = ViewStates.Gone;
            }
            // Position 0 is popularity in the popup list and the "most popular" label in the
            // header list, so both lists agree on the reset choice.
            selectedSortBy = 0;
            // This local shadows the field. The header label comes from sortByHeaderList and the
            // popup value from sortByPopupList, and both lists must be filled first, which only
            // happens when refreshData is true.
            string sortByValue = sortByHeaderList[0];
            this.sortByValue = sortByPopupList[0];
            sortByTextView.SetText(sortByValue, TextView.BufferType.Normal);
            sortByTextViewOverlay.SetText(sortByValue, TextView.BufferType.Normal);
            // The layout manager and adapter are set again on every call, including after a new
            // intent, so the list shows in the mode InitVariables just reset.
            searchRecyclerView.SetLayoutManager(layoutManager);
            searchRecyclerView.SetAdapter(searchRecyclerViewAdapter);

            // Setup FrameLayout
            btnfilterDataTextView.SetText(Common.GetStringResource(this, Resource.String.text_filter), TextView.BufferType.Normal);
            btnfilterDataTextView.SetTextColor(Android.Graphics.Color.ParseColor("#666666"));

            // Disable Buttons
            btnfilterDataTextView.Enabled = false;
            filterLinearLayout.Enabled = false;
            switchToGrid.Enabled = false;
            btnSortLinearLayout.Enabled = false;
            sortLinearLayout.Enabled = false;
        }

        #endregion Initializations

        #region HELPERS

        /// <summary>
        /// System.Timers.Timer repeats by default, so it is stopped on its first tick. If the
        /// shopper has already tapped the overlay away, the tick only stops the timer.
        /// </summary>
        public void OnBoardingTimerTimerExpired(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (onBoardingTimer != null)
                onBoardingTimer.Stop();
            if (onBoardingTimer != null && rlOverlay.Visibility == ViewStates.Visible)
            {
                RunOnUiThread(() =>
                {
                    rlOverlay.Visibility = ViewStates.Gone;
                    EnableDisableClick(isEnabled: true);
                });
            }
        }

        #endregion

        #region EVENT HANDLERS

        /// <summary>
        /// The adapter is set again after the layout manager, so every row is rebound under the new
        /// layout. In grid mode, the manager asks RecyclerSpanSizeLookup, built over the adapter,
        /// how many of the two columns each position takes.
        /// </summary>
        void SwitchDisplay(object sender, System.EventArgs e)
        {
            if (isGridView == false)
            {
                isGridView = true;
                switchToGrid.SetImageResource(Resource.Drawable.linear);
                layoutManager = new GridLayoutManager(this, spanCount: 2);
                var gridLayout = (GridLayoutManager)layoutManager;
                gridLayout.SetSpanSizeLookup(new RecyclerSpanSizeLookup(searchRecyclerViewAdapter));
                searchRecyclerView.SetLayoutManager(gridLayout);
                searchRecyclerView.SetAdapter(searchRecyclerViewAdapter);
            }
            else
            {
                isGridView = false;
                switchToGrid.SetImageResource(Resource.Drawable.grid);
                layoutManager = new LinearLayoutManager(this);
                searchRecyclerView.SetLayoutManager(layoutManager);
                searchRecyclerView.SetAdapter(searchRecyclerViewAdapter);
            }
        }

        /// <summary>
        /// The adapter position is read straight from recyclerSearchResult, and a null entry is
        /// ignored. AddItemToBasket is not awaited, so this handler returns before the basket call
        /// finishes.
        /// </summary>
        private void OnLanraNiaButtonClick(object sender, int position)
        {
            var clickedItem = recyclerSearchResult[position];
            if (clickedItem != null)
            {
                AddItemToBasket(Mode.LANRANIA, clickedItem);
            }
        }

        /// <summary>
        /// This is the same as the LANRANIA handler but adds in WESELL mode, which
        /// CanItemBeAddedToBasket checks against stock rather than price.
        /// </summary>
        private void OnWeSellButtonClick(object sender, int position)
        {
            var clickedItem = recyclerSearchResult[position];
            if (clickedItem != null)
            {
                AddItemToBasket(Mode.WESELL, clickedItem);
            }
        }

        /// <summary>
        /// The NewBox created first is only a placeholder: it is either replaced by the tapped row
        /// or the method returns before using it.
        /// </summary>
        void OnSearchItemClick(object sender, int position)
        {
            NewBox clickedItem = new NewBox();
            // A "MESSAGE" row stands for a status entry rather than a product. Tapping it retries
            // the search only when it carries text, and it never opens the detail screen.
            if (recyclerSearchResult[position].BoxId == "MESSAGE")
            {
                if (!string.IsNullOrEmpty(recyclerSearchResult[position].BoxName))
                {
                    RetrySearch();
                }
                return;
            }
            // The index is checked against the list because the list can shrink between binding a
            // row and tapping it.
            if (recyclerSearchResult.Count > position && recyclerSearchResult[position] != null)
            {
                clickedItem = recyclerSearchResult[position];
            }
            else
            {
                return;
            }

            // The .Value reads assume the prices and category id are set; a missing one throws
            // here before the detail screen is opened.
            string serializedData = JsonConvert.SerializeObject(new Product()
            {
                CashPrice = clickedItem.CashPrice.Value,
                CategoryName = clickedItem.CategoryName,
                CategoryFriendlyName = clickedItem.CategoryFriendlyName,
                CategoryId = clickedItem.CategoryId.Value,
                EcomQuantityOnHand = clickedItem.EcomQuantityOnHand.ToString(),
                ExchangePrice = clickedItem.ExchPrice.Value,
                BoxId = clickedItem.BoxId,
                ImageUrls = new IxtaLia.Helpers.Models.ProductImageUrl()
                {
                    LargeImageURL = clickedItem.ImageURLs.LargeImageURL,
                    MasterBoxLarge = clickedItem.ImageURLs.MasterBoxLarge
                },
                CannotBuy = clickedItem.IsDiscontinued,
                IsNewBox = clickedItem.IsNew,
                BoxName = clickedItem.BoxName,
                SellPrice = clickedItem.SellPrice.Value,
                SuperCatFriendlyName = clickedItem.SuperCatName,
                IsImageTypeInternal = clickedItem.IsImageTypeInternal,
                ImageNames = clickedItem.ImageNames
            });
            // The one detail intent is reused, so this extra overwrites the product from the
            // previous tap.
            boxDetailIntent.PutExtra("BoxData", serializedData);
            StartActivity(boxDetailIntent);
        }

        /// <summary>
        /// No extras are passed. The current filter state is held in the static intentFilterData.
        /// </summary>
        void OnButtonfilterDataClick(object sender, System.EventArgs e)
        {
            Intent intent = new Intent(this, typeof(IxtaLia.Activities.ProductListing.ProductListFilterActivity));
            StartActivity(intent);
        }

        /// <summary>
        /// Giving the view a click listener makes it clickable, so taps on the empty view are taken
        /// here and do nothing.
        /// </summary>
        void OnEmptyViewClick(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Any AdapterView item click delivered to this listener only shows the coming-soon toast.
        /// </summary>
        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            Common.ShowToast(this, Common.GetStringResource(this, Resource.String.message_feature_coming_soon));
        }

        /// <summary>
        /// The dialog is built again on every tap. FilterSortAdapter receives selectedSortBy so
        /// that the current choice is marked.
        /// </summary>
        void OnSortByClicked(object sender, EventArgs e)
        {
            View alertDialogHeaderLayout = LayoutInflater.Inflate(Resource.Layout.delete_alert_dialog_title_layout, null);
            TextView alertHeaderText = alertDialogHeaderLayout.FindViewById<TextView>(Resource.Id.alert_header_text);
            alertHeaderText.SetText(Resource.String.dialog_title_sort, TextView.BufferType.Normal);
            // The header strip is hidden on versions before Lollipop.
            if ((int)Build.VERSION.SdkInt < (int)BuildVersionCodes.Lollipop)
            {
                RunOnUiThread(() => alertDialogHeaderLayout.FindViewById<View>(Resource.Id.strip_header).Visibility = ViewStates.Gone);
            }
            var alert = new Android.App.AlertDialog.Builder(this).Create();
            alert.SetCustomTitle(alertDialogHeaderLayout);
            alert.SetCanceledOnTouchOutside(true);
            ListView lv = new ListView(this);

            lv.SetDrawSelectorOnTop(true);
            lv.Id = 0;
            lv.ChoiceMode = ChoiceMode.Single;
            lv.Adapter = new IxtaLia.Adapters.FilterSortAdapter(this, sortByPopupList, selectedSortBy);
            alert.SetView(lv);
            // The tapped text is compared with each localized label, because popup positions shift
            // with the settings. For example, with relevance off and rating on, the popup is
            // [popularity, low-high, high-low, A-Z, Z-A, rating]: position 5 gives the rating
            // text, which maps to header label 6.
            lv.ItemClick += async (sender1, e1) =>
            {
                // The label starts as the popularity header, so a tapped text that is null or
                // empty keeps that label while the filter fields stay as they were.
                string sortByLabel = sortByHeaderList[0];
                // Choosing the sort that is already active only closes the dialog and does not
                // search again.
                if (!(sortByValue == sortByPopupList[e1.Position]))
                {
                    sortByValue = sortByPopupList[e1.Position];
                    if (!string.IsNullOrEmpty(sortByValue))
                    {
                        if (string.Equals(sortByValue, Common.GetStringResource(this, Resource.String.text_sort_price_low_to_high), StringComparison.InvariantCultureIgnoreCase))
                        {
                            sortByLabel = sortByHeaderList[2];
                            intentFilterData.SortBy = "sellprice";
                            intentFilterData.OrderBy = "asc";
                            intentFilterData.MostPopular = "sellprice_asc";
                        }
                        else if (string.Equals(sortByValue, Common.GetStringResource(this, Resource.String.text_sort_price_high_to_low), StringComparison.InvariantCultureIgnoreCase))
                        {
                            sortByLabel = sortByHeaderList[3];
                            intentFilterData.SortBy = "sellprice";
                            intentFilterData.OrderBy = "desc";
                            intentFilterData.MostPopular = "sellprice_desc";
                        }
                        else if (string.Equals(sortByValue, Common.GetStringResource(this, Resource.String.text_sort_by_a_z), StringComparison.InvariantCultureIgnoreCase))
                        {
                            sortByLabel = sortByHeaderList[4];
                            intentFilterData.SortBy = "boxname";
                            intentFilterData.OrderBy = "asc";
                            intentFilterData.MostPopular = "box_name_asc";
                        }
                        else if (string.Equals(sortByValue, Common.GetStringResource(this, Resource.String.text_sort_popularity), StringComparison.InvariantCultureIgnoreCase))
                        {
                            sortByLabel = sortByHeaderList[0];
                            
                            // When relevance search is enabled, the popularity option sends
                            // "popularity"; otherwise it sends "relevance".
                            if (IxtaLialication.Current.AppSettings.isBoxesRelevanceSearchEnabled)
                                intentFilterData.SortBy = "popularity";
                            else
                                intentFilterData.SortBy = "relevance";
                            
                            intentFilterData.OrderBy = "desc";
                            intentFilterData.MostPopular = "";
                        }
                        else if (string.Equals(sortByValue, Common.GetStringResource(this, Resource.String.text_sort_by_z_a), StringComparison.InvariantCultureIgnoreCase))
                        {
                            sortByLabel = sortByHeaderList[5];
                            intentFilterData.SortBy = "boxname";
                            intentFilterData.OrderBy = "desc";
                            intentFilterData.MostPopular = "box_name_desc";
                        }
                        else if (string.Equals(sortByValue, Common.GetStringResource(this, Resource.String.text_sort_rating), StringComparison.InvariantCultureIgnoreCase))
                        {
                            sortByLabel = sortByHeaderList[6];
                            intentFilterData.SortBy = "rating";
                            intentFilterData.OrderBy = "desc";
                            intentFilterData.MostPopular = "box_name_desc";
                        }
                        else
                        {
                            // This branch is reached only by the relevance text, which is in the
                            // popup only when relevance search is enabled.
                            sortByLabel = sortByHeaderList[1];
                            intentFilterData.SortBy = "relevance";
                            intentFilterData.OrderBy = "desc";
                            intentFilterData.MostPopular = "box_name_desc";
                        }
                    }

                    // Only the toolbar label is updated here; sortByTextViewOverlay keeps the text
                    // it was given in SetupActivity.
                    selectedSortBy = e1.Position;
                    sortByTextView.SetText(sortByLabel, TextView.BufferType.Normal);
                    // A new sort restarts paging from the first page and drops the current rows
                    // before the search runs.
                    pageNumber = 1;

                    // The rows are dropped here, before the search starts.
                    searchRecyclerViewAdapter.ClearData();
                    RunOnUiThread(() =>
                    {
                        if (progressBar != null)
                            progressBar.Visibility = ViewStates.Visible;
                    });
                    // Paging is stopped until the new first page decides whether more pages exist.
                    loadMoreBoxes = false;
                    RunOnUiThread(() =>
                    {
                        if (alert != null && alert.IsShowing)
                            alert.Dismiss();
                    });
                    // The dialog is dismissed both before and after the search, so it closes even
                    // if the first dismiss happened before the dialog was showing.
                    await Task.Run(() => SearchBoxes());
                    RunOnUiThread(() =>
                    {
                        if (alert != null && alert.IsShowing)
                            alert.Dismiss();
                    });
                }
                else
                {
                    RunOnUiThread(() =>
                    {
                        if (alert != null && alert.IsShowing)
                            alert.Dismiss();
                    });
                }
            };
            // The divider is recoloured after Show, once the dialog's views have been created.
            if (alert != null && !alert.IsShowing)
            {
                alert.Show();
            }
            SetAlertTitleDividerColor(alert);
        }

        /// <summary>
        /// The overlay is shown only for a result with rows, and only while the preference still
        /// holds its default of true. An empty or null result hides the overlay and attaches
        /// handlers at once.
        /// </summary>
        public void ShowOnBoardingLayout(SearchResultData searchResult)
        {
            prefs = PreferenceManager.GetDefaultSharedPreferences(IxtaLialication.Current.CurrentContext);
            ISharedPreferencesEditor editor = prefs.Edit();
            if (searchResult != null && searchResult.BoxList != null && searchResult.BoxList.Count > 0)
            {
                // The overlay appears once per install. Clicks stay disabled until the shopper
                // taps the overlay or the 10 second timer hides it.
                if (PreferenceHelper.With(this).GetBoolean("isFilterScreenOnBoardingCompleted", true))
                {
                    EnableDisableClick(isEnabled: false);
                    rlOverlay.Visibility = ViewStates.Visible;
                    Animation fadeInAnimation = AnimationUtils.LoadAnimation(ApplicationContext, Resource.Animation.on_screen_layout_fade_out);
                    llOnboardingTitleLayout.StartAnimation(fadeInAnimation);

                    // add click event for On boarding layout
                    if (rlOverlay != null)
                        rlOverlay.Click += DismissOnBoardingScreen;

                    // Both Apply and Commit run; Commit writes to storage synchronously, so the
                    // flag is saved even if the process ends soon after.
                    editor.PutBoolean("isFilterScreenOnBoardingCompleted", false);
                    editor.Apply();
                    editor.Commit();

                    // System.Timers.Timer fires on a thread-pool thread, which is why the elapsed
                    // handler moves its view changes onto the UI thread.
                    onBoardingTimer = new System.Timers.Timer();
                    // The interval is in milliseconds.
                    onBoardingTimer.Interval = 10000;
                    onBoardingTimer.Elapsed += this.OnBoardingTimerTimerExpired;
                    onBoardingTimer.Start();
                }
                else
                {
                    rlOverlay.Visibility = ViewStates.Gone;
                    EnableDisableClick(isEnabled: true);
                }
                // The hint text is read as HTML, so markup in the string resource is rendered.
                txtOnbordingMsgNote.SetText(Html.FromHtml(Common.GetStringResource(this, Resource.String.message_onboarding_search_filter)), TextView.BufferType.Normal);

            }
            else
            {
                rlOverlay.Visibility = ViewStates.Gone;
                EnableDisableClick(isEnabled: true);
            }
        }


        /// <summary>
        /// A tap is handled on the UI thread already. The timer keeps running, and when it fires it
        /// finds the overlay gone and only stops.
        /// </summary>
        private void DismissOnBoardingScreen(object sender, EventArgs e)
        {
            RunOnUiThread(() =>
            {
                rlOverlay.Visibility = ViewStates.Gone;
                EnableDisableClick(isEnabled: true);
            });
        }

        /// <summary>
        /// The JSON replaces the whole static filter object, lists included, so anything not in it
        /// goes back to its default. An applied filter shows the applied icon, text and colour, and
        /// paging restarts from page 1 with the rows cleared.
        /// </summary>
        public async void ApplyOrRemoveFilter(string intentIntermediateFilterData)
        {
            if (!string.IsNullOrEmpty(intentIntermediateFilterData))
            {
                // An empty string keeps the current filter data and simply searches again, for
                // example to refresh after leaving the filter screen.
                intentFilterData = JsonConvert.DeserializeObject<FilterData>(intentIntermediateFilterData);
            }
            if (intentFilterData.IsFilterApplied)
            {
                btnfilterDataTextView.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.filterAppliedIcon, 0, 0, 0);
                btnfilterDataTextView.SetText(Common.GetStringResource(this, Resource.String.text_filter_applied), TextView.BufferType.Normal);
                btnfilterDataTextView.SetTextColor(Android.Graphics.Color.ParseColor("#9A1111"));
                // With a filter applied, paging waits until the first filtered page sets
                // loadMoreBoxes again.
                loadMoreBoxes = false;
            }
            else
            {
                btnfilterDataTextView.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.defaultFilterIcon, 0, 0, 0);
                btnfilterDataTextView.SetText(Common.GetStringResource(this, Resource.String.text_filter), TextView.BufferType.Normal);
                btnfilterDataTextView.SetTextColor(Android.Graphics.Color.ParseColor("#666666"));
            }
            imgfilter.Visibility = ViewStates.Gone;
            pageNumber = 1;
            // Once the shopper changes the filters, the blog context is dropped, so blog settings
            // no longer override them.
            isBlogClick = false;
            searchRecyclerViewAdapter.ClearData();
            RunOnUiThread(() =>
            {
                if (progressBar != null)
                    progressBar.Visibility = ViewStates.Visible;
            });
            // Because the filter is applied, UpdateUIElements clears the adapter before feeding
            // this first page, since loadingMoreBoxes is false.
            await Task.Run(() => SearchBoxes());
            SetSubTitleText();
        }

        #endregion EVENT HANDLERS

        #region HELPERS

        /// <summary>
        /// Branch order sets the priority. A chosen category wins unless this is a blog, then a
        /// non-empty query, then a blog with a category name, and last a fallback that uses the
        /// name or the category label. Any exception, such as an empty category list, is tracked
        /// and leaves the previous title in place.
        /// </summary>
        void SetSubTitleText()
        {
            try
            {
                string subTitleString;
                SpannableString subTitle;

                // Each title is the name followed by " (count) results", with the count part
                // shrunk and greyed. The span starts one character after the name, so for "Phones
                // (12) results" it covers " (12) results" from index 7.
                if (categoryID > 1 && !isBlogClick)
                {
                    subTitleString = (categoryName != null ? categoryName : Common.GetStringResource(this, Resource.String.text_category_label))
                                    + " (" + totalRecords.ToString() + ") " + Common.GetStringResource(this, Resource.String.text_results);
                    subTitle = new SpannableString(subTitleString);
                    if (categoryName != null)
                    {
                        subTitle.SetSpan(new Android.Text.Style.RelativeSizeSpan(0.6f), categoryName.Length + 1, subTitleString.Length, SpanTypes.ExclusiveExclusive);
                        subTitle.SetSpan(new Android.Text.Style.ForegroundColorSpan(Android.Graphics.Color.Gray), categoryName.Length + 1, subTitleString.Length, 0);
                    }
                    else
                    {
                        subTitle.SetSpan(new Android.Text.Style.RelativeSizeSpan(0.6f), Common.GetStringResource(this, Resource.String.text_category_label).Length + 1, subTitleString.Length, SpanTypes.ExclusiveExclusive);
                        subTitle.SetSpan(new Android.Text.Style.ForegroundColorSpan(Android.Graphics.Color.Gray), Common.GetStringResource(this, Resource.String.text_category_label).Length + 1, subTitleString.Length, 0);
                    }
                    subTitleText.SetText(subTitle, TextView.BufferType.Normal);
                }
                else if (!string.IsNullOrEmpty(intentFilterData.Query))
                {
                    subTitleString = intentFilterData.Query + " (" + totalRecords.ToString() + ") " + Common.GetStringResource(this, Resource.String.text_results);
                    subTitle = new SpannableString(subTitleString);
                    subTitle.SetSpan(new Android.Text.Style.RelativeSizeSpan(0.6f), intentFilterData.Query.Length + 1, subTitleString.Length, SpanTypes.ExclusiveExclusive);
                    subTitle.SetSpan(new Android.Text.Style.ForegroundColorSpan(Android.Graphics.Color.Gray), intentFilterData.Query.Length + 1, subTitleString.Length, 0);
                    subTitleText.SetText(subTitle, TextView.BufferType.Normal);
                }
                else if (categoryID > 1 && isBlogClick && !string.IsNullOrEmpty(categoryName))
                {
                    subTitleString = (categoryName != null ? categoryName : Common.GetStringResource(this, Resource.String.text_category_label)) + " (" + totalRecords.ToString() + ") " + Common.GetStringResource(this, Resource.String.text_results);
                    subTitle = new SpannableString(subTitleString);
                    subTitle.SetSpan(new Android.Text.Style.RelativeSizeSpan(0.6f), categoryName.Length + 1, subTitleString.Length, SpanTypes.ExclusiveExclusive);
                    subTitle.SetSpan(new Android.Text.Style.ForegroundColorSpan(Android.Graphics.Color.Gray), categoryName.Length + 1, subTitleString.Length, 0);
                    subTitleText.SetText(subTitle, TextView.BufferType.Normal);
                }
                else
                {
                    if (totalRecords > 0)
                    {
                        subTitleString = (categoryName != null ? categoryName : Common.GetStringResource(this, Resource.String.text_category_label))
                                    + " (" + totalRecords.ToString() + ") " + Common.GetStringResource(this, Resource.String.text_results);
                    }
                    else
                    {
                        // Without results, the conditional operator binds before the
                        // concatenation, so a known category name appears on its own, without the
                        // suffix.
                        subTitleString = categoryName != null ? categoryName : Common.GetStringResource(this, Resource.String.text_category_label)
                                       + " (" + Common.GetStringResource(this, Resource.String.text_results) + ") ";
                    }
                    subTitle = new SpannableString(subTitleString);
                    if (categoryName != null)
                    {
                        // The span start here comes from the first category entry's name, which is
                        // the "all categories" label, rather than from categoryName.
                        subTitle.SetSpan(new Android.Text.Style.RelativeSizeSpan(0.6f), intentFilterData.FilterCategoryList[0].FacetCategory.CategoryFriendlyName.Length + 1, subTitleString.Length, SpanTypes.ExclusiveExclusive);
                        subTitle.SetSpan(new Android.Text.Style.ForegroundColorSpan(Android.Graphics.Color.Gray), intentFilterData.FilterCategoryList[0].FacetCategory.CategoryFriendlyName.Length + 1, subTitleString.Length, 0);
                    }
                    else
                    {
                        subTitle.SetSpan(new Android.Text.Style.RelativeSizeSpan(0.6f), Common.GetStringResource(this, Resource.String.text_category_label).Length + 1, subTitleString.Length, SpanTypes.ExclusiveExclusive);
                        subTitle.SetSpan(new Android.Text.Style.ForegroundColorSpan(Android.Graphics.Color.Gray), Common.GetStringResource(this, Resource.String.text_category_label).Length + 1, subTitleString.Length, 0);
                    }
                    subTitleText.SetText(subTitle, TextView.BufferType.Normal);
                }
                subTitle.Dispose();
            }
            catch (Exception e)
            {
                Common.TrackError(e);
            }
        }

        /// <summary>
        /// The three basket-alert views follow the same switch, so while the overlay is up they do
        /// not react either.
        /// </summary>
        public void EnableDisableClick(bool isEnabled)
        {
            if (isEnabled)
            {
                // HasOnClickListeners guards keep the view click handlers from being attached
                // twice. The adapter, scroll and sort events have no such guard, so calling this
                // twice with true in a row makes each of them fire more than once.
                if (switchToGrid != null && !switchToGrid.HasOnClickListeners)
                    switchToGrid.Click += SwitchDisplay;
                if (searchRecyclerView != null && searchRecyclerViewAdapter != null)
                    searchRecyclerViewAdapter.ItemClick += OnSearchItemClick;
                if (searchRecyclerView != null && searchRecyclerViewAdapter != null)
                    searchRecyclerViewAdapter.WeSellItemClick += OnWeSellButtonClick;
                if (searchRecyclerView != null && searchRecyclerViewAdapter != null)
                    searchRecyclerViewAdapter.LanraNiaItemClick += OnLanraNiaButtonClick;
                if (onScrollListener != null)
                    onScrollListener.LoadMoreEvent += LoadMoreItems;
                if (emptyTextView != null && !emptyTextView.HasOnClickListeners)
                    emptyTextView.Click += OnEmptyViewClick;
                if (sortLinearLayout != null)
                    sortLinearLayout.Click += OnSortByClicked;
                if (filterLinearLayout != null && !filterLinearLayout.HasOnClickListeners)
                    filterLinearLayout.Click += OnButtonfilterDataClick;
                if (continueshoppingLayout != null)
                    continueshoppingLayout.Click += OnContinueShoppingLayoutClick;
                if (gotobasketRelativeLayout != null)
                    gotobasketRelativeLayout.Click += OnGotoBasketClick;

                if (shoppingAlertFramelayout != null)
                shoppingAlertFramelayout.Click += OnShoppingAlertFrameLayoutClick;
            }
            else
            {
                // Each handler removed here must be the same method group that was added above, or
                // the unsubscribe does nothing.
                if (switchToGrid != null)
                    switchToGrid.Click -= SwitchDisplay;
                if (searchRecyclerView != null && searchRecyclerViewAdapter != null)
                    searchRecyclerViewAdapter.ItemClick -= OnSearchItemClick;
                if (searchRecyclerView != null && searchRecyclerViewAdapter != null)
                    searchRecyclerViewAdapter.WeSellItemClick -= OnWeSellButtonClick;
                if (searchRecyclerView != null && searchRecyclerViewAdapter != null)
                    searchRecyclerViewAdapter.LanraNiaItemClick -= OnLanraNiaButtonClick;
                if (onScrollListener != null)
                    onScrollListener.LoadMoreEvent -= LoadMoreItems;
                if (emptyTextView != null)
                    emptyTextView.Click -= OnEmptyViewClick;
                if (sortLinearLayout != null)
                    sortLinearLayout.Click -= OnSortByClicked;
                // The filter handler is removed only when the view reports a listener, matching
                // the guarded add above.
                if (filterLinearLayout != null && filterLinearLayout.HasOnClickListeners)
                    filterLinearLayout.Click -= OnButtonfilterDataClick;

                if (continueshoppingLayout != null)
                    continueshoppingLayout.Click -= OnContinueShoppingLayoutClick;
                if (gotobasketRelativeLayout != null)
                    gotobasketRelativeLayout.Click -= OnGotoBasketClick;
                if (shoppingAlertFramelayout != null)
                    shoppingAlertFramelayout.Click -= OnShoppingAlertFrameLayoutClick;
            }
        }

        void SetAlertTitleDividerColor(AlertDialog alert)
        {
            // The dialog's title divider is looked up by its framework resource name and is
            // recoloured only where the platform provides one.
            int titleDividerId = Resources.GetIdentifier("titleDivider", "id", "android");
            View titleDivider = alert.FindViewById(titleDividerId);
            if (titleDivider != null)
                titleDivider.SetBackgroundColor(Android.Graphics.Color.ParseColor("#ededed"));
        }

        /// <summary>
        /// SearchBoxes runs on a worker thread through Task.Run and posts every view change with
        /// RunOnUiThread. It turns the filter into request arguments, awaits
        /// SearchRepository.SearchBoxes, stores facets and totals, and then updates the list.
        /// Failures are caught by type, and each one drops the trailing row and offers a retry. The
        /// defaults of page 1 and size 10 are used for first pages.
        /// </summary>
        async Task SearchBoxes(int pNum = 1, int pSize = 10)
        {
            string message = "";
            SearchResultData searchResultData = null;
            Dictionary<string, List<string>> attributes = null;
            List<int> categoryIds = new List<int>();
            List<int> stores = new List<int>();
            try
            {
                RunOnUiThread(() =>
                {
                    btnfilterDataTextView.Enabled = false;
                    btnSortLinearLayout.Enabled = false;
                    filterLinearLayout.Enabled = false;
                    sortLinearLayout.Enabled = false;
                    switchToGrid.Enabled = false;
                });

                // Filter result processing
                if (intentFilterData.FilterCategoryList != null && intentFilterData.FilterCategoryList.Count > 0)
                {
                    // Only the selected facet entries are sent. Empty lists mean no category or
                    // store restriction beyond what the query or superCatId give.
                    categoryIds = intentFilterData.FilterCategoryList.Where(cat => cat.IsSelected).Select(cat => cat.FacetCategory.CategoryId).ToList();
                }
                if (intentFilterData.FilterStoreList != null && intentFilterData.FilterStoreList.Count > 0)
                {
                    stores = intentFilterData.FilterStoreList.Where(store => store.IsSelected).Select(store => store.FacetStore.StoreId).ToList();
                }

                if (intentFilterData.FilterAttributeList != null && intentFilterData.FilterAttributeList.Count > 0)
                {
                    var attributesInfo = intentFilterData.FilterAttributeList.Where(attrInfo => attrInfo.IsSelected).ToList();
                    if (attributesInfo != null && attributesInfo.Count > 0)
                    {
                        // The attribute map stays null when nothing is selected. Each selected
                        // attribute id maps to its selected values, and a repeated id would make
                        // Add throw.
                        attributes = new Dictionary<string, List<string>>();

                        foreach (var attributeInfo in attributesInfo)
                        {
                            var attributeId = attributeInfo.FacetAttributeInfo.AttributeId.ToString();
                            var attributeValues = attributeInfo.FacetAttributeInfo.AttributeValuesInfo.Where(attributeValueInfo => attributeValueInfo.IsSelected).Select(attributeValueName => attributeValueName.AttributeValue).ToList();
                            attributes.Add(attributeId, attributeValues);
                        }
                    }
                }
                if (isBlogClick)
                {
                    // A blog entry fixes the online-availability filter from the intent's
                    // isInStock value and marks the filter as applied.
                    intentFilterData.IsAvailableOnlineSelected = inStockOnline == 0 ? false : true;
                    intentFilterData.IsFilterApplied = true;
                }

                // These lines write the in-stock flag and the raw attribute string to the console
                // on each search.
                Console.WriteLine("intentFilterData.IsInStockSelected ::>>{0}", intentFilterData.IsInStockSelected);
                Console.WriteLine("attributesData ::>>{0}", attributesData);
                if (IxtaLialication.Current.AppSettings.isBoxesRelevanceSearchEnabled)
                {
                    // With relevance search enabled and no sort chosen yet, the search defaults to
                    // popularity, descending.
                    if (intentFilterData.SortBy == null)
                    {
                        // The three calls differ only in sortBy and orderBy. Prices are sent only
                        // when a filter is applied and the price was changed, with the (int) cast
                        // dropping any fraction; otherwise both are 0.
                        searchResultData = await SearchRepository.SearchBoxes(
                                            query: intentFilterData.Query,
                                            categoryId: categoryIds,
                                            superCatId: superCatId,
                                            isInstock: intentFilterData.IsInStockSelected,
                                            isAvailableOnline: intentFilterData.IsAvailableOnlineSelected,
                                            storeIds: stores,
                                            minPrice: intentFilterData.IsFilterApplied && intentFilterData.IsPriceModified ? (int)intentFilterData.FilteredMinPrice : 0,
                                            maxPrice: intentFilterData.IsFilterApplied && intentFilterData.IsPriceModified ? (int)intentFilterData.FilteredMaxPrice : 0,
                                            pageNumber: pNum,
                                            pageSize: pSize,
                                            sortBy: "popularity",
                                            orderBy: "desc",
                                            attribute: attributes,
                                            attributes: attributesData
                                        );
                    }
                    else
                    {
                        searchResultData = await SearchRepository.SearchBoxes(
                                            query: intentFilterData.Query,
                                            categoryId: categoryIds,
                                            superCatId: superCatId,
                                            isInstock: intentFilterData.IsInStockSelected,
                                            isAvailableOnline: intentFilterData.IsAvailableOnlineSelected,
                                            storeIds: stores,
                                            minPrice: intentFilterData.IsFilterApplied && intentFilterData.IsPriceModified ? (int)intentFilterData.FilteredMinPrice : 0,
                                            maxPrice: intentFilterData.IsFilterApplied && intentFilterData.IsPriceModified ? (int)intentFilterData.FilteredMaxPrice : 0,
                                            pageNumber: pNum,
                                            pageSize: pSize,
                                            sortBy: intentFilterData.SortBy,
                                            orderBy: intentFilterData.OrderBy,
                                            attribute: attributes,
                                            attributes: attributesData
                                        );
                    }
                }
                else
                {
                    searchResultData = await SearchRepository.SearchBoxes(
                                    query: intentFilterData.Query,
                                    categoryId: categoryIds,
                                    superCatId: superCatId,
                                    isInstock: intentFilterData.IsInStockSelected,
                                    isAvailableOnline: intentFilterData.IsAvailableOnlineSelected,
                                    storeIds: stores,
                                    minPrice: intentFilterData.IsFilterApplied && intentFilterData.IsPriceModified ? (int)intentFilterData.FilteredMinPrice : 0,
                                    maxPrice: intentFilterData.IsFilterApplied && intentFilterData.IsPriceModified ? (int)intentFilterData.FilteredMaxPrice : 0,
                                    pageNumber: pNum,
                                    pageSize: pSize,
                                    sortBy: intentFilterData.SortBy,
                                    orderBy: intentFilterData.OrderBy,
                                    attribute: attributes,
                                    attributes: attributesData
                                );
                }
                // Facets are rebuilt before the UI update, because the update reads
                // intentFilterData and totalRecords.
                LoadFacetsAndPriceData(searchResultData);

                // pNum and pSize go along so that the paging test works on the page just loaded.
                RunOnUiThread(() => UpdateUIElements(searchResultData, pNum, pSize));

                RunOnUiThread(() =>
                {
                    // The preference defaults to true, meaning the hint has not been shown yet;
                    // ShowOnBoardingLayout writes false once the overlay appears.
                    if (PreferenceHelper.With(this).GetBoolean("isFilterScreenOnBoardingCompleted", true))
                    {
                        RunOnUiThread(() => ShowOnBoardingLayout(searchResultData));
                    }
                    else if (!switchToGrid.HasOnClickListeners)
                    {
                        EnableDisableClick(isEnabled: true);
                    }
                });
            }
            catch (TimeoutException texc)
            {
                Common.TrackError(texc);
                AppendRecyclerViewMessage(Common.GetStringResource(this, Resource.String.exception_request_timeout));
                message = Common.GetStringResource(this, Resource.String.exception_request_timeout);
                Snackbar.Make(btnfilterDataTextView, message, Snackbar.LengthIndefinite)
                       .SetAction(Common.GetStringResource(this, Resource.String.text_retry), (v) => RetrySearch()).Show();
            }
            catch (WebException wex)
            {
                // The error is reported only when a connection exists. Without one,
                // CheckNetworkConnection shows its own message and retry action instead.
                if (await CheckNetworkConnection())
                {
                    Common.TrackError(wex);
                    AppendRecyclerViewMessage(Common.GetStringResource(this, Resource.String.exception_web_NotAvailable_JalteNorSite));
                    message = Common.GetStringResource(this, Resource.String.exception_web_NotAvailable_JalteNorSite);
                    Snackbar.Make(btnfilterDataTextView, message, Snackbar.LengthIndefinite)
                           .SetAction(Common.GetStringResource(this, Resource.String.text_retry), (v) => RetrySearch()).Show();
                }
            }
            catch (ApplicationException appEx)
            {
                Common.TrackError(appEx);
                AppendRecyclerViewMessage(appEx.Message);
                message = appEx.Message;
                Snackbar.Make(btnfilterDataTextView, message, Snackbar.LengthIndefinite)
                       .SetAction(Common.GetStringResource(this, Resource.String.text_retry), (v) => RetrySearch()).Show();
            }
            catch (Exception e)
            {
                Common.TrackError(e);
                AppendRecyclerViewMessage(Common.GetStringResource(this, Resource.String.message_problem_connecting_to_data_source));
                message = Common.GetStringResource(this, Resource.String.message_problem_connecting_to_data_source);
                Snackbar.Make(btnfilterDataTextView, message, Snackbar.LengthIndefinite)
                       .SetAction(Common.GetStringResource(this, Resource.String.text_retry), (v) => RetrySearch()).Show();
            }
            finally
            {
                // The full-screen spinner is hidden whether the search worked or failed.
                RunOnUiThread(() =>
                {
                    if (progressBar != null)
                        progressBar.Visibility = ViewStates.Gone;
                });

                // Search errors are caught per exception type; each one appends no row, but drops
                // the trailing loading row and offers a retry.
                categoryIds = null;
                stores = null;
            }
        }
        public void AppendRecyclerViewMessage(string message)
        {
            try
            {
                // The trailing row is removed only while the adapter is not binding, because
                // changing the list during a bind would break the RecyclerView. The message text
                // itself is not shown here; only the last row is taken off.
                if (!searchRecyclerViewAdapter.onBind)
                {
                    if (recyclerSearchResult != null)
                    {
                        if (recyclerSearchResult.Count > 0)
                        {
                            // This drops the last row, which is the loading row that RetrySearch
                            // or paging appended, so a failed page leaves no spinner at the end of
                            // the list.
                            recyclerSearchResult.RemoveAt(recyclerSearchResult.Count() - 1);
                            // After the removal, Count equals the old index of the removed row.
                            // For example, 12 rows lose index 11, and the adapter is told about
                            // position 11.
                            searchRecyclerViewAdapter.NotifyItemRemoved(recyclerSearchResult.Count);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This is called from snackbar retry actions and from taps on a MESSAGE row. It is async
        /// void, so callers do not wait for it. An empty list shows the full-screen spinner instead
        /// of a row.
        /// </summary>
        public async void RetrySearch()
        {
            if (recyclerSearchResult == null || recyclerSearchResult.Count() == 0)
            {
                RunOnUiThread(() => progressBar.Visibility = ViewStates.Visible);
            }
            else
            {
                // The list already has rows, so a "PROGRESSBAR" row is appended as an inline
                // spinner instead of showing the full-screen progress bar.
                NewBox retryItem = new NewBox { BoxId = "PROGRESSBAR" };
                recyclerSearchResult.Add(retryItem);
                searchRecyclerViewAdapter.NotifyItemInserted(recyclerSearchResult.Count);
            }
            // This retries the page held in pageNumber, which is the page that failed, together
            // with the current page size.
            await Task.Run(() => SearchBoxes(pageNumber, pageSize));
            // The subtitle is redrawn after the retried search has set totalRecords.
            SetSubTitleText();
        }

        /// <summary>
        /// This runs on the search's worker thread. It rebuilds the attribute and category facets
        /// from the result while keeping earlier selections, sets totalRecords and the price
        /// bounds, and resets the category list for all-category and blog listings. A null result
        /// only sets totalRecords to 0.
        /// </summary>
        void LoadFacetsAndPriceData(SearchResultData searchResultData)
        {
            // This keeps the values currently selected for each attribute, so the selections
            // survive the attribute list being rebuilt from the new facets.
            Dictionary<int, HashSet<string>> facetAttributeMap = new Dictionary<int, HashSet<string>>();
            if (searchResultData != null)
            {
                facetCategories = new List<Category>();
                if (searchResultData.Facets != null)
                {
                    if (searchResultData.Facets.AttributeInfo != null && searchResultData.Facets.AttributeInfo.Count > 0)
                    {

                        if (intentFilterData.FilterAttributeList != null && intentFilterData.FilterAttributeList.Count > 0)
                        {
                            var attributesInfo = intentFilterData.FilterAttributeList.Where(attrInfo => attrInfo.IsSelected).ToList();
                            if (attributesInfo != null && attributesInfo.Count > 0)
                            {
                                foreach (var selectedAttributeInfo in attributesInfo)
                                {
                                    var attributeId = selectedAttributeInfo.FacetAttributeInfo.AttributeId;
                                    var attributeValues = new HashSet<string>(selectedAttributeInfo.FacetAttributeInfo.AttributeValuesInfo.Where(attributeValueInfo => attributeValueInfo.IsSelected).Select(attributeValueName => attributeValueName.AttributeValue).ToList());
                                    // Add throws on a repeated attribute id. This method has no
                                    // catch, so the exception reaches the catch in SearchBoxes.
                                    facetAttributeMap.Add(attributeId, attributeValues);
                                }
                            }
                        }

                        attributeInfoModelList = new List<AttributeInfoModel>();
                        intentFilterData.FilterAttributeList = new List<FilterAttributeData>();
                        AttributeInfoModel attributeInfo;
                        foreach (var attributeInfoData in searchResultData.Facets.AttributeInfo)
                        {
                            attributeInfo = new AttributeInfoModel()
                            {
                                AttributeFriendlyName = attributeInfoData.AttributeFriendlyName,
                                AttributeId = attributeInfoData.AttributeId,
                                AttributeValue = attributeInfoData.AttributeValue
                            };

                            // For example, if attribute 7 had "Red" selected and the new facets
                            // list 7 with "Red" and "Blue", Red is marked selected and attribute 7
                            // stays selected. A value is marked when it appears in the saved set
                            // of any attribute, not only its own.
                            if (attributeInfoData.AttributeValuesInfo != null && attributeInfoData.AttributeValuesInfo.Count > 0)
                            {
                                // Value ids are numbered from 1 by their position within each
                                // attribute, so they are only stable while the server keeps the
                                // same order.
                                int attributeValueId = 1;
                                attributeInfo.AttributeValuesInfo = new List<AttributeValuesInfoModel>();
                                foreach (var attributeValue in attributeInfoData.AttributeValuesInfo)
                                {
                                    AttributeValuesInfoModel attributeValuesInfo = new AttributeValuesInfoModel()
                                    {
                                        AttributeValue = attributeValue.AttributeValue,
                                        Count = attributeValue.Count,
                                        AttributeValueID = attributeValueId++,
                                        IsSelected = facetAttributeMap.Values.Any(d => d.Contains(attributeValue.AttributeValue))
                                    };

                                    attributeInfo.AttributeValuesInfo.Add(attributeValuesInfo);
                                }
                            }

                            attributeInfoModelList.Add(attributeInfo);
                        }

                        if (attributeInfoModelList != null)
                        {
                            intentFilterData.FilterAttributeList = new List<FilterAttributeData>();

                            foreach (var facetAttributeInfo in attributeInfoModelList)
                            {
                                intentFilterData.FilterAttributeList.Add(new FilterAttributeData()
                                {
                                    FacetAttributeInfo = facetAttributeInfo,
                                    IsSelected = facetAttributeMap.ContainsKey(facetAttributeInfo.AttributeId)
                                });

                            }
                        }
                    }

                    foreach (var cat in searchResultData.Facets.CategoryList)
                    {
                        facetCategories.Add(new Category() { CategoryFriendlyName = cat.CategoryName, CategoryId = cat.CategoryId, TotalBoxes = cat.Count });
                    }
                }

                // This is the server's total match count, which can exceed the rows in this page.
                totalRecords = searchResultData.TotalRecords;
                // With no filter applied, the result's price range becomes the original bounds.
                // With a filter applied but price unchanged, it becomes the filtered bounds
                // instead.
                if (!intentFilterData.IsFilterApplied)
                {
                    // The (int) casts drop any fractional part of the result's price range.
                    intentFilterData.OriginalMinPrice = (int)searchResultData.MinPrice;
                    intentFilterData.OriginalMaxPrice = (int)searchResultData.MaxPrice;
                }
                else if (!intentFilterData.IsPriceModified)
                {
                    intentFilterData.FilteredMinPrice = (int)searchResultData.MinPrice;
                    intentFilterData.FilteredMaxPrice = (int)searchResultData.MaxPrice;
                }
                // The category facets are offered only for a search across all categories with no
                // filter applied, so a chosen category list is not replaced by the result's
                // facets.
                if (categoryID <= 1 && !intentFilterData.IsFilterApplied && facetCategories != null && facetCategories.Count > 0)
                {
                    intentFilterData.FilterCategoryList.Clear();
                    InitializeCategoryList(categories: facetCategories);
                }
                if (isBlogClick)
                {
                    intentFilterData.FilterCategoryList.Clear();
                    // A blog listing narrows the facets down to its own category.
                    // InitializeCategoryList then reads categories[0], which throws if that
                    // category is missing from the facets; the exception is caught there and the
                    // category list is left empty.
                    facetCategories = facetCategories.Where(p => p.CategoryId == categoryID).ToList();
                    if (query != null)
                        categoryName = query;
                    InitializeCategoryList(categories: facetCategories);
                }
            }
            else
            {
                totalRecords = 0;
            }
        }

        /// <summary>
        /// InitializeCategoryList always replaces the list. A blog with facets takes the first
        /// facet's name with the listing's own categoryID, a chosen category adds itself, and
        /// otherwise the facets are sorted by name and added unselected. For example, facets
        /// [Phones, Cables] with category 1 become [all (selected), Cables, Phones]. Failures are
        /// tracked, and the list keeps whatever was added before the exception.
        /// </summary>
        void InitializeCategoryList(List<Category> categories)
        {
            try
            {
                intentFilterData.FilterCategoryList = new List<FilterCategoryData>();

                if(isBlogClick && categories != null)
                    intentFilterData.FilterCategoryList.Add(new FilterCategoryData()
                    {
                        FacetCategory = new Category() { CategoryFriendlyName = categories[0].CategoryFriendlyName, CategoryId = categoryID },
                        IsSelected = true
                    });
                else if (categoryID > 1)
                    intentFilterData.FilterCategoryList.Add(new FilterCategoryData()
                    {
                        FacetCategory = new Category() { CategoryFriendlyName = categoryName, CategoryId = categoryID },
                        IsSelected = true
                    });
                else if (categories != null && categories.Count > 0)
                {
                    FilterCategoryData filterCategoryData = new FilterCategoryData();
                    categories = categories.OrderBy(i => i.CategoryFriendlyName).ToList();
                    foreach (Category category in categories)
                    {
                        filterCategoryData = new FilterCategoryData()
                        {
                            FacetCategory = category,
                            IsSelected = false
                        };
                        intentFilterData.FilterCategoryList.Add(filterCategoryData);
                    }
                }
                // The "all categories" entry, id 1, is always placed first. It is selected only
                // when no other category is selected.
                intentFilterData.FilterCategoryList.Insert(0, new FilterCategoryData()
                {
                    FacetCategory = new Category() { CategoryFriendlyName = Common.GetStringResource(this, Resource.String.text_all_categories), CategoryId = 1 },
                    IsSelected = intentFilterData.FilterCategoryList.FirstOrDefault(category => category.FacetCategory.CategoryId != 1 && category.IsSelected) == null
                });

            }
            catch (Exception e)
            {
                Common.TrackError(e);
            }
        }

        /// <summary>
        /// This public method does the same wishlist refresh and full redraw as OnResume.
        /// </summary>
        public void UpdateView()
        {
            Common.RefreshWishList();
            searchRecyclerViewAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// This must run on the UI thread. It enables controls, feeds rows and sets loadMoreBoxes
        /// when rows came back, or clears the list and builds the no-results message when none did.
        /// In both cases it hides the spinner and clears loadingMoreBoxes, so the next scroll may
        /// load another page.
        /// </summary>
        void UpdateUIElements(SearchResultData previousSearchResult, int pNum = 1, int pSize = 10)
        {
            try
            {
                string message = "";

                // When a super category is set, the rows are read from BoxesList rather than
                // BoxList, so the rest of this method sees a single list.
                if (previousSearchResult != null && superCatId != 0)
                {
                    previousSearchResult.BoxList = previousSearchResult.BoxesList;
                }

                // Sort, filter and grid switch are only enabled when rows came back; an empty
                // result enables just the filter, so the shopper can widen it.
                if (previousSearchResult != null && previousSearchResult.BoxList != null && previousSearchResult.BoxList.Count > 0)
                {
                    textSearchMessage.Visibility = Android.Views.ViewStates.Gone;
                    btnfilterDataTextView.Enabled = true;
                    btnSortLinearLayout.Enabled = true;
                    filterLinearLayout.Enabled = true;
                    sortLinearLayout.Enabled = true;
                    switchToGrid.Enabled = true;

                    // With a filter applied, the first page replaces the existing rows, but pages
                    // loaded by scrolling are appended after them.
                    if (intentFilterData.IsFilterApplied && !loadingMoreBoxes)
                    {
                        searchRecyclerViewAdapter.ClearData();
                    }
                    // A page shorter than the page size is taken as the last page. Otherwise more
                    // pages remain only while pNum × pSize is below totalRecords: with 10 per page
                    // and 35 records, page 3 covers 30, so paging goes on, and page 4 ends it.
                    if (previousSearchResult.BoxList.Count < pSize)
                    {
                        loadMoreBoxes = false;
                    }
                    else if ((pNum * pSize) < totalRecords)
                    {
                        loadMoreBoxes = true;
                    }
                    else
                    {
                        loadMoreBoxes = false;
                    }
                    // The loadMoreBoxes flag is passed to the adapter along with the new rows.
                    searchRecyclerViewAdapter.FeedData(previousSearchResult.BoxList, loadMoreBoxes: loadMoreBoxes);

                    if (searchRecyclerView.Visibility == ViewStates.Gone)
                    {
                        searchRecyclerView.Visibility = ViewStates.Visible;

                    }
                }
                else
                {

                    // This local reads the name stored in the filter, not the field, so a blog's
                    // later renaming of the field does not reach the message.
                    string categoryName = intentFilterData.CategoryName;
                    searchRecyclerViewAdapter.ClearData();
                    searchRecyclerViewAdapter.NotifyDataSetChanged();
                    textSearchMessage.Visibility = Android.Views.ViewStates.Visible;
                    btnfilterDataTextView.Enabled = true;
                    filterLinearLayout.Enabled = true;

                    // With query "lamp", the message is the part1 text followed by "lamp" in
                    // quotes. A category listing uses the category variant of part1 with the
                    // category name. An applied filter overrides both with part1, the query or
                    // category in quotes, and part2.
                    if (!string.IsNullOrEmpty(intentFilterData.Query))
                    {
                        message = Common.GetStringResource(this, Resource.String.noBoxResponse_part1) + " \"" + intentFilterData.Query + "\"";
                    }
                    else
                    {
                        message = Common.GetStringResource(this, Resource.String.noBoxResponse_part1_category) + " \"" + categoryName + "\"";
                    }

                    if (intentFilterData.IsFilterApplied)
                    {
                        string searchFor = !string.IsNullOrEmpty(intentFilterData.Query) ? intentFilterData.Query : categoryName;
                        message = Common.GetStringResource(this, Resource.String.noBoxResponse_part1) + " \"" + searchFor + "\" " + Common.GetStringResource(this, Resource.String.noBoxResponse_part2);
                    }
                    textSearchMessage.Text = message;
                }

                progressBar.Visibility = ViewStates.Gone;
                loadingMoreBoxes = false;
            }
            catch (Exception e)
            {
                Common.TrackError(e);
            }
        }

        /// <summary>
        /// This handler is raised by the scroll listener's LoadMoreEvent while EnableDisableClick
        /// has it attached.
        /// </summary>
        private async void LoadMoreItems(object sender, EventArgs e)
        {
            // Paging only runs while the list is visible and enabled, the previous page reported
            // more results, and no other page load is in progress.
            if (searchRecyclerView.Visibility == ViewStates.Visible && searchRecyclerView.Enabled
                && loadMoreBoxes && !loadingMoreBoxes)
            {
                // Setting this flag first blocks further scroll events from starting overlapping
                // page loads; UpdateUIElements clears it once a page has been shown.
                loadingMoreBoxes = true;
                // The page counter is advanced before the search runs, so a failed page keeps the
                // higher number and RetrySearch asks for that same page again rather than the next
                // one.
                await Task.Run(() => SearchBoxes(pageNumber = pageNumber + 1, pageSize));
            }
        }

        /// <summary>
        /// isUserSessionValid and userInformation are kept for AddItemToBasket, which sends the
        /// member id with server basket adds. The stored user is decrypted and deserialised only
        /// when the decrypted login flag is true.
        /// </summary>
        void SetPreferences()
        {
            if (preferenceHelper == null)
            {
                preferenceHelper = PreferenceHelper.With(this);
            }
            if (PreferenceHelper.With(ApplicationContext).GetDecryptedBoolean("isLoggedIn", false))
            {
                isUserSessionValid = true;
                Member userData = JsonConvert.DeserializeObject<RalriLin.Helpers.Models.Member>(preferenceHelper.GetDecryptedString("userDataSerialized", ""));
                userInformation = userData;
            }
            else
            {
                isUserSessionValid = false;
            }
        }
  
        /// <summary>
        /// This builds a Product from the row, and any null price or category id throws at its
        /// .Value read. It checks the basket rules, then adds the product to the server basket for
        /// a logged-in member or to the local basket otherwise. The basket alert appears only when
        /// the add reports success. A null row only shows a snackbar whose OK button hides it.
        /// </summary>
        public async Task AddItemToBasket(RalriLin.Entities.Mode basketMode, NewBox boxData)
        {
            Product product = null;
            if (boxData != null)
            {
                product = new Product()
                {
                    CashPrice = boxData.CashPrice.Value,
                    CategoryName = boxData.CategoryName,
                    CategoryFriendlyName = boxData.CategoryFriendlyName,
                    CategoryId = boxData.CategoryId.Value,
                    EcomQuantityOnHand = boxData.EcomQuantityOnHand.ToString(),
                    ExchangePrice = boxData.ExchPrice.Value,
                    BoxId = boxData.BoxId,
                    ImageUrls = new IxtaLia.Helpers.Models.ProductImageUrl()
                    {
                        MediumImageURL = boxData.ImageURLs.MediumImageURL,
                        SmallImageURL = boxData.ImageURLs.SmallImageURL,
                        LargeImageURL = boxData.ImageURLs.LargeImageURL,
                        MasterBoxLarge = boxData.ImageURLs.MasterBoxLarge
                    },
                    CannotBuy = boxData.IsDiscontinued,
                    IsNewBox = boxData.IsNew,
                    BoxName = boxData.BoxName,
                    SellPrice = boxData.SellPrice.Value,
                    SuperCatName = boxData.SuperCatName,
                    SuperCatFriendlyName = boxData.SuperCatName,
                    BoxBuyAllowed = boxData.BoxBuyAllowed,
                    BoxWebBuyAllowed = boxData.BoxWebBuyAllowed,
                    BoxSaleAllowed = boxData.BoxBuyAllowed,
                    BoxWebSaleAllowed = boxData.BoxWebSaleAllowed,
                    OutOfStock = boxData.OutOfStock,
                    CollectionQuantity = boxData.CollectionQuantity,
                    IsImageTypeInternal = boxData.IsImageTypeInternal,
                    ImageNames = boxData.ImageNames
                };

                // A rule failure shows its own toast and skips the progress dialog.
                if (CanItemBeAddedToBasket(basketMode, product))
                {

                    progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.message_transaction_addingtoBasket));
                    progressDialog.Show();
                    try
                    {

                    // Do not remove awaiter, it will cause communication issues with JalteNor Service
                    if (isUserSessionValid)
                    {
                        // The server add is awaited, so the progress dialog stays up until the
                        // service answers.
                        if (await UserSession.AddItemToServerBasketAsync(product: product, transactionMode: basketMode,
                                                                         userId: userInformation.MemberId,
                                                                         context: this, searchRecyclerView, isSnackbarDisplay: false))
                        {
                            ShowShoppingAlert(basketMode);
                        }
                    }
                    else
                    {
                        // The local basket call returns its result directly, with no await.
                        if (UserSession.AddToLocalBasket(product: product, transactionMode: basketMode, context: this, searchRecyclerView,false))
                        {
                            ShowShoppingAlert(basketMode);
                        }
                    }
                    }
                    finally
                    {
                    // The dialog is hidden even if the basket call throws.
                    progressDialog.Hide();
                    }
                }
            }
            else
            {
                Snackbar.Make(searchRecyclerView, Common.GetStringResource(this, Resource.String.message_problem_connecting_to_data_source), Snackbar.LengthIndefinite)
                       .SetAction(Common.GetStringResource(this, Resource.String.text_ok), (v) => Common.HideSnackBar())
                       .Show();
            }
           

        }

        /// <summary>
        /// For example, "5+" becomes 5 and passes. "0" passes in WESELL mode only with click and
        /// collect on and a collection quantity above 0. The checks run in order: WESELL stock
        /// first, then LANRANIA CannotBuy, then LANRANIA prices.
        /// </summary>
        bool CanItemBeAddedToBasket(RalriLin.Entities.Mode bsketMode, Product product)
        {
            // The on-hand quantity may end in "+", so that is stripped before parsing. A
            // non-numeric value makes Convert.ToInt32 throw. Selling needs online stock, or
            // collection stock when click and collect is enabled.
            if (bsketMode == RalriLin.Entities.Mode.WESELL && Convert.ToInt32(product.EcomQuantityOnHand.Replace("+", "").Trim()) <= 0 && !(IxtaLialication.Current.AppSettings.IsClickandCollectEnabled))
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.message_wesell_no_stock_available));
                return false;
            }
            else if (bsketMode == RalriLin.Entities.Mode.WESELL && Convert.ToInt32(product.EcomQuantityOnHand.Replace("+", "").Trim()) <= 0 && IxtaLialication.Current.AppSettings.IsClickandCollectEnabled && product.CollectionQuantity <= 0)
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.message_wesell_no_stock_available));
                return false;
            }
            if (bsketMode == RalriLin.Entities.Mode.LANRANIA && product.CannotBuy)
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.message_boxDetailPage_this_item_cannot_be_sold));
                return false;
            }
            if (bsketMode == RalriLin.Entities.Mode.LANRANIA)
            {
                // A trade-in needs both a cash price and an exchange price; a zero in either one
                // blocks it.
                if (product.CashPrice == 0 || product.ExchangePrice == 0)
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.message_product_price_not_available));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The view id is the same one as shoppingAlertFramelayout, so both fields end up pointing
        /// to this alert. The parameter shadows the field, which is why the field is set through
        /// this.
        /// </summary>
        public void ShowShoppingAlert(RalriLin.Entities.Mode ShoppingBasketMode)
        {
            alertlayout = FindViewById<FrameLayout>(Resource.Id.shoppingalertframelayout);
            alertlayout.Visibility = ViewStates.Visible;
            this.ShoppingBasketMode = ShoppingBasketMode;
            if (ShoppingBasketMode == Mode.LANRANIA)
                gotobasketRelativeLayout.SetBackgroundColor(Android.Graphics.Color.ParseColor("#689F38"));
            else
                gotobasketRelativeLayout.SetBackgroundColor(Android.Graphics.Color.ParseColor("#b50708"));

        }

        /// <summary>
        /// The userId extra is added only when the stored user data deserialises. The basket type
        /// defaults to Save when LANRANIA is disabled; for example, with it enabled, WESELL mode
        /// and save-for-later on, the type is SaveforLater. The alert is hidden after the basket
        /// activity starts.
        /// </summary>
        void OnGotoBasketClick(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(BasketActivity));
            string userData = preferenceHelper.GetDecryptedString("userDataSerialized", "");
            if (!string.IsNullOrEmpty(userData))
            {
                var userInforamtion = JsonConvert.DeserializeObject<Member>(userData);
                if (userInforamtion != null)
                    intent.PutExtra("userId", userInforamtion.MemberId);
            }
            if (IxtaLialication.Current.AppSettings.IsLanraniaEnabled)
            {
                // A trade-in opens the trade basket. Otherwise the save-for-later basket is used
                // when that setting is on, and the plain save basket when it is off.
                intent.PutExtra("basketType", ShoppingBasketMode == Mode.LANRANIA ? (int)BasketType.Trade : (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled ? (int)BasketType.SaveforLater : (int)BasketType.Save));
            }
            else
            {
                intent.PutExtra("basketType", (int)BasketType.Save);
            }
            // ClearTask without NewTask has no effect on its own; the basket activity is started
            // on top as usual.
            intent.SetFlags(ActivityFlags.ClearTask);
            this.StartActivity(intent);
            shoppingAlertFramelayout.Visibility = ViewStates.Gone;
        }

        protected void OnContinueShoppingLayoutClick(object sender, EventArgs e)
        {
            shoppingAlertFramelayout.Visibility = ViewStates.Gone;

        }

        /// <summary>
        /// This empty handler makes the alert clickable, so taps on its background are taken here
        /// rather than reaching the list below.
        /// </summary>
        protected void OnShoppingAlertFrameLayoutClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Only the camera request code is handled, and base is not called for any code. A grant
        /// opens the scanner, and anything else shows a long toast.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            if (requestCode == RequestCameraPermissionResultCode)
            {
                // An empty result array means the request was cancelled, which is treated as a
                // denial.
                if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                {
                    OpenScanner();
                }
                else
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.message_permission_not_granted), ToastLength.Long);
              
            }
        }

        private void OpenScanner()
        {
            Intent intentScan = new Intent(this, typeof(IxtaLia.Activities.Zbar.ScannerActivity));
            // The scanner result comes back with zbarResultRequestCode.
            StartActivityForResult(intentScan, zbarResultRequestCode);
        }
        /// <summary>
        /// When online, this re-enables sort and filter and returns true, so the caller reports the
        /// web error itself. When offline, it drops the trailing row, shows a retry snackbar,
        /// disables sort and filter, hides the spinner and returns false.
        /// </summary>
        async Task<bool> CheckNetworkConnection()
		{
            if (await Common.IsConnectedToInternet())
            {
                RunOnUiThread(() =>
                {
                    btnSortLinearLayout.Enabled = true;
                    btnfilterDataTextView.Enabled = true;
                    filterLinearLayout.Enabled = true;
                    sortLinearLayout.Enabled = true;
                });
                return true;
            }
            else
            {
                AppendRecyclerViewMessage(Common.GetStringResource(this, Resource.String.exception_check_connection_try_again));
                Snackbar.Make(btnSortLinearLayout, Common.GetStringResource(this, Resource.String.exception_check_connection_try_again), Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.text_retry), (action) =>
                {
                    RetrySearch();
                }).Show();
                RunOnUiThread(() =>
                {
                    btnSortLinearLayout.Enabled = false;
                    btnfilterDataTextView.Enabled = false;
                    filterLinearLayout.Enabled = false;
                    sortLinearLayout.Enabled = false;
                    progressBar.Visibility = ViewStates.Gone;
                });
                return false;
            }
        }

        #endregion
    }
}
