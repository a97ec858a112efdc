/*
 * Shows a sliding menu of product lines for one super category, each expanding to its categories,
 * and opens the product list for a tapped category. OnCreateView inflates the layout and calls
 * ShowSubCategories, which reads product lines from the local database when the last category sync
 * is under 24 hours old. Otherwise it starts a background sync that downloads product lines and
 * categories, stores them and records the sync time. Both paths fill the shared subCategories list
 * and call ShowMenu, and a failed download shows the error panel with a retry button. Click
 * handlers are attached in OnResume and detached in OnPause.
 */
using System;
using System.Net;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;

using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using Android.Content;
using Android.Util;
using AndroidX.Fragment.App;
using AndroidX.DrawerLayout.Widget;
using Android.Graphics;
using Xamarin.Essentials;
using Android.App;
using IxtaLia.Activities;
using IxtaLia.Helpers;
using AndroidX.AppCompat.App;
using RalriLin.Entities;
using GarvaNo;
using IxtaLia.Helpers.AppAnalytics;
using RalriLin.Messages;
using RalriLin.RepositoriesV1;
using GarvaNo.Entities;

namespace IxtaLia
{
    public class SubMenuFragment : global::AndroidX.Fragment.App.Fragment
    {

        private global::Android.App.Activity objActivity;
        public string countryCode;
        /// <summary>
        /// Product lines sorted by name, each carrying its own CategoryList; ShowMenu and
        /// OnListItemClick both read it, so its order decides which group a list position refers
        /// to.
        /// </summary>
        List<RalriLin.Entities.ProductLine> subCategories;
        /// <summary>
        /// SCID and SuperCategoryName must be set before OnCreateView runs, because that method
        /// reads them for the initial load and the header text.
        /// </summary>
        public int SCID;
        public string SuperCategoryName;

        private global::AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout;
        private global::Android.Widget.RelativeLayout drawerContent;

        private LinearLayout pbMenuProgress, llErrorLayout;
        private BackgroundWorker categoryWorker;
        private TextView headerText;
        private ImageView backImage, homeImage;
        private ExpandableListView menuList;
        private SubCategoryListAdapter adapter;
        private LayoutInflater objInflater;
        private ViewGroup objContainer;

        private TextView tvErrorHeading, tvErrorDescritpion;
        private Button btnRetry;


        /// <summary>
        /// Switched on in OnCreate, so every LogData call after that writes to the debug log.
        /// </summary>
        private bool showLog;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            showLog = true;

            objActivity = Activity;
            LogData("In create");

            // The drawer views are looked up on the host activity, not on this fragment's view, so
            // the activity's layout must contain these ids for the home and item-click handlers to
            // work.
            drawerLayout = objActivity.FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            drawerContent = (RelativeLayout)objActivity.FindViewById(Resource.Id.drawer_parent);

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            objInflater = inflater;
            objContainer = container;

            var view = FindControls();

            // Tints the retry button's background with a fixed color only on API level 21 and
            // later.
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                btnRetry.Background.SetColorFilter(Color.ParseColor("#63A0FC"), PorterDuff.Mode.SrcIn);
            }

            ShowSubCategories(SCID);

            LogData("OnCreateView completed");
            return view;
        }

        private void ShowSubCategories(int superCatId)
        {
            LogData("ShowSubCategories");

            // A missing CatsLastSynced entry is treated as DateTime.MinValue below, which always
            // forces a sync.
            JalteNorMetaData jaltenorMetaData = App.Database.GetJalteNorMetaData("CatsLastSynced");

            try
            {
                if (jaltenorMetaData == null)
                {
                    LogData("CatsLastSynced not found");
                    jaltenorMetaData = new JalteNorMetaData() { Key = "CatsLastSynced", Value = DateTime.MinValue.ToString() };
                }

                // Example: a value 10 hours old gives TotalHours 10 and loads from the database,
                // while one 30 hours old starts a sync; MinValue gives a very large difference.
                DateTime lastSynced = Convert.ToDateTime(jaltenorMetaData.Value);
                var difference = DateTime.Now - lastSynced;

                if (difference.TotalHours > 24)
                {
                    LogData("24 hrs over - Starting categorySyncWorker");
                    StartSync();
                }
                else
                {
                    LogData("ShowSubCategories - Taking from db");

                    // Any exception here, including an unparsable timestamp or a failed database
                    // read, falls through to the catch block and starts a network sync instead.
                    subCategories = App.Database.GetProductLine(superCatId);

                    subCategories = subCategories.OrderBy(subCat => subCat.ProductLineName).ToList();

                    ShowMenu();
                }
            }
            catch (Exception Ex)
            {
                StartSync();
            }
        }

        #region Sync and Load Methods


        private void StartSync()
        {
            // A new worker is created on each call, and RetryButtonClick later reuses whichever
            // instance was created last.
            categoryWorker = new BackgroundWorker();
            categoryWorker.WorkerSupportsCancellation = false;
            categoryWorker.DoWork += GetCategories;
            if (!categoryWorker.IsBusy)
            {
                categoryWorker.RunWorkerAsync();
            }
        }

        #endregion

        private View FindControls()
        {
            // Inflated with attachToRoot false, so the caller attaches the view returned from
            // OnCreateView.
            var view = objInflater.Inflate(Resource.Layout.Categories, objContainer, false);

            // Showing Menu Name
            headerText = view.FindViewById<TextView>(Resource.Id.title_text);

            // Back Image
            backImage = view.FindViewById<ImageView>(Resource.Id.back_image);

            // Home Image
            homeImage = view.FindViewById<ImageView>(Resource.Id.home_image);

            // All Controls inside Error layout
            tvErrorHeading = view.FindViewById<TextView>(Resource.Id.tv_oops_error);
            btnRetry = view.FindViewById<Button>(Resource.Id.btn_retry);
            tvErrorDescritpion = view.FindViewById<TextView>(Resource.Id.tv_something_wrong);

            // Expanded List View
            menuList = view.FindViewById<ExpandableListView>(Resource.Id.list);

            // Progress Bar
            pbMenuProgress = view.FindViewById<LinearLayout>(Resource.Id.pb_menu_progress);

            // Uses SuperCategoryName as set by the caller; if it is null, the header gets no text.
            headerText.SetText(SuperCategoryName, TextView.BufferType.Normal);

            // Error Layout
            llErrorLayout = view.FindViewById<LinearLayout>(Resource.Id.ll_oops_something_went);

            return view;
        }

        #region ShowError and ShowMenu

        private void ShowMenu()
        {
            LogData("ShowMenu start");
            // ShowMenu can be reached from the sync worker's thread, so adapter and visibility
            // changes are posted to the UI thread.
            objActivity.RunOnUiThread(() =>
            {
                // Filtering keeps only product lines of this fragment's super category, because a
                // sync downloads lines for all super categories; the name ordering matches the one
                // used by OnListItemClick.
                adapter = new SubCategoryListAdapter(objActivity, subCategories.FindAll(subcat => subcat.SuperCatId == SCID).OrderBy(subCat => subCat.ProductLineName).ToList());

                menuList.SetAdapter(adapter);

                menuList.Visibility = ViewStates.Visible;

                pbMenuProgress.Visibility = ViewStates.Gone;

            });
            LogData("ShowMenu complete");

        }



        /// <summary>
        /// Maps the exception type to a title and subtitle: a timeout or any unlisted type gets the
        /// timeout texts, an ApplicationException shows its own message, and null gets the timeout
        /// title with a general subtitle.
        /// </summary>
        private async void ShowError(Exception excepiton)
        {
            string errorTitle;
            string errorSubtitle;


            if (excepiton != null)
            {
                if (excepiton is TimeoutException)
                {
                    errorTitle = Common.GetStringResource(objActivity, Resource.String.timout_error_message_title);
                    errorSubtitle = Common.GetStringResource(objActivity, Resource.String.timout_error_message_subtitle);
                }
                else if (excepiton is WebException)
                {
                    errorTitle = Common.GetStringResource(objActivity, Resource.String.internet_not_working_title);

                    // The connectivity check is awaited before anything is posted to the UI
                    // thread, so the panel appears only after the strings are final.
                    if (await Common.IsConnectedToInternet())
                    {
                        // Internet is available but webexception has occured
                        errorTitle = Common.GetStringResource(objActivity, Resource.String.timout_error_message_title);
                        errorSubtitle = Common.GetStringResource(objActivity, Resource.String.trying_to_reach_jaltenor);
                    }
                    else
                    {
                        errorSubtitle = Common.GetStringResource(objActivity, Resource.String.turn_on_wifi_or_cellular);
                    }
                }
                else if (excepiton is ApplicationException)
                {
                    errorTitle = Common.GetStringResource(objActivity, Resource.String.general_title_key);
                    errorSubtitle = excepiton.Message;
                }
                else
                {
                    errorTitle = Common.GetStringResource(objActivity, Resource.String.timout_error_message_title);
                    errorSubtitle = Common.GetStringResource(objActivity, Resource.String.timout_error_message_subtitle);

                }
            }
            else
            {
                errorTitle = Common.GetStringResource(objActivity, Resource.String.timout_error_message_title);
                errorSubtitle = Common.GetStringResource(objActivity, Resource.String.general_error_subitle);
            }

            // Hides the list and progress bar and shows the error panel, whose retry button
            // restarts the worker.
            objActivity.RunOnUiThread(() =>
            {

                tvErrorHeading.Text = errorTitle;
                tvErrorDescritpion.Text = errorSubtitle;

                // Go to Error Layout
                llErrorLayout.Visibility = ViewStates.Visible;

                // Remove Progress & List View
                pbMenuProgress.Visibility = ViewStates.Gone;
                menuList.Visibility = ViewStates.Gone;
            });
        }

        #endregion

        #region Worker Methods

        /// <summary>
        /// Runs as the worker's DoWork handler; all view changes go through RunOnUiThread because
        /// this code may run off the UI thread.
        /// </summary>
        private async void GetCategories(object sender, DoWorkEventArgs e)
        {
            try
            {
                LogData("Worker running");
                objActivity.RunOnUiThread(() =>
                {
                    // Remove Error Layout from Screen
                    llErrorLayout.Visibility = ViewStates.Gone;

                    // Remove List View
                    menuList.Visibility = ViewStates.Gone;

                    // Show Progress Bar
                    pbMenuProgress.Visibility = ViewStates.Visible;
                });

                // Requests product lines for every super category the application knows, not just
                // SCID, so one sync fills the database for all menus.
                ProductLineRootResposne productLineRootReponse = await CategoryRepository.GetProductLines(IxtaLialication.Current.SuperCategoryList.Select(superCategory => superCategory.SuperCatId).ToList());

                if (productLineRootReponse != null && productLineRootReponse.Response != null && productLineRootReponse.Response.ProdLineData != null)
                {
                    List<ProductLine> productLines = productLineRootReponse.Response.ProdLineData.ProductLineList;

                    // Saving Product Lines in database
                    App.Database.UpdateProductLines(productLines);

                    // Categories are requested for the ids of the product lines just received.
                    CategoryListRootResponse categoryListRootResponse = await CategoryRepository.GetCategories(productLines.Select(category => category.ProductLineId).ToList());

                    if (categoryListRootResponse != null && categoryListRootResponse.Response != null && categoryListRootResponse.Response.CatData != null)
                    {
                        List<Category> categories = categoryListRootResponse.Response.CatData.CategoryList;

                        // Populating Subcategories
                        PopulateSubCategories(productLines, categories);

                        // Showing Menu
                        ShowMenu();

                        // Saving Categories in the database
                        App.Database.UpdateCategories(categories);
                    }
                    else
                    {
                        // Without category data each product line is still shown, with an empty
                        // child list.
                        PopulateSubCategories(productLines, null);

                        ShowMenu();
                    }

                    // The timestamp is written only when product lines arrived, so after a failed
                    // download the next ShowSubCategories call syncs again.
                    JalteNorMetaData jaltenorMetaData = new JalteNorMetaData() { Key = "CatsLastSynced", Value = DateTime.Now.ToString() };

                    App.Database.SaveJalteNorMetaData(jaltenorMetaData);
                }
                else
                {
                    // Showing Error Layout
                    ShowError(null);
                }
                LogData("Worker work completed");
            }
            catch (Exception ex)
            {
                // Network and parsing exceptions, including TimeoutException and WebException,
                // reach ShowError here and choose its message.
                LogData("Worker - exception occured - " + ex.StackTrace);
                // Showing Error Layout
                ShowError((ex));
            }

        }

        #endregion




        public void OnBackPressed(object sender, EventArgs e)
        {
            LogData("OnBackPressed");
            // Removes the top fragment from the back stack; the handler is attached to the back
            // image in OnResume.
            FragmentManager.PopBackStack();
        }

        public void OnHomePressed(object sender, EventArgs e)
        {
            if (drawerLayout.IsDrawerOpen(drawerContent))
            {
                drawerLayout.CloseDrawer(drawerContent);
            }

            // Closes the drawer if open, then starts HomeActivity from the application context.
            Intent i = new Intent(global::Android.App.Application.Context, typeof(HomeActivity));

            StartActivity(i);
        }

        public void OnListItemClick(object sender, ExpandableListView.ChildClickEventArgs ev)
        {
            try
            {
                // Group positions index the SCID-filtered list; since subCategories is already
                // sorted by name, FindAll keeps that order and matches the adapter. Example:
                // groups Alpha and Beta with GroupPosition 1 select Beta.
                Category cat = subCategories.FindAll(subCat => subCat.SuperCatId == SCID)[ev.GroupPosition]
                    .CategoryList[ev.ChildPosition];

                if (drawerLayout.IsDrawerOpen(drawerContent))
                {
                    drawerLayout.CloseDrawer(drawerContent);
                }

                // Pops this menu fragment before opening the product list.
                FragmentManager.PopBackStack();

                Intent i = new Intent(objActivity, typeof(ProductListActivity));
                i.PutExtra("CategoryID", cat.CategoryId);
                i.PutExtra("CategoryName", cat.CategoryFriendlyName);
                i.PutExtra("SuperCatName", cat.CategoryFriendlyName);
                i.PutExtra("SearchByCategory", true);

                // Clearing the static previous results makes the product list activity start a new
                // search for this category.
                ProductListActivity.previousSearchResultData = null;
                // Opening Product List Activity
                StartActivity(i);

                string productLineName = subCategories.FindAll(subCat => subCat.SuperCatId == SCID)[ev.GroupPosition]
                    .ProductLineName;

                // ProductLineId and SuperCatId are set on the category only for the analytics
                // event below, after the activity has already been started.
                cat.ProductLineId = subCategories.FindAll(subCat => subCat.SuperCatId == SCID)[ev.GroupPosition]
                    .ProductLineId;

                cat.SuperCatId = SCID;

                AnalyticsHelper.GetInstance(Activity).LogEventCategorySearch(cat, SuperCategoryName, productLineName);
            }
            catch (Exception ex)
            {
                // An index out of range or any other failure is tracked and shown to the user as a
                // long toast instead of being thrown.
                Common.TrackError(ex);
                Common.ShowToast(objActivity, string.Format(ex.Message), ToastLength.Long);
            }

        }

        #region Activity Life Cycle

        public override void OnPause()
        {
            // Removes a pending toast so it does not stay on screen after this fragment leaves.
            Common.CancelToast();

            base.OnPause();
            LogData("OnPause");
            // Each handler removed here is added again in OnResume, so repeated pause and resume
            // cycles keep exactly one subscription per control.
            if (backImage != null)
            {
                backImage.Click -= OnBackPressed;
            }

            if (homeImage != null)
            {
                homeImage.Click -= OnHomePressed;
            }

            if (menuList != null)
            {
                menuList.ChildClick -= OnListItemClick;
            }

            if (btnRetry != null)
            {
                btnRetry.Click -= RetryButtonClick;
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            LogData("OnResume");
            if (backImage != null)
            {
                backImage.Click += OnBackPressed;
            }

            if (homeImage != null)
            {
                homeImage.Click += OnHomePressed;
            }

            if (menuList != null)
            {
                menuList.ChildClick += OnListItemClick;
            }

            if (btnRetry != null)
            {
                btnRetry.Click += RetryButtonClick;
            }

        }

        #endregion

        public void RetryButtonClick(object sender, EventArgs e)
        {
            // Reuses the worker created by the last StartSync; the IsBusy check keeps a second run
            // from starting while one is in progress.
            if (!categoryWorker.IsBusy)
            {
                categoryWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Builds new ProductLine copies that hold only the categories whose ProductLineId matches;
        /// null categories give empty lists, and null product lines leave subCategories unchanged.
        /// </summary>
        private void PopulateSubCategories(List<ProductLine> objProductLines, List<Category> objCategories)
        {
            if (objProductLines != null)
            {
                subCategories = new List<ProductLine>();

                foreach (var productLine in objProductLines)
                {
                    subCategories.Add(new ProductLine
                    {
                        CategoryList = objCategories == null ? new List<Category>() : objCategories.FindAll(cats => cats.ProductLineId == productLine.ProductLineId),
                        ProductLineId = productLine.ProductLineId,
                        ProductLineName = productLine.ProductLineName,
                        SuperCatId = productLine.SuperCatId
                    });
                }

                // Sorted by name so group positions line up with the sorted adapter built in
                // ShowMenu.
                subCategories = subCategories.OrderBy(subCat => subCat.ProductLineName).ToList();
            }
        }

        private void LogData(string message)
        {
            // Every message gets the same tag and a SubMenu prefix, so this fragment's entries can
            // be filtered in the debug log.
            if (showLog)
            {
                Log.Debug("JalteNorBetaLog", $"SubMenu - {message}");
            }
        }
    }
}
