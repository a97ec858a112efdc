/*
 * Drives the checkout payment-details screen: it picks a theme from the shared order type,
 * inflates the layout, looks up every view once, and builds the payment-method adapter, radio
 * listener and background worker before any data is shown. OnCreate must run these steps in order
 * (theme, base.OnCreate, FindControls, InitVariables, then basket validation) because each step
 * relies on what the one before it set up. OnResume and OnPause form a pair: the first attaches
 * the click handlers, starts the worker and reloads payment details, and the second detaches the
 * same handlers and calls UpdateGlobalData. All order state lives in
 * IxtaLialication.Current.CheckoutData, which this class reads and resets rather than copying into
 * its own fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using IxtaLia.Activities.Checkout;
using IxtaLia.Checkout.Adapters;
using IxtaLia.Helpers;
using RalriLin.EntitiesV1;
using RalriLin.EntitiesV1.BankDetail;
using RalriLin.EntitiesV1.Checkout;
using RalriLin.EntitiesV1.Members;
using RalriLin.Helpers;
using RalriLin.Helpers.Models;
using Square.Picasso;
using Color = Android.Graphics.Color;
using Member = RalriLin.Helpers.Models.Member;

namespace IxtaLia.Activities.Checkout
{
    [Activity(Label = "",
        ScreenOrientation = ScreenOrientation.Portrait,
        LaunchMode = LaunchMode.SingleTop)]
    public partial class PaymentDetailsActivity : BaseActivity
    {

        #region Attributes

        #region Private Variable(s)

        /// <summary>
        /// FindControls fills this field and the view fields below it. FindViewById returns null
        /// when the layout has no view with that id, which is why OnResume and OnPause check each
        /// view for null before touching its Click event.
        /// </summary>
        private ProgressBar progressBar;
        /// <summary>
        /// Many of these layouts come in sets for one section, such as no/actual/add for address,
        /// NIF, ID, bank and PayPal. Each is looked up by its own id, so a layout file that drops
        /// one of them leaves that field null.
        /// </summary>
        private LinearLayout deliveryNoteLayout;
        private LinearLayout weSellPaymentsMainLinearLayout;
        private LinearLayout noAddressLinearLayout;
        private LinearLayout priceInfoLinearLayout;
        private LinearLayout actualAddressLinearLayout;
        private LinearLayout addressLinearLayout;
        private LinearLayout voucherLinearLayout;
        private LinearLayout noVoucherLinearLayout;
        private LinearLayout voucherInfoLinearLayout;
        private LinearLayout paypalAddressInfoLinearLayout;
        private LinearLayout addAddressLinearLayout;
        private LinearLayout addNIFLinearLayout;
        private LinearLayout addIDLinearLayout;
        private LinearLayout bankDetailsLinearLayout;
        private LinearLayout noBankDetailsLinearLayout;
        private LinearLayout actualBankDetailsLinearLayout;
        private LinearLayout addBankDetailsLinearLayout;
        private LinearLayout actualPaypalDetailsLinearLayout;
        private LinearLayout paypalDetailsPresentLayout;
        private LinearLayout noPaypalAddressLinearLayout;
        private LinearLayout paypalDetailsLinearLayout;
        private LinearLayout addPaypalAddressLinearLayout;
        private LinearLayout paypalNoteLinearLayout;
        private LinearLayout actualNIFLinearLayout;
        private LinearLayout noNIFLinearLayout;
        private LinearLayout NIFLinearLayout;
        private LinearLayout actualIDLinearLayout;
        private LinearLayout noIDLinearLayout;
        private LinearLayout IDLinearLayout;
        private LinearLayout contactDetailsLinearLayout;
        private LinearLayout addContactDetailsLinearLayout;
        private LinearLayout noContactDetailsLinearLayout;
        private LinearLayout contactDetailsAvailableLinearLayout;
        private LinearLayout IdDetailsLinearLayout;

        /// <summary>
        /// Text views for the address, price totals and payment summary. Their Text values are not
        /// set anywhere in the code here except btnContinue, so they keep whatever the layout gives
        /// them until other members write to them.
        /// </summary>
        private TextView mainToolbarTitleTextView;
        private TextView changeAddressTxtView;
        private TextView changeNIFTxtView;
        private TextView changeIDTxtView;
        private TextView userNameTxtView;
        private TextView streetOneTxtView;
        private TextView streetTwoTxtView;
        private TextView townTxtView;
        private TextView countyTxtView;
        private TextView postCodeTxtView;
        private TextView totalQuantityTxtView;
        private TextView totalQuantityValueTxtView;
        private TextView deliveryValueTxtView;
        private TextView tradeValueTxtView;
        private TextView amountTextTxtView;
        private TextView amountValueTxtView;

        /// <summary>
        /// Both add-voucher views share OnAddNewVoucherClick in OnResume and OnPause, so a change
        /// to that handler affects both.
        /// </summary>
        private TextView addNewVoucher1TxtView;
        private TextView addNewVoucher2TxtView;
        private TextView addedVouchersTxtView;
        private TextView voucherTotalAmountValueTxtView;

        private TextView strikeOutAmountValue;
        private TextView paymentInfoResultTxtView;
        private TextView voucherValueTxtView;
        private TextView balanceInfoTxtView;
        private TextView paypalAddressTxtView;
        private TextView walletAddressTxtView;

        /// <summary>
        /// Shares OnAddWalletAddressClick with changeWalletAddressTxtView and
        /// addPaypalAddressLinearLayout, so all three views open the same flow.
        /// </summary>
        private TextView changeBitcoinWalletAddressTxtView;
        private TextView NIFTxtView;
        private TextView IDDOBTxtView;
        private TextView IDTypeTxtView;
        private TextView IDValueTxtView;
        private TextView IDDetailTxtView;
        private TextView TelephoneTxtView;
        private TextView contactNoTxtView;
        private TextView inStoreMembershipNoTxtView;
        private TextView changeContactDetailsTxtView;

        private TextView IDDetailheader;
        private TextView IDIssuedByTxtView;
        private TextView IDTypeTxt2View;
        private TextView IDValueTxt2View;
        private TextView IDIssuedBy2TxtView;
        private TextView IDDetail2TxtView;
        private TextView lanraNiaVoucherValueTxtView;
        private TextView lanraNiaHeaderTextView;
        private TextView lanraniaPayPalNote;
        private TextView paypalEmailId;

        private TextView changeWalletAddressTxtView;
        private View paypalShadowView;
        private View webuypaypalShadowView;

        private TextView bankAccountHolderName;
        private TextView bankAccountHolderSortCode;
        private TextView bankAccountHolderAccNumber;
        private TextView bankAccountHolderRollNo;
        private TextView changeBankDetailsTxtView;
        private TextView InBankuserNameTxtView;
        private TextView InBankNameTxtView;
        private TextView InBankAccountNoTxtView;
        private TextView InIfscTxtView;
        private TextView ESBank_numberTxtView;
        private TextView ESBank_IBANnumberTxtView;

        /// <summary>
        /// Grid that shows the payment methods. It is looked up here but not bound to
        /// paymentMethodsAdapter in the code shown.
        /// </summary>
        private ExpandableHeightGridView paymentMethodGridView;
        private RelativeLayout mainRelativeLayout;
        private Button btnContinue;
        private AlertDialog alert;
        private AlertDialog.Builder alrt;

        private View deliveryNoteShadowView;
        private View paymentMethodsShadowView;
        private View addressShadowView;
        private View priceInfoShadowView;
        private View goodsQueryShadowView;
        private View nifShadowView;
        private View idShadowView;
        private LinearLayout lanraNiaPaymentsMainLinearLayout;
        private LinearLayout lanraNiaVoucherLinearLayout;
        private LinearLayout goodsQueryLinearLayout;
        /// <summary>
        /// availPaymentMethods starts as null, while requiredPaymentMethodList is created empty in
        /// InitVariables.
        /// </summary>
        private List<PaymentMethod> availPaymentMethods;
        private AvailablePaymentMethodsAdapter paymentMethodsAdapter;
        private List<PaymentType> requiredPaymentMethodList;

        /// <summary>
        /// Member and address state for the screen. None of these fields is assigned in the methods
        /// shown, so they stay null until other members fill them.
        /// </summary>
        private Address userData;
        private BankDetails bankDetails;
        private InStoreMemberShip contactDetails;
        private Member memberData;
        private String memberWalletAddress;
        private string paypalAddress;
        private string MemberShipNo;
        private string ContactNumber;

        private List<RecycleOption> recycleOptions;

        private LinearLayout radioBtnContainerLinearLayout;
        private LinearLayout.LayoutParams parms;
        private RadioButtonOnClickListener radioButtonOnClickListener;

        /// <summary>
        /// Plain flags whose default is false.
        /// </summary>
        private bool clicked;
        private bool disableAddVoucher;
        private bool isAddressRequired = false;

        private RadioGroup radioGroup;
        /// <summary>
        /// Money totals start at 0m, so anything that reads them before a load sees zero and not a
        /// missing value.
        /// </summary>
        private decimal totalVoucherAmount = 0m;
        private decimal sellTotal = 0m;
        private decimal grandTotal = 0m;
        private string addedVouchersNumber;
        private int voucherPosition = 0;
        /// <summary>
        /// Starts at -1, the same value InitVariables writes to CheckoutData.PaymentId.
        /// </summary>
        private int selectedPaymentId = -1;

        /// <summary>
        /// InitVariables creates this worker, and OnResume starts it whenever it is idle.
        /// </summary>
        private BackgroundWorker backgroundWorker;

        /// <summary>
        /// Both voucher-availability flags start false, one for each order family (WeSell and
        /// LanraNia).
        /// </summary>
        private bool raiseErrorAndStopProcessing = false;
        private bool isVoucherAvailableWeSell = false;
        private bool isVoucherAvailableLanraNia = false;

        private string errorTitle;
        private string errorSubtitle;

        //outer included layout
        private LinearLayout errorLinearLayout;
        //inner included layout
        private TextView errorTitleTextView;
        /// <summary>
        /// Looked up through the generic ids txtView1, txtView2 and refreshBtn inside
        /// errorLinearLayout. A second view with those ids elsewhere in the layout could be found
        /// first.
        /// </summary>
        private TextView errorSubTitleTextView;
        private TextView textView6;
        private Button errorRefreshBtn;
        /// <summary>
        /// Created empty in InitVariables. The fields above hold the views it is meant to work
        /// with.
        /// </summary>
        private ErrorLayout errorLayout;

        /// <summary>
        /// Both lists are created empty in InitVariables, so code that reads them never finds null
        /// after OnCreate.
        /// </summary>
        private List<SpinnerValue> idTypes;
        private List<SpinnerValue> idValues;

        private RalriLin.Helpers.Models.Member memberDetails;
        private RalriLin.Helpers.Models.Member PassMemberDetails;


        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// The base activity reads this property to choose the layout to inflate.
        /// </summary>
        protected override int layoutResource => Resource.Layout.activityPaymentDetails;

        /// <summary>
        /// Screen name given to the base class, fixed for every order type.
        /// </summary>
        protected override string screenName => "Payment Details Screen";

        #endregion

        #region Private Function(s)

        /// <summary>
        /// The order of calls matters. The theme has to be in place before base.OnCreate builds the
        /// screen, views have to exist before FindControls, and InitVariables needs the found
        /// views. ValidateBasketPrices then decides whether the screen is set up or closed.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            // This runs before base.OnCreate so the light theme for WeSell and Advertisement
            // orders is active when the base class inflates layoutResource.
            GetIntentDataAndSetTheme();
            base.OnCreate(savedInstanceState);

            FindControls();
            InitVariables();
            // If validation fails, SetupActivity is skipped, the spinner is hidden, a long toast
            // is shown and the activity finishes. OnResume still runs its reload afterward unless
            // Finish stops the activity first.
            if (ValidateBasketPrices())
            {
                SetupActivity();
            }
            else
            {
                // This hides the spinner so it does not stay on screen while the toast is shown
                // and the activity closes.
                progressBar.Visibility = ViewStates.Gone;
                Common.ShowToast(this, "Incorrect data, can't proceed further", ToastLength.Long);
                Finish();
            }

            // This runs in both branches, so the button text is set even when the activity is
            // finishing.
            btnContinue.Text = Common.GetStringResource(this, Resource.String.ID_00004);
        }

        /// <summary>
        /// Each resume attaches one handler per view, and the next OnPause removes it. Without that
        /// pairing, every return to this screen would add one more subscription, and a single tap
        /// would run the handler several times.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();

            //VOUCHER LAYOUT
            if (noVoucherLinearLayout != null)
                noVoucherLinearLayout.Click += OnNoVoucherLinearLayoutClick;

            // Voucher layouts for the two order families get separate handlers. The adapter also
            // received noVoucherLinearLayout and lanraNiaVoucherLinearLayout in InitVariables.
            if (voucherLinearLayout != null)
                voucherLinearLayout.Click += OnVoucherLinearLayoutClick;

            if (lanraNiaVoucherLinearLayout != null)
                lanraNiaVoucherLinearLayout.Click += OnLanraNiaVoucherLinearLayoutClick;

            if (addNewVoucher1TxtView != null)
                addNewVoucher1TxtView.Click += OnAddNewVoucherClick;

            if (addNewVoucher2TxtView != null)
                addNewVoucher2TxtView.Click += OnAddNewVoucherClick;

            if (addedVouchersTxtView != null)
                addedVouchersTxtView.Click += OnAddedVouchersClick;

            //UPDATE ADDRESS
            if (changeAddressTxtView != null)
                changeAddressTxtView.Click += OnUpdateAddressClick;

            //UPDATE NIF
            if (changeNIFTxtView != null)
                changeNIFTxtView.Click += OnUpdateNIFClick;

            //UPDATE ID
            if (changeIDTxtView != null)
                changeIDTxtView.Click += OnUpdateIDClick;

            //ADD ADDRESS
            if (addAddressLinearLayout != null)
                addAddressLinearLayout.Click += OnUpdateAddressClick;

            //ADD NIF
            if (addNIFLinearLayout != null)
                addNIFLinearLayout.Click += OnUpdateNIFClick;

            //ADD ID
            if (addIDLinearLayout != null)
                addIDLinearLayout.Click += OnUpdateIDClick;

            //ADD BANK DETAILS
            if (addBankDetailsLinearLayout != null)
                addBankDetailsLinearLayout.Click += OnAddBankDetailsClick;
            //EDIT BANK DETAILS
            if (changeBankDetailsTxtView != null)
                changeBankDetailsTxtView.Click += OnAddBankDetailsClick;

            //EDIT PAYPAL ADDRESS
            if (changeWalletAddressTxtView != null)
                changeWalletAddressTxtView.Click += OnAddWalletAddressClick;

            //ADD PAYPAL ADDRESS
            if (addPaypalAddressLinearLayout != null)
                addPaypalAddressLinearLayout.Click += OnAddWalletAddressClick;

            //CONTINUE
            if (btnContinue != null)
                btnContinue.Click += OnContinueButtonClick;

            //ERROR REFRESH
            if (errorRefreshBtn != null)
                errorRefreshBtn.Click += OnRefreshButtonClick;

            // Bitcoin
            if (changeBitcoinWalletAddressTxtView != null)
                changeBitcoinWalletAddressTxtView.Click += OnAddWalletAddressClick;

            //CONTACT ADD
            if (noContactDetailsLinearLayout != null)
                noContactDetailsLinearLayout.Click += OnAddContactClick;

            //CONTACT EDIT
            if (changeContactDetailsTxtView != null)
                changeContactDetailsTxtView.Click += OnChangeContactDetailsClick;

            // The IsBusy check matters because BackgroundWorker.RunWorkerAsync throws if it is
            // called while the worker is still running, for example after a quick pause and
            // resume.
            if (backgroundWorker != null)
                if (!backgroundWorker.IsBusy) backgroundWorker.RunWorkerAsync();

            // resetting past basket web no
            if (IxtaLialication.Current.CheckoutData.WeSellData != null)
            {
                // Clearing the order number to 0 and the expiry to an empty string on every resume
                // means a WeSell order built on an earlier visit is not carried into the details
                // loaded next.
                IxtaLialication.Current.CheckoutData.WeSellData.WebOrderNumber = 0;
                IxtaLialication.Current.CheckoutData.WeSellData.WebOrderExpiry = "";
            }

            // This runs last, after the handlers are attached and the worker has started, so the
            // views can react to taps while loading is in progress. Because OnResume is async
            // void, any exception from this await is not returned to the caller.
            await LoadPaymentDetailsAndPerformPostLoadingOperations();
        }

        /// <summary>
        /// This removes exactly the handlers OnResume attached, using the same null checks, so
        /// every subscription is matched by one removal.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();

            //VOUCHER LAYOUT
            if (noVoucherLinearLayout != null)
                noVoucherLinearLayout.Click -= OnNoVoucherLinearLayoutClick;

            if (voucherLinearLayout != null)
                voucherLinearLayout.Click -= OnVoucherLinearLayoutClick;

            if (lanraNiaVoucherLinearLayout != null)
                lanraNiaVoucherLinearLayout.Click -= OnLanraNiaVoucherLinearLayoutClick;

            if (addNewVoucher1TxtView != null)
                addNewVoucher1TxtView.Click -= OnAddNewVoucherClick;

            if (addNewVoucher2TxtView != null)
                addNewVoucher2TxtView.Click -= OnAddNewVoucherClick;

            if (addedVouchersTxtView != null)
                addedVouchersTxtView.Click -= OnAddedVouchersClick;

            //UPDATE ADDRESS
            if (changeAddressTxtView != null)
                changeAddressTxtView.Click -= OnUpdateAddressClick;

            //UPDATE NIF
            if (changeNIFTxtView != null)
                changeNIFTxtView.Click -= OnUpdateNIFClick;

            //UPDATE ID
            if (changeIDTxtView != null)
                changeIDTxtView.Click -= OnUpdateIDClick;

            //ADD ADDRESS
            if (addAddressLinearLayout != null)
                addAddressLinearLayout.Click -= OnUpdateAddressClick;

            //ADD NIF
            if (addNIFLinearLayout != null)
                addNIFLinearLayout.Click -= OnUpdateNIFClick;

            //ADD ID
            if (addIDLinearLayout != null)
                addIDLinearLayout.Click -= OnUpdateIDClick;

            //ADD PAYPAL ADDRESS
            if (addPaypalAddressLinearLayout != null)
                addPaypalAddressLinearLayout.Click -= OnAddWalletAddressClick;

            //ADD BANK DETAILS
            if (addBankDetailsLinearLayout != null)
                addBankDetailsLinearLayout.Click -= OnAddBankDetailsClick;
            //EDIT BANK DETAILS
            if (changeBankDetailsTxtView != null)
                changeBankDetailsTxtView.Click -= OnAddBankDetailsClick;

            //EDIT PAYPAL ADDRESS
            if (changeWalletAddressTxtView != null)
                changeWalletAddressTxtView.Click -= OnAddWalletAddressClick;

            //CONTINUE
            if (btnContinue != null)
                btnContinue.Click -= OnContinueButtonClick;

            //ERROR REFRESH
            if (errorRefreshBtn != null)
                errorRefreshBtn.Click -= OnRefreshButtonClick;

            //bitcoin
            if (changeBitcoinWalletAddressTxtView != null)
                changeBitcoinWalletAddressTxtView.Click -= OnAddWalletAddressClick;

            //CONTACT ADD
            if (noContactDetailsLinearLayout != null)
                noContactDetailsLinearLayout.Click -= OnAddContactClick;

            //CONTACT EDIT
            if (changeContactDetailsTxtView != null)
                changeContactDetailsTxtView.Click -= OnChangeContactDetailsClick;

            // Runs on every pause after the handlers are removed, so the shared checkout data is
            // updated each time the user leaves the screen, not only when they continue.
            UpdateGlobalData();
        }

        /// <summary>
        /// Only WeSell and Advertisement orders switch to AppThemeLight. Other order types keep
        /// whatever theme the activity has without this call.
        /// </summary>
        private void GetIntentDataAndSetTheme()
        {
            if (IxtaLialication.Current.CheckoutData.OrderType == RalriLin.Entities.EnumOrderType.WeSell || IxtaLialication.Current.CheckoutData.OrderType == RalriLin.Entities.EnumOrderType.Advertisement)
            {
                SetTheme(Resource.Style.AppThemeLight);
            }

            // The inherited preferenceHelper is created lazily here, before base.OnCreate, and an
            // existing instance is reused.
            if (preferenceHelper == null)
                preferenceHelper = PreferenceHelper.With(this);
        }

        /// <summary>
        /// Must run after base.OnCreate, because the views come from the layout the base class
        /// inflates. Before that, every lookup would return null.
        /// </summary>
        private void FindControls()
        {
            progressBar = FindViewById<ProgressBar>(Resource.Id.paymentDetailsActivityProgressBar);

            mainRelativeLayout = FindViewById<RelativeLayout>(Resource.Id.paymentDetailsRelativeLayout);
            paymentMethodGridView = FindViewById<ExpandableHeightGridView>(Resource.Id.paymentMethodGridView);
            voucherLinearLayout = FindViewById<LinearLayout>(Resource.Id.voucherLayout);
            noVoucherLinearLayout = FindViewById<LinearLayout>(Resource.Id.noVoucherLinearLayout);
            noNIFLinearLayout = FindViewById<LinearLayout>(Resource.Id.noNIFLinearLayout);
            NIFLinearLayout = FindViewById<LinearLayout>(Resource.Id.NIFLinearLayout);
            noIDLinearLayout = FindViewById<LinearLayout>(Resource.Id.noIDLinearLayout);
            IDLinearLayout = FindViewById<LinearLayout>(Resource.Id.IDLinearLayout);
            noAddressLinearLayout = FindViewById<LinearLayout>(Resource.Id.noAddressLinearLayout);
            addressLinearLayout = FindViewById<LinearLayout>(Resource.Id.userAddressLinearLayout);
            changeAddressTxtView = FindViewById<TextView>(Resource.Id.changeAddressTxtView);
            changeNIFTxtView = FindViewById<TextView>(Resource.Id.changeNIFTxtView);
            changeIDTxtView = FindViewById<TextView>(Resource.Id.changeIDTxtView);
            deliveryNoteLayout = FindViewById<LinearLayout>(Resource.Id.deliveryNoteLayout);
            deliveryNoteShadowView = FindViewById<View>(Resource.Id.deliveryNoteShadowView);
            userNameTxtView = FindViewById<TextView>(Resource.Id.userNameTxtView);
            streetOneTxtView = FindViewById<TextView>(Resource.Id.streetOneTxtView);
            streetTwoTxtView = FindViewById<TextView>(Resource.Id.streetTwoTxtView);
            townTxtView = FindViewById<TextView>(Resource.Id.townTxtView);
            countyTxtView = FindViewById<TextView>(Resource.Id.countyTxtView);
            postCodeTxtView = FindViewById<TextView>(Resource.Id.postCodeTxtView);
            totalQuantityTxtView = FindViewById<TextView>(Resource.Id.totalQuantityTxtView);
            totalQuantityValueTxtView = FindViewById<TextView>(Resource.Id.totalQuantityValueTxtView);
            deliveryValueTxtView = FindViewById<TextView>(Resource.Id.deliveryValueTxtView);
            tradeValueTxtView = FindViewById<TextView>(Resource.Id.tradeValueTxtView);
            amountTextTxtView = FindViewById<TextView>(Resource.Id.amountTextTxtView);
            amountValueTxtView = FindViewById<TextView>(Resource.Id.amountValueTxtView);
            addNewVoucher1TxtView = FindViewById<TextView>(Resource.Id.addNewVoucher1TxtView);
            addNewVoucher2TxtView = FindViewById<TextView>(Resource.Id.addNewVoucher2TxtView);
            addedVouchersTxtView = FindViewById<TextView>(Resource.Id.addedVouchersTxtView);
            voucherTotalAmountValueTxtView = FindViewById<TextView>(Resource.Id.voucherTotalAmountValueTxtView);
            strikeOutAmountValue = FindViewById<TextView>(Resource.Id.strikeOutAmountValue);
            paymentInfoResultTxtView = FindViewById<TextView>(Resource.Id.paymentInfoResultTxtView);
            voucherInfoLinearLayout = FindViewById<LinearLayout>(Resource.Id.voucherInfoLayout);
            voucherValueTxtView = FindViewById<TextView>(Resource.Id.voucherValueTxtView);
            balanceInfoTxtView = FindViewById<TextView>(Resource.Id.balanceInfoTxtView);
            weSellPaymentsMainLinearLayout = FindViewById<LinearLayout>(Resource.Id.weSellPayments);
            lanraNiaPaymentsMainLinearLayout = FindViewById<LinearLayout>(Resource.Id.lanraNiaPayments);
            lanraNiaVoucherLinearLayout = FindViewById<LinearLayout>(Resource.Id.lanraNiaVoucherLinearLayout);
            lanraNiaVoucherValueTxtView = FindViewById<TextView>(Resource.Id.lanraNiaVoucherValueTxtView);
            lanraNiaHeaderTextView = FindViewById<TextView>(Resource.Id.lanraNiaHeaderTextView);

            walletAddressTxtView = FindViewById<TextView>(Resource.Id.walletAddressTxtView);
            changeBitcoinWalletAddressTxtView = FindViewById<TextView>(Resource.Id.changeBitcoinWalletAddressTxtView);

            NIFTxtView = FindViewById<TextView>(Resource.Id.NIFTxtView);
            IDDOBTxtView = FindViewById<TextView>(Resource.Id.IDDOBTxtView);
            IDTypeTxtView = FindViewById<TextView>(Resource.Id.IDTypeTxtView);
            IDValueTxtView = FindViewById<TextView>(Resource.Id.IDValueTxtView);
            IDDetailTxtView = FindViewById<TextView>(Resource.Id.IDDetailTxtView);
            TelephoneTxtView = FindViewById<TextView>(Resource.Id.TelephoneTxtView);
            actualAddressLinearLayout = FindViewById<LinearLayout>(Resource.Id.actualAddressLinearLayout);
            actualNIFLinearLayout = FindViewById<LinearLayout>(Resource.Id.actualNIFLinearLayout);
            actualIDLinearLayout = FindViewById<LinearLayout>(Resource.Id.actualIDLinearLayout);

            priceInfoLinearLayout = FindViewById<LinearLayout>(Resource.Id.priceInfoLinearLayout);
            paymentMethodsShadowView = FindViewById<View>(Resource.Id.paymentMethodsShadowView);
            addressShadowView = FindViewById<View>(Resource.Id.addressShadowView);
            priceInfoShadowView = FindViewById<View>(Resource.Id.priceInfoShadowView);
            goodsQueryShadowView = FindViewById<View>(Resource.Id.goodsQueryShadowView);
            nifShadowView = FindViewById<View>(Resource.Id.nifShadowView);
            idShadowView = FindViewById<View>(Resource.Id.idShadowView);
            goodsQueryLinearLayout = FindViewById<LinearLayout>(Resource.Id.goodsQueryLinearLayout);

            radioBtnContainerLinearLayout = FindViewById<LinearLayout>(Resource.Id.radioBtnContainerLinearLayout);
            btnContinue = FindViewById<Button>(Resource.Id.btn_continue);
            mainToolbarTitleTextView = FindViewById<TextView>(Resource.Id.mainToolbarTitleTextView);

            paypalAddressInfoLinearLayout = FindViewById<LinearLayout>(Resource.Id.paypalAddressInfoLayout);
            paypalAddressTxtView = FindViewById<TextView>(Resource.Id.paypalAddressTxtView);
            addAddressLinearLayout = FindViewById<LinearLayout>(Resource.Id.addAddressLinearLayout);
            addNIFLinearLayout = FindViewById<LinearLayout>(Resource.Id.addNIFLinearLayout);
            addIDLinearLayout = FindViewById<LinearLayout>(Resource.Id.addIDLinearLayout);

            // Lanrania
            lanraniaPayPalNote = FindViewById<TextView>(Resource.Id.lanraniaPayPalNote);

            bankDetailsLinearLayout = FindViewById<LinearLayout>(Resource.Id.bankDetailsLinearLayout);
            noBankDetailsLinearLayout = FindViewById<LinearLayout>(Resource.Id.noBankDetailsLinearLayout);
            actualBankDetailsLinearLayout = FindViewById<LinearLayout>(Resource.Id.actualBankDetailsLinearLayout);
            addBankDetailsLinearLayout = FindViewById<LinearLayout>(Resource.Id.addBankDetailsLinearLayout);
            bankAccountHolderName = FindViewById<TextView>(Resource.Id.BankAccountHolderName);
            bankAccountHolderSortCode = FindViewById<TextView>(Resource.Id.BankAccountHolderSortCode);
            bankAccountHolderAccNumber = FindViewById<TextView>(Resource.Id.BankAccountHolderAccNumber);
            bankAccountHolderRollNo = FindViewById<TextView>(Resource.Id.BankAccountHolderRollNo);
            changeBankDetailsTxtView = FindViewById<TextView>(Resource.Id.changeBankDetailsTxtView);

            actualPaypalDetailsLinearLayout = FindViewById<LinearLayout>(Resource.Id.actualPaypalDetailsLinearLayout);
            paypalEmailId = FindViewById<TextView>(Resource.Id.paypalEmailId);
            paypalShadowView = FindViewById<View>(Resource.Id.paypalShadowView);
            webuypaypalShadowView = FindViewById<View>(Resource.Id.webuypaypalShadowView);
            noPaypalAddressLinearLayout = FindViewById<LinearLayout>(Resource.Id.noPaypalAddressLinearLayout);
            paypalDetailsLinearLayout = FindViewById<LinearLayout>(Resource.Id.paypalDetailsLinearLayout);
            addPaypalAddressLinearLayout = FindViewById<LinearLayout>(Resource.Id.addPaypalAddressLinearLayout);
            paypalNoteLinearLayout = FindViewById<LinearLayout>(Resource.Id.paypalNoteLinearLayout);
            changeWalletAddressTxtView = FindViewById<TextView>(Resource.Id.changeWalletAddressTxtView);
            paypalDetailsPresentLayout = FindViewById<LinearLayout>(Resource.Id.paypalDetailsPresentLayout);

            contactDetailsLinearLayout = FindViewById<LinearLayout>(Resource.Id.contactDetailsLinearLayout);
            contactDetailsAvailableLinearLayout = FindViewById<LinearLayout>(Resource.Id.contactDetailsAvailableLinearLayout);
            addContactDetailsLinearLayout = FindViewById<LinearLayout>(Resource.Id.addContactDetailsLinearLayout);
            noContactDetailsLinearLayout = FindViewById<LinearLayout>(Resource.Id.noContactDetailsLinearLayout);
            contactNoTxtView = FindViewById<TextView>(Resource.Id.contactNoTxtView);
            inStoreMembershipNoTxtView = FindViewById<TextView>(Resource.Id.inStoreMembershipNoTxtView);
            changeContactDetailsTxtView = FindViewById<TextView>(Resource.Id.changeContactDetailsTxtView);

            IDIssuedByTxtView = FindViewById<TextView>(Resource.Id.IDIssuedByTxtView);
            IDDetailheader = FindViewById<TextView>(Resource.Id.IDDetailheader);
            IDTypeTxt2View = FindViewById<TextView>(Resource.Id.IDTypeTxt2View);
            IDValueTxt2View = FindViewById<TextView>(Resource.Id.IDValueTxt2View);
            IDIssuedBy2TxtView = FindViewById<TextView>(Resource.Id.IDIssuedBy2TxtView);
            IDDetail2TxtView = FindViewById<TextView>(Resource.Id.IDDetail2TxtView);


            errorLinearLayout = FindViewById<LinearLayout>(Resource.Id.errorLinearLayout);
            // The error views come from an included layout, so they are found through that
            // layout's own ids rather than screen-specific ones.
            errorTitleTextView = FindViewById<TextView>(Resource.Id.txtView1);
            errorSubTitleTextView = FindViewById<TextView>(Resource.Id.txtView2);
            errorRefreshBtn = FindViewById<Button>(Resource.Id.refreshBtn);
        }

        /// <summary>
        /// This must run after FindControls. The adapter is given noVoucherLinearLayout and
        /// lanraNiaVoucherLinearLayout, and if they were not yet found it would receive null.
        /// </summary>
        private void InitVariables()
        {
            // Created empty on each OnCreate, so required payment types from an earlier activity
            // instance are not kept.
            requiredPaymentMethodList = new List<PaymentType>();

            // The adapter receives the basket totals, order type and currency symbol as they are
            // at creation time. It also receives the two voucher layouts, which is why this call
            // comes after FindControls.
            paymentMethodsAdapter = new AvailablePaymentMethodsAdapter(this,
                IxtaLialication.Current.CheckoutData.Basket.TotalSellCost,
                IxtaLialication.Current.CheckoutData.Basket.TotalCashAmount,
                IxtaLialication.Current.CheckoutData.OrderType,
                IxtaLialication.Current.CurrencySymbol,
                noVoucherLinearLayout, lanraNiaVoucherLinearLayout);

            // The listener is given the activity itself, so its clicks can reach this instance's
            // state.
            radioButtonOnClickListener = new RadioButtonOnClickListener(this);
            // Resets the shared selection to -1 on each create, so a payment method chosen on an
            // earlier visit is not kept once the screen is rebuilt.
            IxtaLialication.Current.CheckoutData.PaymentId = -1;
            // Only orders that carry LanraNiaData have a recycle option, so the reset is skipped for
            // the other order types.
            if (IxtaLialication.Current.CheckoutData.LanraNiaData != null)
            {
                IxtaLialication.Current.CheckoutData.LanraNiaData.RecycleId = -1;
            }


            // A fresh error helper for each activity instance.
            errorLayout = new ErrorLayout();

            // Cancellation is turned off, so once GeneratePaypalTokenBW starts, OnPause cannot
            // stop it. DoWork runs on a thread-pool thread, so that handler must not touch views
            // directly.
            backgroundWorker = new BackgroundWorker();
            backgroundWorker.WorkerSupportsCancellation = false;
            backgroundWorker.DoWork += GeneratePaypalTokenBW;
            backgroundWorker.RunWorkerCompleted += RunWorkerCompleted;

            // These lists start empty. Whatever fills them is outside the methods shown.
            idTypes = new List<SpinnerValue>();
            idValues = new List<SpinnerValue>();

        }
        /// <summary>
        /// Attached in InitVariables. Its body is empty, so when the worker finishes nothing runs
        /// on the UI thread in response.
        /// </summary>
        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        #endregion

    }
}
