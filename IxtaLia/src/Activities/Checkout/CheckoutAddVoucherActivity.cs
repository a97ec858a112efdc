/*
 * Collects a voucher's number, value, expiry date and an optional issue date and time, checks the
 * fields on the device, asks the backend to validate the voucher, and on success adds it to the
 * voucher list in the shared checkout data and closes the screen. OnCreate looks up the views,
 * makes sure the voucher list exists, and builds a spinner dialog. OnResume attaches the click and
 * text-changed handlers, and OnPause detaches them in matching pairs, so a resumed screen never
 * holds two subscriptions of one handler. When the add button is tapped, ValidateInput runs first
 * and also fills the issueDate and expiryDate fields. The click handler then builds a Voucher from
 * them and passes it to ValidateVoucher, which normalizes the number, calls the "ValidateVouchers"
 * task and turns each kind of failure into a toast or snackbar.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;

using Button = Android.Widget.Button;

using IxtaLia.Activities.Content;
using IxtaLia.Helpers;
using IxtaLia.Models;
using IxtaLia.Helpers.OAuth.OAuthMessages;

using Google.Android.Material.Snackbar;

using RalriLin.Common;
using RalriLin.EntitiesV1.Vouchers;

namespace IxtaLia.Activities.Checkout
{
    /// <summary>
    /// Portrait-only, single-task activity. The label is empty because SetupActivity sets the
    /// toolbar title from a string resource.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask)]
    public class CheckoutAddVoucherActivity : BaseActivity
    {
        #region Constants

        /// <summary>
        /// Help text view. Tapping it runs OnHelpClicked; it is null-checked wherever a handler is
        /// attached or removed.
        /// </summary>
        private TextView stHelp;

        #endregion

        #region Private Variables

        /// <summary>
        /// Toolbar title view. It also serves as the anchor view for every snackbar this screen
        /// shows.
        /// </summary>
        private TextView mainToolbarTitleTextView;

        private EditText etVoucherNumber;
        private EditText etVoucherValue;
        /// <summary>
        /// Dates are entered as separate day, month and year boxes, and the issue time as hour,
        /// minute and second boxes. The text-changed handlers move focus through them in the order
        /// issue date, issue time, expiry date.
        /// </summary>
        private EditText etExpiryDateDD;
        private EditText etExpiryDateMM;
        private EditText etExpiryDateYYYY;
        private EditText etIssueDateDD;
        private EditText etIssueDateMM;
        private EditText etIssueDateYYYY;
        private EditText etIssueTimeHH;
        private EditText etIssueTimeMM;
        private EditText etIssueTimeSS;
        private Button btnAddVoucher;

        /// <summary>
        /// Written by ValidateInput. It is null when no issue field is filled, "yyyy/MM/dd" when
        /// only the issue date is given, and "yyyy/MM/dd HH:mm:ss" when a time is given too.
        /// OnAddVoucherClick copies it into the Voucher.
        /// </summary>
        private string issueDate;
        /// <summary>
        /// ValidateInput sets this to the unformatted year/month/day join of the boxes, for example
        /// "2025/6/30". OnAddVoucherClick then rebuilds it and rewrites it as invariant
        /// "yyyy/MM/dd".
        /// </summary>
        private string expiryDate;
        /// <summary>
        /// The three time boxes joined with colons, for example "14:07:09". It is appended to
        /// issueDate before that date is parsed again.
        /// </summary>
        private string issueTime;

        private int expiryDateSelected;
        private int issueDateSelected;

        private int expiryYearSelected;
        private int issueYearSelected;
        private int expiryMonthSelected;
        private int issueMonthSelected;

        private int issueHourSelected;
        private int issueMinuteSelected;
        private int issueSecondSelected;

        /// <summary>
        /// Set to true by IsValidIssueTime each time a time part passes its range check.
        /// </summary>
        private bool isIssueTimePresent;

        /// <summary>
        /// Created once in SetupActivity and shown only while ValidateVoucher waits on the backend.
        /// </summary>
        private ProgressDialog progressDialog;

        #endregion

        #region Methods

        /// <summary>
        /// Overrides read by BaseActivity: the layout resource for this screen and its screen name
        /// string.
        /// </summary>
        protected override int layoutResource => Resource.Layout.activity_checkout_add_voucher;
        protected override string screenName => "Add Voucher Screen";

        /// <summary>
        /// The order matters here. FindControls must run before SetupActivity, which writes to the
        /// toolbar title view. InitVariables makes sure the voucher list exists before any voucher
        /// is added.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            FindControls();
            InitVariables();
            SetupActivity();
        }

        /// <summary>
        /// The button and help view are null-checked, but the eight EditTexts are not, so the
        /// layout must contain all of them. OnPause removes exactly this set of handlers.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (btnAddVoucher != null)
                btnAddVoucher.Click += OnAddVoucherClick;
            if (stHelp != null)
                stHelp.Click += OnHelpClicked;

            // The expiry year box gets no handler because it is the last box in the focus chain.
            etIssueDateDD.TextChanged += OnIssueDateDDTextChanged;
            etIssueDateMM.TextChanged += OnIssueDateMMTextChanged;
            etIssueDateYYYY.TextChanged += OnIssueDateYYYYTextChanged;
            etIssueTimeHH.TextChanged += OnIssueTimeHHTextChanged;
            etIssueTimeMM.TextChanged += OnIssueTimeMMTextChanged;
            etIssueTimeSS.TextChanged += OnIssueTimeSSTextChanged;
            etExpiryDateDD.TextChanged += OnExpiryTimeDDTextChanged;
            etExpiryDateMM.TextChanged += OnExpiryTimeMMTextChanged;
        }

        /// <summary>
        /// Moves focus to the month box once the day box holds two characters after trimming.
        /// Typing "5" does not advance focus, but "05" does.
        /// </summary>
        public void OnIssueDateDDTextChanged(object sender, TextChangedEventArgs e)
        {
            if (etIssueDateDD.Text.Trim().Length == 2)
                etIssueDateMM.RequestFocus();
        }

        public void OnIssueDateMMTextChanged(object sender, TextChangedEventArgs e)
        {
            if (etIssueDateMM.Text.Trim().Length == 2)
                etIssueDateYYYY.RequestFocus();
        }

        public void OnIssueDateYYYYTextChanged(object sender, TextChangedEventArgs e)
        {
            // The year box needs four characters before focus moves on to the issue hour box.
            if (etIssueDateYYYY.Text.Trim().Length == 4)
                etIssueTimeHH.RequestFocus();
        }

        public void OnIssueTimeHHTextChanged(object sender, TextChangedEventArgs e)
        {
            if (etIssueTimeHH.Text.Trim().Length == 2)
                etIssueTimeMM.RequestFocus();
        }

        public void OnIssueTimeMMTextChanged(object sender, TextChangedEventArgs e)
        {
            if (etIssueTimeMM.Text.Trim().Length == 2)
                etIssueTimeSS.RequestFocus();
        }

        public void OnIssueTimeSSTextChanged(object sender, TextChangedEventArgs e)
        {
            // After the seconds box, focus jumps to the expiry day box. The full order is issue
            // DD, MM, YYYY, then HH, MM, SS, then expiry DD, MM, YYYY.
            if (etIssueTimeSS.Text.Trim().Length == 2)
                etExpiryDateDD.RequestFocus();
        }

        public void OnExpiryTimeDDTextChanged(object sender, TextChangedEventArgs e)
        {
            if (etExpiryDateDD.Text.Trim().Length == 2)
                etExpiryDateMM.RequestFocus();
        }

        public void OnExpiryTimeMMTextChanged(object sender, TextChangedEventArgs e)
        {
            if (etExpiryDateMM.Text.Trim().Length == 2)
                etExpiryDateYYYY.RequestFocus();
        }

        /// <summary>
        /// If the app setting flag is on, opens the in-app support desk activity. Otherwise it
        /// switches on the current country code: five codes open a country-specific support web
        /// page through an ActionView intent, and any other code falls to SupportMainActivity. A
        /// null code also reaches the default branch, because a C# switch on a null string does not
        /// throw.
        /// </summary>
        private void OnHelpClicked(object sender, EventArgs e)
        {
            Intent supportIntent;

            if (IxtaLialication.Current.AppSettings.isFreshDeskSupportEnabled)
            {
                supportIntent = new Intent(Application.Context, typeof(SupportFreshDeskActivity));
                StartActivity(supportIntent);
            }
            else
            {
                switch (IxtaLialication.Current.CountryCode)
                {
                    case "IC":
                        var uri = Android.Net.Uri.Parse("https://ic.shop.example/soporte");
                        var intent = new Intent(Intent.ActionView, uri);
                        StartActivity(intent);
                        break;

                    case "ES":
                        var uriSpain = Android.Net.Uri.Parse("https://es.shop.example/soporte");
                        var intentSupportWebsite = new Intent(Intent.ActionView, uriSpain);
                        StartActivity(intentSupportWebsite);
                        break;

                    case "MX":
                        var uriMexico = Android.Net.Uri.Parse("https://mx.shop.example/soporte");
                        var intentSupportWebsiteMexico = new Intent(Intent.ActionView, uriMexico);
                        StartActivity(intentSupportWebsiteMexico);
                        break;
                    case "NL":
                        var uriNetherlands = Android.Net.Uri.Parse("https://nl.shop.example/soporte");
                        var intentSupportWebsiteNetherlands = new Intent(Intent.ActionView, uriNetherlands);
                        StartActivity(intentSupportWebsiteNetherlands);
                        break;
                    case "PL":
                        var uriPoland = Android.Net.Uri.Parse("https://pl.shop.example/site/support");
                        var intentSupportWebsitePoland = new Intent(Intent.ActionView, uriPoland);
                        StartActivity(intentSupportWebsitePoland);
                        break;
                    default:
                        supportIntent = new Intent(Application.Context, typeof(SupportMainActivity));
                        StartActivity(supportIntent);
                        break;
                }
            }
        }

        /// <summary>
        /// Mirrors OnResume. Each removal must match an addition there, or pause/resume cycles
        /// would stack duplicate handlers and fire each action several times.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();

            if (btnAddVoucher != null)
                btnAddVoucher.Click -= OnAddVoucherClick;

            if (stHelp != null)
                stHelp.Click -= OnHelpClicked;

            etIssueDateDD.TextChanged -= OnIssueDateDDTextChanged;
            etIssueDateMM.TextChanged -= OnIssueDateMMTextChanged;
            etIssueDateYYYY.TextChanged -= OnIssueDateYYYYTextChanged;
            etIssueTimeHH.TextChanged -= OnIssueTimeHHTextChanged;
            etIssueTimeMM.TextChanged -= OnIssueTimeMMTextChanged;
            etIssueTimeSS.TextChanged -= OnIssueTimeSSTextChanged;
            etExpiryDateDD.TextChanged -= OnExpiryTimeDDTextChanged;
            etExpiryDateMM.TextChanged -= OnExpiryTimeMMTextChanged;
        }

        /// <summary>
        /// FindViewById returns null when an id is not in the inflated layout, so every field here
        /// can be null if the layout changes.
        /// </summary>
        private void FindControls()
        {
            mainToolbarTitleTextView = FindViewById<TextView>(Resource.Id.toolbar_mytoolbar_title);
            etVoucherNumber = FindViewById<EditText>(Resource.Id.editTextVoucherNumber);
            etVoucherValue = FindViewById<EditText>(Resource.Id.editTextVoucherValue);
            stHelp = FindViewById<TextView>(Resource.Id.sellcardhelp);

            etExpiryDateDD = FindViewById<EditText>(Resource.Id.editTextVoucherExpiryDateDD);
            etExpiryDateMM = FindViewById<EditText>(Resource.Id.editTextVoucherExpiryDateMM);
            etExpiryDateYYYY = FindViewById<EditText>(Resource.Id.editTextVoucherExpiryDateYYYY);

            etIssueDateDD = FindViewById<EditText>(Resource.Id.editTextVoucherIssueDateDD);
            etIssueDateMM = FindViewById<EditText>(Resource.Id.editTextVoucherIssueDateMM);
            etIssueDateYYYY = FindViewById<EditText>(Resource.Id.editTextVoucherIssueDateYYYY);
            etIssueTimeHH = FindViewById<EditText>(Resource.Id.editTextVoucherIssueTimeHH);
            etIssueTimeMM = FindViewById<EditText>(Resource.Id.editTextVoucherIssueTimeMM);
            etIssueTimeSS = FindViewById<EditText>(Resource.Id.editTextVoucherIssueTimeSS);

            btnAddVoucher = FindViewById<Button>(Resource.Id.buttonAddVoucher);
        }

        /// <summary>
        /// Only acts when CheckoutData exists. It creates a missing WeSellData and a missing
        /// Vouchers list, so that later Find and Add calls in ValidateVoucher have a list to work
        /// on.
        /// </summary>
        private void InitVariables()
        {
            if (IxtaLialication.Current.CheckoutData != null)
            {
                if (IxtaLialication.Current.CheckoutData.WeSellData == null)
                    IxtaLialication.Current.CheckoutData.WeSellData = new WeSellData();

                if (IxtaLialication.Current.CheckoutData.WeSellData.Vouchers == null)
                    IxtaLialication.Current.CheckoutData.WeSellData.Vouchers = new System.Collections.Generic.List<Voucher>();
            }
        }

        /// <summary>
        /// The dialog is an indeterminate, non-cancelable spinner, so the back key cannot dismiss
        /// it while the validation request is running.
        /// </summary>
        private void SetupActivity()
        {
            mainToolbarTitleTextView.Text = Common.GetStringResource(this, Resource.String.activity_addvoucher_title);

            progressDialog = new ProgressDialog(this) { Indeterminate = true };
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.activity_addvoucher_progressDialog_text));
            progressDialog.SetCancelable(false);
        }

        /// <summary>
        /// Declared async void because it is an event handler. If ValidateInput fails, nothing else
        /// happens, since ValidateInput has already shown its own toast.
        /// </summary>
        async void OnAddVoucherClick(object sender, EventArgs e)
        {
            if (ValidateInput())
            {
                CultureInfo culture = CultureInfo.GetCultureInfo(Constants.Culture);

                // Rebuilds the expiry date from the boxes and rewrites it in invariant
                // "yyyy/MM/dd" form; boxes 30, 6, 2025 give "2025/6/30" and then "2025/06/30".
                // Convert.ToDateTime uses the same culture and string that ValidateInput already
                // accepted with TryParse.
                expiryDate = etExpiryDateYYYY.Text + "/" + etExpiryDateMM.Text + "/" + etExpiryDateDD.Text;
                expiryDate = Convert.ToDateTime(expiryDate, culture).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);

                // The TryParse result is ignored because ValidateInput already parsed this text
                // with the same settings and required the value to be above zero. Under the
                // invariant culture, "12.50" parses to 12.50.
                decimal.TryParse(etVoucherValue.Text, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal voucherValue);

                // The number is uppercased and trimmed here. ValidateVoucher changes it again
                // before the duplicate check.
                Voucher voucher = new Voucher
                {
                    VoucherNumber = etVoucherNumber.Text.ToUpper().Trim(),
                    VoucherValue = voucherValue,
                    IssueDate = issueDate == null ? null : issueDate,
                    ExpiryDate = expiryDate
                };

                await ValidateVoucher(voucher);
            }
        }

        /// <summary>
        /// Hides the keyboard and shows the spinner. It then sends a single-item list with the
        /// member id to the "ValidateVouchers" task and treats the dynamic response as a success
        /// flag. On success the voucher is added unless the same number is already present, and the
        /// screen finishes. On failure, or on any caught exception, a message is shown and the
        /// screen stays open.
        /// </summary>
        private async Task ValidateVoucher(Voucher objVoucher)
        {
            string strMessageText = "";
            try
            {
                HideKeyboard(etVoucherNumber);

                progressDialog.Show();

                var lstVouchers = new System.Collections.Generic.List<VoucherValidate>();

                // Keeps the first two characters and strips leading zeros from the rest, so
                // "AB00123" becomes "AB123" and "AB000" becomes "AB". The result is written back
                // into objVoucher, so both the duplicate check and the stored voucher use the
                // normalized form. With fewer than two characters, Substring throws
                // ArgumentOutOfRangeException, which lands in the general catch.
                objVoucher.VoucherNumber = objVoucher.VoucherNumber.Substring(0, 2) + objVoucher.VoucherNumber.Substring(2).TrimStart('0');

                lstVouchers.Add(new VoucherValidate
                {
                    VoucherNumber = objVoucher.VoucherNumber,
                    VoucherValue = objVoucher.VoucherValue,
                    VoucherIssueDate = objVoucher.IssueDate,
                    VoucherExpiryDate = objVoucher.ExpiryDate
                });

                ValidateVoucherParms param = new ValidateVoucherParms
                {
                    MemberId = IxtaLialication.Current.CheckoutData.UserId,
                    Vouchers = lstVouchers
                };

                dynamic response = await UserSession.PerformTask("ValidateVouchers", param, this);

                // The dynamic response is evaluated as a boolean at runtime; a false value shows
                // the invalid-voucher toast.
                if (response)
                {
                    // Duplicates are found by exact match on the normalized number. A duplicate
                    // leaves the screen open with a toast. A null or empty list is replaced by a
                    // new list that holds only this voucher.
                    if (IxtaLialication.Current.CheckoutData != null && IxtaLialication.Current.CheckoutData.WeSellData.Vouchers != null && IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.Count > 0)
                    {
                        var currentVoucher = IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.Find(pointer => pointer.VoucherNumber == objVoucher.VoucherNumber);

                        if (currentVoucher == null)
                        {
                            IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.Add(objVoucher);
                            Finish();
                        }
                        else
                        {
                            Common.ShowToast(this, Common.GetStringResource(this, Resource.String.alert_duplicate_voucher_number), ToastLength.Long);
                        }
                    }
                    else
                    {
                        IxtaLialication.Current.CheckoutData.WeSellData.Vouchers = new System.Collections.Generic.List<Voucher>() { objVoucher };
                        Finish();
                    }
                }
                else
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.alert_invalid_voucher), ToastLength.Long);
                }

                progressDialog.Hide();
            }
            catch (TimeoutException timeoutException)
            {
                // Timeouts are logged and shown in an indefinite snackbar. It stays until its OK
                // action calls Common.HideSnackBar.
                Common.TrackError(timeoutException);
                strMessageText = Common.GetStringResource(this, Resource.String.alert_connection_timedout);
                Snackbar.Make(mainToolbarTitleTextView, strMessageText, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.alert_button_text_ok), v => Common.HideSnackBar()).Show();
            }
            catch (System.Net.WebException)
            {
                // Web errors are not logged. If the device is offline, CheckNetworkConnection
                // shows its own connection-required snackbar and returns false, so only one
                // message appears. If the device is online, a generic unknown-error snackbar is
                // shown instead.
                if (await CheckNetworkConnection())
                {
                    strMessageText = Common.GetStringResource(this, Resource.String.alert_unknown_exception);
                    Snackbar.Make(mainToolbarTitleTextView, strMessageText, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.alert_button_text_ok), v => Common.HideSnackBar()).Show();
                }
            }
            catch (ApplicationException applicationException)
            {
                // The exception's own message is shown. When it equals the
                // alert_unhandled_exception resource text, the characters from index 47 up to 57
                // become a clickable AddVoucherClickableSpan, so that range must lie inside the
                // resource string.
                Common.TrackError(applicationException);
                var SpanText = Common.GetStringResource(this, Resource.String.alert_unhandled_exception);

                strMessageText = applicationException.Message;

                var snackBar = Snackbar.Make(mainToolbarTitleTextView, strMessageText, Snackbar.LengthIndefinite);
                var textView = snackBar.View.FindViewById<TextView>(Resource.Id.snackbar_text);
                if (strMessageText == SpanText)
                {
                    SpannableString SpanString = new SpannableString(strMessageText);
                    var clickableSpan = new AddVoucherClickableSpan(this);
                    SpanString.SetSpan(clickableSpan, 47, 57, SpanTypes.ExclusiveExclusive);
                    textView.SetText(SpanString, TextView.BufferType.Normal);

                    // LinkMovementMethod is needed for taps on the span to reach its click
                    // handler. The transparent highlight stops the tapped text from getting a
                    // colored background.
                    textView.MovementMethod = LinkMovementMethod.Instance;
                    textView.SetHighlightColor(Color.Transparent);
                }
                snackBar.SetAction(Common.GetStringResource(this, Resource.String.alert_button_text_ok), v => Common.HideSnackBar());
                // Allows up to five lines, so longer server messages stay readable.
                textView.SetMaxLines(5);
                snackBar.Show();
            }
            catch (Exception exception)
            {
                // Any other failure is logged and reported with the active-connection-required
                // message.
                Common.TrackError(exception);
                strMessageText = Common.GetStringResource(this, Resource.String.alert_active_connection_required);
                Snackbar.Make(mainToolbarTitleTextView, strMessageText, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.alert_button_text_ok), v => Common.HideSnackBar()).Show();
            }
            // Runs after every catch branch as well, so the spinner is dismissed whether the call
            // succeeded or failed.
            progressDialog.Hide();
        }

        /// <summary>
        /// Checks run in this order: number present, value present, value above zero, then the date
        /// branches. Each failure shows one toast and returns false, so the user only sees the
        /// first problem. On the way it sets issueDate to null, "yyyy/MM/dd" or "yyyy/MM/dd
        /// HH:mm:ss", and sets expiryDate to the unformatted year/month/day join.
        /// </summary>
        private bool ValidateInput()
        {
            CultureInfo culture = CultureInfo.GetCultureInfo(Constants.Culture);


            if (string.IsNullOrEmpty(etVoucherNumber.Text))
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.error_message_empty_voucher_number), ToastLength.Long);
                return false;
            }


            if (string.IsNullOrEmpty(etVoucherValue.Text))
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.error_message_empty_voucher_value), ToastLength.Long);
                return false;
            }

            try
            {
                // TryParse does not throw; on failure it leaves value at 0. So both unparsable
                // text such as "abc" and amounts such as "0" or "-5" hit the throw and end in the
                // same invalid-value toast.
                decimal.TryParse(etVoucherValue.Text, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal value);
                if (value <= 0M)
                    throw new Exception();
            }
            catch (Exception)
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.error_message_invalid_voucher_value), ToastLength.Long);
                return false;
            }


            // Case with no issue fields at all: only the expiry date is checked, and issueDate
            // is cleared.
            if (string.IsNullOrEmpty(etIssueDateDD.Text) && string.IsNullOrEmpty(etIssueDateMM.Text) && string.IsNullOrEmpty(etIssueDateYYYY.Text) && string.IsNullOrEmpty(etIssueTimeHH.Text) && string.IsNullOrEmpty(etIssueTimeMM.Text) && string.IsNullOrEmpty(etIssueTimeSS.Text))
            {
                issueDate = null;
                if (IsValidExpiryDate())
                {
                    expiryDate = etExpiryDateYYYY.Text + "/" + etExpiryDateMM.Text + "/" + etExpiryDateDD.Text;

                    if (!DateTime.TryParse(expiryDate, culture, DateTimeStyles.None, out DateTime parsedExpiryDate))
                    {
                        Common.ShowToast(this, Common.GetStringResource(this, Resource.String.error_message_invalid_expiry_date), ToastLength.Long);
                        return false;
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Any filled issue field requires a complete issue date. IsValidIssueDate needs
                // all three date boxes, so filling only the time boxes fails with the
                // invalid-issue-date toast.
                if (!IsValidIssueDate())
                {
                    return false;
                }

                // Boxes 5, 3, 2024 join to "2024/3/5". After a successful parse with
                // Constants.Culture, the date is rewritten as "2024/03/05". TryParse also rejects
                // impossible days such as 31 in a 30-day month, which the range checks let
                // through.
                issueDate = etIssueDateYYYY.Text + "/" + etIssueDateMM.Text + "/" + etIssueDateDD.Text;

                if (DateTime.TryParse(issueDate, culture, DateTimeStyles.None, out DateTime parsedIssueDate))
                {
                    issueDate = Convert.ToDateTime(issueDate, culture).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                }
                else
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.error_message_invalid_issue_date), ToastLength.Long);
                    return false;
                }

                // Issue date given with all three time boxes empty: issueDate stays date-only, and
                // only the expiry date remains to be checked.
                if (string.IsNullOrEmpty(etIssueTimeHH.Text) && string.IsNullOrEmpty(etIssueTimeMM.Text) && string.IsNullOrEmpty(etIssueTimeSS.Text))
                {
                    if (IsValidExpiryDate())
                    {
                        expiryDate = etExpiryDateYYYY.Text + "/" + etExpiryDateMM.Text + "/" + etExpiryDateDD.Text;

                        if (!DateTime.TryParse(expiryDate, culture, DateTimeStyles.None, out DateTime parsedExpiryDate))
                        {
                            Common.ShowToast(this, Common.GetStringResource(this, Resource.String.error_message_invalid_expiry_date), ToastLength.Long);
                            return false;
                        }

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // Any time box filled means IsValidIssueTime requires all three. The already
                    // formatted date is parsed again and joined with the time, so "2024/03/05" and
                    // "14:07:09" become "2024/03/05 14:07:09".
                    if (!IsValidIssueTime())
                    {
                        return false;
                    }
                    issueTime = etIssueTimeHH.Text + ":" + etIssueTimeMM.Text + ":" + etIssueTimeSS.Text;

                    if (DateTime.TryParse(issueDate, culture, DateTimeStyles.None, out parsedIssueDate))
                    {
                        issueDate = Convert.ToDateTime(issueDate + " " + issueTime, culture).ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        Common.ShowToast(this, Common.GetStringResource(this, Resource.String.error_message_invalid_issue_date), ToastLength.Long);
                        return false;
                    }
                }
            }


            // Reached only on the path with an issue time. The expiry date is checked here with
            // the same rules as IsValidExpiryDate, then confirmed with TryParse.
            if (string.IsNullOrEmpty(etExpiryDateDD.Text) || (Convert.ToDecimal(etExpiryDateDD.Text) > 31 || Convert.ToDecimal(etExpiryDateDD.Text) <= 0))
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.error_message_invalid_expiry_date), ToastLength.Long);
                return false;
            }

            if (string.IsNullOrEmpty(etExpiryDateMM.Text) || (Convert.ToDecimal(etExpiryDateMM.Text) > 12 || Convert.ToDecimal(etExpiryDateMM.Text) <= 0))
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.error_message_invalid_expiry_date), ToastLength.Long);
                return false;
            }

            if ((string.IsNullOrEmpty(etExpiryDateYYYY.Text) || Convert.ToDecimal(etExpiryDateYYYY.Text) <= 0) || etExpiryDateYYYY.Text.Trim().Length != 4)
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.error_message_invalid_expiry_date), ToastLength.Long);
                return false;
            }

            expiryDate = etExpiryDateYYYY.Text + "/" + etExpiryDateMM.Text + "/" + etExpiryDateDD.Text;

            if (!DateTime.TryParse(expiryDate, culture, DateTimeStyles.None, out DateTime voucherExpirydt))
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.error_message_invalid_expiry_date), ToastLength.Long);
                return false;
            }

            return true;
        }

        /// <summary>
        /// All three boxes must be non-empty, with day 1–31, month 1–12, and a positive year of
        /// exactly four characters after trimming. Day is not checked against month here, so 31/02
        /// passes and is left to the TryParse in ValidateInput.
        /// </summary>
        private bool IsValidIssueDate()
        {
            if (string.IsNullOrEmpty(etIssueDateDD.Text) || string.IsNullOrEmpty(etIssueDateMM.Text) || string.IsNullOrEmpty(etIssueDateYYYY.Text))
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.error_message_invalid_issue_date), ToastLength.Long);
                return false;
            }
            if(!string.IsNullOrEmpty(etIssueDateDD.Text))
            {
                if (Convert.ToDecimal(etIssueDateDD.Text) > 31 || Convert.ToDecimal(etIssueDateDD.Text) <= 0)
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.error_message_invalid_issue_date), ToastLength.Long);
                    return false;
                }
            }
            if (!string.IsNullOrEmpty(etIssueDateMM.Text))
            {
                if (Convert.ToDecimal(etIssueDateMM.Text) > 12 || Convert.ToDecimal(etIssueDateMM.Text) <= 0)
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.error_message_invalid_issue_date), ToastLength.Long);
                    return false;
                }
            }

            if ((string.IsNullOrEmpty(etIssueDateYYYY.Text) || Convert.ToDecimal(etIssueDateYYYY.Text) <= 0) || etIssueDateYYYY.Text.Trim().Length != 4)
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.error_message_invalid_issue_date), ToastLength.Long);
                return false;
            }
            return true;
        }

        /// <summary>
        /// All three boxes must be filled, with hour at most 23 and minutes and seconds at most 59.
        /// Each part that passes sets isIssueTimePresent.
        /// </summary>
        private bool IsValidIssueTime()
        {
            if (string.IsNullOrEmpty(etIssueTimeHH.Text) || string.IsNullOrEmpty(etIssueTimeMM.Text) || string.IsNullOrEmpty(etIssueTimeSS.Text))
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.error_message_invalid_issue_time), ToastLength.Long);
                return false;
            }

            if (!string.IsNullOrEmpty(etIssueTimeHH.Text))
            {
                if (Convert.ToDecimal(etIssueTimeHH.Text) > 23)
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.error_message_invalid_issue_time), ToastLength.Long);
                    return false;
                }
                else
                {
                    isIssueTimePresent = true;
                }
            }

            if (!string.IsNullOrEmpty(etIssueTimeMM.Text))
            {
                if (Convert.ToDecimal(etIssueTimeMM.Text) > 59)
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.error_message_invalid_issue_time), ToastLength.Long);
                    return false;
                }
                else
                {
                    isIssueTimePresent = true;
                }
            }

            if (!string.IsNullOrEmpty(etIssueTimeSS.Text))
            {
                if (Convert.ToDecimal(etIssueTimeSS.Text) > 59)
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.error_message_invalid_issue_time), ToastLength.Long);
                    return false;
                }
                else
                {
                    isIssueTimePresent = true;
                }
            }

            return true;
        }

        /// <summary>
        /// Same rules as the issue date, with the expiry date toast. Day "0" or month "13" is
        /// rejected, and year "25" fails because it is not four characters long.
        /// </summary>
        private bool IsValidExpiryDate()
        {
            if (string.IsNullOrEmpty(etExpiryDateDD.Text) || (Convert.ToDecimal(etExpiryDateDD.Text) > 31 || Convert.ToDecimal(etExpiryDateDD.Text) <= 0))
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.error_message_invalid_expiry_date), ToastLength.Long);
                return false;
            }

            if (string.IsNullOrEmpty(etExpiryDateMM.Text) || (Convert.ToDecimal(etExpiryDateMM.Text) > 12 || Convert.ToDecimal(etExpiryDateMM.Text) <= 0))
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.error_message_invalid_expiry_date), ToastLength.Long);
                return false;
            }

            if ((string.IsNullOrEmpty(etExpiryDateYYYY.Text) || Convert.ToDecimal(etExpiryDateYYYY.Text) <= 0) || etExpiryDateYYYY.Text.Trim().Length != 4)
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.error_message_invalid_expiry_date), ToastLength.Long);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Matches day/month/year with optional leading zeros, days 1–31, months 1–12, years
        /// 1000–3999, and optional surrounding whitespace. "5/3/2024" matches, while "31/13/2024"
        /// does not.
        /// </summary>
        private bool IsValidVoucherDate(string date)
        {
            return Regex.IsMatch(date, @"^\s*(3[01]|[12][0-9]|0?[1-9])/(1[012]|0?[1-9])/([123]\d{3})\s*$", RegexOptions.IgnoreCase);
        }

        #endregion

        #region Network checks

        /// <summary>
        /// Awaits Common.IsConnectedToInternet. When offline, it shows an indefinite
        /// connection-required snackbar and returns false; when online, it returns true without any
        /// UI.
        /// </summary>
        private async Task<bool> CheckNetworkConnection()
        {
            bool isConnected = await Common.IsConnectedToInternet();

            if (isConnected == false)
            {
                var strMessageText = Common.GetStringResource(this, Resource.String.alert_connection_required);
                Snackbar.Make(mainToolbarTitleTextView, strMessageText, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(this, Resource.String.alert_button_text_ok), action => Common.HideSnackBar()).Show();
                return false;
            }
            return true;
        }

        #endregion
    }
}
