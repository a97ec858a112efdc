/*
 * Collects and validates a new member's sign-up details, registers them with the server, and then
 * either leaves email verification to the host activity or signs the member in and routes them
 * onward. OnCreate builds one reusable alert dialog whose text changes for each outcome.
 * OnCreateView finds the form controls and starts a BackgroundWorker that loads time zones into an
 * app-wide list for AU and MX. Click handlers are attached in OnResume and removed in OnPause. The
 * title and time-zone spinners are read back by position, so their adapters must keep the order of
 * titleList and the app-wide list.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using RalriLin.EntitiesV1.Members;
using System.ComponentModel;
using IxtaLia.Helpers;
using RalriLin.Helpers;
using System.Collections.Generic;
using IxtaLia.Adapters;
using System.Text.RegularExpressions;
using System.Linq;
using Android;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using AndroidX.Core.Content;
using System;
using IxtaLia.Helpers;
using System.Threading.Tasks;
using RalriLin.RepositoriesV1;
using AndroidX.ViewPager.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Graphics;
using Android.Text.Method;
using IxtaLia.Activities;
using IxtaLia.Activities.MyAccount;
using Android.Util;
using RalriLin.EntitiesV1.Settings;
using AndroidX.Core.Content;
using Android.Graphics.Drawables;
using Google.Android.Material.Snackbar;
using System.Text.RegularExpressions;
using System.Net;
using System.Net.Sockets;

namespace IxtaLia.Fragments
{
    /// <summary>
    /// Fragment that hosts the sign-up form. The request-source flags decide where a newly
    /// signed-in member is sent. Helpers that run on BackgroundWorker threads post their view
    /// changes back with RunOnUiThread.
    /// </summary>
    public class UserSignUpFragment : AndroidX.Fragment.App.Fragment
    {
        private EditText firstName;
        private EditText surname;
        private EditText password;
        private EditText email;
        private EditText confirmEmail;
        private EditText contactNumber;
        private CheckBox updateViaEmail;
        private CheckBox updateViaSms;
        private CheckBox termsAndConditionCheckBox;
        /// <summary>
        /// Shared indeterminate spinner dialog, created in InitVariables. It is shown while titles
        /// load and during registration, and the user cannot cancel it.
        /// </summary>
        private ProgressDialog progressDialog;
        private TextView txtErrorLoadingTimezones;
        private TextView tvHeader;
        private TextView textTermsAndConditions;
        private Button btnSignUp;
        private Spinner spTimeZones;
        private Context context;
        private View view;
        /// <summary>
        /// When assigned, the dialog's main button moves this pager back to its first page. When it
        /// is null, that button leaves the dialog open.
        /// </summary>
        public ViewPager viewPager;
        private UserSession userSession;
        /// <summary>
        /// One dialog is reused for every sign-up outcome. It is hidden rather than dismissed, and
        /// ShowDialog or ShowTecnicalErrorDialog rewrite its header, message and button text before
        /// each Show.
        /// </summary>
        private AlertDialog signUpAlert;
        private BackgroundWorker backgroundWorker;
        private BackgroundWorker timeZonesWorker;
        private BackgroundWorker sendEmailConfirmationWorker;
        private BackgroundWorker syncFavouriteDataWorker;
        /// <summary>
        /// When true, a successful sign-in only finishes the host activity, and the favourite and
        /// basket sync handlers do nothing.
        /// </summary>
        private bool reqFromBasketActivity;
        private PreferenceHelper preferenceHelper;
        private TextView tvSignUpMessage;
        private Button btnSignIn;
        private bool reSendConfirmationLink;
        private bool isDuplicateSignUpAttempted;
        private bool reqFromProductInfoActivity;
        private bool reqFromMemberShipActivity;
        private ImageView btnCancelAlert;
        private List<Timezone> timeZones;
        /// <summary>
        /// Items bound to the title spinner. When the server returns any titles, index 0 is a
        /// placeholder with TitleId 0, so spinner positions map one-to-one onto this list.
        /// </summary>
        private List<RalriLin.Entities.iOS.UserTitle> titleList;
        private Spinner spnTitle;
        private LinearLayout layoutTitle;
        private LinearLayout llTerms;
        /// <summary>
        /// Set when the technical-error dialog is shown, so the next press of the dialog's main
        /// button opens support first. OnSignInClicked clears it.
        /// </summary>
        private bool isContactUsClick;

        /// <summary>
        /// Records where sign-up was started from. When routing after sign-in, the basket flag is
        /// tested before the membership flag, so the basket route wins if both are set.
        /// </summary>
        public UserSignUpFragment(bool reqFromBasketActivity, bool reqFromMemberShipActivity = false, bool reqFromProdInfoActivity = false)
        {
            this.reqFromBasketActivity = reqFromBasketActivity;
            this.reqFromProductInfoActivity = reqFromProdInfoActivity;
            this.reqFromMemberShipActivity = reqFromMemberShipActivity;
        }

        /// <summary>
        /// Leaves all request-source flags false, so a successful sign-in ends on
        /// MyAccountActivity.
        /// </summary>
        public UserSignUpFragment()
        {
        }
        /// <summary>
        /// Builds the shared result dialog from the SignUpDialog layout once per fragment instance.
        /// It keeps references to the header, message, main button and close icon, so later calls
        /// only change their content. SetCancelable(false) means a back press doesn't close it;
        /// only the close icon or the main button hide it.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Preference store used for the title cache, the encrypted login flag and the
            // serialised member data.
            preferenceHelper = PreferenceHelper.With(Activity.ApplicationContext);
            signUpAlert = new AlertDialog.Builder(Activity).Create();
            View popUpView = Activity.LayoutInflater.Inflate(Resource.Layout.SignUpDialog, null);
            btnCancelAlert = popUpView.FindViewById<ImageView>(Resource.Id.btnClose);
            tvHeader = popUpView.FindViewById<TextView>(Resource.Id.tvHeader);
            tvSignUpMessage = popUpView.FindViewById<TextView>(Resource.Id.txtMessage);
            btnSignIn = popUpView.FindViewById<Button>(Resource.Id.btnSignIn);
            signUpAlert.SetView(popUpView);
            signUpAlert.SetCancelable(false);
        }

        /// <summary>
        /// Inflation must come first because FindControls reads from view. FindControls must come
        /// before InitVariables, which uses btnSignUp and the terms controls. The title fetch
        /// starts only when the member-title setting is on, and it runs after InitVariables so
        /// progressDialog already exists.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.UserSignUp, container, false);
            FindControls();
            InitVariables(container);
            if (IxtaLialication.Current.AppSettings.IsMemberTitleEnabled)
            {
                layoutTitle.Visibility = ViewStates.Visible;
                GetUserTitleData();
            }
            return view;
        }
        /// <summary>
        /// Wrapper that lets OnCreateView start the title load without awaiting it. GetUserTitle
        /// handles its own errors.
        /// </summary>
        public async void GetUserTitleData()
        {
            await GetUserTitle();
        }
        /// <summary>
        /// DoWork handler of timeZonesWorker. Only AU and MX use time zones; for other countries
        /// nothing changes. When no list is cached app-wide, the form shows a retrying message and
        /// disables sign-up until ShowTimeZones enables it again. Any exception is only written to
        /// the debug log.
        /// </summary>
        async void SetTimeZones(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (IxtaLialication.Current.CountryCode == "AU" || IxtaLialication.Current.CountryCode == "MX")
                {
                    if (IxtaLialication.Current.timeZones == null)
                    {
                        // Green retrying text replaces any earlier red error while the fetch runs.
                        Activity.RunOnUiThread(() => {
                            txtErrorLoadingTimezones.SetTextColor(Android.Graphics.Color.ParseColor("#04956B"));
                            txtErrorLoadingTimezones.Text = Common.GetStringResource(Activity, Resource.String.CommonRetrying);
                            txtErrorLoadingTimezones.Visibility = ViewStates.Visible;
                            btnSignUp.Enabled = false;
                            btnSignUp.SetBackgroundResource(Resource.Drawable.button_red_bevel_disable);
                        });

                        await GetTimeZones();
                    }

                    // Runs whether the list was cached or just fetched. A failed fetch leaves the
                    // list null, so this call takes the error branch.
                    ShowTimeZones();
                }
            }
            catch (Exception ex)
            {
                Android.Util.Log.Debug("MyAcc", ex.Message);
            }
        }

        /// <summary>
        /// Fetches the titles, prepends the placeholder, caches the list as JSON under titleCache
        /// and binds it to spnTitle. Each catch only chooses a message. The progress dialog is then
        /// closed, and a non-empty message is shown in an indefinite snackbar. IsAdded guards each
        /// resource lookup because Activity may be gone once the await returns.
        /// </summary>
        async System.Threading.Tasks.Task GetUserTitle()
        {
            string errorSubtitle = "";

            titleList = new List<RalriLin.Entities.iOS.UserTitle>();

            // Guarded so a dialog already on screen isn't shown again.
            if (progressDialog != null && !progressDialog.IsShowing)
            {
                progressDialog.Show();
            }

            try
            {
                var tempTitleList = await RalriLin.RepositoriesV1.User.UserRepository.GetTitleList();

                if (IsAdded)
                {
                    // The placeholder is added only for a non-empty list; with an empty list
                    // titleList stays empty and ValidateForm rejects any selection. Example: the
                    // server returns Mr and Ms, titleList becomes placeholder, Mr, Ms, and spinner
                    // position 2 maps to Ms.
                    if (tempTitleList.Count() > 0)
                    {
                        titleList.Add(new RalriLin.Entities.iOS.UserTitle { TitleId = 0, TitleName = Common.GetStringResource(Activity, Resource.String.Select_Title) });
                    }

                    foreach (var item in tempTitleList)
                    {
                        titleList.Add(new RalriLin.Entities.iOS.UserTitle { TitleId = item.TitleId, TitleName = item.TitleName });
                    }
                    // The cache includes the placeholder, so readers of titleCache get the same
                    // index layout as the spinner.
                    string titleListString = Newtonsoft.Json.JsonConvert.SerializeObject(titleList);
                    preferenceHelper.PutString("titleCache", titleListString);
                    var titleAdapter = new UserTitleAdapter(Activity, titleList);

                    if (spnTitle != null)
                        spnTitle.Adapter = titleAdapter;
                }
            }
            catch (TimeoutException th)
            {
                Common.TrackError(th);

                if (IsAdded)
                {
                    var errorTitle = Common.GetStringResource(Activity, Resource.String.Opps);

                    errorSubtitle = Common.GetStringResource(Activity, Resource.String.CommonMessageServerRequestTimeOut);
                }
            }
            catch (WebException wex)
            {
                if (IsAdded)
                {
                    var errorTitle = Common.GetStringResource(Activity, Resource.String.Error);

                    // Separates a failing server on a working network from having no connectivity,
                    // and chooses a different message for each.
                    if (await Common.IsConnectedToInternet())
                    {
                        var errorMessageTitle = Common.GetStringResource(Activity, Resource.String.Opps);

                        errorSubtitle = Common.GetStringResource(Activity, Resource.String.JalteNorWebCommonErrorPage);
                    }
                    else
                    {
                        errorSubtitle = Common.GetStringResource(Activity, Resource.String.JalteNorCommonConnectionErrorMessage);
                    }
                }
            }
            catch (ApplicationException apex)
            {
                Common.TrackError(apex);

                if (IsAdded)
                {
                    var errorTitle = Common.GetStringResource(Activity, Resource.String.Opps);

                    errorSubtitle = apex.Message;
                }
            }
            catch (Exception exception)
            {
                Common.TrackError(exception);

                if (IsAdded)
                {
                    var errorTitle = Common.GetStringResource(Activity, Resource.String.Opps);

                    errorSubtitle = Common.GetStringResource(Activity, Resource.String.JalteNorLoginServerProblemMessage);
                }
            }

            progressDialog.Dismiss();

            // An empty errorSubtitle means success, or a catch reached after the fragment was
            // detached. In both cases nothing is shown.
            if (!string.IsNullOrEmpty(errorSubtitle))
            {
                Activity.RunOnUiThread(() =>
                {
                    // Anchored on firstName. The snackbar stays until its Dismiss action is
                    // pressed.
                    Snackbar.Make(firstName, errorSubtitle, Snackbar.LengthIndefinite)
                        .SetAction(Common.GetStringResource(Activity, Resource.String.Dismiss), (v) =>
                        {
                            Common.HideSnackBar();
                        }).Show();
                });
            }

        }

        /// <summary>
        /// Builds the spinner items in the same order as the app-wide time-zone list, so
        /// SignUpAndPerformLoginOperations can map the selected position straight back to a
        /// TimezoneId. The adapter is created on the caller's thread; only the view changes are
        /// posted to the UI thread.
        /// </summary>
        private void ShowTimeZones()
        {
            if (IxtaLialication.Current.timeZones != null)
            {
                var timezoneSpinnerItems = new List<SpinnerValue>();
                foreach (var item in IxtaLialication.Current.timeZones)
                {
                    timezoneSpinnerItems.Add(new SpinnerValue() { Id = item.TimezoneId, Name = item.TimezoneName });
                }

                var hearFromAdapter = new SpinnerAdapter(Activity, timezoneSpinnerItems);
                Activity.RunOnUiThread(() =>
                {
                    spTimeZones.Adapter = hearFromAdapter;
                    spTimeZones.Visibility = ViewStates.Visible;
                    txtErrorLoadingTimezones.Visibility = ViewStates.Gone;
                    btnSignUp.Enabled = true;
                    btnSignUp.SetBackgroundResource(Resource.Drawable.button_red_bevel);
                });
            }
            else
            {
                // With no list, sign-up stays disabled and the message changes to the
                // SpinnerItemClickMessage text in red. Tapping that view reruns timeZonesWorker
                // through the handler set in FindControls.
                Activity.RunOnUiThread(() =>
                {
                    btnSignUp.Enabled = false;
                    btnSignUp.SetBackgroundResource(Resource.Drawable.button_red_bevel_disable);
                    txtErrorLoadingTimezones.Visibility = ViewStates.Visible;
                    txtErrorLoadingTimezones.SetTextColor(Android.Graphics.Color.Red);
                    txtErrorLoadingTimezones.Text = Common.GetStringResource(Activity, Resource.String.SpinnerItemClickMessage);
                    spTimeZones.Visibility = ViewStates.Gone;
                });
            }
        }

        /// <summary>
        /// Handlers are attached here and detached in OnPause, so each resume adds exactly one
        /// subscription. Attaching them anywhere else as well would fire a handler twice per click.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            if (btnSignUp != null)
                btnSignUp.Click += OnSignUpButtonClick;

            if (btnSignIn != null)
                btnSignIn.Click += OnSignInClicked;

            if (btnCancelAlert != null)
                btnCancelAlert.Click += OnCancelAlertClicked;
        }


        /// <summary>
        /// Main button of the shared dialog. When the technical-error dialog has set
        /// isContactUsClick, support opens first and the flag is reset so later dialogs behave
        /// normally. Then the pager returns to page 0 and the dialog is hidden.
        /// </summary>
        private void OnSignInClicked(object sender, EventArgs e)
        {
            if (isContactUsClick)
            {
                ContactUsClicked();
                isContactUsClick = false;
            }
            if (viewPager != null)
            {
                viewPager.SetCurrentItem(0, true);
                signUpAlert.Hide();
            }
        }


        /// <summary>
        /// Chooses where support opens. The in-app support activity is used when that setting is
        /// on, a country-specific web page for IC, ES, MX, NL or PL, and SupportMainActivity
        /// otherwise. The setting is checked before the country, so it wins for every country. Any
        /// failure to start the activity is swallowed.
        /// </summary>
        private void ContactUsClicked()
        {
            try
            {
                Intent intent;
                if (IxtaLialication.Current.AppSettings.isFreshDeskSupportEnabled)
                {
                    intent = new Intent(Application.Context, typeof(IxtaLia.Activities.Content.SupportFreshDeskActivity));
                }
                else if (IxtaLialication.Current.CountryCode.Equals("IC"))
                {
                    var uri = Android.Net.Uri.Parse("https://ic.shop.example/soporte");
                    intent = new Intent(Intent.ActionView, uri);
                }
                else if (IxtaLialication.Current.CountryCode.Equals("ES"))
                {
                    var uri = Android.Net.Uri.Parse("https://es.shop.example/soporte");
                    intent = new Intent(Intent.ActionView, uri);
                }
                else if (IxtaLialication.Current.CountryCode.Equals("MX"))
                {
                    var uri = Android.Net.Uri.Parse("https://mx.shop.example/soporte");
                    intent = new Intent(Intent.ActionView, uri);
                }
                else if (IxtaLialication.Current.CountryCode.Equals("NL"))
                {
                    var uri = Android.Net.Uri.Parse("https://nl.shop.example/soporte");
                    intent = new Intent(Intent.ActionView, uri);
                }
                else if (IxtaLialication.Current.CountryCode.Equals("PL"))
                {
                    var uri = Android.Net.Uri.Parse("https://pl.shop.example/site/support");
                    intent = new Intent(Intent.ActionView, uri);
                }
                else
                {
                    intent = new Intent(Application.Context, typeof(SupportMainActivity));
                }
                Activity.StartActivity(intent);
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Mirrors OnResume, so no handler stays attached while the fragment is paused.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
            if (btnSignUp != null)
                btnSignUp.Click -= OnSignUpButtonClick;

            if (btnSignIn != null)
                btnSignIn.Click -= OnSignInClicked;

            if (btnCancelAlert != null)
                btnCancelAlert.Click -= OnCancelAlertClicked;
        }

        /// <summary>
        /// Only hides the dialog, so it can be shown again with new content.
        /// </summary>
        private void OnCancelAlertClicked(object sender, EventArgs e)
        {
            if (signUpAlert != null)
                signUpAlert.Hide();
        }

        /// <summary>
        /// DoWork handler of sendEmailConfirmationWorker. It hides the dialog and asks the server
        /// to send a token to the entered email; on success it shows the resend-confirmation dialog
        /// and clears the form. A false result shows nothing. Each error type becomes a snackbar
        /// anchored on btnSignUp and posted to the UI thread.
        /// </summary>
        private async void SenEmailConfirmation(object sender, DoWorkEventArgs e)
        {
            try
            {
                Activity.RunOnUiThread(() => {
                    signUpAlert.Hide();
                });

                if (await UserRepository.SendEmailToken(email.Text, null))
                {
                    Activity.RunOnUiThread(() => {
                        reSendConfirmationLink = true;
                        // ShowDialog puts email.Text into the message, so it must run before the
                        // fields are cleared below. Swapping the order would show an empty
                        // address.
                        ShowDialog(true, true);
                        firstName.Text = "";
                        surname.Text = "";
                        password.Text = "";
                        email.Text = "";
                        confirmEmail.Text = "";
                        contactNumber.Text = "";
                    });
                }
            }
            catch (TimeoutException th)
            {
                Common.TrackError(th);
                if (IsAdded)
                {
                    string errorSubtitle = Common.GetStringResource(Activity, Resource.String.CommonMessageServerRequestTimeOut);

                    Activity.RunOnUiThread(() =>
                    {
                        Snackbar.Make(btnSignUp, errorSubtitle, Snackbar.LengthIndefinite)
                           .SetAction(Common.GetStringResource(Activity, Resource.String.Dismiss), (v) =>
                           {
                               Common.HideSnackBar();
                           })
                           .Show();
                    });
                }
            }
            catch (WebException wex)
            {
                if (IsAdded)
                {
                    string errorSubtitle = Common.GetStringResource(Activity, Resource.String.JalteNorWebCommonErrorPage);

                    if (!await Common.IsConnectedToInternet())
                    {
                        errorSubtitle = Common.GetStringResource(Activity, Resource.String.JalteNorCommonConnectionErrorMessage);
                    }

                    Activity.RunOnUiThread(() =>
                    {
                        Snackbar.Make(btnSignUp, errorSubtitle, Snackbar.LengthIndefinite)
                            .SetAction(Common.GetStringResource(Activity, Resource.String.Dismiss), (v) =>
                            {
                                Common.HideSnackBar();
                            })
                            .Show();
                    });
                }
            }
            catch (ApplicationException apex)
            {
                Common.TrackError(apex);
                if (IsAdded)
                {
                    string errorSubtitle = apex.Message;
                    // Built off the UI thread and only shown on it. The five-line limit lets the
                    // snackbar wrap longer server messages.
                    var snackbar = Snackbar.Make(btnSignUp, errorSubtitle, Snackbar.LengthIndefinite)
                        .SetAction(Common.GetStringResource(Activity, Resource.String.Dismiss), (v) =>
                        {
                            Common.HideSnackBar();
                        });
                    snackbar.View.FindViewById<TextView>(Resource.Id.snackbar_text).SetMaxLines(5);

                    Activity.RunOnUiThread(() =>
                    {
                        snackbar.Show();
                    });
                }
            }
            catch (Exception exception)
            {
                Common.TrackError(exception);
                if (IsAdded)
                {
                    string errorSubtitle = Common.GetStringResource(Activity, Resource.String.JalteNorLoginServerProblemMessage);

                    Activity.RunOnUiThread(() =>
                    {
                        Snackbar.Make(btnSignUp, errorSubtitle, Snackbar.LengthIndefinite)
                           .SetAction(Common.GetStringResource(Activity, Resource.String.Dismiss), (v) =>
                           {
                               Common.HideSnackBar();
                           })
                           .Show();
                    });
                }
            }
        }

        /// <summary>
        /// Binds every form control from the inflated view, so it must run after view is set in
        /// OnCreateView. The retry handler reads timeZonesWorker, which InitVariables creates right
        /// after this method. The IsBusy check avoids the InvalidOperationException that
        /// RunWorkerAsync throws while the worker is still busy.
        /// </summary>
        private void FindControls()
        {
            firstName = view.FindViewById<EditText>(Resource.Id.etFirstName);
            surname = view.FindViewById<EditText>(Resource.Id.etSurname);
            password = view.FindViewById<EditText>(Resource.Id.etPassword);
            email = view.FindViewById<EditText>(Resource.Id.etEmail);
            confirmEmail = view.FindViewById<EditText>(Resource.Id.etConfirmEmail);
            contactNumber = view.FindViewById<EditText>(Resource.Id.etContact);
            updateViaEmail = view.FindViewById<CheckBox>(Resource.Id.chkBoxMarketingUpdateEmail);
            updateViaSms = view.FindViewById<CheckBox>(Resource.Id.chkBoxMarketingUpdateSms);
            termsAndConditionCheckBox = view.FindViewById<CheckBox>(Resource.Id.termsandcondition);
            btnSignUp = view.FindViewById<Button>(Resource.Id.btnSignUp);
            spTimeZones = view.FindViewById<Spinner>(Resource.Id.SplTimezones);
            spnTitle = view.FindViewById<Spinner>(Resource.Id.spnTitle);
            textTermsAndConditions = view.FindViewById<TextView>(Resource.Id.termsAndCon);
            layoutTitle = view.FindViewById<LinearLayout>(Resource.Id.layoutTitle);
            llTerms = view.FindViewById<LinearLayout>(Resource.Id.ll_terms);
            txtErrorLoadingTimezones = view.FindViewById<TextView>(Resource.Id.txtErrorLoadingTimezones);
            txtErrorLoadingTimezones.Click += delegate {

                if (!timeZonesWorker.IsBusy)
                {
                    timeZonesWorker.RunWorkerAsync();
                }

            };
        }

        /// <summary>
        /// Takes context from the container, creates the user session, wires three
        /// BackgroundWorkers to a shared empty completion handler and starts the time-zone load at
        /// once. The confirmation and favourite workers are only created here and run later on
        /// demand. The terms text is built here because it needs context and the controls found
        /// earlier.
        /// </summary>
        private void InitVariables(ViewGroup container)
        {
            context = container.Context;

            userSession = new UserSession(Activity, btnSignUp);

            #region Background worker for timezones
            timeZonesWorker = new BackgroundWorker { WorkerSupportsCancellation = false };
            timeZonesWorker.DoWork += SetTimeZones;
            timeZonesWorker.RunWorkerCompleted += RunWorkerCompleted;
            if (!timeZonesWorker.IsBusy)
            {
                timeZonesWorker.RunWorkerAsync();
            }
            #endregion

            #region Background worker for sending confirmation helpers
            sendEmailConfirmationWorker = new BackgroundWorker { WorkerSupportsCancellation = false };
            sendEmailConfirmationWorker.DoWork += SenEmailConfirmation;
            sendEmailConfirmationWorker.RunWorkerCompleted += RunWorkerCompleted;
            #endregion

            #region Background worker for copying synching favourite data
            syncFavouriteDataWorker = new BackgroundWorker { WorkerSupportsCancellation = false };
            syncFavouriteDataWorker.DoWork += syncFavouriteData;
            syncFavouriteDataWorker.RunWorkerCompleted += RunWorkerCompleted;
            #endregion


            //Init Progress Dialog
            progressDialog = new ProgressDialog(context) { Indeterminate = true };
            //Init Terms & Conditions

            showTermsAndConditionsText();
            // The dialog's configuration is finished after the terms text is built. GetUserTitle
            // is the first caller to show it, and it only runs after this method returns.
            progressDialog.SetCancelable(false);
            progressDialog.SetMessage(Common.GetStringResource(Activity, Resource.String.Loading));
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
        }

       /// <summary>
       /// Builds the consent text as a SpannableString from four resource strings joined by single
       /// spaces, and makes the second and fourth pieces clickable and coloured. When the GDPR
       /// setting is on, or when called with isMissingAgreement after the server reports a missing
       /// agreement, the text goes into the consent checkbox and the plain terms row is hidden.
       /// Otherwise it fills textTermsAndConditions inside llTerms.
       /// </summary>
       public void showTermsAndConditionsText(bool isMissingAgreement = false)
        {
            var text = new SpannableString("");
			if (IxtaLialication.Current.AppSettings.IsMemberGDPREnabled | isMissingAgreement)
			{
				string gdprTermsAndConditionsText = Common.GetStringResource(context, Resource.String.GDPRTermsAndConditionsText);
				string marketingCommsBasicText = Common.GetStringResource(context, Resource.String.MarketingCommsBasicText);
				string gdprPrivacyPolicyText = Common.GetStringResource(context, Resource.String.GDPRPrivacyPolicyText);
				string gdprPrivacyText = Common.GetStringResource(context, Resource.String.GDPRPrivacyText);
				string gdprMinimumAge = Common.GetStringResource(context, Resource.String.MinimumAgeCheckboxLabel);
				// @X in the age label is replaced with the configured minimum age. The span
				// offsets below use the length of the replaced text.
				string gdprMinimumAgereplaced = gdprMinimumAge.Replace("@X", (IxtaLialication.Current.AppSettings.gdprMinimumAgeLimit)+"");
				string and = Common.GetStringResource(context, Resource.String.GDPRAnd);
				var privacyPolicyClickableSpan = new PrivacyPolicyClickableSpan(Activity);
				var termsAndConditionsClickableSpan = new TermsAndConditionsClickableSpan(context);
				string gdrpCommunications = gdprMinimumAgereplaced + " " + and + " " + gdprPrivacyPolicyText + " " + gdprPrivacyText;
				text = new SpannableString(gdrpCommunications);
				// Each offset skips the earlier pieces plus one space after each. Example: an age
				// label of 10 chars, and of 3, policy of 5 and privacy text of 7 give a 28-char
				// string; the terms link covers [11,14) and the privacy link covers [21,28). If a
				// resource changes its spacing, the links move.
				text.SetSpan(termsAndConditionsClickableSpan, gdprMinimumAgereplaced.Length + 1, gdprMinimumAgereplaced.Length + and.Length + 1, SpanTypes.ExclusiveExclusive);
				text.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.ParseColor("#0080FF")), gdprMinimumAgereplaced.Length + 1, gdprMinimumAgereplaced.Length + and.Length + 1, SpanTypes.ExclusiveExclusive);
				text.SetSpan(privacyPolicyClickableSpan, gdprMinimumAgereplaced.Length + and.Length + gdprPrivacyPolicyText.Length + 3, gdrpCommunications.Length, SpanTypes.ExclusiveExclusive);
				text.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.ParseColor("#0080FF")), gdprMinimumAgereplaced.Length + and.Length + gdprPrivacyPolicyText.Length + 3, gdrpCommunications.Length, SpanTypes.ExclusiveExclusive);
				// LinkMovementMethod is what makes the ClickableSpans respond to taps inside the
				// checkbox label.
				termsAndConditionCheckBox.SetText(text, (TextView.BufferType.Normal));
				termsAndConditionCheckBox.MovementMethod = LinkMovementMethod.Instance;
				termsAndConditionCheckBox.SetTextColor(Android.Graphics.Color.Black);
				termsAndConditionCheckBox.Visibility = ViewStates.Visible;
				// The checkbox now carries the consent text, so the separate terms row and text
				// are hidden.
				llTerms.Visibility = ViewStates.Gone;
				textTermsAndConditions.Visibility = ViewStates.Gone;
			}
			else
			{ 
				string gdprTermsAndConditionsText = Common.GetStringResource(context, Resource.String.GDPRTermsAndConditionsText);
				string marketingCommsBasicText = Common.GetStringResource(context, Resource.String.MarketingCommsBasicText);
				string gdprPrivacyPolicyText = Common.GetStringResource(context, Resource.String.GDPRPrivacyPolicyText);
				string gdprPrivacyText = Common.GetStringResource(context, Resource.String.GDPRPrivacyText);
				string gdprAnd = Common.GetStringResource(context, Resource.String.GDPRAnd);
				var privacyPolicyClickableSpan = new PrivacyPolicyClickableSpan(Activity);
				var termsAndConditionsClickableSpan = new TermsAndConditionsClickableSpan(context);
				// Same four-piece layout, but the second piece is the marketing text and the links
				// use plain blue.
				string gdrpCommunications = gdprTermsAndConditionsText + " " + marketingCommsBasicText + " " + gdprPrivacyPolicyText + " " + gdprPrivacyText;
				text = new SpannableString(gdrpCommunications);
				// The terms link covers the marketing piece. With terms text of 20 chars and
				// marketing text of 15, it spans [21,36).
				text.SetSpan(termsAndConditionsClickableSpan, gdprTermsAndConditionsText.Length + 1, gdprTermsAndConditionsText.Length + marketingCommsBasicText.Length + 1, SpanTypes.ExclusiveExclusive);
				text.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.Blue), gdprTermsAndConditionsText.Length + 1, gdprTermsAndConditionsText.Length + marketingCommsBasicText.Length + 1, SpanTypes.ExclusiveExclusive);
				text.SetSpan(privacyPolicyClickableSpan, gdprTermsAndConditionsText.Length + marketingCommsBasicText.Length + gdprPrivacyPolicyText.Length + 3, gdrpCommunications.Length, SpanTypes.ExclusiveExclusive);
				text.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.Blue), gdprTermsAndConditionsText.Length + marketingCommsBasicText.Length + gdprPrivacyPolicyText.Length + 3, gdrpCommunications.Length, SpanTypes.ExclusiveExclusive);
				textTermsAndConditions.SetText(text, (TextView.BufferType.Normal));
				textTermsAndConditions.MovementMethod = LinkMovementMethod.Instance;
				textTermsAndConditions.SetTextColor(Android.Graphics.Color.Black);
				llTerms.Visibility = ViewStates.Visible;				
			}
        }//end of showTermsAndConditionsText

        /// <summary>
        /// DoWork handler of syncFavouriteDataWorker. Favourites are not synced when sign-up began
        /// from the basket.
        /// </summary>
        async void syncFavouriteData(object sender, DoWorkEventArgs e)
        {
            if (!reqFromBasketActivity)
            {
                await SyncFavouriteData();
            }
        }
        /// <summary>
        /// Errors are tracked and otherwise ignored, so a failed sync never interrupts navigation
        /// after sign-up.
        /// </summary>
        private async Task SyncFavouriteData()
        {
            try
            {
                await userSession.SyncFavouriteData();
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
            }
        }
        /// <summary>
        /// Sign-up click handler. An invalid form stops here once ValidateForm has shown its toast.
        /// LoadPostLoginDataAsync runs after every registration attempt, including failed ones. It
        /// depends on the cached member that a successful sign-in writes.
        /// </summary>
        private async void OnSignUpButtonClick(object sender, EventArgs e)
        {
            HideKeyboard(btnSignUp);
            if (ValidateForm())
            {
                await SignUpAndPerformLoginOperations();
                await LoadPostLoginDataAsync();
            }
        }

        /// <summary>
        /// Reads the encrypted cached member, requests post-login settings for its id and copies
        /// eight fields into the app-wide settings. It then stores the whole settings object as
        /// JSON under appSettingPostLogin. When no member is cached, deserialising the empty
        /// default gives null, the MemberId read throws inside the try, and nothing changes. A
        /// response of another type fails the cast and is also ignored.
        /// </summary>
        private async Task LoadPostLoginDataAsync()
        {
            var memberCache = Newtonsoft.Json.JsonConvert.DeserializeObject<RalriLin.Helpers.Models.Member>(PreferenceHelper.With(Activity.ApplicationContext).GetDecryptedString("userDataSerialized", ""));
            try
            {
                var request = new PostLoginSettingParams
                {
                    UserId = memberCache.MemberId,
                    PlatformId = 5
                };

                // The settings request goes through UserSession.PerformTask by task name and
                // returns an object that is cast below.
                var list = await UserSession.PerformTask("GetPostLoginSettings", request, Activity);
                PostLoginSettings resp = (PostLoginSettings)list;
                var appsetting = IxtaLialication.Current.AppSettings;
                appsetting.isMyAccountEmailVerificationEnabled = resp.isMyAccountEmailVerificationEnabled;
                appsetting.isPaypalWalletAddressEnabled = resp.isPaypalWalletAddressEnabled;
                appsetting.ShippingLabelRetryMaxLimit = resp.shippingLabelRetryMaxLimit;
                appsetting.IsLanraniaOrderShippingLabelEnabled = resp.isLanraniaOrderShippingLabelEnabled;
                appsetting.isPasswordRequiredForEmailChange = resp.isPasswordRequiredForEmailChange;
                appsetting.iswebuyaddressdynamic = resp.iswebuyaddressdynamic;
                appsetting.webuyaddressbranchid = resp.webuyaddressbranchid;
                appsetting.IdProofAgeLimit = resp.IdProofAgeLimit;
                // Serialises the whole settings object, not only the fields copied above.
                var sAppsetting = Newtonsoft.Json.JsonConvert.SerializeObject(IxtaLialication.Current.AppSettings);
                PreferenceHelper.With(Activity).PutString("appSettingPostLogin", sAppsetting);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// DoWork handler that syncs the basket unless sign-up started from the basket.
        /// </summary>
        async void SyncBasket(object sender, DoWorkEventArgs e)
        {
            if (!reqFromBasketActivity)
            {
                await SyncBasketData();
            }
        }
        /// <summary>
        /// Writes the result to the app-wide list that ShowTimeZones and the sign-up request share.
        /// On failure the list is set back to null, so the UI shows the retry state.
        /// </summary>
        async System.Threading.Tasks.Task GetTimeZones()
        {
            try
            {
                IxtaLialication.Current.timeZones = await UserRepository.GetTimeZones();
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
                IxtaLialication.Current.timeZones = null;
            }
        }

        /// <summary>
        /// Builds a member from the form, registers it and branches on the result. With email
        /// verification on, the form is cleared and the host activity shows its verification
        /// dialog; otherwise the member is signed in and sent on. Known server error texts choose
        /// special dialogs. The progress dialog is hidden at the end after every handled outcome.
        /// </summary>
        public async System.Threading.Tasks.Task SignUpAndPerformLoginOperations()
        {
            int error = 0;
            WebException exWN = null;
            string errorSubtitle = "";
            Intent intent = null;
            try
            {
                Activity.RunOnUiThread(() =>
                {
                    progressDialog.Show();
                });

                RalriLin.Member member = new RalriLin.Member();
                member.FirstName = firstName.Text;
                member.Surname = surname.Text;
                member.Email = email.Text;
                member.ContactNumber = contactNumber.Text;
                member.SubscribeEmail = updateViaEmail.Checked;
                member.SubscribeMobile = updateViaSms.Checked;
                // A TitleId of -1 is sent when the title feature is off. With it on, ValidateForm
                // has already made sure the position is in range and is not the placeholder.
                member.TitleId = IxtaLialication.Current.AppSettings.IsMemberTitleEnabled ? titleList[spnTitle.SelectedItemPosition].TitleId : -1;
                if (IxtaLialication.Current.CountryCode == "AU" || IxtaLialication.Current.CountryCode == "MX")
                {
                    // Indexes the app-wide list by spinner position. This is valid because
                    // ShowTimeZones built the adapter in the same order, and sign-up stays
                    // disabled while that list is null.
                    member.Timezone = IxtaLialication.Current.timeZones[spTimeZones.SelectedItemPosition].TimezoneId.ToString();
                }

                // AcceptAgreement is set to 1 only when the box is ticked; otherwise the member
                // keeps its default value.
                if (termsAndConditionCheckBox.Checked)
                {
                    member.AcceptAgreement = 1;
                }

                var registerUserResponse = await UserRepository.RegisterNewUser(member, password.Text);

                if (registerUserResponse != null)
                {
                    if (IxtaLialication.Current.AppSettings.IsSignUpEmailVerificationEnabled)
                    {
                        firstName.Text = "";
                        surname.Text = "";
                        password.Text = "";
                        confirmEmail.Text = "";
                        contactNumber.Text = "";
                        if (updateViaEmail != null && updateViaEmail.Checked)
                            updateViaEmail.Checked = false;
                        if (updateViaSms != null && updateViaSms.Checked)
                            updateViaSms.Checked = false;
                        if (termsAndConditionCheckBox != null && termsAndConditionCheckBox.Checked)
                            termsAndConditionCheckBox.Checked = false;
                        // Email is cleared last because ShowSignUpDialog needs the address. The
                        // host must be UserSignInSignUpActivity for the cast to succeed.
                        if (email.Text != null)
                            ((UserSignInSignUpActivity)Activity).ShowSignUpDialog(email.Text);
                        email.Text = "";
                    }
                    else
                    {
                        // A MemberId of 0 skips writing the session. The isLoggedIn check below
                        // then decides the route from whatever state is stored.
                        if (registerUserResponse.Response.MemberId != 0)
						{
                            await userSession.SignUpAndWriteUserDetails(registerUserResponse.Response.MemberId, member.Email, password.Text);
                        }

                        // Routing after sign-in: basket requests just finish so the caller
                        // resumes; membership requests open the card screen with the new id; all
                        // others open MyAccountActivity with the cached member JSON. Each route
                        // sets Common.SyncBasket first.
                        if (preferenceHelper.GetDecryptedBoolean("isLoggedIn", false))
                        {
                            if (reqFromBasketActivity)
                            {
                                Common.SyncBasket = true;
                                Activity.Finish();
                            }
                            else if (reqFromMemberShipActivity && registerUserResponse.Response.MemberId != 0)
                            {
                                Common.SyncBasket = true;
                                Intent intentReq = new Intent(Application.Context, typeof(UserMembershipCardActivity));
                                intentReq.PutExtra("userId", registerUserResponse.Response.MemberId);
                                StartActivity(intentReq);
                                Activity.Finish();
                            }
                            else
                            {
                                Common.SyncBasket = true;
                                // The badge is set to 1 whenever the server has any basket data,
                                // not to the item count.
                                if (await userSession.IsBasketDataAvailable())
                                {
                                    Common.SetBasketCount(Activity, 1);
                                }
                                intent = new Intent(Activity, typeof(MyAccountActivity));
                                intent.PutExtra("UserData", preferenceHelper.GetDecryptedString("userDataSerialized", ""));
                                Activity.StartActivity(intent);
                                Activity.Finish();
                            }
                        }
                        else
                        {
                            Toast.MakeText(context, Common.GetStringResource(Activity, Resource.String.SomethingWentWrong), ToastLength.Short).Show();
                        }
                    }

                    // Runs for every non-null registration, including the email-verification
                    // branch. The worker's handler skips favourites for basket requests.
                    if (!syncFavouriteDataWorker.IsBusy)
                    {
                        syncFavouriteDataWorker.RunWorkerAsync();
                    }

                    IxtaLia.Helpers.AppAnalytics.AnalyticsHelper.GetInstance(Activity).LogEventUserSignUp();

                }
                else
                {
                    // A null response without an exception is treated as a failed sign-up.
                    Toast.MakeText(context, Common.GetStringResource(Activity, Resource.String.UnableToSignUp), ToastLength.Short).Show();
                }
            }
            catch (TimeoutException th)
            {
                Common.TrackError(th);

                if (IsAdded)
                {
                    errorSubtitle = Common.GetStringResource(Activity, Resource.String.CommonMessageServerRequestTimeOut);

                    Snackbar.Make(btnSignUp, errorSubtitle, Snackbar.LengthIndefinite)
                        .SetAction(Common.GetStringResource(Activity, Resource.String.Dismiss), (v) =>
                        {
                            Common.HideSnackBar();
                        })
                        .Show();
                }
            }
            catch (WebException wex)
            {
                // Only recorded here; the message is chosen after the try, where the connectivity
                // check is awaited.
                exWN = wex;
                error = 1;
            }
            catch (ApplicationException apex)
            {
                Common.TrackError(apex);
                if (IsAdded)
                {
                    // A duplicate email sets both resend flags and shows the duplicate variant of
                    // the dialog.
                    if (apex.Message.Contains("1202")) //for email id already exists
                    {
                        reSendConfirmationLink = true;
                        isDuplicateSignUpAttempted = true;
                        ShowDialog(true, false);
                    }
                    else if (apex.Message.Contains("1214"))
                    {
                        // Redraws the consent text in checkbox form and shows a toast, so the user
                        // can tick the agreement and submit again.
                        showTermsAndConditionsText(true);
                        Common.ShowToast(context, Common.GetStringResource(Activity, Resource.String.MarketingCommsGDPRMissing), ToastLength.Short);
                    }
                    else
                    {
                        errorSubtitle = apex.Message;
                        string mySnackbarText = Common.GetStringResource(Activity, Resource.String.Dismiss);
                        Snackbar snackbar;
                        // In this case the server text is replaced with a local resource string.
                        if (apex.Message.Contains("1240")) //InvalidSignupEmailDomain
                        {
                            var invalidSignupEmailDomainErrorText = Common.GetStringResource(Activity, Resource.String.InvalidSignupEmailDomainErrorText);
                            snackbar = Snackbar.Make(btnSignUp, invalidSignupEmailDomainErrorText, Snackbar.LengthIndefinite)
                                .SetAction(Common.GetStringResource(Activity, Resource.String.Dismiss), (v) =>
                            {
                                Common.HideSnackBar();
                            });
                        }
                        else
                        {
                            snackbar = Snackbar.Make(btnSignUp, errorSubtitle, Snackbar.LengthIndefinite)
                                .SetAction(Common.GetStringResource(Activity, Resource.String.Dismiss), (v) =>
                                {
                                    Common.HideSnackBar();
                                });
                        }


                        // Lets the snackbar wrap messages across up to five lines.
                        snackbar.View.FindViewById<TextView>(Resource.Id.snackbar_text).SetMaxLines(5);
                        snackbar.Show();
                    }
                }
            }
            catch (Exception exception)
            {
                Common.TrackError(exception);
                if (IsAdded)
                {
                    errorSubtitle = Common.GetStringResource(Activity, Resource.String.JalteNorLoginServerProblemMessage);

                    // With email verification on, unexpected errors show the dialog with a support
                    // button instead of a snackbar.
                    if (IxtaLialication.Current.AppSettings.IsSignUpEmailVerificationEnabled)
                    {
                        ShowTecnicalErrorDialog();
                    }
                    else
                    {
                        Snackbar.Make(btnSignUp, errorSubtitle, Snackbar.LengthIndefinite)
                               .SetAction(Common.GetStringResource(Activity, Resource.String.Dismiss), (v) =>
                               {
                                   Common.HideSnackBar();
                               })
                               .Show();
                    }
                }
            }

            // The deferred WebException is handled here: the message depends on whether the device
            // has an internet connection.
            if (error == 1)
            {
                if (IsAdded)
                {
                    errorSubtitle = Common.GetStringResource(Activity, Resource.String.JalteNorWebCommonErrorPage);

                    if (!await Common.IsConnectedToInternet())
                    {
                        errorSubtitle = Common.GetStringResource(Activity, Resource.String.JalteNorCommonConnectionErrorMessage);
                    }

                    Snackbar.Make(btnSignUp, errorSubtitle, Snackbar.LengthIndefinite)
                        .SetAction(Common.GetStringResource(Activity, Resource.String.Dismiss), (v) =>
                        {
                            Common.HideSnackBar();
                        })
                        .Show();
                }
            }

            // Posted to the UI thread after every handled path. Hide keeps the dialog for reuse.
            Activity.RunOnUiThread(() =>
            {
                progressDialog.Hide();
            });
        }

        /// <summary>
        /// Turns the shared dialog into the registration-error variant. Its HTML message has
        /// tappable links, the main button gets the contact label, and isContactUsClick is set so
        /// pressing the button opens support.
        /// </summary>
        void ShowTecnicalErrorDialog()
        {
            tvHeader.Text = Common.GetStringResource(Activity, Resource.String.CENewErrRegistration_Title);
            tvHeader.SetCompoundDrawablesWithIntrinsicBounds(ContextCompat.GetDrawable(context, Resource.Mipmap.icon_success), null, null, null);
            string message = Common.GetStringResource(Activity, Resource.String.CENewErrRegistration_Body_Txt);
            tvSignUpMessage.SetText(Html.FromHtml(message), TextView.BufferType.Normal);
            tvSignUpMessage.MovementMethod = LinkMovementMethod.Instance;
            tvSignUpMessage.SetHighlightColor(Android.Graphics.Color.Transparent);
            btnSignIn.Text = Common.GetStringResource(Activity, Resource.String.Contact_Us);
            isContactUsClick = true;
            signUpAlert.Show();
        }

        private void ShowDialog(bool isduplicateSignUp = false, bool reSendConfirmationLinkClicked = false)
        {
            if (isduplicateSignUp)
            {
                if (!reSendConfirmationLinkClicked)
                {
                    tvHeader.Text = Common.GetStringResource(Activity, Resource.String.CENewSignUpExist_Title);
                    tvHeader.SetCompoundDrawablesWithIntrinsicBounds(ContextCompat.GetDrawable(context, Resource.Mipmap.illustration_emailverify), null, null, null);
                    string message = Common.GetStringResource(Activity, Resource.String.IndexDuplicateSignUpMessage);
                    message = message.Replace("@X", email.Text);
                    tvSignUpMessage.SetText(Html.FromHtml(message), TextView.BufferType.Normal);
                    btnSignIn.Text = Common.GetStringResource(Activity, Resource.String.IndexDuplicateSignUpButtonText);
                }
                else
                {
                    reSendConfirmationLink = false;
                    isDuplicateSignUpAttempted = false;
                    tvHeader.Text = Common.GetStringResource(Activity, Resource.String.CENewResendEmailVerification_Title);
                    tvHeader.SetCompoundDrawablesWithIntrinsicBounds(ContextCompat.GetDrawable(context, Resource.Mipmap.icon_success), null, null, null);
                    string message = Common.GetStringResource(Activity, Resource.String.CENewResendEmailVerification_Body);
                    message = message.Replace("@X", email.Text);
                    tvSignUpMessage.SetText(Html.FromHtml(message), TextView.BufferType.Normal);
                    btnSignIn.Text = Common.GetStringResource(Activity, Resource.String.CENewResendEmailVerification_BTN);
                }
            }
            else
            {
                reSendConfirmationLink = false;
                isDuplicateSignUpAttempted = false;
                tvHeader.Text = Common.GetStringResource(Activity, Resource.String.IndexSignUpTitle);
                tvHeader.SetCompoundDrawablesWithIntrinsicBounds(ContextCompat.GetDrawable(context, Resource.Mipmap.icon_success), null, null, null);
                string message = Common.GetStringResource(Activity, Resource.String.IndexSignUpMessage);
                message = message.Replace("@X", email.Text);
                tvSignUpMessage.SetText(Html.FromHtml(message), TextView.BufferType.Normal);
                btnSignIn.Text = Common.GetStringResource(Activity, Resource.String.CENewResendEmailVerification_BTN);
            }
            signUpAlert.Show();
        }

        /// <summary>
        /// Pulls the basket from the server and shows its item count. Any failure is ignored and
        /// the badge is left as it was.
        /// </summary>
        private async System.Threading.Tasks.Task SyncBasketData()
        {
            try
            {
                var count = await userSession.SyncBasketData();
                Common.SetBasketCount(Activity, count);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Checks the fields in a fixed order and stops at the first failure, showing one toast. It
        /// returns true only when every check passes.
        /// </summary>
        public bool ValidateForm()
        {
            // The range check comes first so the indexing below cannot throw. With titles
            // placeholder and Mr, a position of 2 or -1 is rejected here.
            if (IxtaLialication.Current.AppSettings.IsMemberTitleEnabled && (titleList == null || spnTitle.SelectedItemPosition < 0 || spnTitle.SelectedItemPosition >= titleList.Count))
            {
                Common.ShowToast(context, Common.GetStringResource(Activity, Resource.String.TitleValidationMessage), ToastLength.Long);
                return false;
            }
            // Rejects the placeholder by comparing its display name with the Select_Title string,
            // the same resource used when it was inserted.
            if ((IxtaLialication.Current.AppSettings.IsMemberTitleEnabled ? titleList[spnTitle.SelectedItemPosition].TitleName : "").Equals(Common.GetStringResource(Activity, Resource.String.Select_Title)) && IxtaLialication.Current.AppSettings.IsMemberTitleEnabled)
            {
                Common.ShowToast(context, Common.GetStringResource(Activity, Resource.String.TitleValidationMessage), ToastLength.Long);
                return false;
            }

            if (String.IsNullOrEmpty(firstName.Text.Trim()))
            {
                Common.ShowToast(context, Common.GetStringResource(Activity, Resource.String.EMPTY_FIRST_NAME), ToastLength.Long);
                return false;
            }

            // Names are trimmed before the regex check, so leading or trailing spaces alone don't
            // fail it. The untrimmed text is what gets sent.
            if (!Regex.IsMatch(firstName.Text.Trim(), Common.GetValidNameRegex()))
            {
                Common.ShowToast(context, Common.GetStringResource(Activity, Resource.String.IncorrectFirstname), ToastLength.Long);
                return false;
            }

            if (String.IsNullOrEmpty(surname.Text.Trim()))
            {
                Common.ShowToast(context, Common.GetStringResource(Activity, Resource.String.EMPTY_SUR_NAME), ToastLength.Long);
                return false;
            }

            if (!Regex.IsMatch(surname.Text.Trim(), Common.GetValidNameRegex()))
            {
                Common.ShowToast(context, Common.GetStringResource(Activity, Resource.String.IncorrectSurname), ToastLength.Long);
                return false;
            }

            if (String.IsNullOrEmpty(password.Text))
            {
                Common.ShowToast(context, Common.GetStringResource(Activity, Resource.String.EMPTY_PASSWORD), ToastLength.Long);
                return false;
            }

            // The password is not trimmed. A leading or trailing space fails, as does anything
            // under six characters. Example: ' abcdef' and 'abc12' fail, 'abc123' passes.
            if (password.Text.StartsWith(" ", StringComparison.InvariantCulture) | password.Text.EndsWith(" ", StringComparison.InvariantCulture) | password.Text.Count() < 6)
            {
                Common.ShowToast(context, Common.GetStringResource(Activity, Resource.String.IndexPasswordIncorrectFormat), ToastLength.Long);
                return false;
            }

            if (String.IsNullOrEmpty(email.Text.Trim()))
            {
                Common.ShowToast(context, Common.GetStringResource(Activity, Resource.String.EMPTY_EMAIL), ToastLength.Long);
                return false;
            }

            if (String.IsNullOrEmpty(confirmEmail.Text.Trim()))
            {
                Common.ShowToast(context, Common.GetStringResource(Activity, Resource.String.MyAccountEmptyConfirmEmail), ToastLength.Long);
                return false;
            }

            // The format check runs only after both email fields are known to be non-empty.
            if (!Common.isValidEmail(email.Text))
            {
                Common.ShowToast(context, Common.GetStringResource(Activity, Resource.String.INCORRECT_EMAIL_ADDRESS), ToastLength.Long);
                return false;
            }

            if (!string.Equals(confirmEmail.Text, email.Text, StringComparison.CurrentCultureIgnoreCase))
            {
                Common.ShowToast(context, Common.GetStringResource(Activity, Resource.String.IndexEmailMatches), ToastLength.Long);
                return false;
            }

            // Only PT, IT and PL require a contact number.
            if (IxtaLialication.Current.CountryCode.Equals("PT", StringComparison.CurrentCultureIgnoreCase) ||
                IxtaLialication.Current.CountryCode.Equals("IT", StringComparison.CurrentCultureIgnoreCase) || IxtaLialication.Current.CountryCode.Equals("PL", StringComparison.CurrentCultureIgnoreCase))
            {
                if (String.IsNullOrEmpty(contactNumber.Text))
                {
                    Common.ShowToast(context, Common.GetStringResource(Activity, Resource.String.MyAccountMobilePhone), ToastLength.Long);
                    return false;
                }

                if (updateViaSms.Checked && String.IsNullOrEmpty(contactNumber.Text))
                {
                    Common.ShowToast(context, Common.GetStringResource(Activity, Resource.String.TimezoneErrorMessage), ToastLength.Long);
                    return false;
                }
            }

            // With GDPR on, the consent checkbox must be ticked.
            if (IxtaLialication.Current.AppSettings.IsMemberGDPREnabled && !termsAndConditionCheckBox.Checked)
            {
                Common.ShowToast(context, Common.GetStringResource(Activity, Resource.String.MarketingCommsGDPRMissing), ToastLength.Long);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shared completion handler for all three workers. It does nothing, so no follow-up step
        /// depends on completion.
        /// </summary>
        void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        /// <summary>
        /// Hides the soft keyboard for the window that holds pView. A flags value of 0 asks for no
        /// special hide behaviour.
        /// </summary>
        public void HideKeyboard(View pView)
        {
            var inputMethodManager = Activity.GetSystemService(Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager;
            inputMethodManager.HideSoftInputFromWindow(pView.WindowToken, 0);
        }

        /// <summary>
        /// Span that opens TermsAndConditionsActivity. The intent uses the application context as
        /// its class target, but it is started from the stored context.
        /// </summary>
        private class TermsAndConditionsClickableSpan : Android.Text.Style.ClickableSpan
        {
            private Context activityInstance;
            public TermsAndConditionsClickableSpan(Context activityInstance)
            {
                this.activityInstance = activityInstance;
            }

            public override void OnClick(View widget)
            {
                Intent intent = new Intent(Android.App.Application.Context, typeof(TermsAndConditionsActivity));
                activityInstance.StartActivity(intent);
            }
        }

        /// <summary>
        /// Same as the terms span but for PrivacyPolicyActivity, and it holds an Activity rather
        /// than a Context.
        /// </summary>
        private class PrivacyPolicyClickableSpan : Android.Text.Style.ClickableSpan
        {
            private Activity activityInstance;
            public PrivacyPolicyClickableSpan(Activity activityInstance)
            {
                this.activityInstance = activityInstance;
            }

            public override void OnClick(View widget)
            {
                Intent intent = new Intent(Android.App.Application.Context, typeof(IxtaLia.Activities.Content.PrivacyPolicyActivity));
                activityInstance.StartActivity(intent);
            }
        }
    }
}
