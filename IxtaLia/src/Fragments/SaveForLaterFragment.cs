/*
 * Shows the user's saved-for-later boxes in a paged RecyclerView inside BasketActivity and moves a
 * chosen box into the buy or sell basket. The static list favouriteResponseArray holds the boxes.
 * The activity's GetFavouriteData fills it, GetFavouriteFeed extends it page by page when the
 * scroll listener reports the bottom of the list, and sendBoxId, RefreshAdapterDataAfterDelete and
 * the add-to-basket flow trim it. RefreshAdapterData pushes the whole list into the adapter and
 * switches between the list, the empty state and the error layout. An add starts in
 * addLanraNiaWeSellItemAsync, which copies the favourite into product and checks it with
 * CanItemBeAddedToBasket. It then takes the server path or the local path, depending on whether a
 * login was found. Both paths remove the box from favourites and pass a new basket line to a
 * basket fragment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using IxtaLia.Activities;
using IxtaLia.Adapters.Checkout;
using IxtaLia.Helpers;
using IxtaLia.Helpers.AppAnalytics;
using IxtaLia.Helpers.Commons;
using IxtaLia.Helpers.Models;
using IxtaLia.Helpers.OAuth.OAuthMessages;
using GarvaNo;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Snackbar;
using Newtonsoft.Json;

namespace IxtaLia.Fragments
{
    /// <summary>
    /// Lists saved-for-later boxes and moves them into a basket. objActvity must be assigned by the
    /// owning activity before OnCreateView runs, because InitVariables builds the progress dialog
    /// and reads preferences through it.
    /// </summary>
    public class SaveForLaterFragment : AndroidX.Fragment.App.Fragment, BasketActivity.sendBoxIdInterFace
    {
        View fragmentView;
        bool isFragmentVisible;
        /// <summary>
        /// Guard flag for the add-to-basket flow. It is set and cleared as described at the start
        /// of addLanraNiaWeSellItemAsync.
        /// </summary>
        bool isProcessingDone;
        /// <summary>
        /// Owning BasketActivity, assigned from outside. It supplies the dialog context, keyboard
        /// hiding, favourite reloads, tab header updates and the favouriteLocalSize counter.
        /// </summary>
        public BasketActivity objActvity;
        /// <summary>
        /// Set in the finally block of UpdateFragmentData. When it is already true, OnCreateView
        /// draws the list at once from the stored data instead of waiting for another refresh.
        /// </summary>
        bool isLoadingComplete;
        Bundle bundle;
        FavouriteListAdapter favouriteListAdapter;
        /// <summary>
        /// Static, so every instance of this fragment shares one list. RetryAsync and
        /// UpdateFragmentData replace it wholesale, while GetFavouriteFeed, sendItem, sendBoxId and
        /// RefreshAdapterDataAfterDelete change it in place.
        /// </summary>
        public static List<FavouriteBoxes> favouriteResponseArray;
        RecyclerView itemRecycleView;
        RecyclerView.LayoutManager layoutManagerRecycleView;
        /// <summary>
        /// Created with an empty FavItems list in OnCreate if it has not been set yet.
        /// </summary>
        FavouriteBoxesData favouriteBasketData;
        string currencySymbol;
        /// <summary>
        /// Set from outside. When true, RefreshAdapterData shows errorSubtitle in the error layout
        /// instead of the list, so errorSubtitle must be non-null then, because it is compared with
        /// Equals.
        /// </summary>
        public bool isInErrorState;
        /// <summary>
        /// Set by AddItemToServerBasket after a successful server add. addLanraNiaWeSellItemAsync
        /// reads it to show the success toast and then resets it.
        /// </summary>
        public bool isItemAdded;
        ProgressDialog progressDialog;
        ProgressBar progressBar;
        /// <summary>
        /// Chooses the basket path in addLanraNiaWeSellItemAsync: true sends the box to the server
        /// basket, false to the local one. It comes from the encrypted isLoggedIn preference.
        /// </summary>
        bool isUserSessionValid;
        /// <summary>
        /// Box currently being added. addLanraNiaWeSellItemAsync builds it from the tapped
        /// favourite, and CanItemBeAddedToBasket and both basket paths read it. It keeps its last
        /// value after the flow ends.
        /// </summary>
        Product product;
        /// <summary>
        /// Parsed from the stored user JSON. It supplies MemberId for favourite paging and for
        /// server basket adds, and the load-more handler does nothing while it is null.
        /// </summary>
        RalriLin.Helpers.Models.Member userInformation;
        WeSellFragment weSellFragment;
        LanraniaFragment lanraNiaFragment;
        /// <summary>
        /// Paging gate. It is cleared when a page request starts and set back after a page arrives
        /// or a request fails, so scroll events during a request do not start a second one.
        /// </summary>
        bool loadMoreItems = true;
        TextView noItemsText;
        TextView txtErrorTitle;
        TextView txtErrorDescription;
        Button btnStartShopping;
        Button btnRetry;
        public string errorTitle;
        public string errorSubtitle;
        LinearLayout errorLayout;
        int THRESHOLD_VALUE;
        LinearLayoutManager layoutManager;
        ProgressBar progressBarSaveForLater;
        public List<BasketItem> totalBasketItems;

        /// <summary>
        /// Android re-creates fragments through a public parameterless constructor. State is
        /// therefore set up in OnCreate, OnCreateView and by the activity rather than here.
        /// </summary>
        public SaveForLaterFragment()
        {
        }

        /// <summary>
        /// Prepares state that does not need the view: an empty favourites container, the arguments
        /// bundle and the currency symbol. The view itself is built later in OnCreateView.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Guarded so that a second OnCreate on the same instance keeps any data already held.
            if (favouriteBasketData == null)
            {
                favouriteBasketData = new FavouriteBoxesData
                {
                    FavItems = new List<FavouriteBoxes>()
                };
            }
            if (bundle == null)
            {
                // Arguments is null when the fragment was created without arguments, in which case
                // bundle stays null.
                bundle = Arguments;
            }
            currencySymbol = IxtaLialication.Current.CurrencySymbol;
        }

        /// <summary>
        /// The getter records the current hint in isFragmentVisible. Every set, whether true or
        /// false, hides the keyboard and stores the value. Once the adapter exists and the fragment
        /// is attached, it also shows the loading dialog and redraws the list.
        /// </summary>
        public override bool UserVisibleHint
        {
            get
            {
                isFragmentVisible = base.UserVisibleHint;
                return base.UserVisibleHint;
            }
            set
            {
                // objActvity must already be assigned here, because the keyboard is hidden through
                // it before anything else runs.
                objActvity.HideKeyboard(itemRecycleView);
                base.UserVisibleHint = value;
                if (favouriteListAdapter != null && IsAdded)
                {
                    // The dialog is shown on the UI thread. Exceptions from building or showing it
                    // are ignored, so a failed show does not stop the refresh below.
                    Activity.RunOnUiThread(() =>
                    {
                        try
                        {
                            // Nothing is shown if progressDialog is still null, which means
                            // InitVariables has not run, or if it is already on screen. Otherwise
                            // a fresh dialog replaces the old one before Show.
                            if (progressDialog != null && !progressDialog.IsShowing)
                            {
                                InitProgressDialog();
                                progressDialog.Show();
                            }
                        }
                        catch (Exception)
                        {

                        }
                    });
                    // RefreshAdapterData dismisses the dialog shown above on both its branches,
                    // unless it returns early because errorLayout has not been found yet.
                    RefreshAdapterData();
                }
            }
        }

        /// <summary>
        /// Click handlers are attached here and detached in OnPause, so each button has exactly one
        /// subscription per resume. The null checks cover a resume that happens before FindControls
        /// has set the buttons.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            if (btnStartShopping != null)
            {
                btnStartShopping.Click += OnStartShoppingClick;
            }
            if (btnRetry != null)
            {
                btnRetry.Click += RetryAsync;
            }
        }

        public override void OnPause()
        {
            base.OnPause();

            if (btnStartShopping != null)
            {
                btnStartShopping.Click -= OnStartShoppingClick;
            }
            if (btnRetry != null)
            {
                btnRetry.Click -= RetryAsync;
            }
        }

        /// <summary>
        /// Empties the adapter only. favouriteResponseArray is left as it is, so the next
        /// RefreshAdapterData refills the rows from it.
        /// </summary>
        public void ClearAdapter()
        {
            if (favouriteListAdapter != null)
            {
                favouriteListAdapter.ClearData();
            }
        }

        /// <summary>
        /// Retry button handler. It starts the activity's progress dialog, hides the error layout,
        /// sets the activity's two loading-complete flags, reloads favourites through the activity
        /// and redraws. It is async void because it is an event handler.
        /// </summary>
        private async void RetryAsync(object sender, EventArgs e)
        {
            objActvity.InitializenStartProgressDialog();
            if (errorLayout != null)
            {
                errorLayout.Visibility = ViewStates.Gone;
            }
            objActvity.isWellLoadingComplete = true;
            objActvity.isLanraNiaLoadingComplete = true;
            //Getting saved favourites
            favouriteResponseArray = await objActvity.GetFavouriteData();
            //Updating Fragment with new Data
            RefreshAdapterData();
        }

        /// <summary>
        /// Shown with the empty-state text. It starts HomeActivity from the host activity.
        /// </summary>
        void OnStartShoppingClick(object sender, EventArgs e)
        {
            Activity.StartActivity(typeof(HomeActivity));
        }

        /// <summary>
        /// Order matters here. The view is inflated first, then InitVariables builds the dialog and
        /// reads the user, then FindControls finds the RecyclerView that the adapter, layout
        /// manager and scroll listener are attached to.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated without a parent, so layout parameters from a root view are not applied.
            // The returned view is attached by the fragment machinery.
            fragmentView = inflater.Inflate(Resource.Layout.FragmentFavourites, null);
            InitVariables();
            FindControls();

            // NestedScrollingEnabled is available from API 21 (Lollipop), hence the version check.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                itemRecycleView.NestedScrollingEnabled = true;
            }

            // The adapter receives this fragment so row actions can call back into
            // addLanraNiaWeSellItemAsync and RemoveData.
            favouriteListAdapter = new FavouriteListAdapter(Activity, this);
            itemRecycleView.SetAdapter(favouriteListAdapter);
            // The same LinearLayoutManager instance goes to the scroll listener and to the
            // RecyclerView, so the listener reads first-visible positions from the manager that
            // lays out this list.
            layoutManager = new LinearLayoutManager(Activity);
            totalBasketItems = new List<BasketItem>();

            XamarinRecyclerViewOnScrollListener scrollListener = new XamarinRecyclerViewOnScrollListener(layoutManager);
            scrollListener.LoadMoreEvent += async (object sender, EventArgs e) => {
                int startNumber = 0;


                // Pages while fewer boxes are held than Common.FavouriteCount. Example: with 20
                // held and a count of 45, the request starts at record 21. loadMoreItems is
                // cleared before the await, so scroll events during the request skip both
                // branches.
                if (favouriteResponseArray.Count < Common.FavouriteCount && loadMoreItems && userInformation != null)
                {
                    startNumber = favouriteResponseArray.Count + 1;
                    loadMoreItems = false;
                    progressBar.Visibility = ViewStates.Visible;
                    await GetFavouriteFeed(startNumber);
                }
                else if (favouriteResponseArray.Count == 1 && Common.FavouriteCount == 1 && loadMoreItems && userInformation != null)
                {

                    startNumber = 1;
                    loadMoreItems = false;
                    await GetFavouriteFeed(startNumber);
                }
            };
            itemRecycleView.AddOnScrollListener(scrollListener);
            itemRecycleView.SetLayoutManager(layoutManager);
            // If data arrived before this view existed, UpdateFragmentData has already set
            // isLoadingComplete, so the list is drawn now from the stored data.
            if (isLoadingComplete)
            {
                RefreshAdapterData();
            }
            return fragmentView;
        }

        /// <summary>
        /// Builds the loading dialog and loads the login state from encrypted preferences. A
        /// logged-in user has the stored user JSON parsed into userInformation, and anyone else is
        /// marked as not having a valid session.
        /// </summary>
        void InitVariables()
        {
            weSellFragment = new WeSellFragment();
            lanraNiaFragment = new LanraniaFragment();
            progressDialog = new ProgressDialog(objActvity);
            progressDialog.Indeterminate = false;
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressDialog.SetCancelable(false);
            progressDialog.SetMessage(Common.GetStringResource(objActvity, Resource.String.loading_progress));
            PreferenceHelper preferenceHelper = PreferenceHelper.With(IxtaLialication.Current.CurrentContext);
            // The login flag is read through objActvity's context, while the user JSON is read
            // through the application's current context. Both values go through PreferenceHelper's
            // decrypting getters.
            bool isUserLoggedIn = PreferenceHelper.With(objActvity).GetDecryptedBoolean("isLoggedIn", false);
            if (isUserLoggedIn)
            {
                isUserSessionValid = true;
                var tempUser = JsonConvert.DeserializeObject<RalriLin.Helpers.Models.Member>(preferenceHelper.GetDecryptedString("userDataSerialized", ""));
                userInformation = tempUser;
            }
            else
            {
                isUserSessionValid = false;
            }

            layoutManagerRecycleView = new LinearLayoutManager(Activity, LinearLayoutManager.Vertical, false);
        }

        /// <summary>
        /// Same settings as in InitVariables: a spinner that cannot be cancelled, showing the
        /// loading message. It is called before each Show, so every showing gets a new dialog bound
        /// to objActvity.
        /// </summary>
        void InitProgressDialog()
        {
            progressDialog = new ProgressDialog(objActvity);
            progressDialog.Indeterminate = false;
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressDialog.SetCancelable(false);
            progressDialog.SetMessage(Common.GetStringResource(objActvity, Resource.String.loading_progress));
        }

        /// <summary>
        /// All lookups search fragmentView, so this must run after the Inflate in OnCreateView. An
        /// id that is missing from the layout leaves its field null.
        /// </summary>
        void FindControls()
        {
            btnStartShopping = fragmentView.FindViewById<Button>(Resource.Id.btnStartShopping);
            noItemsText = fragmentView.FindViewById<TextView>(Resource.Id.noItemsTextFavourites);
            itemRecycleView = fragmentView.FindViewById<RecyclerView>(Resource.Id.itemRecycleView);
            errorLayout = fragmentView.FindViewById<LinearLayout>(Resource.Id.errorLayoutSaveForLater);
            txtErrorTitle = fragmentView.FindViewById<TextView>(Resource.Id.txt_error_title);
            txtErrorDescription = fragmentView.FindViewById<TextView>(Resource.Id.txt_error_subtitle);
            btnRetry = fragmentView.FindViewById<Button>(Resource.Id.retryErrorBtn);
            progressBar = fragmentView.FindViewById<ProgressBar>(Resource.Id.progressBarFavourites);
            progressBarSaveForLater = fragmentView.FindViewById<ProgressBar>(Resource.Id.progressBarSaveForLater);
        }

        /// <summary>
        /// Redraws the fragment from favouriteResponseArray. Outside the error state it reloads the
        /// user from preferences if needed, shows either the rows or the empty state, and dismisses
        /// the loading dialog. In the error state it dismisses the dialog and shows errorSubtitle
        /// under a title chosen by which message it is.
        /// </summary>
        void RefreshAdapterData()
        {
            if (!isInErrorState)
            {
                // Only the preference read and the JSON parse are inside this try. Each catch arm
                // maps an exception type to a toast, and control then falls through to the view
                // update below.
                try
                {
                    //check whether the user logged in session is valid.
                    bool isUserLoggedIn = PreferenceHelper.With(IxtaLialication.Current.CurrentContext).GetDecryptedBoolean("isLoggedIn", false);
                    if (isUserLoggedIn)
                    {
                        // The stored user is parsed only once. Later calls keep the instance from
                        // InitVariables or from an earlier refresh.
                        if (userInformation == null)
                        {
                            PreferenceHelper preferenceHelper = PreferenceHelper.With(IxtaLialication.Current.CurrentContext);
                            isUserSessionValid = true;
                            var tempUser = JsonConvert.DeserializeObject<RalriLin.Helpers.Models.Member>(preferenceHelper.GetDecryptedString("userDataSerialized", ""));
                            userInformation = tempUser;
                        }
                    }
                    else
                    {
                        isUserSessionValid = false;
                    }


                }
                catch (TimeoutException)
                {
                    Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.timeout), ToastLength.Long);
                }
                catch (WebException)
                {
                    Activity.RunOnUiThread(async () =>
                    {
                        if (await Common.IsConnectedToInternet())
                        {
                            Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.serviceUnavailable), ToastLength.Long);
                        }
                        else
                        {
                            Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.noInternet), ToastLength.Long);
                        }
                    });
                }
                catch (ApplicationException)
                {
                    Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.serviceUnavailable), ToastLength.Long);
                }
                catch (Exception)
                {
                    Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.serviceUnavailable), ToastLength.Long);
                }

                // errorLayout is null until FindControls has run, so a call made before the view
                // exists stops here, after the user check.
                if (errorLayout == null)
                {
                    return;
                }
                errorLayout.Visibility = ViewStates.Gone;
                itemRecycleView.Visibility = ViewStates.Visible;

                // A non-empty list replaces the adapter contents entirely: ClearData, then
                // FeedData with the whole list, so rows are never appended twice.
                if (favouriteResponseArray != null && favouriteResponseArray.Count() > 0)
                {
                    noItemsText.Visibility = ViewStates.Gone;
                    btnStartShopping.Visibility = ViewStates.Gone;
                    if (favouriteListAdapter != null)
                    {
                        favouriteListAdapter.ClearData();
                    }
                    favouriteListAdapter.FeedData(favouriteResponseArray);
                }
                else
                {
                    // Null or empty list: the empty text and the Start Shopping button appear, and
                    // the RecyclerView made visible just above is hidden again.
                    noItemsText.Visibility = ViewStates.Visible;
                    btnStartShopping.Visibility = ViewStates.Visible;
                    itemRecycleView.Visibility = ViewStates.Gone;
                }
                Activity.RunOnUiThread(() =>
                {
                    try
                    {
                        if (progressDialog != null && progressDialog.IsShowing)
                        {
                            progressDialog.Dismiss();
                        }
                    }
                    catch (Exception)
                    {

                    }
                });
            }
            else
            {
                Activity.RunOnUiThread(() =>
                {
                    try
                    {
                        if (progressDialog != null && progressDialog.IsShowing)
                        {
                            progressDialog.Dismiss();
                        }
                    }
                    catch (Exception)
                    {

                    }
                });
                // The title strings are looked up through Activity, so they are only read while
                // the fragment is attached.
                if (IsAdded)
                {
                    // Timeout and no-internet subtitles get the errorLabel title, and any other
                    // subtitle gets the generic error title. The check compares against the
                    // localized strings, so only an exact match picks the first title.
                    if (errorSubtitle.Equals(Common.GetStringResource(Activity, Resource.String.timeoutError)) || errorSubtitle.Equals(Common.GetStringResource(Activity, Resource.String.noInternet)))
                    {
                        ShowError(Common.GetStringResource(Activity, Resource.String.errorLabel), errorSubtitle);
                    }
                    else
                    {
                        ShowError(Common.GetStringResource(Activity, Resource.String.generic_error_title), errorSubtitle);
                    }
                }
            }
        }

        /// <summary>
        /// Fetches one page of favourites from favStartNumber, with Common.FavouriteLimit boxes per
        /// page, and saves a non-empty page to the local database. It converts each entry, appends
        /// the boxes not already held to favouriteResponseArray and redraws. loadMoreItems is set
        /// back to true on success and in every catch arm.
        /// </summary>
        public async Task GetFavouriteFeed(int favStartNumber)
        {

            try
            {
                // MemberId is read from userInformation here. A null user raises an exception,
                // which the general catch turns into a tracked error and a toast.
                var favouriteParam = new FavouriteBoxesParams()
                {
                    UserId = userInformation.MemberId,
                    FirstRecord = favStartNumber,
                    BoxCount = Common.FavouriteLimit,
                };
                var response = await UserSession.PerformTask("GetFavouriteBoxes", favouriteParam, Activity);
                var favouriteBoxesData = response != null ? response.FavouriteBoxesData : null;
                if (favouriteBoxesData != null)
                {
                    // The page is cast to a concrete List to check its size. The raw page is
                    // stored in the local database only when it has at least one entry.
                    if (((List<RalriLin.EntitiesV1.Members.FavouriteBoxes>)favouriteBoxesData).Count > 0)
                    {
                        GarvaNo.App.Database.AddBulkSaveForLater(favouriteBoxesData);
                    }
                    foreach (var item in favouriteBoxesData)
                    {
                        // Prices and the stock flag arrive as strings. A value that does not parse
                        // leaves the field at zero, because TryParse writes the default on
                        // failure.
                        decimal cashPrice = new decimal(), exchPrice = new decimal(), sellPrice = new decimal();
                        int outOfStock = new int();

                        decimal.TryParse(item.CashPrice, out cashPrice);
                        decimal.TryParse(item.ExchangePrice, out exchPrice);
                        decimal.TryParse(item.SellPrice, out sellPrice);
                        int.TryParse(item.OutOfEcomStock, out outOfStock);

                        FavouriteBoxes modelServerItem = new FavouriteBoxes
                        {
                            BoxId = item.BoxId,
                            BoxTitle = item.BoxName,
                            CategoryName = item.CategoryName,
                            CategoryFriendlyName = item.CategoryFriendlyName,
                            SuperCatName = item.SuperCatFriendlyName,
                            CashPrice = cashPrice,
                            IsMasterBox = item.IsMasterBox,
                            ExchangePrice = exchPrice,
                            SellPrice = sellPrice,
                            EcomQuantityOnHand = item.EcomQuantityOnHand,
                            ImageUrl = item.ImageUrl,
                            BoxBuyAllowed = item.BoxBuyAllowed,
                            BoxSaleAllowed = item.BoxSaleAllowed,
                            BoxWebBuyAllowed = item.BoxWebBuyAllowed,
                            BoxWebSaleAllowed = item.BoxWebSaleAllowed,
                            DeliveryMethodId = item.DeliveryMethodId,
                            CollectionQuantity = item.CollectionQuantity,
                            IsImageTypeInternal = item.IsImageTypeInternal,
                            ImageNames = item.ImageNames,
                            mediumImageNames = item.mediumImageNames,
                            OutOfStock = outOfStock
                        };

                        // Boxes are matched by BoxId, ignoring case, so a page that overlaps
                        // earlier ones adds nothing twice. Example: holding A and B, a page with b
                        // and C adds only C.
                        if (!favouriteResponseArray.Any(k => k.BoxId.Equals(modelServerItem.BoxId, StringComparison.OrdinalIgnoreCase)))
                        {
                            favouriteResponseArray.Add(modelServerItem);
                        }
                    }

                    //Below merge list is combining the current items fetched with the existing fetched items.
                    UpdateFragmentData(favouriteResponseArray.Distinct().ToList());
                    // Re-armed only after the redraw has run, so the scroll listener can ask for
                    // the next page.
                    loadMoreItems = true;
                    progressBar.Visibility = ViewStates.Gone;
                }
                else
                {
                    // With no page data, only the footer bar is hidden, and loadMoreItems keeps
                    // the value the scroll handler gave it.
                    progressBar.Visibility = ViewStates.Gone;
                }

            }
            catch (TimeoutException timeoutExc)
            {
                Common.TrackError(timeoutExc);
                Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.timeout), ToastLength.Long);
                loadMoreItems = true;
            }
            catch (WebException)
            {
                // The connectivity check is awaited inside a UI-thread callback, so loadMoreItems
                // is set back after the toast and not before this method returns.
                Activity.RunOnUiThread(async () =>
                {
                    if (await Common.IsConnectedToInternet())
                    {
                        Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.serviceUnavailable), ToastLength.Long);
                    }
                    else
                    {
                        Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.noInternet), ToastLength.Long);
                    }
                    loadMoreItems = true;

                });
            }
            catch (ApplicationException exc)
            {
                Common.TrackError(exc);
                Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.serviceUnavailable), ToastLength.Long);
                loadMoreItems = true;
            }
            catch (Exception exc)
            {
                Common.TrackError(exc);
                Common.ShowToast(Activity, Common.GetStringResource(Activity, Resource.String.serviceUnavailable), ToastLength.Long);
                loadMoreItems = true;
            }
            finally
            {
                // The footer progress bar is hidden on every outcome, including the failure paths.
                progressBar.Visibility = ViewStates.Gone;
            }

        }

        /// <summary>
        /// Hides the list, the empty text and the Start Shopping button, and shows the error layout
        /// with the given title and subtitle. Any exception, for example from views not found yet,
        /// is only tracked.
        /// </summary>
        public void ShowError(string errorTitle, string errorSubtitle)
        {
            try
            {
                itemRecycleView.Visibility = ViewStates.Gone;
                btnStartShopping.Visibility = ViewStates.Gone;
                noItemsText.Visibility = ViewStates.Gone;
                errorLayout.Visibility = ViewStates.Visible;
                txtErrorTitle.Text = errorTitle;
                txtErrorDescription.Text = errorSubtitle;
            }
            catch (Exception exc)
            {
                Common.TrackError(exc);
            }
        }

        /// <summary>
        /// Replaces the shared list with favBsktResponse and redraws. isLoadingComplete is set even
        /// when the redraw throws, so a later OnCreateView draws from the stored list.
        /// </summary>
        public void UpdateFragmentData(List<FavouriteBoxes> favBsktResponse)
        {
            try
            {
                favouriteResponseArray = favBsktResponse;

                RefreshAdapterData();
            }

            catch (TimeoutException)
            {
                Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.timeout), ToastLength.Long);
            }
            catch (WebException)
            {
                Activity.RunOnUiThread(async () =>
                {
                    if (await Common.IsConnectedToInternet())
                    {
                        Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.serviceUnavailable), ToastLength.Long);
                    }
                    else
                    {
                        Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.noInternet), ToastLength.Long);
                    }
                });
            }
            catch (ApplicationException)
            {
                Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.serviceUnavailable), ToastLength.Long);
            }
            catch (Exception)
            {
                Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.serviceUnavailable), ToastLength.Long);
            }
            finally
            {
                isLoadingComplete = true;
            }
        }

        /// <summary>
        /// Uses the same show logic as the UserVisibleHint setter. It awaits nothing, so the
        /// returned task completes as soon as the UI-thread callback has run or been queued.
        /// </summary>
        public async Task showProgDialog()
        {
            Activity.RunOnUiThread(() =>
            {
                try
                {
                    if (progressDialog != null && !progressDialog.IsShowing)
                    {
                        InitProgressDialog();
                        progressDialog.Show();
                    }
                }
                catch (Exception)
                {

                }
            });
        }

        /// <summary>
        /// Moves a favourite into a basket. Mode.Buy goes to the LanraNia basket and any other mode
        /// to the WeSell basket. It copies boxData into product, checks it with
        /// CanItemBeAddedToBasket, then takes the server path for a logged-in user or the local
        /// path otherwise, and finally reports success. pos is the adapter row, passed on for
        /// removing the favourite.
        /// </summary>
        public async Task addLanraNiaWeSellItemAsync(RalriLin.Entities.Mode basketMode, FavouriteBoxes boxData, int pos)
        {
            // This flag lets only one add-to-basket action run at a time. It is cleared in the
            // finally blocks of AddItemToServerBasket and AddItemToLocalBasketAsync, when the box
            // may not go to that basket, and in the finally block below whatever stopped the flow.
            if (!isProcessingDone)
            {
                isProcessingDone = true;
                try
                {
                    // Connectivity is checked synchronously before anything is built. Without a
                    // connection, the dialog is dismissed and a no-internet snackbar is shown.
                    if (Common.IsConnectedToInternetConnectiveManager())
                    {
                        if (null != boxData)
                        {
                            // product is a copy of the favourite. The medium image falls back to
                            // ImageUrl when ImageUrls is null, and EcomQuantityOnHand is turned
                            // into a string.
                            product = new Product
                            {
                                BoxId = boxData.BoxId,
                                BoxName = boxData.BoxTitle,
                                CategoryName = boxData.CategoryName,
                                CategoryFriendlyName = boxData.CategoryFriendlyName,
                                SuperCatName = boxData.SuperCatName,
                                SuperCatFriendlyName = boxData.SuperCatFriendlyName,
                                CashPrice = boxData.CashPrice,
                                ExchangePrice = boxData.ExchangePrice,
                                SellPrice = boxData.SellPrice,
                                OutOfStock = boxData.OutOfStock,
                                EcomQuantityOnHand = boxData.EcomQuantityOnHand.ToString(),
                                ImageUrls = new ProductImageUrl { MediumImageURL = boxData.ImageUrls != null ? boxData.ImageUrls.MediumImageURL : boxData.ImageUrl },
                                IsMasterBox = boxData.IsMasterBox,
                                BoxWebSaleAllowed = boxData.BoxWebSaleAllowed,
                                BoxWebBuyAllowed = boxData.BoxWebBuyAllowed,
                                BoxSaleAllowed = boxData.BoxSaleAllowed,
                                BoxBuyAllowed = boxData.BoxBuyAllowed,
                                CollectionQuantity = boxData.CollectionQuantity,
                                DeliveryMethodId = boxData.DeliveryMethodId,
                                IsImageTypeInternal = boxData.IsImageTypeInternal,
                                ImageNames = boxData.ImageNames,
                                mediumImageNames = boxData.mediumImageNames
                            };
                        }
                        else
                        {
                            Snackbar.Make(fragmentView, Common.GetStringResource(Activity, Resource.String.generic_error_message), Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(Activity, Resource.String.dismiss_label), (v) => Common.HideSnackBar()).Show();
                        }
                        // CanItemBeAddedToBasket shows its own toast when it rejects the box. A
                        // rejected box is not sent anywhere, and the guard flag is cleared.
                        if (CanItemBeAddedToBasket(basketMode))
                        {
                            if (isUserSessionValid)
                            {
                                //Custom implementation for sending plain server data to server.
                                await AddItemToServerBasket(basketMode, pos);
                                objActvity.updateBasketType(1);
                            }
                            else
                            {
                                await AddItemToLocalBasketAsync(basketMode, pos);
                                objActvity.updateBasketType(1);
                            }
                            if (isItemAdded)
                            {
                                // The toast text follows the mode. Afterwards the activity's
                                // favouriteLocalSize drops by one, and isItemAdded is reset for
                                // the next add.
                                string message = basketMode == RalriLin.Entities.Mode.Buy ? Common.GetStringResource(Activity, Resource.String.addToLanraNia_success) : Common.GetStringResource(Activity, Resource.String.addToWeSell_success);
                                Common.ShowToastNew(Activity, message ?? "", ToastLength.Short);
                                objActvity.favouriteLocalSize = objActvity.favouriteLocalSize - 1;
                                isItemAdded = false;
                            }

                        }
                        else
                        {
                            isProcessingDone = false;
                        }
                    }
                    else
                    {
                        // Offline: the dialog is dismissed and a snackbar that stays until
                        // dismissed reports no internet. The finally block below still clears the
                        // guard flag.
                        DismissDialog();
                        Snackbar.Make(fragmentView, Common.GetStringResource(Activity, Resource.String.noInternet), Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(Activity, Resource.String.dismiss_label), action => Common.HideSnackBar()).Show();
                    }
                }
                catch (TimeoutException)
                {
                    Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.timeout), ToastLength.Long);
                }
                catch (WebException)
                {
                    // The connectivity check runs in a UI-thread callback and picks between the
                    // service-unavailable and no-internet toasts.
                    Activity.RunOnUiThread(async () =>
                    {
                        if (await Common.IsConnectedToInternet())
                        {
                            Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.serviceUnavailable), ToastLength.Long);
                        }
                        else
                        {
                            Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.noInternet), ToastLength.Long);
                        }
                    });
                }
                catch (ApplicationException)
                {
                    Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.serviceUnavailable), ToastLength.Long);
                    DismissDialog();
                }
                catch (Exception)
                {
                    Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.serviceUnavailable), ToastLength.Long);
                    DismissDialog();
                }
                finally
                {
                    isProcessingDone = false;
                    DismissDialog();
                }

            }
            else
            {
                // While a flow is running, further taps are ignored, except that with no
                // connection the no-internet snackbar is shown again.
                if (!Common.IsConnectedToInternetConnectiveManager())
                {
                    DismissDialog();
                    Snackbar.Make(fragmentView, Common.GetStringResource(Activity, Resource.String.noInternet), Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(Activity, Resource.String.dismiss_label), action => Common.HideSnackBar()).Show();
                }
            }
        }

        /// <summary>
        /// Posts the dismissal to the UI thread, so it can be called from any continuation.
        /// Exceptions from Dismiss are ignored.
        /// </summary>
        public void DismissDialog()
        {
            Activity.RunOnUiThread(() =>
            {
                try
                {
                    if (progressDialog != null && progressDialog.IsShowing)
                    {
                        progressDialog.Dismiss();
                    }
                }
                catch (Exception)
                {

                }
            });
        }

        /// <summary>
        /// Path for a user without a login. UserSession.AddToLocalBasket stores product in the
        /// local basket. The basket tab header is then raised by one unit, and the line is handed
        /// to sendItemToBasketAsync. When AddToLocalBasket returns false, nothing further happens
        /// apart from the cleanup in finally.
        /// </summary>
        async Task AddItemToLocalBasketAsync(RalriLin.Entities.Mode basketMode, int pos)
        {

            try
            {
                bool isUpdateReq = false;
                // The basket is read before AddToLocalBasket stores the box, so the line found is
                // the one the box already had, if any.
                List<RalriLin.EntitiesV1.Checkout.Basket.BasketItem> tempTotalBasketItems = GarvaNo.App.Database.GetBasketItem((int)basketMode);
                if (tempTotalBasketItems == null)
                {
                    tempTotalBasketItems = new List<RalriLin.EntitiesV1.Checkout.Basket.BasketItem>();
                }

                // item is the line this box already has in that basket, or null. isUpdateReq tells
                // the basket fragment whether to update an existing line or add a new one.
                // Example: an existing line with quantity 2 leads sendItemToBasketAsync to send
                // quantity 3.
                RalriLin.EntitiesV1.Checkout.Basket.BasketItem item = tempTotalBasketItems.FirstOrDefault(k => k.BoxId.Equals(product.BoxId, StringComparison.OrdinalIgnoreCase));
                isUpdateReq = item != null ? true : false;
                if (UserSession.AddToLocalBasket(product, basketMode, Activity, fragmentView, true))
                {
                    // The header shows objActvity.GetQuantity over that basket fragment's static
                    // items plus the unit just added, or 1 when the static basket data is null.
                    // Example: if GetQuantity returns 3, the header reads 4.
                    if (basketMode == RalriLin.Entities.Mode.Buy)
                    {
                        if (LanraniaFragment.lanraNiaBasketData != null)
                        {
                            ((BasketActivity)Activity).updateTabHeaderText(objActvity.GetQuantity(LanraniaFragment.lanraNiaBasketData.BasketItems) + 1, basketMode);
                        }
                        else
                        {
                            ((BasketActivity)Activity).updateTabHeaderText(1, basketMode);
                        }
                    }
                    else
                    {
                        if (WeSellFragment.weSellBasketData != null)
                        {
                            ((BasketActivity)Activity).updateTabHeaderText(objActvity.GetQuantity(WeSellFragment.weSellBasketData.BasketItems) + 1, basketMode);
                        }
                        else
                        {
                            ((BasketActivity)Activity).updateTabHeaderText(1, basketMode);
                        }
                    }

                    // The line found before the store, not one read again afterwards, is passed
                    // on, so the quantity is computed from the count before this add.
                    await sendItemToBasketAsync(item, pos, isUpdateReq, basketMode);
                }
            }
            catch (TimeoutException)
            {
                Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.timeout), ToastLength.Long);
            }

            catch (WebException)
            {
                Activity.RunOnUiThread(async () =>
                {
                    if (await Common.IsConnectedToInternet())
                    {
                        Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.serviceUnavailable), ToastLength.Long);
                    }
                    else
                    {
                        Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.noInternet), ToastLength.Long);
                    }
                });
            }
            catch (ApplicationException)
            {
                Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.serviceUnavailable), ToastLength.Long);
            }
            catch (Exception)
            {
                Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.serviceUnavailable), ToastLength.Long);
            }
            finally
            {
                isProcessingDone = false;
                DismissDialog();
            }
        }

        /// <summary>
        /// Builds a basket line from the stored favourite for product.BoxId and gives it to the
        /// activity's matching basket fragment. Nothing happens if that box is no longer in
        /// favouriteResponseArray.
        /// </summary>
        public async Task sendItemToBasketAsync(RalriLin.EntitiesV1.Checkout.Basket.BasketItem basketItem, int pos, bool isUpdateReq, RalriLin.Entities.Mode basketMode)
        {
            var basketItemData = favouriteResponseArray.FirstOrDefault(item => item.BoxId.Equals(product.BoxId, StringComparison.OrdinalIgnoreCase));
            if (basketItemData != null)
            {
                // An existing line's quantity goes up by one, and a new line starts at 1.
                var setLocalQuantity = basketItem == null ? 1 : basketItem.Quantity + 1;

                // basketItemData is a reference taken before the removal, so the fields below are
                // read from it whether or not the row has already left the list.
                await removeItemAfterAddedtoBasketAsync(product.BoxId, pos, product);

                //Overwrite
                if (basketItemData.SellPrice < IxtaLialication.Current.AppSettings.ItemDeliveryExemption && IxtaLialication.Current.AppSettings.ItemDeliveryChargeIncurred > Convert.ToDecimal(0))
                {
                    basketItemData.ItemDeliveryCharge = (decimal)setLocalQuantity * IxtaLialication.Current.AppSettings.ItemDeliveryChargeIncurred;
                }

                // When ImageUrl is set it is used for all three image sizes. Otherwise each size
                // comes from ImageUrls, or is null if ImageUrls is null too.
                var newItemForBasket = new BasketItem
                {
                    BoxId = basketItemData.BoxId,
                    ExchangePrice = basketItemData.ExchangePrice,
                    BoxName = basketItemData.BoxTitle,
                    CashPrice = basketItemData.CashPrice,
                    CategoryName = basketItemData.CategoryName,
                    CategoryFriendlyName = basketItemData.CategoryFriendlyName,
                    EcomQuantityOnHand = basketItemData.EcomQuantityOnHand,
                    ItemDeliveryCharge = basketItemData.ItemDeliveryCharge,
                    Quantity = setLocalQuantity,
                    OutOfStock = basketItemData.OutOfStock,
                    SellPrice = basketItemData.SellPrice,
                    SuperCatName = basketItemData.SuperCatName,
                    SuperCatFriendlyName = basketItemData.SuperCatFriendlyName,
                    BoxSaleAllowed = basketItemData.BoxSaleAllowed,
                    BoxBuyAllowed = basketItemData.BoxBuyAllowed,
                    BoxWebSaleAllowed = basketItemData.BoxWebSaleAllowed,
                    BoxWebBuyAllowed = basketItemData.BoxWebBuyAllowed,
                    ImageUrls = new ProductImageUrl
                    {
                        LargeImageURL = basketItemData.ImageUrl != null ? basketItemData.ImageUrl : basketItemData.ImageUrls?.LargeImageURL,
                        MediumImageURL = basketItemData.ImageUrl != null ? basketItemData.ImageUrl : basketItemData.ImageUrls?.MediumImageURL,
                        SmallImageURL = basketItemData.ImageUrl != null ? basketItemData.ImageUrl : basketItemData.ImageUrls?.SmallImageURL
                    },
                    DeliveryMethodId = basketItemData.DeliveryMethodId,
                    CollectionQuantity = basketItemData.CollectionQuantity,
                    IsImageTypeInternal = basketItemData.IsImageTypeInternal,
                    mediumImageNames = basketItemData.mediumImageNames,
                };

                if (newItemForBasket != null)
                {
                    // UserSession.AddToLocalBasket has already stored the box in the database.
                    if (basketMode == RalriLin.Entities.Mode.Buy)
                    {
                        // The line goes to the activity's own fragment instances, so the basket
                        // tab on screen receives it.
                        var fragment = objActvity.lanraNiaFragment;
                        fragment.sendBasketItem(newItemForBasket, isUpdateReq);
                    }
                    else
                    {
                        var fragment = objActvity.weSellFragment;
                        fragment.sendBasketItem(newItemForBasket, isUpdateReq);
                    }
                }
            }

        }

        /// <summary>
        /// Sell mode rejects an out-of-stock box (OutOfStock 1), unless click-and-collect is
        /// enabled and CollectionQuantity is above zero. Buy mode rejects a box flagged CannotBuy
        /// or one with a zero cash or exchange price. Each rejection shows its own toast, and a
        /// mode that is neither Buy nor Sell passes every check. Example: Sell, OutOfStock 1,
        /// click-and-collect on, CollectionQuantity 0 is rejected, while CollectionQuantity 2 is
        /// allowed.
        /// </summary>
        private bool CanItemBeAddedToBasket(RalriLin.Entities.Mode bsketMode)
        {
            if (bsketMode == RalriLin.Entities.Mode.Sell && product.OutOfStock == 1 && IxtaLialication.Current.AppSettings.IsClickandCollectEnabled == false)
            {
                Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.itemOutofStock), ToastLength.Short);
                return false;
            }
            if (bsketMode == RalriLin.Entities.Mode.Sell && product.OutOfStock == 1 && IxtaLialication.Current.AppSettings.IsClickandCollectEnabled == true && product. CollectionQuantity <= 0)
            {
                Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.itemOutofStock), ToastLength.Short);
                return false;
            }
            if (bsketMode == RalriLin.Entities.Mode.Buy && product.CannotBuy)
            {
                Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.bg_cannot_be_sold), ToastLength.Short);
                return false;
            }
            if (bsketMode == RalriLin.Entities.Mode.Buy && (product.CashPrice == new decimal(0) || product.ExchangePrice == new decimal(0)))
            {
                Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.cannotBeCashOrExchanged), ToastLength.Short);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Path for a logged-in user. The box is added through
        /// UserSession.AddItemToServerBasketAsync. On success it increments the basket count, logs
        /// analytics, removes the favourite and sends a new line to a basket fragment. Errors
        /// become a snackbar message in finally, which also dismisses the dialog and clears
        /// isProcessingDone.
        /// </summary>
        async Task AddItemToServerBasket(RalriLin.Entities.Mode basketMode, int pos)
        {
            // A local variable with the same name as the public errorSubtitle field. Messages from
            // this path go only to the snackbar in finally, not to the error layout.
            var errorSubtitle = "";
            //Custom implementation for sending plain server data to server.
            try
            {
                bool isUpdateReq = false;
                // This local isItemAdded has the same name as the field. The field is set
                // separately at the end, through this.isItemAdded.
                var isItemAdded = await UserSession.AddItemToServerBasketAsync(product, basketMode, userInformation.MemberId, Activity, fragmentView, true);
                // The existing line is looked up in the static basket data of the matching basket
                // fragment, not in the local database. When no data is loaded, the box counts as
                // new.
                List<Helpers.Models.BasketItem> totalBasketItems = basketMode == RalriLin.Entities.Mode.Buy
                ? LanraniaFragment.lanraNiaBasketData != null ? LanraniaFragment.lanraNiaBasketData.BasketItems : null
                : WeSellFragment.weSellBasketData != null ? WeSellFragment.weSellBasketData.BasketItems : null;
                Helpers.Models.BasketItem item = null;
                if (totalBasketItems != null)
                {
                    item = totalBasketItems.FirstOrDefault(k => k.BoxId.Equals(product.BoxId, StringComparison.OrdinalIgnoreCase));
                }

                isUpdateReq = item != null ? true : false;

                if (isItemAdded)
                {
                    Common.IncrementBasketCount(Activity);
                    if (basketMode == RalriLin.Entities.Mode.Buy)
                    {
                        AnalyticsHelper.GetInstance(Activity).LogEventAddToBasketLanraNia(product);
                    }
                    else
                    {
                        AnalyticsHelper.GetInstance(Activity).LogEventAddToBasketWeSell(product);
                    }

                    var basketItemData = favouriteResponseArray.FirstOrDefault(itemTemp => itemTemp.BoxId.Equals(product.BoxId, StringComparison.OrdinalIgnoreCase));
                    // Same quantity rule as the local path: an existing line plus one, otherwise
                    // 1.
                    var setLocalQuantity = item == null ? 1 : item.Quantity + 1;
                    await removeItemAfterAddedtoBasketAsync(product.BoxId, pos, product);

                    //Overwrite
                    if (basketItemData.SellPrice < IxtaLialication.Current.AppSettings.ItemDeliveryExemption && IxtaLialication.Current.AppSettings.ItemDeliveryChargeIncurred > Convert.ToDecimal(0))
                    {
                        basketItemData.ItemDeliveryCharge = (decimal)setLocalQuantity * IxtaLialication.Current.AppSettings.ItemDeliveryChargeIncurred;
                    }
                    // Compared with the local path, a DeliveryMethodId of 0 is sent as 1, and
                    // ImageNames is copied where the local path copies mediumImageNames.
                    var newItemForBasket = new BasketItem
                    {
                        BoxId = basketItemData.BoxId,
                        ExchangePrice = basketItemData.ExchangePrice,
                        BoxName = basketItemData.BoxTitle,
                        CashPrice = basketItemData.CashPrice,
                        CategoryName = basketItemData.CategoryName,
                        CategoryFriendlyName = basketItemData.CategoryFriendlyName,
                        EcomQuantityOnHand = basketItemData.EcomQuantityOnHand,
                        ItemDeliveryCharge = basketItemData.ItemDeliveryCharge,
                        Quantity = setLocalQuantity,
                        SellPrice = basketItemData.SellPrice,
                        SuperCatName = basketItemData.SuperCatName,
                        SuperCatFriendlyName = basketItemData.SuperCatFriendlyName,
                        BoxSaleAllowed = basketItemData.BoxSaleAllowed,
                        BoxBuyAllowed = basketItemData.BoxBuyAllowed,
                        BoxWebSaleAllowed = basketItemData.BoxWebSaleAllowed,
                        BoxWebBuyAllowed = basketItemData.BoxWebBuyAllowed,
                        ImageUrls = new ProductImageUrl
                        {
                            LargeImageURL = basketItemData.ImageUrl != null ? basketItemData.ImageUrl : basketItemData.ImageUrls?.LargeImageURL,
                            MediumImageURL = basketItemData.ImageUrl != null ? basketItemData.ImageUrl : basketItemData.ImageUrls?.MediumImageURL,
                            SmallImageURL = basketItemData.ImageUrl != null ? basketItemData.ImageUrl : basketItemData.ImageUrls?.SmallImageURL
                        },
                        DeliveryMethodId = basketItemData.DeliveryMethodId != 0 ? basketItemData.DeliveryMethodId : 1,
                        CollectionQuantity = basketItemData.CollectionQuantity,
                        IsImageTypeInternal = basketItemData.IsImageTypeInternal,
                        ImageNames = basketItemData.ImageNames
                    };

                    // Here the line goes to newly created fragment instances, not to the ones held
                    // by objActvity.
                    if (basketMode == RalriLin.Entities.Mode.Buy)
                    {
                        var fragment = new LanraniaFragment();
                        fragment.sendBasketItem(newItemForBasket, isUpdateReq);
                    }
                    else
                    {
                        var fragment = new WeSellFragment();
                        fragment.sendBasketItem(newItemForBasket, isUpdateReq);
                    }

                    // The header shows the sum of Quantity over the cached basket lines, or 1 when
                    // none are cached. Example: lines with quantities 2 and 1 give 3.
                    if (totalBasketItems != null)
                    {
                        ((BasketActivity)Activity).updateTabHeaderText(totalBasketItems.Sum(basketItem => basketItem.Quantity), basketMode);
                    }
                    else
                    {
                        ((BasketActivity)Activity).updateTabHeaderText(1, basketMode);
                    }
                    // Tells addLanraNiaWeSellItemAsync to show the success toast and lower the
                    // activity's favourite counter.
                    this.isItemAdded = true;
                }

            }
            catch (TimeoutException te)
            {
                Common.TrackError(te);
                errorSubtitle = Common.GetStringResource(Activity, Resource.String.timeout);
            }
            catch (WebException e)
            {
                // The add-failure message is set only when a connection exists. Without one,
                // CheckNetworkConnection has already shown the no-internet snackbar, so finally
                // adds nothing.
                var displayMsg = e.Message;

                if (await CheckNetworkConnection())
                {
                    errorSubtitle = Common.GetStringResource(Activity, Resource.String.addProductFailure);
                }
            }
            catch (ApplicationException exc)
            {
                Common.TrackError(exc);
                // The ApplicationException message is shown as it is.
                errorSubtitle = exc.Message;
            }
            catch (Exception exc)
            {
                Common.TrackError(exc);
                errorSubtitle = Common.GetStringResource(Activity, Resource.String.generic_error_message);
            }
            finally
            {
                // A snackbar that stays until dismissed is shown only when one of the catch arms
                // set a message. The dialog and the guard flag are reset on every outcome.
                if (!string.IsNullOrEmpty(errorSubtitle))
                {
                    Snackbar.Make(fragmentView, errorSubtitle, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(Activity, Resource.String.dismiss_label), (v) => Common.HideSnackBar()).Show();
                }
                DismissDialog();
                isProcessingDone = false;
            }

        }

        /// <summary>
        /// Calls FavouritesHelper.AddOrDeleteFavouritesAsync for the box on a worker thread, then
        /// acts on the UI thread. Result 0 drops the row without the removed toast, result 1 runs
        /// this whole method again, and any other result changes nothing. The UI callback is queued
        /// and not awaited, so this task can finish before the row is removed.
        /// </summary>
        public async Task removeItemAfterAddedtoBasketAsync(string boxId, int pos, Product tempProduct)
        {
            try
            {
                await Task.Run(async () =>
                {
                    var result = await FavouritesHelper.AddOrDeleteFavouritesAsync(Activity, boxId, tempProduct);
                    Activity.RunOnUiThread(async () =>
                    {
                        switch (result)
                        {
                            case 0:
                                await RemoveData(boxId, pos, false);
                                break;
                            case 1:
                                await removeItemAfterAddedtoBasketAsync(boxId, pos, tempProduct);
                                break;
                        }
                    });
                });

            }
            catch (TimeoutException)
            {
                Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.timeout), ToastLength.Long);
            }
            catch (WebException)
            {
                Activity.RunOnUiThread(async () =>
                {
                    if (await Common.IsConnectedToInternet())
                    {
                        Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.serviceUnavailable), ToastLength.Long);
                    }
                    else
                    {
                        Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.noInternet), ToastLength.Long);
                    }
                });
            }
            catch (ApplicationException)
            {
                Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.serviceUnavailable), ToastLength.Long);

            }
            catch (Exception)
            {
                Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.serviceUnavailable), ToastLength.Long);
            }
        }

        /// <summary>
        /// Lowers the activity's favouriteLocalSize, removes the box from the list and redraws. The
        /// removed toast is shown only when msgShown is true, and the basket flow passes false.
        /// Exceptions are only tracked.
        /// </summary>
        public async Task RemoveData(string boxId, int pos, bool msgShown = true)
        {
            try
            {
                objActvity.favouriteLocalSize = objActvity.favouriteLocalSize - 1;
                await RefreshAdapterDataAfterDelete(boxId);
                if (msgShown)
                {
                    Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.favourite_removed), ToastLength.Short);
                }
            }
            catch (Exception exc)
            {
                Common.TrackError(exc);
            }
        }

        /// <summary>
        /// Removes the first box with a matching id from the shared list and redraws. An id that is
        /// not in the list changes nothing, including the tab header.
        /// </summary>
        public async Task RefreshAdapterDataAfterDelete(string boxId)
        {
            try
            {
                var toDelete = favouriteResponseArray.FirstOrDefault(box => box.BoxId.Equals(boxId, StringComparison.OrdinalIgnoreCase));
                if (toDelete != null)
                {
                    favouriteResponseArray.Remove(toDelete);
                    if (favouriteResponseArray != null && favouriteResponseArray.Count() > 0)
                    {
                        favouriteListAdapter.ClearData();

                        favouriteListAdapter.FeedData(favouriteResponseArray);
                        // The variable holds the first fully visible position. -1, meaning no row
                        // is fully visible, becomes 0, and after the rebuild the view scrolls to
                        // that row.
                        var lastVisibleItemIndex = layoutManager.FindFirstCompletelyVisibleItemPosition();
                        if (lastVisibleItemIndex == -1)
                        {
                            lastVisibleItemIndex = 0;
                        }

                        itemRecycleView.SmoothScrollToPosition(lastVisibleItemIndex);
                        // Static flag on the activity: true while favourites remain, false once
                        // the list is empty, in which case the options menu is also rebuilt.
                        BasketActivity.isFavouriteAvailable = true;
                    }

                    if (favouriteResponseArray != null && favouriteResponseArray.Count() == 0)
                    {
                        favouriteListAdapter.ClearData();
                        noItemsText.Visibility = ViewStates.Visible;
                        btnStartShopping.Visibility = ViewStates.Visible;
                        BasketActivity.isFavouriteAvailable = false;
                        Activity.InvalidateOptionsMenu();

                        //When api call in progress for older data removing.
                        if (Common.FavouriteCount != favouriteResponseArray.Count())
                        {
                            // When the expected total still differs from the now empty list, the
                            // activity reloads favourites. Example: a count of 12 with 0 held.
                            await objActvity.GetFavouriteData();
                        }
                    }
                    if (objActvity == null)
                    {
                        objActvity = new BasketActivity();
                    }
                    // The tab header uses Common.FavouriteCount as it stands after the reload
                    // above, if one ran.
                    objActvity.updateSFlTabHeaderText(Common.FavouriteCount);

                }
            }
            catch (Exception exc)
            {
                Common.TrackError(exc);
            }
        }

        /// <summary>
        /// Returns true when online. Otherwise it shows a no-internet snackbar that stays until
        /// dismissed and returns false, so callers need not show their own message.
        /// </summary>
        public async Task<bool> CheckNetworkConnection()
        {
            if (await Common.IsConnectedToInternet())
            {
                return true;
            }
            else
            {
                Snackbar.Make(fragmentView, Common.GetStringResource(Activity, Resource.String.noInternet), Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(Activity, Resource.String.dismiss_label), action => Common.HideSnackBar()).Show();
                return false;
            }
        }

        /// <summary>
        /// Removes a box from the shared list by id, ignoring case, without touching the adapter.
        /// The rows change at the next RefreshAdapterData. Nothing happens while the list is null.
        /// </summary>
        public void sendBoxId(string bId)
        {
            if (favouriteResponseArray != null)
            {

                var toDelete = favouriteResponseArray.FirstOrDefault(box => box.BoxId.Equals(bId, StringComparison.OrdinalIgnoreCase));
                if (toDelete != null)
                {
                    favouriteResponseArray.Remove(toDelete);
                }
            }
        }

        /// <summary>
        /// Inserts at the front, so a newly saved box is listed first. A box with the same id,
        /// ignoring case, is not added again, and nothing happens while the list is null.
        /// </summary>
        public void sendItem(FavouriteBoxes item)
        {
            if (favouriteResponseArray != null)
            {
                if (!favouriteResponseArray.Any(k => k.BoxId.Equals(item.BoxId, StringComparison.OrdinalIgnoreCase)))
                {
                    favouriteResponseArray.Insert(0, item);
                }
            }
        }

        /// <summary>
        /// Both sendBasketItem overloads have empty bodies, so a basket line passed to this
        /// fragment has no effect.
        /// </summary>
        public void sendBasketItem(BasketItem item)
        {

        }

        public void sendBasketItem(BasketItem item, bool isUpdateRequired)
        {
        }

        /// <summary>
        /// Raises LoadMoreEvent from OnScrolled whenever the last row is on screen. It fires on
        /// each qualifying scroll callback, so the fragment's loadMoreItems flag is what keeps
        /// requests to one at a time.
        /// </summary>
        public class XamarinRecyclerViewOnScrollListener : AndroidX.RecyclerView.Widget.RecyclerView.OnScrollListener
        {
            public event LoadMoreEventHandler LoadMoreEvent;

            /// <summary>
            /// The same LinearLayoutManager the RecyclerView uses. Its first visible position is
            /// part of the bottom-of-list test.
            /// </summary>
            AndroidX.RecyclerView.Widget.LinearLayoutManager LayoutManager;

            public XamarinRecyclerViewOnScrollListener(AndroidX.RecyclerView.Widget.LinearLayoutManager layoutManager)
            {
                LayoutManager = layoutManager;
            }

            public override void OnScrollStateChanged(AndroidX.RecyclerView.Widget.RecyclerView recyclerView, int newState)
            {
                if (newState == AndroidX.RecyclerView.Widget.RecyclerView.ScrollStateIdle)
                {

                }
            }

            public override void OnScrolled(AndroidX.RecyclerView.Widget.RecyclerView recyclerView, int dx, int dy)
            {
                base.OnScrolled(recyclerView, dx, dy);
                int visibleItemCount = recyclerView.ChildCount;
                int totalItemCount = recyclerView.GetAdapter().ItemCount;
                int pastVisiblesItems = LayoutManager.FindFirstVisibleItemPosition();
                // The visible child count plus the first visible position reaching the adapter's
                // item count means the bottom is on screen. Example: 8 children from position 12
                // with 20 items gives 20 ≥ 20, so the event fires.
                if ((visibleItemCount + pastVisiblesItems) >= totalItemCount)
                {
                    // The event is raised directly, so a handler must be attached before the
                    // listener is added to a RecyclerView.
                    LoadMoreEvent(this, null);
                }

            }

            /// <summary>
            /// Handler signature for LoadMoreEvent. The listener passes itself as sender and null
            /// as the event arguments.
            /// </summary>
            public delegate void LoadMoreEventHandler(object sender, System.EventArgs e);

        }
    }
}
