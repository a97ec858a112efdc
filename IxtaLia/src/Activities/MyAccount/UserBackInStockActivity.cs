/*
 * Shows a signed-in user's list of back-in-stock alerts, loads it page by page, and lets the user
 * delete one alert or all of them, with an undo. OnCreate finds the views, reads the user id from
 * the intent, builds the adapter and listeners, wires them into the RecyclerView, and then awaits
 * the first page from getBackInStockDetails. Scrolling raises LoadMoreItems, which fetches the
 * next page from the offset kept in pageNumber. Deletes and restores go through
 * UserSession.PerformTask and then update the adapter, the empty-state views and a snackbar. Event
 * handlers are attached in OnResume and detached in OnPause.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using System.Collections.Generic;
using System.Threading.Tasks;
using Square.Picasso;
using Newtonsoft.Json;
using IxtaLia.Helpers;
using System.Linq;
using IxtaLia.Adapters.Checkout;
using AndroidX.RecyclerView.Widget;
using System.Net;
using Android.Content.PM;
using Android.Graphics;
using Google.Android.Material.Snackbar;
using Android.Content;
using IxtaLia.Helpers.OAuth;
using IxtaLia.Helpers.Models;
using IxtaLia.Helpers.AppAnalytics;
using BackInStockDeleteParams = IxtaLia.Helpers.OAuth.OAuthMessages.BackInStockDeleteParams;
using BackInStockParams = IxtaLia.Helpers.OAuth.OAuthMessages.BackInStockParams;

namespace IxtaLia.Activities.MyAccount
{
    /// <summary>
    /// Locked to portrait (sensor-based), and the window pans rather than resizes when the soft
    /// keyboard opens.
    /// </summary>
    [Activity(Label = "UserBackInStockActivity", ScreenOrientation = ScreenOrientation.SensorPortrait, WindowSoftInputMode = SoftInput.AdjustPan)]
    class UserBackInStockActivity : BaseActivity, AdapterView.IOnItemClickListener
    {
        TextView subTitleTextView;
        TextView noItemsText;
        EditText edFname;
        EditText edSurname;
        /// <summary>
        /// Read once from the intent and sent as UserId in every fetch, delete and restore request.
        /// </summary>
        private int userID;
        /// <summary>
        /// Number of records asked for on each scroll-triggered load; also the threshold
        /// UpdateUIElements compares a page's size against.
        /// </summary>
        public static int pageSize = 10;
        /// <summary>
        /// Not a page index but the 1-based offset of the next record to fetch: it starts at 1 and
        /// grows by the number of records each load returns. Because it is static, every instance
        /// shares it, so InitVariables resets it to 1 for each new screen.
        /// </summary>
        public static int pageNumber = 1;
        RecyclerView itemRecycleView;
        private RecyclerView.LayoutManager layoutManagerRecycleView;
        private BackInStockAdapter backInStockAdapter;
        private ProgressDialog progressDialog;
        /// <summary>
        /// True only after UpdateUIElements sees a full page whose first record is below the
        /// server's total; LoadMoreItems does nothing while this is false.
        /// </summary>
        bool loadMoreBoxes = false;
        /// <summary>
        /// Set while a scroll-triggered load is in flight, so a second LoadMoreEvent cannot start
        /// an overlapping request.
        /// </summary>
        bool loadingMoreBoxes = false;
        ProgressBar progressBar;
        List<BackInStockData> BackInStockdataList;
        BackInStockData data;
        BackInStockRecyclerViewOnScrollListener onScrollListener;
        Button deleteAll, startShopping;
        ErrorLayout errorLayout;
        LinearLayout errorLinearLayout;
        TextView errorTitleTextView;
        TextView errorSubTitleTextView;
        Button errorRefreshBtn;
        /// <summary>
        /// Supplies the layout that BaseActivity inflates, so FindControls can only find views
        /// after base.OnCreate has run.
        /// </summary>
        protected override int layoutResource => Resource.Layout.UserBackInStockLayout;

        protected override string screenName => "User BackInStock Screen";

        /// <summary>
        /// The order matters. FindControls must run first because the adapter and scroll listener
        /// need the RecyclerView. GetIntentData must run before the fetch, which uses userID.
        /// InitVariables must run before SetupActivity, which reads the layout manager, adapter,
        /// listener and errorLayout; if they were still null, SetupActivity would throw a
        /// NullReferenceException.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            FindControls();
            GetIntentData();
            InitVariables();
            SetupActivity();

            // The first page uses the default offset 1 and count 10. It runs without the progress
            // dialog; the progress bar made visible in SetupActivity is hidden again in the
            // fetch's finally block.
            await getBackInStockDetails(this);

        }

        private void FindControls()
        {

            subTitleTextView = FindViewById<TextView>(Resource.Id.subTitleTextView);
            noItemsText = FindViewById<TextView>(Resource.Id.noItemsMsg);
            itemRecycleView = FindViewById<RecyclerView>(Resource.Id.recyclerview);
            progressBar = FindViewById<ProgressBar>(Resource.Id.pbProgress);
            deleteAll = FindViewById<Button>(Resource.Id.deleteAll);
            startShopping = FindViewById<Button>(Resource.Id.startShopping);
           

            errorLinearLayout = FindViewById<LinearLayout>(Resource.Id.errorLayout);
            errorTitleTextView = FindViewById<TextView>(Resource.Id.errorTitle);
            errorSubTitleTextView = FindViewById<TextView>(Resource.Id.errorSubTitle);
            errorRefreshBtn = FindViewById<Button>(Resource.Id.btnerrorrefesh);
            
            
        }

        /// <summary>
        /// Binds the objects built in InitVariables to the views found in FindControls: it fills
        /// ErrorLayout with the error views and progress bar, and attaches the layout manager,
        /// adapter and scroll listener to the RecyclerView.
        /// </summary>
        private void SetupActivity()
        {
            RunOnUiThread(() =>
            {
                progressBar.Visibility = ViewStates.Visible;
            });

            subTitleTextView.Text = Common.GetStringResource(this, Resource.String.Pro_Back_Instock_List);
            deleteAll.SetTextColor(Color.ParseColor("#2196f3"));

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                // Background tinting through a color filter is applied only from Lollipop (API 21)
                // upward; older versions keep the button's default background.
                errorRefreshBtn.Background.SetColorFilter(Color.ParseColor("#63A0FC"), PorterDuff.Mode.SrcIn);
            }

            errorLayout.MainErrorLayout = errorLinearLayout;
            errorLayout.ProgressBar = progressBar;
            errorLayout.ErrorTitle = errorTitleTextView;
            errorLayout.ErrorSubTitle = errorSubTitleTextView;

            itemRecycleView.SetLayoutManager(layoutManagerRecycleView);
            itemRecycleView.SetAdapter(backInStockAdapter);
            itemRecycleView.AddOnScrollListener(onScrollListener);
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                itemRecycleView.NestedScrollingEnabled = true;
            }
        }

        /// <summary>
        /// Builds everything that doesn't depend on server data: a non-cancelable spinner dialog
        /// used around deletes and restores, and the empty list that the adapter receives at
        /// construction and OnDeleteClick later indexes into by position.
        /// </summary>
        private void InitVariables()
        {
            progressDialog = new ProgressDialog(this);
            progressDialog.Indeterminate = false;
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.loading_please_wait));
            progressDialog.SetCancelable(false);

            BackInStockdataList = new List<BackInStockData>();
            backInStockAdapter = new BackInStockAdapter(this, BackInStockdataList, itemRecycleView);
            layoutManagerRecycleView = new LinearLayoutManager(this);
            onScrollListener = new BackInStockRecyclerViewOnScrollListener(itemRecycleView);
            // Resets the shared static offset, which would otherwise keep the value from an
            // earlier instance and make the first scroll load skip records.
            pageNumber = 1;
            errorLayout = new ErrorLayout();
        }

        private void GetIntentData()
        {
            // When the extra is missing, the default 0 (written 00) is used, and requests are sent
            // with user id 0.
            userID = Intent.GetIntExtra("userID", 00);
        }

        /// <summary>
        /// Each subscription here has a matching unsubscription in OnPause, so repeated
        /// pause/resume cycles don't attach the same handler twice and don't fire a handler more
        /// than once.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            if (onScrollListener != null)
            {
                onScrollListener.LoadMoreEvent += LoadMoreItems;
            }
            if (itemRecycleView != null && backInStockAdapter != null)
            {
                backInStockAdapter.ItemClick += OnDeleteClick;
            }
            if (errorRefreshBtn != null) { errorRefreshBtn.Click += OnRefreshButtonClick; }
            if (deleteAll != null) { deleteAll.Click += DeleteAll_Click; }
            if (startShopping != null) { startShopping.Click += StartShopping_Click; }
        }

        private void StartShopping_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(HomeActivity));
        }

        /// <summary>
        /// The progress dialog is shown and then dismissed in the same call, because
        /// showDeleteAlertDialog only builds and shows the confirmation and does not wait for the
        /// user's answer. The actual delete and its own dialog happen later in the positive-button
        /// callback.
        /// </summary>
        private void DeleteAll_Click(object sender, EventArgs e)
        {
            if (progressDialog != null && !progressDialog.IsShowing && !IsFinishing)
            {
                progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.deleting));
                progressDialog.Show();
            }
            showDeleteAlertDialog(this);
            if (progressDialog != null && progressDialog.IsShowing)
            {
                progressDialog.Dismiss();
            }
        }

        /// <summary>
        /// Checks IsFinishing both before building and before showing, because showing a dialog on
        /// a finishing activity can fail with a window error. Only "yes" triggers a request.
        /// </summary>
        public void showDeleteAlertDialog(Activity activity)
        {
            if (!activity.IsFinishing)
            {
                Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(activity);
                builder.SetTitle(Common.GetStringResource(activity, Resource.String.confirm));
                builder.SetMessage(Common.GetStringResource(activity, Resource.String.deleteallbackinstockitems));
                builder.SetPositiveButton(Common.GetStringResource(activity, Resource.String.yes), async (senderAlert, args) =>
                {
                    // Called with no arguments, so the defaults apply: position -1 marks a
                    // delete-all, data is null, and stockAlertId 0 is what gets sent to the
                    // server.
                    await (DeleteItemFromBackInStockAlert());
                });
                builder.SetNegativeButton(Common.GetStringResource(activity, Resource.String.no), (senderAlert, args) =>
                {
                    // Do Nothing
                });

                Android.App.AlertDialog dialog = builder.Create();
                if (!dialog.IsShowing && !activity.IsFinishing)
                {
                    dialog.Show();
                }
            }
        }

        /// <summary>
        /// Besides detaching handlers, it hides the empty-state text and the start-shopping button.
        /// They stay hidden after a resume until a later fetch, delete or restore sets them again.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();

            if (onScrollListener != null)
            {
                onScrollListener.LoadMoreEvent -= LoadMoreItems;
            }
            if (itemRecycleView != null && backInStockAdapter != null)
            {
                backInStockAdapter.ItemClick -= OnDeleteClick;
            }
            if (errorRefreshBtn != null) { errorRefreshBtn.Click -= OnRefreshButtonClick; }
            if (deleteAll != null) { deleteAll.Click -= DeleteAll_Click; }
            if (startShopping != null) { startShopping.Click -= StartShopping_Click; }
            if (startShopping.Visibility == ViewStates.Visible)
            {
                startShopping.Visibility = ViewStates.Gone;
            }
            if (noItemsText.Visibility == ViewStates.Visible)
            {
                noItemsText.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Hides the error panel before fetching again from offset 1. The fetch's finally block
        /// hides the progress bar whatever the outcome.
        /// </summary>
        public async void OnRefreshButtonClick(object sender, EventArgs e)
        {
            errorLinearLayout.Visibility = ViewStates.Gone;
            await getBackInStockDetails(this);
        }

        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            Common.ShowToast(this, Common.GetStringResource(this, Resource.String.email_address_copied), ToastLength.Short);
        }

        /// <summary>
        /// The item and its stockAlertId are read from the list before the delete, so the undo
        /// action can put the same object back at the same position.
        /// </summary>
        private async void OnDeleteClick(object sender, int position)
        {
            await DeleteItemFromBackInStockAlert(position, BackInStockdataList[position], BackInStockdataList[position].stockAlertId);
        }

        /// <summary>
        /// Handles both kinds of delete. A position of -1 means delete-all, which clears the
        /// adapter and resets the offset; any other value removes that one row. Both branches show
        /// a 5-second snackbar whose undo action calls RestoreDeleteItemToBackInStockAlert with the
        /// same id, position and data. The UI changes only when PerformTask returns a true result,
        /// and any failure ends in an indefinite snackbar from the finally block.
        /// </summary>
        private async Task DeleteItemFromBackInStockAlert(int position = -1, BackInStockData data = null, int stockAlertId = 0)
        {

            string errorSubtitle = "";
            try
            {   
                if (progressDialog != null && !progressDialog.IsShowing && !IsFinishing)
                {
                    progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.deleting));
                    progressDialog.Show();
                }
                var param = new BackInStockDeleteParams
                {
                    UserId = userID,
                    StockAlertId = stockAlertId
                };
                var result = await UserSession.PerformTask("DeleteBackInStockAlerts", param, this);
                if (result)
                {
                    if (position == -1)
                    {
                        backInStockAdapter.ClearData();
                        // After clearing, the next load must start at record 1 again. Undo for
                        // delete-all goes through getBackInStockDetails, which starts at offset 1
                        // by default.
                        pageNumber = 1;
                        noItemsText.Visibility = ViewStates.Visible;
                        startShopping.Visibility = ViewStates.Visible;
                        deleteAll.Visibility = ViewStates.Gone;
                        Snackbar snackbar = Snackbar.Make(itemRecycleView, Common.GetStringResource(this, Resource.String.bt_message), 5000).SetAction(Common.GetStringResource(this, Resource.String.undo), async obj => {
                            await RestoreDeleteItemToBackInStockAlert(stockAlertId, position, data);
                        });
                        snackbar.SetActionTextColor((int)Color.ParseColor("#2196f3"));
                        snackbar.View.SetBackgroundResource(Resource.Drawable.rounded_rectagle_white);
                        FrameLayout.LayoutParams message_snackview = (FrameLayout.LayoutParams)snackbar.View.LayoutParameters;
                        // Margins are left, top, right and bottom in pixels. The 200 at the bottom
                        // lifts the snackbar clear of the bottom of the screen.
                        message_snackview.SetMargins(25, 0, 25, 200);
                        snackbar.View.LayoutParameters = message_snackview;
                        snackbar.Show();

                    }
                    else
                    {
                        backInStockAdapter.RemoveItem(position);
                        // Once the last row is removed, the screen switches to the empty state,
                        // which restore and fetch switch back.
                        if (BackInStockdataList.Count <= 0)
                        {
                            noItemsText.Visibility = ViewStates.Visible;
                            startShopping.Visibility = ViewStates.Visible;
                            deleteAll.Visibility = ViewStates.Gone;
                        }
                        Snackbar snackbar = Snackbar.Make(itemRecycleView, Common.GetStringResource(this, Resource.String.bk_message), 5000).SetAction(Common.GetStringResource(this, Resource.String.undo), async obj => {
                            await RestoreDeleteItemToBackInStockAlert(stockAlertId, position, data);
                        });
                        snackbar.SetActionTextColor((int)Color.ParseColor("#2196f3"));
                        snackbar.View.SetBackgroundResource(Resource.Drawable.rounded_rectagle_white);
                        FrameLayout.LayoutParams message_snackview = (FrameLayout.LayoutParams)snackbar.View.LayoutParameters;
                        message_snackview.SetMargins(25, 0, 25, 200);
                        snackbar.View.LayoutParameters = message_snackview;
                        snackbar.Show();
                        // An analytics removal event is logged only for a single-item delete where
                        // the item has a BoxId; delete-all never logs one.
                        if (data != null && !string.IsNullOrEmpty(data.BoxId))
                        {
                            AnalyticsHelper.GetInstance(this).LogRemoveEventInstockAlert(data.BoxId);
                        }
                    }
                }
            }
            catch (System.TimeoutException ex)
            {
                Common.TrackError(ex);
                errorSubtitle = Common.GetStringResource(this, Resource.String.timeout_exception);
            }
            catch (WebException ex)
            {
                Common.TrackError(ex);
                // A WebException is reported as an API error when the device is online, and as a
                // connectivity message when it is offline.
                if (await Common.IsConnectedToInternet())
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.apiexception);
                }
                else
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.ns_);
                }
            }
            catch (ApplicationException ex)
            {
                Common.TrackError(ex);
                errorSubtitle = ex.Message;
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
                errorSubtitle = Common.GetStringResource(this, Resource.String.oaerror);
            }
            finally
            {
                if (progressDialog != null && progressDialog.IsShowing)
                {
                    progressDialog.Dismiss();
                }
                if (!string.IsNullOrEmpty(errorSubtitle))
                {
                    // Whatever message the catch blocks chose, the text shown here is always the
                    // its_happened string; the chosen message only decides whether a snackbar
                    // appears at all.
                    errorSubtitle = Common.GetStringResource(this, Resource.String.its_happened);
                    Snackbar snackbar = Snackbar.Make(itemRecycleView, errorSubtitle, Snackbar.LengthIndefinite)
                    .SetAction(Common.GetStringResource(this, Resource.String.DismissUpper), (v) =>
                    {
                        IxtaLia.Helpers.Common.HideSnackBar();
                    });
                    snackbar.Show();

                }
            }
        }
        /// <summary>
        /// Undoes a delete by sending the same id through the restore task. For delete-all
        /// (position -1) it reloads the whole list from the server. For a single item it puts the
        /// saved data back at its old position and leaves the empty state. Errors show their own
        /// specific message, unlike the delete path.
        /// </summary>
        private async Task RestoreDeleteItemToBackInStockAlert(int stockAlertId, int position, BackInStockData data)
        {
            string errorSubtitle = "";
            try
            {
                if (progressDialog != null && !progressDialog.IsShowing && !IsFinishing)
                {
                    progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.deleting));
                    progressDialog.Show();
                }
                var param = new BackInStockDeleteParams
                {
                    UserId = userID,
                    StockAlertId = stockAlertId
                };
                var result = await UserSession.PerformTask("RestoreDeleteBackInStockAlerts", param, this);
                if (result)
                {
                    if (position == -1)
                    {
                        // The adapter was cleared during delete-all, so the restored alerts must
                        // come back from a fresh server fetch rather than from a local copy.
                        await getBackInStockDetails(this);
                    }
                    else
                    {
                        backInStockAdapter.AddItem(data, position);
                        if (BackInStockdataList.Count > 0)
                        {
                            noItemsText.Visibility = ViewStates.Gone;
                            startShopping.Visibility = ViewStates.Gone;
                            deleteAll.Visibility = ViewStates.Visible;
                        }
                    }
                }
            }
            catch (System.TimeoutException ex)
            {
                Common.TrackError(ex);
                errorSubtitle = Common.GetStringResource(this, Resource.String.timeout_exception);
            }
            catch (WebException ex)
            {
                Common.TrackError(ex);
                if (await Common.IsConnectedToInternet())
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.apiexception);
                }
                else
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.ns_);
                }
            }
            catch (ApplicationException ex)
            {
                Common.TrackError(ex);
                errorSubtitle = ex.Message;
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
                errorSubtitle = Common.GetStringResource(this, Resource.String.oaerror);
            }
            finally
            {
                if (progressDialog != null && progressDialog.IsShowing)
                {
                    progressDialog.Dismiss();
                }
                if (!string.IsNullOrEmpty(errorSubtitle))
                {
                    Snackbar snackbar = Snackbar.Make(itemRecycleView, errorSubtitle, Snackbar.LengthIndefinite)
                    .SetAction(Common.GetStringResource(this, Resource.String.DismissUpper), (v) =>
                    {
                        IxtaLia.Helpers.Common.HideSnackBar();
                    });
                    snackbar.Show(); ;
                }
            }
        }
        /// <summary>
        /// Fetches count records starting at firstRecord and maps each server record into a
        /// BackInStockData. It updates the shared total and the offset, then hands the page to
        /// UpdateUIElements on the UI thread. If a page comes back empty, the empty state is shown
        /// only when nothing is listed yet, so an empty page reached while scrolling leaves the
        /// current rows in place.
        /// </summary>
        private async Task getBackInStockDetails(Activity activity, int firstRecord = 1, int count = 10)
        {
            string errorSubtitle = "";
            try
            {
                List<BackInStockData> dataList = new List<BackInStockData>();
                var param = new BackInStockParams
                {
                    UserId = userID,
                    FirstRecord = firstRecord,
                    Count = count
                };
                var result = await UserSession.PerformTask("GetBackInStockData", param, this);
                if (result != null)
                {
                    if (result.BackInStockBoxesList.Count > 0)
                    {
                        noItemsText.Visibility = ViewStates.Gone;
                        startShopping.Visibility = ViewStates.Gone;
                        deleteAll.Visibility = ViewStates.Visible;
                        foreach (var r in result.BackInStockBoxesList)
                        {
                            var data = new BackInStockData();
                            data.BoxId = r.boxId;
                            data.BoxName = r.boxName;
                            data.CategoryFriendlyName = r.categoryFriendlyName;
                            data.CategoryName = r.categoryName;
                            data.SuperCatFriendlyName = r.superCatFriendlyName;
                            data.SuperCatName = r.superCatName;
                            data.stockAlertId = r.stockAlertId;
                            data.IsImageTypeInternal = r.IsImageTypeInternal;
                            data.ImageNames = r.ImageNames;
                            data.ImageUrls = new ProductImageUrl()
                            {
                                LargeImageURL = PropertyHasValue(r, "ImageUrls") ? r.ImageUrls.Large : null,
                                MediumImageURL = PropertyHasValue(r, "ImageUrls") ? r.ImageUrls.Medium : null,
                                SmallImageURL = PropertyHasValue(r, "ImageUrls") ? r.ImageUrls.Small : null
                            };
                            dataList.Add(data);
                        }

                        Common.BackinStockTotalCount = result.totalRecords;
                        // The offset moves by the number of records actually returned. For
                        // example, 1 plus 10 gives 11 for the next call, and 11 plus 10 gives 21.
                        pageNumber = pageNumber + result.BackInStockBoxesList.Count;
                        RunOnUiThread(() =>
                        {
                            UpdateUIElements(dataList, firstRecord, count);
                        });
                    }
                    else if (BackInStockdataList.Count <= 0)
                    {
                        noItemsText.Visibility = ViewStates.Visible;
                        startShopping.Visibility = ViewStates.Visible;
                        deleteAll.Visibility = ViewStates.Gone;
                    }
                }
            }
            catch (System.TimeoutException ex)
            {
                Common.TrackError(ex);
                errorSubtitle = Common.GetStringResource(this, Resource.String.timeout_exception);
            }
            catch (WebException ex)
            {
                // A WebException is not passed to TrackError, and a message is set only when
                // CheckNetworkConnection returns true. When it returns false, no snackbar comes
                // from this method.
                if (await CheckNetworkConnection())
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.apiexception);
                }
            }
            catch (ApplicationException ex)
            {
                Common.TrackError(ex);
                errorSubtitle = ex.Message;
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
                errorSubtitle = Common.GetStringResource(this, Resource.String.oaerror);
            }
            finally
            {
                // Runs on success, on an empty page and on every caught error, so the spinner
                // never stays up after a fetch.
                RunOnUiThread(() =>
                {
                    progressBar.Visibility = ViewStates.Gone;
                });
                if (!string.IsNullOrEmpty(errorSubtitle))
                {
                    Snackbar snackbar = Snackbar.Make(itemRecycleView, errorSubtitle, Snackbar.LengthIndefinite)
                    .SetAction(Common.GetStringResource(this, Resource.String.DismissUpper), (v) =>
                    {
                        IxtaLia.Helpers.Common.HideSnackBar();
                    });
                    snackbar.Show();
                }
            }
        }
        /// <summary>
        /// Looks up a public instance property by name through reflection. It returns true only
        /// when the value's string form contains the property name itself. A missing property, a
        /// null object or any exception during the lookup gives false.
        /// </summary>
        public bool PropertyHasValue(object obj, string propertyName)

        {

            try
            {
                if (obj != null)
                {
                    System.Reflection.PropertyInfo propName = obj.GetType().GetProperty(propertyName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                    if (propName != null)
                    {
                        // Convert.ToString turns a null value into an empty string, so a null
                        // property falls through to false rather than throwing.
                        if (Convert.ToString(propName.GetValue(obj, null)).Contains(propertyName))
                        {
                            return true;
                        }

                    }
                }
                return false;
            }

            catch
            {

                return false;
            }

        }
        /// <summary>
        /// Runs from the scroll listener's LoadMoreEvent. It requires a visible, enabled list, a
        /// previous page that set loadMoreBoxes, and no load already running. It fetches pageSize
        /// records from the offset stored in pageNumber.
        /// </summary>
        private async void LoadMoreItems(object sender, EventArgs e)
        {
            if (itemRecycleView.Visibility == ViewStates.Visible &&
                itemRecycleView.Enabled &&
                loadMoreBoxes &&
                !loadingMoreBoxes)
            {
                loadingMoreBoxes = true;
                // The load is awaited on the UI thread, so the views it changes stay on that
                // thread.
                await getBackInStockDetails(this, pageNumber, pageSize);
                loadingMoreBoxes = false;
            }
        }

        /// <summary>
        /// Decides whether more pages may exist before passing the page to the adapter. With a
        /// total of 25 and count 10: a page at offset 1 returns 10 records, and 1 &lt; 25 gives
        /// true; a page at offset 11 also gives true; a page at offset 21 returns 5 records, and 5
        /// &lt; 10 gives false. A page shorter than count always ends paging, whatever the total.
        /// </summary>
        private void UpdateUIElements(List<BackInStockData> searchResult, int firstRecord = 1, int count = 10)
        {
            if (searchResult.Count < count)
            {
                loadMoreBoxes = false;
            }
            else if (firstRecord < Common.BackinStockTotalCount)
            {
                loadMoreBoxes = true;
            }
            else
            {
                loadMoreBoxes = false;
            }
            RunOnUiThread(async () =>
            {
                // The adapter also receives the flag, along with the new records.
                backInStockAdapter.FeedData(searchResult, loadMoreBoxes);
            });
            // Cleared here as well as in LoadMoreItems, so the guard is reset even when this runs
            // from the first load or a restore.
            loadingMoreBoxes = false;
            progressBar.Visibility = ViewStates.Gone;
        }
        /// <summary>
        /// Does nothing while the adapter reports that it is binding, because changing the list
        /// then can clash with RecyclerView's layout pass. Otherwise it drops the last list entry
        /// and notifies the adapter at the new count, which is the old last index: with 5 items,
        /// index 4 is removed and position 4 is notified. The message argument isn't read, and any
        /// exception is swallowed.
        /// </summary>
        public void AppendRecyclerViewMessage(string message)
        {
            if (!backInStockAdapter.onBind)
            {
                try
                {
                    if (BackInStockdataList != null && BackInStockdataList.Count > 0)
                    {
                        BackInStockdataList.RemoveAt(BackInStockdataList.Count() - 1);
                        backInStockAdapter.NotifyItemRemoved(BackInStockdataList.Count);
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }
    }
}
