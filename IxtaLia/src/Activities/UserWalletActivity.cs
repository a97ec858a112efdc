/*
 * Lets a user view and set a payout destination, either a PayPal account or a Bitcoin wallet
 * address, chosen by the "PaymentTypeId" intent extra. On creation it binds the views, builds a
 * spinner dialog and an error layout, and reads the user id and payment type from the intent. It
 * then loads the current address through UserSession.PerformTask("GetWalletAddress"). That load
 * sets insertWalletAddress, which the later "ChangeWalletAddress" request sends so the server can
 * tell a first insert from an update. Failures of either request are turned into error-layout text
 * or snackbars according to the exception type.
 */
#region Using Declarations

using System;
using System.Net;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

using IxtaLia.Helpers;
using IxtaLia.Wrappers;

using Google.Android.Material.Snackbar;

#endregion

namespace IxtaLia.Activities
{
    #region UserWalletActivity
    /// <summary>
    /// NoHistory keeps this screen off the back stack once it is left, and SensorPortrait lets it
    /// rotate only between the two portrait orientations.
    /// </summary>
    [Activity(Label = "UserWalletActivity", ScreenOrientation = ScreenOrientation.SensorPortrait, NoHistory = true, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class UserWalletActivity : BaseActivity
    {
        private TextView txtCurrentWalletAddress, subTitleTextView;
        private EditText txtNewWalletAddress;
        private ProgressBar progressBar;
        private Button btnUpdateWalletAddress;
        private ProgressDialog progressDialog;
        private LinearLayout actualLayout, subTitleBarLayout;
        private ScrollView parentScrollView;
        /// <summary>
        /// Read from the "userID" extra in GetIntentData; it is 0 when the extra is missing.
        /// </summary>
        private int userId;
        /// <summary>
        /// Cast straight from the integer extra, so a missing extra yields the enum value 0.
        /// </summary>
        private EnumWalletPaymentTypes paymentType;
        private ErrorLayout errorLayout;
        private LinearLayout errorLinearLayout;
        private TextView errorTitleTextView, errorSubTitleTextView;
        private TextView mainToolbarTitleTextView;
        private Button errorRefreshBtn;
        /// <summary>
        /// True when the last load found no stored address, and false otherwise. It stays false
        /// until GetWalletAddress finishes, and its value is sent with every change request.
        /// </summary>
        private bool insertWalletAddress;


        #region Activity Methods

        /// <summary>
        /// Id of the layout resource associated with this Activity.
        /// </summary>
        /// <value>The resource id of the layout.</value>
        protected override int layoutResource
        {
            get
            {
                // Reads the extra itself instead of the paymentType field, which is only filled
                // later in SetupActivity. Any value other than PayPal, including 0 when the extra
                // is absent, selects the Bitcoin wallet layout.
                if (Intent.GetIntExtra("PaymentTypeId", 0) == (int)EnumWalletPaymentTypes.Paypal)
                    return Resource.Layout.activity_user_paypal;
                else
                    return Resource.Layout.activity_user_wallet;
            }
        }


        /// <summary>
        /// Gets the name of the screen.
        /// </summary>
        /// <value>The name of the screen.</value>
        protected override string screenName
        {
            get
            {
                // Follows the same rule as layoutResource, so the reported screen name always
                // matches the layout that was chosen.
                if (Intent.GetIntExtra("PaymentTypeId", 0) == (int)EnumWalletPaymentTypes.Paypal)
                    return "User Paypal Screen";
                else
                    return "User Bitcoin Screen";
            }
        }

        /// <summary>
        /// Called when this instance is created for the first time.
        /// </summary>
        /// <param name="savedInstanceState">Saved instance state.</param>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            // Order matters: FindControls must run before SetupActivity, which writes to those
            // views. InitVariables must also run before SetupActivity, which fills the ErrorLayout
            // created there.
            base.OnCreate(savedInstanceState);
            FindControls();
            InitVariables();
            SetupActivity();

            // Always check for wallet updates because it need to be insert or update first time.
            await GetWalletAddress();
        }

        /// <summary>
        /// Called when the activity resumes; attaches the click handlers.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            // FindViewById returns null for ids the inflated layout lacks, hence the checks.
            // Handlers are added on every resume and removed on every pause, so each button has at
            // most one registration at a time.
            if (btnUpdateWalletAddress != null)
                btnUpdateWalletAddress.Click += OnUpdateButtonClicked;

            if (errorRefreshBtn != null)
                errorRefreshBtn.Click += OnRefreshButtonClick;
        }

        /// <summary>
        /// Called as part of the activity lifecycle when an activity is going into the background,
        /// but has not (yet) been killed.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            // Mirrors OnResume so that a pause/resume cycle does not stack a second handler on
            // either button.
            if (btnUpdateWalletAddress != null)
                btnUpdateWalletAddress.Click -= OnUpdateButtonClicked;

            if (errorRefreshBtn != null)
                errorRefreshBtn.Click -= OnRefreshButtonClick;
        }

        #endregion

        #region Class Methods

        /// <summary>
        /// Finds the controls.
        /// </summary>
        private void FindControls()
        {
            // Both layouts are searched with the same ids, so any view missing from the PayPal or
            // wallet layout is left null here.
            mainToolbarTitleTextView = FindViewById<TextView>(Resource.Id.toolbarTitleTextView);
            subTitleBarLayout = FindViewById<LinearLayout>(Resource.Id.subTitleBarLayout);
            subTitleTextView = FindViewById<TextView>(Resource.Id.subTitleTextView);

            txtCurrentWalletAddress = FindViewById<TextView>(Resource.Id.txtCurrentWalletAddress);
            txtNewWalletAddress = FindViewById<EditText>(Resource.Id.txtNewWalletAddress);
            progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
            btnUpdateWalletAddress = FindViewById<Button>(Resource.Id.btnUpdateWalletAddress);
            actualLayout = FindViewById<LinearLayout>(Resource.Id.actualLayout);

            errorLinearLayout = FindViewById<LinearLayout>(Resource.Id.errorLayout);
            errorTitleTextView = FindViewById<TextView>(Resource.Id.ErrorTitle);
            errorSubTitleTextView = FindViewById<TextView>(Resource.Id.ErrorSubTitle);
            errorRefreshBtn = FindViewById<Button>(Resource.Id.RefreshBtn);
        }

        /// <summary>
        /// Sets the page layout variables
        /// </summary>
        private void InitVariables()
        {
            // The dialog is non-cancelable, so the user cannot dismiss it while a change request
            // is running; UpdateWalletAddress shows and hides it.
            progressDialog = new ProgressDialog(this);
            progressDialog.Indeterminate = false;
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.loading));
            progressDialog.SetCancelable(false);
            errorLayout = new ErrorLayout();
        }

        /// <summary>
        /// Sets the Activity.
        /// </summary>
        private void SetupActivity()
        {
            // Must run first, because the branch below depends on paymentType.
            GetIntentData();

            // The PayPal branch only sets the subtitle text. The wallet branch also makes the
            // subtitle bar visible and clears the toolbar title.
            if (paymentType == EnumWalletPaymentTypes.Paypal)
            {
                subTitleTextView.Text = Common.GetStringResource(this, Resource.String.paypal_title);
            }
            else
            {
                subTitleBarLayout.Visibility = ViewStates.Visible;
                subTitleTextView.Text = Common.GetStringResource(this, Resource.String.btc_wallet);
                mainToolbarTitleTextView.Text = "";
            }

            // Retry Button Styling

            if ((int)Build.VERSION.SdkInt >= 21)
                errorRefreshBtn.Background.SetColorFilter(Android.Graphics.Color.ParseColor("#63A0FC"), Android.Graphics.PorterDuff.Mode.SrcIn);

            // Hands the error views and the shared progress bar to errorLayout, which
            // Common.HandlePostErrorState uses to display a failed load.
            errorLayout.MainErrorLayout = errorLinearLayout;
            errorLayout.ProgressBar = this.progressBar;
            errorLayout.ErrorTitle = errorTitleTextView;
            errorLayout.ErrorSubTitle = errorSubTitleTextView;
        }

        /// <summary>
        /// Gets the intent data.
        /// </summary>
        private void GetIntentData()
        {
            userId = Intent.GetIntExtra("userID", 0);
            // Also read directly by layoutResource and screenName; here it is stored for the
            // request parameters and the branches below.
            paymentType = (EnumWalletPaymentTypes)Intent.GetIntExtra("PaymentTypeId", 0);
        }

        #endregion

        #region Events

        /// <summary>
        /// Hides the error layout and reloads the wallet address.
        /// </summary>
        public async void OnRefreshButtonClick(object sender, EventArgs e)
        {
            // Hides the previous error before retrying. If the retry fails, GetWalletAddress shows
            // the error layout again.
            errorLinearLayout.Visibility = ViewStates.Gone;
            await GetWalletAddress();
        }

        #endregion

        #region Button Click Events

        /// <summary>
        /// Button OnClick event
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event Args.</param>
        private async void OnUpdateButtonClicked(object sender, EventArgs e)
        {
            // The input is trimmed before both the emptiness test and the submitted value, so
            // whitespace-only text counts as empty. For example, "  abc " is sent as "abc".
            HideKeyboard(txtNewWalletAddress);

            if (!string.IsNullOrEmpty(txtNewWalletAddress.Text.Trim()))
            {
                // The device's local IP is recorded with the request as CreatedIPAddress.
                string IPAddress = Common.GetLocalIPAddress();
                WalletDetail walletDetail = new WalletDetail()
                {
                    UserId = userId,
                    WalletAddress = txtNewWalletAddress.Text.Trim(),
                    CreatedIPAddress = IPAddress,
                    PaymentTypeId = (int)paymentType
                };
                // All request failures are caught inside UpdateWalletAddress, so nothing is thrown
                // back into this async void handler.
                await UpdateWalletAddress(walletDetail);
            }
            else
            {
                // An empty entry shows a toast worded for the current payment type, and no request
                // is made.
                if (paymentType == EnumWalletPaymentTypes.Paypal)
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.verify_paypal__email), ToastLength.Long);
                else
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.verify_btc_wallet), ToastLength.Long);
            }
        }
        #endregion

        #region Get Wallet Address

        /// <summary>
        /// Loads the stored address for userId and paymentType, fills txtCurrentWalletAddress and
        /// sets insertWalletAddress. It is called from OnCreate and from the retry button. On
        /// failure, each catch fills errorTitle and errorSubtitle, which are shown together at the
        /// end.
        /// </summary>
        public async Task GetWalletAddress()
        {
            string errorTitle = "";
            string errorSubtitle = "";

            try
            {
                progressBar.Visibility = ViewStates.Visible;
                GetWalletAddressParams apiParams = new GetWalletAddressParams()
                {
                    UserId = userId,
                    PaymentType = paymentType
                };
                // The result is dynamic, so Response and its members are bound at run time. A
                // missing member throws, and that exception lands in the general Exception clause
                // below.
                dynamic returnedResult = await UserSession.PerformTask("GetWalletAddress", apiParams, this);

                //Wallet Address Does not exist, Need to insert for new
                if (returnedResult != null && (returnedResult.Response.WalletAddressData == null || string.IsNullOrEmpty(returnedResult.Response.WalletAddressData.WalletAddress)))
                {
                    // Insert mode is chosen when the server returns no WalletAddressData or an
                    // empty address in it; any stored address selects update mode.
                    this.insertWalletAddress = true;
                }
                else
                {
                    this.insertWalletAddress = false;
                }

                // Shows the stored address, or the no_current_wallet text when there is none.
                txtCurrentWalletAddress.Text = (returnedResult.Response.WalletAddressData != null && !string.IsNullOrEmpty(returnedResult.Response.WalletAddressData.WalletAddress)) ?
                                               returnedResult.Response.WalletAddressData.WalletAddress : Common.GetStringResource(this, Resource.String.no_current_wallet);
                // Only the success path reveals the content layout and the update button.
                RunOnUiThread(() =>
                {
                    progressBar.Visibility = ViewStates.Invisible;
                    actualLayout.Visibility = ViewStates.Visible;
                    btnUpdateWalletAddress.Visibility = ViewStates.Visible;
                });
            }
            catch (TimeoutException)
            {
                // Each catch sets a non-empty subtitle, which is what later triggers the error
                // display.
                errorTitle = Common.GetStringResource(this, Resource.String.request_time_out);
                errorSubtitle = Common.GetStringResource(this, Resource.String.check_internet_access);
            }
            catch (WebException)
            {
                // When the device is offline, the title stays unable_process with an
                // internet_connection subtitle. When it is online, both the title and the subtitle
                // are replaced.
                errorTitle = Common.GetStringResource(this, Resource.String.unable_process);


                if (await Common.IsConnectedToInternet())
                {
                    errorTitle = Common.GetStringResource(this, Resource.String.request_time_out);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.connect_error_proceed);
                }
                else
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.internet_connection);
                }
            }
            catch (ApplicationException app)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.request_time_out);
                // The exception's own message becomes the subtitle. If that message is empty, no
                // error layout is shown.
                errorSubtitle = app.Message;
            }
            catch (Exception)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.request_time_out);
                errorSubtitle = Common.GetStringResource(this, Resource.String.Error_OccuredMessage);
            }

            // Runs on every path; on success the spinner has already been hidden inside
            // RunOnUiThread.
            progressBar.Visibility = ViewStates.Invisible;

            // An empty subtitle means the load succeeded, so the error state is shown only after a
            // caught failure.
            if (!string.IsNullOrEmpty(errorSubtitle))
                RunOnUiThread(() =>
                {
                    Common.HandlePostErrorState(errorLayout, errorTitle, errorSubtitle);
                });
        }

        #endregion

        #region Change Wallet Address

        /// <summary>
        /// Sends the new address, together with the insert/update flag from the last load, as a
        /// "ChangeWalletAddress" request. It shows the blocking dialog for the duration. Success
        /// closes the screen, and every failure is reported in a snackbar with an OK action.
        /// </summary>
        public async Task UpdateWalletAddress(WalletDetail walletDetail)
        {
            string alertMessage = "";
            try
            {
                RunOnUiThread(() =>
                {
                    progressDialog.Show();
                });

                ChangeWalletAddressParams apiParams = new ChangeWalletAddressParams()
                {
                    WalletAddress = walletDetail.WalletAddress,
                    UserId = walletDetail.UserId,
                    PaymentTypeId = walletDetail.PaymentTypeId,
                    CreatedIPAddress = walletDetail.CreatedIPAddress,
                    InsertWalletAddress = this.insertWalletAddress
                };
                dynamic returnedResult = await UserSession.PerformTask("ChangeWalletAddress", apiParams, this);

                // On success a toast is shown and OnBackPressed leaves the screen. A false flag
                // keeps the user here with a generic error toast.
                if (returnedResult.Response.IsWalletAddressUpdated)
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.payment_details_changed), ToastLength.Long);

                    // result is true
                    // redirect back to my account
                    this.OnBackPressed();
                }
                else
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.error_title), ToastLength.Long);
                }
            }
            catch (TimeoutException)
            {
                // The timeout snackbar stays open until OK is tapped.
                alertMessage = Common.GetStringResource(this, Resource.String.check_internet_access);

                Snackbar.Make(txtNewWalletAddress, alertMessage, Snackbar.LengthIndefinite)
                  .SetAction(Common.GetStringResource(this, Resource.String.ok), (action) =>
                  Common.HideSnackBar())
                  .Show();
            }
            catch (WebException)
            {
                // When the device is offline, CheckNetworkConnection has already shown its own
                // snackbar, so only the online case shows not_process_request here.
                if (await CheckNetworkConnection())
                {
                    alertMessage = Common.GetStringResource(this, Resource.String.not_process_request);
                    Snackbar.Make(txtNewWalletAddress, alertMessage, Snackbar.LengthIndefinite)
                        .SetAction(Common.GetStringResource(this, Resource.String.ok), (action) =>
                        Common.HideSnackBar())
                        .Show();
                }
            }
            catch (ApplicationException wallet)
            {
                // The server's message text is shown unchanged.
                alertMessage = wallet.Message;
                Snackbar.Make(txtNewWalletAddress, alertMessage, Snackbar.LengthIndefinite)
                    .SetAction(Common.GetStringResource(this, Resource.String.ok), (action) =>
                    Common.HideSnackBar())
                    .Show();
            }
            catch (Exception)

            {
                alertMessage = Common.GetStringResource(this, Resource.String.Error_OccuredMessage);
                Snackbar.Make(txtNewWalletAddress, alertMessage, Snackbar.LengthIndefinite)
                    .SetAction(Common.GetStringResource(this, Resource.String.ok), (action) =>
                    Common.HideSnackBar())
                    .Show();
            }

            // Reached on every path, including after a successful OnBackPressed, so the dialog is
            // always hidden.
            RunOnUiThread(() =>
            {
                progressDialog.Hide();
            });
        }

        /// <summary>
        /// Returns true when connected. On false it has already shown the internet_connection
        /// snackbar anchored to txtCurrentWalletAddress, so callers need not report the failure
        /// themselves.
        /// </summary>
        private async Task<bool> CheckNetworkConnection()
        {
            if (await Common.IsConnectedToInternet())
            {
                return true;
            }
            else
            {
                Snackbar.Make(txtCurrentWalletAddress, Common.GetStringResource(this, Resource.String.internet_connection), Snackbar.LengthIndefinite)
                         .SetAction(Common.GetStringResource(this, Resource.String.ok), (action) =>
                         Common.HideSnackBar())
                         .Show();
                return false;
            }
        }
        #endregion
    }
    #endregion
}
