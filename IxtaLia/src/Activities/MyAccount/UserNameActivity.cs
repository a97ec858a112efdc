/*
 * Lets the member edit first name and surname, prefilled from the starting intent's "userFname"
 * and "userSurname" extras, and shows the title without letting it change. The update button trims
 * both names and rejects any that fail IsValidName. It then sends an UpdateMemberDetails task with
 * the member id and the two names while a non-cancelable progress dialog is up. On success the
 * names and the unchanged title go back as the activity result and the screen closes. On failure
 * the caught exception becomes a message in a snackbar that stays until dismissed.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Snackbar;
using IxtaLia.Helpers;

namespace IxtaLia.Activities.MyAccount
{
    /// <summary>
    /// Changes the member's first name and surname. MyAccountActivity starts it for a result and
    /// reads the new names back under "fname", "surname" and "usetTitle".
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateHidden)]
    public class UserNameActivity : BaseActivity
    {
        TextView subTitleTextView;
        TextView titleTextView;
        EditText firstNameEditText;
        EditText surnameEditText;
        Button updateBtn;
        ProgressDialog progressDialog;
        /// <summary>
        /// Read from the "userID" extra and sent as MemberId unchanged; 0 when the starter sends
        /// none.
        /// </summary>
        int userId;
        /// <summary>
        /// Kept so it can be returned under "usetTitle" even though this screen never edits it.
        /// </summary>
        string userTitle;

        protected override int layoutResource => Resource.Layout.user_name_screen;
        protected override string screenName => "User Name Screen";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            subTitleTextView = FindViewById<TextView>(Resource.Id.subTitleTextView);
            titleTextView = FindViewById<TextView>(Resource.Id.titleTextView);
            firstNameEditText = FindViewById<EditText>(Resource.Id.firstNameEditText);
            surnameEditText = FindViewById<EditText>(Resource.Id.surnameEditText);
            updateBtn = FindViewById<Button>(Resource.Id.updateBtn);

            progressDialog = new ProgressDialog(this);
            progressDialog.SetMessage(GetResource(Resource.String.please_wait_message));
            // Not cancelable, so the dialog stays up until the update call returns and Hide runs.
            progressDialog.SetCancelable(false);

            userId = Intent.GetIntExtra("userID", 0);
            userTitle = Intent.GetStringExtra("userTitle");
            subTitleTextView.Text = GetResource(Resource.String.name_screen_subtitle);
            firstNameEditText.Text = Intent.GetStringExtra("userFname");
            surnameEditText.Text = Intent.GetStringExtra("userSurname");

            // The title is shown as it is; only the names are edited here.
            if (IxtaLialication.Current.AppSettings.IsMemberTitleEnabled && !string.IsNullOrEmpty(userTitle))
            {
                titleTextView.Text = userTitle;
                titleTextView.Visibility = ViewStates.Visible;
            }
            else
            {
                titleTextView.Visibility = ViewStates.Gone;
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Subscribed here and removed in OnPause, so a screen resumed several times still has
            // one handler, and taps while paused do nothing.
            updateBtn.Click += OnUpdateButtonClick;
        }

        protected override void OnPause()
        {
            base.OnPause();
            updateBtn.Click -= OnUpdateButtonClick;
        }

        async void OnUpdateButtonClick(object sender, EventArgs e)
        {
            HideKeyboard(subTitleTextView);
            // Trimming first means a name of only spaces becomes empty and fails IsValidName.
            string firstName = firstNameEditText.Text.Trim();
            string surname = surnameEditText.Text.Trim();
            if (!IsValidName(firstName) || !IsValidName(surname))
            {
                Common.ShowToast(this, GetResource(Resource.String.name_invalid_message), ToastLength.Short);
                return;
            }

            // Stays empty on success and whenever no catch sets it; in that case no snackbar is
            // shown.
            string snackBarText = "";
            progressDialog.Show();
            try
            {
                var parms = new UpdateMemberParms
                {
                    Member = new RalriLin.Member { MemberId = userId, FirstName = firstName, Surname = surname }
                };
                // Only the id and the two names are set on the member that is sent.
                bool updated = await UserSession.PerformTask("UpdateMemberDetails", parms, this);
                if (updated)
                {
                    Common.ShowToast(this, GetResource(Resource.String.update_acc_success_message), ToastLength.Short);
                    var data = new Intent();
                    data.PutExtra("fname", firstName);
                    data.PutExtra("surname", surname);
                    data.PutExtra("usetTitle", userTitle);
                    SetResult(Result.Ok, data);
                    Finish();
                }
            }
            catch (TimeoutException)
            {
                snackBarText = GetResource(Resource.String.information_retrieving_error_message);
            }
            catch (WebException)
            {
                // When CheckNetworkConnection returns false the text stays empty, so only a true
                // result leads to the connection error snackbar.
                if (await CheckNetworkConnection())
                {
                    snackBarText = GetResource(Resource.String.connection_error_message);
                }
            }
            catch (ApplicationException ex)
            {
                // ApplicationException messages are shown to the member as they are.
                snackBarText = ex.Message;
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
                snackBarText = GetResource(Resource.String.opps_we_have_encountered_a_problem);
            }
            // Runs on every path, including after Finish on success.
            progressDialog.Hide();

            if (!string.IsNullOrEmpty(snackBarText))
            {
                Snackbar.Make(subTitleTextView, snackBarText, Snackbar.LengthIndefinite).SetAction(GetResource(Resource.String.dismiss_snackbar_message), (v) =>
                {
                    Common.HideSnackBar();
                }).Show();
            }
        }

        bool IsValidName(string name)
        {
            // An empty name fails before the regex is tried; otherwise the pattern from
            // Common.GetValidNameRegex decides.
            return !string.IsNullOrEmpty(name) && Regex.IsMatch(name, Common.GetValidNameRegex());
        }
    }
}
