/*
 * Runs the email-and-password sign-in screen. It checks the two fields, can get a reCAPTCHA token
 * through a hidden WebView, and then logs in on a BackgroundWorker. A successful login loads
 * post-login settings, starts basket and favourites sync in the background, and moves to the
 * screen chosen by the flags passed to the constructor. Server errors arrive as
 * ApplicationException messages that contain numeric codes, and the code decides what the user
 * sees next: a verification alert with a resend button, a consent dialog whose box must be ticked
 * before login is retried, a reCAPTCHA challenge, or a snackbar. Click handlers are attached in
 * OnResume and removed in OnPause, so every view they use must be found in OnCreateView first.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.Net;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Webkit;
using IxtaLia.Activities;
using IxtaLia.Helpers;
using AndroidX.Core.Content;
using IxtaLia.Activities.MyAccount;
using AndroidX.Fragment.App;
using System.Collections.Generic;
using IxtaLia.Activities.OrderTracking;
using Android.Content.PM;
using Android.Util;
using RalriLin.EntitiesV1.Settings;
using RalriLin.RepositoriesV1;
using Firebase.Messaging;
using AndroidApp = Android.App.Application;
using Android.Text;
using Android.Text.Style;
using Android.Graphics;
using Microsoft.AppCenter.Crashes;
using Android.Text.Method;
using Newtonsoft.Json;
using Google.Android.Material.Snackbar;
using RalriLin.Helpers.Models;
using System.Linq;
using IxtaLia.Activities.Membership;
using IxtaLia.Helpers.AppAnalytics;
using Android.Runtime;

namespace IxtaLia.Fragments
{
    /// <summary>
    /// Fragment hosted by the sign-in/sign-up activity. Most fields are views looked up once in
    /// OnCreateView. The rest are the two alert dialogs built in code and the workers that run
    /// login and its follow-up work off the UI thread.
    /// </summary>
    public class UserSignInFragment : AndroidX.Fragment.App.Fragment
    {
        private EditText textEmailID;
        private EditText textpassword;
        private CheckBox showPasswordChkBox;
        private CheckBox termsAndConditionCheckBox;
        private TextView textForgotPassword;
        private TextView tvSignUpMessage, tvHeader, tvMessage, tvGdprHeader;
        private Button signINBtn,btnSignIn, btnContinue, btnCancel;
        private ProgressDialog progressDialog;
        private AlertDialog signInAlert, gdprAlert;
        public UserSignInSignUpActivity objActvity;
        private Context context;
        private ImageView btnCancelAlertGDPR, btnCancelAlertSignIn;
        private View view;
        /// <summary>
        /// Listener on the show-password checkbox. It is given the password field so it can change
        /// how that field shows its text.
        /// </summary>
        private CustomCheckBoxClickListener customCheckBoxClickListener;
        /// <summary>
        /// Performs the login call and the basket and favourites sync. It is created with the
        /// activity and the sign-in button.
        /// </summary>
        private UserSession userSession;
        /// <summary>
        /// The login, confirmation-email, basket and favourites workers get their DoWork handlers
        /// in InitVariables and share the empty RunWorkerCompleted handler. The IsBusy checks
        /// before each RunWorkerAsync stop a second start while one is running, which would throw.
        /// </summary>
        public BackgroundWorker backgroundWorker, bwBasketSyncWorker, sendEmailConfirmationWorker, syncFavouriteDataWorker, syncBackInStockWorker;
        /// <summary>
        /// These four request flags decide where a successful login goes. Only the four-argument
        /// constructor sets them; otherwise they stay false.
        /// </summary>
        private bool reqFromBasketActivity = false;
        private bool reqFromProductInfoActivity = false;
        private bool navigateToOrderTracking = false;
        private bool reqFromMemberShipActivity = false;
        PreferenceHelper preferenceHelper;
        /// <summary>
        /// The fragment's arguments, read once in OnCreate. The My Account branch of the login
        /// reads its HandleOnBackClick flag.
        /// </summary>
        Bundle bundle;
        /// <summary>
        /// When true, the verification alert's button only closes the alert instead of sending the
        /// confirmation email.
        /// </summary>
        private bool reSendConfirmationLink = false;
        private bool isUserValid;
        public static bool isAppStartedUsingDeepLink;
        /// <summary>
        /// Message toasted when Continue is tapped with the consent box unticked. ShowGDPRDialog
        /// sets it for each error code.
        /// </summary>
        private string continueToastText;

        /// <summary>
        /// Records which screen asked for sign-in. The membership and product-info flags default to
        /// false, so callers may pass only the first two flags.
        /// </summary>
        public UserSignInFragment(bool reqFromBasketActivity, bool navigateToOrderTracking, bool reqFromMemberShipActivity = false, bool reqFromProdInfoActivity = false)
        {
            this.reqFromBasketActivity = reqFromBasketActivity;
            this.reqFromProductInfoActivity = reqFromProdInfoActivity;
            this.navigateToOrderTracking = navigateToOrderTracking;
            this.reqFromMemberShipActivity = reqFromMemberShipActivity;
        }

        /// <summary>
        /// Needed because Android recreates fragments through a public no-argument constructor. A
        /// fragment made this way has every request flag false, so it ends on the My Account screen
        /// after login.
        /// </summary>
        public UserSignInFragment()
        {
          
        }

        /// <summary>
        /// Member id of the user who just logged in. It is taken from the stored member JSON and
        /// passed to the membership card screen.
        /// </summary>
        int userId = 0;
        /// <summary>
        /// Email address used to resend the confirmation link. It stays empty until a login fails
        /// with the verification code; it is then cut out of the error message.
        /// </summary>
        public string memberemail;
        /// <summary>
        /// Hidden WebView that hosts the invisible reCAPTCHA page. Each showRecaptcha call gives it
        /// a new client.
        /// </summary>
        private WebView invisibleRecaptcha;
        private RecaptchaWebViewClient recaptchaWebViewClient;

        /// <summary>
        /// Only caches the preference helper and the arguments bundle. Views are created later, in
        /// OnCreateView.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            preferenceHelper = PreferenceHelper.With(this.Activity.ApplicationContext);
            // Keeps a bundle that is already held, so the arguments are read only once.
            if (bundle == null)
            {
                bundle = Arguments;
            }
        }


        /// <summary>
        /// The order matters. FindControls fills the fields that InitVariables hands to the
        /// checkbox listener and to UserSession. SetupActivity needs both the views and the context
        /// that InitVariables sets.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.fragment_user_account, container, false);
            FindControls();

            InitVariables(container);
            SetupActivity();

            return view;
        }

        /// <summary>
        /// Attaches every click handler. OnPause removes the same set, so a pause-resume cycle
        /// never leaves a handler attached twice. Views that are still null are skipped.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            if (textForgotPassword != null)
            {
                textForgotPassword.Click += OnForgotPasswordClick;
            }

            if (signINBtn != null)
            {
                signINBtn.Click += OnSignInButtonClick;
            }  
            
            if (btnSignIn != null)
            {
                btnSignIn.Click += OnButtonSendConfirmationLinkClicked;
            }

            if (btnCancelAlertGDPR != null)
            {
                btnCancelAlertGDPR.Click += OnCancelAlertClicked;
            }
            if (btnCancelAlertSignIn != null)
            {
                btnCancelAlertSignIn.Click += OnCancelAlertClicked;
            }

            if (btnContinue != null)
            {
                btnContinue.Click += OnGDPRContinueButtonClicked;
            }

            if (btnCancel != null)
            {
                btnCancel.Click += OnGPDRAlertCancelClicked;
            }
        }

        /// <summary>
        /// Continue button of the consent dialog. Login is retried only when the box is ticked, and
        /// LoginUserBW then sends the ticked state as the agreement value.
        /// </summary>
        void OnGDPRContinueButtonClicked(object sender, EventArgs e)
        {
            if (termsAndConditionCheckBox.Checked)
            {      
                gdprAlert?.Hide();
                HideKeyboard(textEmailID);        

                // The fields are checked again before retrying. If they fail, the validation toast
                // shows and the dialog stays hidden, so the user must tap Sign in again.
                if (ValidateInputFields())
                {
                    // Unlike OnSignInButtonClick, this retry never goes through reCAPTCHA. The
                    // worker runs with no argument, so no token is sent.
                    if (!backgroundWorker.IsBusy)
                        backgroundWorker.RunWorkerAsync();
                    return;
                }
            }
            else
            {
                Toast.MakeText(context, continueToastText, ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Cancel in the consent dialog. It hides the dialog and clears the checkbox so a later
        /// dialog starts unticked.
        /// </summary>
        void OnGPDRAlertCancelClicked(object sender, EventArgs e)
        {
            gdprAlert?.Hide();
            if (termsAndConditionCheckBox.Checked)
                termsAndConditionCheckBox.Checked = false;
        }

        /// <summary>
        /// Mirrors OnResume, removing each handler that was added there.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
            if (textForgotPassword != null)
            {
                textForgotPassword.Click -= OnForgotPasswordClick;
            }

            if (signINBtn != null)
            {
                signINBtn.Click -= OnSignInButtonClick;
            }

            if(btnSignIn != null)
            {
                btnSignIn.Click -= OnButtonSendConfirmationLinkClicked;
            }

            if(btnCancelAlertGDPR != null)
            {
                btnCancelAlertGDPR.Click -= OnCancelAlertClicked;
            }
            if (btnCancelAlertSignIn != null)
            {
                btnCancelAlertSignIn.Click -= OnCancelAlertClicked;
            }

            if(btnContinue != null)
            {
                btnContinue.Click -= OnGDPRContinueButtonClicked;
            }

            if (btnCancel != null)
            {
                btnCancel.Click -= OnGPDRAlertCancelClicked;
            }
        }

        /// <summary>
        /// Finds the views of the main layout. The alert dialogs' views live in separately inflated
        /// layouts, so SetupActivity and SetupGDPRAlert find them.
        /// </summary>
        private void FindControls()
        {
            textEmailID = view.FindViewById<EditText>(Resource.Id.text_email_id);
            textpassword = view.FindViewById<EditText>(Resource.Id.text_password);
            showPasswordChkBox = view.FindViewById<CheckBox>(Resource.Id.cbx_show_password);
            textForgotPassword = view.FindViewById<TextView>(Resource.Id.tvw_forgot_password);
            signINBtn = view.FindViewById<Button>(Resource.Id.sign_in_button);
            invisibleRecaptcha = view.FindViewById<WebView>(Resource.Id.invisible_recaptcha);
        }

        /// <summary>
        /// Takes the context from the container, so OnCreateView must be given a parent. Builds the
        /// workers and a spinner-only progress dialog that the user cannot cancel, so it stays
        /// until code dismisses it.
        /// </summary>
        private void InitVariables(ViewGroup container)
        {
            context = container.Context;
            customCheckBoxClickListener = new CustomCheckBoxClickListener(textpassword);
            showPasswordChkBox.SetOnCheckedChangeListener(customCheckBoxClickListener);
            // Both start empty. ShowGDPRDialog fills continueToastText, and the verification error
            // branch fills memberemail.
            continueToastText = "";
            memberemail = "";
            userSession = new UserSession(Activity, signINBtn);
            backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = false };
            backgroundWorker.DoWork += LoginUserBW;
            backgroundWorker.RunWorkerCompleted += RunWorkerCompleted;

            sendEmailConfirmationWorker = new BackgroundWorker { WorkerSupportsCancellation = false };
            sendEmailConfirmationWorker.DoWork += SenEmailConfirmation;
            sendEmailConfirmationWorker.RunWorkerCompleted += RunWorkerCompleted;

            bwBasketSyncWorker = new BackgroundWorker { WorkerSupportsCancellation = false };
            bwBasketSyncWorker.DoWork += SyncBasket;
            bwBasketSyncWorker.RunWorkerCompleted += RunWorkerCompleted;

            syncFavouriteDataWorker = new BackgroundWorker { WorkerSupportsCancellation = false };
            syncFavouriteDataWorker.DoWork += syncFavouriteData;
            syncFavouriteDataWorker.RunWorkerCompleted += RunWorkerCompleted;

            // Login, reCAPTCHA and the confirmation email all share this one progress dialog.
            progressDialog = new ProgressDialog(Activity) { Indeterminate = true };
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressDialog.SetMessage(Helpers.Common.GetStringResource(Activity, Resource.String.pleaseWaitText));
            progressDialog.SetCancelable(false);
        }

        /// <summary>
        /// Underlines the forgot-password link and builds the verification alert and the consent
        /// dialog once. When the starting intent carries an email address, it pre-fills the field
        /// and toasts the outcome reported by the screen that sent it.
        /// </summary>
        private void SetupActivity()
        {
            string forgotPasswordText = Helpers.Common.GetStringResource(Activity, Resource.String.forgot_password);
            SpannableString content = new SpannableString(forgotPasswordText);
            // The underline covers the whole string, from index 0 to its length.
            content.SetSpan(new UnderlineSpan(), 0, Convert.ToString(forgotPasswordText).Length, 0);
            textForgotPassword.SetText(content, TextView.BufferType.Normal);

            // The alert's button has the same resource id, sign_in_button, as the main button, but
            // it is looked up in its own inflated view. So btnSignIn and signINBtn are different
            // buttons with different handlers.
            signInAlert = new AlertDialog.Builder(Activity).Create();
            View signInView = Activity.LayoutInflater.Inflate(Resource.Layout.signin_alert, null);
            tvSignUpMessage = signInView.FindViewById<TextView>(Resource.Id.signin_alert_title);
            btnCancelAlertSignIn = signInView.FindViewById<ImageView>(Resource.Id.btnAlertClose);
            tvHeader = signInView.FindViewById<TextView>(Resource.Id.signin_alert_header);
            btnSignIn = signInView.FindViewById<Button>(Resource.Id.sign_in_button);
            signInAlert.SetView(signInView);
            // Not cancelable: it closes only through its close icon or its button.
            signInAlert.SetCancelable(false);
            SetupGDPRAlert();

            // Check if emailaddress available in intent then pre-populate the email field
            if (!string.IsNullOrEmpty(Activity.Intent.GetStringExtra("emailAddress")))
            {
                HideKeyboard(textEmailID);
                this.textEmailID.Text = Activity.Intent.GetStringExtra("emailAddress");
                // passwordUpdated decides which success toast to show. Without it, the sign-up
                // toast is used.
                if (Activity.Intent.GetBooleanExtra("passwordUpdated", false))
                {
                    Common.ShowToast(context, Helpers.Common.GetStringResource(this.Activity, Resource.String.signInSuccessToast), ToastLength.Short);
                }
                else
                    Helpers.Common.ShowToast(context, Helpers.Common.GetStringResource(this.Activity, Resource.String.signUpSuccessToast), ToastLength.Short);
            }
        }

        /// <summary>
        /// Builds the consent dialog once. ShowGDPRDialog later replaces its header, message and
        /// checkbox text for the specific error code.
        /// </summary>
        void SetupGDPRAlert()
        {
            gdprAlert = new AlertDialog.Builder(Activity).Create();
            View gdprPopUpView = Activity.LayoutInflater.Inflate(Resource.Layout.dialog_gdpr, null);
            tvMessage = gdprPopUpView.FindViewById<TextView>(Resource.Id.signin_alert_title);
            string alertMessagePart1 = Helpers.Common.GetStringResource(context, Resource.String.gdpr_dialog_desc_0);
            // @X in the text is replaced with the minimum age from app settings. This first text
            // is overwritten when the dialog is shown.
            tvMessage.SetText(alertMessagePart1.Replace("@X", IxtaLialication.Current.AppSettings.gdprMinimumAgeLimit.ToString() ?? ""), TextView.BufferType.Normal);
            btnCancel = gdprPopUpView.FindViewById<Button>(Resource.Id.btn_Cancel);
            // The consent dialog keeps its own header, separate from the sign-in alert header.
            tvGdprHeader = gdprPopUpView.FindViewById<TextView>(Resource.Id.signin_alert_header);
            btnContinue = gdprPopUpView.FindViewById<Button>(Resource.Id.gdpr_button);
            btnCancelAlertGDPR = gdprPopUpView.FindViewById<ImageView>(Resource.Id.btnAlertClose);
            termsAndConditionCheckBox = gdprPopUpView.FindViewById<CheckBox>(Resource.Id.gdpr_terms_and_condition_checkbox);
            gdprAlert.SetView(gdprPopUpView);
            gdprAlert.SetCancelable(false);
        }
        /// <summary>
        /// Fills and shows the consent dialog for a login error whose message carries a consent
        /// code. The first match wins, in the order 1402, 1403, 1400; any other message, such as
        /// one with 1401, takes the last branch. Each branch sets the header, the message, the
        /// checkbox label and the toast text used by the Continue button.
        /// </summary>
        private void ShowGDPRDialog(string errorCode)
        {
            string alertMessagePart2;
            string checkboxText;
            if (errorCode.Contains("1402"))
            {
                tvGdprHeader.Text = Helpers.Common.GetStringResource(context, Resource.String.gdpr_dialog_title_3);
                alertMessagePart2 = Helpers.Common.GetStringResource(context, Resource.String.gdpr_sign_in_dialog_desc_updated);
                checkboxText = Helpers.Common.GetStringResource(context, Resource.String.gdpr_sign_in_checkbox_text_1);
                continueToastText = Helpers.Common.GetStringResource(context, Resource.String.signInTermsNConditions);
                
            }
            else if (errorCode.Contains("1403"))
            {
                tvGdprHeader.Text = Helpers.Common.GetStringResource(context, Resource.String.gdpr_dialog_title_1);
                alertMessagePart2 = Helpers.Common.GetStringResource(context, Resource.String.gdpr_dialog_desc_1);
                checkboxText = Helpers.Common.GetStringResource(context, Resource.String.gdpr_dialog_desc_2);
                continueToastText = Helpers.Common.GetStringResource(context, Resource.String.txt_privacy_message_part_3);
            }
            else if (errorCode.Contains("1400"))
            {
                tvGdprHeader.Text = Helpers.Common.GetStringResource(context, Resource.String.gdpr_dialog_title_5);
                alertMessagePart2 = Helpers.Common.GetStringResource(context, Resource.String.gdpr_dialog_desc_0);
                alertMessagePart2 = alertMessagePart2.Replace("@X", IxtaLialication.Current.AppSettings.gdprMinimumAgeLimit.ToString() ?? "");
                checkboxText = Helpers.Common.GetStringResource(context, Resource.String.gdpr_dialog_desc_5_part_2);
                checkboxText = checkboxText.Replace("@X", IxtaLialication.Current.AppSettings.gdprMinimumAgeLimit.ToString() ?? "");
                continueToastText = Helpers.Common.GetStringResource(context, Resource.String.every_user_continue);
            }
            else
            {
                tvGdprHeader.Text = Helpers.Common.GetStringResource(context, Resource.String.gdpr_dialog_title_5);
                alertMessagePart2 = Helpers.Common.GetStringResource(context, Resource.String.gdpr_dialog_desc_2);
                checkboxText = Helpers.Common.GetStringResource(context, Resource.String.txt_privacy_message_part_1);
                checkboxText = checkboxText.Replace("@X", IxtaLialication.Current.AppSettings.gdprMinimumAgeLimit.ToString() ?? "");
                continueToastText = Helpers.Common.GetStringResource(context, Resource.String.txt_privacy_message_part_2);
            }
           
            // The dialog is shown before its text is set, and the text views update in place while
            // it is visible.
            gdprAlert.Show();
            string checkboxTextConvertSpannable = checkboxText;
            SpannableString checkboxTextConvertSpannableSpannable = new SpannableString(checkboxTextConvertSpannable);
            SpannableString alertMessagePart2Spannable = new SpannableString(alertMessagePart2);
            PrivacyPolicyClickableSpan privacyPolicyClickableSpan = new PrivacyPolicyClickableSpan(Activity);
            TermsAndConditionsClickableSpan termsandConditionSpan = new TermsAndConditionsClickableSpan(context);
            if (checkboxText.ToLower().Contains(Helpers.Common.GetStringResource(context, Resource.String.gdpr_terms_condition_text).ToLower()))
            {
                int queryStart = checkboxText.ToLower().IndexOf(Helpers.Common.GetStringResource(context, Resource.String.gdpr_terms_condition_text).ToLower());
                int queryend = queryStart + Helpers.Common.GetStringResource(context, Resource.String.gdpr_terms_condition_text).Length;
                // ExclusiveExclusive keeps the span from growing when text is inserted at either
                // edge.
                checkboxTextConvertSpannableSpannable.SetSpan(termsandConditionSpan, queryStart, queryend, SpanTypes.ExclusiveExclusive);
                checkboxTextConvertSpannableSpannable.SetSpan(new ForegroundColorSpan(Color.ParseColor("#0080FF")), queryStart, queryend, SpanTypes.ExclusiveExclusive);
            }
            if (checkboxText.ToLower().Contains(Helpers.Common.GetStringResource(context, Resource.String.privacy_policy).ToLower()))
            {
                string privacyPolicy = Helpers.Common.GetStringResource(context, Resource.String.privacy_policy);
                int queryStart = checkboxText.ToLower().IndexOf(privacyPolicy.ToLower());
                int queryend = queryStart + privacyPolicy.Length;
                checkboxTextConvertSpannableSpannable.SetSpan(privacyPolicyClickableSpan, queryStart, queryend, SpanTypes.ExclusiveExclusive);
                checkboxTextConvertSpannableSpannable.SetSpan(new ForegroundColorSpan(Color.ParseColor("#0080FF")), queryStart, queryend, SpanTypes.ExclusiveExclusive);
            }
            // In the message, the or-text phrase becomes the link. It opens the terms screen for
            // code 1402 and the privacy policy for every other code.
            if (alertMessagePart2.ToLower().Contains(Helpers.Common.GetStringResource(context, Resource.String.gdpr_or_text).ToLower()))
            {
                string orText = Helpers.Common.GetStringResource(context, Resource.String.gdpr_or_text);
                int queryStart = alertMessagePart2.ToLower().IndexOf(orText.ToLower());
                int queryend = queryStart + orText.Length;
                if(errorCode.Contains("1402")){
                    alertMessagePart2Spannable.SetSpan(termsandConditionSpan, queryStart, queryend, SpanTypes.ExclusiveExclusive);
                }
                else{
                    alertMessagePart2Spannable.SetSpan(privacyPolicyClickableSpan, queryStart, queryend, SpanTypes.ExclusiveExclusive);
                }
                alertMessagePart2Spannable.SetSpan(new ForegroundColorSpan(Color.ParseColor("#0080FF")), queryStart, queryend, SpanTypes.ExclusiveExclusive);
            }
            // The checkbox is made visible every time, whichever branch ran.
            termsAndConditionCheckBox.Visibility = ViewStates.Visible;
            tvMessage.SetText(alertMessagePart2Spannable, TextView.BufferType.Normal);
            // LinkMovementMethod lets taps reach the clickable spans in both the message and the
            // checkbox label. Without it, the links would be coloured but would not respond.
            tvMessage.MovementMethod = LinkMovementMethod.Instance;
            termsAndConditionCheckBox.SetText(checkboxTextConvertSpannableSpannable, TextView.BufferType.Normal);
            termsAndConditionCheckBox.MovementMethod = LinkMovementMethod.Instance;
        }

        /// <summary>
        /// Prepares and shows the verification alert. For a verified user it only swaps the
        /// progress dialog for the alert and keeps whatever text the alert already had. For an
        /// unverified user, the resend flag chooses between the pending-verification text, which
        /// names the typed email, and the failure text with an edit-email button.
        /// </summary>
        private void ShowDialog(bool isUserVerified,bool reSendConfirmationLinkClicked)
        {
            if (!isUserVerified)
            {
                if (reSendConfirmationLinkClicked)
                {
                    tvHeader.Text = Helpers.Common.GetStringResource(this.Activity, Resource.String.sign_up_verfication_pending_title);
                    tvHeader.SetCompoundDrawablesWithIntrinsicBounds(ContextCompat.GetDrawable(context, Resource.Drawable.ic_sign_up_verfication_pending),null,null,null);
                    string signUpBodyText = Helpers.Common.GetStringResource(this.Activity, Resource.String.sign_up_re_send_verfication_body_text);
                    // @X becomes the typed email address, and the result is parsed as HTML.
                    signUpBodyText = signUpBodyText.Replace("@X", textEmailID.Text);
                    tvSignUpMessage.SetText(Android.Text.Html.FromHtml(signUpBodyText), TextView.BufferType.Normal);
                    btnSignIn.Text = Helpers.Common.GetStringResource(this.Activity, Resource.String.sign_up_resned_button_text);
                }
                else
                {
                    tvHeader.Text = Helpers.Common.GetStringResource(this.Activity, Resource.String.sign_up_failed_title);
                    tvHeader.SetCompoundDrawablesWithIntrinsicBounds(ContextCompat.GetDrawable(context, Resource.Drawable.ic_sign_up_failed), null, null, null);

                    tvSignUpMessage.SetText(Android.Text.Html.FromHtml(Helpers.Common.GetStringResource(this.Activity, Resource.String.sign_up_failed_body_text)), TextView.BufferType.Normal);
                    btnSignIn.Text = Helpers.Common.GetStringResource(this.Activity, Resource.String.sign_up_edit_email_button_text);
                }
            }
            // Must run on the UI thread; the login path calls this through RunOnUiThread.
            progressDialog.Dismiss();
            signInAlert.Show();
        }

        /// <summary>
        /// Opens the forgot-password screen on top of this one without finishing the current
        /// activity.
        /// </summary>
        private void OnForgotPasswordClick(object sender, EventArgs e)
        {
           Activity.StartActivity(typeof(UserForgotPasswordActivity));
        }

        /// <summary>
        /// Button of the verification alert. Normally it hides the alert and resends the
        /// confirmation email, getting a reCAPTCHA token first when the email-flood setting is on.
        /// With reSendConfirmationLink set, it only clears the flag and closes the alert.
        /// </summary>
        void OnButtonSendConfirmationLinkClicked(object sender, EventArgs e)
        {
            if (!reSendConfirmationLink)
            {
                signInAlert?.Hide();

                // In this case the email is not sent here. showRecaptcha is told this is a resend,
                // and the confirmation worker is not started.
                if (IxtaLialication.Current.AppSettings.isEmailFloodRecaptchaEnabled)
                {
                    progressDialog.SetMessage(Helpers.Common.GetStringResource(Activity, Resource.String.getRecaptchaTokenMsg));
                    Activity.RunOnUiThread(() => progressDialog.Show());
                    showRecaptcha(true);
                    return;
                }

                // Without reCAPTCHA the confirmation worker runs, and SenEmailConfirmation sends
                // only if memberemail was taken from a login error.
                if (!sendEmailConfirmationWorker.IsBusy)
                    sendEmailConfirmationWorker.RunWorkerAsync();
            }
            else
            {
                reSendConfirmationLink = false;
                signInAlert.Hide();
            }
        }
        /// <summary>
        /// Shared by the close icons of both dialogs. It hides both, whichever was open, and clears
        /// the consent box.
        /// </summary>
        void OnCancelAlertClicked(object sender, EventArgs e)
        {
            signInAlert?.Hide();
            gdprAlert?.Hide();
            if (termsAndConditionCheckBox.Checked)
                termsAndConditionCheckBox.Checked = false;
        }

        /// <summary>
        /// Hides the reCAPTCHA WebView and loads a blank page so the challenge page and its scripts
        /// stop.
        /// </summary>
        void OnHideRecaptchaView(object sender , EventArgs e)
        {
            invisibleRecaptcha.Visibility = ViewStates.Gone;
            invisibleRecaptcha.LoadUrl("about:blank");
        }

        /// <summary>
        /// Sign in button. It hides the keyboard, validates the fields, then either starts the
        /// reCAPTCHA step or starts the login worker directly. In the reCAPTCHA case the progress
        /// dialog is shown here, which is why LoginAndPerformPostLoginOperations skips showing it
        /// when that setting is on.
        /// </summary>
        private void OnSignInButtonClick(object sender, EventArgs e)
        {
            HideKeyboard(textEmailID);

            if (ValidateInputFields())
            {
                if (IxtaLialication.Current.AppSettings.IsReCaptchaOnLoginEnabled)
                {
                    Activity.RunOnUiThread(() => progressDialog.Show());
                    showRecaptcha();
                    return;
                }
                else
                {
                    if (!backgroundWorker.IsBusy)
                        backgroundWorker.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Loads an invisible reCAPTCHA widget into the hidden WebView and makes the view visible
        /// so a challenge can appear. The page gets its site key and language from app settings.
        /// The client created below is given the login worker, the progress dialog, the WebView and
        /// the resend flag.
        /// </summary>
        public void showRecaptcha(bool isResendCall = false)
        {
            // Script, DOM storage and multiple windows are needed for the reCAPTCHA script and its
            // popup challenge to run inside the WebView.
            invisibleRecaptcha.Settings.JavaScriptEnabled = true;
            invisibleRecaptcha.Settings.JavaScriptCanOpenWindowsAutomatically = true;
            invisibleRecaptcha.Settings.DomStorageEnabled = true;
            invisibleRecaptcha.Settings.SetSupportMultipleWindows(true);
            invisibleRecaptcha.Settings.JavaScriptCanOpenWindowsAutomatically = true;
            invisibleRecaptcha.NestedScrollingEnabled = true;
            invisibleRecaptcha.VerticalScrollBarEnabled = true;
            // Third-party cookies can be set per WebView only from API 21, so older devices skip
            // this.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {
                CookieManager.Instance.SetAcceptThirdPartyCookies(invisibleRecaptcha, true);
            }

            // Html for showing invisible recaptcha
            string html = "<html> <head> \r\n                        <script src = \"https://www.google.com/recaptcha/api.js?onload=onLoad&render=explicit&hl=LANGUAGECODE \" async defer></script>\r\n                                <script>\r\n                                var widgetId\r\n                                function clicktoShowCaptcha()\r\n                                 {  \r\n \r\n                                   grecaptcha.execute(widgetId);\r\n                                 }\r\n                                function onSubmit(response)\r\n                                 {\r\n                               window.location =\"https://gotrecaptchatoken?token=\"+response;\r\n \r\n                               grecaptcha.reset(widgetId);\r\n                                 } \r\n                            var onLoad = function() { \r\n                            widgetId = grecaptcha.render({ \r\n                           'sitekey' : '$SITEKEY$',\r\n                           'callback' : onSubmit,\r\n                           'badge': 'bottomleft',\r\n                            'size': 'invisible'\r\n                           });\r\n                           grecaptcha.execute(widgetId);\r\n                            \r\n                            }\r\n                        function onClose() {\r\n    if(!grecaptcha.getResponse()) {\r\n        console.log('recaptcha window has been closed')\r\n    }\r\n}\r\n                       </script>\r\n                                \r\n                                \r\n                       </head>\r\n                       </html> ";

            // Fills the two placeholders in the page template: the site key the widget renders
            // with, and a language code derived from the current country. On load, the page
            // renders the widget in invisible mode and runs it at once. On success, its callback
            // navigates to a URL whose token query parameter carries the reCAPTCHA response, then
            // resets the widget.
            html = html.Replace("$SITEKEY$", IxtaLialication.Current.AppSettings.ReCaptchaSiteKey);
            html = html.Replace("LANGUAGECODE", Common.PCALanguagePreference(IxtaLialication.Current.CountryCode));

            // Transparent so that only the challenge itself shows over the form.
            invisibleRecaptcha.SetBackgroundColor(Color.Transparent);

            recaptchaWebViewClient = new RecaptchaWebViewClient(Activity, backgroundWorker, progressDialog, null, invisibleRecaptcha, isResendCall);
            invisibleRecaptcha.SetWebViewClient(recaptchaWebViewClient);
            // A country-specific https base URL gives the page an origin for the script. The last
            // argument is the history URL.
            invisibleRecaptcha.LoadDataWithBaseURL(GetBaseURL(), html, "text/html", "utf-8", "");
            invisibleRecaptcha.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Builds the base URL from the current country code. It is used only as the page origin in
        /// showRecaptcha.
        /// </summary>
        private string GetBaseURL() {
            return "https://" + IxtaLialication.Current.CountryCode + ".shop.example";
        }

        /// <summary>
        /// DoWork for the basket worker. Nothing is synced when sign-in came from the basket
        /// screen.
        /// </summary>
        private async void SyncBasket(object sender, DoWorkEventArgs e)
        {
            if (!reqFromBasketActivity)
            {
                await this.SyncBasketData();
            }
        }

        /// <summary>
        /// DoWork for the favourites worker. It checks the same basket flag, so favourites are also
        /// skipped when sign-in came from the basket screen.
        /// </summary>
        private async void syncFavouriteData(object sender, DoWorkEventArgs e)
        {
            if (!reqFromBasketActivity)
            {
                await this.SyncFavouriteData();
            }
        }

        /// <summary>
        /// DoWork for the login worker. With no argument, it logs in with the typed fields and no
        /// token. With a List&lt;object&gt; argument, element 0 is the reCAPTCHA token and element
        /// 1 chooses between resending the confirmation email and logging in with that token.
        /// </summary>
        private async void LoginUserBW(object sender, DoWorkEventArgs e)
        {
            try
            {
                 List<object> arguments = e.Argument as List<object>;
                // Casting a null element 0 to string is allowed, so a list that holds a null token
                // still reaches the login call.
                string recaptchaToken = (e.Argument == null) ? null : (string)arguments[0];
                if(e.Argument != null && (bool)arguments[1])
                {
                    //sending confirmation email
                    ResendConfirmationEmail(recaptchaToken);
                   return;
                }
                // A ticked consent box is sent as 1 and an unticked one as 0.
                await LoginAndPerformPostLoginOperations(
                    textEmailID.Text, textpassword.Text,
                    termsAndConditionCheckBox.Checked ? 1 : 0,recaptchaToken
                );
            }
            catch (Exception ex)
            {
                // Errors are only tracked here. The messages the user sees come from
                // LoginAndPerformPostLoginOperations, which catches its own errors.
                Helpers.Common.TrackError(ex);
            }
        }

        /// <summary>
        /// DoWork for the confirmation worker. An empty memberemail means no verification error has
        /// supplied an address, so nothing is sent.
        /// </summary>
        private void SenEmailConfirmation(object sender, DoWorkEventArgs e)
        {
           if(!string.IsNullOrEmpty(memberemail))
           {
                ResendConfirmationEmail();
           }
        }

       /// <summary>
       /// Asks the repository to email a confirmation link to memberemail, including the reCAPTCHA
       /// token when one is given. In both cases it then dismisses the progress dialog and reports
       /// the result: an indefinite snackbar on success or a long toast on failure.
       /// </summary>
       async void ResendConfirmationEmail(string recaptchaToken = null)
        {
            bool forgotPasswordResult = false;
            if (recaptchaToken != null)
            {
               forgotPasswordResult = await UserRepository.SendEmailToken(memberemail, recaptchaToken);
            }
            else
            {
               forgotPasswordResult = await UserRepository.SendEmailToken(memberemail);
            }
            
            if (forgotPasswordResult)
            {
                Activity.RunOnUiThread(() => progressDialog.Dismiss());
               // Duration -2 is Snackbar's indefinite length, so the message stays until OK is
               // tapped.
               Snackbar.Make(textEmailID, Helpers.Common.GetStringResource(this.Activity, Resource.String.emailRequestSentMsg), -2)
                   .SetAction(Helpers.Common.GetStringResource(Activity, Resource.String.msg_OK), v => {
                       Common.HideSnackBar();
                   })
                   .Show();
            }
            else
            {
                Activity.RunOnUiThread(() => progressDialog.Dismiss());
                Common.ShowToast(base.Activity, "Sending confirmation email failed.", ToastLength.Long);
            }
        }

        /// <summary>
        /// Logs in, applies post-login settings and navigates away, or shows the matching error. It
        /// uses Activity throughout, so the fragment must be attached. Every path except the
        /// forced-update return ends by dismissing the progress dialog.
        /// </summary>
        public async Task LoginAndPerformPostLoginOperations(string emailID, string password, int acceptAgreement, string token = null)
        {
            Exception error = null;
            var errorType = 0;
            string errorSubtitle = "";
            Intent intent = null;
            // When reCAPTCHA on login is on, OnSignInButtonClick or the error branch below has
            // already shown the dialog, so it is not shown again.
            if (progressDialog != null && !progressDialog.IsShowing)
            {
                if (!IxtaLialication.Current.AppSettings.IsReCaptchaOnLoginEnabled)
                {
                    Activity.RunOnUiThread(() => progressDialog.Show());
                }
            }
           
            try
            {
                // Any failure here is reported by the catch blocks below, according to the
                // exception type.
                await userSession.LoginAndWriteUserDetails(emailID, password, acceptAgreement, token);
                PostLoginSettings postLoginSettings = null;
                // The member is read back from the encrypted preference userDataSerialized. An
                // empty value deserializes to null, so member.MemberId throws and the generic
                // sign-in-failed snackbar appears.
                var serializedUserData = PreferenceHelper.With(this.Activity.ApplicationContext).GetDecryptedString("userDataSerialized", "");
                Member member = JsonConvert.DeserializeObject<Member>(serializedUserData);
                userId = member.MemberId;
                // The settings request identifies the user, the platform id, the installed version
                // code and the build environment.
                var postLoginSettingParams = new PostLoginSettingParams
                {
                    UserId = member.MemberId,
                    PlatformId = 5,
                    AppVersion = this.Activity.PackageManager.GetPackageInfo(this.Activity.PackageName, 0).VersionCode,
                    AppEnvironment = Common.GetAppEnvironment()
                };
                // The result is null-checked below before it is used.
                postLoginSettings = (PostLoginSettings)await UserSession.PerformTask("GetPostLoginSettings", postLoginSettingParams, Activity);
                AnalyticsHelper.GetInstance(Activity).LogEventUserSignIn();
                if (postLoginSettings != null)
                {
                    // minVersion is stored whenever settings arrive, even when the check below
                    // then forces an update.
                    PreferenceHelper.With(Activity).PutInt("minVersion",postLoginSettings.minVersion);
                }
                // Settings are applied only when the installed version code is nonzero and at
                // least minVersion. For example, with minVersion 40, a build with code 39 takes
                // the else branch. A null settings result also takes that branch.
                if (postLoginSettings != null && this.Activity.PackageManager.GetPackageInfo(this.Activity.PackageName, 0).VersionCode != 0 && this.Activity.PackageManager.GetPackageInfo(this.Activity.PackageName, 0).VersionCode >= postLoginSettings.minVersion)
                {
                    // The payment, address and verification settings from the server are copied
                    // into the shared AppSettings. The whole object is then saved as JSON under
                    // appSettingPostLogin.
                    IxtaLialication.Current.AppSettings.BarclaysHmacKey = postLoginSettings.barclaysSharedSecret;
                    IxtaLialication.Current.AppSettings.BarclaysCurrencyCode = postLoginSettings.barclaysCurrencyCode;
                    IxtaLialication.Current.AppSettings.BarclaysMerchantAccount = postLoginSettings.barclaysMerchantAccount;
                    IxtaLialication.Current.AppSettings.BarclaysShopperLocale = postLoginSettings.locale;
                    IxtaLialication.Current.AppSettings.BarclaysMerchantReturnUrl = postLoginSettings.barclaysFormActionUrl;
                    IxtaLialication.Current.AppSettings.isBarclaysAvsEnabled = postLoginSettings.isBarclaysAvsEnabled;
                    IxtaLialication.Current.AppSettings.isMyAccountEmailVerificationEnabled = postLoginSettings.isMyAccountEmailVerificationEnabled;
                    IxtaLialication.Current.AppSettings.isPaypalWalletAddressEnabled = postLoginSettings.isPaypalWalletAddressEnabled;
                    IxtaLialication.Current.AppSettings.ShippingLabelRetryMaxLimit = postLoginSettings.shippingLabelRetryMaxLimit;
                    IxtaLialication.Current.AppSettings.IsLanraniaOrderShippingLabelEnabled = postLoginSettings.isLanraniaOrderShippingLabelEnabled;
                    IxtaLialication.Current.AppSettings.isPasswordRequiredForEmailChange = postLoginSettings.isPasswordRequiredForEmailChange;
                    IxtaLialication.Current.AppSettings.iswebuyaddressdynamic = postLoginSettings.iswebuyaddressdynamic;
                    IxtaLialication.Current.AppSettings.webuyaddressbranchid = postLoginSettings.webuyaddressbranchid;
                    IxtaLialication.Current.AppSettings.IdProofAgeLimit = postLoginSettings.IdProofAgeLimit;

                    
                    var serializedAppSettings = JsonConvert.SerializeObject(IxtaLialication.Current.AppSettings);
                    PreferenceHelper.With(Activity).PutString("appSettingPostLogin", serializedAppSettings);
                }
                else {
                    // Stops here without navigating. The progress dialog is hidden, the update
                    // check runs on the UI thread, and the dismiss at the end of the method is
                    // skipped.
                    Activity.RunOnUiThread(() => {
                        progressDialog.Hide();
                        Common.isForceUpdateRequired(Activity);
                    });
                    
                    return;
                }
                // Both syncs start before navigation and run on their own workers, so leaving the
                // screen does not wait for them.
                if (!bwBasketSyncWorker.IsBusy)
                    bwBasketSyncWorker.RunWorkerAsync();
                if (!syncFavouriteDataWorker.IsBusy)
                    syncFavouriteDataWorker.RunWorkerAsync();

                // Navigation depends on the stored login flag, not on the login call alone. If the
                // flag is false, the user stays here and sees a toast.
                if (PreferenceHelper.With(this.Activity.ApplicationContext).GetDecryptedBoolean("isLoggedIn", false))
                {
                    // Any of these three callers just finishes this activity to return to where
                    // sign-in began. Common.SyncBasket is set only for the basket caller, and the
                    // membership caller first opens the card screen with the user id.
                    if (reqFromBasketActivity || reqFromProductInfoActivity || reqFromMemberShipActivity)
                    {
                        if (reqFromBasketActivity)
                        {
                            Common.SyncBasket = true;
                        }
                        else
                        {
                            Common.SyncBasket = false;
                        }
                        if (reqFromMemberShipActivity)
                        {
                            var membershipIntent = new Intent(AndroidApp.Context, typeof(UserMembershipCardActivity));
                            membershipIntent.PutExtra("userId", userId);
                            this.StartActivity(membershipIntent);
                        }
                        Activity.Finish();
                    }
                    else if (navigateToOrderTracking)
                    {
                        // Opens order tracking, adding the member id when the stored JSON parses,
                        // then closes the sign-in activity.
                        Common.SyncBasket = false;
                        intent = new Intent(Activity, typeof(OrderTrackingActivity));
                        if (!string.IsNullOrEmpty(serializedUserData))
                        {
                            var orderTrackingMember = JsonConvert.DeserializeObject<Member>(serializedUserData);
                            if (orderTrackingMember != null)
                                intent.PutExtra("userID", orderTrackingMember.MemberId);
                        }
                        Activity.StartActivity(intent);
                        Activity.Finish();
                    }
                    else
                    {
                        // Default destination: My Account, given the stored member JSON.
                        Common.SyncBasket = false;
                        intent = new Intent(Activity, typeof(MyAccountActivity));
                        intent.PutExtra("UserData", preferenceHelper.GetDecryptedString("userDataSerialized", ""));
                        // Passes HandleOnBackClick on only when it is true in the fragment's
                        // arguments.
                        if (bundle.GetBoolean("HandleOnBackClick"))
                        { 
                            intent.PutExtra("HandleOnBackClick", bundle.GetBoolean("HandleOnBackClick")); 
                        }
                        Activity.StartActivity(intent);
                        Activity.Finish();
                    }
                }
                else
                {
                    Common.ShowToast(context, "Error occurred while logging in user", ToastLength.Short);
                }
            }
            catch (TimeoutException ex)
            {
                error = ex;
                Common.TrackError(ex);
                // IsAdded guards each snackbar, because the fragment may have left its activity by
                // the time the call fails.
                if (this.IsAdded)
                {
                    errorSubtitle = Common.GetStringResource(this.Activity, Resource.String.timeOutErrorMsg);
                    Snackbar.Make(this.textEmailID, errorSubtitle, -2)
                        .SetAction(Common.GetStringResource(Activity, Resource.String.msg_OK), v => {
                            Common.HideSnackBar();
                        })
                        .Show();
                }
            }
            catch (WebException ex)
            {
                // WebExceptions are only recorded here. The message is built after the try block,
                // where an awaited connectivity check chooses it.
                error = ex;
                errorType = 1;
            }
            catch (ApplicationException ex)
            {
                error = ex;
                Common.TrackError(ex);
                if (this.IsAdded)
                {
                    // The branches test the message text in order, starting with 1202. The consent
                    // codes come before the bare 14, which matches any message containing those
                    // two characters anywhere, so moving 14 up would send consent errors to
                    // reCAPTCHA.
                    if (ex.Message.Contains("1202"))
                    {
                        memberemail = ex.Message.Substring(0,ex.Message.Length -4);
                        Activity.RunOnUiThread(() => ShowDialog(false,false));
                    }
                    else if (ex.Message.Contains("1400") || ex.Message.Contains("1401") || ex.Message.Contains("1402") || ex.Message.Contains("1403"))
                    {
                        // Dialog work is posted to the UI thread, because this method runs from a
                        // BackgroundWorker's DoWork handler.
                        Activity.RunOnUiThread(() => ShowGDPRDialog(ex.Message));
                    }
                    else if (ex.Message.Contains("14"))
                    {

                        // Other 14 codes ask for a reCAPTCHA token. The progress dialog is shown
                        // if hidden and the challenge is loaded; its client is given the login
                        // worker to retry with.
                        Activity.RunOnUiThread(() =>
                        {
                            if (progressDialog != null && !progressDialog.IsShowing)
                            {
                                progressDialog.Show();
                            }
                            showRecaptcha();
                        });
                    }
                    else if(ex.Message.Contains("1240"))
                    {
                        // 1240 gets the localized login-failed text. Any other code shows the
                        // server message itself.
                        errorSubtitle = Common.GetStringResource(this.Activity, Resource.String.loginFailedText);
                        Snackbar.Make(this.textEmailID, errorSubtitle, -2)
                            .SetAction(Common.GetStringResource(Activity, Resource.String.msg_OK), (v) => {
                                Common.HideSnackBar();
                            })
                            .Show();
                    }
                    else {
                        errorSubtitle = ex.Message;
                        Snackbar.Make(this.textEmailID, errorSubtitle, -2)
                            .SetAction(Common.GetStringResource(Activity, Resource.String.msg_OK), (v) => {
                                Common.HideSnackBar();
                            })
                            .Show();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other failure, including errors while reading the stored member or the
                // post-login settings, shows the generic sign-in-failed text.
                error = ex;
                Common.TrackError(ex);
                if (this.IsAdded)
                {
                    errorSubtitle = Common.GetStringResource(this.Activity, Resource.String.sign_in_failed);
                    Snackbar.Make(this.textEmailID, errorSubtitle, -2)
                        .SetAction(Common.GetStringResource(Activity, Resource.String.msg_OK), (v) => {
                            Common.HideSnackBar();
                        })
                        .Show();
                }
            }

            // Only errorType 1, set by the WebException catch, has a case; every other outcome
            // skips the switch.
            switch (errorType)
            {
                case 1:
                    if (this.IsAdded)
                    {
                        var exception = (WebException)error;
                        errorSubtitle = Common.GetStringResource(this.Activity, Resource.String.defaultErrorMessage);
                        // The message becomes the no-internet text when the device is offline, and
                        // the default error text otherwise.
                        if (!await Common.IsConnectedToInternet()) errorSubtitle = Common.GetStringResource(this.Activity, Resource.String.no_internet_connection);
                        Log.Error("WebException", errorSubtitle);
                        Snackbar.Make(this.textEmailID, errorSubtitle, -2)
                                .SetAction(Common.GetStringResource(Activity, Resource.String.msg_OK), (v) => {
                                    Common.HideSnackBar();
                                })
                                .Show();
                    }
                    break;
            }

            try
            {
                // Any exception from the dismiss is swallowed, for example when Activity is
                // already null.
                Activity.RunOnUiThread(() => progressDialog.Dismiss());
            }
            catch (Exception) { }

        }

        /// <summary>
        /// Wraps the basket sync so that failures are only tracked and never reach the worker.
        /// </summary>
        private async Task SyncBasketData()
        {
            try
            {
                await userSession.SyncBasketData();
            }
            catch (Exception ex)
            {
                Helpers.Common.TrackError(ex);
            }
        }

        private async Task SyncFavouriteData()
        {
            try
            {
                await userSession.SyncFavouriteData();
                // Redraws the options menu so it shows the synced favourites.
                Activity.InvalidateOptionsMenu();
            }
            catch (Exception ex)
            {
                Helpers.Common.TrackError(ex);
            }
        }

        /// <summary>
        /// Checks the fields in order and stops at the first failure, each with its own toast. The
        /// checks are: a blank email, an email the shared validator rejects, an empty password,
        /// then a password that starts or ends with a space or is shorter than six characters. The
        /// email is trimmed only for checking; the login call gets the text as typed.
        /// </summary>
        private bool ValidateInputFields()
        {
            if (string.IsNullOrEmpty(textEmailID.Text.Trim()))
            {
                Toast.MakeText(
                    context,
                    Helpers.Common.GetStringResource(this.Activity, Resource.String.emailRequiredMsg),
                    ToastLength.Short).Show();

                return false;
            }
            if (!Helpers.Common.isValidEmail(textEmailID.Text.Trim()))
            {
                Toast.MakeText(
                    context,
                    Helpers.Common.GetStringResource(this.Activity, Resource.String.invalidEmailAddressMsg),
                    ToastLength.Short).Show();

                return false;
            }

            if (string.IsNullOrEmpty(textpassword.Text))
            {
                Toast.MakeText(
                    context,
                    Helpers.Common.GetStringResource(this.Activity, Resource.String.passwordRequiredMsg),
                    ToastLength.Short).Show();

                return false;
            }

            // For example, abc12 fails because it has five characters, and " abc123" fails because
            // of its leading space, while abc123 passes.
            if ((textpassword.Text.StartsWith(" ", StringComparison.OrdinalIgnoreCase))
                || (textpassword.Text.EndsWith(" ", StringComparison.OrdinalIgnoreCase)) || (textpassword.Text.Count() < 6))
            {
                Toast.MakeText(
                    context,
                    Helpers.Common.GetStringResource(this.Activity, Resource.String.passwordWarningMsg),
                    ToastLength.Short).Show();

                return false;
            }

            return true;
        }

        /// <summary>
        /// Shared completion handler of all four workers. It does nothing, so results and errors
        /// are handled inside the DoWork code.
        /// </summary>
        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        /// <summary>
        /// Hides the soft keyboard, using the given view's window token to find the window.
        /// </summary>
        public void HideKeyboard(View pView)
        {
            InputMethodManager imm = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(pView.WindowToken, 0);
        }

        /// <summary>
        /// Link span for the terms-and-conditions phrase. It opens the terms screen through the
        /// context it was given.
        /// </summary>
        private class TermsAndConditionsClickableSpan : ClickableSpan
        {
            Context activityInstance;
            public TermsAndConditionsClickableSpan(Context activityInstance)
            {
                this.activityInstance = activityInstance;
            }

            public override void OnClick(View widget)
            {
                // Cancelling the host view's pending input events stops the tap on the link from
                // also counting as a click on that view, such as toggling the checkbox whose label
                // holds the link.
                widget.CancelPendingInputEvents();
                Intent intent = new Intent(AndroidApp.Context, typeof(TermsAndConditionsActivity));
                activityInstance.StartActivity(intent);
            }
        }

        /// <summary>
        /// Same as the terms span, but it opens the privacy policy screen from the activity.
        /// </summary>
        private class PrivacyPolicyClickableSpan : ClickableSpan
        {
            Activity activityInstance;
            public PrivacyPolicyClickableSpan(Activity activityInstance)
            {
                this.activityInstance = activityInstance;
            }

            public override void OnClick(View widget)
            {
                widget.CancelPendingInputEvents();
                Intent intent = new Intent(AndroidApp.Context, typeof(Activities.Content.PrivacyPolicyActivity));
                activityInstance.StartActivity(intent);
            }
        }
    }



}
