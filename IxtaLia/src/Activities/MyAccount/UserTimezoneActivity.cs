/*
 * Lets a member choose a timezone from a spinner and save it to their account. When the screen is
 * created, a background worker loads the member record and the app-wide timezone list, filling
 * that cache from UserRepository when it is empty. It then fills the spinner with the member's
 * current zone selected. A second worker sends the chosen zone through UserSession when Update is
 * pressed. Both workers share the member field, the timezone cache and the spinner selection, so
 * the update depends on the load having finished. Load failures show an error layout with a
 * refresh button; save failures show a snackbar.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using RalriLin;
using System.ComponentModel;
using IxtaLia.Adapters;
using IxtaLia.Helpers;
using Android.Views;
using RalriLin.RepositoriesV1;
using System.Collections.Generic;
using System.Threading.Tasks;
using RalriLin.EntitiesV1.Members;
using Android.Content;
using System.Net;
using Google.Android.Material.Snackbar;

namespace IxtaLia.Activities.MyAccount
{
    /// <summary>
    /// NoHistory keeps this screen off the back stack once the user leaves it. The hidden soft
    /// input keeps the keyboard closed when the screen opens.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true, WindowSoftInputMode = SoftInput.StateHidden)]
    public class UserTimezoneActivity : BaseActivity
    {
        #region NAME: FIELDS AND DELEGATES

        /// <summary>
        /// Runs UpdateUserDetails when Update is pressed.
        /// </summary>
        private BackgroundWorker updateBackgroundWorker;
        /// <summary>
        /// Runs SetTimeZones when the screen starts and again on each error refresh.
        /// </summary>
        private BackgroundWorker getTimezonesWorker;
        private TextView subTitleTextView;
        private ProgressBar progressBar;
        /// <summary>
        /// A modal dialog shown while the update call runs; the user cannot cancel it.
        /// </summary>
        ProgressDialog progressDialog;
        private Spinner spTimezones;
        private Button btnUpdate;

        // Error dialog variable and controls
        private ErrorLayout errorLayout;
        /// <summary>
        /// These views are grouped into errorLayout in SetupActivity and shown by
        /// Common.HandlePostErrorState.
        /// </summary>
        private LinearLayout errorLinearLayout;
        private TextView errorTitleTextView;
        private TextView errorSubTitleTextView;
        private Button errorRefreshBtn;

        /// <summary>
        /// Taken from the userID intent extra, or 0 when that extra is missing; it is used to fetch
        /// the member.
        /// </summary>
        int userId;
        /// <summary>
        /// Set by SetTimeZones. UpdateUserDetails reads its id and current timezone.
        /// </summary>
        Member member;
        #endregion
        #region NAME: SCREEN EVENTS 
        protected override int layoutResource => Resource.Layout.user_detail_timezone;

        protected override string screenName => "User Manage Timezone Screen";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            FindControls();
            InitVariables();
            SetupActivity();
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Removing the handlers here and adding them in OnResume keeps exactly one handler per
            // button while the screen is in front, so repeated pause and resume cycles do not
            // stack handlers.
            btnUpdate.Click -= UpdateTimeZone;
            errorRefreshBtn.Click -= RetrySetTimezeons;
        }

        protected override void OnResume()
        {
            base.OnResume();
            btnUpdate.Click += UpdateTimeZone;
            errorRefreshBtn.Click += RetrySetTimezeons;
        }

        #endregion

        #region NAME: UI EVENT HANDLERS

        private void RetrySetTimezeons(object sender, EventArgs e)
        {
            // The IsBusy check avoids calling RunWorkerAsync on a worker that is still running,
            // which would throw.
            if (!getTimezonesWorker.IsBusy)
            {
                getTimezonesWorker.RunWorkerAsync();
            }
        }

        private void UpdateTimeZone(object sender, EventArgs e)
        {
            // The same guard, applied to the update worker.
            if (!updateBackgroundWorker.IsBusy)
            {
                updateBackgroundWorker.RunWorkerAsync();
            }
        }

        #endregion

        #region NAME: METHODS AND EVENT HANDLERS

        private void FindControls()
        {
            subTitleTextView = FindViewById<TextView>(Resource.Id.tvSubtitle);
            progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
            spTimezones = FindViewById<Spinner>(Resource.Id.spTimezone);
            btnUpdate = FindViewById<Button>(Resource.Id.btnUpdate);

            // Error dialog controls
            errorLinearLayout = FindViewById<LinearLayout>(Resource.Id.errorLinearLayout);
            errorTitleTextView = FindViewById<TextView>(Resource.Id.errorTitleTextView);
            errorSubTitleTextView = FindViewById<TextView>(Resource.Id.errorSubTitleTextView);
            errorRefreshBtn = FindViewById<Button>(Resource.Id.errorRefreshBtn);
        }

        private void InitVariables()
        {
            progressDialog = new ProgressDialog(this);
            progressDialog.Indeterminate = false;
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.label_wait_while_updating));
            progressDialog.SetCancelable(false);

            // Created here; its views are attached at the end of SetupActivity.
            errorLayout = new ErrorLayout();
        }

        private void SetupActivity()
        {
            subTitleTextView.Text = Common.GetStringResource(this, Resource.String.menu_timezone);
            // Read before the load worker starts, because SetTimeZones passes it to
            // GetMemberDetails.
            userId = Intent.GetIntExtra("userID", 0);

            if ((int)Build.VERSION.SdkInt >= 21)
            {
                // Tints the refresh button's background, on API level 21 and up only.
                errorRefreshBtn.Background.SetColorFilter(Color.ParseColor("#63A0FC"), PorterDuff.Mode.SrcIn);
            }

            updateBackgroundWorker = new BackgroundWorker();
            updateBackgroundWorker.WorkerSupportsCancellation = false;
            getTimezonesWorker = new BackgroundWorker();
            getTimezonesWorker.WorkerSupportsCancellation = false;
            // Both workers share one empty completion handler, and all UI changes happen inside
            // the DoWork handlers.
            updateBackgroundWorker.DoWork += UpdateUserDetails;
            updateBackgroundWorker.RunWorkerCompleted += RunWorkerCompleted;
            getTimezonesWorker.DoWork += SetTimeZones;
            getTimezonesWorker.RunWorkerCompleted += RunWorkerCompleted;

            if (!getTimezonesWorker.IsBusy)
            {
                getTimezonesWorker.RunWorkerAsync();
            }

            // Error dialog
            errorLayout.MainErrorLayout = errorLinearLayout;
            errorLayout.ProgressBar = progressBar;
            errorLayout.ErrorTitle = errorTitleTextView;
            errorLayout.ErrorSubTitle = errorSubTitleTextView;
        }

        /// <summary>
        /// Runs as the update worker's DoWork. Its code runs off the UI thread, so every view
        /// change goes through RunOnUiThread.
        /// </summary>
        private async void UpdateUserDetails(object sender, DoWorkEventArgs e)
        {
            string errorTitle = "";
            string errorSubtitle = "";

            // If the selected zone matches the member's current one, no request is sent and the
            // screen simply closes.
            if (IxtaLialication.Current.timeZones[spTimezones.SelectedItemPosition].TimezoneId == member.TimezoneId)
            {
                RunOnUiThread(() => { OnBackPressed(); });
                return;
            }

            // Only the member id and the new timezone id, converted to a string, are sent.
            UpdateMemberParms memberParams = new UpdateMemberParms()
            {
                Member = new Member()
                {
                    MemberId = member.MemberId,
                    Timezone = IxtaLialication.Current.timeZones[spTimezones.SelectedItemPosition].TimezoneId.ToString()
                }
            };

            progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.label_wait_while_updating));
            RunOnUiThread(() => { progressDialog.Show(); });

            try
            {
                // The result is cast to bool, and true means the change was saved.
                object resp = await UserSession.PerformTask("UpdateMemberDetails", memberParams, this);
                if ((bool)resp == true)
                {
                    // On success a toast is shown, the dialog is dismissed unless the activity is
                    // finishing, and the screen closes.
                    RunOnUiThread(() =>
                    {
                        Common.ShowToast(this, Common.GetStringResource(this, Resource.String.success_timezoneUpdated), ToastLength.Short);

                        if (!IsFinishing)
                        {
                            if (progressDialog != null)
                            {
                                progressDialog.Dismiss();
                            }
                        }
                        OnBackPressed();
                    });
                }
                else
                {
                    // A false result falls through to the snackbar below with a generic update
                    // error.
                    errorTitle = Common.GetStringResource(this, Resource.String.error_update_message_attribute);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.error_message_updateattribute);
                }
            }
            catch (TimeoutException)
            {
                // Timeouts get their own subtitle text.
                errorTitle = Common.GetStringResource(this, Resource.String.error_update_message_attribute);
                errorSubtitle = Common.GetStringResource(this, Resource.String.error_update_message);
            }
            catch (WebException we)
            {
                // A WebException is reported according to current connectivity: online gives a
                // general error text, offline gives the network message.
                errorTitle = Common.GetStringResource(this, Resource.String.network_error);
                if (await Common.IsConnectedToInternet())
                {
                    errorTitle = Common.GetStringResource(this, Resource.String.error_update_message_attribute);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.error_message_text);
                }
                else
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.error_message_network);
                }
            }
            catch (ApplicationException apps)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.error_update_message_attribute);
                // The exception's own message is shown; if that message is empty, errorSubtitle
                // stays empty and no snackbar appears.
                errorSubtitle = apps.Message;
            }
            catch (Exception ex)
            {
                // Any other failure shows the generic update message.
                errorTitle = Common.GetStringResource(this, Resource.String.error_update_message_attribute);
                errorSubtitle = Common.GetStringResource(this, Resource.String.error_message_updateattribute);
            }

            // Only a non-empty subtitle signals failure; the success path and the same-zone
            // shortcut never set it.
            if (!string.IsNullOrEmpty(errorSubtitle))
            {
                RunOnUiThread(() =>
                {
                    if (!IsFinishing)
                    {
                        if (progressDialog != null)
                        {
                            progressDialog.Dismiss();
                        }
                    }
                    Snackbar snack = Snackbar.Make(spTimezones, errorSubtitle, Snackbar.LengthIndefinite)
                    .SetAction(Common.GetStringResource(this, Resource.String.retry), (v) =>
                    {
                        // The action only calls Common.HideSnackBar, so saving again needs another
                        // Update press.
                        Common.HideSnackBar();
                    });
                    snack.Show();
                });
            }
        }

        /// <summary>
        /// Runs as the load worker's DoWork. It shows the progress bar, loads the data and fills
        /// the spinner, or switches to the error layout on failure.
        /// </summary>
        private async void SetTimeZones(object sender, DoWorkEventArgs e)
        {
            string errorTitle = "";
            string errorSubtitle = "";

            // Hides any earlier error and the spinner, so a retry starts again from the loading
            // state.
            RunOnUiThread(() =>
            {
                progressBar.Visibility = ViewStates.Visible;
                spTimezones.Visibility = ViewStates.Gone;
                errorLayout.MainErrorLayout.Visibility = ViewStates.Gone;
            });

            try
            {
                // Only AU and MX load anything. For other codes the try block does nothing, so the
                // progress bar stays visible and the spinner stays hidden.
                if (IxtaLialication.Current.CountryCode == "AU" || IxtaLialication.Current.CountryCode == "MX")
                {
                    member = (Member)await UserSession.PerformTask("GetMemberDetails", userId, this);

                    // The timezone list is cached app-wide and fetched only when absent, so later
                    // visits reuse it.
                    if (IxtaLialication.Current.timeZones == null)
                    {
                        await GetTimeZones();
                    }

                    if (IxtaLialication.Current.timeZones != null)
                    {
                        // One spinner entry per cached timezone, keeping its id and display name.
                        List<SpinnerValue> HearFromList = new List<SpinnerValue>();
                        foreach (var t in IxtaLialication.Current.timeZones)
                        {
                            HearFromList.Add(new SpinnerValue { Id = t.TimezoneId, Name = t.TimezoneName });
                        }

                        SpinnerAdapter hearFromAdapter = new SpinnerAdapter(this, HearFromList);
                        // Finds the index of the member's zone. With zones A, B, C and the member
                        // on B, the loop stops at 1. With no match, position reaches Count (3) and
                        // is reset to 0, so the first zone is selected.
                        int position = 0;
                        for (int i = 0; i < HearFromList.Count; i++)
                        {
                            if (HearFromList[i].Id == member.TimezoneId)
                            {
                                break;
                            }
                            position++;
                        }
                        if (position == HearFromList.Count)
                        {
                            position = 0;
                        }

                        // The adapter and selection must be set on the UI thread. The update
                        // button is shown and enabled only once the list is ready.
                        RunOnUiThread(() =>
                        {
                            spTimezones.Adapter = hearFromAdapter;
                            spTimezones.SetSelection(position);
                            spTimezones.Visibility = ViewStates.Visible;
                            progressBar.Visibility = ViewStates.Gone;
                            btnUpdate.Visibility = ViewStates.Visible;
                            btnUpdate.Enabled = true;
                            btnUpdate.SetBackgroundResource(Resource.Drawable.air_force_blue_buttons);
                        });
                    }
                }
            }
            catch (TimeoutException)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.error_update_message_attribute);
                errorSubtitle = Common.GetStringResource(this, Resource.String.error_update_message);
            }
            catch (WebException we)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.network_error);
                if (await Common.IsConnectedToInternet())
                {
                    errorTitle = Common.GetStringResource(this, Resource.String.network_error);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.error_message_text);
                }
                else
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.error_message_network);
                }
            }
            catch (ApplicationException apps)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.error_update_message_attribute);
                errorSubtitle = apps.Message;
            }
            catch (Exception ex)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.error_update_message_attribute);
                errorSubtitle = Common.GetStringResource(this, Resource.String.error_message_updateattribute);
            }

            // Any failure hides the spinner, button and progress bar and shows the error layout,
            // whose refresh button runs this worker again.
            if (!string.IsNullOrEmpty(errorSubtitle))
            {
                RunOnUiThread(() =>
                {
                    spTimezones.Visibility = ViewStates.Gone;
                    btnUpdate.Visibility = ViewStates.Gone;
                    progressBar.Visibility = ViewStates.Gone;
                    Common.HandlePostErrorState(errorLayout, errorTitle, errorSubtitle);
                });
            }
        }

        private async Task GetTimeZones()
        {
            try
            {
                // Stores the fetched list in the shared cache that both handlers read.
                IxtaLialication.Current.timeZones = await UserRepository.GetTimeZones();
            }
            catch (Exception ex)
            {
                // Clearing the cache on failure makes the next retry fetch again. Rethrowing lets
                // SetTimeZones show the matching error.
                IxtaLialication.Current.timeZones = null;
                throw;
            }
        }

        /// <summary>
        /// Does nothing; both workers finish their UI work inside DoWork.
        /// </summary>
        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }
        #endregion
    }
}
