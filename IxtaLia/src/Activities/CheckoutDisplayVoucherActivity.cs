/*
 * Shows the vouchers already applied to the current checkout and lets the user remove them, add
 * another, or pay the remaining balance. All state lives in the application-wide checkout data:
 * the voucher list, the basket total and the chosen partial payment method. OnCreate, OnNewIntent
 * and the static RefreshAddedVouchers all read and rewrite that data. Views, the adapter and the
 * current instance are kept in static fields so the static methods can reach them. FindControls
 * and InitVariables must therefore run before either static method is called.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using IxtaLia.Activities.Checkout;
using IxtaLia.Adapters;
using IxtaLia.Helpers;
using IxtaLia.Models;
using RalriLin.Entities;
using Google.Android.Material.Snackbar;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Android.App.ActionBar;

namespace IxtaLia.Activities
{
    /// <summary>
    ///  CheckoutDisplayVoucherActivity showing vouchers if added by User in checkout screen.
    /// </summary>
    [Activity(Label = "CheckoutDisplayVoucherActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTask)]
    public class CheckoutDisplayVoucherActivity : BaseActivity
    {

        #region Members
        private TextView subTitleTextView;
        /// <summary>
        /// Static so the static SetLayoutElments can update it; each new instance reassigns it in
        /// FindControls, so the statics always point at the latest instance's views.
        /// </summary>
        static TextView txtBalanceAmount;
        static TextView txtBalanceAmountPaymentOption;
        static TextView txtAddVoucher;
        private RelativeLayout llMainLinearLayout;
        static LinearLayout radioBtnContainerLinearLayout;
        private Button btnPayNow;
        /// <summary>
        /// Context the static SetLayoutElments uses to create the radio group and buttons; set in
        /// InitVariables.
        /// </summary>
        private static Activity tempActivity;
        static LinearLayout.LayoutParams parms;
        private string jsonBasket;
        static RadioGroup radioGroup;
        private ListView lvAddedVoucherListView;
        /// <summary>
        /// Shared with the static RefreshAddedVouchers, which clears and refills it after a voucher
        /// is removed.
        /// </summary>
        static CheckoutDisplayVoucherAdapter checkoutDisplayVoucherAdapter;
        /// <summary>
        /// RefreshAddedVouchers finishes this instance when the last voucher is removed.
        /// </summary>
        static Activity activityInstance;
        private AlertDialog.Builder builder;
        /// <summary>
        /// Stops OnPayNowButtonClick from running twice. It is reset on pause, when the
        /// missing-method toast is shown, and after the fully covered path starts the address
        /// screen.
        /// </summary>
        private bool isPayButtonClicked = false;
        private ProgressDialog progressDialog;
        int retryAttempt = 0;
        View alertDialogHeaderLayout;
        AlertDialog alert;
        List<RalriLin.EntitiesV1.Voucher> processVouchers;
        #endregion

        #region Overrides / Events
        protected override int layoutResource => Resource.Layout.activity_checkout_display_voucher;

        protected override string screenName => "Checkout Display Voucher Screen";

        // Called when the activity is first created.
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Order matters. Controls and instance fields must exist before SetupActivity, because
            // its GetIntentData may call SetLayoutElments, which writes to the static views.
            FindControls();
            InitVariables();
            SetupActivity();
        }

        //Register the Click events.
        protected override void OnResume()
        {
            base.OnResume();
            // Handlers are attached here and removed in OnPause, so each resume adds exactly one
            // subscription per control.
            txtAddVoucher.Click += OnAddAnotherVoucherClick;
            btnPayNow.Click += OnPayNowButtonClick;

        }

        //Unregister the click events here.
        protected override void OnPause()
        {
            base.OnPause();
            // Clearing the flag lets Pay Now work again when the user returns from a screen it
            // opened.
            isPayButtonClicked = false;
            txtAddVoucher.Click -= OnAddAnotherVoucherClick;
            btnPayNow.Click -= OnPayNowButtonClick;

        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
        }

        /// <summary>
        /// Initialize layout controls here. this method should be called before any other classes function called from OnCreate method.
        /// </summary>
        private void FindControls()
        {
            subTitleTextView = FindViewById<TextView>(Resource.Id.txtSubTitle);
            lvAddedVoucherListView = FindViewById<ListView>(Resource.Id.lvAddedVoucher);

            LayoutInflater inflater = (LayoutInflater)GetSystemService(LayoutInflaterService);
            // The footer holds the add-voucher link, the balance text and the radio container.
            // These are looked up inside the footer view, because it is inflated separately and
            // only attached to the list.
            View footerButton = inflater.Inflate(Resource.Layout.checkout_display_voucher_footer, null, false);
            lvAddedVoucherListView.AddFooterView(footerButton);

            txtAddVoucher = footerButton.FindViewById<TextView>(Resource.Id.txtAddVoucher);
            txtBalanceAmount = footerButton.FindViewById<TextView>(Resource.Id.txtBalanceAmount);
            radioBtnContainerLinearLayout = footerButton.FindViewById<LinearLayout>(Resource.Id.radioBtnContainerLinearLayout);
            btnPayNow = FindViewById<Button>(Resource.Id.btnPayNow);
            llMainLinearLayout = FindViewById<RelativeLayout>(Resource.Id.llMainLinearLayout);
            txtBalanceAmountPaymentOption = FindViewById<TextView>(Resource.Id.txtBalanceAmountPaymentOption);
        }
        /// <summary>
        /// Initialize all necessitates variables here. This should be default called method from OnCreate method.
        /// </summary>
        private void InitVariables()
        {
            activityInstance = this;
            builder = new AlertDialog.Builder(this);
            tempActivity = this;
        }

        /// <summary>
        /// Initilize activity related buziness logic here. this method should be called from OnCreate method.
        /// </summary>
        private void SetupActivity()
        {
            subTitleTextView.Text = "Voucher";
            GetIntentData(Intent);
            // GetIntentData runs first so that, when a basket exists, a null voucher list has
            // already been replaced by an empty one before the adapter receives it.
            checkoutDisplayVoucherAdapter = new CheckoutDisplayVoucherAdapter(this, IxtaLialication.Current.CheckoutData.WeSellData.Vouchers, IxtaLialication.Current.CountryCode, IxtaLialication.Current.CurrencySymbol);
            lvAddedVoucherListView.Adapter = checkoutDisplayVoucherAdapter;
            checkoutDisplayVoucherAdapter.NotifyDataSetChanged();
            // Yes finishes this activity; No only closes the dialog.
            builder.SetTitle("Warning")
                .SetMessage("Added vouchers will be removed, continue ?")
                .SetPositiveButton("Yes", OnAlertDialogYesClick)
                .SetNegativeButton("No", OnAlertDialogNoClick);

            llMainLinearLayout.Visibility = ViewStates.Visible;


        }
        /// <summary>
        /// Ignores its intent argument and works only on the shared checkout data. With a basket, a
        /// null voucher list becomes an empty one and the method returns early, while a non-empty
        /// list redraws the balance and payment options. Without a basket it does nothing.
        /// </summary>
        private void GetIntentData(Intent intent)
        {
            if (IxtaLialication.Current.CheckoutData.Basket != null)
            {
                if (IxtaLialication.Current.CheckoutData.WeSellData.Vouchers == null)
                {
                    IxtaLialication.Current.CheckoutData.WeSellData.Vouchers = new List<Models.Voucher>();
                    return;
                }
                if (IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.Count > 0)
                {
                    SetLayoutElments();
                }

            }
        }

        protected override void OnNewIntent(Intent intent)
        {
            HandleIntent(intent);
        }

        protected void HandleIntent(Intent intent)
        {
            // Because of the single-task launch mode, returning here from the add-voucher screen
            // arrives through this path. The list is then rebuilt from the shared vouchers.
            GetIntentData(intent);

            // Four fields of each shared voucher are copied into new objects in a new list, built
            // before the adapter is cleared and refilled.
            List<Models.Voucher> voucherList = new List<Models.Voucher>();
            foreach (var VoucherCheckoutDisplay in IxtaLialication.Current.CheckoutData.WeSellData.Vouchers)
            {
                voucherList.Add(new Models.Voucher
                {
                    VoucherNumber = VoucherCheckoutDisplay.VoucherNumber,
                    VoucherValue = VoucherCheckoutDisplay.VoucherValue,
                    ExpiryDate = VoucherCheckoutDisplay.ExpiryDate,
                    IssueDate = VoucherCheckoutDisplay.IssueDate
                });
            }
            checkoutDisplayVoucherAdapter.ClearData();
            checkoutDisplayVoucherAdapter.FeedData(voucherList);
            checkoutDisplayVoucherAdapter.NotifyDataSetChanged();
        }

        #endregion
        /// <summary>
        /// On alert button yes click events.
        /// </summary>
        private void OnAlertDialogYesClick(object sender, System.EventArgs e)
        {
            Finish();
        }

        /// <summary>
        /// On alert button No click events.
        /// </summary>
        private void OnAlertDialogNoClick(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// On add another voucher textview click.
        /// </summary>
        private void OnAddAnotherVoucherClick(object sender, System.EventArgs e)
        {
            // Switches the checkout to voucher payment and drops any partial method picked by
            // radio button, so the add-voucher screen starts from a voucher-only state.
            IxtaLialication.Current.CheckoutData.PaymentId = (int)EnumPaymentType.Voucher;
            IxtaLialication.Current.CheckoutData.WeSellData.PartialPaymentMethod = null;
            Intent CheckOutAddVoucherIntent = new Intent(ApplicationContext, typeof(CheckoutAddVoucherActivity));
            StartActivity(CheckOutAddVoucherIntent);
        }

        /// <summary>
        /// On pay now button click.
        /// </summary>
        private async void OnPayNowButtonClick(object sender, System.EventArgs e)
        {
            // Sums the voucher values and compares the sum with the basket total. Example: a total
            // of 50 with vouchers of 20 and 10 gives 30, so a balance of 20 is stored and a
            // partial method is needed. Vouchers of 30 and 25 give 55, which covers the total, so
            // the address screen opens directly.
            decimal voucherDataCheckValue = 0;
            if (!isPayButtonClicked)
            {
                isPayButtonClicked = true;

                foreach (Models.Voucher voucherData in IxtaLialication.Current.CheckoutData.WeSellData.Vouchers)
                {
                    voucherDataCheckValue += voucherData.VoucherValue;
                }

                if (voucherDataCheckValue < IxtaLialication.Current.CheckoutData.Basket.TotalSellCost)
                {
                    IxtaLialication.Current.CheckoutData.WeSellData.BalanceAmount = IxtaLialication.Current.CheckoutData.Basket.TotalSellCost - voucherDataCheckValue;

                    // Only the two handled partial types start a screen. Any other selected type
                    // starts nothing, and the flag stays set until OnPause clears it.
                    if (IxtaLialication.Current.CheckoutData.WeSellData.PartialPaymentMethod != null)
                    {
                        if (IxtaLialication.Current.CheckoutData.WeSellData.PartialPaymentMethod.PaymentId == (int)EnumPaymentType.Barclays_Card)
                        {
                            // Copies the skin code from the matching entry in the required-method
                            // list; First throws if that list has no entry of this type.
                            IxtaLialication.Current.CheckoutData.WeSellData.BarclaysSkinCode = IxtaLialication.Current.CheckoutData.WeSellData.RequiredPaymentMethodList.First(objMethod => objMethod.PaymentId == (int)EnumPaymentType.Barclays_Card).SkinCode;
                            Intent CheckOutAddressIntent = new Intent(this, typeof(CheckoutAddressActivity));
                            StartActivity(CheckOutAddressIntent);
                        }
                        else if (IxtaLialication.Current.CheckoutData.WeSellData.PartialPaymentMethod.PaymentId == (int)EnumPaymentType.PayPal)
                        {
                            // The second handled partial type opens its own checkout activity
                            // instead of the address screen.
                            Intent CheckOutDisplayVouchersIntent = new Intent(this, typeof(PaypalCheckoutActivity));
                            StartActivity(CheckOutDisplayVouchersIntent);
                        }
                    }
                    else
                    {
                        // No partial method has been chosen yet, so the user is told the shortfall
                        // and the flag is reset so they can pick one and press again.
                        Common.ShowToast(this, "Voucher total amount is less than " + IxtaLialication.Current.CheckoutData.Basket.TotalSellCost.ToString() + ".Please add more vouchers or select another payment method.", ToastLength.Long);
                        isPayButtonClicked = false;
                        return;
                    }
                }
                else
                {
                    RunOnUiThread(() =>
                    {
                        //This is checked to show progress bar until screen opens up.
                        progressDialog = ProgressDialog.Show(this, "", Common.GetStringResource(this, Resource.String.msgLoading), false, false);
                    });

                    progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);

                    Intent CheckOutAddressIntent = new Intent(ApplicationContext, typeof(CheckoutAddressActivity));
                    StartActivity(CheckOutAddressIntent);
                    // The loading dialog is dismissed right after StartActivity queues the next
                    // screen, unless this activity is already finishing.
                    if (!IsFinishing)
                    {
                        if (progressDialog != null)
                        {
                            progressDialog.Dismiss();
                        }
                    }
                    isPayButtonClicked = false;
                }
            }
        }

        /// <summary>
        /// Showing errors for network connection.
        /// </summary>
        private async Task<bool> CheckNetworkConnection()
        {
            // Returns false and shows an indefinite snackbar when offline. Its retry action only
            // hides the snackbar, so the caller has to check the connection again.
            if (await Common.IsConnectedToInternet())
            {
                return true;
            }
            else
            {
                Snackbar snackbar = Snackbar.Make(subTitleTextView, Common.GetStringResource(this, Resource.String.lblNetworkError), Snackbar.LengthIndefinite)
                    .SetAction(Common.GetStringResource(this, Resource.String.btnNetworkErrorRetry), action =>
                     {
                         Common.HideSnackBar();
                     });
                snackbar.Show();
                return false;
            }
        }

        /// <summary>
        /// Refresh added vouchers
        /// </summary>
        public static void RefreshAddedVouchers(int itemPosition, List<Models.Voucher> voucherDataList)
        {
            // Replaces the shared list with a copy of voucherDataList minus the entry at
            // itemPosition; RemoveAt throws if the position is outside the copy. Example: three
            // vouchers with position 1 leave the first and the third.
            IxtaLialication.Current.CheckoutData.WeSellData.Vouchers = new List<Models.Voucher>();
            foreach (var voucherData in voucherDataList)
            {
                IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.Add(voucherData);
            }
            IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.RemoveAt(itemPosition);
            checkoutDisplayVoucherAdapter.ClearData();
           
            // Removing the last voucher closes this screen; SetLayoutElments still runs afterwards
            // on the static views.
            if (IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.Count == 0)
            {
                activityInstance.Finish();
            }
            else
            {
                checkoutDisplayVoucherAdapter.FeedData(IxtaLialication.Current.CheckoutData.WeSellData.Vouchers);
                checkoutDisplayVoucherAdapter.NotifyDataSetChanged();
            }
            SetLayoutElments();
        }

        /// <summary>
        /// Set balance amount text view and radio buttons for remaining amount.
        /// </summary>
        public static  void SetLayoutElments()
        {
            // The balance is the basket total minus the voucher sum, floored at zero. Example: a
            // total of 40 with vouchers of 25 and 25 gives -10, shown as 0, and the payment
            // options and add link are hidden. A total of 40 with a single voucher of 25 shows 15
            // and rebuilds the radio buttons.
            decimal voucherTotalValue = 0;
            foreach (Models.Voucher voucherData in IxtaLialication.Current.CheckoutData.WeSellData.Vouchers)
            {
                voucherTotalValue += voucherData.VoucherValue;
            }

            decimal balanceAmount = IxtaLialication.Current.CheckoutData.Basket.TotalSellCost - voucherTotalValue;

            if (balanceAmount < 0)
            {
                balanceAmount = 0;
            }

            string txt = "Balance: " + balanceAmount.AsString();
            txtBalanceAmount.SetText(txt, TextView.BufferType.Normal);

            if (voucherTotalValue >= IxtaLialication.Current.CheckoutData.Basket.TotalSellCost)
            {
                radioBtnContainerLinearLayout.Visibility = ViewStates.Gone;
                txtBalanceAmountPaymentOption.Visibility = ViewStates.Gone;
                txtAddVoucher.Visibility = ViewStates.Gone;
            }
            else
            {
                radioBtnContainerLinearLayout.Visibility = ViewStates.Visible;
                txtBalanceAmountPaymentOption.Visibility = ViewStates.Visible;
                txtAddVoucher.Visibility = ViewStates.Visible;
                // A new group is built on every call and replaces the container's contents, so
                // repeated refreshes do not stack groups.
                radioGroup = new RadioGroup(tempActivity);
                parms = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent)
                {
                    LeftMargin = 16,
                    RightMargin = 16
                };
                foreach (PaymentType paymentMethodData in IxtaLialication.Current.CheckoutData.WeSellData.RequiredPaymentMethodList)
                {
                    // Vouchers are left out because these options pay the remainder that the
                    // vouchers do not cover.
                    if (paymentMethodData.PaymentId != (int)EnumPaymentType.Voucher)
                    {
                        RadioButton radioButton = new RadioButton(tempActivity);
                        radioButton.Click += (object sender, System.EventArgs e) =>
                        {
                            // Clears PaymentId, then finds the required method whose PaymentId
                            // equals the checked button's id. This works because each button's Id
                            // is set to its method's PaymentId below.
                            IxtaLialication.Current.CheckoutData.PaymentId = (int)EnumPaymentType.None;
                            IxtaLialication.Current.CheckoutData.WeSellData.PartialPaymentMethod = IxtaLialication.Current.CheckoutData.WeSellData.RequiredPaymentMethodList.Find(method => method.PaymentId == radioGroup.CheckedRadioButtonId);
                        };
                        radioButton.TextSize = 14.5F;
                        // The Id also serves as the payment type key that the click handler above
                        // reads back.
                        radioButton.Id = paymentMethodData.PaymentId;
                        radioButton.SetTextColor(Android.Graphics.Color.ParseColor("#666666"));
                        radioButton.SetText(paymentMethodData.PaymentTypeName, TextView.BufferType.Normal);
                        radioGroup.AddView(radioButton);
                        radioButton.Dispose();
                    }
                   
                }
                radioBtnContainerLinearLayout.RemoveAllViews();

                radioBtnContainerLinearLayout.AddView(radioGroup, parms);
            }
        }
    }

}
