/*
 * Shows the user's current PayPal or Bitcoin wallet address during checkout and lets them submit a
 * new one. The "PaymentTypeId" intent extra picks the layout, screen name, toolbar title and
 * request payload. OnCreate sets the theme before base.OnCreate, finds views, builds the progress
 * dialog, reads the intent and then fetches the current address. GetWalletAddress records in
 * insertWalletAddress whether the server returned no address, and UpdateWalletAddress sends that
 * flag with the new address. Fetch failures are shown in an error layout with a refresh button,
 * while update failures are shown in indefinite snackbars.
 */
using Android.App;
using Android.Widget;
using System;
using Android.OS;
using Google.Android.Material.Snackbar;
using IxtaLia.Helpers;
using System.Net;
using Android.Graphics;
using System.Threading.Tasks;
using Android.Content.PM;
using Android.Content;
using Android.Views;
using IxtaLia.Wrappers;

namespace IxtaLia.Activities.Checkout
{
    /// <summary>
    /// SingleTop launch mode keeps a second copy of this screen from stacking on top of an existing
    /// one.
    /// </summary>
    [Activity(Label = "CheckoutChangeWalletAddressActivity", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class CheckoutChangeWalletAddressActivity : BaseActivity
    {
        TextView txtCurrentWalletAddress;
        TextView mainToolbarTitleTextView;
        EditText txtNewWalletAddress;
        ProgressBar progressBar;
        Button btnUpdateWalletAddress;
        ProgressDialog progressDialog;
        LinearLayout actualLayout;
        /// <summary>
        /// Filled from the "userID" extra by GetIntentData, and 0 when the extra is absent.
        /// </summary>
        int userId;
        /// <summary>
        /// Filled from the "PaymentTypeId" extra, and cast from 0 when the extra is absent.
        /// </summary>
        EnumWalletPaymentTypes paymentType;

        ErrorLayout errorLayout;
        LinearLayout errorLinearLayout;
        TextView errorTitleTextView;
        TextView errorSubTitleTextView;
        Button errorRefreshBtn;

        /// <summary>
        /// Set by GetWalletAddress to true when the server has no address for this user and payment
        /// type. It is passed to the server by UpdateWalletAddress. If the fetch throws before the
        /// check, it keeps its previous value, which is false at first.
        /// </summary>
        bool insertWalletAddress;

        /// <summary>
        /// Reads the intent directly because paymentType is only assigned later, in SetupActivity.
        /// Any value other than Paypal, including a missing extra (0), selects the Bitcoin layout.
        /// </summary>
        protected override int layoutResource => (Intent.GetIntExtra("PaymentTypeId", 0) == (int)EnumWalletPaymentTypes.Paypal) ? Resource.Layout.activity_checkout_update_wallet_address_paypal : Resource.Layout.activity_checkout_update_wallet_address_bitcoin;

        /// <summary>
        /// Uses the same rule as layoutResource: only an explicit Paypal id gives the PayPal screen
        /// name.
        /// </summary>
        protected override string screenName => (Intent.GetIntExtra("PaymentTypeId", 0) == (int)EnumWalletPaymentTypes.Paypal) ? "Checkout Paypal Wallet Screen" : "Checkout Bitcoin Wallet Screen";

        /// <summary>
        /// The theme is applied before base.OnCreate so it is in effect when the views are created.
        /// FindControls and InitVariables must run before SetupActivity, because SetupActivity
        /// writes to the toolbar title and to errorLayout.
        /// </summary>
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            GetIntentDataAndSetTheme();

            base.OnCreate(savedInstanceState);

            FindControls();
            InitVariables();
            SetupActivity();

            await GetWalletAddress();
        }

        /// <summary>
        /// Handlers are attached on every resume and detached in OnPause, so each click fires its
        /// handler once rather than once per resume.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            if (btnUpdateWalletAddress != null)
            {
                btnUpdateWalletAddress.Click += OnUpdateButtonClicked;
            }

            if (errorRefreshBtn != null)
            {
                errorRefreshBtn.Click += OnRefreshButtonClick;
            }
        }

        protected override void OnPause()
        {
            base.OnPause();

            if (btnUpdateWalletAddress != null)
            {
                btnUpdateWalletAddress.Click -= OnUpdateButtonClicked;
            }

            if (errorRefreshBtn != null)
            {
                errorRefreshBtn.Click -= OnRefreshButtonClick;
            }
        }

        /// <summary>
        /// Despite its name, this reads no intent data. It applies MyTheme_Fonts only when the
        /// shared checkout order type is Buy or Sell, and every other order type keeps the default
        /// theme.
        /// </summary>
        void GetIntentDataAndSetTheme()
        {
            if (IxtaLialication.Current.CheckoutData.OrderType == RalriLin.Entities.EnumOrderType.Buy || IxtaLialication.Current.CheckoutData.OrderType == RalriLin.Entities.EnumOrderType.Sell)
            {
                SetTheme(Resource.Style.MyTheme_Fonts);
            }
        }

        void FindControls()
        {
            mainToolbarTitleTextView = FindViewById<TextView>(Resource.Id.toolbarTitleMain);
            txtCurrentWalletAddress = FindViewById<TextView>(Resource.Id.txtCurrentWalletAddress);
            txtNewWalletAddress = FindViewById<EditText>(Resource.Id.txtNewWalletAddress);
            progressBar = FindViewById<ProgressBar>(Resource.Id.currentWalletProgressBar);
            btnUpdateWalletAddress = FindViewById<Button>(Resource.Id.btnUpdateWalletAddress);

            actualLayout = FindViewById<LinearLayout>(Resource.Id.actualLayout);
            errorLinearLayout = FindViewById<LinearLayout>(Resource.Id.checkoutChangeWalletErrorLayout);
            errorTitleTextView = FindViewById<TextView>(Resource.Id.errorTitleTextView);
            errorSubTitleTextView = FindViewById<TextView>(Resource.Id.errorSubTitleTextView);
            errorRefreshBtn = FindViewById<Button>(Resource.Id.errorRefreshBtn);
        }

        void InitVariables()
        {
            // The dialog is made non-cancelable below, so the user cannot dismiss it while an
            // update request is running.
            progressDialog = new ProgressDialog(this);
            progressDialog.Indeterminate = false;
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);

            progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.PleaseWait));
            progressDialog.SetCancelable(false);

            // Created empty here and connected to its views in SetupActivity.
            errorLayout = new ErrorLayout();
        }

        private void SetupActivity()
        {
            GetIntentData();

            if (paymentType == EnumWalletPaymentTypes.Paypal)
            {
                mainToolbarTitleTextView.Text = Common.GetStringResource(this, Resource.String.PayPal);
            }
            else
            {
                mainToolbarTitleTextView.Text = Common.GetStringResource(this, Resource.String.Bitcoin);
            }

            // Tints the refresh button's background only on API level 21 and above.
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                errorRefreshBtn.Background.SetColorFilter(Color.ParseColor("#63A0FC"), PorterDuff.Mode.SrcIn);
            }

            // These views are what Common.HandlePostErrorState receives when GetWalletAddress
            // reports a failure.
            errorLayout.MainErrorLayout = errorLinearLayout;
            errorLayout.ProgressBar = progressBar;
            errorLayout.ErrorTitle = errorTitleTextView;
            errorLayout.ErrorSubTitle = errorSubTitleTextView;
        }

        private void GetIntentData()
        {
            userId = Intent.GetIntExtra("userID", 0);
            paymentType = (EnumWalletPaymentTypes)Intent.GetIntExtra("PaymentTypeId", 0);
        }

        public async void OnRefreshButtonClick(object sender, EventArgs e)
        {
            // Hides the previous error before retrying. The fetch shows the layout again if it
            // fails once more.
            errorLinearLayout.Visibility = ViewStates.Gone;

            await GetWalletAddress();
        }

        async void OnUpdateButtonClicked(object sender, EventArgs e)
        {
            // The text is trimmed before the check, so an entry of "   " counts as empty. It shows
            // a toast matching the payment type and sends no request.
            if (string.IsNullOrEmpty(txtNewWalletAddress.Text.Trim()))
            {
                if (paymentType == EnumWalletPaymentTypes.Paypal)
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.Please_Enter_New_PayPal_Email), ToastLength.Short);
                }
                else
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.Please_Enter_New_Bitcoin_Address), ToastLength.Short);
                }
                return;
            }

            // Recorded as CreatedIPAddress on the submitted wallet detail.
            string ipAddress = Common.GetLocalIPAddress();

            WalletDetail walletDetail = new WalletDetail
            {
                UserId = userId,
                WalletAddress = txtNewWalletAddress.Text.Trim(),
                CreatedIPAddress = ipAddress,
                PaymentTypeId = (int)paymentType
            };

            await UpdateWalletAddress(walletDetail);
        }

        /// <summary>
        /// errorSubtitle acts as the failure signal: the finally block shows the error layout only
        /// when a catch has set it. Every catch sets it, except when an ApplicationException
        /// carries an empty message.
        /// </summary>
        public async Task GetWalletAddress()
        {
            string errorTitle = "";
            string errorSubtitle = "";

            try
            {
                progressBar.Visibility = ViewStates.Visible;

                var parameters = new GetWalletAddressParams { UserId = userId, PaymentType = paymentType };

                var response = await UserSession.PerformTask("GetWalletAddress", parameters, this);

                // For example, WalletAddressData being null, or its WalletAddress being "", sets
                // the flag to true so the next update asks the server to insert. A non-empty
                // address sets it to false.
                if (response != null && (response.Response.WalletAddressData == null || string.IsNullOrEmpty(response.Response.WalletAddressData.WalletAddress)))
                {
                    insertWalletAddress = true;
                }
                else
                {
                    insertWalletAddress = false;
                }

                // Falls back to the NoneAvailable string when the server holds no address.
                txtCurrentWalletAddress.Text = (response.Response.WalletAddressData != null && !string.IsNullOrEmpty(response.Response.WalletAddressData.WalletAddress)) ? response.Response.WalletAddressData.WalletAddress : Common.GetStringResource(this, Resource.String.NoneAvailable);

                RunOnUiThread(() =>
                {
                    progressBar.Visibility = ViewStates.Invisible;

                    actualLayout.Visibility = ViewStates.Visible;
                    btnUpdateWalletAddress.Visibility = ViewStates.Visible;
                });
            }
            catch (TimeoutException ex)
            {
                Common.TrackError(ex);
                errorTitle = Common.GetStringResource(this, Resource.String.RequestTimedOutError);
                errorSubtitle = Common.GetStringResource(this, Resource.String.Please_Try_Again);
            }
            catch (WebException)
            {
                // The title starts as ServerIsNotResponding. If the device is online, it becomes
                // RequestTimedOutError with a check-your-connection subtitle. If the device is
                // offline, the title stays and the subtitle reports no internet connection.
                errorTitle = Common.GetStringResource(this, Resource.String.ServerIsNotResponding);
                bool isConnectedToInternet = await Common.IsConnectedToInternet();
                if (isConnectedToInternet)
                {
                    errorTitle = Common.GetStringResource(this, Resource.String.RequestTimedOutError);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.CheckYourInternetConnectionAndTryAgain);
                }
                else
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.NoInternetConnection);
                }
            }
            catch (ApplicationException aex)
            {
                Common.TrackError(aex);
                errorTitle = Common.GetStringResource(this, Resource.String.RequestTimedOutError);
                // The exception's own message is shown to the user as the subtitle.
                errorSubtitle = aex.Message;
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
                errorTitle = Common.GetStringResource(this, Resource.String.RequestTimedOutError);
                errorSubtitle = Common.GetStringResource(this, Resource.String.AnErrorOccured);
            }
            finally
            {
                // Runs on success and on failure alike, so the spinner never stays visible after
                // the fetch ends.
                progressBar.Visibility = ViewStates.Invisible;

                if (!string.IsNullOrEmpty(errorSubtitle))
                {
                    RunOnUiThread(() =>
                    {
                        Common.HandlePostErrorState(errorLayout, errorTitle, errorSubtitle);
                    });
                }
            }
        }

        /// <summary>
        /// Hides the keyboard and shows the blocking dialog before sending ChangeWalletAddress with
        /// the flag from the last fetch. On success it shows a toast, caches a Bitcoin address, and
        /// closes the screen through OnBackPressed. A false result shows a toast and leaves the
        /// user on the screen to try again.
        /// </summary>
        public async Task UpdateWalletAddress(WalletDetail walletDetail)
        {
            HideKeyboard(txtNewWalletAddress);
            string errorMessage = "";

            try
            {
                RunOnUiThread(() =>
                {
                    progressDialog.Show();
                });

                // InsertWalletAddress comes from the most recent GetWalletAddress call, not from
                // walletDetail.
                var parameters = new ChangeWalletAddressParams { WalletAddress = walletDetail.WalletAddress, UserId = walletDetail.UserId, PaymentTypeId = walletDetail.PaymentTypeId, CreatedIPAddress = walletDetail.CreatedIPAddress, InsertWalletAddress = insertWalletAddress };

                var response = await UserSession.PerformTask("ChangeWalletAddress", parameters, this);

                if (response.Response.IsWalletAddressUpdated)
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.WalletAddressChanged), ToastLength.Short);

                    if (walletDetail.PaymentTypeId == (int)EnumWalletPaymentTypes.Bitcoin)
                    {
                        // Only Bitcoin addresses are cached, stored encrypted under the
                        // "bitcoinAddress" key. PayPal addresses are not kept locally.
                        PreferenceHelper.With(this).PutEncryptedString("bitcoinAddress", walletDetail.WalletAddress);
                    }

                    // The return after this still runs the finally block, so the dialog is hidden
                    // even though the screen is closing.
                    OnBackPressed();

                    return;
                }

                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.Unable_To_ChangeWalletAddress), ToastLength.Short);
            }
            catch (TimeoutException)
            {
                errorMessage = Common.GetStringResource(this, Resource.String.Please_Try_Again);

                Snackbar.Make(txtNewWalletAddress, errorMessage, BaseTransientBottomBar.LengthIndefinite)
                  .SetAction(Common.GetStringResource(this, Resource.String.Close), (action) =>
                  {
                      Common.HideSnackBar();
                  }).Show();
            }
            catch (WebException)
            {
                // When the device is offline, CheckNetworkConnection shows its own no-internet
                // snackbar and returns false. Only the online case shows the server-error snackbar
                // here.
                bool isConnectedToInternet = await CheckNetworkConnection();
                if (isConnectedToInternet)
                {
                    errorMessage = Common.GetStringResource(this, Resource.String.UnExpectedServerErrorMessage);

                    Snackbar.Make(txtNewWalletAddress, errorMessage, BaseTransientBottomBar.LengthIndefinite)
                    .SetAction(Common.GetStringResource(this, Resource.String.Close), (action) =>
                    {
                        Common.HideSnackBar();
                    }).Show();
                }
            }
            catch (ApplicationException aex)
            {
                errorMessage = aex.Message;

                Snackbar.Make(txtNewWalletAddress, errorMessage, BaseTransientBottomBar.LengthIndefinite)
                  .SetAction(Common.GetStringResource(this, Resource.String.Close), (action) =>
                  {
                      Common.HideSnackBar();
                  }).Show();
            }
            catch (Exception)
            {
                errorMessage = Common.GetStringResource(this, Resource.String.AnErrorOccured);

                Snackbar.Make(txtNewWalletAddress, errorMessage, BaseTransientBottomBar.LengthIndefinite)
                  .SetAction(Common.GetStringResource(this, Resource.String.Close), (action) =>
                  {
                      Common.HideSnackBar();
                  }).Show();
            }
            finally
            {
                // Hides the dialog on every path, including the success return and each catch.
                RunOnUiThread(() =>
                {
                    progressDialog.Hide();
                });
            }
        }

        /// <summary>
        /// Returns true when online. When offline, it shows an indefinite no-internet snackbar
        /// anchored to txtCurrentWalletAddress, with a Close action, and returns false.
        /// </summary>
        private async Task<bool> CheckNetworkConnection()
        {
            bool isConnectedToInternet = await Common.IsConnectedToInternet();

            if (!isConnectedToInternet)
            {
                var errorMessage = Common.GetStringResource(this, Resource.String.NoInternetConnection);

                Snackbar.Make(txtCurrentWalletAddress, errorMessage, BaseTransientBottomBar.LengthIndefinite)
                     .SetAction(Common.GetStringResource(this, Resource.String.Close), (action) =>
                     {
                         Common.HideSnackBar();
                     }).Show();

                return false;
            }

            return true;
        }
    }
}
