/*
 * Drives a navigation-drawer menu: it shows a list of super categories and, under it, a column of
 * footer rows that open other screens, web pages, a share intent or a dialog. The category list
 * comes from the local database when the stored "SuperCatLastSynced" time is within 24 hours.
 * Otherwise a BackgroundWorker fetches it from CategoryRepository, then saves both the list and a
 * new timestamp before showing it. Footer rows are built from strings chosen by app settings and
 * the stored country code, and each row's click handler is picked by matching its text. OnCreate
 * must run before OnCreateView, which finds the views that the later loading, error and menu code
 * updates on the UI thread. Click handlers on the fixed views are attached in OnResume and removed
 * in OnPause.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.App;
using System.ComponentModel;
using Android.Net;
using IxtaLia.Activities;
using IxtaLia.Adapters;
using GarvaNo.Entities;
using RalriLin.Entities;
using RalriLin.Helpers.Models;
using RalriLin.Messages;
using IxtaLia.Helpers;
using Android.Gms.Common;
using Android.Content;
using Android.Content.PM;
using Android;
using Android.Text;
using RalriLin.RepositoriesV1;
using Square.Picasso;
using Newtonsoft.Json;
using System.Net;
using GarvaNo;
using AndroidX.Fragment.App;
using AndroidX.DrawerLayout.Widget;

namespace IxtaLia.Fragments
{
    /// <summary>
    /// Depends on the host activity's layout containing drawer_layout and rlDrawerContent.
    /// FindControls looks both up on the activity, not on this fragment's view, and most footer
    /// handlers use them to close the drawer before navigating.
    /// </summary>
    public class MenuDrawerFragement: AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// Captured in OnCreate. GetSuperCategories and ShowError post their view changes through
        /// it, so they depend on OnCreate having run first.
        /// </summary>
        Activity objActivity = null;

        /// <summary>
        /// Nothing in this class assigns it. OnListItemClick only copies it onto each
        /// SubMenuFragment it creates.
        /// </summary>
        public string countryCode;
        /// <summary>
        /// Holds the wish-list size last read by UpdateSaveForLaterCount.
        /// UpdateSaveForLaterCountFromBaseActivity takes its own count parameter, which hides this
        /// field and leaves it unchanged.
        /// </summary>
        public int count;

        /// <summary>
        /// Stays null until the database or the network fills it. ShowMenu reads null as "still
        /// loading", and OnListItemClick uses its Count to tell category rows from footer rows.
        /// </summary>
        private List<SuperCategory> supercategories;
        /// <summary>
        /// Built once by CreateFooterItems. Its order is the order in which AddFooterView adds the
        /// rows, and ResetFooters inserts or removes the my_account entry in it.
        /// </summary>
        private List<string> footerItems;
        private DrawerLayout dlDrawerLayout;
        private RelativeLayout rlDrawerContent;
        private ListView menuList;
        LinearLayout pbMenuProgress;
        Button btnRetry;
        Button btnCancel;
        Button btnContinue;
        LinearLayout llErrorLayout;
        SuperCategoryListAdapter adapter;
        TextView tvErrorHeading;
        TextView tvErrorDescritpion;
        /// <summary>
        /// Assigned only when a save-for-later footer row is built. It stays null otherwise, which
        /// is why UpdateSaveForLaterCountFromBaseActivity checks it first.
        /// </summary>
        TextView saveForLaterCount;
        /// <summary>
        /// Created once by InitWorker. StartSync and RetryButtonClick check IsBusy before
        /// RunWorkerAsync, because a BackgroundWorker throws InvalidOperationException if it is
        /// started while busy.
        /// </summary>
        BackgroundWorker superCatsWorker = null;
        /// <summary>
        /// Set to true in OnCreate, and only LogData reads it.
        /// </summary>
        private bool showLog = false;
        /// <summary>
        /// Static, so every instance shares the inflater from the most recent OnCreateView.
        /// FindControls and ShowMenu both use it.
        /// </summary>
        private static LayoutInflater objInflater;
        private ViewGroup objContainer;
        private ImageView imgGoBack;
        private ImageView imgHome;
        private ImageView btnClearsearch;
        /// <summary>
        /// Incremented each time StartSync or RetryButtonClick actually starts the worker.
        /// </summary>
        int counter = 0;
        /// <summary>
        /// Recreated on every tap of the complaints-book footer row. It is kept in a field so the
        /// dialog's three button handlers can dismiss the current dialog.
        /// </summary>
        Android.App.AlertDialog ElectronicComplaintsBookAlert;
        /// <summary>
        /// Public, and OnCreate fills it only when it is null, so a helper assigned before OnCreate
        /// is kept.
        /// </summary>
        public PreferenceHelper preferenceHelper;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (preferenceHelper == null)
            {
                preferenceHelper = PreferenceHelper.With(Activity);
            }
            showLog = true;
            objActivity = Activity;
       
            // The worker has to exist before OnCreateView calls SetSuperCats, because SetSuperCats
            // may call StartSync, which reads superCatsWorker.IsBusy.
            InitWorker();
        }

        /// <summary>
        /// Does nothing when the worker already exists, so calling it from both OnCreate and
        /// OnResume creates at most one worker and subscribes GetSuperCategories to DoWork only
        /// once.
        /// </summary>
        private void InitWorker()
        {
            if (superCatsWorker == null)
            {
                superCatsWorker = new BackgroundWorker();
                superCatsWorker.WorkerSupportsCancellation = false;
                superCatsWorker.DoWork += GetSuperCategories;
            }
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            // Kept so FindControls can inflate into this container and ShowMenu can hand the
            // inflater to AddFooterView later.
            objInflater = inflater;
            objContainer = container;

            Android.Views.View view = FindControls();

            // Tints the retry button's background with a fixed colour using SrcIn mode, on API
            // level 21 and above only.
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                btnRetry.Background.SetColorFilter(Color.ParseColor("#63A0FC"), PorterDuff.Mode.SrcIn);
            }

            // Runs after FindControls, because ShowMenu, ShowError and the worker's first step all
            // change the visibility of views that FindControls assigns.
            SetSuperCats();
            return view;
        }

        /// <summary>
        /// Chooses between the cached list and a network fetch, based on how long ago the last
        /// successful sync was stored.
        /// </summary>
        private void SetSuperCats()
        {
            var objMetData = App.Database.GetJalteNorMetaData("SuperCatLastSynced");
            // A missing record is treated as never synced: DateTime.MinValue makes the elapsed
            // time far beyond 24 hours, so a sync starts.
            if (objMetData == null)
            {
                objMetData = new JalteNorMetaData
                {
                    Key = "SuperCatLastSynced",
                    Value = DateTime.MinValue.ToString(),
                };
            }

            try
            {
                var usGregorianCalendar = new System.Globalization.GregorianCalendar();
                var usPersianCalendar = new System.Globalization.PersianCalendar();
                var usUmAlQuraCalendar = new System.Globalization.UmAlQuraCalendar();
                var usThaiBuddhistCalendar = new System.Globalization.ThaiBuddhistCalendar();

                // Convert.ToDateTime parses with the current culture, the same way the value was
                // written. Example: last sync yesterday at 09:00 and now 10:00 gives 25 hours, so
                // a sync starts; a sync today at 08:00 gives 2 hours, so the database list is
                // shown.
                if ((DateTime.Now - Convert.ToDateTime(objMetData.Value)).TotalHours > 24)
                {
                    StartSync();
                }
                else
                {
                    supercategories = App.Database.GetSuperCategories();
                    IxtaLialication.Current.SuperCategoryList = supercategories;
                    // ShowMenu reads string resources through Activity, so the menu is built only
                    // while the fragment is attached.
                    if (IsAdded)
                    {
                        ShowMenu();
                    }
                }
            }
            catch (Exception)
            {
                // Any failure here, such as a stored value that cannot be parsed as a date or a
                // database error, falls back to fetching from the network.
                StartSync();
            }
        }

        /// <summary>
        /// Handles the worker's DoWork event. It shows the spinner, awaits the repository, and on a
        /// complete response updates the list, saves it and shows the menu. A null or incomplete
        /// response calls ShowError with null, and a thrown exception is passed to ShowError so its
        /// type chooses the message.
        /// </summary>
        private async void GetSuperCategories(object sender, DoWorkEventArgs e)
        {
            try
            {
                // These view changes are posted to the UI thread because DoWork runs on a worker
                // thread.
                objActivity.RunOnUiThread(() =>
                {
                    pbMenuProgress.Visibility = ViewStates.Visible;
                    menuList.Visibility = ViewStates.Gone;
                    llErrorLayout.Visibility = ViewStates.Gone;
                });

                SuperCategoryListRootResposne objResponse = await CategoryRepository.GetSuperCategories();

                // A missing response, inner Response or SuperCatData is handled like a failed
                // fetch, and the error view appears with the refresh message.
                if (objResponse != null && objResponse.Response != null && objResponse.Response.SuperCatData != null)
                {
                    PopulateSuperCategories(objResponse.Response.SuperCatData.SuperCategoryList);
                    // DateTime.Now.ToString() uses the current culture, matching the
                    // Convert.ToDateTime parse in SetSuperCats that decides whether the cache is
                    // fresh.
                    var objMetaData = new JalteNorMetaData
                    {
                        Key = "SuperCatLastSynced",
                        Value = DateTime.Now.ToString(),
                    };

                    // The list is saved before the timestamp. If UpdateSuperCategories throws, the
                    // catch runs before the new time is stored, so the next SetSuperCats still
                    // sees a stale sync and fetches again.
                    App.Database.UpdateSuperCategories(supercategories);
                    App.Database.SaveJalteNorMetaData(objMetaData);

                    // ShowMenu is marshalled to the UI thread here because AddFooterView inside it
                    // touches the ListView directly.
                    objActivity.RunOnUiThread(() => ShowMenu());
                }
                else
                {
                    ShowError(null);
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Sets both the field and the app-wide SuperCategoryList, as the cache path in
        /// SetSuperCats does, so both hold the same list instance.
        /// </summary>
        private void PopulateSuperCategories(List<SuperCategory> objSuperCategories)
        {
            supercategories = objSuperCategories;
            IxtaLialication.Current.SuperCategoryList = supercategories;
        }

        /// <summary>
        /// Inflates the menu layout without attaching it, because OnCreateView returns it to the
        /// framework, and then caches every view the rest of the class uses.
        /// </summary>
        private View FindControls()
        {
            Android.Views.View view = objInflater.Inflate(Resource.Layout.MenuDrawerStandardLayout, objContainer, false);

            llErrorLayout = view.FindViewById<LinearLayout>(Resource.Id.llErrorLayout);
            btnRetry = view.FindViewById<Button>(Resource.Id.btnRetry);
            tvErrorHeading = view.FindViewById<TextView>(Resource.Id.tvErrorHeading);
            tvErrorDescritpion = view.FindViewById<TextView>(Resource.Id.tvErrorDescritpion);

            pbMenuProgress = view.FindViewById<LinearLayout>(Resource.Id.pbMenuProgress);

            menuList = view.FindViewById<ListView>(Resource.Id.menuList);
            imgGoBack = view.FindViewById<ImageView>(Resource.Id.imgGoBack);
            imgHome = view.FindViewById<ImageView>(Resource.Id.imgGoHome);
            dlDrawerLayout = Activity.FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            rlDrawerContent = (RelativeLayout)Activity.FindViewById(Resource.Id.rlDrawerContent);

            // A null divider removes the separator lines between list rows.
            menuList.Divider = null;
            return view;
        }

        /// <summary>
        /// Shows the list when categories are loaded and the spinner otherwise.
        /// </summary>
        void ShowMenu()
        {
            if (supercategories != null)
            {
                // Footer rows are added before the adapter is set. On Android versions before
                // KitKat, ListView.AddFooterView must be called before SetAdapter.
                CreateFooterItems();

                AddFooterView(objInflater, footerItems, menuList);

                // Activity.RunOnUiThread runs the action at once when the caller is already on the
                // UI thread, so this is the same whether ShowMenu is reached from SetSuperCats or
                // from the worker.
                objActivity.RunOnUiThread(() =>
                {
                    adapter = new SuperCategoryListAdapter(Activity, supercategories);
                    menuList.Adapter = adapter;
                    menuList.Visibility = ViewStates.Visible;
                    pbMenuProgress.Visibility = ViewStates.Gone;
                    llErrorLayout.Visibility = ViewStates.Gone;
                });
            }
            else
            {
                // With no list yet, the spinner stays visible and both the list and the error view
                // are hidden.
                objActivity.RunOnUiThread(() =>
                {
                    pbMenuProgress.Visibility = ViewStates.Visible;
                    menuList.Visibility = ViewStates.Gone;
                    llErrorLayout.Visibility = ViewStates.Gone;
                });
            }
        }

        /// <summary>
        /// Does nothing once footerItems exists, so the rows are decided by the settings and
        /// country code at the first call. Example: with save-for-later and e-commerce on, doorstep
        /// off, my-account on, membership off and country "UK", the list holds 16 entries in order:
        /// about_us, save_for_later, stores, my_account, settings, rate, share, blog,
        /// contact_service_title, careers, franchise, repair, contact_us, terms, cookies, privacy.
        /// </summary>
        private void CreateFooterItems()
        {
            if (footerItems == null)
            {
                footerItems = new List<string>();
                footerItems.Add(Common.GetStringResource(Activity, Resource.String.about_us));

                // Save-for-later appears only when both the save-for-later and e-commerce settings
                // are on.
                if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled && IxtaLialication.Current.AppSettings.IsEcomEnabled)
                    footerItems.Add(Common.GetStringResource(Activity, Resource.String.save_for_later));

                footerItems.Add(Common.GetStringResource(Activity, Resource.String.stores));

                // The doorstep service's screen, where the settings offer the service.
                if (IxtaLialication.Current.AppSettings.IsDoorstepServiceEnabled)
                    footerItems.Add(Common.GetStringResource(Activity, Resource.String.doorstep_header));

                if (IxtaLialication.Current.AppSettings.IsMyAccountEnabled)
                    footerItems.Add(Common.GetStringResource(Activity, Resource.String.my_account));
                else
                {
                    footerItems.Remove(Common.GetStringResource(Activity, Resource.String.my_account));
                }
                if (IxtaLialication.Current.AppSettings.IsMembershipCardEnabled)
                {
                    footerItems.Add(Common.GetStringResource(Activity, Resource.String.jaltenor_membership));
                }
                footerItems.Add(Common.GetStringResource(Activity, Resource.String.settings));
                footerItems.Add(Common.GetStringResource(Activity, Resource.String.rate_jaltenor));
                footerItems.Add(Common.GetStringResource(Activity, Resource.String.share_app));
                footerItems.Add(Common.GetStringResource(Activity, Resource.String.blog));
                footerItems.Add(Common.GetStringResource(Activity, Resource.String.contact_service_title));
                footerItems.Add(Common.GetStringResource(Activity, Resource.String.careers_on_menu));
                footerItems.Add(Common.GetStringResource(Activity, Resource.String.franchise));

                // GetJalteNorMetaData is expected to return a record with a non-null Value for
                // CountryCode. A null here throws before any footer is built.
                JalteNorMetaData CountryCode = App.Database.GetJalteNorMetaData("CountryCode");
                // The repair entry is added only for country code "UK".
                if (CountryCode.Value == "UK")
                {
                    footerItems.Add(Common.GetStringResource(Activity, Resource.String.repair));
                }

                footerItems.Add(Common.GetStringResource(Activity, Resource.String.contact_us));
                footerItems.Add(Common.GetStringResource(Activity, Resource.String.terms_conditions));



                // The cookie and privacy entries use the same eight-code test. "PT" gets both of
                // them plus the complaints-book entry, while "MX" or "IN" gets none of these
                // three.
                if (CountryCode.Value.Equals("UK") || CountryCode.Value.Equals("ES") || CountryCode.Value.Equals("IC")
                 || CountryCode.Value.Equals("IE") || CountryCode.Value.Equals("PT")
                 || CountryCode.Value.Equals("NL") || CountryCode.Value.Equals("IT") || CountryCode.Value.Equals("PL"))
                {
                    footerItems.Add(Common.GetStringResource(Activity, Resource.String.cookies_policy));
                }
                if (CountryCode.Value.Equals("UK") || CountryCode.Value.Equals("ES") || CountryCode.Value.Equals("IC")
                 || CountryCode.Value.Equals("IE") || CountryCode.Value.Equals("PT")
                 || CountryCode.Value.Equals("NL") || CountryCode.Value.Equals("IT") || CountryCode.Value.Equals("PL"))
                {
                    footerItems.Add(Common.GetStringResource(Activity, Resource.String.privacy_policy));
                }
                if (CountryCode.Value.Equals("PT"))
                {
                    // A literal, not a string resource. AddFooterView matches this exact text to
                    // attach OnElectronicComplaintsClick, so both places must change together.
                    footerItems.Add("Livro de Reclamações");
                }


            }
        }

        /// <summary>
        /// Turns the exception type into a title and subtitle, then shows the error view in place
        /// of the spinner and list. It is async only so it can await the connectivity check.
        /// </summary>
        async void ShowError(Exception excepiton)
        {
            string errorTitle;
            string errorSubtitle;

            if (excepiton != null)
            {
                // A timeout gets the generic title and subtitle.
                if (excepiton is TimeoutException)
                {
                    errorTitle = Common.GetStringResource(objActivity, Resource.String.error_common_title);
                    errorSubtitle = Common.GetStringResource(objActivity, Resource.String.error_common_subtitle);
                }
                else if (excepiton is WebException)
                {
                    // The no-connection title is set first. If a connection is found, the failure
                    // is shown as the site being offline, which replaces the title; if not, the
                    // no-connection subtitle is used.
                    errorTitle = Common.GetStringResource(objActivity, Resource.String.noconnetion_title);

                    var connectionInfo = await Common.IsConnectedToInternet();
                    if (connectionInfo)
                    {
                        errorTitle = Common.GetStringResource(objActivity, Resource.String.error_common_title);
                        errorSubtitle = Common.GetStringResource(objActivity, Resource.String.error_site_offline);
                    }
                    else
                    {
                        errorSubtitle = Common.GetStringResource(objActivity, Resource.String.noconnetion_subtitle);
                    }
                }
                else if (excepiton is ApplicationException)
                {
                    // An ApplicationException's own Message is shown to the user as the subtitle.
                    errorTitle = Common.GetStringResource(objActivity, Resource.String.error_common);
                    errorSubtitle = excepiton.Message;
                }
                else
                {
                    errorTitle = Common.GetStringResource(objActivity, Resource.String.error_common_title);
                    errorSubtitle = Common.GetStringResource(objActivity, Resource.String.error_common_subtitle);
                }
            }
            else
            {
                // A null exception means the response arrived but lacked data, so the subtitle
                // asks the user to refresh.
                errorTitle = Common.GetStringResource(objActivity, Resource.String.error_common_title);
                errorSubtitle = Common.GetStringResource(objActivity, Resource.String.error_refresh);
            }

            objActivity.RunOnUiThread(() =>
            {
                tvErrorHeading.Text = errorTitle;
                tvErrorDescritpion.Text = errorSubtitle;
                llErrorLayout.Visibility = ViewStates.Visible;
                pbMenuProgress.Visibility = ViewStates.Gone;
                menuList.Visibility = ViewStates.Gone;
            });
        }

        /// <summary>
        /// Each handler added here is removed in OnPause. Without that pairing, every resume would
        /// add one more subscription, and a single tap would run its handler several times.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            InitWorker();
            // Brings the my_account footer entry in line with the current setting, which may have
            // changed while another screen was open.
            ResetFooters();
            if (imgGoBack != null)
            {
                imgGoBack.Click += BackButtonClick;
            }
            if (imgHome != null)
            {
                imgHome.Click += HomeButtonClick;
            }
            if (btnRetry != null)
            {
                btnRetry.Click += RetryButtonClick;
            }

            if (menuList != null)
            {
                menuList.ItemClick += OnListItemClick;
            }
        }
        /// <summary>
        /// Dismisses the dialog only when one exists and is showing.
        /// </summary>
        private void BtnClearsearch_Click(object sender, EventArgs e)
        {
            if (ElectronicComplaintsBookAlert != null && ElectronicComplaintsBookAlert.IsShowing)
            {
                ElectronicComplaintsBookAlert.Dismiss();
            }

        }
        /// <summary>
        /// Opens a fixed web address through an ACTION_VIEW intent, then dismisses the
        /// complaints-book dialog.
        /// </summary>
        private void BtnContinue_Click(object sender, EventArgs e)
        {

            var uri = Android.Net.Uri.Parse("https://pt.support.shop.example/support/tickets/new");

            var intent = new Intent(Intent.ActionView, uri);

            StartActivity(intent);
            ElectronicComplaintsBookAlert.Dismiss();

        }

        /// <summary>
        /// Opens a different fixed web address in the same way, then dismisses the dialog.
        /// </summary>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            var uri = Android.Net.Uri.Parse("https://www.livroreclamacoes.pt/inicio");

            var intent = new Intent(Intent.ActionView, uri);

            StartActivity(intent);
            ElectronicComplaintsBookAlert.Dismiss();
        }
        /// <summary>
        /// Removes my_account from footerItems when the setting is now off, or inserts it when the
        /// setting is now on and it is missing, then notifies the adapter and invalidates the list.
        /// Any exception is reported through TrackError so it does not crash OnResume.
        /// </summary>
        void ResetFooters()
        {
            try
            {
                // GetStringResource needs the attached Activity, so nothing is checked while the
                // fragment is detached.
                if (IsAdded)
                {
                    if (footerItems != null && footerItems.Contains(Common.GetStringResource(Activity, Resource.String.my_account)) && !IxtaLialication.Current.AppSettings.IsMyAccountEnabled)
                    {
                        footerItems.Remove(Common.GetStringResource(Activity, Resource.String.my_account));
                        adapter.NotifyDataSetChanged();
                        menuList.Invalidate();
                    }
                    else if (footerItems != null && !footerItems.Contains(Common.GetStringResource(Activity, Resource.String.my_account)) && IxtaLialication.Current.AppSettings.IsMyAccountEnabled)
                    {
                        if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled)
                        {
                            // Example: with save-for-later shown, the list starts about_us,
                            // save_for_later, stores, so index 3 places my_account after stores.
                            // Without save-for-later it starts about_us, stores, so index 2 places
                            // it in the same spot.
                            footerItems.Insert(3, Common.GetStringResource(Activity, Resource.String.my_account));
                            adapter.NotifyDataSetChanged();
                            menuList.Invalidate();
                        }
                        else
                        {
                            footerItems.Insert(2, Common.GetStringResource(Activity, Resource.String.my_account));
                            adapter.NotifyDataSetChanged();
                            menuList.Invalidate();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
            }
        }

        /// <summary>
        /// Shows the flag for the stored country code on the footer's imgCountry view. Any code not
        /// in the switch, and "UK" itself, gets the UK flag.
        /// </summary>
        public void UpdateCountryFlag(View footer)
        {
            JalteNorMetaData objMetData = App.Database.GetJalteNorMetaData("CountryCode");
            String countryCode = objMetData.Value;

            switch (countryCode)
            {
                case "UK":
                    footer.FindViewById<ImageView>(Resource.Id.imgCountry).SetImageResource(Resource.Drawable.flag_uk);
                    break;
                case "ES":
                    footer.FindViewById<ImageView>(Resource.Id.imgCountry).SetImageResource(Resource.Drawable.flag_es);
                    break;
                case "IC":
                    footer.FindViewById<ImageView>(Resource.Id.imgCountry).SetImageResource(Resource.Drawable.flag_canary);
                    break;
                case "IE":
                    footer.FindViewById<ImageView>(Resource.Id.imgCountry).SetImageResource(Resource.Drawable.flag_ie);
                    break;
                case "IN":
                    footer.FindViewById<ImageView>(Resource.Id.imgCountry).SetImageResource(Resource.Drawable.flag_in);
                    break;
                case "PT":
                    footer.FindViewById<ImageView>(Resource.Id.imgCountry).SetImageResource(Resource.Drawable.flag_pt);
                    break;
                case "NL":
                    footer.FindViewById<ImageView>(Resource.Id.imgCountry).SetImageResource(Resource.Drawable.flag_nl);
                    break;
                case "AU":
                    footer.FindViewById<ImageView>(Resource.Id.imgCountry).SetImageResource(Resource.Drawable.flag_au);
                    break;
                case "PL":
                    footer.FindViewById<ImageView>(Resource.Id.imgCountry).SetImageResource(Resource.Drawable.flag_pl);
                    break;
                case "MX":
                    footer.FindViewById<ImageView>(Resource.Id.imgCountry).SetImageResource(Resource.Drawable.flag_mx);
                    break;
                case "IT":
                    footer.FindViewById<ImageView>(Resource.Id.imgCountry).SetImageResource(Resource.Drawable.flag_it);
                    break;
                default:
                    footer.FindViewById<ImageView>(Resource.Id.imgCountry).SetImageResource(Resource.Drawable.flag_uk);
                    break;
            }
        }

        /// <summary>
        /// Reads the wish-list size from the database and keeps the footer's count view in
        /// saveForLaterCount, so later calls from BaseActivity can reach it. Only the view's
        /// visibility changes here: it is shown when count is above zero and hidden at zero.
        /// </summary>
        public void UpdateSaveForLaterCount(View footer)
        {
           
            count = App.Database.GetWishListItems().Count;
          
            saveForLaterCount = footer.FindViewById<TextView>(Resource.Id.tvItemCount);
            if (count > 0)
            {
                saveForLaterCount.Visibility = ViewStates.Visible;
            }
            else
            {
                saveForLaterCount.Visibility = ViewStates.Gone;
            }
        }
        /// <summary>
        /// Applies a count pushed from outside without reading the database. It does nothing when
        /// the fragment is detached or no save-for-later row was built, and errors go to
        /// TrackError.
        /// </summary>
        public void UpdateSaveForLaterCountFromBaseActivity(int count)
        {
            try
            {
              
                if (IsAdded)
                {
                    if (saveForLaterCount != null)
                    {
                        if (count > 0)
                        {
                            saveForLaterCount.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            saveForLaterCount.Visibility = ViewStates.Gone;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
            }
        }

        /// <summary>
        /// Inflates one row per item, in list order, and adds each to the menu's footer. The click
        /// handler is chosen by comparing the row's text with resource strings, so the first
        /// matching branch wins. Text that matches no branch gets the no-content toast, and nothing
        /// is added while the fragment is detached.
        /// </summary>
        public void AddFooterView(LayoutInflater inflater, List<string> items, ListView menu)
        {
            bool first = true;
            if (this.IsAdded)
            {
                Activity activity = this.Activity;

                foreach (string item in items)
                {
                    // A null root means the row gets no layout parameters from a parent; ListView
                    // supplies its own when the row is added as a footer.
                    View footer = inflater.Inflate(Resource.Layout.item_footer, null, false);
                    View viewLine = footer.FindViewById<View>(Resource.Id.viewLine);

                    TextView tvFooterTextView = footer.FindViewById<TextView>(Resource.Id.tvFooterTextView);
                    tvFooterTextView.SetText(item, TextView.BufferType.Normal);

                    // Only the first row's divider line is coloured, because first is cleared
                    // after every row.
                    if (first != false)
                    {
                        viewLine.SetBackgroundColor(Color.Rgb(237, 237, 237));
                    }

                    if (item.ToString().Equals(Common.GetStringResource(activity, Resource.String.settings)))
                    {
                        footer.FindViewById<ImageView>(Resource.Id.imgCountry).Visibility = ViewStates.Visible;
                        UpdateCountryFlag(footer);
                    }
                    if (item.ToString().Equals(Common.GetStringResource(activity, Resource.String.save_for_later)))
                    {
                        footer.FindViewById<TextView>(Resource.Id.tvItemCount).Visibility = ViewStates.Visible;
                       
                        UpdateSaveForLaterCount(footer);
                    }

                    // Replaces the plain text with the same string wrapped in strong tags and
                    // parsed by Html.FromHtml, so the about_us row appears in bold.
                    if (item == Common.GetStringResource(activity, Resource.String.about_us))
                    {
                        string aboutUsString = "<strong>" + Common.GetStringResource(activity, Resource.String.about_us) + "</strong>";
                        tvFooterTextView.SetText(Html.FromHtml(aboutUsString), TextView.BufferType.Normal);
                    }


                    first = false;

                    // my_account taps open sign-in when the setting is on, and show the no-content
                    // toast otherwise.
                    if (item == Common.GetStringResource(activity, Resource.String.my_account))
                    {
                        if (IxtaLialication.Current.AppSettings.IsMyAccountEnabled)
                        {
                            footer.Click += OnMyAccountClicked;
                        }
                        else
                        {
                            footer.Click += ShowToast;
                        }
                    }
                    else if (item == Common.GetStringResource(activity, Resource.String.save_for_later))
                    {
                        footer.Click += OnSaveForLaterClicked;
                    }
                    else if (item == Common.GetStringResource(activity, Resource.String.settings))
                    {
                        footer.Click += OnSettingsClicked;
                    }
                    else if (item == Common.GetStringResource(activity, Resource.String.blog))
                    {
                        footer.Click += OnAboutUsClicked;
                    }
                    else if (item == Common.GetStringResource(activity, Resource.String.contact_service_title))
                    {
                        footer.Click += OnBlogClicked;
                    }
                    else if (item == Common.GetStringResource(activity, Resource.String.franchise))
                    {
                        footer.Click += OnFranchisingClicked;
                    }
                    else if (item == Common.GetStringResource(activity, Resource.String.rate_jaltenor))
                    {
                        footer.Click += OnRateJalteNorClicked;
                    }
                    else if (item == Common.GetStringResource(activity, Resource.String.share_app))
                    {
                        footer.Click += OnShareAppClicked;
                    }
                    else if (item == Common.GetStringResource(activity, Resource.String.stores))
                    {
                        footer.Click += OnStoresClicked;
                    }
                    else if (item == Common.GetStringResource(activity, Resource.String.doorstep_header))
                    {
                        footer.Click += OnDoorstepClicked;
                    }
                    else if (item == Common.GetStringResource(activity, Resource.String.repair))
                    {
                        footer.Click += OnRepairsTextClicked;
                    }
                    else if (item == Common.GetStringResource(activity, Resource.String.contact_us))
                    {
                        footer.Click += OnSupportClicked;
                    }
                    else if (item == Common.GetStringResource(activity, Resource.String.terms_conditions))
                    {
                        footer.Click += OnTermsAndConditionsClicked;
                    }
                    else if (item == Common.GetStringResource(activity, Resource.String.cookies_policy))
                    {
                        footer.Click += OnCookiePolicyClicked;
                    }
                    else if (item == Common.GetStringResource(activity, Resource.String.privacy_policy))
                    {
                        footer.Click += OnPrivacyPolicyClicked;
                    }
                    else if (item == Common.GetStringResource(activity, Resource.String.careers_on_menu))
                    {
                        footer.Click += OnCareerClick;
                    }
                    else if (item == Common.GetStringResource(activity, Resource.String.jaltenor_membership))
                    {
                        footer.Click += OnJaltenorCardClick;
                    }
                    else if (item == "Livro de Reclamações")
                    {
                        footer.Click += OnElectronicComplaintsClick;
                    }
                    else if (item == Common.GetStringResource(activity, Resource.String.about_us))
                    {
                        footer.Click += EmptyClick;
                    }
                    else
                    {
                        // Any row whose text matches no branch shows the no-content toast.
                        footer.Click += ShowToast;
                    }

                    menu.AddFooterView(footer);
                }
            }
        }
        /// <summary>
        /// Builds the complaints-book dialog from popup_with_links, stores it in
        /// ElectronicComplaintsBookAlert so the three button handlers can dismiss it, and allows
        /// back or outside taps to cancel it.
        /// </summary>
        private void OnElectronicComplaintsClick(object sender, EventArgs e)
        {
            ElectronicComplaintsBookAlert = new Android.App.AlertDialog.Builder(Activity).Create();
            var view = Activity.LayoutInflater.Inflate(Resource.Layout.popup_with_links, null);
            btnCancel = view.FindViewById<Button>(Resource.Id.btnCancel);
            btnContinue = view.FindViewById<Button>(Resource.Id.btnContinue);
            btnClearsearch = view.FindViewById<ImageView>(Resource.Id.btnClearsearch);

            ElectronicComplaintsBookAlert.SetView(view);
            ElectronicComplaintsBookAlert.SetCancelable(true);
            ElectronicComplaintsBookAlert.Show();
            btnClearsearch.Click += BtnClearsearch_Click;
            btnContinue.Click += BtnContinue_Click;
            btnCancel.Click += BtnCancel_Click;
        }
        /// <summary>
        /// Attached to the about_us row, so tapping it does nothing.
        /// </summary>
        public void EmptyClick(object sender, EventArgs e)
        {
            return;
        }
        /// <summary>
        /// Uses the stored country code exactly as saved, without lowercasing, as the host prefix
        /// of the careers page address.
        /// </summary>
        public void OnCareerClick(object sender, EventArgs e)
        {

            Intent intent = new Intent(Intent.ActionView);
            JalteNorMetaData CountryCode = App.Database.GetJalteNorMetaData("CountryCode");
            intent.SetData(Android.Net.Uri.Parse("https://" + CountryCode.Value + ".shop.example/career"));


            StartActivity(intent);
        }
        /// <summary>
        /// A stored, decrypted member record opens the membership card screen with MemberId as
        /// userId. Without a record, the sign-in screen opens with reqFromMemberShipActivity set.
        /// If the record deserialises to null, no screen opens. The drawer is closed after the
        /// start request in every case.
        /// </summary>
        public void OnJaltenorCardClick(object sender, EventArgs e)
        {
            string userDataSerialized = preferenceHelper.GetDecryptedString("userDataSerialized", "");
            if (!string.IsNullOrEmpty(userDataSerialized))
            {
                var loggedInMember = JsonConvert.DeserializeObject<Member>(userDataSerialized);
                if (loggedInMember != null)
                {
                    var guid = loggedInMember.MemberId;
                    Intent intent = new Intent(Application.Context, typeof(IxtaLia.Activities.MyAccount.UserMembershipCardActivity));
                    intent.PutExtra("userId", guid);
                    StartActivity(intent);

                }
            }
            else
            {
                Intent intent = new Intent(Application.Context, typeof(IxtaLia.Activities.MyAccount.UserSignInSignUpActivity));
                intent.PutExtra("reqFromMemberShipActivity",true);
                StartActivity(intent);

            }
            if (dlDrawerLayout.IsDrawerOpen(rlDrawerContent))
            {
                dlDrawerLayout.CloseDrawer(rlDrawerContent);
            }
        }
        /// <summary>
        /// Shows the no-content message as a long toast.
        /// </summary>
        public void ShowToast(object sender, EventArgs e)
        {
            Common.ShowToast(Activity, Common.GetStringResource(Activity, Resource.String.no_content), ToastLength.Long);
        }
        /// <summary>
        /// UK, IE, PT and ES open a web page whose host prefix is the lowercased code, so "UK"
        /// becomes "uk". Every other country opens the in-app franchise form. ResolveActivity
        /// checks that some app can view the page, which avoids ActivityNotFoundException; when
        /// none can, the tap does nothing.
        /// </summary>
        public void OnFranchisingClicked(object sender, EventArgs e)
        {
            if (IxtaLialication.Current.CountryCode.Equals("UK") || IxtaLialication.Current.CountryCode.Equals("IE") || IxtaLialication.Current.CountryCode.Equals("PT") || IxtaLialication.Current.CountryCode.Equals("ES"))
            {
                var uri = Android.Net.Uri.Parse($"https://{IxtaLialication.Current.CountryCode.ToLower()}.shop.example/franchise");
                var intent = new Intent(Intent.ActionView, uri);
                PackageManager packageManager = Android.App.Application.Context.PackageManager;
                if (intent.ResolveActivity(packageManager) != null)
                {
                    StartActivity(intent);
                }
            }
            else
            {
                if (dlDrawerLayout.IsDrawerOpen(rlDrawerContent))
                {
                    dlDrawerLayout.CloseDrawer(rlDrawerContent);
                }
                Activity.StartActivity(typeof(IxtaLia.Activities.Content.FranchiseFormActivity));
            }
        }
        /// <summary>
        /// Closes the drawer first, then hands off to ShowShareAppPopup.
        /// </summary>
        public void OnShareAppClicked(object sender, EventArgs e)
        {
            if (dlDrawerLayout.IsDrawerOpen(rlDrawerContent))
            {
                dlDrawerLayout.CloseDrawer(rlDrawerContent);
            }
            ShowShareAppPopup();
        }
        public void OnSettingsClicked(object sender, EventArgs e)
        {
            if (dlDrawerLayout.IsDrawerOpen(rlDrawerContent))
            {
                dlDrawerLayout.CloseDrawer(rlDrawerContent);
            }
            Activity.StartActivity(typeof(IxtaLia.Activities.SettingsActivity));
        }
        /// <summary>
        /// Opens BasketActivity, adding userId only when a stored member record deserialises to a
        /// non-null object.
        /// </summary>
        public void OnSaveForLaterClicked(object sender, EventArgs e)
        {
            if (dlDrawerLayout.IsDrawerOpen(rlDrawerContent))
            {
                dlDrawerLayout.CloseDrawer(rlDrawerContent);
            }
            var intent = new Intent(Activity, typeof(IxtaLia.Activities.BasketActivity));
            string userDataSerialized = preferenceHelper.GetDecryptedString("userDataSerialized", "");
            if (!string.IsNullOrEmpty(userDataSerialized))
            {
                var loggedInMember = JsonConvert.DeserializeObject<Member>(userDataSerialized);
                if (loggedInMember != null)
                {
                    intent.PutExtra("userId", loggedInMember.MemberId);
                }
            }
            // A basketType of 1 selects the variant used when IsLanraniaEnabled is set; otherwise
            // it is 0.
            int basketType=IxtaLialication.Current.AppSettings.IsLanraniaEnabled==true?1:0;
            intent.PutExtra("basketType", basketType);
            StartActivity(intent);
        }
        /// <summary>
        /// Like most footer handlers, this closes the drawer before starting the next screen.
        /// </summary>
        public void OnMyAccountClicked(object sender, EventArgs e)
        {
            if (dlDrawerLayout.IsDrawerOpen(rlDrawerContent))
            {
                dlDrawerLayout.CloseDrawer(rlDrawerContent);
            }
            Intent intent = new Intent(Application.Context, typeof(IxtaLia.Activities.MyAccount.UserSignInSignUpActivity));
            StartActivity(intent);
        }
        public void OnBlogClicked(object sender, EventArgs e)
        {

            if (dlDrawerLayout.IsDrawerOpen(rlDrawerContent))
            {
                dlDrawerLayout.CloseDrawer(rlDrawerContent);
            }
            Intent intent = new Intent(Application.Context, typeof(IxtaLia.Activities.Content.BlogActivity));
            StartActivity(intent);
        }
        public void OnStoresClicked(object sender, EventArgs e)
        {
            if (dlDrawerLayout.IsDrawerOpen(rlDrawerContent))
            {
                dlDrawerLayout.CloseDrawer(rlDrawerContent);
            }
            Intent intent = new Intent(Application.Context, typeof(IxtaLia.Activities.AvailableStoresActivity));
            StartActivity(intent);
        }
        public void OnDoorstepClicked(object sender, EventArgs e)
        {
            if (dlDrawerLayout.IsDrawerOpen(rlDrawerContent))
            {
                dlDrawerLayout.CloseDrawer(rlDrawerContent);
            }
            Intent intent = new Intent(Application.Context, typeof(IxtaLia.Activities.DoorstepActivity));
            StartActivity(intent);
        }
        public void OnAboutUsClicked(object sender, EventArgs e)
        {
            if (dlDrawerLayout.IsDrawerOpen(rlDrawerContent))
            {
                dlDrawerLayout.CloseDrawer(rlDrawerContent);
            }
            Intent intent = new Intent(Application.Context, typeof(AboutUsActivity));
            StartActivity(intent);
        }
        /// <summary>
        /// Closes the drawer, then shows the rating dialog through BaseActivity.ShowAlertDialog.
        /// </summary>
        public void OnRateJalteNorClicked(object sender, EventArgs e)
        {
            if (dlDrawerLayout.IsDrawerOpen(rlDrawerContent))
            {
                dlDrawerLayout.CloseDrawer(rlDrawerContent);
            }
            BaseActivity.ShowAlertDialog(Activity);
        }
        /// <summary>
        /// Any exception thrown while starting RepairsActivity is swallowed, and the drawer is not
        /// closed here.
        /// </summary>
        public void OnRepairsTextClicked(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(Application.Context, typeof(IxtaLia.Activities.Content.RepairsActivity));
                StartActivity(intent);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// The setting checked first takes priority over the country. Otherwise IC, ES, MX, NL and
        /// PL each open their own web page, and every other code opens SupportMainActivity. The
        /// choice uses IxtaLialication.Current.CountryCode, not the stored metadata.
        /// </summary>
        public void OnSupportClicked(object sender, EventArgs e)
        {
            if (dlDrawerLayout.IsDrawerOpen(rlDrawerContent))
            {
                dlDrawerLayout.CloseDrawer(rlDrawerContent);
            }
            if (IxtaLialication.Current.AppSettings.isFreshDeskSupportEnabled) {
                Intent intent = new Intent(Application.Context, typeof(IxtaLia.Activities.Content.SupportFreshDeskActivity));
                StartActivity(intent);
            }
            else if (IxtaLialication.Current.CountryCode.Equals("IC"))
            {
                var uri = Android.Net.Uri.Parse("https://ic.shop.example/soporte");
                var intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
            }
            else if (IxtaLialication.Current.CountryCode.Equals("ES"))
            {
                var uri = Android.Net.Uri.Parse("https://es.shop.example/soporte");
                var intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
            }
            else if (IxtaLialication.Current.CountryCode.Equals("MX"))
            {
                var uri = Android.Net.Uri.Parse("https://mx.shop.example/soporte");
                var intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
            }
            else if (IxtaLialication.Current.CountryCode.Equals("NL"))
            {
                var uri = Android.Net.Uri.Parse("https://nl.shop.example/soporte");
                var intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
            }
            else if (IxtaLialication.Current.CountryCode.Equals("PL"))
            {
                var uri = Android.Net.Uri.Parse("https://pl.shop.example/site/support");
                var intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
            }
            else
            {
                Intent intent = new Intent(Application.Context, typeof(IxtaLia.Activities.SupportMainActivity));
                StartActivity(intent);
            }
        }
        /// <summary>
        /// Opens PrivacyPolicyActivity without closing the drawer.
        /// </summary>
        private void OnPrivacyPolicyClicked(object sender, EventArgs e)
        {
            Intent intent = new Intent(Application.Context, typeof(IxtaLia.Activities.Content.PrivacyPolicyActivity));
            StartActivity(intent);
        }
        private void OnCookiePolicyClicked(object sender, EventArgs e)
        {
            Intent intent = new Intent(Intent.ActionView);
            JalteNorMetaData CountryCode = App.Database.GetJalteNorMetaData("CountryCode");
            // Cookie pages use the stored metadata country, while franchise and support use
            // IxtaLialication.Current.CountryCode. The two sources can differ.
            intent.SetData(Android.Net.Uri.Parse("https://" + CountryCode.Value + ".shop.example/policy/cookies"));
            PackageManager packageManager = Android.App.Application.Context.PackageManager;
            // Starts the page only when some app can handle the view intent, so devices without a
            // browser do nothing instead of throwing.
            if (intent.ResolveActivity(packageManager) != null)
            {
                StartActivity(intent);
            }
        }
        public void OnTermsAndConditionsClicked(object sender, EventArgs e)
        {
            if (dlDrawerLayout.IsDrawerOpen(rlDrawerContent))
            {
                dlDrawerLayout.CloseDrawer(rlDrawerContent);
            }
            Intent intent = new Intent(Application.Context, typeof(IxtaLia.Activities.TermsAndConditionsActivity));
            StartActivity(intent);
        }
        /// <summary>
        /// Hands back handling to the host activity.
        /// </summary>
        public void BackButtonClick(object sender, System.EventArgs e)
        {
            Activity.OnBackPressed();
        }
        /// <summary>
        /// Builds an app-store listing link from this app's package name and sends a plain-text
        /// ACTION_SEND intent. The subject and message come from resources, and the link is added
        /// after a newline.
        /// </summary>
        public void ShowShareAppPopup()
        {
            String packageName = Activity.PackageName;
            String url = "https://play.google.com/store/apps/details?id=" + packageName;

            var intent = new Intent(Intent.ActionSend);
            intent.SetType("text/plain");
            intent.PutExtra(Intent.ExtraSubject, Common.GetStringResource(Activity, Resource.String.share_email_subject));
         
            intent.PutExtra(Intent.ExtraText, Common.GetStringResource(Activity, Resource.String.share_email_message) + "\n" + url);
            StartActivity(intent);
        }
        /// <summary>
        /// Uses the same IsBusy guard as StartSync, so repeated taps during a run start nothing.
        /// </summary>
        public void RetryButtonClick(object sender, System.EventArgs e)
        {
            if (!superCatsWorker.IsBusy)
            {
                counter++;
                superCatsWorker.RunWorkerAsync();
            }
        }
        /// <summary>
        /// When ProductInfoActivity.handleOnBackClick is true, NewTask together with ClearTask
        /// clears the existing task, and HomeActivity starts as its root.
        /// </summary>
        public void HomeButtonClick(object sender, System.EventArgs e)
        {
            if (dlDrawerLayout.IsDrawerOpen(rlDrawerContent))
            {
                dlDrawerLayout.CloseDrawer(rlDrawerContent);
            }
            var intent = new Intent(Application.Context, typeof(IxtaLia.Activities.HomeActivity));
            if (ProductInfoActivity.handleOnBackClick == true)
            {
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
            }
           
            StartActivity(intent);
        }
        /// <summary>
        /// Category rows come before the footer rows, so only positions below the category count
        /// open a submenu. Example: with 5 categories, positions 0 to 4 open one, and position 5 is
        /// the first footer. The submenu replaces this fragment in the same container with slide
        /// animations, and the back-stack entry lets Back return here.
        /// </summary>
        public void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            if (e.Position < supercategories.Count)
            {
                SubMenuFragment subMenuFragment = new SubMenuFragment();
                subMenuFragment.countryCode = countryCode;
                subMenuFragment.SCID = supercategories[e.Position].SuperCatId;
                subMenuFragment.SuperCategoryName = supercategories[e.Position].SuperCatFriendlyName;
                AndroidX.Fragment.App.FragmentTransaction transaction = FragmentManager.BeginTransaction();
                transaction.SetCustomAnimations(Resource.Animation.slide_out_right, Resource.Animation.slide_in_left, Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
                transaction.Replace(Id, subMenuFragment);
                transaction.AddToBackStack(Class.Name);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Removes exactly the handlers OnResume added, keeping one subscription per resume.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
            if (imgGoBack != null)
            {
                imgGoBack.Click -= BackButtonClick;
            }
            if (imgHome != null)
            {
                imgHome.Click -= HomeButtonClick;
            }
            if (btnRetry != null)
            {
                btnRetry.Click -= RetryButtonClick;
            }

            if (menuList != null)
            {
                menuList.ItemClick -= OnListItemClick;
            }
        }
        /// <summary>
        /// Starts a fetch only when the worker is idle.
        /// </summary>
        private void StartSync()
        {
            if (!superCatsWorker.IsBusy)
            {
                counter++;
                superCatsWorker.RunWorkerAsync();
            }
        }
        /// <summary>
        /// Writes to the debug log, prefixed with "Menu - ", only when showLog is true.
        /// </summary>
        private void LogData(String message)
        {
            if (showLog)
                Android.Util.Log.Debug("JalteNorBetaLog", "Menu - " + message);
        }
    }
}
