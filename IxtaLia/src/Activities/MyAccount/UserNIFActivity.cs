/*
 * Lets a member view and change their tax number (NIF). On create it looks up the views, builds a
 * non-cancelable wait dialog, reads the user id from the intent, then awaits a member lookup
 * through UserSession.PerformTask and puts the tax id into an edit field. A failed lookup is
 * turned into an error title and subtitle that appear in an error panel, whose refresh button runs
 * the lookup again. The update button checks that the trimmed input is 9 characters, then sends a
 * Member carrying only the id and tax id. On success it shows a toast and closes the screen; a
 * failure shows a snackbar. Both click handlers are attached in OnResume and detached in OnPause.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using IxtaLia.Helpers;
using Google.Android.Material.Snackbar;
using System;
using RalriLin;
using System.Threading.Tasks;
using RalriLin.EntitiesV1;

namespace IxtaLia.Activities.MyAccount
{
    /// <summary>
    /// Locked to portrait, and the soft keyboard starts hidden.
    /// </summary>
    [Activity(Label = "UserNIFActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, WindowSoftInputMode = Android.Views.SoftInput.StateHidden)]
    public class UserNIFActivity : BaseActivity
    {
        TextView subTitleTextView;
        /// <summary>
        /// Holds the tax id; its text is trimmed before it is checked and before it is sent.
        /// </summary>
        EditText nifdEditText;
        /// <summary>
        /// Blocking spinner shown during an update; it is hidden only at the end of the update
        /// handler.
        /// </summary>
        ProgressDialog progressDialog;
        /// <summary>
        /// Inline spinner shown while member details load.
        /// </summary>
        ProgressBar progressBar;
        /// <summary>
        /// Set only by the update handler, with just MemberId and MemberTaxId filled in.
        /// </summary>
        Member memberDetails;
        ErrorLayout errorLayout;
        RelativeLayout mainRelativeLayout;
        /// <summary>
        /// Read from the "userID" intent extra, with 0 when the extra is absent; the same value
        /// goes to both the lookup and the update.
        /// </summary>
        int userId;
        Button UpdateBtn;

        #region Error message Controls 

        Button errorRefreshBtn;
        LinearLayout errorLinearLayout;
        /// <summary>
        /// Main content, hidden when the load error panel is shown.
        /// </summary>
        LinearLayout mainLayout;
        TextView errorTitleTextView;
        TextView errorSubTitleTextView;

        #endregion

        // Activity overrides and initialization 

        protected override int layoutResource => Resource.Layout.user_nif_screen;
        protected override string screenName => "User NIF Screen";

        protected override async
        void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // FindControls must run first, because InitVariables and SetupActivity both use the
            // views it looks up. InitVariables also reads userId, which the load below needs.
            FindControls();
            InitVariables();
            SetupActivity();

            // Populate user's NIF number
            await SetupMemberDetails(this);
        }

        void GetIntentData()
        {
            // A missing extra gives 0, which is then passed to the service unchanged.
            userId = Intent.GetIntExtra("userID", 0);
        }

        void SetupActivity()
        {
            subTitleTextView.Text = Common.GetStringResource(this, Resource.String.nif_screen_subtitle);
        }

        void InitVariables()
        {
            progressDialog = new ProgressDialog(this);
            progressDialog.Indeterminate = false;
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.please_wait_message));
            // Back cannot dismiss the dialog.
            progressDialog.SetCancelable(false);

            errorLayout = new ErrorLayout();

            subTitleTextView.Text = Common.GetStringResource(this, Resource.String.nif_screen_subtitle);

            // The refresh button is tinted only on API 21 and above.
            if (((int)Android.OS.Build.VERSION.SdkInt) >= 21)
            {
                errorRefreshBtn.Background.SetColorFilter(Android.Graphics.Color.ParseColor("#63A0FC"), Android.Graphics.PorterDuff.Mode.SrcIn);
            }

            // User id from the intent
            GetIntentData();
        }
        
        void FindControls()
        {
            subTitleTextView = FindViewById<TextView>(Resource.Id.subTitleTextView);
            UpdateBtn = FindViewById<Button>(Resource.Id.updateBtn);
            nifdEditText = FindViewById<EditText>(Resource.Id.nifEditText);
            progressBar = FindViewById<ProgressBar>(Resource.Id.progressbar);
            errorLinearLayout = FindViewById<LinearLayout>(Resource.Id.errorComponent);
            mainLayout = FindViewById<LinearLayout>(Resource.Id.mainLinearLayout);
            mainRelativeLayout = FindViewById<RelativeLayout>(Resource.Id.relativeParentLayout);
            errorTitleTextView = FindViewById<TextView>(Resource.Id.error_title);
            errorSubTitleTextView = FindViewById<TextView>(Resource.Id.error_subtitle);
            errorRefreshBtn = FindViewById<Button>(Resource.Id.errorLayoutRefreshBtn);

            // The error panel stays hidden until a load fails.
            errorLinearLayout.Visibility = Android.Views.ViewStates.Gone;
        }

        /// <summary>
        /// Gets member details from the web service. Data is partially used.
        /// This method takes just the member tax id to the screen.
        /// </summary>
        async Task SetupMemberDetails(Activity activity)
        {
            // errorSubtitle doubles as the error flag: the finally block opens the error panel
            // only when a catch has set a non-empty subtitle. On success both stay "", so only the
            // progress bar is hidden.
            string errorTitle = "";
            string errorSubtitle = "";
            try
            {
                progressBar.Visibility = Android.Views.ViewStates.Visible;
                mainLayout.Visibility = Android.Views.ViewStates.Visible;
                UpdateBtn.Visibility = Android.Views.ViewStates.Visible;

                // When the result is null, no field is filled and no error panel appears, so the
                // edit field keeps whatever text it had.
                var member = await UserSession.PerformTask("GetMemberDetails", userId, this);

                if (member != null)
                {
                    // All fields are copied across, but only MemberTaxId is read afterwards.
                    var memberDetails = new RalriLin.Helpers.Models.Member
                    {
                        MemberId = member.MemberId,
                        FirstName = member.FirstName,
                        Surname = member.Surname,
                        Email = member.Email,
                        BranchKey = member.BranchKey,
                        SubscribeEmail = member.SubscribeEmail,
                        SubscribeMobile = member.SubscribeMobile,
                        Suspended = member.Suspended,
                        Cancelled = member.Cancelled,
                        Banned = member.Banned,
                        Address = member.Address,
                        MemberTitleId = member.TitleId,
                        MemberTitle = member.Title,
                        MemberTaxId = member.MemberTaxId,
                    };

                    RunOnUiThread(() => 
                    {
                        nifdEditText.Visibility = Android.Views.ViewStates.Visible;
                        UpdateBtn.Visibility = Android.Views.ViewStates.Visible;
                        nifdEditText.Text = memberDetails.MemberTaxId;
                    }); 
                }
            }
            catch (System.TimeoutException)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.error_title);
                errorSubtitle = Common.GetStringResource(this, Resource.String.information_retrieving_error_message);
            }
            catch (System.Net.WebException ex)
            {
                // The title depends on connectivity. With no internet it stays the connection
                // title with a no-connection subtitle; when connected, both are replaced by the
                // generic error title and a retrieval message.
                errorTitle = Common.GetStringResource(this, Resource.String.connection_error_title);

                // Check connection for noConnection
                if (!await Common.IsConnectedToInternet())
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.no_internet_connection);
                }
                else
                {
                    errorTitle = Common.GetStringResource(this, Resource.String.error_title);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.information_retrieving_error_message2);
                }
            }
            catch (ApplicationException ex)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.error_title);
                // The exception text is shown as is; an empty message leaves errorSubtitle empty,
                // so no error panel is shown.
                errorSubtitle = ex.Message;
            }
            catch (Exception ex)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.error_title);
                errorSubtitle = Common.GetStringResource(this, Resource.String.opps_we_have_encountered_a_problem);
            }
            finally
            {
                // This runs on every path, so the progress bar is always hidden once the load
                // ends, whether it succeeded or failed.
                RunOnUiThread(() =>
                {
                    if (!string.IsNullOrEmpty(errorSubtitle))
                    {
                        errorTitleTextView.Text = errorTitle;
                        errorSubTitleTextView.Text = errorSubtitle;

                        // The error views are handed to errorLayout each time an error is shown.
                        errorLayout.MainErrorLayout = errorLinearLayout;
                        errorLayout.ProgressBar = progressBar;
                        errorLayout.ErrorTitle = errorTitleTextView;
                        errorLayout.ErrorSubTitle = errorSubTitleTextView;

                        errorLayout.MainErrorLayout.Visibility = Android.Views.ViewStates.Visible;
                        mainLayout.Visibility = Android.Views.ViewStates.Gone;
                        UpdateBtn.Visibility = Android.Views.ViewStates.Gone;
                    }

                    progressBar.Visibility = Android.Views.ViewStates.Gone;
                });
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            if (UpdateBtn != null) 
            {
                // Attaching here and detaching in OnPause keeps each handler subscribed once, even
                // across repeated resumes.
                UpdateBtn.Click += OnUpdateButtonClickAsync;
            }

            if (errorRefreshBtn != null)
            {
                errorRefreshBtn.Click += OnRefreshButtonClick;
            }
        }

        async
        void OnUpdateButtonClickAsync(object sender, EventArgs e)
        {
            HideKeyboard(subTitleTextView);

            string snackBarText = "";
            // When validation fails, nothing is sent; the validator has already shown its own
            // toast.
            if (validateInputField())
            {
                try
                {
                    RunOnUiThread(() =>
                    {
                        progressDialog.Show();
                    });

                    // Only the id and the trimmed tax id are set; every other Member field keeps
                    // its default.
                    memberDetails = new Member()
                    {
                        MemberId = userId,
                        MemberTaxId = nifdEditText.Text.Trim(),
                    };

                    // Update the members details
                    UpdateMemberParms parms = new UpdateMemberParms
                    {
                        Member = memberDetails
                    };

                    // The result is tested as a bool. True shows a toast and leaves the screen;
                    // false shows no message, hides the dialog and keeps the user here.
                    var fetchUserDetails = await UserSession.PerformTask("UpdateMemberDetails", parms, this);

                    if (fetchUserDetails) 
                    {
                        Common.ShowToast(this, Common.GetStringResource(this, Resource.String.update_acc_success_message), ToastLength.Short);
                        OnBackPressed();
                        Finish();
                    }

                }
                catch (System.TimeoutException)
                {
                    snackBarText = Common.GetStringResource(this, Resource.String.information_retrieving_error_message);
                    // An indefinite snackbar stays on screen until its dismiss action calls
                    // Common.HideSnackBar.
                    Snackbar.Make(subTitleTextView, snackBarText, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.dismiss_snackbar_message), (v) =>
                    {
                        Common.HideSnackBar();
                    }).Show();
                }
                catch (System.Net.WebException ex)
                {
                    // Check connection for noConnection
                    if (await CheckNetworkConnection() == true)
                    {
                        snackBarText = Common.GetStringResource(this, Resource.String.connection_error_message);
                        Snackbar.Make(subTitleTextView, snackBarText, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.dismiss_snackbar_message), (v) =>
                        {
                            Common.HideSnackBar();
                        }).Show();
                    }
                }
                catch (ApplicationException ex)
                {
                    snackBarText = ex.Message;

                    Snackbar.Make(subTitleTextView, snackBarText, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.dismiss_snackbar_message), (v) =>
                    {
                        Common.HideSnackBar();
                    }).Show();
                }
                catch (Exception ex)
                {
                    snackBarText = Common.GetStringResource(this, Resource.String.opps_we_have_encountered_a_problem);
                    Snackbar.Make(subTitleTextView, snackBarText, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.dismiss_snackbar_message), (v) =>
                    {
                        Common.HideSnackBar();
                    }).Show();
                }

                // Runs after every outcome, including success, where Finish has already been
                // called.
                RunOnUiThread(() =>
                {
                    if (progressDialog != null && progressDialog.IsShowing)
                    {
                        progressDialog.Hide();
                    }
                });
            }
        }

        protected override void OnPause()
        {
            base.OnPause();

            if (UpdateBtn != null)
            {
                // Mirrors OnResume so that a paused screen holds no click handlers.
                UpdateBtn.Click -= OnUpdateButtonClickAsync;
            }

            if (errorRefreshBtn != null)
            {
                errorRefreshBtn.Click -= OnRefreshButtonClick;
            }
        }

        public
        async void OnRefreshButtonClick(object sender, EventArgs e)
        {
            // Hides the panel before reloading; SetupMemberDetails shows the main layout and
            // progress bar again.
            errorLinearLayout.Visibility = Android.Views.ViewStates.Gone;
            await SetupMemberDetails(this);
        }

        bool validateInputField() 
        {
            bool isValid = false;

            // The input is trimmed first, so text made only of spaces counts as empty and gets the
            // mandatory-field toast. For example, " 123456789 " trims to 9 characters and passes,
            // while "12345678" gets the length toast.
            if (!string.IsNullOrEmpty(nifdEditText.Text.Trim()))
            {
                // NIF has to be 9 characters long
                if (nifdEditText.Text.Trim().Length != 9)
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.nif_minimum_length_message), ToastLength.Short);
                    isValid = false;
                }
                else
                {
                    isValid = true;
                }
            }
            else
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.nif_mandatory_field), ToastLength.Short);
                isValid = false;
            }

            // Returns true only when the trimmed text is exactly 9 characters; any character is
            // accepted.
            return isValid;
        }
    }
}
