/*
 * Loads the member's saved bank account into editable fields when created and saves edits back
 * from the update button. Loading runs from the async OnCreate under an inline progress bar.
 * Saving first checks that account name, sort code and account number are filled, then runs under
 * a non-cancelable dialog. A successful save writes the details as JSON to the "userBankDetails"
 * preference and closes the screen. Both paths turn caught exceptions into a message for
 * ShowSnackBar, which shows nothing when the text is empty, and the member id comes from the
 * virtual UserId so a subclass can supply it another way.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Snackbar;
using IxtaLia.Helpers;
using Newtonsoft.Json;
using RalriLin.EntitiesV1.BankDetail;

namespace IxtaLia.Activities
{
    /// <summary>
    /// The bank account that sales are paid into. The saved details are also kept under the
    /// "userBankDetails" preference, the copy PaymentDetailsActivity reads.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateHidden)]
    public class UserBankDetailsActivity : BaseActivity
    {
        TextView subTitleTextView;
        EditText accountNameEditText;
        EditText bankNameEditText;
        EditText sortCodeEditText;
        EditText accountNumberEditText;
        EditText rollNumberEditText;
        Button updateBtn;
        ProgressBar progressBar;
        /// <summary>
        /// Blocks the screen during a save, while the progress bar covers the load.
        /// </summary>
        ProgressDialog progressDialog;

        protected override int layoutResource => Resource.Layout.user_bank_details_screen;
        protected override string screenName => "User Bank Details Screen";

        /// <summary>
        /// MyAccountActivity passes the member as "userID"; the checkout screen overrides this.
        /// </summary>
        protected virtual int UserId => Intent.GetIntExtra("userID", 0);

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            subTitleTextView = FindViewById<TextView>(Resource.Id.subTitleTextView);
            accountNameEditText = FindViewById<EditText>(Resource.Id.accountNameEditText);
            bankNameEditText = FindViewById<EditText>(Resource.Id.bankNameEditText);
            sortCodeEditText = FindViewById<EditText>(Resource.Id.sortCodeEditText);
            accountNumberEditText = FindViewById<EditText>(Resource.Id.accountNumberEditText);
            rollNumberEditText = FindViewById<EditText>(Resource.Id.rollNumberEditText);
            updateBtn = FindViewById<Button>(Resource.Id.updateBtn);
            progressBar = FindViewById<ProgressBar>(Resource.Id.progressbar);

            progressDialog = new ProgressDialog(this);
            progressDialog.SetMessage(GetResource(Resource.String.please_wait_message));
            progressDialog.SetCancelable(false);

            subTitleTextView.Text = GetResource(Resource.String.bank_details_screen_subtitle);
            // LoadBankDetails catches its own exceptions, so awaiting it here in an async void
            // method does not throw out of OnCreate.
            await LoadBankDetails();
        }

        protected override void OnResume()
        {
            base.OnResume();
            updateBtn.Click += OnUpdateButtonClick;
        }

        protected override void OnPause()
        {
            base.OnPause();
            updateBtn.Click -= OnUpdateButtonClick;
        }

        async Task LoadBankDetails()
        {
            string errorText = "";
            progressBar.Visibility = ViewStates.Visible;
            try
            {
                // The result is dynamic, so the null checks below guard each step before
                // BankDetails is read.
                dynamic result = await UserSession.PerformTask("GetBankDetails", UserId, this);
                // With no saved details the fields stay empty and no error is shown.
                if (result != null && result.Response != null && result.Response.BankDetails != null)
                {
                    BankDetails bankDetails = result.Response.BankDetails;
                    accountNameEditText.Text = bankDetails.AccountName;
                    bankNameEditText.Text = bankDetails.BankName;
                    sortCodeEditText.Text = bankDetails.SortCode;
                    accountNumberEditText.Text = bankDetails.AccountNumber;
                    rollNumberEditText.Text = bankDetails.RollNumber;
                }
            }
            catch (TimeoutException)
            {
                errorText = GetResource(Resource.String.information_retrieving_error_message);
            }
            catch (WebException)
            {
                // IsConnectedToInternet picks the wording: a retrieval error when online, a
                // no-connection message when not.
                errorText = await Common.IsConnectedToInternet() ? GetResource(Resource.String.information_retrieving_error_message2) : GetResource(Resource.String.no_internet_connection);
            }
            catch (ApplicationException ex)
            {
                errorText = ex.Message;
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
                errorText = GetResource(Resource.String.opps_we_have_encountered_a_problem);
            }
            // Hidden on every path; ShowSnackBar then does nothing unless a catch set the text.
            progressBar.Visibility = ViewStates.Gone;
            ShowSnackBar(errorText);
        }

        async void OnUpdateButtonClick(object sender, EventArgs e)
        {
            HideKeyboard(subTitleTextView);
            var bankDetails = new BankDetails
            {
                AccountName = accountNameEditText.Text.Trim(),
                BankName = bankNameEditText.Text.Trim(),
                SortCode = sortCodeEditText.Text.Trim(),
                AccountNumber = accountNumberEditText.Text.Trim(),
                RollNumber = rollNumberEditText.Text.Trim()
            };
            // The roll number is only used by some building societies, so it may stay empty.
            if (string.IsNullOrEmpty(bankDetails.AccountName) || string.IsNullOrEmpty(bankDetails.SortCode) || string.IsNullOrEmpty(bankDetails.AccountNumber))
            {
                Common.ShowToast(this, GetResource(Resource.String.bank_details_required_message), ToastLength.Short);
                return;
            }

            string errorText = "";
            progressDialog.Show();
            try
            {
                // IsDuplicateAllowed is always false from this screen.
                var parms = new BankDetailParams { BankDetails = bankDetails, UserId = UserId, IsDuplicateAllowed = false };
                bool saved = await UserSession.PerformTask("SaveBankDetails", parms, this);
                if (saved)
                {
                    // Written only after the server reports the save, inside the saved branch.
                    PreferenceHelper.With(this).PutString("userBankDetails", JsonConvert.SerializeObject(bankDetails));
                    Common.ShowToast(this, GetResource(Resource.String.update_acc_success_message), ToastLength.Short);
                    Finish();
                }
            }
            catch (TimeoutException)
            {
                errorText = GetResource(Resource.String.information_retrieving_error_message);
            }
            catch (WebException)
            {
                // If CheckNetworkConnection returns false the text stays empty and no snackbar is
                // shown.
                if (await CheckNetworkConnection())
                {
                    errorText = GetResource(Resource.String.connection_error_message);
                }
            }
            catch (ApplicationException ex)
            {
                errorText = ex.Message;
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
                errorText = GetResource(Resource.String.opps_we_have_encountered_a_problem);
            }
            // Runs on every path; on success Finish has already been called.
            progressDialog.Hide();
            ShowSnackBar(errorText);
        }

        void ShowSnackBar(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;
            // With indefinite length the snackbar stays until its dismiss action calls
            // Common.HideSnackBar.
            Snackbar.Make(subTitleTextView, text, Snackbar.LengthIndefinite).SetAction(GetResource(Resource.String.dismiss_snackbar_message), (v) =>
            {
                Common.HideSnackBar();
            }).Show();
        }
    }
}
