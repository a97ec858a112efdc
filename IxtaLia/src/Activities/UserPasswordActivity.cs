/*
 * Lets a signed-in user change their password. OnCreate binds the controls, builds a spinner
 * dialog and reads the user id and email from the launching intent. The update button handler is
 * attached in OnResume and removed in OnPause. A click runs local validation, then UpdatePassword
 * sends the old and new passwords through UserSession.PerformTask. On a truthy result it revokes
 * the token, clears the stored session and checkout data, closes this screen and the account
 * screen, and opens sign-in. Failures appear as indefinite snackbars, with the message chosen by
 * exception type.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using IxtaLia.Helpers;
using RalriLin;
using Google.Android.Material.Snackbar;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace IxtaLia.Activities
{
    /// <summary>
    /// AdjustPan keeps the window size and pans the content, so the focused password field stays
    /// visible above the soft keyboard.
    /// </summary>
    [Activity(Label = "UserPasswordActivity", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class UserPasswordActivity : BaseActivity
    {
        TextView subTitleTextView;
        EditText currentPasswordEditText, newPasswordEditText, confirmNewPasswordEditText;
        ProgressDialog progressDialog;
        Button updateBtn;
        int userID;
        String emailID;

        protected override int layoutResource => Resource.Layout.user_password;

        protected override string screenName => "User Password Screen";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Order matters: SetupActivity writes to subTitleTextView, so FindControls must run
            // first. The dialog must exist before any click can show it.
            FindControls();
            InitVariables();
            SetupActivity();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Each subscription in OnResume is paired with an unsubscription in OnPause. Repeated
            // pause/resume cycles therefore never leave two handlers attached, which would send
            // the update twice per click.
            if (updateBtn != null) updateBtn.Click += OnUpdateBtnClick;
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (updateBtn != null) updateBtn.Click -= OnUpdateBtnClick;
        }

        private void FindControls()
        {
            updateBtn = FindViewById<Button>(Resource.Id.updateBtn);
            subTitleTextView = FindViewById<TextView>(Resource.Id.subTitleTextView);
            currentPasswordEditText = FindViewById<EditText>(Resource.Id.currentPasswordEditText);
            newPasswordEditText = FindViewById<EditText>(Resource.Id.newPasswordEditText);
            confirmNewPasswordEditText = FindViewById<EditText>(Resource.Id.confirmNewPasswordEditText);
        }

        private void InitVariables()
        {
            progressDialog = new ProgressDialog(this);
            progressDialog.Indeterminate = false;
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.loading));
            // A non-cancelable dialog keeps the user from dismissing the spinner while the request
            // is still running.
            progressDialog.SetCancelable(false);
        }

        private void SetupActivity()
        {
            subTitleTextView.Text = Common.GetStringResource(this, Resource.String.subText);
            GetIntentData();
        }

        private void GetIntentData()
        {
            // If the intent lacks the extras, userID falls back to 0 and emailID is null; both are
            // passed on unchanged.
            userID = Intent.GetIntExtra("userID", 0);
            emailID = Intent.GetStringExtra("email");
        }

        /// <summary>
        /// This is async void because it is an event handler. UpdatePassword catches its own
        /// exceptions, so none escape here.
        /// </summary>
        private async void OnUpdateBtnClick(object sender, EventArgs e)
        {
            if (ValidatePasswordField())
            {
                // UserDetail carries only the id and the new password; the current password
                // travels as a separate argument.
                UserDetail userDetail = new UserDetail
                {
                    ID = userID,
                    Password = newPasswordEditText.Text
                };

                await UpdatePassword(userDetail, currentPasswordEditText.Text, emailID);
            }
        }

        /// <summary>
        /// Sends "RevokeToken" with no parameters. Any failure is shown as a snackbar and
        /// swallowed, so the caller goes on to clear the local session either way.
        /// </summary>
        private async Task revokeToken()
        {
            string message = "";
            try
            {
                await UserSession.PerformTask("RevokeToken", null, this);
            }
            catch (TimeoutException)
            {
                message = Common.GetStringResource(this, Resource.String.apiNotResponded);
                Snackbar.Make(subTitleTextView, message, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.tryAgain), v =>
                {
                    Common.HideSnackBar();
                }).Show();
            }
            catch (WebException)
            {
                // A WebException shows the slow-internet snackbar only if a connectivity check
                // passes. If the device is offline, CheckNetworkConnection has already shown its
                // own no-internet snackbar.
                if (await CheckNetworkConnection())
                {
                    message = Common.GetStringResource(this, Resource.String.slowOrNoInternet);
                    Snackbar.Make(subTitleTextView, message, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.tryAgain), v =>
                    {
                        Common.HideSnackBar();
                    }).Show();
                }
            }
            catch (ApplicationException exception)
            {
                message = exception.Message;
                Snackbar.Make(subTitleTextView, message, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.tryAgain), v =>
                {
                    Common.HideSnackBar();
                }).Show();
            }
            catch (Exception)
            {
                message = Common.GetStringResource(this, Resource.String.somethingWrongTryAgain);
                Snackbar.Make(subTitleTextView, message, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.tryAgain), v =>
                {
                    Common.HideSnackBar();
                }).Show();
            }
        }

        /// <summary>
        /// Checks run in order; the first failure shows one toast and returns false. For example,
        /// all three fields empty gives emptyFields, not emptyCurrentPassword.
        /// </summary>
        private bool ValidatePasswordField()
        {
            if (string.IsNullOrEmpty(currentPasswordEditText.Text) && string.IsNullOrEmpty(newPasswordEditText.Text) && string.IsNullOrEmpty(confirmNewPasswordEditText.Text))
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.emptyFields), ToastLength.Short);
                return false;
            }

            if (string.IsNullOrEmpty(currentPasswordEditText.Text))
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.emptyCurrentPassword), ToastLength.Short);
                return false;
            }            

            if (string.IsNullOrEmpty(newPasswordEditText.Text))
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.emptyNewPassword), ToastLength.Short);
                return false;
            }

            if (string.IsNullOrEmpty(confirmNewPasswordEditText.Text))
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.emptyConfirmNewPassword), ToastLength.Short);
                return false;
            }

            // Mismatch is checked before sameness. With current "abc123", new "abc123" and confirm
            // "abc124", the user sees passWordNotMatch.
            if (newPasswordEditText.Text != confirmNewPasswordEditText.Text)
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.passWordNotMatch), ToastLength.Short);
                return false;
            }

            // The comparison is ordinal and case-sensitive, so current "Secret1" and new "secret1"
            // pass this step.
            if (String.Equals(currentPasswordEditText.Text, newPasswordEditText.Text))
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.newPasswordCantbeSame), ToastLength.Short);
                return false;
            }

            // Count() here is the LINQ character count. "abc12" (5 characters) fails, and so does
            // " abcdef" because of the leading space; both show the emailPasswordIncorrect
            // message.
            if (newPasswordEditText.Text.StartsWith(" ") || newPasswordEditText.Text.EndsWith(" ") || newPasswordEditText.Text.Count() < 6)
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.emailPasswordIncorrect), ToastLength.Short);
                return false;
            }

            // The same space and length rule is applied to the confirmation field, which is
            // already known to equal the new password.
            if (confirmNewPasswordEditText.Text.StartsWith(" ") || confirmNewPasswordEditText.Text.EndsWith(" ") || confirmNewPasswordEditText.Text.Count() < 6)
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.emailPasswordIncorrect), ToastLength.Short);
                return false;
            }

            return true;
        }

        public async Task UpdatePassword(UserDetail usrDetails, string currentPassword, string emailID)
        {
            // The keyboard is hidden before the spinner appears, so it does not stay open over the
            // dialog.
            HideKeyboard(subTitleTextView);
            string message = "";
            try
            {
                // Showing the dialog is posted to the UI thread, since the rest of the method runs
                // across awaits.
                RunOnUiThread(() => { progressDialog.Show(); });
                ChangePasswordParams inParams = new ChangePasswordParams()
                {
                    UserId = usrDetails.ID,
                    OldPassword = currentPassword,
                    NewPassword = usrDetails.Password
                };

                // The call passes the entered old password and the new one; the service response
                // decides success.
                dynamic result = await UserSession.PerformTask("UpdatePassword", inParams, this);

                // Dynamic result is evaluated as a boolean; false leaves the customer on this
                // screen with no message.
                // The token is revoked only once the password is changed, before the local
                // session is cleared; its errors surface only through its own snackbars.
                if (result)
                {
                    await revokeToken();
                    ClearSharedPreferences(emailID);
                }
            }
            catch (TimeoutException)
            {
                message = Common.GetStringResource(this, Resource.String.apiNotResponded);
                Snackbar.Make(subTitleTextView, message, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.tryAgain), v =>
                {
                    Common.HideSnackBar();
                }).Show();
            }
            catch (WebException)
            {
                if (await CheckNetworkConnection())
                {
                    message = Common.GetStringResource(this, Resource.String.slowOrNoInternet);
                    Snackbar.Make(subTitleTextView, message, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.tryAgain), v =>
                    {
                        Common.HideSnackBar();
                    }).Show();
                }
            }
            catch (ApplicationException exception)
            {
                // Server-side rejections arrive as ApplicationException, and their message is
                // shown to the user unchanged.
                message = exception.Message;
                Snackbar.Make(subTitleTextView, message, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.tryAgain), v =>
                {
                    Common.HideSnackBar();
                }).Show();
            }
            catch (Exception)
            {
                message = Common.GetStringResource(this, Resource.String.somethingWrongTryAgain);
                Snackbar.Make(subTitleTextView, message, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.tryAgain), v =>
                {
                    Common.HideSnackBar();
                }).Show();
            }
            // This line is reached after success and after every caught exception, so the spinner
            // is dismissed on each path.
            RunOnUiThread(() => { progressDialog.Hide(); });
        }

        private async Task<bool> CheckNetworkConnection()
        {
            // Returns true when connected. Otherwise it shows a no-internet snackbar itself and
            // returns false, so callers need not report offline state again.
            bool isConnected = await Common.IsConnectedToInternet();
            if (isConnected)
            {
                return true;
            }
            Snackbar.Make(subTitleTextView, Common.GetStringResource(this, Resource.String.noInternet), Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.tryAgain), action =>
            {
                Common.HideSnackBar();
            }).Show();
            return false;
        }

        /// <summary>
        /// Clears the stored user details, drops both checkout data objects and resets the basket
        /// count to 0 before closing screens. No stale cart or session survives into the next
        /// sign-in.
        /// </summary>
        void ClearSharedPreferences(String emailAdd)
        {
            UserSession.ClearUserDetails(this);
            IxtaLialication.Current.CheckoutData.LanraNiaData = null;
            IxtaLialication.Current.CheckoutData.WeSellData = null;
            Common.SetBasketCount(this, 0);
            Finish();
            // Closes the account screen through its static instance, which must be set here. If it
            // is null, the exception is caught by UpdatePassword's general handler and shown as
            // the generic error, after the session has already been cleared.
            MyAccountActivity.myAccountActivityInstance.Finish();
            Intent intent = new Intent(this, typeof(MyAccount.UserSignInSignUpActivity));
            // The sign-in screen receives a passwordUpdated flag and the email address the user
            // had when this screen was opened.
            intent.PutExtra("passwordUpdated", true);
            intent.PutExtra("emailAddress", emailAdd);
            StartActivity(intent);
        }
    }
}
