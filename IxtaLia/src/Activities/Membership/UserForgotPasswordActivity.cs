/*
 * Sends a password reset request for one e-mail address. The address is checked locally and sent
 * through UserRepository.ForgotPassword, and after a success a message is shown and the send
 * button is disabled. Errors leave the form usable and appear in a snackbar.
 */
using System;
using System.Net;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Snackbar;
using IxtaLia.Helpers;
using RalriLin.RepositoriesV1;

namespace IxtaLia.Activities.Membership
{
    /// <summary>
    /// Opened from the sign-in form. The shop e-mails a password reset link to the address given;
    /// the user then signs in again with the new password.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateVisible)]
    public class UserForgotPasswordActivity : BaseActivity
    {
        TextView subTitleTextView;
        EditText emailEditText;
        TextView messageTextView;
        Button sendBtn;
        ProgressDialog progressDialog;

        protected override int layoutResource => Resource.Layout.forgot_password_screen;
        protected override string screenName => "Forgot Password Screen";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            subTitleTextView = FindViewById<TextView>(Resource.Id.subTitleTextView);
            emailEditText = FindViewById<EditText>(Resource.Id.emailEditText);
            messageTextView = FindViewById<TextView>(Resource.Id.messageTextView);
            sendBtn = FindViewById<Button>(Resource.Id.sendBtn);

            progressDialog = new ProgressDialog(this);
            progressDialog.SetMessage(GetResource(Resource.String.please_wait_message));
            progressDialog.SetCancelable(false);

            subTitleTextView.Text = GetResource(Resource.String.forgot_password);
            // The confirmation line stays hidden until a request succeeds.
            messageTextView.Visibility = ViewStates.Gone;
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Attached on resume and removed on pause, so only one handler is live while the
            // screen is visible.
            sendBtn.Click += OnSendButtonClick;
        }

        protected override void OnPause()
        {
            base.OnPause();
            sendBtn.Click -= OnSendButtonClick;
        }

        async void OnSendButtonClick(object sender, EventArgs e)
        {
            HideKeyboard(emailEditText);
            string email = emailEditText.Text.Trim();
            // Surrounding whitespace is trimmed first. An invalid address stops here with a toast
            // and no server call.
            if (!Common.isValidEmail(email))
            {
                Common.ShowToast(this, GetResource(Resource.String.forgot_password_invalid_email), ToastLength.Short);
                return;
            }

            string errorText = "";
            progressDialog.Show();
            try
            {
                // A false result sets nothing, so the form stays as it was with no message.
                if (await UserRepository.ForgotPassword(email))
                {
                    messageTextView.Text = GetResource(Resource.String.forgot_password_link_sent);
                    messageTextView.Visibility = ViewStates.Visible;
                    // Disabled after success and never enabled again here, so only one link can be
                    // requested per visit to this screen.
                    sendBtn.Enabled = false;
                }
            }
            catch (TimeoutException)
            {
                errorText = GetResource(Resource.String.information_retrieving_error_message);
            }
            catch (WebException)
            {
                // The connection error is set only when CheckNetworkConnection returns true;
                // otherwise no snackbar follows.
                if (await CheckNetworkConnection())
                {
                    errorText = GetResource(Resource.String.forgotPasswordApiConnectionError);
                }
            }
            catch (ApplicationException ex)
            {
                // Shown with the exception's own message.
                errorText = ex.Message;
            }
            catch (Exception ex)
            {
                // Only unexpected exceptions are tracked.
                Common.TrackError(ex);
                errorText = GetResource(Resource.String.opps_we_have_encountered_a_problem);
            }
            // Hides the spinner in every handled case, since each catch only sets text.
            progressDialog.Hide();

            if (!string.IsNullOrEmpty(errorText))
            {
                Snackbar.Make(subTitleTextView, errorText, Snackbar.LengthIndefinite).SetAction(GetResource(Resource.String.dismiss_snackbar_message), (v) =>
                {
                    Common.HideSnackBar();
                }).Show();
            }
        }
    }
}
